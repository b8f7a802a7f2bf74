using CALBEREL.Atlas.VDir.Contacts;

namespace CALBEREL.XPhone.Classes
{
    /// <summary>
    /// One recipient of a fax or SMS written to a ".grp" control file (see UMFaxSmsControlFile):
    /// the number and, if known, the contact whose fields are written with it.
    /// </summary>
    public class UmMessageData
    {
        public VDCContact Recipient { get; set; }

        public string Number { get; set; }

        public bool RecipientExists()
        {
            return Recipient != null;
        }

        public bool IsNumberMissing()
        {
            return string.IsNullOrWhiteSpace(Number);
        }
    }
}
