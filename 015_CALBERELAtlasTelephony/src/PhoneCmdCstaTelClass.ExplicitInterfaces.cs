namespace CALBEREL.Atlas.Telephony {
    
    
    /// <summary>
    /// Klasse PhoneCmdCstaTelClass
    ///</summary>
    public partial class PhoneCmdCstaTelClass : IPhoneCmd3 {
        /// <summary>
        /// Eigenschaft I_IPhoneCmd_this
        ///</summary>
        extern string CALBEREL.Atlas.Telephony.IPhoneCmd.this[
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(enumClasses.CLASS_PROPERTY)] enumClasses Class, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options] {
            // Getter of the IPhoneCmd indexer, which is keyed by an enumClasses value and a
            // VARIANT Options argument. When Class is left out it is CLASS_PROPERTY, through the
            // Optional and DefaultParameterValue attributes. The result comes back from the COM
            // object as a BSTR, and the interop layer turns it into a managed string. Because the
            // indexer is an explicit implementation, it can only be read as ((IPhoneCmd)obj)[cls,
            // opts]; the class itself exposes no public indexer.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // Setter of the same indexer. It takes the same Class and Options pair as the getter,
            // and the assigned string goes to the COM object as an in-only BSTR. The InAttribute
            // means nothing is copied back to the caller, so any change the COM side makes to the
            // value is not visible in managed code.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Eigenschaft I_IPhoneCmd_Properties
        ///</summary>
        extern CALBEREL.Atlas.Telephony.IProperties CALBEREL.Atlas.Telephony.IPhoneCmd.Properties {
            // Read-only accessor for IPhoneCmd.Properties. The COM object returns an interface
            // pointer (UnmanagedType.Interface), which the runtime wraps as an IProperties
            // reference. No setter is declared, so callers can read the object and call into it,
            // but cannot swap it out through this interface. It is reachable only through an
            // IPhoneCmd reference.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Methode I_IPhoneCmd_Complete
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Complete(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int hCall, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumCompleteModes.COMPLETE_UNKNOWN)] CALBEREL.Atlas.Telephony.enumCompleteModes Mode, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd_Dial
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Dial(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int hCall, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Number, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd_Drop
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Drop([System.Runtime.InteropServices.InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode I_IPhoneCmd_GetFeature
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.GetFeature(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatures.FEATURE_SPEAKER)] CALBEREL.Atlas.Telephony.enumFeatures Feature, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_UNKNOWN)] out CALBEREL.Atlas.Telephony.enumFeatureStates pState, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// Methode I_IPhoneCmd_LineConfigDlg
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.LineConfigDlg(
                    [System.Runtime.InteropServices.InAttribute()] int hwndParent, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd_LinePickup
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.LinePickup(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft I_IPhoneCmd_Lines
        ///</summary>
        extern CALBEREL.Atlas.Telephony.ILines CALBEREL.Atlas.Telephony.IPhoneCmd.Lines {
            // Read-only accessor for IPhoneCmd.Lines. The result arrives as a COM interface
            // pointer wrapped as ILines and takes no arguments, unlike the public
            // get_InstalledLines, which takes an Options VARIANT. Any Options-driven choice of
            // lines therefore has to go through that public member, not through this property.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Methode I_IPhoneCmd_LineSendInfo
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.LineSendInfo(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Target, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Info = "");
        
        /// <summary>
        /// Methode I_IPhoneCmd_PressMenuKey
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.PressMenuKey([System.Runtime.InteropServices.InAttribute()] int LineID = 0, [System.Runtime.InteropServices.InAttribute()] CALBEREL.Atlas.Telephony.enumMenuKeys Key = CALBEREL.Atlas.Telephony.enumMenuKeys.MENUKEY_OK);
        
        /// <summary>
        /// Methode I_IPhoneCmd_PressRawKey
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.PressRawKey([System.Runtime.InteropServices.InAttribute()] int LineID = 0, [System.Runtime.InteropServices.InAttribute()] short rawKey = 0, [System.Runtime.InteropServices.InAttribute()] bool ackReq = false);
        
        /// <summary>
        /// Methode I_IPhoneCmd_Pickup
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Pickup([System.Runtime.InteropServices.InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode I_IPhoneCmd_RecentCalls
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.RecentCalls(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// Methode I_IPhoneCmd_SetFeature
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.SetFeature(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatures.FEATURE_SPEAKER)] CALBEREL.Atlas.Telephony.enumFeatures Feature, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_UNKNOWN)] CALBEREL.Atlas.Telephony.enumFeatureStates newState, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Data);
        
        /// <summary>
        /// Methode I_IPhoneCmd_Start
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Start([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd_Stop
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Stop();
        
        /// <summary>
        /// Methode I_IPhoneCmd_Transfer
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd.Transfer(
                    [System.Runtime.InteropServices.InAttribute()] int hCall, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Target, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumTransferModes.TRANSFER_DEFAULT)] CALBEREL.Atlas.Telephony.enumTransferModes Mode, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft I_IPhoneCmd2_this
        ///</summary>
        extern string CALBEREL.Atlas.Telephony.IPhoneCmd2.this[
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(enumClasses.CLASS_PROPERTY)] enumClasses Class, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options] {
            // Getter of the IPhoneCmd2 indexer, with the same signature as the IPhoneCmd one:
            // Class defaults to CLASS_PROPERTY, Options is a VARIANT, and the result is a BSTR
            // converted to a managed string. A caller holding an IPhoneCmd2 reference reaches the
            // COM object through this member, not the IPhoneCmd one, so a change to one
            // declaration's marshalling has to be matched in the other to keep the two interfaces
            // consistent.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            get;
            // Setter of the IPhoneCmd2 indexer. As with the IPhoneCmd version, the new string is
            // passed in-only as a BSTR along with the Class and Options index arguments. The
            // parameter-level InAttribute and MarshalAs on the implicit value apply only to that
            // assigned string, not to the index arguments, which carry their own attributes in the
            // indexer declaration.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
            set;
        }
        
        /// <summary>
        /// Eigenschaft I_IPhoneCmd2_Properties
        ///</summary>
        extern CALBEREL.Atlas.Telephony.IProperties CALBEREL.Atlas.Telephony.IPhoneCmd2.Properties {
            // Read-only IPhoneCmd2.Properties accessor, which returns an IProperties wrapper
            // around the COM interface pointer. It mirrors IPhoneCmd.Properties; this file
            // declares the two as separate explicit implementations, and each is reached only
            // through its own interface type.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Methode I_IPhoneCmd2_AgentLogin
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.AgentLogin(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AgentID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AgentPIN, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_AgentLogoff
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.AgentLogoff(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string AgentID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Complete
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Complete(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int hCall, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumCompleteModes.COMPLETE_UNKNOWN)] CALBEREL.Atlas.Telephony.enumCompleteModes Mode, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Dial
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Dial(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int hCall, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Number, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Drop
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Drop([System.Runtime.InteropServices.InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_GetAgentActivity
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.GetAgentActivity(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("0")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pActivity, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out CALBEREL.Atlas.Telephony.IStrings pValidActivities);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_GetAgentGroups
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.GetAgentGroups(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out CALBEREL.Atlas.Telephony.IStrings pGroups, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out CALBEREL.Atlas.Telephony.IStrings pValidGroups);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_GetAgentState
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.GetAgentState(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumAgentStates.AGENTSTATE_UNKNOWN)] out CALBEREL.Atlas.Telephony.enumAgentStates pState, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumAgentStates.AGENTSTATE_UNKNOWN)] out CALBEREL.Atlas.Telephony.enumAgentStates pValidNewStates, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumAgentStates.AGENTSTATE_UNKNOWN)] out CALBEREL.Atlas.Telephony.enumAgentStates pValidNextStates);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_GetFeature
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.GetFeature(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatures.FEATURE_SPEAKER)] CALBEREL.Atlas.Telephony.enumFeatures Feature, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_UNKNOWN)] out CALBEREL.Atlas.Telephony.enumFeatureStates pState, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_LineConfigDlg
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.LineConfigDlg(
                    [System.Runtime.InteropServices.InAttribute()] int hwndParent, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_LinePickup
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.LinePickup(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Eigenschaft I_IPhoneCmd2_Lines
        ///</summary>
        extern CALBEREL.Atlas.Telephony.ILines CALBEREL.Atlas.Telephony.IPhoneCmd2.Lines {
            // Read-only IPhoneCmd2.Lines accessor, which returns the COM object's line collection
            // as an ILines wrapper with no arguments. It pairs with the IPhoneCmd.Lines accessor,
            // and like it, it is reached only by casting the instance to IPhoneCmd2.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
        }
        
        /// <summary>
        /// Methode I_IPhoneCmd2_LineSendInfo
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.LineSendInfo(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Target, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Info = "");
        
        /// <summary>
        /// Methode I_IPhoneCmd2_PressMenuKey
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.PressMenuKey([System.Runtime.InteropServices.InAttribute()] int LineID = 0, [System.Runtime.InteropServices.InAttribute()] CALBEREL.Atlas.Telephony.enumMenuKeys Key = CALBEREL.Atlas.Telephony.enumMenuKeys.MENUKEY_OK);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_PressRawKey
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.PressRawKey([System.Runtime.InteropServices.InAttribute()] int LineID = 0, [System.Runtime.InteropServices.InAttribute()] short rawKey = 0, [System.Runtime.InteropServices.InAttribute()] bool ackReq = false);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Pickup
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Pickup([System.Runtime.InteropServices.InAttribute()] int hCall = 0);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_RecentCalls
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.RecentCalls(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options, 
                    [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object pData);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_SetAgentActivity
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.SetAgentActivity(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string newActivity, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_SetAgentGroups
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.SetAgentGroups(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute("")] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string newGroups, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_SetAgentState
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.SetAgentState(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumAgentStates.AGENTSTATE_UNKNOWN)] CALBEREL.Atlas.Telephony.enumAgentStates newState, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_SetFeature
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.SetFeature(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(0)] int LineID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatures.FEATURE_SPEAKER)] CALBEREL.Atlas.Telephony.enumFeatures Feature, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumFeatureStates.FEATURESTATE_UNKNOWN)] CALBEREL.Atlas.Telephony.enumFeatureStates newState, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Data);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Start
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Start([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Stop
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Stop();
        
        /// <summary>
        /// Methode I_IPhoneCmd2_Transfer
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void CALBEREL.Atlas.Telephony.IPhoneCmd2.Transfer(
                    [System.Runtime.InteropServices.InAttribute()] int hCall, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Target, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.DefaultParameterValueAttribute(CALBEREL.Atlas.Telephony.enumTransferModes.TRANSFER_DEFAULT)] CALBEREL.Atlas.Telephony.enumTransferModes Mode, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode HiPathStartTDS
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void HiPathStartTDS();
        
        /// <summary>
        /// Methode StartDataPath
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StartDataPath(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Object, 
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pIOCrossRefID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode StopDataPath
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void StopDataPath(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string IOCrossRefID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode SendData
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void SendData(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string IOCrossRefID, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Data, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode IsValidAddress
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern bool IsValidAddress(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Address, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
        
        /// <summary>
        /// Methode FilterValidAddresses
        ///</summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        public virtual extern void FilterValidAddresses(
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object arrAddresses, 
                    [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] out object parrFilteredAddresses, 
                    [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.OptionalAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object Options);
    }
}
