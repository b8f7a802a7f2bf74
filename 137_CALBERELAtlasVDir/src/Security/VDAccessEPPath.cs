using System;
using CALBEREL.Atlas.VDir.Endpoint;


namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Access path for an endpoint of a virtual directory
    /// </summary>
    [Serializable]
    public class VDAccessEPPath : IVDAccessPath
    {
        #region Private Fields

        /// <summary>
        /// The virtual directory name
        /// </summary>
        string m_name;

        /// <summary>
        /// The GUID for the endpoint
        /// </summary>
        string m_guid;

        /// <summary>
        /// The VirDir GUID
        /// </summary>
        string m_guidVDir;

        /// <summary>
        /// Last search used for searching
        /// </summary>
        private AccessPathSearch m_search;

        /// <summary>
        /// The item DN used for finding it inside the Active Directory
        /// </summary>
        private string m_dn;

        /// <summary>
        /// ACE Type
        /// </summary>
        VDACEType m_aceType = VDACEType.Endpoint;

        #endregion Private Fields

        #region Constructor

        /// <summary>
        /// New instance of the object.
        /// </summary>
        public VDAccessEPPath ()
        {
        }

            /// <summary>
        /// Create a VDAccessEPPath instance
        /// </summary>
        /// <param name="a_vdirGuid">The GUID for the virtual directory that contains the endpoint.</param>
        /// <param name="a_epName">The endpoint name</param>
        /// <param name="a_epGuid">The endpoint GUID</param>
        public VDAccessEPPath(string a_vdirGuid, string a_epGuid, string a_epName)
        {
            // The argument order is the vdir GUID, then the endpoint GUID, then the name. It
            // differs from the order of the parameter documentation, so check it when calling.
            m_guidVDir = a_vdirGuid;
            m_guid = a_epGuid;
            m_name = a_epName;

            // set the ace type
            m_aceType = VDACEType.Endpoint;
        }
        #endregion Constructor


        #region IVDAccessPath Members

        /// <summary>
        /// Get the object type; must return the AccessPathType.Endpoint value
        /// </summary>
        public AccessPathType PathType
        {
            get { return AccessPathType.Endpoint; }
        }

        /// <summary>
        /// Address book name
        /// </summary>
        public string DisplayName
        {
            // The display name and Name share one field, so setting Name also changes DisplayName.
            get { return m_name; }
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
                // The key is the endpoint GUID, not the vdir GUID or the DN.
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
        }

        /// <summary>
        /// The item is a user
        /// </summary>
        /// <returns></returns>
        public bool IsUser()
        {
            // Always true, as with the other non-AD paths.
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


        /// <summary>
        /// VDirClt GUID
        /// </summary>
        public string VDirGuid
        {
            get
            {
                // Read-only; it is set only by the full constructor and stays null after the
                // default constructor.
                return this.m_guidVDir;
            }
        }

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

        #endregion
    }
}
