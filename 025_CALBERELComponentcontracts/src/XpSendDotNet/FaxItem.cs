/*
 * Collects everything needed to send one fax: the plain or HTML body, subject, timing, cover page
 * GUID, importance, sender, recipients and attachments. Attachments come in two sets, one for the
 * fax and one marked SentItem. Each set is a de-duplicated list of file names plus a single
 * stream. Callers fill the properties and use the Add methods, and ToString produces a multi-line
 * dump of all fields and recipients for logging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public class FaxItem
    {
        public string Body { get; set; }
        public string HtmlBody { get; set; }
        public XsDnBodyFormats BodyFormat { get; set; }
        public string Subject { get; set; }
        public DateTime SendTime { get; set; }
        public string SendOptions { get; set; }
        public string CoverPageGuid { get; set; }
        public XsDnImportance Importance { get; set; }
        public object Reserved { get; set; }
        public int TotalFaxPages { get; set; }
        /// <summary>
        /// The three nullable flags start as null, which keeps an unset flag distinct from an
        /// explicit false; string formatting prints null as empty text.
        /// </summary>
        public bool? IsConfigFailedFax { get; set; }
        public bool? IsConfigSuccessFax { get; set; }
        public bool? IsFaxCopyConfirmation { get; set; }

        /// <summary>
        /// The lists and Recipients are created by the constructor and cannot be replaced from
        /// outside, so they are never null. The streams stay null until an Add...Stream method is
        /// called.
        /// </summary>
        public Stream AttachmentStream { get; private set; }
        public List<string> AttachmentFileNames { get; private set; }
        public List<string> AttachmentFileNamesSentItem { get; private set; }
        public Stream AttachmentStreamSentItem { get; private set; }
        public List<XsDnRecipient> Recipients { get; private set; }
        public XsDnSender Sender { get; set; }

        /// <summary>
        /// SendTime is not set here and keeps the default DateTime value, DateTime.MinValue, until
        /// a caller assigns it. SendOptions starts as "Directly".
        /// </summary>
        public FaxItem()
        {
            Body = string.Empty;
            BodyFormat = XsDnBodyFormats.Plain;
            HtmlBody = string.Empty;
            Subject = string.Empty;
            SendOptions = "Directly";
            CoverPageGuid = CALBEREL.Atlas.ATGuid.EmptyGuid().ToString();
            Importance = XsDnImportance.Normal;
            AttachmentFileNames = new List<string>();
            AttachmentFileNamesSentItem = new List<string>();
            Recipients = new List<XsDnRecipient>();
            Sender = new XsDnSender();
            IsConfigFailedFax = null;
            IsConfigSuccessFax = null;
            IsFaxCopyConfirmation = null;
            TotalFaxPages = 0;
        }

        public void AddAttachmentFile(string a_fileName)
        {
            // Contains uses ordinal string equality, so an exact repeat is ignored, but the same
            // path written with different case or separators is stored twice.
            if (!AttachmentFileNames.Contains(a_fileName))
            {
                AttachmentFileNames.Add(a_fileName);
            }
        }

        public void AddAttachmentStream(Stream a_stream)
        {
            // Replaces any earlier stream instead of adding a second one. The item only holds the
            // reference and never disposes it.
            AttachmentStream = a_stream;
        }

        public void AddAttachmentFileSentItem(string a_fileName)
        {
            // Applies the same duplicate rule as AddAttachmentFile, to the SentItem list.
            if (!AttachmentFileNamesSentItem.Contains(a_fileName))
            {
                AttachmentFileNamesSentItem.Add(a_fileName);
            }
        }

        public void AddAttachmentStreamSentItem(Stream a_stream)
        {
            // Overwrites the previous SentItem stream, as AddAttachmentStream does for the main
            // stream.
            AttachmentStreamSentItem = a_stream;
        }

        public void AddRecipient(XsDnRecipient a_recipient)
        {
            // There is no duplicate check, so adding the same recipient twice keeps both entries.
            Recipients.Add(a_recipient);
        }

        public override string ToString()
        {
            StringBuilder log = new StringBuilder();
            //Helper function to get the Filenames
            Func<List<string>, string> enu = (List<string> list) =>
            {
                // Each file name goes on its own line, prefixed with "-> ". An empty list yields
                // an empty string, and "Empty" is returned only when building the text throws,
                // because the catch discards the exception.
                string fileNameText = "Empty";
                try
                {
                    StringBuilder fileNames = new StringBuilder();
                    list.ForEach(fileName =>
                    {
                        fileNames.AppendLine();
                        fileNames.AppendFormat("-> {0}", fileName);
                    });
                    fileNameText = fileNames.ToString();
                }
                catch (Exception)
                {
                    //Intentionally left empty, as this is ok
                }
                return fileNameText;
            };

            //Create the Log Text
            log.AppendLine("########### FaxItems Data - START #######################");
            log.AppendLine(String.Format("AttachmentFileNames: {0}", enu(AttachmentFileNames)));
            log.AppendLine(String.Format("AttachmentFileNameSentItem: {0}", enu(AttachmentFileNamesSentItem)));
            // Length is read only when the stream is non-null. A stream that doesn't support
            // seeking throws NotSupportedException here, and ToString does not catch it.
            log.AppendLine(String.Format("AttachmentStream: {0}", AttachmentStream == null ? "null" : String.Format("length: {0}", AttachmentStream.Length)));
            log.AppendLine(String.Format("AttachmentStreamSentItem: {0}", AttachmentStreamSentItem == null ? "null" : String.Format("length: {0}", AttachmentStreamSentItem.Length)));
            log.AppendLine(String.Format("Body: {0}", Body));
            log.AppendLine(String.Format("BodyFormat: {0}", BodyFormat));
            log.AppendLine(String.Format("CoverPageGuid: {0}", CoverPageGuid));
            log.AppendLine(String.Format("Importance: {0}", Importance));
            log.AppendLine(String.Format("IsConfigFailedFax: {0}", IsConfigFailedFax));
            log.AppendLine(String.Format("IsConfigSuccessFax: {0}", IsConfigSuccessFax));
            log.AppendLine(String.Format("IsFaxCopyConfirmation: {0}", IsFaxCopyConfirmation));
            log.AppendLine(String.Format("Sender: {0}", Sender));
            log.AppendLine(String.Format("SendOptions: {0}", SendOptions));
            log.AppendLine(String.Format("SendTime: {0}", SendTime));
            log.AppendLine(String.Format("Subject: {0}", Subject));
            log.AppendLine(String.Format("TotalFaxPages: {0}", TotalFaxPages));

            // Each recipient is appended on its own line using XsDnRecipient.ToString.
            Recipients.ForEach(rec => log.AppendLine(rec.ToString()));
            log.AppendLine("########### FaxItems Data - END #########################");
            return log.ToString();
        }
    }
}
