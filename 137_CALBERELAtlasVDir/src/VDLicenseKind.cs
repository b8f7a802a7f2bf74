namespace CALBEREL.Atlas.VDir
{
	public enum VDLicenseKind
	{
		/// <summary>
		/// Should never happen, report to is VDir-L
		/// </summary>
		Unknown,
		/// <summary>
		/// Members have implicit values, so Unknown stays 0 and is the default of an unset field.
		/// </summary>
		Trial,
		Regular,
	}
}
