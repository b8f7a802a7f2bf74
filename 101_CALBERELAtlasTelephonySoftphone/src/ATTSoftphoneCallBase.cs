using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.SoftphoneXmlLib;
using CALBEREL.Atlas.TPL;

namespace CALBEREL.Atlas.Telephony.Softphone
{
    /// <summary>
    /// Abstract base class for a call handled by a soft phone plugin.
    /// </summary>
    public abstract class ATTSoftphoneCallBase : IDisposable
    {
        public readonly IATLog Log;

        // Generic unique ID that identifies the call.
        // Each ATTSoftphoneCallBase instance that represents the same call will always have the same ID.
        public readonly ATGuid Id;
        /// <summary>
        /// Process-wide sequence number used to tag log lines; unlike Id, it differs for every
        /// instance even when two instances share the same Id.
        /// </summary>
        public readonly long ShortId;
        private static long s_id = 0;

        #region Initialization

        #region States

        public enum CallInitState
        {
            New = 0,
            Outgoing,
            EarlyIncoming,
            Incoming
        }

        /// <summary>
        /// Stored as int rather than as the enum so Interlocked.CompareExchange can claim the value
        /// atomically.
        /// </summary>
        private int m_origin;
        private int m_initState; // see CallInitState

        /// <summary>
        /// Indicates whether this is a incoming or outgoing call.
        /// </summary>
        public enum CallOrigin
        {
            Unknown = 0,
            Incoming,
            Outgoing
        }
        
        #endregion // States

        public ATTSoftphoneCallBase(ATGuid a_callId, IATLog a_log)
        {
            Id = a_callId;
            // Interlocked so instances built concurrently still get distinct values; the first
            // instance gets 1.
            ShortId = Interlocked.Increment(ref s_id);
            Log = a_log.Verify();
        }

        public CallOrigin Origin => (CallOrigin)m_origin;

        public CallInitState InitState => (CallInitState)m_initState;

        /// <summary>
        /// Sets the origin to indicate this is a incoming or outgoing call.
        /// </summary>
        /// <param name="a_origin">Incoming or outgoing.</param>
        internal void SetOrigin(CallOrigin a_origin)
        {
            // Origin can be set only once, and only while it is still Unknown. Passing Unknown
            // succeeds but leaves it unset, so a later call can still set it.
            if (Interlocked.CompareExchange(ref m_origin, (int)a_origin, (int)CallOrigin.Unknown) != (int)CallOrigin.Unknown)
                throw new InvalidOperationException("Already initialized");
        }
        #endregion // Initialization

        #region State

        /// <summary>
        /// The numeric order is the allowed direction of travel: SetState accepts only higher
        /// values. For example, Busy (7) may follow Connected (6), but Ringing (4) may not. Idle is
        /// last, so nothing can follow it.
        /// </summary>
        public enum CallState
        {
            New = 0,
            Connecting,
            ConnectingRingback,
            ConnectingCampedon,
            Ringing,
            RingingCampedon,
            Connected,
            Busy,
            Failed,
            Disconnected,
            Idle
        }

        private readonly object m_lockState = new object();

        // http://msdn.microsoft.com/en-us/library/ms171970.aspx
        // V1.0 http://msdn.microsoft.com/en-us/library/7szk8hy6.aspx
        public sealed class StateChangedEventArgs : EventArgs
        {
            public StateChangedEventArgs(CallState a_oldState, CallState a_newState)
            {
                OldState = a_oldState;
                NewState = a_newState;
            }

            // Old mode that is set.
            public CallState OldState
            {
                get; private set;
            }

            // New mode that is set.
            public CallState NewState
            {
                get; private set;
            }
        }

        private CallState m_state;

        public CallState State => m_state;

        protected internal bool SetState(CallState a_newState)
        {
            CallState oldState;
            lock (m_lockState)
            {
                // Equal or lower states are rejected without raising an event, so repeated or
                // stale reports are harmless.
                if (a_newState <= m_state)
                    return false;

                oldState = m_state;
                m_state = a_newState;
            }

            // Raised outside the lock so handlers can call back into this object. Two concurrent
            // changes may therefore raise their events in either order.
            RaiseStateChanged(oldState, a_newState);
            return true;
        }

        #endregion // State

        #region Busy

        /// <summary>
        /// Gets whether early media is enabled.
        /// If EarlyMediaEnabled==false the call was accepted too early (we don't know anything yet).
        /// </summary>
        public virtual bool EarlyMediaEnabled => m_earyMediaEnabled;
        protected bool m_earyMediaEnabled;

        #endregion

        #region Ice Servers

        protected ATUri[] m_iceServers;

        internal void SetIceServers(ATUri[] a_iceServers)
        {
            m_iceServers = a_iceServers;
        }

        #endregion

        #region Signalling

        protected IATTCall m_call;

        /// <summary>
        /// Gets the signalling call.
        /// May be null because we don't have a signalling call yet or already lost it (call was disconnected).
        /// </summary>
        public IATTCall SignallingCall => m_call;

        /// <summary>
        /// Trys to attach to the signalling call instance if it is not attached yet.
        /// </summary>
        /// <returns>True if signalling call is attached (already or by method call).</returns>
        internal abstract bool AttachSignalling();

        #endregion // Signalling
        #region Handler callback methods

        /// <summary>
        /// Initializes an outgoing call
        /// by requesting a local SDP offer from the connection.
        /// </summary>
        /// <returns>SDP offer.</returns>
        public virtual Task<(string, Func<Exception, Task>)> InitOutgoingAsync()
        {
            if (Origin != CallOrigin.Outgoing)
                throw new InvalidOperationException("Invalid origin");

            // Outgoing setup may run only once, and only from New. Any second attempt throws.
            if (Interlocked.CompareExchange(ref m_initState, (int)CallInitState.Outgoing, (int)CallInitState.New) != (int)CallInitState.New)
                throw new InvalidOperationException("Already initialized");
            UpdateActive();
            // The base supplies no offer and no callback; derived classes provide them.
            return Task.FromResult<(string, Func<Exception, Task>)>((null, null));
        }

        /// <summary>
        /// Receive early SDP from an incoming call.
        /// </summary>
        /// <param name="a_sdp">Early SDP from incoming call.</param>
        public virtual Task EarlyInitIncomingAsync(string a_sdp)
        {
            if (Origin != CallOrigin.Incoming)
                throw new InvalidOperationException("Invalid origin");

            // Early setup is allowed only from New, so it cannot follow a full incoming setup.
            if (Interlocked.CompareExchange(ref m_initState, (int)CallInitState.EarlyIncoming, (int)CallInitState.New) != (int)CallInitState.New)
                throw new InvalidOperationException("Already initialized");

            return Task.FromResult(false);
        }

        /// <summary>
        /// Initializes an incoming call
        /// by setting and processing the remote SDP offer.
        /// </summary>
        /// <param name="a_sdp">The remote SDP offer.</param>
        public virtual Task<(string, Func<Exception, Task>)> InitIncomingAsync(string a_sdp)
        {
            if (Origin != CallOrigin.Incoming)
                throw new InvalidOperationException("Invalid origin");

            // Ignore early state because we will still need to process remote SDP...
            Interlocked.CompareExchange(ref m_initState, (int)CallInitState.EarlyIncoming, (int)CallInitState.New);
            // The step above moves New to EarlyIncoming, so calls with and without early SDP both
            // pass here. Only this transition succeeds once; a repeat throws.
            if (Interlocked.CompareExchange(ref m_initState, (int)CallInitState.Incoming, (int)CallInitState.EarlyIncoming) != (int)CallInitState.EarlyIncoming)
                throw new InvalidOperationException("Already initialized");

            UpdateActive();
            return Task.FromResult<(string, Func<Exception, Task>)>((null,null));
        }

        public abstract Task ReceiveSDPAsync(string a_sdp);

        public abstract Task CancelAsync();

        protected abstract void UpdateActive();

        protected internal virtual void AnswerCallPending()
        {
        }

        #endregion // Handler callback methods

        #region RaiseXyz

        /// <summary>
        /// Fires StateChanged event.
        /// Overriden in derived classes to fire the own OnXyz event first.
        /// </summary>
        protected virtual void RaiseStateChanged(CallState a_oldState, CallState a_newState)
        {
            ATCSServices.SaveInvoke(StateChanged, this, new StateChangedEventArgs(a_oldState, a_newState));
        }


        #endregion // RaiseXyz

        public event EventHandler<StateChangedEventArgs> StateChanged;


        #region IDisposable
        
        /// <summary>
        /// Entries are kept in strictly increasing time order. The list also serves as the lock for
        /// itself.
        /// </summary>
        private readonly List<(DateTime time,string message,bool resetTimer)> m_diagnostic = new List<(DateTime time, string message, bool resetTimer)>();
        private static readonly Comparer<(DateTime time, string message, bool resetTimer)> DiagnosticComparer = new DiagnosticComparerImpl();
        private class DiagnosticComparerImpl : Comparer<(DateTime time,string message,bool resetTimer)>
      {
          public override int Compare((DateTime time, string message, bool resetTimer) x, (DateTime time, string message, bool resetTimer) y)
          {
              // Orders by time only. List.Sort is unstable, so merged entries with equal times may
              // come out in any order.
              return x.time.CompareTo(y.time);
          }
      }




        /// <summary>
        /// Finalizes the object.
        /// </summary>
        ~ATTSoftphoneCallBase()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases all the resources used by this instance.
        /// </summary>
        /// <param name="a_disposing"><b>true</b> to release both managed and unmanaged resources;</br>
        /// <b>false</b> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool a_disposing)
        {
        }
        #endregion // IDisposable

        protected internal void AddDiagnosticMesssage(string a_message,bool a_resetTimer=false,DateTime? a_messageTimeUtc=null,bool a_trace=false)
        {
	        // Blank messages are dropped and never recorded.
	        if (string.IsNullOrWhiteSpace(a_message)) 
		        return;
	        lock(m_diagnostic)
	        {
                var time = a_messageTimeUtc ?? DateTime.UtcNow;
                // Forces strictly increasing times, even for an explicit time. If the last entry
                // is 10:00:00.500 and the new one is 10:00:00.500 or earlier, it is stored as
                // 10:00:00.501.
                if(m_diagnostic.Count > 0 && time <= m_diagnostic[m_diagnostic.Count-1].time)
                    time = m_diagnostic[m_diagnostic.Count-1].time + TimeSpan.FromMilliseconds(1);

                m_diagnostic.Add((time,a_message,a_resetTimer));
		        if (a_trace)
		        {
			        if (a_resetTimer)
				        Log.TRACE(()=>$"#DIAGNOSTIC#{ShortId}# {a_message} (TimerReset {time:HH:mm:ss.fff} UTC)");
			        else
			        {
				        // The search includes the entry just added, but this branch only runs when
				        // that entry is not a reset, so it finds the previous reset. With no
				        // reset, the default tuple has resetTimer false and no elapsed time is
				        // logged.
				        var msg = m_diagnostic.LastOrDefault(x=>x.resetTimer);
				        if (msg.resetTimer)
                            Log.TRACE(()=>$"#DIAGNOSTIC#{ShortId}# {a_message} (Elapsed {(time - msg.time).TotalMilliseconds:0} ms)");
				        else
					        Log.TRACE(()=>$"#DIAGNOSTIC#{ShortId}# {a_message}");
			        }
		        }
	        }
        }

        protected virtual (DateTime time, string message)[] GetServerDiagnostic(out TimeSpan? a_clientToServerClockDifference)
        {
            a_clientToServerClockDifference = null;
            return null;
        }

        public List<(DateTime time,TimeSpan elapsed,string message)> GetDiagnosticMessages(bool a_withServer=true)
      {
          return GetDiagnosticMessages(a_withServer,out _);
        }
        private List<(DateTime time,TimeSpan elapsed,string message)> GetDiagnosticMessages(bool a_withServer,out TimeSpan? a_clientToServerClockDifference)
        {
          a_clientToServerClockDifference=null;
          List<(DateTime time,string message,bool resetTimer)>  msg;
          lock(m_diagnostic)
          {
              // Copied under the lock so that the server query and the sort run without holding
              // it.
              msg = (from x in m_diagnostic
	              select (x.time,"CLT: " +  x.message,x.resetTimer)).ToList();
          }

          if (a_withServer)
          {
	          var srv = GetServerDiagnostic(out a_clientToServerClockDifference);
	          if (srv != null)
	          {
		          var clientToServerClockDifference =TimeSpan.Zero;
		          if(a_clientToServerClockDifference!=null)
			          clientToServerClockDifference = (TimeSpan)a_clientToServerClockDifference;

                  // Server times are shifted onto the client clock. For example, a server time of
                  // 12:00:05.000 with a difference of 2 s becomes 12:00:03.000. A null difference
                  // leaves them unshifted. Server entries never reset the timer.
                  srv.ForEach(x=>msg.Add((x.time - clientToServerClockDifference, "SRV: " +  x.message,false)));
	          }
          }

          // Returns null, not an empty list, when there is nothing from either side.
          if(msg.Count == 0)
	          return null;

          // Sorting is needed because server entries interleave with client entries.
          msg.Sort(DiagnosticComparer);
          // Elapsed is measured from the earliest entry until the first reset entry; each reset
          // entry then restarts it at 0.
          var resetTime = msg[0].time;
          var r = new List<(DateTime time,TimeSpan elapsed,string message)>();
          foreach (var x in msg)
          {
	          if(x.resetTimer)
		          resetTime = x.time;
	          r.Add((x.time,x.time - resetTime,x.message));
          }

          return r;
        }

        public string GetDiagnosticText(bool a_withServer=true)
      {
          var m = GetDiagnosticMessages(a_withServer,out var clientToServerClockDifference);
          if (m == null || m.Count == 0)
	          return $"{this}: <empty>";

          var result = new System.Text.StringBuilder();
          var cltToSrvDelta = "<null>";
          if (clientToServerClockDifference!=null)
	          cltToSrvDelta = $"{(int)((TimeSpan) clientToServerClockDifference).TotalMilliseconds}";
          result.AppendLine($"SOFTPHONE CALL #DIAGNOSTIC#{ShortId}# TimerStart {m[0].time:HH:mm:ss.fff} UTC, clientToServerClockDifference={cltToSrvDelta}, {this}");

	        var last = m[0].time;
	        var lastElapsed = m[0].elapsed;
	        foreach (var msg in m)
	        {
		        // A drop in elapsed marks a reset entry; the gap since the previous reset, or
		        // since the first entry, is printed. A reset whose predecessor also had elapsed 0
		        // prints no TimerReset line.
		        if (msg.elapsed < lastElapsed)
		        {
                    result.AppendLine($"{(msg.time - last).TotalMilliseconds:00000} ms: TimerReset {msg.time:HH:mm:ss.fff} UTC");
			        last = msg.time;
		        }
		        lastElapsed = msg.elapsed;
		        result.AppendLine($"{msg.elapsed.TotalMilliseconds:00000} ms: {msg.message}");
	        }
	        return result.ToString();
        }
    }
}
