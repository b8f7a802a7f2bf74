namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Enumeration of all XP device types.
	/// </summary>
	/// <remarks>The wrapper will map the device types from VoipSP.DeviceType to this values.</remarks>
	public enum XPDeviceType
	{
		/// <summary>
		/// Corresponds to the CTI phone, commonly known as a line, which is usually from a desk phone.
		/// </summary>
		CTI,

		/// <summary>
		/// Corresponds to a Mobile phone device, commonly known as a mobile or FMC, 
		/// which is associated to an instance of a CTI phone and can be switched automatically by TMAS based on re-registration events.
		/// </summary>
		FMC,

		/// <summary>
		/// Corresponds to a conference instance on a switch.
		/// A conference is a device added by a CTI manager such that it can subsequently be used as a conference target, or by a dynamically created conference.
		/// </summary>
		Conference
	}
}
