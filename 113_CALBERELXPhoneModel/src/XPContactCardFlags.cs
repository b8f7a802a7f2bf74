using System;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Flags for the XP contact card and the corresponding XP contact extensions.
	/// </summary>
	[Flags]
	public enum XPContactCardFlags
	{
		/// <summary>
		/// Flag indicates whether the XP contact card should be shown or not if no contact has been set.
		/// </summary>
		None = 0,

		/// <summary>
		/// Flag indicates whether the edit mode should be disabled (default).
		/// </summary>
		EditModeDisabled = 0x1,

		/// <summary>
		/// Flag indicates whether the edit mode should be enabled only.
		/// </summary>
		EditModeOnly = 0x2,

		/// <summary>
		/// Flag indicates whether the edit mode should be enabled and a search/link button/function will be shown besides.
		/// </summary>
		EditModeWithSearchLink = 0x4,

		/// <summary>
		/// Flag indicates whether the XP contact card should use an custom save (command).
		/// </summary>
		UseCustomSave = 0x8,

		/// <summary>
		/// Flag indicates whether the default XP contact card with voice mail player should be shown.
		/// </summary>
		ShowVoiceMailPlayer = 0x10,

		/// <summary>
		/// Flag indicates whether the alternative contacts of the contact should be monitored (optional).
		/// </summary>
		MonitorAlternativeContacts = 0x20,

		/// <summary>
		/// Flag indicates whether the auto searching for alternative contacts should be disabled (optional).
		/// </summary>
		DisableAutoSearchAlternativeContacts = 0x40,

		/// <summary>
		/// Flag indicates whether the picture edit should be enabled (optional).
		/// </summary>
		EnablePictureEdit = 0x80,
	}
}
