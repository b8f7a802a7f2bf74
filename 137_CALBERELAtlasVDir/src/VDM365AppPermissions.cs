/*
 * Answers whether a list of granted permission names contains one of four known Graph permission
 * names, and maps each of those names to its fixed permission ID for building an authorization
 * scope. The Has properties all go through HasPermission, so they read the current Permissions
 * list rather than a snapshot taken at construction.
 */
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir
{
    [System.Serializable]
    public class VDM365AppPermissions
    {
        // Permission Names from Microsoft https://docs.microsoft.com/azure/active-directory/roles/permissions-reference
        public const string PermissionNameUserReadAll = "User.Read.All";
        public const string PermissionNameContactsRead = "Contacts.Read";
        public const string PermissionNameGroupMemberReadAll = "GroupMember.Read.All";
        public const string PermissionNameOrgContactReadAll = "OrgContact.Read.All";

        // Permission ID from Microsoft https://docs.microsoft.com/en-us/graph/permissions-reference#group-permissions
        // First part of https://login.microsoftonline.com/common/oauth2/v2.0/authorize?scope=...<PERMISSION_ID>/<PermissionName>...
        private const string PermissionIdUserReadAll = "df021288-bdef-4463-88db-98f22de89214";
        private const string PermissionIdContactsRead = "089fe4d0-434a-44c5-8827-41ba8a0b17f5";
        private const string PermissionIdGroupMemberReadAll = "98830695-27a2-44f7-8c18-0c3ebc9698f6";
        private const string PermissionIdOrgContactReadAll = "e1a88a34-94c4-4418-be12-c87b00e26bea";

        public bool HasPermissionUserReadAll
        {
            get { return HasPermission(PermissionNameUserReadAll); }
        }
        public bool HasPermissionContactsRead
        {
            get { return HasPermission(PermissionNameContactsRead); }
        }
        public bool HasPermissionGroupMemberReadAll
        {
            get { return HasPermission(PermissionNameGroupMemberReadAll); }
        }
        public bool HasPermissionOrgContactReadAll
        {
            get { return HasPermission(PermissionNameOrgContactReadAll); }
        }


        public string AppDisplayName { get; set; }

        public List<string> Permissions { get; private set; }


        /// <summary>
        /// The parameterless form starts with an empty display name and an empty list, so every Has
        /// property is false until names are added to Permissions.
        /// </summary>
        public VDM365AppPermissions() : this(string.Empty, new List<string>()) { }

        public VDM365AppPermissions(string appDisplayName, List<string> permissions)
        {
            AppDisplayName = appDisplayName;
            // The list reference is stored as passed, so the caller and this object share one
            // list; HasPermission needs it to be non-null.
            Permissions = permissions;
        }

        public bool HasPermission(string permissionName)
        {
            // List.Contains uses default string equality, which is ordinal and case-sensitive, so
            // "user.read.all" does not match User.Read.All.
            return Permissions.Contains(permissionName);
        }


        /// <summary>
        /// Unknown names, including null, fall through to the default case and yield an empty
        /// string rather than an exception.
        /// </summary>
        public static string GetPermissionIdByName(string permissionName)
        {
            switch (permissionName)
            {
                case PermissionNameUserReadAll:
                    return PermissionIdUserReadAll;
                case PermissionNameContactsRead:
                    return PermissionIdContactsRead;
                case PermissionNameGroupMemberReadAll:
                    return PermissionIdGroupMemberReadAll;
                case PermissionNameOrgContactReadAll:
                    return PermissionIdOrgContactReadAll;
                default:
                    return string.Empty;
            }
        }
    }
}
