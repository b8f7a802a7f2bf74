/*
 * Wires the Word ribbon, the Backstage view and Word events to the fax services that GetDependency
 * supplies. When Word raises AddinInitialize, Init creates those services and checks the Word
 * version; it then asks the server for the user's settings, workplace flags and client language,
 * and each answer arrives in a callback that updates the shared m_userState, the control captions
 * and the control visibility. Changes in the server connection enable or disable the large merge
 * button. The send and merge buttons lead to ExecuteFax, which prints the active document through
 * PrintFax, or to ExecuteMergeFax, which checks the mail merge state and then runs
 * StartExecuteMergeFax. That method asks the user for settings and sends one fax per merge record,
 * showing a progress form while it runs. Word COM references taken along the way are handed to
 * ReleaseComObjectSafe.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using CALBEREL.AddIn.Common;
using CALBEREL.AddIn.Word.Fax;
using CALBEREL.AddIn.Word.Fax.Execute;
using CALBEREL.AddIn.Word.Fax.GetSettings;
using CALBEREL.AddIn.Word.Fax.GetSettings.Execute;
using CALBEREL.AddIn.Word.Common;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Component.contracts.Fax;
using CALBEREL.Component.contracts.GetClientSettings;
using CALBEREL.Component.contracts.GetUMSettings;
using CALBEREL.Component.contracts.XpSendDotNet;
using CALBEREL.GetClientSettings.Atlas;
using CALBEREL.GetUMSettings.Atlas;
using Microsoft.Office.Interop.Word;
using Unity;

namespace CALBEREL.AddInWordFaxApp
{
    [System.Runtime.InteropServices.Guid("FCAFEB0C-11C2-4B9C-833D-B730391DCC78")]
    [System.Runtime.InteropServices.ProgId("AddInWordFaxApp.AddinModule")]
    public partial class AddinModule : ADXAddinModule
    {
        /// <summary>
        /// Visual styles are turned on before InitializeComponent builds the designer components.
        /// The services are not set up here; they wait until AddinInitialize calls Init.
        /// </summary>
        public AddinModule()
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            this.InitializeComponent();
        }

        /// <summary>
        /// Set by CreateGetDependency as the first step of Init. Every service call and every
        /// Log_Debug or Log_Error call goes through it, so they all need Init to have run first.
        /// </summary>
        private GetDependency m_getDependency;

        private const string LogPrefix = "AddInWordFaxApp.AddinModule";

        /// <summary>
        /// Created by CreateObjects as the last step of Init, and disposed and set to null by
        /// DeInit. GetWordFaxSettingsInitData reads the document's merge field names from it.
        /// </summary>
        private WordDocumentHelper m_documentHelper;

        /// <summary>
        /// Stays false unless CheckForSupportedWordVersions finds an accepted version string. When
        /// it is false, Init returns early, and no settings, events or document helper are set up.
        /// </summary>
        private bool _supportedWordVersion;

        /// <summary>
        /// Set to true by the Out_SendFaxResult handler when a send fails. StartExecuteMergeFax
        /// resets it before each run and reads it afterwards, so one run shows at most one error
        /// box.
        /// </summary>
        private bool m_faxErrorsOccured;

        /// <summary>
        /// Makes sure the FlushLog client method is registered only on the first successful
        /// settings callback, not on every later settings reload.
        /// </summary>
        private bool _handledOnStartup;

        /// <summary>
        /// Global Userdata
        /// </summary>
        private UserState m_userState = new UserState();

        #region IDTExtensibility2
        /// <summary>
        /// COM registration hook that passes the type on to the Add-in Express registration helper.
        /// </summary>
        [System.Runtime.InteropServices.ComRegisterFunction]
        public static void AddinRegister(Type t)
        {
            ADXAddinModule.ADXRegister(t);
        }

        /// <summary>
        /// COM unregistration counterpart to AddinRegister.
        /// </summary>
        [System.Runtime.InteropServices.ComUnregisterFunction]
        public static void AddinUnregister(Type t)
        {
            ADXAddinModule.ADXUnregister(t);
        }
        #endregion

        /// <summary>
        /// Uses an as-cast, so the result is null if the running module is not an AddinModule.
        /// StartExecuteMergeFax reads WordApp through this property.
        /// </summary>
        public static AddinModule CurrentInstance => ADXAddinModule.CurrentInstance as AddinModule;

        /// <summary>
        /// Re-read from HostApplication on every access. It is null when the host is not a Word
        /// application object.
        /// </summary>
        public Microsoft.Office.Interop.Word._Application WordApp => HostApplication as Microsoft.Office.Interop.Word._Application;

        #region Control events

        /// <summary>
        /// The ribbon send button and the Backstage send button share ExecuteFax.
        /// </summary>
        private void adxButtonSendFax_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ExecuteFax();
        }

        /// <summary>
        /// The small and the large merge buttons both lead to ExecuteMergeFax.
        /// </summary>
        private void adxButtonCircularFax_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ExecuteMergeFax();
        }

        private void adxBackstageButtonSendFax_OnClick(object sender, IRibbonControl control)
        {
            ExecuteFax();
        }

        private void adxButtonMergeFaxLarge_OnClick(object sender, IRibbonControl control, bool pressed)
        {
            ExecuteMergeFax();
        }

        /// <summary>
        /// Any exception from DeInit is swallowed, so cleanup problems cannot interrupt Word while
        /// it shuts down or unloads the add-in.
        /// </summary>
        private void AddinModule_AddinFinalize(object sender, EventArgs e)
        {
            try
            {
                DeInit();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Occurs after the active document has changed. This event occurs after the first document has been created and every time the user changes documents or creates a new one.
        /// </summary>
        /// <remarks>https://learn.microsoft.com/en-us/dotnet/api/microsoft.office.interop.word.applicationevents4_event.documentchange</remarks>
        private void adxWordEvents_DocumentChange(object sender, EventArgs e)
        {
            // docOpen becomes true only when Word reports at least one document and also returns a
            // non-null active document. If the last document is closed, Count is 0, so all four
            // buttons are disabled; if any COM call throws, the buttons are disabled as well.
            bool docOpen = false;
            Documents documents = null;
            Document doc = null;
            try
            {
                documents = WordApp.Documents;
                if (documents.Count > 0)
                {
                    doc = WordApp.ActiveDocument;
                    docOpen = doc != null;
                }
            }
            catch
            {
                // ignore - could be not enough rights to create the Word-Server instance if user do not
                // have admin rights
            }
            finally
            {
                // Releases both references even when an exception was thrown; a reference that was
                // never fetched is still null.
                ReleaseComObjectSafe.Execute(documents, doc);
            }

            // These Enabled values can later be overwritten by GuiControlEnable for the large
            // merge button, so whichever of the two runs last decides its state.
            adxButtonSendFax.Enabled = docOpen;
            adxButtonMergeFax.Enabled = docOpen;
            adxButtonMergeFaxLarge.Enabled = docOpen;
            adxBackstageButtonSendFax.Enabled = docOpen;
        }

        #endregion

        #region Init and DeInit

        /// <summary>
        /// The order matters. The services must exist before anything logs. The version check
        /// decides whether anything else happens. Handlers are subscribed before their matching
        /// requests are sent. If any step throws, it is logged and the remaining steps are skipped,
        /// including creating the document helper.
        /// </summary>
        private void Init()
        {
            try
            {
                CreateGetDependency();

                CheckForSupportedWordVersions();
                if(!_supportedWordVersion)
                {
                    Log_Debug("Word version not supported. Word-Addin not loaded.");
                    return;
                }

                LoadUMSettingsFromServer();

                // Each reply replaces the workplace set with only the keys flagged true. For
                // example, the reply IsReception:true and PrintServerAvailable:false leaves one
                // entry, IsReception. The control visibility is then worked out again from that
                // set.
                m_getDependency.GetClientSettings().Out_GetWorkplaceInformations += (IEnumerable<KeyValuePair<WorkplaceInfos, bool>> a_workplaceList) =>
                {
                    m_userState.Workplace.Clear();

                    foreach (KeyValuePair<WorkplaceInfos, bool> result in a_workplaceList)
                    {
                        if (result.Value)
                        {
                            m_userState.Workplace.Add(result.Key);
                        }
                    }

                    EnableControlsByWorkplace(a_workplaceList);
                };
                // SettingsCreated also calls LoadWorkplaceInfo after the server settings arrive,
                // so this handler can run more than once.
                LoadWorkplaceInfo();

                SetLanguage();

                // InitEvents must run before any merge fax is sent, because it hooks the
                // send-result event that sets m_faxErrorsOccured.
                InitEvents();
                CreateObjects();
            }
            catch (Exception ex)
            {
                Log_Error("Error in Initializing: " + ex.ToFullString());
            }
        }

        /// <summary>
        /// Routes the debug and error messages of the client-settings and UM-settings services into
        /// this module's logger.
        /// </summary>
        private void CreateGetDependency()
        {
            // Component-Framework schnappt sich die Services.
            m_getDependency = new GetDependency();
            m_getDependency.GetClientSettings().Out_Log_Debug += Log_Debug;
            m_getDependency.GetClientSettings().Out_Log_Error += Log_Error;
            m_getDependency.GetUMSettings().Out_Log_Debug += Log_Debug;
            m_getDependency.GetUMSettings().Out_Log_Error += Log_Error;
        }

        /// <summary>
        /// WordVersion.Try_Get reports its result through callbacks. If the success callback never
        /// runs, olVersion stays empty and the version counts as unsupported.
        /// </summary>
        private void CheckForSupportedWordVersions()
        {
            try
            {
                string olVersion = string.Empty;

                // Both the debug and the error messages from the version lookup are written with
                // Log_Debug, and the lookup itself does not throw out of here.
                WordVersion.Try_Get(
                        (x) =>
                        {
                            olVersion = x;
                        },
                        (dbgMsg) =>
                        {
                            Log_Debug($"{LogPrefix}InitializeModules Check WordVersions: {dbgMsg}");
                        },
                        (errMsg) =>
                        {
                            Log_Debug($"{LogPrefix}InitializeModules Check WordVersions.Try_Get Error: {errMsg}");
                        });

                //https://en.wikipedia.org/wiki/Microsoft_Office_XP
                //WordKeys.VersionKey: "9.0", Word 2000	9.0.0.2812 (SR-1a)	September 18, 2001 [111]
                //WordKeys.VersionKey: "10.0",  Word 2002	10.0.0.4219 (SR-1a)	September 18, 2001 [112]
                //WordKeys.VersionKey: "11.0",  Word 2003	11.0.0.5604 (SP3)	September 23, 2003 [113]
                //WordKeys.VersionKey: "12.0",  Word 2007	12.0.0.4518 (SP2)	December 14, 2009 [114]
                //WordKeys.VersionKey: "14.0", "Word 2010"	14.0.0.4734 (SP2)	June 14, 2011 [115]
                //WordKeys.VersionKey: "15.0", "Word 2013"	15.0.0.4569 (SP1)	November 12, 2013 [116]
                //WordKeys.VersionKey: "16.0", "Word 2016"	16.0.0.3823 (v1706)	June 8, 2016 [117]
                if(olVersion == "20.0" ||
                   olVersion == "19.0" ||
                   olVersion == "18.0" ||
                   olVersion == "17.0" ||
                   olVersion == "16.0" ||
                   olVersion == "15.0" ||
                   olVersion == "14.0"
                    )
                {
                    // Only exact strings from "14.0" to "20.0" are accepted. For example, "16.0"
                    // sets the flag, while "12.0" or "16.0.1" leaves it false.
                    _supportedWordVersion = true;
                }

            }
            catch (Exception ex)
            {
                // When an exception occurs, the flag keeps its previous value, which is false on a
                // first run.
                Log_Error("AddInModule.CheckForSupportedWordVersions(): " + ex.ToFullString());
            }
        }

        /// <summary>
        /// The helper wraps the current Word application. Attaching it to RegisterForLogging sends
        /// its log events to this module's logger.
        /// </summary>
        private void CreateObjects()
        {
            m_documentHelper = new WordDocumentHelper(WordApp);

            RegisterForLogging(m_documentHelper);
        }

        /// <summary>
        /// Errors while disposing are ignored, and the field is set to null either way, so a second
        /// call does nothing.
        /// </summary>
        private void DeInit()
        {
            try
            {
                m_documentHelper?.Dispose();
            }
            catch
            {
                // ignore
            }
            m_documentHelper = null;
        }

        #endregion

        #region Load UMSettings from Server

        /// <summary>
        /// Hooks the connection-state event and the settings callback before In_LoadFromServer
        /// starts the load, so replies and state changes that come during the load are not missed.
        /// </summary>
        private void LoadUMSettingsFromServer()
        {
            try
            {
                Log_Debug("AddInModule.LoadUMSettingsFromServer(): Loading...");

                // ClientConnection is used through its type name, so this handler is attached to a
                // shared event. It stays attached for as long as that event lives.
                ClientConnection.Out_ConnectionStateChanged += (x, y) => ConnectionChanged(x, y);

                IGetUMSettings getUMSettings = m_getDependency.GetUMSettings();
                getUMSettings.Out_Log_Debug += (x) => Log_Debug(x);
                getUMSettings.Out_Log_Error += (x) => Log_Error(x);
                // SettingsCreated receives the loaded settings together with a success flag.
                getUMSettings.Out_UMSettings += SettingsCreated;
                getUMSettings.In_LoadFromServer();

            }
            catch (System.Threading.ThreadAbortException ex)
            {
                // ResetAbort cancels the pending ThreadAbortException, so the thread keeps running
                // after the error is logged instead of being torn down.
                System.Threading.Thread.ResetAbort();
                Log_Error("AddInModule.LoadUMSettingsFromServer(): " + ex.ToFullString());
            }
            catch (Exception ex)
            {
                Log_Error("AddInModule.LoadUMSettingsFromServer(): " + ex.ToFullString());
            }
        }

        /// <summary>
        /// This method is called, when something has happened to the connection, and enables
        /// or disables the GUI controls accordingly.
        /// </summary>
        /// <param name="sender">the sender</param>
        /// <param name="e">the associated EventArgs</param>
        private void ConnectionChanged(object sender, ATConnectionStateChangedEventArgs e)
        {
            // Every state other than Connected, including connecting states, is treated as
            // disconnected.
            if (e.State != ATConnectionState.Connected)
            {
                Log_Debug($"Disable Gui Controls - ConnectionState = {e.State}");

                GuiControlEnable(false);
            }
            else
            {
                Log_Debug($"Enable Gui Controls - ConnectionState = {e.State}");

                GuiControlEnable(true);
            }
        }

        /// <summary>
        /// When a_success is false, the method does nothing, and the previously stored settings and
        /// culture stay in place.
        /// </summary>
        private void SettingsCreated(UMSettings a_settings, bool a_success)
        {
            try
            {
                // The culture is only replaced when its two-letter code differs from the server
                // language. For example, with the current culture "de-DE", which gives "de", a
                // server value of "de" changes nothing, while "en" builds a new "en" culture and
                // sets the captions again.
                if(a_success)
                {
                    // Save UMSettings.
                    m_userState.UMSettings = a_settings;

                    // only set client-language if needed - otherwise this will raise the 'recents-list (zuletzt geöffnet)' to reload from server which could be an unwanted behavior
                    if(m_userState.Culture == null || !m_userState.Culture.TwoLetterISOLanguageName.Equals(m_userState.UMSettings.PersonalSettings.Language))
                    {
                        // Set UI-language.
                        var culture = new System.Globalization.CultureInfo(a_settings.PersonalSettings.Language);
                        // The same culture goes to the thread's UI culture, to the user state, to
                        // the resource class that the captions are read from, and to the
                        // fax-settings service, so that later dialogs and captions use the same
                        // language.
                        System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                        m_userState.Culture = culture;
                        AddInWordFax.Culture = m_userState.Culture;

                        m_getDependency.GetFaxSettings().SetCulture(culture);
                        m_getDependency.GetLogger().INFO($"ClientLanguage: '{m_userState.Culture}'");

                        SetControlCaptions();
                    }

                    // at first Sso operation, request the Flush
                    if (!_handledOnStartup)
                    {
                        // The flag is set before the service is resolved, so registration is tried
                        // only once, even if resolving fails or returns null.
                        _handledOnStartup = true;

                        // The single sign-on service is resolved from the connection's Unity
                        // container.
                        IATUcSingleSignOnService ssoService = ClientConnection.ClientConnector.Unity.Resolve<IATUcSingleSignOnService>();

                        // Register the ClientMethod to flush the Log on every SSO call from Server.
                        // It might be unresgistered from wherever later on.
                        if (ssoService != null)
                        {
                            // Registers FlushLog under the name "FlushLog" and replaces any method
                            // already registered under that name, so the server can call it
                            // through single sign-on.
                            ssoService.RegisterAndReplaceClientMethod("FlushLog", FlushLog);

                        }
                    }
                    // Asks for the workplace flags again, so EnableControlsByWorkplace runs now
                    // that UMSettings is set and AllowFaxUsage can be taken into account.
                    LoadWorkplaceInfo();
                }

            }
            catch (Exception ex)
            {
                Log_Error($"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }
        }
        #endregion

        /// <summary>
        /// Init runs once Add-in Express reports that the add-in has been initialized.
        /// </summary>
        private void AddinModule_AddinInitialize(object sender, EventArgs e)
        {
            Init();
        }

        /// <summary>
        /// Each send result from the fax service is checked here. A failure sets m_faxErrorsOccured
        /// and logs the error message; a success is only logged.
        /// </summary>
        private void InitEvents()
        {
            m_getDependency.GetSendFax().Out_SendFaxResult += (SendResult result) =>
            {
                if (!result.Success)
                {
                    m_faxErrorsOccured = true;
                    Log_Error("GetXpSendDotNet().Out_SendFaxResult:" + result.ErrorMsg);
                }
                else
                {
                    Log_Debug("GetXpSendDotNet().Out_SendFaxResult: Reports success! " + result.ErrorMsg);
                }
            };
        }

        /// <summary>
        /// Removing each handler before adding it keeps exactly one subscription per object, even
        /// when the same instance is registered twice. A null argument is ignored.
        /// </summary>
        private void RegisterForLogging(IUseLogger a_useLogger)
        {
            if (a_useLogger == null) return;

            a_useLogger.LogDebug -= logInst_LogDebug;
            a_useLogger.LogDebug += logInst_LogDebug;

            a_useLogger.LogError -= logInst_LogError;
            a_useLogger.LogError += logInst_LogError;
        }

        /// <summary>
        /// Writes at ERROR level. The message is dropped when the logger is null.
        /// </summary>
        private void Log_Error(string obj)
        {
            if(m_getDependency.GetLogger() != null)
            {
                m_getDependency.GetLogger().ERROR(obj.ToString());
            }
        }

        /// <summary>
        /// Debug messages are written at the logger's INFO level.
        /// </summary>
        private void Log_Debug(string obj)
        {
            if (m_getDependency.GetLogger() != null)
            {
                m_getDependency.GetLogger().INFO(obj.ToString());
            }
        }

        /// <summary>
        /// Adapter that passes the message text of IUseLogger debug events to Log_Debug.
        /// </summary>
        private void logInst_LogDebug(object a_sender, UseLoggerArgs a_args)
        {
            Log_Debug(a_args.Message);
        }

        /// <summary>
        /// Adapter that passes the message text of IUseLogger error events to Log_Error.
        /// </summary>
        private void logInst_LogError(object a_sender, UseLoggerArgs a_args)
        {
            Log_Error(a_args.Message);
        }

        #region Captions and Language

        /// <summary>
        /// The handler is subscribed before In_GetClientLanguage is called, so the reply is caught
        /// even if it arrives at once. Errors inside the handler are logged and do not reach the
        /// caller.
        /// </summary>
        private void SetLanguage()
        {
            m_getDependency.GetClientSettings().Out_GetClientLanguage += (CultureInfo culture) =>
            {
                try
                {
                    // The value logged here is the culture held before this update, because the
                    // new one is assigned below.
                    m_getDependency.GetLogger().INFO($"ClientLanguage: '{m_userState.Culture}'");

                    System.Threading.Thread.CurrentThread.CurrentUICulture = culture;
                    m_userState.Culture = culture;
                    AddInWordFax.Culture = m_userState.Culture;

                    m_getDependency.GetFaxSettings().SetCulture(culture);

                    SetControlCaptions();
                }
                catch (Exception ex)
                {
                    Log_Error("SetLanguage: " + ex.ToFullString());
                }
            };
            m_getDependency.GetClientSettings().In_GetClientLanguage();
        }

        /// <summary>
        /// Reads every text from the AddInWordFax resources in the culture set last. Both ribbon
        /// groups get the same group texts. The Backstage button only takes a caption.
        /// </summary>
        private void SetControlCaptions()
        {
            // sendFax
            this.adxRibbonGroupFax.Id = "id_adxRbnGrp_calberel_word_fax";
            this.adxRibbonGroupFax.Caption = AddInWordFax.ids_FaxGroup;
            this.adxRibbonGroupFax.ScreenTip = AddInWordFax.ids_FaxGroup_ScreenTip;
            this.adxRibbonGroupFax.SuperTip = AddInWordFax.ids_FaxGroup_SuperTip;

            this.adxRibbonGroupMergeFax.Caption = AddInWordFax.ids_FaxGroup;
            this.adxRibbonGroupMergeFax.ScreenTip = AddInWordFax.ids_FaxGroup_ScreenTip;
            this.adxRibbonGroupMergeFax.SuperTip = AddInWordFax.ids_FaxGroup_SuperTip;

            this.adxButtonSendFax.Caption = AddInWordFax.ids_SendFax_Button;
            this.adxButtonSendFax.ScreenTip = AddInWordFax.ids_SendFax_ScreenTip;
            this.adxButtonSendFax.SuperTip = AddInWordFax.ids_SendFax_SuperTip;
            this.adxButtonSendFax.Description = AddInWordFax.ids_SendFax_Description;

            this.adxBackstageButtonSendFax.Caption = AddInWordFax.ids_SendFax_Button;

            // serialfax
            this.adxButtonMergeFax.Caption = AddInWordFax.ids_MergeFax_Button;
            this.adxButtonMergeFax.ScreenTip = AddInWordFax.ids_MergeFax_ScreenTip;
            this.adxButtonMergeFax.SuperTip = AddInWordFax.ids_MergeFax_SuperTip;
            this.adxButtonMergeFax.Description = AddInWordFax.ids_MergeFax_Description;

            // serialfax large
            this.adxButtonMergeFaxLarge.Caption = AddInWordFax.ids_MergeFax_Button;
            this.adxButtonMergeFaxLarge.ScreenTip = AddInWordFax.ids_MergeFax_ScreenTip;
            this.adxButtonMergeFaxLarge.SuperTip = AddInWordFax.ids_MergeFax_SuperTip;
            this.adxButtonMergeFaxLarge.Description = AddInWordFax.ids_MergeFax_Description;
        }

        /// <summary>
        /// Only the large merge button is changed. Its super tip shows the no-connection text, so
        /// hovering over the disabled button explains why it is disabled.
        /// </summary>
        private void SetControlCaptionsDisabled()
        {
            // serialfax large
            this.adxButtonMergeFaxLarge.Caption = AddInWordFax.ids_MergeFax_Button;
            this.adxButtonMergeFaxLarge.ScreenTip = AddInWordFax.ids_MergeFax_ScreenTip;
            this.adxButtonMergeFaxLarge.SuperTip = AddInWordFax.Err_Technical_NoServerConnection;
            this.adxButtonMergeFaxLarge.Description = AddInWordFax.ids_MergeFax_Description;
        }

        /// <summary>
        /// Asks for three workplace flags. The answer comes back through the
        /// Out_GetWorkplaceInformations handler that Init subscribed, not as a return value.
        /// </summary>
        private void LoadWorkplaceInfo()
        {
            try
            {
                WorkplaceInfos[] checkWorkplaceInfoList = new List<WorkplaceInfos>
                {
                    WorkplaceInfos.IsReception,
                    WorkplaceInfos.XPhone_Fax,
                    WorkplaceInfos.PrintServerAvailable
                }.ToArray();

                m_getDependency.GetClientSettings().In_GetWorkplaceInformations(checkWorkplaceInfoList);
            }
            catch (Exception ex)
            {
                Log_Error(ex.ToFullString());
            }
        }

        /// <summary>
        /// Visibility is decided in stages, and the later stage wins. First the workplace set is
        /// checked. Then, if UMSettings is loaded, the fax client and AllowFaxUsage decide. For
        /// example, two workplace entries but AllowFaxUsage false ends hidden. Finally, if the
        /// connection is not Connected, the large merge button is disabled.
        /// </summary>
        private void EnableControlsByWorkplace(IEnumerable<KeyValuePair<WorkplaceInfos, bool>> a_workplaceList)
        {
            // SendFaxButton wird standardmäßig ausgeblendet und nur wieder eingeblendet, wenn die Berechtigungen dies erlauben

            m_getDependency.GetLogger().INFO($"Use FaxClient: {m_userState.FaxClient} ");

            if (m_userState.Workplace.Count > 0)
            {
                GuiControlVisible(true);
            }
            else
            {
                GuiControlVisible(false);
            }

            if (m_userState.UMSettings != null)
            {
                if (m_userState.FaxClient == UserState.eFaxClient.XPhone &&
                    m_userState.UMSettings.GeneralSettings.AllowFaxUsage)
                {
                    GuiControlVisible(true);
                }
                else
                {
                    GuiControlVisible(false);
                }
            }

            if (ClientConnection.ClientConnector.State != ATConnectionState.Connected)
            {
                GuiControlEnable(false);
            }
        }

        /// <summary>
        /// Only the merge group follows a_visible. The Backstage send button and the send group on
        /// the Home tab are set hidden on every call.
        /// </summary>
        private void GuiControlVisible(bool a_visible)
        {

            this.adxRibbonGroupMergeFax.Visible = a_visible;

            m_getDependency.GetLogger().INFO($"=> FAX Allowed: {a_visible}");

            this.adxBackstageButtonSendFax.Visible = false;
            this.adxRibbonGroupFax.Visible = false;
        }

        /// <summary>
        /// The Enabled state and the captions change together. Enabling puts back the normal texts;
        /// disabling switches the large button to the no-connection super tip.
        /// </summary>
        private void GuiControlEnable(bool a_enable)
        {
            this.adxButtonMergeFaxLarge.Enabled = a_enable;

            if (a_enable)
            {
                SetControlCaptions();
            }
            else
            {
                SetControlCaptionsDisabled();
            }
        }

        #endregion

        /// <summary>
        /// Flushes the Log.
        /// </summary>
        /// <param name="a_atUcSingleSignOnMethodParam">Object sent by Server (Dummy object)</param>
        /// <returns>Return value sent to Server (original object).</returns>
        private ATUcSingleSignOnMethodResult FlushLog(ATUcSingleSignOnMethodParam a_atUcSingleSignOnMethodParam)
        {
                       // Logs the server's parameter and returns the result built from it. If
                       // building the result throws, the error is logged and null goes back to the
                       // server.
                       ATUcSingleSignOnMethodResult a_atUcSingleSignOnMethodResult = null;
            try
            {
                Log_Debug($"UcSsoLogin: FlushLog: {a_atUcSingleSignOnMethodParam}");

                a_atUcSingleSignOnMethodResult = ATUcSingleSignOnMethodResult.Create(a_atUcSingleSignOnMethodParam);
            }
            catch (Exception ex)
            {
                Log_Error($"{LogPrefix}.{System.Reflection.MethodBase.GetCurrentMethod().Name} {ex}");
            }

            return a_atUcSingleSignOnMethodResult;
        }

        /// <summary>
        /// Three checks run before sending, and each one ends the call early: the server
        /// connection, at least one open Word window, and an available fax printer. Only then is
        /// the active document printed to fax.
        /// </summary>
        private void ExecuteFax()
        {
            // check connection
            if (ClientConnection.ClientConnector.State != ATConnectionState.Connected)
            {
                MessageBox.Show($"{AddInWordFax.Err_User_NoServerConnection} {AddInWordFax.Err_Technical_NoServerConnection}",
                    "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Microsoft.Office.Interop.Word._Application wordApp = null;
            Document doc = null;
            try
            {
                // Word documents can change over the access, so we have to be careful and save
                // the active document
                wordApp = WordApp;

                // check if docs are available / xphone printer is in the printers
                if (wordApp.Windows.Count <= 0)
                {
                    MessageBox.Show(
                        AddInWordFax.ids_NoActiveDocument,
                        AddInWordFax.ids_MsgError_Title,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                // The printer check does not show any message here when it fails, and the method
                // simply returns.
                if (!PrintFax.IsFaxPrinterAvailable(wordApp, true))
                {
                    return;
                }

                doc = wordApp.ActiveDocument;
                PrintFax.Send(WordApp, doc);
            }
            catch (Exception ex)
            {
                Log_Error("Error occured in 'ExecuteFax': " + ex.ToFullString());

            }
            finally
            {
                // Only the document reference is released. wordApp is the host's own application
                // object, taken from the add-in module.
                ReleaseComObjectSafe.Execute(doc);
            }
        }

        /// <summary>
        /// creates the dictionary with all Word-Fax Data for getting the Word-Fax-Settings
        /// </summary>
        /// <returns></returns>
        private WordGetSettingsInitData GetWordFaxSettingsInitData()
        {
            // This needs the document helper to exist and m_userState.UMSettings to be loaded,
            // because both are read without checks.
            var result = new WordGetSettingsInitData();

            string[] fieldNames = m_documentHelper.GetMergeFieldNames();
            result.FieldNames = fieldNames;

            result.IsEditCoverPage = m_userState.UMSettings.FaxSettings.IsEditCoverPage;
            result.IsEditFaxFormat = m_userState.UMSettings.FaxSettings.IsEditFaxFormat;
            // True only for the exact, case-sensitive text "InternalInterface".
            result.IsSendViaInternalInterface = m_userState.UMSettings.GeneralSettings.ClientSendMailMethod.Equals("InternalInterface");

            // The sender fields go in under fixed keys. Dictionary.Add throws on a duplicate key,
            // so each key must appear once.
            result.SenderData = new Dictionary<string, string>();
            result.SenderData.Add("Company", m_userState.UMSettings.PersonalSettings.Company);
            result.SenderData.Add("Department", m_userState.UMSettings.PersonalSettings.Department);
            result.SenderData.Add("Fax", m_userState.UMSettings.PersonalSettings.FaxNumber);
            result.SenderData.Add("Firstname", m_userState.UMSettings.PersonalSettings.FirstName);
            result.SenderData.Add("Mail", m_userState.UMSettings.PersonalSettings.EMail);
            result.SenderData.Add("Name", m_userState.UMSettings.PersonalSettings.LastName);
            result.SenderData.Add("Position", m_userState.UMSettings.PersonalSettings.Position);
            result.SenderData.Add("Telephone", m_userState.UMSettings.PersonalSettings.PhoneNumber);
            result.SenderData.Add("Title", m_userState.UMSettings.PersonalSettings.Title);

            // send FaxCoverpage-List from the server, Datatransformation is handled inside
            result.FaxCoverPageListServer = GetFaxCoverPagesServer();

            return result;
        }

        /// <summary>
        /// Returns 0 when there is no active document or the COM access throws. The ID is used as
        /// the key for settings stored per document in m_userState.
        /// </summary>
        private long GetDocID()
        {
            long docID = 0;
            Document doc = null;
            try
            {
                doc = WordApp.ActiveDocument;
                if (doc != null)
                {
                    docID = doc.DocID;
                }
            }
            catch
            {
                // ignore, if no doc is available, the value will return with default 0
            }
            finally
            {
                ReleaseComObjectSafe.Execute(doc);
            }

            return docID;
        }

        /// <summary>
        /// Gathers the init data, looks up the settings stored earlier for the active document's
        /// ID, and passes both to the settings service. Any result other than Cancel is stored, so
        /// the next run on the same document starts with those values.
        /// </summary>
        private GetSettingsEventArgs GetWordFaxSettings()
        {
            WordGetSettingsInitData initData = GetWordFaxSettingsInitData();
            long docID = GetDocID();

            if (m_getDependency.GetFaxSettings() == null)
            {
                Log_Error("m_getDependency.GetFaxSettings() is null!");
            }

            GetSettingsEventArgs result = m_getDependency.GetFaxSettings().GetSettings(initData, m_userState.GetWordFaxSettings(docID));

            // save Settings if not canceled
            if (result.DialogResult != eGetSettingsDialogResult.Cancel)
            {
                m_userState.SetWordFaxSettings(docID, result.Settings);
            }

            if (result == null)
            {
                Log_Error("GetWordFaxSettings: result is null!");
            }

            return result;
        }

        /// <summary>
        /// Only an ApplyAndSendFax result goes on to sending; every other dialog result ends the
        /// method without sending.
        /// </summary>
        private void StartExecuteMergeFax()
        {

            GetSettingsEventArgs settings;
            try
            {
                // START: GET SETTINGS
                settings = GetWordFaxSettings();
                if (settings.DialogResult != eGetSettingsDialogResult.ApplyAndSendFax)
                {
                    return;
                }
                // ENDE: GET SETTINGS


                // reset flag indication, if errors occured when executing serialfax
                m_faxErrorsOccured = false;

                // The progress form lives inside this using block and is disposed as soon as the
                // block is left.
                using (ProgressForm progressForm = new ProgressForm())
                {
                    ExecuteMergeFax executeMergeFax;

                    // The merge runner gets the Word application, the settings the user chose and
                    // the shared user state.
                    executeMergeFax = new ExecuteMergeFax(CurrentInstance.WordApp, settings.Settings, m_userState);
                    
                    RegisterForLogging(executeMergeFax);

                    // Each progress update from the runner is passed on to the form.
                    executeMergeFax.SendProgressData += (object a_sender, SendProgressDataEventArgs a_args) =>
                    {
                        progressForm.SetProgressData(a_args.Data);
                    };

                    // This handler runs once for each merged item. It builds a FaxItem from the
                    // item and the chosen settings and hands it to the fax service with
                    // In_SendSilent. If anything throws, the error is logged and the whole run is
                    // cancelled with the error text.
                    executeMergeFax.SendFax += (object a_sender, SendFaxEventArgs a_args) =>
                    {
                        try
                        {
                            Log_Debug(string.Format(AddInWordFax.ids_Log_FaxSendToXpSend, $"{a_args.Item.RecipientData.GetValue("field_lastname")}, {a_args.Item.RecipientData.GetValue("field_firstname")} ({a_args.Item.RecipientData.GetValue("field_fax")}) ImageFile: {a_args.Item.ImageFilename}"));

                            // startsend with canceldisplay on
                            FaxItem sendItem = ExecuteMergeFaxSendHelper.CreateFaxItemFromFaxSettings(a_args.Item, settings.Settings);
                            Log_Debug("FaxItem-Settings" + sendItem.ToString());
                            m_getDependency.GetSendFax().In_SendSilent(sendItem, true);

                            Log_Debug("Fax was send to XpSendDotNet!");
                        }
                        catch (Exception ex)
                        {
                            Log_Error(ex.ToFullString());

                            if(a_sender is ExecuteMergeFax)
                            {
                                (a_sender as ExecuteMergeFax).Cancel(AddInWordFax.ids_Exception_ErrorWhileSendingFax + " " + ex.Message);
                            }
                        }
                    };

                    // Subscribe local eventhandlers...
                    progressForm.CancelMergeFax += (object a_sender, EventArgs a_args) =>
                    {
                        executeMergeFax.Cancel(AddInWordFax.ids_CancelByUser);
                    };

                    // The form is shown before Start, so progress events raised during the run
                    // have a visible target.
                    progressForm.Show();

                    executeMergeFax.Start();
                }

                // m_faxErrorsOccured is true if any send result reported a failure since the reset
                // above, and then a single summary error box is shown.
                if (m_faxErrorsOccured)
                {
                    MessageBox.Show(AddInWordFax.ids_MsgError_Info, AddInWordFax.ids_MsgError_Title, MessageBoxButtons.OK,
                                                            MessageBoxIcon.Error);
                }

            }
            catch (Exception ex)
            {
                Log_Error("StartExecuteMergeFax()" + ex.ToFullString());
            }
        }

        /// <summary>
        /// Checks the connection, the open windows, the fax printer and the mail merge state before
        /// any merge work starts. The printer check runs after the active document is fetched, so
        /// that reference is released in finally.
        /// </summary>
        private void ExecuteMergeFax()
        {
            // check connection
            if (ClientConnection.ClientConnector.State != ATConnectionState.Connected)
            {
                MessageBox.Show($"{AddInWordFax.Err_User_NoServerConnection} {AddInWordFax.Err_Technical_NoServerConnection}",
                    "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Microsoft.Office.Interop.Word._Application wordApp = null;
            Document doc = null;
            MailMerge mailMerge = null;
            Dialogs dialogs = null;
            Dialog dlg = null;
            TaskPanes taskPanes = null;
            TaskPane taskPane = null;
            try
            {
                // Word documents can change over the access, so we have to be careful and save
                // the active document
                wordApp = WordApp;

                // check if docs are available / xphone printer is in the printers
                if (wordApp.Windows.Count <= 0)
                {
                    MessageBox.Show(AddInWordFax.ids_NoActiveDocument, AddInWordFax.ids_MergeDocument, MessageBoxButtons.OK);
                    return;
                }

                doc = wordApp.ActiveDocument;

                if (!PrintFax.IsFaxPrinterAvailable(wordApp, true))
                {
                    return;
                }

                // Get the mail merge object, and see what state it's in
                bool mergeIsNecessary = true;
                mailMerge = doc.MailMerge;
                // Three states stop the run: the document is not a merge document, the state is
                // wdDataSource, or the state is wdMainDocumentOnly. Each shows its own message,
                // and any other state continues to sending.
                if (mailMerge.MainDocumentType == WdMailMergeMainDocType.wdNotAMergeDocument)
                {
                    mergeIsNecessary = false;
                    MessageBox.Show(AddInWordFax.ids_NoMergeDocument, AddInWordFax.ids_MergeDocument, MessageBoxButtons.OK);
                }
                else if (mailMerge.State == WdMailMergeState.wdDataSource)
                {
                    mergeIsNecessary = false;
                    MessageBox.Show(AddInWordFax.ids_MergeState_wdDataSource, AddInWordFax.ids_MergeDocument, MessageBoxButtons.OK);
                }
                else if (mailMerge.State == WdMailMergeState.wdMainDocumentOnly)
                {
                    mergeIsNecessary = false;
                    MessageBox.Show(AddInWordFax.ids_MergeState_wdMainDocumentOnly, AddInWordFax.ids_MergeDocument, MessageBoxButtons.OK);
                }

                // After one of those messages, Word's mail merge task pane is opened so the user
                // can finish setting up the merge.
                if (!mergeIsNecessary)
                {
                    // show helper panes in word
                    taskPanes = wordApp.TaskPanes;
                    taskPane = taskPanes[WdTaskPanes.wdTaskPaneMailMerge];
                    taskPane.Visible = true;

                    return;
                }

                // ab hier startet der Prozeß über das Serienfaxen
                StartExecuteMergeFax();
            }
            catch (Exception ex)
            {
                Log_Error("Error occured in 'ExecuteMergeFax': " + ex.ToFullString());

            }
            finally
            {
                // Releases every COM reference named here; references that were never fetched are
                // still null.
                ReleaseComObjectSafe.Execute(doc, mailMerge, dialogs, dlg, taskPane, taskPanes);
            }
        }

        /// <summary>
        /// Turns the server's cover pages into FaxCoverPage items and uses each Guid, as a string,
        /// for the ID. Cast throws if an element is not a FAXCoverPage. Without settings or cover
        /// pages, an empty list is returned and a debug message is logged.
        /// </summary>
        private List<FaxCoverPage> GetFaxCoverPagesServer()
        {
            if (m_userState.UMSettings != null && m_userState.UMSettings.FaxCoverPages != null)
            {
                FaxCoverPage[] resultArray = m_userState.UMSettings.FaxCoverPages.Cast<FAXCoverPage>()
                        .Select(page => new FaxCoverPage()
                        {
                            Description = page.Description,
                            ID = page.Guid.ToString(),
                            IsDefaultCoverPage = page.IsDefaultCoverPage,
                            Name = page.Name
                        }).ToArray();

                return resultArray.ToList();
            }
            Log_Debug("AddInModule.GetFaxCoverPagesServer: No UMSettings available!");
            return new List<FaxCoverPage>();

        }

    }
}
