namespace CALBEREL.Atlas.License
{
	/// <summary>
	/// One product licence a client collector asks for.
	/// </summary>
	public class ATLicenseRequest
	{
		public int ProductCode { get; set; }
		public int Edition { get; set; }
		public int Version { get; set; }
	}

	/// <summary>
	/// Collects the clients that use the requested product licences.
	/// </summary>
	public class ATLicenseClientCollector
	{
		public ATLicenseClientCollector(ATLicenseRequest[] a_requests)
		{
			Requests = a_requests;
		}

		public ATLicenseRequest[] Requests { get; private set; }
	}
}
