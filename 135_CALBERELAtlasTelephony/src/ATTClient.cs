/*
 * Keeps observable copies of one telephony connection's virtual lines and lines in step with the
 * server, and passes on line, call, conference and agent events as this class's own events. Start
 * subscribes to connection events and runs UpdateLines, the central resync. UpdateLines runs again
 * on connect and on every virtual-line or line add, remove or structural change. Stop and Dispose
 * unsubscribe, close the lines and clear both collections. FMC device and SIP-softphone
 * configuration objects are fetched lazily from the first remote virtual line and cached until
 * deinitialised. Properties are kept through AutoGet/AutoSet with change notification; several
 * setters only send a request, and the stored value changes when the matching event arrives.
 */
using static CALBEREL.Atlas.Telephony.Services;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.Telephony.Softphone;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Connection: client connection to server.
    /// </summary>
    public class ATTClient : ATPropertyChangedBase, IDisposable
    {
        /// <summary>
        /// Owner token passed to the connection and to virtual lines on lock, connect, disconnect,
        /// Init and Deinit, so that each of these calls is made under the same name.
        /// </summary>
        private const string Lock = nameof(ATTClient);
        /// <summary>
        /// Upper bound for each blocking wait on a line's CloseAsync. A close that does not finish
        /// in time is not awaited further; teardown goes on with the next line.
        /// </summary>
        private static readonly TimeSpan m_lineCloseTimeout = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Function features.
        /// </summary>
        [Flags]
        public enum Feature : int
        {
            /// <summary>
            /// Values are single bits, so they can be combined; for example FmcEnabled |
            /// FmcSetMainLine is 3, and each check below uses HasFlag on the combined value.
            /// </summary>
            Empty = 0,

            /// <summary>
            /// Enables the FMC configuration.
            /// </summary>
            FmcEnabled = 1,

            /// <summary>
            /// Allows to set the MainLine with SetFmcDevice with FollowMe different of Disabled.
            /// </summary>
            FmcSetMainLine = 2,

            /// <summary>
            /// Enables the FMC methods for obtaining and receiving events for FMC-SipSoftphone config changes.
            /// </summary>
            FmcSipSoftphoneDataEventsEnabled = 4,

            /// <summary>
            /// Requests the calls of the lines (named by the callers of other client versions; the
            /// client handles calls whether or not it is set).
            /// </summary>
            Calls = 8,

            /// <summary>
            /// Enables the agent.
            /// </summary>
            AgentEnabled = 16,

            /// <summary>
            /// Enables the SoftphoneConnection.
            /// </summary>
            SoftphoneConnectionEnabled = 32,

            /// <summary>
            /// Requests the conference lines (named by the callers of other client versions; the
            /// client opens conference lines whether or not it is set).
            /// </summary>
            Conference = 64,
        }

        /// <summary>
        /// FmcDeviceSelection.
        /// </summary>
        public class FmcDeviceSelection : Tuple<ATTFmcDeviceTypes, bool> //Type; FollowMe
        {
            /// <summary>
            /// ATTClient.FmcDeviceSelection: needed for database persistence.
            /// </summary>
            public FmcDeviceSelection(ATTFmcDeviceTypes a_type, bool a_followMe, bool a_softphoneParallelRinging) //for database persistence
                : base(a_type, a_followMe)
            {
                // The parallel-ringing flag is stored outside the tuple. Item1 holds the device
                // type and Item2 holds FollowMe, which the Type and FollowMe properties read back.
                IsSoftponeParallelRinging = a_softphoneParallelRinging;
            }

            /// <summary>
            /// Maps the configuration's selection object to this public type and passes null
            /// through, so a missing selection stays null in FmcDevice.
            /// </summary>
            internal static FmcDeviceSelection Convert(ATTFmcDeviceSelection a_device)
            {
                if (a_device == null) return null;
                return new FmcDeviceSelection(a_device.Type, a_device.GetFollowMe(false), a_device.IsSoftponeParallelRinging);
            }

            /// <summary>
            /// Type.
            /// </summary>
            public ATTFmcDeviceTypes Type => Item1;

            /// <summary>
            /// FollowMe.
            /// </summary>
            public bool FollowMe => Item2;

            /// <summary>
            /// IsSoftponeParallelRinging.
            /// </summary>
            public bool IsSoftponeParallelRinging { get; }

            public override bool Equals(object obj)
            {
                // Equality needs both tuple equality (same type and FollowMe) and the same
                // parallel-ringing flag. If obj is not an FmcDeviceSelection, the tuple comparison
                // already fails.
                return base.Equals(obj) && IsSoftponeParallelRinging == (obj as FmcDeviceSelection)?.IsSoftponeParallelRinging;
            }

            // Disable warning "GetHashCode is not defined anywhere in the inheritance hierarchy of this object". Adding it is breaking changes.
            public override int GetHashCode()
            {
                // The hash comes only from Type and FollowMe. Equal objects therefore still share
                // a hash, because Equals is stricter than the tuple comparison.
                return base.GetHashCode();
            }

            public override string ToString()
            {
                return $"{nameof(FmcDeviceSelection)}({Type}, folloeMe={FollowMe}, softphoneParallelRinging={IsSoftponeParallelRinging}";
            }
        }

        /// <summary>
        /// Orders IATTLine values for the sorted line collection. Nulls go last, and lines with the
        /// same Guid count as equal; otherwise the order of their virtual lines decides.
        /// </summary>
        private class LineComparer : IComparer<IATTLine>
        {
            private readonly VLineComparer m_vline;

            /// <summary>
            /// Mirrors the virtual-line comparer's flag, so both orderings use the same main-line
            /// rule.
            /// </summary>
            public bool MainLineFirst => m_vline.MainLineFirst;

            public LineComparer(bool a_mainLineFirst = false)
            {
                m_vline = new VLineComparer(a_mainLineFirst);
            }

            public int Compare(IATTLine x, IATTLine y)
            {
                if (x == y) return 0;
                if (x == null) return 1;
                if (y == null) return -1;
                // Guid equality counts as a match even for different object instances, so a line
                // that is re-created with the same Guid sorts into the same slot.
                if (x.Guid == y.Guid) return 0;
                return m_vline.Compare(x.VirtualLine, y.VirtualLine);
            }
        }

        /// <summary>
        /// Orders virtual lines by ChildIndex, with nulls last and equal Guids treated as equal.
        /// </summary>
        private class VLineComparer : IComparer<IATTVirtualLine>
        {
            public readonly bool MainLineFirst;

            public VLineComparer(bool a_mainLineFirst = false)
            {
                MainLineFirst = a_mainLineFirst;
            }

            public int Compare(IATTVirtualLine x, IATTVirtualLine y)
            {
                if (x == y) return 0;
                if (x == null) return 1;
                if (y == null) return -1;
                if (x.Guid == y.Guid) return 0;
                // When MainLineFirst is set, the virtual line flagged as the user's main line
                // sorts ahead of every other. If both are flagged, x wins and -1 is returned.
                if (MainLineFirst)
                {
                    if (x.UserMainLine) return -1;
                    if (y.UserMainLine) return 1;
                }
                // Ascending by ChildIndex; for example ChildIndex 2 against 5 gives a negative
                // result, so 2 comes first.
                return x.ChildIndex.CompareTo(y.ChildIndex);
            }
        }

        public readonly IATTConnection Connection;
        /// <summary>
        /// Lock token used only for CloseAsync on lines and the conference line. It is taken from
        /// the constructor and may be null.
        /// </summary>
        private readonly string m_lineLock;
        private readonly IATLog Log;

        /// <summary>
        /// Backing list for Lines. It is changed only inside this class, mostly in UpdateLines, and
        /// is cleared by CloseLines.
        /// </summary>
        private readonly ATObservableCollection<IATTLine> m_lines = new ATObservableCollection<IATTLine>(true);
        /// <summary>
        /// Backing list for VLines. It is filled in sorted order by UpdateLines and cleared by
        /// CloseLines.
        /// </summary>
        private readonly ATObservableCollection<IATTVirtualLine> m_vlines = new ATObservableCollection<IATTVirtualLine>(true);

        private readonly LineComparer m_lineComparer = new LineComparer();
        private readonly VLineComparer m_vlineComparer = new VLineComparer();

        /// <summary>
        /// Cached FMC device configuration. GetFmcConfig sets it lazily and DeinitFmcConfig clears
        /// it.
        /// </summary>
        private ATTFmcDeviceConfig m_fmcConfig; //fmc
        /// <summary>
        /// Cached SIP-softphone configuration. GetFmcSipSoftphoneConfig sets it lazily and
        /// DeinitFmcSipSoftphoneConfig clears it.
        /// </summary>
        private ATTFmcSipSoftphoneConfig m_fmcSipSoftphoneConfig; //fmc-sipsoftphone

        /// <summary>
        /// Makes Dispose run Stop only once.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// ATTClient.
        /// </summary>
        public ATTClient(IATTConnection a_connection, IATLog a_logger = null, string a_lineLock = null, Feature a_features = Feature.Empty)
        {
            // The constructor stores the connection and exposes read-only views over the private
            // collections. It does not subscribe to any event and does not contact the server;
            // that is done by Start.
            if (a_connection == null) throw new ArgumentNullException(nameof(a_connection));
            Log = ATLogVerifier.Verify(a_logger);
            m_lineLock = a_lineLock;
            IsStarted = false;
            Connection = a_connection;
            Lines = new ATReadOnlyObservableCollection<IATTLine>(m_lines);
            VLines = new ATReadOnlyObservableCollection<IATTVirtualLine>(m_vlines);
            Features = a_features;
        }

        /// <summary>
        /// Start.
        /// </summary>
        public void Start()
        {
            Start(true);
        }

        /// <summary>
        /// Start.
        /// </summary>
        public void Start(bool a_autoConnect)
        {
            // AutoSet returns false when IsStarted is already true, so a second Start throws
            // instead of subscribing the handlers twice.
            if (!AutoSet(true, IsStartedProperty)) throw new ApplicationException("Start already called");

            Connection.OnConnect += Connection_OnConnect;
            Connection.OnDisconnect += Connection_OnDisconnect;

            Connection.OnVirtualLineAdd += Connection_OnVirtualLineAdd;
            Connection.OnVirtualLineRemove += Connection_OnVirtualLineRemove;

            // Runs before any connect attempt. If the connection is already up, the lines are
            // loaded at once; otherwise UpdateLines returns early and runs again from
            // Connection_OnConnect.
            UpdateLines();

            if (a_autoConnect)
            {
                // Access to the connection and its virtual lines is locked under this client's
                // token only in auto-connect mode.
                Connection.LockAccess(true, ATTIAccess.Connection | ATTIAccess.VirtualLine, Lock);
            }

            Log.INFO("Starting telephony: autoConnect={0}, connected={1}", a_autoConnect, Connection.IsConnected);

            // When not yet connected, the connect is started without waiting and IsConnected is
            // raised later by Connection_OnConnect. When the connection was already up, no
            // OnConnect will come, so the change from false to true is raised here.
            if (a_autoConnect && !Connection.IsConnected)
            {
                Connection.ConnectAsync(Lock);
            }
            else if (IsConnected)
            {
                RaisePropertyChanged(IsConnectedProperty, false, true);
            }
        }

        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop()
        {
            Stop(true, true);
        }

        /// <summary>
        /// Stop.
        /// </summary>
        public void Stop(bool a_autoDisconnect)
        {
            Stop(a_autoDisconnect, true);
        }

        private void Stop(bool a_autoDisconnect, bool a_withEvents)
        {
            // Read before IsStarted is cleared, because IsConnected requires IsStarted and would
            // report false afterwards; the value tells whether listeners must see a change from
            // true to false.
            bool connected = IsConnected;

            IsStarted = false;
            try
            {
                // A failing disconnect is ignored, so the handlers are still removed and the lines
                // still closed.
                if (a_autoDisconnect && Connection.IsConnected) Connection.Disconnect(Lock);
            }
            catch
            {
            }

            Connection.OnConnect -= Connection_OnConnect;
            Connection.OnDisconnect -= Connection_OnDisconnect;
            Connection.OnVirtualLineAdd -= Connection_OnVirtualLineAdd;
            Connection.OnVirtualLineRemove -= Connection_OnVirtualLineRemove;

            // The lines are closed after the connection handlers are removed, so no add or remove
            // event from the connection can start a new UpdateLines during teardown.
            CloseLines(a_withEvents);

            if (connected) RaisePropertyChanged(IsConnectedProperty, true, false);
        }

        private void CloseLines(bool a_withEvents)
        {
            // Conference line first. When events are suppressed, its handlers go before the close;
            // otherwise they go after it, so that close notifications still reach
            // OnConferenceChange.
            ATTConferenceLine cline = ConferenceLine;

            if (cline != null)
            {
                if (!a_withEvents) RemoveEvents(cline);

                try
                {
                    if (cline.IsOpen) cline.CloseAsync(m_lineLock).Wait(m_lineCloseTimeout);
                }
                catch
                {
                }

                if (a_withEvents) RemoveEvents(cline);
                ConferenceLine = null;
            }

            // For each line, when events are suppressed (Dispose), the line and call handlers are
            // removed before closing. When events are kept, the handlers are removed after the
            // close and OnLineRemove is raised, so subscribers see each line leave.
            foreach (IATTLine line in Lines)
            {
                if (!a_withEvents)
                {
                    RemoveEvents(line);

                    foreach (IATTCall call in line.Calls())
                    {
                        call.OnCallChange -= call_OnCallChange;
                    }
                }

                try
                {
                    if (line.IsOpen) line.CloseAsync(m_lineLock).Wait(m_lineCloseTimeout);
                }
                catch
                {
                }

                if (a_withEvents)
                {
                    RemoveEvents(line);

                    ATCSServices.SaveInvoke(OnLineRemove, this, new ATTClientLineEventArgs(line));
                }
            }

            m_lines.Clear();

            // Each virtual line is deinitialised under the client's Lock token, with errors
            // ignored. Its handlers are removed first, so its deinit event does not start
            // UpdateLines.
            foreach (IATTVirtualLine vline in VLines)
            {
                RemoveEvents(vline);

                try
                {
                    if (vline.IsInitialized) vline.Deinit(Lock);
                }
                catch
                {
                }
            }

            m_vlines.Clear();

            // The cached FMC configurations belong to remote virtual lines that were just
            // released, so they are dropped and must be fetched again after the next UpdateLines.
            DeinitFmcConfig();
            DeinitFmcSipSoftphoneConfig();
        }

        private void Connection_OnDisconnect(IATTConnection a_connection, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnDisconnect: {0}", EnumTrace.Create(a_nServiceChangeReason));
            // Lines are closed with events, so subscribers get OnLineRemove for every line before
            // IsConnected turns false.
            CloseLines(true);
            RaisePropertyChanged(IsConnectedProperty, true, false);
        }

        private void Connection_OnConnect(IATTConnection a_connection)
        {
            Log.INFO("OnConnect");
            // IsConnected is reported true before the lines load, so OnLineAdd events from
            // UpdateLines arrive while the client already reads as connected.
            RaisePropertyChanged(IsConnectedProperty, false, true);
            UpdateLines();
        }

        private void Connection_OnVirtualLineRemove(IATTConnection a_connection, IATTVirtualLine a_virtualLine, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnVirtualLineRemove: {0}, reason={1}", a_virtualLine, EnumTrace.Create(a_nServiceChangeReason));
            UpdateLines();
        }

        private void Connection_OnVirtualLineAdd(IATTConnection a_connection, IATTVirtualLine a_virtualLine, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnVirtualLineAdd: {0}, reason={1}", a_virtualLine, EnumTrace.Create(a_nServiceChangeReason));
            UpdateLines();
        }

        /// <summary>
        /// Property descriptor used with AutoSet and RaisePropertyChanged; each of the following
        /// ...Property fields does the same for its property.
        /// </summary>
        public static readonly ATPropertyInfo IsStartedProperty = ATPropertyInfo.Create<ATTClient>(c => c.IsStarted, true);

        /// <summary>
        /// IsStarted.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsStarted { get => AutoGet(false); private set => AutoSet(value); }

        public static readonly ATPropertyInfo ConferenceLineProperty = ATPropertyInfo.Create<ATTClient>(c => c.ConferenceLine, true);

        /// <summary>
        /// ConferenceLine.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATTConferenceLine ConferenceLine { get => AutoGet<ATTConferenceLine>(); private set => AutoSet(value); }

        public static readonly ATPropertyInfo IsConnectedProperty = ATPropertyInfo.Create<ATTClient>(c => c.IsConnected, true);

        /// <summary>
        /// IsConnected.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsConnected => IsStarted && Connection.IsConnected;

        /// <summary>
        /// VLines. Available after Start().
        /// </summary>
        public ATReadOnlyObservableCollection<IATTVirtualLine> VLines { get; private set; }

        /// <summary>
        /// Lines. Available after Start().
        /// </summary>
        public ATReadOnlyObservableCollection<IATTLine> Lines { get; private set; }

        /// <summary>
        /// Calls from Lines. Available after Start().
        /// </summary>
        public List<IATTCall> Calls
        {
            // Builds a new list on every read by joining each line's calls, in the order of Lines.
            // Each line's calls are requested with the signalling and connected sort modes, and
            // later changes do not update a list already returned.
            get
            {
                List<IATTCall> calls = new List<IATTCall>();
                foreach (IATTLine line in Lines)
                {
                    calls.AddRange(line.Calls((enumSortMode.SORTEMODE_SIGNALLING | enumSortMode.SORTEMODE_CONNECTED)).ToList());
                }
                return calls;
            }
        }

        public static readonly ATPropertyInfo MainLineProperty = ATPropertyInfo.Create<ATTClient>(c => c.MainLine, true);

        /// <summary>
        /// MainLine. Null: mainline available if phone line.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IATTLine MainLine
        {
            get => AutoGet<IATTLine>();
            set
            {
                // The setter only sends a request. With null, the virtual line at ChildIndex 0
                // becomes the target. The stored MainLine changes only when UpdateLines or
                // vline_OnVirtualLineChange later sees the new UserMainLine flag.
                if (value == null)
                {
                    DoSetUserMainLine(VLines.FirstOrDefault(x => x.ChildIndex == 0));
                }
                else
                {
                    DoSetUserMainLine(value.VirtualLine);
                }
            }
        }

        public static readonly ATPropertyInfo SoftphoneConnectionProperty = ATPropertyInfo.Create<ATTClient>(c => c.SoftphoneConnection, true);

        /// <summary>
        /// SoftphoneConnection.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IATTSoftphone SoftphoneConnection { get => AutoGet<IATTSoftphone>(); private set => AutoSet(value); }

        /// <summary>
        /// Features.
        /// </summary>
        public Feature Features { get; private set; }

        public static readonly ATPropertyInfo FmcDevicesProperty = ATPropertyInfo.Create<ATTClient>(c => c.FmcDevices, true);
        public static readonly ATPropertyInfo FmcDeviceProperty = ATPropertyInfo.Create<ATTClient>(c => c.FmcDevice, true);
        public static readonly ATPropertyInfo FmcSipSoftphoneDataProperty = ATPropertyInfo.Create<ATTClient>(c => c.FmcSipSoftphoneData, true);

        /// <summary>
        /// FmcDevice set.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public FmcDeviceSelection FmcDevice
        {
            get => AutoGet<FmcDeviceSelection>();
            set
            {
                // Null or an EMPTY type disables the device; otherwise type, FollowMe and parallel
                // ringing are sent, and setMainLine is left to the feature default. The stored
                // FmcDevice changes when fmc_OnDeviceChanged fires.
                if (value == null || value.Item1 == ATTFmcDeviceTypes.EMPTY)
                {
                    SetFmcDevice(ATTFmcDeviceTypes.EMPTY, null, false);
                }
                else
                {
                    SetFmcDevice(value.Item1, value.Item2, null, value.IsSoftponeParallelRinging);
                }
            }
        }

        /// <summary>
        /// SetFmcDevice.
        /// </summary>
        public void SetFmcDevice(ATTFmcDeviceTypes? a_device, bool? a_followMe = null, bool? a_setMainLine = null, bool? a_softphoneParallelRinging = null)
        {
            // Throws when FMC is not enabled or no configuration can be obtained, before anything
            // is sent.
            ATTFmcDeviceConfig config = GetFmcConfig(true);
            // A null device keeps the currently configured type, so only FollowMe or the other
            // options change. With no current device there is nothing to keep, and the call is
            // skipped.
            if (a_device == null)
            {
                var d = config.GetDevice();
                if (d == null)
                {
                    Log.WARNING("#DEVICE# Calling SetFmcDevice skipped");
                    return;
                }
                a_device = d.Item1;
            }
            if (a_device == ATTFmcDeviceTypes.EMPTY)
            {
                Log.TRACE("#DEVICE# Calling DisableDevice without new MainLine");
                config.DisableDevice();
            }
            else
            {
                // When the caller leaves setMainLine open, the FmcSetMainLine feature flag
                // decides; a_followMe and parallel ringing are passed on unchanged, null included.
                bool setMainLine = a_setMainLine ?? Features.HasFlag(Feature.FmcSetMainLine);
                Log.TRACE("#DEVICE# Calling SetFmcDevice {0}, followMe={1}, setMainLine={2}, softphoneParallelRinging={3}", a_device, a_followMe, setMainLine, a_softphoneParallelRinging);
                config.SetDevice(a_device.Value, a_followMe, setMainLine, a_softphoneParallelRinging);
            }
        }

        /// <summary>
        /// FmcDevices.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATTFmcDeviceList FmcDevices
        {
            get => AutoGet<ATTFmcDeviceList>();
            // Writes through to the configuration; the stored list is refreshed by
            // fmc_OnDeviceListChanged.
            set => GetFmcConfig(true).SetDeviceList(value);
        }

        /// <summary>
        /// FmcDeviceEntry: returns the device-entry for the specified device (if null: the entry for the current selected device).
        /// </summary>
        public ATTFmcDeviceEntry FmcDeviceEntry(ATTFmcDeviceTypes? a_type = null)
        {
            ATTFmcDeviceList devices = FmcDevices;
            if (devices != null)
            {
                // With no type given, the type of the current selection is used. Null is returned
                // when there is no device list or no current selection.
                if (a_type == null)
                {
                    FmcDeviceSelection selection = FmcDevice;
                    if (selection == null) return null; //skip current selection
                    a_type = selection.Type;
                }
                return devices.GetEntry(a_type.Value);
            }
            return null;
        }

        public static readonly ATPropertyInfo AgentProperty = ATPropertyInfo.Create<ATTClient>(c => c.Agent, true);
        public static readonly ATPropertyInfo AgentStateProperty = ATPropertyInfo.Create<ATTClient>(c => c.AgentState, true);
        public static readonly ATPropertyInfo AgentActivityProperty = ATPropertyInfo.Create<ATTClient>(c => c.AgentActivity, true);

        /// <summary>
        /// Agent.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public IATTAgent Agent
        {
            get => AutoGet<IATTAgent>();
            // AutoSet reports whether the agent really changed. Only then is the change handler
            // moved from the old agent to the new one and the state and activity refreshed, so a
            // repeated assignment does not subscribe twice.
            private set
            {
                var old = Agent;
                if (AutoSet(value))
                {
                    if (old != null) old.OnAgentChange -= agent_OnAgentChange;
                    if (value != null)
                    {
                        value.OnAgentChange += agent_OnAgentChange;

                        // Reading state or activity may throw; the fallback is unknown state and
                        // null activity rather than losing the assignment.
                        try { AgentState = value.State; } catch { AgentState = enumAgentStates.AGENTSTATE_UNKNOWN; }
                        try { AgentActivity = value.Activity; } catch { AgentActivity = null; }
                    }
                    else
                    {
                        AgentState = enumAgentStates.AGENTSTATE_UNKNOWN;
                        AgentActivity = null;
                    }
                }
            }
        }

        /// <summary>
        /// AgentState.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public enumAgentStates AgentState { get => AutoGet(enumAgentStates.AGENTSTATE_UNKNOWN); private set => AutoSet(value); }

        /// <summary>
        /// AgentActivity.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string AgentActivity { get => AutoGet<string>(); private set => AutoSet(value); }

        /// <summary>
        /// FMC sip-softphone-configuration is available in fmc-line with ipphone supporting sip-softphone.
        /// </summary>
        public bool IsFmcSipSoftphoneConfigAvailable
        {
            get
            {
                // Only the first FMC line is checked. The configuration counts as available when
                // that line has the SIP-softphone flag and either the connection is not an
                // IntCltConnection or its client version is at least V30_0.
                IATTLine line = Lines.FirstOrDefault(x => x.IsFmcLine());
                if (line != null && line.LineFlags.HasFlag(enumLineFlags.FLAG_SIPSOFTPHONE))
                {
                    IntCltConnection conn = Connection as IntCltConnection;
                    return conn == null || conn.ClientVersion >= CALBEREL.Atlas.Connection.ATClientVersionInfo.V30_0;
                }
                return false;
            }
        }

        /// <summary>
        /// FmcSipSoftphoneData.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATTFmcSipSoftphoneData FmcSipSoftphoneData
        {
            get => AutoGet<ATTFmcSipSoftphoneData>();
            // Like FmcDevices, the setter writes through to the configuration. The stored value is
            // refreshed only by fmc_OnSipSoftphoneDataChanged, and only when the events feature is
            // on.
            set => GetFmcSipSoftphoneConfig(true).SetData(value);
        }
        /// <summary>
        /// GetFmcSipSoftphoneDataAsync.
        /// </summary>
        public Task<ATTFmcSipSoftphoneData> GetFmcSipSoftphoneDataAsync()
        {
            return GetFmcSipSoftphoneConfig(true).GetDataAsync(true);
        }
        /// <summary>
        /// SetFmcSipSoftphoneDataAsync.
        /// </summary>
        public Task SetFmcSipSoftphoneDataAsync(ATTFmcSipSoftphoneData a_data)
        {
            return GetFmcSipSoftphoneConfig(true).SetDataAsync(a_data);
        }

        /// <summary>
        /// GetFmcConfig.
        /// </summary>
        private ATTFmcDeviceConfig GetFmcConfig(bool a_throw = false)
        {
            // Lazy fetch, gated by FmcEnabled. With a_throw false, every failure returns null;
            // with a_throw true, the caller gets NotSupportedException, a line-feature error when
            // there is no remote virtual line, or an out-of-service error when no configuration
            // results.
            if (!Features.HasFlag(Feature.FmcEnabled))
            {
                if (a_throw) throw new NotSupportedException("Fmc is not enabled");
                return null;
            }
            ATTFmcDeviceConfig config = m_fmcConfig;
            if (config == null)
            {
                IATTVirtualLine vline = VLines.FirstOrDefault(x => x.Type == enumVirtualLineType.VLTYPE_REMOTE);
                if (vline != null)
                {
                    config = vline.FmcDeviceConfig;
                    if (config != null)
                    {
                        // Only the caller that installs the config into the empty field subscribes
                        // the handlers and loads the initial values. A concurrent caller that
                        // loses the exchange skips this and, at the end, re-reads the cached value
                        // set by the winner.
                        if (Interlocked.CompareExchange(ref m_fmcConfig, config, null) == null)
                        {
                            Log.TRACE("#DEVICE# Initializing FMC-configuration");
                            config.OnDeviceChanged += fmc_OnDeviceChanged;
                            config.OnDeviceListChanged += fmc_OnDeviceListChanged;
                            try
                            {
                                // The event filter is set before the initial read, and both values
                                // are stored while property-changed notifications are suspended. A
                                // failure is logged, and the config stays cached with its handlers
                                // attached.
                                config.EventFilter = ATTFmcConfigEvents.DeviceChange | ATTFmcConfigEvents.DeviceListChange;

                                using (SuspendPropertyChanged())
                                {
                                    AutoSet(config.GetDeviceList(), FmcDevicesProperty);
                                    AutoSet(FmcDeviceSelection.Convert(config.GetDeviceSelection()), FmcDeviceProperty);
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.ERROR(ex);
                            }
                        }
                    }
                    else
                    {
                        Log.WARNING("#DEVICE# FMC-configuration not available, not supported");
                    }
                }
                else
                {
                    Log.WARNING("#DEVICE# FMC-configuration not available, no FMC-line");
                    if (a_throw) throw new ATTCltException(ResX.Ids_Ex_LineFeatureTypeObj);
                }
                // Re-read so that the value returned is the one actually cached, whether this call
                // or a concurrent one installed it.
                config = m_fmcConfig;
            }
            if (config == null && a_throw) throw new ATTCltException(ResX.Ids_Err_OUTOFSERVICEObj);
            return config;
        }

        private void DeinitFmcConfig(ATTFmcDeviceConfig a_config = null, bool a_forceMember = true)
        {
            // With no argument, the cached config is torn down. With a_forceMember true, a config
            // other than the cached one is ignored, so removing an unrelated remote line does not
            // drop the active configuration.
            if (a_config == null) a_config = m_fmcConfig;
            else if (a_forceMember && a_config != m_fmcConfig) return;

            if (a_config != null)
            {
                // The field is cleared before the handlers are detached; the next GetFmcConfig
                // then fetches a new object. An error while resetting the filter is ignored, so
                // the handlers are still detached.
                m_fmcConfig = null;

                try { a_config.EventFilter = ATTFmcConfigEvents.Empty; } catch { }
                a_config.OnDeviceChanged -= fmc_OnDeviceChanged;
                a_config.OnDeviceListChanged -= fmc_OnDeviceListChanged;
            }
        }

        /// <summary>
        /// GetFmcSipSoftphoneConfig.
        /// </summary>
        private ATTFmcSipSoftphoneConfig GetFmcSipSoftphoneConfig(bool a_throw = false)
        {
            // Same lazy, feature-gated pattern as GetFmcConfig. Data-change events and the initial
            // data load happen only when FmcSipSoftphoneDataEventsEnabled is set; without it the
            // config is cached but FmcSipSoftphoneData is never filled.
            if (!Features.HasFlag(Feature.FmcEnabled))
            {
                if (a_throw) throw new NotSupportedException("Fmc is not enabled");
                return null;
            }

            ATTFmcSipSoftphoneConfig config = m_fmcSipSoftphoneConfig;
            if (config == null)
            {
                IATTVirtualLine vline = VLines.FirstOrDefault(x => x.Type == enumVirtualLineType.VLTYPE_REMOTE);
                if (vline != null)
                {
                    config = vline.FmcSipSoftphoneConfig;
                    if (config != null)
                    {
                        if (Interlocked.CompareExchange(ref m_fmcSipSoftphoneConfig, config, null) == null)
                        {
                            Log.TRACE(() => $"#DEVICE# Initializing FMC-SipSoftphone-configuration: events={Features.HasFlag(Feature.FmcSipSoftphoneDataEventsEnabled)}"); // this is a performance depended condition -> interpolation is fine
                            if (Features.HasFlag(Feature.FmcSipSoftphoneDataEventsEnabled))
                            {
                                config.OnDataChanged += fmc_OnSipSoftphoneDataChanged;
                                try
                                {
                                    config.EventFilter = ATTFmcSipSoftphoneDataEvents.DataChange;
                                    AutoSet(config.GetData(), FmcSipSoftphoneDataProperty);
                                }
                                catch (Exception ex)
                                {
                                    Log.ERROR(ex);
                                }
                            }
                        }
                    }
                    else
                    {
                        Log.WARNING("#DEVICE# FMC-SipSoftphone-configuration not available, not supported");
                    }
                }
                else
                {
                    Log.WARNING("#DEVICE# FMC-SipSoftphone-configuration not available, no FMC-line");
                    if (a_throw) throw new ATTCltException(ResX.Ids_Ex_LineFeatureTypeObj);
                }
                config = m_fmcSipSoftphoneConfig;
            }
            if (config == null && a_throw) throw new ATTCltException(ResX.Ids_Err_OUTOFSERVICEObj);
            return config;
        }

        private void DeinitFmcSipSoftphoneConfig(ATTFmcSipSoftphoneConfig a_config = null, bool a_forceMember = true)
        {
            // Mirrors DeinitFmcConfig. The filter and handler are reset only under the events
            // feature, because only then were they set up.
            if (a_config == null) a_config = m_fmcSipSoftphoneConfig;
            else if (a_forceMember && a_config != m_fmcSipSoftphoneConfig) return;

            if (a_config != null)
            {
                m_fmcSipSoftphoneConfig = null;

                if (Features.HasFlag(Feature.FmcSipSoftphoneDataEventsEnabled))
                {
                    try { a_config.EventFilter = ATTFmcSipSoftphoneDataEvents.Empty; } catch { }
                    a_config.OnDataChanged -= fmc_OnSipSoftphoneDataChanged;
                }
            }
        }

        private void DoSetUserMainLine(IATTVirtualLine a_vline)
        {
            // A virtual line from another instance is matched to the tracked one by Guid. Without
            // a match the request is dropped with a warning.
            IATTVirtualLine vline = a_vline;
            if (vline != null && !VLines.Contains(vline))
            {
                vline = VLines.FirstOrDefault(x => x.Guid == a_vline.Guid);
            }

            if (vline == null)
            {
                Log.WARNING("#DEVICE# Calling SetUserMainLine with invalid MainLine skipped: {0}", a_vline);
                return;
            }

            if (vline.UserMainLine)
            {
                Log.TRACE("#DEVICE# Calling SetUserMainLine with existing MainLine skipped: {0}", vline);
                return;
            }

            // With FmcSetMainLine, while the current main line is a remote (FMC) line and an FMC
            // config exists, the switch goes through DisableDevice with the new line instead of
            // SetUserMainLine.
            if (Features.HasFlag(Feature.FmcSetMainLine))
            {
                IATTLine mainline = MainLine;
                if (mainline != null && mainline.VirtualLine.Type == enumVirtualLineType.VLTYPE_REMOTE)
                {
                    ATTFmcDeviceConfig config = GetFmcConfig(false);
                    if (config != null)
                    {
                        Log.TRACE("#DEVICE# Calling DisableDevice with new MainLine: {0}", vline);
                        GetFmcConfig(true).DisableDevice(vline);
                        return;
                    }
                }
            }

            Log.TRACE("#DEVICE# Calling SetUserMainLine with new MainLine: {0}", vline);
            vline.SetUserMainLine(null);
        }

        /// <summary>
        /// Resync with the server in stages: gather the virtual lines and their lines, drop virtual
        /// lines and lines that are gone, add new lines, then settle the main line, FMC config,
        /// conference line and agent. Any exception is logged, and the collections stay as far as
        /// the resync got.
        /// </summary>
        private void UpdateLines()
        {
            try
            {
                // Does nothing while disconnected; Connection_OnConnect runs it again once
                // connected.
                if (!Connection.IsConnected) return;

                List<IATTLine> allLines = new List<IATTLine>();

                List<IATTVirtualLine> vlines = new List<IATTVirtualLine>(Connection.Query(true, false, (enumVirtualLineType.VLTYPE_STATIC | enumVirtualLineType.VLTYPE_DYNAMIC | enumVirtualLineType.VLTYPE_REMOTE | enumVirtualLineType.VLTYPE_SYSTEM)).Cast<IATTVirtualLine>());

                // Holds the first conference line found at index 0 of any virtual line; only this
                // one is kept as ConferenceLine.
                ATTConferenceLine cline = null; //different conference-lines currently not supported -> lines must be opened after closing first one

                foreach (IATTVirtualLine vline in vlines)
                {
                    using (m_vlines.SuspendChanges())
                    {
                        bool added = false;
                        // New virtual lines are inserted in comparer order. When a virtual line is
                        // added, handlers are attached, so the same virtual line found again on a
                        // later run is not subscribed twice.
                        if (m_vlineComparer.MainLineFirst && vline.UserMainLine)
                            added = m_vlines.TryInsertSorted(0, vline, m_vlineComparer);
                        else
                            added = m_vlines.TryAddSorted(vline, m_vlineComparer);
                        if (added) AddEvents(vline);
                    }

                    if (!vline.IsInitialized)
                    {
                        // Virtual lines are initialised under the client's Lock token. A failed
                        // init is ignored, and the loop still reads whatever lines the virtual
                        // line exposes.
                        try { vline.Init(true, true, false, Lock); } catch { }
                    }

                    if (cline == null) cline = vline.GetAt<ATTConferenceLine>(0);

                    // Lines are collected in index order until the first null entry; later indices
                    // are not looked at.
                    for (int i = 0; i < vline.Count; i++)
                    {
                        IATTLine line = vline[i];
                        if (line == null) break;

                        if (m_lineComparer.MainLineFirst && vline.UserMainLine) allLines.Insert(i, vline[i]); else allLines.Add(vline[i]);
                    }
                }

                // Each tracked virtual line missing from the new query is removed, its handlers
                // detached and it is deinitialised. For a remote line, the FMC configs are dropped
                // only if they belong to this line.
                foreach (IATTVirtualLine vline in VLines.ToList())
                {
                    if (vlines.Contains(vline)) continue;

                    if (m_vlines.Remove(vline))
                    {
                        try
                        {
                            RemoveEvents(vline);
                            if (vline.IsInitialized) vline.Deinit(Lock);
                        }
                        catch
                        {
                        }
                        if (Features.HasFlag(Feature.FmcEnabled) && vline.Type == enumVirtualLineType.VLTYPE_REMOTE)
                        {
                            DeinitFmcConfig(vline.FmcDeviceConfig, true);
                            DeinitFmcSipSoftphoneConfig(vline.FmcSipSoftphoneConfig, true);
                        }
                    }
                }

                // Each tracked line no longer reported is removed. OnLineRemove is raised before
                // the line is closed, so subscribers still see it in its open state.
                foreach (IATTLine line in Lines.ToList())
                {
                    if (allLines.Contains(line)) continue;

                    if (m_lines.Remove(line))
                    {
                        ATCSServices.SaveInvoke(OnLineRemove, this, () => new ATTClientLineEventArgs(line));

                        try
                        {
                            if (line.IsOpen) line.CloseAsync(m_lineLock).Wait(m_lineCloseTimeout);
                        }
                        catch
                        {
                        }

                        RemoveEvents(line);
                    }
                }

                // Adding is done with collection notifications suspended. OnLineAdd is raised only
                // for lines actually added, so lines already tracked produce no duplicate events.
                using (m_lines.SuspendChanges())
                {
                    foreach (IATTLine line in allLines)
                    {
                        bool added = false;
                        if (m_lineComparer.MainLineFirst && line.VirtualLine.UserMainLine)
                            added = m_lines.TryInsertSorted(0, line, m_lineComparer);
                        else
                            added = m_lines.TryAddSorted(line, m_lineComparer);
                        if (added)
                        {
                            AddEvents(line);
                            ATCSServices.SaveInvoke(OnLineAdd, this, () => new ATTClientLineEventArgs(line));
                        }
                    }
                }

                // The main line follows the UserMainLine flag. If no line is flagged and the old
                // MainLine is still present, it is kept; if it has disappeared, MainLine is set to
                // null.
                IATTLine mainline = allLines.FirstOrDefault(x => x.VirtualLine.UserMainLine);
                if (mainline != null || !allLines.Contains(MainLine))
                {
                    AutoSet(mainline, MainLineProperty);
                }

                // Runs without throwing, so that after a reconnect the FMC config is fetched and
                // subscribed again once a remote line exists.
                GetFmcConfig(false); //to refresh on client if lost after client reconnect

                ATTConferenceLine newcline = ConferenceLine;

                // When a different conference line was found, the old one is closed and unhooked,
                // the new one hooked, and ConferenceLine replaced; if none was found, it becomes
                // null.
                if (cline != newcline)
                {
                    if (newcline != null)
                    {
                        try
                        {
                            if (newcline.IsOpen) newcline.CloseAsync(m_lineLock).Wait(m_lineCloseTimeout);
                        }
                        catch
                        {
                        }

                        RemoveEvents(newcline);
                    }

                    if (cline != null) AddEvents(cline);
                    ConferenceLine = cline;
                }

                UpdateAgent();
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        private void UpdateAgent()
        {
            try
            {
                // The agent is selected only when AgentEnabled is set. The main line's agent wins
                // only when it is enabled. Otherwise the first line of each virtual line is
                // considered: first a CTI line with an enabled agent, then any CTI line, then
                // none.
                if (!Features.HasFlag(Feature.AgentEnabled)) return;

                IATTLine line = MainLine;
                if (line?.Agent?.IsEnabled != true) line = null; //mainline: only as fallback

                if (line == null)
                {
                    var lines = m_vlines.Select(x => x.GetAt<IATTLine>(0)).Where(x => x.IsCTILine()); //only first line in virtual-lines is relevant here (from server side)

                    line = lines.FirstOrDefault(x => x.Agent?.IsEnabled == true); //enabled agent
                    if (line == null) line = lines.FirstOrDefault(); //agent not available or disabled
                }

                Agent = line?.Agent;
            }
            catch (Exception ex)
            {
                Log.ERROR(ex);
            }
        }

        private void fmc_OnDeviceListChanged(object sender, EventArgs e)
        {
            Log.TRACE("FMC devices changed");
            // Re-reads the full list from the sending config instead of using the event data, so
            // FmcDevices always matches the config.
            AutoSet(((ATTFmcDeviceConfig)sender).GetDeviceList(), FmcDevicesProperty);
        }

        private void fmc_OnDeviceChanged(object sender, ATTFmcDeviceEventArgs e)
        {
            Log.TRACE(e);
            // Converts the config's current selection, so FmcDevice reflects the server state
            // after SetFmcDevice or a change made elsewhere.
            AutoSet(FmcDeviceSelection.Convert(((ATTFmcDeviceConfig)sender).GetDeviceSelection()), FmcDeviceProperty);
        }

        private void fmc_OnSipSoftphoneDataChanged(object sender, ATTFmcSipSoftphoneDataEventArgs e)
        {
            Log.TRACE("FMC-SipSoftphone-configuration data changed");
            AutoSet(((ATTFmcSipSoftphoneConfig)sender).GetData(), FmcSipSoftphoneDataProperty);
        }

        private void AddEvents(IATTVirtualLine vline)
        {
            vline.OnLineAdd += vline_OnLineAdd;
            vline.OnLineRemove += vline_OnLineRemove;
            vline.OnVirtualLineChange += vline_OnVirtualLineChange;
            vline.OnVirtualLineDeinit += vline_OnVirtualLineDeinit;
        }

        private void RemoveEvents(IATTVirtualLine vline)
        {
            vline.OnLineAdd -= vline_OnLineAdd;
            vline.OnLineRemove -= vline_OnLineRemove;
            vline.OnVirtualLineChange -= vline_OnVirtualLineChange;
            vline.OnVirtualLineDeinit -= vline_OnVirtualLineDeinit;
        }

        /// <summary>
        /// A virtual line deinitialised by the server triggers a full resync, which removes it if
        /// it is no longer reported.
        /// </summary>
        private void vline_OnVirtualLineDeinit(IATTVirtualLine a_virtualLine, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnVirtualLineChange: {0}, reason={1}", a_virtualLine, EnumTrace.Create(a_nServiceChangeReason));
            UpdateLines();
        }

        private void vline_OnVirtualLineChange(IATTVirtualLine a_virtualLine, enumVirtualLineChange a_nVirtualLineChange)
        {
            Log.INFO("OnVirtualLineChange: {0}, change={1}", a_virtualLine, EnumTrace.Create(a_nVirtualLineChange));

            // VLC_ACTIVE_OWNERS is masked out of the set, so any other listed change (name,
            // security, index, type, flags, main line) leads to a full UpdateLines. A change that
            // carries only active owners falls through to the cheaper main-line check.
            if ((a_nVirtualLineChange & ((enumVirtualLineChange.VLC_NAME | enumVirtualLineChange.VLC_ACTIVE_OWNERS | enumVirtualLineChange.VLC_SECURITY_PUBLICLINE | enumVirtualLineChange.VLC_SECURITY_OWNER | enumVirtualLineChange.VLC_SECURITY_PARENT | enumVirtualLineChange.VLC_SECURITY_OTHER | enumVirtualLineChange.VLC_CHILDINDEX | enumVirtualLineChange.VLC_TYPE | enumVirtualLineChange.VLC_FLAGS | enumVirtualLineChange.VLC_MAINLINE) & ~enumVirtualLineChange.VLC_ACTIVE_OWNERS)) != 0)
            {
                UpdateLines();
            }
            else if (a_nVirtualLineChange.HasFlag(enumVirtualLineChange.VLC_ACTIVE_OWNERS))
            {
                // The same main-line rule as in UpdateLines, but over the tracked lines, followed
                // by a new agent selection, since the agent can depend on the main line.
                IATTLine mainline = m_lines.FirstOrDefault(x => x.VirtualLine.UserMainLine);
                if (mainline != null || !m_lines.Contains(MainLine))
                {
                    AutoSet(mainline, MainLineProperty);
                    UpdateAgent();
                }
            }

            // A flags change is also forwarded as OnLineChange for each open, tracked line of the
            // virtual line. The state passed combines the line's state and flags with
            // ePENDING_OPEN.
            if (a_nVirtualLineChange.HasFlag(enumVirtualLineChange.VLC_FLAGS) && OnLineChange != null)
            {
                for (int i = 0; i < a_virtualLine.Count; i++)
                {
                    IATTLine line = a_virtualLine[i];

                    if (line != null && line.IsOpen && m_lines.Contains(line))
                    {
                        ATCSServices.SaveInvoke(OnLineChange, this, () => new ATTClientLineEventArgs(line, line.State | line.Flags | enumLineStates.ePENDING_OPEN));
                    }
                }
            }
        }

        private void vline_OnLineRemove(IATTVirtualLine a_virtualLine, IATTLine a_line, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnLineRemove: {0}, {1}, reason={2}", a_virtualLine, a_line, EnumTrace.Create(a_nServiceChangeReason));
            UpdateLines();
        }

        private void vline_OnLineAdd(IATTVirtualLine a_virtualLine, IATTLine a_line, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnLineAdd: {0}, {1}, reason={2}", a_virtualLine, a_line, EnumTrace.Create(a_nServiceChangeReason));
            UpdateLines();
        }

        private void AddEvents(IATTLine line)
        {
            line.OnCallNewEx += line_OnCallNewEx;
            line.OnLineChange += line_OnLineChange;
            line.OnLineClose += line_OnLineClose;
            line.OnPBXLineChange += line_OnPBXLineChange;

            // For FMC lines, phone changes are also forwarded, and with SoftphoneConnectionEnabled
            // the phone becomes SoftphoneConnection when it is an IATTSoftphone, null otherwise.
            if (line.IsFmcLine())
            {
                line.Phone.OnPhoneChange += phone_OnPhoneChange;

                if (Features.HasFlag(Feature.SoftphoneConnectionEnabled))
                {
                    SoftphoneConnection = line.Phone as IATTSoftphone;
                }
            }
        }

        private void RemoveEvents(IATTLine line)
        {
            line.OnCallNewEx -= line_OnCallNewEx;
            line.OnLineChange -= line_OnLineChange;
            line.OnLineClose -= line_OnLineClose;
            line.OnPBXLineChange -= line_OnPBXLineChange;

            if (line.IsFmcLine())
            {
                line.Phone.OnPhoneChange -= phone_OnPhoneChange;

                if (Features.HasFlag(Feature.SoftphoneConnectionEnabled))
                {
                    // SoftphoneConnection and Agent are cleared only when they belong to the line
                    // being removed, so removing another line leaves them in place. Errors in the
                    // agent check are ignored.
                    if (SoftphoneConnection?.Line == line)
                    {
                        SoftphoneConnection = null;
                    }
                }
            }
            try
            {
                if (Features.HasFlag(Feature.AgentEnabled))
                {
                    if (Agent?.Line == line)
                    {
                        Agent = null;
                    }
                }
            }
            catch
            {
            }
        }

        private void phone_OnPhoneChange(object sender, ATTPhoneEventArgs e)
        {
            Log.INFO("OnPhoneChange: {0}, {1}", sender, e);
            // Forwarded only when the phone state changed or changed properties were reported;
            // other phone changes are only logged.
            if ((e.Change & (enumPhoneChange.PC_STATE | enumPhoneChange.eOLD_STATE)) != 0 || e.ChangedProperties?.Count > 0)
            {
                IATTLine line = e.Phone.Line;
                ATCSServices.SaveInvoke(OnLineChange, this, () => new ATTClientLineEventArgs(line, line.State | line.Flags, null, enumLineChange.LC_EMPTY, enumFeatures.FEATURE_UNKNOWN, false, e));
            }
        }

        private void line_OnPBXLineChange(IATTLine a_line, enumServiceChangeReason a_nServiceChangeReason, ref bool a_bAutoReopen)
        {
            Log.INFO("OnPBXLineChange: {0}, reason={1}, reopen={2}", a_line, EnumTrace.Create(a_nServiceChangeReason), a_bAutoReopen);
            ATCSServices.SaveInvoke(OnLineChange, this, () => new ATTClientLineEventArgs(a_line, a_line.State | a_line.Flags));
        }

        private void line_OnLineClose(IATTLine a_line, enumTelErrors a_nError, string a_sText, enumServiceChangeReason a_nServiceChangeReason)
        {
            Log.INFO("OnLineClose: {0}, error={1}, text={2}, reason={3}", a_line, EnumTrace.Create(a_nError), a_sText, EnumTrace.Create(a_nServiceChangeReason));
            // A line close is reported to subscribers as an OnLineChange with the aOPEN_PBX_LINE
            // change code, not as a removal; the line stays in Lines.
            ATCSServices.SaveInvoke(OnLineChange, this, () => new ATTClientLineEventArgs(a_line, a_line.State | a_line.Flags, null, enumLineChange.aOPEN_PBX_LINE, enumFeatures.FEATURE_UNKNOWN, true));
        }

        private void line_OnLineChange(IATTLine a_line, enumLineStates a_nNewState, enumLineStates a_nOldState, enumLineChange a_nLineChange, enumFeatures a_nChangedFeatures)
        {
            Log.INFO("OnLineChange: {0}, state={2}->{1}, change={3}, features={4}", a_line, EnumTrace.Create(a_nNewState), EnumTrace.Create(a_nOldState), EnumTrace.Create(a_nLineChange), EnumTrace.Create(a_nChangedFeatures));
            ATCSServices.SaveInvoke(OnLineChange, this, () => new ATTClientLineEventArgs(a_line, a_nNewState, a_nOldState, a_nLineChange, a_nChangedFeatures));
            // A feature change on any line can change which agent is enabled, so the agent is
            // selected again.
            if (a_nLineChange.HasFlag(enumLineChange.LC_FEATURES)) UpdateAgent();
        }

        public event EventHandler<ATTClientLineEventArgs> OnLineAdd;
        public event EventHandler<ATTClientLineEventArgs> OnLineRemove;
        public event EventHandler<ATTClientLineEventArgs> OnLineChange;

        public event EventHandler<ATTClientCallAddEventArgs> OnCallAdd;
        public event EventHandler<ATTClientCallEventArgs> OnCallChange;

        public event EventHandler<ATTConferenceLineEventArgs> OnConferenceChange;
        public event EventHandler<ATEventArg<ATTConferenceRoom>> OnConferenceRoomAdd;

        public event EventHandler<ATTClientAgentEventArgs> OnAgentChange;

        private void line_OnCallNewEx(IATTLine a_line, IATTCall a_call, bool a_bAsyncCreatePending)
        {
            Log.INFO("OnCallNewEx: {0}, {1}, asynccreate={2}", a_line, a_call, a_bAsyncCreatePending);
            // The change handler is attached before any other step, so no call change is missed. A
            // call still being created asynchronously keeps the handler but gets no OnCallAdd
            // here.
            a_call.OnCallChange += call_OnCallChange;

            if (a_bAsyncCreatePending) return;

            if (Log.IsLogEnabled(ATLogLevel.Information))
            {
                Log.INFO("OnCallNewEx: {0}, state={1}, flags={2}, tm={3}", a_call, EnumTrace.Create(a_call.State), EnumTrace.Create(a_call.Flags), EnumTrace.Create(a_call.TransferModes));

                // The partner number is always logged. Transfer and redirection numbers are logged
                // only when present.
                m_traceNumbers.ForEach(n =>
                                       {
                                           if (n == enumCallNumbers.CN_PARTNER || !ATTCallNumber.IsNullOrEmpty(a_call.CallNumber(n)))
                                           {
                                               Log.INFO("{0}: {1}", n, ATTCallNumber.Trace(() => a_call.CallNumber(n)));
                                           }
                                       });
            }

            if (OnCallAdd != null)
            {
                ATTClientCallAddEventArgs args = new ATTClientCallAddEventArgs(a_call);
                ATCSServices.SaveInvoke(OnCallAdd, this, args);
                // A subscriber may set HideEvents to stop further OnCallChange events for this
                // call, which detaches the handler.
                if (args.HideEvents)
                {
                    a_call.OnCallChange -= call_OnCallChange;
                }
            }
        }

        private void call_OnCallChange(IATTCall a_call, enumCallStates a_nNewState, enumCallStates a_nOldState, enumCallStateFlags a_nNewFlags, enumCallStateFlags a_nOldFlags, enumCallChange a_nCallChange, enumCallNumbers a_nChangedNumbers, enumCallInfo a_nChangedInfos)
        {
            if (Log.IsLogEnabled(ATLogLevel.Information))
            {
                Log.INFO("OnCallChange: {0}, state={2}->{1}, flags={4}->{3}, change={5}, numbers={6}, infos={7}, tm={8}", a_call, EnumTrace.Create(a_nNewState), EnumTrace.Create(a_nOldState), EnumTrace.Create(a_nNewFlags), EnumTrace.Create(a_nOldFlags), EnumTrace.Create(a_nCallChange), EnumTrace.Create(a_nChangedNumbers), EnumTrace.Create(a_nChangedInfos), EnumTrace.Create(a_call.TransferModes));

                m_traceNumbers.ForEach(n =>
                                       {
                                           if (a_nChangedNumbers.HasFlag(n))
                                           {
                                               Log.INFO("{0} changed: {1}", n, ATTCallNumber.Trace(() => a_call.CallNumber(n)));
                                           }
                                       });
            }

            // An idle call is finished, so the handler is detached; this last idle change is still
            // forwarded below.
            if (a_nNewState == enumCallStates.CS_IDLE)
            {
                a_call.OnCallChange -= call_OnCallChange;
            }

            if (OnCallChange != null)
            {
                ATTClientCallEventArgs cargs = new ATTClientCallEventArgs(a_call, a_nNewState, a_nOldState, a_nNewFlags, a_nOldFlags, a_nCallChange, a_nChangedNumbers, a_nChangedInfos);
                ATCSServices.SaveInvoke(OnCallChange, this, cargs);
                // The idle case is excluded because the handler was already detached above.
                if (cargs.HideEvents && a_nNewState != enumCallStates.CS_IDLE)
                {
                    a_call.OnCallChange -= call_OnCallChange;
                }
            }
        }

        /// <summary>
        /// The call numbers written to the log on call creation and on number changes.
        /// </summary>
        private static readonly IReadOnlyList<enumCallNumbers> m_traceNumbers = new List<enumCallNumbers>() { enumCallNumbers.CN_PARTNER, enumCallNumbers.CN_TRANSFER_FIRST, enumCallNumbers.CN_REDIRECTION, enumCallNumbers.CN_REDIRECTING }.AsReadOnly();

        private void AddEvents(ATTConferenceLine cline)
        {
            cline.OnRoomAdd += cline_OnRoomAdd;
            cline.OnLineClose += cline_OnLineClose;
            cline.OnLineChange += cline_OnLineChange;
        }

        private void RemoveEvents(ATTConferenceLine cline)
        {
            cline.OnRoomAdd -= cline_OnRoomAdd;
            cline.OnLineClose -= cline_OnLineClose;
            cline.OnLineChange -= cline_OnLineChange;
        }

        private void cline_OnLineChange(object sender, ATTConferenceLineEventArgs e)
        {
            Log.INFO("OnConferenceLineChange: {0}", e);
            ATCSServices.SaveInvoke(OnConferenceChange, this, e);
        }

        private void cline_OnLineClose(object sender, ATEventArg<enumServiceChangeReason> e)
        {
            Log.INFO("OnConferenceLineClose: {0}", EnumTrace.Create(e.Data));
            // A conference line close is reported as a change from on-hook to unknown state, with
            // the aOPEN change code.
            ATCSServices.SaveInvoke(OnConferenceChange, this, () => new ATTConferenceLineEventArgs(sender as ATTConferenceLine, enumLineStates.LS_UNKNOWN, enumLineStates.LS_ONHOOK, enumLineChange.aOPEN, enumFeatures.FEATURE_UNKNOWN));
        }

        private void cline_OnRoomAdd(object sender, ATEventArg<ATTConferenceRoom> e)
        {
            Log.INFO("OnConferenceRoomAdd: {0}", e.Data);
            ATCSServices.SaveInvoke(OnConferenceRoomAdd, this, e);
        }

        private void agent_OnAgentChange(IATTAgent a_agent, enumAgentStates a_nNewState, enumAgentStates a_nOldState, enumAgentChange a_nAgentChange)
        {
            try
            {
                // Events from an agent that has since been replaced are ignored. Errors in
                // handling are swallowed, so a subscriber's failure cannot break the agent's event
                // dispatch.
                if (a_agent == Agent)
                {
                    Log.INFO("OnAgentChange: {0}, state={2}->{1}, change={3}", a_agent, EnumTrace.Create(a_nNewState), EnumTrace.Create(a_nOldState), EnumTrace.Create(a_nAgentChange));
                    AgentState = a_nNewState;
                    try
                    {
                        // Activity is re-read only when the change reports it; a read error sets
                        // it to null.
                        if (a_nAgentChange.HasFlag(enumAgentChange.AC_ACTIVITY)) AgentActivity = a_agent.Activity;
                    }
                    catch
                    {
                        AgentActivity = null;
                    }

                    ATCSServices.SaveInvoke(OnAgentChange, this, () => new ATTClientAgentEventArgs(a_agent, a_nNewState, a_nOldState, a_nAgentChange));
                }
            }
            catch
            {
            }
        }

        //There is no finalizer. There is no need to add one, because no unamanaged resources are used.

        // https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.90).aspx

        protected virtual void Dispose(bool a_disposing)
        {
            if (!m_disposed)
            {
                // Set before Stop runs, so a second Dispose does nothing. Stop disconnects and
                // closes the lines without raising line events, and a_disposing is not consulted.
                m_disposed = true;
                Stop(true, false);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
