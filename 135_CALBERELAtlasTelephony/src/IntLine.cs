/*
 * Represents one telephony line on top of a client connection. It opens and closes the line
 * through the telephony client and keeps a COM phone-snapshot object. The server pushes serialized
 * state into that snapshot, and the line turns the snapshot's change events into call, line, agent
 * and phone events for subscribers. Call objects live in two lists: calls created locally for a
 * pending dial or pickup wait in the new-calls list, and calls found in the snapshot or published
 * move to the main list. Caps data (name, address, dial-parameter guid) is fetched lazily from the
 * PBX and cached under a reader-writer lock. Most operations require Open first, and each
 * Begin/End pair is wrapped by a Task-returning Async method.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Softphone;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
    public class IntLine : IATTLine, ILineConnection
    {
        #region -- Constructor/Dispose --

        /// <summary>
        /// Instance logger used for TRACE output; failures and assertions in this class go to the
        /// static ATTCltRoot.Log instead.
        /// </summary>
        internal readonly IATLog Log;

        /// <summary>
        /// Root connection: supplies the telephony client, every access-right check (the AC*
        /// calls), CNO services and async-operation lookup.
        /// </summary>
        readonly IntCltConnection m_root;
        /// <summary>
        /// Owning virtual line; its Guid keys the access checks, and Contains(this) decides whether
        /// this line object is still valid.
        /// </summary>
        readonly IntVirtualLine m_virtualLine;
        /// <summary>
        /// The line guid and its string form are kept in step; FireOnPBXLineChange replaces both
        /// together when the PBX moves the line.
        /// </summary>
        ATGuid m_guid;
        string m_guidStr;
        /// <summary>
        /// Caps fields: GetPBXLineInfo writes name, address and provider directly through out
        /// parameters inside UpdateCaps, under the caps write lock.
        /// </summary>
        string m_sName;
        string m_sAddress;
        string m_sProvider;
        /// <summary>
        /// Cached line number, built by UpdateCaps only after a non-empty name was received;
        /// AddressNumber builds a temporary one while this is null.
        /// </summary>
        ATTCallNumber m_cnoAddress;
        /// <summary>
        /// Primary-line flag, forced to false for system virtual lines in the constructor; it is
        /// the default answer offered to OnPBXLineChange handlers.
        /// </summary>
        bool m_bPimaryLine;
        /// <summary>
        /// Cached FMC feature data, rebuilt by GetFeatureFmc and refreshed by UpdateFeatureFmc when
        /// an FMC feature change arrives.
        /// </summary>
        ATTFmcData m_fmcData;
        /// <summary>
        /// Current event filter: sent with OpenLine and UpdateLine, and passed to ModifyData and
        /// FireEvents on every snapshot. It is replaced by reference, except that a null update
        /// resets this instance in place.
        /// </summary>
        ATTEventFilter m_eventFilter = new ATTEventFilter();
        /// <summary>
        /// Guards the snapshot object and the sink mask. Recursion is allowed because InternalClose
        /// and FireOnPhoneSnapshot enter the write lock from an upgradeable read lock and then call
        /// InitSnapShotSinks, which enters the write lock again.
        /// </summary>
        ReaderWriterLockSlim m_activeSnapShotLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        /// <summary>
        /// Tick of the last OpenLine request; 0 means the line was never opened, which LastOpenCall
        /// reports as TimeSpan.MaxValue.
        /// </summary>
        long m_lastOpen;

        /// <summary>
        /// Set by Open before the server request and reset by InternalClose or a failed Open;
        /// IsOpen reads it without waiting.
        /// </summary>
        readonly ManualResetEvent m_OpenEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set while the line state carries an out-of-service bit; WaitServiceStatus blocks on it.
        /// </summary>
        readonly ManualResetEvent m_ServiceStatusEvent = new ManualResetEvent(false);
        /// <summary>
        /// Set while the line state carries LSA_INSERVICE or LS_CONNECTED; WaitInService blocks on
        /// it.
        /// </summary>
        readonly ManualResetEvent m_InServiceEvent = new ManualResetEvent(false);

        /// <summary>
        /// Index of the last snapshot event; -1 means no index yet. Open and InternalClose both
        /// reset it.
        /// </summary>
        int m_nEventIdx = -1;
        /// <summary>
        /// Records which snapshot events already have a handler attached, so InitSnapShotSinks
        /// subscribes each handler only once per snapshot lifetime.
        /// </summary>
        [Flags]
        enum SinkMask
        {
            Empty = 0,
            CallChange = 0x01,
            LineChange = 0x02,
            AgentChange = 0x04,
            PhoneChange = 0x08,
        }
        SinkMask m_activeSnapShotSinks;
        PhoneSnapShotClass m_activeSnapShotObject;
        /// <summary>
        /// Creates the snapshot lazily with a double-checked write lock and builds the COM object
        /// on an MTA thread. The field is assigned nowhere else, so once created the same object
        /// serves the line for its whole life; InternalClose only empties it with Clear.
        /// </summary>
        PhoneSnapShotClass ActiveSnapShot
        {
            get
            {
                if (m_activeSnapShotObject == null)
                {
                    // Taking the write lock here is valid even when the caller already holds the
                    // upgradeable or write lock, because the lock supports recursion.
                    m_activeSnapShotLock.EnterWriteLock();
                    try
                    {
                        if (m_activeSnapShotObject == null)
                        {
                            m_activeSnapShotObject = Services.InvokeOnMTA((Func<PhoneSnapShotClass>)Services.CreatePhoneSnapShotClass);
                        }
                    }
                    finally { m_activeSnapShotLock.ExitWriteLock(); }
                }
                return m_activeSnapShotObject;
            }
        }
        /// <summary>
        /// Agent wrapper, created on first access of the Agent property; snapshot agent events are
        /// routed to it.
        /// </summary>
        IntAgent m_agent;
        /// <summary>
        /// Phone wrappers. The first entry is the main phone returned by Phone, and any further
        /// entries are softphones added with their own guid. RemovePhone refuses to remove the
        /// first entry.
        /// </summary>
        readonly ATThreadSafeList<IntPhone> m_phones = new ATThreadSafeList<IntPhone>();
        /// <summary>
        /// Tick of the last PBX caps lookup, used to skip lookups made within 500 ticks of each
        /// other.
        /// </summary>
        long m_capsLastUpdate;
        readonly ReaderWriterLockSlim m_capsLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);
        /// <summary>
        /// Empty until the first UpdateCaps. An empty value bypasses the 500-tick throttle, so caps
        /// are fetched at least once.
        /// </summary>
        ATGuid m_guidDialParam = ATGuid.EmptyGuid();
        /// <summary>
        /// Calls that have a snapshot handle or have been published; EvtOnCallChange and
        /// FindCall(int) look only here.
        /// </summary>
        readonly ATThreadSafeList<IntCall> m_listCalls = new ATThreadSafeList<IntCall>();
        /// <summary>
        /// Placeholders created by CreateNewCall for pending MakeCall, assisted-call or pickup
        /// operations; PublishNewCall moves them into the main list.
        /// </summary>
        readonly ATThreadSafeList<IntCall> m_listNewCalls = new ATThreadSafeList<IntCall>();


        /// <summary>
        /// Contacts no server; caps stay empty until the first UpdateCaps, which any caps-reading
        /// property triggers through AutoUpdateCaps.
        /// </summary>
        internal IntLine(IntCltConnection a_root, IntVirtualLine a_virtualLine, ATGuid a_guid,
            string a_sName, string a_sAddress, string a_sProvider, bool a_bPimaryLine)
        {
            Log = ATLogVerifier.Verify(a_root?.Log);
            m_root = a_root;
            m_virtualLine = a_virtualLine;
            m_guid = a_guid;
            m_guidStr = a_guid.ToString();
            m_sName = a_sName;
            m_sAddress = a_sAddress;
            m_sProvider = a_sProvider;
            // The virtual line is dereferenced here, so a null a_virtualLine fails construction.
            m_bPimaryLine = a_bPimaryLine && (m_virtualLine.Type != enumVirtualLineType.VLTYPE_SYSTEM);

            // Dialtone and dialing calls start hidden, which lets MakeCall reuse an unpublished
            // dialtone call.
            HideDialtoneCalls = true;
        }

        // If disposing equals false, the method has been called by the runtime from inside the finalizer and you should not reference other objects. Only unmanaged resources can be disposed.
        ~IntLine()
        {
            Dispose(false);
        }
        bool m_disposed;
        /// <summary>
        /// Releases only the three wait handles and the two locks. It neither closes the line nor
        /// clears the snapshot, so Close should come first.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The m_disposed flag makes repeated calls no-ops; a_disposing is passed on so SafeDispose
        /// can tell finalizer calls apart.
        /// </summary>
        protected virtual void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                m_disposed = true;
                ATCSServices.SafeDispose(m_OpenEvent, a_disposing);
                ATCSServices.SafeDispose(m_ServiceStatusEvent, a_disposing);
                ATCSServices.SafeDispose(m_InServiceEvent, a_disposing);
                ATCSServices.SafeDispose(m_activeSnapShotLock, a_disposing);
                ATCSServices.SafeDispose(m_capsLock, a_disposing);
            }
        }
        #endregion -- Constructor/Dispose --

        #region -- Helpers --
        /// <summary>
        /// Reads CallInfos, which throws through ThrowCapsValid when the line has no name.
        /// </summary>
        internal bool CapsPartnerNumberHistory
        {
            get
            {
                return (CallInfos & enumCallInfo.CALLINFO_PARTNER_CALLS) != 0;
            }
        }
        internal string GuidStr
        {
            get
            {
                return m_guidStr;
            }
        }
        internal string GuidStrVirtualLine
        {
            get
            {
                return m_virtualLine.GuidStr;
            }
        }
        /// <summary>
        /// Read under the caps lock because UpdateCaps replaces the guid while holding the write
        /// lock.
        /// </summary>
        internal ATGuid GuidDialParam
        {
            get
            {
                m_capsLock.EnterReadLock();
                try
                {
                    return m_guidDialParam;
                }
                finally { m_capsLock.ExitReadLock(); }
            }
        }
        /// <summary>
        /// A null filter resets the current filter object in place to its defaults instead of
        /// replacing it. Either way, the result is pushed to the server when the line is open.
        /// </summary>
        void UpdateEventFilter(ATTEventFilter a_newEventFilter)
        {
            if (a_newEventFilter == null)
            {
                m_eventFilter.SetToDefault();
            }
            else
            {
                m_eventFilter = a_newEventFilter;
            }
            UpdateLine();
        }
        /// <summary>
        /// Does nothing while closed; Open sends the filter itself. AsyncLineKey tags the request
        /// so a server error returns through the line branch of FireOnLineError.
        /// </summary>
        void UpdateLine()
        {
            if (IsOpen)
            {
                m_root.TelephonyClient.UpdateLine(
                    GuidStrVirtualLine,
                    GuidStr,
                    (int)m_eventFilter.EventFilter,
                    (int)m_eventFilter.LineChangeFilter,
                    (int)m_eventFilter.PhoneChangeFilter,
                    (int)m_eventFilter.FeatureFilter,
                    (int)m_eventFilter.AgentChangeFilter,
                    (int)m_eventFilter.CallChangeFilter,
                    (int)m_eventFilter.CallInfoFilter,
                    (int)m_eventFilter.CallNumberFilter,
                    ATTCltRoot.AsyncLineKey);
            }
        }
        /// <summary>
        /// Subscribes only to what current listeners need. Agent state is included once an agent
        /// exists, and all phone changes plus the feature mask once any phone exists. With neither,
        /// the filter keeps only the ATTEventFilter defaults.
        /// </summary>
        ATTEventFilter CreateDefaultEventFilter()
        {
            ATTEventFilter ef = new ATTEventFilter();
            if (m_agent != null)
            {
                ef.AgentChangeFilter |= enumAgentChange.AC_STATE;
                ef.EventFilter |= enumEventFilter.EVTFLT_AGENTCHANGE;
            }
            if (m_phones.Count > 0)
            {
                // Casting ~0 enables every phone-change bit.
                ef.PhoneChangeFilter = (enumPhoneChange)(~0);
                ef.EventFilter |= enumEventFilter.EVTFLT_PHONECHANGE | enumEventFilter.EVTFLT_FEATURES;
                ef.FeatureFilter |= enumFeatures.FEATURE_MASK;
            }
            return ef;
        }
        /// <summary>
        /// Tears down in a fixed order. First it clears the event index and the three events, so
        /// IsOpen turns false at once. Then it idles the snapshot and fires those changes, detaches
        /// the sinks and clears the COM object. Next it idles any calls still listed, raises
        /// OnLineClose unless the reason is SCR_NONE, and finally closes each phone.
        /// </summary>
        void ILineConnection.InternalClose(enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason)
        {
            Log.TRACE("Line closed: {0}, {1}, {2}, {3}", new object[] { this, a_nError, a_sText, a_nReason });
            // Resetting the open event first makes snapshot pushes that arrive during teardown be
            // ignored by FireOnPhoneSnapshot.
            m_nEventIdx = -1;
            m_OpenEvent.Reset();
            m_ServiceStatusEvent.Reset();
            m_InServiceEvent.Reset();
            try
            {
                // FireEvents below runs after the write lock is released but while the upgradeable
                // lock is still held, so no other snapshot update can start until the idle events
                // have been dispatched.
                m_activeSnapShotLock.EnterUpgradeableReadLock();
                try
                {
                    // The getter creates the snapshot if it did not exist yet, so closing a
                    // never-opened line also builds the COM object; the null check only guards a
                    // null result from the factory.
                    var ss = ActiveSnapShot;
                    if (ss != null)
                    {
                        m_activeSnapShotLock.EnterWriteLock();
                        try
                        {
                            // Copies the current values into the old set before zeroing line
                            // state, phone state, display and call caps, so the events fired next
                            // report the drop to empty.
                            ss.CopyNewToOld();
                            ss.LineState = (enumLineStates)0;
                            ss.PhoneState = (enumPhoneStates)0;
                            ss.Display = "";
                            ss.ModifyCallCaps((enumCallStateFlags)0, (enumTransferModes)0, false);
                            // Every call handle in the snapshot is forced to CS_IDLE, so
                            // subscribers get an idle change for each call even though the server
                            // sent nothing.
                            var calls = (int[])ss.get_Calls(enumSortMode.SORTEMODE_NONE, enumFilterCalls.FC_NONE, enumCallChange.CC_EMPTY);
                            foreach (int hCall in calls)
                            {
                                ss.set_CallState(hCall, enumCallStates.CS_IDLE);
                            }

                            // Makes sure the handlers are attached, so the idle changes fired
                            // below reach EvtOnCallChange and the other handlers.
                            InitSnapShotSinks();
                        }
                        finally { m_activeSnapShotLock.ExitWriteLock(); }

                        ss.FireEvents(
                            m_eventFilter.EventFilter,
                            m_eventFilter.LineChangeFilter,
                            m_eventFilter.PhoneChangeFilter,
                            m_eventFilter.FeatureFilter,
                            m_eventFilter.AgentChangeFilter,
                            m_eventFilter.CallChangeFilter,
                            m_eventFilter.CallInfoFilter,
                            m_eventFilter.CallNumberFilter);
                    }
                }
                finally { m_activeSnapShotLock.ExitUpgradeableReadLock(); }
            }
            catch (Exception ex)
            {
                // A failed out-of-service report is only logged; the close continues with the
                // cleanup phase.
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.InternalClose", "OutOfService-Report failed: {0}", ex);
            }
            finally { }

            try
            {
                // This second phase runs in its own try with an empty catch, so a broken COM
                // object cannot stop the list cleanup and the OnLineClose event.
                m_activeSnapShotLock.EnterWriteLock();
                try
                {
                    var ss = ActiveSnapShot;
                    if (ss != null)
                    {
                        DeinitSnapShotSinks(ss);
                        ss.Clear(); // dispose of COM object
                    }
                }
                finally { m_activeSnapShotLock.ExitWriteLock(); }
            }
            catch { }

            // The idle events above normally empty the main list through EvtOnCallChange, which
            // removes idle calls; the assertion logs any calls left over.
            ATTCltRoot.Log.Assert(m_listCalls.Count == 0, "CALBEREL.Atlas.Telephony.IntLine.InternalClose", "expected count of calls != 0");
            // Remaining calls are taken through Swap and each gets a final CS_IDLE change with
            // every change bit set, so their subscribers see the end of the call.
            List<IntCall> list = m_listCalls.Swap(null);
            foreach (IntCall c in list)
            {
                c.FireOnCallChange(
                    enumCallStates.CS_IDLE,
                    (enumCallStates)0,
                    (enumCallStateFlags)0,
                    (enumCallStateFlags)0,
                    (enumCallChange)~0,
                    (enumCallNumbers)0,
                    (enumCallInfo)0);
            }

            // Local closes (Close, PBX line change) pass reason 0, and FireOnLineClose passes
            // SCR_NONE when the line was already closed; only the SCR_NONE case is excluded here.
            if (a_nReason != enumServiceChangeReason.SCR_NONE)
            {
                try
                {
                    if (OnLineClose != null)
                    {
                        // Only Item1 of the parsed result is handed to subscribers as the error
                        // text.
                        var nameAndErrMsg = Services.ParseAndLocalizeError(a_nError, a_sText);
                        OnLineClose(this, a_nError, nameAndErrMsg.Item1, a_nReason);
                    }
                }
                catch (Exception ex)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.InternalClose", "OnLineClose failed: {0}", ex);
                }
                finally { }
            }

            // Phones are closed last, over a copied list, so a phone that changes the list while
            // closing cannot break the loop.
            m_phones.ToList().ForEach(x => x.InternalClose());
        }
        /// <summary>
        /// Internal shortcut to the explicit interface member.
        /// </summary>
        internal CnoServiceClass CnoService
        {
            get { return ((ILineConnection)this).CnoService; }
        }
        /// <summary>
        /// Throws for a nameless line, then asks the root for the CNO service matching this line's
        /// dial-parameter guid.
        /// </summary>
        CnoServiceClass ILineConnection.CnoService
        {
            get
            {
                ThrowCapsValid();
                return m_root.GetCnoService(GuidDialParam);
            }
        }
        /// <summary>
        /// Only the main list is checked; placeholders still waiting in the new-calls list do not
        /// count.
        /// </summary>
        bool ILineConnection.HasActiveCalls
        {
            get
            {
                return m_listCalls.Any(x => x.State.IsActiveState());
            }
        }
        #endregion -- Helpers --

        #region -- Internal Array handling --


        /// <summary>
        /// Validity is checked before openness, so a line removed from its virtual line reports the
        /// invalid-object error even if it was open.
        /// </summary>
        internal void ThrowOpen()
        {
            ThrowValid();
            if (!IsOpen)
            {
                throw new ATTCltException(ResX.Ids_Ex_LineClosedObj);
            }
        }
        /// <summary>
        /// Reading Name may run a caps lookup first; an empty name after that lookup means the PBX
        /// does not know the line.
        /// </summary>
        internal void ThrowCapsValid()
        {
            if (String.IsNullOrEmpty(Name))
            {
                throw new ATTCltException(ResX.Ids_Ex_LineInvalidObj);
            }
        }
        /// <summary>
        /// A line that its virtual line no longer contains, such as after ChangeLine, is treated as
        /// invalid.
        /// </summary>
        internal void ThrowValid()
        {
            if (!m_virtualLine.Contains(this))
            {
                throw new ATTCltException(ResX.Ids_Ex_LineInvalidObj);
            }
        }
        /// <summary>
        /// Skips the lookup when a name is known and either no dial parameter is needed or the line
        /// number is already cached. For example, with a name set, m_cnoAddress null and
        /// a_forceDialParam true, the caps are refreshed.
        /// </summary>
        internal void AutoUpdateCaps(bool a_forceDialParam)
        {
            if (!String.IsNullOrEmpty(m_sName) &&
                (!a_forceDialParam || (m_cnoAddress != null)))
            {
                return;
            }
            ((ILineConnection)this).UpdateCaps();
        }
        /// <summary>
        /// Fetches the name, address, provider and dial-parameter guid from the PBX in one call,
        /// then builds the line number. The whole body runs under the caps write lock. CnoService,
        /// reached at the end, re-enters that lock for reading through Name and GuidDialParam,
        /// which the recursive lock policy allows.
        /// </summary>
        void ILineConnection.UpdateCaps()
        {
            m_capsLock.EnterWriteLock();
            try
            {
                // Example: last lookup at tick 1000, now 1300, dial guid set: 1500 > 1300, so
                // nothing is fetched. An empty dial guid always passes through.
                if (((m_capsLastUpdate + 500) > ATTCltRoot.TickCount) &&
                    !m_guidDialParam.IsEmptyGuid)
                {
                    return;
                }
                string sGuidDialParam;
                int nUserID;
                m_root.TelephonyClient.GetPBXLineInfo(
                    GuidStr, out m_sName, out m_sAddress, out m_sProvider, out sGuidDialParam, out nUserID);
                m_guidDialParam = new ATGuid(sGuidDialParam);

                // The timestamp is stored even when the PBX returned no name, so repeated lookups
                // are throttled once a dial guid exists.
                m_capsLastUpdate = ATTCltRoot.TickCount;
                if (String.IsNullOrEmpty(m_sName))
                {
                    return;
                }

                // CnoService needs a non-empty name, which is why the number is built only after
                // the check above.
                m_cnoAddress = new ATTCallNumber(m_sAddress, CnoService, enumCallNumbers.CN_LINE);
            }
            finally { m_capsLock.ExitWriteLock(); }
        }

        /// <summary>
        /// The placeholder has handle 0 and no snapshot. When the server's call appears,
        /// CreateNewCalls finds it by guid and assigns the handle; until then it sits only in the
        /// new-calls list.
        /// </summary>
        internal IntCall CreateNewCall(ATGuid a_guid, bool a_autoPublish)
        {
            var newCall = new IntCall(m_root, this, null, 0, a_guid);
            newCall.AutoPublish = a_autoPublish;
            m_listNewCalls.Add(newCall);
            return newCall;
        }
        /// <summary>
        /// Null is ignored. SetPublished(false) is treated as the first publication when it returns
        /// true. The move between lists runs under the main-list lock that CreateNewCalls also
        /// takes, so the two paths cannot interleave.
        /// </summary>
        internal void PublishNewCall(IntCall a_call)
        {
            if (a_call == null)
            {
                return;
            }

            bool firstPublish = a_call.SetPublished(false);
            using (new ATAutoLock(m_listCalls))
            {
                if (m_listNewCalls.Remove(a_call))
                {
                    m_listCalls.Add(a_call);
                }
            }

            if (firstPublish)
            {
                try
                {
                    if (OnCallNewEx != null)
                    {
                        // The last argument is true when the call was not auto-published, telling
                        // subscribers it was published explicitly.
                        OnCallNewEx(this, a_call, !a_call.AutoPublish);
                    }
                }
                catch { }
                finally { }
            }
        }
        /// <summary>
        /// With a_newOnly the call is dropped from the new-calls list and also from the main list
        /// only once it reached CS_IDLED. Without it, the call leaves both lists and, if idle, its
        /// snapshot entry is cleared, with errors from the COM call ignored.
        /// </summary>
        internal void RemoveCall(IntCall a_call, bool a_newOnly)
        {
            if (a_call == null)
            {
                return;
            }

            m_listNewCalls.Remove(a_call);
            if (a_newOnly && (a_call.State != enumCallStates.CS_IDLED))
            {
                return;
            }
            m_listCalls.Remove(a_call);

            try
            {
                if (!a_newOnly && a_call.IsIdle)
                {
                    ActiveSnapShot?.ClearCall(a_call.hCall);
                }
            }
            catch
            {
            }
        }
        #endregion -- Array handling --


        #region IATTLine

        /// <summary>
        /// Public events raised from snapshot changes and server replies; handlers run on the
        /// thread that delivered the event.
        /// </summary>
        public event ATTOnLineChangeEventHandler OnLineChange;
        public event ATTOnCallNewEventHandler OnCallNew;
        public event ATTOnCallNewExEventHandler OnCallNewEx;
        public event ATTOnCallNewFailedEventHandler OnCallNewFailed;
        public event ATTOnLineErrorEventHandler OnLineError;
        public event ATTOnPBXLineChangeEventHandler OnPBXLineChange;
        public event ATTOnLineCloseEventHandler OnLineClose;
        /// <summary>
        /// Internal notice raised before OnLineChange, and for exception errors or close; BeginOpen
        /// attaches each pending open operation to it.
        /// </summary>
        internal event EventHandler<ATEventArg<Tuple<enumLineStates, Exception>>> OnPreLineChange;

        public int ActiveEventIndex { get { return m_nEventIdx; } }
        /// <summary>
        /// Entry point for server state pushes; ignored while closed. Under the write lock it loads
        /// the stream into the snapshot, records the event index, applies the filter, creates call
        /// objects for new handles and attaches sinks. It then fires the snapshot events after the
        /// write lock is released.
        /// </summary>
        void ILineConnection.FireOnPhoneSnapshot(int a_nEventIdx, byte[] a_stream)
        {
            if (!IsOpen)
            {
                return;
            }
            // Indices are expected to be consecutive. The check is skipped for a missing filter,
            // for -1 on either side and for the special index 6669.
            ATTCltRoot.Log.Assert((m_eventFilter.EventFilter != enumEventFilter.EVTFLT_MISSING) || (a_nEventIdx == 6669) || (a_nEventIdx == -1) || (m_nEventIdx == -1) || (a_nEventIdx == (m_nEventIdx + 1)),
                "CALBEREL.Atlas.Telephony.IntLine.FireOnPhoneSnapshot", "invalid event-index: current={0}, event={1}", m_nEventIdx, a_nEventIdx);
            // The snapshot is a COM object created on an MTA thread, so pushes are expected on an
            // MTA thread too.
            ATTCltRoot.Log.Assert(Thread.CurrentThread.GetApartmentState() == ApartmentState.MTA, "CALBEREL.Atlas.Telephony.IntLine.FireOnPhoneSnapshot", "No MTA");
            try
            {
                Stopwatch sw = null; IATTSoftphone softphone = null;
                // Timing is measured only for FMC lines whose phone is an in-service softphone;
                // the elapsed time is sent to that softphone's messenger.
                if (this.IsFmcLine() && (softphone = Phone as IATTSoftphone)?.IsInService == true)
                {
                    sw = Stopwatch.StartNew();
                }

                m_activeSnapShotLock.EnterUpgradeableReadLock();
                try
                {
                    m_activeSnapShotLock.EnterWriteLock();
                    try
                    {
                        // The raw bytes are wrapped as a COM IStream so SerializeIn can read them.
                        ActiveSnapShot.SerializeIn(Type.Missing, new ManagedIStream(new System.IO.MemoryStream(a_stream)));
                        // A push without an index (-1) keeps the previous index.
                        if (a_nEventIdx != -1)
                        {
                            m_nEventIdx = a_nEventIdx;
                        }
                        // With EVTFLT_MISSING no filter is applied to the loaded data.
                        if (m_eventFilter.EventFilter != enumEventFilter.EVTFLT_MISSING)
                        {
                            ActiveSnapShot.ModifyData(
                                m_eventFilter.EventFilter,
                                m_eventFilter.LineChangeFilter,
                                m_eventFilter.PhoneChangeFilter,
                                m_eventFilter.FeatureFilter,
                                m_eventFilter.AgentChangeFilter,
                                m_eventFilter.CallChangeFilter,
                                m_eventFilter.CallInfoFilter,
                                m_eventFilter.CallNumberFilter);
                        }

                        // Calls must exist before FireEvents runs, because EvtOnCallChange looks
                        // calls up by handle and returns early for unknown handles, which would
                        // drop the first change of a new call.
                        CreateNewCalls();
                        // Sinks are re-checked on every push, so an agent or phone created since
                        // the last push starts receiving events.
                        InitSnapShotSinks();
                    }
                    finally { m_activeSnapShotLock.ExitWriteLock(); }

                    ActiveSnapShot.FireEvents(
                        m_eventFilter.EventFilter,
                        m_eventFilter.LineChangeFilter,
                        m_eventFilter.PhoneChangeFilter,
                        m_eventFilter.FeatureFilter,
                        m_eventFilter.AgentChangeFilter,
                        m_eventFilter.CallChangeFilter,
                        m_eventFilter.CallInfoFilter,
                        m_eventFilter.CallNumberFilter);
                }
                finally { m_activeSnapShotLock.ExitUpgradeableReadLock(); }

                if (sw != null)
                {
                    sw.Stop();
                    softphone.Messenger.Send(sw.Elapsed, "line.EventTime");
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnPhoneSnapshot", ex);
            }
        }
        /// <summary>
        /// Copies the phone list first, so a phone added or removed during dispatch cannot break
        /// the loop.
        /// </summary>
        void ILineConnection.FireOnSoftphoneData(long a_eventId, ATTSoftphoneData a_data)
        {
            try
            {
                m_phones.ToList().ForEach(p => p.FireOnSoftphoneData(a_eventId, a_data));
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnSoftphoneData", ex);
            }
        }
        /// <summary>
        /// Exception errors go to OnPreLineChange first, even while closed, so pending open
        /// operations learn of them. When open, the async-data prefix selects the target: line,
        /// phone, agent, call, pending operation, or a bare exception. The first matching prefix
        /// wins. A null a_sAsyncData throws inside the try and is logged.
        /// </summary>
        void ILineConnection.FireOnLineError(enumTelErrors a_nError, string a_sText, string a_sAsyncData)
        {
            if (a_nError == enumTelErrors.TEL_ERROR_EXCEPTION)
            {
                ATCSServices.SaveInvoke(OnPreLineChange, this, () => new ATEventArg<Tuple<enumLineStates, Exception>>(new Tuple<enumLineStates, Exception>(
                    enumLineStates.LS_UNKNOWN, AsyncOperation.CreateException(a_nError, a_sText))), true);
            }

            if (!IsOpen)
            {
                return;
            }
            try
            {
                if (a_sAsyncData.StartsWith(ATTCltRoot.AsyncLineKey))
                {
                    if (OnLineError != null)
                    {
                        var nameAndErrMsg = Services.ParseAndLocalizeError(a_nError, a_sText);
                        OnLineError(this, a_nError, nameAndErrMsg.Item1);
                    }
                }
                else if (a_sAsyncData.StartsWith(ATTCltRoot.AsyncPhoneKey))
                {
                    // Phone errors go only to the first (main) phone.
                    m_phones.FirstOrDefault()?.FireOnError(a_nError, a_sText);
                }
                else if (a_sAsyncData.StartsWith(ATTCltRoot.AsyncAgentKey))
                {
                    m_agent?.FireOnError(a_nError, a_sText);
                }
                else if (a_sAsyncData.StartsWith(ATTCltRoot.AsyncCallKey))
                {
                    // The call guid sits right after the call key prefix with a fixed length. For
                    // a key of k characters and guid length g, it is Substring(k, g).
                    ATGuid gCall = new ATGuid(a_sAsyncData.Substring(ATTCltRoot.AsyncCallKey.Length, ATTCltRoot.AsyncCallKeyGuidLength));
                    IntCall call = FindCall(gCall);
                    ATTCltRoot.Log.Assert(call != null, "CALBEREL.Atlas.Telephony.IntLine.FireOnLineError");
                    call?.FireOnError(a_nError, a_sText);
                }
                else if (a_sAsyncData.StartsWith("async"))
                {
                    // Popping removes the operation from the root's registry and completes it with
                    // the converted exception.
                    var asyncOp = ATTCltRoot.PopAsyncOperation(a_sAsyncData);
                    asyncOp?.SetAsCompleted(AsyncOperation.CreateException(a_nError, a_sText), false, false);
                }
                else if (a_nError == enumTelErrors.TEL_ERROR_EXCEPTION)
                {
                    if (OnLineError != null)
                    {
                        var nameAndErrMsg = Services.ParseAndLocalizeError(a_nError, a_sText);
                        OnLineError(this, a_nError, nameAndErrMsg.Item1);
                    }
                }
                else
                {
                    // Errors with no recognised prefix and no exception code are logged and
                    // dropped.
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnLineError", "Event ignored");
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnLineError", ex);
            }
            finally { }
        }
        /// <summary>
        /// Reports failed call creation. Up to two guids (call key, then conference key) are
        /// collected and passed to OnCallNewFailed for line or call keys. A pending operation with
        /// an "async" key is completed with the error instead.
        /// </summary>
        void ILineConnection.FireOnLineErrorNoKeys(enumTelErrors a_nError, string a_sText, string a_sKey, string a_sConfKey, string a_sAsyncData)
        {
            if (!IsOpen)
            {
                return;
            }
            try
            {
                ArrayList al = new ArrayList();
                if (!String.IsNullOrEmpty(a_sKey))
                {
                    al.Add(new ATGuid(a_sKey));
                }
                if (!String.IsNullOrEmpty(a_sConfKey))
                {
                    al.Add(new ATGuid(a_sConfKey));
                }

                if (a_sAsyncData.StartsWith(ATTCltRoot.AsyncLineKey) ||
                    a_sAsyncData.StartsWith(ATTCltRoot.AsyncCallKey))
                {
                    if (OnCallNewFailed != null)
                    {
                        var nameAndErrMsg = Services.ParseAndLocalizeError(a_nError, a_sText);
                        OnCallNewFailed(this, al, a_nError, nameAndErrMsg.Item1);
                    }
                }
                else if (a_sAsyncData.StartsWith("async"))
                {
                    var asyncOp = ATTCltRoot.PopAsyncOperation(a_sAsyncData);
                    asyncOp?.SetAsCompleted(AsyncOperation.CreateException(a_nError, a_sText), false, false);
                }
                else
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnLineErrorNoKeys", "Event ignored");
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnLineErrorNoKeys", ex);
            }
            finally { }
        }
        /// <summary>
        /// While closed, the operation is still popped so it leaves the root's registry, but it is
        /// not completed. When open it is looked up with GetAsyncOperation, not popped, and
        /// completed without error.
        /// </summary>
        void ILineConnection.FireOnLineSuccess(string a_sKey, string a_sConfKey, string a_sAsyncData)
        {
            if (!IsOpen)
            {
                ATTCltRoot.PopAsyncOperation(a_sAsyncData);
                return;
            }
            try
            {
                ArrayList al = new ArrayList();
                if (!String.IsNullOrEmpty(a_sKey))
                {
                    al.Add(new ATGuid(a_sKey));
                }
                if (!String.IsNullOrEmpty(a_sConfKey))
                {
                    al.Add(new ATGuid(a_sConfKey));
                }

                var asyncOp = ATTCltRoot.GetAsyncOperation(a_sAsyncData);
                asyncOp?.SetAsCompleted(null, false, false);
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnSuccess", ex);
            }
            finally { }
        }
        /// <summary>
        /// Pending open operations get the close as an exception. If the line was already closed,
        /// the reason is set to SCR_NONE so InternalClose does not raise OnLineClose a second time.
        /// </summary>
        void ILineConnection.FireOnLineClose(enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nReason)
        {
            ATCSServices.SaveInvoke(OnPreLineChange, this, () => new ATEventArg<Tuple<enumLineStates, Exception>>(new Tuple<enumLineStates, Exception>(
                enumLineStates.LS_UNKNOWN, AsyncOperation.CreateException(a_nError, a_sText))), true);

            if (!IsOpen)
            {
                // already disconnected
                a_nReason = enumServiceChangeReason.SCR_NONE;
            }
            ((ILineConnection)this).InternalClose(a_nError, a_sText, a_nReason);
        }
        /// <summary>
        /// Closes locally without OnLineClose, adopts the new guid if the PBX gave a different
        /// non-empty one, and tells the virtual line the old guid. It then refreshes caps and asks
        /// handlers, through a ref flag that starts as the primary flag, whether to reopen. If caps
        /// or the handlers fail, OnLineClose reports the exception.
        /// </summary>
        void ILineConnection.FireOnPBXLineChange(ATGuid a_guidLineNew, enumServiceChangeReason a_nReason)
        {
            ((ILineConnection)this).InternalClose(0, "", 0);
            if (a_guidLineNew != m_guid && !a_guidLineNew.IsEmptyGuid)
            {
                var oldGuid = m_guid;
                m_guid = a_guidLineNew;
                m_guidStr = a_guidLineNew.ToString();
                m_virtualLine.ChangeLine(this, oldGuid);
            }
            try
            {
                ((ILineConnection)this).UpdateCaps();
                bool newDefaultLine = m_bPimaryLine;
                try
                {
                    if (OnPBXLineChange != null)
                    {
                        OnPBXLineChange(this, a_nReason, ref newDefaultLine);
                    }
                }
                catch (Exception ex)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnPBXLineChange", "OnPBXLineChange failed: {0}", ex);
                }
                finally { }

                if (newDefaultLine)
                {
                    // The reopen runs on the thread pool so this event thread is not blocked by
                    // the OpenLine round trip.
                    Task.Run(() => OpenThreadProc());
                }
            }
            catch (Exception ex)
            {
                try
                {
                    if (OnLineClose != null)
                    {
                        OnLineClose(this, enumTelErrors.TEL_ERROR_EXCEPTION, ex.Message, a_nReason);
                    }
                }
                catch (Exception ex2)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.FireOnPBXLineChange", "OnLineClose failed: {0}", ex2);
                }
                finally { }
            }
        }

        /// <summary>
        /// Serializes Open's filter and server request with background reopen and with phone or
        /// agent creation, which update the filter.
        /// </summary>
        readonly object m_lockOpenOrUpdate = new object();
        void OpenThreadProc()
        {
            try
            {
                // Open takes this same lock again inside; Monitor locks are reentrant, so this
                // nests without blocking.
                lock (m_lockOpenOrUpdate)
                {
                    // Reopens with the current filter and the root's stored line access code.
                    Open(m_eventFilter, m_root.GetAccessCode(ATTIAccess.Line));
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.OpenThreadProc", "Open failed: {0}", ex);
            }
            finally { }
        }

        /// <summary>
        /// Searches only the main list; placeholders have handle 0 and are not found here.
        /// </summary>
        internal IntCall FindCall(int a_hCall)
        {
            return m_listCalls.Where(c => c.hCall == a_hCall).FirstOrDefault();
        }
        /// <summary>
        /// Searches the main list first, then the placeholders; a null guid gives null.
        /// </summary>
        internal IntCall FindCall(ATGuid? a_guid)
        {
            if (!a_guid.HasValue)
            {
                return null;
            }
            IntCall call = m_listCalls.Where(c => c.Guid == a_guid).FirstOrDefault();
            if (call == null)
            {
                call = m_listNewCalls.Where(c => c.Guid == a_guid).FirstOrDefault();
            }
            return call;
        }
        /// <summary>
        /// A dialtone call held back by HideDialtoneCalls: still auto-publish but not yet
        /// published. MakeCall dials on it instead of creating a new call.
        /// </summary>
        internal IntCall FindHiddenDialtoneCall()
        {
            return m_listCalls.Where(c => (c.State == enumCallStates.CS_DIALTONE) && c.AutoPublish && !c.IsPublished).FirstOrDefault();
        }
        /// <summary>
        /// For each handle in the snapshot, it reads the call guid and either assigns the handle to
        /// a matching placeholder, leaves an existing call as it is, or creates a new call object.
        /// Calls that may be published are marked, and OnCallNewEx and then OnCallNew are raised
        /// for the first publications after the loop. An error on one handle is logged and the loop
        /// continues.
        /// </summary>
        void CreateNewCalls()
        {
            try
            {
                var activeSnapShot = ActiveSnapShot;

                var hCalls = (int[])activeSnapShot.get_Calls(enumSortMode.SORTEMODE_NONE, enumFilterCalls.FC_NONE, enumCallChange.CC_EMPTY);
                ArrayList newPublished = null;
                foreach (int hCall in hCalls)
                {
                    try
                    {
                        string guid = activeSnapShot.GetCallInfo<string>(hCall, enumCallInfo.CALLINFO_GUID);
                        var callGuid = new ATGuid(guid);
                        // An empty guid is logged and replaced by a fresh one, so such a call can
                        // never match a pending placeholder.
                        if (callGuid.IsEmptyGuid)
                        {
                            ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.CreateNewCalls", "invalid guid");
                            callGuid = ATGuid.NewGuid();
                        }

                        // The main-list lock is the one PublishNewCall takes, so a placeholder
                        // cannot move between the lists while it is being matched.
                        using (new ATAutoLock(m_listCalls))
                        {
                            IntCall call = FindCall(callGuid);
                            if (call != null)
                            {
                                // Handle 0 marks a placeholder from CreateNewCall; it receives its
                                // snapshot handle here.
                                if (call.hCall == 0)
                                {
                                    ATTCltRoot.Log.Assert(call.StateHistory == enumCallStates.CS_IDLED, "CALBEREL.Atlas.Telephony.IntLine.CreateNewCalls");
                                    IntCall.SetHandle(call, activeSnapShot, hCall);
                                }
                                else
                                {
                                    // A call that already has a handle is not changed; the handle
                                    // mismatch and the repeat are only logged.
                                    ATTCltRoot.Log.Assert(call.hCall == hCall, "CALBEREL.Atlas.Telephony.IntLine.CreateNewCalls",
                                        String.Format("call {0}/{1} has different handle {2:x}", call.hCallStr, callGuid, (uint)hCall));
                                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.CreateNewCalls", "call " + call.hCallStr + " already exists");
                                }
                            }
                            else
                            {
                                call = new IntCall(m_root, this, activeSnapShot, hCall, callGuid);
                                m_listCalls.Add(call);
                            }

                            // Calls held back by CanPublishCall stay in the main list unpublished;
                            // EvtOnCallChange publishes them later.
                            if (!CanPublishCall(call))
                            {
                                continue;
                            }

                            if (call.SetPublished(true))
                            {
                                if (newPublished == null)
                                {
                                    newPublished = new ArrayList();
                                }
                                newPublished.Add(call);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.CreateNewCalls", ex);
                    }
                }

                // All OnCallNewEx notices for the batch come before any OnCallNew notice. A
                // throwing handler skips only its own call.
                if (newPublished != null && OnCallNewEx != null)
                {
                    foreach (IntCall call in newPublished)
                    {
                        try
                        {
                            OnCallNewEx(this, call, false);
                        }
                        catch { }
                        finally { }
                    }
                }
                if (newPublished != null && OnCallNew != null)
                {
                    foreach (IntCall call in newPublished)
                    {
                        try
                        {
                            OnCallNew(this, call);
                        }
                        catch { }
                        finally { }
                    }
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.CreateNewCalls", ex);
            }
            finally { }
        }
        /// <summary>
        /// Already published calls stay published. While HideDialtoneCalls is set, unpublished
        /// calls in CS_DIALTONE or CS_DIALING are held back.
        /// </summary>
        bool CanPublishCall(IntCall a_call)
        {
            if (a_call.IsPublished)
            {
                return true;
            }
            if (HideDialtoneCalls && ((a_call.State == enumCallStates.CS_DIALTONE) || (a_call.State == enumCallStates.CS_DIALING)))
            {
                return false; // do not create dialtone and alerting-out calls in public mode
            }
            return true;
        }

        public override string ToString()
        {
            return String.Format("ATTLine({0}, {1})", Name, Address);
        }
        public ATTLineSerial SnapShot()
        {
            return SnapShot(enumCallNumberFormat.CNFMT_HASHCODE);
        }
        /// <summary>
        /// Checks the line-state right, then copies every public property into a serializable
        /// object. Feature states are read bit by bit, and forward and busy are read together
        /// through GetFeatureForward. Errors on single features are ignored, so the result may lack
        /// some entries.
        /// </summary>
        public ATTLineSerial SnapShot(enumCallNumberFormat a_cnoFormat)
        {
            m_root.ACGetLineState(m_virtualLine.Guid);
            ATTLineSerial ls = new ATTLineSerial(a_cnoFormat);
            ls.Guid = m_guid;
            ls.LineName = Name;
            if (m_virtualLine.ParentUser)
            {
                ls.User = m_virtualLine.Parent;
            }
            ls.VirtualLineName = m_virtualLine.Name;
            ls.Address = Address;
            ls.AddressNumber = AddressNumber;
            ls.State = State;
            ls.Flags = Flags;
            ls.MaxConferenceCalls = MaxConferenceCalls;

            ls.CallInfos = CallInfos;
            ls.CallInfosReadonly = CallInfosReadonly;

            ls.Features = Features;
            ls.FeaturesReadonly = FeaturesReadonly;
            ls.FeatureForwardFlags = FeatureForwardFlags;

            ls.CallCompleteModes = CallCompleteModes;
            ls.CallTransferModes = CallTransferModes;

            // Thirty-two shifts cover every bit of the int-based feature mask. For example, i = 3
            // gives ft = 8; a bit set in Features other than forward or busy gets its state via
            // GetFeature.
            for (int i = 0; i < 32; ++i)
            {
                enumFeatures ft = (enumFeatures)(1 << i);
                if ((int)(ls.Features & ft) != 0)
                {
                    try
                    {
                        if ((ft & (enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY)) == 0)
                        {
                            ls.SetFeature(ft, GetFeature(ft));
                        }
                    }
                    catch { }
                    finally { }
                }
            }
            try
            {
                if ((ls.Features & (enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY)) != 0)
                {
                    ls.SetFeatureForward(GetFeatureForward(ls.Features & (enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY)));
                }
            }
            catch { }
            finally { }

            ls.ProviderInfo = ProviderInfo;
            ls.VirtualLineType = VirtualLine.Type;
            ls.VirtualLineFlags = VirtualLine.Flags;
            return ls;
        }

        public ATGuid Guid { get { return m_guid; } }
        /// <summary>
        /// A nameless line triggers a caps lookup first; the result is read under the caps read
        /// lock because UpdateCaps writes it.
        /// </summary>
        public string Name
        {
            get
            {
                AutoUpdateCaps(false);

                m_capsLock.EnterReadLock();
                try
                {
                    return m_sName;
                }
                finally { m_capsLock.ExitReadLock(); }
            }
        }

        public string DisplayName
        {
            get
            {
                return m_virtualLine.Name;
            }
        }

        /// <summary>
        /// Forces a caps lookup when the line number is not yet cached and throws for a nameless
        /// line. If no number is cached after that, a new one is built from Address each time.
        /// </summary>
        public ATTCallNumber AddressNumber
        {
            get
            {
                AutoUpdateCaps(true);
                ThrowCapsValid();

                m_capsLock.EnterReadLock();
                try
                {
                    if (m_cnoAddress != null)
                    {
                        return m_cnoAddress;
                    }
                    return new ATTCallNumber(Address, CnoService, enumCallNumbers.CN_LINE);
                }
                finally { m_capsLock.ExitReadLock(); }
            }
        }
        public string Address
        {
            get
            {
                AutoUpdateCaps(false);

                m_capsLock.EnterReadLock();
                try
                {
                    return m_sAddress;
                }
                finally { m_capsLock.ExitReadLock(); }
            }
        }
        /// <summary>
        /// Built fresh on every call; ProviderInfo inside throws for a nameless line.
        /// </summary>
        public ATTLineInfo Info { get { return new ATTLineInfo(Guid, Name, Address, ProviderInfo); } }
        public bool IsPrimaryLine
        {
            get
            {
                ThrowCapsValid();
                return m_bPimaryLine;
            }
        }
        /// <summary>
        /// Returns a clone, so callers cannot change the filter in use; AddPhone and Agent edit
        /// such a clone and apply it with UpdateEventFilter.
        /// </summary>
        public ATTEventFilter EventFilter { get { return m_eventFilter.Clone(); } }
        /// <summary>
        /// The snapshot's CallInfos value, masked by the root's access rights. ThrowCapsValid sits
        /// outside the try so its exception reaches the caller, while snapshot errors give
        /// CALLINFO_UNKNOWN.
        /// </summary>
        public enumCallInfo CallInfos
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    return m_root.ACMaskCallInfos(m_virtualLine.Guid, ActiveSnapShot.GetLineProperty("CallInfos", enumCallInfo.CALLINFO_UNKNOWN));
                }
                catch { return enumCallInfo.CALLINFO_UNKNOWN; }
                finally { }
            }
        }
        /// <summary>
        /// Without the monitor or owner right, every visible call info is reported as read-only.
        /// </summary>
        public enumCallInfo CallInfosReadonly
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    if (!m_root.ACMonitor(m_virtualLine.Guid, false) ||
                        !m_root.ACOwner(m_virtualLine.Guid, false))
                    {
                        return CallInfos;
                    }
                    return m_root.ACMaskCallInfos(m_virtualLine.Guid, ActiveSnapShot.GetLineProperty("CallInfosReadonly", enumCallInfo.CALLINFO_UNKNOWN));
                }
                catch { return enumCallInfo.CALLINFO_UNKNOWN; }
                finally { }
            }
        }
        /// <summary>
        /// Same pattern as CallInfos: snapshot property, masked by access rights, and an UNKNOWN
        /// value on any snapshot error.
        /// </summary>
        public enumTransferModes CallTransferModes
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    return m_root.ACMaskTransferModes(m_virtualLine.Guid, ActiveSnapShot.GetLineProperty("TransferModes", enumTransferModes.TRANSFER_UNKNOWN));
                }
                catch { return enumTransferModes.TRANSFER_UNKNOWN; }
                finally { }
            }
        }
        public enumCompleteModes CallCompleteModes
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    return m_root.ACMaskCompleteModes(m_virtualLine.Guid, ActiveSnapShot.GetLineProperty("CompleteModes", enumCompleteModes.COMPLETE_UNKNOWN));
                }
                catch { return enumCompleteModes.COMPLETE_UNKNOWN; }
                finally { }
            }
        }
        public enumLinePickupFlags LinePickupFlags
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    return m_root.ACMaskLinePickupFlags(m_virtualLine.Guid, ActiveSnapShot.GetLineProperty("LinePickupFlags", enumLinePickupFlags.PICKUPFLAG_UNKNOWN));
                }
                catch { return enumLinePickupFlags.PICKUPFLAG_UNKNOWN; }
                finally { }
            }
        }
        /// <summary>
        /// Not masked by access rights, and snapshot errors are not caught here; 0 is the default
        /// when the property is absent.
        /// </summary>
        public int MaxConferenceCalls
        {
            get
            {
                ThrowCapsValid();

                return ActiveSnapShot.GetLineProperty("MaxConferenceCalls", 0);
            }
        }
        /// <summary>
        /// While in service the provider class is read from the snapshot; otherwise the provider
        /// string from the last caps lookup, or empty.
        /// </summary>
        public string ProviderInfo
        {
            get
            {
                ThrowCapsValid();
                if (IsInServiceNoAC)
                { // guaranteed no pending lines (device busy), otherwise direct access
                    return ActiveSnapShot.GetLineProperty("LineClass", String.Empty);
                }
                if (m_sProvider != null)
                {
                    return m_sProvider;
                }
                return String.Empty;
            }
        }
        /// <summary>
        /// Items 100 to 199 read queue info from the snapshot, and 200 gives the masked feature set
        /// as text. Errors in these two ranges are returned as exception text. Any other index
        /// selects a ';'-separated field of ProviderInfo: for "a;b;c", item 1 gives "b" and item 5
        /// gives "".
        /// </summary>
        public string GetProviderInfoItem(int a_item)
        {
            try
            {
                if ((a_item >= 100) && (a_item < 200))
                {
                    object val = ActiveSnapShot.get_QueueInfo((enumQueueInfo)a_item);
                    if (val != null)
                    {
                        return val.ToString();
                    }
                    else
                    {
                        return "<null>";
                    }
                }
                else if (a_item == 200)
                { // QueueFeatures
                    try { return m_root.ACMaskFeatures(m_virtualLine.Guid, ActiveSnapShot.GetLineProperty("Features", enumFeatures.FEATURE_UNKNOWN)).ToString(); }
                    catch (Exception ex) { return ex.ToString(); }
                }
            }
            catch (Exception ex)
            {
                return ex.ToString();
            }
            string[] a = ProviderInfo.Split(';');
            if ((a != null) && (a.Length > a_item))
            {
                return a[a_item];
            }
            return "";
        }
        public object Tag
        {
            get;
            set;
        }
        /// <summary>
        /// While true, dialtone and dialing calls are not published on their own, and MakeCall
        /// reuses a waiting dialtone call.
        /// </summary>
        public bool HideDialtoneCalls
        {
            get;
            set;
        }
        /// <summary>
        /// Renames the virtual line; the line's own PBX name is unaffected.
        /// </summary>
        public void SetDisplayName(string a_newDisplayName)
        {
            ThrowValid();
            m_virtualLine.SetName(a_newDisplayName);
        }
        /// <summary>
        /// Returns silently when the access code is refused and throws if already open. The open
        /// event is set before the caps lookup and OpenLine request, so pushes arriving during the
        /// request pass the IsOpen check. On failure the event is reset and the exception rethrown.
        /// </summary>
        public void Open(ATTEventFilter a_eventFilter = null, string a_accessCode = null)
        {
            if (!m_root.TryAccess(ATTIAccess.Line, a_accessCode))
            {
                return;
            }
            ThrowValid();
            if (IsOpen)
            {
                throw new ATTCltException(ResX.Ids_Ex_AlreadyCalledFunctionObj("IntLine.Open"));
            }
            Log.TRACE(this);
            // Opening requires the monitor right on the virtual line.
            m_root.ACMonitor(m_virtualLine.Guid);
            m_nEventIdx = -1;
            try
            {
                m_OpenEvent.Set();
                ((ILineConnection)this).UpdateCaps();

                lock (m_lockOpenOrUpdate)
                {
                    // Without an explicit filter, the default reflects the agent and phones that
                    // exist at this moment.
                    if (a_eventFilter == null)
                    {
                        a_eventFilter = CreateDefaultEventFilter();
                    }
                    m_eventFilter = a_eventFilter;
                    m_lastOpen = ATTCltRoot.TickCount;
                    m_root.TelephonyClient.OpenLine(
                        GuidStrVirtualLine,
                        GuidStr,
                        (int)m_eventFilter.EventFilter,
                        (int)m_eventFilter.LineChangeFilter,
                        (int)m_eventFilter.PhoneChangeFilter,
                        (int)m_eventFilter.FeatureFilter,
                        (int)m_eventFilter.AgentChangeFilter,
                        (int)m_eventFilter.CallChangeFilter,
                        (int)m_eventFilter.CallInfoFilter,
                        (int)m_eventFilter.CallNumberFilter,
                        ATTCltRoot.AsyncLineKey);
                }
            }
            catch (Exception)
            {
                m_OpenEvent.Reset();
                throw;
            }
        }
        /// <summary>
        /// Returns silently when the access code is refused. CloseLine is sent only when connected,
        /// open and still part of the virtual line. The local close in finally runs in every case,
        /// with reason 0, even when the server request throws; the exception is then logged and
        /// rethrown.
        /// </summary>
        public void Close(string a_accessCode = null)
        {
            if (!m_root.TryAccess(ATTIAccess.Line, a_accessCode))
            {
                return;
            }
            Log.TRACE(this);
            try
            {
                m_root.ACMonitor(m_virtualLine.Guid);
                if (m_root.IsConnected && IsOpen && m_virtualLine.Contains(this))
                {
                    m_root.TelephonyClient.CloseLine(m_virtualLine.Guid.ToString(), Guid.ToString());
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.Close", ex);
                throw;
            }
            finally
            {
                ((ILineConnection)this).InternalClose(0, "", 0);
            }
        }
        /// <summary>
        /// A refused access code gives an operation that is already completed. Otherwise the
        /// synchronous Close runs inside the operation and completes it afterwards.
        /// </summary>
        internal IAsyncResult BeginClose(string a_accessCode, AsyncCallback a_callback, object a_state)
        {
            var asyncOp = new AsyncOpenLineOperation(a_callback, a_state, "Close: " + ToString());
            if (!m_root.TryAccess(ATTIAccess.Line, a_accessCode))
            {
                asyncOp.SetAsCompleted(null, true, true);
                return asyncOp;
            }
            Log.TRACE(this);
            try
            {
                asyncOp.StartAsync(() =>
                {
                    Close(a_accessCode);
                    asyncOp.SetAsCompleted(null, false, true);
                });
            }
            catch
            {
                asyncOp.Reset();
                throw;
            }
            return asyncOp;
        }
        internal void EndClose(IAsyncResult a_result)
        {
            var asyncOp = AsyncOpenLineOperation.ValidateEndFunction(a_result);
            asyncOp.EndInvoke();
        }
        public Task CloseAsync(string a_accessCode = null)
        {
            return Task.Factory.FromAsync(BeginClose, EndClose, a_accessCode, null);
        }
        /// <summary>
        /// False without the monitor right; otherwise the open event is tested without waiting.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                if (!m_root.ACMonitor(m_virtualLine.Guid, false))
                {
                    return false;
                }
                return m_OpenEvent.WaitOne(0, false);
            }
        }

        internal IAsyncResult BeginOpen(ATTEventFilter a_eventFilter, AsyncCallback a_callback, object a_state)
        {
            return BeginOpen(a_eventFilter, null, a_callback, a_state);
        }
        /// <summary>
        /// A refused access code gives an already completed operation. The operation is attached to
        /// OnPreLineChange so it receives line-state notices and errors while the open is pending.
        /// It is detached by the cleanup delegate, in the catch, and in EndOpen; removing a handler
        /// that is not attached has no effect. If the line is already open it completes at once;
        /// otherwise Open sends the request.
        /// </summary>
        internal IAsyncResult BeginOpen(ATTEventFilter a_eventFilter, string a_accessCode, AsyncCallback a_callback, object a_state)
        {
            var asyncOp = new AsyncOpenLineOperation(a_callback, a_state, "Open: " + ToString());
            if (!m_root.TryAccess(ATTIAccess.Line, a_accessCode))
            {
                asyncOp.SetAsCompleted(null, true, true);
                return asyncOp;
            }
            ThrowValid();

            OnPreLineChange += asyncOp.OnPreLineChange;
            Log.TRACE(this);
            try
            {
                asyncOp.StartAsync(() =>
                {
                    if (IsOpen)
                    {
                        asyncOp.SetAsCompleted(null, false, true);
                        return;
                    }
                    Open(a_eventFilter, a_accessCode);
                },
                () =>
                {
                    OnPreLineChange -= asyncOp.OnPreLineChange;
                });
            }
            catch
            {
                asyncOp.Reset();
                OnPreLineChange -= asyncOp.OnPreLineChange;
                throw;
            }
            return asyncOp;
        }
        internal void EndOpen(IAsyncResult a_result)
        {
            var asyncOp = AsyncOpenLineOperation.ValidateEndFunction(a_result);
            try
            {
                asyncOp.EndInvoke();
            }
            finally
            {
                OnPreLineChange -= asyncOp.OnPreLineChange;
            }
        }
        public Task OpenAsync(ATTEventFilter a_eventFilter, string a_accessCode = null)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginOpen(a_eventFilter, a_accessCode, cb, o),
                EndOpen, null);
        }

        /// <summary>
        /// Time since the last OpenLine request. For example, m_lastOpen = 10000 and TickCount =
        /// 12500 gives 2.5 seconds, taking ticks as milliseconds.
        /// </summary>
        TimeSpan LastOpenCall
        {
            get
            {
                if (m_lastOpen == 0)
                {
                    return TimeSpan.MaxValue;
                }
                return TimeSpan.FromMilliseconds(ATTCltRoot.TickCount - m_lastOpen);
            }
        }
        /// <summary>
        /// Without a timeout it waits 15 seconds within 15 seconds of opening. After that it
        /// returns the current state at once if the service status is known, and otherwise waits
        /// 600 ms. The wait time is traced through the root.
        /// </summary>
        public bool WaitInService(TimeSpan? a_timeout = null)
        {
            if (!IsOpen)
            {
                return false;
            }

            if (IsInService)
            {
                return true;
            }

            if (!a_timeout.HasValue)
            {
                if (LastOpenCall < TimeSpan.FromSeconds(15))
                {
                    // we need more time on a fresh line
                    a_timeout = TimeSpan.FromSeconds(15);
                }
                else if (HasServiceStatus)
                {
                    return IsInService;
                }
                else
                {
                    a_timeout = TimeSpan.FromMilliseconds(600);
                }
            }

            Stopwatch sw = Stopwatch.StartNew();
            m_InServiceEvent.WaitOne(a_timeout.Value, false);
            sw.Stop();

            m_root?.TraceLineServiceWaitTime(m_guid, sw.Elapsed, IsInService, nameof(WaitInService));
            return IsInService;
        }
        /// <summary>
        /// Within 20 seconds of opening and without a timeout, it waits for in-service first, using
        /// that method's default wait, and then reports whether a status arrived. Otherwise it
        /// waits the given time or 600 ms.
        /// </summary>
        public bool WaitServiceStatus(TimeSpan? a_timeout = null)
        {
            if (!IsOpen)
            {
                return false;
            }

            if (HasServiceStatus)
            {
                return true;
            }

            if (!a_timeout.HasValue)
            {
                if (LastOpenCall < TimeSpan.FromSeconds(20))
                {
                    // we need more time on a fresh line, first check for InService
                    WaitInService();
                    return HasServiceStatus;
                }

                a_timeout = TimeSpan.FromMilliseconds(600);
            }

            Stopwatch sw = Stopwatch.StartNew();
            m_ServiceStatusEvent.WaitOne(a_timeout.Value, false);
            sw.Stop();

            m_root?.TraceLineServiceWaitTime(m_guid, sw.Elapsed, HasServiceStatus, nameof(WaitServiceStatus));
            return HasServiceStatus;
        }


        public IATTVirtualLine VirtualLine
        {
            get { return m_virtualLine; }
        }
        /// <summary>
        /// Creates the main phone on first access.
        /// </summary>
        public IATTPhone Phone
        {
            get
            {
                return AddPhone();
            }
        }
        /// <summary>
        /// Each call adds another softphone with a fresh guid.
        /// </summary>
        public IATTSoftphone AddSoftphone()
        {
            return AddPhone(ATGuid.NewGuid());
        }
        /// <summary>
        /// With a guid a new softphone is added. This is rejected on client connections and
        /// requires a softphone-enabled main phone of client version Live2020_06 or later. Without
        /// a guid the main phone is returned or created under the lock. A newly created main phone
        /// widens the filter to all phone changes and features, and a failed filter update is
        /// ignored.
        /// </summary>
        IntPhone AddPhone(ATGuid? a_guid = null)
        {
            IntPhone ph = null;
            if (a_guid.HasValue)
            {
                if (m_root.IsCltConnection)
                {
                    // remote softphone is not supported
                    throw new NotSupportedException();
                }

                // Creating the main phone first keeps softphones out of the first slot, which
                // RemovePhone treats as the main phone.
                var currPhone = AddPhone();
                if (currPhone == null || a_guid.Value.IsEmptyGuid)
                {
                    throw new ATTCltException(ResX.Ids_Ex_InternalErrorFunctionObj("AddSoftphone"));
                }
                else if (!currPhone.IsSoftphoneEnabled || currPhone.ClientVersion < CALBEREL.Atlas.Connection.ATClientVersionInfo.Live2020_06)
                {
                    throw new ATTCltException(ResX.Ids_Ex_InvalidStateFunctionObj("AddSoftphone"));
                }
            }
            else
            {
                ph = m_phones.FirstOrDefault();
                if (ph != null)
                {
                    return ph;
                }
            }

            lock (m_lockOpenOrUpdate)
            {
                bool bNewPhone = false;
                if (a_guid.HasValue)
                {
                    ph = new IntPhone(m_root, this, ActiveSnapShot, a_guid);
                    m_phones.Add(ph);
                }
                else
                {
                    // Checked again under the lock, so two threads cannot both create a main
                    // phone.
                    ph = m_phones.FirstOrDefault();
                    if (ph == null)
                    {
                        ph = new IntPhone(m_root, this, ActiveSnapShot, null);
                        m_phones.Add(ph);
                        bNewPhone = true;
                    }
                }

                if (bNewPhone)
                {
                    ATTEventFilter newFilter = EventFilter;
                    newFilter.PhoneChangeFilter = (enumPhoneChange)(~0);
                    newFilter.EventFilter |= enumEventFilter.EVTFLT_PHONECHANGE | enumEventFilter.EVTFLT_FEATURES;
                    newFilter.FeatureFilter |= enumFeatures.FEATURE_MASK;
                    if (!ReferenceEquals(newFilter, m_eventFilter))
                    {
                        try { UpdateEventFilter(newFilter); }
                        catch { }

                    }
                }
            }
            return ph;
        }
        /// <summary>
        /// Null and the main phone are ignored; only added softphones can be removed.
        /// </summary>
        internal void RemovePhone(IntPhone a_phone)
        {
            if (a_phone == null || (m_phones.FirstOrDefault() == a_phone))
            {
                // not supported - remove all remote phones
                return;
            }
            m_phones.Remove(a_phone);
        }
        internal bool IsPhoneValid(IntPhone a_phone)
        {
            if (a_phone == null)
            {
                return false;
            }
            return m_phones.Contains(a_phone);
        }
        /// <summary>
        /// A copy, so callers can enumerate it while phones are added.
        /// </summary>
        public IReadOnlyList<IATTPhone> PhoneList
        {
            get
            {
                return m_phones.ToList();
            }
        }
        /// <summary>
        /// Returns the existing agent without locking. Otherwise it creates one under the lock,
        /// with a second check, and widens the filter to agent state and capability changes. A
        /// failed filter update is ignored.
        /// </summary>
        public IATTAgent Agent
        {
            get
            {
                var ag = m_agent;
                if (ag != null)
                {
                    return ag;
                }

                bool bNewAgent = false;
                lock (m_lockOpenOrUpdate)
                {
                    if (m_agent == null)
                    {
                        m_agent = new IntAgent(m_root, this, ActiveSnapShot);
                        bNewAgent = true;
                    }
                    ag = m_agent;
                    if (bNewAgent)
                    {
                        ATTEventFilter newFilter = EventFilter;
                        newFilter.AgentChangeFilter |= enumAgentChange.AC_STATE | enumAgentChange.Capabilities;
                        newFilter.EventFilter |= enumEventFilter.EVTFLT_AGENTCHANGE;
                        if (!ReferenceEquals(newFilter, m_eventFilter))
                        {
                            try { UpdateEventFilter(newFilter); }
                            catch { }
                        }
                    }
                }
                return ag;
            }
        }
        /// <summary>
        /// 0 without the line-state right; otherwise only the LS_MASK part of the snapshot line
        /// state.
        /// </summary>
        public enumLineStates State
        {
            get
            {
                if (!m_root.ACGetLineState(m_virtualLine.Guid, false))
                {
                    return 0;
                }
                return (enumLineStates)(ActiveSnapShot.LineState & enumLineStates.LS_MASK);
            }
        }
        /// <summary>
        /// The full line state, flags included, masked by the root's access rights.
        /// </summary>
        public enumLineStates Flags
        {
            get
            {
                if (!m_root.ACGetLineState(m_virtualLine.Guid, false))
                {
                    return 0;
                }
                return m_root.ACMaskLineFlags(m_virtualLine.Guid, ActiveSnapShot.LineState);
            }
        }
        public enumLineFlags LineFlags
        {
            get
            {
                ThrowCapsValid();
                return ActiveSnapShot.GetLineProperty("LineFlags", default(enumLineFlags));
            }
        }
        /// <summary>
        /// In service means LSA_INSERVICE or LS_CONNECTED is set; false without the monitor right
        /// or on any snapshot error.
        /// </summary>
        public bool IsInService
        {
            get
            {
                try
                {
                    if (!m_root.ACMonitor(m_virtualLine.Guid, false))
                    {
                        return false;
                    }
                    return (ActiveSnapShot.LineState & (enumLineStates.LSA_INSERVICE | enumLineStates.LS_CONNECTED)) != 0;
                }
                catch { }
                finally { }
                return false;
            }
        }
        /// <summary>
        /// The same test without the access check, used by ProviderInfo.
        /// </summary>
        bool IsInServiceNoAC
        {
            get
            {
                try
                {
                    return (ActiveSnapShot.LineState & (enumLineStates.LSA_INSERVICE | enumLineStates.LS_CONNECTED)) != 0;
                }
                catch { }
                finally { }
                return false;
            }
        }
        /// <summary>
        /// True when either out-of-service bit is present, the same condition that sets the
        /// service-status event in EvtOnLineChange.
        /// </summary>
        public bool HasServiceStatus
        {
            get
            {
                try
                {
                    return (ActiveSnapShot.LineState & (enumLineStates.LSA_OUTOFSERVICE | enumLineStates.LSA_OUTOFSERVICE_CALLCONTROL)) != 0;
                }
                catch { }
                finally { }
                return false;
            }
        }
        /// <summary>
        /// Snapshot features masked by access rights; snapshot errors give FEATURE_UNKNOWN, while a
        /// nameless line still throws.
        /// </summary>
        public enumFeatures Features
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    return m_root.ACMaskFeatures(m_virtualLine.Guid,
                        ActiveSnapShot.GetLineProperty("Features", enumFeatures.FEATURE_UNKNOWN));
                }
                catch { return enumFeatures.FEATURE_UNKNOWN; }
                finally { }
            }
        }
        /// <summary>
        /// Without the monitor right all features count as read-only. Without the owner right all
        /// features count as read-only except forward and busy when the root allows setting them.
        /// Example: FORWARD|BUSY|X with only forward allowed gives BUSY|X. With both rights, the
        /// snapshot's read-only mask is used.
        /// </summary>
        public enumFeatures FeaturesReadonly
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    if (!m_root.ACMonitor(m_virtualLine.Guid, false))
                    {
                        return Features;
                    }
                    if (!m_root.ACOwner(m_virtualLine.Guid, false))
                    {
                        // Feature locally forbidden
                        enumFeatures ft = Features;
                        if ((ft & enumFeatures.FEATURE_BUSY) != 0 && m_root.ACSetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_BUSY, null, false))
                        {
                            ft &= ~enumFeatures.FEATURE_BUSY;
                        }
                        if ((ft & enumFeatures.FEATURE_FORWARD) != 0 && m_root.ACSetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_FORWARD, null, false))
                        {
                            ft &= ~enumFeatures.FEATURE_FORWARD;
                        }
                        return ft;
                    }
                    return m_root.ACMaskFeatures(m_virtualLine.Guid,
                        ActiveSnapShot.GetLineProperty("FeaturesReadonly", enumFeatures.FEATURE_UNKNOWN));
                }
                catch { return enumFeatures.FEATURE_UNKNOWN; }
                finally { }
            }
        }
        /// <summary>
        /// Reported as unknown when the access rights allow neither forward nor busy.
        /// </summary>
        public enumFeatureForwardFlags FeatureForwardFlags
        {
            get
            {
                ThrowCapsValid();
                try
                {
                    if (0 == (m_root.ACMaskFeatures(m_virtualLine.Guid, enumFeatures.FEATURE_FORWARD | enumFeatures.FEATURE_BUSY)))
                    {
                        return enumFeatureForwardFlags.FWDFLAG_UNKNOWN;
                    }
                    return ActiveSnapShot.GetLineProperty("FeatureForwardFlags", enumFeatureForwardFlags.FWDFLAG_UNKNOWN);
                }
                catch { return enumFeatureForwardFlags.FWDFLAG_UNKNOWN; }
                finally { }
            }
        }
        public enumFeatureStates GetFeature(enumFeatures a_nFeature)
        {
            string data;
            return GetFeatureData(a_nFeature, out data);
        }
        public enumFeatureStates GetFeatureData(enumFeatures a_nFeature, out string a_data)
        {
            return GetFeatureData<string>(a_nFeature, out a_data);
        }
        /// <summary>
        /// Forward and busy need the forward-read right, and other features the monitor right. The
        /// data is returned only when the stored value is of type T, otherwise default(T). Snapshot
        /// errors give state 0.
        /// </summary>
        public enumFeatureStates GetFeatureData<T>(enumFeatures a_nFeature, out T a_data)
        {
            a_data = default(T);
            if ((a_nFeature == enumFeatures.FEATURE_FORWARD) || (a_nFeature == enumFeatures.FEATURE_BUSY))
            {
                m_root.ACGetFeatureForward(m_virtualLine.Guid, a_nFeature);
            }
            else
            {
                m_root.ACMonitor(m_virtualLine.Guid);
            }
            enumFeatureStates state;
            try
            {
                object val;
                ActiveSnapShot.GetFeature(a_nFeature, out state, out val);
                if (val is T)
                {
                    a_data = (T)val;
                }
            }
            catch { state = 0; }
            finally { }
            return state;
        }
        public void SetFeature(enumFeatures a_nFeature, enumFeatureStates a_nNewState)
        {
            SetFeatureData(a_nFeature, a_nNewState, null);
        }
        /// <summary>
        /// Requires an open line. Forward and busy need the set-forward right, and other features
        /// the owner right. The request carries the line key, so a server error arrives through
        /// OnLineError.
        /// </summary>
        public void SetFeatureData(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data)
        {
            ThrowOpen();
            if ((a_nFeature == enumFeatures.FEATURE_FORWARD) || (a_nFeature == enumFeatures.FEATURE_BUSY))
            {
                m_root.ACSetFeatureForward(m_virtualLine.Guid, a_nFeature, null);
            }
            else
            {
                m_root.ACOwner(m_virtualLine.Guid);
            }
            m_root.TelephonyClient.SetFeature(
                GuidStrVirtualLine,
                GuidStr,
                (int)a_nFeature,
                (int)a_nNewState,
                a_data,
                ATTCltRoot.AsyncLineKey);
        }

        /// <summary>
        /// Same checks as SetFeatureData, but the request carries the operation's own key so the
        /// server reply can complete this operation.
        /// </summary>
        internal IAsyncResult BeginSetFeature(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data, AsyncCallback a_callback, object a_state)
        {
            ThrowOpen();
            switch (a_nFeature)
            {
                case enumFeatures.FEATURE_FORWARD:
                case enumFeatures.FEATURE_BUSY:
                    m_root.ACSetFeatureForward(m_virtualLine.Guid, a_nFeature, null);
                    break;
                default:
                    m_root.ACOwner(m_virtualLine.Guid);
                    break;
            }
            var asyncOp = new AsyncOperation("SetFeature", a_callback, a_state);
            try
            {
                asyncOp.StartAsync(() =>
                {
                    m_root.TelephonyClient.SetFeature(GuidStrVirtualLine, GuidStr, (int)a_nFeature, (int)a_nNewState, a_data, asyncOp.AsyncKey);
                });
            }
            catch
            {
                asyncOp.Reset();
                throw;
            }
            return asyncOp;
        }
        internal void EndSetFeature(IAsyncResult a_result)
        {
            AsyncOperation.ValidateEndFunction("SetFeature", a_result).EndInvoke();
        }
        public Task SetFeatureAsync(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data = null)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginSetFeature(a_nFeature, a_nNewState, a_data, cb, o),
                EndSetFeature, null);
        }
        /// <summary>
        /// Null data switches FMC off with no data. An empty one-number is filled with this line's
        /// own number, which changes the caller's object, before serializing.
        /// </summary>
        public Task SetFeatureFmcAsync(ATTFmcData a_fmcData)
        {
            string data = null;
            enumFeatureStates state = enumFeatureStates.FEATURESTATE_OFF;
            if (a_fmcData != null)
            {
                if ((a_fmcData.OneNumber == null) || a_fmcData.OneNumber.IsEmpty)
                {
                    a_fmcData.OneNumber = AddressNumber;
                }
                state = a_fmcData.State;
                a_fmcData.SerializeData(ref data, CnoService);
            }

            return SetFeatureAsync(enumFeatures.FEATURE_FMC_NUMBER, state, data);
        }
        /// <summary>
        /// Only an existing cache is refreshed; it is rebuilt when EvtOnLineChange reports an FMC
        /// feature change.
        /// </summary>
        void UpdateFeatureFmc()
        {
            // update cache outside LINEFEATURE handler
            if (m_fmcData != null)
            {
                GetFeatureFmc(false);
            }
        }
        /// <summary>
        /// On a non-FMC line the cache is cleared and null returned. State 0 with no data and read
        /// errors both count as off, and a failure building the data object leaves the cache null.
        /// </summary>
        internal ATTFmcData GetFeatureFmc(bool a_enableCache)
        {
            if (this.IsFmcLine())
            {
                if (a_enableCache && (m_fmcData != null))
                {
                    return m_fmcData;
                }

                object data;
                enumFeatureStates state;
                try
                {
                    ActiveSnapShot.GetFeature(enumFeatures.FEATURE_FMC_NUMBER, out state, out data);
                    if ((state == 0) && (data == null))
                    {
                        state = enumFeatureStates.FEATURESTATE_OFF;
                    }
                }
                catch
                {
                    state = enumFeatureStates.FEATURESTATE_OFF;
                    data = null;
                }

                try
                {
                    m_fmcData = new ATTFmcData(state, data, CnoService);
                }
                catch
                {
                    m_fmcData = null;
                }
                finally { }
            }
            else
            {
                m_fmcData = null;
            }
            return m_fmcData;
        }
        /// <summary>
        /// The public form throws on non-FMC lines and returns the cached data when present.
        /// </summary>
        public ATTFmcData GetFeatureFmc()
        {
            if (!this.IsFmcLine())
            {
                throw new ATTCltException(ResX.Ids_Ex_LineFeatureTypeObj);
            }
            return GetFeatureFmc(true);
        }

        public ATTForwardDataList GetFeatureForward(enumFeatures a_nFeatures)
        {
            return GetFeatureForward(a_nFeatures, false);
        }
        /// <summary>
        /// Only features both requested and present in Features are read, each after its own
        /// read-right check. In advanced mode every stored forward entry is parsed by index until
        /// parsing fails. In simple mode one entry is built. Forward numbers are blanked without
        /// the number right; busy entries are not.
        /// </summary>
        public ATTForwardDataList GetFeatureForward(enumFeatures a_nFeatures, bool a_advancedForwardData)
        {
            ATTForwardDataList list = new ATTForwardDataList(a_advancedForwardData);
            object data;
            enumFeatureStates state;

            if (((a_nFeatures) & Features & enumFeatures.FEATURE_FORWARD) != 0)
            {
                m_root.ACGetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_FORWARD);
                try
                {
                    ActiveSnapShot.GetFeature(enumFeatures.FEATURE_FORWARD, out state, out data);
                    // The raw state is stored before 0 is normalized to off, so the list keeps
                    // what the snapshot reported.
                    list.ForwardState = state;
                    if ((state == 0) && (data == null))
                    {
                        state = enumFeatureStates.FEATURESTATE_OFF;
                    }
                }
                catch
                {
                    state = enumFeatureStates.FEATURESTATE_OFF;
                    data = null;
                }
                finally { }

                bool bShowNumbers = m_root.ACGetFeatureForwardNumber(m_virtualLine.Guid, enumFeatures.FEATURE_FORWARD, false);
                if (a_advancedForwardData)
                {
                    int iFwd = 0;
                    while (true)
                    {
                        ATTForwardData newForwardData = new ATTForwardData(enumFeatures.FEATURE_FORWARD, enumFeatureStates.FEATURESTATE_OFF);
                        if (!newForwardData.ParseData(data, CnoService, iFwd++))
                        {
                            break;
                        }
                        if (!bShowNumbers)
                        {
                            newForwardData.ForwardNumber = ATTCallNumber.Empty;
                            newForwardData.CallerNumber = ATTCallNumber.Empty;
                        }
                        list.Add(newForwardData);
                    }
                }
                else
                {
                    ATTForwardData newForwardData = new ATTForwardData(enumFeatures.FEATURE_FORWARD, state, data, CnoService);
                    if (!bShowNumbers)
                    {
                        newForwardData.ForwardNumber = ATTCallNumber.Empty;
                        newForwardData.CallerNumber = ATTCallNumber.Empty;
                    }
                    list.Add(newForwardData);
                }
            }
            if (((a_nFeatures) & Features & enumFeatures.FEATURE_BUSY) != 0)
            {
                m_root.ACGetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_BUSY);
                try
                {
                    ActiveSnapShot.GetFeature(enumFeatures.FEATURE_BUSY, out state, out data);
                    if ((state == 0) && (data == null))
                    {
                        state = enumFeatureStates.FEATURESTATE_OFF;
                    }
                }
                catch
                {
                    state = enumFeatureStates.FEATURESTATE_OFF;
                    data = null;
                }
                finally { }
                ATTForwardData newForwardData = new ATTForwardData(enumFeatures.FEATURE_BUSY, state, data, CnoService);
                list.Add(newForwardData);
            }
            return list;
        }
        (enumFeatures, enumFeatures[]) InitFeatureForwardData(enumFeatures a_nFeatures,
            ATTForwardDataList a_listForwardData, enumFeatureForwardFlags a_fwdReset,
            out enumFeatureStates nStateFeaturesForward, out string dataFeaturesForward,
            out enumFeatureStates nStateFeaturesBusy, out string dataFeaturesBusy)
        {
            // Prepares a forward/busy change. It serializes the requested entries into two data
            // strings with their on/off states, and drops a feature that is already off with
            // nothing new to send. It then returns the remaining feature mask with the order in
            // which the requests should go out. Entries are skipped unless requested, supported
            // and writable.
            var nFt = a_nFeatures;
            ThrowOpen();
            dataFeaturesForward = null;
            nStateFeaturesForward = enumFeatureStates.FEATURESTATE_OFF;
            dataFeaturesBusy = null;
            nStateFeaturesBusy = enumFeatureStates.FEATURESTATE_OFF;

            // -1 marks simple mode, with one forward entry. Advanced lists start at 0 and count
            // forward entries whose mode is not reset.
            int iFwd = -1;
            if (a_listForwardData != null)
            {
                if (a_listForwardData.Advanced)
                {
                    iFwd = 0;
                }
                for (int i = 0; i < a_listForwardData.Count; ++i)
                {
                    ATTForwardData fwdData = a_listForwardData[i];
                    if (((a_nFeatures & Features & fwdData.Type) != 0) &&
                        ((fwdData.Type & FeaturesReadonly) == 0))
                    {
                        if (fwdData.Type == enumFeatures.FEATURE_FORWARD)
                        {
                            // A reset entry adds its mode to the reset set, and entries of a reset
                            // mode are not serialized.
                            if (fwdData.Reset)
                            {
                                a_fwdReset |= fwdData.Mode;
                            }
                            if ((a_fwdReset & fwdData.Mode) == 0)
                            {
                                // Simple mode serializes only entries switched on; advanced mode
                                // serializes every entry with its index.
                                if ((fwdData.State == enumFeatureStates.FEATURESTATE_ON) || (iFwd >= 0))
                                {
                                    fwdData.SerializeData(ref dataFeaturesForward, CnoService, iFwd);
                                    if (fwdData.State == enumFeatureStates.FEATURESTATE_ON)
                                    {
                                        nStateFeaturesForward = enumFeatureStates.FEATURESTATE_ON;
                                    }
                                    m_root.ACSetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_FORWARD,
                                        new ATTCallNumber(fwdData.ForwardNumber.GetCallNumber(), CnoService)); // workaround for ActiveX: change access mode
                                }
                                if (a_listForwardData.Advanced)
                                {
                                    iFwd += 1;
                                }
                            }
                        }
                        else if (fwdData.Type == enumFeatures.FEATURE_BUSY)
                        {
                            if (fwdData.State == enumFeatureStates.FEATURESTATE_ON)
                            {
                                fwdData.SerializeData(ref dataFeaturesBusy, CnoService, -1);
                                nStateFeaturesBusy = enumFeatureStates.FEATURESTATE_ON;
                                m_root.ACSetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_BUSY, null); // workaround for ActiveX: change access mode
                            }
                        }
                    }
                }
            }
            // Forward requested but no entry switched on. In simple mode without reset, a forward
            // that is already off is removed from the mask so no request is sent. For example, an
            // empty list with forward currently off gives a mask without FEATURE_FORWARD.
            // Otherwise an off request is prepared.
            if ((a_nFeatures & Features & enumFeatures.FEATURE_FORWARD) != 0 &&
                ((enumFeatures.FEATURE_FORWARD & FeaturesReadonly) == 0) &&
                (nStateFeaturesForward == enumFeatureStates.FEATURESTATE_OFF))
            {
                dataFeaturesForward = null; // do not overwrite previously prepared data
                // FEATURESTATE_OFF

                ATTForwardData data = null;
                if ((iFwd == -1) && ((a_fwdReset & enumFeatureForwardFlags.FWDMODE_MASK) == 0))
                {
                    data = GetFeatureForward(enumFeatures.FEATURE_FORWARD).FirstOrDefault(enumFeatures.FEATURE_FORWARD);
                }
                if ((data != null) && (data.State == enumFeatureStates.FEATURESTATE_OFF))
                {
                    nFt &= ~enumFeatures.FEATURE_FORWARD;
                    // when using TAPI_PBX_TAS this will also disable busy-forward!
                    // Important: disable with nFlags = 0
                }
                else
                {
                    m_root.ACSetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_FORWARD, null); // workaround for ActiveX: change access mode
                }
            }
            // The same decision for busy, which always consults the current state.
            if ((a_nFeatures & Features & enumFeatures.FEATURE_BUSY) != 0 &&
                (((enumFeatures.FEATURE_BUSY) & FeaturesReadonly) == 0) &&
                (nStateFeaturesBusy == enumFeatureStates.FEATURESTATE_OFF))
            {
                dataFeaturesBusy = null; // do not overwrite previously prepared data
                // FEATURESTATE_OFF
                ATTForwardData data = GetFeatureForward(enumFeatures.FEATURE_BUSY).FirstOrDefault(enumFeatures.FEATURE_BUSY);
                if ((data != null) && (data.State == enumFeatureStates.FEATURESTATE_OFF))
                {
                    nFt &= ~enumFeatures.FEATURE_BUSY;
                    // when using TAPI_PBX_TAS this will also disable normal forward!
                    // Important: disable with nFlags = 0
                }
                else
                {
                    m_root.ACSetFeatureForward(m_virtualLine.Guid, enumFeatures.FEATURE_BUSY, null); // workaround for ActiveX: change access mode
                }
            }
            // Any reset mode is sent as a Reset option inside the forward data string.
            if ((a_fwdReset & (enumFeatureForwardFlags.FWDMODE_MASK)) != 0)
            {
                ATTCltRoot.AddOptionInt(ref dataFeaturesForward, "Reset", (int)a_fwdReset);
            }

            // Important Notes!
            // It seems, telephony provider interprets the unset Forward-State as FEATURESTATE_OFF.
            // If FEATURESTATE_ON is specified, the state is correctly interpreted as different features.
            // Furthermore, it seems TelephonyClient does not ensure the order forward then busy set by LINEFEATURE_ON when LINEDEVSTATE_FEATURE arrives.
            // In some situaltions it works better if the order is busy then forward.

            List<enumFeatures> order = new List<enumFeatures>();
            // A single feature goes alone. With both, forward goes first when forward is off, busy
            // first when forward is on and busy is off, and forward first when both are on.
            if (((nFt) & enumFeatures.FEATURE_FORWARD) != 0 && ((nFt) & enumFeatures.FEATURE_BUSY) == 0)
            {
                order.Add(enumFeatures.FEATURE_FORWARD);
            }
            else if (((nFt) & enumFeatures.FEATURE_FORWARD) == 0 && ((nFt) & enumFeatures.FEATURE_BUSY) != 0)
            {
                order.Add(enumFeatures.FEATURE_BUSY);
            }
            else if (((nFt) & enumFeatures.FEATURE_FORWARD) != 0 && ((nFt) & enumFeatures.FEATURE_BUSY) != 0)
            {
                if (nStateFeaturesForward == enumFeatureStates.FEATURESTATE_OFF)
                {
                    order.Add(enumFeatures.FEATURE_FORWARD);
                    order.Add(enumFeatures.FEATURE_BUSY);
                }
                else if (nStateFeaturesBusy == enumFeatureStates.FEATURESTATE_OFF)
                {
                    order.Add(enumFeatures.FEATURE_BUSY);
                    order.Add(enumFeatures.FEATURE_FORWARD);
                }
                else
                {
                    order.Add(enumFeatures.FEATURE_FORWARD);
                    order.Add(enumFeatures.FEATURE_BUSY);
                }
            }
            return (nFt, order.ToArray());
        }
        /// <summary>
        /// Synchronous form: sends each feature in the prepared order with the line key,
        /// re-checking support and write access for each. No modes are reset.
        /// </summary>
        void SetFeatureForward(enumFeatures a_nFeatures, ATTForwardDataList a_listForwardData)
        {
            enumFeatures nFt;
            enumFeatures[] order;
            enumFeatureStates nStateFeaturesForward, nStateFeaturesBusy;
            string dataFeaturesForward, dataFeaturesBusy;
            (nFt, order) = InitFeatureForwardData(a_nFeatures, a_listForwardData, enumFeatureForwardFlags.FWDFLAG_UNKNOWN,
                out nStateFeaturesForward, out dataFeaturesForward,
                out nStateFeaturesBusy, out dataFeaturesBusy);
            a_nFeatures = nFt;

            foreach (var nFt2 in order)
            {
                if (((nFt2) & Features & enumFeatures.FEATURE_FORWARD) != 0 &&
                    ((enumFeatures.FEATURE_FORWARD & FeaturesReadonly) == 0))
                {
                    m_root.TelephonyClient.SetFeature(GuidStrVirtualLine, GuidStr, (int)enumFeatures.FEATURE_FORWARD, (int)nStateFeaturesForward, dataFeaturesForward, ATTCltRoot.AsyncLineKey);
                }
                if (((nFt2) & Features & enumFeatures.FEATURE_BUSY) != 0 &&
                    ((enumFeatures.FEATURE_BUSY & FeaturesReadonly) == 0))
                {
                    m_root.TelephonyClient.SetFeature(GuidStrVirtualLine, GuidStr, (int)enumFeatures.FEATURE_BUSY, (int)nStateFeaturesBusy, dataFeaturesBusy, ATTCltRoot.AsyncLineKey);
                }
            }
        }
        /// <summary>
        /// Counts the requests to send (0, 1 or 2) and gives the count to the operation. With
        /// nothing to send, the operation is returned without being started. For example, only
        /// forward supported and writable gives a count of 1.
        /// </summary>
        internal IAsyncResult BeginSetFeatureForward(enumFeatures a_nFeatures, ATTForwardDataList a_listForwardData, enumFeatureForwardFlags a_reset, AsyncCallback a_callback, object a_state)
        {
            enumFeatures nFt;
            enumFeatures[] order;
            enumFeatureStates nStateFeaturesForward, nStateFeaturesBusy;
            string dataFeaturesForward, dataFeaturesBusy;
            (nFt, order) = InitFeatureForwardData(a_nFeatures, a_listForwardData, a_reset,
                out nStateFeaturesForward, out dataFeaturesForward,
                out nStateFeaturesBusy, out dataFeaturesBusy);
            a_nFeatures = nFt;

            int cntOperations = 0;
            bool ftFwd = (((a_nFeatures) & Features & enumFeatures.FEATURE_FORWARD) != 0) &&
                    ((enumFeatures.FEATURE_FORWARD & FeaturesReadonly) == 0);
            bool ftBusy = (((a_nFeatures) & Features & enumFeatures.FEATURE_BUSY) != 0) &&
                    ((enumFeatures.FEATURE_BUSY & FeaturesReadonly) == 0);
            if (ftFwd)
            {
                cntOperations += 1;
            }
            if (ftBusy)
            {
                cntOperations += 1;
            }

            var asyncOp = new AsyncOperation("SetFeatureForward", a_callback, a_state, cntOperations);
            if (cntOperations == 0)
            {
                return asyncOp; // already set or read-only
            }

            try
            {
                asyncOp.StartAsync(() =>
                {
                    foreach (var nFt2 in order)
                    {
                        if (ftFwd &&
                            ((nFt2) & enumFeatures.FEATURE_FORWARD) != 0)
                        {
                            m_root.TelephonyClient.SetFeature(GuidStrVirtualLine, GuidStr, (int)enumFeatures.FEATURE_FORWARD, (int)nStateFeaturesForward, dataFeaturesForward, asyncOp.AsyncKey);
                        }

                        if (ftBusy &&
                            ((nFt2) & enumFeatures.FEATURE_BUSY) != 0)
                        {
                            m_root.TelephonyClient.SetFeature(GuidStrVirtualLine, GuidStr, (int)enumFeatures.FEATURE_BUSY, (int)nStateFeaturesBusy, dataFeaturesBusy, asyncOp.AsyncKey);
                        }
                    }
                });
            }
            catch
            {
                asyncOp.Reset();
                throw;
            }
            return asyncOp;
        }
        internal void EndSetFeatureForward(IAsyncResult a_result)
        {
            AsyncOperation.ValidateEndFunction("SetFeatureForward", a_result).EndInvoke();
        }
        public Task SetFeatureForwardAsync(enumFeatures a_nFeatures, ATTForwardDataList a_listForwardData, enumFeatureForwardFlags a_reset = enumFeatureForwardFlags.FWDFLAG_UNKNOWN)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginSetFeatureForward(a_nFeatures, a_listForwardData, a_reset, cb, o),
                EndSetFeatureForward, null);
        }
        /// <summary>
        /// Requires an open line, normalizes the number and checks the dial right. A waiting hidden
        /// dialtone call is reused: it gets the guid chosen by the parameters and is dialed
        /// asynchronously. Otherwise a MakeCall request goes to the server with the line key, and a
        /// failure is converted to a localized exception.
        /// </summary>
        public void MakeCall(ATGuid a_newCallGuid, ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
        {
            ThrowOpen();
            a_number = ATTCallNumber.AutoUpdate(a_number, CnoService);
            m_root.ACDial(m_virtualLine.Guid, a_number);

            var hc = FindHiddenDialtoneCall();
            if (hc != null)
            {
                // publish the dialtone call
                hc.Guid = a_makeCallParams.NewCallGuid(0, a_newCallGuid, hc.Guid);
                hc.BeginDial(a_number, MakeCallToBeginDialCallback, hc);
            }
            else
            {
                a_newCallGuid = a_makeCallParams.NewCallGuid(0, a_newCallGuid, null);
                // Internal call - only if someone open a new line while having an active softphone connection
                try
                {
                    m_root.TelephonyClient.MakeCall(
                        GuidStrVirtualLine, GuidStr,
                        a_newCallGuid.ToString(),
                        a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                        a_makeCallParams.Incognito(), a_makeCallParams.UserUserInfo(),
                        a_makeCallParams.CallDataSerialize(CnoService), ATTCltRoot.AsyncLineKey);
                }
                catch (Exception ex)
                {
                    Services.ThrowLocalizedException(ex);
                    throw;
                }
            }
        }
        /// <summary>
        /// On a dial failure the subscribers get OnCallNewFailed with the call's guid. A temporary
        /// internal guid is first replaced by the guid parsed from the call's guid string.
        /// </summary>
        internal void MakeCallToBeginDialCallback(IAsyncResult a_res)
        {
            IntCall call = (IntCall)a_res.AsyncState;
            try
            {
                call.EndDial(a_res);
            }
            catch (Exception ex)
            {
                ArrayList al = new ArrayList();
                al.Add(call.Guid);
                if (call.IsInternalGuid)
                {
                    call.Guid = ATGuid.Parse(call.GuidStr);
                }
                if (OnCallNewFailed != null)
                {
                    try { OnCallNewFailed(this, al, enumTelErrors.TEL_ERROR_LINEID, ex.Message); }
                    catch { }
                    finally { }
                }
            }
        }
        /// <summary>
        /// Reuses a hidden dialtone call by dialing on it, with auto-publish from the parameters;
        /// on a dial failure auto-publish goes back to true so later state changes publish the
        /// call. Otherwise an optional placeholder is created under the operation's guid before the
        /// request. The cleanup delegate and the catch remove it again if it was never published.
        /// </summary>
        internal IAsyncResult BeginMakeCall(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams,
            AsyncCallback a_callback, object a_state)
        {
            ThrowOpen();
            a_number = ATTCallNumber.AutoUpdate(a_number, CnoService);
            m_root.ACDial(m_virtualLine.Guid, a_number);

            var asyncOp = new AsyncNewCallOperation("MakeCall", a_callback, a_state, 1, a_makeCallParams);

            var hc = FindHiddenDialtoneCall();
            if (hc != null)
            {
                // publish the dialtone call
                asyncOp.CallGuids[0] = hc.Guid;
                asyncOp.Calls[0] = hc;
                hc.AutoPublish = a_makeCallParams.GetAutoPublish(false);
                a_makeCallParams.FireOnPreCallPublish(hc, 0);
                try
                {
                    hc.BeginDial(a_number, BeginMakeCallToBeginDialCallback, asyncOp);
                }
                catch
                {
                    hc.AutoPublish = true;
                    throw;
                }
                return asyncOp;
            }

            if (a_makeCallParams.GetCreateAsyncCalls(true))
            {
                asyncOp.Calls[0] = CreateNewCall(asyncOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
                a_makeCallParams.FireOnPreCallPublish(asyncOp.Calls[0], 0);
            }

            // Internal call: if someone open a new line (with active softphone connection)
            try
            {
                asyncOp.StartAsync(() =>
                {
                    m_root.TelephonyClient.MakeCall(
                        GuidStrVirtualLine, GuidStr,
                        asyncOp.CallGuids[0].ToString(),
                        a_number.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                        a_makeCallParams.Incognito(), a_makeCallParams.UserUserInfo(),
                        a_makeCallParams.CallDataSerialize(CnoService),
                        asyncOp.AsyncKey);
                },
                () =>
                {
                    RemoveCall(asyncOp.Calls[0], true);
                });
            }
            catch (Exception ex)
            {
                RemoveCall(asyncOp.Calls[0], true);
                asyncOp.Reset();
                Services.ThrowLocalizedException(ex);
                throw;
            }
            return asyncOp;
        }
        /// <summary>
        /// Clears the operation's call slot, so EndMakeCall falls back to a guid lookup. It
        /// publishes the dialed call on success, or restores auto-publish on failure before
        /// completing.
        /// </summary>
        internal void BeginMakeCallToBeginDialCallback(IAsyncResult a_result)
        {
            var asyncOp = (AsyncNewCallOperation)a_result.AsyncState;

            IntCall call = asyncOp.Calls[0];
            asyncOp.Calls[0] = null;
            try
            {
                call.EndDial(a_result);
                PublishNewCall(call);
                asyncOp.SetAsCompleted(null, false, true);
            }
            catch (Exception ex)
            {
                call.AutoPublish = true;
                asyncOp.SetAsCompleted(ex, false, false);
            }
        }
        /// <summary>
        /// Rethrows the operation's failure after removing the placeholder. On success it publishes
        /// the placeholder, or looks the call up by guid, which may be null if the server's call
        /// has not arrived yet.
        /// </summary>
        internal IATTCall EndMakeCall(IAsyncResult a_result)
        {
            var asyncOp = AsyncNewCallOperation.ValidateEndFunction("MakeCall", a_result);

            try
            {
                asyncOp.EndInvoke();
                PublishNewCall(asyncOp.Calls[0]);
            }
            catch
            {
                RemoveCall(asyncOp.Calls[0], true);
                throw;
            }

            if (asyncOp.Calls[0] == null)
            {
                return FindCall(asyncOp.CallGuids[0]);
            }
            else
            {
                return asyncOp.Calls[0];
            }
        }
        public Task<IATTCall> MakeCallAsync(ATTCallNumber a_number, ATTMakeCallParams a_makeCallParams)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginMakeCall(a_number, a_makeCallParams, cb, o),
                EndMakeCall, null);
        }


        /// <summary>
        /// When A is this line's own number this becomes a plain call to B. Otherwise both numbers
        /// go into the call data of the verified parameters and a predictive-call request is sent.
        /// </summary>
        public void MakePredictiveCall(ATGuid a_newCallGuid, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams)
        {
            ThrowOpen();
            a_numberA = ATTCallNumber.AutoUpdate(a_numberA, CnoService);
            a_numberB = ATTCallNumber.AutoUpdate(a_numberB, CnoService);
            m_root.ACDial(m_virtualLine.Guid, a_numberA);
            m_root.ACDial(m_virtualLine.Guid, a_numberB);

            if (AddressNumber == a_numberA)
            {
                MakeCall(a_newCallGuid, a_numberB, a_makeCallParams);
                return;
            }

            a_makeCallParams = a_makeCallParams.Verify(true);
            a_makeCallParams.CallData.PredictiveNumberA = a_numberA;
            a_makeCallParams.CallData.PredictiveNumberB = a_numberB;
            a_newCallGuid = a_makeCallParams.NewCallGuid(0, a_newCallGuid, null);
            try
            {
                m_root.TelephonyClient.MakePredictiveCall(
                    GuidStrVirtualLine, GuidStr,
                    a_newCallGuid.ToString(),
                    a_numberA.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                    a_numberB.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                    a_makeCallParams.Incognito(), a_makeCallParams.UserUserInfo(),
                    a_makeCallParams.CallDataSerialize(CnoService), ATTCltRoot.AsyncLineKey);
            }
            catch (Exception ex)
            {
                Services.ThrowLocalizedException(ex);
                throw;
            }
        }
        /// <summary>
        /// Same shortcut and setup as MakePredictiveCall, sending an assisted-call request instead.
        /// </summary>
        public void MakeAssistedCall(ATGuid a_newCallGuid, ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams)
        {
            ThrowOpen();
            a_numberA = ATTCallNumber.AutoUpdate(a_numberA, CnoService);
            a_numberB = ATTCallNumber.AutoUpdate(a_numberB, CnoService);
            m_root.ACDial(m_virtualLine.Guid, a_numberA);
            m_root.ACDial(m_virtualLine.Guid, a_numberB);

            if (AddressNumber == a_numberA)
            {
                MakeCall(a_newCallGuid, a_numberB, a_makeCallParams);
                return;
            }

            a_makeCallParams = a_makeCallParams.Verify(true);
            a_makeCallParams.CallData.AssistedNumberA = a_numberA;
            a_makeCallParams.CallData.AssistedNumberB = a_numberB;

            a_newCallGuid = a_makeCallParams.NewCallGuid(0, a_newCallGuid, null);
            try
            {
                m_root.TelephonyClient.MakeAssistedCall(
                    GuidStrVirtualLine, GuidStr,
                    a_newCallGuid.ToString(),
                    a_numberA.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                    a_numberB.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                    null, 0, 0,
                    a_makeCallParams.UserUserInfo(),
                    a_makeCallParams.CallDataSerialize(CnoService), ATTCltRoot.AsyncLineKey);
            }
            catch (Exception ex)
            {
                Services.ThrowLocalizedException(ex);
                throw;
            }
        }
        /// <summary>
        /// Unlike the synchronous form, this has no shortcut for A being the line's own number; it
        /// always sends an assisted-call request, with an optional placeholder.
        /// </summary>
        internal IAsyncResult BeginMakeAssistedCall(ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams, AsyncCallback a_callback, object a_state)
        {
            ThrowOpen();
            a_numberA = ATTCallNumber.AutoUpdate(a_numberA, CnoService);
            a_numberB = ATTCallNumber.AutoUpdate(a_numberB, CnoService);
            m_root.ACDial(m_virtualLine.Guid, a_numberA);
            m_root.ACDial(m_virtualLine.Guid, a_numberB);

            a_makeCallParams = a_makeCallParams.Verify(true);
            a_makeCallParams.CallData.AssistedNumberA = a_numberA;
            a_makeCallParams.CallData.AssistedNumberB = a_numberB;
            var asyncOp = new AsyncNewCallOperation("MakeAssistedCall", a_callback, a_state, 1, a_makeCallParams);

            if (a_makeCallParams.GetCreateAsyncCalls(true))
            {
                asyncOp.Calls[0] = CreateNewCall(asyncOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
                a_makeCallParams.FireOnPreCallPublish(asyncOp.Calls[0], 0);
            }

            try
            {
                asyncOp.StartAsync(() =>
                {
                    m_root.TelephonyClient.MakeAssistedCall(
                        GuidStrVirtualLine, GuidStr,
                        asyncOp.CallGuids[0].ToString(),
                        a_numberA.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                        a_numberB.GetCallNumber(enumCallNumberFormat.CNFMT_HASHCODE),
                        null, 0, 0,
                        a_makeCallParams.UserUserInfo(),
                        a_makeCallParams.CallDataSerialize(CnoService),
                        asyncOp.AsyncKey);
                },
                () =>
                {
                    RemoveCall(asyncOp.Calls[0], true);
                });
            }
            catch (Exception ex)
            {
                RemoveCall(asyncOp.Calls[0], true);
                asyncOp.Reset();
                Services.ThrowLocalizedException(ex);
                throw;
            }
            return asyncOp;
        }
        /// <summary>
        /// Same completion rules as EndMakeCall.
        /// </summary>
        internal IATTCall EndMakeAssistedCall(IAsyncResult a_result)
        {
            var asyncOp = AsyncNewCallOperation.ValidateEndFunction("MakeAssistedCall", a_result);

            try
            {
                asyncOp.EndInvoke();
                PublishNewCall(asyncOp.Calls[0]);
            }
            catch
            {
                RemoveCall(asyncOp.Calls[0], true);
                throw;
            }

            if (asyncOp.Calls[0] == null)
            {
                return FindCall(asyncOp.CallGuids[0]);
            }
            else
            {
                return asyncOp.Calls[0];
            }
        }
        public Task<IATTCall> MakeAssistedCallAsync(ATTCallNumber a_numberA, ATTCallNumber a_numberB, ATTMakeCallParams a_makeCallParams)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginMakeAssistedCall(a_numberA, a_numberB, a_makeCallParams, cb, o),
                EndMakeAssistedCall, null);
        }
        /// <summary>
        /// An empty or null guid is replaced by a new one; the group right is checked before the
        /// request.
        /// </summary>
        public void PickupGroup(ATGuid a_newCallGuid, string a_sPickupGroupID)
        {
            ThrowOpen();
            if ((a_newCallGuid == null) || a_newCallGuid.IsEmptyGuid)
            {
                a_newCallGuid = ATGuid.NewGuid();
            }
            m_root.ACLinePickupGroup(m_virtualLine.Guid, a_sPickupGroupID);
            m_root.TelephonyClient.LinePickup(GuidStrVirtualLine, GuidStr, a_newCallGuid.ToString(), (int)enumLinePickupFlags.PICKUPFLAG_GROUP, a_sPickupGroupID, null, null, ATTCltRoot.AsyncLineKey);
        }
        /// <summary>
        /// The pickup target is checked as a directed-pickup right against the given address.
        /// </summary>
        public void PickupLine(ATGuid a_newCallGuid, string a_sAddress)
        {
            ThrowOpen();
            if ((a_newCallGuid == null) || a_newCallGuid.IsEmptyGuid)
            {
                a_newCallGuid = ATGuid.NewGuid();
            }
            m_root.ACLinePickupDirected(m_virtualLine.Guid, new ATTCallNumber(a_sAddress, CnoService));
            m_root.TelephonyClient.LinePickup(GuidStrVirtualLine, GuidStr, a_newCallGuid.ToString(), (int)enumLinePickupFlags.PICKUPFLAG_DIRECTED, a_sAddress, null, null, ATTCltRoot.AsyncLineKey);
        }
        /// <summary>
        /// Only directed or group pickup is accepted; any other flag throws before an operation or
        /// placeholder exists.
        /// </summary>
        internal IAsyncResult BeginPickupLineOrGroup(string a_sAddressOrGroupID, ATTMakeCallParams a_makeCallParams, enumLinePickupFlags a_pickupFlags, AsyncCallback a_callback, object a_state)
        {
            ThrowOpen();
            if (a_pickupFlags == enumLinePickupFlags.PICKUPFLAG_DIRECTED)
            {
                m_root.ACLinePickupDirected(m_virtualLine.Guid, new ATTCallNumber(a_sAddressOrGroupID, CnoService));
            }
            else if (a_pickupFlags == enumLinePickupFlags.PICKUPFLAG_GROUP)
            {
                m_root.ACLinePickupGroup(m_virtualLine.Guid, a_sAddressOrGroupID);
            }
            else
            {
                throw new ArgumentOutOfRangeException("a_pickupFlags");
            }

            var asyncOp = new AsyncNewCallOperation("PickupLineOrGroup", a_callback, a_state, 1, a_makeCallParams);

            if (a_makeCallParams.GetCreateAsyncCalls(true))
            {
                asyncOp.Calls[0] = CreateNewCall(asyncOp.CallGuids[0], a_makeCallParams.GetAutoPublish(false));
                a_makeCallParams.FireOnPreCallPublish(asyncOp.Calls[0], 0);
            }

            try
            {
                asyncOp.StartAsync(() =>
                {
                    m_root.TelephonyClient.LinePickup(
                        GuidStrVirtualLine, GuidStr,
                        asyncOp.CallGuids[0].ToString(), (int)a_pickupFlags, a_sAddressOrGroupID,
                        a_makeCallParams.UserUserInfo(),
                        a_makeCallParams.CallDataSerialize(CnoService),
                        asyncOp.AsyncKey);
                },
                () =>
                {
                    RemoveCall(asyncOp.Calls[0], true);
                });
            }
            catch (Exception ex)
            {
                RemoveCall(asyncOp.Calls[0], true);
                asyncOp.Reset();
                Services.ThrowLocalizedException(ex);
                throw;
            }
            return asyncOp;
        }
        /// <summary>
        /// Same completion rules as EndMakeCall.
        /// </summary>
        internal IATTCall EndPickupLineOrGroup(IAsyncResult a_result)
        {
            var asyncOp = AsyncNewCallOperation.ValidateEndFunction("PickupLineOrGroup", a_result);

            try
            {
                asyncOp.EndInvoke();
                PublishNewCall(asyncOp.Calls[0]);
            }
            catch
            {
                RemoveCall(asyncOp.Calls[0], true);
                throw;
            }

            if (asyncOp.Calls[0] == null)
            {
                return FindCall(asyncOp.CallGuids[0]);
            }
            else
            {
                return asyncOp.Calls[0];
            }
        }
        public Task<IATTCall> PickupGroupAsync(string a_sPickupGroupID, ATTMakeCallParams a_makeCallParams = null)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginPickupLineOrGroup(a_sPickupGroupID, a_makeCallParams, enumLinePickupFlags.PICKUPFLAG_GROUP, cb, o),
                EndPickupLineOrGroup, null);
        }
        public Task<IATTCall> PickupLineAsync(string a_sAddress, ATTMakeCallParams a_makeCallParams = null)
        {
            return Task.Factory.FromAsync(
                (cb, o) => BeginPickupLineOrGroup(a_sAddress, a_makeCallParams, enumLinePickupFlags.PICKUPFLAG_DIRECTED, cb, o),
                EndPickupLineOrGroup, null);
        }
        public void Unpark(ATGuid a_newCallGuid, string a_sAddress)
        {
            throw new NotSupportedException();
        }


        /// <summary>
        /// Returns the main list itself, including unpublished calls, without an access check.
        /// </summary>
        public IReadOnlyList<IATTCall> CallList
        {
            get
            {
                return m_listCalls;
            }
        }
        /// <summary>
        /// Order comes from the snapshot's handle list under the requested sort mode. Handles
        /// without a call object are skipped, and unpublished calls are left out unless
        /// a_onlyPublished is false.
        /// </summary>
        public ATTCallList Calls(enumSortMode a_nSortMode = enumSortMode.SORTEMODE_NONE, bool a_onlyPublished = true)
        {
            m_root.ACGetCallState(m_virtualLine.Guid);
            object callHandles = ActiveSnapShot.get_Calls(a_nSortMode, enumFilterCalls.FC_NONE, enumCallChange.CC_EMPTY);
            ATTCallList list = new ATTCallList(a_nSortMode);
            foreach (int hCall in (int[])callHandles)
            {
                IntCall c = FindCall(hCall);
                if (c != null)
                {
                    if (!a_onlyPublished || c.IsPublished)
                    {
                        list.Add(c);
                    }
                }
            }
            return list;
        }
        /// <summary>
        /// 0 without the call-state right; unpublished calls are counted.
        /// </summary>
        public int Count
        {
            get
            {
                if (!m_root.ACGetCallState(m_virtualLine.Guid, false))
                {
                    return 0;
                }
                return m_listCalls.Count;
            }
        }
        public IATTCall this[int a_idx]
        {
            get
            {
                m_root.ACGetCallState(m_virtualLine.Guid);
                return m_listCalls[a_idx];
            }
        }

        public IATTCall Find(ATGuid a_guid)
        {
            m_root.ACGetCallState(m_virtualLine.Guid);
            return FindCall(a_guid);
        }
        public bool Contains(IATTCall a_call)
        {
            m_root.ACGetCallState(m_virtualLine.Guid);
            return m_listCalls.Contains(a_call as IntCall);
        }

        /// <summary>
        /// Attaches the handlers still missing. Call and line changes are always wanted; agent
        /// changes only when an agent exists and the line has EnableAgent; phone changes only when
        /// a phone exists. For example, after Agent is first read on an agent-enabled line, the
        /// next push adds only the agent sink. The mask is updated inside the same MTA call that
        /// attaches the handlers.
        /// </summary>
        void InitSnapShotSinks()
        {
            m_activeSnapShotLock.EnterWriteLock();
            try
            {
                SinkMask sinkNew = default;
                if ((m_activeSnapShotSinks & SinkMask.CallChange) == 0)
                {
                    sinkNew |= SinkMask.CallChange;
                }
                if ((m_activeSnapShotSinks & SinkMask.LineChange) == 0)
                {
                    sinkNew |= SinkMask.LineChange;
                }
                if ((m_activeSnapShotSinks & SinkMask.AgentChange) == 0)
                {
                    try
                    {
                        if (m_agent != null && ActiveSnapShot.GetLineProperty("EnableAgent", false))
                        {
                            sinkNew |= SinkMask.AgentChange;
                        }
                    }
                    catch { }
                }
                if ((m_activeSnapShotSinks & SinkMask.PhoneChange) == 0)
                {
                    if (m_phones.Count > 0)
                    {
                        sinkNew |= SinkMask.PhoneChange;
                    }
                }

                if (sinkNew == default)
                {
                    return;
                }

                var ss = ActiveSnapShot;
                Services.InvokeOnMTA(() =>
                {
                    if ((sinkNew & SinkMask.CallChange) != 0) ss.OnCallChange += EvtOnCallChange;
                    if ((sinkNew & SinkMask.LineChange) != 0) ss.OnLineChange += EvtOnLineChange;
                    if ((sinkNew & SinkMask.AgentChange) != 0) ss.OnAgentChange += EvtOnAgentChange;
                    if ((sinkNew & SinkMask.PhoneChange) != 0) ss.OnPhoneChange += EvtOnPhoneChange;
                    m_activeSnapShotSinks |= sinkNew;
                    return true;
                });
            }
            finally { m_activeSnapShotLock.ExitWriteLock(); }
        }
        /// <summary>
        /// Detaches all four handlers whatever the mask says, then clears the mask, so the next
        /// InitSnapShotSinks attaches everything again.
        /// </summary>
        void DeinitSnapShotSinks(PhoneSnapShotClass a_activeSnapShot)
        {
            m_activeSnapShotLock.EnterWriteLock();
            try
            {
                if (m_activeSnapShotSinks == default)
                {
                    return;
                }
                Services.InvokeOnMTA(() =>
                {
                    a_activeSnapShot.OnCallChange -= EvtOnCallChange;
                    a_activeSnapShot.OnLineChange -= EvtOnLineChange;
                    a_activeSnapShot.OnAgentChange -= EvtOnAgentChange;
                    a_activeSnapShot.OnPhoneChange -= EvtOnPhoneChange;
                    m_activeSnapShotSinks = default;
                    return true;
                });
            }
            catch { /* ATL object might be destroyed! */ }
            finally { m_activeSnapShotLock.ExitWriteLock(); }
        }

        /// <summary>
        /// Unknown handles are ignored. An idled call refreshes its whole history. An unpublished
        /// call that goes idle is reported and dropped. Unpublished calls that are not
        /// auto-published or still held back store the change for later. Otherwise the call is
        /// published, the stored changes are merged in, OnCallNewEx and OnCallNew are raised, and
        /// then the change itself.
        /// </summary>
        void EvtOnCallChange(
            int hCall, enumCallStates newState, enumCallStates oldState,
            enumCallStateFlags newFlags, enumCallStateFlags oldFlags,
            enumCallChange change, enumCallNumbers changedNumbers,
            enumCallInfo changedInfos)
        {
            try
            {
                IntCall call = FindCall(hCall);
                if (call == null)
                {
                    return;
                }
                if (newState == enumCallStates.CS_IDLED)
                {
                    // Idled calls take a full copy of every number and, by casting -1, every info
                    // field.
                    call.UpdateHistory(enumCallNumbers.CN_ALL_MASK, (enumCallInfo)(-1));
                    call.UpdateTimeConnected();
                }
                else
                {
                    call.UpdateHistory(changedNumbers, changedInfos);
                    call.UpdateTimeConnected(newState);
                }
                if (!call.IsPublished)
                {
                    if (newState == enumCallStates.CS_IDLE)
                    {
                        // hidden call in public mode
                        call.FireOnCallChange(newState, oldState, newFlags, oldFlags, change, changedNumbers, changedInfos);
                        m_listCalls.Remove(call);
                        return;
                    }
                    else if (!call.AutoPublish)
                    {
                        call.PushCallChange(change, changedNumbers, changedInfos);
                        return;
                    }
                    else if (!CanPublishCall(call))
                    {
                        call.PushCallChange(change, changedNumbers, changedInfos);
                        return;
                    }
                    if (call.SetPublished(true))
                    {
                        try
                        {
                            if (OnCallNewEx != null)
                            {
                                OnCallNewEx(this, call, false);
                            }
                        }
                        catch { }
                        finally { }
                    }

                    // Merges the changes stored while hidden into this event, so subscribers see
                    // everything that happened before publication.
                    call.PopCallChange(ref change, ref changedNumbers, ref changedInfos);
                    try
                    {
                        if (OnCallNew != null)
                        {
                            OnCallNew(this, call);
                        }
                    }
                    catch { }
                    finally { }
                }
                call.FireOnCallChange(newState, oldState, newFlags, oldFlags, change, changedNumbers, changedInfos);
                // Idle calls leave the main list once reported, so it holds only calls still known
                // to the snapshot.
                if (call.IsIdle)
                {
                    // light weight support - remove call which are not known
                    m_listCalls.Remove(call);
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.EvtOnCallChange", ex);
            }
            finally { }
        }
        /// <summary>
        /// Raises the pre-change notice first for pending open operations, then sets or resets the
        /// two service events from the new state. Caps are refreshed when the line stays out of
        /// service and the user-caps bit toggled. The FMC cache is refreshed on FMC changes before
        /// OnLineChange and the phones are notified. A throwing OnLineChange handler reaches the
        /// outer catch, so the phones miss that event.
        /// </summary>
        void EvtOnLineChange(int LineID, enumLineStates newState, enumLineStates oldState, enumLineChange change, enumFeatures changedFeatures)
        {
            try
            {
                ATCSServices.SaveInvoke(OnPreLineChange, this, () => new ATEventArg<Tuple<enumLineStates, Exception>>(new Tuple<enumLineStates, Exception>(
                    newState, null)), true);

                if ((newState & (enumLineStates.LSA_OUTOFSERVICE | enumLineStates.LSA_OUTOFSERVICE_CALLCONTROL)) != 0)
                {
                    m_ServiceStatusEvent.Set();
                }
                else
                {
                    m_ServiceStatusEvent.Reset();
                }
                if ((newState & (enumLineStates.LSA_INSERVICE | enumLineStates.LS_CONNECTED)) != 0)
                {
                    m_InServiceEvent.Set();
                }
                else
                {
                    m_InServiceEvent.Reset();
                }

                // Example: both states carry LSA_OUTOFSERVICE and only the new one has
                // LSC_USERCAPSCHANGED, so the XOR keeps that bit and caps are fetched again.
                if ((oldState & newState &
                    (enumLineStates.LSA_OUTOFSERVICE | enumLineStates.LSA_OUTOFSERVICE_CALLCONTROL)) != 0 &&
                    (((newState ^ oldState) & enumLineStates.LSC_USERCAPSCHANGED) != 0))
                {
                    try { ((ILineConnection)this).UpdateCaps(); }
                    catch (Exception ex) { ATTCltRoot.Log.WARNING(ex); }
                    finally { }
                }

                if ((changedFeatures & enumFeatures.FEATURE_FMC_NUMBER) != 0)
                {
                    UpdateFeatureFmc();
                }

                if (OnLineChange != null)
                {
                    OnLineChange(this, newState, oldState, change, changedFeatures);
                }
                try
                {
                    m_phones.ToList().ForEach(p => p.FireOnLineChange(newState, oldState, change, changedFeatures));
                }
                catch (Exception ex)
                {
                    ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.EvtOnLineChange", ex);
                }
                finally { }


            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.EvtOnLineChange", ex);
            }
            finally { }
        }
        /// <summary>
        /// Agent events are dropped when no agent wrapper exists.
        /// </summary>
        void EvtOnAgentChange(int LineID, enumAgentStates newState, enumAgentStates oldState, enumAgentChange change)
        {
            try
            {
                if (m_agent != null)
                {
                    m_agent.FireOnAgentChange(newState, oldState, change);
                }
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.EvtOnAgentChange", ex);
            }
            finally { }
        }
        /// <summary>
        /// Every phone gets the change, over a copy of the list.
        /// </summary>
        void EvtOnPhoneChange(int LineID, enumPhoneStates newState, enumPhoneStates oldState, enumPhoneChange change, enumFeatures changedFeatures)
        {
            try
            {
                m_phones.ToList().ForEach(p => p.FireOnPhoneChange(newState, oldState, change, changedFeatures));
            }
            catch (Exception ex)
            {
                ATTCltRoot.Log.Fail("CALBEREL.Atlas.Telephony.IntLine.EvtOnPhoneChange", ex);
            }
            finally { }
        }

        /// <summary>
        /// Possible when the line is off hook, or when a hidden dialtone call is waiting for
        /// MakeCall to dial on it.
        /// </summary>
        public bool CanMakeCall
        {
            get { return ((Flags & enumLineStates.LS_OFFHOOK) != 0) || (HideDialtoneCalls && FindHiddenDialtoneCall() != null); }
        }
        /// <summary>
        /// Busy forwarding alone suffices; plain forwarding also needs at least one forward mode
        /// flag.
        /// </summary>
        public bool CanSetFeatureForward
        {
            get { var ft = Features; return ((ft & enumFeatures.FEATURE_BUSY) != 0) || ((ft & enumFeatures.FEATURE_FORWARD) != 0 && (FeatureForwardFlags & enumFeatureForwardFlags.FWDMODE_MASK) != 0); }
        }
        public bool CanSetFeatureFmc { get { return (Features & enumFeatures.FEATURE_FMC_NUMBER) != 0; } }
        #endregion

        #region IExtensibleObject<ChildClass>

        /// <summary>
        /// Created on first access; CompareExchange keeps the first instance if two threads race,
        /// and the other is discarded.
        /// </summary>
        IExtensionCollection<IATTLine> m_extensions;

        public IExtensionCollection<IATTLine> Extensions
        {
            get
            {
                if (m_extensions == null)
                {
                    Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<IATTLine>(this), null);
                }

                return m_extensions;
            }
        }
        /// <summary>
        /// Checks the field directly, so asking never creates the collection.
        /// </summary>
        public bool HasExtensions => m_extensions != null && m_extensions.Count > 0;
        public void ClearExtensions()
        {
            if (m_extensions != null)
            {
                m_extensions.Clear();
            }
        }
        #endregion
    };
}
