/*
 * Turns one fax job into an INI-style text file and hands it to an external XpFax executable.
 * Execute runs GetTempFile, WriteFaxFile and StartXPFax in that order, and the file must be fully
 * written and closed before the tool is started with its path as the only argument. The executable
 * is looked up under Common Program Files and its path is cached in m_XpFaxFilename after the
 * first successful lookup. Log output leaves the class only through the LogDebug and LogError
 * events, so nothing is logged when no handler is attached.
 */
using System;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Word.Fax.GetSettings;
using System.Diagnostics;
using System.IO;
using CALBEREL.AddIn.Word.Fax.Execute;
using CALBEREL.Component.contracts.Fax;

namespace CALBEREL.AddIn.Word.Fax.SendFax
{
    /// <summary>
    /// Klasse die einen XpFax Aufruf durchführt
    /// </summary>
    class XPFaxStarter : IUseLogger
    {
        /// <summary>
        /// Cached executable path, set only once a candidate file has been found; while it stays
        /// null every call to GetXPFaxFilePath searches again.
        /// </summary>
        string m_XpFaxFilename;

        /// <summary>
        /// Scheduling markers written in place of a real date and time; WriteSchedulingOptions uses
        /// the first 8 characters as SendDate, the first 6 as SendTime and the whole string as
        /// SendDateTime.
        /// </summary>
        private const string SEND_OPTIONS_IMMEDIATE = "00000000000000";
        private const string SEND_OPTIONS_LOWCOST = "88888888888888";
        private const string SEND_OPTIONS_RETAIN = "99999999999999";


        /// <summary>
        /// Temporäre Datei holen
        /// </summary>
        /// <returns>Temporäre Datei</returns>
        string GetTempFile()
        {
            try
            {
                // Path.GetTempFileName creates an empty file and returns its path, so WriteFaxFile
                // later overwrites an existing file rather than creating a new one.
                return Path.GetTempFileName();
            }
            catch(Exception e)
            {
                // The original exception is only logged here; the caller receives a new exception
                // carrying just the localized message.
                WriteLogError(e.ToFullString());

                // Exception von uns getrennt, weil wir keine IO-Fehler machen, wir können das 
                // quasi nicht "geben".
                throw new Exception(AddInWordFax.ids_Exception_CouldNotCreateTempFile);
            }
        }


        private string ConvertStringToSingleLine(string a_base)
        {
            // Environment.NewLine is replaced before lone "\n" so that a Windows line break
            // becomes one escape rather than leaving a stray carriage return; "a\r\nb\nc" becomes
            // the single line a\r\nb\r\nc with literal backslashes. A lone "\r" is left unchanged,
            // and the argument must not be null.
            return (a_base.Replace(Environment.NewLine, "\\r\\n").Replace("\n", "\\r\\n"));
        }

        private void WriteSchedulingOptions(
            StreamWriter a_streamWriter, WordFaxSettings a_faxSettings)
        {
            string sendTime = string.Empty;
            string sendDate = string.Empty;
            string sendDateTime = string.Empty;
            // A SendTimeOptions value matched by none of these cases leaves all three values
            // empty, and the three lines are still written with empty values.
            switch (a_faxSettings.SendTimeOptions)
            {
                case eSendTimeOption.AtSpecificTime:
                    // AtSpecificTime writes the chosen moment three ways, for example 20:05 on 3
                    // March 2025 gives SendDate=20250303, SendTime=200500 and
                    // SendDateTime=03.03.2025 20:05.
                    sendDate = a_faxSettings.SendTime.ToString("yyyyMMdd");
                    sendTime = a_faxSettings.SendTime.ToString("HHmmss");
                    sendDateTime = a_faxSettings.SendTime.ToString("dd.MM.yyyy HH:mm");
                    break;
                case eSendTimeOption.SaveMoney:
                    sendDate = SEND_OPTIONS_LOWCOST.Substring(0, 8);
                    sendTime = SEND_OPTIONS_LOWCOST.Substring(0, 6);
                    sendDateTime = SEND_OPTIONS_LOWCOST;
                    break;
                case eSendTimeOption.SendManual:
                    sendDate = SEND_OPTIONS_RETAIN.Substring(0, 8);
                    sendTime = SEND_OPTIONS_RETAIN.Substring(0, 6);
                    sendDateTime = SEND_OPTIONS_RETAIN;
                    break;
                case eSendTimeOption.AsSoonAsPossible:
                    sendDate = SEND_OPTIONS_IMMEDIATE.Substring(0, 8);
                    sendTime = SEND_OPTIONS_IMMEDIATE.Substring(0, 6);
                    sendDateTime = SEND_OPTIONS_IMMEDIATE;
                    break;
            }

            a_streamWriter.WriteLine("SendTime={0}", sendTime);
            a_streamWriter.WriteLine("SendDate={0}", sendDate);
            a_streamWriter.WriteLine("SendDateTime={0}", sendDateTime);

        }

        private void WritePriority(
             StreamWriter a_streamWriter, WordFaxSettings a_faxSettings)
        {
            int priority = 0;
            // Maps the priority to 0, 1 or 2; Middle and any unlisted value both fall through to
            // 1.
            switch (a_faxSettings.Priority)
            {
                case eFaxPriority.Low:
                    priority = 0;
                    break;
                case eFaxPriority.High:
                    priority = 2;
                    break;
                case eFaxPriority.Middle:
                default:
                    priority = 1;
                    break;
            }
            a_streamWriter.WriteLine("Priority={0}" , priority);
        }

        private void WriteRecipient(StreamWriter a_streamWriter, WordFaxItem a_WordFaxItem)
        {
            a_streamWriter.WriteLine("[Recipient]");
            // Each recipient line pairs a numeric key expected by the file format with a value
            // read from RecipientData under a field name.
            a_streamWriter.WriteLine("1={0}", a_WordFaxItem.RecipientData.GetValue("field_lastname"));
            a_streamWriter.WriteLine("2={0}", a_WordFaxItem.RecipientData.GetValue("field_firstname"));
            a_streamWriter.WriteLine("300={0}", a_WordFaxItem.RecipientData.GetValue("field_fax"));
            a_streamWriter.WriteLine("6={0}", a_WordFaxItem.RecipientData.GetValue("field_company"));
            a_streamWriter.WriteLine("7={0}", a_WordFaxItem.RecipientData.GetValue("field_department"));
            a_streamWriter.WriteLine("20={0}", a_WordFaxItem.RecipientData.GetValue("field_telephone"));
           }

        private void WriteSender(StreamWriter a_streamWriter)
        {
            a_streamWriter.WriteLine("[Sender]");
            // Sender values come from RegistryHelper rather than from the fax item, so every fax
            // written by this class carries the same sender section.
            a_streamWriter.WriteLine("500={0}", RegistryHelper.SenderFirstName);
            a_streamWriter.WriteLine("501={0}", RegistryHelper.SenderName);
            a_streamWriter.WriteLine("502={0}", RegistryHelper.SenderCompany);
            a_streamWriter.WriteLine("503={0}", RegistryHelper.SenderDepartment);
            a_streamWriter.WriteLine("504={0}", RegistryHelper.SenderTitle);
            a_streamWriter.WriteLine("505={0}", RegistryHelper.SenderFax);
            a_streamWriter.WriteLine("506={0}", RegistryHelper.SenderPhone);
            a_streamWriter.WriteLine("507={0}", RegistryHelper.SenderPosition);
            a_streamWriter.WriteLine("508={0}", RegistryHelper.SenderEmail);            
        }


        /// <summary>
        /// Entsprechende TXT-Datei schreiben
        /// </summary>
        /// <param name="a_filename"></param>
        /// <param name="a_WordFaxItem">a_WordFaxItem</param>
        /// <param name="a_faxSettings">a_faxSettings</param>
        void WriteFaxFile(
            string a_filename, WordFaxItem a_WordFaxItem, WordFaxSettings a_faxSettings)
        {
            // Both streams are closed by the using blocks before this method returns, which is
            // what lets StartXPFax read the complete file afterwards.
            using (var tempFile = new FileStream(a_filename, FileMode.Create))
            {
                using (var streamWriter = new StreamWriter(tempFile))
                {
                    streamWriter.WriteLine("[Common]");
                    streamWriter.WriteLine("Version=100"); 
                    streamWriter.WriteLine("[XpFax]");
                    streamWriter.WriteLine("Mode=WordMailMerge,Silent");
                    streamWriter.WriteLine("AttachmentName={0}", a_WordFaxItem.ImageFilename);
                    streamWriter.WriteLine("CreationTime={0}", DateTime.Now.ToString("HHmmss"));
                    streamWriter.WriteLine("CreationDate={0}", DateTime.Now.ToString("yyyyMMdd"));
                    
                    WritePriority(streamWriter, a_faxSettings);
                    WriteSchedulingOptions(streamWriter, a_faxSettings);

                    streamWriter.WriteLine("Subject={0}", a_faxSettings.Subject);
                    // The cover page message may be null, so it is replaced by an empty string
                    // before being flattened onto one line for the Memo key.
                    streamWriter.WriteLine("Memo={0}", ConvertStringToSingleLine(a_faxSettings.CoverPage.Message ?? string.Empty));
                    streamWriter.WriteLine("CoverPage={0}", a_faxSettings.CoverPage.CoverPage);
                    WriteRecipient(streamWriter, a_WordFaxItem);
                    WriteSender(streamWriter);

                }
            }

        }

        /// <summary>
        /// Liefert den Pfad der XpFax-Datei
        /// </summary>
        /// <returns></returns>
        string GetXPFaxFilePath()
        {
            if (string.IsNullOrEmpty(m_XpFaxFilename))
            {
                string xpFaxFilename = null;
                // Candidates are tried in this order and the first file that exists wins, so
                // XpFaxDotNetV2.Exe takes precedence over the older names.
                string[] fileNames = new string[]{
                    @"CALBEREL\Fax\XpFaxDotNetV2.Exe", @"CALBEREL\Fax\XpFaxDotNet.Exe", @"CALBEREL\Fax\XpFax.Exe"};

                foreach (var fileName in fileNames)
                {
                xpFaxFilename =
                   Path.Combine(
                       Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles), fileName);
                    WriteLogDebug(string.Format("Exists {0} ?", xpFaxFilename));

                    if (File.Exists(xpFaxFilename))
                    {
                        m_XpFaxFilename = xpFaxFilename;
                        break;
                    }

                }
            }


            // Reached with an empty cache only when none of the candidates exists; the lookup then
            // fails with AddInWordException on every call.
            if (string.IsNullOrEmpty(m_XpFaxFilename))
            {
                throw new AddInWordException(AddInWordFax.ids_Exception_XpFaxIsMissing);
            }
            return m_XpFaxFilename;
        }

        void StartXPFax(string a_filename)
        {
            try
            {
                string xpFaxFilename = GetXPFaxFilePath();
                WriteLogDebug("Use XPFax:" + xpFaxFilename);
                

                Process xpFaxProcess = new Process();
                xpFaxProcess.StartInfo.FileName = xpFaxFilename;
                // The path of the job file is passed unquoted as the whole argument string.
                xpFaxProcess.StartInfo.Arguments = a_filename;
                xpFaxProcess.StartInfo.CreateNoWindow = true;
                xpFaxProcess.Start();
                WriteLogDebug(@"XPFax started - now waiting for exit...");
                // Blocks the calling thread until XpFax exits, with no timeout; the exit code is
                // only logged and a nonzero code raises nothing.
                xpFaxProcess.WaitForExit();
                WriteLogDebug("XPFax Finished with Code" + xpFaxProcess.ExitCode);

            }
            catch (Exception e)
            {
                // Errors here are logged and rethrown, including the missing-tool exception.
                // Execute therefore passes them on to its caller.
                WriteLogError("Error in XPFax: " + e.ToFullString());
                // A bare throw keeps the original stack trace of the caught exception.
                throw;
            }
        }

        /// <summary>
        /// Bestimmt den XpFax-Aufruf, die gewünschte []
        /// </summary>
        /// <param name="a_WordFaxItem">Message</param>
        /// <param name="a_faxSettings"></param>
        public void Execute(WordFaxItem a_WordFaxItem, WordFaxSettings a_faxSettings)
        {
            // The temporary path produced here is both written to and passed to XpFax, so the same
            // file name links the two steps.
            string tempFile = GetTempFile();
            WriteFaxFile(tempFile, a_WordFaxItem, a_faxSettings);
            StartXPFax(tempFile);
        }

        #region Log-Events

        /// <summary>
        /// LogDebug
        /// </summary>
        public event EventHandler<UseLoggerArgs> LogDebug;

        /// <summary>
        /// LogError
        /// </summary>
        public event EventHandler<UseLoggerArgs> LogError;

        void WriteLogDebug(String a_message)
        {
            // Raised only when at least one handler is attached; every message is prefixed with
            // the class name.
            if (LogDebug != null)
                LogDebug(this, new UseLoggerArgs(string.Format("XPFaxStarter {0}", a_message)));
        }

        void WriteLogError(String a_message)
        {
            if (LogError != null)
                LogError(this, new UseLoggerArgs(string.Format("XPFaxStarter {0}", a_message)));
        }

        #endregion

    }
}
