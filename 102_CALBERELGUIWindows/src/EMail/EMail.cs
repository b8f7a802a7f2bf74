namespace CALBEREL.GUI.Windows.EMail {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using CALBEREL.GUI.Windows.COM;

    /// <summary>
    /// Provides a class to create an e-mail within several e-mail clients (Lotus Notes and Microsoft Outlook).
    /// Please take care: This class will create a new COM object each time you call a method or a property of this instance.
    /// For example: The call "EMail.CreateEMailOutlook" will generate two COM objects: One for the created Outlook instance and one additional for the newly created mail item.
    /// So dispose this instance after you create the email!
    /// </summary>
    public class EMail
        : IDisposable {
        /// <summary>
        /// Passed to every Invoke call in this class; Dispose releases each entry with
        /// Marshal.ReleaseComObject, ignoring failures.
        /// </summary>
        private List<object> comObjects;
        private bool disposed;
        private EMailClient mailClientNotes;
        private object mailClientNotesLock;
        private EMailClient mailClientOutlook;
        private object mailClientOutlookLock;

        /// <summary>
        /// Runs on the thread pool, and the double-checked lock means only one Outlook client is
        /// built per EMail instance. Concurrent or later callers get that same client. It attaches
        /// to a running Outlook, or else starts one and logs on to MAPI.
        /// </summary>
        private Task<EMailClient> EMailClientOutlook {
            get {
                return Task.Run<EMailClient>(() => {
                    if (mailClientOutlook == null) {
                        lock (mailClientOutlookLock) {
                            if (mailClientOutlook == null) {
                                bool instanceCreated = false;
                                object instance = null;

                                // Detection goes by process name only, so a running Outlook is
                                // attached to and never logged on again here.
                                if (IsAlreadyRunningOutlook) {
                                    // Outlook is already running: Just get the currently running instance.
                                    instance = System.Runtime.InteropServices.Marshal.GetActiveObject("Outlook.Application");
                                }
                                else {
                                    // Outlook is not yet started: Create a new instance.
                                    instance = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
                                    // Only an Outlook started here is marked as created, and
                                    // Dispose releases Instance only in that case.
                                    instanceCreated = true;

                                    // Logon MAPI.
                                    object mapiNamespace = instance.Invoke(new InvokeParams() { { "GetNamespace", "MAPI" } }, comObjects);
                                    // Logon passes null for profile and password and Missing.Value
                                    // for the two remaining optional arguments.
                                    mapiNamespace.Invoke(new InvokeParams() { { "Logon", null, null, Missing.Value, Missing.Value } }, comObjects);
                                }

                                mailClientOutlook = new EMailClient(instance, instanceCreated, EMailClientTypes.Outlook);
                            }
                        }
                    }

                    return mailClientOutlook;
                });
            }
        }

        private static bool IsAlreadyRunningOutlook {
            get {
                return Process.GetProcessesByName("OUTLOOK").Length > 0;
            }
        }

        private void CreateEMailOutlook(EMailClient mailClient, string mailSubject, string mailBody, IEnumerable<EMailAttachment> mailAttachments, bool display) {
            // Create a new mail item.
            object mailItem = null;

            if ((mailItem = mailClient.Instance.Invoke(new InvokeParams() { { "CreateItem", new object[] { 0 } } }, comObjects)) != null) {
                // Set mail properties.
                mailItem.Invoke(new InvokeParams() { { "Subject", new object[] { mailSubject }, BindingFlags.SetProperty }, { "Body", new object[] { mailBody }, BindingFlags.SetProperty } }, comObjects);

                // Add mail attachments.
                if (mailAttachments != null && mailAttachments.Count() > 0) {
                    object mailAttachmentsObjects = null;

                    if ((mailAttachmentsObjects = mailItem.Invoke(new InvokeParams() { { "Attachments", BindingFlags.GetProperty } }, comObjects)) != null) {
                        foreach (EMailAttachment mailAttachment in mailAttachments) {
                            object mailAttachmentObject = null;

                            // For embedded attachments, the property set below stores the
                            // attachment Id, which the cid: image references in HTMLBody point to.
                            if ((mailAttachmentObject = mailAttachmentsObjects.Invoke(new InvokeParams() { { "Add", mailAttachment.File, mailAttachment.Embedded ? 5 : 1, Missing.Value, Missing.Value } }, comObjects)) != null && mailAttachment.Embedded) {
                                object mailAttachmentPropertyAccessor = mailAttachmentObject.Invoke(new InvokeParams() { { "PropertyAccessor", BindingFlags.GetProperty } }, comObjects);
                                mailAttachmentPropertyAccessor.Invoke(new InvokeParams() { { "SetProperty", "http://schemas.microsoft.com/mapi/proptag/0x3712001E", mailAttachment.Id } }, comObjects);
                            }
                        }

                        // Copy and paste the embedded images in the mail body.
                        IEnumerable<EMailAttachment> mailAttachmentsEmbedded = mailAttachments.Where(a => a.Embedded);

                        if (mailAttachmentsEmbedded != null && mailAttachmentsEmbedded.Count() > 0) {
                            // This replaces the plain body. With two embedded attachments whose
                            // Ids are A and B, it yields "<body><p>text<br /><br /></p><p><img
                            // src="cid:A" /></p><p><img src="cid:B" /></p></body>".
                            mailItem.Invoke(new InvokeParams() { { "HTMLBody", new object[] { string.Format("<body><p>{0}<br /><br /></p>{1}</body>", mailBody, string.Concat(mailAttachmentsEmbedded.Select(a => "<p>" + "<img src=\"cid:" + a.Id + "\" />" + "</p>"))) }, BindingFlags.SetProperty } }, comObjects);
                        }
                    }
                }

                // Open mail window.
                if (display) {
                    mailItem.Invoke(new InvokeParams() { "Display" }, comObjects);
                }
            }
        }

        /// <summary>
        /// Every call opens a new memo form, not only the first one. The task then polls every 500
        /// ms until the current document is a new "Memo". The do/while runs at most 121 times,
        /// about 60.5 seconds, and then returns the client even if no memo appeared.
        /// </summary>
        private Task<EMailClient> EMailClientNotes {
            get {
                Process.Start("Notes:///0000000000000E00/Memo?OpenForm");

                return Task.Run<EMailClient>(() => {
                    if (mailClientNotes == null) {
                        lock (mailClientNotesLock) {
                            if (mailClientNotes == null) {
                                // The Notes workspace is always marked as created, so Dispose
                                // always releases it.
                                mailClientNotes = new EMailClient(Activator.CreateInstance(Type.GetTypeFromProgID("Notes.NotesUIWorkspace")), true, EMailClientTypes.Notes);
                            }
                        }
                    }

                    int tries = 0;
                    object mailDocument = null;
                    bool isMailDocument = false;
                    bool isNewDocument = false;

                    do {
                        Thread.Sleep(500);

                        mailDocument = mailClientNotes.Instance.Invoke(new InvokeParams() { { "CurrentDocument", BindingFlags.GetProperty } }, comObjects);

                        if (mailDocument != null) {
                            // object.Equals makes a null field text count as not a memo instead of
                            // throwing.
                            isMailDocument = object.Equals(mailDocument.Invoke(new InvokeParams() { { "FieldGetText", "Form" } }, comObjects), "Memo");
                            isNewDocument = (bool) mailDocument.Invoke(new InvokeParams() { { "IsNewDoc", BindingFlags.GetProperty } }, comObjects);
                        }
                    } while ((tries++ < 120) && ((mailDocument == null) || (!isMailDocument || !isNewDocument)));

                    return mailClientNotes;
                });
            }
        }

        private static bool IsAlreadyRunningNotes {
            get {
                // Any one of these three process names counts as Notes running.
                return (Process.GetProcessesByName("nlnotes").Length > 0) || (Process.GetProcessesByName("notes").Length > 0) || (Process.GetProcessesByName("notes2").Length > 0);
            }
        }

        /// <summary>
        /// Works on whatever document is current in Notes. It relies on the memo opened by
        /// GetEMailClient still having focus. The display flag has no effect for Notes.
        /// </summary>
        private void CreateEMailNotes(EMailClient mailClient, string mailSubject, string mailBody, IEnumerable<EMailAttachment> mailAttachments, bool display) {
            object mailDocument = null;

            // Get the created (current) Lotus Notes e-mail document.
            if ((mailDocument = mailClient.Instance.Invoke(new InvokeParams() { { "CurrentDocument", BindingFlags.GetProperty } }, comObjects)) != null) {
                // Set mail subject and body.
                object body = null;

                // The calls run in this order: set the subject, move the cursor to Body, insert
                // the text, then read the current field. That result is later passed to
                // GetFirstItem.
                if ((body = mailDocument.Invoke(new InvokeParams() { { "FieldSetText", "Subject", mailSubject }, { "GotoField", "Body" }, { "InsertText", mailBody }, { "CurrentField", BindingFlags.GetProperty } }, comObjects)) != null) {
                    // Refresh mail body.
                    mailDocument.Invoke(new InvokeParams() { { "Refresh", true } }, comObjects);

                    // Create an "in-between" Notes document (because attachments cannot be added to an already opened e-mail document or e-mail document field).
                    object edocument = null;
                    object rtItem = null;

                    // A null attachment sequence is treated as empty.
                    foreach (EMailAttachment mailAttachment in mailAttachments ?? Enumerable.Empty<EMailAttachment>()) {
                        if (mailAttachment.Embedded) {
                            // Embedded images are imported at the cursor in the open editor. The
                            // filter name comes from the file extension, and an unlisted extension
                            // passes an empty filter.
                            mailDocument.Invoke(new InvokeParams() { { "InsertText", "\n\n" }, { "Import", GetNotesFilterFromFile(mailAttachment.File), mailAttachment.File } }, comObjects);
                        }
                        else {
                            // The back-end document and its rich-text item are fetched once, on
                            // the first regular attachment, and reused for the rest.
                            if (edocument == null) {
                                edocument = mailDocument.Invoke(new InvokeParams() { { "Document", BindingFlags.GetProperty } }, comObjects);
                            }

                            if (edocument != null) {
                                if (rtItem == null) {
                                    rtItem = edocument.Invoke(new InvokeParams() { { "GetFirstItem", body } }, comObjects);
                                }

                                if (rtItem != null) {
                                    rtItem.Invoke(new InvokeParams() { { "AppendText", "\n\n" }, { "EmbedObject", 1454, string.Empty, mailAttachment.File, string.Empty }, { "Update" } }, comObjects);
                                }
                            }
                        }
                    }

                    // Only reached when at least one regular attachment was appended. The back-end
                    // document is reopened in a new editor so the appended attachments show, and
                    // then the old editor is closed.
                    if ((edocument != null) && (rtItem != null)) {
                        // Open the Notes document for editing.
                        mailClient.Instance.Invoke(new InvokeParams() { { "EditDocument", true, edocument, Missing.Value, Missing.Value, Missing.Value, true } }, comObjects);

                        // Disable e-mail invitation and notification options for this Notes document.
                        edocument.Invoke(new InvokeParams() { { "ReplaceItemValue", "MailOptions", "0" }, { "ReplaceItemValue", "SaveOptions", "0" } }, comObjects);

                        // Close the Notes document without saving it.
                        mailDocument.Invoke(new InvokeParams() { { "Close", true } }, comObjects);
                    }
                }
            }
        }

        /// <summary>
        /// Matching is case-insensitive through ToLower. For example "photo.JPG" gives "JPEG
        /// Image", and any extension not listed gives an empty string.
        /// </summary>
        private string GetNotesFilterFromFile(string file) {
            switch (Path.GetExtension(file).ToLower()) {
                case ".bmp":
                    return "BMP Image";

                case ".gif":
                    return "GIF Image";

                case ".jpg":
                case ".jpeg":
                    return "JPEG Image";

                case ".png":
                    return "Network Portable Graphics";

                case ".tiff":
                case ".tif":
                    return "TIFF Image";

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Initializes a new instance of the "EMail" class.
        /// </summary>
        public EMail() {
            comObjects = new List<object>();

            disposed = false;

            mailClientNotes = null;
            mailClientNotesLock = new object();

            mailClientOutlook = null;
            mailClientOutlookLock = new object();
        }

        /// <summary>
        /// Gets all the supported e-mail client types on this workstation.
        /// </summary>
        /// <returns>Returns all the supported e-mail client types.</returns>
        public static EMailClientTypes AvailableEMailClientTypes {
            // This checks COM registration by ProgID, not whether a client is running. An
            // exception in either check just leaves that flag unset, so with both registered the
            // result is Notes | Outlook.
            get {
                EMailClientTypes emailClientTypes = EMailClientTypes.None;

                // Check for Notes.
                try {
                    if (Type.GetTypeFromProgID("Notes.NotesSession") != null) {
                        emailClientTypes |= EMailClientTypes.Notes;
                    }
                } catch {
                }

                // Check for Outlook.
                try {
                    if (Type.GetTypeFromProgID("Outlook.Application") != null) {
                        emailClientTypes |= EMailClientTypes.Outlook;
                    }
                } catch {
                }

                return emailClientTypes;
            }
        }

        /// <summary>
        /// Creates an e-mail within either Lotus Notes or Microsoft Outlook.
        /// </summary>
        /// <param name="mailClient">The used e-mail client type.</param>
        /// <param name="mailSubject">The mail subject.</param>
        /// <param name="mailBody">The mail body.</param>
        /// <param name="mailAttachments">The mail attachments.</param>
        /// <param name="display">If the mail window should get shows after the mail has been created.</param>
        public void CreateEMail(EMailClient mailClient, string mailSubject = "", string mailBody = "", IEnumerable<EMailAttachment> mailAttachments = null, bool display = true) {
            if (disposed) {
                throw new ObjectDisposedException("Mail");
            }

            // Null subject or body becomes empty, and both are trimmed. None or a combined flag
            // value matches no case, so nothing is created.
            switch (mailClient.Type) {
                case EMailClientTypes.Notes:
                    CreateEMailNotes(mailClient, (mailSubject ?? string.Empty).Trim(), (mailBody ?? string.Empty).Trim(), mailAttachments, display);
                    break;

                case EMailClientTypes.Outlook:
                    CreateEMailOutlook(mailClient, (mailSubject ?? string.Empty).Trim(), (mailBody ?? string.Empty).Trim(), mailAttachments, display);
                    break;
            }
        }

        /// <summary>
        /// Disposes all the used COM objects and releases all memory occupied by them.
        /// </summary>
        public void Dispose() {
            Dispose(true);

            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes all the used COM objects and releases all memory occupied by them.
        /// </summary>
        /// <param name="disposing">Indicates if this method is called by the "Dispose" method.</param>
        private void Dispose(bool disposing) {
            // The flag is set first, so repeated calls do nothing. Tracked COM objects are
            // released before the client instances.
            if (!disposed) {
                disposed = true;

                if (disposing) {
                    foreach (object comObject in comObjects) {
                        try {
                            Marshal.ReleaseComObject(comObject);
                        }
                        catch {
                        }
                    }

                    // An application that was only attached to, not created here, is not released.
                    if ((mailClientNotes != null) && (mailClientNotes.InstanceCreated)) {
                        try {
                            Marshal.ReleaseComObject(mailClientNotes.Instance);
                        }
                        catch {
                        }
                    }

                    if ((mailClientOutlook != null) && (mailClientOutlook.InstanceCreated)) {
                        try {
                            Marshal.ReleaseComObject(mailClientOutlook.Instance);
                        }
                        catch {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets an e-mail client instance and type.
        /// </summary>
        /// <param name="eMailClientType">The wished e-mail client.</param>
        /// <returns>The e-mail client instance and type.</returns>
        public Task<EMailClient> GetEMailClient(EMailClientTypes eMailClientType) {
            if (disposed) {
                throw new ObjectDisposedException("Mail");
            }

            // Each Notes request opens another memo form. None or a combined flag value returns
            // null instead of a task.
            switch (eMailClientType) {
                case EMailClientTypes.Notes:
                    return EMailClientNotes;

                case EMailClientTypes.Outlook:
                    return EMailClientOutlook;
            }

            return null;
        }

        /// <summary>
        /// Checks if the specified e-mail client is already running.
        /// </summary>
        /// /// <param name="eMailClientType">The e-mail client.</param>
        /// <returns>True if the mail client is already running. False of the mail client is not running.</returns>
        public static bool IsEMailClientAlreadyRunning(EMailClientTypes eMailClientType) {
            // Any value other than a single Notes or Outlook flag returns false.
            switch (eMailClientType) {
                case EMailClientTypes.Notes:
                    return IsAlreadyRunningNotes;

                case EMailClientTypes.Outlook:
                    return IsAlreadyRunningOutlook;
            }

            return false;
        }
    }
}
