namespace CALBEREL.Atlas.Visualization.Config
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// Cfg resource list result.
    /// </summary>
    [DataContract]
    public class CFGResourceListResult :
                IATVisualActionResult,
                IExtensibleDataObject
    {
        #region Fields

        /// <summary>
        /// The result parm.
        /// </summary>
        [DataMember]
        private CFGResourceListResultParm m_resultParm;

        /// <summary>
        /// The available pages.
        /// </summary>
        [DataMember]
        private int m_availablePages;

        /// <summary>
        /// The last change timestamp of the visualisation webservice cache.
        /// </summary>
        [DataMember]
        private DateTime m_modifyTimeStamp = DateTime.MinValue;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGResourceListResult(CFGResourceListResultParm a_resultParm)
        {
            // Zero available pages by default, for results without paging.
            m_availablePages = 0;
            m_resultParm = a_resultParm;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public CFGResourceListResult(CFGResourceListResultParm a_resultParm,
                                     int a_availablePages)
        {
            m_availablePages = a_availablePages;
            m_resultParm = a_resultParm;
        }
        #endregion

        #region Class Properties

        /// <summary>
        /// Gets the available pages.
        /// </summary>
        /// <value>The available pages.</value>
        public int AvailablePages
        {
            get
            {
                return m_availablePages;
            }
        }

        /// <summary>
        /// The time stamp the visualisation webservice cache was modified.
        /// </summary>
        public DateTime ModifyTimeStamp
        {
            get
            {
                return m_modifyTimeStamp;
            }

            set
            {
                m_modifyTimeStamp = value;
            }
        }

        /// <summary>
        /// Gets the param.
        /// </summary>
        /// <value>The param.</value>
        public IATVisualParamObject Param
        {
            get
            {
                return m_resultParm;
            }
        }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>The result.</value>
        public ATVisualServices.EnActionResult Result
        {
            get
            {
                // Always OK; this result type never reports a failure.
                return ATVisualServices.EnActionResult.Ok;
            }
        }
        #endregion

        #region IExtensibleDataObject Members

        /// <summary>
        /// Used for backward compatible serialization issues
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region Serialization Helper

        /// <summary>
        /// Restores the UTC kind lost in transport so cache timestamps compare correctly.
        /// </summary>
        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            m_modifyTimeStamp = DateTime.SpecifyKind(m_modifyTimeStamp, DateTimeKind.Utc);
        }
        #endregion
    }
}
