namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// The XP team list refresh model.
	/// </summary>
	public enum XPTeamListRefreshMode
	{
		/// <summary>
		/// Refresh mode of the default contact list (here: do not refresh).
		/// </summary>
		None,

		/// <summary>
		/// Refresh mode of the team panel contact list (refresh all).
		/// </summary>
		All,

		/// <summary>
		/// Refresh mode of the team panel contact list regarding selected groups.
		/// </summary>
		SelectedGroups
	}
}
