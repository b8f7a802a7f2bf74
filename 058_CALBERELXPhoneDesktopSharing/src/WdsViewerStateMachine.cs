/*
 * Drives the viewer side of a desktop-sharing connection, first through a direct connect to the
 * sharer and otherwise through a reverse connect in which the viewer listens and invites the
 * sharer to call back. Settings come from the client template, with fallbacks when a value is
 * missing, not positive or unreadable. Each phase waits in one-second steps against
 * ConnectCancellationToken. External callbacks (OnConnectionEstablished, OnConnectionFailed,
 * CancelConnecting) cancel that token to end whichever wait is running. RdpViewerState records the
 * outcome, and the reverse-connect poll reads it to detect a connect event that arrived while it
 * slept.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ExtensionMethods;
using CALBEREL.XPhone.Model;

using RDPCOMAPILib;

using CALBEREL.Atlas.ClientConfig;
using CALBEREL.Atlas.TPL;



namespace CALBEREL.XPhone.DesktopSharing
{
  // separated state machine for XPWdsViewer
  internal class WdsViewerStateMachine
  {
    private readonly XPWdsViewer WdsViewer;
    private readonly ATUri MyUri;
    /// <summary>
    /// Fallback in seconds for both timeouts, used when the configured value is zero, negative or
    /// cannot be read.
    /// </summary>
    private const int DefaultConnectTimeout = 35;
    private const int DefaultReverseConnectTimeout = 35;
    /// <summary>
    /// Passed as the password argument to both Connect and StartReverseConnectListener, so both
    /// paths use the same value.
    /// </summary>
    private const string ConnectPwdTmp = "CONNECT_PASSWORD_PLACEHOLDER";
    /// <summary>
    /// Set by StartConnectingAsync and reused later by the reverse-connect path, both for the
    /// listener and as the target of the invitation.
    /// </summary>
    private string SharerConnectionString { get; set; }

    /// <summary>
    /// Unknown is restored at every start, Connected is set by OnConnectionEstablished and Canceled
    /// by CancelConnecting.
    /// </summary>
    internal enum EnRdpViewerState { Unknown, Connected, Disconnected, Canceled }
    internal EnRdpViewerState RdpViewerState { get; private set; }

    private string ViewerReverseConnectString { get; set; }

    /// <summary>
    /// A new source is created for each wait phase; cancelling the current one makes the running
    /// one-second loop return on its next check.
    /// </summary>
    private CancellationTokenSource ConnectCancellationToken { get; set; }

    /// <summary>
    /// Reads DesktopSharing.ConnectTimeout; a configured 20 returns 20, while 0, a negative value
    /// or any exception along the lookup chain (logged) returns 35.
    /// </summary>
    private int GetConnectTimeoutSec()
    {
      try
      {
        int iConnectTimeout = WdsViewer.Conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get<int>("DesktopSharing.ConnectTimeout", 0);
        if (iConnectTimeout > 0)
          return iConnectTimeout;

      }
      catch (Exception ex) { WdsLog.DesktopSharing.ERROR(ex); }

      return DefaultConnectTimeout;
    }

    private int GetReverseConnectTimeoutSec()
    {
      try
      {
        int iConnectTimeout = WdsViewer.Conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get<int>("DesktopSharing.ReverseConnectTimeout", 0);
        if (iConnectTimeout > 0)
          return iConnectTimeout;
      }
      catch (Exception ex) { WdsLog.DesktopSharing.ERROR(ex); }

      return DefaultReverseConnectTimeout;
    }

    /// <summary>
    /// Reads DesktopSharing.ConnectMode. The result 0 means reverse connect only, and any positive
    /// value means a direct connect first; negative or unreadable settings also yield 0.
    /// </summary>
    private int GetConnectMode()
    {
      try
      {
        int mode = WdsViewer.Conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get<int>("DesktopSharing.ConnectMode", 0);
        if (mode > 0)
          return mode;
      }
      catch (Exception ex) { WdsLog.DesktopSharing.ERROR(ex); }
      return 0;
    }

    /// <summary>
    /// A result of 0 tells StartReverseConnectAsync to leave the viewer's PortId property
    /// unchanged.
    /// </summary>
    private int GetReverseConnectPort()
    {
      try
      {
        int port = WdsViewer.Conversation.Manager.Root.GetComponent<XPComponentConfiguration>().ClientTemplate.Get<int>("DesktopSharing.ReverseConnectPort", 0);
        if (port > 0)
          return port;
      }
      catch (Exception ex) { WdsLog.DesktopSharing.ERROR(ex); }

      return 0;
    }


    /// <summary>
    /// Set from outside this class; here CancelConnecting clears it, and ToString reports it.
    /// </summary>
    internal bool OpenRunning { get; set; }

    internal bool CloseRunning { get; set; }


    /// <summary>
    /// Both arguments are required; the machine starts in Unknown with empty connection strings and
    /// no wait in progress.
    /// </summary>
    internal WdsViewerStateMachine(XPWdsViewer a_wdsViewer, ATUri a_myUri)
    {
      if (a_wdsViewer == null)
        throw new ArgumentNullException(nameof(a_wdsViewer));

      if (a_myUri == null)
        throw new ArgumentNullException(nameof(a_myUri));

      WdsViewer = a_wdsViewer;
      MyUri = a_myUri;

      SharerConnectionString = string.Empty;
      ViewerReverseConnectString = string.Empty;

      OpenRunning = CloseRunning = false;

      ConnectCancellationToken = null;

      RdpViewerState = EnRdpViewerState.Unknown;
    }


    /// <summary>
    /// Multi-line text for logging, one field per line.
    /// </summary>
    public override string ToString()
    {
      return string.Format(@"WdsViewerStateMachine(" +
                            @"MyUri={0}" + "\n" +
                            @"OpenRunning={1}" + "\n" +
                            @"CloseRunning={2}" + "\n" +
                            @"RdpViewerState={3})",
                            MyUri, OpenRunning, CloseRunning, RdpViewerState);
    }


    /// <summary>
    /// Entry point for a connection attempt, also used for retries. An empty argument throws inside
    /// the try, so it is logged, cancels any wait and is rethrown like any other failure. The
    /// direct-connect loop never checks the connection itself. It ends only when a callback cancels
    /// the token, or when the timeout expires and the viewer is told to cancel.
    /// </summary>
    internal async Task StartConnectingAsync(string a_sharerConnectionString)
    {
      string myUriString = MyUri.ToString();
      try
      {
        if (string.IsNullOrEmpty(a_sharerConnectionString))
          throw new ArgumentNullException(nameof(a_sharerConnectionString));

        SharerConnectionString = a_sharerConnectionString;

        // Stops a wait left over from a previous attempt before the state is reset.
        if (ConnectCancellationToken != null)
        {
          WdsLog.DesktopSharing.TRACE("StartConnecting RdpViewer '{0}',  cancel ConnectTask 1", myUriString);
          ConnectCancellationToken.Cancel();
        }

        // neu setzen, falls es sich um einen Retry handelt
        RdpViewerState = EnRdpViewerState.Unknown;

        // Mode 0 skips Connect entirely and awaits the whole reverse-connect sequence before
        // returning.
        int iConnectMode = GetConnectMode();
        if (iConnectMode == 0)
        {
          WdsLog.DesktopSharing.TRACE("StartConnecting RdpViewer '{0}', DesktopSharing.ConnectMode={1} (reverse connect only) -> do not connect to '{2}' ",
                                       myUriString, iConnectMode, SharerConnectionString);

          await StartReverseConnectAsync().ContinueWithThreadPool();

          return;
        }

        WdsLog.DesktopSharing.TRACE("StartConnecting RdpViewer '{0}', DesktopSharing.ConnectMode={1} (connect and reverse connect) -> connect to '{2}'",
                                     myUriString, iConnectMode, SharerConnectionString);

        // Verbindung anfordern
        // ---------------------------------------------------
        WdsViewer.RdpViewer.Connect(SharerConnectionString, myUriString, ConnectPwdTmp);

        // auf Connected warten ...
        // ---------------------------------------------------
        int timeoutSec = GetConnectTimeoutSec();
        ConnectCancellationToken = new CancellationTokenSource();

        WdsLog.DesktopSharing.TRACE("StartConnecting RdpViewer '{0}' -> waiting {1} sec. for IsConnected", myUriString, timeoutSec);

        if (ConnectCancellationToken.IsCancellationRequested)
        {
          WdsLog.DesktopSharing.TRACE(() => "StartConnecting RdpViewer '" + myUriString + "'. IsCancellationRequested 1");
          return;
        }

        // With a 35-second timeout this sleeps up to 35 times for one second each. Any
        // cancellation from OnConnectionEstablished, OnConnectionFailed (through
        // StartReverseConnectAsync) or CancelConnecting makes it return without an error.
        for (int second = 0; second < timeoutSec; second++)
        {
          await Task.Delay(1000).ContinueWithThreadPool();

          if (ConnectCancellationToken.IsCancellationRequested)
          {
            WdsLog.DesktopSharing.TRACE(() => "StartConnecting RdpViewer '" + myUriString + "'. IsCancellationRequested 2");
            return;
          }
        }

        WdsLog.DesktopSharing.TRACE("StartConnecting RdpViewer '{0}'. Timeout {1} sec. expired", myUriString, timeoutSec);
        // Reached only when no callback cancelled the wait within the timeout.
        WdsViewer.CancelConnecting(ResX.Ids_Wds_ViewerCannotConnect);
      }
      catch (Exception ex)
      {
        // Cancelling here stops the wait, and the rethrow lets the caller see the failure.
        WdsLog.DesktopSharing.ERROR("StartConnecting RdpViewer '{0}'. Cannot connect -> end. Exception: {1}", myUriString, ex);
        if (ConnectCancellationToken != null)
        {
          WdsLog.DesktopSharing.TRACE("StartConnecting RdpViewer '{0}',  cancel ConnectTask 2", myUriString);
          ConnectCancellationToken.Cancel();
        }
        throw;
      }
    }

    /// <summary>
    /// Marks the attempt as canceled and stops any running wait; errors are logged, not thrown, so
    /// it is usable from cleanup paths.
    /// </summary>
    internal void CancelConnecting()
    {
      string myUriString = MyUri.ToString();
      try
      {
        RdpViewerState = EnRdpViewerState.Canceled;
        OpenRunning = false;

        if (ConnectCancellationToken != null)
        {
          WdsLog.DesktopSharing.TRACE("CancelConnecting RdpViewer '{0}',  cancel ConnectTask", myUriString);
          ConnectCancellationToken.Cancel();
        }

        WdsLog.DesktopSharing.TRACE("CancelConnecting RdpViewer '{0}' -> end", myUriString);
      }
      catch (Exception ex)
      {
        WdsLog.DesktopSharing.ERROR("CancelConnecting RdpViewer '{0}', Exception: {1}", myUriString, ex);
      }
    }

    /// <summary>
    /// Sets Connected before cancelling, so a reverse-connect poll that checks state sees success.
    /// ConfirmConnecting is then called on the viewer. The method is reached from outside and also
    /// from IsAttendeeConnected hits inside this class.
    /// </summary>
    internal void OnConnectionEstablished()
    {
      string myUriString = MyUri.ToString();
      try
      {
        RdpViewerState = EnRdpViewerState.Connected;


        if (ConnectCancellationToken != null)
        {
          WdsLog.DesktopSharing.TRACE("OnConnectionEstablished RdpViewer '{0}', cancel ConnectTask", myUriString);
          ConnectCancellationToken.Cancel();
        }

        WdsViewer.ConfirmConnecting();

        WdsLog.DesktopSharing.TRACE("OnConnectionEstablished RdpViewer '{0}' -> end", myUriString);
      }
      catch (Exception ex)
      {
        WdsLog.DesktopSharing.ERROR("OnConnectionEstablished RdpViewer '{0}'. Exception: {1}", myUriString, ex);
      }
    }

    /// <summary>
    /// Starts the reverse connect without awaiting it and hands the task to ATCSServices.Forget, so
    /// this handler returns at once.
    /// </summary>
    internal void OnConnectionFailed()
    {
      string myUriString = MyUri.ToString();
      try
      {
        WdsLog.DesktopSharing.WARNING("OnConnectionFailed RdpViewer '{0}' -> try ReverseConnect", myUriString);

        ATCSServices.Forget(StartReverseConnectAsync());
      }
      catch (Exception ex)
      {
        WdsLog.DesktopSharing.ERROR("OnConnectionFailed RdpViewer '{0}'. Exception: {1}", myUriString, ex);
      }
    }

    /// <summary>
    /// Fallback path, reached from mode 0 or from OnConnectionFailed. Failures in the listener, the
    /// invitation or the wait are caught at the end and turned into a viewer-side CancelConnecting,
    /// never into an exception for the caller.
    /// </summary>
    private async Task StartReverseConnectAsync()
    {
      string myUriString = MyUri.ToString();
      try
      {
        // Ends a still-running direct-connect loop so that it does not later report its own
        // timeout.
        if (ConnectCancellationToken != null)
        {
          WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}', cancel ConnectTask", myUriString);
          ConnectCancellationToken.Cancel();
        }
      }
      catch (Exception ex)
      {
        WdsLog.DesktopSharing.WARNING("StartReverseConnectAsync RdpViewer '{0}'. Cannot cancel ConnectTask. Exception: {1}", myUriString, ex);
      }

      // If the direct attempt already produced this viewer's attendee, it is treated as
      // established and no listener is started.
      if (IsAttendeeConnected())
      {
        WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}', attendee is connected -> end", myUriString);
        OnConnectionEstablished();
        return;
      }
 
      try
      {
        WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}' not connected -> start reverse connect", myUriString);
        int iReverseConnectPort = GetReverseConnectPort();
        // ---------------------------------------------------
        if (iReverseConnectPort > 0)
        {
          try
          {
            WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}' -> set reverse connect port = {1}", myUriString, iReverseConnectPort);
            // Failure to set the port is logged, and the listener is still started with whatever
            // port the viewer already has.
            WdsViewer.RdpViewer.Properties.set_Property("PortId", iReverseConnectPort);
          }
          catch (Exception ex)
          {
            WdsLog.DesktopSharing.ERROR("StartReverseConnectAsync RdpViewer '{0}': Cannot set property 'PortId'. Exception: {1}", myUriString, ex);
          }
        }
        // ---------------------------------------------------

        WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}' -> start reverse connect listener", myUriString);
        // An empty result is turned into an exception so the catch below aborts the attempt.
        ViewerReverseConnectString = WdsViewer.RdpViewer.StartReverseConnectListener(SharerConnectionString, myUriString, ConnectPwdTmp);
        if (string.IsNullOrEmpty(ViewerReverseConnectString))
          throw new Exception("StartReverseConnectListener failed. ViewerReverseConnectString is null or empty");

        WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}' -> send reverse connect invitation to sharer", myUriString);
        var invitation = XPDesktopSharingInvitation.CreateReverseConnectInvitation(MyUri, ViewerReverseConnectString);
        await WdsViewer.SendReverseConnectInvitationAsync(invitation, SharerConnectionString).ContinueWithThreadPool();

        int timeoutSec = GetReverseConnectTimeoutSec();

        // Replaces the source cancelled above, so later callbacks stop this poll instead of the
        // finished direct-connect wait.
        ConnectCancellationToken = new CancellationTokenSource();

        // Every second the poll checks for cancellation before and after sleeping, then calls
        // IsReverseConnected(false). After timeoutSec rounds a final IsReverseConnected(true)
        // cancels the viewer if nothing matched. Exceptions stay inside the task and are only
        // logged.
        Task pollTask = Task.Run(async () =>
        {
          try
          {
            WdsLog.DesktopSharing.TRACE(() => string.Format("StartReverseConnectAsync RdpViewer '{0}' -> waiting {1} sec. for IsReverseConnected", myUriString, timeoutSec));

            for (int second = 0; second < timeoutSec; second++)
            {
              if (ConnectCancellationToken.IsCancellationRequested)
              {
                WdsLog.DesktopSharing.TRACE(() => "StartReverseConnectAsync RdpViewer '" + myUriString + "'. IsCancellationRequested 1");
                return;
              }

              await Task.Delay(1000).ContinueWithThreadPool();

              if (ConnectCancellationToken.IsCancellationRequested)
              {
                WdsLog.DesktopSharing.TRACE(() => "StartReverseConnectAsync RdpViewer '" + myUriString + "'. IsCancellationRequested 2");
                return;
              }

              if (IsReverseConnected(false))
                return;
            }

            WdsLog.DesktopSharing.TRACE("StartReverseConnectAsync RdpViewer '{0}'. Timeout {1} sec. expired", myUriString, timeoutSec);
            IsReverseConnected(true);
          }
          catch (Exception ex)
          {
            WdsLog.DesktopSharing.WARNING($"StartReverseConnectAsync RdpViewer '{myUriString}'. Polling task exception: {ex}");
          }

        });

        // warten auf ein Ende aller Task - aber ein Ende von StartReverseConnectAsync
        if (await TimedOutAsync(pollTask, (timeoutSec + /*Sicherheit*/1) * 1000))
        {
          // The outer limit is one second longer than the poll, for example 36000 ms for a
          // 35-second timeout. It fires only if the poll itself overran, and the token is
          // cancelled so that a late poll returns.
          WdsLog.DesktopSharing.WARNING("StartReverseConnectAsync RdpViewer '{0}'. Timeout {1} sec. expired -> kill polling task", myUriString, timeoutSec + 1);

          if (ConnectCancellationToken != null)
            ConnectCancellationToken.Cancel();

          WdsViewer.CancelConnecting(ResX.Ids_Wds_ViewerCannotConnect);
          WdsLog.DesktopSharing.WARNING("StartReverseConnectAsync RdpViewer '{0}' aborted -> end", myUriString);
        }
      }
      catch (Exception ex)
      {
        WdsLog.DesktopSharing.ERROR("StartReverseConnectAsync RdpViewer '{0}'. Cannot reverse connect -> abort. Exception: {1}", myUriString, ex);
        if (ConnectCancellationToken != null)
          ConnectCancellationToken.Cancel();
        WdsViewer.CancelConnecting(ResX.Ids_Wds_ViewerCannotConnect);
        WdsLog.DesktopSharing.ERROR("StartReverseConnectAsync RdpViewer '{0}' aborted -> end", myUriString);
      }
    }

    /// <summary>
    /// Races the task against a delay. It returns false when the task finishes first, whether it
    /// succeeded, faulted or was cancelled, and then cancels the delay. It returns true otherwise.
    /// The task itself is not stopped.
    /// </summary>
    public static async Task<bool> TimedOutAsync(Task a_task, int a_timeoutMilliseconds)
    {
      var cts = new CancellationTokenSource();
      if (a_task == await Task.WhenAny(a_task, Task.Delay(a_timeoutMilliseconds, cts.Token)))
      {
        cts.Cancel();
        return false;
      }
      else
      {
        return true;
      }
    }

    /// <summary>
    /// Looks for an attendee whose RemoteName equals this viewer's URI string, the name passed to
    /// Connect and StartReverseConnectListener, and whose lowest flag bit is set. A null list, no
    /// match or an exception (logged) all return false.
    /// </summary>
    private bool IsAttendeeConnected()
    {
      string myUriString = MyUri.ToString();
      try
      {
        WdsLog.DesktopSharing.TRACE("IsAttendeeConnected RdpViewer '{0}'. Begin", myUriString);

        IRDPSRAPIAttendeeManager attendees = WdsViewer.RdpViewer.Attendees;
        if (attendees == null)
        {
          WdsLog.DesktopSharing.TRACE("IsAttendeeConnected RdpViewer '{0}'. No attendees found. End", myUriString);
          return false;
        }

        foreach (var obj in attendees)
        {
          if (obj is IRDPSRAPIAttendee attendee)
          {
            if ((attendee.Flags & 1) != 0 && attendee.RemoteName == myUriString)
            {
              WdsLog.DesktopSharing.TRACE("IsAttendeeConnected RdpViewer '{0}'. Attendee {1} is connected. End", myUriString, XPWdsSharer.GetAttendeeLogText(attendee));
              return true;
            }
          }
        }
      }
      catch (Exception ex)
      {
        WdsLog.DesktopSharing.WARNING("IsAttendeeConnected RdpViewer '{0}'. Exception: {1}", myUriString, ex);
      }

      WdsLog.DesktopSharing.TRACE("IsAttendeeConnected RdpViewer '{0}'. No attendee connected. End", myUriString);
      return false;
    }

    /// <summary>
    /// Success is Connected state or a matching attendee; the attendee case also runs
    /// OnConnectionEstablished. The flag, set only on the final poll, turns a miss into a
    /// viewer-side CancelConnecting.
    /// </summary>
    private bool IsReverseConnected(bool a_bCancelConnecting)
    {
      string myUriString = MyUri.ToString();

      // Covers a connect event that already ran OnConnectionEstablished while the poll was
      // sleeping.
      if (RdpViewerState == EnRdpViewerState.Connected)
      {
        // onConnect kam bereits
        WdsLog.DesktopSharing.TRACE("IsReverseConnected RdpViewer '{0}' connected -> end", myUriString);
        return true;
      }

      if (IsAttendeeConnected())
      {
        WdsLog.DesktopSharing.TRACE("IsReverseConnected RdpViewer '{0}', attendee is connected -> end", myUriString);
        OnConnectionEstablished();
        return true;
      }

      if (a_bCancelConnecting)
      {
        WdsViewer.CancelConnecting(ResX.Ids_Wds_ViewerCannotConnect);
        WdsLog.DesktopSharing.WARNING("IsReverseConnected RdpViewer '{0}' aborted -> end", myUriString);
      }

      return false;
    }
  }
}
