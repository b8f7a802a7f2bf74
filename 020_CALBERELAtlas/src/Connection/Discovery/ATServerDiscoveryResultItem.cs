namespace CALBEREL.Atlas.Connection.Discovery
{
	///<summary>
	///	Result Item nach einer Server (Endpunkt)-Suche
	///</summary>
	public class ATServerDiscoveryResultItem
	{
		private System.Uri m_originalAddress;

		///<summary>Original Adresse des Servers (inkl. Portnummer)</summary>
		public System.Uri OriginalAddress
		{
			get
			{
				return m_originalAddress;
			}
			set
			{
				m_originalAddress = value;

				// Address is derived only here, so it always stays in step with OriginalAddress.
				// Setting the URI is the only way to change Address, which later serves as the
				// duplicate key.
				Address = ATServerAddressHelper.GetUriStringWithoutDefaults( m_originalAddress );
			}
		}

		///<summary>OriginalAdresse,
		///Cleancode - GetUriStringWithoutDefaults</summary>
		public string Address
		{
			get; private set;
		}

		///<summary>Adressenquelle (Discovery Mechanismus)</summary>
		public ATServerDiscoverySource Source
		{
			get;
			set;
		}

		///<summary>Zugriffsart, wenn der Server Internet Zugriffe haben darf</summary>
		public ATServerDiscoveryAccessType AccessType
		{
			get;
			set;
		}

		///<summary>Debug</summary>
		public override string ToString()
		{
			return string.Format(
				"OriginalAddress: {0}, Address: {1}, Source: {2}, AccessType: {3}",
				this.OriginalAddress,
				this.Address,
				this.Source,
				this.AccessType
				);
		}
	}
}
