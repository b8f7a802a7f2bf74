/*
 * Builds an Outlook mail item through late-bound COM automation and opens it on screen instead of
 * sending it. The constructor stores the subject, recipients, body sections and attachment paths,
 * and replaces null recipients or sections with empty collections. TryCreate starts Outlook by its
 * ProgID and creates the item. It sets the subject and the semicolon-joined recipients, renders
 * the sections into an HTML body through CreateMailBody and its static helpers, adds the
 * attachments, and then displays the item. The COM wrappers it obtains are released in finally
 * blocks.
 */
using System;
using System.Net.Mail;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;


namespace CALBEREL.XPhone.Classes
{

    public class OutlookMail
    {
        // Outlook OlItemType.olMailItem
        private const int OutlookMailItemType = 0;

        // Outlook OlBodyFormat.olFormatHTML
        private const int OutlookHtmlBodyFormat = 2;

        private readonly string m_subject;
        private readonly MailAddressCollection m_to;

        private readonly List<OutlookMailBodySection> m_outlookMailBodySections;

        private readonly string[] m_attachmentPaths;

        /// <summary>
        /// Through params, a caller that passes no paths gets an empty array. Only an explicit null
        /// leaves m_attachmentPaths null, and AddAttachmentsToOutlookMail checks for that case.
        /// </summary>
        public OutlookMail(string a_subject = "", MailAddressCollection a_to = null, 
            List<OutlookMailBodySection> a_outlookMailBodySections = null,  params string[] a_attachmentPaths)
        {
            m_subject = a_subject;
            m_attachmentPaths = a_attachmentPaths;
            m_outlookMailBodySections = a_outlookMailBodySections ?? new List<OutlookMailBodySection>();
            m_to = a_to ?? new MailAddressCollection();
        }

        /// <summary>
        /// On success it returns true. Any failure is logged and rethrown, so the method never
        /// returns false. Each MailAddress is joined through its ToString, which gives a
        /// semicolon-separated To line.
        /// </summary>
        public bool TryCreate()
        {
            dynamic applicationDynamicInstance = null;
            dynamic mailDynamicInstance = null;

            try
            {
                applicationDynamicInstance = (dynamic)Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));

                mailDynamicInstance = applicationDynamicInstance.CreateItem(OutlookMailItemType);

                // Set mail Subject line
                mailDynamicInstance.Subject = m_subject;

                // Set mail Recipients
                mailDynamicInstance.To = string.Join(";", m_to);

                // Set content type of the text contained in the message body to HTML.
                mailDynamicInstance.BodyFormat = OutlookHtmlBodyFormat;

                // Set mail Body
                mailDynamicInstance.HTMLBody = CreateMailBody();

                // Add attachments to the mail
                AddAttachmentsToOutlookMail(mailDynamicInstance);

                // Display only opens the item in a window and does not send it. It runs last, so
                // the user sees the fully filled item.
                mailDynamicInstance.Display();
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
                throw;
            }
            finally
            {
                // Releases the unmanaged COM object
                if (mailDynamicInstance != null)
                {
                    // The mail item is released before the application that created it.
                    // ReleaseComObject drops the reference held by the runtime wrapper.
                    Marshal.ReleaseComObject(mailDynamicInstance);
                }

                // Releases the unmanaged COM object
                if (applicationDynamicInstance != null)
                {
                    Marshal.ReleaseComObject(applicationDynamicInstance);
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a fixed head and a styled body. For each section it adds a bold dashed title, the
        /// section text as given, an optional key/value table and two line breaks. Text and values
        /// are not HTML-encoded, so any markup in them passes through. If an exception occurs, it
        /// is logged and swallowed, and the partial HTML built up to that point is returned.
        /// </summary>
        private string CreateMailBody()
        {
            var mailBody = new StringBuilder();
            try
            {
                mailBody.AppendLine("<html><head><title></title></head>");
                mailBody.AppendLine("<body style=\"font-family:sans-serif; font-size:9pt; font-color:black;\">");

                foreach (OutlookMailBodySection outlookMailBodySection in m_outlookMailBodySections)
                {
                    mailBody.AppendLine(CreateTitleString(outlookMailBodySection.Title));

                    mailBody.AppendLine(outlookMailBodySection.Text);

                    AppendKeyValueTable(mailBody, outlookMailBodySection.AdditionalContentKeyValueTable);

                    mailBody.AppendLine("<br><br>");
                }
                mailBody.AppendLine("</body></html><br><br><br><br>");
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(ex);
            }
            return mailBody.ToString();
        }

        /// <summary>
        /// Attachments are added in array order. Each returned attachment wrapper is released at
        /// once and the variable is set to null, so the finally block releases it only if an
        /// exception left it set, and never twice.
        /// </summary>
        private void AddAttachmentsToOutlookMail(dynamic a_objectOutlookMail)
        {
            if (m_attachmentPaths == null)
            {
                return;
            }

            dynamic mailAttachmentsDynamicInstance = null;
            dynamic fileAttachmentDynamicInstance = null;
            try
            {
                mailAttachmentsDynamicInstance = a_objectOutlookMail.Attachments;

                foreach (string attachmentPath in m_attachmentPaths)
                {
                    fileAttachmentDynamicInstance = mailAttachmentsDynamicInstance.Add(attachmentPath);

                    // Releases the unmanaged COM object
                    if (fileAttachmentDynamicInstance != null)
                    {
                        Marshal.ReleaseComObject(fileAttachmentDynamicInstance);
                    }

                    fileAttachmentDynamicInstance = null;
                }
            }
            finally
            {
                if (mailAttachmentsDynamicInstance != null)
                {
                    Marshal.ReleaseComObject(mailAttachmentsDynamicInstance);
                }

                if (fileAttachmentDynamicInstance != null)
                {
                    Marshal.ReleaseComObject(fileAttachmentDynamicInstance);
                }
            }
        }

        private static void AppendKeyValueTable(StringBuilder a_mailBody, List<KeyValuePair<string, string>> a_keyValuePairs)
        {
            // An empty list writes no table at all. A null list throws here, and the catch in
            // CreateMailBody handles it.
            if (a_keyValuePairs.Count == 0)
            {
                return;
            }

            a_mailBody.AppendLine("<table style=\"font-family:sans-serif; font-size:9pt; font-color:black;\">");

            foreach (KeyValuePair<string, string> keyValuePair in a_keyValuePairs)
            {
                a_mailBody.AppendLine(CreateKeyValueRowString(keyValuePair));
            }

            a_mailBody.AppendLine("</table>");
        }

        /// <summary>
        /// For the title "Call" this gives "&lt;b&gt;---------- Call
        /// ----------&lt;/b&gt;&lt;br&gt;".
        /// </summary>
        private static string CreateTitleString(string a_title) => "<b>---------- " + a_title + " ----------</b><br>";

        private static string CreateTableColumnString(string a_content, int a_widthInPx)
            => $"<td width=\"{a_widthInPx}px;\">{a_content}</td>";

        /// <summary>
        /// The key gets a trailing colon. For example, the pair ("Number", "123") with the default
        /// widths gives "&lt;tr&gt;&lt;td width=\"200px;\"&gt;Number:&lt;/td&gt;&lt;td
        /// width=\"350px;\"&gt;123&lt;/td&gt;&lt;/tr&gt;".
        /// </summary>
        private static string CreateKeyValueRowString(KeyValuePair<string, string> a_keyValuePair, 
            int a_keyWidthInPx = 200, int a_valueWidthInPx = 350)
        {
            string keyContent = CreateTableColumnString(a_keyValuePair.Key + ":", a_keyWidthInPx);
            string valueContent = CreateTableColumnString(a_keyValuePair.Value, a_valueWidthInPx);
            return "<tr>" + keyContent + valueContent + "</tr>";
        }
    }
}
