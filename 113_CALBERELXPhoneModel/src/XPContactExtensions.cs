using System;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Flags for the XP contact extensions.
	/// </summary>
	[Flags]
	public enum XPContactExtensions
	{
		/// <summary>
		/// Flag indicates that all contact extensions should be disabled.
		/// </summary>
		Disabled = 0,

		/// <summary>
		/// Flag indicates whether no user service information should be requested (default).
		/// </summary>
		RequestUserServiceInfos_Default = 0x1,

		/// <summary>
		/// Flag indicates whether the user service information should be requested (optional).
		/// </summary>
		RequestUserServiceInfos_Enabled = 0x2,

		/// <summary>
		/// Flag indicates that no contact picture should be requested (default).
		/// </summary>
		RequestPicture_Default = 0x10,

		/// <summary>
		/// Flag indicates whether the contact picture should be requested (optional).
		/// </summary>
		RequestPicture_Enabled = 0x20,

		/// <summary>
		/// Flag indicates whether no references of the contact should be automatically loaded (default).
		/// </summary>
		AutoLoadReferences_Default = 0x100,

		/// <summary>
		/// Flag indicates whether the references of the contact should be automatically loaded, if the contact is activated in the contact list (optional).
		/// </summary>
		AutoLoadReferences_Enabled = 0x200,

		/// <summary>
		/// Flag indicates whether the edit mode feature is disabled (default).
		/// </summary>
		Edit_Default = 0x1000,

		/// <summary>
		/// Flag indicates whether the edit mode feature is enabled (optional).
		/// </summary>
		Edit_Enabled = 0x2000,

		/// <summary>
		/// Flag combination for the default behavior.
		/// </summary>
		Default = RequestUserServiceInfos_Default | RequestPicture_Default | AutoLoadReferences_Default | Edit_Default,

		/// <summary>
		/// Flag combination for the optional enabled behavior.
		/// </summary>
		Enabled = RequestUserServiceInfos_Enabled | RequestPicture_Enabled | AutoLoadReferences_Enabled | Edit_Enabled,

		/// <summary>
		/// Flag indicates that only the contact fields are requested, with none of the extensions above (named by other client versions; the next free bit).
		/// </summary>
		ContactFields = 0x10000,

		/// <summary>
		/// Flag indicates that only the contact data is requested, with none of the extensions above (named by other client versions; the next free bit).
		/// </summary>
		Data = 0x20000,
	}
}
