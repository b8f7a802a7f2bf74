/*
 * Implements the pending asynchronous operations of the telephony client, on top of
 * ATAsyncResultVoid. Every operation gets a process-unique key and is registered with ATTCltRoot
 * while pending; it is removed again on completion or on Reset. Work runs in a task that carries
 * the caller's softphone thread context, and a fixed 50-second timer completes the operation with
 * a localized timeout error. Subclasses add state for new calls, line opening and conference
 * setup.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Softphone;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
    internal class AsyncOperation : ATAsyncResultVoid
    {
        public readonly static TimeSpan Timeout = TimeSpan.FromSeconds(50);

        /// <summary>
        /// The counter is seeded from the current UTC time, so keys differ across runs, and it is
        /// incremented atomically, so concurrent constructions never get the same key.
        /// </summary>
        private static long s_uniqueKey = DateTime.UtcNow.ToBinary();
        private static long UniqueKey => Interlocked.Increment(ref s_uniqueKey);
        public readonly long Key = UniqueKey;

        public AsyncOperation(string a_function, AsyncCallback a_asyncCallback, object a_state) 
            : base(a_function, a_asyncCallback, a_state, 1)
        {
            // Registration happens after AsyncKey is set, so the registry never sees an operation
            // without its key.
            AsyncKey = "async" + Key;
            ATTCltRoot.PushAsyncOperation(this);
        }
        public AsyncOperation(string a_function, AsyncCallback a_asyncCallback, object a_state, int a_asyncCount)
            : base(a_function, a_asyncCallback, a_state, a_asyncCount)
        {
            AsyncKey = "async" + Key;
            // The base constructor may already have marked the operation completed, and such an
            // operation is not registered, so nothing would remove it later.
            if (!IsCompleted)
                ATTCltRoot.PushAsyncOperation(this);
        }

        public static new AsyncOperation ValidateEndFunction(string a_function, IAsyncResult a_result)
        {
            return (AsyncOperation)ATAsyncResultVoid.ValidateEndFunction(a_function, a_result);
        }
        public string AsyncKey { get; private set; }

        public object Result { get; set; }

        /// <summary>
        /// Restarts the timer and the wait handle and removes the operation from the registry, so
        /// it can be started and registered afresh.
        /// </summary>
        public void Reset()
        {
            ResetTimer();
            ResetWait();
            ATTCltRoot.PopAsyncOperation(Key);
        }

        protected override void OnCompleted()
        {
            // Unregistering before the base completion callbacks run means no callback can find
            // this finished operation in the registry.
            ATTCltRoot.PopAsyncOperation(Key);
            base.OnCompleted();
        }

        /// <summary>
        /// activate thread context for action
        /// </summary>
        public void StartAsync(Action a_action, Action a_actionFailed = null)
        {
            // The context is read on the calling thread; inside the task it is applied, and it is
            // cleared in finally so the pool thread does not keep it for later work, even when the
            // action throws.
            var ctxSoftphone = ATTCltRoot.SoftphoneThreadContext;
            base.StartAsync(new Task(() =>
                                {
                                    ATTCltRoot.SetSoftphoneThreadContext(ctxSoftphone);
                                    try { a_action?.Invoke(); }
                                    finally { ATTCltRoot.SetSoftphoneThreadContext(a_context: null); }
                                }
                            , TaskCreationOptions.PreferFairness)
                              , a_actionFailed
                              , Timeout);
        }
        public void StartTimer()
        {
            base.StartTimer(Timeout);
        }
        public override void HandleTimeout()
        {
            // The error carries the function name, or "?" when none was given.
            SetAsCompleted(CreateTimeoutException(Function), false, true, false);
        }

        public static Exception CreateException(enumTelErrors a_nError, string a_sText)
        {
            (string text, bool localized, string data) = Services.ParseAndLocalizeError(a_nError, a_sText);
            ATTCommonException e = new ATTCommonException(a_nError, Services.CreateFormatString(text), new Exception(a_sText));
            e.IsLocalized = localized;
            e.MessageData = data;
            return e;
        }
        public static Exception CreateTimeoutException(string a_source = null)
        {
            return new ATTCommonException(enumTelErrors.TEL_ERROR_PENDING, ResX.Ids_Ex_AsyncTimeoutObj(a_source ?? "?"))
            {
                IsLocalized = true,
            };
        }
    }
    internal class AsyncNewCallOperation : AsyncOperation
    {
        public AsyncNewCallOperation(string a_function, AsyncCallback a_asyncCallback, object a_state, int a_count, ATTMakeCallParams a_makeCallParams)
            : base(a_function, a_asyncCallback, a_state)
        {
            // One guid is made per call through the call parameters; the Calls slots start null
            // and are filled later.
            CallGuids = new ATGuid[a_count];
            Calls = new IntCall[a_count];
            for (int i = 0; i < a_count; i++)
                CallGuids[i] = a_makeCallParams.NewCallGuid(i);
        }
        public static new AsyncNewCallOperation ValidateEndFunction(string a_function, IAsyncResult a_result)
        {
            return (AsyncNewCallOperation)ATAsyncResultVoid.ValidateEndFunction(a_function, a_result);
        }
        public ATGuid[] CallGuids { get; private set; }
        public IntCall[] Calls { get; private set; }
        public int? ConfMasterIndex { get; set; }
        public int? ConfChildIndex { get; set; }

        /// <summary>
        /// These conference accessors return null until their index is set; for example
        /// ConfMasterIndex = 1 yields Calls[1] and CallGuids[1].
        /// </summary>
        public IntCall ConfMaster => ConfMasterIndex != null ? Calls[ConfMasterIndex.Value] : null;
        public ATGuid? ConfMasterGuid => ConfMasterIndex != null ? CallGuids[ConfMasterIndex.Value] : (ATGuid?)null;
        public string ConfMasterGuidString => ConfMasterIndex != null ? CallGuids[ConfMasterIndex.Value].ToString() : null;
        public IntCall ConfChild => ConfChildIndex != null ? Calls[ConfChildIndex.Value] : null;
        public ATGuid? ConfChildGuid => ConfChildIndex != null ? CallGuids[ConfChildIndex.Value] : (ATGuid?)null;
        public string ConfChildGuidString => ConfChildIndex != null ? CallGuids[ConfChildIndex.Value].ToString() : null;
    }
    internal class AsyncOpenLineOperation : AsyncOperation
    {
        public AsyncOpenLineOperation(AsyncCallback a_asyncCallback, object a_state, string a_debugInfo)
            : base(/*dbg*/"OpenLine", a_asyncCallback, a_state)
        {
            DebugInfo = a_debugInfo;
        }

        public string DebugInfo { get; private set; }
        public static new AsyncOpenLineOperation ValidateEndFunction(IAsyncResult a_result)
        {
            return (AsyncOpenLineOperation)ValidateEndFunction(/*dbg*/"OpenLine", a_result);
        }
        /// <summary>
        /// Acts as a line-state event handler: a line with service status completes the operation
        /// without error.
        /// </summary>
        public void OnPreLineChange(object a_sender, ATEventArg<Tuple<enumLineStates, Exception>> a_args)
        {
            var line = a_sender as IATTLineBase;
            if (line.HasServiceStatus)
            {
                SetAsCompleted(/*error*/null, false);
                return;
            }

            var lineStatus = a_args.Data.Item1;
            // Any one of these state bits ends the wait, with the event's exception (possibly
            // null) as the result; other states leave the operation pending for the next event.
            if ((lineStatus & (enumLineStates.LS_CONNECTED
                               | enumLineStates.LocalHold | enumLineStates.LocalHoldConference
                               | enumLineStates.LS_ONHOOK | enumLineStates.LSA_SIGNALLING
                               | enumLineStates.RemoteHold | enumLineStates.RemoteHoldConference
                               )) != 0
               )
            {
                SetAsCompleted(a_args.Data.Item2, false);
                return;
            }
        }
    }
    internal class AsyncSetupConferenceOperation : AsyncOperation
    {
        public AsyncSetupConferenceOperation(string a_function, AsyncCallback a_asyncCallback, object a_state)
            : base(a_function, a_asyncCallback, a_state)
        {
            // Each setup starts with a fresh conference guid and standalone mode, which callers
            // may overwrite before completion.
            Guid = ATGuid.NewGuid();
            Mode = (int)enumConferenceCreateMode.Standalone;
        }
        public static new AsyncSetupConferenceOperation ValidateEndFunction(string a_function, IAsyncResult a_result)
        {
            return (AsyncSetupConferenceOperation)ATAsyncResultVoid.ValidateEndFunction(a_function, a_result);
        }
        public ATGuid Guid { get; set; }
        public ATTConferenceRoom Room { get; set; }
        public int Mode { get; set; }
    }
}
