/*
 * Exposes the two events of the _IPhoneAuxSrvEvents source interface as .NET events and forwards
 * each add and remove, through an explicit implementation in the provider, to that provider's
 * matching add_ and remove_ method.
 */
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
	/// <summary>
	/// Pairs the source interface with the provider; PhoneCmdAtlasTelClass declares these same two
	/// events.
	/// </summary>
	[ComEventInterface(typeof(_IPhoneAuxSrvEvents), typeof(_IPhoneAuxSrvEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IPhoneAuxSrvEvents_Event
	{
		/// <summary>
		/// Declared first, in the same order the Atlas driver class lists them.
		/// </summary>
		event _IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler OnAuxSrvEventsActive;
		event _IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler OnAuxSrvEventsChange;
	}

	// Binds the interface events to the provider's add_/remove_ methods.
	internal sealed partial class _IPhoneAuxSrvEvents_EventProvider
	{
		/// <summary>
		/// The delegate is passed on unchanged, so any bookkeeping of subscriptions happens in
		/// add_OnAuxSrvEventsActive and remove_OnAuxSrvEventsActive.
		/// </summary>
		event _IPhoneAuxSrvEvents_OnAuxSrvEventsActiveEventHandler _IPhoneAuxSrvEvents_Event.OnAuxSrvEventsActive { add { add_OnAuxSrvEventsActive(value); } remove { remove_OnAuxSrvEventsActive(value); } }
		/// <summary>
		/// Same forwarding as the line above, for the change event.
		/// </summary>
		event _IPhoneAuxSrvEvents_OnAuxSrvEventsChangeEventHandler _IPhoneAuxSrvEvents_Event.OnAuxSrvEventsChange { add { add_OnAuxSrvEventsChange(value); } remove { remove_OnAuxSrvEventsChange(value); } }
	}
}
