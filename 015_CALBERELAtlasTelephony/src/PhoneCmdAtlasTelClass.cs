/*
 * Wraps a COM telephony object. The runtime creates the object from the class Guid, and every
 * member here is an extern with no managed body, so each call is forwarded to the matching COM
 * slot or dispatch ID. Callers work on phone lines through a LineID and on single calls through an
 * hCall handle, and most of these parameters default to 0 when omitted. Extra inputs and most
 * results travel as VARIANTs (object) and BSTRs (string). The operations can be reached through
 * the public virtual methods, through explicit IPhoneCmd and IPhoneCmd2 implementations that bind
 * calls made through those interfaces, and, for Properties, the indexer and Lines, only through
 * those interfaces. The managed class holds no fields, so any rule about call order or handle
 * validity is kept inside the COM object, and events arrive through the source interfaces named in
 * ComSourceInterfaces.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("BB8F987F-849F-46E0-82D7-4BC251B63729"), ClassInterface(ClassInterfaceType.None), ComSourceInterfaces("CALBEREL.Atlas.Telephony._IPhoneCmdEvents\0CALBEREL.Atlas.Telephony._IPhoneAuxSrvEvents\0\0")]
    public partial class PhoneCmdAtlasTelClass : IPhoneCmd3, PhoneCmdAtlasTel, _IPhoneCmdEvents_Event, IObjLicenseSimple, IPhoneCmd, IPhoneCmd2, IPhoneAuxSrv, _IPhoneAuxSrvEvents_Event
    {
        /// <summary>
        /// Start is sent under dispatch ID 1, which late-bound IDispatch callers use in place of a
        /// vtable slot. Options is marshalled as a VARIANT, so it can carry any value a VARIANT can
        /// hold, and the COM object decides how to read it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern void Start([In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Stop takes no arguments. Because the body is external, nothing on the managed side
        /// records whether Start ran first.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern void Stop();
        /// <summary>
        /// Returns a strings collection for the class chosen by Class. When Class is omitted this
        /// getter passes CLASS_LINE, while the IPhoneCmd and IPhoneCmd2 indexers default to
        /// CLASS_PROPERTY, so the two lookups differ when called without arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(5)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IStrings get_Names([In, Optional, DefaultParameterValue(enumClasses.CLASS_LINE)] enumClasses Class);
        /// <summary>
        /// hwndParent is a plain 32-bit int, so a window handle has to be narrowed to int before it
        /// is passed. The dialog itself is produced by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern void LineConfigDlg([In] int hwndParent, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        public virtual extern void PressMenuKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumMenuKeys.MENUKEY_OK)] enumMenuKeys Key);
        /// <summary>
        /// rawKey is marshalled as a 16-bit short and ackReq as a bool. With every default in
        /// place, the call sends LineID 0, key code 0 and ackReq false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        public virtual extern void PressRawKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue((short)0)] short rawKey, [In, Optional, DefaultParameterValue(false)] bool ackReq);
        /// <summary>
        /// The display text comes back as a BSTR, and the interop marshaller turns it into a
        /// managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9), SpecialName][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_Display([In, Optional, DefaultParameterValue(0)] int LineID);
        /// <summary>
        /// Dial takes both a line and a call handle, and each defaults to 0 when omitted. Number
        /// goes across as a BSTR and Options as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        public virtual extern void Dial([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(0)] int hCall, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Number, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Pickup and Drop name only a call handle. Their variants Pickup2 (0x2a) and Drop2 (0x2b)
        /// take the same handle plus an Options VARIANT under their own dispatch IDs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void Pickup([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void Drop([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// Mode defaults to COMPLETE_UNKNOWN when omitted. Options is again a free-form VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern void Complete([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// GetFeature returns void and gives its results only through out parameters: pState
        /// receives an enumFeatureStates value and pData a VARIANT converted to a managed object.
        /// When Feature is omitted, FEATURE_SPEAKER is queried.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        public virtual extern void GetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [MarshalAs(UnmanagedType.Struct), Optional] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        public virtual extern void SetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, MarshalAs(UnmanagedType.Struct), Optional] object Data);
        /// <summary>
        /// The get_ methods marked SpecialName are property accessors of parameterized COM
        /// properties. They return enum values directly instead of through out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x10)]
        public virtual extern enumCallStates get_CallState([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x11)]
        public virtual extern enumLineStates get_LineState([In, Optional, DefaultParameterValue(0)] int LineID);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x12)]
        public virtual extern enumPhoneStates get_PhoneState([In, Optional, DefaultParameterValue(0)] int LineID);
        /// <summary>
        /// Type selects which number of the call is returned, and CN_PARTNER is used when it is
        /// omitted. The result comes back as a BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x13)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_CallNumber([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallNumbers.CN_PARTNER)] enumCallNumbers Type);
        /// <summary>
        /// Unlike most call methods, hCall has no default here, so every caller must name the call.
        /// Target is a VARIANT, and Mode falls back to TRANSFER_DEFAULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        public virtual extern void Transfer([In] int hCall, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Takes the same handle as get_CallState but is a separate property under dispatch ID
        /// 0x15, so the two can return different values for one call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x15)]
        public virtual extern enumCallStates get_CallStateHistory([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// Both arguments are required. An int Value and a BSTR EnumName are sent, and the COM
        /// object returns the matching string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x16)][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_EnumString([In] int Value, [In, MarshalAs(UnmanagedType.BStr)] string EnumName);
        /// <summary>
        /// Returns enumCallStateFlags for the call. get_CallFlagsHistory below is a separate
        /// property with the same signature under 0x18.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x17)]
        public virtual extern enumCallStateFlags get_CallFlags([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x18)]
        public virtual extern enumCallStateFlags get_CallFlagsHistory([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// Returns a VARIANT as object. Its managed runtime type depends on what the COM object
        /// places in it, so callers have to test the type before casting.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x19)][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_Calls([In, Optional, DefaultParameterValue(0)] int LineID);
        /// <summary>
        /// Returns the enumTransferModes value for one call, in the same type as the Mode argument
        /// of Transfer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x1a)]
        public virtual extern enumTransferModes get_TransferModes([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// Maps a call handle to a line ID. The value returned is an int that other members here
        /// accept as LineID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x1b)]
        public virtual extern int get_LineID([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// LinePickup works on a line rather than on a call handle, and it takes its settings
        /// through Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1d)]
        public virtual extern void LinePickup([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// get_CallInfo and set_CallInfo share dispatch ID 0x1e because they are the getter and
        /// setter of one parameterized property keyed by hCall and Type. CALLINFO_CALLDATA is used
        /// when Type is omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x1e)][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_CallInfo([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type);
        /// <summary>
        /// Unlike the getter's other arguments, pVal has no Optional attribute, so a value must
        /// always be supplied. SetCallInfo2 (0x2d) also takes Options and lets newVal be omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(0x1e)]
        public virtual extern void set_CallInfo([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// Target is a VARIANT and Info a BSTR. LineSendInfo2 (0x2e) has the same parameters plus
        /// Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1f)]
        public virtual extern void LineSendInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Info);
        /// <summary>
        /// RecentCalls returns its result only through the out VARIANT pData. Options shapes the
        /// request.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)]
        public virtual extern void RecentCalls([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options, [MarshalAs(UnmanagedType.Struct), Optional] out object pData);
        /// <summary>
        /// AgentID and AgentPIN are sent as BSTRs in the order shown, followed by an optional
        /// Options VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x21)]
        public virtual extern void AgentLogin([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string AgentID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string AgentPIN, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// AgentLogoff takes an AgentID but no PIN.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x22)]
        public virtual extern void AgentLogoff([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string AgentID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Three enumAgentStates values come back through out parameters, namely the current state
        /// and two further state values. The method itself returns nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x23)]
        public virtual extern void GetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pState, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNewStates, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNextStates);
        /// <summary>
        /// newState defaults to AGENTSTATE_UNKNOWN when omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x24)]
        public virtual extern void SetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] enumAgentStates newState, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// pActivity receives a BSTR and pValidActivities a strings collection, both through out
        /// parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x25)]
        public virtual extern void GetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("0")] out string pActivity, [MarshalAs(UnmanagedType.Interface), Optional] out IStrings pValidActivities);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x26)]
        public virtual extern void SetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string newActivity, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// pGroups and pValidGroups are both returned as IStrings collections. The matching setter,
        /// SetAgentGroups, takes a single BSTR instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x27)]
        public virtual extern void GetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [MarshalAs(UnmanagedType.Interface), Optional] out IStrings pGroups, [MarshalAs(UnmanagedType.Interface), Optional] out IStrings pValidGroups);
        /// <summary>
        /// newGroups is one BSTR, so any multi-group value has to be packed into that single string
        /// in whatever form the COM object expects.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(40)]
        public virtual extern void SetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string newGroups, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// get_QueueInfo and set_QueueInfo share dispatch ID 0x29 as the getter and setter of one
        /// parameterized property keyed by LineID and Type. QUEUEINFO_CALLSWAITING is used when
        /// Type is omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29), SpecialName][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_QueueInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type);
        /// <summary>
        /// pVal is required, as with set_CallInfo.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x29), SpecialName]
        public virtual extern void set_QueueInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2a)]
        public virtual extern void Pickup2([In, Optional, DefaultParameterValue(0)] int hCall, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2b)]
        public virtual extern void Drop2([In, Optional, DefaultParameterValue(0)] int hCall, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Same parameters and defaults as SetFeature, plus an Options VARIANT, under dispatch ID
        /// 0x2c.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2c)]
        public virtual extern void SetFeature2([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, MarshalAs(UnmanagedType.Struct), Optional] object Data, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2d)]
        public virtual extern void SetCallInfo2([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [In, MarshalAs(UnmanagedType.Struct), Optional] object newVal, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2e)]
        public virtual extern void LineSendInfo2([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Info, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// pData is passed by reference as a BSTR in both directions. The caller's variable is
        /// replaced by whatever string the COM object writes back, and Options is optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2f)]
        public virtual extern void ASN1Decode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pData, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Returns an ILines collection, shaped by an optional Options VARIANT. The Lines property
        /// of IPhoneCmd and IPhoneCmd2 returns the same interface type but takes no arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x30), SpecialName][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ILines get_InstalledLines([In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// SortMode defaults to SORTEMODE_CONNECTED when omitted. Like get_Calls, the result is a
        /// VARIANT returned as object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x31), SpecialName][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_CallsSorted([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumSortMode.SORTEMODE_CONNECTED)] enumSortMode SortMode);
        /// <summary>
        /// get_Verify carries no DispId attribute. It sends an int and returns a bool computed by
        /// the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern bool get_Verify([In] int hash);
        /// <summary>
        /// From here, the explicit IPhoneCmd implementations cannot be called on a
        /// PhoneCmdAtlasTelClass reference. They run only when the object is used through an
        /// IPhoneCmd reference, which binds to that interface's own slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Start([In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Stop();
        /// <summary>
        /// Properties is declared only through IPhoneCmd (and IPhoneCmd2 below), so a caller must
        /// cast to one of those interfaces to read it.
        /// </summary>
        extern IProperties IPhoneCmd.Properties { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// The indexer is keyed by Class, defaulting to CLASS_PROPERTY, and by an Options VARIANT.
        /// It reads and writes BSTR values through interface-only get and set accessors.
        /// </summary>
        extern string IPhoneCmd.this[[In, Optional, DefaultParameterValue(enumClasses.CLASS_PROPERTY)] enumClasses Class, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options] { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.LineConfigDlg([In] int hwndParent, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.PressMenuKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumMenuKeys.MENUKEY_OK)] enumMenuKeys Key);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.PressRawKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue((short)0)] short rawKey, [In, Optional, DefaultParameterValue(false)] bool ackReq);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Dial([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(0)] int hCall, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Number, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Pickup([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Drop([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Complete([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.GetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [MarshalAs(UnmanagedType.Struct), Optional] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.SetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, MarshalAs(UnmanagedType.Struct), Optional] object Data);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Transfer([In] int hCall, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Lines takes no Options, unlike the public get_InstalledLines.
        /// </summary>
        extern ILines IPhoneCmd.Lines { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.LinePickup([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.LineSendInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Info);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.RecentCalls([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options, [MarshalAs(UnmanagedType.Struct), Optional] out object pData);
        /// <summary>
        /// The IPhoneCmd2 block repeats the IPhoneCmd members and adds the agent operations, and
        /// each is bound to IPhoneCmd2's own slots. A call through IPhoneCmd2 therefore does not go
        /// through the explicit IPhoneCmd implementations or the public virtuals.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Start([In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Stop();
        extern IProperties IPhoneCmd2.Properties { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
        extern string IPhoneCmd2.this[[In, Optional, DefaultParameterValue(enumClasses.CLASS_PROPERTY)] enumClasses Class, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options] { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall)][param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.LineConfigDlg([In] int hwndParent, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.PressMenuKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumMenuKeys.MENUKEY_OK)] enumMenuKeys Key);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.PressRawKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue((short)0)] short rawKey, [In, Optional, DefaultParameterValue(false)] bool ackReq);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Dial([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(0)] int hCall, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Number, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Pickup([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Drop([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Complete([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [MarshalAs(UnmanagedType.Struct), Optional] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, MarshalAs(UnmanagedType.Struct), Optional] object Data);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Transfer([In] int hCall, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        extern ILines IPhoneCmd2.Lines { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.LinePickup([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.LineSendInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Target, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string Info);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.RecentCalls([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options, [MarshalAs(UnmanagedType.Struct), Optional] out object pData);
        /// <summary>
        /// These agent members duplicate the public AgentLogin through SetAgentGroups signatures.
        /// They are reached only through an IPhoneCmd2 reference.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.AgentLogin([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string AgentID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string AgentPIN, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.AgentLogoff([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string AgentID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pState, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNewStates, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNextStates);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] enumAgentStates newState, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("0")] out string pActivity, [MarshalAs(UnmanagedType.Interface), Optional] out IStrings pValidActivities);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string newActivity, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [MarshalAs(UnmanagedType.Interface), Optional] out IStrings pGroups, [MarshalAs(UnmanagedType.Interface), Optional] out IStrings pValidGroups);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [In, MarshalAs(UnmanagedType.BStr), Optional, DefaultParameterValue("")] string newGroups, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        /// <summary>
        /// Registers for an event by int EventID, with Keys as an optional VARIANT.
        /// CltUnregisterEvent takes the same pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CltRegisterEvent([In] int EventID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Keys);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CltUnregisterEvent([In] int EventID, [In, MarshalAs(UnmanagedType.Struct), Optional] object Keys);
        /// <summary>
        /// None of the three out VARIANTs is optional, so a caller must supply variables for pKeys,
        /// pFlags and pData.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CltGetEventData([In] int EventID, [MarshalAs(UnmanagedType.Struct)] out object pKeys, [MarshalAs(UnmanagedType.Struct)] out object pFlags, [MarshalAs(UnmanagedType.Struct)] out object pData);
        /// <summary>
        /// Returns a bool for the given EventID.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool CltIsEventActive([In] int EventID);
        /// <summary>
        /// CltStartBatch takes an optional Options VARIANT and CltEndBatch takes nothing. Nothing
        /// on the managed side enforces that the two are called in pairs, so any such rule is kept
        /// by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CltStartBatch([In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void CltEndBatch();
    }
}
