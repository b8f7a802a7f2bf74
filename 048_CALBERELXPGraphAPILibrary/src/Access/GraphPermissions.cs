/*
 * Defines the Graph permissions the library uses and a scope type that groups them. The scope is
 * marked as application-level or delegated. A required scope is usable with this one only when
 * both are the same kind and every required permission is present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    // https://docs.microsoft.com/en-us/graph/permissions-reference

    [DataContract(Name = nameof(GraphPermissions))]
    public enum GraphPermissions
    {
        [EnumMember]
        CalendarRead = 1,

        [EnumMember]
        CalendarWrite = 2,

        [EnumMember]
        CalendarReadShared = 3,

        [EnumMember]
        CalendarWriteShared = 4,

        [EnumMember]
        ContactsRead = 5,
        
        [EnumMember]
        ContactsWrite = 6,
        
        [EnumMember]
        ContactsReadShared = 7,
        
        [EnumMember]
        ContactsWriteShared = 8,

        [EnumMember]
        MailboxSettingsRead = 9,
        
        [EnumMember]
        MailboxSettingsWrite = 10,
        
        [EnumMember]
        UserReadAll = 11,
        
        [EnumMember]
        UserWriteAll = 12,

    }
    
    [DataContract]
    public class GraphPermissionsScope
    {
        [DataMember]
        public bool IsApplicationScope { get; set; }

        /// <summary>
        /// Must not be null: Contains, IsCompatible and Clone all read it directly.
        /// </summary>
        [DataMember]
        public HashSet<GraphPermissions> Permissions { get; set; }

        public GraphPermissionsScope() :
            this(false, new HashSet<GraphPermissions>())
        {

        }

        public GraphPermissionsScope(bool a_isApplicationScope) :
            this(a_isApplicationScope, new HashSet<GraphPermissions>())
        {

        }

        /// <summary>
        /// Stores the given set itself, not a copy, so later changes to that set show through this
        /// scope.
        /// </summary>
        public GraphPermissionsScope(bool a_isApplicationScope, HashSet<GraphPermissions> a_scope)
        {
            IsApplicationScope = a_isApplicationScope;
            Permissions = a_scope;
        }

        public bool Contains(GraphPermissions a_permission)
        {
            return Permissions.Contains(a_permission);
        }

        /// <summary>
        /// Example: this application scope holds {CalendarRead, MailboxSettingsRead}; an
        /// application scope asking for {CalendarRead} matches, but a delegated one asking for the
        /// same does not. An empty request of the same kind always matches.
        /// </summary>
        public bool IsCompatible(GraphPermissionsScope a_appScope)
        {
            if (a_appScope.IsApplicationScope != IsApplicationScope)
                return false;

            // Check whether admin consent was given for a given permission for each app scope we intent to use.
            // If its not the case this app scope is not usable for delegated access
            foreach (GraphPermissions permission in a_appScope.Permissions)
            {
                if (!Permissions.Contains(permission))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the permissions into a new set so the clone and the original can change
        /// independently.
        /// </summary>
        public GraphPermissionsScope Clone()
        {
            HashSet<GraphPermissions> scopeClone = new HashSet<GraphPermissions>();
            foreach (GraphPermissions perm in Permissions)
                scopeClone.Add(perm);

            return new GraphPermissionsScope(IsApplicationScope, scopeClone);
        }
    };
}
