/*
 * Declares the managed view of a dual COM interface, identified by its GUID, that extends
 * ICnoService6; every member is marked InternalCall with Runtime code type, so no managed body
 * exists and each call goes straight through COM interop to the native object behind the
 * reference. Strings cross as BSTRs, object parameters and results as VARIANTs, and pPhoneCmd
 * arguments as IUnknown pointers. Declaration order fixes the vtable slot each member uses, and
 * the DispIds run 1 through 64 in that same order for late-bound IDispatch callers, so members
 * must not be reordered, removed or inserted between existing ones.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// ComImport means instances are never created in managed code; casting a COM object to this
    /// type makes the runtime call QueryInterface with the GUID below. The TypeLibType flags record
    /// the interface as dual and dispatchable, so the same members can be reached through the
    /// vtable or by DispId.
    /// </summary>
    [
        ComImport, 
        Guid("7B34E8A7-0309-4FFC-92CE-A7735A920589"), 
        TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)
    ]
    public interface ICnoService7 : ICnoService6
    {
        /// <summary>
        /// The property and both of its accessors carry DispId 1; IDispatch tells the read from the
        /// write by the property-get or property-put call kind, not by a separate id.
        /// </summary>
        [DispId(1)]
        string HomeNumber
        {
            // The native getter returns a BSTR, which the marshaler copies into a managed string
            // and then frees.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            // The value is passed In only: the marshaler builds a temporary BSTR for the call and
            // frees it afterwards, so nothing the native side does to it reaches the caller.
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// MarshalAs Struct maps object to a VARIANT, so the getter can hand back any
        /// VARIANT-compatible value; a SAFEARRAY, for example, arrives as a managed array. Check
        /// the runtime type before casting.
        /// </summary>
        [DispId(2)]
        object TieLineCodes
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// C# can declare a property that takes a parameter only as an indexer, so this one is
        /// written as this[...] and IndexerName gives it the compiled name DefaultPickupGroupID. C#
        /// callers write obj[cmd], and the cmd object is passed to native code as an IUnknown
        /// pointer.
        /// </summary>
        [IndexerName("DefaultPickupGroupID"), DispId(3)]
        string this[[In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd]
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// The enum crosses the boundary as its underlying integer, so any integer value, including
        /// combinations not named in the enum, is passed through unchanged.
        /// </summary>
        [DispId(4)]
        enumCnoFlags Flags
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
            [param: In]
            set;
        }
        /// <summary>
        /// A 16-bit short, so only values from -32768 to 32767 can be written.
        /// </summary>
        [DispId(5)]
        short InternalCnoLength
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)]
            [param: In]
            set;
        }
        /// <summary>
        /// ExternalDialPrefix is an indexed property that is not the default member, which C#
        /// cannot declare directly, so it is exposed as a SpecialName get_/set_ pair sharing DispId
        /// 6. The default of 0 lets a C# caller write get_ExternalDialPrefix() to read index 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ExternalDialPrefix([In] int idx = 0);
        /// <summary>
        /// The index comes first and the new value last, following the COM property-put layout.
        /// Optional with DefaultParameterValue(0) stands in for "= 0", which C# does not allow
        /// before a required parameter; to leave idx at 0, call with a named argument such as
        /// set_ExternalDialPrefix(pVal: s).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(6)]
        void set_ExternalDialPrefix([In, Optional, DefaultParameterValue(0)] int idx, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [DispId(7)]
        string InternationalDialPrefix
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(8)]
        string LongDistanceDialPrefix
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(9)]
        string CountryCode
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(10)]
        string AreaCode
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(11)]
        short ShortDistanceCnoLengthMin
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)]
            [param: In]
            set;
        }
        /// <summary>
        /// The number goes in as an In BSTR and the result comes back as a new string, so the
        /// caller's inCno is left unchanged. In COM interop the bool defaults to a VARIANT_BOOL,
        /// which holds -1 for true and 0 for false.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
        /// <summary>
        /// Same parameter shape as PhoneToHashCode: an In BSTR, a bool flag and a new BSTR as the
        /// result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
        /// <summary>
        /// The bool result is also marshaled as a VARIANT_BOOL, and any nonzero value reads as true
        /// in C#.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(14)]
        bool IsExternal([In, MarshalAs(UnmanagedType.BStr)] string cno);
        /// <summary>
        /// ref with In and Out sends the current string and, after the call, replaces the caller's
        /// variable with the BSTR the native side leaves there. Pass a variable that holds the
        /// number and read the result from that same variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        void StripExtDialPrefix([In, MarshalAs(UnmanagedType.BStr), Out] ref string cno);
        /// <summary>
        /// The string that is rewritten comes last and is also in/out; chrAllowed and
        /// bBreakIfNotAllowed are In only, and their values are the only control this signature
        /// gives over the result.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        void StripNumber([In, MarshalAs(UnmanagedType.BStr)] string chrAllowed, [In] bool bBreakIfNotAllowed, [In, MarshalAs(UnmanagedType.BStr), Out] ref string cno);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x11)]
        void StripDialPrefix([In, MarshalAs(UnmanagedType.BStr), Out] ref string cno);
        /// <summary>
        /// Takes the number In only and returns a VARIANT_BOOL, like IsExternal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x12)]
        bool IsTie([In, MarshalAs(UnmanagedType.BStr)] string cno);
        /// <summary>
        /// The return value and the two out strings are separate results. extDialPrefix and natCno
        /// are Out only: whatever the caller's variables hold before the call is never sent, and
        /// both are written by the marshaler from what the native side returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToDialable([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bPrivate, [MarshalAs(UnmanagedType.BStr), Out] out string extDialPrefix, [MarshalAs(UnmanagedType.BStr), Out] out string natCno);
        /// <summary>
        /// Takes a single In BSTR, with no flag or options, and returns a new string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DialableToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno);
        /// <summary>
        /// The parent window is passed as a 32-bit int. Options is an optional VARIANT, so a C#
        /// caller may leave it out entirely.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x15)]
        void CnoDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Takes one In BSTR and returns a new string, the same shape as DialableToDisplay.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x16)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno);
        /// <summary>
        /// Parameter order is reversed from the ref methods above: the bool comes first and the
        /// in/out number last.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x17)]
        void AutoStripExtDialPrefix([In] bool bInCall, [In, MarshalAs(UnmanagedType.BStr), Out] ref string cno);
        /// <summary>
        /// Only a getter is declared, so C# code cannot assign this property through this
        /// interface.
        /// </summary>
        [DispId(0x18)]
        enumCnoProperties ReadOnlyMask
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x18)]
            get;
        }
        /// <summary>
        /// A read/write BSTR property; both accessors share DispId 25.
        /// </summary>
        [DispId(0x19)]
        string RegKey
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// Another read/write BSTR property, followed below by an int property with the same name
        /// pattern.
        /// </summary>
        [DispId(0x1a)]
        string SpecialData1
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1a)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1a)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(0x1b)]
        int SpecialData2
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1b)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1b)]
            [param: In]
            set;
        }
        /// <summary>
        /// A read/write 32-bit int property; both accessors share DispId 28.
        /// </summary>
        [DispId(0x1c)]
        int ProviderPermanentID
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1c)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1c)]
            [param: In]
            set;
        }
        /// <summary>
        /// Options is an optional VARIANT; a call with no arguments passes it as missing.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1d)]
        void ResetData([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// pbstrLineAddress and pbstrLineName are both in/out: callers supply starting values and
        /// get back whatever the native side writes. hwndParent is a 32-bit int, and the two bools
        /// are VARIANT_BOOLs.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(30)]
        void SetupTapiDlg([In] int hwndParent, [In] bool bReadOnly, [In] bool bFindTapiLine, [In, MarshalAs(UnmanagedType.BStr), Out] ref string pbstrLineAddress, [In, MarshalAs(UnmanagedType.BStr), Out] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Takes no arguments and returns a VARIANT_BOOL.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1f)]
        bool HasValidData();
        /// <summary>
        /// Both numbers are In-only BSTRs and nothing is returned, so any effect can only show up
        /// in the native object's state.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x20)]
        void AutoConfigStripExtDialPrefix([In, MarshalAs(UnmanagedType.BStr)] string cnoPartner, [In, MarshalAs(UnmanagedType.BStr)] string cnoDialed);
        /// <summary>
        /// Same in/out line address and name pair as SetupTapiDlg, but it takes a pPhoneCmd passed
        /// as IUnknown first and has no bFindTapiLine flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x21)]
        void SetupDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [In] bool bReadOnly, [In, MarshalAs(UnmanagedType.BStr), Out] ref string pbstrLineAddress, [In, MarshalAs(UnmanagedType.BStr), Out] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// StringStream is another indexed property split into get_/set_ methods sharing DispId 34;
        /// its only index is the optional Options VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Options comes before the value and has no default, so a C# caller must either pass
        /// Type.Missing for it or name the value argument (pVal: s).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x22)]
        void set_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        /// <summary>
        /// A read/write 32-bit int property with both accessors on DispId 35.
        /// </summary>
        [DispId(0x23)]
        int ModifyTime
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x23)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x23)]
            [param: In]
            set;
        }
        /// <summary>
        /// A VARIANT_BOOL property that can be both read and written.
        /// </summary>
        [DispId(0x24)]
        bool DisableRegistryStorage
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x24)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x24)]
            [param: In]
            set;
        }
        /// <summary>
        /// The RegExp... properties from here on are all typed object and marshaled as VARIANTs in
        /// both directions, so what a getter returns depends on what the native side stores; check
        /// the runtime type before casting.
        /// </summary>
        [DispId(0x25)]
        object RegExpIntToExt
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x25)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x25)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        [DispId(0x26)]
        object RegExpExtToInt
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x26)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x26)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        [DispId(0x27)]
        object RegExpPhoneToDisplay
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x27)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x27)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        [DispId(40)]
        object RegExpDisplayToDialable
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(40)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(40)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// Like PhoneToDisplay, but with a third argument that chooses the output format from
        /// enumCallNumberFormat, the same enum type as DefaultPhoneToDisplayFmt.
        /// </summary>
        [DispId(0x29), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall, [In] enumCallNumberFormat outFmt);
        /// <summary>
        /// A read/write property of enumCallNumberFormat, passed as its underlying integer.
        /// </summary>
        [DispId(0x2a)]
        enumCallNumberFormat DefaultPhoneToDisplayFmt
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2a)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2a)]
            [param: In]
            set;
        }
        /// <summary>
        /// Takes one In BSTR and an enumCallNumberFormat, and returns a new string.
        /// </summary>
        [DispId(0x2b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] enumCallNumberFormat outFmt);
        /// <summary>
        /// A read/write VARIANT_BOOL property on DispId 44.
        /// </summary>
        [DispId(0x2c)]
        bool DisableRegCfg
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2c)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2c)]
            [param: In]
            set;
        }
        [DispId(0x2d)]
        object RegExpLineToDisplay
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2d)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2d)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// The same shape as DisplayToDisplayFmt: one In BSTR and a format enum in, a new string
        /// out.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string LineToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] enumCallNumberFormat outFmt);
        [DispId(0x2f)]
        enumCallNumberFormat DefaultLineToDisplayFmt
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2f)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x2f)]
            [param: In]
            set;
        }
        /// <summary>
        /// Returns an enumURINumberFormat and also fills pParts, an Out-only VARIANT; the caller's
        /// starting value of pParts is not sent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x30)]
        enumURINumberFormat SplitURINumber([In, MarshalAs(UnmanagedType.BStr)] string inURI, [MarshalAs(UnmanagedType.Struct), Out] out object pParts);
        /// <summary>
        /// Takes the URI In only and returns the same enum type as SplitURINumber, but without the
        /// parts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x31)]
        enumURINumberFormat IsURINumber([In, MarshalAs(UnmanagedType.BStr)] string inURI);
        /// <summary>
        /// Typed object, so the host is read and written as a VARIANT rather than a BSTR.
        /// </summary>
        [DispId(50)]
        object LocalSipHost
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(50)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(50)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// The parameter types match SplitURINumber's results, an enumURINumberFormat and a
        /// VARIANT, so values from one can be passed straight to the other.
        /// </summary>
        [DispId(0x33), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string JoinURINumber([In] enumURINumberFormat mask, [In, MarshalAs(UnmanagedType.Struct)] object parts);
        [DispId(0x34)]
        object RegExpDisplayToDisplay
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x34)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x34)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        [DispId(0x35)]
        object RegExpDisplayToHashCode
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x35)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x35)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// The number goes in as a BSTR and Options as an optional VARIANT; the result is a new
        /// string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x36)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToSearch([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [DispId(0x37)]
        object RegExpDisplayToSearch
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x37)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x37)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        /// <summary>
        /// A read/write 32-bit int property on DispId 56.
        /// </summary>
        [DispId(0x38)]
        int DataVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x38)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x38)]
            [param: In]
            set;
        }
        [DispId(0x39)]
        int RegExpTraceLevel
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x39)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x39)]
            [param: In]
            set;
        }
        /// <summary>
        /// Two In BSTRs plus an optional Options VARIANT, returning a new string. The parameter
        /// name lineSeperator is spelled as the COM side declares it, and a C# caller must use that
        /// spelling for named arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3a)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetRegExpTrace([In, MarshalAs(UnmanagedType.BStr)] string traceName, [In, MarshalAs(UnmanagedType.BStr)] string lineSeperator, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// RegExpReplaceTable is indexed by a string Name, so it is split into a get_/set_ pair on
        /// DispId 59; the table itself travels as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x3b)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object get_RegExpReplaceTable([In, MarshalAs(UnmanagedType.BStr)] string Name);
        /// <summary>
        /// The name comes first and the value last, the same property-put layout as
        /// set_ExternalDialPrefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x3b)]
        void set_RegExpReplaceTable([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// Takes the Match and Replace strings In only and returns a new BSTR.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(60)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string ValidateRegExp([In, MarshalAs(UnmanagedType.BStr)] string Match, [In, MarshalAs(UnmanagedType.BStr)] string Replace);
        /// <summary>
        /// The number goes in as an In BSTR with an optional Options VARIANT, and the result is a
        /// new string; DialableToPhone below has the same signature.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3d)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToPhone([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3e)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DialableToPhone([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// The property is named Guid and is of type System.Guid. C# still resolves a type
        /// reference to System.Guid inside members, and the value crosses as a 16-byte GUID struct.
        /// </summary>
        [DispId(0x3f)]
        Guid Guid
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3f)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x3f)]
            [param: In]
            set;
        }
        /// <summary>
        /// Takes a BSTR plus an optional Options VARIANT and returns a System.Guid by value, the
        /// same type as the Guid property above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x40)]
        Guid StringStreamToGuid([In, MarshalAs(UnmanagedType.BStr)] string Stream, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
    }
}
