namespace CALBEREL.XPhone.View.Behaviors
{
	/// <summary>
	/// Dashboards
	/// </summary>
	public enum DashboardType : byte
	{
		/// <summary>
		/// Conversation dashboard
		/// </summary>
		Conversation = 0,

		/// <summary>
		/// Toast popups
		/// </summary>
		Toast = 1
	}
}
