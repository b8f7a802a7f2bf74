namespace CALBEREL.Atlas.Visualization.Config
{
    using CALBEREL.Atlas.DirectoryConnector;
    using System;
    using System.Runtime.Serialization;
    /// <summary>
    /// Base class for all directory objects
    /// </summary>
    [DataContract]
    public class CFGBaseDirectoryObjectWithDCObjectInfo : ATVisualParamObject
    {
        #region Fields

        /// <summary>
        /// The directory connector object info.
        /// </summary>
        [DataMember]
        private IDCObjectInfo dcObjectInfo;

        #endregion

        #region Constructors
        public CFGBaseDirectoryObjectWithDCObjectInfo()
            : base()
        {
            // Starts with no directory connector information attached.
            DCObjectInfo = null;
        }
        #endregion

        #region  Class Properties

        /// <summary>
        /// Gets or sets the dc object info.
        /// </summary>
        /// <value>The dc object info.</value>
        public IDCObjectInfo DCObjectInfo
        {
            get
            {
                return dcObjectInfo;
            }

            set
            {
                dcObjectInfo = value;
            }
        }

        /// <summary>
        /// Returns the type name, not data from the instance.
        /// </summary>
        public override String ToString()
        {
            return "CFGBaseDirectoryObjectWithDCObjectInfo";
        }
        #endregion
    }
}
