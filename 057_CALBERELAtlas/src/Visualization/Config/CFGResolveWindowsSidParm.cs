namespace CALBEREL.Atlas.Visualization.Config
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Cfg resolve windows sid.
    /// </summary>
    [DataContract]
    public class CFGResolveWindowsSidParm : ATVisualParamObject
    {
        #region Fields

        /// <summary>
        /// The windows sid.
        /// </summary>
        [DataMember]
        private string m_windowsSid;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGResolveWindowsSidParm()
        {
        }
        #endregion

        #region Class Properties

        /// <summary>
        /// Gets or sets the windows sid.
        /// </summary>
        /// <value>The windows sid.</value>
        public string WindowsSid
        {
            get
            {
                return m_windowsSid;
            }

            set
            {
                m_windowsSid = value;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a string that represents the current object.
        /// <returns>A string that represents the current object.</returns>
        /// </summary>
        public override string ToString()
        {
            // Returns null when no sid has been set.
            return WindowsSid;
        }

        #endregion
    }
}
