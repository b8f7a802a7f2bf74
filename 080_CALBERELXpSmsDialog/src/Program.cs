/*
 * Starts the SMS main window for an optional group file passed on the command line. Main builds
 * the shared static components, wires their events and requests workplace flags. The reply handler
 * decides whether SMS is enabled at all and, if so, runs formMain. The form's Load handler either
 * shows the form directly or passes the .grp file's text to the CTI parser. The parser's callback
 * collects recipients, applies the file's control words, adds the recipients to the form, deletes
 * the file and only then prepares the window. Every step communicates through the static fields,
 * so they must be created before any event is wired.
 */
using CALBEREL.Component.contracts.ControlCTI;
using CALBEREL.XpGUI;
using CALBEREL.XpUmsShared.ControlWords;
using CALBEREL.XpUmsShared.Log;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XpSmsDialog.Properties;
using CALBEREL.XpSmsDialog.Recipient;
using CALBEREL.XpSmsShared.Sms;

namespace CALBEREL.XpSmsDialog
{
    internal static class Program
    {
        #region Fields

        private static IControlCTI controlCTI;

        private static ControlWords controlWords;

        private static FormMain formMain;

        private static Logging logging;

        private static IGetClientSettings getClientSettings;

        /// <summary>
        /// notesSMS, outlookSMS and xphoneSMS are overwritten each time a workplace reply arrives
        /// and decide whether the form runs at all.
        /// </summary>
        private static bool notesSMS = false;

        private static bool outlookSMS = false;

        private static string path;

        /// <summary>
        /// This holds candidates from the parsed file, unique by digits-only phone number, until
        /// AddRecipients moves them into formMain.
        /// </summary>
        private static List<RecipientInfo> recipientInfos;

        /// <summary>
        /// This matches every character other than 0-9, so replacing matches with nothing turns "+1
        /// (555) 010-20" into "155501020". Numbers that differ only in formatting therefore count
        /// as duplicates.
        /// </summary>
        private static Regex regexNonDigits;

        /// <summary>
        /// silentApp selects the immediate-send path in ShowFormMain and skips the save prompt and
        /// window persistence on closing. silentSms is passed to SendSms as its second argument.
        /// </summary>
        private static bool silentApp = false;

        private static bool silentSms = false;

        private static bool xphoneSMS = false;

        #endregion

        #region Methods

        /// <summary>
        /// Adds only candidates whose digits-only phone number is not already in the form's list. A
        /// failure on one candidate is logged and the loop goes on with the next.
        /// </summary>
        private static void AddRecipients()
        {
            if ( recipientInfos.Count > 0 )
            {
                logging.LogDebug( "adding recipient(s)..." );
                // This snapshot is taken before the loop, so entries added during the loop are not
                // compared against. Duplicates among the candidates themselves were already
                // dropped by AddReceipientInfo.
                List<RecipientInfo> recipientInfosOld = formMain.SmsRecipients.RecipientInfos.ToList();
                List<RecipientInfo> recipientInfosNew = new List<RecipientInfo>();
                foreach ( RecipientInfo recipientInfo in recipientInfos )
                {
                    try
                    {
                        if ( !recipientInfosOld.Exists( ( r ) => regexNonDigits.Replace( ( (Recipient.Recipient)r.Data ).Phone, string.Empty ).Equals( regexNonDigits.Replace( ( (Recipient.Recipient)recipientInfo.Data ).Phone, string.Empty ) ) ) )
                        {
                            formMain.SmsRecipients.AddEntry( recipientInfo );
                            recipientInfosNew.Add( recipientInfo );
                        }
                    }
                    catch ( Exception ex )
                    {
                        logging.LogError( ex.Message );
                    }
                }
                // When entries are added, the log lists their phone numbers as entered, not in
                // digits-only form.
                logging.LogDebug( recipientInfosNew.Count.Equals( 0 ) ? string.Format( "added 0 new of {0} recipient(s).", recipientInfos.Count ) : string.Format( "added {0} new of {1} recipient(s). Phone number(s) = {2}", recipientInfosNew.Count, recipientInfos.Count, string.Join( ", ", recipientInfosNew.Select( ( r ) => ( (Recipient.Recipient)r.Data ).Phone ).ToArray() ) ) );
            }
            else
            {
                logging.LogDebug( "no recipients to add exist." );
            }
        }

        /// <summary>
        /// Skips a recipient whose phone is empty. For candidates whose digits match, only the
        /// first one kept is retained: "0301-234" and "0301 234" both reduce to "0301234", so the
        /// second is dropped.
        /// </summary>
        private static void AddReceipientInfo( Recipient.Recipient recipient )
        {
            try
            {
                if ( !recipient.Phone.Equals( string.Empty ) && !recipientInfos.Exists( ( r ) => regexNonDigits.Replace( ( (Recipient.Recipient)r.Data ).Phone, string.Empty ).Equals( regexNonDigits.Replace( recipient.Phone, string.Empty ) ) ) )
                {
                    recipientInfos.Add( new RecipientInfo( recipient ) );
                }
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
        }

        /// <summary>
        /// Looks up every control word with the given id. If there are several, the last one wins
        /// (index Count - 1). An unknown id or no match leaves all state unchanged, and any
        /// exception is logged.
        /// </summary>
        private static void ApplyControlWord( int controlWordId )
        {
            try
            {
                logging.LogDebug( string.Format( "Applying control word with id {0}...", controlWordId ) );
                List<ControlWord> controlWords;
                if ( ( controlWords = Program.controlWords.FindControlWords( controlWordId ) ).Count > 0 )
                {
                    switch ( controlWordId )
                    {
                        case 100:
                            logging.LogDebug( string.Format( "Mode. Value = {0}", controlWords[controlWords.Count - 1].Value ) );
                            // The |= operator lets a "silent" value (compared case-insensitively)
                            // switch silent mode on, but no value can switch off a silent mode
                            // already set from the workplace flags.
                            silentApp |= controlWords[controlWords.Count - 1].Value.ToLower().Equals( "silent" );
                            silentSms |= controlWords[controlWords.Count - 1].Value.ToLower().Equals( "silent" );
                            break;

                        case 101:
                            logging.LogDebug( string.Format( "SendDateTime. Value = {0}", controlWords[controlWords.Count - 1].Value ) );
                            string resendValue;
                            // The value is lowercased. "immediate" stores DateTime.MinValue,
                            // "retain" stores null, and anything else is parsed as a time below.
                            switch ( resendValue = controlWords[controlWords.Count - 1].Value.ToLower() )
                            {
                                case "immediate":
                                    formMain.XpSmsView.SmsTransmissionDateTime = DateTime.MinValue;
                                    break;

                                case "retain":
                                    formMain.XpSmsView.SmsTransmissionDateTime = null;
                                    break;

                                default:
                                    try
                                    {
                                        // A 6-character value is read as HHmmss for today:
                                        // "143000" becomes today at 14:30:00. A 14-character value
                                        // is read as yyyyMMddHHmmss. Any other length leaves the
                                        // time unchanged.
                                        if ( resendValue.Length.Equals( 6 ) )
                                        {
                                            // The DateTime is built before it is assigned.
                                            // Non-digits or out-of-range parts throw, the catch
                                            // below swallows the exception, and the previous value
                                            // stays.
                                            formMain.XpSmsView.SmsTransmissionDateTime = new DateTime( DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, Convert.ToInt32( resendValue.Substring( 0, 2 ) ), Convert.ToInt32( resendValue.Substring( 2, 2 ) ), Convert.ToInt32( resendValue.Substring( 4, 2 ) ) );
                                        }
                                        else if ( resendValue.Length.Equals( 14 ) )
                                        {
                                            formMain.XpSmsView.SmsTransmissionDateTime = new DateTime( Convert.ToInt32( resendValue.Substring( 0, 4 ) ), Convert.ToInt32( resendValue.Substring( 4, 2 ) ), Convert.ToInt32( resendValue.Substring( 6, 2 ) ), Convert.ToInt32( resendValue.Substring( 8, 2 ) ), Convert.ToInt32( resendValue.Substring( 10, 2 ) ), Convert.ToInt32( resendValue.Substring( 12, 2 ) ) );
                                        }
                                    }
                                    catch
                                    {
                                        break;
                                    }
                                    break;
                            }
                            break;

                        case 102:
                            logging.LogDebug( string.Format( "SmsText. Value = {0}", controlWords[controlWords.Count - 1].Value ) );
                            formMain.XpSmsView.SmsBody = controlWords[controlWords.Count - 1].Value;
                            break;
                    }
                }
                logging.LogDebug( "Applied control word." );
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
        }

        /// <summary>
        /// Refills controlWords from the current .grp file, applies ids 101, 100 and 102 in that
        /// order, then adds the collected recipients. If the path is not a .grp file or the file is
        /// missing, the list stays empty and applying does nothing, but the recipients are still
        /// added.
        /// </summary>
        private static void ExtractControlWords()
        {
            try
            {
                logging.LogDebug( "extracting control words..." );
                if ( Path.GetExtension( path ).ToLower().Equals( ".grp" ) )
                {
                    logging.LogDebug( string.Format( "group file = {0}", path ) );
                }
                // Clearing first ensures that only words from this file are applied.
                controlWords.Clear();
                if ( Path.GetExtension( path ).ToLower().Equals( ".grp" ) )
                {
                    if ( File.Exists( path ) )
                    {
                        logging.LogDebug( "parsing group file..." );
                        controlWords.AddRange( Util.ExtractControlWords( path ) );
                        logging.LogDebug( "parsed group file." );
                    }
                    else
                    {
                        logging.LogDebug( "group file does not exist." );
                    }
                }
                ApplyControlWord( 101 );
                ApplyControlWord( 100 );
                ApplyControlWord( 102 );
                AddRecipients();
                logging.LogDebug( "extracted control words." );
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
        }

        /// <summary>
        /// Entry point: XpSmsDialog.exe [file.grp]. The first existing file of the command line is taken; the
        /// form runs once the workplace informations have been read.
        /// </summary>
        [STAThread]
        private static void Main( string[] args )
        {
            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault( false );

                logging = new Logging();
                logging.LogDebug( string.Format( "querying command line file from '{0}'...", string.Join( " ", args ?? new string[0] ) ) );
                // Takes the first argument that names an existing file. If no argument does, path
                // is null, which formMain_Load treats as "no file".
                path = ( args ?? new string[0] ).FirstOrDefault( File.Exists );
                logging.LogDebug( string.Format( "queried command line file: {0}", path ) );

                logging.LogDebug( "initializing fields..." );
                // All of these fields are created before any handler is wired or the workplace
                // query starts, because every handler uses them.
                controlCTI = new ControlCTI.XPhone.ControlCTIXPhone();
                controlWords = new ControlWords();
                formMain = new FormMain();
                getClientSettings = new GetClientSettings.Atlas.GetClientSettings();
                recipientInfos = new List<RecipientInfo>();
                regexNonDigits = new Regex( "[^0-9]" );
                logging.LogDebug( "initialized fields." );

                logging.LogDebug( "initializing events..." );
                controlCTI.Out_Log_Debug += new Action<string>( controlCTI_Out_Log_Debug );
                controlCTI.Out_Log_Error += new Action<string>( controlCTI_Out_Log_Error );
                controlCTI.Out_Parse_Contacts_String += new Action<IEnumerable<CALBEREL.Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult>>( controlCTI_Out_Parse_Contacts_String );
                formMain.FormClosing += new FormClosingEventHandler( formMain_FormClosing );
                formMain.Load += new EventHandler( formMain_Load );
                getClientSettings.Out_Log_Debug += new Action<string>( getClientSettings_Out_Log_Debug );
                getClientSettings.Out_Log_Error += new Action<string>( getClientSettings_Out_Log_Error );
                getClientSettings.Out_GetWorkplaceInformations += new Action<IEnumerable<KeyValuePair<WorkplaceInfos, bool>>>( getClientSettings_Out_GetWorkplaceInformations );
                logging.LogDebug( "initialized events." );

                logging.LogDebug( "querying workplace informations..." );
                // The answer arrives in getClientSettings_Out_GetWorkplaceInformations, which is
                // where Application.Run is called.
                getClientSettings.In_GetWorkplaceInformations( new WorkplaceInfos[] { WorkplaceInfos.Outlook_SMS, WorkplaceInfos.XPhone_SMS } );
            }
            catch ( Exception ex )
            {
                logging?.LogError( ex.Message );
                // formMain is used as the owner only if it exists and is not disposed; otherwise
                // the message box has no owner.
                MessageBox.Show( formMain != null && !formMain.IsDisposed ? formMain : null, ex.Message, Resource.XpSms, MessageBoxButtons.OK, MessageBoxIcon.Error );
            }
        }

        /// <summary>
        /// In silent app mode, sends the message at once. Otherwise, shows the form in the taskbar,
        /// migrates user settings after a version change and restores the last window placement.
        /// </summary>
        private static void ShowFormMain()
        {
            if ( silentApp )
            {
                logging.LogDebug( "sending text message in silent app mode..." );
                logging.LogDebug( string.Format( "  -> silent SMS mode = {0}", silentSms.ToString() ) );
                formMain.SendSms( true, silentSms );
                logging.LogDebug( "text message sent in silent app mode." );
            }
            else
            {
                formMain.ShowInTaskbar = true;
                string version;
                // Upgrade copies user settings from the previous version. Storing the current
                // version afterwards makes this happen only once per version. A failed save is
                // logged and does not stop the form.
                if ( !( version = Assembly.GetExecutingAssembly().GetName().Version.ToString() ).Equals( Settings.Default.Version ) )
                {
                    Settings.Default.Upgrade();
                    Settings.Default.Version = version;
                    try
                    {
                        Settings.Default.Save();
                    }
                    catch ( Exception ex )
                    {
                        logging.LogError( ex.Message );
                    }
                }
                // LastWindowStateRestore is set to true only in formMain_FormClosing, so the first
                // run falls back to the Normal state.
                if ( Settings.Default.LastWindowStateRestore )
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
        }

        private static void controlCTI_Out_Log_Debug( string obj )
        {
            logging.LogDebug( obj );
        }

        private static void controlCTI_Out_Log_Error( string obj )
        {
            logging.LogError( obj );
        }

        /// <summary>
        /// Called with the parser's results for the .grp text. Each result becomes a Recipient, and
        /// then the remaining steps run in order: control words, file deletion, ShowFormMain.
        /// </summary>
        private static void controlCTI_Out_Parse_Contacts_String( IEnumerable<CALBEREL.Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult> obj )
        {
            try
            {
                logging.LogDebug( "parsed command line file for recipients." );
                logging.LogDebug( "enumerating recipients..." );
                IEnumerator<CALBEREL.Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult> enumerator;
                if ( ( enumerator = obj.GetEnumerator() ) != null )
                {
                    while ( enumerator.MoveNext() )
                    {
                        AddReceipientInfo( new Recipient.Recipient( enumerator.Current ) );
                    }
                }
                logging.LogDebug( "enumerated recipients." );
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
            // This runs even if enumerating failed, because that failure was caught above.
            ExtractControlWords();
            try
            {
                logging.LogDebug( "deleting command line file..." );
                try
                {
                    // Delete errors are swallowed, so the "deleted" line is logged either way.
                    File.Delete( path );
                }
                catch { }
                logging.LogDebug( "deleted command line file." );
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
            ShowFormMain();
        }

        /// <summary>
        /// Only in non-silent mode: if the view has changed, answering No to the prompt cancels the
        /// close. Otherwise the window placement is stored for the next start.
        /// </summary>
        private static void formMain_FormClosing( object sender, FormClosingEventArgs e )
        {
            if ( !silentApp )
            {
                if ( formMain.XpSmsView.Changed )
                {
                    e.Cancel = ( MessageBox.Show( formMain, Resource.Changed, Resource.XpSms, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) == DialogResult.No );
                }
                if ( !e.Cancel )
                {
                    // When the window is maximized or minimized, Location and Size do not describe
                    // the normal window, so RestoreBounds is stored instead. The next start can
                    // then restore the state with sensible normal bounds.
                    if ( formMain.WindowState == FormWindowState.Normal )
                    {
                        Settings.Default.LastWindowLocation = formMain.Location;
                        Settings.Default.LastWindowSize = formMain.Size;
                    }
                    else
                    {
                        Settings.Default.LastWindowLocation = formMain.RestoreBounds.Location;
                        Settings.Default.LastWindowSize = formMain.RestoreBounds.Size;
                    }
                    // The saved Version matches the running assembly, so the next ShowFormMain
                    // skips Upgrade.
                    Settings.Default.LastWindowState = formMain.WindowState;
                    Settings.Default.LastWindowStateRestore = true;
                    Settings.Default.Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                    try
                    {
                        Settings.Default.Save();
                    }
                    catch ( Exception ex )
                    {
                        logging.LogError( ex.Message );
                    }
                }
            }
        }

        private static void formMain_Load( object sender, EventArgs e )
        {
            try
            {
                logging.LogDebug( "main form is running." );
                EnsureThatRequiredSettingFilesExists();
                // If there is no file, the form is prepared right away. For a .grp file,
                // ShowFormMain runs later, at the end of the parser callback.
                if ( path == null )
                {
                    ShowFormMain();
                }
                else if ( Path.GetExtension( path ).ToLower().Equals( ".grp" ) )
                {
                    logging.LogDebug( "parsing command line file for recipients..." );
                    // The file is read with Encoding.Default before parsing. The parser answers
                    // through controlCTI_Out_Parse_Contacts_String.
                    controlCTI.In_Parse_Contacts_String( File.ReadAllText( path, Encoding.Default ) );
                }
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
        }

        /// <summary>
        /// Has UserSettings create the user setting files, with its messages routed to logging. Its
        /// Out_UmSettings output is handled by an empty lambda. Failures are logged, and Load goes
        /// on.
        /// </summary>
        private static void EnsureThatRequiredSettingFilesExists()
        {
            try
            {
                var userSettings = new UserSettings();

                userSettings.Out_Log_Debug += ( x ) => logging.LogDebug( x );

                userSettings.Out_Log_Error += ( x ) => logging.LogError( x );

                userSettings.Out_UmSettings += ( x, y ) =>
                {
                };

                userSettings.CreateUserSettings();
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }
        }

        /// <summary>
        /// Resets all three flags before reading the reply, so a flag missing from the reply counts
        /// as false. Notes_SMS is handled even though Main does not request it.
        /// </summary>
        private static void getClientSettings_Out_GetWorkplaceInformations( IEnumerable<KeyValuePair<WorkplaceInfos, bool>> obj )
        {
            try
            {
                logging.LogDebug( "queried workplace informations." );
                IEnumerator<KeyValuePair<WorkplaceInfos, bool>> enumerator;
                if ( ( enumerator = obj.GetEnumerator() ) != null )
                {
                    notesSMS = false;
                    outlookSMS = false;
                    xphoneSMS = false;
                    while ( enumerator.MoveNext() )
                    {
                        switch ( enumerator.Current.Key )
                        {
                            case WorkplaceInfos.Notes_SMS:
                                notesSMS = enumerator.Current.Value;
                                break;

                            case WorkplaceInfos.Outlook_SMS:
                                outlookSMS = enumerator.Current.Value;
                                break;

                            case WorkplaceInfos.XPhone_SMS:
                                xphoneSMS = enumerator.Current.Value;
                                break;
                        }
                    }
                    logging.LogDebug( string.Format( "  -> workplace information Notes_SMS = {0}", notesSMS.ToString() ) );
                    logging.LogDebug( string.Format( "  -> workplace information Outlook_SMS = {0}", outlookSMS.ToString() ) );
                    logging.LogDebug( string.Format( "  -> workplace information XPhone_SMS = {0}", xphoneSMS.ToString() ) );
                    // Example: outlookSMS true and xphoneSMS false give silentApp = true. If
                    // xphoneSMS is also true, silentApp is false.
                    silentApp = ( ( notesSMS || outlookSMS ) && !xphoneSMS );
                }
            }
            catch ( Exception ex )
            {
                logging.LogError( ex.Message );
            }

            // If all three flags are false, Application.Run is never called and the main form does
            // not appear.
            if ( notesSMS || outlookSMS || xphoneSMS )
            {
                logging.LogDebug( "running main form..." );
                Application.Run( formMain );
            }
            else
            {
                logging.LogDebug( "SMS feature disabled by workplace template." );
            }
        }

        private static void getClientSettings_Out_Log_Debug( string obj )
        {
            logging.LogDebug( obj );
        }

        private static void getClientSettings_Out_Log_Error( string obj )
        {
            logging.LogError( obj );
        }
        #endregion
    }

}
