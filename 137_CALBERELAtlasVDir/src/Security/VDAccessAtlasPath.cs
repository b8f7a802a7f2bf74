using System;


namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Access path for an Atlas user or group
    /// </summary>
    [Serializable]
    public class VDAccessAtlasPath : IVDAccessPath
    {
        #region Private Fields

        /// <summary>
        /// Address book name
        /// </summary>
        string m_displayName;


        /// <summary>
        /// The virtual directory name
        /// </summary>
        string m_name;

        /// <summary>
        /// The DN from the Atlas
        /// </summary>
        string m_dn;

        /// <summary>
        /// The GUID for the item
        /// </summary>
        string m_guid;

        /// <summary>
        /// Last search used for searching
        /// </summary>
        private AccessPathSearch m_search;

        /// <summary>
        /// The last name
        /// </summary>
        private string m_lastName;


        /// <summary>
        /// ACE Type
        /// </summary>
        VDACEType m_aceType = VDACEType.AtlasGroup;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// New instance of the object.
        /// </summary>
        public VDAccessAtlasPath ()
        {
        }

            /// <summary>
        /// Constructor of VDAccessAtlasPath object.
        /// </summary>
        /// <param name="a_atlasGuid">The user/group GUID.</param>
        /// <param name="a_name">The user/group name</param>
        /// <param name="a_isUser"><c>true</c> means the originial object is user; <c>false</c> group</param>
        public VDAccessAtlasPath(string a_atlasGuid, string a_name, bool a_isUser)
        {
            // The same name is used for both the display name and Name at the start; the two can
            // diverge afterwards through their setters.
            m_guid = a_atlasGuid;
            m_name = a_name;
            m_displayName = a_name;

            // user/group
            if (a_isUser)
                m_aceType = VDACEType.AtlasUser;
            else
                m_aceType = VDACEType.AtlasGroup;
        }

        /// <summary>
        /// Constructor of VDAccessAtlasPath object - for users
        /// </summary>
        /// <param name="a_atlasGuid">The user/group GUID.</param>
        /// <param name="a_name">The user/group name</param>
        public VDAccessAtlasPath(string a_atlasGuid, string a_name)
            : this(a_atlasGuid, a_name, true)
        {
            // do nothing
        }
        #endregion Constructors



        #region IVDAccessPath Members

        /// <summary>
        /// Get the object type; must return the AccessPathType.Atlas value
        /// </summary>
        public AccessPathType PathType
        {
            get { return AccessPathType.Atlas; }
        }

        /// <summary>
        /// Address book name
        /// </summary>
        public string DisplayName
        {
            get { return this.m_displayName; }
            set { this.m_displayName = value; }
        }

        /// <summary>
        /// Virtual Directory name
        /// </summary>
        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        /// <summary>
        /// The GUID
        /// </summary>
        public string Key
        {
            get
            {
                // Key and Guid read the same field, so setting Key also changes Guid.
                return m_guid;
            }
            set
            {
                m_guid = value;
            }
        }

        /// <summary>
        /// The ACE type
        /// </summary>
        public VDACEType ACEType
        {
            get { return m_aceType; }
            set 
            {
                // Any other ACE type value is ignored without an error, so the type always stays
                // an Atlas user or an Atlas group.
                if ((VDACEType.AtlasGroup == value) || (VDACEType.AtlasUser == value))
                    m_aceType = value;
            }
        }

        /// <summary>
        /// The item is a user
        /// </summary>
        /// <returns></returns>
        public bool IsUser()
        {
            // Always true, even for Atlas groups; use ACEType to tell users from groups.
            return true;
        }

        /// <summary>
        /// Get/Set the Search object
        /// </summary>
        public AccessPathSearch Search
        {
            get
            {
                return this.m_search;
            }
            set
            {
                this.m_search = value;
            }
        }

        #endregion


        /// <summary>
        /// The item DN used for finding it inside the Active Directory
        /// </summary>
        public string DN
        {
            get
            {
                return m_dn;
            }
            set
            {
                m_dn = value;
            }
        }


        /// <summary>
        /// The last name
        /// </summary>
        public string LastName
        {
            get
            {
                return this.m_lastName;
            }
            set
            {
                this.m_lastName = value;
            }
        }


        /// <summary>
        /// User GUID.
        /// </summary>
        public string Guid
        {
            get
            {
                // Read-only alias of Key.
                return m_guid;
            }
        }
    }
}
