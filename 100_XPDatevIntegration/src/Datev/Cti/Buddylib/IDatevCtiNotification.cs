/*
 * Declares a COM interface, matched by GUID and embedded as an equivalent type, whose four methods
 * each receive call data as an IDispatch object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Datev.Cti.Buddylib
{
	[TypeIdentifier]
	[Guid("2C706C43-A0E8-4B18-98C2-BF1629AAD7C4")]
	[ComImport]
	public interface IDatevCtiNotification
	{
		/// <summary>
		/// Late-bound callers reach each method by its DispId number (1 to 4), so these numbers
		/// must stay unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void NewCall([In] [MarshalAs(UnmanagedType.IDispatch)] object pCallData);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		void NewJournal([In] [MarshalAs(UnmanagedType.IDispatch)] object pCallData);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		void CallStateChanged([In] [MarshalAs(UnmanagedType.IDispatch)] object pCallData);

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		void CallAdressatChanged([In] [MarshalAs(UnmanagedType.IDispatch)] object pCallData);
	}
}
