using System.IO;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// A received fax handed to the fax viewer: the downloaded attachment and the journal data
    /// written to the [XpFax] section of the control file.
    /// </summary>
    public class ReceivedFaxData : UmMessageData
    {
        public string AttachmentName { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string ReceivedDateTime { get; set; }

        public string NumberOfPages { get; set; }

        public string SenderId { get; set; }

        public bool IsInvalidAttachment()
        {
            return string.IsNullOrEmpty(AttachmentName) || !File.Exists(AttachmentName);
        }
    }
}
