/*
 * Declares, for COM interop, a dual interface (vtable and IDispatch) that extends ICnoService3
 * with members for handling call numbers: dial prefixes, country and area codes, conversions
 * between phone, display, dialable and hash-code forms, dialogs and stored settings. No managed
 * code runs here. Each call goes to the COM object behind the interface, with strings marshaled as
 * BSTRs and object parameters as VARIANTs. Late-bound callers find members by DispId. Vtable
 * callers rely on declaration order, so members must not be reordered, inserted or removed.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// The Guid is the interface ID that QueryInterface uses, so it must equal the COM type's IID.
    /// </summary>
    [ComImport]
    [Guid("CFC68FE0-B249-4837-9474-A1ABE24B1CA7")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ICnoService4 : ICnoService3
    {
        [DispId(1)]
        string HomeNumber { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(2)]
        object TieLineCodes { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// IndexerName exposes the indexer under the COM name, so callers write service[phoneCmd].
        /// The key object is passed as IUnknown and the value as a BSTR.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("DefaultPickupGroupID")]
        [DispId(3)]
        string this[[In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd] { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }  //C# does not support indexed properties with named parameters!
        [DispId(4)]
        enumCnoFlags Flags { get; [param: In] set; }
        [DispId(5)]
        short InternalCnoLength { get; [param: In] set; }
        /// <summary>
        /// The get_/set_ pair shares DispId 6 and so forms one property taking an index. idx
        /// defaults to 0, so callers that omit it reach the first prefix.
        /// </summary>
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ExternalDialPrefix([In] int idx = 0);
        /// <summary>
        /// The index comes first and the new value last, following the COM property-put convention
        /// in which the value is the final argument.
        /// </summary>
        [DispId(6)]
        void set_ExternalDialPrefix([In, Optional, DefaultParameterValue(0)] int idx, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [DispId(7)]
        string InternationalDialPrefix { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(8)]
        string LongDistanceDialPrefix { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(9)]
        string CountryCode { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(10)]
        string AreaCode { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(11)]
        short ShortDistanceCnoLengthMin { get; [param: In] set; }
        [DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
        [DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
        [DispId(14)]
        bool IsExternal([In, MarshalAs(UnmanagedType.BStr)] string cno);
        /// <summary>
        /// With In and Out on a ref BSTR, the current text is sent in and whatever string the COM
        /// side returns replaces the caller's variable after the call.
        /// </summary>
        [DispId(15)]
        void StripExtDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);				//in/out parameter 
        /// <summary>
        /// chrAllowed and bBreakIfNotAllowed are passed through unchanged, and the result comes
        /// back in cno, like the other strip methods.
        /// </summary>
        [DispId(16)]
        void StripNumber([In, MarshalAs(UnmanagedType.BStr)] string chrAllowed, [In] bool bBreakIfNotAllowed, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);  //in/out parameter 
        [DispId(17)]
        void StripDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);					//in/out parameter 
        [DispId(18)]
        bool IsTie([In, MarshalAs(UnmanagedType.BStr)] string cno);
        /// <summary>
        /// The return value and the two out BSTRs are all filled by the COM side. Because the out
        /// parameters are not marked In, nothing from the caller's variables is sent in.
        /// </summary>
        [DispId(19)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToDialable([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bPrivate, [MarshalAs(UnmanagedType.BStr)] out string extDialPrefix, [MarshalAs(UnmanagedType.BStr)] out string natCno);
        [DispId(20)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DialableToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno);
        /// <summary>
        /// When Options is omitted, C# passes Type.Missing, which reaches COM as a missing-argument
        /// VARIANT rather than null.
        /// </summary>
        [DispId(21)]
        void CnoDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno);
        [DispId(23)]
        void AutoStripExtDialPrefix([In] bool bInCall, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);				//in/out parameter
        /// <summary>
        /// This property has only a getter, so the mask cannot be set through this interface.
        /// </summary>
        [DispId(24)]
        enumCnoProperties ReadOnlyMask { get; }
        [DispId(25)]
        string RegKey { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(26)]
        string SpecialData1 { [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
        [DispId(27)]
        int SpecialData2 { get; [param: In] set; }
        [DispId(28)]
        int ProviderPermanentID { get; [param: In] set; }
        [DispId(29)]
        void ResetData([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Line address and name travel both ways: their values on entry go to the dialog, and the
        /// returned strings overwrite them.
        /// </summary>
        [DispId(30)]
        void SetupTapiDlg([In] int hwndParent, [In] bool bReadOnly, [In] bool bFindTapiLine, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);  //in/out parameter 
        [DispId(31)]
        bool HasValidData();
        [DispId(32)]
        void AutoConfigStripExtDialPrefix([In, MarshalAs(UnmanagedType.BStr)] string cnoPartner, [In, MarshalAs(UnmanagedType.BStr)] string cnoDialed);
        [DispId(33)]
        void SetupDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [In] bool bReadOnly, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);  //in/out parameter 
        /// <summary>
        /// Like ExternalDialPrefix, StringStream is one parameterized property (DispId 34) keyed by
        /// the optional Options VARIANT. The setter takes the value last.
        /// </summary>
        [DispId(34)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [DispId(34)]
        void set_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [DispId(35)]
        int ModifyTime { get; [param: In] set; }
        [DispId(36)]
        bool DisableRegistryStorage { get; [param: In] set; }
        /// <summary>
        /// Each RegExp property carries its value as a VARIANT, so its actual type is fixed only by
        /// the COM object.
        /// </summary>
        [DispId(37)]
        object RegExpIntToExt { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(38)]
        object RegExpExtToInt { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(39)]
        object RegExpPhoneToDisplay { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        [DispId(40)]
        object RegExpDisplayToDialable { [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] set; }
        /// <summary>
        /// The output format is given explicitly here. DefaultPhoneToDisplayFmt is a separate
        /// stored setting of the same enum type.
        /// </summary>
        [DispId(41)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall, [In] enumCallNumberFormat outFmt);
        [DispId(42)]
        enumCallNumberFormat DefaultPhoneToDisplayFmt { get; [param: In] set; }
        [DispId(43)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] enumCallNumberFormat outFmt);
        /// <summary>
        /// DisableRegCfg and DisableRegistryStorage above are distinct properties with different
        /// DispIds (44 and 36), so setting one does not set the other through this interface.
        /// </summary>
        [DispId(44)]
        bool DisableRegCfg { get; [param: In] set; }
    }
}
