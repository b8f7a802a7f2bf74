/*
 * Keeps a companion messenger process running in the current Windows session while the client
 * model is in its background-task state, polling every 20 seconds on a one-shot thread-pool timer
 * that each tick re-arms. Start stores the model and arms the timer; Stop clears the model, so a
 * tick in progress does not re-arm; Dispose releases the timer. Each tick passes a chain of gates
 * (client state, template flag, mail client, Outlook support, presence integration). When
 * integration is active it makes the messenger the default IM provider in the current user's
 * registry and starts it if needed; when inactive it puts back the saved provider. The caller and
 * timer threads share the model field and the cached session id.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;

using CALBEREL.Atlas.Log;

using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Model;
using CALBEREL.Atlas.ClientConfig;

using CALBEREL.Common;
using CALBEREL.XPhone.Properties;

using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using CALBEREL.Atlas;

namespace CALBEREL.XPhone.Commander
{
    class XPConnectMessengerProcessMonitor : IDisposable
    {
        #region constants

        /// <summary>
        /// Delay before each tick; it is used only as a due time, because the period is always
        /// intervallDisabled, so every tick runs once and must re-arm the timer itself.
        /// </summary>
        static readonly TimeSpan intervall = TimeSpan.FromSeconds(20);
        /// <summary>
        /// -1 ms equals Timeout.Infinite: as a period it makes the timer one-shot, and as a due
        /// time it stops the timer.
        /// </summary>
        static readonly TimeSpan intervallDisabled = TimeSpan.FromMilliseconds(-1);

        const string ImProviderAppRegistryPath = @"Software\IM Providers";

        const string DefaultImProviderAppRegistryValue = "DefaultIMApp";

        /// <summary>
        /// Registry value beside DefaultIMApp that holds the provider that was default before the
        /// messenger took over, so ResetDefaultImProvider can restore it.
        /// </summary>
        const string SavedDefaultImProviderAppRegistryValue = "XpSaveDefaultIMApp";

        /// <summary>
        /// Serves as the process name for GetProcessesByName, which takes no extension, and as the
        /// value written to DefaultIMApp.
        /// </summary>
        const string XphoneConnectMessenger = "XPhoneConnectMessenger";

        const string XphoneConnectMessengerExe = XphoneConnectMessenger + ".exe";

        const string XpMessenger = "XpMessenger";

        /// <summary>
        /// Marks _sessionId as not yet read; getSessionId treats any larger value as cached.
        /// </summary>
        const int UninitializedSessionId = -100;

        #endregion constants

        #region private fields

        readonly IATLog _logger;

        Timer _timer;
        /// <summary>
        /// Read by the timer thread and cleared by Stop; CheckForProcessAndStartIfNecessary copies
        /// it to a local once, so one tick uses one model even if Stop runs in between.
        /// </summary>
        XPhoneClient _model;

        int _sessionId = UninitializedSessionId;      

        #endregion private fields

        #region public methods / constructor

        public XPConnectMessengerProcessMonitor(IATLog a_logger)
        {
            _logger = a_logger;
        }

        public void Start(XPhoneClient a_model)
        {
            _model = a_model;

            if (_timer == null)
            {
                // Created only once; calling Start again swaps the model and re-arms the timer,
                // so polling resumes after Stop.
                _timer = new Timer(CheckForProcessAndStartIfNecessary, null, intervall, intervallDisabled);
            }
            else
            {
                _timer.Change(intervall, intervallDisabled);
            }
        }

        public void Stop()
        {
            // Clearing the model before stopping the timer means a callback already running sees
            // null in its finally block and does not re-arm.
            _model = null;

            _timer.Change(intervallDisabled, intervallDisabled);
        }
        #endregion public methods / constructor

        #region private methods

        void CheckForProcessAndStartIfNecessary(Object state)
        {
            // Only the missing-executable branch sets this to false; every other early return
            // still reaches the finally block and schedules the next tick.
            var restartInterval = true;

            try
            {
                var actCommanderModel = _model;

                if (actCommanderModel == null || actCommanderModel.ClientProcessState != XPClientProcessState.Running_EnableBackgroundTasks)
                {
                    return;
                }

                // The template value defaults to 0 when absent, so only an explicit 1 suppresses
                // the messenger.
                if (actCommanderModel.GetComponent<XPComponentConfiguration>().ClientTemplate.Get("NoMessenger", 0) == 1)
                {
                    return;
                }

                if ((GetDefaultMailClient.Execute() == EnDefaultMailClient.Outlook) && XpSyncHelper.IsNotesCAppSyncInstalled())
                {
                    return;
                }

                var olVersionIsSupported = false;
                // Only the second callback is used; if it is never invoked, olVersionIsSupported
                // stays false and the tick ends.
                OutlookVersion.GetOutlookVersionInfos(olVersion => { }, y => { olVersionIsSupported = y; }, olBitness => { } );

                if (!olVersionIsSupported)
                {
                    return;
                }

                var XPCompConfig = actCommanderModel.GetComponent<XPComponentConfiguration>();
                if (XPCompConfig != null) 
                {
                    var ClienttemplateConfig = XPCompConfig.ClientTemplate;
                    if (ClienttemplateConfig != null) 
                    {
                        if (!ClienttemplateConfig.MiscOfficePresenceIntegrationActive) 
                        {
                            // Runs on every tick while integration is off, but only writes when
                            // the current and saved providers differ.
                            ResetDefaultImProvider();
                            return;
                        }
                        // Registers the provider before the running check, so the registry is
                        // corrected even when the messenger is already running.
                        SetMessengerAsDefaultImProvider();

                        if (isProcessRunning(XphoneConnectMessenger))
                        {
                            return;
                        }

                        var exePath = GetXphoneConnectMessengerExePath();
                        if (!File.Exists(exePath))
                        {
                            // A missing executable stops polling; it will not start again until
                            // Start is called again and re-arms the timer.
                            restartInterval = false;

                            _logger.TRACE(new ATException(Resource.Messenger_ExecutableNotFound));

                            return;
                        }

                        ExecuteProcess(exePath, null);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.TRACE(ex);
            }
            finally
            {
                // Checks the field rather than the local copy, so a Stop that ran during this tick
                // prevents re-arming.
                if (_model != null && restartInterval)
                {
                    try
                    {
                        _timer.Change(intervall, intervallDisabled);
                    }
                    catch (ObjectDisposedException)
                    {
                    }
                }
            }
        }

        bool isProcessRunning(string processName)
        {
            var sessionId = getSessionId();
            return isProcessRunning(sessionId, processName);
        }

        /// <summary>
        /// Counts a process only if it is in the given session, so another user's messenger on the
        /// same machine does not stop this session from starting its own. Any exception yields
        /// false, which lets the caller try to start the process.
        /// </summary>
        bool isProcessRunning(int nSessionId, string processName)
        {
            if (string.IsNullOrEmpty(processName))
            {
                return false;
            }

            try
            {
                var processes = Process.GetProcessesByName(processName);
                if (processes == null)
                {
                    return false;
                }

                foreach (var process in processes)
                {
                    if (process != null)
                    {
                        var nSession = process.SessionId;
                        if (nSessionId == nSession)
                        {
                            return true;
                        }
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        int getSessionId()
        {
            // Read once into a local so the check and the return use the same value while another
            // timer thread may be writing it.
            var sessionId = _sessionId;

            if (sessionId > UninitializedSessionId)
            {
                // it is highly unlikely that a valid process session is less or equal to -100
                return sessionId;
            }

            var currentProcess = Process.GetCurrentProcess();

            if (currentProcess != null)
            {
                sessionId = currentProcess.SessionId;

                // Publishes the session id for later ticks, which can run on different thread-pool
                // threads; two racing threads write the same value.
                Interlocked.Exchange(ref _sessionId, sessionId);
            }

            return sessionId;
        }

        string GetBasePath()
        {
            return AppDomain.CurrentDomain.SetupInformation.ApplicationBase;
        }

        string GetXphoneConnectMessengerExePath()
        {
            return Path.Combine(GetBasePath(), XphoneConnectMessengerExe);
        }

        void ExecuteProcess(string a_processName, string a_argument)
        {
            // Broadcasts a status string on the default MvvmLight messenger before starting the
            // process.
            Messenger.Default.Send(string.Format(CultureInfo.InvariantCulture, "Starting {0}", XphoneConnectMessengerExe));

            // UseShellExecute false runs the file directly as an executable; a_argument is passed
            // as null by the only caller, so no arguments are given.
            var process = Process.Start(new ProcessStartInfo(a_processName, a_argument) { UseShellExecute = false });

            // Only releases this object's handle; the started process keeps running, and later
            // ticks find it again by name.
            process.SafeDispose();
        }

        void ResetDefaultImProvider() 
        {
            try 
            {
                var savedDefaultProvider = GetSavedDefaultProvider();
                var defaultProvider = GetDefaultProvider();
                
                // Case-insensitive compare. Example: DefaultIMApp "XPhoneConnectMessenger" and
                // saved "OtherApp" gives DefaultIMApp "OtherApp"; an empty saved value leaves the
                // default unchanged. The saved value is never cleared here.
                if (!String.IsNullOrEmpty(defaultProvider) && !String.IsNullOrEmpty(savedDefaultProvider) && !(defaultProvider.ToLower().Equals(savedDefaultProvider.ToLower()))) 
                {
                    RegistryAccess.Try_SetValue(Registry.CurrentUser, ImProviderAppRegistryPath, DefaultImProviderAppRegistryValue, savedDefaultProvider, errMsg => { _logger.WARNING(errMsg); });
                }
            } 
            catch (Exception ex) 
            {
                _logger.TRACE(ex);
            }
        }

        void SetMessengerAsDefaultImProvider()
        {
            try
            {
                var savedDefaultProvider = GetSavedDefaultProvider();
                var defaultProvider = GetDefaultProvider();

                // Saves the current default only if it is not either messenger name and differs
                // from the saved one. Example: default "OtherApp" and saved "" stores "OtherApp",
                // then the next step writes "XPhoneConnectMessenger".
                if (!defaultProvider.ToLower().Equals(XphoneConnectMessenger.ToLower()) && !defaultProvider.ToLower().Equals(XpMessenger.ToLower()) && !String.IsNullOrEmpty(defaultProvider) && !savedDefaultProvider.ToLower().Equals(defaultProvider.ToLower())) 
                {
                    RegistryAccess.Try_SetValue(Registry.CurrentUser, ImProviderAppRegistryPath, SavedDefaultImProviderAppRegistryValue, defaultProvider, errMsg => { _logger.WARNING(errMsg); });
                }
                if (!defaultProvider.Equals(XphoneConnectMessenger))
                {
                    RegistryAccess.Try_SetValue(Registry.CurrentUser, ImProviderAppRegistryPath, DefaultImProviderAppRegistryValue, XphoneConnectMessenger, errMsg => { _logger.WARNING(errMsg); });
                }
            }
            catch (Exception ex) 
            {
                _logger.TRACE(ex);
            }
        }

        /// <summary>
        /// Creates the IM Providers key and an empty DefaultIMApp value when they are missing, so
        /// the read that follows has something to find; the result stays "" unless the read
        /// callback assigns a value.
        /// </summary>
        string GetDefaultProvider()
        {
            var defaultImProvider = "";

            try
            {
                var imProviderKeyExists = false;
                var defaultProviderKeyExists = false;

                RegistryAccess.Try_SubKey_Exists(Registry.CurrentUser, ImProviderAppRegistryPath, x => { imProviderKeyExists = x; }, errMsg => { });
                if (!imProviderKeyExists)
                {
                    RegistryAccess.CreateSubKey(Registry.CurrentUser, ImProviderAppRegistryPath, errMsg => { });
                }

                RegistryAccess.Try_Value_Exists(Registry.CurrentUser, ImProviderAppRegistryPath, DefaultImProviderAppRegistryValue, x => { defaultProviderKeyExists = x; }, errMsg => { });
                if (!defaultProviderKeyExists)
                {
                    RegistryAccess.Try_SetValue(Registry.CurrentUser, ImProviderAppRegistryPath, DefaultImProviderAppRegistryValue, "", errMsg => { _logger.WARNING(errMsg); });
                }

                RegistryAccess.Try_GetValue<string>(Registry.CurrentUser, ImProviderAppRegistryPath, DefaultImProviderAppRegistryValue, x => { defaultImProvider = x; }, errMsg => { _logger.WARNING(errMsg); });
            }
            catch (Exception ex)
            {
                _logger.TRACE(ex);
            }
            return defaultImProvider;
        }

        /// <summary>
        /// Follows the same steps as GetDefaultProvider for the saved-provider value: it creates
        /// the key and an empty value when missing, then reads the value, falling back to "".
        /// </summary>
        string GetSavedDefaultProvider()
        {
            var savedDefaultImProvider = "";
            try
            {
                var imProviderKeyExists = false;
                var savedDefaultProviderKeyExists = false;

                RegistryAccess.Try_SubKey_Exists(Registry.CurrentUser, ImProviderAppRegistryPath, x => { imProviderKeyExists = x; }, errMsg => { });
                if (!imProviderKeyExists)
                {
                    RegistryAccess.CreateSubKey(Registry.CurrentUser, ImProviderAppRegistryPath, errMsg => { });
                }
                RegistryAccess.Try_Value_Exists(Registry.CurrentUser, ImProviderAppRegistryPath, SavedDefaultImProviderAppRegistryValue, x => { savedDefaultProviderKeyExists = x; }, errMsg => { });
                if (!savedDefaultProviderKeyExists)
                {
                    RegistryAccess.Try_SetValue(Registry.CurrentUser, ImProviderAppRegistryPath, SavedDefaultImProviderAppRegistryValue, "", errMsg => { _logger.WARNING(errMsg); });
                }
                RegistryAccess.Try_GetValue<string>(Registry.CurrentUser, ImProviderAppRegistryPath, SavedDefaultImProviderAppRegistryValue, x => { savedDefaultImProvider = x; }, errMsg => { _logger.WARNING(errMsg); });
            }
            catch (Exception ex)
            {
                _logger.TRACE(ex);
            }
            return savedDefaultImProvider;
        }
        #endregion private methods

        public void Dispose()
        {
            if (_timer != null)
            {
                // Dispose does not clear _model, so a tick already running may still call Change;
                // the catch in that tick's finally block handles the result.
                _timer.Dispose();    
            }
        }
    }
}
