/*
 * Exposes one telephony line's phone and its softphone session, turning line and phone state
 * changes into OnPhoneChange events and softphone traffic into OnSoftphoneData events. The line
 * and connection root supply validity, access rights, features and the server client; snapshot
 * state and messenger-fed properties supply the rest. Open, close, get and set requests are
 * Begin/End pairs over AsyncOperation, wrapped as Tasks. A default softphone uses the plain server
 * calls and an extra softphone uses the X variants with its own guid. Incoming event IDs are
 * filtered against a shared last-seen ID that opening resets to zero, and InternalClose tells the
 * server to close and clears all softphone properties.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Softphone;


namespace CALBEREL.Atlas.Telephony
{
//------------------------------------------------------------------------------------

    public class IntPhone : ATPropertyChangedBase, IATTSoftphone
    {
        /// <summary>
        /// Guards m_lastSoftphoneEventId. FireOnPhoneChange, FireOnSoftphoneData and
        /// BeginOpenSoftphone can run on different threads, and each of them reads and writes that
        /// value.
        /// </summary>
        private readonly object m_lastSoftphoneEventIdLock = new object();

        private readonly IntCltConnection m_root;
        private readonly IntLine m_line;

        /// <summary>
        /// Source of the phone state bits and line properties read by State, Flags, IsInService,
        /// IsEnabled, IsSoftphoneEnabled and CanOpenSoftphone.
        /// </summary>
        private readonly PhoneSnapShotClass ActiveSnapShot;
        private readonly ATSimpleMessenger m_messenger = new ATSimpleMessenger();
        /// <summary>
        /// Highest softphone event ID accepted so far, shared by fetched and pushed events. Zero
        /// means nothing has been accepted since the last open, so the next positive ID passes.
        /// </summary>
        private long m_lastSoftphoneEventId;
        /// <summary>
        /// Runs the work of FireOnSoftphoneData as queued actions instead of on the caller's
        /// thread.
        /// </summary>
        private readonly ATTaskQueueEx m_softphoneDataQueue = new ATTaskQueueEx(null);
        internal readonly IATLog Log;
        /// <summary>
        /// Null for the default softphone of the line; a value selects the X server calls and
        /// becomes SoftphoneGuid.
        /// </summary>
        private readonly ATGuid? m_softphoneGuid;

        internal IntPhone(IntCltConnection a_root, IntLine a_line, PhoneSnapShotClass a_activeSnapShot, ATGuid? a_softphoneGuid)
        : base()
        {
            Log = ATLogVerifier.Verify(a_root?.Log);

            m_root = a_root;
            m_line = a_line;
            ActiveSnapShot = a_activeSnapShot;
            m_softphoneGuid = a_softphoneGuid;

            // Each registration maps a messenger key to one auto property, so a message sent under
            // that key sets the property and raises its change notification. These six properties
            // have no public setter, and messages and InternalClose are the only things here that
            // write them.
            m_messenger.Register<ATTFmcDeviceTypes>(this, x => AutoSet(x, IATTSoftphoneDefinitions.LocalSoftphoneTypesProperty), "phone.LocalSoftphoneTypes");
            m_messenger.Register<ATTFmcDeviceTypes>(this, x => AutoSet(x, IATTSoftphoneDefinitions.ActiveLocalSoftphoneTypesProperty), "phone.ActiveLocalSoftphoneTypes");
            m_messenger.Register<ATTFmcDeviceTypes>(this, x => AutoSet(x, IATTSoftphoneDefinitions.ActiveServerSoftphoneTypesProperty), "phone.ActiveServerSoftphoneTypes");
            m_messenger.Register(this, (bool x) => AutoSet(x, IATTSoftphoneDefinitions.IsSelectedSoftphoneTypeProperty), "phone.IsSelectedSoftphoneType");
            m_messenger.Register(this, (bool x) => AutoSet(x, IATTSoftphoneDefinitions.CanHaveActiveSoftphoneCallsProperty), "phone.CanHaveActiveSoftphoneCalls");
            m_messenger.Register(this, (bool x) => AutoSet(x, IATTSoftphoneDefinitions.IsLocalSoftphoneActiveProperty), "phone.IsLocalSoftphoneActive");
        }

        public override string ToString()
        {
            // Every trace and error message in this class starts with this text, so it must not
            // throw while the line is alive.
            return $"ATTPhone({m_line.Name}, {m_line.Address}, {m_line.ProviderInfo})";
        }

 //------------------------------------------------------------------------------------------------------------------

        #region ATPropertyChangedBase overrides

        protected override bool HasPropertyOverride => true;

        /// <summary>
        /// Adds one batched OnPhoneChange with PC_STATE and the list of changed properties to the
        /// normal notification. Old and new state are both the current State, so receivers must
        /// read the property list to see what changed.
        /// </summary>
        protected override void OnFiredPropertyChanged(Lazy<List<PropertyChangedEventArgs>> a_changes)
        {
            // With no changes, only the base handling runs and no phone event is raised.
            if (a_changes != null)
            {
                ReadOnlyCollection<PropertyChangedEventArgs> props = a_changes.Value.AsReadOnly();
                Log.TRACE(() => $"{this}: {props.Count} properties changed: {string.Join("| ", props.Select(x => x.ToString()))}");
                ATCSServices.SaveInvoke(OnPhoneChange, this, () => new ATTPhoneEventArgs(this, State, State, enumPhoneChange.PC_STATE, 0, props));
            }
            base.OnFiredPropertyChanged(a_changes);
        }

        #endregion ATPropertyChangedBase overrides

 //------------------------------------------------------------------------------------------------------------------

        #region Events

        public event EventHandler<ATTPhoneEventArgs> OnPhoneChange;

        /// <summary>
        /// Reacts only when the softphone is open and the line flag LSA_INSERVICE goes from set to
        /// clear. Any other line change is ignored here and raises no phone event.
        /// </summary>
        internal void FireOnLineChange(enumLineStates newState, enumLineStates oldState, enumLineChange change, enumFeatures changedFeatures)
        {
            if (IsSoftphoneOpen && (oldState & enumLineStates.LSA_INSERVICE) != 0 && (newState & enumLineStates.LSA_INSERVICE) == 0)
            {
                Log.TRACE(() => $"{this}: Setting IsSoftphoneOpen=false");

                // Cleared before the event, so PHONE_CHANGE_CLOSE handlers already see
                // IsSoftphoneOpen as false.
                IsSoftphoneOpen = false;

                ATCSServices.SaveInvoke(OnPhoneChange, this, () => new ATTPhoneEventArgs(this, State, State, enumPhoneChange.PHONE_CHANGE_CLOSE, 0, null));
            }
        }

        /// <summary>
        /// Raises OnPhoneChange for every phone change. When FEATURE_PHONE_EVENT changed on an open
        /// softphone, it then fetches the softphone event data that was missed. It is async void,
        /// so any exception not caught inside would escape to the synchronization context; the
        /// outer catch swallows everything.
        /// </summary>
        internal async void FireOnPhoneChange(enumPhoneStates a_nNewState, enumPhoneStates a_nOldState, enumPhoneChange a_nPhoneChange, enumFeatures a_nChangedFeatures)
        {
            try
            {
                // A local copy, so the fetch decision below follows the close detected here even
                // if the property setter ignored the write because the phone is no longer valid.
                bool isSoftphoneOpen = IsSoftphoneOpen;
                // Losing PSA_INSERVICE while open means the server side is gone, so the open flag
                // is dropped before the event is raised.
                if (isSoftphoneOpen && (a_nOldState & enumPhoneStates.PSA_INSERVICE) != 0 && (a_nNewState & enumPhoneStates.PSA_INSERVICE) == 0)
                {
                    Log.TRACE(() => $"{this}: Setting IsSoftphoneOpen=false");
                    IsSoftphoneOpen = false;
                    isSoftphoneOpen = false;
                }
                
                ATCSServices.SaveInvoke(OnPhoneChange, this, () => new ATTPhoneEventArgs(this, a_nNewState, a_nOldState, a_nPhoneChange, a_nChangedFeatures, null));

                if ((a_nChangedFeatures & enumFeatures.FEATURE_PHONE_EVENT) != 0)
                {
                    // Events are fetched only while some local softphone type is active. Otherwise
                    // the notification is just traced.
                    if (isSoftphoneOpen && ActiveLocalSoftphoneTypes != ATTFmcDeviceTypes.EMPTY)
                    {
                        long eventId;

                        try
                        {
                            // The feature's data is the newest event ID known to the server.
                            enumFeatureStates state = m_line.GetFeatureData<long>(enumFeatures.FEATURE_PHONE_EVENT, out eventId);
                            Log.TRACE(() => $"{this}: FEATURE_PHONE_EVENT: state={state}, newEventId={eventId}, lastEventId={m_lastSoftphoneEventId}");

                            // Subscribers get every ID, even ones filtered out below as old or
                            // zero.
                            m_messenger.Send(eventId, "phone.PhoneEvent");

                            // A zero ID or a feature that is not on means there is nothing to
                            // fetch.
                            if (state == enumFeatureStates.FEATURESTATE_ON && eventId != 0)
                            {
                                long lastEventId;
                                lock (m_lastSoftphoneEventIdLock)
                                {
                                    // Drops a positive ID that is not newer than the last accepted
                                    // one, e.g. last=12 and new=12 or 9. While the last ID is
                                    // still 0 after opening, any ID is taken.
                                    if (m_lastSoftphoneEventId > 0 && m_lastSoftphoneEventId >= eventId && eventId >= 0)
                                        /// New event is older than last event. If both IDs are positive integers just ignore this new event.
                                        /// 
                                        /// Negative or zero event IDa:  May occur if this value becomes neccessary because of a client deadloop
                                        /// or if atcsdb is regenerated while the these events still be in the event queue. Such events always shall be fired.
                                        return;

                                    // The previous mark is kept to work out the gap, and the new
                                    // ID is stored while the lock is still held, so a concurrent
                                    // pushed event with the same ID is dropped.
                                    lastEventId = m_lastSoftphoneEventId;
                                    m_lastSoftphoneEventId = eventId;
                                }

                                // For the first event after open (last=0), and for a new ID at or
                                // below the last one (a negative ID), start one below the new ID,
                                // so only the new event itself is fetched. For new=12 the start is
                                // 11 and the loop fetches just 12.
                                if (lastEventId == 0 || lastEventId >= eventId)
                                    lastEventId = eventId - 1;

                                // Fetches each ID from one after the old mark up to the new ID,
                                // e.g. last=10 and new=13 requests 11, 12 and 13 in order. The
                                // loop also stops when id reaches zero, so ID 0 is never
                                // requested.
                                for (long id = lastEventId + 1; id != 0; id++)
                                {
                                    Log.TRACE(() => $"{this}: FEATURE_PHONE_EVENT: BEGIN GetSoftphoneData (EventId={id})");

                                    try
                                    {
                                        // Each fetch is awaited before the next, so
                                        // OnSoftphoneData sees the events in ID order. A failing
                                        // fetch is logged and the loop goes on with the next ID.
                                        ATTSoftphoneData data = await GetSoftphoneDataAsync(ATTSoftphoneData.ClassToString(ATTSoftphoneData.WellknownClass.Event), id).ContinueWithThreadPool();
                                        Log.TRACE(() => $"{this}: FEATURE_PHONE_EVENT: END GetSoftphoneData (EventId={id}): {data}");

                                        // A fetch that returns no data raises no event but still
                                        // counts as handled.
                                        if (data != null)
                                            ATCSServices.SaveInvoke(OnSoftphoneData, this, () => new ATEventArg<ATTSoftphoneData>(data));
                                    }
                                    catch (Exception e)
                                    {
                                        Log.ERROR(() => $"{this}: FEATURE_PHONE_EVENT: GetSoftphoneData (EventId={id}) failed: {e}");
                                    }

                                    // Stops at the reported ID even though the high-water mark may
                                    // have moved on in the meantime.
                                    if (id == eventId)
                                        break;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            Log.ERROR(e);
                        }
                    }
                    else
                        Log.TRACE(() => $"{this}: FEATURE_PHONE_EVENT ignored, IsSoftphoneOpen={IsSoftphoneOpen}, ActiveLocalSoftphoneTypes={ActiveLocalSoftphoneTypes}");
                }
            }
            catch
            {
                // No error handling for event handling
            }
        }

        /// <summary>
        /// Handles softphone data pushed with its event ID. It uses the same open, active-type and
        /// last-ID checks as FireOnPhoneChange, so data that was already fetched there is not
        /// raised twice. The checks run when the queued action executes, not when it is enqueued.
        /// </summary>
        internal void FireOnSoftphoneData(long a_eventId, ATTSoftphoneData a_data)
        {
            m_softphoneDataQueue.EnqueueAction(() =>
            {
                if (IsSoftphoneOpen && ActiveLocalSoftphoneTypes != ATTFmcDeviceTypes.EMPTY)
                {
                    try
                    {
                        Log.TRACE(() => $"{this}: dataEventId={a_eventId}, lastEventId={m_lastSoftphoneEventId}");

                        // Sent before filtering, so subscribers also see IDs that are dropped
                        // below, including zero.
                        m_messenger.Send(a_eventId, "phone.SoftphoneDataEvent");

                        // Data with ID 0 is sent to the messenger only and never raised as
                        // OnSoftphoneData.
                        if (a_eventId != 0)
                        {
                            lock (m_lastSoftphoneEventIdLock)
                            {
                                // Same rule as for fetched events: a positive ID that is not above
                                // a positive last ID is dropped, while zero or negative IDs always
                                // pass and replace the mark. For example, last=20 and pushed -1
                                // raises the data and leaves the mark at -1.
                                if (m_lastSoftphoneEventId > 0 && m_lastSoftphoneEventId >= a_eventId && a_eventId >= 0)
                                    /// New event is older than last event. If both IDs are positive integers just ignore this event.
                                    /// 
                                    /// Negative or zero event IDa:  May occur if this value becomes neccessary because of a client deadloop
                                    /// or if atcsdb is regenerated while the these events still be in the event queue. Such events always shall be fired.
                                    return;

                                m_lastSoftphoneEventId = a_eventId;
                            }

                            Log.TRACE(() => $"{this}: {a_data}");

                            ATCSServices.SaveInvoke(OnSoftphoneData, this, () => new ATEventArg<ATTSoftphoneData>(a_data));
                        }
                    }
                    catch (Exception e)
                    {
                        Log.ERROR(e);
                    }
                }
                else
                    Log.TRACE(() => $"{this}: ignored, IsSoftphoneOpen={IsSoftphoneOpen}, ActiveLocalSoftphoneTypes={ActiveLocalSoftphoneTypes}");
            });
        }

        /// <summary>
        /// Wraps the error code and text in a tuple and raises OnPhoneError; nothing else in the
        /// phone changes.
        /// </summary>
        internal void FireOnError(enumTelErrors a_nError, string a_sText)
        {
            ATCSServices.SaveInvoke(OnPhoneError, this, () => new ATEventArg<Tuple<enumTelErrors, string>>(Tuple.Create(a_nError, a_sText)));
        }

        public event EventHandler<ATEventArg<Tuple<enumTelErrors, string>>> OnPhoneError;

        public event EventHandler<ATEventArg<ATTSoftphoneData>> OnSoftphoneData;

        #endregion Events

 //------------------------------------------------------------------------------------------------------------------

        #region IATTPhone implementation

        public object Tag { get; set; }

        public IATTLine Line => m_line;

        public enumPhoneStates State
        {
            get
            {
                // Reports 0 instead of throwing when the phone is invalid or the root reports the
                // virtual line state as false.
                if (!IsValid || m_root.ACGetLineState(m_line.VirtualLine.Guid) == false)
                    return 0;

                // Only the bits in PS_MASK are returned; Flags below returns every bit of the
                // snapshot state.
                return ActiveSnapShot.PhoneState & (enumPhoneStates.PS_MASK);
            }
        }

        public enumPhoneStates Flags
        {
            get
            {
                // Same guard as State, so both report 0 under the same conditions.
                if (!IsValid || m_root.ACGetLineState(m_line.VirtualLine.Guid) == false)
                    return 0;

                return ActiveSnapShot.PhoneState;
            }
        }

        /// <summary>
        /// Requires a valid phone and a true ACMonitor check before the snapshot is read. Any
        /// exception, for example from the root, yields false.
        /// </summary>
        public bool IsInService
        {
            get
            {
                try
                {
                    if (IsValid && m_root.ACMonitor(m_line.VirtualLine.Guid))
                        return (ActiveSnapShot.PhoneState & enumPhoneStates.PSA_INSERVICE) != 0;
                }
                catch { /*no exception*/ }
                return false;
            }
        }

        /// <summary>
        /// Reads the line property EnablePhone. On an FMC line it also requires IsSoftphone, so an
        /// FMC line without a softphone is reported as disabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                try
                {
                    if (IsValid && m_root.ACMonitor(m_line.VirtualLine.Guid))
                    {
                        bool enabled = ActiveSnapShot.GetLineProperty<bool>("EnablePhone");
                        if (enabled && m_line.IsFmcLine())
                            enabled = IsSoftphone;
                        return enabled;
                    }
                }
                catch { /*no exception*/ }
                return false;
            }
        }


        /// <summary>
        /// This phone has no display. The display members are fixed and the setter below always
        /// throws.
        /// </summary>
        public uint DisplayColumns => 0;


        public uint DisplayRows => 0;


        public bool IsDisplayReadonly => true;


        public string Display
        {
            get => string.Empty;
            set => throw new NotSupportedException();
        }


        /// <summary>
        /// Keeps only the phone feature bits plus FEATURE_PHONE_EVENT from the line, and 0 when
        /// invalid.
        /// </summary>
        public enumFeatures Features => IsValid ? (enumFeatures)(m_line.Features & (enumFeatures.FEATURE_MASK_PHONE | enumFeatures.FEATURE_PHONE_EVENT)) : 0;


        /// <summary>
        /// Same masking as Features, applied to the line's read-only features.
        /// </summary>
        public enumFeatures FeaturesReadonly => IsValid ? (enumFeatures)(m_line.FeaturesReadonly & (enumFeatures.FEATURE_MASK_PHONE | enumFeatures.FEATURE_PHONE_EVENT)) : 0;


        /// <summary>
        /// Returns 0 for an invalid phone instead of asking the line.
        /// </summary>
        public enumFeatureStates GetFeature(enumFeatures a_nFeature) => IsValid ? m_line.GetFeature(a_nFeature) : 0;

        /// <summary>
        /// Validity is checked before the line is called, so an invalid phone throws here; the line
        /// handles the request itself.
        /// </summary>
        public Task SetFeatureAsync(enumFeatures a_nFeature, enumFeatureStates a_nNewState, string a_data = null)
        {
            ThrowPhoneValid();
            return m_line.SetFeatureAsync(a_nFeature, a_nNewState, a_data);
        }

        #endregion IATTPhone implementation

 //------------------------------------------------------------------------------------------------------------------

        #region IATTSoftphone implementation

        public ATSimpleMessenger Messenger => m_messenger;

        /// <summary>
        /// Shared with the root connection. The version checks in IsSoftphone, GetServerDiagnostic
        /// and SoftphoneKeepAlive compare against this value.
        /// </summary>
        public ATClientVersionInfo ClientVersion => m_root.ClientVersion;

        public static readonly ATPropertyInfo IsSoftphoneOpenProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.IsSoftphoneOpen, true, false);
        public static readonly ATPropertyInfo IsSelectedSoftphoneTypeProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.IsSelectedSoftphoneType, true, false);
        public static readonly ATPropertyInfo CanHaveActiveSoftphoneCallsProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.CanHaveActiveSoftphoneCalls, true, false);
        public static readonly ATPropertyInfo ActiveLocalSoftphoneTypesProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.ActiveLocalSoftphoneTypes, true, false);
        public static readonly ATPropertyInfo ActiveServerSoftphoneTypesProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.ActiveServerSoftphoneTypes, true, false);
        public static readonly ATPropertyInfo LocalSoftphoneTypesProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.LocalSoftphoneTypes, true, false);
        public static readonly ATPropertyInfo IsLocalSoftphoneActiveProperty = ATPropertyInfo.Create<IATTSoftphone>(c => c.IsLocalSoftphoneActive, true, false);

        [ATSupportPropertyChangedAttribute(true)]
        public bool IsSoftphoneOpen
        {
            // Defaults to false until a value has been stored.
            get => AutoGet(IATTSoftphoneDefinitions.IsSoftphoneOpenProperty, false);
            private set
            {
                // Writes made after the phone became invalid are dropped silently, so the last
                // stored value stays.
                if (!IsValid)
                    return;
                AutoSet(value, IATTSoftphoneDefinitions.IsSoftphoneOpenProperty);
            }
        }

        [ATSupportPropertyChangedAttribute(true)]
        public bool CanHaveActiveSoftphoneCalls => AutoGet(IATTSoftphoneDefinitions.CanHaveActiveSoftphoneCallsProperty, false);

        [ATSupportPropertyChangedAttribute(true)]
        public bool IsLocalSoftphoneActive => AutoGet(IATTSoftphoneDefinitions.IsLocalSoftphoneActiveProperty, false);

        [ATSupportPropertyChangedAttribute(true)]
        public bool IsSelectedSoftphoneType => AutoGet(IATTSoftphoneDefinitions.IsSelectedSoftphoneTypeProperty, false);

        [ATSupportPropertyChangedAttribute(true)]
        public ATTFmcDeviceTypes LocalSoftphoneTypes => AutoGet(IATTSoftphoneDefinitions.LocalSoftphoneTypesProperty, ATTFmcDeviceTypes.EMPTY);

        [ATSupportPropertyChangedAttribute(true)]
        public ATTFmcDeviceTypes ActiveLocalSoftphoneTypes => AutoGet(IATTSoftphoneDefinitions.ActiveLocalSoftphoneTypesProperty, ATTFmcDeviceTypes.EMPTY);

        [ATSupportPropertyChangedAttribute(true)]
        public ATTFmcDeviceTypes ActiveServerSoftphoneTypes => AutoGet(IATTSoftphoneDefinitions.ActiveServerSoftphoneTypesProperty, ATTFmcDeviceTypes.EMPTY);

        /// <summary>
        /// Decides whether this softphone may answer a call. The call must be on this line,
        /// signalling and not outgoing, and this phone must be able to hold softphone calls.
        /// </summary>
        public bool CanAnswerIncomingSoftphoneCall(IATTCall a_call)
        {
            if (!IsValid)
                return false;

            // A null call gives false instead of an exception.
            if (a_call == null)
                return false;

            /// call belongs to another device/line
            if (Line.Guid != a_call.Line.Guid)
                return false;
            
            /// call is not incoming
            if (a_call.State != enumCallStates.CS_SIGNALLING || (a_call.Flags & enumCallStateFlags.CSA_OUTCALL) != 0)
                return false;

            // Follows the value last set through the messenger key
            // phone.CanHaveActiveSoftphoneCalls.
            if (!CanHaveActiveSoftphoneCalls)
                return false;

            /// call can be answered by another local softphone
            return (a_call.Flags2 & (enumCallStateFlags2.CALL_FLAG_SOFTPHONE_HANDSET | enumCallStateFlags2.CALL_FLAG_SOFTPHONE_HEADSET | enumCallStateFlags2.CALL_FLAG_SOFTPHONE_SPEAKER)) == 0 || IsSelectedSoftphoneType;
        }

        /// <summary>
        /// Like IsEnabled, but it uses the owner check ACOwner with false instead of ACMonitor. It
        /// always requires IsSoftphone, not only on FMC lines.
        /// </summary>
        public bool IsSoftphoneEnabled
        {
            get
            {
                try
                {
                    // The false argument differs from the open and data calls, which pass true.
                    if (IsValid && m_root.ACOwner(m_line.VirtualLine.Guid, false))
                    {
                        bool enabled = ActiveSnapShot.GetLineProperty<bool>("EnablePhone");
                        if (enabled)
                            enabled = IsSoftphone;
                        return enabled;
                    }
                }
                catch { /*no exception*/ }
                return false;
            }
        }

        /// <summary>
        /// All of these must hold: a valid softphone, the line in service, the snapshot having
        /// PSA_INSERVICE or PHONE_STATE_INSERVICE_OWNER, and FMC feature data that is on with
        /// Softphone set. An exception anywhere gives false.
        /// </summary>
        public bool CanOpenSoftphone
        {
            get
            {
                try
                {
                    if (IsValid && IsSoftphone && m_line.IsInService && (ActiveSnapShot.PhoneState & (enumPhoneStates.PSA_INSERVICE | enumPhoneStates.PHONE_STATE_INSERVICE_OWNER)) != 0)
                    {
                        ATTFmcData fmcData = m_line.GetFeatureFmc();
                        return fmcData != null && fmcData.State == enumFeatureStates.FEATURESTATE_ON && fmcData.Softphone;
                    }
                }
                catch { /*no exception*/ }
                return false;
            }
        }

        /// <summary>
        /// True only for an FMC line that has FLAG_SOFTPHONE on a client of at least Version_50. An
        /// exception while checking yields false.
        /// </summary>
        internal bool IsSoftphone
        {
            get
            {
                try
                {
                    return IsValid && m_line.IsFmcLine() && (m_line.LineFlags & enumLineFlags.FLAG_SOFTPHONE) != 0 && m_root.ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_50;
                }
                catch { /*no exception*/ }
                return false;
            }
        }


        #region Open/Close

        /// <summary>
        /// The default softphone and an invalid phone are left alone. Otherwise the server session
        /// is closed and its properties are cleared before the phone is detached from its line.
        /// </summary>
        public void Remove()
        {
            if (IsDefaultSoftphone || !IsValid)
                return;

            InternalClose();
            m_line?.RemovePhone(this);
        }

        /// <summary>
        /// The checks run in order: valid phone, open line, CanOpenSoftphone, then the owner
        /// request with true. Each failure throws at once, before any AsyncOperation exists.
        /// </summary>
        private IAsyncResult BeginOpenSoftphone(ATGuid a_softphoneClass, string a_softphoneConfig, string a_options, AsyncCallback a_callback, object a_state)
        {
            ThrowPhoneValid();
            m_line.ThrowOpen();
            if (!CanOpenSoftphone)
                throw new ATTCltException(ResX.Ids_Ex_InvalidStateFunctionObj("OpenSoftphone"));

            m_root.ACOwner(m_line.VirtualLine.Guid, true);

            // Unlike the close and get requests, the lambda below does not complete the operation
            // itself; it passes result.AsyncKey to the server call.
            AsyncOperation result = new AsyncOperation("OpenSoftphone", a_callback, a_state);
            try
            {
                result.StartAsync(() =>
                {
                    // Marked open and the last event ID reset to 0 before the server request, so
                    // the first event ID after opening is always accepted.
                    IsSoftphoneOpen = true;

                    lock (m_lastSoftphoneEventIdLock)
                    {
                        m_lastSoftphoneEventId = 0;
                    }

                    // The default softphone uses OpenSoftphone without a softphone guid; any other
                    // uses OpenSoftphoneX with SoftphoneGuid.
                    if (IsDefaultSoftphone)
                        m_root.TelephonyClient.OpenSoftphone(m_line.GuidStrVirtualLine, m_line.GuidStr, a_softphoneClass.ToString(), a_softphoneConfig, a_options, result.AsyncKey);
                    else
                        m_root.TelephonyClient.OpenSoftphoneX(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_softphoneClass.ToString(), a_softphoneConfig, a_options, result.AsyncKey);
                });
            }
            catch
            {
                // If starting fails, the open flag is rolled back so the phone does not stay
                // marked as open.
                IsSoftphoneOpen = false;
                result.Reset();
                throw;
            }
            finally
            {
                // Runs on success and on failure, so the softphone thread context is cleared after
                // every open attempt.
                ATTCltRoot.SetSoftphoneThreadContext(a_context: null);
            }

            return result;
        }

        /// <summary>
        /// A failure reported when the operation ends also clears the open flag before the
        /// exception is rethrown.
        /// </summary>
        private void EndOpenSoftphone(IAsyncResult a_result)
        {
            try
            {
                AsyncOperation.ValidateEndFunction("OpenSoftphone", a_result).EndInvoke();
            }
            catch
            {
                IsSoftphoneOpen = false;
                throw;
            }
        }

        /// <summary>
        /// Wraps the Begin/End pair as a Task; the two optional strings are passed to the server
        /// unchanged.
        /// </summary>
        public Task OpenSoftphoneAsync(ATGuid a_softphoneClass, string a_softphoneConfig = null, string a_options = null)
        {
            return Task.Factory.FromAsync(BeginOpenSoftphone, EndOpenSoftphone, a_softphoneClass, a_softphoneConfig, a_options, null);
        }

        /// <summary>
        /// Closing a softphone that is not open completes at once, without the validity check and
        /// without a server call.
        /// </summary>
        private IAsyncResult BeginCloseSoftphone(string a_options, AsyncCallback a_callback, object a_state)
        {
            AsyncOperation result = new AsyncOperation("CloseSoftphone", a_callback, a_state);

            if (!IsSoftphoneOpen)
            {
                result.SetAsCompleted(null, true);
                return result;
            }

            // Validity is checked only once the softphone is known to be open.
            ThrowPhoneValid();

            try
            {
                result.StartAsync(() =>
                {
                    // Cleared before the server call, so events arriving during the close are
                    // already ignored.
                    IsSoftphoneOpen = false;
                    if (IsDefaultSoftphone)
                        m_root.TelephonyClient.CloseSoftphone(m_line.GuidStrVirtualLine, m_line.GuidStr, a_options);
                    else
                        m_root.TelephonyClient.CloseSoftphoneX(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_options);
                    // Close finishes in the lambda itself, right after the server call returns.
                    result.SetAsCompleted(null, false);
                });
            }
            catch
            {
                result.Reset();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Rethrows any error recorded by the close when the operation ends.
        /// </summary>
        private void EndCloseSoftphone(IAsyncResult a_result)
        {
            AsyncOperation.ValidateEndFunction("CloseSoftphone", a_result).EndInvoke();
        }

        public Task CloseSoftphoneAsync(string a_options = null)
        {
            return Task.Factory.FromAsync(BeginCloseSoftphone, EndCloseSoftphone, a_options, null);
        }

        #endregion Open/Close


        #region Get

        /// <summary>
        /// Needs an open softphone and requests ownership before the call. Both checks can throw
        /// before any operation is created.
        /// </summary>
        private IAsyncResult BeginGetSoftphoneData(string a_dataClass, long a_dataId, AsyncCallback a_callback, object a_state)
        {
            ThrowSoftphoneOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);
            
            AsyncOperation result = new AsyncOperation("GetSoftphoneData", a_callback, a_state);

            try
            {
                result.StartAsync(() =>
                {
                    ATTSoftphoneData data;
                    // The default softphone calls GetSoftphoneData; any other calls
                    // GetSoftphoneDataX with SoftphoneGuid and a null extra argument.
                    if (IsDefaultSoftphone)
                        m_root.TelephonyClient.GetSoftphoneData(m_line.GuidStrVirtualLine, m_line.GuidStr, a_dataClass, a_dataId, out data);
                    else
                        m_root.TelephonyClient.GetSoftphoneDataX(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_dataClass, a_dataId, null, out data);
                    // The fetched data is stored on the operation first, because
                    // EndGetSoftphoneData reads it back from there.
                    result.Result = data;
                    result.SetAsCompleted(null, false);
                });
            }
            catch
            {
                result.Reset();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Returns null when the stored result is missing or not ATTSoftphoneData.
        /// </summary>
        private ATTSoftphoneData EndGetSoftphoneData(IAsyncResult a_result)
        {
            AsyncOperation result = AsyncOperation.ValidateEndFunction("GetSoftphoneData", a_result);
            result.EndInvoke();
            return result.Result as ATTSoftphoneData;
        }

        /// <summary>
        /// FireOnPhoneChange uses this to fetch each missed event by class and ID.
        /// </summary>
        public Task<ATTSoftphoneData> GetSoftphoneDataAsync(string a_dataClass, long a_dataId)
        {
            return Task<ATTSoftphoneData>.Factory.FromAsync(BeginGetSoftphoneData, EndGetSoftphoneData, a_dataClass, a_dataId, null);
        }

        #endregion Get


        #region Set

        /// <summary>
        /// Same preconditions as the get request, but completion is left to the server call, which
        /// receives result.AsyncKey.
        /// </summary>
        private IAsyncResult BeginSetSoftphoneData(ATTSoftphoneData a_data, AsyncCallback a_callback, object a_state)
        {
            ThrowSoftphoneOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);

            AsyncOperation result = new AsyncOperation("SetSoftphoneData", a_callback, a_state);

            try
            {
                result.StartAsync(() =>
                {
                    if (IsDefaultSoftphone)
                        m_root.TelephonyClient.SetSoftphoneData(m_line.GuidStrVirtualLine, m_line.GuidStr, a_data, result.AsyncKey);
                    else
                        m_root.TelephonyClient.SetSoftphoneDataX(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_data, null, result.AsyncKey);
                });
            }
            catch
            {
                result.Reset();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Rethrows any error recorded by the set operation when it ends.
        /// </summary>
        private void EndSetSoftphoneData(IAsyncResult a_result)
        {
            AsyncOperation.ValidateEndFunction("SetSoftphoneData", a_result).EndInvoke();
        }

        public Task SetSoftphoneDataAsync(ATTSoftphoneData a_data)
        {
            return Task.Factory.FromAsync(BeginSetSoftphoneData, EndSetSoftphoneData, a_data, null);
        }


        /// <summary>
        /// Sends a new class and configuration to an open softphone. The class guid is passed as
        /// its string form, as in open.
        /// </summary>
        private IAsyncResult BeginSetSoftphoneConfig(ATGuid a_softphoneClass, string a_softphoneConfig, AsyncCallback a_callback, object a_state)
        {
            ThrowSoftphoneOpen();
            m_root.ACOwner(m_line.VirtualLine.Guid, true);

            AsyncOperation result = new AsyncOperation("SetSoftphoneConfig", a_callback, a_state);

            try
            {
                result.StartAsync(() =>
                {
                    if (IsDefaultSoftphone)
                        m_root.TelephonyClient.SetSoftphoneConfig(m_line.GuidStrVirtualLine, m_line.GuidStr, a_softphoneClass.ToString(), a_softphoneConfig, null, result.AsyncKey);
                    else
                        m_root.TelephonyClient.SetSoftphoneConfigX(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_softphoneClass.ToString(), a_softphoneConfig, null, result.AsyncKey);
                });
            }
            catch
            {
                result.Reset();
                throw;
            }

            return result;
        }

        /// <summary>
        /// Rethrows any error recorded by the configuration change when it ends.
        /// </summary>
        private void EndSetSoftphoneConfig(IAsyncResult a_result)
        {
            AsyncOperation.ValidateEndFunction("SetSoftphoneConfig", a_result).EndInvoke();
        }

        /// <summary>
        /// Wraps the configuration Begin/End pair as a Task.
        /// </summary>
        public Task SetSoftphoneConfigAsync(ATGuid a_softphoneClass, string a_softphoneConfig)
        {
            return Task.Factory.FromAsync(BeginSetSoftphoneConfig, EndSetSoftphoneConfig, a_softphoneClass, a_softphoneConfig, null);
        }

        #endregion Set


        /// <summary>
        /// Returns null when the phone is invalid, when the client is older than Version_88, or
        /// when the call throws. Callers must handle null and not an exception.
        /// </summary>
        public (DateTime time, string diag)[] GetServerDiagnostic(ATGuid a_guidCall, string a_options = null)
        {
            try
            {
                if (IsValid && ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_88)
                {
                    (DateTime timestamp, string data)[] serverDiagnostics;
                    // Unlike the other server calls, this always passes SoftphoneGuid, so the
                    // default softphone sends the root guid.
                    m_root.TelephonyClient.GetSoftphoneDiagnostics(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_guidCall.ToString(), a_options, out serverDiagnostics);
                    return serverDiagnostics;
                }
            }
            catch
            {
                // server may be down or old
            }

            return null;
        }

        /// <summary>
        /// Delegates to the root with both flags unchanged; the phone adds nothing.
        /// </summary>
        public TimeSpan? GetClientToServerClockDifference(bool a_useCache = true, bool a_throw = false)
        {
            return m_root.GetClientToServerClockDifference(a_useCache, a_throw);
        }

        /// <summary>
        /// Does nothing below Version_90 or on an invalid phone, and any exception is swallowed.
        /// </summary>
        public void SoftphoneKeepAlive(string a_options = null)
        {
            try
            {
                if (IsValid && ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.Version_90)
                    m_root.TelephonyClient.SoftphoneKeepAlive(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, a_options);
            }
            catch
            {
                // server may be down or old
            }
        }

        #endregion IATTSoftphone implementation

 //------------------------------------------------------------------------------------------------------------------

        #region Softphone internal public

        public ATGuid SoftphoneGuid => m_softphoneGuid ?? m_root.Guid;
        /// <summary>
        /// The default softphone is the one created without its own guid; Remove never detaches it.
        /// </summary>
        public bool IsDefaultSoftphone => m_softphoneGuid == null;

        /// <summary>
        /// Validity is decided by the line; with no line the phone counts as invalid.
        /// </summary>
        public bool IsValid => m_line?.IsPhoneValid(this) == true;

        #endregion Softphone internal public

 //------------------------------------------------------------------------------------------------------------------

        #region Softphone internal

        internal void InternalClose()
        {
            // The server is told to close only while the phone is valid and open, and any failure
            // of that call is ignored.
            if (IsValid && IsSoftphoneOpen)
            {
                try
                {
                    if (IsDefaultSoftphone)
                        m_root.TelephonyClient.CloseSoftphone(m_line.GuidStrVirtualLine, m_line.GuidStr, null);
                    else
                        m_root.TelephonyClient.CloseSoftphoneX(SoftphoneGuid, m_line.GuidStrVirtualLine, m_line.GuidStr, null);
                }
                catch { }
            }

            // All resets happen within one SuspendPropertyChanged scope. AutoSet writes the six
            // messenger-fed properties directly, but IsSoftphoneOpen goes through its setter,
            // which keeps the old value when the phone is already invalid.
            using (SuspendPropertyChanged())
            {
                IsSoftphoneOpen = false;
                AutoSet(ATTFmcDeviceTypes.EMPTY, IATTSoftphoneDefinitions.LocalSoftphoneTypesProperty);
                AutoSet(ATTFmcDeviceTypes.EMPTY, IATTSoftphoneDefinitions.ActiveLocalSoftphoneTypesProperty);
                AutoSet(ATTFmcDeviceTypes.EMPTY, IATTSoftphoneDefinitions.ActiveServerSoftphoneTypesProperty);
                AutoSet(false, IATTSoftphoneDefinitions.IsSelectedSoftphoneTypeProperty);
                AutoSet(false, IATTSoftphoneDefinitions.CanHaveActiveSoftphoneCallsProperty);
                AutoSet(false, IATTSoftphoneDefinitions.IsLocalSoftphoneActiveProperty);
            }
        }

        #endregion Softphone internal

 //------------------------------------------------------------------------------------------------------------------
 
        #region Private helpers

        internal void ThrowPhoneValid()
        {
            // Every entry point that must reach the server checks this first. It uses the same
            // exception text as for a closed line.
            if (!IsValid)
                throw new ATTCltException(ResX.Ids_Ex_LineClosedObj);
        }

        /// <summary>
        /// Validity is checked first, so both an invalid phone and a closed softphone throw the
        /// same exception.
        /// </summary>
        internal void ThrowSoftphoneOpen()
        {
            ThrowPhoneValid();
            if (!IsSoftphoneOpen)
                throw new ATTCltException(ResX.Ids_Ex_LineClosedObj);
        }

        #endregion Private helpers

 //------------------------------------------------------------------------------------------------------------------
    }
}
