/*
 * Starts a fax viewer for one file from the command line, chosen as the first existing argument
 * ending in .grp, .pdf, .tif or .tiff; with none, it exits. A PDF or TIFF is opened as soon as the
 * form loads. A .grp file is instead appended to the view and its text handed to controlCTI for
 * contact parsing. The parse result enables the reply button when any contact has a fax number and
 * is kept for InitRecipients. Control words are then read from the group file to collect
 * attachments and forward fields. The form starts minimized outside the taskbar: ShowFormMain
 * reveals it and restores saved geometry, and FormClosing offers to save changes and stores the
 * geometry.
 */
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.XpFaxShared.CoverPage;
using CALBEREL.XpFaxViewer.Properties;
using CALBEREL.XpFaxViewDotNet;
using CALBEREL.XpUmsShared.ControlWords;
using CALBEREL.XpUmsShared.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CALBEREL.XpFaxViewer
{
    internal static class Program
    {
        // Members.

        private static IControlCTI controlCTI;
        /// <summary>
        /// Holds the entries parsed from the group file; it is cleared before each extraction.
        /// </summary>
        private static ControlWords controlWords;
        /// <summary>
        /// Collects PDF and TIFF paths in the order they are found; only the entry at index 0 is
        /// ever opened.
        /// </summary>
        private static List<string> fileNames;
        private static FormMain formMain;
        private static Logging logging;
        /// <summary>
        /// The chosen command-line file; it stays null when no argument qualifies, and Main then
        /// exits without running the form.
        /// </summary>
        private static string path;
        /// <summary>
        /// Stays null until the parse handler stores the contacts, which XpFaxView_InitRecipients
        /// later turns back into a recipients string.
        /// </summary>
        private static IEnumerable<ActionDlgSearchResult> searchResult;


        // PInvoke's.

        [DllImport("KERNEL32.dll", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);


        // Methods.

        private static void ApplyControlWord(int controlWordId)
        {
            try
            {
                // Looks up every entry with this id and uses only the last one, so a later
                // duplicate wins. For example, with AttachmentName entries "a.pdf" then "b.tif",
                // only "b.tif" is considered. Ids without a case here, such as NormalizedSubject,
                // are looked up and logged but change nothing. Exceptions are logged and swallowed
                // so that one bad entry does not stop the other calls.
                logging.LogDebug(string.Format("Applying control word with id {0}...", controlWordId));

                List<ControlWord> controlWordsFound;
                if ((controlWordsFound = controlWords.FindControlWords(controlWordId)).Count > 0)
                {
                    switch (controlWordId)
                    {
                        case (int)ControlWord.ControlWordId.AttachmentName:
                            logging.LogDebug(string.Format("AttachmentName. Value = {0}", controlWordsFound[controlWordsFound.Count - 1].Value));

                            // The attachment is kept only if the file exists and its extension,
                            // compared case-insensitively, is .pdf, .tif or .tiff; otherwise it is
                            // skipped silently, which can leave fileNames empty and make the parse
                            // handler exit.
                            if (File.Exists(controlWordsFound[controlWordsFound.Count - 1].Value) &&
                                (Path.GetExtension(controlWordsFound[controlWordsFound.Count - 1].Value).ToLower().Equals(".pdf") ||
                                 Path.GetExtension(controlWordsFound[controlWordsFound.Count - 1].Value).ToLower().Equals(".tif") ||
                                 Path.GetExtension(controlWordsFound[controlWordsFound.Count - 1].Value).ToLower().Equals(".tiff")))
                                fileNames.Add(controlWordsFound[controlWordsFound.Count - 1].Value);
                            break;

                        case (int)ControlWord.ControlWordId.MessageBody:
                            // Each forward field receives the raw control-word string unchanged.
                            formMain.XpFaxView.ForwardBody = controlWordsFound[controlWordsFound.Count - 1].Value;
                            break;

                        case (int)ControlWord.ControlWordId.MessageSubject:
                            formMain.XpFaxView.ForwardSubject = controlWordsFound[controlWordsFound.Count - 1].Value;
                            break;

                        case (int)ControlWord.ControlWordId.ReceiveTime:
                            formMain.XpFaxView.ForwardReceivedDateTime = controlWordsFound[controlWordsFound.Count - 1].Value;
                            break;

                        case (int)ControlWord.ControlWordId.SenderFaxPage:
                            formMain.XpFaxView.ForwardNumberOfPages = controlWordsFound[controlWordsFound.Count - 1].Value;
                            break;

                        case (int)ControlWord.ControlWordId.SenderName:
                            formMain.XpFaxView.ForwardSenderId = controlWordsFound[controlWordsFound.Count - 1].Value;
                            break;

                        case (int)ControlWord.ControlWordId.SenderFaxNumber:
                            formMain.XpFaxView.ForwardNumber = controlWordsFound[controlWordsFound.Count - 1].Value;
                            break;
                    }
                }

                logging.LogDebug("Applied control word.");
            }
            catch (Exception exception)
            {
                logging.LogError(exception.Message);
            }
        }

        private static void ExtractControlWords()
        {
            try
            {
                logging.LogDebug("extracting control words...");

                // The path comes from Main; for a PDF or TIFF the list stays empty after Clear, so
                // each ApplyControlWord call below finds nothing and sets nothing.
                if (Path.GetExtension(path).ToLower().Equals(".grp"))
                    logging.LogDebug(string.Format("group file = {0}", path));

                // Clearing first keeps entries from an earlier extraction from accumulating into
                // this one.
                controlWords.Clear();

                if (Path.GetExtension(path).ToLower().Equals(".grp"))
                {
                    if (File.Exists(path))
                    {
                        logging.LogDebug("parsing group file...");
                        controlWords.AddRange(Util.ExtractControlWords(path));
                        logging.LogDebug("parsed group file.");
                    }
                    else
                    {
                        logging.LogDebug("group file does not exist.");
                    }
                }

                // Each call is independent, so the order only affects the order of the log lines.
                ApplyControlWord((int)ControlWord.ControlWordId.AttachmentName);
                ApplyControlWord((int)ControlWord.ControlWordId.MessageBody);
                ApplyControlWord((int)ControlWord.ControlWordId.MessageSubject);
                ApplyControlWord((int)ControlWord.ControlWordId.NormalizedSubject);
                ApplyControlWord((int)ControlWord.ControlWordId.ReceiveTime);
                ApplyControlWord((int)ControlWord.ControlWordId.SenderFaxPage);
                ApplyControlWord((int)ControlWord.ControlWordId.SenderName);
                ApplyControlWord((int)ControlWord.ControlWordId.SenderFaxNumber);

                logging.LogDebug("extracted control words.");
            }
            catch (Exception exception)
            {
                logging.LogError(exception.Message);
            }
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                logging = new Logging();
                // Built only for the log. For example, args {"a.grp", "x"} yield " (1. param)
                // a.grp (2. param) x".
                string cmdLine = "";
                if (args != null)
                {
                    int count = 1;

                    foreach (string param in args)
                    {
                        cmdLine += " (" + count.ToString() + ". param) " + param;

                        count++;
                    }
                }

                logging.LogDebug("querying command line file from cmdLine: '" + cmdLine + "'");
                path = null;
                // The first qualifying argument wins, and the break stops the scan there.
                if (args != null)
                    foreach (string arg in args)
                    {
                        try
                        {
                            // An exception from a malformed argument is ignored so that scanning
                            // continues with the next one.
                            if (File.Exists(arg))
                                if (Path.GetExtension(arg).ToLower().Equals(".grp") ||
                                    Path.GetExtension(arg).ToLower().Equals(".pdf") ||
                                    Path.GetExtension(arg).ToLower().Equals(".tif") ||
                                    Path.GetExtension(arg).ToLower().Equals(".tiff"))
                                {
                                    path = arg;
                                    break;
                                }
                        }
                        catch
                        {
                        }
                    }

                if (path == null)
                {
                    logging.LogDebug("Command line file does not exist or is not of type GRP, PDF or TIF / TIFF. Exiting application.");

                    // No message loop is running yet, so Main simply returns afterwards and the
                    // process ends.
                    Application.Exit();
                }
                else
                {
                    logging.LogDebug(string.Format("queried command line file: {0}", path));
                    logging.LogDebug("initializing fields...");

                    // The fields are created only on this branch, so every handler below can rely
                    // on them having been set.
                    controlCTI = new ControlCTI.XPhone.ControlCTIXPhone();
                    controlWords = new ControlWords();
                    fileNames = new List<string>();
                    formMain = new FormMain();
                    searchResult = null;

                    logging.LogDebug("initialized fields.");
                    logging.LogDebug("initializing events...");

                    // Handlers are attached before Application.Run because the Load handler starts
                    // the parse whose results they receive.
                    controlCTI.Out_Log_Debug += new Action<string>(controlCTI_Out_Log_Debug);
                    controlCTI.Out_Log_Error += new Action<string>(controlCTI_Out_Log_Error);
                    controlCTI.Out_Parse_Contacts_String += new Action<IEnumerable<ActionDlgSearchResult>>(controlCTI_Out_Parse_Contacts_String);

                    formMain.FormClosing += new FormClosingEventHandler(formMain_FormClosing);
                    formMain.Load += new EventHandler(formMain_Load);
                    formMain.XpFaxView.InitRecipients += new XpFaxView.InitRecipientsHandler(XpFaxView_InitRecipients);

                    logging.LogDebug("initialized events.");
                    logging.LogDebug("running main form...");

                    Application.Run(formMain);
                }
            }
            catch (Exception exception)
            {
                logging.LogError(exception.Message);

                // The form is used as owner only while it still exists and is not disposed;
                // otherwise the message box has no owner.
                MessageBox.Show(formMain != null && !formMain.IsDisposed ? formMain : null, exception.Message, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private static void ShowFormMain()
        {
            // Reveals the window, which starts minimized and outside the taskbar.
            formMain.ShowInTaskbar = true;

            string version;
            // When the assembly version differs from the stored one, Upgrade carries over settings
            // from the previous version. Storing the new version makes this happen once per
            // version. On the first run the stored default is empty, so it also runs then.
            if (!(version = Assembly.GetExecutingAssembly().GetName().Version.ToString()).Equals(Settings.Default.Version))
            {
                Settings.Default.Upgrade();
                Settings.Default.Version = version;
                try { Settings.Default.Save(); }
                catch (Exception exception) { logging.LogError(exception.Message); }
            }

            // The flag defaults to false, so on the first run the window is only restored to
            // Normal, keeping the default size and the centered position. Saved values are applied
            // exactly as stored, so a window closed while minimized reopens minimized.
            if (Settings.Default.LastWindowStateRestore)
            {
                formMain.Location = Settings.Default.LastWindowLocation;
                formMain.Size = Settings.Default.LastWindowSize;
                formMain.WindowState = Settings.Default.LastWindowState;
            }
            else
            {
                formMain.WindowState = FormWindowState.Normal;
            }
        }

        private static void controlCTI_Out_Log_Debug(string obj)
        {
            logging.LogDebug(obj);
        }

        private static void controlCTI_Out_Log_Error(string obj)
        {
            logging.LogError(obj);
        }

        /// <summary>
        /// For each contact, the trimmed selected fax field is tried first, then the contact's fax
        /// field, then the private fax field. For example, "  ", "" and "123" yield "123". The
        /// first non-empty number enables the fax reply button and ends the loop. An exception
        /// here, for instance from a null field, is logged and processing continues.
        /// </summary>
        private static void controlCTI_Out_Parse_Contacts_String(IEnumerable<ActionDlgSearchResult> searchResult)
        {
            try
            {
                logging.LogDebug("enumerating recipients...");

                ActionDlgSearchResult actionDlgSearchResult;
                IEnumerator<ActionDlgSearchResult> enumerator;
                if ((enumerator = searchResult.GetEnumerator()) != null)
                {
                    while (enumerator.MoveNext())
                    {
                        string faxNumber = (actionDlgSearchResult = enumerator.Current).OtherFields.XPSEL_Fax.Trim();
                        if (faxNumber.Equals(string.Empty))
                        {
                            if ((faxNumber = actionDlgSearchResult.Contact.XPDB_Fax.Trim()).Equals(string.Empty))
                                faxNumber = actionDlgSearchResult.Contact.XPDB_Fax_Privat.Trim();
                        }

                        if (!faxNumber.Equals(string.Empty))
                        {
                            logging.LogDebug(string.Format("  -> found at least one recipient with fax number \"{0}\", therefore enabling \"Reply with fax\".", faxNumber));

                            formMain.XpFaxView.DisplayButtonForwardFaxAnswer = true;

                            break;
                        }
                    }
                }

                logging.LogDebug("enumerated recipients.");
            }
            catch (Exception exception)
            {
                logging.LogError(exception.Message);
            }

            // The results are stored even if the enumeration above failed, so InitRecipients still
            // has the list.
            Program.searchResult = searchResult;

            // Control words are read only after parsing; on this path the file is the .grp file
            // from the command line.
            ExtractControlWords();

            // With no usable attachment the application exits, and the window is never revealed.
            if (fileNames.Count.Equals(0))
            {
                logging.LogDebug("No files of type PDF or TIF found. Exiting application.");

                Application.Exit();
            }
            else
            {
                logging.LogDebug("adding files found...");

                ShowFormMain();

                // Only the first collected file is opened; any further entries are not opened
                // here.
                formMain.XpFaxView.OpenFile(fileNames[0], false);

                logging.LogDebug("added files found.");
            }
        }

        private static void formMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsaved changes prompt Yes, No or Cancel. Cancel keeps the window open. No closes
            // without saving. Yes overwrites the last opened file in the format given by its
            // extension. Any other extension saves nothing, yet the window still closes.
            if (formMain.XpFaxView.Changed)
            {
                switch (MessageBox.Show(formMain, Resource.ChangedData, Resource.XpFax, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question))
                {
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        break;

                    case DialogResult.Yes:
                        try
                        {
                            string lastOpenedFileName = formMain.XpFaxView.LastOpenedFileName;

                            switch(Path.GetExtension(lastOpenedFileName).ToLower())
                            {
                                case ".pdf":
                                    formMain.XpFaxView.SaveFile(lastOpenedFileName, XpFaxView.SaveFileTypes.Pdf);
                                    break;

                                case ".tif":
                                case ".tiff":
                                    formMain.XpFaxView.SaveFile(lastOpenedFileName, XpFaxView.SaveFileTypes.Tiff);
                                    break;
                            }
                        }
                        catch (Exception exception)
                        {
                            // A failed save keeps the window open so the changes are not lost, and
                            // the error is shown to the user.
                            e.Cancel = true;

                            MessageBox.Show(formMain, string.Format(Resource.SaveFailed, exception.Message), Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }

                        break;
                }
            }

            if (!e.Cancel)
            {
                // When the window is maximized or minimized, RestoreBounds is stored instead, so
                // the normal position and size are what gets saved.
                if (formMain.WindowState == FormWindowState.Normal)
                {
                    Settings.Default.LastWindowLocation = formMain.Location;
                    Settings.Default.LastWindowSize = formMain.Size;
                }
                else
                {
                    Settings.Default.LastWindowLocation = formMain.RestoreBounds.Location;
                    Settings.Default.LastWindowSize = formMain.RestoreBounds.Size;
                }
                Settings.Default.LastWindowState = formMain.WindowState;
                // Setting this flag makes the next ShowFormMain apply the saved geometry.
                Settings.Default.LastWindowStateRestore = true;
                // Storing the current version keeps the next launch from calling Upgrade again.
                Settings.Default.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                try { Settings.Default.Save(); }
                catch (Exception exception) { logging.LogError(exception.Message); }
            }
        }

        private static void formMain_Load(object sender, EventArgs e)
        {
            try
            {
                logging.LogDebug("main form is running.");

                // For a group file, the window stays hidden here; it is revealed later by the
                // parse handler, or the application exits there. The text is read with
                // Encoding.Default before it is handed to controlCTI.
                if (Path.GetExtension(path).ToLower().Equals(".grp"))
                {
                    logging.LogDebug("parsing command line file for recipients...");

                    formMain.XpFaxView.AppendFaxPrinterFile(path);

                    controlCTI.In_Parse_Contacts_String(File.ReadAllText(path, Encoding.Default));
                }
                else
                {
                    // A PDF or TIFF from the command line is the only file, so the window is
                    // revealed and the file opened at once.
                    fileNames.Add(path);

                    logging.LogDebug("adding command line file...");

                    ShowFormMain();

                    formMain.XpFaxView.OpenFile(path, false);

                    logging.LogDebug("added command line file.");
                }
            }
            catch (Exception exception)
            {
                logging.LogError(exception.Message);
            }
        }

        private static void XpFaxView_InitRecipients(ref string recipients)
        {
            string recipientsCreated = null;

            // Relies on Out_Create_Contacts_String being raised before In_Create_Contacts_String
            // returns; otherwise recipients is set to null. Each call also adds another handler.
            controlCTI.Out_Create_Contacts_String += new Action<string>((contacts) => { recipientsCreated = contacts; });

            controlCTI.In_Create_Contacts_String(searchResult);

            recipients = recipientsCreated;
        }
    }
}
