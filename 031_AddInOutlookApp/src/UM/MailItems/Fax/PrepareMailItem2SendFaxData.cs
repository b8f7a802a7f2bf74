/*
 * Holds the result of preparing a mail item as a fax: two flags and two path lists, one for
 * sending and one for the sent item.
 */
using System.Collections.Generic;

namespace AddInOutlookApp.UM.MailItems.Fax
{
    internal class PrepareMailItem2SendFaxData
    {
        #region Public Properties

        public bool PrepareSucceeded { get; set; }
        public bool SendViaOutlook { get; set; }
        /// <summary>
        /// Setter is private, but the list itself can be changed by callers, bypassing the
        /// duplicate check.
        /// </summary>
        public List<string> Paths2AttachmentFiles { get; private set; }
        public List<string> Paths2AttachmentFiles4SentItem { get; private set; }

        #endregion

        #region Constructor

        public PrepareMailItem2SendFaxData()
        {
            this.Paths2AttachmentFiles = new List<string>();
            this.Paths2AttachmentFiles4SentItem = new List<string>();
        }

        #endregion

        #region Public Methods

        public void Add_Path2AttachmentFile(string a_path)
        {
            // Contains compares strings ordinally, so paths differing only in case are both kept.
            if (this.Paths2AttachmentFiles.Contains(a_path)) return;
            this.Paths2AttachmentFiles.Add(a_path);
        }
        public void Add_Path2AttachmentFile4SentItem(string a_path)
        {
            if (this.Paths2AttachmentFiles4SentItem.Contains(a_path)) return;
            this.Paths2AttachmentFiles4SentItem.Add(a_path);
        }

        #endregion
    }
}
