using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.License
{
	/// <summary>
	/// Summary description for CFGLicensePackageParm.
	/// </summary>
	[DataContract]
	public class CFGLicensePackageParm : ATVisualParamObject
	{
        #region <<Constants>>

        /// <summary>
        /// Constant for LicenseFileName. 
        /// </summary>
        public const string ParamLicenseFileName = "FileName";

        /// <summary>
        /// Constant for LicenseNumber. 
        /// </summary>
        public const string ParamLicenseNumber = "LicenseNumber";

        /// <summary>
        /// Constant for LicenseXmlStream. 
        /// </summary>
        public const string ParamLicenseXmlStream = "LicenseXmlStream";

        #endregion

        #region <<Fields>>

        /// <summary>
        /// Field for HardwareId. 
        /// </summary>
        private string hardwareId;

        #endregion

        #region <<Constructor>>

        /// <summary>
        /// Initializes a new instance of the <see cref="CFGLicensePackageParm"/> class.
        /// </summary>
        public CFGLicensePackageParm()
        {
            // Every value starts empty; HardwareId goes through its setter and becomes an empty
            // string.
            CheckResult = null;
            HardwareId = null;
            LicenseFileBytes = null;
            LicenseFileName = null;
            LicenseNumber = null;
            LicenseXml = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFGLicensePackageParm"/> class.
        /// </summary>
        /// <param name="fileBytes">The file bytes.</param>
        /// <param name="fileName">Name of the file.</param>
        public CFGLicensePackageParm(byte[] fileBytes, string fileName) : this()
        {
            // The file bytes are stored by reference; nothing here checks size or content.
            LicenseFileBytes = fileBytes;
            LicenseFileName = fileName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CFGLicensePackageParm"/> class.
        /// </summary>
        /// <param name="hardwareId">The hardware id.</param>
        public CFGLicensePackageParm(string hardwareId) : this()
        {
            // A null or whitespace id is stored as an empty string.
            HardwareId = hardwareId;
        }

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Gets or sets the check result.
        /// </summary>   
        /// <value>The check result.</value>   
        [DataMember]
        public string CheckResult { get; set; }

        /// <summary>
        /// Gets or sets HardwareId. 
        /// </summary>
        /// <value>The HardwareId.</value>
        [DataMember]
        public string HardwareId
        {
            // Never null after construction; a null can still arrive through deserialization,
            // which writes the property directly.
            get
            {
                return hardwareId;
            }
            private set
            {
                // Whitespace-only values become empty, but non-empty values are not trimmed.
                if (string.IsNullOrWhiteSpace(value))
                {
                    hardwareId = string.Empty;
                }
                else
                {
                    hardwareId = value;
                }
            }
        }
	
        /// <summary>
		/// Gets or sets LicenseFileBytes. 
		/// </summary>
		/// <value>The LicenseFileBytes.</value>
		[DataMember]
		public Byte[] LicenseFileBytes { get; set; }

		/// <summary>
		/// Gets or sets LicenseFileName. 
		/// </summary>
		/// <value>The LicenseFileName.</value>
		[DataMember]
		public string LicenseFileName { get; set; }

		/// <summary>
		/// Gets or sets the LicenseNumber. 
		/// </summary>
		/// <value>The LicenseNumber.</value>
		[DataMember]
		public string LicenseNumber { get; set; }

		/// <summary>
		/// Gets or sets the License XML stream. 
		/// </summary>
		/// <value>The license XML stream.</value>
		[DataMember]
		public string LicenseXml { get; set; }

        #endregion

        #region <<Common>>

        /// <summary>
        /// Null for instances built from a hardware id.
        /// </summary>
        public override string ToString()
        {
            return LicenseFileName;
        }

        #endregion
    }
}
