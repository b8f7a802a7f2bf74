/*
 * Manages one softphone call over an IceLink connection: it builds and applies SDP offers and
 * answers, feeds later remote SDP and trickled candidates, and turns connection state changes into
 * base call states. Incoming calls can be prepared early, and the answer either applied at once or
 * handed back with an acknowledge callback. The call's SDP steps are serialized by one async lock.
 * While the call is connected, a self-rescheduling loop polls connection stats and publishes
 * median-filtered QoS snapshots. The same loop can start a configured external command when
 * received packets stall or audio falls behind. Mute and video toggles change stream directions
 * and renegotiate through a fresh local offer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using VALMEBEX.IceLink;
using sdp = VALMEBEX.IceLink.Sdp;

namespace CALBEREL.Atlas.Telephony.Softphone.IceLinkV3
{
  public partial class FMCall : ATTSoftphoneCallBase<SoftphoneIceLink>
  {
    /// <summary>
    /// Set to Incoming by both incoming init paths and to Outbound by InitOutgoingAsync; the state
    /// handler reads it to decide whether the DelayStart microphone gate applies to Connected.
    /// </summary>
    private FMCallType m_callType = FMCallType.Undefined;

    /// <summary>
    /// Comes from the constructor argument when given, otherwise from configuration; fixed after
    /// construction.
    /// </summary>
    private readonly int m_streamEncryptionPolicy = 0;

    private VALMEBEX.IceLink.Connection m_baseCall = null;
    private VALMEBEX.IceLink.RemoteMedia m_remoteMedia = null;
    /// <summary>
    /// Pairs the local media with a start task that may still be unstarted (Created).
    /// AnswerCallPending and InitIncomingAsync start it in that state, and BaseCall_OnStateChange
    /// checks whether it has run to completion.
    /// </summary>
    private Tuple<VALMEBEX.IceLink.LocalMedia, Task> m_localMedia;
    /// <summary>
    /// When m_rtpTraceEnabled is set, both frame handlers log every frame until this time has
    /// passed, then clear the flag themselves.
    /// </summary>
    private DateTime m_rtpTraceEnd = DateTime.Now;
    private bool m_rtpTraceEnabled = false;
    private ATTSoftphoneClientVideoModel m_videoModel;
    private ATPropertyObserver m_videoModelObserver;
    /// <summary>
    /// Lets the first-frame diagnostic be emitted only once per call.
    /// </summary>
    private bool m_firstAudioFrameReceived = false;
    /// <summary>
    /// Stays null unless the test-call entry found for this call id has a true second item.
    /// </summary>
    internal readonly bool? EnableStreamDump = null;
    internal readonly bool IsTestCall = false;

    /// <summary>
    /// Stats from the previous QoS tick, used to compute time differences and counter deltas on the
    /// next tick.
    /// </summary>
    private VALMEBEX.IceLink.ConnectionStats m_previousStats;
    /// <summary>
    /// History for the median filter, newest at index 0. Its length is QoSSnapshotMedianFilterCount
    /// minus one, clamped at zero.
    /// </summary>
    private readonly ATTQoSSnapshot[] m_previousQoS;
    private Tuple<long, long, long, long, long, long, int> m_previousStatsSource;
    private Tuple<long, long> m_previousStatsSink;
    private Tuple<long, long, int, int, int> m_previousStatsSinkBuffer;
    /// <summary>
    /// Number of valid stats samples so far. Non-zero means the BEGIN marker was logged, so
    /// stopping the QoS loop logs END and raises a final empty snapshot.
    /// </summary>
    private long m_cntStats;
    /// <summary>
    /// Last seen total of received RTP packets for gap detection; zero means none recorded yet.
    /// </summary>
    private long m_receiverGapDetectionPacketsReceived;
    /// <summary>
    /// Commands already run for the current packet stall; reset whenever the packet count grows.
    /// </summary>
    private int m_receiverGapDetectionPacketsReceivedCommandCount;
    /// <summary>
    /// Commands already run for audio gaps; never reset, so that command runs at most once per
    /// call.
    /// </summary>
    private int m_receiverGapDetectionAudioCommandCount;
    /// <summary>
    /// UTC time at which the received-packet count last grew.
    /// </summary>
    private DateTime m_receiverGapDetectionPacketsReceivedTime = DateTime.MinValue;

    public FMCall(SoftphoneIceLink a_root, ATGuid a_callId, int? a_streamEncryptionPolicy = null) : base(a_root, a_callId)
    {
      ConfigInternal.AutoUpdate(true);
      HarmonyIceLinkPatch.Patch(ConfigInternal.EnableIceLinkPatch, Log);
      Log.TRACE($"{this}: Created");
      // A test-call entry marks this call as a test call, which also keeps the QoS loop running
      // without snapshots or debug logging.
      var testCall = Root.FindTestCall(a_callId);
      if (testCall != null)
      {
        IsTestCall = true;
        if (testCall.Item2)
        {
          EnableStreamDump = true;
        }
      }
      m_streamEncryptionPolicy = a_streamEncryptionPolicy ?? ConfigInternal.StreamEncryptionPolicy;
      // Example: a filter count of 5 keeps 4 earlier snapshots. A count of 1 or less gives an
      // empty array, and StartQoSTrace then stores no history.
      var cntSnapshot = ConfigInternal.QoSSnapshotMedianFilterCount - 1;
      if (cntSnapshot < 0)
      {
        cntSnapshot = 0;
      }
      m_previousQoS = new ATTQoSSnapshot[cntSnapshot];
    }

    /// <summary>
    /// Task.Start throws on a task that was already started, so the local media task is started
    /// only while its status is still Created. Any error is logged and not rethrown.
    /// </summary>
    protected override void AnswerCallPending()
    {
      try
      {
        if ((m_localMedia?.Item2.Status).HasValue && m_localMedia?.Item2.Status == TaskStatus.Created)
        {
          m_localMedia?.Item2.Start();
          AddDiagnosticMesssage("LocalMedia: starting from AnswerCallPending");
        }
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
    }

    /// <summary>
    /// Only a frame with a non-empty data buffer counts, so null or empty buffers don't consume the
    /// one-time diagnostic.
    /// </summary>
    private void AudioStream_OnReceiveFrame(VALMEBEX.IceLink.AudioFrame p)
    {
      if (!m_firstAudioFrameReceived)
      {
        if (((p.Buffer)?.DataBuffer?.Length ?? 0) > 0)
        {
          m_firstAudioFrameReceived = true;
          AddDiagnosticMesssage("AudioStream: First audioframe received", false, null, true);
        }
      }
    }
    /// <summary>
    /// Formatting is deferred in a lambda, so no string is built when trace logging is off.
    /// </summary>
    private void AudioStream_OnProcessedFrame(VALMEBEX.IceLink.AudioFrame p)
    {
      if (m_rtpTraceEnabled)
      {
        Log.TRACE(() => $"FMCall({this.Id}): RtpSequenceNumber={p.RtpSequenceNumber}, RtpTimestamp={p.RtpTimestamp}, Synchronized={p.Synchronized}");
        if (m_rtpTraceEnd < DateTime.Now)
        {
          m_rtpTraceEnabled = false;
        }
      }
    }
    private void AudioStream_OnRaiseFrame(VALMEBEX.IceLink.AudioFrame p)
    {
      if (m_rtpTraceEnabled)
      {
        Log.TRACE(() => $"FMCall({this.Id}): RtpSequenceNumber={p.RtpSequenceNumber}, RtpTimestamp={p.RtpTimestamp}, Synchronized={p.Synchronized}");
        if (m_rtpTraceEnd < DateTime.Now)
        {
          m_rtpTraceEnabled = false;
        }
      }
    }

    /// <summary>
    /// Returns null when there is no enabled local video model or the remote side has no video, and
    /// also when any step throws. Otherwise it watches the model so toggling either flag calls
    /// UpdateVideoStreamAsync with mute = not local and deaf = not remote. It then selects the
    /// first video source input, picks the stream direction, opens the model and passes both views
    /// to it.
    /// </summary>
    private async Task<VideoStream> InitVideoStreamAsync(bool a_remoteStreamEnabled)
    {
      var localMedia = m_localMedia?.Item1;
      var videoModel = localMedia.FM()?.VideoModel;
      if (!(videoModel?.IsEnabled == true) || !a_remoteStreamEnabled)
      {
        return null;
      }
      try
      {
        m_videoModel = videoModel;
        m_videoModelObserver = ATPropertyObserver.Create();
        m_videoModelObserver.RegisterHandler<ATTSoftphoneClientVideoModel>(ATTSoftphoneClientVideoModel.IsLocalStreamEnabledProperty, (s, c) => this.UpdateVideoStreamAsync(!s.IsLocalStreamEnabled, !s.IsRemoteStreamEnabled).Forget());
        m_videoModelObserver.RegisterHandler<ATTSoftphoneClientVideoModel>(ATTSoftphoneClientVideoModel.IsRemoteStreamEnabledProperty, (s, c) => this.UpdateVideoStreamAsync(!s.IsLocalStreamEnabled, !s.IsRemoteStreamEnabled).Forget());
        m_videoModelObserver.AddSource(videoModel);
        var remoteMedia = RemoteMedia;
        var videoStream = new VALMEBEX.IceLink.VideoStream(localMedia, remoteMedia)
        {
          LocalDirection = VALMEBEX.IceLink.StreamDirection.Inactive
        };
        var sources = await localMedia.GetVideoSourceInputs().ToTask().ContinueWithThreadPool();
        if (sources?.Length > 0)
        {
          await localMedia.ChangeVideoSourceInput(sources[0]).ToTask().ContinueWithThreadPool();
        }
        // Both enabled gives SendReceive, remote only gives ReceiveOnly, and local only gives
        // SendOnly.
        if (videoModel.IsLocalStreamEnabled && videoModel.IsRemoteStreamEnabled)
        {
          videoStream.LocalDirection = VALMEBEX.IceLink.StreamDirection.SendReceive;
        }
        else if (videoModel.IsRemoteStreamEnabled)
        {
          videoStream.LocalDirection = VALMEBEX.IceLink.StreamDirection.ReceiveOnly;
          // Receive-only also marks the local video muted, in the same way UpdateVideoStreamAsync
          // does for ReceiveOnly.
          localMedia.VideoMuted = true;
        }
        else if (videoModel.IsLocalStreamEnabled)
        {
          videoStream.LocalDirection = VALMEBEX.IceLink.StreamDirection.SendOnly;
        }
        await videoModel.OpenAsync().ContinueWithThreadPool();
        videoModel.SetCustomViewData(ATTSoftphoneClientVideoModel.CustomViewData.IceLink_SetLocalView, localMedia.FM()?.View);
        videoModel.SetCustomViewData(ATTSoftphoneClientVideoModel.CustomViewData.IceLink_SetRemoteView, (remoteMedia?.Id, remoteMedia.FM()?.View));
        return videoStream;
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
      return null;
    }

    public FMCallType CallType
    {
      get
      {
        return m_callType;
      }
    }

    /// <summary>
    /// Throws InvalidOperationException until the connection is assigned. Code that may run earlier
    /// or later, such as ToString, Dispose and the update methods, reads m_baseCall directly
    /// instead.
    /// </summary>
    private VALMEBEX.IceLink.Connection BaseCall => m_baseCall ?? throw new System.InvalidOperationException("Call not initialized");

    internal VALMEBEX.IceLink.RemoteMedia RemoteMedia => m_remoteMedia;

    private void BaseCall_OnSignallingStateChange(VALMEBEX.IceLink.Connection p)
    {
      Log.TRACE(this);
    }
    /// <summary>
    /// Does nothing and returns null when an ICE server is configured; otherwise it defers to the
    /// shared candidate cache. The caller ignores the result.
    /// </summary>
    private VALMEBEX.IceLink.CandidateStats SetActiveLocalCandidate(VALMEBEX.IceLink.Connection p)
    {
      if (BaseCall.IceServer != null)
      { 
        return null;
      }
      return LocalCandidateCache.Instance.SetActiveLocalCandidate(p);
    }
    /// <summary>
    /// Each stage sits in its own try block with exceptions swallowed, so a failure in the state
    /// mapping doesn't stop media cleanup or the Connected actions.
    /// </summary>
    private void BaseCall_OnStateChange(VALMEBEX.IceLink.Connection p)
    {
      Log.TRACE(this);
      try
      {
        // States missing from m_convertState, such as Connecting, Closing and Failing, leave the
        // call state unchanged.
        if (m_convertState.TryGetValue(p.State, out var state))
        {
          if (state == ATTSoftphoneCallBase.CallState.Connected)
          {
            // In both early returns the whole handler exits, so the ConnectionState diagnostic,
            // the QoS loop and the stream update are all skipped for this Connected event.
            if ((ConfigInternal.TestFlags & (int)TestFlags.MockRTPAudioStream) != 0)
            { 
              return;
            }
            if (m_callType == FMCallType.Incoming)
            {
              if ((ConfigInternal.FMAudioFlags & (int)FMAudioFlags.DelayStart) != 0)
              {
                // For incoming calls with DelayStart, Connected is not reported until the local
                // media task has completed; an unstarted or still running microphone start keeps
                // the call out of Connected.
                if (!(m_localMedia?.Item2?.Status == TaskStatus.RanToCompletion))
                {
                  AddDiagnosticMesssage($"ConnectionState {p.State} (setConnected skipped, MIC not ready)", false, null, true);
                  return;
                }
              }
            }
          }
          // Runs before the switch below, so StartQoSTrace's first tick already sees the Connected
          // call state.
          SetState(state);
        }
      }
      catch
      { }
      AddDiagnosticMesssage($"ConnectionState {p.State}", false, null, p.State == VALMEBEX.IceLink.ConnectionState.Connected);
      try
      {
        // Closing then Closed both match this set, so Destroy can be called more than once on one
        // teardown; any exception is swallowed.
        if (m_destroyMediaStates.Contains(p.State))
        {
          RemoteMedia.Destroy();
        }
      }
      catch
      { }
      try
      {
        switch (p.State)
        {
          // On Connected it starts the QoS polling loop, records the active local candidate and
          // reapplies the mute and video directions without waiting for them.
          case VALMEBEX.IceLink.ConnectionState.Connected:
            StartQoSTrace();
            SetActiveLocalCandidate(p);
            TryUpdateStreamsAsync().Forget();
            break;
          case VALMEBEX.IceLink.ConnectionState.Closed:
            TriggerCallIdle();
            break;
          case VALMEBEX.IceLink.ConnectionState.Connecting:
          default:
            break;
        }
      }
      catch
      { }
    }

    /// <summary>
    /// IceLink connection states that map to a base call state; only these four change the call
    /// state.
    /// </summary>
    private static readonly IReadOnlyDictionary<VALMEBEX.IceLink.ConnectionState, ATTSoftphoneCallBase.CallState> m_convertState = new Dictionary<VALMEBEX.IceLink.ConnectionState, ATTSoftphoneCallBase.CallState>()
    {
      { VALMEBEX.IceLink.ConnectionState.New, ATTSoftphoneCallBase.CallState.New },
      { VALMEBEX.IceLink.ConnectionState.Closed, ATTSoftphoneCallBase.CallState.Idle },
      { VALMEBEX.IceLink.ConnectionState.Connected, ATTSoftphoneCallBase.CallState.Connected },
      { VALMEBEX.IceLink.ConnectionState.Failed, ATTSoftphoneCallBase.CallState.Failed }
    };

    /// <summary>
    /// Connection states on which the remote media is destroyed.
    /// </summary>
    private static readonly HashSet<VALMEBEX.IceLink.ConnectionState> m_destroyMediaStates = new HashSet<VALMEBEX.IceLink.ConnectionState>()
    {
      VALMEBEX.IceLink.ConnectionState.Closing,
      VALMEBEX.IceLink.ConnectionState.Closed,
      VALMEBEX.IceLink.ConnectionState.Failing,
      VALMEBEX.IceLink.ConnectionState.Failed
    };

    private void BaseCall_OnGatheringStateChange(VALMEBEX.IceLink.Connection p)
    {
      AddDiagnosticMesssage($"GatheringState {p.GatheringState}");
    }
    private void BaseCall_OnRemoteCandidate(VALMEBEX.IceLink.Connection p1, VALMEBEX.IceLink.Candidate p2)
    {
    }
    private async void BaseCall_OnLocalCandidate(VALMEBEX.IceLink.Connection p1, VALMEBEX.IceLink.Candidate p2)
    {
      try
      {
        await Task.Delay(10000).ContinueWithThreadPool();
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
    }
    private void BaseCall_OnLocalDescription(VALMEBEX.IceLink.Connection p1, VALMEBEX.IceLink.SessionDescription p2)
    {
    }

    /// <summary>
    /// Runs the base dispose first. It then unhooks every connection event so late callbacks don't
    /// reach this object, closes the connection if needed, destroys the remote media and stops the
    /// local media through the root without waiting. The SDP lock and the video observer are
    /// disposed even when a_disposing is false.
    /// </summary>
    protected override void Dispose(bool a_disposing)
    {
      base.Dispose(a_disposing);
      if (a_disposing)
      {
        var basecall = m_baseCall;
        if (basecall != null)
        {
          basecall.OnLocalDescription -= BaseCall_OnLocalDescription;
          basecall.OnLocalCandidate -= BaseCall_OnLocalCandidate;
          basecall.OnRemoteCandidate -= BaseCall_OnRemoteCandidate;
          basecall.OnStateChange -= BaseCall_OnStateChange;
          basecall.OnSignallingStateChange -= BaseCall_OnSignallingStateChange;
          basecall.OnGatheringStateChange -= BaseCall_OnGatheringStateChange;
          try
          {
            if (basecall.State != VALMEBEX.IceLink.ConnectionState.Closed)
            {
              basecall.Close();
            }
          }
          catch
          {
          }
        }
        try
        {
          RemoteMedia?.Destroy();
        }
        catch
        { }
        // Takes the current local media and clears the field in one exchange, and stops it only
        // when it was set.
        var lcal = Interlocked.CompareExchange(ref m_localMedia, null, m_localMedia);
        if (lcal != null)
        {
          Root.StopLocalMediaAsync(false, lcal.Item1).Forget();
        }
        Log.TRACE($"{this}: Disposed");
      }
      CALBEREL.Atlas.ATCSServices.SafeDispose(m_lockReceiveSDP, a_disposing);
      CALBEREL.Atlas.ATCSServices.SafeDispose(m_videoModelObserver, a_disposing);
    }

    /// <summary>
    /// OfferAnswerReceived is a one-way latch: it can only go from false to true, and attempts to
    /// reset it are logged and ignored. ReceiveSDPAsync uses it to tell an initial answer from a
    /// later candidate update.
    /// </summary>
    private bool m_offerAnswerReceived = false;
    public bool OfferAnswerReceived
    {
      get
      {
        return m_offerAnswerReceived;
      }
      set
      {
        if (m_offerAnswerReceived == value)
        {
          return;
        }
        if (!value)
        {
          Log.WARNING($"{this}: OfferAnswerReceived change from true to false ignored");
          return;
        }
        m_offerAnswerReceived = value;
        Log.TRACE(this);
      }
    }

    /// <summary>
    /// With an ICE server configured or reordering disabled, it only strips local candidates, and
    /// only when the test setting asks for it. Otherwise the shared cache reorders the candidates
    /// in the description. Callers ignore the return value.
    /// </summary>
    private bool ReorderLocalCandidates(VALMEBEX.IceLink.SessionDescription a_sd)
    {
      if ((BaseCall.IceServer != null) || !ConfigInternal.EnableReorderLocalCandidates)
      {
        return ConfigInternal.TestFMRemoveLocalIceCandidates && LocalCandidateCache.Instance.RemoveLocalCandidates(a_sd.SdpMessage);
      }
      return LocalCandidateCache.Instance.ReorderLocalCandidates(a_sd, Log);
    }

    /// <summary>
    /// Initializes the incoming media exchange but waits untill the remote sdp is received.
    /// </summary>
    public override async Task EarlyInitIncomingAsync(string a_sdp)
    {
      m_callType = FMCallType.Incoming;
      AddDiagnosticMesssage("EarlyInitIncomingAsync: enter");
      // Parse errors are logged and rethrown before the lock is taken, so a bad SDP never blocks
      // other SDP work.
      sdp.Message sdpMessage;
      try
      {
        sdpMessage = VALMEBEX.IceLink.Sdp.Message.Parse(a_sdp);
        FMExtensions.AddMediaStreamIds(sdpMessage);
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
        throw;
      }
      var sw = Stopwatch.StartNew();
      // Holding the lock makes InitIncomingAsync and ReceiveSDPAsync wait until the early answer
      // has been created.
      using (await m_lockReceiveSDP.LockAsync().ContinueWithThreadPool())
      {
        AddDiagnosticMesssage("EarlyInitIncomingAsync: entered lock");
        // Passes false where the other init paths pass true. InitIncomingAsync later starts the
        // local media task if it is still in the Created state.
        await InitAsync(false, FMExtensions.HasVideo(sdpMessage)).ContinueWithThreadPool();
        // The base implementation is waited on synchronously inside the lock.
        base.EarlyInitIncomingAsync(a_sdp).Wait();
        AddDiagnosticMesssage($"EarlyInitIncomingAsync: initialized, trickleIce={BaseCall.TrickleIcePolicy}");
        try
        {
          await BaseCall.SetRemoteDescriptionWithIceRole(new VALMEBEX.IceLink.SessionDescription() { Type = VALMEBEX.IceLink.SessionDescriptionType.Offer, SdpMessage = sdpMessage }).ContinueWithThreadPool();
          AddDiagnosticMesssage("EarlyInitIncomingAsync: SetRemoteDescription done");
          var response = await BaseCall.CreateAnswer().ToTask().ContinueWithThreadPool();
          AddDiagnosticMesssage("EarlyInitIncomingAsync: CreateAnswer done");
          // The stored answer marks early init as done. InitIncomingAsync reuses it instead of
          // setting the remote description again, and the local description is still applied
          // there.
          m_earlyIncomingLocalSDP = response;
          AddDiagnosticMesssage("EarlyInitIncomingAsync: exit");
          Log.TRACE(() => $"{this}: duration={sw.ElapsedMilliseconds}ms");
        }
        catch (Exception ex)
        {
          Log.ERROR($"{this}: {ex}");
          throw;
        }
      }
    }

    private readonly CALBEREL.Atlas.TPL.ATAsyncLock m_lockReceiveSDP = new CALBEREL.Atlas.TPL.ATAsyncLock();

    private VALMEBEX.IceLink.SessionDescription m_earlyIncomingLocalSDP = null;

    /// <summary>
    /// Returns the answer SDP and an optional acknowledge callback. If IncomingICEAsync is off, the
    /// answer is applied here and the callback is null. If it is on, the returned SDP is the
    /// not-yet-applied answer, and the caller later invokes the callback, which applies it after
    /// IncomingICEDelay.
    /// </summary>
    public override async Task<(string, Func<Exception, Task>)> InitIncomingAsync(string a_sdp)
    {
      m_callType = FMCallType.Incoming;
      AddDiagnosticMesssage("InitIncomingAsync: enter");
      sdp.Message sdpMessage;
      try
      {
        sdpMessage = VALMEBEX.IceLink.Sdp.Message.Parse(a_sdp);
        FMExtensions.AddMediaStreamIds(sdpMessage);
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
        throw;
      }
      var sw = Stopwatch.StartNew();
      using (await m_lockReceiveSDP.LockAsync().ContinueWithThreadPool())
      {
        AddDiagnosticMesssage("InitIncomingAsync: entered lock");
        // A stored early answer means EarlyInitIncomingAsync already set the remote description
        // and created the answer, so only the local media start remains.
        bool earlyInit = m_earlyIncomingLocalSDP != null;
        if (!earlyInit)
        {
          await InitAsync(true, FMExtensions.HasVideo(sdpMessage)).ContinueWithThreadPool();
        }
        else
        {
          try
          {
            if (m_localMedia.Item2.Status == TaskStatus.Created)
            {
              m_localMedia?.Item2.Start();
            }
            // With neither AsyncMicReady nor DelayStart set, the method waits here for the
            // microphone to start. Otherwise it goes on, and a Connected event may later be held
            // back as seen in BaseCall_OnStateChange.
            if ((ConfigInternal.FMAudioFlags & ((int)FMAudioFlags.AsyncMicReady | (int)FMAudioFlags.DelayStart)) == 0)
            {
              await m_localMedia.Item2.ContinueWithThreadPool();
              AddDiagnosticMesssage("LocalMedia: started sync");
            }
            else
            {
              AddDiagnosticMesssage("LocalMedia: started async");
            }
          }
          catch (Exception ex)
          {
            Log.ERROR($"{this}: {ex}");
            // A failure starting the local media is rethrown as ATTAudioDeviceException.
            throw new ATTAudioDeviceException(ex);
          }
        }
        AddDiagnosticMesssage($"InitIncomingAsync: initialized, earlyInit={earlyInit}, trickleIce={BaseCall.TrickleIcePolicy}");
        base.InitIncomingAsync(a_sdp).Wait();
        try
        {
          VALMEBEX.IceLink.SessionDescription response = m_earlyIncomingLocalSDP;
          if (!earlyInit)
          {
            await BaseCall.SetRemoteDescriptionWithIceRole(new VALMEBEX.IceLink.SessionDescription() { Type = VALMEBEX.IceLink.SessionDescriptionType.Offer, SdpMessage = sdpMessage }).ContinueWithThreadPool();
            AddDiagnosticMesssage("InitIncomingAsync: SetRemoteDescription done");
            response = await BaseCall.CreateAnswer().ToTask().ContinueWithThreadPool();
            AddDiagnosticMesssage("InitIncomingAsync: CreateAnswer done");
          }
          // Candidates are reordered before the answer is applied or returned, so both modes use
          // the reordered candidates.
          ReorderLocalCandidates(response);
          // Captured once, so a deferred callback uses the same delay that is logged below.
          var delay = ConfigInternal.IncomingICEDelay;
          // Callers see it as Func<Exception, Task>, but it returns the SDP text of the applied
          // local description.
          Func<Exception, Task<string>> func = async (ex) =>
          {
            AddDiagnosticMesssage("InitIncomingAsync[ACK] enter");
            if (ex != null)
            {
              // Passing a non-null exception rethrows it through the returned task and skips
              // SetLocalDescription entirely.
              throw ex;
            }
            if (delay > TimeSpan.Zero)
            {
              await Task.Delay(delay).ContinueWithThreadPool();
              AddDiagnosticMesssage($"InitIncomingAsync[ACK]: incomingICEDelay done, incomingICEDelay={(int)delay.TotalMilliseconds}");
            }
            try
            {
              var response1 = await BaseCall.SetLocalDescription(response).ToTask().ContinueWithThreadPool();
              AddDiagnosticMesssage("InitIncomingAsync[ACK]: exit, SetLocalDescription done");
              var sdp1 = response1.SdpMessage.ToString();
              Log.TRACE(() => $"{this} [ACK]:{Environment.NewLine}{sdp1}");
              return sdp1;
            }
            catch (Exception ex1)
            {
              Log.ERROR($"{this} [ACK]: {ex1}");
              throw;
            }
          };
          if (ConfigInternal.IncomingICEAsync)
          {
            // In async mode the Opus format is added only to the SDP text returned to the caller;
            // the answer applied later by the callback goes through the same SdpMessage object.
            response.SdpMessage.AddOpusFormat(1,1);
            a_sdp = response.SdpMessage.ToString();
          }
          else
          {
            // In sync mode the callback runs at once with no exception and is then cleared, so the
            // caller receives only the applied SDP.
            a_sdp = await func(null).ContinueWithThreadPool();
            func = null;
          }
          // Set in both modes, so later SDP passed to ReceiveSDPAsync is treated as candidate
          // updates.
          OfferAnswerReceived = true;
          AddDiagnosticMesssage("InitIncomingAsync: exit");
          Log.TRACE(() => $"{this}: duration={sw.ElapsedMilliseconds}ms, incomingICEDelay={delay}, trickleIce={BaseCall.TrickleIcePolicy}{Environment.NewLine}{a_sdp}");
          return (a_sdp, func);
        }
        catch (Exception ex)
        {
          Log.ERROR($"{this}: {ex}");
          throw;
        }
      }
    }

    /// <summary>
    /// Throws before any media work when the AbortStartCall test flag is set. Otherwise it creates,
    /// reorders and applies an offer and returns its SDP with no callback; the answer arrives later
    /// through ReceiveSDPAsync.
    /// </summary>
    public override async Task<(string, Func<Exception, Task>)> InitOutgoingAsync()
    {
      m_callType = FMCallType.Outbound;
      if ((ConfigInternal.TestFlags & (int)TestFlags.AbortStartCall) != 0)
      {
        throw new ApplicationException("Simulated error: setting TestFlags=0x1");
      }
      await InitAsync(true, true).ContinueWithThreadPool();
      base.InitOutgoingAsync().Wait();
      try
      {
        var offer = await BaseCall.CreateOffer().ToTask().ContinueWithThreadPool();
        ReorderLocalCandidates(offer);
        offer = await BaseCall.SetLocalDescription(offer).ToTask().ContinueWithThreadPool();
        AddDiagnosticMesssage($"InitOutgoingAsync: initialized, trickleIce={BaseCall.TrickleIcePolicy}");
        var sdp = offer.SdpMessage.ToString();
        Log.TRACE($"{this}: {sdp}");
        return (sdp, null);
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
        throw;
      }
    }

    /// <summary>
    /// Before OfferAnswerReceived, the SDP is applied as the remote answer and latches the flag.
    /// Afterwards it is treated as a candidate update: for each media description only the first
    /// candidate attribute is added, tagged with that description's index. Example: audio with
    /// three candidates and video with two adds the first audio candidate at index 0 and the first
    /// video candidate at index 1.
    /// </summary>
    public override async Task ReceiveSDPAsync(string a_sdp)
    {
      Tuple<IDisposable, bool> lck = null;
      try
      {
        var sdp = VALMEBEX.IceLink.Sdp.Message.Parse(a_sdp);
        FMExtensions.AddMediaStreamIds(sdp);
        if (ConfigInternal.TestFMRemoveLocalIceCandidates)
        {
          LocalCandidateCache.Instance.RemoveLocalCandidates(sdp);
        }
        // The lock is the one held by the incoming init paths and only waits up to
        // ReNegotiateSDPTimeout.
        lck = await m_lockReceiveSDP.LockAsync(ConfigInternal.ReNegotiateSDPTimeout).ContinueWithThreadPool();
        using (lck.Item1)
        {
          if (OfferAnswerReceived)
          {
            int idx = 0;
            foreach (var mediaDescription in sdp.MediaDescriptions)
            {
              foreach (sdp.Attribute a in mediaDescription.MediaAttributes)
              {
                var attribute = a as sdp.Ice.CandidateAttribute;
                if (attribute != null)
                {
                  var candidate = new Candidate();
                  candidate.SdpCandidateAttribute = attribute;
                  candidate.SdpMediaIndex = idx;
                  await BaseCall.AddRemoteCandidate(candidate).ToTask().ContinueWithThreadPool();
                  Log.TRACE($"{this}: Received candidate: {candidate.SdpCandidateAttribute}, idx={idx}");
                  break;
                }
              }
              ++idx;
            }
          }
          else
          {
            Log.TRACE($"{this}: {sdp}");
            await BaseCall.SetRemoteDescriptionWithIceRole(new VALMEBEX.IceLink.SessionDescription() { Type = VALMEBEX.IceLink.SessionDescriptionType.Answer, SdpMessage = sdp}).ContinueWithThreadPool();
            OfferAnswerReceived = true;
          }
        }
      }
      catch (Exception ex)
      {
        // Logging lck shows whether the lock had been acquired when the failure happened.
        Log.ERROR($"{this}: lockReceiveSDP={lck?.Item1}, {ex}");
        throw;
      }
    }

    /// <summary>
    /// Throws InvalidOperationException, after logging it, when called before the connection
    /// exists.
    /// </summary>
    public override Task CancelAsync()
    {
      try
      {
        BaseCall.Close();
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
        throw;
      }
      return Task.FromResult(true);
    }

    /// <summary>
    /// Reads the field directly because it is used in log lines from every stage, including before
    /// init and after dispose, where BaseCall would throw.
    /// </summary>
    public override string ToString()
    {
      try
      {
        var acall = m_baseCall;
        if (acall != null)
        {
          return $"FMCall(#{ShortId}, {Id}): Origin={Origin}, OfferAnswerReceived={OfferAnswerReceived}, SignallingState={acall.SignallingState} State={acall.State}";
        }
      }
      catch
      {
        //not critical
      }
      return $"FMCall({Id}): Origin={Origin}, OfferAnswerReceived={OfferAnswerReceived}";
    }

    /// <summary>
    /// Starts QoS data collection.
    /// </summary>
    private async void StartQoSTrace(TimeSpan? a_frequency = null)
    {
      if (State != ATTSoftphoneCallBase.CallState.Connected || !Root.EnableQoSSnapshot && !IsTestCall && !Log.IsLogEnabled(ATLogLevel.Debug))
      {
        if (m_cntStats > 0)
        {
          Log.TRACE(() => $"{this}: TraceLogFilter: {FMLogProvider.TraceLogFilter(VALMEBEX.IceLink.Log.Provider, true)}");
          Log.TRACE(() => $"{this}: #STATS#{ShortId}#END#");
          Root.RaiseQoSSnapshot(this, true, () => ATTQoSSnapshot.Empty);
        }
        return;
      }
      if (a_frequency == null)
      {
        a_frequency = Root.QoSSnapshotFrequency;
      }
      if (a_frequency < TimeSpan.FromSeconds(1))
      {
        a_frequency = TimeSpan.FromSeconds(1);
      }
      try
      {
        var stats = await BaseCall.GetStats().ToTask().ContinueWithThreadPool();
        // Only valid samples are counted, stored as history or used for gap detection; invalid
        // ones just wait for the next tick.
        if (stats.IsValidForQoS())
        {
          if (m_cntStats == 0)
          {
            Log.TRACE(() => $"{this}: #STATS#{ShortId}#BEGIN#");
          }
          ++m_cntStats;
          // Missing media, source or sink falls back to empty stats, so the deltas below still
          // compute.
          var statsSource = m_localMedia?.FM()?.GetAudioSource()?.SnapshotStats ?? NASource.EmptyStats;
          var statsSink = RemoteMedia?.FM()?.GetActiveAudioSink()?.SnapshotStats ?? NASink.EmptyStats;
          var statsSinkBuffer = RemoteMedia?.FM()?.GetActiveAudioSink()?.SnapshotWaveProviderStats ?? NASink.EmptyWaveProviderStats;
          var spkOverflow = 0;
          var spkSilence = 0;
          double spkOverflowRate = -1;
          double spkSilenceRate = -1;
          var psbuf = m_previousStatsSinkBuffer;
          var pstats = m_previousStats;
          // The rates stay at -1 on the first sample or when the timestamps don't advance.
          // Example: overflow going from 400 to 460 over 1000 ms gives spkOverflow 60 and a rate
          // of 6.0; rates are capped at 100.
          if (psbuf != null)
          {
            spkOverflow = (int)(statsSinkBuffer.Item1 - psbuf.Item1);
            spkSilence = (int)(statsSinkBuffer.Item2 - psbuf.Item2);
            if (pstats != null)
            {
              var msDiff = (stats.Timestamp - pstats.Timestamp).TotalMilliseconds;
              if (msDiff > 0)
              {
                spkOverflowRate = 100 * spkOverflow / msDiff;
                if (spkOverflowRate > 100)
                {
                  spkOverflowRate = 100;
                }
                spkSilenceRate = 100.0 * spkSilence / msDiff;
                if (spkSilenceRate > 100)
                {
                  spkSilenceRate = 100;
                }
              }
            }
          }
          // spkOverflow / 20 is integer division: 60 gives 3 and 59 gives 2.
          var cur_snapshot = stats.ToQoSSnapshot(m_previousStats, statsSinkBuffer.Item5, spkOverflow / 20);
          // Jitter is pushed to the sink from the filtered snapshot, and that snapshot is what
          // gets published. The raw snapshot is what goes into the history below.
          var median_snapshot = cur_snapshot.ApplyMedianFilter(m_previousQoS);
          RemoteMedia?.FM()?.GetActiveAudioSink()?.SetNetworkJitter(median_snapshot.Jitter);
          Root.RaiseQoSSnapshot(this, false, () => median_snapshot);
          Log.TRACE(() => $"#STATS#{ShortId}# {stats.Trace(null, () => median_snapshot, true)}");
          Func <string, string> logMIC = (string nl) =>
          { 
            return $"Audio-Snapshot MIC: Jitter-ms: {statsSource.Item7}{nl}"
              + $"Loss-ms#: {statsSource.Item4}/{statsSource.Item3}{nl}"
              + $"In-ms#: {statsSource.Item2}/{statsSource.Item1}{nl}"
              + $"Out-ms#: {statsSource.Item6}/{statsSource.Item5}";
          };
          Func<string, string> logSPK = (string nl) =>
          {
            return $"Audio-Snapshot SPK: Overflow-ms%: {spkOverflow}/{spkOverflowRate:0.0}{nl}"
              + $"Silence-ms%: {spkSilence}/{spkSilenceRate:0.0}{nl}"
              + $"JitterIn-ms: {statsSinkBuffer.Item3}{nl}"
              + $"JitterOut-ms: {statsSinkBuffer.Item4}{nl}"
              + $"Buffered-ms: {statsSinkBuffer.Item5}{nl}"
              + $"In-ms#: {statsSink.Item2}/{statsSink.Item1}";
          };
          Log.TRACE(() => $"#STATS#{ShortId}# {logMIC(";\t")}");
          Log.TRACE(() => $"#STATS#{ShortId}# {logSPK(";\t")}");
          // Shifts the history one slot to drop the oldest entry. Example with length 3: [a, b, c]
          // becomes [current, a, b].
          if (m_previousQoS.Length != 0)
          {
            for (var p = m_previousQoS.Length - 1; p > 0; --p)
            {
              m_previousQoS[p] = m_previousQoS[p - 1];
            }
            m_previousQoS[0] = cur_snapshot;
          }
          // Replaced only after this tick's deltas are computed, so the next tick diffs against
          // this sample.
          m_previousStats = stats;
          m_previousStatsSink = statsSink;
          m_previousStatsSinkBuffer = statsSinkBuffer;
          m_previousStatsSource = statsSource;
          // Gap detection needs a receiver packet count and a positive sink input total; either
          // detection time being positive enables the block.
          if (ConfigInternal.RTPReceiverGapDetectionTime > TimeSpan.Zero || ConfigInternal.RTPReceiverAudioGapDetectionTime > TimeSpan.Zero)
          {
            var cur_rec_pkt = stats.MediaStream?.Receiver?.PacketsReceived;
            if (cur_rec_pkt != null && statsSink.Item2 > 0)
            {
              bool recPkRestored = true, recPkResumed = true;
              // When the count is first seen or has grown, both flags are cleared for the packet
              // stall check; resumed stays true only if a count had been seen before. An unchanged
              // or smaller count leaves both flags true.
              if (m_receiverGapDetectionPacketsReceived == 0 || m_receiverGapDetectionPacketsReceived < cur_rec_pkt.Value)
              {
                recPkRestored = false;
                recPkResumed = m_receiverGapDetectionPacketsReceived != 0;
                m_receiverGapDetectionPacketsReceived = cur_rec_pkt.Value;
                m_receiverGapDetectionPacketsReceivedTime = DateTime.UtcNow;
                m_receiverGapDetectionPacketsReceivedCommandCount = 0;
              }
              // A stall is an unchanged count older than RTPReceiverGapDetectionTime. The
              // condition spaces the runs out: with a 10 s time, the first command runs after 10
              // s, the second after 20 s and the third after 30 s.
              if (recPkRestored && ConfigInternal.RTPReceiverGapDetectionTime > TimeSpan.Zero && m_receiverGapDetectionPacketsReceived > 0 && (m_receiverGapDetectionPacketsReceivedTime + ConfigInternal.RTPReceiverGapDetectionTime < DateTime.UtcNow))
              {
                Log.WARNING(() => $"#STATS#{ShortId}#RECEIVER# No packets received for {(long)(DateTime.UtcNow - m_receiverGapDetectionPacketsReceivedTime).TotalSeconds} seconds, command{m_receiverGapDetectionPacketsReceivedCommandCount}: {ConfigInternal.RTPReceiverGapDetectionCommand}");
                ExecuteCommand(ConfigInternal.RTPReceiverGapDetectionCommand, () =>
                {
                  var shouldExec = (m_receiverGapDetectionPacketsReceivedTime + ConfigInternal.Multiply(ConfigInternal.RTPReceiverGapDetectionTime, m_receiverGapDetectionPacketsReceivedCommandCount + 1) < DateTime.UtcNow);
                  if (shouldExec)
                  {
                    ++m_receiverGapDetectionPacketsReceivedCommandCount;
                    return true;
                  }
                  return false;
                });
              }
              // Example: 1000 packets give 20000, a sink total of 19000 plus a 500 ms threshold
              // gives 19500, so a 1000 ms gap is reported. Because the counter is never reset, the
              // command runs only once per call.
              if (recPkResumed && ConfigInternal.RTPReceiverAudioGapDetectionTime > TimeSpan.Zero && m_receiverGapDetectionPacketsReceived > 0 && statsSink.Item2 > 0 && (m_receiverGapDetectionPacketsReceived * 20 > (statsSink.Item2 + ConfigInternal.RTPReceiverAudioGapDetectionTime.TotalMilliseconds)))
              {
                Log.WARNING(() => $"#STATS#{ShortId}#RECEIVER# AudioGap of {m_receiverGapDetectionPacketsReceived * 20 - statsSink.Item2} ms detected, command{m_receiverGapDetectionAudioCommandCount}: {ConfigInternal.RTPReceiverGapDetectionCommand}");
                ExecuteCommand(ConfigInternal.RTPReceiverGapDetectionCommand, () =>
                {
                  var shouldExec = (0 == m_receiverGapDetectionAudioCommandCount);
                  if (shouldExec)
                  {
                    ++m_receiverGapDetectionAudioCommandCount;
                    return true;
                  }
                  return false;
                });
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
      // Runs even after a failed tick, so one stats error doesn't end polling.
      await Task.Delay(a_frequency.Value).ContinueWithThreadPool();
      StartQoSTrace(a_frequency);
    }

    /// <summary>
    /// The command string is a path, optionally followed by ';' and arguments; any further ';'
    /// parts are ignored. Example: "tool.exe;-p %PID%" in process 1234 runs tool.exe with "-p 1234"
    /// from its own directory. The condition runs before the file check, so counters move even when
    /// the file is missing.
    /// </summary>
    private void ExecuteCommand(string a_commandString, Func<bool> a_condition = null)
    {
      if (string.IsNullOrEmpty(a_commandString))
      {
        return;
      }
      var cmd = a_commandString.Split(';');
      if (cmd.Length == 0)
      {
        return;
      }
      try
      {
        if (a_condition != null && !a_condition())
        {
          return;
        }
        if (!File.Exists(cmd[0]))
        {
          Log.WARNING(() => $"{this}: File '{cmd[0]}' not found!"); 
          return;
        }
        Process proc = new Process();
        proc.StartInfo.WorkingDirectory = Path.GetDirectoryName(cmd[0]);
        proc.EnableRaisingEvents = false;
        proc.StartInfo.FileName = cmd[0];
        if (cmd.Length > 1)
        {
          proc.StartInfo.Arguments = cmd[1].Replace("%PID%", $"{Process.GetCurrentProcess().Id}");
        }
        Log.TRACE(() => $"{this}: Calling command '{cmd[0]} {proc.StartInfo.Arguments}'");
        proc.Start();
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
    }

    /// <summary>
    /// Only acts when EnableMuteAudioStream is on and the connection is Connected. Muting moves
    /// SendOnly to Inactive and SendReceive to ReceiveOnly; unmuting reverses those. Returns true
    /// if any stream changed without error. Renegotiation can be skipped so a caller can do one
    /// renegotiation for several changes.
    /// </summary>
    internal async Task<bool> UpdateAudioStreamAsync(bool a_mute, bool a_renogiateSDP = true)
    {
      var renogiate = false;
      try
      {
        if (!ConfigInternal.EnableMuteAudioStream)
        {
          return false;
        }
        VALMEBEX.IceLink.Connection call;
        if ((call = m_baseCall) != null)
        {
          if (call.State == VALMEBEX.IceLink.ConnectionState.Connected)
          {
            foreach (var a in call.AudioStreams)
            {
              (bool, Error) result = (false, null);
              switch (a.Direction)
              {
                case StreamDirection.SendOnly:
                  if (a_mute)
                  {
                    result = (true, a.ChangeDirection(StreamDirection.Inactive));
                  }
                  break;
                case StreamDirection.SendReceive:
                  if (a_mute)
                  {
                    result = (true, a.ChangeDirection(StreamDirection.ReceiveOnly));
                  }
                  break;
                case StreamDirection.ReceiveOnly:
                  if (!a_mute)
                  {
                    result = (true, a.ChangeDirection(StreamDirection.SendReceive));
                  }
                  break;
                case StreamDirection.Inactive:
                  if (!a_mute)
                  {
                    result = (true, a.ChangeDirection(StreamDirection.SendOnly));
                  }
                  break;
              }
              if (result.Item1)
              {
                // A stream whose change failed is logged and skipped, and it doesn't count toward
                // the return value.
                if (result.Item2 != null)
                {
                  Log.ERROR($"{this}: ChangeDirection failed: {result.Item2}");
                  continue;
                }
                renogiate = true;
              }
            }
            if (renogiate && a_renogiateSDP)
            {
              await RenogiateSDPAsync().ContinueWithThreadPool();
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
      return renogiate;
    }

    /// <summary>
    /// Mute means no sending and deaf means no receiving: both give Inactive, mute alone
    /// ReceiveOnly, deaf alone SendOnly, neither SendReceive. The local video mute flag is updated
    /// even when not connected; streams are changed only while connected.
    /// </summary>
    internal async Task<bool> UpdateVideoStreamAsync(bool a_mute, bool a_deaf, bool a_renogiateSDP = true)
    {
      var renogiate = false;
      try
      {
        StreamDirection direction = StreamDirection.Unset;
        if (a_mute && a_deaf)
        {
          direction = StreamDirection.Inactive;
        }
        else if (a_mute)
        {
          direction = StreamDirection.ReceiveOnly;
        }
        else if (a_deaf)
        {
          direction = StreamDirection.SendOnly;
        }
        else
        {
          direction = StreamDirection.SendReceive;
        }
        // Local video is muted whenever sending is off, which keeps it in step with
        // InitVideoStreamAsync's receive-only case.
        if (direction == StreamDirection.Inactive || direction == StreamDirection.ReceiveOnly)
        {
          m_localMedia.Item1.VideoMuted = true;
        }
        else
        {
          m_localMedia.Item1.VideoMuted = false;
        }
        VALMEBEX.IceLink.Connection call;
        if ((call = m_baseCall) != null)
        {
          if (call.State == VALMEBEX.IceLink.ConnectionState.Connected)
          {
            foreach (var a in call.VideoStreams)
            {
              (bool, Error) result = (false, null);
              if (a.Direction != direction)
              {
                result = (true, a.ChangeDirection(direction));
              }
              if (result.Item1)
              {
                if (result.Item2 != null)
                {
                  Log.ERROR($"{this}: ChangeDirection failed: {result.Item2}");
                  continue;
                }
                renogiate = true;
              }
            }
            if (renogiate && a_renogiateSDP)
            {
              await RenogiateSDPAsync().ContinueWithThreadPool();
            }
          }
        }
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
      return renogiate;
    }
    /// <summary>
    /// On Connected it reapplies the current audio mute and video model flags to the negotiated
    /// streams. Audio renegotiation is suppressed so it is folded into the one at the end.
    /// </summary>
    private async Task TryUpdateStreamsAsync()
    {
      try
      {
        var call = m_baseCall;
        if (call == null)
        {
          return;
        }
        if (call.State != VALMEBEX.IceLink.ConnectionState.Connected)
        {
          return;
        }
        bool renogiate = false;
        if (await UpdateAudioStreamAsync(m_localMedia.Item1.AudioMuted, false).ContinueWithThreadPool())
        {
          renogiate = true;
        }
        var videoModel = m_videoModel;
        if (videoModel != null)
        {
          if (await UpdateVideoStreamAsync(!videoModel.IsLocalStreamEnabled, !videoModel.IsRemoteStreamEnabled).ContinueWithThreadPool())
          {
            renogiate = true;
          }
        }
        if (renogiate)
        {
          await RenogiateSDPAsync().ContinueWithThreadPool();
        }
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
    }
    /// <summary>
    /// Creates, reorders and applies a new local offer, exchanges it through GetSDPAsync, and
    /// applies the reply as the remote answer. An empty reply leaves the new local offer without an
    /// answer. Errors are logged and not rethrown; a_caller tags the log lines.
    /// </summary>
    private async Task RenogiateSDPAsync([CallerMemberName] string a_caller = "")
    {
      try
      {
        var call = m_baseCall;
        if (call == null)
        {
          return;
        }
        if (call.State != VALMEBEX.IceLink.ConnectionState.Connected)
        {
          return;
        }
        var d = await call.CreateOffer().ToTask().ContinueWithThreadPool();
        ReorderLocalCandidates(d);
        d = await BaseCall.SetLocalDescription(d).ToTask().ContinueWithThreadPool();
        string sdp = d.SdpMessage.ToString();
        Log.TRACE(() => $"{this}({a_caller}): Request: {sdp}");
        sdp = await GetSDPAsync(sdp).ContinueWithThreadPool();
        if (!string.IsNullOrEmpty(sdp))
        {
          Log.TRACE(() => $"{this}({a_caller}): Response: {sdp}");
          var response = VALMEBEX.IceLink.Sdp.Message.Parse(sdp);
          FMExtensions.AddMediaStreamIds(response);
          await BaseCall.SetRemoteDescriptionWithIceRole(new VALMEBEX.IceLink.SessionDescription() { Type = VALMEBEX.IceLink.SessionDescriptionType.Answer, SdpMessage = response }).ContinueWithThreadPool();
        }
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
    }
    /// <summary>
    /// Returns false without a connection, while not connected, or on any error.
    /// </summary>
    private bool HasRemoteVideoStream()
    {
      try
      {
        var call = m_baseCall;
        if (call == null)
        {
          return false;
        }
        if (call.State != VALMEBEX.IceLink.ConnectionState.Connected)
        {
          return false;
        }
        return BaseCall.RemoteDescription.SdpMessage.HasVideo();
      }
      catch (Exception ex)
      {
        Log.ERROR($"{this}: {ex}");
      }
      return false;
    }

    /// <summary>
    /// With early media, ringback is off when NoRingbackWithEarlyMedia is set, and otherwise once
    /// remote payload has arrived. Without early media, it is off only when
    /// NoRingbackOnIceConnectedWithMedia is set and payload has arrived.
    /// </summary>
    internal bool DisableRingback
    {
      get 
      {
        if (this.EarlyMediaEnabled)
        {
          if ((ConfigInternal.AudioSignalFlags & ((int)ConfigAudioSignalFlags.NoRingbackWithEarlyMedia)) != 0)
          {
            return true;
          }
          return HasRemoteMediaPayload;
        }
        else if ((ConfigInternal.AudioSignalFlags & ((int)ConfigAudioSignalFlags.NoRingbackOnIceConnectedWithMedia)) != 0 && HasRemoteMediaPayload)
        {
          return true;
        }
        return false;
      }
    }

    /// <summary>
    /// One-way flag, set only by SetRemoteMediaPayload.
    /// </summary>
    internal bool HasRemoteMediaPayload { get; private set; } = false;

    /// <summary>
    /// Acts only on the first call. Ringback is refreshed on the thread pool only when flipping the
    /// flag turns DisableRingback from false to true. Example: with early media and neither flag
    /// set, it goes from false to true and refreshes. With NoRingbackWithEarlyMedia set it was
    /// already true, so there is no refresh.
    /// </summary>
    internal void SetRemoteMediaPayload()
    {
      if (HasRemoteMediaPayload)
      {
        return;
      }
      var oldValue = DisableRingback;
      HasRemoteMediaPayload = true;
      var refreshRingback = !oldValue && DisableRingback;
      AddDiagnosticMesssage($"AudioStream: First non-silent audioframe received, refreshRingback={refreshRingback}");
      if (refreshRingback)
      {
        Task.Run(() => Root.RefreshRingback(true));
      }
    }
  }
}
