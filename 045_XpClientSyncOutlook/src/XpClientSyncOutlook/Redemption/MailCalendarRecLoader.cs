/*
 * Turns raw recurrence-pattern bytes into the calendar database's recurrence blob in two steps.
 * Parse decodes the bytes into a wrapper pattern object, and CreateRecurrencePattern converts that
 * object into a RecurrencePatternBlob_t. The conversion maps each wrapper enum to its database
 * counterpart, with a fixed fallback for unmatched values, and copies dates and counts unchanged.
 * Every public entry point catches exceptions, logs a warning and returns null, so callers must
 * treat null as "no usable recurrence" and not as an error they will see thrown.
 */
using System;

namespace XpClientSyncOutlook.Redemption
{
  using CALBEREL.Atlas.UserPresence.CalendarSync;
  using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

  public class MailCalendarRecLoader
  {
    /// <summary>
    /// Any exception from the wrapper parser is logged and turned into a null result; a null result
    /// from the parser itself is passed through as is.
    /// </summary>
    public static UMSMAPICalWrapper.CalAppointmentRecurrencePattern Parse(byte[] a_recPatternBytes)
    {
      try
      {
        return UMSMAPICalWrapper.MAPICalParser.Parse(a_recPatternBytes);
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return null;
    }

    /// <summary>
    /// A null source gives null at once; any exception during conversion is logged and also gives
    /// null.
    /// </summary>
    public static RecurrencePatternBlob_t? CreateRecurrencePattern(UMSMAPICalWrapper.CalAppointmentRecurrencePattern a_sourcePattern)
    {
      if (a_sourcePattern == null)
      {
        return null;
      }
      try
      { 
        return loadRecurrencePattern(a_sourcePattern);
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return null;
    }

    /// <summary>
    /// Returns null when either the appointment pattern or its inner RecurrencePattern is missing;
    /// otherwise it builds a CalendarRecurrencePattern and lets RecurrencePatternBuilder produce
    /// the blob.
    /// </summary>
    private static RecurrencePatternBlob_t? loadRecurrencePattern(UMSMAPICalWrapper.CalAppointmentRecurrencePattern a_sourcePattern)
    {
      if (a_sourcePattern == null)
      {
        return null;
      }
      UMSMAPICalWrapper.CalRecurrencePattern recurrenceCl = a_sourcePattern.RecurrencePattern;
      if (recurrenceCl == null)
      { 
        return null;
      }
      try
      {
        DateTime endDate = recurrenceCl.EndDate;
        int nOccurrenceCount = recurrenceCl.OccurrenceCount;
        int nPeriod = recurrenceCl.Period;
        int nCalendarType = recurrenceCl.CalendarType;
        
        CalendarRecurrenceEndType recurrenceEndType = getRecurrenceEndType(recurrenceCl.EndType);
        CalendarFirstDayOfWeek firstDOW = getFirstDOW(recurrenceCl);
        CalendarRecurrenceFrequency frequency = getFrequency(recurrenceCl);
        CalendarRecurrencePatternType patternType = getPatternType(recurrenceCl);
        DateTime startDate = recurrenceCl.StartDate;
        DateTime firstDateTime = recurrenceCl.FirstDateTime;
        // Item1 is the pattern-specific value and Item2 the Nth value; both are 0 for pattern
        // types that carry neither.
        var pattern = getPatternTypeSpecific(recurrenceCl);

        CalendarRecurrencePattern crp = new CalendarRecurrencePattern();

        // SpecifyKind relabels the Kind without shifting the clock value, so the three dates keep
        // their wall-clock time but stop claiming to be UTC or local.
        crp.EndDate                 = DateTime.SpecifyKind(endDate, DateTimeKind.Unspecified);
        crp.OccurrenceCount         = nOccurrenceCount;
        crp.Period                  = nPeriod;
        crp.FirstDayOfWeek          = firstDOW;
        crp.FirstDateTime           = DateTime.SpecifyKind(firstDateTime, DateTimeKind.Unspecified);
        crp.StartDate               = DateTime.SpecifyKind(startDate, DateTimeKind.Unspecified);
        crp.RecurrenceFrequency     = frequency;
        crp.RecurrencePatternType   = patternType;
        crp.PatternSpecificPattern  = pattern.Item1;
        crp.PatternSpecificNth      = pattern.Item2;
        crp.RecurrenceEndType       = recurrenceEndType;
        crp.RecurrenceCalendarType  = getCalendarType(nCalendarType);
        
        // The builder is given null as its first argument, so the blob comes only from the fields
        // set on crp above.
        RecurrencePatternBlob_t? result = RecurrencePatternBuilder.Build(null, crp);
        return result;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return null;
    }

    /// <summary>
    /// Unmatched frequencies, and exceptions from reading the property, give
    /// CalendarRecurrenceFrequency.unknown instead of a real frequency.
    /// </summary>
    private static CalendarRecurrenceFrequency getFrequency(UMSMAPICalWrapper.CalRecurrencePattern a_pattern)
    {
      try
      {
        switch (a_pattern.RecurFrequency)
        {
          case UMSMAPICalWrapper.CalRecurFrequency.KCalDaily: { return CalendarRecurrenceFrequency.Daily; }
          case UMSMAPICalWrapper.CalRecurFrequency.KCalWeekly: { return CalendarRecurrenceFrequency.Weekly; }
          case UMSMAPICalWrapper.CalRecurFrequency.KCalMonthly: { return CalendarRecurrenceFrequency.Monthly; }
          case UMSMAPICalWrapper.CalRecurFrequency.KCalYearly: { return CalendarRecurrenceFrequency.Yearly; }
          default: break;
        }
      }
      catch
      { }
      return CalendarRecurrenceFrequency.unknown;
    }

    /// <summary>
    /// Unmatched pattern types, or an exception while reading the property, fall back to Day, so an
    /// odd source pattern is stored as a daily one.
    /// </summary>
    private static CalendarRecurrencePatternType getPatternType(UMSMAPICalWrapper.CalRecurrencePattern a_pattern)
    {
      try
      {
        switch (a_pattern.PatternType)
        {
          case UMSMAPICalWrapper.CalPatternType.PT_DAY: { return CalendarRecurrencePatternType.Day; }
          case UMSMAPICalWrapper.CalPatternType.PT_WEEK: { return CalendarRecurrencePatternType.Week; }
          case UMSMAPICalWrapper.CalPatternType.PT_MONTH: { return CalendarRecurrencePatternType.Month; }
          case UMSMAPICalWrapper.CalPatternType.PT_MONTHEND: { return CalendarRecurrencePatternType.MonthEnd; }
          case UMSMAPICalWrapper.CalPatternType.PT_HJMONTH: { return CalendarRecurrencePatternType.HJMonth; }
          case UMSMAPICalWrapper.CalPatternType.PT_HJMONTHEND: { return CalendarRecurrencePatternType.HJMonthEnd; }
          case UMSMAPICalWrapper.CalPatternType.PT_HJMONTHNTH: { return CalendarRecurrencePatternType.HJMonthNth; }
          case UMSMAPICalWrapper.CalPatternType.PT_MONTHNTH: { return CalendarRecurrencePatternType.MonthNth; }
          default: break;
        }
      }
      catch { }
      return CalendarRecurrencePatternType.Day;
    }

    /// <summary>
    /// There is no try block here, so an exception while reading PatternTypeSpecific or its members
    /// reaches the catch in loadRecurrencePattern, and the whole conversion returns null.
    /// </summary>
    private static Tuple<int, int> getPatternTypeSpecific(UMSMAPICalWrapper.CalRecurrencePattern a_pattern)
    {
      if (a_pattern == null)
      {
        return new Tuple<int, int>(0, 0);
      }

      UMSMAPICalWrapper.CalPatternTypeSpecific patternSpecific = a_pattern.PatternTypeSpecific;
 
      switch (a_pattern.PatternType)
      {
        // For example, a PT_MONTHNTH source with MonthRecurrencePattern 5 and N 2 yields (5, 2),
        // while PT_MONTH with the same values yields (5, 0).
        case UMSMAPICalWrapper.CalPatternType.PT_WEEK: { return new Tuple<int, int>(patternSpecific.WeekRecurrencePattern, 0); }
        case UMSMAPICalWrapper.CalPatternType.PT_MONTH: 
        case UMSMAPICalWrapper.CalPatternType.PT_HJMONTH:
        case UMSMAPICalWrapper.CalPatternType.PT_MONTHEND: 
        case UMSMAPICalWrapper.CalPatternType.PT_HJMONTHEND: { return new Tuple<int, int>(patternSpecific.MonthRecurrencePattern, 0); }
        case UMSMAPICalWrapper.CalPatternType.PT_HJMONTHNTH:
        case UMSMAPICalWrapper.CalPatternType.PT_MONTHNTH: { return new Tuple<int,int>(patternSpecific.MonthRecurrencePattern,  patternSpecific.N); }
        default: break;
      }
      return new Tuple<int, int>(0, 0);
    }

    /// <summary>
    /// Unmatched values, and exceptions from reading FirstDOW, default to Sunday.
    /// </summary>
    private static CalendarFirstDayOfWeek  getFirstDOW(UMSMAPICalWrapper.CalRecurrencePattern a_pattern)
    {
      try
      {
        switch (a_pattern.FirstDOW)
        {
          case UMSMAPICalWrapper.CalFirstDOW.KCalSunday: { return CalendarFirstDayOfWeek.Sunday; }
          case UMSMAPICalWrapper.CalFirstDOW.KCalMonday: { return CalendarFirstDayOfWeek.Monday; }
          case UMSMAPICalWrapper.CalFirstDOW.KCalTuesday: { return CalendarFirstDayOfWeek.Tuesday; }
          case UMSMAPICalWrapper.CalFirstDOW.KCalWednesday: { return CalendarFirstDayOfWeek.Wednesday; }
          case UMSMAPICalWrapper.CalFirstDOW.KCalThursday: { return CalendarFirstDayOfWeek.Thursday; }
          case UMSMAPICalWrapper.CalFirstDOW.KCalFriday: { return CalendarFirstDayOfWeek.Friday; }
          case UMSMAPICalWrapper.CalFirstDOW.KCalSaturday: { return CalendarFirstDayOfWeek.Saturday; }
          default: break;
        }
      }
      catch
      { }
      return CalendarFirstDayOfWeek.Sunday;
    }

    /// <summary>
    /// Only the two listed codes select an explicit end type; every other value, including 0, is
    /// treated as a pattern with no end.
    /// </summary>
    private static CalendarRecurrenceEndType getRecurrenceEndType(int a_endType)
    {
      switch (a_endType)
      {
        case 0x2021: { return CalendarRecurrenceEndType.EndAfterDate; }
        case 0x2022: { return CalendarRecurrenceEndType.EndAfterOccurrences; }
        default: break;
      }
      return CalendarRecurrenceEndType.NoEnd;
    }

    /// <summary>
    /// Enum.IsDefined admits only values that match a declared CalendarType member; any other
    /// integer gives CalendarType.Default.
    /// </summary>
    private static CalendarType getCalendarType(int nCalendarType)
    {
      try
      {
        if (Enum.IsDefined(typeof(CalendarType), (int)nCalendarType))
        {
          return (CalendarType) nCalendarType;
        }
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return CalendarType.Default;
    }

    /// <summary>
    /// Drops seconds and sub-second parts and keeps Kind, so 10:30:45.500 becomes 10:30:00.
    /// </summary>
    private static DateTime getNormalized(DateTime a_src)
    {
      return new DateTime(a_src.Year, a_src.Month, a_src.Day, a_src.Hour, a_src.Minute, 0, a_src.Kind);
    }

    /// <summary>
    /// Each read returns ATLog.Write; the class holds no logger state of its own.
    /// </summary>
    protected static CALBEREL.Atlas.Log.IATLog Logger { get { return ATLog.Write; } }

  }
}
