/*
 * Wraps a COM printer-driver component so that print jobs sent to the fax printer are captured and
 * their page and document events reach an IBiPrnDrvEventsCallback. The printer name and the helper
 * directory come from registry values under HKEY_LOCAL_MACHINE. StartCapture first writes the
 * caller's session id into the printer's stored DevMode settings (InitCapture), then creates the
 * driver object, attaches an event sink through a COM connection point, starts capture and
 * disables the start application. StopCapture undoes these steps in reverse and clears the shared
 * fields so capture can start again. DevMode edits from a 32-bit process on 64-bit Windows are
 * handed to a helper executable.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

using CALBEREL.XpFaxShared.COM;

using CALBEREL.XpUmsShared.Log;

using Microsoft.Win32;

namespace CALBEREL.XpFaxShared.Print {
    /// <summary>
    /// Holds at most one capture at a time: the driver object, its type, the connection point and
    /// the sink cookie are set by StartCapture and cleared together by StopCapture, and
    /// StartCapture treats non-null driver fields as already started.
    /// </summary>
    public class BiPrnDrv {
        #region fields

        /// <summary>
        /// the Black Ice Printer Driver library.
        /// </summary>
        private object biPrnDrv;

        /// <summary>
        /// the connection point to the Black Ice Printer Driver library.
        /// </summary>
        private IConnectionPoint biPrnDrvConnectionPoint;

        /// <summary>
        /// the cookie to the connection point sink.
        /// </summary>
        private int biPrnDrvConnectionPointSinkCookie;

        /// <summary>
        /// the type of the Black Ice Printer Driver library.
        /// </summary>
        private Type biPrnDrvType;

        /// <summary>
        /// the callback interface to the outer printing device.
        /// </summary>
        private IBiPrnDrvEventsCallback eventsCallback;

        /// <summary>
        /// the logging mechanism.
        /// </summary>
        private CALBEREL.XpUmsShared.Log.Logging logging;

        #endregion

        #region common methods: private

        /// <summary>
        /// determines whether the current process is a WoW64 process.
        /// </summary>
        /// <param name="hProcess">
        /// The handle to the process of interest.
        /// </param>
        /// <param name="lpSystemInfo">
        /// A pointer to a value that is set to TRUE if the process is a WoW64 process,
        /// or FALSE otherwise. 
        /// </param>
        /// <returns>
        /// nonzero if the function succeeds.
        /// Zero (FALSE) if the function fails, in which case the information returned 
        /// in lpSystemInfo is undefined. To get extended error/failure information, call GetLastError.
        /// </returns>
        [DllImport("KERNEL32.dll")]
        private static extern bool IsWow64Process(IntPtr hProcess, out bool lpSystemInfo);

        /// <summary>
        /// retrieves the session id associated with the given process.
        /// </summary>
        /// <param name="dwProcessId">
        /// the process id.
        /// </param>
        /// <param name="pSessionId">
        /// receives the session id.
        /// </param>
        /// <returns>
        /// nonzero if the function succeeds.
        /// </returns>
        [DllImport("KERNEL32.dll")]
        private static extern bool ProcessIdToSessionId(uint dwProcessId, out uint pSessionId);

        /// <summary>
        /// retrieves the session id of the console session.
        /// </summary>
        /// <returns>
        /// the session id of the session attached to the physical console.
        /// </returns>
        [DllImport("kernel32.dll")]
        private static extern uint WTSGetActiveConsoleSessionId();

        #endregion

        #region common methods: public

        /// <summary>
        /// determines the "FaxDialog" value for the fax printer.
        /// </summary>
        public static string FaxDialogPath {
            // Reads the FaxDialog value and returns only its directory part, e.g. a stored
            // C:\App\Dialog.exe yields C:\App; a missing key, a missing value, a non-string value
            // (the cast throws) or a registry error all give an empty string.
            get {
                string faxDialogPath = string.Empty;

                try
                {
                    // The key is opened read-only and closed after the read; the outer catch
                    // covers errors raised while opening it.
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\UM", false);
                    if (key != null) {
                        try {
                            faxDialogPath = (string)key.GetValue("FaxDialog", string.Empty);
                        }
                        catch {
                            faxDialogPath = string.Empty;
                        }

						key.Close();
					}
                }
                catch
                {
                    faxDialogPath = string.Empty;
                }

                // GetDirectoryName runs only on a non-empty value, since it throws on an empty
                // string.
                if (!faxDialogPath.Equals(string.Empty))
                    faxDialogPath = Path.GetDirectoryName(faxDialogPath);

                return faxDialogPath;
            }
        }

        /// <summary>
        /// determines the printer name for the fax printer.
        /// </summary>
        public static string FaxPrinterName {
            // Returns the Fax value unchanged, or an empty string on any failure; every caller in
            // this class treats empty as no fax printer configured and skips all driver work.
            get {
                string faxPrinterName = string.Empty;

                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CALBEREL\XPhone50\Printers", false);
                    if (key != null) {
                        try {
                            faxPrinterName = (string)key.GetValue("Fax", string.Empty);
                        }
                        catch {
                            faxPrinterName = string.Empty;
                        }

                        key.Close();
					}
                }
                catch
                {
                    faxPrinterName = string.Empty;
                }

                return faxPrinterName;
            }
        }

        /// <summary>
        /// determines whether the operating system is a server operating system.
        /// </summary>
        /// <returns>
        /// true if the operating system is a server operating system, false otherwise.
        /// </returns>
        /// <remarks>
        /// see also http://stackoverflow.com/a/8932275
        /// </remarks>
        private Boolean IsServerOS()
        {
            // Queries WMI Win32_OperatingSystem and reads ProductType from each instance; only the
            // value 3 counts as server, the flag is overwritten rather than combined so the last
            // instance checked decides, and WMI errors are not caught here but reach the caller.
            bool result = false;

            var managementClass =
                new System.Management.ManagementClass("Win32_OperatingSystem");

            foreach (var managementBaseObject in managementClass.GetInstances())
            {
                foreach (System.Management.PropertyData propertyData in managementBaseObject.Properties)
                {
                    if (propertyData.Name == "ProductType")
                    {
                        result = Int32.Parse(propertyData.Value.ToString()) == 3;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// retrieves the active console session id, or terminal server session id for the current process.
        /// </summary>
        private uint TerminalServerSessionId {
            // Chooses the session id written into the DevMode: in a remote session, the session of
            // the current process; otherwise, on a server OS, the session attached to the physical
            // console; otherwise 0. Example: a process in remote session 2 yields 2, a local
            // desktop on a workstation yields 0.
            get {
                // SystemInformation.TerminalServerSession is true when the process runs in a
                // remote desktop client session.
                if (SystemInformation.TerminalServerSession) {
                    int currentProcessId = System.Diagnostics.Process.GetCurrentProcess().Id;
                    uint sessionId = 0;

                    //
                    // attempt to find terminal server session id
                    //
                    if (ProcessIdToSessionId((uint)currentProcessId, out sessionId)) {
                        return sessionId;
                    }

                }

                //
                // use console session id on server os
                //
                if (IsServerOS()) {
                    // On a server OS that is not in a remote session, the console session is used.
                    return WTSGetActiveConsoleSessionId();
                }

                // A workstation outside a remote session gets 0 without any further call to
                // Windows.
                return 0;
            }
        }

        /// <summary>
        /// checks, whether this process is a WoW64 process and if so, calls a method of our helper applications.
        /// </summary>
        /// <returns>
        /// true if the helper application has been called,
        /// false otherwise.
        /// </returns>
        private Boolean CheckWow64(string methodName) {
            // Returns true only when the helper process was started and has exited; the caller
            // then returns without doing the work itself. Any other outcome, including a missing
            // helper or an exception, returns false so the caller does the work in-process.
            Boolean callHelper = false;
            Boolean result = false;

            try {
                //
                // in case 32 bit process is running on 64 bit OS, use the helper application
                //
                logging.LogDebug("checking for WoW64 process...");
                // The WoW64 flag is only used when the API call itself succeeded; a 64-bit process
                // or a 32-bit OS gives false and no helper is started.
                if (IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, out result) && result) {
                    logging.LogDebug("current process is a WoW64 process.");

                    string path = string.Empty;

                    logging.LogDebug("determining fax dialog path...");
                    // The helper is looked up in the directory that FaxDialogPath derives; an
                    // empty path means no helper can be found.
                    if (!(path = FaxDialogPath).Equals(string.Empty)) {
                        logging.LogDebug(string.Format("determined fax dialog path: {0}.", path));

                        logging.LogDebug("checking for XpFaxSharedHelper.exe...");

                        string helperPath = Path.Combine(FaxDialogPath, @"XpFaxSharedHelper.exe");

                        if (File.Exists(helperPath)) {
                            logging.LogDebug(@"XpFaxSharedHelper.exe exists.");

                            //
                            // call our helper application
                            //
                            logging.LogDebug(string.Format(@"launching ""XpFaxSharedHelper.exe {0}""...", methodName));

                            // The method name is the only command-line argument, e.g.
                            // DisableStartApplication when EnableStartApplication(false) is
                            // delegated; the executable is started directly without the shell and
                            // without a window.
                            System.Diagnostics.ProcessStartInfo processStartInfo = new System.Diagnostics.ProcessStartInfo() {
                                FileName = helperPath,
                                UseShellExecute = false,
								Arguments = methodName,
                                CreateNoWindow = true,
                                ErrorDialog = false,
                                WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                            };

                            // Process.Start returns null when no new process was started;
                            // callHelper then stays false and the caller does the work itself.
                            System.Diagnostics.Process helper = System.Diagnostics.Process.Start(processStartInfo);

                            if (helper != null) {
                                logging.LogDebug(string.Format(@"launched ""XpFaxSharedHelper.exe {0}"".", methodName));
                                logging.LogDebug(string.Format(@"waiting for ""XpFaxSharedHelper.exe {0}"" to exit...", methodName));

                                // Waits without a timeout, so the calling thread blocks until the
                                // helper exits; the exit code is not read, so callHelper means the
                                // helper ran, not that it succeeded.
                                helper.WaitForExit();
                                callHelper = true;

                                logging.LogDebug(string.Format(@"""XpFaxSharedHelper.exe {0}"" exited.", methodName));
                            }
                            else
                                logging.LogDebug(string.Format(@"could not launch ""XpFaxSharedHelper.exe {0}"".", methodName));
                        }
                        else
                            logging.LogDebug(@"XpFaxSharedHelper.exe does not exist.");
					}
                    else
                        logging.LogDebug("could not determine fax dialog path.");
                }
                else
                    logging.LogDebug("current process is not a WoW64 process.");
            }
            catch (Exception e) {
                // Errors are logged and swallowed; the caller then proceeds according to
                // callHelper, which is still false unless the wait had completed.
                logging.LogError(e.Message);
            }
            finally {
                logging.LogDebug(string.Format("checked for WoW64 process with result: {0}.", callHelper.ToString()));
            }

            return callHelper;
        }

        #endregion

        #region common wrapper methods

        /// <summary>
        /// creates default print settings for the fax printer.
        /// </summary>
        public void CreateDefaultSettings()
        {
            // When the helper handled the call, nothing is done here. Otherwise the driver's
            // default DevMode for the fax printer is created through late-bound COM calls and
            // saved; every failure is only logged, so callers cannot tell whether it worked.
            if (CheckWow64("CreateDefaultSettings"))
                return;

            // Declared outside try so finally can release what was acquired; the handle starts as
            // a boxed Int32 0, which finally treats as nothing to release.
            Type type = null;
            object instance = null;
            object devModelStructureHandle = 0;

            try {
                logging.LogDebug("creating default settings...");

                // With an empty printer name no COM object is created and only the start and end
                // messages are logged.
                string faxPrinterName = FaxPrinterName;
                if (!faxPrinterName.Equals(string.Empty)) {
                    logging.LogDebug("referencing Black Ice DevMode library...");

                    // Late binding by ProgID: InvokeMember on the returned COM type dispatches
                    // each call by name through IDispatch, so no interop assembly is referenced.
                    type = Type.GetTypeFromProgID("BLACKICEDEVMODE.BlackIceDEVMODECtrl.1");
                    instance = Activator.CreateInstance(type);

                    if ((instance != null) && (type != null)) {
                        logging.LogDebug("referenced Black Ice DevMode library.");

                        logging.LogDebug("creating default DevMode structure...");

                        devModelStructureHandle = type.InvokeMember("CreateDefaultSettings",
                            System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null, instance, new object[] { faxPrinterName });

                        // The handle may come back as Int32 or Int64; it is unboxed to the
                        // matching type and only a positive value counts as valid, e.g. 0 means
                        // creation failed. A value of any other type makes the Int64 cast throw,
                        // which the catch logs.
                        if ((devModelStructureHandle is Int32) ? ((Int32)devModelStructureHandle > 0) : ((Int64)devModelStructureHandle > 0)) {
                            logging.LogDebug("created default DevMode structure.");

                            logging.LogDebug("saving default DevMode structure...");

                            // The save call takes both the printer name and the handle; its
                            // Boolean result is only logged, never raised as an exception.
                            if ((Boolean)type.InvokeMember("SaveBlackIceDEVMODE",
                                System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                null, instance, new object[] { faxPrinterName, devModelStructureHandle })) {
                                logging.LogDebug("saved default DevMode structure.");
                            }
                            else {
                                logging.LogDebug("could not save default DevMode structure.");
                            }
                        }
                        else {
                            logging.LogDebug("could not create default DevMode structure.");
                        }
                    }
                    else {
                        logging.LogDebug("could not reference Black Ice DevMode library.");
                    }
				}
            }
            catch (Exception e) {
                logging.LogError(e.Message);
            }
            finally {
                // Logged even when a step failed, so this message alone does not mean success.
                logging.LogDebug("created default settings.");

                try {
                    // The handle is released before the COM object because the release call is
                    // made on that object; each step swallows its own exception so one failure
                    // does not skip the other.
                    if ((instance != null) && (type != null) && ((devModelStructureHandle is Int32) ? ((Int32)devModelStructureHandle > 0) : ((Int64)devModelStructureHandle > 0)))
                        type.InvokeMember("ReleaseBlackIceDEVMODE",
                            System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null, instance, new object[] { devModelStructureHandle });
                }
                catch {
                    // ignore this exception...
                }

                try {
                    // ReleaseComObject drops the runtime-callable wrapper's reference at once
                    // instead of waiting for garbage collection.
                    if ((instance != null) && (type != null))
                        Marshal.ReleaseComObject(instance);
                }
                catch {
                    // ignore this exception...
                }
            }
        }

        /// <summary>
        /// sets the start application (enables / disables printing status window).
        /// </summary>
        /// <param name="enable">
        /// <c>true</c> to enable StartApplication, <c>false</c> to disable StartApplication.
        /// </param>
        public void EnableStartApplication(Boolean enable) {
            // Each direction gets its own helper argument because the helper's command line
            // carries only a method name.
            if (CheckWow64(enable ? "EnableStartApplication" : "DisableStartApplication"))
                return;

            Type type = null;
            object instance = null;
            object devModelStructureHandle = 0;

            try {
				if (enable)
					logging.LogDebug("enabling StartApplication...");
				else
					logging.LogDebug("disabling StartApplication...");

                string faxPrinterName = FaxPrinterName;
                if (!faxPrinterName.Equals(string.Empty)) {
                    logging.LogDebug("referencing Black Ice DevMode library...");

                    type = Type.GetTypeFromProgID("BLACKICEDEVMODE.BlackIceDEVMODECtrl.1");
                    instance = Activator.CreateInstance(type);

                    if ((instance != null) && (type != null)) {
                        logging.LogDebug("referenced Black Ice DevMode library.");

                        logging.LogDebug("loading DevMode structure...");

                        // Loads the printer's current DevMode instead of creating defaults, so
                        // only the start-application setting is changed before saving.
                        devModelStructureHandle = type.InvokeMember("LoadBlackIceDEVMODE",
                            System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null, instance, new object[] { faxPrinterName });

                        if ((devModelStructureHandle is Int32) ? ((Int32)devModelStructureHandle > 0) : ((Int64)devModelStructureHandle > 0)) {
                            logging.LogDebug("loaded DevMode structure.");

                            logging.LogDebug("setting StartApplication...");

							// Exactly one of the two late-bound calls runs, chosen by enable; its
							// result is unboxed to Boolean, so a non-Boolean return throws into
							// the catch.
							if ((Boolean)(enable ?
								type.InvokeMember("EnableStartApplication",
									System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
									null, instance, new object[] { devModelStructureHandle }) :
								type.InvokeMember("DisableStartApplication",
									System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
									null, instance, new object[] { devModelStructureHandle }))) {
                                logging.LogDebug("set StartApplication.");

                                logging.LogDebug("saving DevMode structure...");

                                // Saving happens only after the setting call reported success;
                                // otherwise the loaded structure is released unchanged.
                                if ((Boolean)type.InvokeMember("SaveBlackIceDEVMODE",
                                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                    null, instance, new object[] { faxPrinterName, devModelStructureHandle })) {
                                    logging.LogDebug("saved DevMode structure.");
                                }
                                else {
                                    logging.LogDebug("could not save DevMode structure.");
                                }
                            }
                            else {
                                logging.LogDebug("could not set StartApplication.");
                            }
                        }
                        else {
                            logging.LogDebug("could not load DevMode structure.");
                        }
                    }
                    else {
                        logging.LogDebug("could not reference Black Ice DevMode library.");
                    }
                }
            }
            catch (Exception e) {
                logging.LogError(e.Message);
            }
            finally {
				// As in CreateDefaultSettings, the closing message and the cleanup below run on
				// every path.
				if (enable)
					logging.LogDebug("enabled StartApplication.");
				else
					logging.LogDebug("disabled StartApplication.");

                try {
                    if ((instance != null) && (type != null) && ((devModelStructureHandle is Int32) ? ((Int32)devModelStructureHandle > 0) : ((Int64)devModelStructureHandle > 0)))
                        type.InvokeMember("ReleaseBlackIceDEVMODE",
                            System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null, instance, new object[] { devModelStructureHandle });
                }
                catch {
                    // ignore this exception...
                }

                try {
                    if ((instance != null) && (type != null))
                        Marshal.ReleaseComObject(instance);
                }
                catch {
                    // ignore this exception...
                }
            }
        }

        /// <summary>
        /// initializes event capturing.
        /// </summary>
        private void InitCapture() {
            // Unlike the other DevMode methods it neither delegates to the WoW64 helper nor
            // catches errors: each failure throws with a localized message formatted with the
            // printer name, and finally only cleans up, so exceptions reach StartCapture, which
            // stops capture and shows the message.
            Type type = null;
            object instance = null;
            object devModelStructureHandle = 0;

            try {
                logging.LogDebug("initializing event capturing...");

                //
                // initialization may be deactivated by the application configuration
                //
                bool initializeForTerminalServer = true;

                // TryParse sets its out value to false when parsing fails, so an unparseable value
                // is reset to true; only a parseable false such as False disables the step, and a
                // missing key keeps the default true.
                if ((System.Configuration.ConfigurationManager.AppSettings["InitializeBiPrnDrvForTerminalServer"] != null) && (!Boolean.TryParse(System.Configuration.ConfigurationManager.AppSettings["InitializeBiPrnDrvForTerminalServer"], out initializeForTerminalServer)))
                    initializeForTerminalServer = true;

                if (initializeForTerminalServer) {
                    string faxPrinterName = FaxPrinterName;
                    if (!faxPrinterName.Equals(string.Empty)) {
                        logging.LogDebug("referencing Black Ice DevMode library...");

                        type = Type.GetTypeFromProgID("BLACKICEDEVMODE.BlackIceDEVMODECtrl.1");
                        instance = Activator.CreateInstance(type);

                        // The method continues only if this type is non-null; it is used solely to
                        // test below whether SetSessionID exists.
                        Type comType = COM.DispatchUtil.GetType(instance);

                        if ((instance != null) && (type != null) && (comType != null)) {
                            logging.LogDebug("referenced Black Ice DevMode library.");

                            logging.LogDebug("loading DevMode structure...");

                            devModelStructureHandle = type.InvokeMember("LoadBlackIceDEVMODE",
                                System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                null, instance, new object[] { faxPrinterName });

                            if ((devModelStructureHandle is Int32) ? ((Int32)devModelStructureHandle > 0) : ((Int64)devModelStructureHandle > 0)) {
                                // Read before logging; a WMI error raised inside
                                // TerminalServerSessionId propagates out of InitCapture like the
                                // exceptions below.
                                uint sessionId = TerminalServerSessionId;

                                logging.LogDebug("loaded DevMode structure.");

                                logging.LogDebug("setting session id...");

                                logging.LogDebug(string.Format("  -> session id = {0}", sessionId));

                                //
                                // SetSessionID is not offered by every driver version
                                //
                                bool setSessionIdUnsupported = (comType.GetMethod("SetSessionID", System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance) == null);
                                if (setSessionIdUnsupported)
                                    logging.LogDebug("  -> setting session id is unsupported.");
                                else
                                    logging.LogDebug("  -> setting session id is supported.");

                                // The OR short-circuits, so SetSessionID is invoked only when it
                                // exists; a missing method counts as success and the DevMode is
                                // still saved, while a false result throws.
                                if (setSessionIdUnsupported || (Boolean)type.InvokeMember("SetSessionID",
                                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                    null, instance, new object[] { devModelStructureHandle, sessionId })) {
                                    logging.LogDebug("set session id.");

                                    logging.LogDebug("saving DevMode structure...");

                                    if ((Boolean)type.InvokeMember("SaveBlackIceDEVMODE",
                                        System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                        null, instance, new object[] { faxPrinterName, devModelStructureHandle })) {
                                        logging.LogDebug("saved DevMode structure.");
                                    }
                                    else {
                                        logging.LogDebug("could not save DevMode structure.");

                                        // A failed save also throws, so StartCapture never creates
                                        // the driver object after a DevMode update that did not
                                        // persist.
                                        throw new Exception(string.Format(Resource.BiPrnDrv_InitCapture_Exception_SaveBlackIceDEVMODE, faxPrinterName));
                                    }
                                }
                                else {
                                    logging.LogDebug("could not set session id.");

                                    throw new Exception(string.Format(Resource.BiPrnDrv_InitCapture_Exception_SetSessionID, faxPrinterName));
                                }
                            }
                            else {
                                logging.LogDebug("could not load DevMode structure.");

                                throw new Exception(string.Format(Resource.BiPrnDrv_InitCapture_Exception_LoadBlackIceDEVMODE, faxPrinterName));
                            }
                        }
                        else {
                            logging.LogDebug("could not reference Black Ice DevMode library.");

                            throw new Exception(string.Format(Resource.BiPrnDrv_InitCapture_Exception_CreateInstance, faxPrinterName));
                        }
                    }
                }
                else {
                    logging.LogDebug("  -> initializing event capturing is deactivated by application configuration.");
                }
            }
            finally {
                // Logged on success and on exception alike.
                logging.LogDebug("initialized event capturing.");

                try {
                    if ((instance != null) && (type != null) && ((devModelStructureHandle is Int32) ? ((Int32)devModelStructureHandle > 0) : ((Int64)devModelStructureHandle > 0)))
                        type.InvokeMember("ReleaseBlackIceDEVMODE",
                            System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                            null, instance, new object[] { devModelStructureHandle });
                }
                catch {
                    // ignore this exception...
                }

                try {
                    if ((instance != null) && (type != null))
                        Marshal.ReleaseComObject(instance);
                }
                catch {
                    // ignore this exception...
                }
            }
        }

        /// <summary>
        /// starts the event capturing.
        /// </summary>
        /// <returns>
        /// true if the event capturing was started, false otherwise.
        /// </returns>
        public Boolean StartCapture()
        {
            // Returns true only when capture started with the event sink attached; an exception
            // undoes the partial setup through StopCapture and shows its message. Failures without
            // an exception after the driver object exists return false but leave the fields set,
            // so later calls skip setup until StopCapture is called.
            try {
                logging.LogDebug("starting event capturing...");

                string faxPrinterName = FaxPrinterName;
                logging.LogDebug(string.Format("  -> fax printer name = {0}", faxPrinterName));
                // A second call while capture is active, or with no configured fax printer,
                // returns false without touching the driver.
                if ((biPrnDrv == null) && (biPrnDrvType == null) && !faxPrinterName.Equals(string.Empty))
                {
                    // Runs first and throws on failure, so the driver object is only created after
                    // the DevMode has been updated or the update is switched off by configuration.
                    InitCapture();

                    logging.LogDebug("referencing Black Ice Printer Driver library...");

                    biPrnDrvType = Type.GetTypeFromProgID("BIPRNDRV.BiPrnDrvCtrl.1");
                    // Stored in fields right away, so from here on StopCapture can find and
                    // release them.
                    biPrnDrv = Activator.CreateInstance(biPrnDrvType);

                    if ((biPrnDrv != null) && (biPrnDrvType != null))
                    {
                        logging.LogDebug("referenced Black Ice Printer Driver library.");

                        logging.LogDebug("finding event connection point container...");

                        // The driver object exposes its events through the COM connection-point
                        // protocol; the as cast yields null if it does not implement the container
                        // interface.
                        IConnectionPointContainer biPrnDrvConnectionPointContainer = biPrnDrv as IConnectionPointContainer;
                        if (biPrnDrvConnectionPointContainer != null)
                        {
                            logging.LogDebug("found event connection point container.");

                            logging.LogDebug("finding event connection point...");

                            // Identifies the outgoing event interface requested from the
                            // container.
                            Guid guid = new Guid("68E14ECB-14D9-4C9D-9470-C05348FED4CC");
                            biPrnDrvConnectionPointContainer.FindConnectionPoint(ref guid, out biPrnDrvConnectionPoint);

                            if (biPrnDrvConnectionPoint != null)
                            {
                                logging.LogDebug("found event connection point.");

                                logging.LogDebug("advising event connection point...");
                                // Advise registers a new sink wrapping eventsCallback and returns
                                // a cookie, kept in a field because StopCapture needs it for
                                // Unadvise; the sink is attached before capture is started, so
                                // events raised as soon as capture begins already have a receiver.
                                biPrnDrvConnectionPoint.Advise(new BiPrnDrvEventsSink(eventsCallback), out biPrnDrvConnectionPointSinkCookie);
                                logging.LogDebug("advised event connection point.");

                                logging.LogDebug("hooking into events...");

                                int result = 0;
                                // Invoked with the printer name and the constant 3;
                                // Convert.ToInt32 accepts whichever integer type comes back, only
                                // 0 counts as success, and any other value is logged as the return
                                // code.
                                if ((result = Convert.ToInt32(biPrnDrvType.InvokeMember("StartCapture",
                                    System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                                    null, biPrnDrv, new object[] { faxPrinterName, 3 }))) == 0) {
                                    logging.LogDebug("hooked into events.");

                                    // StopCapture calls EnableStartApplication(true), so the two
                                    // calls form a pair around the capture.
                                    EnableStartApplication(false);

                                    return true;
                                }
                                else {
                                    logging.LogDebug(string.Format("hooking into events failed with return code {0}.", result));
                                }
                            }
                            else {
                                logging.LogDebug("could not find event connection point.");
                            }
                        }
                        else {
                            logging.LogDebug("could not find event connection point container.");
                        }
                    }
                    else {
                        logging.LogDebug("could not reference Black Ice Printer Driver library.");
                    }
                }
            }
            catch (Exception e)
            {
                // StopCapture checks each piece for null, so it undoes whatever part of the setup
                // had completed; the callback is the message box owner only if it implements
                // IWin32Window, otherwise the as cast yields null and the box has no owner.
                StopCapture();

                System.Windows.Forms.MessageBox.Show(eventsCallback as IWin32Window, e.Message);
            }
            finally {
                // Logged on every path, including failures.
                logging.LogDebug("started event capturing.");
            }

            return false;
        }

        /// <summary>
        /// stops the event capturing.
        /// </summary>
        public void StopCapture()
        {
            // The start application is re-enabled and the driver's capture stopped while the
            // object still exists, then the sink is unadvised and the COM references released, and
            // finally the fields are cleared; errors in this first block are swallowed so the
            // cleanup below still runs.
            if ((biPrnDrv != null) && (biPrnDrvType != null))
            {
                try {
                    logging.LogDebug("stopping event capturing...");

                    EnableStartApplication(true);

                    logging.LogDebug("hooking off events...");

                    // Called without arguments; its result is ignored.
                    biPrnDrvType.InvokeMember("StopCapture",
                        System.Reflection.BindingFlags.InvokeMethod | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance,
                        null, biPrnDrv, null);

                    logging.LogDebug("hooked off events.");
                }
                catch {
                }
            }

            if (biPrnDrvConnectionPoint != null)
            {
                logging.LogDebug("unadvising connection point...");
                logging.LogDebug(string.Format("  -> cookie = {0}", biPrnDrvConnectionPointSinkCookie));

                try
                {
                    // A cookie of 0 is the reset value, so Unadvise is skipped when no cookie was
                    // stored.
                    if (biPrnDrvConnectionPointSinkCookie != 0)
                        biPrnDrvConnectionPoint.Unadvise(biPrnDrvConnectionPointSinkCookie);
                }
                catch (Exception e)
                {
                    logging.LogError(e.Message);
                }

                logging.LogDebug("unadvised connection point.");


                logging.LogDebug("releasing connection point...");

                try
                {
                    Marshal.ReleaseComObject(biPrnDrvConnectionPoint);
                }
                catch (Exception e)
                {
                    logging.LogError(e.Message);
                }

                logging.LogDebug("released connection point.");


                logging.LogDebug("releasing Black Ice Printer Driver library...");

                try
                {
                    // The driver object is released only in this branch, that is, only when a
                    // connection point had been obtained; otherwise clearing the field below just
                    // drops the reference.
                    Marshal.ReleaseComObject(biPrnDrv);
                }
                catch (Exception e)
                {
                    logging.LogError(e.Message);
                }

                logging.LogDebug("released Black Ice Printer Driver library.");
            }

            // Clearing all four fields is what lets StartCapture run again; it happens even when
            // nothing had been started.
            biPrnDrv = null;
            biPrnDrvConnectionPoint = null;
            biPrnDrvConnectionPointSinkCookie = 0;
            biPrnDrvType = null;
        }

        #endregion

        #region constructors: public

        /// <summary>
        /// constructor.
        /// </summary>
        /// <param name="eventsCallback">
        /// the callback interface to the outer printing device.
        /// </param>
        public BiPrnDrv(IBiPrnDrvEventsCallback eventsCallback)
        {
            // Puts the instance in the not-capturing state that StartCapture checks before doing
            // any setup.
            this.biPrnDrv = null;
            this.biPrnDrvConnectionPoint = null;
            this.biPrnDrvConnectionPointSinkCookie = 0;
            this.biPrnDrvType = null;

            this.eventsCallback = eventsCallback;

            this.logging = new CALBEREL.XpUmsShared.Log.Logging();
        }

        #endregion
    }
}
