/*
 * Exposes the two snapshot edit callbacks of the COM source _IPhoneSnapShotEvents as .NET events.
 * ComEventInterface names the provider, whose explicit accessors route each subscription to its
 * add_ or remove_ method.
 */
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Telephony
{
	[ComEventInterface(typeof(_IPhoneSnapShotEvents), typeof(_IPhoneSnapShotEvents_EventProvider))]
	[ComVisible(false)]
	[TypeLibType(TypeLibTypeFlags.FHidden)]
	public interface _IPhoneSnapShotEvents_Event
	{
		/// <summary>
		/// Handlers get number, name and changed flag by ref, so their edits flow back.
		/// </summary>
		event _IPhoneSnapShotEvents_OnEditCallNumberEventHandler OnEditCallNumber;
		event _IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler OnEditFeatureNumber;
	}

	// Binds the interface events to the provider's add_/remove_ methods.
	internal sealed partial class _IPhoneSnapShotEvents_EventProvider
	{
		event _IPhoneSnapShotEvents_OnEditCallNumberEventHandler _IPhoneSnapShotEvents_Event.OnEditCallNumber { add { add_OnEditCallNumber(value); } remove { remove_OnEditCallNumber(value); } }
		event _IPhoneSnapShotEvents_OnEditFeatureNumberEventHandler _IPhoneSnapShotEvents_Event.OnEditFeatureNumber { add { add_OnEditFeatureNumber(value); } remove { remove_OnEditFeatureNumber(value); } }
	}
}
