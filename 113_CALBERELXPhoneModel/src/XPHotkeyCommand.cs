using System;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Represents XP hotkey commands.
	/// </summary>
	[Flags]
	public enum XPHotkeyCommand
	{
		/// <summary>
		/// Unknown hotkey command.
		/// </summary>
		Unknown = 0,

		/// <summary>
		/// Hotkey command for making calls.
		/// </summary>
		MakeCall = 0x1,

		/// <summary>
		/// Hotkey command for answering calls.
		/// </summary>
		AnswerCall = 0x2,

		/// <summary>
		/// Hotkey command for dropping calls.
		/// </summary>
		DropCall = 0x4,

		/// <summary>
		/// Hotkey command for holding calls.
		/// </summary>
		HoldCall = 0x8,

		/// <summary>
		/// Hotkey command for un-holding calls.
		/// </summary>
		UnHoldCall = 0x10,

		/// <summary>
		/// Hotkey command for blind transferring calls.
		/// </summary>
		BlindTransfer = 0x20,

		/// <summary>
		/// Hotkey for the consultation functionality.
		/// </summary>
		Consultation = 0x40,

		/// <summary>
		/// Hotkey for the consultation coference functionality.
		/// </summary>
		ConsultationConference = 0x80,

		/// <summary>
		/// Hotkey for the swap hold functionality.
		/// </summary>
		SwapHold = 0x100,
	}
}
