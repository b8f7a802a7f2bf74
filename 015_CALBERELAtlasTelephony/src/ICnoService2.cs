/*
 * Declares the managed view of a dual COM interface that extends ICnoService with dial-prefix,
 * code and number-conversion members. Each member is an InternalCall forwarded by the runtime to
 * the COM object, so no managed implementation exists. Because the interface is dual, calls reach
 * the object through its vtable or, late-bound, through IDispatch by each member's DispId. Strings
 * cross as BSTRs, object-typed values as VARIANTs, and several methods rewrite a ref string
 * argument in place.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
    /// <summary>
    /// Interface for COM interoperability
    /// </summary>
    [ComImport]
    [TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
    [Guid("67D95314-0A69-42E5-B4C3-3E2F53E6C4E0")]
    public interface ICnoService2 : ICnoService
    {
        /// <summary>
        /// For a ComImport interface the declaration order fixes the native vtable slots that
        /// follow those of ICnoService. Inserting or reordering members changes which native method
        /// each early-bound call reaches, while DispIds only govern late-bound calls.
        /// </summary>
        [DispId(1)]
        string HomeNumber { [MethodImpl(MethodImplOptions.InternalCall), DispId(1)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(1)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// Marshalled as a VARIANT (UnmanagedType.Struct), so the value may hold any automation
        /// type, such as an array, and callers must cast it themselves.
        /// </summary>
        [DispId(2)]
        object TieLineCodes { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)][return: MarshalAs(UnmanagedType.Struct)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(2)][param: In, MarshalAs(UnmanagedType.Struct)] set; }

        /// <summary>
        /// A parameterized COM property exposed as the C# indexer. IndexerName makes the accessors
        /// get_DefaultPickupGroupID and set_DefaultPickupGroupID in metadata, and the key object is
        /// passed as a raw IUnknown pointer.
        /// </summary>
        [IndexerName("DefaultPickupGroupID")]
        [DispId(3)]
        string this[[In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd] { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(3)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        /// <summary>
        /// The enum crosses the boundary as its underlying integer value.
        /// </summary>
        [DispId(4)]
        enumCnoFlags Flags { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(4)][param: In] set; }

        [DispId(5)]
        short InternalCnoLength { [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(5)][param: In] set; }

        /// <summary>
        /// ExternalDialPrefix is a parameterized property with an optional index, which C# cannot
        /// declare as a property, so its accessors are written as methods. SpecialName and the
        /// shared DispId 6 keep them the get/put pair of one dispatch property. For example,
        /// get_ExternalDialPrefix() sends idx 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(6)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string get_ExternalDialPrefix([In] int idx = 0);

        /// <summary>
        /// The optional index precedes the required value to match the native put signature. A C#
        /// default value is not allowed before a required parameter, so DefaultParameterValue
        /// supplies 0 instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(6)]
        void set_ExternalDialPrefix([In, Optional, DefaultParameterValue(0)] int idx, [In, MarshalAs(UnmanagedType.BStr)] string pVal);

        [DispId(7)]
        string InternationalDialPrefix { [MethodImpl(MethodImplOptions.InternalCall), DispId(7)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(7)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(8)]
        string LongDistanceDialPrefix { [MethodImpl(MethodImplOptions.InternalCall), DispId(8)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(8)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(9)]
        string CountryCode { [MethodImpl(MethodImplOptions.InternalCall), DispId(9)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(9)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(10)]
        string AreaCode { [MethodImpl(MethodImplOptions.InternalCall), DispId(10)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(10)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(11)]
        short ShortDistanceCnoLengthMin { [MethodImpl(MethodImplOptions.InternalCall), DispId(11)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(11)][param: In] set; }

        /// <summary>
        /// Both conversions take the number and an in-call flag and return a new BSTR, leaving
        /// inCno unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string PhoneToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);

        /// <summary>
        /// In COM interfaces bool marshals as VARIANT_BOOL by default, both for parameters and
        /// return values.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        bool IsExternal([In, MarshalAs(UnmanagedType.BStr)] string cno);

        /// <summary>
        /// The ref BSTR is sent in and the string returned by the object replaces the caller's
        /// variable. Pass a copy if the original number is still needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        void StripExtDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);

        /// <summary>
        /// chrAllowed, bBreakIfNotAllowed and the in/out cno are passed in that order; cno is
        /// rewritten in place like the other strip methods.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(16)]
        void StripNumber([In, MarshalAs(UnmanagedType.BStr)] string chrAllowed, [In] bool bBreakIfNotAllowed, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(17)]
        void StripDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(18)]
        bool IsTie([In, MarshalAs(UnmanagedType.BStr)] string cno);

        /// <summary>
        /// Besides the returned string, the object fills two out BSTRs, so the caller needs no
        /// initial values for extDialPrefix and natCno.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(19)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToDialable([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bPrivate, [MarshalAs(UnmanagedType.BStr)] out string extDialPrefix, [MarshalAs(UnmanagedType.BStr)] out string natCno);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(20)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DialableToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno);

        /// <summary>
        /// The parent window handle is passed as a 32-bit int. If Options is omitted, C# passes
        /// Type.Missing, which reaches COM as a missing optional VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(21)]
        void CnoDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(22)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string DisplayToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(23)]
        void AutoStripExtDialPrefix([In] bool bInCall, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);

        /// <summary>
        /// Only a getter is declared, so this mask cannot be set through this interface.
        /// </summary>
        [DispId(24)]
        enumCnoProperties ReadOnlyMask { [MethodImpl(MethodImplOptions.InternalCall), DispId(24)] get; }

        [DispId(25)]
        string RegKey { [MethodImpl(MethodImplOptions.InternalCall), DispId(25)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(25)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(26)]
        string SpecialData1 { [MethodImpl(MethodImplOptions.InternalCall), DispId(26)][return: MarshalAs(UnmanagedType.BStr)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(26)][param: In, MarshalAs(UnmanagedType.BStr)] set; }

        [DispId(27)]
        int SpecialData2 { [MethodImpl(MethodImplOptions.InternalCall), DispId(27)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(27)][param: In] set; }

        [DispId(28)]
        int ProviderPermanentID { [MethodImpl(MethodImplOptions.InternalCall), DispId(28)] get; [MethodImpl(MethodImplOptions.InternalCall), DispId(28)][param: In] set; }

        [MethodImpl(MethodImplOptions.InternalCall), DispId(29)]
        void ResetData([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        /// <summary>
        /// pbstrLineAddress and pbstrLineName are in/out, so their current values go to the object
        /// and may come back replaced.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(30)]
        void SetupTapiDlg([In] int hwndParent, [In] bool bReadOnly, [In] bool bFindTapiLine, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(31)]
        bool HasValidData();

        [MethodImpl(MethodImplOptions.InternalCall), DispId(32)]
        void AutoConfigStripExtDialPrefix([In, MarshalAs(UnmanagedType.BStr)] string cnoPartner, [In, MarshalAs(UnmanagedType.BStr)] string cnoDialed);

        /// <summary>
        /// Same in/out line strings as SetupTapiDlg, with the pPhoneCmd object passed first as an
        /// IUnknown pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(33)]
        void SetupDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [In] bool bReadOnly, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
    }
}
