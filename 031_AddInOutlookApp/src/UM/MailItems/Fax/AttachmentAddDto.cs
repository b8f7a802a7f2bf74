/*
 * Value pair of an entry ID and an attachment file name, set only by the constructor.
 */
namespace AddInOutlookApp.UM.MailItems.Fax
{
    internal struct AttachmentAddDto
    {
        #region Public Properties

        public string EntryId { get; private set; }
        public string AttachmentFileName { get; private set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Chaining to this() zero-initializes the struct so its auto-properties may be assigned.
        /// </summary>
        public AttachmentAddDto(string a_entryId, string a_attachmentFileName)
            : this()
        {
            this.EntryId = a_entryId;
            this.AttachmentFileName = a_attachmentFileName;
        }

        #endregion
    }
}
