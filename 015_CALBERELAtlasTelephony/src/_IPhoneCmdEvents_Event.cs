/*
 * Exposes the 28 events of the _IPhoneCmdEvents source interface as .NET events, and in the
 * provider class wires each one to a matching add_ and remove_ method by explicit interface
 * implementation. A subscriber adds a handler to an event on an object seen through this
 * interface; the provider's explicit member then hands the delegate unchanged to add_<Name>, and
 * unsubscribing hands it to remove_<Name>. ComVisible(false) keeps the managed interface itself
 * out of COM, and FHidden marks it hidden in type library terms. The three driver classes and the
 * snapshot interface all carry this same event set.
 */
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// Managed view of the _IPhoneCmdEvents source interface. ComEventInterface names the provider
	/// that turns each add/remove into an Advise/Unadvise on the component's connection point.
	/// </summary>
	[ComEventInterface(typeof(_IPhoneCmdEvents), typeof(_IPhoneCmdEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IPhoneCmdEvents_Event
	{
		/// <summary>
		/// The events are declared in the same order the driver classes list them, from OnDisplay
		/// down to OnSuccess.
		/// </summary>
		event _IPhoneCmdEvents_OnDisplayEventHandler OnDisplay;
		/// <summary>
		/// OnError, OnError2 and OnErrorNoKeys are three separate events with separate delegate
		/// types; a handler on one does not hear the others.
		/// </summary>
		event _IPhoneCmdEvents_OnErrorEventHandler OnError;
		event _IPhoneCmdEvents_OnLineStateEventHandler OnLineState;
		event _IPhoneCmdEvents_OnPhoneStateEventHandler OnPhoneState;
		event _IPhoneCmdEvents_OnCallStateEventHandler OnCallState;
		event _IPhoneCmdEvents_OnCallChargeEventHandler OnCallCharge;
		event _IPhoneCmdEvents_OnCentralChargeEventHandler OnCentralCharge;
		event _IPhoneCmdEvents_OnCallNumberEventHandler OnCallNumber;
		event _IPhoneCmdEvents_OnFeatureEventHandler OnFeature;
		/// <summary>
		/// Events on single calls start here and run through OnCallInfo.
		/// </summary>
		event _IPhoneCmdEvents_OnCallNewEventHandler OnCallNew;
		event _IPhoneCmdEvents_OnCallTransferEventHandler OnCallTransfer;
		event _IPhoneCmdEvents_OnCallIdleEventHandler OnCallIdle;
		event _IPhoneCmdEvents_OnCallCompletedEventHandler OnCallCompleted;
		event _IPhoneCmdEvents_OnCallInfoEventHandler OnCallInfo;
		/// <summary>
		/// Agent and queue events follow, through OnQueueInfo.
		/// </summary>
		event _IPhoneCmdEvents_OnAgentStateEventHandler OnAgentState;
		event _IPhoneCmdEvents_OnAgentActivityEventHandler OnAgentActivity;
		event _IPhoneCmdEvents_OnAgentGroupsEventHandler OnAgentGroups;
		event _IPhoneCmdEvents_OnQueueInfoEventHandler OnQueueInfo;
		/// <summary>
		/// A second error event, distinct from OnError above.
		/// </summary>
		event _IPhoneCmdEvents_OnError2EventHandler OnError2;
		/// <summary>
		/// The "Change" events from here through OnCallChange are separate from the "State" events
		/// above, each with its own delegate.
		/// </summary>
		event _IPhoneCmdEvents_OnLineChangeEventHandler OnLineChange;
		event _IPhoneCmdEvents_OnPhoneChangeEventHandler OnPhoneChange;
		event _IPhoneCmdEvents_OnAgentChangeEventHandler OnAgentChange;
		event _IPhoneCmdEvents_OnCallChangeEventHandler OnCallChange;
		/// <summary>
		/// The event name shared by the PhoneSnapShot interface, which also implements this event
		/// interface.
		/// </summary>
		event _IPhoneCmdEvents_OnPhoneSnapShotEventHandler OnPhoneSnapShot;
		/// <summary>
		/// The name itself ends in "Event", which is why its delegate type reads
		/// _OnLogEventEventHandler.
		/// </summary>
		event _IPhoneCmdEvents_OnLogEventEventHandler OnLogEvent;
		event _IPhoneCmdEvents_OnErrorNoKeysEventHandler OnErrorNoKeys;
		event _IPhoneCmdEvents_OnTelChangeEventHandler OnTelChange;
		/// <summary>
		/// Last of the 28 events; the provider below forwards each one in the same order.
		/// </summary>
		event _IPhoneCmdEvents_OnSuccessEventHandler OnSuccess;
	}

	// Binds the interface events to the provider's add_/remove_ methods.
	internal sealed partial class _IPhoneCmdEvents_EventProvider
	{
		/// <summary>
		/// Explicit implementation makes these events reachable only through
		/// _IPhoneCmdEvents_Event, not as public members of the internal sealed provider. The
		/// delegate passed to remove is handed on as it is, so matching it to an earlier
		/// subscription is left to remove_OnDisplay.
		/// </summary>
		event _IPhoneCmdEvents_OnDisplayEventHandler _IPhoneCmdEvents_Event.OnDisplay { add { add_OnDisplay(value); } remove { remove_OnDisplay(value); } }
		event _IPhoneCmdEvents_OnErrorEventHandler _IPhoneCmdEvents_Event.OnError { add { add_OnError(value); } remove { remove_OnError(value); } }
		event _IPhoneCmdEvents_OnLineStateEventHandler _IPhoneCmdEvents_Event.OnLineState { add { add_OnLineState(value); } remove { remove_OnLineState(value); } }
		event _IPhoneCmdEvents_OnPhoneStateEventHandler _IPhoneCmdEvents_Event.OnPhoneState { add { add_OnPhoneState(value); } remove { remove_OnPhoneState(value); } }
		/// <summary>
		/// Each accessor pair follows one pattern: add calls add_&lt;Name&gt; and remove calls
		/// remove_&lt;Name&gt; with the same delegate, so a renamed event needs both its accessor
		/// and its method name changed together.
		/// </summary>
		event _IPhoneCmdEvents_OnCallStateEventHandler _IPhoneCmdEvents_Event.OnCallState { add { add_OnCallState(value); } remove { remove_OnCallState(value); } }
		event _IPhoneCmdEvents_OnCallChargeEventHandler _IPhoneCmdEvents_Event.OnCallCharge { add { add_OnCallCharge(value); } remove { remove_OnCallCharge(value); } }
		event _IPhoneCmdEvents_OnCentralChargeEventHandler _IPhoneCmdEvents_Event.OnCentralCharge { add { add_OnCentralCharge(value); } remove { remove_OnCentralCharge(value); } }
		event _IPhoneCmdEvents_OnCallNumberEventHandler _IPhoneCmdEvents_Event.OnCallNumber { add { add_OnCallNumber(value); } remove { remove_OnCallNumber(value); } }
		event _IPhoneCmdEvents_OnFeatureEventHandler _IPhoneCmdEvents_Event.OnFeature { add { add_OnFeature(value); } remove { remove_OnFeature(value); } }
		event _IPhoneCmdEvents_OnCallNewEventHandler _IPhoneCmdEvents_Event.OnCallNew { add { add_OnCallNew(value); } remove { remove_OnCallNew(value); } }
		event _IPhoneCmdEvents_OnCallTransferEventHandler _IPhoneCmdEvents_Event.OnCallTransfer { add { add_OnCallTransfer(value); } remove { remove_OnCallTransfer(value); } }
		event _IPhoneCmdEvents_OnCallIdleEventHandler _IPhoneCmdEvents_Event.OnCallIdle { add { add_OnCallIdle(value); } remove { remove_OnCallIdle(value); } }
		event _IPhoneCmdEvents_OnCallCompletedEventHandler _IPhoneCmdEvents_Event.OnCallCompleted { add { add_OnCallCompleted(value); } remove { remove_OnCallCompleted(value); } }
		/// <summary>
		/// Nothing is cached or counted here; every subscription reaches add_OnCallInfo directly.
		/// </summary>
		event _IPhoneCmdEvents_OnCallInfoEventHandler _IPhoneCmdEvents_Event.OnCallInfo { add { add_OnCallInfo(value); } remove { remove_OnCallInfo(value); } }
		event _IPhoneCmdEvents_OnAgentStateEventHandler _IPhoneCmdEvents_Event.OnAgentState { add { add_OnAgentState(value); } remove { remove_OnAgentState(value); } }
		event _IPhoneCmdEvents_OnAgentActivityEventHandler _IPhoneCmdEvents_Event.OnAgentActivity { add { add_OnAgentActivity(value); } remove { remove_OnAgentActivity(value); } }
		event _IPhoneCmdEvents_OnAgentGroupsEventHandler _IPhoneCmdEvents_Event.OnAgentGroups { add { add_OnAgentGroups(value); } remove { remove_OnAgentGroups(value); } }
		event _IPhoneCmdEvents_OnQueueInfoEventHandler _IPhoneCmdEvents_Event.OnQueueInfo { add { add_OnQueueInfo(value); } remove { remove_OnQueueInfo(value); } }
		/// <summary>
		/// Forwards to add_OnError2 and remove_OnError2, kept apart from OnError's methods.
		/// </summary>
		event _IPhoneCmdEvents_OnError2EventHandler _IPhoneCmdEvents_Event.OnError2 { add { add_OnError2(value); } remove { remove_OnError2(value); } }
		event _IPhoneCmdEvents_OnLineChangeEventHandler _IPhoneCmdEvents_Event.OnLineChange { add { add_OnLineChange(value); } remove { remove_OnLineChange(value); } }
		event _IPhoneCmdEvents_OnPhoneChangeEventHandler _IPhoneCmdEvents_Event.OnPhoneChange { add { add_OnPhoneChange(value); } remove { remove_OnPhoneChange(value); } }
		event _IPhoneCmdEvents_OnAgentChangeEventHandler _IPhoneCmdEvents_Event.OnAgentChange { add { add_OnAgentChange(value); } remove { remove_OnAgentChange(value); } }
		event _IPhoneCmdEvents_OnCallChangeEventHandler _IPhoneCmdEvents_Event.OnCallChange { add { add_OnCallChange(value); } remove { remove_OnCallChange(value); } }
		event _IPhoneCmdEvents_OnPhoneSnapShotEventHandler _IPhoneCmdEvents_Event.OnPhoneSnapShot { add { add_OnPhoneSnapShot(value); } remove { remove_OnPhoneSnapShot(value); } }
		/// <summary>
		/// The method names keep the event name whole, so they read add_OnLogEvent and
		/// remove_OnLogEvent.
		/// </summary>
		event _IPhoneCmdEvents_OnLogEventEventHandler _IPhoneCmdEvents_Event.OnLogEvent { add { add_OnLogEvent(value); } remove { remove_OnLogEvent(value); } }
		event _IPhoneCmdEvents_OnErrorNoKeysEventHandler _IPhoneCmdEvents_Event.OnErrorNoKeys { add { add_OnErrorNoKeys(value); } remove { remove_OnErrorNoKeys(value); } }
		event _IPhoneCmdEvents_OnTelChangeEventHandler _IPhoneCmdEvents_Event.OnTelChange { add { add_OnTelChange(value); } remove { remove_OnTelChange(value); } }
		/// <summary>
		/// Last forwarding pair, matching the last event declared in the interface.
		/// </summary>
		event _IPhoneCmdEvents_OnSuccessEventHandler _IPhoneCmdEvents_Event.OnSuccess { add { add_OnSuccess(value); } remove { remove_OnSuccess(value); } }
	}
}
