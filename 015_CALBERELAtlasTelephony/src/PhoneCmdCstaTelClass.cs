namespace CALBEREL.Atlas.Telephony {
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Klasse PhoneCmdCstaTelClass
    ///</summary>
    [GuidAttribute("74AC21A6-E48C-40B1-9339-F22F353F9BD0")]
    [ComSourceInterfacesAttribute("CALBEREL.Atlas.Telephony._IPhoneCmdEvents\0CALBEREL.Atlas.Telephony._IPhonePBXSrvEvents\0\0")]
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [TypeLibTypeAttribute(TypeLibTypeFlags.FCanCreate)]
    [ComImportAttribute()]
    public partial class PhoneCmdCstaTelClass : IPhoneCmd3, PhoneCmdCstaTel, _IPhoneCmdEvents_Event, IObjLicenseSimple, IPhoneCmd, IPhoneCmd2, IPhonePBXSrv, _IPhonePBXSrvEvents_Event {
        /// <summary>
        /// Methode Start
        ///</summary>
        [
            DispId(1)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Start([
            InAttribute()] [
            OptionalAttribute()] [
            MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode Stop
        ///</summary>
        [
            DispId(2)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Stop();
        
        /// <summary>
        /// Eigenschaft Names
        ///</summary>
        [
            DispId(5)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.Interface)]
        public virtual extern IStrings get_Names(
            [
            InAttribute()] enumClasses Class = enumClasses.CLASS_LINE);
        
        /// <summary>
        /// Methode LineConfigDlg
        ///</summary>
        [
            DispId(6)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LineConfigDlg(
            [
            InAttribute()] int hwndParent, [
            InAttribute()] [
            OptionalAttribute()] [
            MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode PressMenuKey
        ///</summary>
        [
            DispId(7)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void PressMenuKey([
            InAttribute()] int LineID = 0, [
            InAttribute()] enumMenuKeys Key = enumMenuKeys.MENUKEY_OK);
        
        /// <summary>
        /// Methode PressRawKey
        ///</summary>
        [
            DispId(8)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void PressRawKey([
            InAttribute()] int LineID = 0, [
            InAttribute()] short rawKey = 0, [
            InAttribute()] bool ackReq = false);
        
        /// <summary>
        /// Eigenschaft Display
        ///</summary>
        [
            DispId(9)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern string get_Display(
            [
            InAttribute()] int LineID = 0);
        
        /// <summary>
        /// Methode Dial
        ///</summary>
        [
            DispId(10)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Dial(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute("")] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string Number, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode Pickup
        ///</summary>
        [
            DispId(11)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Pickup([
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode Drop
        ///</summary>
        [
            DispId(12)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Drop([
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode Complete
        ///</summary>
        [
            DispId(13)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Complete(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumCompleteModes.COMPLETE_UNKNOWN)] enumCompleteModes Mode, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode GetFeature
        ///</summary>
        [
            DispId(14)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void GetFeature(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumFeatureStates.FEATURESTATE_UNKNOWN)] out enumFeatureStates pState, 
            [
            OptionalAttribute(), 
            MarshalAsAttribute(UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// Methode SetFeature
        ///</summary>
        [
            DispId(15)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetFeature(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Data);
        
        /// <summary>
        /// Eigenschaft CallState
        ///</summary>
        [
            DispId(16)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumCallStates get_CallState([
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Eigenschaft LineState
        ///</summary>
        [
            DispId(17)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumLineStates get_LineState([
            InAttribute()] int LineID = 0);
        
        /// <summary>
        /// Eigenschaft PhoneState
        ///</summary>
        [
            DispId(18)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumPhoneStates get_PhoneState([
            InAttribute()] int LineID = 0);
        
        /// <summary>
        /// Eigenschaft CallNumber
        ///</summary>
        [
            DispId(19)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern string get_CallNumber(
            [
            InAttribute()] int hCall = 0, 
            [
            InAttribute()] enumCallNumbers Type = enumCallNumbers.CN_PARTNER);
        
        /// <summary>
        /// Methode Transfer
        ///</summary>
        [
            DispId(20)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Transfer(
            [
            InAttribute()] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Target, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumTransferModes.TRANSFER_DEFAULT)] enumTransferModes Mode, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft CallStateHistory
        ///</summary>
        [
            DispId(21)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumCallStates get_CallStateHistory([
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Eigenschaft EnumString
        ///</summary>
        [
            DispId(22)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.BStr)]
        public virtual extern string get_EnumString(
            [
            InAttribute()] int Value, 
            [
            InAttribute()] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string EnumName);
        
        /// <summary>
        /// Eigenschaft CallFlags
        ///</summary>
        [
            DispId(23)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumCallStateFlags get_CallFlags([
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Eigenschaft CallFlagsHistory
        ///</summary>
        [
            DispId(24)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumCallStateFlags get_CallFlagsHistory(
            [
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Eigenschaft Calls
        ///</summary>
        [
            DispId(25)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.Struct)]
        public virtual extern object get_Calls([
            InAttribute()] int LineID = 0);
        
        /// <summary>
        /// Eigenschaft TransferModes
        ///</summary>
        [
            DispId(26)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern enumTransferModes get_TransferModes(
            [
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Eigenschaft LineID
        ///</summary>
        [
            DispId(27)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern int get_LineID([
            InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode LinePickup
        ///</summary>
        [
            DispId(29)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LinePickup(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft CallInfo
        ///</summary>
        [
            DispId(30)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.Struct)]
        public virtual extern object get_CallInfo(
            [
            InAttribute()] int hCall = 0, 
            [
            InAttribute()] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA);
        
        /// <summary>
        /// Eigenschaft CallInfo
        ///</summary>
        [
            DispId(30)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern void set_CallInfo(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, 
            [
            InAttribute()] 
            [
            MarshalAsAttribute(UnmanagedType.Struct)] object pVal);
        
        /// <summary>
        /// Methode LineSendInfo
        ///</summary>
        [
            DispId(31)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LineSendInfo(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Target, 
            [
            InAttribute()] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string Info = "");
        
        /// <summary>
        /// Methode RecentCalls
        ///</summary>
        [
            DispId(32)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void RecentCalls(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options, 
            [
            OptionalAttribute(), 
            MarshalAsAttribute(UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// Methode AgentLogin
        ///</summary>
        [
            DispId(33)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void AgentLogin(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute("")] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string AgentID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute("")] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string AgentPIN, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode AgentLogoff
        ///</summary>
        [
            DispId(34)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void AgentLogoff(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute("")] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string AgentID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode GetAgentState
        ///</summary>
        [
            DispId(35)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void GetAgentState(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pState, 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNewStates, 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] out enumAgentStates pValidNextStates);
        
        /// <summary>
        /// Methode SetAgentState
        ///</summary>
        [
            DispId(36)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetAgentState(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumAgentStates.AGENTSTATE_UNKNOWN)] enumAgentStates newState, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode GetAgentActivity
        ///</summary>
        [
            DispId(37)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void GetAgentActivity(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.BStr)] 
            [DefaultParameterValueAttribute("0")] out string pActivity, 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Interface)] out IStrings pValidActivities);
        
        /// <summary>
        /// Methode SetAgentActivity
        ///</summary>
        [
            DispId(38)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetAgentActivity(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.BStr)] 
            [DefaultParameterValueAttribute("")] string newActivity, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode GetAgentGroups
        ///</summary>
        [
            DispId(39)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void GetAgentGroups(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Interface)] out IStrings pGroups, 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Interface)] out IStrings pValidGroups);
        
        /// <summary>
        /// Methode SetAgentGroups
        ///</summary>
        [
            DispId(40)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetAgentGroups(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.BStr)] 
            [DefaultParameterValueAttribute("")] string newGroups, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft QueueInfo
        ///</summary>
        [
            DispId(41)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.Struct)]
        public virtual extern object get_QueueInfo(
            [
            InAttribute()] int LineID = 0, 
            [
            InAttribute()] enumQueueInfo Type = enumQueueInfo.QUEUEINFO_CALLSWAITING);
        
        /// <summary>
        /// Eigenschaft QueueInfo
        ///</summary>
        [
            DispId(41)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern void set_QueueInfo(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumQueueInfo.QUEUEINFO_CALLSWAITING)] enumQueueInfo Type, 
            [
            InAttribute()] 
            [
            MarshalAsAttribute(UnmanagedType.Struct)] object pVal);
        
        /// <summary>
        /// Methode Pickup2
        ///</summary>
        [
            DispId(42)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Pickup2(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode Drop2
        ///</summary>
        [
            DispId(43)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void Drop2(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode SetFeature2
        ///</summary>
        [
            DispId(44)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetFeature2(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumFeatures.FEATURE_SPEAKER)] enumFeatures Feature, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumFeatureStates.FEATURESTATE_UNKNOWN)] enumFeatureStates newState, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Data, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode SetCallInfo2
        ///</summary>
        [
            DispId(45)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void SetCallInfo2(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int hCall, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(enumCallInfo.CALLINFO_CALLDATA)] enumCallInfo Type, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object newVal, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode LineSendInfo2
        ///</summary>
        [
            DispId(46)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void LineSendInfo2(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute(0)] int LineID, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Target, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [DefaultParameterValueAttribute("")] 
            [MarshalAsAttribute(UnmanagedType.BStr)] string Info, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode ASN1Decode
        ///</summary>
        [
            DispId(47)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        public virtual extern void ASN1Decode([
            InAttribute(), 
            OutAttribute(), 
            MarshalAsAttribute(UnmanagedType.BStr)] ref string pData, 
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft InstalledLines
        ///</summary>
        [
            DispId(48)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.Interface)]
        public virtual extern ILines get_InstalledLines(
            [
            InAttribute()] 
            [
            OptionalAttribute()] 
            [MarshalAsAttribute(UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft CallsSorted
        ///</summary>
        [
            DispId(49)]
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        [return: MarshalAsAttribute(UnmanagedType.Struct)]
        public virtual extern object get_CallsSorted([
            InAttribute()] int LineID = 0, [
            InAttribute()] enumSortMode SortMode = enumSortMode.SORTEMODE_CONNECTED);
        
        /// <summary>
        /// Eigenschaft Verify
        ///</summary>
        [MethodImplAttribute(MethodImplOptions.InternalCall)]
        [SpecialName]
        public virtual extern bool get_Verify([
            InAttribute()] int hash);
    }
}
