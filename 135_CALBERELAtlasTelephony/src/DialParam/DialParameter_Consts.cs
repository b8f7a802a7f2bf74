namespace CALBEREL.Atlas.Telephony.DialParam {
	/// <summary>
	/// Formats used to display numbers, but without area code / country code showen.
	/// If line country or area code required to remove it of the end result, it will be used.
	/// </summary>
	public enum ATTDPNumberDisplayFormat {

		/// <summary>
		/// Use format configured by AstDpCfgDialParameter::sTelephonyDisplayDefaultNumberFormat.
		/// Applies to the following properties of ISCLine for example:
		/// - Caption
		/// - CaptionName
		/// - CaptionShort
		/// </summary>
		Default, // value zero is overwriten by default number format on client-side (value is NOT used on server-side)

		/// <summary>
		/// This format produces "wreck-it-ralph ext. 12345 (+49 123 456-12345)" for both patterns below.
		/// This is the most common user-friendly format but with very long numbers. This is the only format
		/// which shows the +CC and 0ext format. Used to display numbers on the same exchange: the trunk access
		/// prefix is omitted and complete E.164 numbers are condensed into 0 + national + subscriber + extension
		/// number if the target number is determined to be on the same exchange network.
		/// </summary>
		CommonCanonical = 1,

		/// <summary>
		/// This format produces "wreck-it-ralph int. +49 123 456-12345 (ext. 12345)" for both patterns below.
		/// This format always loses any information of the trunk access prefix, so this format is also suitable
		/// for smartphone clients as well. This format is better parseable for automatic number changers as its first
		/// part is always the subscriber with CC, NDC and SN in a fixed format while the extension number
		/// might be omitted at times or is at least on the second position within the display number.
		/// </summary>
		CommonInternal = 2,

		/// <summary>
		/// This format produces "(030) 1234-12345" for pattern 1 and "1234-1234" for pattern 2
		/// This is the standard national calling format for calling within a country inlcuding the 
		/// area code prefix (0 + NDC) but not including the country code (CC) prefix.
		/// </summary>
		National = 3,

		/// <summary>
		/// This format produces "+49 30 1234-12345" for both patterns below.
		/// This is the standard international format which is valid in any country
		/// to reach a subscriber in any country worldwide. A call with this number is as expensive
		/// as any international call based on the country relation. THis format only applies to end
		/// terminated internal numbers.
		/// </summary>
		International = 4,

		/// <summary>
		/// This format produces the compact international number without separators for both patterns below.
		/// This is the more compact version of formatting the international number including the CC.
		/// Also, this format is known as E.164 and is then used by automatic number changers or to
		/// process the numbers by an application.
		/// </summary>
		E164 = 5,

		/// <summary>
		/// This format is the local representation of the CommonCanonical format. It produces
		/// something like "wreck-it-ralph int. (030) 1234 (ext. 12345)" if wreck-it-ralph is
		/// located on the same exchange network (450 123456 -> Berlin/Germany). If wreck-it-ralph
		/// is located outside of the local exchange network, the result number will look like
		/// "wreck-it-ralph int. (+49 30) 1234 (ext. 12345)". The trunk access prefix is omitted.
		/// This format is not suitable for smartphones as it is not globally unique and also not
		/// parseable with commercial number changers due to the mixed format used.
		/// </summary>
		CanonicalNational = 6,

		/// <summary>
		/// This format produces something like "wreck-it-ralph int. +49 30 1234 (ext. 12345)".
		/// The trunk access prefix is omitted. This format is not suitable for smartphones and
		/// and it not parseable for number changers due to the mixed format nature.
		/// </summary>
		CanonicalInternational = 7,


		/// <summary>
		/// Like all other numbers in this enum, this number format is not used to actually dial
		/// anything. It is only used for display purposes. This format can be configured with the
		/// guid of an AstDpCfgRegExpList on the AstDpCfgDialParameter::oRegExpListFormatter
		/// attribute, providing individual number format in the patterns applied to it.
		/// </summary>
		Custom = 8
	}

	/// <summary>
	/// These values are exchanged numerically, so keep each existing value fixed.
	/// </summary>
	public enum ATTDPTestNumberType {
		DisplayNumber = 0,
		PartnerNumber_Incoming = 1,
		PartnerNumber_Outgoing = 2,
		LineNumber = 3,
	}
}
