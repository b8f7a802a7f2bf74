#pragma warning disable 1591

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// The IPhonePBXSrv interface.
	/// </summary>
	/// <remarks>
	/// Documentation for this interface has not yet been entered.
	/// </remarks>
	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("A0A12B04-8743-455D-9465-5321DE8F5E84")]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FOleAutomation)]
	public interface IPhonePBXSrv
	{
		/// <summary>
		/// The HiPathStartTDS method.
		/// </summary>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void HiPathStartTDS();
		
		/// <summary>
		/// The StartDataPath method.
		/// </summary>
		/// <param name="Object">
		/// A string.
		/// </param>
		/// <param name="pIOCrossRefID">
		/// A string pointer.
		/// </param>
		/// <param name="Options">
		/// A variant.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void StartDataPath([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Object, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pIOCrossRefID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The StopDataPath method.
		/// </summary>
		/// <param name="IOCrossRefID">
		/// A string.
		/// </param>
		/// <param name="Options">
		/// A variant.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void StopDataPath([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string IOCrossRefID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The SendData method.
		/// </summary>
		/// <param name="IOCrossRefID">
		/// A string.
		/// </param>
		/// <param name="Data">
		/// A string.
		/// </param>
		/// <param name="Options">
		/// A variant.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SendData([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string IOCrossRefID, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Data, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The IsValidAddress method.
		/// </summary>
		/// <param name="Address">
		/// A string.
		/// </param>
		/// <param name="Options">
		/// A variant.
		/// </param>
		/// <returns>
		/// A value of type System.Boolean.
		/// </returns>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		bool IsValidAddress([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Address, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The FilterValidAddresses method.
		/// </summary>
		/// <param name="arrAddresses">
		/// A variant.
		/// </param>
		/// <param name="Options">
		/// A variant.
		/// </param>
		/// <param name="parrFilteredAddresses">
		/// A variant pointer.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void FilterValidAddresses([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object arrAddresses, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object parrFilteredAddresses, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
	}
	
	/// <summary>
	/// The IPhoneSnapShot interface.
	/// </summary>
	/// <remarks>
	/// Documentation for this interface has not yet been entered.
	/// </remarks>
	[System.Runtime.InteropServices.ComImport()]
	[System.Runtime.InteropServices.Guid("8CA3750C-02C1-45B7-96CB-2B241E54A8DB")]
	[System.Runtime.InteropServices.TypeLibType(System.Runtime.InteropServices.TypeLibTypeFlags.FDispatchable | System.Runtime.InteropServices.TypeLibTypeFlags.FDual)]
	public interface IPhoneSnapShot
	{
		
		/// <summary>
		/// The GetChange method.
		/// </summary>
		/// <param name="pLineChange">
		/// An enumLineChange pointer.
		/// </param>
		/// <param name="pPhoneChange">
		/// An enumPhoneChange pointer.
		/// </param>
		/// <param name="pChangedFeatures">
		/// An enumFeatures pointer.
		/// </param>
		/// <param name="pAgentChange">
		/// An enumAgentChange pointer.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(2)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetChange(out enumLineChange pLineChange, out enumPhoneChange pPhoneChange, out enumFeatures pChangedFeatures, out enumAgentChange pAgentChange);
		
		/// <summary>
		/// The GetCallChange method.
		/// </summary>
		/// <param name="hCall">
		/// [optional] A long default property value.
		/// </param>
		/// <param name="pCallChange">
		/// [optional] An enumCallChange pointer default property value.
		/// </param>
		/// <param name="pChangedNumbers">
		/// [optional] An enumCallNumbers pointer default property value.
		/// </param>
		/// <param name="pChangedInfos">
		/// [optional] An enumCallInfo pointer default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(3)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetCallChange([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(0)] int hCall, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumCallChange.CC_EMPTY)] out enumCallChange pCallChange, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumCallNumbers.CN_UNKNOWN)] out enumCallNumbers pChangedNumbers, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumCallInfo.CALLINFO_UNKNOWN)] out enumCallInfo pChangedInfos);
		
		/// <summary>
		/// The GetFeature method.
		/// </summary>
		/// <param name="Feature">
		/// [optional] An enumFeatures default property value.
		/// </param>
		/// <param name="pState">
		/// [optional] An enumFeatureStates pointer.
		/// </param>
		/// <param name="pData">
		/// [optional] A variant pointer default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(5)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetFeature([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pData);
		
		/// <summary>
		/// The SetFeature method.
		/// </summary>
		/// <param name="Feature">
		/// [optional] An enumFeatures default property value.
		/// </param>
		/// <param name="newState">
		/// [optional] An enumFeatureStates default property value.
		/// </param>
		/// <param name="Data">
		/// [optional] A variant default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(6)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SetFeature([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Data);
		
		/// <summary>
		/// The CallNumber property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(10)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		string get_CallNumber([System.Runtime.InteropServices.In()] int hCall = 0, [System.Runtime.InteropServices.In()] enumCallNumbers Type = enumCallNumbers.CN_PARTNER);
		/// <summary>
		/// The CallNumber property.
		/// </summary>
		/// <param name="hCall">
		/// [optional] A long default property value.
		/// </param>
		/// <param name="Type">
		/// [optional] An enumCallNumbers default property value.
		/// </param>
		/// <param name="pVal">
		/// A string.
		/// </param>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(10)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		void set_CallNumber([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(0)] int hCall, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumCallNumbers.CN_PARTNER)] enumCallNumbers Type, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string pVal);
		
		/// <summary>
		/// The CallFlags property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(11)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		enumCallStateFlags get_CallFlags([System.Runtime.InteropServices.In()] int hCall = 0);
		/// <summary>
		/// The CallFlags property.
		/// </summary>
		/// <param name="hCall">
		/// [optional] A long default property value.
		/// </param>
		/// <param name="pVal">
		/// An enumCallStateFlags.
		/// </param>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(11)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		void set_CallFlags([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(0)] int hCall, [System.Runtime.InteropServices.In()] enumCallStateFlags pVal);
		
		/// <summary>
		/// The CallStateHistory property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(12)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		enumCallStates get_CallStateHistory([System.Runtime.InteropServices.In()] int hCall = 0);
		
		/// <summary>
		/// The CallFlagsHistory property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(13)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		enumCallStateFlags get_CallFlagsHistory([System.Runtime.InteropServices.In()] int hCall = 0);
		
		/// <summary>
		/// The TransferModes property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(14)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		enumTransferModes get_TransferModes([System.Runtime.InteropServices.In()] int hCall = 0);
		/// <summary>
		/// The TransferModes property.
		/// </summary>
		/// <param name="hCall">
		/// [optional] A long default property value.
		/// </param>
		/// <param name="pVal">
		/// An enumTransferModes.
		/// </param>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(14)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		void set_TransferModes([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(0)] int hCall, [System.Runtime.InteropServices.In()] enumTransferModes pVal);
		
		/// <summary>
		/// The CallInfo property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(15)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
		object get_CallInfo([System.Runtime.InteropServices.In()] int hCall = 0, [System.Runtime.InteropServices.In()] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA);
		/// <summary>
		/// The CallInfo property.
		/// </summary>
		/// <param name="hCall">
		/// [optional] A long default property value.
		/// </param>
		/// <param name="Type">
		/// [optional] An enumCallInfo default property value.
		/// </param>
		/// <param name="pVal">
		/// A variant.
		/// </param>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(15)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		void set_CallInfo([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(0)] int hCall, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pVal);
		
		/// <summary>
		/// The Calls property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(16)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
		object get_Calls([System.Runtime.InteropServices.In()] enumSortMode SortMode = enumSortMode.SORTEMODE_NONE, [System.Runtime.InteropServices.In()] enumFilterCalls Filter = enumFilterCalls.FC_NONE, [System.Runtime.InteropServices.In()] enumCallChange change = enumCallChange.CC_ALL_MASK);
		
		/// <summary>
		/// The GetAgentState method.
		/// </summary>
		/// <param name="pState">
		/// An enumAgentStates pointer.
		/// </param>
		/// <param name="pValidNewStates">
		/// An enumAgentStates pointer.
		/// </param>
		/// <param name="pValidNextStates">
		/// An enumAgentStates pointer.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(17)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetAgentState(out enumAgentStates pState, out enumAgentStates pValidNewStates, out enumAgentStates pValidNextStates);
		
		/// <summary>
		/// The SetAgentState method.
		/// </summary>
		/// <param name="newState">
		/// An enumAgentStates.
		/// </param>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(18)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SetAgentState([System.Runtime.InteropServices.In()] enumAgentStates newState, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The GetAgentActivity method.
		/// </summary>
		/// <param name="pActivity">
		/// A string pointer.
		/// </param>
		/// <param name="pValidActivities">
		/// An IStrings interface pointer.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(19)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetAgentActivity([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pActivity, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IStrings pValidActivities);
		
		/// <summary>
		/// The SetAgentActivity method.
		/// </summary>
		/// <param name="newActivity">
		/// A string.
		/// </param>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(20)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SetAgentActivity([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string newActivity, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The GetAgentGroups method.
		/// </summary>
		/// <param name="pGroups">
		/// An IStrings interface pointer.
		/// </param>
		/// <param name="pValidGroups">
		/// An IStrings interface pointer.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(21)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetAgentGroups([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IStrings pGroups, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] out IStrings pValidGroups);
		
		/// <summary>
		/// The SetAgentGroups method.
		/// </summary>
		/// <param name="newGroups">
		/// A string.
		/// </param>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(22)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SetAgentGroups([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string newGroups, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The QueueInfo property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(23)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
		object get_QueueInfo([System.Runtime.InteropServices.In()] enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING);
		/// <summary>
		/// The QueueInfo property.
		/// </summary>
		/// <param name="Type">
		/// [optional] An enumQueueInfo default property value.
		/// </param>
		/// <param name="pVal">
		/// A variant.
		/// </param>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(23)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		void set_QueueInfo([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.DefaultParameterValue(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object pVal);
		
		/// <summary>
		/// The LineProperty property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(24)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		IProperty get_LineProperty([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Index);
		
		/// <summary>
		/// The SerializeOut method.
		/// </summary>
		/// <param name="Mode">
		/// An enumSerializeMode.
		/// </param>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <param name="pStream">
		/// [optional] An IUnknown interface pointer default property value.
		/// </param>
		/// <param name="ppStream">
		/// [optional] An IUnknown interface pointer default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(25)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SerializeOut([System.Runtime.InteropServices.In()] enumSerializeMode Mode, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown), System.Runtime.CompilerServices.IUnknownConstant()] object pStream, [System.Runtime.InteropServices.Out(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown), System.Runtime.CompilerServices.IUnknownConstant()] out object ppStream);
		
		/// <summary>
		/// The SerializeIn method.
		/// </summary>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <param name="pStream">
		/// [optional] An IUnknown interface pointer default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(26)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SerializeIn([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown), System.Runtime.CompilerServices.IUnknownConstant()] object pStream);
		
		/// <summary>
		/// The UpdateChange method.
		/// </summary>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(27)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void UpdateChange();
		
		/// <summary>
		/// The Clone property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(28)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
		PhoneSnapShot get_Clone([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
		
		/// <summary>
		/// The CopyNewToOld method.
		/// </summary>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(30)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void CopyNewToOld([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The FireEvents method.
		/// </summary>
		/// <param name="EventFilter">
		/// [optional] An enumEventFilter default property value.
		/// </param>
		/// <param name="LineChangeFilter">
		/// [optional] An enumLineChange default property value.
		/// </param>
		/// <param name="PhoneChangeFilter">
		/// [optional] An enumPhoneChange default property value.
		/// </param>
		/// <param name="FeatureFilter">
		/// [optional] An enumFeatures default property value.
		/// </param>
		/// <param name="AgentChangeFilter">
		/// [optional] An enumAgentChange default property value.
		/// </param>
		/// <param name="CallChangeFilter">
		/// [optional] An enumCallChange default property value.
		/// </param>
		/// <param name="CallInfoFilter">
		/// [optional] An enumCallInfo default property value.
		/// </param>
		/// <param name="CallNumberFilter">
		/// [optional] An enumCallNumbers default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(31)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void FireEvents([System.Runtime.InteropServices.In()] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [System.Runtime.InteropServices.In()] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [System.Runtime.InteropServices.In()] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [System.Runtime.InteropServices.In()] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [System.Runtime.InteropServices.In()] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [System.Runtime.InteropServices.In()] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
		
		/// <summary>
		/// The ModifyLineCaps method.
		/// </summary>
		/// <param name="MaskLineCaps">
		/// An enumLineStates.
		/// </param>
		/// <param name="MaskFeatures">
		/// An enumFeatures.
		/// </param>
		/// <param name="FeaturesReadonly">
		/// An enumFeatures.
		/// </param>
		/// <param name="MaskFeatureForwardFlags">
		/// An enumFeatureForwardFlags.
		/// </param>
		/// <param name="MaskPickupFlags">
		/// An enumLinePickupFlags.
		/// </param>
		/// <param name="MaskTransferModes">
		/// An enumTransferModes.
		/// </param>
		/// <param name="MaskCompleteModes">
		/// An enumCompleteModes.
		/// </param>
		/// <param name="MaskCallInfos">
		/// An enumCallInfo.
		/// </param>
		/// <param name="CallInfosReadonly">
		/// An enumCallInfo.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(32)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ModifyLineCaps([System.Runtime.InteropServices.In()] enumLineStates MaskLineCaps, [System.Runtime.InteropServices.In()] enumFeatures MaskFeatures, [System.Runtime.InteropServices.In()] enumFeatures FeaturesReadonly, [System.Runtime.InteropServices.In()] enumFeatureForwardFlags MaskFeatureForwardFlags, [System.Runtime.InteropServices.In()] enumLinePickupFlags MaskPickupFlags, [System.Runtime.InteropServices.In()] enumTransferModes MaskTransferModes, [System.Runtime.InteropServices.In()] enumCompleteModes MaskCompleteModes, [System.Runtime.InteropServices.In()] enumCallInfo MaskCallInfos, [System.Runtime.InteropServices.In()] enumCallInfo CallInfosReadonly, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The ModifyPhoneCaps method.
		/// </summary>
		/// <param name="MaskPhoneCaps">
		/// An enumPhoneStates.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(33)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ModifyPhoneCaps([System.Runtime.InteropServices.In()] enumPhoneStates MaskPhoneCaps, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The ModifyFeatures method.
		/// </summary>
		/// <param name="MaskFeatures">
		/// An enumFeatures.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(34)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ModifyFeatures([System.Runtime.InteropServices.In()] enumFeatures MaskFeatures, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The ModifyCallCaps method.
		/// </summary>
		/// <param name="MaskCallCaps">
		/// An enumCallStateFlags.
		/// </param>
		/// <param name="MaskTransferModes">
		/// An enumTransferModes.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(35)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ModifyCallCaps([System.Runtime.InteropServices.In()] enumCallStateFlags MaskCallCaps, [System.Runtime.InteropServices.In()] enumTransferModes MaskTransferModes, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The ModifyCallInfos method.
		/// </summary>
		/// <param name="MaskCallInfos">
		/// An enumCallInfo.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(36)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ModifyCallInfos([System.Runtime.InteropServices.In()] enumCallInfo MaskCallInfos, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The FireEditNumberEvents method.
		/// </summary>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <param name="bCheckChanged">
		/// [optional] A bool default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(37)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void FireEditNumberEvents([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options, [System.Runtime.InteropServices.In()] bool bCheckChanged = false);
		
		/// <summary>
		/// The Clear method.
		/// </summary>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(38)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Clear();
		
		/// <summary>
		/// The SetEventFilter method.
		/// </summary>
		/// <param name="EventFilter">
		/// [optional] An enumEventFilter default property value.
		/// </param>
		/// <param name="LineChangeFilter">
		/// [optional] An enumLineChange default property value.
		/// </param>
		/// <param name="PhoneChangeFilter">
		/// [optional] An enumPhoneChange default property value.
		/// </param>
		/// <param name="FeatureFilter">
		/// [optional] An enumFeatures default property value.
		/// </param>
		/// <param name="AgentChangeFilter">
		/// [optional] An enumAgentChange default property value.
		/// </param>
		/// <param name="CallChangeFilter">
		/// [optional] An enumCallChange default property value.
		/// </param>
		/// <param name="CallInfoFilter">
		/// [optional] An enumCallInfo default property value.
		/// </param>
		/// <param name="CallNumberFilter">
		/// [optional] An enumCallNumbers default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(39)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void SetEventFilter([System.Runtime.InteropServices.In()] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [System.Runtime.InteropServices.In()] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [System.Runtime.InteropServices.In()] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [System.Runtime.InteropServices.In()] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [System.Runtime.InteropServices.In()] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [System.Runtime.InteropServices.In()] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
		
		/// <summary>
		/// The GetEventFilter method.
		/// </summary>
		/// <param name="pEventFilter">
		/// An enumEventFilter pointer.
		/// </param>
		/// <param name="pLineChangeFilter">
		/// An enumLineChange pointer.
		/// </param>
		/// <param name="pPhoneChangeFilter">
		/// An enumPhoneChange pointer.
		/// </param>
		/// <param name="pFeatureFilter">
		/// An enumFeatures pointer.
		/// </param>
		/// <param name="pAgentChangeFilter">
		/// An enumAgentChange pointer.
		/// </param>
		/// <param name="pCallChangeFilter">
		/// An enumCallChange pointer.
		/// </param>
		/// <param name="pCallInfoFilter">
		/// An enumCallInfo pointer.
		/// </param>
		/// <param name="pCallNumberFilter">
		/// An enumCallNumbers pointer.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(40)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void GetEventFilter(out enumEventFilter pEventFilter, out enumLineChange pLineChangeFilter, out enumPhoneChange pPhoneChangeFilter, out enumFeatures pFeatureFilter, out enumAgentChange pAgentChangeFilter, out enumCallChange pCallChangeFilter, out enumCallInfo pCallInfoFilter, out enumCallNumbers pCallNumberFilter);
		
		/// <summary>
		/// The HasEvents method.
		/// </summary>
		/// <param name="EventFilter">
		/// [optional] An enumEventFilter default property value.
		/// </param>
		/// <param name="LineChangeFilter">
		/// [optional] An enumLineChange default property value.
		/// </param>
		/// <param name="PhoneChangeFilter">
		/// [optional] An enumPhoneChange default property value.
		/// </param>
		/// <param name="FeatureFilter">
		/// [optional] An enumFeatures default property value.
		/// </param>
		/// <param name="AgentChangeFilter">
		/// [optional] An enumAgentChange default property value.
		/// </param>
		/// <param name="CallChangeFilter">
		/// [optional] An enumCallChange default property value.
		/// </param>
		/// <param name="CallInfoFilter">
		/// [optional] An enumCallInfo default property value.
		/// </param>
		/// <param name="CallNumberFilter">
		/// [optional] An enumCallNumbers default property value.
		/// </param>
		/// <returns>
		/// A value of type System.Boolean.
		/// </returns>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(41)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		bool HasEvents([System.Runtime.InteropServices.In()] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [System.Runtime.InteropServices.In()] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [System.Runtime.InteropServices.In()] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [System.Runtime.InteropServices.In()] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [System.Runtime.InteropServices.In()] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [System.Runtime.InteropServices.In()] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
		
		/// <summary>
		/// The ModifyData method.
		/// </summary>
		/// <param name="EventFilter">
		/// [optional] An enumEventFilter default property value.
		/// </param>
		/// <param name="LineChangeFilter">
		/// [optional] An enumLineChange default property value.
		/// </param>
		/// <param name="PhoneChangeFilter">
		/// [optional] An enumPhoneChange default property value.
		/// </param>
		/// <param name="FeatureFilter">
		/// [optional] An enumFeatures default property value.
		/// </param>
		/// <param name="AgentChangeFilter">
		/// [optional] An enumAgentChange default property value.
		/// </param>
		/// <param name="CallChangeFilter">
		/// [optional] An enumCallChange default property value.
		/// </param>
		/// <param name="CallInfoFilter">
		/// [optional] An enumCallInfo default property value.
		/// </param>
		/// <param name="CallNumberFilter">
		/// [optional] An enumCallNumbers default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(42)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ModifyData([System.Runtime.InteropServices.In()] enumEventFilter EventFilter = enumEventFilter.EVTFLT_MISSING, [System.Runtime.InteropServices.In()] enumLineChange LineChangeFilter = enumLineChange.LC_ALL_MASK, [System.Runtime.InteropServices.In()] enumPhoneChange PhoneChangeFilter = enumPhoneChange.PC_ALL_MASK, [System.Runtime.InteropServices.In()] enumFeatures FeatureFilter = enumFeatures.FEATURE_MASK, [System.Runtime.InteropServices.In()] enumAgentChange AgentChangeFilter = enumAgentChange.AC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallChange CallChangeFilter = enumCallChange.CC_ALL_MASK, [System.Runtime.InteropServices.In()] enumCallInfo CallInfoFilter = enumCallInfo.CALLINFO_MASK, [System.Runtime.InteropServices.In()] enumCallNumbers CallNumberFilter = enumCallNumbers.CN_ALL_MASK);
		
		/// <summary>
		/// The ClearCall method.
		/// </summary>
		/// <param name="hCall">
		/// [optional] A long default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(43)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void ClearCall([System.Runtime.InteropServices.In()] int hCall = 0);
		
		/// <summary>
		/// The EnumString property.
		/// </summary>
		/// <remarks>
		/// Documentation for this property has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(44)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		[System.Runtime.CompilerServices.SpecialName()]
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
		string get_EnumString([System.Runtime.InteropServices.In()] int Value, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string EnumName);
		
		/// <summary>
		/// The Update method.
		/// </summary>
		/// <param name="pSnapShot">
		/// An IPhoneSnapShot interface pointer.
		/// </param>
		/// <param name="Mode">
		/// An enumSerializeMode.
		/// </param>
		/// <param name="Options">
		/// [optional] A variant default property value.
		/// </param>
		/// <remarks>
		/// Documentation for this method has not yet been entered.
		/// </remarks>
		[System.Runtime.InteropServices.DispId(45)]
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
		void Update([System.Runtime.InteropServices.In(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] PhoneSnapShot pSnapShot, [System.Runtime.InteropServices.In()] enumSerializeMode Mode, [System.Runtime.InteropServices.In(), System.Runtime.InteropServices.Optional(), System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
	}
}

#pragma warning restore 1591
