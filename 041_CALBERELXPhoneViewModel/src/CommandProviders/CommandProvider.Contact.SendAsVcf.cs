/*
 * Sends a contact as a vCard attachment through whichever mail client is the default, driving that
 * client over COM. The dispatcher asks GetDefaultMailClient which client is configured and routes
 * the contact's BaseContact to the Notes path or the Outlook path; for any other client it returns
 * null instead of a task. Both paths write the contact to a .vcf file with ToVcf, build a new mail
 * with that file attached, and show it so the user can finish it. They release the COM objects
 * they obtained in a finally block, log exceptions raised during the COM work, and return a
 * completed Task<bool> holding false.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;

using GalaSoft.MvvmLight.Messaging;

using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Contacts;

using CALBEREL.Common;
using CALBEREL.Dashboard.Actions;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;

using TaskWithResult = System.Threading.Tasks.Task<bool>;
using System.IO;

namespace CALBEREL.XPhone.ViewModel.CommandProviders
{
    public partial class CommandProvider
    {

        /// <summary>
        /// Returns null rather than a Task when the default client is neither Notes nor Outlook, so
        /// callers get no task to await in that case.
        /// </summary>
        private static Task ExecuteSendContactAsVcf(XPContact a_contact, IATCommandData a_commandData)
        {
            EnDefaultMailClient defaultClient = GetDefaultMailClient.Execute();

            if (defaultClient == EnDefaultMailClient.Notes)
            {
                return ExecuteSendContractAsVcfViaNotes(a_contact.BaseContact);
            }

            if (defaultClient == EnDefaultMailClient.Outlook)
            {
                return DoExecuteSendContactAsVcfViaOutlook(a_contact.BaseContact);
            }

            return null;
        }

        /// <summary>
        /// Every Notes call goes through Type.InvokeMember with a member name, so a wrong name or
        /// argument shows up only at run time, where the inner catch logs it.
        /// </summary>
        private static Task ExecuteSendContractAsVcfViaNotes(VDCContact a_contact)
        {
#pragma warning disable S2609 // "TimeoutException" should be caught, "Win32Exception" can be caught
            try
            {
                // Lower-cases each process name and accepts it with or without the .exe suffix;
                // one match is enough to count Notes as running.
                bool isNotesRunning = Process.GetProcesses().Any((Process a_process) => { 
                                                                    return a_process.ProcessName.ToLower().Equals("nlnotes") 
                                                                        || a_process.ProcessName.ToLower().Equals("nlnotes.exe"); });

                MasterViewModel.Instance.Logger.TRACE("Create call notification in Notes, started={0}", new object[] { isNotesRunning });

                // The exception thrown here is caught by the outer catch, so the method only logs
                // it and returns false; no COM object is created on this path.
                if (!isNotesRunning)
                {
                    Messenger.Default.Send(Resource.Contact_StartNotes, MessengerToken.NotificationMessage);
                    throw new Exception(Resource.Contact_StartNotes);
                }

                // Declared outside the inner try so the finally block can release whatever was
                // created before a failure; entries still null are skipped there.
                object session = null;
                object workspace = null;
                object dbCurrent = null;
                object database = null;
                object result = null;
                object notesDocument = null;
                object doclinkItem = null;

                try
                {
                    // Start Notes with a new email in case it is not yet running
                    NotesHelper.StartNotes(@"Notes:///0000000000000E00/Memo");

                    // Uses a Temp subfolder under the user's local application data;
                    // CreateDirectory also creates any missing parent folders.
                    string notesTempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"CALBEREL\Temp");

                    if (!Directory.Exists(notesTempFolder))
                    {
                        Directory.CreateDirectory(notesTempFolder);
                    }

                    // ToVcf writes the vCard into that folder and returns its full path, which is
                    // embedded below and deleted afterwards.
                    string notesTempFilePathAndName = a_contact.ToVcf(notesTempFolder);

                    MasterViewModel.Instance.Logger.TRACE("Create NotesSession", null);
                    Type typeNotesSession = Type.GetTypeFromProgID(ProgIdNotes);

                    Type typeNotesWorkspace = Type.GetTypeFromProgID("Notes.NotesUIWorkspace");

                    session = Activator.CreateInstance(typeNotesSession);

                    workspace = Activator.CreateInstance(typeNotesWorkspace);

                    // The server and file name read here are passed to OpenDatabase, which opens
                    // that database in the UI workspace.
                    string mailServer = (string)typeNotesSession.InvokeMember(
                        "GetEnvironmentString", System.Reflection.BindingFlags.InvokeMethod, null, session, new object[] { "MailServer", true });

                    string mailFile = (string)typeNotesSession.InvokeMember(
                        "GetEnvironmentString", System.Reflection.BindingFlags.InvokeMethod, null, session, new object[] { "MailFile", true });

                    typeNotesWorkspace.InvokeMember(
                        "OpenDatabase", System.Reflection.BindingFlags.InvokeMethod, null, workspace, new object[] { mailServer, mailFile });

                    // Takes the backend Database of the workspace's current UI database, so the
                    // new document is created in whichever database is current after OpenDatabase.
                    dbCurrent = typeNotesWorkspace.InvokeMember(
                        "GetCurrentDatabase", System.Reflection.BindingFlags.InvokeMethod, null, workspace, null);

                    database = typeNotesWorkspace.InvokeMember(
                        "Database", System.Reflection.BindingFlags.GetProperty, null, dbCurrent, null);

                    notesDocument = database.GetType().InvokeMember(
                        "CreateDocument", System.Reflection.BindingFlags.InvokeMethod, null, database, null);

                    // Creates a rich text item named Attachment and embeds the .vcf file into it,
                    // so the file goes with the new document as an attachment.
                    doclinkItem = notesDocument.GetType().InvokeMember(
                        "CREATERICHTEXTITEM", System.Reflection.BindingFlags.InvokeMethod, null, notesDocument, new object[] { "Attachment" });

                    doclinkItem.GetType().InvokeMember(
                        "EMBEDOBJECT", System.Reflection.BindingFlags.InvokeMethod, null, doclinkItem, new object[] { 1454, "", notesTempFilePathAndName, "Attachment" });

                    // EditDocument with true opens the new document for editing so the user can
                    // address and send it; the returned object is kept only so it can be released.
                    result = workspace.GetType().InvokeMember(
                        "EditDocument", System.Reflection.BindingFlags.InvokeMethod, null, workspace, new object[] { true, notesDocument });

                    // Deletes the temp vCard once the document is open in the editor; the Exists
                    // check avoids failing when no file is at that path.
                    if (File.Exists(notesTempFilePathAndName))
                    {
                        File.Delete(notesTempFilePathAndName);
                    }
                }
                catch (Exception e)
                {
                    MasterViewModel.Instance.Logger.TRACE(e, null);
                }
                finally
                {
                    // Releases the runtime wrapper of each object that was actually obtained;
                    // objects left null by an earlier failure are skipped.
                    if (session != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(session);
                    if (workspace != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(workspace);
                    if (dbCurrent != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(dbCurrent);
                    if (database != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(database);
                    if (result != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(result);
                    if (doclinkItem != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(doclinkItem);
                    if (notesDocument != null) System.Runtime.InteropServices.Marshal.ReleaseComObject(notesDocument);
                }
            }
            catch (Exception e)
            {
                MasterViewModel.Instance.Logger.TRACE(e, null);
			}

			// Returns a completed false result in every case, whether the memo opened or an
			// exception was logged.
			return TaskWithResult.FromResult(false);
        }

        private static Task DoExecuteSendContactAsVcfViaOutlook(VDCContact contactData)
        {
            // The notification and ThrowExceptionStartOutlook happen before the try, so anything
            // that call raises is not caught in this method.
            if (IsOutlookNotRunning())
            {
                Messenger.Default.Send(Resource.Contact_StartOutlook, MessengerToken.NotificationMessage);
                ThrowExceptionStartOutlook();
            }

            // dynamic makes the calls below bind at run time against Outlook's COM objects; the
            // variables sit outside the try so the finally can release them.
            dynamic outlook = null;
            dynamic outlookItem = null;
            dynamic attachments = null;
            dynamic result = null;

            try
            {
                // ToVcf without a folder argument writes the vCard to its own default location and
                // returns the file path.
                string filePath = contactData.ToVcf();

                outlook = Activator.CreateInstance(Type.GetTypeFromProgID(ProgIdOutlook));
                // Item type 0 is a mail item in Outlook's object model; adding the file path to
                // its Attachments attaches the vCard.
                outlookItem = outlook.CreateItem(0);
                attachments = outlookItem.Attachments;
                result = attachments.Add(filePath);
                // Display(false) shows the mail window without making it modal, so the method
                // returns right away.
                outlookItem.Display(false);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.TRACE(ex, null);
            }
            finally
            {
                // Passes the objects innermost first, the reverse of their creation order,
                // including any still null after a failure.
                ComServices.ReleaseComObject(result, attachments, outlookItem, outlook);
            }

            return TaskWithResult.FromResult(false);
        }

#pragma warning restore S2609 // "TimeoutException" should be caught, "Win32Exception" can be caught
    }
}
