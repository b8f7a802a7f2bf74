#region Using Directives

using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;

#endregion Using Directives

namespace CALBEREL.Atlas.VDir.Contacts.UserService
{
	/// <summary>
	/// Extension to vdir contact which enriches attributes by values from the Atlas user service
	/// </summary>
	public static class UserServiceExtensionMethods
	{
		/// @name Getters for Atlas user service

		/// <summary>
		/// Get the user service relayed attribute user for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service relayed attribute user for this user</returns>
		public static ATUri USUser(this VDCContact a_this)
		{
			// Every getter below calls Lookup on each access and does not cache the result, so
			// repeated calls query the extension again.
			return UserServiceExtension.Lookup(a_this).GetUser(a_this);
		}

		/// <summary>
		/// Get the user service presence state for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service presence state for this user as USMDataPresenceState object</returns>
		public static USMDataPresenceState USPresence(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataPresenceState>(a_this);
		}

		/// <summary>
		/// Get the user service presence state for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service presence state for this user as <see cref="AUPAppointmentStatus"/></returns>
		public static AUPAppointmentStatus USPresenceStatus(this VDCContact a_this)
		{
			USMDataPresenceState presenceState = a_this.USPresence();
			// This uses the presence state returned just above; if that state is null, reading
			// StateGuid throws NullReferenceException instead of yielding an unknown status.
			return UserServiceExtension.Lookup(a_this).GetPresenceStatus(presenceState.StateGuid, a_this);
		}

		/// <summary>
		/// Get the user service presence state details for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service presence state details for this user as USMDataPresenceStateDetails object</returns>
		public static USMDataPresenceStateDetail USPresenceDetail(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataPresenceStateDetail>(a_this);
		}

		/// <summary>
		/// Get the user service telephone state for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service telephone state for this user as USMDataTelephoneState object</returns>
		public static USMDataTelephoneState USTelephone(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataTelephoneState>(a_this);
		}

		/// <summary>
		/// Get the user service telephone state details for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service telephone state details for this user as USMDataTelephoneDetails object</returns>
		public static USMDataTelephoneDetail USTelephoneDetail(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataTelephoneDetail>(a_this);
		}

		/// <summary>
		/// Get the user service availability state for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service availability state for this user as USMDataAvailable object</returns>
		public static USMDataAvailable USUserAvailable(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataAvailable>(a_this);
		}

		/// <summary>
		/// Get the user service instant messaging state for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service instant messaging state for this user as IMState object</returns>
		public static IMState USInstantMessaging(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<IMState>(a_this);
		}

		/// <summary>
		/// Get the user service pickup calls for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service pickup calls for this user as USMDataPickupCalls object</returns>
		public static USMDataPickupCalls USPickupCalls(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataPickupCalls>(a_this);
		}

		/// <summary>
		/// Get the user service roles and rights for this user
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>The user service roles and rights for this user as USMDataRoleAndRights object</returns>
		public static USMDataRoleAndRights USRoleAndRights(this VDCContact a_this)
		{
			return UserServiceExtension.Lookup(a_this).GetData<USMDataRoleAndRights>(a_this);
		}

		/// <summary>
		/// Tell if the contact is monitored
		/// </summary>
		/// <param name="a_this">The extended attributes node</param>
		/// <returns>
		/// -1 - unknown
		/// 0  - not monitored
		/// 1  - monitored
		/// </returns>
		public static int IsMonitored(this VDCContact a_this)
		{
			// Unlike the getters above, this method tolerates a null contact or one without
			// extensions and answers -1 instead of going through Lookup.
			if (a_this == null || !a_this.HasExtensions)
				return -1;

			// Find is used here rather than Lookup so that a missing UserServiceExtension maps to
			// -1 (unknown) instead of being handled by Lookup.
			var coreExtension = a_this.Extensions.Find<UserServiceExtension>();
			if (coreExtension == null)
				return -1;

			// The bool result is mapped to the tri-state int contract: 1 for monitored, 0 for not
			// monitored; -1 is returned only by the earlier checks.
			return coreExtension.IsMonitored(a_this) ? 1 : 0;
		}
	}
}
