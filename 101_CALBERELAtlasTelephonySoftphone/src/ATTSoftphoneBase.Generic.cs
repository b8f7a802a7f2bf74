/*
 * Keeps a thread-safe table of softphone calls keyed by call guid, creating them through the
 * subclass's CreateCall and tearing them down on cancel, dispose or removal. Signalling events and
 * requests are dispatched by action to handlers that create incoming or outgoing calls, pass SDP
 * to an existing call, cancel a call, or change mute and second-device state, and each request is
 * answered with success, an SDP payload or an error. Messenger registrations made when the
 * connection opens add diagnostic text to calls, and an answer notice for a call that does not
 * exist yet is queued and replayed once that call is added. Call state changes are forwarded as
 * Connected or Disconnected requests, and the local-active and local-audio-source flags are
 * recomputed when calls are removed or enter or leave the connected state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;
using Action = CALBEREL.Atlas.Telephony.SoftphoneXmlLib.Action;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Binds the softphone base to a concrete call type; subclasses supply CreateCall and may
    /// override the mute and second-audio-device hooks, which otherwise report "not handled".
    /// </summary>
    public abstract class ATTSoftphoneBase<TCall> : ATTSoftphoneBase where TCall : ATTSoftphoneCallBase
    {
        /// <summary>
        /// Sole registry of calls. Entries are added only by GetOrAddCall and removed by RemoveCall
        /// or RemoveAllCalls.
        /// </summary>
        readonly ConcurrentDictionary<ATGuid, TCall> m_calls = new ConcurrentDictionary<ATGuid, TCall>();
        /// <summary>
        /// Each entry holds call id, UTC time, message and flag for an answer notice whose call is
        /// unknown. The call.Answer handler keeps at most five entries, and GetOrAddCall drains the
        /// matching ones when the call is created.
        /// </summary>
        readonly ATThreadSafeList<Tuple<ATGuid, DateTime, string, bool>> m_pendingCallDiagnostic = new ATThreadSafeList<Tuple<ATGuid, DateTime, string, bool>>();
        /// <summary>
        /// UTC time stored via DateTime.ToBinary, set when the last active call leaves the table.
        /// The default 0 converts back to DateTime.MinValue, so before any removal the recent-idle
        /// window in HasActiveCalls never applies.
        /// </summary>
        long m_lastIdleTime;
        bool m_disposed;

        public ATTSoftphoneBase(IATLog a_log) : base(a_log) { }

        protected abstract TCall CreateCall(ATGuid a_callId);

        /// <summary>
        /// The flag is set before the blocking deinit, so a repeated Dispose skips straight to the
        /// base. The wait happens only on explicit disposal, not from a finalizer; the base is
        /// disposed in every case.
        /// </summary>
        protected override void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
                if (a_disposing)
                    DeinitAsync().Wait();
            }

            base.Dispose(a_disposing);
        }

        /// <summary>
        /// RemoveAllCalls is async void, so this returns once the first cancellation starts
        /// awaiting, not when all calls are torn down.
        /// </summary>
        public override void CancelAllCalls()
        {
            RemoveAllCalls();
        }

        protected override void UpdateFmcData(ATTFmcData a_fmcData)
        {
            using (SuspendPropertyChanged())
            {
                // For null FMC data the lifted comparison of null with 0 is false, so test calls
                // are disabled.
                CanMakeTestCall = a_fmcData?.TestCallNumbers.Count > 0;
                if (a_fmcData?.Softphone == true)
                {
                    // The device flags are split into selected and unselected bitmasks; inside
                    // this branch a_fmcData is known to be non-null.
                    var (selected, unselected) = Telephony.Fmc.ATTFmcDeviceSelection.ParseFmcDeviceFlags((int)a_fmcData?.FmcDeviceFlags);
                    // An empty selected mask counts as no restriction. For example, selected 0
                    // gives true; otherwise at least one bit must overlap SoftphoneTypes.
                    IsSelectedSoftphone = selected == 0 || (selected & SoftphoneTypes) != 0;
                    // While calls are active the flag is forced true. Otherwise it needs an empty
                    // or overlapping unselected mask and a line not in stimulus state; a missing
                    // phone connection yields null, which also passes the inequality.
                    if (!HasActiveCalls(false))
                        CanHaveActiveSoftphoneCalls = (unselected == 0 || (unselected & SoftphoneTypes) != 0) ? (((Connection as IATTPhone)?.Line.State != enumLineStates.LS_STIMULUS)) : false;
                    else
                        CanHaveActiveSoftphoneCalls = true;

                    // Clients from 5.2.3 on (the 5.2 release, number 52) get the full device type
                    // set. Older clients get only softclient, and only while the phone is in service.
                    if (Connection?.ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_52)
                        Connection?.Messenger?.Send(a_fmcData.SoftphoneDeviceTypes, "phone.ActiveServerSoftphoneTypes");
                    else if ((Connection as IATTPhone)?.IsInService == true)
                        Connection?.Messenger?.Send(Telephony.Fmc.ATTFmcDeviceTypes.SOFTPHONE, "phone.ActiveServerSoftphoneTypes");
                }
                else
                {
                    // No softphone in the FMC data, or no data at all: both flags are cleared and
                    // an empty type set is announced.
                    IsSelectedSoftphone = false;
                    CanHaveActiveSoftphoneCalls = false;
                    Connection?.Messenger?.Send(Telephony.Fmc.ATTFmcDeviceTypes.EMPTY, "phone.ActiveServerSoftphoneTypes");
                }
            }
        }

        protected override void ConnectionOpen(IATTSoftphone a_connection)
        {
            try
            {
                // Four handlers are registered with this object as recipient, each under its own
                // token; ConnectionClose unregisters the same four tokens. Any registration
                // failure is swallowed.
                a_connection.Messenger.Register<ATGuid>(this, new Action<ATGuid>(g =>
                {
                    // The non-throwing lookup returns null for an empty or unknown id, which
                    // selects the queueing branch.
                    var call = GetCall(g, false);
                    if (call != null)
                    {
                        call.AddDiagnosticMesssage($"IATTCall: Answer of call {g} pending", true);
                        call.AnswerCallPending();
                    }
                    else
                    {
                        // The receive time is kept so the replayed message carries the original
                        // timestamp when GetOrAddCall passes it on.
                        m_pendingCallDiagnostic.Add(Tuple.Create(g, DateTime.UtcNow, $"IATTCall: Answer of call {g} pending (queued)", true));
                        // Drops from index 0, the oldest entry, until five remain.
                        while (m_pendingCallDiagnostic.Count > 5)
                            m_pendingCallDiagnostic.RemoveAt(0);
                    }
                }), "call.Answer");

                a_connection.Messenger.Register<long>(this, new Action<long>(id =>
                {
                    // GetCalls returns a copy, so calls added or removed during the loop do not
                    // disturb it.
                    GetCalls().ForEach(c => c.AddDiagnosticMesssage($"IATTPhone: PhoneEvent received id={id}"));
                }), "phone.PhoneEvent");

                a_connection.Messenger.Register<long>(this, new Action<long>(id =>
                {
                    GetCalls().ForEach(c => c.AddDiagnosticMesssage($"IATTPhone: SoftphoneDataEvent received id={id}"));
                }), "phone.SoftphoneDataEvent");

                a_connection.Messenger.Register<TimeSpan>(this, new Action<TimeSpan>(dt =>
                {
                    // The cast truncates, so 12.9 ms is logged as 12.
                    GetCalls().ForEach(c => c.AddDiagnosticMesssage($"IATTLine: FireEvent time={(int)dt.TotalMilliseconds} ms"));
                }), "line.EventTime");
            }
            catch { }
        }

        protected override void ConnectionClose(IATTSoftphone a_connection)
        {
            try
            {
                a_connection.Messenger.Unregister(this, "call.Answer");
                a_connection.Messenger.Unregister(this, "phone.PhoneEvent");
                a_connection.Messenger.Unregister(this, "phone.SoftphoneDataEvent");
                a_connection.Messenger.Unregister(this, "line.EventTime");
            }
            catch { }
        }

        protected override bool HandleSignallingEvent(OperationData a_event)
        {
            // The base result is ignored; this returns true only for the actions listed. Events
            // pass invoke id 0, which CreateIncomingCall treats as "send no SDP response".
            base.HandleSignallingEvent(a_event);

            switch (a_event.Action)
            {
                case Action.Cancel: CancelCall(0, a_event); break;
                case Action.SDPAnswer: ReceiveSDP(0, a_event); break;
                case Action.SDPOffer: CreateIncomingCall(0, a_event); break;
                case Action.SDPInitOffer: CreateIncomingCall(0, a_event); break;
                case Action.MuteCapture: SetAudioCaptureDeviceMute(0, a_event); break;
                default: return false;
            }

            return true;
        }

        protected override bool HandleSignallingRequest(long a_invokeId, OperationData a_request)
        {
            // Same pattern as events, except SDPInitOffer is not accepted here and ICECandidates
            // is answered with a NotImplementedException error.
            base.HandleSignallingRequest(a_invokeId, a_request);

            switch (a_request.Action)
            {
                case Action.Cancel: CancelCall(a_invokeId, a_request); break;
                case Action.CreateCall: CreateOutgoingCall(a_invokeId, a_request); break;
                case Action.SDPOffer: CreateIncomingCall(a_invokeId, a_request); break;
                case Action.ICECandidates: FireResponseError(a_invokeId, a_request, new NotImplementedException()); break;
                case Action.SDPAnswer: ReceiveSDP(a_invokeId, a_request); break;
                case Action.MuteCapture: SetAudioCaptureDeviceMute(a_invokeId, a_request); break;
                case Action.SecondAudioDevice: EnableSecondAudioDevice(a_invokeId, a_request); break;
                default: return false;
            }

            return true;
        }

        protected override void signalling_OnCallNew(IATTLine a_line, IATTCall a_call)
        {
            base.signalling_OnCallNew(a_line, a_call);
            // Attaches signalling only when a local call with the same guid already exists;
            // otherwise GetOrAddCall attaches it on creation.
            var call = GetCall(a_call.Guid, false);
            if (call != null)
                call.AttachSignalling();
        }

        protected override void signalling_OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
        {
            base.signalling_OnCallChange(a_call, a_nNewState, a_nOldState, a_nNewFlags, a_nOldFlags, a_nCallChange, a_nChangedNumbers, a_nChangedInfos);

            // OR-ing both states tests whether either has CS_CONNECTED, so entering or leaving the
            // connected state both refresh the audio source flag.
            if (((a_nNewState | a_nOldState) & enumCallStates.CS_CONNECTED) != 0)
                UpdateLocalAudioSourceEnabled();
        }

        protected virtual void call_StateChanged(object sender, ATTSoftphoneCallBase.StateChangedEventArgs e)
        {
            try
            {
                var call = (sender as TCall);
                switch (e.NewState)
                {
                    // The request is fired without awaiting. Failed and Disconnected both report
                    // Action.Disconnected.
                    case ATTSoftphoneCallBase.CallState.Connected: ATCSServices.Forget(FireRequest(new OperationData(call.Id.Guid, DataType.None, null, Action.Connected, SoftphoneGuid.Guid))); break;
                    case ATTSoftphoneCallBase.CallState.Failed:
                    case ATTSoftphoneCallBase.CallState.Disconnected: ATCSServices.Forget(FireRequest(new OperationData(call.Id.Guid, DataType.None, null, Action.Disconnected, SoftphoneGuid.Guid))); break;
                    case ATTSoftphoneCallBase.CallState.Idle: ((ATTSoftphoneCallBase)call).StateChanged -= call_StateChanged; break; //for garbage collection (avoid keeping this softphone alive by its call)
                }
            }
            catch { }

            // Runs outside the try, so the audio source flag is refreshed even if forwarding the
            // state threw.
            if (e.NewState == ATTSoftphoneCallBase.CallState.Connected || e.OldState == ATTSoftphoneCallBase.CallState.Connected)
                UpdateLocalAudioSourceEnabled();
        }

        void CancelCall(long a_invokeId, OperationData a_request)
        {
            try
            {
                Log.TRACE("Cancelling call {0}", a_request.ID);
                // With no delay, RemoveCall takes the call out of the table before its first
                // await, so the success response follows removal but may precede the end of
                // CancelAsync. An unknown id still gets success.
                RemoveCall(a_request.ID);
                FireResponseSuccess(a_invokeId, a_request);
            }
            catch (Exception ex)
            {
                FireResponseError(a_invokeId, a_request, ex);
                Log.ERROR(ex);
            }
        }

        /// <summary>
        /// Returning false means not handled; the caller logs a warning but still answers success.
        /// </summary>
        protected virtual bool SetAudioCaptureDeviceMute(bool a_mute)
        {
            return false;
        }

        void SetAudioCaptureDeviceMute(long a_invokeId, OperationData a_request)
        {
            try
            {
                // When mute is disabled the request gets neither a success nor an error response.
                if (!IsMuteEnabled)
                    return;

                // Only Boolean-typed data is parsed, case-insensitively: "True" mutes, while
                // "yes", unparsable text or other types unmute.
                var mute = false;
                if (a_request?.Type == DataType.Boolean)
                    if (!bool.TryParse(a_request.Data, out mute))
                        mute = false;
                Log.TRACE("Changing mute {0} to {1}", a_request.ID, mute);
                if (!SetAudioCaptureDeviceMute(mute))
                    Log.WARNING("SetAudioCaptureDeviceMute not handled");
                FireResponseSuccess(a_invokeId, a_request);
            }
            catch (Exception ex)
            {
                FireResponseError(a_invokeId, a_request, ex);
                Log.ERROR(ex);
            }
        }

        /// <summary>
        /// Same contract as the mute hook: false logs a warning and the request is still answered
        /// with success.
        /// </summary>
        protected virtual bool EnableSecondAudioDevice(bool a_enable)
        {
            return false;
        }

        void EnableSecondAudioDevice(long a_invokeId, OperationData a_request)
        {
            try
            {
                // When the feature is disabled the request gets no response at all.
                if (!IsSecondAudioDeviceEnabled)
                    return;

                // Parsed like the mute flag; anything but a valid Boolean string means disable.
                var enable = false;
                if (a_request?.Type == DataType.Boolean)
                    if (!bool.TryParse(a_request.Data, out enable))
                        enable = false;
                Log.TRACE("Changing second audio device {0} to {1}", a_request.ID, enable);
                if (!EnableSecondAudioDevice(enable))
                    Log.WARNING("EnableSecondAudioDevice not handled");
                FireResponseSuccess(a_invokeId, a_request);
            }
            catch (Exception ex)
            {
                FireResponseError(a_invokeId, a_request, ex);
                Log.ERROR(ex);
            }
        }

        async void CreateIncomingCall(long a_invokeId, OperationData a_request)
        {
            try
            {
                // Non-SDP data lands in the catch, which sends an error and removes any call with
                // this id.
                if (a_request.Type != DataType.Sdp)
                    throw new Exception("Request contains no sdp data");

                // Early offers are dropped without response or call creation when the feature is
                // off.
                if (a_request.Action == Action.SDPInitOffer && !EnableEarlyInitialSDP)
                    return;

                Log.TRACE("Creating incoming call {0}, {1}: {2}", a_request.Action, a_request.ID, a_request.Data);

                // A new call is required for SDPInitOffer, and for SDPOffer only when early SDP is
                // disabled. With early SDP on, an offer for id X reuses the call that an earlier
                // init offer created; with it off, an existing X makes GetOrAddCall throw
                // "Existing call".
                var add = a_request.Action == Action.SDPInitOffer || !EnableEarlyInitialSDP;
                var createInfo = GetOrAddCall(a_request.ID, add);
                var call = createInfo.Item1;
                // Only a newly created call gets the state handler, ICE servers and origin; a
                // reused call keeps what the init offer set.
                if (createInfo.Item2)
                {
                    ((ATTSoftphoneCallBase)call).StateChanged += call_StateChanged;
                    call.SetIceServers(ATTSoftphoneClientConfig.IceServerListFromString(a_request.StunTurn));
                    call.SetOrigin(ATTSoftphoneCallBase.CallOrigin.Incoming);
                }

                if (a_request.Action == Action.SDPInitOffer)
                {
                    // The early init path ends here and sends no response.
                    await call.EarlyInitIncomingAsync(a_request.Data).ContinueWithThreadPool(false);
                    return;
                }

                var (answer, postSend) = await call.InitIncomingAsync(a_request.Data).ContinueWithThreadPool(false);

                // A send failure is captured and handed to postSend so the call can react to it;
                // without a callback it is rethrown, so the catch removes the call.
                Exception ex = null;
                try
                {
                    // Invoke id 0 means the offer came as an event, so no SDP answer is sent.
                    if (a_invokeId != 0)
                        await FireResponse(a_invokeId, new OperationData(a_request.ID, DataType.Sdp, answer, a_request.Action, SoftphoneGuid.Guid, Status.OK)).ContinueWithThreadPool(false);
                }
                catch (Exception e) { ex = e; }

                if (postSend != null)
                    await postSend(ex).ContinueWithThreadPool(false);
                else if (ex != null)
                    throw ex;
            }
            catch (Exception ex)
            {
                FireResponseError(a_invokeId, a_request, ex);
                RemoveCall(a_request.ID);
                Log.ERROR(ex);
            }
        }

        async void CreateOutgoingCall(long a_invokeId, OperationData a_request)
        {
            try
            {
                Log.TRACE("Creating outgoing call {0}", a_request.ID);

                // Forced add: an id already in the table fails. Unlike the incoming path, ICE
                // servers and origin are set even when the call already exists.
                var createInfo = GetOrAddCall(a_request.ID, true);
                var call = createInfo.Item1;
                if (createInfo.Item2)
                    ((ATTSoftphoneCallBase)call).StateChanged += call_StateChanged;
                call.SetIceServers(ATTSoftphoneClientConfig.IceServerListFromString(a_request.StunTurn));
                call.SetOrigin(ATTSoftphoneCallBase.CallOrigin.Outgoing);
                var (offer, postSend) = await call.InitOutgoingAsync().ContinueWithThreadPool(false);

                Exception ex = null;
                try
                {
                    // The SDP offer is sent regardless of the invoke id.
                    await FireResponse(a_invokeId, new OperationData(a_request.ID, DataType.Sdp, offer, a_request.Action, SoftphoneGuid.Guid, Status.OK)).ContinueWithThreadPool(false);
                }
                catch (Exception e) { ex = e; }

                if (postSend != null)
                    await postSend(ex).ContinueWithThreadPool(false);
                else if (ex != null)
                    throw ex;
            }
            catch (Exception ex)
            {
                FireResponseError(a_invokeId, a_request, ex);
                RemoveCall(a_request.ID);
                Log.ERROR(ex);
            }
        }

        async void ReceiveSDP(long a_invokeId, OperationData a_request)
        {
            try
            {
                if (a_request.Type != DataType.Sdp)
                    throw new Exception("Request contains no sdp data");

                // The throwing lookup turns an empty or unknown id into an error response; unlike
                // the create paths, no call is removed on failure.
                await GetCall(a_request.ID).ReceiveSDPAsync(a_request.Data).ContinueWithThreadPool(false);

                FireResponseSuccess(a_invokeId, a_request);
            }
            catch (Exception ex)
            {
                FireResponseError(a_invokeId, a_request, ex);
                Log.ERROR(ex);
            }
        }

        protected Tuple<TCall, bool> GetOrAddCall(Guid a_callId, bool a_forceAdd = false, bool a_throw = true)
        {
            return GetOrAddCall(new ATGuid(a_callId), a_forceAdd, a_throw);
        }

        /// <summary>
        /// Returns the call plus a flag telling whether it was created here. An empty id, a
        /// throwing CreateCall or a forced add over an existing call either throws or returns null,
        /// depending on a_throw.
        /// </summary>
        protected Tuple<TCall, bool> GetOrAddCall(ATGuid a_callId, bool a_forceAdd = false, bool a_throw = true)
        {
            if (a_callId.IsEmptyGuid)
            {
                if (a_throw)
                    throw new ArgumentOutOfRangeException("Empty call guid");
                return null;
            }

            var call = default(TCall);
            var addCall = false;
            try
            {
                // The factory sets the captured addCall flag, which is how a fresh creation is
                // told apart from a hit.
                call = m_calls.GetOrAdd(a_callId, g => { addCall = true; return CreateCall(a_callId); });
            }
            catch
            {
                if (a_throw)
                    throw;
                return null;
            }

            // A rejected forced add leaves the existing call untouched in the table.
            if (a_forceAdd && !addCall)
            {
                if (a_throw)
                    throw new ArgumentOutOfRangeException("Existing call " + a_callId);
                return null;
            }

            if (addCall)
            {
                // The logged count already includes the new call.
                Log.TRACE("#COUNT# Adding call {0} (count={1})", a_callId, m_calls.Count);
                call.AttachSignalling();

                // A snapshot is iterated so entries can be removed from the shared list inside the
                // loop; replayed messages keep their queued time.
                foreach (var pending in m_pendingCallDiagnostic.ToList())
                {
                    if (pending.Item1 == a_callId)
                    {
                        m_pendingCallDiagnostic.Remove(pending);
                        call.AddDiagnosticMesssage(pending.Item3, pending.Item4, pending.Item2);
                    }
                }
            }

            return Tuple.Create(call, addCall);
        }

        public TCall GetCall(Guid a_callId, bool a_throw = true)
        {
            return GetCall(new ATGuid(a_callId), a_throw);
        }

        /// <summary>
        /// An empty or unknown id throws ArgumentOutOfRangeException, or returns null when a_throw
        /// is false.
        /// </summary>
        public TCall GetCall(ATGuid a_callId, bool a_throw = true)
        {
            if (a_callId.IsEmptyGuid)
            {
                if (a_throw)
                    throw new ArgumentOutOfRangeException("Empty call guid");
                return null;
            }

            if (m_calls.TryGetValue(a_callId, out TCall call))
                return call;

            if (a_throw)
                throw new ArgumentOutOfRangeException("Unknown call " + a_callId);
            return default(TCall);
        }

        protected internal override void RemoveCall(Guid a_callId, TimeSpan? a_delay = null)
        {
            RemoveCall(new ATGuid(a_callId), a_delay);
        }

        protected internal override async void RemoveCall(ATGuid a_callId, TimeSpan? a_delay = null)
        {
            // A null, zero or negative delay removes at once. An unknown id does nothing.
            if (a_delay != null && a_delay.Value > TimeSpan.Zero)
                await Task.Delay(a_delay.Value).ContinueWithThreadPool(false);

            if (m_calls.TryRemove(a_callId, out TCall call))
            {
                // The idle time is stamped only when the table is empty and the removed call was
                // active. It is stamped again after teardown, so the four-second window counts
                // from the end of cancellation.
                if (m_calls.Count == 0 && call.InitState.IsActiveCall())
                    m_lastIdleTime = DateTime.UtcNow.ToBinary();
                // Recomputed right after removal so the local-active flag reflects the remaining
                // calls before cancellation is awaited.
                UpdateActive();

                try
                {
                    // Cancel errors are ignored; the finally always sets Idle, which unhooks
                    // call_StateChanged, and then disposes the call.
                    await call.CancelAsync().ContinueWithThreadPool(false);
                }
                catch { }
                finally
                {
                    call.SetState(ATTSoftphoneCallBase.CallState.Idle);
                    ATCSServices.SafeDispose(call);
                    if (m_calls.Count == 0 && call.InitState.IsActiveCall())
                        m_lastIdleTime = DateTime.UtcNow.ToBinary();
                }
                Log.TRACE(() => $"#COUNT# Removing call {a_callId} (active={call.InitState.IsActiveCall()}) (remaining count={m_calls.Count})");
            }
        }

        protected async void RemoveAllCalls()
        {
            var count = 0;
            var countActive = 0;
            // Iterates a snapshot; TryRemove skips calls that RemoveCall took concurrently, so
            // none is torn down twice. Cancellations are awaited one after another.
            foreach (var call in m_calls.Values.ToList())
            {
                if (m_calls.TryRemove(call.Id, out TCall completedCall))
                {
                    UpdateActive();

                    count++;
                    if (call.InitState.IsActiveCall())
                        countActive++;

                    try
                    {
                        await call.CancelAsync().ContinueWithThreadPool(false);
                    }
                    catch { }
                    finally
                    {
                        call.SetState(ATTSoftphoneCallBase.CallState.Idle);
                        ATCSServices.SafeDispose(call);
                    }
                }
            }
            // A single idle stamp is taken after all teardowns, if any removed call was active.
            if (countActive > 0)
                m_lastIdleTime = DateTime.UtcNow.ToBinary();

            Log.TRACE(() => $"#COUNT# Removing {count} calls (active={countActive}), (remaining count={m_calls.Count})");
        }

        protected List<TCall> GetCalls()
        {
            return m_calls.Values.ToList();
        }

        protected int CountCalls => m_calls.Count;

        /// <summary>
        /// True when any call is active; with a_countRecentIdleCalls also true for four seconds
        /// after m_lastIdleTime. For example, with the last active call removed at 10:00:00, a
        /// check at 10:00:03 is true and one at 10:00:05 is false.
        /// </summary>
        protected bool HasActiveCalls(bool a_countRecentIdleCalls = false)
        {
            if (m_calls.Values.Where(c => c.InitState.IsActiveCall()).Count() > 0)
                return true;
            if (!a_countRecentIdleCalls)
                return false;
            return DateTime.UtcNow - TimeSpan.FromSeconds(4) < DateTime.FromBinary(m_lastIdleTime);
        }

        internal override void UpdateActive()
        {
            // Uses the default check, so the recent-idle window never keeps the local softphone
            // marked active.
            IsLocalSoftphoneActive = HasActiveCalls();
        }

        /// <summary>
        /// Uses each call's own local-audio-source test, a separate criterion from IsActiveCall.
        /// </summary>
        bool HasActiveCallsForLocalAudioSource() => m_calls.Values.Any(c => c.IsActiveCallForLocalAudioSource());

        void UpdateLocalAudioSourceEnabled()
        {
            IsLocalAudioSourceEnabled = HasActiveCallsForLocalAudioSource();
        }
    }
}
