namespace CALBEREL.Atlas.Visualization.Config
{
    using System.Collections.Generic;
    using System.Data;
    using System.Runtime.Serialization;

    /// <summary>
    /// Holds either a data set or a hash list; each constructor fills the other with an empty
    /// instance so neither getter returns null unless null is passed in.
    /// </summary>
    [DataContract]
    public class CFGResourceListResultParm : ATVisualParamObject
    {
        #region Fields

        /// <summary>
        /// The result hash.
        /// </summary>
        [DataMember]
        private Dictionary<string, string> m_resourceHashList = null;

        /// <summary>
        /// The resource list
        /// </summary>
        [DataMember]
        private DataSet m_resourceList;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGResourceListResultParm(DataSet a_resourceList)
        {
            m_resourceList = a_resourceList;
            m_resourceHashList = new Dictionary<string, string>();
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGResourceListResultParm(Dictionary<string, string> a_resourceHashList)
        {
            m_resourceList = new DataSet();
            // The dictionary is stored by reference and may be null if passed so.
            m_resourceHashList = a_resourceHashList;
        }
        #endregion

        #region Class Properties

        /// <summary>
        /// Gets the result hash.
        /// </summary>
        /// <value>The result hash.</value>
        public Dictionary<string, string> ResourceListHashtable
        {
            get
            {
                return m_resourceHashList;
            }
        }

        /// <summary>
        /// Gets the resource list.
        /// </summary>
        /// <value>The resource list.</value>
        public DataSet ResourceList
        {
            get
            {
                return m_resourceList;
            }
        }

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            return "CFGResourceListResultParm";
        }

        #endregion
    }
}
