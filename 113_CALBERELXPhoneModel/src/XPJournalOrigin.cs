namespace CALBEREL.XPhone.Model
{
	/// <summary>
	///   Origin of a call, for instance, when being forwarded or sent from the outside.
	/// </summary>
	public enum XPJournalOrigin
	{
		/// <summary>
		///   The call came as an "External" call
		/// </summary>
		External,

		/// <summary>
		///   The call was forwarded on an internal level
		/// </summary>
		Internal,
	}
}
