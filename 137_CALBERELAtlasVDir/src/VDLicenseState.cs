namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Unknown is 0, the default when nothing was set; keep new states after Expired so existing
	/// values hold.
	/// </summary>
	public enum VDLicenseState
	{
		/// <summary>
		/// Should never happen, report to is VDir-L
		/// </summary>
		Unknown,

		/// <summary>
		/// License valid
		/// </summary>
		Active,

		/// <summary>
		/// First stage of an expired license: license expirated and in the 8 weeks grace time
		/// </summary>
		Stale,

		/// <summary>
		/// No license found or expired, running in demo
		/// </summary>
		Expired,

		/// <summary>
		/// The tenant of the license is inactive
		/// </summary>
		InactiveTenant
	}
}
