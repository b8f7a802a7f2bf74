namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Represents federation result groups.
	/// </summary>
	public enum XPFederationGroup
	{
		/// <summary>
		/// Unprocessed group.
		/// </summary>
		Unprocessed,

		/// <summary>
		/// Processed group.
		/// </summary>
		Processed
	}
}
