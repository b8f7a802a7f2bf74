namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Ok: No problems known: engine active and config ok
	/// ErrorConfig: Something in config broken
	/// ErrorOutlookMissing: Something with outlook is broken
	/// </summary>
	public enum VDHealthState
	{
		/// <summary>
		/// Values are explicit powers of two; keep new states distinct bits, since they may be
		/// combined.
		/// </summary>
		Ok							= 0x0000,
		ErrorConfig					= 0x0001,
		ErrorOutlookMissing			= 0x0002,
	}
}
