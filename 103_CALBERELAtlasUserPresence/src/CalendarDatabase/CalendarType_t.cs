namespace CALBEREL.Atlas.UserPresence.CalendarDatabase
{
	/// <summary>
	///     Calendar of a recurrence pattern (Windows calendar identifiers), stored as one byte in the recurrence pattern blob.
	///     UNKNOWN: the source did not name a calendar (the default calendar).
	/// </summary>
	public enum CalendarType_t : byte
	{
		UNKNOWN = 0,
		Default = UNKNOWN,
		GREGORIAN = 1,
		GREGORIAN_US = 2,
		JAPAN = 3,
		TAIWAN = 4,
		KOREA = 5,
		HIJRI = 6,
		THAI = 7,
		HEBREW = 8,
		GREGORIAN_ME_FRENCH = 9,
		GREGORIAN_ARABIC = 10,
		GREGORIAN_XLIT_ENGLISH = 11,
		GREGORIAN_XLIT_FRENCH = 12,
		JULIAN = 13,
		JAPANESELUNISOLAR = 14,
		CHINESELUNISOLAR = 15,
		KOREANLUNISOLAR = 20,
		PERSIAN = 22,
		UMALQURA = 23,
	}
}
