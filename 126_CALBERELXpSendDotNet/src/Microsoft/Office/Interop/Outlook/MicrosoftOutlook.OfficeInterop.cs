/*
 * Minimal COM interface declarations for Outlook's item collection and application objects.
 * TypeIdentifier with the GUIDs lets the runtime treat them as equivalent to Outlook's own
 * interfaces.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Reflection;

namespace Microsoft.Office.Interop.Outlook
{
	[ComImport]
	[DefaultMember("Item")]
	[Guid("00063041-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	public interface _Items : IEnumerable
	{
		/// <summary>
		/// The optional Type is passed as a VARIANT, and the new item returns as a late-bound
		/// IDispatch object.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(95)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		Object Add([In][Optional][MarshalAs(UnmanagedType.Struct)]Object Type);
	}

	[Guid("00063001-0000-0000-C000-000000000046")]
	[TypeIdentifier]
	[ComImport]
	public interface _Application
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(272)]
		[return: MarshalAs(UnmanagedType.Interface)]
		NameSpace GetNamespace([In][MarshalAs(UnmanagedType.BStr)]String Type);
	}
}
