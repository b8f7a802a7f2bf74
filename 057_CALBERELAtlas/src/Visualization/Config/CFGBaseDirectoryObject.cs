namespace CALBEREL.Atlas.Visualization.Config
{
    using System.Runtime.Serialization;
    /// <summary>
    /// Base class for all directory objects
    /// </summary>
    [DataContract]
    public class CFGBaseDirectoryObject : CFGBaseDirectoryObjectWithDCObjectInfo
    {
        #region Params
        /// <summary>
        /// Parameter Name.
        /// </summary>
        public const string ParamName = "m_name";

        /// <summary>
        /// Parameter Description.
        /// </summary>
        public const string ParamDescription = "m_description";
        #endregion

        #region Fields

        /// <summary>
        /// The parent guid.
        /// </summary>
        [DataMember]
        protected string m_parentGuid;

        /// <summary>
        /// The object guid.
        /// </summary>
        [DataMember]
        protected string m_objectGuid;

        /// <summary>
        /// The name.
        /// </summary>
        [DataMember]
        protected string m_name;

        /// <summary>
        /// The description.
        /// </summary>
        [DataMember]
        protected string m_description;

        #endregion

        #region Constructors
        /// <summary>
        /// Name and description start null; the guids are stored as given, with no check.
        /// </summary>
        public CFGBaseDirectoryObject(string a_parentGuid, string a_objectGuid)
            : base()
        {
            m_description = null;
            m_name = null;
            m_objectGuid =  a_objectGuid;
            m_parentGuid = a_parentGuid;
        }
        #endregion

        #region Class Properties

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description
        {
            get
            {
                return m_description;
            }
            set
            {
                m_description = value;
            }
        }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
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
        /// Gets or sets the object guid.
        /// </summary>
        /// <value>The object guid.</value>
        public string ObjectGuid
        {
            get
            {
                return m_objectGuid;
            }
            set
            {
                m_objectGuid = value;
            }
        }

        /// <summary>
        /// Gets or sets the parent guid.
        /// </summary>
        /// <value>The parent guid.</value>
        public string ParentGuid
        {
            get
            {
                return m_parentGuid;
            }
            set
            {
                m_parentGuid = value;
            }
        }

        #endregion
    }
}
