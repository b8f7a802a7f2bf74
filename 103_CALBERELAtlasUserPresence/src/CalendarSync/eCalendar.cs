namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
  /// <summary>
  /// Calendar type of a recurrence (same values as CalendarDatabase.CalendarType_t).
  /// </summary>
  public enum CalendarType
  {
    Default = 0,
    Gregorian = 1,
    GregorianUs = 2,
    Japan = 3,
    Taiwan = 4,
    Korea = 5,
    Hijri = 6,
    ThaiBuddhist = 7,
    Hebrew = 8,
    GregorianMeFrench = 9,
    GregorianArabic = 10,
    GregorianXlitEnglish = 11,
    GregorianXlitFrench = 12,
  }
  /// <summary>
  /// First day of the week (same values as System.DayOfWeek).
  /// </summary>
  public enum CalendarFirstDayOfWeek
  {
    Sunday = 0,
    Monday = 1,
    Tuesday = 2,
    Wednesday = 3,
    Thursday = 4,
    Friday = 5,
    Saturday = 6,
  }
}
