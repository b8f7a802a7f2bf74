/*
 * Declares the dispatch-only COM source interface whose three data path callbacks are matched by
 * DispId, plus one delegate per callback with the same parameters for .NET handlers.
 * _IPhonePBXSrvEvents_Event exposes those delegates as events, and its ComEventInterface attribute
 * points the runtime at _IPhonePBXSrvEvents_EventProvider. The provider's explicit event accessors
 * pass each subscription or removal to its add_ or remove_ method. Subscribing through the event
 * interface therefore always reaches the provider, not the COM object directly.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// Dispatch-only source interface of the PBX data paths. The Guid is the one the event provider
	/// looks up on the connection point container.
	/// </summary>
	[ComImport]
	[Guid("64A6F835-393D-4979-BC2A-101CF0E34B0E")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IPhonePBXSrvEvents
	{
		/// <summary>
		/// The source invokes this member through IDispatch by DispId 1, so changing the id breaks
		/// delivery of the start event.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1)]
		void OnStartDataPath([In] [MarshalAs(UnmanagedType.BStr)] string pathName, [In] [MarshalAs(UnmanagedType.Struct)] object pathData);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(2)]
		void OnStopDataPath([In] [MarshalAs(UnmanagedType.BStr)] string pathName, [In] [MarshalAs(UnmanagedType.Struct)] object pathData);
		/// <summary>
		/// Parameter order must match the dispatch call: path name, data string, then the VARIANT
		/// path data.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		void OnSendData([In] [MarshalAs(UnmanagedType.BStr)] string pathName, [In] [MarshalAs(UnmanagedType.BStr)] string data, [In] [MarshalAs(UnmanagedType.Struct)] object pathData);
	}

	/// <summary>
	/// Same parameters as OnStartDataPath; ComVisible(false) keeps the delegate out of COM
	/// exposure.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhonePBXSrvEvents_OnStartDataPathEventHandler(string pathName, object pathData);
	[ComVisible(false)]
	public delegate void _IPhonePBXSrvEvents_OnStopDataPathEventHandler(string pathName, object pathData);
	[ComVisible(false)]
	public delegate void _IPhonePBXSrvEvents_OnSendDataEventHandler(string pathName, string data, object pathData);

	/// <summary>
	/// Pairs the source interface with the provider type that the runtime uses to connect handlers.
	/// </summary>
	[ComEventInterface(typeof(_IPhonePBXSrvEvents), typeof(_IPhonePBXSrvEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IPhonePBXSrvEvents_Event
	{
		event _IPhonePBXSrvEvents_OnStartDataPathEventHandler OnStartDataPath;
		event _IPhonePBXSrvEvents_OnStopDataPathEventHandler OnStopDataPath;
		event _IPhonePBXSrvEvents_OnSendDataEventHandler OnSendData;
	}

	// Binds the interface events to the provider's add_/remove_ methods.
	internal sealed partial class _IPhonePBXSrvEvents_EventProvider
	{
		/// <summary>
		/// The provider must declare add_ and remove_ methods taking exactly these delegate types,
		/// or these accessors won't compile.
		/// </summary>
		event _IPhonePBXSrvEvents_OnStartDataPathEventHandler _IPhonePBXSrvEvents_Event.OnStartDataPath { add { add_OnStartDataPath(value); } remove { remove_OnStartDataPath(value); } }
		event _IPhonePBXSrvEvents_OnStopDataPathEventHandler _IPhonePBXSrvEvents_Event.OnStopDataPath { add { add_OnStopDataPath(value); } remove { remove_OnStopDataPath(value); } }
		event _IPhonePBXSrvEvents_OnSendDataEventHandler _IPhonePBXSrvEvents_Event.OnSendData { add { add_OnSendData(value); } remove { remove_OnSendData(value); } }
	}
}
