/*
 * Wraps a COM telephony control so managed code can drive it: creating an instance of the class
 * with new starts the COM coclass named by the Guid, and every member is an extern InternalCall
 * stub whose body the runtime supplies by forwarding the call to that object. MarshalAs attributes
 * shape each argument, turning object parameters into VARIANTs, strings into BSTRs and interface
 * results into interface pointers, while DispId attributes give the dispatch ID of each public
 * member. The public virtual members are the class's own surface; the IPhoneCmd and IPhoneCmd2
 * regions implement those two interfaces explicitly, so a call made through a reference of either
 * interface type binds to those stubs instead. Line and call handles travel as plain ints, and
 * what they identify is kept by the COM object. Events raised by the object are described by the
 * _IPhoneCmdEvents source interface named on the class.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony {
    
    [ComImport()]
    [Guid("CC5366E2-CA62-11D3-AD69-0000E86AC553")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("CALBEREL.Atlas.Telephony._IPhoneCmdEvents\0\0")]
    public partial class PhoneCmdTapi2TelClass : IPhoneCmd3, PhoneCmdTapi2Tel, _IPhoneCmdEvents_Event, IObjLicenseSimple, IPhoneCmd, IPhoneCmd2 {

        /// <summary>
        /// Dispatch ID 1; Options is marshaled as a VARIANT and marked Optional, so Start() with no
        /// argument compiles and the COM object decides what an absent Options means.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        public virtual extern void Start([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Takes no arguments, so only the call itself crosses to the COM object; the stub itself
        /// checks no order between Start and Stop.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        public virtual extern void Stop();

        /// <summary>
        /// SpecialName marks this as the getter of a COM property that takes an argument, so
        /// callers invoke get_Names(...) directly; the result arrives as an IStrings interface
        /// pointer, and Class defaults to CLASS_LINE.
        /// </summary>
        [SpecialName()]
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern IStrings get_Names([In()] enumClasses Class = enumClasses.CLASS_LINE);

        /// <summary>
        /// hwndParent is declared as a plain 32-bit int, not IntPtr, so a caller holding a window
        /// handle converts it, for example with ToInt32, before calling.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(6)]
        public virtual extern void LineConfigDlg([In()] int hwndParent, [Optional(), In()] [MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Both parameters have defaults, so PressMenuKey() forwards LineID 0 and MENUKEY_OK; the
        /// enum travels as its underlying integer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(7)]
        public virtual extern void PressMenuKey([In()] int LineID = 0, [In()] enumMenuKeys Key = enumMenuKeys.MENUKEY_OK);

        /// <summary>
        /// rawKey is a 16-bit short; with all defaults, PressRawKey() forwards key 0 on LineID 0
        /// with ackReq false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(8)]
        public virtual extern void PressRawKey([In()] int LineID = 0, [In()] short rawKey = 0, [In()] bool ackReq = false);

        /// <summary>
        /// The BSTR returned by the COM object is converted into a managed string, so a null BSTR
        /// arrives as null rather than as an empty string.
        /// </summary>
        [SpecialName()]
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_Display([In()] int LineID = 0);

        /// <summary>
        /// Every parameter is optional: DefaultParameterValue gives LineID 0, hCall 0 and Number
        /// "", so Dial() forwards 0, 0, "" and an omitted Options VARIANT, and how those values
        /// select a line or call is decided by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        public virtual extern void Dial([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), DefaultParameterValueAttribute(0)] int hCall, [In, Optional(), MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string Number, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// hCall defaults to 0 and is passed through unchanged; Pickup2 is the form that also takes
        /// Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(11)]
        public virtual extern void Pickup([In()] int hCall = 0);

        /// <summary>
        /// Same shape as Pickup; Drop2 is the form that also takes Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(12)]
        public virtual extern void Drop([In()] int hCall = 0);

        /// <summary>
        /// With the defaults, Complete() forwards hCall 0 and COMPLETE_UNKNOWN, leaving the choice
        /// of completion to the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(13)]
        public virtual extern void Complete([Optional(), In(), DefaultParameterValueAttribute(0)] int hCall, [Optional(), In(), DefaultParameterValueAttribute(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Results come back through two out parameters, pState as an enumFeatureStates value and
        /// pData as a VARIANT converted to object; C# still requires both out arguments despite
        /// Optional, as in GetFeature(0, enumFeatures.FEATURE_SPEAKER, out var state, out var
        /// data).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(14)]
        public virtual extern void GetFeature([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), DefaultParameterValueAttribute(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Out(), Optional(), DefaultParameterValueAttribute(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [Out(), Optional(), MarshalAs(UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// The write side of GetFeature: the same LineID and Feature pair selects the feature,
        /// newState carries the value and Data is an input VARIANT; SetFeature2 adds Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(15)]
        public virtual extern void SetFeature([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), DefaultParameterValueAttribute(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional(), In(), DefaultParameterValueAttribute(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Data);

        /// <summary>
        /// Keyed by hCall; the integer returned by the COM object is read as enumCallStates, so a
        /// value outside the declared members still arrives as a cast number.
        /// </summary>
        [SpecialName()]
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStates get_CallState([In()] int hCall = 0);

        /// <summary>
        /// Keyed by LineID rather than hCall; the default 0 is forwarded as is.
        /// </summary>
        [SpecialName()]
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumLineStates get_LineState([In()] int LineID = 0);

        /// <summary>
        /// Keyed by LineID like get_LineState, but the result is typed enumPhoneStates.
        /// </summary>
        [SpecialName()]
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumPhoneStates get_PhoneState([In()] int LineID = 0);

        /// <summary>
        /// Two arguments: hCall and Type, which defaults to CN_PARTNER and selects which number of
        /// the call comes back as a BSTR.
        /// </summary>
        [SpecialName()]
        [DispId(19)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_CallNumber([In()] int hCall = 0, [In()] enumCallNumbers Type = enumCallNumbers.CN_PARTNER);

        /// <summary>
        /// hCall has no default and must always be given; Target is a VARIANT, so it can carry a
        /// string, an int or any other VARIANT-compatible value, and Mode defaults to
        /// TRANSFER_DEFAULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        public virtual extern void Transfer([In()] int hCall, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Target, [Optional(), In(), DefaultParameterValueAttribute(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Returns the same enumCallStates type as get_CallState, so the two results for one hCall
        /// can be compared directly.
        /// </summary>
        [SpecialName()]
        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStates get_CallStateHistory([In()] int hCall = 0);

        /// <summary>
        /// Neither argument has a default: Value is the integer to render and EnumName names the
        /// enumeration, so an enum value is passed as its cast, for example (int)someState,
        /// together with that name.
        /// </summary>
        [SpecialName()]
        [DispId(22)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_EnumString([In()] int Value, [In()] [MarshalAs(UnmanagedType.BStr)] string EnumName);

        /// <summary>
        /// Returns enumCallStateFlags for one call; get_CallFlagsHistory returns the same type for
        /// the history view.
        /// </summary>
        [SpecialName()]
        [DispId(23)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStateFlags get_CallFlags([In()] int hCall = 0);

        /// <summary>
        /// Shares its result type with get_CallFlags, so both can be compared for the same hCall.
        /// </summary>
        [SpecialName()]
        [DispId(24)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumCallStateFlags get_CallFlagsHistory([In()] int hCall = 0);

        /// <summary>
        /// The VARIANT result becomes a plain object whose runtime type is set by the COM object,
        /// so callers test that type before casting.
        /// </summary>
        [SpecialName()]
        [DispId(25)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_Calls([In()] int LineID = 0);

        /// <summary>
        /// Returns the same enumTransferModes type that Transfer takes as Mode, so a value read
        /// here can be passed straight to Transfer for the same hCall.
        /// </summary>
        [SpecialName()]
        [DispId(26)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern enumTransferModes get_TransferModes([In()] int hCall = 0);

        /// <summary>
        /// Maps a call handle to an int line ID, which can then be fed to any of the LineID
        /// parameters.
        /// </summary>
        [SpecialName()]
        [DispId(27)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int get_LineID([In()] int hCall = 0);

        /// <summary>
        /// LineID defaults to 0 through DefaultParameterValue and Options is an optional VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(29)]
        public virtual extern void LinePickup([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Getter half of a COM property whose setter, set_CallInfo, shares dispatch ID 30; the
        /// accessor kind, not the ID, tells read from write, and Type defaults to
        /// CALLINFO_CALLDATA.
        /// </summary>
        [SpecialName()]
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_CallInfo([In()] int hCall = 0, [In()] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA);
        
        /// <summary>
        /// Setter half of the CallInfo property: hCall and Type index the property and the new
        /// value pVal comes last, as COM property put accessors expect, and unlike the two index
        /// arguments it has no Optional marker.
        /// </summary>
        [SpecialName()]
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_CallInfo([Optional(), In(), DefaultParameterValueAttribute(0)] int hCall, [Optional(), In(), DefaultParameterValueAttribute(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);

        /// <summary>
        /// Info gets its "" default from C# default-value syntax rather than an explicit attribute;
        /// LineSendInfo2 is the form that adds Options.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(31)]
        public virtual extern void LineSendInfo([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.Struct)] object Target, [In(), MarshalAs(UnmanagedType.BStr)] string Info = "");

        /// <summary>
        /// The result comes back through the out VARIANT pData, which C# callers must supply even
        /// though it is marked Optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(32)]
        public virtual extern void RecentCalls([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.Struct)] object Options, [Out(), Optional(), MarshalAs(UnmanagedType.Struct)] out object pData);

        /// <summary>
        /// AgentID and AgentPIN are BSTRs that default to "", so a call that omits them forwards
        /// empty strings, not nulls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(33)]
        public virtual extern void AgentLogin([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("")] string AgentID, [Optional(), In(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("")] string AgentPIN, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Mirrors AgentLogin without a PIN; AgentID again defaults to "".
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(34)]
        public virtual extern void AgentLogoff([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("")] string AgentID, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Three out values share the enumAgentStates type: the current state and two further sets
        /// of states, all filled by the COM object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(35)]
        public virtual extern void GetAgentState([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Out(), Optional(), DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pState, [Out(), Optional(), DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNewStates, [Out(), Optional(), DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNextStates);

        /// <summary>
        /// newState defaults to AGENTSTATE_UNKNOWN, so a caller that omits it forwards that value
        /// instead of a real target state.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(36)]
        public virtual extern void SetAgentState([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] enumAgentStates newState, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// pActivity is an out BSTR whose metadata default is the string "0", and pValidActivities
        /// comes back as an IStrings interface pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(37)]
        public virtual extern void GetAgentActivity([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Out(), Optional(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("0")] out string pActivity, [Out(), Optional(), MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);

        /// <summary>
        /// newActivity is one BSTR, defaulting to "", matching the single string GetAgentActivity
        /// hands back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(38)]
        public virtual extern void SetAgentActivity([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("")] string newActivity, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Both outputs are IStrings collections: the current groups and the groups the COM object
        /// reports as valid.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(39)]
        public virtual extern void GetAgentGroups([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Out(), Optional(), MarshalAs(UnmanagedType.Interface)] out IStrings pGroups, [Out(), Optional(), MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);

        /// <summary>
        /// Unlike GetAgentGroups, which returns collections, the new groups go in as a single BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(40)]
        public virtual extern void SetAgentGroups([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("")] string newGroups, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Getter of the QueueInfo property, sharing dispatch ID 41 with set_QueueInfo; Type
        /// defaults to QUEUEINFO_CALLSWAITING and the result is a VARIANT converted to object.
        /// </summary>
        [SpecialName()]
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_QueueInfo([In()] int LineID = 0, [In()] enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING);

        /// <summary>
        /// Setter of QueueInfo: LineID and Type index the property and pVal, the value to store,
        /// comes last without a default.
        /// </summary>
        [SpecialName()]
        [DispId(41)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void set_QueueInfo([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), DefaultParameterValueAttribute(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);

        /// <summary>
        /// Extends Pickup with an Options VARIANT; hCall still defaults to 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(42)]
        public virtual extern void Pickup2([Optional(), In(), DefaultParameterValueAttribute(0)] int hCall, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Extends Drop with an Options VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(43)]
        public virtual extern void Drop2([Optional(), In(), DefaultParameterValueAttribute(0)] int hCall, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Extends SetFeature with a trailing Options VARIANT; the other four parameters keep the
        /// same defaults.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(44)]
        public virtual extern void SetFeature2([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), DefaultParameterValueAttribute(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional(), In(), DefaultParameterValueAttribute(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Data, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Method form of set_CallInfo that adds Options, and here newVal is optional, unlike pVal
        /// on the property setter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        public virtual extern void SetCallInfo2([Optional(), In(), DefaultParameterValueAttribute(0)] int hCall, [Optional(), In(), DefaultParameterValueAttribute(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [Optional(), In(), MarshalAs(UnmanagedType.Struct)] object newVal, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Extends LineSendInfo with Options; Info now gets its "" default from
        /// DefaultParameterValue and is marked Optional.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(46)]
        public virtual extern void LineSendInfo2([Optional(), In(), DefaultParameterValueAttribute(0)] int LineID, [Optional(), In(), MarshalAs(UnmanagedType.Struct)] object Target, [Optional(), In(), MarshalAs(UnmanagedType.BStr), DefaultParameterValueAttribute("")] string Info, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// pData is marshaled in both directions, so the caller's string variable can be replaced
        /// by the BSTR the COM object writes back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(47)]
        public virtual extern void ASN1Decode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pData, [In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// Its only argument is an optional Options VARIANT, and the result is an ILines interface
        /// pointer.
        /// </summary>
        [SpecialName()]
        [DispId(48)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ILines get_InstalledLines([In, Optional(), MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// SortMode defaults to SORTEMODE_CONNECTED; like get_Calls, the result is a VARIANT
        /// converted to object whose runtime type must be checked.
        /// </summary>
        [SpecialName()]
        [DispId(49)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object get_CallsSorted([In()] int LineID = 0, [In()] enumSortMode SortMode = enumSortMode.SORTEMODE_CONNECTED);

        /// <summary>
        /// Unlike the members above it carries no DispId attribute; the int hash is required and a
        /// bool comes back.
        /// </summary>
        [SpecialName()]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_Verify([In()] int hash);
        
        #region IPhoneCmd implementation
        /// <summary>
        /// Explicit implementation, reached only through an IPhoneCmd reference and carrying no
        /// DispId; it is a separate stub from the public Start, though both forward to the same COM
        /// object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Start([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Reached only through an IPhoneCmd reference; the public Stop is a separate stub.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Stop();
        
        /// <summary>
        /// Read-only property that exists here only on the interface, so reading it needs a cast to
        /// IPhoneCmd.
        /// </summary>
        extern IProperties IPhoneCmd.Properties {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Two-argument indexer reachable only through IPhoneCmd; Class defaults to CLASS_PROPERTY
        /// in metadata, unlike get_Names, which defaults to CLASS_LINE.
        /// </summary>
        extern string IPhoneCmd.this[[In, Optional, DefaultParameterValue(enumClasses.CLASS_PROPERTY)] enumClasses Class, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options] {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The assigned value is marshaled into the COM object as a BSTR.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Same parameters as the public LineConfigDlg, so hwndParent is again a plain int.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.LineConfigDlg([In()] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.PressMenuKey([In()] int LineID = 0, [In()] enumMenuKeys Key = enumMenuKeys.MENUKEY_OK);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.PressRawKey([In()] int LineID = 0, [In()] short rawKey = 0, [In()] bool ackReq = false);
        
        /// <summary>
        /// Same defaults as the public Dial: 0, 0 and "" for LineID, hCall and Number.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Dial([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string Number, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Pickup([In()] int hCall = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Drop([In()] int hCall = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Complete([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Out parameters as in the public GetFeature, so callers still supply both variables.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.GetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Out, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [Out, Optional, MarshalAs(UnmanagedType.Struct)] out object pData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.SetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Data);
        
        /// <summary>
        /// hCall again has no default; Mode defaults to TRANSFER_DEFAULT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.Transfer([In()] int hCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In, Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Interface-only property returning ILines; on the class surface get_InstalledLines also
        /// returns ILines but takes an Options argument.
        /// </summary>
        extern ILines IPhoneCmd.Lines {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.LinePickup([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.LineSendInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In(), MarshalAs(UnmanagedType.BStr)] string Info = "");
        
        /// <summary>
        /// Last IPhoneCmd member; pData is an out VARIANT as in the public RecentCalls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd.RecentCalls([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [Out, Optional, MarshalAs(UnmanagedType.Struct)] out object pData);
        #endregion
        
        #region IPhoneCmd2 implementation
        /// <summary>
        /// The IPhoneCmd2 region repeats every IPhoneCmd member as its own explicit stubs and adds
        /// the agent members, so a call through an IPhoneCmd2 reference never reaches the IPhoneCmd
        /// stubs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Start([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Stop();
        
        /// <summary>
        /// Interface-only, like IPhoneCmd.Properties, so reading it needs a cast to IPhoneCmd2.
        /// </summary>
        extern IProperties IPhoneCmd2.Properties {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Same index arguments and CLASS_PROPERTY default as the IPhoneCmd indexer.
        /// </summary>
        extern string IPhoneCmd2.this[[In, Optional, DefaultParameterValue(enumClasses.CLASS_PROPERTY)] enumClasses Class, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options] {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The assigned value crosses to the COM object as a BSTR.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In()]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.LineConfigDlg([In()] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.PressMenuKey([In()] int LineID = 0, [In()] enumMenuKeys Key = enumMenuKeys.MENUKEY_OK);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.PressRawKey([In()] int LineID = 0, [In()] short rawKey = 0, [In()] bool ackReq = false);
        
        /// <summary>
        /// Same defaults as the other Dial stubs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Dial([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string Number, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Pickup([In()] int hCall = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Drop([In()] int hCall = 0);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Complete([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Out, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [Out, Optional, MarshalAs(UnmanagedType.Struct)] out object pData);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Data);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.Transfer([In()] int hCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In, Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Interface-only ILines property, as on IPhoneCmd.
        /// </summary>
        extern ILines IPhoneCmd2.Lines {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.LinePickup([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.LineSendInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In(), MarshalAs(UnmanagedType.BStr)] string Info = "");
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.RecentCalls([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [Out, Optional, MarshalAs(UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// First of the agent members that IPhoneCmd2 adds; AgentID and AgentPIN default to "".
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.AgentLogin([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string AgentID, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string AgentPIN, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.AgentLogoff([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string AgentID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Three out values of type enumAgentStates, all of which C# callers must supply.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [Out, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pState, [Out, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNewStates, [Out, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNextStates);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] enumAgentStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// pActivity comes back as a BSTR and pValidActivities as an IStrings pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [Out, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("0")] out string pActivity, [Out, Optional, MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);
        
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string newActivity, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Both group outputs are IStrings collections.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.GetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [Out, Optional, MarshalAs(UnmanagedType.Interface)] out IStrings pGroups, [Out, Optional, MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);
        
        /// <summary>
        /// Last IPhoneCmd2 member; newGroups is a single BSTR defaulting to "", as on the public
        /// SetAgentGroups.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void IPhoneCmd2.SetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.BStr), DefaultParameterValue("")] string newGroups, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        #endregion
    }
}
