using System;


namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Class for accessing the Microsoft wellknown users and groups
    /// </summary>
    [Serializable]
    public class VDAccessWellknownPath : IVDAccessPath
    {
        #region Members

        /// <summary>
        /// The wellknown name
        /// </summary>
        private string m_name;

        /// <summary>
        /// The SID key
        /// </summary>
        private string m_id;

        /// <summary>
        /// Last search used for searching
        /// </summary>
        private AccessPathSearch m_search;

        #endregion


        #region Long Description

        /// <summary>
        /// Constructor
        /// </summary>
        public VDAccessWellknownPath()
        {
            // An instance made this way has a null key and name until the setters are used.
            m_id = null;
            m_name = null;
        }

            /// <summary>
            /// Create an instance for the specified Wellknown
            /// </summary>
        /// <param name="a_id">
        /// The wellknown SID <br/>
        /// http://support.microsoft.com/kb/243330/en-us
        /// </param>
        /// <param name="a_wkName">The wellnown group or user name</param>
        public VDAccessWellknownPath(string a_id, string a_wkName)
        {
            // No check is made that a_id is a valid SID string. It is stored as given.
            this.m_id = a_id;
            this.m_name = a_wkName;
        }

        #endregion Long Description

        #region IVDAccessPath Members

        /// <summary>
        /// Get the object type
        /// </summary>
        public AccessPathType PathType
        {
            // Fixed value: a wellknown path always reports Wellknown, whatever key it holds.
            get { return AccessPathType.Wellknown; }
        }

        /// <summary>
        /// Get the ACE type
        /// </summary>
        public VDACEType ACEType
        {
            get { return VDACEType.WellKnown; }
        }

        /// <summary>
        /// Get the UI dispaly name
        /// </summary>
        public string DisplayName
        {
            get { return m_name; }
        }

        /// <summary>
        /// Get/Set the object name; same as virtual directory name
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
        /// The SID - idenfifier for wellknown user
        /// </summary>
        public string Key
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }


        /// <summary>
        /// The item is a user
        /// </summary>
        /// <returns></returns>
        public bool IsUser()
        {
            // Always true, so wellknown groups are treated like users by callers of IsUser.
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
    }
}
