namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// This enumeration defines the possible phone number formats according to ITU-T E.164, DIN 5008 and IETF RFCs
	/// </summary>
	public enum VDPhoneNumberFormat
	{
		/// <summary>
		/// Undefined number format
		/// </summary>
		NotDefined = -1,
		/// <summary>
		/// Unknown phone number format
		/// </summary>
		Unknown = 0,
		/// <summary>
		/// International without any separators, for instance '+4930123456'
		/// </summary>
		InternationalFlat = 1,
		/// <summary>
		/// International with all separators, for instance '+49(30)12 34 56-0'
		/// </summary>
		International = 2,
		/// <summary>
		/// National with all separators, for instance '030/123 456'
		/// </summary>
		National = 3,
		/// <summary>
		/// National without any any separators, for instance '030123456'
		/// </summary>
		NationalFlat = 4,
		/// <summary>
		/// Shortest format possible with all separators, for instance '456-3'
		/// </summary>
		Shortest = 5,
		/// <summary>
		/// Shortest format possible without any separators, for instance '4563'
		/// </summary>
		ShortestFlat = 6,
		/// <summary>
		/// Hashcode format without any separators, for instance 'CG9LR+6'
		/// </summary>
		Hashcode = 7,
		/// <summary>
		/// Dialable phone number format, for instance 'OL0'
		/// </summary>
		Dialable = 8,
		/// <summary>
		/// Format of the communication terminal: the Commander endpoint hands numbers on as the source holds them
		/// </summary>
		CommTerminal = 9,
		/// <summary>
		/// Network format, which the Commander endpoint's configuration forces: numbers as the source holds them
		/// </summary>
		Networkformat = 10
	}
}
