using System;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	///   Enumeration of all XPhone components.
	/// </summary>
	[Flags]
	public enum XPComponentType
	{
		/// <summary>
		///   Invalid component string from Attribute tag.
		/// </summary>
		Unknown = 0,

		/// <summary>
		///   The main component representing one of the available UI client implementations.
		/// </summary>
		Main = 0x1,

		/// <summary>
		///   The application server component is the common gateway from the agent to the databases and XPServices.
		/// </summary>
		Server = 0x2,

		/// <summary>
		///   The configuration component is responsible for all the configuration and all the meta-data required within the application.
		/// </summary>
		Configuration = 0x4,

		/// <summary>
		///   The presence component is responsible for setting the presence of the agent, querying the presences of other persons and subscribing to notifications of presence changes.
		/// </summary>
		Presence = 0x8,

		/// <summary>
		///   The contact component is responsible for querying of addresses and the contact card information and provides the ContactSearchResult to represent the record found.
		/// </summary>
		Contacts = 0x10,

		/// <summary>
		///   The journal component handles all the communication of the agent (historical) and provides an UI to it.
		/// </summary>
		Journal = 0x20,

		/// <summary>
		///   The telephony component connects the supported telephony systems to the application.
		/// </summary>
		Telephony = 0x40,

		/// <summary>
		///   The chat component connects the supported chat systems to the application.
		/// </summary>
		Chat = 0x80,

		/// <summary>
		///   The federation component provided the PlugIn functionality for the integration of general AwarenessProviderServices into the application.
		/// </summary>
		Federation = 0x100,

		/// <summary>
		///   The meeting component is responsible for starting and handling meetings for Online-Meeting-Software.
		///   It provides interface for starting online meeting within spontaneous launch and handling the invitation parts of scheduled online meetings.
		/// </summary>
		Meeting = 0x200,

		/// <summary>
		///   Combination for the usual Commander components.
		/// </summary>
		Default_Commander = 0x0FFFFFFF,

		/// <summary>
		///   Combination for the usual Commander components without meeting support.
		/// </summary>
		Default_Web = Default_Commander & ~Meeting,
		/// <summary>
		/// This has the value 0xF (Main | Server | Configuration | Presence). Default_Commander is
		/// 0x0FFFFFFF, which sets every bit below 0x10000000. That includes bits that have no named
		/// member, so any component added at a new bit inside that range is enabled by it
		/// automatically. Default_Web clears only the Meeting bit and comes to 0x0FFFFDFF. Values
		/// in this enum must be single bits for those masks to keep working.
		/// </summary>
		Defaul_Config = Main | Server | Configuration | Presence,

		/// <summary>
		///   The settings model of the Outlook add-in: the configuration components and the telephony, whose phone and headset pages it shows.
		/// </summary>
		Sync2OutlookApp = Defaul_Config | Telephony
	}
}
