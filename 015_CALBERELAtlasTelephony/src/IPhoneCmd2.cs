/*
 * Declares a COM dual interface, so managed code can call the PhoneCmd2 object through its vtable
 * or through IDispatch. Each member is marked new and repeats a member of IPhoneCmd, because .NET
 * COM interop does not carry a base interface's vtable slots into a derived interface. The
 * declaration order here therefore has to match the COM layout: moving, adding or removing a
 * member shifts every later slot. Strings cross as BSTRs and object parameters as VARIANTs, and
 * the Optional and DefaultParameterValue attributes let callers omit trailing arguments.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Interface for the PhoneCmd2 Class.
    /// Defined in: XpTel3Net.dll
    /// GUID:       9F3A7021-F28D-46AA-A677-D1154A6124BD
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [Guid("9F3A7021-F28D-46AA-A677-D1154A6124BD")]
    [ComImport]  
    public interface IPhoneCmd2 : IPhoneCmd
    {
        /// <summary>
        /// Options is marshalled as a VARIANT and is Optional, so a caller may leave it out and the
        /// runtime passes a missing value instead of a default.
        /// </summary>
        [DispId(1)]
        new void Start([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [DispId(2)]
        new void Stop();

        /// <summary>
        /// This read-only property marshals its result as a COM interface pointer, which the
        /// runtime wraps as IProperties.
        /// </summary>
        [DispId(3)]
        new IProperties Properties { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }
        
        /// <summary>
        /// IndexerName exposes this two-argument indexer to other .NET languages under the name
        /// StringStream, while DispId 4 identifies it to IDispatch. Both the getter and the setter
        /// take Class and Options; Class defaults to CLASS_PROPERTY when it is omitted.
        /// </summary>
        [IndexerName("StringStream")]
        [DispId(4)]
        new string this[[DefaultParameterValue(enumClasses.CLASS_PROPERTY), In, Optional] enumClasses Class, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options] { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        
        /// <summary>
        /// This is a parameterized property getter written as a plain method, so C# callers call
        /// get_Names directly; Class defaults to CLASS_LINE.
        /// </summary>
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new IStrings get_Names([In] enumClasses Class = enumClasses.CLASS_LINE);
        
        /// <summary>
        /// The parent window handle is passed as a 32-bit int, not an IntPtr, so the declared width
        /// must stay int to keep the signature matching.
        /// </summary>
        [DispId(6)]
        new void LineConfigDlg([In] int hwndParent, [In, MarshalAs(UnmanagedType.Struct), Optional] object Options);
        
        [DispId(7)]
        new void PressMenuKey([In] int LineID = 0, [In] enumMenuKeys Key = enumMenuKeys.MENUKEY_OK);
        
        /// <summary>
        /// All three arguments have defaults, so PressRawKey() with no arguments sends rawKey 0 on
        /// LineID 0 with ackReq false.
        /// </summary>
        [DispId(8)]
        new void PressRawKey([In] int LineID = 0, [In] short rawKey = 0, [In] bool ackReq = false);
        
        [DispId(9)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string get_Display([In] int LineID = 0);
        
        /// <summary>
        /// Each argument is Optional, so a call such as Dial(Number: "123") sends LineID 0, hCall 0
        /// and a missing Options VARIANT.
        /// </summary>
        [DispId(10)]
        new void Dial([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(0), In, Optional] int hCall, [DefaultParameterValue(""), In, Optional, MarshalAs(UnmanagedType.BStr)] string Number, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [DispId(11)]
        new void Pickup([In] int hCall = 0);
        
        [DispId(12)]
        new void Drop([In] int hCall = 0);
        
        [DispId(13)]
        new void Complete([DefaultParameterValue(0), In, Optional] int hCall, [DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN), In, Optional] enumCompleteModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// pState and pData are out parameters even though they carry Optional and a default value;
        /// the defaults only matter to late-bound callers, and C# callers must still supply out
        /// variables.
        /// </summary>
        [DispId(14)]
        new void GetFeature([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(enumFeatures.FEATURE_SPEAKER), In, Optional] enumFeatures Feature, [DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN), Optional] out enumFeatureStates pState, [Optional, MarshalAs(UnmanagedType.Struct)] out object pData);
  
        [DispId(15)]
        new void SetFeature([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(enumFeatures.FEATURE_SPEAKER), In, Optional] enumFeatures Feature, [DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN), In, Optional] enumFeatureStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Data);
  
        [DispId(16)]
        new enumCallStates get_CallState([In] int hCall = 0);
        
        [DispId(17)]
        new enumLineStates get_LineState([In] int LineID = 0);

        [DispId(18)]
        new enumPhoneStates get_PhoneState([In] int LineID = 0);

        [DispId(19)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string get_CallNumber([In] int hCall = 0, [In] enumCallNumbers Type = enumCallNumbers.CN_PARTNER);
        
        /// <summary>
        /// hCall is the only required argument, and Target and Options are VARIANTs. Mode falls
        /// back to TRANSFER_DEFAULT when omitted.
        /// </summary>
        [DispId(20)]
        new void Transfer([In] int hCall, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT), In, Optional] enumTransferModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [DispId(21)]
        new enumCallStates get_CallStateHistory([In] int hCall = 0);

        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        new string get_EnumString([In] int Value, [In, MarshalAs(UnmanagedType.BStr)] string EnumName);
        
        [DispId(23)]
        new enumCallStateFlags get_CallFlags([In] int hCall = 0);
        
        [DispId(24)]
        new enumCallStateFlags get_CallFlagsHistory([In] int hCall = 0);
        
        /// <summary>
        /// The result comes back as a VARIANT and reaches managed code as object, so callers must
        /// cast it to whatever runtime type it holds.
        /// </summary>
        [DispId(25)]
        [return: MarshalAs(UnmanagedType.Struct)]
        new object get_Calls([In] int LineID = 0);

        [DispId(26)]
        new enumTransferModes get_TransferModes([In] int hCall = 0);
        
        [DispId(27)]
        new int get_LineID([In] int hCall = 0);
        
        /// <summary>
        /// Lines is the second read-only interface property, and its attributes follow the same
        /// pattern as Properties.
        /// </summary>
        [DispId(28)] 
        new ILines Lines {
            [DispId(28), MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(29)]
        new void LinePickup([DefaultParameterValue(0), In, Optional] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// get_CallInfo and set_CallInfo share DispId 30 because, under IDispatch, a property
        /// getter and setter use one DISPID and differ only by invoke kind.
        /// </summary>
        [DispId(30)]
        [return: MarshalAs(UnmanagedType.Struct)]
        new object get_CallInfo([In] int hCall = 0, [In] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA);
        /// <summary>
        /// pVal is the only argument without Optional, so a caller setting call info must always
        /// pass the value.
        /// </summary>
        [DispId(30)]
        new void set_CallInfo([DefaultParameterValue(0), In, Optional] int hCall, [DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA), In, Optional] enumCallInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);

        [DispId(31)]
        new void LineSendInfo([DefaultParameterValue(0), In, Optional] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Target, [In, MarshalAs(UnmanagedType.BStr)] string Info = "");  

        /// <summary>
        /// pData is an out VARIANT and is filled by the call, while Options is an input VARIANT.
        /// </summary>
        [DispId(32)]
        new void RecentCalls([DefaultParameterValue(0), In, Optional] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [Optional, MarshalAs(UnmanagedType.Struct)] out object pData);
        
        [DispId(33)]
        new void AgentLogin([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(""), In, Optional, MarshalAs(UnmanagedType.BStr)] string AgentID, [DefaultParameterValue(""), In, Optional, MarshalAs(UnmanagedType.BStr)] string AgentPIN, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        [DispId(34)]
        new void AgentLogoff([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(""), In, Optional, MarshalAs(UnmanagedType.BStr)] string AgentID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// A single call returns three enumAgentStates values through out parameters: the current
        /// state, the valid new states and the valid next states.
        /// </summary>
        [DispId(35)]
        new void GetAgentState([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), Optional] out enumAgentStates pState, [DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), Optional] out enumAgentStates pValidNewStates, [DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), Optional] out enumAgentStates pValidNextStates);
        
        [DispId(36)]
        new void SetAgentState([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(enumAgentStates.AGENTSTATE_UNKNOWN), In, Optional] enumAgentStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// The activity is returned as a BSTR, and the list of valid activities comes back as an
        /// IStrings interface.
        /// </summary>
        [DispId(37)]
        new void GetAgentActivity([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue("0"), Optional, MarshalAs(UnmanagedType.BStr)] out string pActivity, [Optional, MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);
        
        [DispId(38)]
        new void SetAgentActivity([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(""), In, Optional, MarshalAs(UnmanagedType.BStr)] string newActivity, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);  

        [DispId(39)]
        new void GetAgentGroups([DefaultParameterValue(0), In, Optional] int LineID, [Optional, MarshalAs(UnmanagedType.Interface)] out IStrings pGroups, [Optional, MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);
        
        [DispId(40)]
        new void SetAgentGroups([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(""), In, Optional, MarshalAs(UnmanagedType.BStr)] string newGroups, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);  

        /// <summary>
        /// get_QueueInfo and set_QueueInfo share DispId 41, like the CallInfo pair, and together
        /// form one indexed property keyed by LineID and Type.
        /// </summary>
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.Struct)]
        new object get_QueueInfo([In] int LineID = 0, [In] enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING);
        /// <summary>
        /// Type defaults to QUEUEINFO_CALLSWAITING for both the getter and the setter, so omitting
        /// it reads or writes the same entry.
        /// </summary>
        [DispId(41)]
        new void set_QueueInfo([DefaultParameterValue(0), In, Optional] int LineID, [DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING), In, Optional] enumQueueInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);  
    }
}
