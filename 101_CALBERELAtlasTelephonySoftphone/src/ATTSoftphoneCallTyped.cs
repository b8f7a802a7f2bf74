/*
 * Links a softphone call to its root softphone object. It finds the matching signalling call on
 * the root's connection and subscribes to its change events. Signalling states and flags are
 * mapped onto the base class's CallState, which only ever moves forward. SDP is passed to the root
 * as OperationData requests, and a call that reports idle asks the root to remove it after a
 * delay. Disposing unhooks the event and traces the collected diagnostics, and the Extensions
 * class classifies init states and connected calls.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    public abstract class ATTSoftphoneCallBase<TRoot> : ATTSoftphoneCallBase
        where TRoot : ATTSoftphoneBase
    {
        /// <summary>
        /// Gets the softphone root element.
        /// </summary>
        public readonly TRoot Root;

        /// <summary>
        /// The base constructor runs before the null check below, so a null root hands a null log
        /// to the base.
        /// </summary>
        public ATTSoftphoneCallBase(TRoot a_root, ATGuid a_callId) : base(a_callId, a_root?.Log)
        {
            if (a_root == null) throw new ArgumentNullException(nameof(a_root));
            Root = a_root;
        }

        /// <summary>
        /// ICE servers set for this call through SetIceServers take precedence over the root's
        /// list.
        /// </summary>
        public ATUri[] IceServers => m_iceServers ?? Root.IceServers;

        internal override bool AttachSignalling()
        {
            if (m_call != null)
                return true;

            var connection = Root.Connection;
            if (connection is not null)
            {
                var call = connection.Line.Find(Id);
                if (call is not null)
                {
                    // Only the caller that wins the exchange subscribes and runs the attach hook,
                    // so concurrent attaches never subscribe twice.
                    if (Interlocked.CompareExchange(ref m_call, call, null) is null)
                    {
                        call.OnCallChange += this.signalling_OnCallChange;
                        try
                        {
                            // Syncs state the call may already have reached before attaching;
                            // exceptions are swallowed so the attach hook still runs.
                            this.UpdateSignallingState(call.State, call.Flags, call.Flags2);
                        }
                        catch { }
                        this.singalling_OnCallAttached(call);
                    }
                }
            }
            return false;
        }

        protected virtual void singalling_OnCallAttached(IATTCall a_call)
        {
        }

        protected virtual void signalling_OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
        {
            // Flags2 is not an event argument, so it is read from the call; a null call gives 0,
            // meaning no early-media flag.
            this.UpdateSignallingState(a_nNewState, a_nNewFlags, a_call?.Flags2 ?? 0);
        }

        /// <summary>
        /// SetState ignores any state not above the current one, so later checks can only raise it.
        /// Example: CS_SIGNALLING with camped-on outgoing flags sets Ringing (4), then asks for
        /// ConnectingCampedon (3), which is ignored.
        /// </summary>
        private void UpdateSignallingState(enumCallStates a_state, enumCallStateFlags a_flags, enumCallStateFlags2 a_flags2)
        {
            // The early-media flag is never cleared once seen.
            if ((a_flags2 & enumCallStateFlags2.CSA2_EARLY_MEDIA) != 0)
                m_earyMediaEnabled = true;

            switch (a_state)
            {
                case enumCallStates.CS_SIGNALLING:
                    this.SetState(CallState.Ringing);
                    break;

                case enumCallStates.CS_DIALING:
                    this.SetState(CallState.Connecting);
                    break;

                case enumCallStates.CS_BUSY:
                    this.SetState(CallState.Busy);
                    break;

                case enumCallStates.CS_IDLED:
                    // Applies only to a call that got early SDP but never finished
                    // InitIncomingAsync; returning skips the flag checks and the idle check below.
                    if (this.InitState==ATTSoftphoneCallBase.CallInitState.EarlyIncoming)
                    {
                       this.SetState(ATTSoftphoneCallBase.CallState.Idle);
                       this.TriggerCallIdle();
                       return;
                    }

                    break;
            }

            if ((a_flags & enumCallStateFlags.CSA_CAMPEDON) != 0)
            {
                if ((a_flags & enumCallStateFlags.CSA_OUTCALL) != 0)
                    this.SetState(CallState.ConnectingCampedon);
                else if ((a_flags & enumCallStateFlags.CSA_RINGBACK) != 0)
                    this.SetState(CallState.ConnectingRingback);
            }
            else if ((a_state & enumCallStates.CS_SIGNALLING) != 0 && (a_flags & enumCallStateFlags.CSA_OUTCALL) != 0)
                this.SetState(CallState.RingingCampedon);

            if (a_state == enumCallStates.CS_IDLE)
            {
                this.TriggerCallIdle();
            }
        }

        private static readonly TimeSpan TriggerCallIdleDelay = TimeSpan.FromSeconds(2);
        /// <summary>
        /// Asks the root to remove this call by Id, passing TriggerCallIdleDelay as the delay.
        /// </summary>
        protected void TriggerCallIdle()
        {
            this.Root.RemoveCall(this.Id, TriggerCallIdleDelay);
        }

        #region Handler callback methods

        public virtual async Task SetSDPAsync(string a_sdp)
        {
            // Null, empty or whitespace SDP is rejected before any request is built.
            if (string.IsNullOrWhiteSpace(a_sdp))
                throw new ArgumentNullException(nameof(a_sdp));

            try
            {
                // Sends a StartMedia request carrying the SDP, this call's guid and the root's
                // softphone guid; failures are logged and rethrown.
                await this.Root.FireRequest(new OperationData(
                        this.Id.Guid,
                        DataType.Sdp,
                        a_sdp,
                        SoftphoneXmlLib.Action.StartMedia,
                        this.Root.SoftphoneGuid.Guid,
                        SoftphoneXmlLib.Status.None,
                        null,
                        null)
                    )
                    .ContinueWithThreadPool();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }

        public virtual async Task<string> GetSDPAsync(string a_sdp)
        {
            if (string.IsNullOrWhiteSpace(a_sdp))
                throw new ArgumentNullException(nameof(a_sdp));

            // SDP can only be fetched while the call is Connected.
            if (State != CallState.Connected)
                throw new InvalidOperationException("Invalid state");

            try
            {
                var r = await this.Root.ExecuteRequest(new OperationData(
                            this.Id.Guid,
                            DataType.Sdp,
                            a_sdp,
                            SoftphoneXmlLib.Action.DisableMedia,
                            this.Root.SoftphoneGuid.Guid,
                            SoftphoneXmlLib.Status.None,
                            null,
                            null)
                        )
                    .ContinueWithThreadPool();
                // A null response yields null rather than an exception.
                return r?.Data;
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
                throw;
            }
        }

        public override string ToString()
        {
            return $"ATTSoftphoneCallBase({Id}, {SignallingCall})";
        }
        protected override void Dispose(bool a_disposing)
        {
          // Unsubscribing stops the signalling call from calling into this disposed object.
          if (m_call != null)
              m_call.OnCallChange -= this.signalling_OnCallChange;

            // Diagnostic text includes server messages, since GetDiagnosticText defaults to
            // a_withServer=true.
            Log.TRACE(() => $"{this}: {GetDiagnosticText()}");

            Log.TRACE(() => $"{this}: #DIAGNOSTIC#{ShortId}#END#");
            base.Dispose(a_disposing);
        }
        #endregion // Handler callback methods
        protected override void UpdateActive()
        {
            this.Root.UpdateActive();
        }
        public override bool EarlyMediaEnabled
        {
            get
            {
                // While the flag is unset, the connection's call is checked on each read; any
                // exception leaves the result false.
                if (!m_earyMediaEnabled)
                {
                    try
                    {
                        var call = this.Root.Connection?.Line.Find(this.Id);
                        if (call != null && (call.Flags2 & enumCallStateFlags2.CSA2_EARLY_MEDIA) != 0)
                            m_earyMediaEnabled = true;
                    }
                    catch { }
                }
                return m_earyMediaEnabled;
            }
        }

        protected override (DateTime time,string message)[] GetServerDiagnostic(out TimeSpan? a_clientToServerClockDifference)
        {
            a_clientToServerClockDifference = null;
            try
            {
              // A missing connection or a lookup failure returns null and leaves the clock
              // difference null.
              var srv = this.Root.Connection?.GetServerDiagnostic(this.Id);
              if (srv != null && srv.Length > 0)
              {
                // The clock difference is only fetched when the server returned messages; the base
                // class subtracts it from server timestamps.
                a_clientToServerClockDifference = this.Root.Connection.GetClientToServerClockDifference(true);
              }
              return srv;
            }
            catch
            {
            }
            return null;
        }
    }

    public static class Extensions
    {
        /// <summary>
        /// Tells if an init state represents a complete active Call lifecycle
        /// (invalid = early incoming might have been setup, but processing was not compltete).
        /// </summary>
        public static bool IsActiveCall(this ATTSoftphoneCallBase.CallInitState a_initState)
        {
         // New and EarlyIncoming are not active; an early incoming call becomes active only once
         // InitIncomingAsync moves it to Incoming.
         switch (a_initState)
         {
             case ATTSoftphoneCallBase.CallInitState.Incoming:
             case ATTSoftphoneCallBase.CallInitState.Outgoing:
                 return true;
         }

         return false;
        }
        public static bool IsActiveCallForLocalAudioSource(this ATTSoftphoneCallBase a_call)
        {
            // A null call fails this check through the null-conditional access.
            if (a_call?.State != ATTSoftphoneCallBase.CallState.Connected)
                return false;
            // A missing signalling call counts as state 0 and so returns false.
            return ((a_call.SignallingCall?.State ?? 0) & (enumCallStates.CS_DIALING | enumCallStates.CS_SIGNALLING | enumCallStates.CS_IDLED)) !=0;
        }
    }

}
