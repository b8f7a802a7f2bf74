using System;

namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// Access path for an Active Directory user or group
    /// </summary>
    [Serializable]
    public class VDAccessADPath : IVDAccessPath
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
        /// The AD DN
        /// </summary>
        string m_dn;

        /// <summary>
        /// The GUID for the item
        /// </summary>
        string m_guid;

        /// <summary>
        /// The AD object SID
        /// </summary>
        byte[] m_sid;


        /// <summary>
        /// Last search used for searching
        /// </summary>
        private AccessPathSearch m_search;


        /// <summary>
        /// The ObjectType attribute for catching the ADs for VDirCfg
        /// </summary>
        int m_objectType;

        /// <summary>
        /// The AD "sAMAccountType" property
        /// </summary>
        int m_accountType;

        /// <summary>
        /// The AD "sAMAccountName" property
        /// </summary>
        string m_accountName;

        /// <summary>
        /// ACE Type
        /// </summary>
        VDACEType m_aceType = VDACEType.WellKnown;

        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// New instance of the object.
        /// </summary>
        public VDAccessADPath ()
        {
        }

            /// <summary>
        /// Constructor of VDAccessPath object.
        /// </summary>
        /// <param name="a_sid">The user/group SID</param>
        /// <param name="a_dn">The user/group AD DN</param>
        /// <param name="a_name">The user/group name</param>
        /// <param name="a_displayName">The user/group display name</param>
        /// <param name="a_isUser"><c>true</c> means the originial object is user; <c>false</c> group</param>
        public VDAccessADPath(byte[] a_sid, string a_dn, string a_name, string a_displayName, bool a_isUser)
        {
            // The SID array is stored by reference, so later changes the caller makes to the array
            // are visible here.
            m_sid = a_sid;
            m_dn = a_dn;
            m_displayName = a_displayName;
            m_name = a_name;

            // user/group
            if (a_isUser)
                m_aceType = VDACEType.WindowsUser;
            else
                m_aceType = VDACEType.WindowsGroup;
        }

        /// <summary>
        /// Constructor of VDAccessPath object.
        /// </summary>
        /// <param name="a_sid">The user/group SID</param>
        /// <param name="a_dn">The user/group AD DN</param>
        /// <param name="a_name">The user/group name</param>
        /// <param name="a_isUser"><c>true</c> means the originial object is user; <c>false</c> group</param>
        public VDAccessADPath(byte[] a_sid, string a_dn, string a_name, bool a_isUser)
            : this(a_sid, a_dn, a_name, a_name, a_isUser)
        {
            // do nothing
        }

        /// <summary>
        /// Constructor for user objects
        /// </summary>
        /// <param name="a_sid">The user SID</param>
        /// <param name="a_dn">The user AD DN</param>
        /// <param name="a_name">The user name</param>
        public VDAccessADPath(byte[] a_sid, string a_dn, string a_name)
            : this(a_sid, a_dn, a_name, a_name, true)
        {
            // do nothing
        }
        #endregion Constructors



        #region IVDAccessPath Members

        /// <summary>
        /// Get the object type; must return the AccessPathType.AD value
        /// </summary>
        public AccessPathType PathType
        {
            get { return AccessPathType.AD; }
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
        /// The DN
        /// </summary>
        public string Key
        {
            get
            {
                // The key of an AD path is its DN, not the GUID or the SID.
                return m_dn;
            }
            set
            {
                m_dn = value;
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
                // Values other than the Windows user or Windows group values are ignored, so the
                // ACE type stays within those two once a constructor has run.
                if ((VDACEType.WindowsGroup == value) || (VDACEType.WindowsUser == value))
                    m_aceType = value;
            }
        }

        /// <summary>
        /// The item is a user
        /// </summary>
        /// <returns></returns>
        public bool IsUser()
        {
            // Both groups and users count as "user" here; only domain and other objects give
            // false. The default ObjectType of 0 also gives false.
            if (VDAccessADPath.ADObjectGroup == this.m_objectType)
                return true;
            if (VDAccessADPath.ADObjectUser == this.m_objectType)
                return true;
            return false;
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


        #region public properties

        /// <summary>
        /// User GUID.
        /// </summary>
        public string Guid
        {
            get 
            { 
                return this.m_guid;
            }
            set
            {
                m_guid = value;
            }
        }

        /// <summary>
        /// User SID
        /// </summary>
        public byte[] Sid
        {
            get
            {
                return this.m_sid;
            }
            set
            {
                m_sid = value;
            }
        }

        #region Object Type Constants

        //! "ObjectType"
        public const int ADObjectOther = 0;

        /// <summary>
        /// Domain
        /// </summary>
        public const int ADObjectDomain = 1;

        //! Group
        public const int ADObjectGroup = 2;

        //! User
        public const int ADObjectUser = 3;

        #endregion Object Type Constants


        /// <summary>
        /// ObjectType
        /// </summary>
        public int ObjectType
        {
            get
            {
                return this.m_objectType;
            }
            set
            {
                // Negative values are ignored and the previous value is kept. Values above 3 are
                // stored even though no constant is defined for them.
                if (value < 0)
                    return;

                m_objectType = value;
            }
        }

        /// <summary>
        /// AD AccountType attribute
        /// </summary>
        public int AccountType
        {
            get
            {
                return this.m_accountType;
            }
            set
            {
                m_accountType = value;
            }
        }


        /// <summary>
        /// AD AccountName attribute
        /// </summary>
        public string AccountName
        {
            get
            {
                return this.m_accountName;
            }
            set
            {
                m_accountName = value;
            }
        }

        #endregion public properties
    }
}
