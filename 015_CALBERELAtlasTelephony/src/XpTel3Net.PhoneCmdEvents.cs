/*
 * Declares the COM dispatch interface through which the PhoneCmd telephony component raises its
 * events, and a .NET delegate type for each of those events. Because the interface is
 * IDispatch-only, the COM side calls each method by its DispId through IDispatch::Invoke, and the
 * interop marshaler turns BSTR arguments into strings and VARIANT arguments into objects. Most
 * events are keyed either by a line identifier (LineID) or by a call handle (hCall). A few carry
 * neither. Each delegate repeats one event's parameter list without marshaling attributes, so a
 * sink that implements the interface can pass its already converted arguments straight on.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
	// Event interface of the PhoneCmd object
	[ComImport]
	[Guid("CC5366EF-CA62-11D3-AD69-0000E86AC553")]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _IPhoneCmdEvents
	{
		/// <summary>
		/// InternalCall leaves the body to the runtime's COM interop layer. PreserveSig keeps the
		/// signature as declared, so no HRESULT is translated into an exception. Dispatch goes by
		/// DispId, not by declaration order, so methods may be reordered or renamed safely, but
		/// each DispId must keep matching the type library, or events reach the wrong method.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(1)]
		void OnDisplay([In] int LineID, [In] [MarshalAs(UnmanagedType.BStr)] string Display);
		/// <summary>
		/// Carries an enumTelErrors code plus a BSTR text, which arrives as a .NET string.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(2)]
		void OnError([In] int LineID, [In] enumTelErrors Error, [In] [MarshalAs(UnmanagedType.BStr)] string Text);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(3)]
		void OnLineState([In] int LineID, [In] enumLineStates newState, [In] enumLineStates oldState);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(4)]
		void OnPhoneState([In] int LineID, [In] enumPhoneStates newState, [In] enumPhoneStates oldState);
		/// <summary>
		/// Keyed by call handle rather than line, and gives both new and old state and flags, so a
		/// handler can see the transition without keeping its own copy of the previous state.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(5)]
		void OnCallState([In] int hCall, [In] enumCallStates newState, [In] enumCallStates oldState, [In] enumCallStateFlags newFlags, [In] enumCallStateFlags oldFlags);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(6)]
		void OnCallCharge([In] int hCall, [In] [MarshalAs(UnmanagedType.BStr)] string CallCharge);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(7)]
		void OnCentralCharge([In] [MarshalAs(UnmanagedType.BStr)] string CentralCharge);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(8)]
		void OnCallNumber([In] int hCall, [In] enumCallNumbers NumberType, [In] [MarshalAs(UnmanagedType.BStr)] string newNumber);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(9)]
		void OnFeature([In] int LineID, [In] enumFeatures Feature, [In] enumFeatureStates newState);
		/// <summary>
		/// This is the only event here that carries both LineID and hCall, so it is where a call
		/// handle can be tied to its line.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(10)]
		void OnCallNew([In] int LineID, [In] int hCall, [In] enumCallStates newState, [In] enumCallStateFlags newFlags);
		/// <summary>
		/// Target is marshaled as UnmanagedType.Struct, that is a VARIANT, so the handler receives
		/// a plain object whose runtime type is set by the sender.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(11)]
		void OnCallTransfer([In] int hCall, [In] [MarshalAs(UnmanagedType.Struct)] object Target, [In] enumTransferModes Mode);
		/// <summary>
		/// StateHistory and FlagHistory sit where OnCallState passes the new state and flags.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(12)]
		void OnCallIdle([In] int hCall, [In] enumCallStates StateHistory, [In] enumCallStates oldState, [In] enumCallStateFlags FlagHistory, [In] enumCallStateFlags oldFlags);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(13)]
		void OnCallCompleted([In] int hCall, [In] enumCompleteModes completedMode);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(14)]
		void OnCallInfo([In] int hCall, [In] enumCallInfo InfoType);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(15)]
		void OnAgentState([In] int LineID, [In] enumAgentStates newState, [In] enumAgentStates oldState, [In] enumAgentStates validNewStates, [In] enumAgentStates validNextStates);
		/// <summary>
		/// validActivities comes as a COM interface pointer of type IStrings, not as a copied .NET
		/// collection.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(16)]
		void OnAgentActivity([In] int LineID, [In] [MarshalAs(UnmanagedType.BStr)] string newActivity, [In] [MarshalAs(UnmanagedType.Interface)] IStrings validActivities);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(17)]
		void OnAgentGroups([In] int LineID, [In] [MarshalAs(UnmanagedType.Interface)] IStrings newGroups, [In] [MarshalAs(UnmanagedType.Interface)] IStrings validGroups);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(18)]
		void OnQueueInfo([In] int LineID, [In] enumQueueInfo InfoType);
		/// <summary>
		/// Same as OnError (DispId 2) plus an AsyncData string. The two have distinct DispIds, so a
		/// sink receives whichever one the source fires.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(19)]
		void OnError2([In] int LineID, [In] enumTelErrors Error, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] [MarshalAs(UnmanagedType.BStr)] string AsyncData);
		/// <summary>
		/// Gives new and old line state together with an enumLineChange value and the affected
		/// enumFeatures in one call.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(20)]
		void OnLineChange([In] int LineID, [In] enumLineStates newState, [In] enumLineStates oldState, [In] enumLineChange change, [In] enumFeatures changedFeatures);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(21)]
		void OnPhoneChange([In] int LineID, [In] enumPhoneStates newState, [In] enumPhoneStates oldState, [In] enumPhoneChange change, [In] enumFeatures changedFeatures);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(22)]
		void OnAgentChange([In] int LineID, [In] enumAgentStates newState, [In] enumAgentStates oldState, [In] enumAgentChange change);
		/// <summary>
		/// Bundles into a single call the state, flags, numbers and info kinds that DispIds 5, 8
		/// and 14 deliver separately.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(23)]
		void OnCallChange([In] int hCall, [In] enumCallStates newState, [In] enumCallStates oldState, [In] enumCallStateFlags newFlags, [In] enumCallStateFlags oldFlags, [In] enumCallChange change, [In] enumCallNumbers changedNumbers, [In] enumCallInfo changedInfos);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(24)]
		void OnPhoneSnapShot([In] int LineID, [In] [MarshalAs(UnmanagedType.Interface)] PhoneSnapShot pSnapShot);
		/// <summary>
		/// Has no line or call identifier. nLevel is a 16-bit short, matching the VT_I2 of the
		/// dispatch signature.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(25)]
		void OnLogEvent([In] enumLogModes2 nContext, [In] short nLevel, [In] [MarshalAs(UnmanagedType.BStr)] string Source, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] [MarshalAs(UnmanagedType.BStr)] string Data);
		/// <summary>
		/// The widest error event, with six arguments: the OnError2 fields plus Key and ConfKey.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(26)]
		void OnErrorNoKeys([In] int LineID, [In] enumTelErrors Error, [In] [MarshalAs(UnmanagedType.BStr)] string Text, [In] [MarshalAs(UnmanagedType.BStr)] string Key, [In] [MarshalAs(UnmanagedType.BStr)] string ConfKey, [In] [MarshalAs(UnmanagedType.BStr)] string AsyncData);
		/// <summary>
		/// Data1 and Data2 are VARIANT payloads. What they hold depends on the enumTelChange value.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(27)]
		void OnTelChange([In] enumTelChange change, [In] [MarshalAs(UnmanagedType.Struct)] object Data1, [In] [MarshalAs(UnmanagedType.Struct)] object Data2);
		/// <summary>
		/// Carries the same Key, ConfKey and AsyncData strings as OnErrorNoKeys, but no error code
		/// or text.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
		[DispId(28)]
		void OnSuccess([In] int LineID, [In] [MarshalAs(UnmanagedType.BStr)] string Key, [In] [MarshalAs(UnmanagedType.BStr)] string ConfKey, [In] [MarshalAs(UnmanagedType.BStr)] string AsyncData);
	}

	// Delegates of the IPhoneCmd Events
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnDisplayEventHandler (int LineID, string Display);
	/// <summary>
	/// ComVisible(false) keeps these delegates out of anything exported to COM. The delegates use
	/// ordinary .NET types, because marshaling is finished by the time a sink forwards the call.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnErrorEventHandler (int LineID, enumTelErrors Error, string Text);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnLineStateEventHandler (int LineID, enumLineStates newState, enumLineStates oldState);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnPhoneStateEventHandler (int LineID, enumPhoneStates newState, enumPhoneStates oldState);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallStateEventHandler (int hCall, enumCallStates newState, enumCallStates oldState, enumCallStateFlags newFlags, enumCallStateFlags oldFlags);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallChargeEventHandler (int hCall, string CallCharge);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCentralChargeEventHandler (string CentralCharge);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallNumberEventHandler (int hCall, enumCallNumbers NumberType, string newNumber);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnFeatureEventHandler (int LineID, enumFeatures Feature, enumFeatureStates newState);
	/// <summary>
	/// The LineID and hCall order matches OnCallNew, so forwarding arguments positionally keeps the
	/// call-to-line link.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallNewEventHandler (int LineID, int hCall, enumCallStates newState, enumCallStateFlags newFlags);
	/// <summary>
	/// Target stays the object produced from the VARIANT. A handler must check its runtime type
	/// before use.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallTransferEventHandler (int hCall, object Target, enumTransferModes Mode);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallIdleEventHandler (int hCall, enumCallStates StateHistory, enumCallStates oldState, enumCallStateFlags FlagHistory, enumCallStateFlags oldFlags);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallCompletedEventHandler (int hCall, enumCompleteModes completedMode);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallInfoEventHandler (int hCall, enumCallInfo InfoType);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnAgentStateEventHandler (int LineID, enumAgentStates newState, enumAgentStates oldState, enumAgentStates validNewStates, enumAgentStates validNextStates);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnAgentActivityEventHandler (int LineID, string newActivity, IStrings validActivities);
	/// <summary>
	/// Both IStrings arguments are passed through unchanged as the interface references received
	/// from COM.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnAgentGroupsEventHandler (int LineID, IStrings newGroups, IStrings validGroups);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnQueueInfoEventHandler (int LineID, enumQueueInfo InfoType);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnError2EventHandler (int LineID, enumTelErrors Error, string Text, string AsyncData);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnLineChangeEventHandler (int LineID, enumLineStates newState, enumLineStates oldState, enumLineChange change, enumFeatures changedFeatures);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnPhoneChangeEventHandler (int LineID, enumPhoneStates newState, enumPhoneStates oldState, enumPhoneChange change, enumFeatures changedFeatures);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnAgentChangeEventHandler (int LineID, enumAgentStates newState, enumAgentStates oldState, enumAgentChange change);
	/// <summary>
	/// All eight parameters follow OnCallChange in the same order. A positional forward would swap
	/// values silently if either list were reordered.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnCallChangeEventHandler (int hCall, enumCallStates newState, enumCallStates oldState, enumCallStateFlags newFlags, enumCallStateFlags oldFlags, enumCallChange change, enumCallNumbers changedNumbers, enumCallInfo changedInfos);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnPhoneSnapShotEventHandler (int LineID, PhoneSnapShot pSnapShot);
	/// <summary>
	/// nLevel stays a short here too, so a handler widening it to int must do so itself.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnLogEventEventHandler (enumLogModes2 nContext, short nLevel, string Source, string Text, string Data);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnErrorNoKeysEventHandler (int LineID, enumTelErrors Error, string Text, string Key, string ConfKey, string AsyncData);
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnTelChangeEventHandler (enumTelChange change, object Data1, object Data2);
	/// <summary>
	/// Matches OnSuccess (DispId 28), the last event of the interface.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IPhoneCmdEvents_OnSuccessEventHandler (int LineID, string Key, string ConfKey, string AsyncData);
}
