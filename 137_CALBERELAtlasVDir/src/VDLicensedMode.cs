namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Declared order gives Demo 0, Basic 1, Advanced 2 and the later modes the numbers after;
	/// reordering changes the serialized values.
	/// </summary>
	public enum VDLicensedMode
	{
		/// <summary>
		/// Disallowon serivce based licenses, one contact per license
		/// </summary>
		Demo,

		/// <summary>
		/// Allows service based licenses, no hybrides, one contact per license
		/// </summary>
		Basic,

		/// <summary>
		/// Allows hybride licenses, server based parts are ignored, could have multiple contacts per license
		/// </summary>
		Advanced,

		/// <summary>
		/// Cloud license mode Standard
		/// </summary>
		Standard,

		/// <summary>
		/// Cloud license mode Unlimited
		/// </summary>
		Unlimited,

		/// <summary>
		/// Edition whose adapter count is limited and whose licensed adapter types are stopped
		/// </summary>
		Express,

		/// <summary>
		/// Edition whose adapter count is limited and whose licensed adapter types are stopped
		/// </summary>
		Professional,

		/// <summary>
		/// Edition whose adapter count is limited
		/// </summary>
		XPhoneEnterprise,
	}
}
