namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Declared order gives Demo 0, Basic 1, Advanced 2; reordering changes the serialized values.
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
	}
}
