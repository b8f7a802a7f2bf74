using System.Collections.Generic;

namespace CALBEREL.Component.contracts.Fax
{
    /// <summary>
    /// Data passed in to fill the fax settings dialog: sender data, local and server cover page
    /// lists, field names and the edit permissions. None of the properties is initialised, so each
    /// is null until it is assigned.
    /// </summary>
    public class WordGetSettingsInitData
    {
        /// <summary>
        /// Gets or sets the sender data. 
        /// </summary>
        /// <value>The sender data.</value>
        public Dictionary<string, string> SenderData { get; set; }
        /// <summary>
        /// Gets or sets the fax cover page list local.
        /// </summary>
        /// <value>The fax cover page list local.</value>
        public List<FaxCoverPage> FaxCoverPageListLocal { get; set; }
        /// <summary>
        /// Gets or sets the fax cover page list server.
        /// </summary>
        /// <value>The fax cover page list server.</value>
        public List<FaxCoverPage> FaxCoverPageListServer { get; set; }
        /// <summary>
        /// Gets or sets the field names.
        /// </summary>
        /// <value>The field names.</value>
        public string[] FieldNames { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is edit fax format.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is edit fax format; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditFaxFormat { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is edit cover page.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is edit cover page; otherwise, <c>false</c>.
        /// </value>
        public bool IsEditCoverPage { get; set; }
        /// <summary>
        /// Gets or sets a value indicating whether this instance is send via internal interface.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is send via internal interface; otherwise, <c>false</c>.
        /// </value>
        public bool IsSendViaInternalInterface { get; set; }
    }
}
