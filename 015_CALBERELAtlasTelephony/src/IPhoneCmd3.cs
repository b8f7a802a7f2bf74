/*
 * Declares the managed view of a dual COM interface for phone commands. It covers starting and
 * stopping, key presses, dialing and call handling, feature and state queries, agent login, state
 * and groups, and queue and call information. Each method is marked as a runtime-implemented
 * internal call, so it has no managed body. COM interop forwards each call to the underlying COM
 * object, either through its vtable or, for late binding, through IDispatch using the listed
 * DispId. Most parameters are optional, and the variant Options arguments let callers pass extra
 * settings without changing a signature.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport means the runtime supplies no implementation, and the GUID must match the COM
    /// interface ID, or casting a COM object to this type fails. FDual with FDispatchable allows
    /// both early-bound and IDispatch calls. Early-bound calls use vtable slots in declaration
    /// order, so the members below must keep their present order. Inserting, removing or reordering
    /// one shifts every later slot, and calls then reach the wrong native method.
    /// </summary>
    [ComImport, TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable), Guid("221525EF-E71C-46A6-90A8-CABD47ECADD5")]
    public interface IPhoneCmd3 : IPhoneCmd2
    {
        /// <summary>
        /// When a C# caller omits Options, Type.Missing is passed. Interop marshals it as a variant
        /// meaning "parameter not found", so the COM side can tell an omitted argument from an
        /// explicit null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
        void Start([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
        void Stop();
        /// <summary>
        /// Class uses ordinary C# default syntax rather than DefaultParameterValue, so omitting it
        /// sends CLASS_LINE. The result is an IStrings COM interface, not a managed collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(5)]
        IStrings get_Names([In] enumClasses Class = enumClasses.CLASS_LINE);
        /// <summary>
        /// hwndParent is carried as a 32-bit int rather than IntPtr, so a caller holding an IntPtr
        /// window handle must convert it before the call.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
        void LineConfigDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Calling PressMenuKey with no arguments sends LineID 0 and MENUKEY_OK, because
        /// DefaultParameterValue supplies those constants to callers that omit them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
        void PressMenuKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumMenuKeys.MENUKEY_OK)] enumMenuKeys Key);
        /// <summary>
        /// The rawKey default is written as (short)0 because DefaultParameterValue needs a constant
        /// of the parameter's exact type. On a COM interface method, ackReq marshals as a
        /// VARIANT_BOOL by default.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
        void PressRawKey([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue((short)0)] short rawKey, [In, Optional, DefaultParameterValue(false)] bool ackReq);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(9)]
        string get_Display([In, Optional, DefaultParameterValue(0)] int LineID);
        /// <summary>
        /// Dial takes both a line ID and a call handle. With every argument omitted, it sends
        /// LineID 0, hCall 0, an empty BSTR for Number and a missing Options variant.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
        void Dial([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string Number, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
        void Pickup([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        void Drop([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        void Complete([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// GetFeature returns its results only through out parameters: the state as an enum, and
        /// pData as an untyped variant that the caller must inspect or cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        void GetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN), Out] out enumFeatureStates pState, [Optional, MarshalAs(UnmanagedType.Struct), Out] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        void SetFeature([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Data);
        /// <summary>
        /// get_CallState is keyed by a call handle, whereas get_LineState and get_PhoneState take a
        /// line ID. Both kinds are plain ints, so the compiler cannot catch one passed in place of
        /// the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x10)]
        enumCallStates get_CallState([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x11)]
        enumLineStates get_LineState([In, Optional, DefaultParameterValue(0)] int LineID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x12)]
        enumPhoneStates get_PhoneState([In, Optional, DefaultParameterValue(0)] int LineID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x13)]
        string get_CallNumber([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallNumbers.CN_PARTNER)] enumCallNumbers Type);
        /// <summary>
        /// Transfer is one of the few methods whose leading argument is not optional, so callers
        /// must always name the call. Target is a variant and carries whatever form the COM side
        /// accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        void Transfer([In] int hCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In, Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x15)]
        enumCallStates get_CallStateHistory([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// Neither Value nor EnumName is optional, so both must be supplied. EnumName travels as a
        /// BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x16)]
        string get_EnumString([In] int Value, [In, MarshalAs(UnmanagedType.BStr)] string EnumName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x17)]
        enumCallStateFlags get_CallFlags([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x18)]
        enumCallStateFlags get_CallFlagsHistory([In, Optional, DefaultParameterValue(0)] int hCall);
        /// <summary>
        /// get_Calls returns a plain object, marshalled from a variant, rather than a typed
        /// collection, so callers must inspect or cast the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x19)]
        object get_Calls([In, Optional, DefaultParameterValue(0)] int LineID);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x1a)]
        enumTransferModes get_TransferModes([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x1b)]
        int get_LineID([In, Optional, DefaultParameterValue(0)] int hCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1d)]
        void LinePickup([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// get_CallInfo and set_CallInfo share DispId 30, which is how IDispatch exposes a property
        /// with parameters. Late-bound callers see one CallInfo property indexed by hCall and Type,
        /// read through the getter and written through the setter. The decimal 30 equals 0x1e,
        /// between the neighbouring 0x1d and 0x1f.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(30)]
        object get_CallInfo([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type);
        /// <summary>
        /// pVal carries no Optional marker, so every write must supply the new value. SetCallInfo2
        /// further down takes the same hCall and Type pair plus a trailing Options variant.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(30)]
        void set_CallInfo([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// Info is defaulted to an empty string through C# default-parameter syntax, so a caller
        /// may pass only LineID and Target.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1f)]
        void LineSendInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In, MarshalAs(UnmanagedType.BStr)] string Info = "");
        /// <summary>
        /// The method returns void, so any result arrives through the out pData variant, which the
        /// caller must cast.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x20)]
        void RecentCalls([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [Optional, MarshalAs(UnmanagedType.Struct), Out] out object pData);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x21)]
        void AgentLogin([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string AgentID, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string AgentPIN, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x22)]
        void AgentLogoff([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string AgentID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// All three outputs share the enumAgentStates type. C# callers must pass three out
        /// variables, and none of them is read on entry.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x23)]
        void GetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), Out] out enumAgentStates pState, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), Out] out enumAgentStates pValidNewStates, [Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), Out] out enumAgentStates pValidNextStates);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x24)]
        void SetAgentState([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN)] enumAgentStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// The current activity comes back as a BSTR, and the valid activities come back as an
        /// IStrings interface pointer, marshalled as Interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x25)]
        void GetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [Optional, DefaultParameterValue("0"), MarshalAs(UnmanagedType.BStr), Out] out string pActivity, [Optional, Out, MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x26)]
        void SetAgentActivity([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string newActivity, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Both the current and the valid groups come back as IStrings interface pointers.
        /// SetAgentGroups, by contrast, takes the new groups as a single BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x27)]
        void GetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [Optional, Out, MarshalAs(UnmanagedType.Interface)] out IStrings pGroups, [Optional, Out, MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x28)]
        void SetAgentGroups([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string newGroups, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// get_QueueInfo and set_QueueInfo share DispId 0x29 in the same getter and setter pattern
        /// as CallInfo. Late-bound callers see one QueueInfo property indexed by LineID and Type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x29)]
        object get_QueueInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x29)]
        void set_QueueInfo([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// Pickup2, Drop2 and SetFeature2 repeat the parameters of Pickup, Drop and SetFeature and
        /// add a trailing Options variant, leaving the earlier methods' vtable slots and signatures
        /// untouched.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2a)]
        void Pickup2([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2b)]
        void Drop2([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2c)]
        void SetFeature2([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Data, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2d)]
        void SetCallInfo2([In, Optional, DefaultParameterValue(0)] int hCall, [In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [In, Optional, MarshalAs(UnmanagedType.Struct)] object newVal, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2e)]
        void LineSendInfo2([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In, Optional, DefaultParameterValue(""), MarshalAs(UnmanagedType.BStr)] string Info, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// pData is passed by reference as an in/out BSTR. The caller's string is sent, and on
        /// return the variable holds whatever string the COM side wrote back, so the original value
        /// is lost unless it was copied first.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2f)]
        void ASN1Decode([In, Out, MarshalAs(UnmanagedType.BStr)] ref string pData, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Returns an ILines COM interface. Options is the only argument and may be omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x30)]
        ILines get_InstalledLines([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Like get_Calls, this returns an untyped object. Omitting SortMode sends
        /// SORTEMODE_CONNECTED, and omitting LineID sends 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x31)]
        object get_CallsSorted([In, Optional, DefaultParameterValue(0)] int LineID, [In, Optional, DefaultParameterValue(enumSortMode.SORTEMODE_CONNECTED)] enumSortMode SortMode);
    }
}
