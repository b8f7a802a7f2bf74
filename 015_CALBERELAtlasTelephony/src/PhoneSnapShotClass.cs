/*
 * Wraps a COM coclass that holds phone line state: calls keyed by an int call handle, line and
 * phone state, features, agent state, activity and groups, queue info and line properties. Every
 * member is extern with InternalCall, so the runtime forwards each call to the COM object created
 * from the class GUID, and no logic runs in managed code. Values are written through set_
 * accessors and the Modify methods, and read back through get_ accessors and Get methods with out
 * parameters. FireEvents, HasEvents, SetEventFilter and ModifyData take the same eight filter
 * parameters, and GetEventFilter returns those eight. The same operations are reachable a second
 * time through the explicit IPhoneSnapShot2 members at the end.
 */
namespace CALBEREL.Atlas.Telephony {
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Because of ComImport, `new PhoneSnapShotClass()` asks COM to create the object whose CLSID
    /// is this GUID, rather than building a managed object. FCanCreate marks the coclass as one
    /// that clients may create.
    /// </summary>
    [Guid("6F6CC7F3-7AF1-424E-B1B4-CDCD22D56158")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("CALBEREL.Atlas.Telephony._IPhoneCmdEvents\0CALBEREL.Atlas.Telephony._IPhoneSnapShotEvents\0\0")]
    [ComImport]
    public class PhoneSnapShotClass : IPhoneSnapShot, PhoneSnapShot, _IPhoneCmdEvents_Event, IPhoneSnapShot2, _IPhoneSnapShotEvents_Event {
        /// <summary>
        /// Returns four masks in one call: line, phone, features and agent. Per-call masks come
        /// separately from GetCallChange, which takes a call handle.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void GetChange(out enumLineChange pLineChange, out enumPhoneChange pPhoneChange, out enumFeatures pChangedFeatures, out enumAgentChange pAgentChange);
        /// <summary>
        /// DispId 10 is shared with set_CallNumber, which makes the pair the get and put halves of
        /// one COM property indexed by call handle and number type. With both defaults,
        /// get_CallNumber() passes hCall 0 and CN_PARTNER. The returned BSTR arrives as a managed
        /// string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern string get_CallNumber([In] int hCall = 0, [In] enumCallNumbers Type = enumCallNumbers.CN_PARTNER);
        /// <summary>
        /// newActivity crosses as a BSTR. Options is an optional VARIANT with no default value, so
        /// when a caller leaves it out C# supplies Type.Missing rather than null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void SetAgentActivity([In] [MarshalAs(UnmanagedType.BStr)] string newActivity, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// bCheckChanged defaults to false here, in FireEditNumberEvents and in every Modify
        /// method, so callers who want it set must pass true explicitly.
        /// </summary>
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CopyNewToOld([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] bool bCheckChanged = false);
        /// <summary>
        /// The eight filters run in this order: event filter, line, phone, features, agent, call,
        /// call info and call numbers. Each area mask defaults to its ALL_MASK or MASK member and
        /// the event filter defaults to EVTFLT_MISSING, so FireEvents() with no arguments passes
        /// exactly those values. HasEvents, SetEventFilter and ModifyData use the same order and
        /// defaults, so argument lists can be copied between them unchanged.
        /// </summary>
        [DispId(31)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void FireEvents([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        /// <summary>
        /// Only bCheckChanged is optional, so all nine masks must be supplied. Features and call
        /// infos each take two masks, the second being the read-only one, so swapping MaskFeatures
        /// with FeaturesReadonly, or MaskCallInfos with CallInfosReadonly, still compiles because
        /// each pair has the same type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern void ModifyLineCaps([In] enumLineStates MaskLineCaps, [In] enumFeatures MaskFeatures, [In] enumFeatures FeaturesReadonly, [In] enumFeatureForwardFlags MaskFeatureForwardFlags, [In] enumLinePickupFlags MaskPickupFlags, [In] enumTransferModes MaskTransferModes, [In] enumCompleteModes MaskCompleteModes, [In] enumCallInfo MaskCallInfos, [In] enumCallInfo CallInfosReadonly, [In] bool bCheckChanged = false);
        /// <summary>
        /// enumPhoneStates is also the type of the IPhoneSnapShot2.PhoneState property.
        /// </summary>
        [DispId(33)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ModifyPhoneCaps([In] enumPhoneStates MaskPhoneCaps, [In] bool bCheckChanged = false);
        /// <summary>
        /// The mask is an enumFeatures value, the same type GetChange returns for changed features
        /// and FireEvents takes as FeatureFilter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        public virtual extern void ModifyFeatures([In] enumFeatures MaskFeatures, [In] bool bCheckChanged = false);
        /// <summary>
        /// The two masks have the same types that get_CallFlags and get_TransferModes return per
        /// call.
        /// </summary>
        [DispId(35)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ModifyCallCaps([In] enumCallStateFlags MaskCallCaps, [In] enumTransferModes MaskTransferModes, [In] bool bCheckChanged = false);
        /// <summary>
        /// enumCallInfo is also the selector type that get_CallInfo and set_CallInfo take as Type.
        /// </summary>
        [DispId(36)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ModifyCallInfos([In] enumCallInfo MaskCallInfos, [In] bool bCheckChanged = false);
        /// <summary>
        /// Takes no arguments. ClearCall works on one call handle and ClearLineProperies on line
        /// properties.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern void Clear();
        /// <summary>
        /// Every parameter is out, so the caller must provide a variable for each of the eight, in
        /// the same order that SetEventFilter takes them.
        /// </summary>
        [DispId(40)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetEventFilter(out enumEventFilter pEventFilter, out enumLineChange pLineChangeFilter, out enumPhoneChange pPhoneChangeFilter, out enumFeatures pFeatureFilter, out enumAgentChange pAgentChangeFilter, out enumCallChange pCallChangeFilter, out enumCallInfo pCallInfoFilter, out enumCallNumbers pCallNumberFilter);
        /// <summary>
        /// Takes the same eight filters as FireEvents, in the same order and with the same
        /// defaults, and returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern void ModifyData([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        /// <summary>
        /// hCall defaults to 0, like every per-call accessor here.
        /// </summary>
        [DispId(43)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ClearCall([In] int hCall = 0);
        /// <summary>
        /// Value is a plain int, so an enum member must be cast before it is passed. EnumName
        /// crosses as a BSTR, and the result comes back as a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_EnumString([In] int Value, [In] [MarshalAs(UnmanagedType.BStr)] string EnumName);
        /// <summary>
        /// The source snapshot crosses as a COM interface pointer. Mode has the same
        /// enumSerializeMode type that SerializeOut takes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        public virtual extern void Update([In] [MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [In] enumSerializeMode Mode, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Feature defaults to FEATURE_SPEAKER through DefaultParameterValue. pState and pData are
        /// out, with pData returned as a VARIANT that the caller must cast.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetFeature([In] [Optional] [DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional] [DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [Optional][MarshalAs(UnmanagedType.Struct)] out object pData);
        /// <summary>
        /// All three parameters are optional: an omitted Feature passes FEATURE_SPEAKER, an omitted
        /// newState passes FEATURESTATE_UNKNOWN and an omitted Data passes Type.Missing.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetFeature([In] [Optional] [DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In] [Optional] [DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Data);
        /// <summary>
        /// newState is required. GetAgentState returns the current state together with two further
        /// masks of this same enumAgentStates type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        public virtual extern void SetAgentState([In] enumAgentStates newState, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// There is no set_ partner with DispId 12, so this value is read-only from managed code.
        /// The IPhoneSnapShot2 indexer returns the same enumCallStates type per call.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStates get_CallStateHistory([In] int hCall = 0);
        /// <summary>
        /// hCall and Type are optional but come before the required pVal, which C# allows only
        /// through DefaultParameterValue attributes. A caller skips them with a named argument:
        /// set_CallNumber(pVal: s) passes hCall 0 and CN_PARTNER.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_CallNumber([In] [Optional] [DefaultParameterValue(0)] int hCall, [In] [Optional] [DefaultParameterValue(enumCallNumbers.CN_PARTNER)] enumCallNumbers Type, [In] [MarshalAs(UnmanagedType.BStr)] string pVal);
        /// <summary>
        /// DispId 13 has no setter. This returns the same enumCallStateFlags type as get_CallFlags.
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStateFlags get_CallFlagsHistory([In] int hCall = 0);
        /// <summary>
        /// DispId 11 is shared with set_CallFlags, which makes the two one per-call COM property.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStateFlags get_CallFlags([In] int hCall = 0);
        /// <summary>
        /// Same pattern as set_CallNumber: set_CallFlags(pVal: f) writes to hCall 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern void set_CallFlags([In] [Optional] [DefaultParameterValue(0)] int hCall, [In] enumCallStateFlags pVal);
        /// <summary>
        /// DispId 14 is shared with set_TransferModes.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumTransferModes get_TransferModes([In] int hCall = 0);
        /// <summary>
        /// An omitted hCall defaults to 0, so it must be named or passed when another call is
        /// meant.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern void set_TransferModes([In] [Optional] [DefaultParameterValue(0)] int hCall, [In] enumTransferModes pVal);
        /// <summary>
        /// The result is a VARIANT surfaced as object, so its runtime type depends on what the COM
        /// side returns and the caller must cast. Type defaults to CALLINFO_CALLDATA.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_CallInfo([In] int hCall = 0, [In] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA);
        /// <summary>
        /// pVal is marshalled as a VARIANT, so any value convertible to one can be passed. Both
        /// selectors default to 0 and CALLINFO_CALLDATA when named-argument calls skip them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void set_CallInfo([In] [Optional] [DefaultParameterValue(0)] int hCall, [In] [Optional] [DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [In] [MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// The result is a VARIANT surfaced as object. Its defaults pass SORTEMODE_NONE, FC_NONE
        /// and CC_ALL_MASK, so get_Calls() sorts nothing and filters nothing by those enums.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(16)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_Calls([In] enumSortMode SortMode = enumSortMode.SORTEMODE_NONE, [In] enumFilterCalls Filter = enumFilterCalls.FC_NONE, [In] enumCallChange change = enumCallChange.CC_ALL_MASK);
        /// <summary>
        /// The COM result is marshalled to a bool. The filters match FireEvents in order and
        /// defaults.
        /// </summary>
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool HasEvents([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        /// <summary>
        /// Same parameter shape as CopyNewToOld: an optional VARIANT, then bCheckChanged defaulting
        /// to false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        public virtual extern void FireEditNumberEvents([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] bool bCheckChanged = false);
        /// <summary>
        /// All three outs are the same enumAgentStates type, which SetAgentState takes as newState.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        public virtual extern void GetAgentState(out enumAgentStates pState, out enumAgentStates pValidNewStates, out enumAgentStates pValidNextStates);
        /// <summary>
        /// The current activity returns as a BSTR, and the valid choices as an IStrings interface
        /// pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        public virtual extern void GetAgentActivity([MarshalAs(UnmanagedType.BStr)] out string pActivity, [MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);
        /// <summary>
        /// Both outs are IStrings pointers, while SetAgentGroups takes the new groups as a single
        /// BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        public virtual extern void GetAgentGroups([MarshalAs(UnmanagedType.Interface)] out IStrings pGroups, [MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);
        /// <summary>
        /// DispId 23 is shared with set_QueueInfo. Type defaults to QUEUEINFO_CALLSWAITING, and the
        /// value returns as a VARIANT.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object get_QueueInfo([In] enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING);
        /// <summary>
        /// Type is optional before the required pVal, so set_QueueInfo(pVal: v) writes the
        /// QUEUEINFO_CALLSWAITING entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(23)]
        public virtual extern void set_QueueInfo([In] [Optional] [DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type, [In] [MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// Index is a VARIANT, so any value convertible to one is accepted. There is no setter
        /// under DispId 24; entries go in through AddLineProperty.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(24)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IProperty get_LineProperty([In] [MarshalAs(UnmanagedType.Struct)] object Index);
        /// <summary>
        /// IUnknownConstant makes an omitted pStream default to a null IUnknown rather than
        /// Type.Missing. The stream comes back through ppStream as a raw IUnknown that the caller
        /// must cast to the stream interface it expects.
        /// </summary>
        [DispId(25)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SerializeOut([In] enumSerializeMode Mode, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] [Optional] [IUnknownConstant] [MarshalAs(UnmanagedType.IUnknown)] object pStream, [Optional] [IUnknownConstant] [MarshalAs(UnmanagedType.IUnknown)] out object ppStream);
        /// <summary>
        /// pStream is optional with the same null IUnknown default as in SerializeOut, and Options
        /// defaults to Type.Missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(26)]
        public virtual extern void SerializeIn([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] [Optional] [MarshalAs(UnmanagedType.IUnknown)][IUnknownConstant] object pStream);
        /// <summary>
        /// Takes no arguments and returns nothing, so any effect shows only through later reads.
        /// </summary>
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void UpdateChange();
        /// <summary>
        /// Like AddLineProperty and AddCall, this member carries no DispId.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ClearLineProperies();
        /// <summary>
        /// The copy comes back as a PhoneSnapShot interface, the same type that Update accepts and
        /// IPhoneSnapShot2.Old returns.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(28)]
        public virtual extern PhoneSnapShot get_Clone([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Takes the eight filters that GetEventFilter returns, in the same order and with the
        /// FireEvents defaults.
        /// </summary>
        [DispId(39)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void SetEventFilter([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        /// <summary>
        /// newGroups is one BSTR, unlike the pair of IStrings that GetAgentGroups returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        public virtual extern void SetAgentGroups([In] [MarshalAs(UnmanagedType.BStr)] string newGroups, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Name crosses as a BSTR and Value as a VARIANT. All three arguments are required.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddLineProperty([In] [MarshalAs(UnmanagedType.BStr)] string Name, [In] enumPropertyFlags Flags, [In] [MarshalAs(UnmanagedType.Struct)] object Value);
        /// <summary>
        /// hCall defaults to 0, and the three out masks come back per call, alongside the line-wide
        /// masks from GetChange.
        /// </summary>
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetCallChange([In] [Optional] [DefaultParameterValue(0)] int hCall, [Optional][DefaultParameterValue(enumCallChange.CC_EMPTY)] out enumCallChange pCallChange, [Optional][DefaultParameterValue(enumCallNumbers.CN_UNKNOWN)] out enumCallNumbers pChangedNumbers, [Optional][DefaultParameterValue(enumCallInfo.CALLINFO_UNKNOWN)] out enumCallInfo pChangedInfos);
        /// <summary>
        /// All four arguments are required. Their types match what the per-call accessors use: the
        /// int handle, enumCallStates as the indexer returns it, enumCallStateFlags as in
        /// get_CallFlags, and enumTransferModes as in get_TransferModes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddCall([In] int hCall, [In] enumCallStates State, [In] enumCallStateFlags Flags, [In] enumTransferModes TransferModes);

        /// <summary>
        /// Reachable only through an IPhoneSnapShot2 reference, since it is implemented explicitly
        /// and no public LineID exists on the class.
        /// </summary>
        extern int IPhoneSnapShot2.LineID {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }
        /// <summary>
        /// Same signature as the public GetChange, but calls made through IPhoneSnapShot2 land here
        /// instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetChange(out enumLineChange pLineChange, out enumPhoneChange pPhoneChange, out enumFeatures pChangedFeatures, out enumAgentChange pAgentChange);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetCallChange([In] [Optional] [DefaultParameterValue(0)] int hCall, [Optional][DefaultParameterValue(enumCallChange.CC_EMPTY)] out enumCallChange pCallChange, [Optional][DefaultParameterValue(enumCallNumbers.CN_UNKNOWN)] out enumCallNumbers pChangedNumbers, [Optional][DefaultParameterValue(enumCallInfo.CALLINFO_UNKNOWN)] out enumCallInfo pChangedInfos);
        /// <summary>
        /// Display is read and written as a BSTR, which arrives as a managed string in both
        /// directions.
        /// </summary>
        extern string IPhoneSnapShot2.Display {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetFeature([In] [Optional] [DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional] [DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [Optional][MarshalAs(UnmanagedType.Struct)] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SetFeature([In] [Optional] [DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In] [Optional] [DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In][Optional][MarshalAs(UnmanagedType.Struct)] object Data);
        /// <summary>
        /// Indexed by call handle and typed enumCallStates, the type get_CallStateHistory also
        /// returns. In C# the handle has to be written inside the brackets.
        /// </summary>
        extern enumCallStates IPhoneSnapShot2.this[[In] int hCall = 0] {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }
        /// <summary>
        /// enumLineStates is the same type ModifyLineCaps takes as MaskLineCaps.
        /// </summary>
        extern enumLineStates IPhoneSnapShot2.LineState {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }
        /// <summary>
        /// enumPhoneStates is the same type ModifyPhoneCaps takes as its mask.
        /// </summary>
        extern enumPhoneStates IPhoneSnapShot2.PhoneState {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In]
            set;
        }
        /// <summary>
        /// The three outs mirror the public GetAgentState but answer only through IPhoneSnapShot2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetAgentState(out enumAgentStates pState, out enumAgentStates pValidNewStates, out enumAgentStates pValidNextStates);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SetAgentState([In] enumAgentStates newState, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetAgentActivity([MarshalAs(UnmanagedType.BStr)] out string pActivity, [MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SetAgentActivity([In] [MarshalAs(UnmanagedType.BStr)] string newActivity, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetAgentGroups([MarshalAs(UnmanagedType.Interface)] out IStrings pGroups, [MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SetAgentGroups([In] [MarshalAs(UnmanagedType.BStr)] string newGroups, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Same IUnknownConstant default for pStream as the public SerializeOut.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SerializeOut([In] enumSerializeMode Mode, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] [Optional] [IUnknownConstant] [MarshalAs(UnmanagedType.IUnknown)] object pStream, [Optional] [IUnknownConstant] [MarshalAs(UnmanagedType.IUnknown)] out object ppStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SerializeIn([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] [Optional] [MarshalAs(UnmanagedType.IUnknown)][IUnknownConstant] object pStream);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.UpdateChange();
        /// <summary>
        /// Get-only. It returns a PhoneSnapShot interface, the type also used by get_Clone and
        /// Update.
        /// </summary>
        extern PhoneSnapShot IPhoneSnapShot2.Old {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.CopyNewToOld([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] bool bCheckChanged = false);
        /// <summary>
        /// Same eight filters, order and defaults as the public FireEvents, reached only through
        /// IPhoneSnapShot2.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.FireEvents([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        /// <summary>
        /// Same nine required masks as the public ModifyLineCaps, with bCheckChanged defaulting to
        /// false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ModifyLineCaps([In] enumLineStates MaskLineCaps, [In] enumFeatures MaskFeatures, [In] enumFeatures FeaturesReadonly, [In] enumFeatureForwardFlags MaskFeatureForwardFlags, [In] enumLinePickupFlags MaskPickupFlags, [In] enumTransferModes MaskTransferModes, [In] enumCompleteModes MaskCompleteModes, [In] enumCallInfo MaskCallInfos, [In] enumCallInfo CallInfosReadonly, [In] bool bCheckChanged = false);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ModifyPhoneCaps([In] enumPhoneStates MaskPhoneCaps, [In] bool bCheckChanged = false);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ModifyFeatures([In] enumFeatures MaskFeatures, [In] bool bCheckChanged = false);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ModifyCallCaps([In] enumCallStateFlags MaskCallCaps, [In] enumTransferModes MaskTransferModes, [In] bool bCheckChanged = false);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ModifyCallInfos([In] enumCallInfo MaskCallInfos, [In] bool bCheckChanged = false);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.FireEditNumberEvents([In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options, [In] bool bCheckChanged = false);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.Clear();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.SetEventFilter([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        /// <summary>
        /// Returns the same eight out filters, in the same order as the public GetEventFilter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.GetEventFilter(out enumEventFilter pEventFilter, out enumLineChange pLineChangeFilter, out enumPhoneChange pPhoneChangeFilter, out enumFeatures pFeatureFilter, out enumAgentChange pAgentChangeFilter, out enumCallChange pCallChangeFilter, out enumCallInfo pCallInfoFilter, out enumCallNumbers pCallNumberFilter);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IPhoneSnapShot2.HasEvents([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ModifyData([In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.ClearCall([In] int hCall = 0);
        /// <summary>
        /// Same parameters as the public Update, reached only through an IPhoneSnapShot2 reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneSnapShot2.Update([In] [MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [In] enumSerializeMode Mode, [In] [Optional] [MarshalAs(UnmanagedType.Struct)] object Options);
    }
}
