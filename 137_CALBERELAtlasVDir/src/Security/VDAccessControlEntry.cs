using System;
using System.DirectoryServices.AccountManagement;
using System.Text;
using System.Security.Principal;

using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;


namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Microsoft ADSI ACE wrapper for the endpoint access rights
    /// </summary>
    [Serializable]
    public class VDAccessControlEntry
    {
        #region Private Properties

        /// <summary>
        /// Character used for serializing/deserializing ACE entries
        /// </summary>
        private const char CharSeparator = '~';
        #endregion Private Properties

        private VDAccessControlEntry()
        {
        }

        private VDAccessControlEntry(VDAccessRight a_right, VDACEType a_aceType, string a_IdentityId, string a_name)
        {
            // properties
            Right = a_right;
            ACEType = a_aceType;
            IdentityId = a_IdentityId;
            Name = a_name;
            // The DN starts as an empty string, never null, so ToString always writes five fields.
            DN = "";
        }

        public static VDAccessControlEntry Parse(string a_from)
        {
            VDAccessControlEntry new_ = new VDAccessControlEntry();
            // The string must have at least three '~' separated fields, or the index access below
            // throws. A '~' inside a name or DN moves the fields out of place when read back.
            string[] list = a_from.Split(CharSeparator);

            // The enum text is matched ignoring case. An unknown name throws ArgumentException.
            new_.Right = (VDAccessRight)Enum.Parse(typeof(VDAccessRight), list[0], true);
            new_.ACEType = (VDACEType)Enum.Parse(typeof(VDACEType), list[1], true);
            new_.IdentityId = list[2];

            //! initial properties - SendCluster has 3 members
            new_.Name = "";
            // An empty string rather than null, so a three-field string gives the same result as a
            // five-field string with empty fields.
            new_.DN = "";

            // name
            if (list.Length > 3)
                new_.Name = list[3];

            // dn
            if (list.Length > 4)
                new_.DN = list[4];

            return new_;
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Format: Right~ACEType~IdentityId~Name~DN, for example
            // "ReadOnly~WellKnown~wn_ever~Everyone~". Parse reads this format back.
            sb.Append(Right.ToString());
            sb.Append(CharSeparator);
            sb.Append(ACEType.ToString());
            sb.Append(CharSeparator);
            sb.Append(IdentityId);
            sb.Append(CharSeparator);
            sb.Append(Name);
            sb.Append(CharSeparator);
            sb.Append(DN);           
            
            return sb.ToString();

        }

        public string ToGuiString()
        {
            //! default value
            string copy = string.Empty;

            if (ACEType == VDACEType.WellKnown)            
            {
                // Only these three well-known ids have localized text. Others, such as "wn_aa",
                // fall back to Name.
                switch (IdentityId)
                {
                    case "wn_ever":
                        copy = VDirCltResX.Ids_VDAccessControlList_Everyone;
                        break;
                    case "wn_anon":
                        copy = VDirCltResX.Ids_VDAccessControlList_Anonymous;
                        break;
                    case "wn_auth":
                        copy = VDirCltResX.Ids_VDAccessControlList_Autheticated;
                        break;
                }                
            }

            //! In case we don't have any localized string we take the configured one.
            if (String.IsNullOrEmpty(copy))
            {
                copy = Name;
            }

            return copy;
        }

        public static VDAccessControlEntry CreateFromAtlasUser(VDAccessRight a_right,ATGuid a_userGuid,string a_name)
        {
            return new VDAccessControlEntry(a_right, VDACEType.AtlasUser, a_userGuid.ToString(), a_name);
        }

        public static VDAccessControlEntry CreateFromWindowsUser(VDAccessRight a_right, UserPrincipal a_user)
        {
            // The display name can be null; the Name setter stores it as an empty string.
            return new VDAccessControlEntry(a_right, VDACEType.WindowsUser, a_user.Sid.ToString(), a_user.DisplayName);
        }

        public static VDAccessControlEntry CreateFromWindowsGroup(VDAccessRight a_right, GroupPrincipal a_group)
        {
            return new VDAccessControlEntry(a_right, VDACEType.WindowsGroup, a_group.Sid.ToString(), a_group.DisplayName);
        }

        public static VDAccessControlEntry CreateFromAdapter(VDAccessRight a_right, IVDAdapterAdmin a_adapter)
        {
            return new VDAccessControlEntry(a_right, VDACEType.Endpoint, a_adapter.Guid.ToString(), a_adapter.Name);
        }

        public static VDAccessControlEntry CreateAnonymous(VDAccessRight a_right)
        {
            // The ids "wn_anon", "wn_ever" and "wn_auth" must match the strings that ToGuiString
            // and CalculateProperties compare against.
            return new VDAccessControlEntry(a_right, VDACEType.WellKnown, "wn_anon", "Anonymous" );
        }

        public static VDAccessControlEntry CreateEveryone(VDAccessRight a_right)
        {
            return new VDAccessControlEntry(a_right, VDACEType.WellKnown, "wn_ever", "Everyone");
        }

        public static VDAccessControlEntry CreateAuthenticated(VDAccessRight a_right)
        {
            return new VDAccessControlEntry(a_right, VDACEType.WellKnown, "wn_auth", "Authenticated");
        }

        public static VDAccessControlEntry CreateAutoAttendants(VDAccessRight a_right)
        {
            return new VDAccessControlEntry(a_right, VDACEType.WellKnown, "wn_aa", "Auto Attendants");
        }

        /// <summary>
        /// New instance from the group information
        /// </summary>
        /// <param name="a_right">The user right</param>
        /// <param name="a_userGuid">The group ATGuid object</param>
        /// <param name="a_name">The Atlas name
        /// <remarks>
        /// Format:
        /// last, first
        /// </remarks>
        /// </param>
        /// <returns></returns>
        public static VDAccessControlEntry CreateFromAtlasGroup(VDAccessRight a_right, ATGuid a_userGuid, string a_name)
        {
            return new VDAccessControlEntry(a_right, VDACEType.AtlasGroup, a_userGuid.ToString(), a_name);
        }

        /// <summary>
        /// New instance from windows user info.
        /// </summary>
        /// <param name="a_right">The user right</param>
        /// <param name="a_sid">The user SID</param>
        /// <param name="a_name">Windows user display name</param>
        /// <returns></returns>
        public static VDAccessControlEntry CreateFromWindowsUser(VDAccessRight a_right, SecurityIdentifier a_sid, string a_name)
        {
            return new VDAccessControlEntry(a_right, VDACEType.WindowsUser, a_sid.ToString(), a_name);
        }

        /// <summary>
        /// New instance from windows group info.
        /// </summary>
        /// <param name="a_right">The user right</param>
        /// <param name="a_sid">The group SID</param>
        /// <param name="a_name">Windows group display name</param>
        /// <returns></returns>
        public static VDAccessControlEntry CreateFromWindowsGroup(VDAccessRight a_right, SecurityIdentifier a_sid, string a_name)
        {
            return new VDAccessControlEntry(a_right, VDACEType.WindowsGroup, a_sid.ToString(), a_name);
        }

        /// <summary>
        /// New instance from the M365 group
        /// </summary>
        /// <param name="a_right"></param>
        /// <param name="a_groupGuid"></param>
        /// <param name="a_name"></param>
        /// <returns></returns>
        public static VDAccessControlEntry CreateFromM365Group(VDAccessRight a_right, ATGuid a_groupGuid, string a_name)
        {
            return new VDAccessControlEntry(a_right, VDACEType.M365Group, a_groupGuid.ToString(), a_name);
        }

        /// <summary>
        /// New instance from endpoint info.
        /// </summary>
        /// <param name="a_right">The user right</param>
        /// <param name="a_endpoint">The endpoint</param>
        /// <returns></returns>
        public static VDAccessControlEntry CreateFromEndpoint(VDAccessRight a_right, IVDEndpointAdmin a_endpoint)
        {
            return new VDAccessControlEntry(a_right, VDACEType.Endpoint, a_endpoint.Guid.ToString(), a_endpoint.Name);
        }

        /// <summary>
        /// Were rights are granted
        /// </summary>
        public VDAccessRight Right
        {
            get;
            private set;
        }

        /// <summary>
        /// What is the identity type
        /// </summary>
        public VDACEType ACEType
        {
            get;
            private set;
        }

        /// <summary>
        /// Identity identifier
        /// </summary>
        /// <remarks>
        /// For windows identities this is the SID
        /// For atlas identities this is the Atlas guid
        /// </remarks>
        public string IdentityId
        {
            get;
            private set;
        }


        /// <summary>
        /// Identity display name
        /// </summary>
        /// <remarks>
        /// Can be null
        /// </remarks>
        private string m_name = "";
        public string Name
        {
            get
            {
                return this.m_name;
            }
            set
            {
                if (value == null)
                {
                    this.m_name = "";
                    return;
                }
                this.m_name = value;
            }
        }

        /// <summary>
        /// Identity DN
        /// </summary>
        private string m_dn = "";
        public string DN
        {
            get
            {
                return this.m_dn;
            }
            set
            {
                if (value == null)
                {
                    this.m_dn = "";
                    return;
                }
                this.m_dn = value;
            }
        }
    }
}
