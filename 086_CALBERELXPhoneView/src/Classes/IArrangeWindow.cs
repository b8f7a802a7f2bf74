using System.Windows;

namespace CALBEREL.XPhone.View.Classes
{
	/// <summary>
	/// Interface for windows which can be arranged e.g. by Arrangehelper
	/// </summary>
	public interface IArrangeWindow
	{
		/// <summary>
		/// Determines whether this window is executed from the team panel.
		/// When window is executed from the Team Panel, 
		/// a tabbed window's tab will be changed from a recently used participant 
		/// instead of from a last activated participant.
		/// </summary>
		bool IsExecutedFromTeamPanel { get; set; }

		/// <summary>
		/// Will join with this window when it will be pushed intro the background
		/// this can be a pickup for an parked call
		/// </summary>
		Window ReferringWindow { get; set; }

		/// <summary>
		/// Indicates whether the window should close after losing focus.
		/// </summary>
		bool IsAutoClosingAfterDeactivation { get; }
	}
}
