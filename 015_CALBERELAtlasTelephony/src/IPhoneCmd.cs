/*
 * Declares a dual COM interface that can be reached both through its vtable and by DispId. Most
 * members take a LineID or hCall integer that defaults to 0, and often an optional VARIANT of
 * options. They return enum values, BSTR strings, VARIANTs, or the IProperties, IStrings and
 * ILines interfaces. The StringStream indexer and the CallInfo method pair each use one DispId for
 * both get and set, as a COM property does. No member sets PreserveSig, so a failing HRESULT
 * becomes an exception, and each non-void return is the method's retval.
 */
#pragma warning disable 1591

using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// No InterfaceType is named, so this defaults to dual. Vtable slots still follow declaration
    /// order, so members must stay in this sequence, and DispIds must keep matching the object's
    /// type information.
    /// </summary>
    [Guid("CC5366ED-CA62-11D3-AD69-0000E86AC553")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPhoneCmd
    {
        /// <summary>
        /// If Options is left out, C# passes Type.Missing, which reaches the object as a VARIANT
        /// meaning the argument was not supplied.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Start([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Stop();

        /// <summary>
        /// The getter marshals an interface pointer returned by the object as IProperties.
        /// </summary>
        [DispId(3)]
        IProperties Properties
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [DispId(3)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// IndexerName turns this C# indexer's accessors into get_StringStream and
        /// set_StringStream, both under DispId 4. Class defaults to CLASS_PROPERTY when omitted,
        /// and the string crosses in both directions as a BSTR.
        /// </summary>
        [IndexerName("StringStream")]
        [DispId(4)]
        string this[[In, Optional, DefaultParameterValue(enumClasses.CLASS_PROPERTY)] enumClasses Class, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options] { [DispId(4)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)] get; [DispId(4)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] [param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Class defaults to CLASS_LINE here but to CLASS_PROPERTY in the StringStream indexer, so
        /// omitting Class selects different values in these two members.
        /// </summary>
        [DispId(5)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IStrings get_Names([In] enumClasses Class = enumClasses.CLASS_LINE)/* dispid = 0x5 */ ;

        /// <summary>
        /// hwndParent is declared as a 32-bit int, so a window handle held as an IntPtr has to be
        /// converted with ToInt32 before the call.
        /// </summary>
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void LineConfigDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// With both defaults, PressMenuKey() with no arguments sends MENUKEY_OK for LineID 0.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void PressMenuKey([In] int LineID = 0, [In] enumMenuKeys Key = enumMenuKeys.MENUKEY_OK)/* dispid = 0x7 */ ;

        /// <summary>
        /// rawKey is a 16-bit short, and ackReq defaults to false, so PressRawKey() sends raw key 0
        /// on LineID 0 without asking for an acknowledgement.
        /// </summary>
        [DispId(8)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void PressRawKey([In] int LineID = 0, [In]short rawKey = 0, [In]bool ackReq = false);

        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_Display([In] int LineID = 0)/* dispid = 0x9 */ ;

        /// <summary>
        /// DefaultParameterValue has the same effect as C# defaults: omitted LineID and hCall
        /// become 0, and an omitted Number becomes an empty BSTR.
        /// </summary>
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Dial([Optional, DefaultParameterValue(0), In] int LineID, [Optional, DefaultParameterValue(0), In] int hCall, [Optional, DefaultParameterValue(""), In, MarshalAs(UnmanagedType.BStr)] string Number, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Options);

        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Pickup([In] int hCall = 0)/* dispid = 0xB */ ;

        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Drop([In] int hCall = 0)/* dispid = 0xC */ ;

        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Complete([Optional, DefaultParameterValue(0), In] int hCall, [Optional, DefaultParameterValue(enumCompleteModes.COMPLETE_UNKNOWN), In] enumCompleteModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// C# requires variables for both out arguments even though they are marked Optional. The
        /// call yields the feature state and an extra VARIANT together.
        /// </summary>
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetFeature([Optional, DefaultParameterValue(0), In] int LineID, [Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER), In] enumFeatures Feature, [Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN), Out] out enumFeatureStates pState, [MarshalAs(UnmanagedType.Struct), Optional, Out] out object pData);

        /// <summary>
        /// SetFeature uses the same defaults as GetFeature (LineID 0, FEATURE_SPEAKER,
        /// FEATURESTATE_UNKNOWN), and Data is the VARIANT counterpart of GetFeature's pData.
        /// </summary>
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetFeature([Optional, DefaultParameterValue(0), In] int LineID, [Optional, DefaultParameterValue(enumFeatures.FEATURE_SPEAKER), In] enumFeatures Feature, [Optional, DefaultParameterValue(enumFeatureStates.FEATURESTATE_UNKNOWN), In] enumFeatureStates newState, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Data);

        /// <summary>
        /// get_CallState and get_CallStateHistory (DispId 0x15) both return enumCallStates for an
        /// hCall. Likewise, get_CallFlags and get_CallFlagsHistory both return enumCallStateFlags,
        /// and hCall 0 is passed whenever none is given.
        /// </summary>
        [DispId(0x10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumCallStates get_CallState([In] int hCall = 0)/* dispid = 0x10 */ ;

        [DispId(0x11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumLineStates get_LineState([In] int LineID = 0)/* dispid = 0x11 */ ;

        [DispId(0x12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumPhoneStates get_PhoneState([In] int LineID = 0)/* dispid = 0x12 */ ;

        /// <summary>
        /// Type defaults to CN_PARTNER, and the BSTR result is converted to a managed string.
        /// </summary>
        [DispId(0x13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_CallNumber([In] int hCall = 0, [In] enumCallNumbers Type = enumCallNumbers.CN_PARTNER)/* dispid = 0x13 */ ;

        /// <summary>
        /// hCall has no default here and must always be passed. Target is an untyped VARIANT, and
        /// Mode defaults to TRANSFER_DEFAULT, the same enum that get_TransferModes returns for an
        /// hCall.
        /// </summary>
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Transfer([In] int hCall, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Target, [Optional, DefaultParameterValue(enumTransferModes.TRANSFER_DEFAULT), In] enumTransferModes Mode, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [DispId(0x15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumCallStates get_CallStateHistory([In] int hCall = 0)/* dispid = 0x15 */ ;

        /// <summary>
        /// Value is a raw int and EnumName a plain string rather than a typed enum, so any enum
        /// value used by these interfaces can be passed after a cast to int.
        /// </summary>
        [DispId(0x16)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_EnumString([In] int Value, [In, MarshalAs(UnmanagedType.BStr)] string EnumName)/* dispid = 0x16 */ ;

        [DispId(0x17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumCallStateFlags get_CallFlags([In] int hCall = 0)/* dispid = 0x17 */ ;

        [DispId(0x18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumCallStateFlags get_CallFlagsHistory([In] int hCall = 0)/* dispid = 0x18 */ ;

        /// <summary>
        /// The result is a plain VARIANT, so its runtime type has to be checked before use.
        /// </summary>
        [DispId(0x19)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_Calls([In] int LineID = 0)/* dispid = 0x19 */ ;

        [DispId(0x1a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        enumTransferModes get_TransferModes([In] int hCall = 0)/* dispid = 0x1a */ ;

        /// <summary>
        /// The returned int has the same type as the LineID parameters that the other members
        /// accept.
        /// </summary>
        [DispId(0x1b)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        int get_LineID([In] int hCall = 0)/* dispid = 0x1b */ ;

        /// <summary>
        /// Returns the ILines collection, which can be indexed by int or walked with foreach.
        /// </summary>
        [DispId(0x1c)]
        ILines Lines
        {
            [DispId(0x1c)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        [DispId(0x1d)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void LinePickup([Optional, DefaultParameterValue(0), In] int LineID, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// get_CallInfo and set_CallInfo share DispId 30 as the getter and setter of one COM
        /// property, and both default Type to CALLINFO_CALLDATA. The setter takes the value last,
        /// as pVal, which has no default and must be supplied.
        /// </summary>
        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_CallInfo([In] int hCall = 0, [In] enumCallInfo Type = enumCallInfo.CALLINFO_CALLDATA)/* dispid = 0x1e */;

        [DispId(30)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void set_CallInfo([Optional, DefaultParameterValue(0), In] int hCall, [Optional, DefaultParameterValue(enumCallInfo.CALLINFO_CALLDATA), In] enumCallInfo Type, [In, MarshalAs(UnmanagedType.Struct)] object pVal);

        /// <summary>
        /// Info comes last and defaults to an empty BSTR, and the Target before it is an optional
        /// VARIANT.
        /// </summary>
        [DispId(0x1f)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void LineSendInfo([Optional, DefaultParameterValue(0), In] int LineID, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Target, [In, MarshalAs(UnmanagedType.BStr)] string Info = "");

        /// <summary>
        /// The result comes back only through the out pData VARIANT, which C# still requires the
        /// caller to supply a variable for.
        /// </summary>
        [DispId(0x20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RecentCalls([Optional, DefaultParameterValue(0), In] int LineID, [Optional, In, MarshalAs(UnmanagedType.Struct)] object Options, [MarshalAs(UnmanagedType.Struct), Optional, Out] out object pData);
    }

}
