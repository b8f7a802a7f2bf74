/*
 * Drives the Lync desktop client from outside the client. It finds the client's process through
 * the per-user IM Providers registry key, starts the client and polls until it signs in, and
 * starts conversations and contact searches through the Lync client model API. It also launches
 * URIs through the shell and works the client's windows through UI Automation and window lookups.
 * No instance state is kept: the members are independent entry points, and several of them use
 * GetLyncProcess to decide whether the client is running. Expected failures surface as
 * ApplicationException, the query methods mostly fall back to false or null, and the UI Automation
 * routines append their progress to an optional trace StringBuilder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Automation;
using CALBEREL.Common;
using CALBEREL.Common.PInvoke;
using interop.UIAutomationCore;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Extensibility;
using Microsoft.Win32;

namespace CALBEREL.Dashboard.Client
{
    /// <summary>
    /// Lync Client Automation.
    /// </summary>
    static public class LyncServices
    {
        //------------------------------------------------------------------------------------------------------------------
        // Konstanten:
        //------------------------------------------------------------------------------------------------------------------

        public const string CommunicatorMainWindowClass = "CommunicatorMainWindowClass";
        /// <summary>
        /// Both class names are matched against top-level windows: the main window class for
        /// sign-in waiting and the search box, the call monitor class for the call monitor checks.
        /// </summary>
        public const string LyncCallMonitorWindowClass  = "LyncCallMonitorWindowClass";

        /// <summary>
        /// Set by GetLyncVersion from the product major version of the client process: 4, 15 and 16
        /// map to the three named values, and anything else maps to Unknown.
        /// </summary>
        public enum LyncVersion
        {
            Unknown = 0,
            Lync2010,
            Lync2013,
            SFB2016
        }

        //------------------------------------------------------------------------------------------------------------------
        // StartAudioConversation
        //------------------------------------------------------------------------------------------------------------------

        public static void StartAudioConversation(string a_targetURI)
        {
            // Audio is the only modality this shortcut passes; the argument check and error
            // mapping are StartConversation's.
            StartConversation(a_targetURI, AutomationModalities.Audio);
        }

        //------------------------------------------------------------------------------------------------------------------
        // StartConversation
        //------------------------------------------------------------------------------------------------------------------

        public static void StartConversation(string a_targetURI, AutomationModalities a_mode)
        {
            // Null is rejected up front; any other string, even an empty one, is handed to the
            // client unchanged.
            if (a_targetURI == null)
            {
                throw new ArgumentNullException("StartConversation:a_targetURI");
            }

            try
            {
                var lyncC = LyncClient.GetClient(false);

                // Prüfung:
                var lState = lyncC.State;
                // A client that is running but not signed in is reported with its own
                // ApplicationException, which the first catch below rethrows unchanged.
                if (lyncC.State != ClientState.SignedIn)
                {
                    throw new ApplicationException("Lync not signed in");
                }

                // LyncClient:
                var automC = LyncClient.GetAutomation();

                // Participants:
                var participants = new List<string>();
                participants.Add(a_targetURI);

                // Konversation starten:
                var iar = automC.BeginStartConversation(a_mode, participants, null, null, null);
                // Begin and End are called back to back, so this call blocks until the start
                // request has completed.
                automC.EndStartConversation(iar);
            }
            catch (ApplicationException)
            {
                // Keeps ApplicationException, including the not-signed-in case, from being
                // remapped by the general catch below.
                throw;
            }
            catch
            {
                // Lync nicht gestartet?
                if (!IsLyncStarted())
                {
                    // Any other failure becomes "Lync not started" when GetLyncProcess finds no
                    // process in the fully running state; otherwise the original exception is
                    // rethrown.
                    throw new ApplicationException("Lync not started");
                }
                throw;
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        // StartLyncURI:
        //------------------------------------------------------------------------------------------------------------------

        public static void StartLyncURI(string a_uri)
        {
            if (a_uri == null)
            {
                throw new ArgumentNullException("StartLyncURI:a_uri");
            }

            // a_uri muss gültiger URI:
            int iPos = a_uri.IndexOf(':');
            // The scheme is the text before the first colon, so "tel:100" is checked as "tel"; a
            // string without any colon is rejected.
            if (iPos < 0)
            {
                throw new ArgumentException("Invalid URI", "StartLyncURI:a_uri");
            }

            // Muss von Lync bearbeitet werden:
            if (!IsLyncURIHandler(a_uri.Substring(0, iPos)))
            {
                // Only schemes whose registered executable is lync.exe or communicator.exe are
                // launched; anything else raises ApplicationException before Process.Start is
                // reached.
                throw new ApplicationException(string.Format("{0} is not handled by Lync", a_uri));
            }

            // URI starten:
            Process.Start(new ProcessStartInfo(a_uri) { WindowStyle = ProcessWindowStyle.Normal, UseShellExecute = true });
        }

        //------------------------------------------------------------------------------------------------------------------
        // IsLyncURIHandler:
        //------------------------------------------------------------------------------------------------------------------

        public static bool IsLyncURIHandler(string a_uri)
        {
            // The argument is a scheme name such as "sip", not a full URI; a null result from the
            // association lookup counts as not handled.
            string exe = AssociationManager.GetAssocString(a_uri, ASSOCSTR.EXECUTABLE);
            if (exe != null)
            {
                exe = exe.ToLower();
                // The path is lowercased first, so a registered path ending in \LYNC.EXE also
                // matches; only the file-name ending is compared.
                return exe.EndsWith(@"\lync.exe") || exe.EndsWith(@"\communicator.exe");
            }
            return false;
        }

        //------------------------------------------------------------------------------------------------------------------
        // StartLyncAndWaitSignedIn: Lync starten
        //------------------------------------------------------------------------------------------------------------------

        public static Task<bool> StartLyncAndWaitSignedInAsync(bool a_start, bool a_showWindow, TimeSpan a_timeout)
        {
            // Runs the blocking StartLyncAndWaitSignedIn on a thread-pool thread and hands its
            // result or exception to the returned task, so callers can await it instead of
            // blocking for up to the whole timeout.
            TaskCompletionSource<bool> wait = new TaskCompletionSource<bool>();
            Task.Run(() => {
                try
                {
                    bool bResult = StartLyncAndWaitSignedIn(a_start, a_showWindow, a_timeout);
                    wait.SetResult(bResult);
                }
                catch (Exception e)
                {
                    wait.SetException(e);
                }
            });
            return wait.Task;
        }

        /// <summary>
        /// Optionally launches the client through the executable registered for sip, then polls
        /// every 300 ms until it is signed in, reaches a state that ends the wait, or the timeout
        /// runs out. Returns true only for ClientState.SignedIn; a timeout or any exception is
        /// logged and gives false.
        /// </summary>
        public static bool StartLyncAndWaitSignedIn(bool a_start, bool a_showWindow, TimeSpan a_timeout)
        {
            try
            {
                Process process = null;

                // ggf. Lync starten:
                if (a_start)
                {
                    // With false, any provider state above zero counts, so a client that is still
                    // starting is not launched a second time.
                    process = GetLyncProcess(false);
                    // A new start is also issued when the window must be shown but the found
                    // process's main window is not of the Lync main window class.
                    if (process == null || (a_showWindow && !string.Equals(PInvoke.GetWindowClassName(process.MainWindowHandle), CommunicatorMainWindowClass)))
                    {
                        // Ist Lync registriert für sip-URLs?
                        if (!IsLyncURIHandler("sip"))
                        {
                            Trace.TraceInformation("StartLyncAndWaitSignedIn: SIP-URL not served by Lync");
                            return false;
                        }

                        // Pfad von Lync ermitteln:
                        string sLyncPath = AssociationManager.GetAssocString("sip", ASSOCSTR.EXECUTABLE);
                        // The sip handler's executable is started through the shell; the loop
                        // below looks the process up again through the registry rather than
                        // relying on this Process object.
                        ProcessStartInfo psi = new ProcessStartInfo(sLyncPath);
                        psi.WindowStyle = ProcessWindowStyle.Normal;
                        psi.UseShellExecute = true;
                        Log.Common.INFO(() => string.Format("StartLyncAndWaitSignedIn: starting Lync: path={0}, show window={1}, existing window={2}", sLyncPath, a_showWindow, process != null ? PInvoke.GetWindowClassName(process.MainWindowHandle) : null));
                        process = Process.Start(psi);
                    }
                }

                // Marks the second phase. While false, any process with a provider state above
                // zero is accepted. Once such a process with a suitable window has been seen, it
                // becomes true, and GetLyncProcess(true) then demands the fully running state 2
                // before the client state is read.
                bool fSignedIn = false;
                while (true)
                {
                    // Lync-Status prüfen:
                    process = GetLyncProcess(fSignedIn);
                    if (process != null)
                    {
                        IntPtr hWndMain = process.MainWindowHandle;
                        string sWndClass = PInvoke.GetWindowClassName(hWndMain);
                        int iProcessID = PInvoke.FindWindowProcessID(CommunicatorMainWindowClass);
                        Log.Common.INFO(() => string.Format("StartLyncAndWaitSignedIn: found PID={0}, hWnd={1}, hWnd-Class={2}, Class-PID={3}", process.Id, hWndMain, sWndClass, iProcessID));

                        // Without a_showWindow any found process qualifies. Otherwise, either its
                        // main window has the Lync main window class, or the process that owns a
                        // window of that class has the same id; the second case covers a main
                        // window handle that points at another window.
                        if (!a_showWindow || string.Equals(sWndClass, CommunicatorMainWindowClass) || iProcessID == process.Id)
                        {
                            if (!fSignedIn)
                            {
                                fSignedIn = true;
                                // Skips the sleep so the next pass repeats the lookup with the
                                // stricter running check at once.
                                continue;
                            }

                            // SignedIn-State prüfen:
                            LyncClient lyncC = LyncClient.GetClient(false);
                            ClientState lyncState = lyncC.State;
                            Log.Common.INFO(() => string.Format("StartLyncAndWaitSignedIn: state={0}", lyncState));
                            // SigningIn and ShuttingDown keep the loop waiting and SignedIn ends
                            // it with true; every other state ends it at once with false instead
                            // of waiting for the timeout.
                            switch (lyncState)
                            {
                                case ClientState.SigningIn:
                                case ClientState.ShuttingDown:
                                    // Wir hoffen, daß Lync ggf. "in einen besseren Zustand" wechselt...
                                    break;
                                case ClientState.SignedIn:
                                    return true;
                                default:
                                    return false;
                            }
                        }
                    }

                    // Wir warten und warten...
                    Thread.Sleep(300);
                    // Each pass without a result costs 300 ms. With a 1 s timeout the remainder
                    // goes 700, 400, 100 and then -200 ms, so the loop gives up after four sleeps,
                    // about 1.2 s. Passes that hit the continue above do not use up any time.
                    a_timeout -= TimeSpan.FromMilliseconds(300);
                    if (a_timeout < TimeSpan.Zero)
                    {
                        break;
                    }
                }

                Log.Common.WARNING("StartLyncAndWaitSignedIn: timeout");
            }
            catch (Exception ex)
            {
                Log.Common.ERROR(() => string.Format("StartLyncAndWaitSignedIn: {0}", ex));
            }

            return false;
        }

        //------------------------------------------------------------------------------------------------------------------
        // IsLyncSignedIn
        //------------------------------------------------------------------------------------------------------------------

        public static bool IsLyncSignedIn()
        {
            try
            {
                var lyncC = LyncClient.GetClient(false);
                var lState = lyncC.State;
                // Any exception from getting the client or reading its state counts as not signed
                // in.
                if (lyncC.State == ClientState.SignedIn)
                {
                    return true;
                }
            }
            catch
            {
            }

            return false;
        }

        //------------------------------------------------------------------------------------------------------------------
        // IsLyncStarted
        //------------------------------------------------------------------------------------------------------------------

        public static bool IsLyncStarted()
        {
            // Uses the strict check, so a client whose provider state is above zero but not 2
            // counts as not started.
            return GetLyncProcess() != null;
        }

        //------------------------------------------------------------------------------------------------------------------
        // GetLyncVersion
        //------------------------------------------------------------------------------------------------------------------

        public static LyncVersion? GetLyncVersion()
        {
            // Null means no fully running client was found; Unknown means one is running but its
            // module version could not be read or has another major number.
            Process process = GetLyncProcess();
            if (process != null)
            {
                try
                {
                    var version = PInvoke.GetProcessModuleVersion(process.Id);
                    switch(version.ProductMajorPart)
                    {
                        case 4:
                            return LyncVersion.Lync2010;

                        case 15:
                            return LyncVersion.Lync2013;

                        case 16:
                            return LyncVersion.SFB2016;
                    }
                }
                catch
                {
                }
                return LyncVersion.Unknown;
            }
            return null;
        }

        //------------------------------------------------------------------------------------------------------------------
        // Is64BitLync
        //------------------------------------------------------------------------------------------------------------------

        public static bool? IsLync64Bit()
        {
            Process process = GetLyncProcess();
            if (process != null)
            {
                // Null when no fully running client is found; an exception from reading the
                // process handle or checking it is not caught here and reaches the caller.
                return Win32API.Is64BitProcess(process.Handle);
            }
            return null;
        }

        //------------------------------------------------------------------------------------------------------------------
        // GetLyncProcess
        //------------------------------------------------------------------------------------------------------------------

        public static Process GetLyncProcess()
        {
            // This overload requires the fully running provider state 2.
            return GetLyncProcess(true);
        }

        /// <summary>
        /// Looks in HKCU\Software\IM Providers at the subkeys named lync or communicator, in any
        /// casing, and returns the first one's process that meets three tests. Its UpAndRunning
        /// value must meet the required state (exactly 2 with a_forceRunning, above 0 without), its
        /// ProcessId must be nonzero, and that process must still be alive. Any failure, including
        /// a missing IM Providers key, gives null.
        /// </summary>
        public static Process GetLyncProcess(bool a_forceRunning)
        {
            RegistryKey hIMProviders = null;
            try
            {
                // IM-Handler öffnen:
                hIMProviders = Registry.CurrentUser.OpenSubKey(@"Software\IM Providers", false);

                // prüft alle IM-Anwendungen:
                string[] providers = hIMProviders.GetSubKeyNames();
                var lyncProviders = new string[] { "lync", "communicator" };
                foreach (string provider_name in providers)
                {
                    if (lyncProviders.Contains(provider_name.ToLower()))
                    {
                        RegistryKey provider = hIMProviders.OpenSubKey(provider_name, false);
                        try
                        {
                            // The casts assume integer values; a value of another type throws out
                            // to the outer catch, which ends the whole lookup with null instead of
                            // trying the next provider.
                            int state = (int)provider.GetValue("UpAndRunning", 0);
                            if ((a_forceRunning && state == 2) || (!a_forceRunning && state > 0))
                            {
                                int pid = (int)provider.GetValue("ProcessId", 0);
                                if (pid != 0)
                                {
                                    try
                                    {
                                        // A stale process id, whether gone or already exited, is
                                        // skipped and the next provider is checked.
                                        Process process = Process.GetProcessById(pid);
                                        if (!process.HasExited)
                                        {
                                            return process;
                                        }
                                    }
                                    catch
                                    {
                                    }
                                }
                            }
                        }
                        finally
                        {
                            provider?.Close();
                        }
                    }
                }
            }
            catch
            {
            }
            finally
            {
                hIMProviders?.Close();
            }

            return null;
        }

        //------------------------------------------------------------------------------------------------------------------
        // StartLyncSearch
        //------------------------------------------------------------------------------------------------------------------

        public static void StartLyncSearch(string a_search, StringBuilder a_trace=null)
        {
            // Types a_search into the client's search box by UI Automation. The steps are: find
            // the main window, restore it if it is off screen, focus it, find the search text box,
            // invoke the idBuddyListTab control when that box is missing or off screen, then set
            // the text through the legacy IAccessible pattern. Each step appends its name and OK
            // or ERROR to a_trace, so a caller that passes its own builder can see which step
            // threw the ApplicationException.
            if (a_search == null)
            {
                throw new ArgumentNullException("StartLyncSearch:a_search");
            }

            // ggf. StringBuilder anlegen:
            if (a_trace == null)
            {
                a_trace = new StringBuilder();
            }

            a_trace.AppendFormat("StartLyncSearch for '{0}':", a_search);
            a_trace.AppendLine();
            a_trace.Append("Getting RootElement...");
            AutomationElement rootElement = AutomationElement.RootElement;
            if (rootElement == null)
            {
                a_trace.AppendLine("ERROR.");
                throw new ApplicationException("Automate: Failed getting RootElement");
            }
            a_trace.AppendLine("OK.");

            Condition findCondition;

            // LyncWindow:
            findCondition = new PropertyCondition(AutomationElement.ClassNameProperty, CommunicatorMainWindowClass);
            a_trace.Append("Searching for Lync Window...");
            // Only direct children of the desktop root are searched, so the main window must be a
            // top-level window.
            AutomationElement mainWindow = rootElement.FindFirst(TreeScope.Children, findCondition);
            if (mainWindow == null)
            {
                a_trace.AppendLine("ERROR.");
                throw new ApplicationException("Automate: Failed finding Lync Window");
            }
            a_trace.AppendLine("OK.");

            // ggf. Fenster nach Hause holen:
            var offscreen = mainWindow.GetCurrentPropertyValue(AutomationElement.IsOffscreenProperty);
            // An off-screen window is set to the normal visual state and checked again; if it is
            // still off screen, the search stops with an exception.
            if ((bool)offscreen)
            {
                a_trace.Append("Getting WindowPattern...");
                if (mainWindow.TryGetCurrentPattern(WindowPattern.Pattern, out object windowPattern))
                {
                    a_trace.AppendLine("OK.");
                    a_trace.Append("SetWindowVisualState...");
                    ((WindowPattern)windowPattern).SetWindowVisualState(WindowVisualState.Normal);
                    offscreen = mainWindow.GetCurrentPropertyValue(AutomationElement.IsOffscreenProperty);
                    if ((bool)offscreen)
                    {
                        a_trace.AppendLine("ERROR: IsOffscreenProperty still true");
                        throw new ApplicationException("Automate: After SetWindowVisualState(Normal) IsOffscreenProperty still true");
                    }
                    a_trace.AppendLine("OK.");
                }
                else
                {
                    a_trace.AppendLine("ERROR.");
                    throw new ApplicationException("Automate: Failed getting WindowPattern");
                }
            }

            mainWindow.SetFocus();

            // Suche:
            a_trace.Append("Searching for NetUITextbox control...");
            findCondition = new PropertyCondition(AutomationElement.ClassNameProperty, "NetUITextbox");
            AutomationElement searchTextBox = null;
            searchTextBox = mainWindow.FindFirst(TreeScope.Descendants, findCondition);
            // Starting from true sends a missing text box down the same tab-invoking path as one
            // that is off screen.
            offscreen = true;
            if (searchTextBox == null)
            {
                a_trace.AppendLine("ERROR: NetUITextbox not found");
            }
            else
            {
                a_trace.AppendLine("OK.");
                offscreen = searchTextBox.GetCurrentPropertyValue(AutomationElement.IsOffscreenProperty);
            }
            if ((bool)offscreen)
            {
                a_trace.Append("Searching for idBuddyListTab control...");
                // Kept in its own variable so that findCondition still matches NetUITextbox when
                // the box is searched again after the tab is invoked.
                Condition tabCondition = new PropertyCondition(AutomationElement.AutomationIdProperty, "idBuddyListTab");
                AutomationElement btn = mainWindow.FindFirst(TreeScope.Descendants, tabCondition);
                if (btn == null)
                {
                    a_trace.AppendLine("ERROR.");
                    throw new ApplicationException("Automate: Failed finding idBuddyListTab");
                }
                a_trace.AppendLine("OK.");

                // Search-Tab aufrufen:
                a_trace.Append("Getting InvokePattern...");
                if (btn.TryGetCurrentPattern(InvokePattern.Pattern, out object invokePattern))
                {
                    a_trace.AppendLine("OK.");
                    a_trace.Append("Invoke...");
                    ((InvokePattern)invokePattern).Invoke();
                    // Only a box that was not found at all is searched again; one that was found
                    // but off screen is simply re-checked for visibility.
                    if (searchTextBox == null)
                    {
                        searchTextBox = mainWindow.FindFirst(TreeScope.Descendants, findCondition);
                    }
                    if (searchTextBox == null)
                    {
                        a_trace.AppendLine("ERROR: NetUITextbox still missing");
                        throw new ApplicationException("Automate: Failed finding NetUITextbox");
                    }
                    offscreen = searchTextBox.GetCurrentPropertyValue(AutomationElement.IsOffscreenProperty);
                    if ((bool)offscreen)
                    {
                        a_trace.AppendLine("ERROR: IsOffscreenProperty still true");
                        throw new ApplicationException("Automate: NetUITextbox.IsOffscreenProperty ist true");
                    }
                    a_trace.AppendLine("OK.");
                }
                else
                {
                    a_trace.AppendLine("ERROR.");
                    throw new ApplicationException("Automate: Failed getting InvokePattern");
                }
            }

            // find intop.UIAutomation.IUIAutomationElement for NetUITextbox using AutomationElement.NativeWindowHandle
            int hNative = (int)searchTextBox.GetCurrentPropertyValue(AutomationElement.NativeWindowHandleProperty);
            // The managed element's native window handle is used to reach the same control through
            // the COM UI Automation interfaces, where the legacy IAccessible pattern is used.
            IUIAutomation autBase = new CUIAutomation();
            a_trace.Append("Searching for interop.NetUITextbox control...");
            var autElem = autBase.ElementFromHandle(new IntPtr(hNative));
            if (autElem == null)
            {
                a_trace.AppendLine("ERROR: interop.NetUITextbox not found");
                throw new ApplicationException("Automate: Failed finding interop.NetUITextbox");
            }
            a_trace.AppendLine("OK.");

            a_trace.Append("Getting LegacyIAccessiblePattern...");
            // Pattern id passed to GetCurrentPattern; the result is cast to the legacy IAccessible
            // pattern interface, and a null result is reported as a failure.
            var lPattern = 10018;
            IUIAutomationLegacyIAccessiblePattern pattern = (IUIAutomationLegacyIAccessiblePattern)autElem.GetCurrentPattern(lPattern);
            if (pattern == null)
            {
                a_trace.AppendLine("ERROR:");
                throw new ApplicationException("Automate: Failed getting LegacyIAccessiblePattern");
            }
            a_trace.AppendLine("OK.");

            var iAccessible = pattern.CurrentValue;
            a_trace.Append("SetValue...");
            // The whole search text is written in one SetValue call rather than typed character by
            // character.
            pattern.SetValue(a_search);
            a_trace.AppendLine("OK.");
        }

        //------------------------------------------------------------------------------------------------------------------
        // HasCallMonitorWindow
        //------------------------------------------------------------------------------------------------------------------

        public static bool HasCallMonitorWindow(string a_name, StringBuilder a_trace = null)
        {
            // Returns true when a top-level call monitor window has a button descendant whose Name
            // equals a_name, ignoring case by invariant rules. A null name returns false before
            // anything is traced; every other failure, including an exception, is logged to
            // a_trace and gives false.
            if (a_name == null)
            {
                return false;
            }

            try
            {
                // ggf. StringBuilder anlegen:
                if (a_trace == null)
                {
                    a_trace = new StringBuilder();
                }

                a_trace.AppendFormat("HasCallMonitorWindow for '{0}':", a_name);
                a_trace.AppendLine();

                a_trace.Append("Getting RootElement...");
                AutomationElement rootElement = AutomationElement.RootElement;
                if (rootElement == null)
                {
                    a_trace.AppendLine("ERROR: Failed getting RootElement");
                    return false;
                }
                a_trace.AppendLine("OK.");

                // MonitorWindow:
                Condition findCondition = new PropertyCondition(AutomationElement.ClassNameProperty, LyncCallMonitorWindowClass);
                a_trace.Append("Searching for CallMonitor Window...");
                AutomationElement monitorWindow = rootElement.FindFirst(TreeScope.Children, findCondition);
                if (monitorWindow == null)
                {
                    a_trace.AppendLine("ERROR: Failed finding CallMonitor Window");
                    return false;
                }
                a_trace.AppendLine("OK.");

                // Buttons auflisten:
                findCondition = new PropertyCondition(AutomationElement.ControlTypeProperty, ControlType.Button);
                a_trace.Append("Searching for Buttons....");
                var coll = monitorWindow.FindAll(TreeScope.Descendants, findCondition);
                // A missing or empty button collection counts as a failure, not as a non-match.
                if (coll == null || coll.Count==0)
                {
                    a_trace.AppendLine("ERROR: Failed finding Buttons");
                    return false;
                }
                a_trace.AppendLine("OK.");

                // Prüfen, ob Name enthalten ist:
                bool found = false;
                foreach (var item in coll)
                {
                    string value = ((AutomationElement)item).GetCurrentPropertyValue(AutomationElement.NameProperty) as string;
                    if (string.Equals(value, a_name, StringComparison.InvariantCultureIgnoreCase))
                    {
                        found = true;
                        break;
                    }
                }
                return found;
            }
            catch(Exception ex)
            {
                a_trace.AppendFormat("EXCEPTION: {0}", ex);
            }
            return false;
        }

        //------------------------------------------------------------------------------------------------------------------
        // SearchContactNumbers
        //------------------------------------------------------------------------------------------------------------------

        public static List<string> SearchContactNumbers(string a_search)
        {
            // Null or empty search text returns an empty list without touching the client.
            if (string.IsNullOrEmpty(a_search))
            {
                return new List<string>();
            }

            try
            {
                var lyncC = LyncClient.GetClient(false);
                var lState = lyncC.State;
                if (lyncC.State != ClientState.SignedIn)
                {
                    throw new ApplicationException("Lync not signed in");
                }

                // Begin and End back to back make the contact search synchronous.
                var iar = lyncC.ContactManager.BeginSearch(a_search, null, null);
                var results = lyncC.ContactManager.EndSearch(iar);
                var list = new List<string>();
                // Decided once for the search text; when CnoServices.IsNumber accepts it, contacts
                // whose display name it also accepts are dropped below.
                bool bIsNumberSearch = CnoServices.IsNumber(a_search);
                foreach (Contact contact in results.Contacts)
                {
                    // A failure while reading one contact skips only that contact.
                    try
                    {
                        string displayname = (string)contact.GetContactInformation(ContactInformationType.DisplayName);
                        if (string.IsNullOrEmpty(displayname))
                        {
                            continue;
                        }

                        // Ausfiltern, wenn Suchbegriff selbst ein Nummer ist:
                        if (bIsNumberSearch && CnoServices.IsNumber(displayname))
                        {
                            continue;
                        }

                        // Kontakt-Endpoints auflisten:
                        var ceList = (List<object>)contact.GetContactInformation(ContactInformationType.ContactEndpoints);
                        if (ceList != null)
                        {
                            // Each endpoint with a URI becomes its own entry "display name (uri)",
                            // so a contact "Support Desk" with endpoints tel:100 and tel:200 gives
                            // two entries.
                            foreach (ContactEndpoint ce in ceList)
                            {
                                if (!string.IsNullOrEmpty(ce.Uri))
                                {
                                    list.Add(string.Format("{0} ({1})", displayname, ce.Uri));
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                return list;
            }
            catch (ApplicationException)
            {
                // Error mapping matches StartConversation: ApplicationException passes through,
                // and anything else becomes "Lync not started" when no fully running process is
                // found.
                throw;
            }
            catch
            {
                // Lync nicht gestartet?
                if (!IsLyncStarted())
                {
                    throw new ApplicationException("Lync not started");
                }
                throw;
            }
        }

        //------------------------------------------------------------------------------------------------------------------
        // CloseCallMonitorWindow
        //------------------------------------------------------------------------------------------------------------------

        public static bool CloseCallMonitorWindow()
        {
            try
            {
                IntPtr hWnd = Win32API.FindWindow(LyncCallMonitorWindowClass, null);
                if (hWnd != IntPtr.Zero)
                {
                    Win32API.CloseWindow(hWnd);
                    // True means a window of the call monitor class was found and CloseWindow
                    // returned without throwing; any exception gives false.
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }

        //------------------------------------------------------------------------------------------------------------------
        // HasCallMonitorWindow
        //------------------------------------------------------------------------------------------------------------------

        public static bool HasCallMonitorWindow(bool a_errorResult=false)
        {
            // Uses a direct window lookup instead of UI Automation and gives true only for a
            // visible window of the call monitor class. a_errorResult is returned both when no
            // such visible window exists and when a call throws, so passing true makes both cases
            // report a window.
            try
            {
                IntPtr hWnd = Win32API.FindWindow(LyncCallMonitorWindowClass, null);
                if (hWnd != IntPtr.Zero && Win32API.IsWindowVisible(hWnd))
                {
                    return true;
                }
            }
            catch
            {
            }
            return a_errorResult;
        }

        private static readonly IReadOnlyList<IntPtr> m_emptyWindows = new List<IntPtr>().AsReadOnly();

    } // class LyncServices

} // ns.
