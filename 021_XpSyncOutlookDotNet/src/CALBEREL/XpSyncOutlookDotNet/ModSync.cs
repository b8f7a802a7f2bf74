/*
 * Runs an Outlook calendar sync from COM or application calls. It connects a client connector,
 * builds a presence client from it, starts an external sync process and notifies registered event
 * clients when the sync starts and stops. StartSync decides how to show the status window, fires
 * OnStarted, then starts StartSyncronization without awaiting it. That loop runs again for as long
 * as a per-user registry value asks for another calendar sync. All methods share static state: the
 * form instance, the connector, the running and stop flags, and the client dictionary guarded by
 * s_mylock. The status window runs its own message loop on a separate STA thread, and other
 * threads update it through Invoke.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.AddIn.Outlook.Common;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Views;

using Microsoft.Win32;
using Timer=System.Windows.Forms.Timer;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.XpSyncOutlookDotNet
{
  /// <summary>
  /// Every field is static, so all callers in the process share one status form, one connector and
  /// one set of run flags.
  /// </summary>
  internal static class ModSync
  {
    #region Members

    internal const string                  ORIGIN_NAME         = "Outlook";
    static readonly string                 s_moduleName        = "ModSync";
    /// <summary>
    /// Guards Clients in AddClient, RemoveClient and both Fire methods; the Fire methods hold it
    /// for the whole time they call out to clients.
    /// </summary>
    static readonly object                 s_mylock            = new object();
    private static AUPClient               s_aupClient         = null;

    /// <summary>
    /// Created up front, and replaced by StartSync or RunSyncForm once it has been disposed, for
    /// example after the window was closed.
    /// </summary>
    private static frmSync                 s_frmSync           = new frmSync();
    internal static frmSync SyncForm { get { return s_frmSync; } }

    /// <summary>
    /// Set from the connection's user language in ConnectionClient's result and copied to
    /// ResX.Culture, so later captions use that culture.
    /// </summary>
    internal static System.Globalization.CultureInfo Language { get; set; }


    /// <summary>
    /// Read and written from the COM thread, the form thread and pool threads without the lock; the
    /// sync loop checks this flag between its steps.
    /// </summary>
    private static bool                    s_stopRequested     = false;
    private static bool                    s_isSyncRunning     = false;
    /// <summary>
    /// Manual-reset, so once set it stays set until ConnectClient resets it for the next
    /// connection.
    /// </summary>
    private static readonly ManualResetEvent s_connectedEvent = new ManualResetEvent(false);
    private static CConfiguration          s_config            = null;
    /// <summary>
    /// The first id handed out is 1, so the 0 that AddClient returns on failure never collides with
    /// a real id.
    /// </summary>
    private static int                     s_clientId          = 0;


    private static Dictionary<string, IC4BGroupWareSyncEvents> s_clients   = null;
    private static Dictionary<string, IC4BGroupWareSyncEvents> Clients
    {
      // Created lazily on first access; keys are the decimal text of the ids from AddClient.
      get { return s_clients ?? (s_clients = new Dictionary<string, IC4BGroupWareSyncEvents>()); }
    }

    internal static AUPClient UserPresenceClient
    {
      get { return s_aupClient; }
    }

    internal static CConfiguration Config
    {
      // Created lazily; its SyncDays value is passed to the external sync process on every pass.
      get { return s_config ?? (s_config = new CConfiguration()); }
    }

    internal static bool IsSyncRunning
    {
      get { return s_isSyncRunning; }
      set { s_isSyncRunning = value; }
    }

    internal static bool StopRequested
    {
      get { return s_stopRequested; }
      set { s_stopRequested = value; }
    }

    internal static ATClientConnector ClientConnector { get; set; }

    #endregion

    #region public members

    /// <summary>
    /// Fire-and-forget connect; ConnectClient catches its own errors and yields null, so a failure
    /// leaves ClientConnector null.
    /// </summary>
    internal static async void ConnectionStart()
    {
      if (!Connected())
      {
        ClientConnector = await ConnectClient(true).ContinueWithThreadPool();
      }
    }

    internal static void StartSync(EnCALBERELGroupWareSyncFlags a_flags, object a_options,
      bool a_closeWhenFinished)
    {
      // A call made while a run is in progress returns at once and is not queued.
      if (IsSyncRunning) return;
      try
      {
        // Only the UI branches start this thread; in the other branches it is created and never
        // run.
        var runSyncForm = new Thread(RunSyncForm);
        // A foreground thread, so the process stays alive while the window's message loop runs.
        runSyncForm.IsBackground = false;
        // WinForms needs an STA thread to run the window's message loop.
        runSyncForm.SetApartmentState(ApartmentState.STA);
        StopRequested = false;
        if (s_frmSync.IsDisposed)
          s_frmSync = new frmSync();
        SyncForm.CloseWhenFinished = a_closeWhenFinished;
        var showUi = false;
        // The application start mode only shows the window: it fires no OnStarted and starts no
        // sync pass.
        if (Convert.ToString(a_options) == "StartModeApplication")
        {
          Log.Write.INFO(s_moduleName + "." +
                          MethodBase.GetCurrentMethod().Name + " StartSync via Explorer...");
          showUi = true;
          runSyncForm.Start();
        }
        else
        {
          Log.Write.INFO(s_moduleName + "." +
                          MethodBase.GetCurrentMethod().Name + " StartSync via COM...");
          // Flags are compared for exact equality, so a value matching none of the three branches
          // leaves the window as it is and showUi false.
          if (a_flags == EnCALBERELGroupWareSyncFlags.ShowUI)
          {
            //--- start synchronisation as triggered from outlook
            showUi = true;
            runSyncForm.Start();
          }
          else if (a_flags == EnCALBERELGroupWareSyncFlags.ShowExistingUI)
          {
            //--- explicit show
            if (SyncForm.InvokeRequired)
              SyncForm.Invoke(new MethodInvoker(() => { SyncForm.Visible = true; }));
            else
              SyncForm.Visible = true;
          }
          else if (a_flags == EnCALBERELGroupWareSyncFlags.NoUI)
          {
            //--- hide sync
            if (SyncForm.InvokeRequired)
              SyncForm.Invoke(new MethodInvoker(() => { SyncForm.Visible = false; }));
            else
              SyncForm.Visible = false;
            showUi = false;
          }
          Log.Write.INFO(s_moduleName + "." +
                          MethodBase.GetCurrentMethod().Name + " ...FireOnStarted begin...");
          // Fired before the sync task starts, so clients get OnStarted before any sync work
          // begins.
          FireOnStarted(a_flags, a_options);

          Log.Write.INFO(s_moduleName + "." +
                          MethodBase.GetCurrentMethod().Name + " ...FireOnStarted complete...");
        
          // Not awaited, so StartSync returns while the sync continues; StartSyncronization
          // catches and logs its own errors.
          Atlas.ATCSServices.Forget(StartSyncronization(a_closeWhenFinished, showUi));

          Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name + " ...SyncForm loaded complete...");
        }

        Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name + " ... done (StartSync)!");
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName, MethodBase.GetCurrentMethod().Name, e));
      }
    }


    //*******
    // START SYNCHRONISATION
    //*******
    internal static async Task StartSyncronization(bool a_closeWhenFinished, bool a_showUi)
    {
      try
      {
        // Set here as well as checked in StartSync, so a direct call to this method is also marked
        // as running.
        IsSyncRunning = true;
        StopRequested = false;
        if (SyncForm.Visible)
          SyncForm.Invoke(new MethodInvoker(()=>SyncForm.SetCaptions(a_showUi)));

        bool syncRequested = true;
        // Another pass runs only when the registry request is seen after a pass and no stop was
        // requested in the meantime.
        while (syncRequested && !StopRequested)// Re-run if calendar sync was requested
        {
          // Cleared at the start of each pass, so a request written while this pass runs causes
          // exactly one more pass.
          ModSync.ResetCalendarSyncRequest(); // Registry value clean up
          syncRequested = false;

          // Reconnects only when there is no connector or its state is NotConnected; a pending
          // connector is reused.
          if (!Connected())
          {
            ClientConnector = await ConnectClient(a_showUi).ContinueWithThreadPool();
          }

          if (ClientConnector != null)
          {
            // A new presence client is built on each pass; if connecting yielded null, the
            // previous client is kept.
            ModSync.s_aupClient = new AUPClient(ClientConnector.Unity);
          }

          // Returning inside the try still runs the finally block, which clears IsSyncRunning and
          // fires OnStopped.
          if (StopRequested) return;
          Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name + " Load Redemption Appointments...");
          // A process that fails to start or times out ends the whole run, with no success caption
          // and no further pass.
          if (!StartAlternativeRedemptionSync(Config.SyncDays))
          {
            Log.Write.ERROR(s_moduleName + "." + MethodBase.GetCurrentMethod().Name + " Error Loading Redemption Appointments...");
            return;
          }

          if (StopRequested && SyncForm.Visible)
            SyncForm.Invoke(new MethodInvoker(()=>
            {
              SyncForm.LblSync = ResX.RES_SyncCancelledByUser;
              SyncForm.SetCaptions(a_showUi);
            }));

          if (ReRunCalendarSyncRequested() && !StopRequested)
          {
            Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name + " ReRun calendar sync requested");
            syncRequested = true;
          }
        }

        // Also closes the form when it is hidden, for example in NoUI mode, so no invisible window
        // stays open.
        if (a_closeWhenFinished || !s_frmSync.Visible)
        {
          s_frmSync.Close();
        }
        // After Close the form is no longer visible, so the success caption appears only when the
        // window stayed open.
        if (SyncForm.Visible && !StopRequested)
          SyncForm.Invoke(new MethodInvoker(()=>
          {
            SyncForm.LblSync = ResX.RES_SyncSuccess;
            SyncForm.SetCaptions(a_showUi);
          }));
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
          MethodBase.GetCurrentMethod().Name, e));
        ShowError();
      }
      finally
      {
        // Cleared on every exit path, so StartSync accepts a new run even after an error or a
        // stop.
        IsSyncRunning = false;
        //--- run on separate thread to not block caller - in the callback is a user interaction which blocks
        Atlas.ATCSServices.Forget(Task.Run(()=>FireOnStopped(0, 0, 0, null)));

        if (SyncForm.Visible)
          SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(a_showUi)));
      }
    }

    /// <summary>
    /// Returns false when no process could be created, when it runs longer than the limit, or when
    /// starting it throws; otherwise it returns true. The choice of process depends on the value
    /// from OutlookBitness.Get.
    /// </summary>
    internal static bool StartAlternativeRedemptionSync(int a_syncDays)
    {
      var success = true;
        try
        {
            var process = SyncProcessStarter.CreateProcess(OutlookBitness.Get(), a_syncDays);
            if (process == null)
            {
                return false;
            }
            var sw = Stopwatch.StartNew();
            process.Start();
            // Blocks the calling thread for at most 30 minutes, which is 1,800,000 ms and fits in
            // an int.
            var exited = process.WaitForExit((int)TimeSpan.FromMinutes(30).TotalMilliseconds);
            sw.Stop();
            if (exited)
            {
                Log.Write.INFO($"Calendar sync process finished in {sw.ElapsedMilliseconds}ms");
            }
            else
            {
                success = false;
                Log.Write.WARNING($"Calendar sync process timed out after {sw.ElapsedMilliseconds}ms");
            }
        }
        catch (Exception ex)
        {
            success = false;
            Log.Write.ERROR($"Failed to start alternative sync method, CurrentDirectory='{Environment.CurrentDirectory}', ex='{ex}'");
        }
        return success;
    }

    //*******
    // STOP SYNCHRONISATION
    //*******
    internal static void StopSync(object a_options)
    {
      try
      {        
        // If the form is missing or disposed, nothing is stopped: the flag is not set and the
        // connector stays open.
        if ((s_frmSync == null) || s_frmSync.IsDisposed)
        {
          return;
        }

        // Only sets the flag; a pass already waiting on the external process keeps waiting, and
        // the loop ends at its next check.
        StopRequested = true;

        if (SyncForm.Visible)
          SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(false)));

        //--- stop userpresence sync
        ClientConnector?.Close("");
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
                        MethodBase.GetCurrentMethod().Name, e));
      }
    }
        

    /// <summary>
    /// Writes a bool, which RegistryKey stores as the string "False"; ReRunCalendarSyncRequested
    /// reads it back as text.
    /// </summary>
    private static void ResetCalendarSyncRequest()
    {
        RegistryKey rk = null;
        try
        {
            Log.Write.INFO("Reset CalendarSyncRequested start");
            // CreateSubKey opens the key for writing and creates it if it does not exist, so the
            // first run also sets up the key.
            rk = Registry.CurrentUser.CreateSubKey(Reg_Key_Destination);
            if (rk != null)
            {
                rk.SetValue(Reg_Value, false);
                Log.Write.INFO("Reset CalendarSyncRequested finish");
            }
            else
            {
                Log.Write.ERROR(s_moduleName + "." + MethodBase.GetCurrentMethod().Name +
                                " Failed to open registry key " + Reg_Key_Destination + "\\" + Reg_Value);
            }
        }
        catch (Exception ex)
        {
          Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
                                        MethodBase.GetCurrentMethod().Name, ex));
        }
        finally
        {
            rk?.Close();
        }
    }
    private const string Reg_Key_Destination = @"Software\CALBEREL\XPhone50\UserPresence\Outlook";

    private const string Reg_Value = "CalendarSyncRequested";
    #endregion

    /// <summary>
    /// Returns true only when the value's text equals "True", ignoring case. A missing key, a
    /// missing value, other text such as a DWORD 1 (read as "1"), or an error all give false.
    /// </summary>
    private static bool ReRunCalendarSyncRequested()
    {
        RegistryKey rk = null;
        bool ret = false;
        try
        {
            rk = Registry.CurrentUser.OpenSubKey(Reg_Key_Destination);
            if (rk == null) return false;

            object oValue = rk.GetValue(Reg_Value);
            if (oValue == null) return false;

            if (oValue.ToString().Equals(bool.TrueString, StringComparison.InvariantCultureIgnoreCase))
            {
                Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name +
                               " New sync request from outlook detected => re-run synchronization");
                ret = true;
            }
        }
        catch (Exception ex)
        {
          Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
                                        MethodBase.GetCurrentMethod().Name, ex));
        }
        finally
        {
            rk?.Close();
        }
        return ret;
    }

    /// <summary>
    /// Returns the new id, or 0 when registration throws, for example when the key already exists.
    /// </summary>
    internal static int AddClient(IC4BGroupWareSyncEvents a_client)
    {
      try
      {
        s_clientId++;  // does not need lock

        lock (s_mylock)
        {
          Clients.Add(Convert.ToString(s_clientId),
            a_client);
        }

        Log.Write.INFO(string.Format("{0}.{1} {2}", s_moduleName, MethodBase.GetCurrentMethod().Name, "AddClient, ID = " + Convert.ToString(s_clientId)));
        return s_clientId;
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}",
          s_moduleName, MethodBase.GetCurrentMethod().Name, e));
      }
      return 0;
    }

    /// <summary>
    /// Removing an id that is not registered does nothing, because Dictionary.Remove just returns
    /// false.
    /// </summary>
    internal static void RemoveClient(int a_clientId)
    {
      try
      {
        lock (s_mylock)
        {
          Clients.Remove(Convert.ToString(a_clientId));
        }
        Log.Write.INFO(string.Format("{0}.{1} {2}", s_moduleName, MethodBase.GetCurrentMethod().Name, "RemoveClient, ID = " + Convert.ToString(a_clientId)));
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}",
          s_moduleName, MethodBase.GetCurrentMethod().Name, e));
      }
    }
    //*******
    // FireOnStarted
    //*******
    internal static void FireOnStarted(EnCALBERELGroupWareSyncFlags a_flags, object a_options)
    {
      try
      {
        lock (s_mylock)
        {
          foreach (KeyValuePair<string, IC4BGroupWareSyncEvents> client in Clients)
          {
            try
            {
              Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name +
                              " Fire OnStarted (" + client.Key + ")...");
              client.Value.OnStarted(a_flags, a_options);
              Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name +
                              " ...done (Fire OnStarted " + client.Key + ")");
            }
            catch (Exception e)
            {
              Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
                              MethodBase.GetCurrentMethod().Name, e));
            }
          }
        }
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
          MethodBase.GetCurrentMethod().Name, e));
      }
    }
    //*******
    // FireOnStopped
    //*******
    internal static void FireOnStopped(
      int a_new,
      int a_changed,
      int a_deleted,
      object a_options)
    {
      try
      {
        lock (s_mylock)
        {
          foreach (KeyValuePair<string, IC4BGroupWareSyncEvents> client in Clients)
          {
            try
            {
              client.Value.OnStopped(a_new, a_changed, a_deleted, a_options);
            }
            catch (Exception e)
            {
              Log.Write.ERROR(string.Format("{0}.{1} ({2}) {3}", s_moduleName,
                                            MethodBase.GetCurrentMethod().Name, client.Key, e));
            }
          }
        }
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
          MethodBase.GetCurrentMethod().Name, e));
      }
    }

    /// <summary>
    /// With a_showUi the status form is passed to getConnection, otherwise null. The result is the
    /// connector; if anything throws, the error is logged and null is returned, which callers store
    /// as ClientConnector.
    /// </summary>
    internal static async Task<ATClientConnector> ConnectClient(bool a_showUi)
    {
      try
      {
        // Reset before connecting so the later wait can only be released by this connection
        // finishing its connecting.
        s_connectedEvent.Reset();
        AUPConnection conn = new AUPConnection();

        ATClientConnector clientConnector;
        if (a_showUi)
        {
          clientConnector = await conn.getConnection(s_frmSync).ContinueWithThreadPool();
        }
        else
        {
          clientConnector = await conn.getConnection(null).ContinueWithThreadPool();
        }

        // Blocks the thread running this continuation until the connector has left
        // ConnectionPending.
        WaitForConnectionStateConnected(clientConnector);
        // WaitForConnectionStateConnected only returns after setting the event, so this wait adds
        // nothing on its own; both block while the connector is still connecting, with no timeout.
        s_connectedEvent.WaitOne();
        Log.Write.INFO(string.Format("{0}.{1} Connection State = {2}", s_moduleName, MethodBase.GetCurrentMethod().Name, clientConnector.State));
        // Read whatever state the connector ended in, so a failed connection still sets Language
        // and ResX.Culture from it.
        Language = clientConnector.ConnectionStateInfo.UserLanguage;
        ResX.Culture = Language;
        try
        {
          // Called directly rather than through Invoke; a failure here is only logged, and the
          // connector is still returned.
          s_frmSync.SetCaptions(a_showUi);
        }
        catch (Exception e)
        {
          Log.Write.ERROR(string.Format("{0}.{1} {2}",
            s_moduleName, MethodBase.GetCurrentMethod().Name, e));
        }
        return clientConnector;
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}",
          s_moduleName, MethodBase.GetCurrentMethod().Name, e));
      }
      return null;
    }

    /// <summary>
    /// Any state other than NotConnected counts as connected, ConnectionPending included.
    /// </summary>
    internal static bool Connected()
    {
      try
      {
        if (ClientConnector == null)
        {
          return false;
        }
        if (ClientConnector.State ==     ATConnectionState.NotConnected)
        {
          return false;
        }
        return true;
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}",
          s_moduleName, MethodBase.GetCurrentMethod().Name, e));
      }
      return false;
    }

    // Wait until connection is usable or has failed
    private static void WaitForConnectionStateConnected(ATClientConnector a_connection)
    {
      // Polls every 500 ms and blocks the calling thread while the connection is pending; a
      // connection that failed or was closed ends the wait without being Connected.
      while (a_connection.State == ATConnectionState.ConnectionPending)
      {
        Thread.Sleep(500);
      }
      s_connectedEvent.Set();
    }

    /// <summary>
    /// If connecting yields null, ClientConnector.Unity throws; the catch logs the error and
    /// ShowError stops the run and shows the failure.
    /// </summary>
    internal static async Task ReconnectUserPresence()
    {
      try
      {
        if (!Connected())
        {
          ClientConnector = await ConnectClient(false).ContinueWithThreadPool();
        }
        s_aupClient = new AUPClient(ClientConnector.Unity);
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}",
          s_moduleName, MethodBase.GetCurrentMethod().Name, e));
        ShowError();
      }
    }

    /// <summary>
    /// async void: errors from connecting or from the dialog are logged here and never reach the
    /// caller.
    /// </summary>
    internal static async void ShowSettings()
    {
      try
      {
        if (!Connected())
        {
          ClientConnector = await ConnectClient(true).ContinueWithThreadPool();
        }

        var window = new ConfigurationDialog(null);
        window.Model = new XPhoneClient(ClientConnector.Unity,
          (XPComponentType)0x0FFFFFFF, (XPComponentFlags)0x1677FF, null);

        ((IConfigurationDialog)window).ShowDialog(ConfigurationOption.Outlook, s_frmSync.Handle);
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}",
          s_moduleName, MethodBase.GetCurrentMethod().Name, e));
      }
    }


    /// <summary>
    /// The STA apartment comes from SetApartmentState in StartSync and ShowError, which start this
    /// method on their threads.
    /// </summary>
    [STAThreadAttribute]
    private static void RunSyncForm()
    {
      try
      {
        if (s_frmSync.IsDisposed)
          s_frmSync = new frmSync();
        // Run it.
        Application.Run(s_frmSync);

        Log.Write.INFO(string.Format("{0}.{1} {2}", s_moduleName, MethodBase.GetCurrentMethod().Name, "frmSync closed! - Instances open: " + ExeCOMServer.Instance.GetLockCount()));
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
          MethodBase.GetCurrentMethod().Name, e));
      }
    }


    /// <summary>
    /// Stops the run and shows the not-started caption. If the form is not visible, a new form
    /// thread is started and the caller sleeps 3000 ms to give it time to appear; the caption is
    /// set only if the form is visible by then.
    /// </summary>
    internal static void ShowError()
    {
      try
      {
        Log.Write.INFO(s_moduleName + "." + MethodBase.GetCurrentMethod().Name +
                        " #### ShowError Invoked ####");
        // StopSync sets StopRequested and closes the connector, so a running loop ends at its next
        // check.
        ModSync.StopSync(null);
        IsSyncRunning = false;
        if (SyncForm.Visible)
        {
          SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(false)));
          SyncForm.Invoke(new MethodInvoker(() => SyncForm.LblSync = ResX.RES_SyncNotStarted));
        }
        else
        {
          var runSyncForm = new Thread(RunSyncForm) { IsBackground = false };
          runSyncForm.SetApartmentState(ApartmentState.STA);
          runSyncForm.Start();
          Thread.Sleep(3000);
          if (SyncForm.Visible)
          {
            SyncForm.Invoke(new MethodInvoker(() => SyncForm.SetCaptions(false)));
            SyncForm.Invoke(new MethodInvoker(() => SyncForm.LblSync = ResX.RES_SyncNotStarted));
          }
        }
      }
      catch (Exception e)
      {
        Log.Write.ERROR(string.Format("{0}.{1} {2}", s_moduleName,
                        MethodBase.GetCurrentMethod().Name, e));
      }
    }
  }
}
