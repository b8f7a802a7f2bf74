/*
 * Declares a managed view of a COM interface, so .NET code can call an unmanaged object through
 * the runtime's interop layer. No member has a body. InternalCall with the Runtime code type makes
 * the runtime forward each call to the COM object, marshaling strings as BSTRs, object values as
 * VARIANTs and pPhoneCmd as an IUnknown pointer. Because the interface is dual, calls can go early
 * bound through vtable slots in declaration order, or late bound through IDispatch using each
 * member's DispId. Several members take strings by ref or out, so the object can replace the
 * caller's value.
 */
namespace CALBEREL.Atlas.Telephony
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The Guid must equal the COM interface id. Casting a COM object to this type queries for that
    /// id, and the cast throws InvalidCastException when the object lacks it. FDual plus
    /// FDispatchable let callers use it both through the vtable and through IDispatch.
    /// </summary>
    [ComImport, Guid("7c759fa1-f66c-406b-a9e9-ce5c5236e44e"), TypeLibType((TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable))]
    public interface ICnoService3 : ICnoService2
    {
        /// <summary>
        /// A property's get and set share one DispId, because IDispatch tells them apart by
        /// property-get and property-put invocation flags, not by id. The set accessor is written
        /// first. Accessors become methods in the order written, and that order fixes the vtable
        /// slots, so reordering them would send early-bound calls to the wrong slot.
        /// </summary>
        [DispId(1)]
        string HomeNumber { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(1)] get; }

        /// <summary>
        /// The value crosses as a VARIANT, so the getter returns whatever boxed value or array the
        /// object stored. Callers must test or cast its runtime type before use.
        /// </summary>
        [DispId(2)]
        object TieLineCodes { [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] set; [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(2)] get; }

        /// <summary>
        /// This is an indexed property keyed by a COM object passed as IUnknown, written
        /// service[cmd] in C#. IndexerName gives the generated get/set methods that name instead of
        /// Item. Both accessors share DispId 3, with the key passed before the value on set.
        /// </summary>
        [IndexerName("DefaultPickupGroupID"), DispId(3)]
        string this[[In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd] { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(3)] get; }

        /// <summary>
        /// The enum crosses as its underlying integer, so values the object returns need not match
        /// a named member of enumCnoFlags.
        /// </summary>
        [DispId(4)]
        enumCnoFlags Flags { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)] get; }

        /// <summary>
        /// A short is 16 bits, so only values from -32768 to 32767 can be set or read here.
        /// </summary>
        [DispId(5)]
        short InternalCnoLength { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(5)] get; }

        /// <summary>
        /// ExternalDialPrefix takes an index, which a named interface property cannot express in
        /// C#, so it is exposed as a SpecialName get_/set_ method pair sharing DispId 6. Because
        /// idx defaults to 0, get_ExternalDialPrefix() reads the same entry as
        /// get_ExternalDialPrefix(0).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(6)] [return: MarshalAs(UnmanagedType.BStr)]
        string get_ExternalDialPrefix([In] int idx = 0);
        /// <summary>
        /// The index precedes the value, following the COM rule that the new value is the last
        /// argument of a property put. Optional with DefaultParameterValue(0) records the same
        /// default in metadata as the getter's "= 0".
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6), SpecialName]
        void set_ExternalDialPrefix([In, Optional, DefaultParameterValue(0)] int idx, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [DispId(7)]
        string InternationalDialPrefix { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(7)] get; }

        [DispId(8)]
        string LongDistanceDialPrefix { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(8)] get; }

        [DispId(9)]
        string CountryCode { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(9)] get; }

        [DispId(10)]
        string AreaCode { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(10)] get; }

        [DispId(11)]
        short ShortDistanceCnoLengthMin { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(11)] get; }

        /// <summary>
        /// Each bool crosses as a VARIANT_BOOL, the default for COM interface methods. The returned
        /// BSTR is copied into a managed string and then freed by the runtime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)] [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(13)] [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsExternal([In, MarshalAs(UnmanagedType.BStr)] string cno);
        /// <summary>
        /// cno is in/out: its current value is sent, and after return the variable holds whatever
        /// string the object wrote back. A literal cannot be passed; the caller needs an assignable
        /// variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(15)]
        void StripExtDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
        /// <summary>
        /// chrAllowed and bBreakIfNotAllowed go in by value, while cno is sent and then overwritten
        /// with the object's result, as in the other Strip methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x10)]
        void StripNumber([In, MarshalAs(UnmanagedType.BStr)] string chrAllowed, [In] bool bBreakIfNotAllowed, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x11)]
        void StripDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
        [DispId(0x12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool IsTie([In, MarshalAs(UnmanagedType.BStr)] string cno);
        /// <summary>
        /// Besides the returned string, the object fills two out BSTRs. If the call returns a
        /// failure HRESULT, the runtime throws instead of returning, and the out variables must not
        /// be read.
        /// </summary>
        [DispId(0x13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToDialable([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bPrivate, [MarshalAs(UnmanagedType.BStr)] out string extDialPrefix, [MarshalAs(UnmanagedType.BStr)] out string natCno);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(20)] [return: MarshalAs(UnmanagedType.BStr)]
        string DialableToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno);
        /// <summary>
        /// hwndParent is a window handle carried as a 32-bit int. Options is an optional VARIANT.
        /// When a C# caller omits it, Type.Missing is passed, so the object sees the argument as
        /// not supplied.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x15)]
        void CnoDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x16)] [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno);
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AutoStripExtDialPrefix([In] bool bInCall, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
        /// <summary>
        /// Only a getter is declared, so assigning ReadOnlyMask from managed code does not compile.
        /// Its value crosses as the enum's underlying integer.
        /// </summary>
        [DispId(0x18)]
        enumCnoProperties ReadOnlyMask { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x18)] get; }

        [DispId(0x19)]
        string RegKey { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x19)] get; }

        [DispId(0x1A)]
        string SpecialData1 { [param: In, MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1a)] set; [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1a)] get; }

        [DispId(0x1B)]
        int SpecialData2 { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1b)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1b)] get; }

        [DispId(0x1C)]
        int ProviderPermanentID { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1c)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1c)] get; }

        /// <summary>
        /// As with the other Options parameters, leaving this out passes Type.Missing rather than
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1d)]
        void ResetData([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Both line strings are in/out. Each is sent with its current value and replaced by what
        /// the object returns. The two bools and the handle go in by value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(30)]
        void SetupTapiDlg([In] int hwndParent, [In] bool bReadOnly, [In] bool bFindTapiLine, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x1f)]
        bool HasValidData();
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AutoConfigStripExtDialPrefix([In, MarshalAs(UnmanagedType.BStr)] string cnoPartner, [In, MarshalAs(UnmanagedType.BStr)] string cnoDialed);
        /// <summary>
        /// pPhoneCmd is marshaled as IUnknown, as in the DefaultPickupGroupID indexer, so any
        /// COM-visible object reference can be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x21)]
        void SetupDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [In] bool bReadOnly, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// StringStream is a property keyed by an optional VARIANT, exposed as a SpecialName
        /// get_/set_ pair sharing DispId 0x22, in the same pattern as ExternalDialPrefix.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x22)] [return: MarshalAs(UnmanagedType.BStr)]
        string get_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
        /// <summary>
        /// Options comes before pVal because the new value of a property put must be the last
        /// argument.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), SpecialName, DispId(0x22)]
        void set_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
        [DispId(0x23)]
        int ModifyTime { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x23)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x23)] get; }

        [DispId(0x24)]
        bool DisableRegistryStorage { [param: In] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x24)] set; [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x24)] get; }

        /// <summary>
        /// These four members, DispIds 0x25 to 40, carry their values as VARIANTs. Reads therefore
        /// return untyped objects whose runtime type depends on what the COM object stored.
        /// </summary>
        [DispId(0x25)]
        object RegExpIntToExt { [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x25)] set; [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x25)] get; }

        [DispId(0x26)]
        object RegExpExtToInt { [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x26)] set; [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x26)] get; }

        [DispId(0x27)]
        object RegExpPhoneToDisplay { [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x27)] set; [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(0x27)] get; }

        [DispId(40)]
        object RegExpDisplayToDialable { [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(40)] set; [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(40)] get; }
    }
}
