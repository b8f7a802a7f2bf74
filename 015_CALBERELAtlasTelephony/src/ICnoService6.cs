/*
 * Declares the managed view of a dual COM interface for converting and formatting phone numbers.
 * Calls made through it go via the runtime's COM wrapper to a native object. They are early-bound
 * through vtable slots taken in declaration order, or late-bound through IDispatch using the
 * DispId numbers. Strings cross as BSTRs, object-typed members as VARIANTs and bool as
 * VARIANT_BOOL. Conversion methods such as PhoneToDisplay, DisplayToDialable and DisplayToHashCode
 * sit beside the prefixes, codes and RegExp properties that configure number handling.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// The Guid is the interface ID used by QueryInterface when a wrapper is cast to this type, so
	/// changing it makes such casts fail. FDual with FDispatchable marks the interface as usable
	/// both through the vtable and through IDispatch.
	/// </summary>
	[ComImport, Guid("93978DF8-9617-4F8E-ACC1-5F56C6790668"), TypeLibType(TypeLibTypeFlags.FDispatchable | TypeLibTypeFlags.FDual)]
	public interface ICnoService6 : ICnoService5
	{
		/// <summary>
		/// A getter and setter share one DispId, so a late-bound caller reaches both through the
		/// same id as propget and propput.
		/// </summary>
		[DispId(1)]
		string HomeNumber { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// The value is marshaled as a VARIANT, so its runtime type is set by the native side and
		/// callers must cast what they read.
		/// </summary>
		[DispId(2)]
		object TieLineCodes { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// IndexerName gives the C# indexer the COM name DefaultPickupGroupID, so it is read and
		/// written as service[cmd]. The key is marshaled as an IUnknown pointer and must therefore
		/// be a COM-visible object.
		/// </summary>
		[IndexerName("DefaultPickupGroupID")]
		[DispId(3)]
		string this[[In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd] { [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(3), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(4)]
		enumCnoFlags Flags { [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(4), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// The length is a 16-bit short, so values outside -32768 to 32767 cannot be passed.
		/// </summary>
		[DispId(5)]
		short InternalCnoLength { [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(5), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// ExternalDialPrefix is a COM property that takes an index, which a C# property cannot
		/// declare. It is exposed as a SpecialName get_/set_ pair sharing DispId 6, and idx
		/// defaults to 0 when omitted.
		/// </summary>
		[SpecialName, DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_ExternalDialPrefix([In] int idx = 0);
		/// <summary>
		/// The index comes first and the new value last, matching the propput convention where the
		/// assigned value is always the final argument.
		/// </summary>
		[SpecialName, DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
		void set_ExternalDialPrefix([In, Optional, DefaultParameterValue(0)] int idx, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
		[DispId(7)]
		string InternationalDialPrefix { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(8)]
		string LongDistanceDialPrefix { [DispId(8), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(8), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(9)]
		string CountryCode { [DispId(9), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(9), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(10)]
		string AreaCode { [DispId(10), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(10), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// Like InternalCnoLength, this minimum is a 16-bit short.
		/// </summary>
		[DispId(11)]
		short ShortDistanceCnoLengthMin { [DispId(11), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(11), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// bInCall crosses as VARIANT_BOOL, and the result comes back as a new BSTR converted to a
		/// managed string.
		/// </summary>
		[DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string PhoneToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
		[DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string PhoneToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall);
		/// <summary>
		/// The result is marshaled from VARIANT_BOOL, the default for bool on COM interfaces.
		/// </summary>
		[DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
		bool IsExternal([In, MarshalAs(UnmanagedType.BStr)] string cno);
		/// <summary>
		/// The number is passed as an in/out BSTR by reference, so whatever string the native side
		/// leaves is written back into the caller's variable.
		/// </summary>
		[DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
		void StripExtDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
		/// <summary>
		/// chrAllowed and bBreakIfNotAllowed travel in, while cno is both read and replaced in
		/// place through the in/out BSTR.
		/// </summary>
		[DispId(16), MethodImpl(MethodImplOptions.InternalCall)]
		void StripNumber([In, MarshalAs(UnmanagedType.BStr)] string chrAllowed, [In] bool bBreakIfNotAllowed, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
		[DispId(17), MethodImpl(MethodImplOptions.InternalCall)]
		void StripDialPrefix([In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
		[DispId(18), MethodImpl(MethodImplOptions.InternalCall)]
		bool IsTie([In, MarshalAs(UnmanagedType.BStr)] string cno);
		/// <summary>
		/// Besides the returned string, two out BSTRs fill extDialPrefix and natCno, so callers
		/// must supply variables for all three results.
		/// </summary>
		[DispId(19), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string DisplayToDialable([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bPrivate, [MarshalAs(UnmanagedType.BStr)] out string extDialPrefix, [MarshalAs(UnmanagedType.BStr)] out string natCno);
		[DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string DialableToDisplay([In, MarshalAs(UnmanagedType.BStr)] string inCno);
		/// <summary>
		/// hwndParent is passed as a 32-bit int holding a window handle. Options is an optional
		/// VARIANT that callers may omit.
		/// </summary>
		[DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
		void CnoDlg([In] int hwndParent, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		[DispId(22), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string DisplayToHashCode([In, MarshalAs(UnmanagedType.BStr)] string inCno);
		[DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
		void AutoStripExtDialPrefix([In] bool bInCall, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string cno);
		/// <summary>
		/// Only a getter is declared, so the mask cannot be assigned through this interface.
		/// </summary>
		[DispId(24)]
		enumCnoProperties ReadOnlyMask { [DispId(24), MethodImpl(MethodImplOptions.InternalCall)] get; }
		[DispId(25)]
		string RegKey { [DispId(25), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(25), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(26)]
		string SpecialData1 { [DispId(26), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] [DispId(26), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(27)]
		int SpecialData2 { [DispId(27), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(27), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(28)]
		int ProviderPermanentID { [DispId(28), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(28), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// Options is the only parameter and is optional, so ResetData can be called with no
		/// arguments.
		/// </summary>
		[DispId(29), MethodImpl(MethodImplOptions.InternalCall)]
		void ResetData([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		/// <summary>
		/// The line address and name are in/out BSTRs, so values the dialog leaves are written back
		/// to the caller's variables.
		/// </summary>
		[DispId(30), MethodImpl(MethodImplOptions.InternalCall)]
		void SetupTapiDlg([In] int hwndParent, [In] bool bReadOnly, [In] bool bFindTapiLine, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		[DispId(31), MethodImpl(MethodImplOptions.InternalCall)]
		bool HasValidData();
		[DispId(32), MethodImpl(MethodImplOptions.InternalCall)]
		void AutoConfigStripExtDialPrefix([In, MarshalAs(UnmanagedType.BStr)] string cnoPartner, [In, MarshalAs(UnmanagedType.BStr)] string cnoDialed);
		/// <summary>
		/// pPhoneCmd is marshaled as IUnknown like the indexer key, and the address and name
		/// strings are updated in place as with SetupTapiDlg.
		/// </summary>
		[DispId(33), MethodImpl(MethodImplOptions.InternalCall)]
		void SetupDlg([In, MarshalAs(UnmanagedType.IUnknown)] object pPhoneCmd, [In] int hwndParent, [In] bool bReadOnly, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineAddress, [In, Out, MarshalAs(UnmanagedType.BStr)] ref string pbstrLineName, [In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		/// <summary>
		/// StringStream is another indexed COM property, split into SpecialName get_/set_ methods
		/// sharing DispId 34, with an optional VARIANT Options as its index.
		/// </summary>
		[SpecialName, DispId(34), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string get_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options);
		/// <summary>
		/// Options precedes pVal because the assigned value must be the last propput argument.
		/// </summary>
		[SpecialName, DispId(34), MethodImpl(MethodImplOptions.InternalCall)]
		void set_StringStream([In, Optional, MarshalAs(UnmanagedType.Struct)] object Options, [In, MarshalAs(UnmanagedType.BStr)] string pVal);
		[DispId(35)]
		int ModifyTime { [DispId(35), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(35), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(36)]
		bool DisableRegistryStorage { [DispId(36), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(36), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// Each RegExp property is a VARIANT, so the native side decides what shape of value it
		/// accepts and returns.
		/// </summary>
		[DispId(37)]
		object RegExpIntToExt { [DispId(37), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(37), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(38)]
		object RegExpExtToInt { [DispId(38), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(38), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(39)]
		object RegExpPhoneToDisplay { [DispId(39), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(39), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(40)]
		object RegExpDisplayToDialable { [DispId(40), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(40), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// Unlike PhoneToDisplay, the output format is passed explicitly, while
		/// DefaultPhoneToDisplayFmt holds a separate stored format value.
		/// </summary>
		[DispId(41), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string PhoneToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] bool bInCall, [In] enumCallNumberFormat outFmt);
		[DispId(42)]
		enumCallNumberFormat DefaultPhoneToDisplayFmt { [DispId(42), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(42), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(43), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string DisplayToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] enumCallNumberFormat outFmt);
		[DispId(44)]
		bool DisableRegCfg { [DispId(44), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(44), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(45)]
		object RegExpLineToDisplay { [DispId(45), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(45), MethodImpl(MethodImplOptions.InternalCall)] set; }
		[DispId(46), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string LineToDisplayFmt([In, MarshalAs(UnmanagedType.BStr)] string inCno, [In] enumCallNumberFormat outFmt);
		[DispId(47)]
		enumCallNumberFormat DefaultLineToDisplayFmt { [DispId(47), MethodImpl(MethodImplOptions.InternalCall)] get; [param: In] [DispId(47), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// The return type and the out VARIANT parts have the same types as JoinURINumber's mask
		/// and parts parameters, so a split result can be passed back to be joined.
		/// </summary>
		[DispId(48), MethodImpl(MethodImplOptions.InternalCall)]
		enumURINumberFormat SplitURINumber([In, MarshalAs(UnmanagedType.BStr)] string inURI, [MarshalAs(UnmanagedType.Struct)] out object pParts);
		[DispId(49), MethodImpl(MethodImplOptions.InternalCall)]
		enumURINumberFormat IsURINumber([In, MarshalAs(UnmanagedType.BStr)] string inURI);
		[DispId(50)]
		object LocalSipHost { [DispId(50), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(50), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// mask is an enumURINumberFormat and parts crosses as a VARIANT, matching what
		/// SplitURINumber produces.
		/// </summary>
		[DispId(51), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string JoinURINumber([In] enumURINumberFormat mask, [In, MarshalAs(UnmanagedType.Struct)] object parts);
		[DispId(52)]
		object RegExpDisplayToDisplay { [DispId(52), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(52), MethodImpl(MethodImplOptions.InternalCall)] set; }
		/// <summary>
		/// Members are laid out in declaration order for early-bound calls, so inserting or
		/// reordering any member shifts every later vtable slot.
		/// </summary>
		[DispId(53)]
		object RegExpDisplayToHashCode { [DispId(53), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Struct)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [DispId(53), MethodImpl(MethodImplOptions.InternalCall)] set; }
	}
}
