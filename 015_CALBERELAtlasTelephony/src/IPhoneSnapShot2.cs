/*
 * Declares the managed side of a dual COM interface that extends IPhoneSnapShot. It exposes line,
 * phone, call, agent, queue and event members of a native object. Every member is InternalCall and
 * has no managed body: the runtime sends each call to the COM object through this interface, with
 * strings marshalled as BSTR and object values as VARIANT. Values tied to a single call are
 * get_/set_ method pairs that share one DispId and take a call handle hCall, which defaults to 0.
 * The event-related methods all take the same eight filter masks in the same order.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony {
    /// <summary>
    /// ComImport with this Guid binds the interface to the native interface identifier. FDual plus
    /// FDispatchable makes it callable both through the vtable and through IDispatch by DispId. The
    /// vtable slots follow the declaration order below, so reordering, inserting or removing
    /// members sends calls to the wrong native method.
    /// </summary>
    [ComImport, Guid("ACB020DC-4939-46F1-B583-2C7A9FE2E7EF"), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IPhoneSnapShot2 : IPhoneSnapShot {
        /// <summary>
        /// The new modifier hides the IPhoneSnapShot member of the same name and gives it a slot in
        /// this interface's layout. Both accessors share DispId 1, which is how IDispatch pairs a
        /// property's get and put.
        /// </summary>
        [DispId(1)]
        new int LineID {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [param: In]
            set;
        }

        /// <summary>
        /// All four change masks come back through out parameters in one native call rather than
        /// through four separate calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void GetChange(out enumLineChange pLineChange, out enumPhoneChange pPhoneChange, out enumFeatures pChangedFeatures, out enumAgentChange pAgentChange);
        
        /// <summary>
        /// Omitting hCall passes 0. The defaults on the three out parameters are metadata for the
        /// type library; they give the caller no input value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void GetCallChange(
			[Optional, In, DefaultParameterValue(0)] int hCall,
			[Optional, DefaultParameterValue(enumCallChange.CC_EMPTY)] out enumCallChange pCallChange,
			[Optional, DefaultParameterValue(enumCallNumbers.CN_UNKNOWN)] out enumCallNumbers pChangedNumbers,
			[Optional, DefaultParameterValue(enumCallInfo.CALLINFO_UNKNOWN)] out enumCallInfo pChangedInfos);
		
		/// <summary>
		/// Redeclared like LineID, with the string marshalled as a BSTR in both directions.
		/// </summary>
		[DispId(4)]
		new string Display {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(4)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Feature defaults to FEATURE_SPEAKER. pData arrives as a VARIANT converted to object, so
        /// its runtime type is whatever the native side puts in it.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void GetFeature(
			[In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature,
			[Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState,
			[Optional, MarshalAs(UnmanagedType.Struct)] out object pData);

		/// <summary>
		/// When C# omits Data, an optional object parameter with no default, it passes
		/// Type.Missing. That reaches COM as a missing-parameter VARIANT rather than a null.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(6)]
		void SetFeature(
			[In, Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature,
			[In, Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState,
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Data);

		/// <summary>
		/// CallState takes the call handle, so like CallNumber it is a get_/set_ pair sharing one
		/// DispId; hCall 0 is the default passed when no call handle is given.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(7)]
		enumCallStates get_CallState([In] int hCall = 0);

		/// <summary>
		/// The index hCall comes first and the new value pVal last, the order a property put with
		/// an index argument requires. Swapping them would mismatch the native signature.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(7)]
		void set_CallState([In, Optional, DefaultParameterValue(0)] int hCall, [In] enumCallStates pVal);
        
        /// <summary>
        /// Redeclared from the base interface in the same way as LineID, with get and put sharing
        /// DispId 8.
        /// </summary>
        [DispId(8)]
        new enumLineStates LineState {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(8)]
            [param: In]
            set;
        }
        
        [DispId(9)]
        new enumPhoneStates PhoneState {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(9)]
            [param: In]
            set;
        }

        /// <summary>
        /// This indexed property has two index arguments, hCall and Type; Type defaults to
        /// CN_PARTNER. C# cannot declare parameterized properties, so callers invoke get_CallNumber
        /// and set_CallNumber directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_CallNumber(
			[In, Optional, DefaultParameterValue(0)] int hCall,
			[In] enumCallNumbers Type = enumCallNumbers.CN_PARTNER);

		/// <summary>
		/// Mirrors get_CallNumber under the same DispId, with both indexes first and the BSTR value
		/// pVal last.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(10)]
		void set_CallNumber(
			[In, Optional, DefaultParameterValue(0)] int hCall,
			[In, Optional, DefaultParameterValue(enumCallNumbers.CN_PARTNER)] enumCallNumbers Type,
			[In, MarshalAs(UnmanagedType.BStr)] string pVal);

		/// <summary>
		/// Per-call flags use the same hCall index and getter/setter layout as CallState, under
		/// DispId 11.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(11)]
		enumCallStateFlags get_CallFlags(
			[In, Optional, DefaultParameterValue(0)] int hCall);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(11)]
		void set_CallFlags(
			[In, Optional, DefaultParameterValue(0)] int hCall,
			[In] enumCallStateFlags pVal);

		/// <summary>
		/// Only a getter is declared for this history value and for CallFlagsHistory, so neither
		/// can be written through this interface.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(12)]
		enumCallStates get_CallStateHistory(
			[In, Optional, DefaultParameterValue(0)] int hCall);

		[MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(13)]
        enumCallStateFlags get_CallFlagsHistory(
            [In, Optional, DefaultParameterValue(0)] int hCall);
        
		/// <summary>
		/// Transfer modes are read and written per call under one DispId, with pVal last in the
		/// setter.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(14)]
		enumTransferModes get_TransferModes(
			[In, Optional, DefaultParameterValue(0)] int hCall);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(14)]
		void set_TransferModes(
			[In, Optional, DefaultParameterValue(0)] int hCall,
			[In] enumTransferModes pVal);

        /// <summary>
        /// The value comes back as a VARIANT, so the caller must check its runtime type. Type
        /// defaults to CALLINFO_CALLDATA.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(15)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_CallInfo(
			[In, Optional, DefaultParameterValue(0)] int hCall,
			[In] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA);

		/// <summary>
		/// Mirrors get_CallInfo: the two indexes come first and the VARIANT value last.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(15)]
		void set_CallInfo(
			[In, Optional, DefaultParameterValue(0)] int hCall,
			[In, Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type,
			[In, MarshalAs(UnmanagedType.Struct)] object pVal);
		
		/// <summary>
		/// Takes no call handle; sort mode, filter and change mask select what is returned, and the
		/// result is a VARIANT. With all defaults the values are SORTEMODE_NONE, FC_NONE and
		/// CC_ALL_MASK.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(16)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_Calls(
			[In] enumSortMode SortMode = enumSortMode.SORTEMODE_NONE,
			[In] enumFilterCalls Filter = enumFilterCalls.FC_NONE,
			[In] enumCallChange change = enumCallChange.CC_ALL_MASK);

		/// <summary>
		/// Three enumAgentStates values come back together through out parameters: the current
		/// state, the valid new states and the valid next states.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(17)]
        void GetAgentState(
			out enumAgentStates pState,
			out enumAgentStates pValidNewStates,
			out enumAgentStates pValidNextStates);

		/// <summary>
		/// Options is an optional VARIANT; when it is omitted, C# passes Type.Missing as with
		/// SetFeature.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(18)]
        void SetAgentState(
			[In] enumAgentStates newState,
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// pValidActivities is returned as an IStrings interface pointer, not as an array.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(19)]
        void GetAgentActivity(
			[MarshalAs(UnmanagedType.BStr)] out string pActivity,
			[MarshalAs(UnmanagedType.Interface)] out IStrings pValidActivities);

		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(20)]
        void SetAgentActivity(
			[In, MarshalAs(UnmanagedType.BStr)] string newActivity,
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

		/// <summary>
		/// Both results are IStrings interface pointers.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(21)]
        void GetAgentGroups(
			[MarshalAs(UnmanagedType.Interface)] out IStrings pGroups,
			[MarshalAs(UnmanagedType.Interface)] out IStrings pValidGroups);

		/// <summary>
		/// Unlike GetAgentGroups, the new groups are passed as a single BSTR rather than as
		/// IStrings.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(22)]
        void SetAgentGroups(
			[In, MarshalAs(UnmanagedType.BStr)] string newGroups,
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// Queue values are keyed only by Type, with no call handle; both directions travel as
		/// VARIANT under DispId 23.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(23)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object get_QueueInfo(
			[In] enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(23)]
		void set_QueueInfo(
			[In, Optional, DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type,
			[In, MarshalAs(UnmanagedType.Struct)] object pVal);

		/// <summary>
		/// Index is passed as a VARIANT, so either form the native side accepts can be given. Only
		/// a getter is declared, and it returns an IProperty interface pointer.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(24)]
		[return: MarshalAs(UnmanagedType.Interface)]
        IProperty get_LineProperty(
			[In, MarshalAs(UnmanagedType.Struct)] object Index);

		/// <summary>
		/// Both pStream and ppStream are marshalled as raw IUnknown pointers. IUnknownConstant lets
		/// a default IUnknown argument stand in when they are omitted.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(25)]
		void SerializeOut(
			[In] enumSerializeMode Mode,
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options,
			[Optional, MarshalAs(UnmanagedType.IUnknown), In, IUnknownConstant] object pStream,
			[Optional, MarshalAs(UnmanagedType.IUnknown), IUnknownConstant] out object ppStream);

		/// <summary>
		/// The input counterpart of SerializeOut: it takes an optional options VARIANT and an
		/// optional IUnknown stream.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(26)]
		void SerializeIn(
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options,
			[MarshalAs(UnmanagedType.IUnknown), In, Optional, IUnknownConstant] object pStream);
		
        /// <summary>
        /// Takes no arguments and returns nothing, so any effect is visible only through later
        /// reads.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(27)]
        void UpdateChange();

		/// <summary>
		/// The result is returned as a PhoneSnapShot interface pointer; Options is an optional
		/// VARIANT.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[SpecialName]
		[DispId(28)]
		[return: MarshalAs(UnmanagedType.Interface)]
        PhoneSnapShot get_Clone(
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

		/// <summary>
		/// Read-only: only a getter is declared, returning a PhoneSnapShot interface pointer.
		/// </summary>
		[DispId(29)]
        PhoneSnapShot Old {
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(29)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		/// <summary>
		/// bCheckChanged defaults to false when it is not passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(30)]
		void CopyNewToOld(
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options,
			[In] bool bCheckChanged = false);
		
		/// <summary>
		/// Every filter except EventFilter defaults to its mask value, so a call with no arguments
		/// passes EVTFLT_MISSING plus all seven masks.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(31)]
		void FireEvents(
			[In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING,
			[In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK,
			[In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK,
			[In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK,
			[In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK,
			[In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK,
			[In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK,
			[In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);

		/// <summary>
		/// Only bCheckChanged has a default, so all nine mask arguments must be supplied. Features
		/// and call infos each take a mask followed by a read-only mask.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(32)]
		void ModifyLineCaps(
			[In] enumLineStates MaskLineCaps,
			[In] enumFeatures MaskFeatures, [In] enumFeatures FeaturesReadonly,
			[In] enumFeatureForwardFlags MaskFeatureForwardFlags,
			[In] enumLinePickupFlags MaskPickupFlags,
			[In] enumTransferModes MaskTransferModes,
			[In] enumCompleteModes MaskCompleteModes,
			[In] enumCallInfo MaskCallInfos, [In] enumCallInfo CallInfosReadonly,
			[In] bool bCheckChanged = false);

		/// <summary>
		/// Takes a single phone-capability mask plus the usual bCheckChanged flag, which defaults
		/// to false.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(33)]
		void ModifyPhoneCaps(
			[In] enumPhoneStates MaskPhoneCaps,
			[In] bool bCheckChanged = false);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(34)]
		void ModifyFeatures(
			[In] enumFeatures MaskFeatures,
			[In] bool bCheckChanged = false);

		/// <summary>
		/// Takes a call-capability mask and a transfer-mode mask, with bCheckChanged defaulting to
		/// false.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(35)]
		void ModifyCallCaps(
			[In] enumCallStateFlags MaskCallCaps,
			[In] enumTransferModes MaskTransferModes,
			[In] bool bCheckChanged = false);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(36)]
		void ModifyCallInfos(
			[In] enumCallInfo MaskCallInfos,
			[In] bool bCheckChanged = false);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(37)]
		void FireEditNumberEvents(
			[In, Optional, MarshalAs(UnmanagedType.Struct)] object Options,
			[In] bool bCheckChanged = false);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(38)]
		void Clear();

		/// <summary>
		/// Uses the same eight parameters, order and defaults as FireEvents, HasEvents and
		/// ModifyData, so a filter read by GetEventFilter can be passed back unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(39)]
		void SetEventFilter(
			[In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING,
			[In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK,
			[In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK,
			[In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK,
			[In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK,
			[In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK,
			[In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK,
			[In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);

		/// <summary>
		/// Returns all eight filter values through out parameters, in the same order SetEventFilter
		/// takes them.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(40)]
		void GetEventFilter(
			out enumEventFilter pEventFilter,
			out enumLineChange pLineChangeFilter,
			out enumPhoneChange pPhoneChangeFilter,
			out enumFeatures pFeatureFilter,
			out enumAgentChange pAgentChangeFilter,
			out enumCallChange pCallChangeFilter,
			out enumCallInfo pCallInfoFilter,
			out enumCallNumbers pCallNumberFilter);
		
		/// <summary>
		/// Takes the eight-part filter list and returns a single bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(41)]
		bool HasEvents(
			[In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING,
			[In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK,
			[In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK,
			[In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK,
			[In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK,
			[In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK,
			[In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK,
			[In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);

		/// <summary>
		/// Takes the same eight-part filter list as FireEvents, with identical defaults.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(42)]
		void ModifyData(
			[In] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING,
			[In] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK,
			[In] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK,
			[In] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK,
			[In] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK,
			[In] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK,
			[In] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK,
			[In] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);

		/// <summary>
		/// Omitting hCall passes 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(43)]
		void ClearCall(
			[In] int hCall = 0);

		/// <summary>
		/// Getter only. It takes a numeric Value and an EnumName as a BSTR and returns a BSTR.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        [DispId(44)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_EnumString(
			[In] int Value,
			[In, MarshalAs(UnmanagedType.BStr)] string EnumName);

		/// <summary>
		/// Takes another snapshot as an interface pointer together with a serialize mode and
		/// optional VARIANT options.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(45)]
        void Update(
            [In, MarshalAs(UnmanagedType.Interface)]PhoneSnapShot pSnapShot,
            [In] enumSerializeMode Mode, [In, MarshalAs(UnmanagedType.Struct), Optional]object Options);
		
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(47)]
		void ClearLineProperies();

		/// <summary>
		/// Name is a BSTR and Value a VARIANT, so any value type the native side accepts can be
		/// stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(48)]
		void AddLineProperty(
			[In, MarshalAs(UnmanagedType.BStr)] string Name,
			[In] enumPropertyFlags Flags,
			[In, MarshalAs(UnmanagedType.Struct)] object Value);

		/// <summary>
		/// All four arguments are required here, unlike most call members, where hCall defaults to
		/// 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(49)]
		void AddCall(
			[In] int hCall,
			[In] enumCallStates State,
			[In] enumCallStateFlags Flags,
			[In] enumTransferModes TransferModes);
    }
}
