/*
 * Starts the fax dialog and fills it from a command line file. Main wires up event handlers and
 * asks the client settings component which fax workplace features are enabled. The reply handler
 * runs the main form only if at least one feature is on. On load, the command line file picks the
 * path: no file shows an empty form, a .grp file is sent for contact parsing and page-file lookup,
 * and any other file is opened directly. Each file the view appends triggers extraction of control
 * words from it and its .mrg and .txt siblings; these fill in subject, body, recipients,
 * attachments, cover page, priority, send time and mode. In silent app mode a background thread
 * waits on two events before sending, and all handlers share the static fields below.
 */
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.XpFaxDialog.Recipient;
using CALBEREL.XpFaxShared.CoverPage;
using CALBEREL.XpGUI;
using CALBEREL.XpUmsShared.ControlWords;
using CALBEREL.XpUmsShared.Log;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;

namespace CALBEREL.XpFaxDialog
{
  static class Program
  {
    /// <summary>
    /// Annotation files found beside the command line file. The first XpFaxView_AppendedFile call
    /// consumes them and then sets this to null.
    /// </summary>
    private static string[] annotationFileNames;
    private static IControlCTI controlCTI;
    private static ControlWords controlWords;
    /// <summary>
    /// Cover page identifier from the latest extraction, or null when no CoverPage word was found.
    /// Each ExtractControlWords call resets it.
    /// </summary>
    private static string coverPageGuid;
    /// <summary>
    /// Files queued for the view. It is also used to skip .grp page files that are already queued.
    /// </summary>
    private static List<string> fileNames;
    private static FormMain formMain;
    private static IGetClientSettings getClientSettings;
    private static Logging logging;
    private static bool notesFax;
    private static bool outlookFax;
    /// <summary>
    /// Holds the command line file at start. Each file the view appends later replaces it, and
    /// ExtractControlWords derives the .mrg and .txt names from it.
    /// </summary>
    private static string path;
    /// <summary>
    /// Recipients collected from contacts and XPRCP_Fax words. Nothing in this class clears it, so
    /// it grows across extractions.
    /// </summary>
    private static List<RecipientInfo> recipientInfos;
    private static Regex regexNonDigits;
    /// <summary>
    /// Set means no file batch is pending. Each queued file resets it, and XpFaxView_AppendedFiles
    /// sets it again.
    /// </summary>
    private static ManualResetEvent signaledAppendedFiles;
    private static ManualResetEvent signaledReady;
    /// <summary>
    /// Selects the background SendFax path in ShowFormMain and skips window setup and close
    /// handling.
    /// </summary>
    private static bool silentApp;
    /// <summary>
    /// Passed to FormMain.SendFax as its second argument. The Mode control word can change it.
    /// </summary>
    private static bool silentFax;
    private static bool xphoneFax;

    /// <summary>
    /// Win32 profile reader, used to read the page list of a .grp file as sections with keys.
    /// </summary>
    [DllImport("KERNEL32.dll")] private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

    /// <summary>
    /// Copies the collected recipientInfos into the form's recipient list. An entry with a fax
    /// number is added only if no form entry has the same digits. An entry without a fax number is
    /// added whenever it is not empty, with no duplicate check. If one entry fails, for example in
    /// the cast, the error is logged and the loop goes on.
    /// </summary>
    private static void AddRecipients()
    {
      if (recipientInfos.Count > 0)
      {
        logging.LogDebug($"adding recipient(s)...");
        // Snapshot of the form's entries, taken once before adding. recipientInfos is already free
        // of duplicate numbers, so new entries need no recheck against each other.
        List<RecipientInfo> formRecipients = formMain.FaxRecipients.RecipientInfos.ToList();
        List<RecipientInfo> addedRecipients = new List<RecipientInfo>();
        foreach (RecipientInfo ri in recipientInfos)
        {
          try
          {
            Recipient.Recipient recipient = (Recipient.Recipient)ri.Data;
            // Empty fax numbers skip the digit comparison, since they would all reduce to the same
            // empty string and collide.
            if (recipient.Fax.Equals(string.Empty))
            {
              if (!recipient.IsEmpty)
              {
                formMain.FaxRecipients.AddEntry(ri);
              }
            }
            else
            {
              // Duplicates are detected on digits only. For example, "0711-123 45" and "(0711)
              // 12345" both reduce to "071112345" and count as the same number. Only recipients
              // new to the form are counted in addedRecipients.
              if (!formRecipients.Exists((RecipientInfo r) => regexNonDigits.Replace(((Recipient.Recipient)r.Data).Fax, string.Empty).Equals(regexNonDigits.Replace(recipient.Fax, string.Empty))))
              {
                formMain.FaxRecipients.AddEntry(ri);
                addedRecipients.Add(ri);
              }
            }
          }
          catch (Exception exception)
          {
            logging.LogError(exception.Message);
          }
        }
        if (addedRecipients.Count.Equals(0))
        {
          logging.LogDebug($"added 0 new of {recipientInfos.Count} recipient(s).");
        }
        else
        {
          // Lists only the newly added fax numbers, as written before digit stripping.
          logging.LogDebug($"added {addedRecipients.Count} new of {recipientInfos.Count} recipient(s). Fax number(s) = {string.Join(", ", addedRecipients.Select((RecipientInfo r) => ((Recipient.Recipient)r.Data).Fax)
                                                                                                                               .ToArray())}");
        }
      }
      else
      {
        logging.LogDebug($"no recipients to add exist.");
      }
    }
    
    /// <summary>
    /// Collects one recipient into recipientInfos, using the same digits-only duplicate rule as
    /// AddRecipients. The first recipient with a given number is kept. For example, a contact with
    /// "0711 12345" followed by a control word with "0711-12345" keeps only the contact. Recipients
    /// without a fax number are kept unless IsEmpty is true. Errors are logged, not thrown.
    /// </summary>
    private static void AddReceipientInfo(Recipient.Recipient recipient)
    {
      try
      {
        if (recipient.Fax.Equals(string.Empty))
        {
          if (!recipient.IsEmpty)
          {
            recipientInfos.Add(new RecipientInfo(recipient));
          }
        }
        else
        {
          if (!recipientInfos.Exists((RecipientInfo r) => regexNonDigits.Replace(((Recipient.Recipient)r.Data).Fax, string.Empty).Equals(regexNonDigits.Replace(recipient.Fax, string.Empty))))
          {
            recipientInfos.Add(new RecipientInfo(recipient));
          }
        }
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
    }

    /// <summary>
    /// Applies one kind of control word to the form or the shared state. Single-valued words use
    /// only the last entry FindControlWords returns, so a later occurrence overrides earlier ones.
    /// Any exception is logged, and the caller goes on with the next word.
    /// </summary>
    private static void ApplyControlWord(int controlWordId)
    {
      try
      {
        logging.LogDebug($"Applying control word with id {controlWordId}...");
        List<ControlWord> occurrences = null;
        // When the word is absent nothing changes, so values already on the form stay.
        if ((occurrences = controlWords.FindControlWords(controlWordId)).Count > 0)
        {
          switch (controlWordId)
          {
            case (int)Util.ControlWordIds.XPINF_Message:
              logging.LogDebug($"{"XPINF_Message"}. Value = {occurrences[occurrences.Count - 1].Value}");
              formMain.XpFaxView.FaxBody = occurrences[occurrences.Count - 1].Value;
              break;
            case (int)Util.ControlWordIds.XPINF_Subject:
              logging.LogDebug($"{"XPINF_Subject"}. Value = {occurrences[occurrences.Count - 1].Value}");
              formMain.FaxSubject = occurrences[occurrences.Count - 1].Value;
              break;
            case (int)Util.ControlWordIds.XPRCP_Fax:
              logging.LogDebug($"{"XPRCP_Fax"}. # = {occurrences.Count}");
              // Detail words are matched to fax words by position: the i-th fax word pairs with
              // the i-th entry of each list. With 3 fax words and 2 company words, the third
              // recipient gets no company.
              List<ControlWord> xprcpCompany = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Company);
              List<ControlWord> xprcpDepartment = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Department);
              List<ControlWord> xprcpFirstname = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Firstname);
              List<ControlWord> xprcpFn = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Fn);
              List<ControlWord> xprcpSalutation = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Salutation);
              List<ControlWord> xprcpSurname = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Surname);
              List<ControlWord> xprcpPhone = controlWords.FindControlWords((int)Util.ControlWordIds.XPRCP_Phone);
              for (int i = 0; i < occurrences.Count; i++)
              {
                ControlWord controlWord = occurrences[i];
                Recipient.Recipient recipient = null;
                // Without a matching XPRCP_Fn entry the recipient is built with null as its first
                // argument.
                if (i < xprcpFn.Count)
                {
                  recipient = new Recipient.Recipient(xprcpFn[i].Value, controlWord.Value);
                }
                else
                {
                  recipient = new Recipient.Recipient(null, controlWord.Value);
                }
                if (i < xprcpCompany.Count)
                {
                  recipient.Company = xprcpCompany[i].Value;
                }
                if (i < xprcpDepartment.Count)
                {
                  recipient.Department = xprcpDepartment[i].Value;
                }
                if (i < xprcpFirstname.Count)
                {
                  recipient.Firstname = xprcpFirstname[i].Value;
                }
                if (i < xprcpSurname.Count)
                {
                  recipient.Surname = xprcpSurname[i].Value;
                }
                if (i < xprcpSalutation.Count)
                {
                  recipient.Salutation = xprcpSalutation[i].Value;
                }
                if (i < xprcpPhone.Count)
                {
                  recipient.Phone = xprcpPhone[i].Value;
                }
                // Goes through the duplicate filter, so a fax word that repeats a number already
                // collected from contacts is dropped.
                AddReceipientInfo(recipient);
              }
              break;
            case (int)Util.ControlWordIds.AttachmentName:
              logging.LogDebug($"{"AttachmentName"}. Value = {occurrences[occurrences.Count - 1].Value}");
              // An attachment file that doesn't exist is ignored. Resetting the event makes
              // SendFax wait until the view reports appended files. In the .grp path, fileNames is
              // opened after extraction in controlCTI_Out_Parse_Contacts_String.
              if (File.Exists(occurrences[occurrences.Count - 1].Value))
              {
                signaledAppendedFiles.Reset();
                fileNames.Add(occurrences[occurrences.Count - 1].Value);
              }
              break;
            case (int)Util.ControlWordIds.CoverPage:
              logging.LogDebug($"{"CoverPage"}. Value = {occurrences[occurrences.Count - 1].Value}");
              // Only the identifier is stored here. It is resolved to a file when the view appends
              // a file or becomes ready.
              coverPageGuid = occurrences[occurrences.Count - 1].Value;
              break;
            case (int)Util.ControlWordIds.Importance:
              logging.LogDebug($"{"Importance"}. Value = {occurrences[occurrences.Count - 1].Value}");
              // Compared in lower case, so "HIGH" and "High" both give High. Any other text,
              // including an empty value, gives Normal.
              switch (occurrences[occurrences.Count - 1].Value.ToLower())
              {
                case "high":
                  formMain.XpFaxView.FaxTransmissionPriority = XsDnImportance.High;
                  break;

                case "low":
                  formMain.XpFaxView.FaxTransmissionPriority = XsDnImportance.Low;
                  break;

                default:
                  formMain.XpFaxView.FaxTransmissionPriority = XsDnImportance.Normal;
                  break;
              }
              break;
            case (int)Util.ControlWordIds.Mode:
              logging.LogDebug($"{"Mode"}. Value = {occurrences[occurrences.Count - 1].Value}");
              // Only the value "silent", in any case, acts; other values leave both flags alone.
              // Silent sending needs at least one recipient with a fax number, which is why
              // ExtractControlWords applies XPRCP_Fax before Mode.
              if (occurrences[occurrences.Count - 1].Value.ToLower().Equals("silent"))
              {
                // No fax recipient: an active silentFax is cleared, and silentApp is left as it
                // is.
                if (recipientInfos.FirstOrDefault((RecipientInfo r) => !((Recipient.Recipient)r.Data).Fax.Equals(string.Empty)) == null)
                {
                  if (silentApp)
                  {
                    if (silentFax)
                    {
                      silentFax = false;
                      logging.LogDebug("Active silent fax mode ignored due to missing fax recipients");
                    }
                    else
                    {
                      logging.LogDebug("Inactive silent fax mode kept due to missing fax recipients");
                    }
                  }
                  else
                  {
                    logging.LogDebug("Inactive silent app mode kept due to missing fax recipients");
                  }
                }
                else
                {
                  // With a fax recipient the word forces silentFax on, and also silentApp if it
                  // was off.
                  if (silentApp)
                  {
                    if (!silentFax)
                    {
                      silentFax = true;
                      logging.LogDebug("Inactive silent fax mode ignored due to control word override");
                    }
                    else
                    {
                      logging.LogDebug("Active silent fax mode kept");
                    }
                  }
                  else
                  {
                    silentApp = true;
                    silentFax = true;
                    logging.LogDebug("Inactive silent app mode ignored due to control word override");
                  }
                }
              }
              break;
            case (int)Util.ControlWordIds.SendDateTime:
              logging.LogDebug($"{"SendDateTime"}. Value = {occurrences[occurrences.Count - 1].Value}");
              // Lowered first, so "Immediate" or "LOWCOST" still match the keywords below.
              string controlWordValue = occurrences[occurrences.Count - 1].Value.ToLower();
              switch (controlWordValue)
              {
                case "immediate":
                  formMain.XpFaxView.FaxTransmissionDateTime = DateTime.MinValue;
                  break;

                case "lowcost":
                  formMain.XpFaxView.FaxTransmissionDateTime = DateTime.MaxValue;
                  break;

                case "retain":
                  formMain.XpFaxView.FaxTransmissionDateTime = null;
                  break;

                default:
                  // A 6-character value is read as hhmmss for today, so "093015" becomes 09:30:15
                  // today. A 14-character value is read as yyyyMMddHHmmss. Other lengths, and
                  // values that fail to convert or build a valid DateTime, leave the send time
                  // unchanged because the exception is swallowed.
                  try
                  {
                    if (controlWordValue.Length.Equals(6))
                    {
                      formMain.XpFaxView.FaxTransmissionDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                                                                                Convert.ToInt32(controlWordValue.Substring(0, 2)), Convert.ToInt32(controlWordValue.Substring(2, 2)), Convert.ToInt32(controlWordValue.Substring(4, 2)));
                    }
                    else if (controlWordValue.Length.Equals(14))
                    {
                      formMain.XpFaxView.FaxTransmissionDateTime = new DateTime(Convert.ToInt32(controlWordValue.Substring(0, 4)), Convert.ToInt32(controlWordValue.Substring(4, 2)), Convert.ToInt32(controlWordValue.Substring(6, 2)),
                                                                                Convert.ToInt32(controlWordValue.Substring(8, 2)), Convert.ToInt32(controlWordValue.Substring(10, 2)), Convert.ToInt32(controlWordValue.Substring(12, 2)));
                    }
                  }
                  catch
                  {
                  }
                  break;
              }
              break;
          }
        }
        // Logged whether or not the word was found.
        logging.LogDebug($"Applied control word.");
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
    }

    /// <summary>
    /// Rebuilds controlWords from path and its siblings with the same name and the .mrg and .txt
    /// extensions, then applies them. The list and coverPageGuid are cleared first, so each call
    /// reflects only the current file's words. For a.grp it reads a.grp, a.mrg and a.txt; for a.prn
    /// it reads only a.mrg and a.txt. Missing files are skipped, and errors are logged.
    /// </summary>
    private static void ExtractControlWords()
    {
      try
      {
        logging.LogDebug($"extracting control words...");
        string mergeFileName = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".mrg");
        string textFileName = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + ".txt");
        if (Path.GetExtension(path).ToLower().Equals(".grp"))
        {
          logging.LogDebug($"group file = {path}");
        }
        logging.LogDebug($"mailmerge file = {mergeFileName}");
        logging.LogDebug($"text file = {textFileName}");
        controlWords.Clear();
        coverPageGuid = null;
        // *.GRP
        if (Path.GetExtension(path).ToLower().Equals(".grp"))
        {
          if (File.Exists(path))
          {
            logging.LogDebug($"parsing group file...");
            controlWords.AddRange(Util.ExtractControlWords(path));
            logging.LogDebug($"parsed group file.");
          }
          else
          {
            logging.LogDebug($"group file does not exist.");
          }
        }
        // *.MRG
        if (File.Exists(mergeFileName))
        {
          logging.LogDebug($"parsing mailmerge file...");
          controlWords.AddRange(Util.ExtractControlWords(mergeFileName));
          logging.LogDebug($"parsed mailmerge file.");
        }
        else
        {
          logging.LogDebug($"mailmerge file does not exist.");
        }
        // *.TXT
        if (File.Exists(textFileName))
        {
          logging.LogDebug($"parsing text file...");
          controlWords.AddRange(Util.ExtractControlWords(textFileName));
          logging.LogDebug($"parsed text file.");
        }
        else
        {
          logging.LogDebug($"text file does not exist.");
        }
        // Order matters: recipients are collected before Mode checks for a fax number, and
        // AddRecipients runs last to put them on the form.
        ApplyControlWord((int)Util.ControlWordIds.XPINF_Message);
        ApplyControlWord((int)Util.ControlWordIds.XPINF_Subject);
        ApplyControlWord((int)Util.ControlWordIds.XPRCP_Fax);
        ApplyControlWord((int)Util.ControlWordIds.AttachmentName);
        ApplyControlWord((int)Util.ControlWordIds.CoverPage);
        ApplyControlWord((int)Util.ControlWordIds.Importance);
        ApplyControlWord((int)Util.ControlWordIds.SendDateTime);
        ApplyControlWord((int)Util.ControlWordIds.Mode);
        AddRecipients();
        logging.LogDebug($"extracted control words.");
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
    }

    /// <summary>
    /// Runs on the background thread that ShowFormMain starts in silent app mode. It blocks until
    /// the view reports its appended files and until the view is ready, which is also when the
    /// cover page is set. It then sends using silentFax as it stands at that moment. The first
    /// event starts set, so with no pending files that wait returns at once; the second is set only
    /// by XpFaxView_Ready.
    /// </summary>
    private static void SendFax()
    {
      logging.LogDebug($"sending fax in silent app mode...");
      logging.LogDebug($"  -> silent fax mode = {silentFax}");
      logging.LogDebug($"waiting for files to be added...");
      signaledAppendedFiles.WaitOne();
      logging.LogDebug($"waited for files to be added.");
      logging.LogDebug($"waiting for cover page to be loaded...");
      signaledReady.WaitOne();
      logging.LogDebug($"waited for cover page to be loaded.");
      formMain.SendFax(true, silentFax);
      logging.LogDebug($"fax sent in silent app mode.");
    }

    /// <summary>
    /// Entry point: XpFaxDialog.exe [file|.grp]. The first existing file of the command line is taken; the
    /// annotations the fax view saved for it lie beside it as "&lt;name&gt;.Annotations-&lt;page&gt;-&lt;dpi&gt;-&lt;dpi&gt;.bin".
    /// The form runs once the workplace informations have been read.
    /// </summary>
    [STAThread]
    private static void Main(string[] args)
    {
      try
      {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);

        logging = new Logging();
        logging.LogDebug($"querying command line file from '{string.Join(" ", args ?? new string[0])}'...");
        // Null args are treated as empty. path stays null when no argument names an existing file,
        // which later leads to an empty form.
        path = (args ?? new string[0]).FirstOrDefault(File.Exists);
        logging.LogDebug($"queried command line file: {path}");

        logging.LogDebug($"initializing fields...");
        // Sorted as plain strings, so a page number 10 sorts before page number 2.
        annotationFileNames = path == null ? new string[0]
                            : Directory.GetFiles(Path.GetDirectoryName(Path.GetFullPath(path)), Path.GetFileNameWithoutExtension(path) + ".Annotations-*.bin").OrderBy(f => f).ToArray();
        controlCTI = new ControlCTI.XPhone.ControlCTIXPhone();
        controlWords = new ControlWords();
        coverPageGuid = null;
        fileNames = new List<string>();
        formMain = new FormMain();
        getClientSettings = new GetClientSettings.Atlas.GetClientSettings();
        recipientInfos = new List<RecipientInfo>();
        // Matches every character that is not an ASCII digit; used to compare fax numbers by
        // digits only.
        regexNonDigits = new Regex("[^0-9]");
        signaledAppendedFiles = new ManualResetEvent(true);
        signaledReady = new ManualResetEvent(false);
        silentApp = false;
        silentFax = false;
        logging.LogDebug($"initialized fields.");

        logging.LogDebug($"initializing events...");
        controlCTI.Out_Log_Debug += new Action<string>(controlCTI_Out_Log_Debug);
        controlCTI.Out_Log_Error += new Action<string>(controlCTI_Out_Log_Error);
        controlCTI.Out_Parse_Contacts_String += new Action<IEnumerable<ActionDlgSearchResult>>(controlCTI_Out_Parse_Contacts_String);
        formMain.FormClosing += new FormClosingEventHandler(formMain_FormClosing);
        formMain.Load += new EventHandler(formMain_Load);
        formMain.XpFaxView.AppendedFile += new XpFaxViewDotNet.XpFaxView.AppendedFileHandler(XpFaxView_AppendedFile);
        formMain.XpFaxView.AppendedFiles += new EventHandler(XpFaxView_AppendedFiles);
        formMain.XpFaxView.Ready += new EventHandler(XpFaxView_Ready);
        getClientSettings.Out_Log_Debug += new Action<string>(getClientSettings_Out_Log_Debug);
        getClientSettings.Out_Log_Error += new Action<string>(getClientSettings_Out_Log_Error);
        getClientSettings.Out_GetWorkplaceInformations += new Action<IEnumerable<KeyValuePair<WorkplaceInfos, bool>>>(getClientSettings_Out_GetWorkplaceInformations);
        logging.LogDebug($"initialized events.");

        logging.LogDebug($"querying workplace informations...");
        // The main form is run from the reply handler
        // getClientSettings_Out_GetWorkplaceInformations, and Main does nothing further after this
        // call.
        getClientSettings.In_GetWorkplaceInformations(new WorkplaceInfos[] { WorkplaceInfos.Outlook_Fax, WorkplaceInfos.XPhone_Fax });
      }
      catch (Exception exception)
      {
        // logging is null if the failure happened before it was created. The form is used as the
        // message box owner only while it exists and is not disposed.
        logging?.LogError(exception.Message);
        MessageBox.Show(formMain != null && !formMain.IsDisposed ? formMain : null, exception.Message, Resource.XpFax, MessageBoxButtons.OK, MessageBoxIcon.Error);
      }
    }

    /// <summary>
    /// Chooses between silent sending and normal window setup, based on silentApp at the time of
    /// the call. In the .grp path it runs after control words are applied, so a Mode word can still
    /// switch to silent sending. On the plain-file and no-file paths it runs before any file is
    /// opened, so only the workplace setting counts there.
    /// </summary>
    private static void ShowFormMain()
    {
      if (silentApp)
      {
        new Thread(SendFax) { IsBackground = true }.Start();
      }
      else
      {
        formMain.ShowInTaskbar = true;
        string version = null;
        // After a version change, settings from the earlier version are carried over with Upgrade,
        // and the new version is stored. If the save fails it is logged, and the upgrade repeats
        // on the next start.
        if (!(version = Assembly.GetExecutingAssembly().GetName().Version.ToString()).Equals(Properties.Settings.Default.Version))
        {
          Properties.Settings.Default.Upgrade();
          Properties.Settings.Default.Version = version;
          try
          {
            Properties.Settings.Default.Save();
          }
          catch (Exception exception)
          {
            logging.LogError(exception.Message);
          }
        }
        // LastWindowStateRestore is only set true by a completed close in formMain_FormClosing, so
        // before that the window opens in its normal state.
        if (Properties.Settings.Default.LastWindowStateRestore)
        {
          formMain.Location = Properties.Settings.Default.LastWindowLocation;
          formMain.Size = Properties.Settings.Default.LastWindowSize;
          formMain.WindowState = Properties.Settings.Default.LastWindowState;
        }
        else
        {
          formMain.WindowState = FormWindowState.Normal;
        }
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
    /// Reply to In_Parse_Contacts_String for a .grp file. It appends the page files the .grp lists,
    /// collects the returned contacts as recipients, applies control words, sets up the window and
    /// opens the queued files. The first two steps have separate try blocks, so a failure reading
    /// pages still lets the contacts through.
    /// </summary>
    private static void controlCTI_Out_Parse_Contacts_String(IEnumerable<ActionDlgSearchResult> searchResult)
    {
      try
      {
        logging.LogDebug($"parsed command line file for recipients.");
        logging.LogDebug($"parsing command line file for files to add...");
        int i = 0;
        StringBuilder fileName = new StringBuilder(255);
        // Reads the .grp as a profile file with sections "Page 1", "Page 2", and so on, each with
        // a FileName key. The prefix increment makes the first section "Page 1". The loop stops at
        // the first section whose FileName is missing or empty, because the call then returns 0.
        while (GetPrivateProfileString("Page " + ++i, "FileName", string.Empty, fileName, 255, path) > 0)
        {
          string fn = fileName.ToString();
          // Page files that are already queued or not on disk are skipped, so a file listed twice
          // is appended once.
          if (!fileNames.Contains(fn) && File.Exists(fn))
          {
            formMain.XpFaxView.AppendFaxPrinterFile(fn);
            logging.LogDebug($"found file to add: {fn}");
            signaledAppendedFiles.Reset();
            fileNames.Add(fn);
          }
        }
        logging.LogDebug($"parsed command line file for files to add.");
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
      try
      {
        logging.LogDebug($"enumerating recipients...");
        foreach (var searchResult1 in searchResult)
        {
          AddReceipientInfo(new Recipient.Recipient(searchResult1));
        }
        logging.LogDebug($"enumerated recipients.");
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
      ExtractControlWords();
      ShowFormMain();
      // Passes every queued name to the view at once, page files and AttachmentName files
      // included.
      if (fileNames.Count > 0)
      {
        logging.LogDebug($"adding files found...");
        formMain.XpFaxView.OpenFiles(fileNames.ToArray(), false);
        logging.LogDebug($"added files found.");
      }
      // Outside silent app mode, the form stays disabled until XpFaxView_Ready has set the cover
      // page and enables it again.
      if (coverPageGuid != null)
      {
        formMain.Enabled = false;
      }
    }

    /// <summary>
    /// In silent app mode the window closes without asking and saves no window settings. Otherwise,
    /// unsaved changes prompt a Yes/No question, and No cancels the close. A completed close stores
    /// bounds, state and version; a failed save is only logged.
    /// </summary>
    private static void formMain_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (!silentApp)
      {
        if (formMain.XpFaxView.Changed)
        {
          e.Cancel = MessageBox.Show(formMain, Resource.Changed, Resource.XpFax, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No;
        }
        if (!e.Cancel)
        {
          // When the window is maximized or minimized, RestoreBounds gives the normal-size bounds,
          // so the next start restores a usable window.
          if (formMain.WindowState == FormWindowState.Normal)
          {
            Properties.Settings.Default.LastWindowLocation = formMain.Location;
            Properties.Settings.Default.LastWindowSize = formMain.Size;
          }
          else
          {
            Properties.Settings.Default.LastWindowLocation = formMain.RestoreBounds.Location;
            Properties.Settings.Default.LastWindowSize = formMain.RestoreBounds.Size;
          }
          Properties.Settings.Default.LastWindowState = formMain.WindowState;
          Properties.Settings.Default.LastWindowStateRestore = true;
          Properties.Settings.Default.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
          try
          {
            Properties.Settings.Default.Save();
          }
          catch (Exception exception)
          {
            logging.LogError(exception.Message);
          }
        }
      }
    }

    /// <summary>
    /// Picks the start path from the command line file, comparing the extension in any case. No
    /// file shows an empty form. A .grp file is appended and passed to the CTI component, and the
    /// work continues in controlCTI_Out_Parse_Contacts_String. Any other file is queued and opened,
    /// and its control words are applied when the view reports the append.
    /// </summary>
    private static void formMain_Load(object sender, EventArgs e)
    {
      try
      {
        logging.LogDebug($"main form is running.");
        if (path == null)
        {
          ShowFormMain();
        }
        else if (Path.GetExtension(path).ToLower().Equals(".grp"))
        {
          logging.LogDebug($"parsing command line file for recipients...");
          formMain.XpFaxView.AppendFaxPrinterFile(path);
          controlCTI.In_Parse_Contacts_String(File.ReadAllText(path, Encoding.Default));
        }
        else
        {
          // Reset before ShowFormMain and OpenFile, so a silent sender started there waits for
          // this file.
          signaledAppendedFiles.Reset();
          fileNames.Add(path);
          ShowFormMain();
          logging.LogDebug($"adding command line file...");
          formMain.XpFaxView.OpenFile(path, false);
          logging.LogDebug($"added command line file.");
        }
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
    }

    /// <summary>
    /// Reply listing the enabled fax workplace features. The three flags are cleared before
    /// reading, so features missing from the reply count as off. Silent app mode is on when Notes
    /// or Outlook fax is enabled and XPhone fax is not: Outlook true with XPhone false gives true,
    /// and both true gives false.
    /// </summary>
    private static void getClientSettings_Out_GetWorkplaceInformations(IEnumerable<KeyValuePair<WorkplaceInfos, bool>> obj)
    {
      try
      {
        logging.LogDebug($"queried workplace informations.");
        IEnumerator<KeyValuePair<WorkplaceInfos, bool>> ie = null;
        if ((ie = obj.GetEnumerator()) != null)
        {
          notesFax = false;
          outlookFax = false;
          xphoneFax = false;
          while (ie.MoveNext())
          {
            switch (ie.Current.Key)
            {
              case WorkplaceInfos.Notes_Fax:
                notesFax = ie.Current.Value;
                break;

              case WorkplaceInfos.Outlook_Fax:
                outlookFax = ie.Current.Value;
                break;

              case WorkplaceInfos.XPhone_Fax:
                xphoneFax = ie.Current.Value;
                break;
            }
          }
          silentApp = (notesFax || outlookFax) && !xphoneFax;
          logging.LogDebug($"  -> workplace information -> Notes_Fax = {notesFax}");
          logging.LogDebug($"  -> workplace information -> Outlook_Fax = {outlookFax}");
          logging.LogDebug($"  -> workplace information -> XPhone_Fax = {xphoneFax}");
          logging.LogDebug($"  -> workplace information -> Silent app mode = {silentApp}");
        }
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
      // With no fax feature enabled the form is never run and no window appears.
      if (notesFax || outlookFax || xphoneFax)
      {
        logging.LogDebug($"running main form...");
        Application.Run(formMain);
      }
      else
      {
        logging.LogDebug($"fax feature disabled by workplace template.");
      }
    }

    private static void getClientSettings_Out_Log_Debug(string obj)
    {
      logging.LogDebug(obj);
    }

    private static void getClientSettings_Out_Log_Error(string obj)
    {
      logging.LogError(obj);
    }

    /// <summary>
    /// Runs for each file the view appends. The first call also appends the command line file's
    /// annotation files and their annotations. annotationFileNames is nulled in finally, so this
    /// happens at most once even if adding fails, and such failures are dropped without logging.
    /// path is then switched to the appended file, so ExtractControlWords reads that file's
    /// siblings.
    /// </summary>
    private static void XpFaxView_AppendedFile(string fileName)
    {
      try
      {
        logging.LogDebug($"appended file {fileName}...");
        if (annotationFileNames != null && annotationFileNames.Length != 0)
        {
          try
          {
            logging.LogDebug($"adding annotation file(s)...");
            foreach (string annotationFileName in annotationFileNames)
            {
              logging.LogDebug($"adding annotation file {annotationFileName}...");
              formMain.XpFaxView.AppendFaxPrinterFile(annotationFileName);
              formMain.XpFaxView.AddAnnotations(annotationFileName);
            }
            logging.LogDebug($"added annotation file(s).");
          }
          catch
          {
          }
          finally
          {
            annotationFileNames = null;
          }
        }
        path = fileName;
        ExtractControlWords();
        if (coverPageGuid != null)
        {
          string coverPageFileName = string.Empty;
          // An empty result means the identifier could not be resolved, and the current cover page
          // is kept.
          if (!(coverPageFileName = formMain.XpFaxView.ResolveCoverPage(coverPageGuid)).Equals(string.Empty))
          {
            formMain.XpFaxView.FaxCoverPageGuid = coverPageFileName;
          }
        }
      }
      catch (Exception exception)
      {
        logging.LogError(exception.Message);
      }
    }

    /// <summary>
    /// Releases SendFax's first wait once the view has finished a batch of appends.
    /// </summary>
    private static void XpFaxView_AppendedFiles(object sender, EventArgs e)
    {
      signaledAppendedFiles.Set();
    }

    /// <summary>
    /// Sets the cover page from coverPageGuid once the view is ready. The finally block always
    /// releases SendFax's second wait, even if resolving throws; such an exception is not caught
    /// here. Outside silent app mode it also enables the form.
    /// </summary>
    private static void XpFaxView_Ready(object sender, EventArgs e)
    {
      try
      {
        string coverPageFileName = string.Empty;
        if (!(coverPageFileName = formMain.XpFaxView.ResolveCoverPage(coverPageGuid)).Equals(string.Empty))
        {
          logging.LogDebug($"setting cover page {coverPageGuid}...");
          formMain.XpFaxView.FaxCoverPageGuid = coverPageFileName;
          logging.LogDebug($"cover page set.");
        }
      }
      finally
      {
        signaledReady.Set();
        if (!silentApp)
        {
          formMain.Enabled = true;
        }
      }
    }
  }
}
