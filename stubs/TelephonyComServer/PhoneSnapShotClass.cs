// Stand-in for the telephony COM server's phone snapshot (a host; on Mono there is no COM to
// create the registered class). It keeps the line, phone, agent, feature and call data given to
// it through its setters and copies it for Clone and Old. The snapshot stream is the COM server's
// format, so a stream is not read or written, and with no stream read there are no changes for
// FireEvents to report.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace CALBEREL.Atlas.Telephony
{
    public class PhoneSnapShotClass : IPhoneSnapShot, PhoneSnapShot, _IPhoneCmdEvents_Event, IPhoneSnapShot2, _IPhoneSnapShotEvents_Event
    {
        class Call
        {
            public enumCallStates State, StateHistory;
            public enumCallStateFlags Flags, FlagsHistory;
            public enumTransferModes TransferModes;
            public Dictionary<enumCallNumbers, string> Numbers = new Dictionary<enumCallNumbers, string>();
            public Dictionary<enumCallInfo, object> Infos = new Dictionary<enumCallInfo, object>();
            public Call Copy() => new Call { State = State, StateHistory = StateHistory, Flags = Flags, FlagsHistory = FlagsHistory, TransferModes = TransferModes,
                Numbers = new Dictionary<enumCallNumbers, string>(Numbers), Infos = new Dictionary<enumCallInfo, object>(Infos) };
        }

        class Property : IProperty
        {
            public string Name { get; set; }
            public object Value { get; set; }
            public enumPropertyFlags Flags { get; set; }
            public object DefaultValue { get; set; }
            /// <summary>
            /// Fixed at 0 here, whatever type Value holds.
            /// </summary>
            public int VarType => 0;
        }

        class Strings : IStrings
        {
            readonly List<string> m_items;
            public Strings(IEnumerable<string> a_items) { m_items = a_items.ToList(); }
            public string this[int Index] => m_items[Index];
            public int Count => m_items.Count;
            public IEnumerator GetEnumerator() => m_items.GetEnumerator();
        }

        Dictionary<int, Call> m_calls = new Dictionary<int, Call>();
        Dictionary<enumFeatures, Tuple<enumFeatureStates, object>> m_features = new Dictionary<enumFeatures, Tuple<enumFeatureStates, object>>();
        List<Property> m_lineProperties = new List<Property>();
        Dictionary<enumQueueInfo, object> m_queueInfo = new Dictionary<enumQueueInfo, object>();
        enumAgentStates m_agentState, m_agentValidNewStates, m_agentValidNextStates;
        string m_agentActivity, m_agentGroups;
        object[] m_eventFilter = { enumEventFilter.EVTFLT_MISSING, enumLineChange.LC_ALL_MASK, enumPhoneChange.PC_ALL_MASK, enumFeatures.FEATURE_MASK,
            enumAgentChange.AC_ALL_MASK, enumCallChange.CC_ALL_MASK, enumCallInfo.CALLINFO_MASK, enumCallNumbers.CN_ALL_MASK };
        PhoneSnapShotClass m_old;
        object m_options;

        /// <summary>
        /// None of these events is raised in this stub: handlers can be added but are never called,
        /// since FireEvents and FireEditNumberEvents do nothing.
        /// </summary>
        public event _IPhoneCmdEvents_OnDisplayEventHandler OnDisplay;
        public event _IPhoneCmdEvents_OnErrorEventHandler OnError;
        public event _IPhoneCmdEvents_OnLineStateEventHandler OnLineState;
        public event _IPhoneCmdEvents_OnPhoneStateEventHandler OnPhoneState;
        public event _IPhoneCmdEvents_OnCallStateEventHandler OnCallState;
        public event _IPhoneCmdEvents_OnCallChargeEventHandler OnCallCharge;
        public event _IPhoneCmdEvents_OnCentralChargeEventHandler OnCentralCharge;
        public event _IPhoneCmdEvents_OnCallNumberEventHandler OnCallNumber;
        public event _IPhoneCmdEvents_OnFeatureEventHandler OnFeature;
        public event _IPhoneCmdEvents_OnCallNewEventHandler OnCallNew;
        public event _IPhoneCmdEvents_OnCallTransferEventHandler OnCallTransfer;
        public event _IPhoneCmdEvents_OnCallIdleEventHandler OnCallIdle;
        public event _IPhoneCmdEvents_OnCallCompletedEventHandler OnCallCompleted;
        public event _IPhoneCmdEvents_OnCallInfoEventHandler OnCallInfo;
        public event _IPhoneCmdEvents_OnAgentStateEventHandler OnAgentState;
        public event _IPhoneCmdEvents_OnAgentActivityEventHandler OnAgentActivity;
        public event _IPhoneCmdEvents_OnAgentGroupsEventHandler OnAgentGroups;
        public event _IPhoneCmdEvents_OnQueueInfoEventHandler OnQueueInfo;
        public event _IPhoneCmdEvents_OnError2EventHandler OnError2;
        public event _IPhoneCmdEvents_OnLineChangeEventHandler OnLineChange;
        public event _IPhoneCmdEvents_OnPhoneChangeEventHandler OnPhoneChange;
        public event _IPhoneCmdEvents_OnAgentChangeEventHandler OnAgentChange;
        public event _IPhoneCmdEvents_OnCallChangeEventHandler OnCallChange;
        public event _IPhoneCmdEvents_OnPhoneSnapShotEventHandler OnPhoneSnapShot;
        public event _IPhoneCmdEvents_OnLogEventEventHandler OnLogEvent;
        public event _IPhoneCmdEvents_OnErrorNoKeysEventHandler OnErrorNoKeys;
        public event _IPhoneCmdEvents_OnTelChangeEventHandler OnTelChange;
        public event _IPhoneCmdEvents_OnSuccessEventHandler OnSuccess;
        public event _IPhoneSnapShotEvents_OnEditCallNumberEventHandler OnEditCallNumber;
        public event _IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler OnEditFeatureNumber;

        public int LineID { get; set; }
        public string Display { get; set; }
        public enumLineStates LineState { get; set; }
        public enumPhoneStates PhoneState { get; set; }
        public PhoneSnapShot Old => m_old;

        Call GetCall(int a_hCall, bool a_create)
        {
            if (!m_calls.TryGetValue(a_hCall, out var call) && a_create)
                m_calls[a_hCall] = call = new Call();
            return call;
        }

        /// <summary>
        /// The state history collects every state the call was set to, as the states are bits.
        /// </summary>
        public enumCallStates get_CallState(int hCall = 0) => GetCall(hCall, false)?.State ?? 0;
        public void set_CallState(int hCall, enumCallStates pVal) { var call = GetCall(hCall, true); call.State = pVal; call.StateHistory |= pVal; }
        public enumCallStates get_CallStateHistory(int hCall = 0) => GetCall(hCall, false)?.StateHistory ?? 0;
        public enumCallStateFlags get_CallFlags(int hCall = 0) => GetCall(hCall, false)?.Flags ?? 0;
        public void set_CallFlags(int hCall, enumCallStateFlags pVal) { var call = GetCall(hCall, true); call.Flags = pVal; call.FlagsHistory |= pVal; }
        public enumCallStateFlags get_CallFlagsHistory(int hCall = 0) => GetCall(hCall, false)?.FlagsHistory ?? 0;
        public enumTransferModes get_TransferModes(int hCall = 0) => GetCall(hCall, false)?.TransferModes ?? 0;
        public void set_TransferModes(int hCall, enumTransferModes pVal) => GetCall(hCall, true).TransferModes = pVal;
        public string get_CallNumber(int hCall = 0, enumCallNumbers Type = enumCallNumbers.CN_PARTNER)
            => GetCall(hCall, false) is Call call && call.Numbers.TryGetValue(Type, out var number) ? number : null;
        public void set_CallNumber(int hCall, enumCallNumbers Type, string pVal) => GetCall(hCall, true).Numbers[Type] = pVal;
        public object get_CallInfo(int hCall = 0, enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA)
            => GetCall(hCall, false) is Call call && call.Infos.TryGetValue(Type, out var info) ? info : null;
        public void set_CallInfo(int hCall, enumCallInfo Type, object pVal) => GetCall(hCall, true).Infos[Type] = pVal;
        /// <summary>
        /// SortMode, Filter and change are ignored: the handles of every call set and not cleared
        /// come back as an int array, in no defined order.
        /// </summary>
        public object get_Calls(enumSortMode SortMode = enumSortMode.SORTEMODE_NONE, enumFilterCalls Filter = enumFilterCalls.FC_NONE, enumCallChange change = enumCallChange.CC_ALL_MASK)
            => m_calls.Keys.ToArray();
        public void AddCall(int hCall, enumCallStates State, enumCallStateFlags Flags, enumTransferModes TransferModes)
        {
            set_CallState(hCall, State);
            set_CallFlags(hCall, Flags);
            set_TransferModes(hCall, TransferModes);
        }
        public void ClearCall(int hCall = 0) => m_calls.Remove(hCall);

        public void GetFeature(enumFeatures Feature, out enumFeatureStates pState, out object pData)
        {
            m_features.TryGetValue(Feature, out var feature);
            pState = feature?.Item1 ?? enumFeatureStates.FEATURESTATE_UNKNOWN;
            pData = feature?.Item2;
        }
        public void SetFeature(enumFeatures Feature, enumFeatureStates newState, object Data) => m_features[Feature] = Tuple.Create(newState, Data);

        /// <summary>
        /// The valid new and next states are never set here (SetAgentState stores only the state),
        /// so they stay at the enum's zero value.
        /// </summary>
        public void GetAgentState(out enumAgentStates pState, out enumAgentStates pValidNewStates, out enumAgentStates pValidNextStates)
        {
            pState = m_agentState;
            pValidNewStates = m_agentValidNewStates;
            pValidNextStates = m_agentValidNextStates;
        }
        public void SetAgentState(enumAgentStates newState, object Options = null) => m_agentState = newState;
        /// <summary>
        /// The list of valid activities is always empty here.
        /// </summary>
        public void GetAgentActivity(out string pActivity, out IStrings pValidActivities)
        {
            pActivity = m_agentActivity;
            pValidActivities = new Strings(Enumerable.Empty<string>());
        }
        public void SetAgentActivity(string newActivity, object Options = null) => m_agentActivity = newActivity;
        /// <summary>
        /// The groups string comes back as one entry, exactly as SetAgentGroups stored it, and the
        /// valid groups are always empty.
        /// </summary>
        public void GetAgentGroups(out IStrings pGroups, out IStrings pValidGroups)
        {
            pGroups = new Strings(m_agentGroups == null ? Enumerable.Empty<string>() : new[] { m_agentGroups });
            pValidGroups = new Strings(Enumerable.Empty<string>());
        }
        public void SetAgentGroups(string newGroups, object Options = null) => m_agentGroups = newGroups;

        public object get_QueueInfo(enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING) => m_queueInfo.TryGetValue(Type, out var info) ? info : null;
        public void set_QueueInfo(enumQueueInfo Type, object pVal) => m_queueInfo[Type] = pVal;

        /// <summary>
        /// Index is the property name or its position.
        /// </summary>
        public IProperty get_LineProperty(object Index)
            => Index is string name ? m_lineProperties.FirstOrDefault(p => p.Name == name) : m_lineProperties.ElementAtOrDefault(Convert.ToInt32(Index));
        public void AddLineProperty(string Name, enumPropertyFlags Flags, object Value)
        {
            m_lineProperties.RemoveAll(p => p.Name == Name);
            m_lineProperties.Add(new Property { Name = Name, Flags = Flags, Value = Value, DefaultValue = Value });
        }
        public void ClearLineProperies() => m_lineProperties.Clear();

        public void SetEventFilter(enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK)
            => m_eventFilter = new object[] { EventFilter, LineChangeFilter, PhoneChangeFilter, FeatureFilter, AgentChangeFilter, CallChangeFilter, CallInfoFilter, CallNumberFilter };
        public void GetEventFilter(out enumEventFilter pEventFilter, out enumLineChange pLineChangeFilter, out enumPhoneChange pPhoneChangeFilter, out enumFeatures pFeatureFilter, out enumAgentChange pAgentChangeFilter, out enumCallChange pCallChangeFilter, out enumCallInfo pCallInfoFilter, out enumCallNumbers pCallNumberFilter)
        {
            pEventFilter = (enumEventFilter)m_eventFilter[0]; pLineChangeFilter = (enumLineChange)m_eventFilter[1]; pPhoneChangeFilter = (enumPhoneChange)m_eventFilter[2];
            pFeatureFilter = (enumFeatures)m_eventFilter[3]; pAgentChangeFilter = (enumAgentChange)m_eventFilter[4]; pCallChangeFilter = (enumCallChange)m_eventFilter[5];
            pCallInfoFilter = (enumCallInfo)m_eventFilter[6]; pCallNumberFilter = (enumCallNumbers)m_eventFilter[7];
        }

        // No stream is read, so there are no changes to report or to filter.
        public void GetChange(out enumLineChange pLineChange, out enumPhoneChange pPhoneChange, out enumFeatures pChangedFeatures, out enumAgentChange pAgentChange)
        {
            pLineChange = enumLineChange.LC_EMPTY; pPhoneChange = enumPhoneChange.PC_EMPTY; pChangedFeatures = enumFeatures.FEATURE_UNKNOWN; pAgentChange = enumAgentChange.AC_EMPTY;
        }
        public void GetCallChange(int hCall, out enumCallChange pCallChange, out enumCallNumbers pChangedNumbers, out enumCallInfo pChangedInfos)
        {
            pCallChange = enumCallChange.CC_EMPTY; pChangedNumbers = enumCallNumbers.CN_UNKNOWN; pChangedInfos = enumCallInfo.CALLINFO_UNKNOWN;
        }
        public bool HasEvents(enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK) => false;
        public void FireEvents(enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK) { }
        public void FireEditNumberEvents(object Options = null, bool bCheckChanged = false) { }
        public void ModifyData(enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK) { }
        public void UpdateChange() { }
        // The capability masks are applied by the COM server to the data of its stream.
        public void ModifyLineCaps(enumLineStates MaskLineCaps, enumFeatures MaskFeatures, enumFeatures FeaturesReadonly, enumFeatureForwardFlags MaskFeatureForwardFlags, enumLinePickupFlags MaskPickupFlags, enumTransferModes MaskTransferModes, enumCompleteModes MaskCompleteModes, enumCallInfo MaskCallInfos, enumCallInfo CallInfosReadonly, bool bCheckChanged = false) { }
        public void ModifyPhoneCaps(enumPhoneStates MaskPhoneCaps, bool bCheckChanged = false) { }
        public void ModifyFeatures(enumFeatures MaskFeatures, bool bCheckChanged = false) { }
        public void ModifyCallCaps(enumCallStateFlags MaskCallCaps, enumTransferModes MaskTransferModes, bool bCheckChanged = false) { }
        public void ModifyCallInfos(enumCallInfo MaskCallInfos, bool bCheckChanged = false) { }

        /// <summary>
        /// Options alone (as "InterfaceVersion=2") are kept; a stream is the COM server's format.
        /// </summary>
        public void SerializeIn(object Options = null, object pStream = null)
        {
            if (Options != null && Options != Type.Missing)
                m_options = Options;
            if (pStream != null)
                throw new NotSupportedException("The phone snapshot stream is the COM server's format.");
        }
        public void SerializeOut(enumSerializeMode Mode, object Options, object pStream, out object ppStream)
            => throw new NotSupportedException("The phone snapshot stream is the COM server's format.");

        public string get_EnumString(int Value, string EnumName)
        {
            var type = typeof(PhoneSnapShotClass).Assembly.GetType(typeof(PhoneSnapShotClass).Namespace + "." + EnumName);
            return type != null && type.IsEnum ? Enum.Format(type, Enum.ToObject(type, Value), "G") : Value.ToString();
        }

        /// <summary>
        /// Read view of a parameterized property, so that callers read it as on the COM class:
        /// snapShot.CallState[hCall].
        /// </summary>
        public sealed class Indexed<TIndex, TValue>
        {
            readonly Func<TIndex, TValue> m_get;
            internal Indexed(Func<TIndex, TValue> a_get) { m_get = a_get; }
            public TValue this[TIndex a_index] => m_get(a_index);
        }
        public sealed class Indexed<TIndex1, TIndex2, TValue>
        {
            readonly Func<TIndex1, TIndex2, TValue> m_get;
            internal Indexed(Func<TIndex1, TIndex2, TValue> a_get) { m_get = a_get; }
            public TValue this[TIndex1 a_index1, TIndex2 a_index2] => m_get(a_index1, a_index2);
        }
        public Indexed<int, enumCallStates> CallState => new Indexed<int, enumCallStates>(h => get_CallState(h));
        public Indexed<int, enumCallStates> CallStateHistory => new Indexed<int, enumCallStates>(h => get_CallStateHistory(h));
        public Indexed<int, enumCallStateFlags> CallFlags => new Indexed<int, enumCallStateFlags>(h => get_CallFlags(h));
        public Indexed<int, enumCallStateFlags> CallFlagsHistory => new Indexed<int, enumCallStateFlags>(h => get_CallFlagsHistory(h));
        public Indexed<int, enumTransferModes> TransferModes => new Indexed<int, enumTransferModes>(h => get_TransferModes(h));
        public Indexed<int, enumCallNumbers, string> CallNumber => new Indexed<int, enumCallNumbers, string>((h, type) => get_CallNumber(h, type));
        public Indexed<int, enumCallInfo, object> CallInfo => new Indexed<int, enumCallInfo, object>((h, type) => get_CallInfo(h, type));
        public Indexed<object, PhoneSnapShot> Clone => new Indexed<object, PhoneSnapShot>(get_Clone);

        void CopyFrom(PhoneSnapShotClass a_src)
        {
            m_calls = a_src.m_calls.ToDictionary(c => c.Key, c => c.Value.Copy());
            m_features = new Dictionary<enumFeatures, Tuple<enumFeatureStates, object>>(a_src.m_features);
            m_lineProperties = a_src.m_lineProperties.Select(p => new Property { Name = p.Name, Flags = p.Flags, Value = p.Value, DefaultValue = p.DefaultValue }).ToList();
            m_queueInfo = new Dictionary<enumQueueInfo, object>(a_src.m_queueInfo);
            m_agentState = a_src.m_agentState; m_agentValidNewStates = a_src.m_agentValidNewStates; m_agentValidNextStates = a_src.m_agentValidNextStates;
            m_agentActivity = a_src.m_agentActivity; m_agentGroups = a_src.m_agentGroups;
            m_eventFilter = (object[])a_src.m_eventFilter.Clone();
            m_options = a_src.m_options;
            LineID = a_src.LineID; Display = a_src.Display; LineState = a_src.LineState; PhoneState = a_src.PhoneState;
        }
        public PhoneSnapShot get_Clone(object Options = null)
        {
            var clone = new PhoneSnapShotClass();
            clone.CopyFrom(this);
            return clone;
        }
        public void CopyNewToOld(object Options = null, bool bCheckChanged = false) => m_old = (PhoneSnapShotClass)get_Clone(Options);
        /// <summary>
        /// Mode and Options are ignored: another PhoneSnapShotClass is copied in full, and a
        /// snapshot of any other type changes nothing.
        /// </summary>
        public void Update(PhoneSnapShot pSnapShot, enumSerializeMode Mode, object Options = null)
        {
            if (pSnapShot is PhoneSnapShotClass src)
                CopyFrom(src);
        }
        public void Clear()
        {
            CopyFrom(new PhoneSnapShotClass());
            m_old = null;
        }
    }
}
