/*
 * Builds a dictionary of exceptional occurrence dates from a recurrence pattern's deleted and
 * modified date lists, keyed by each date truncated to the minute. CreateExceptionalInstanceDates
 * unwraps the pattern, and getExceptionalDates fills the dictionary by running
 * addInstanceDatesMembership twice, deleted list first and modified list second, each time with a
 * callback that sets one flag. A date on both lists ends up as one entry with both flags set. Any
 * failure or an empty result yields null instead of a partial or empty dictionary.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UMSMAPICalWrapper;

namespace XpClientSyncOutlook.Redemption
{
  public class MailRecurrenceExceptionLoader
  {
    /// <summary>
    /// Returns null for a null pattern, a null inner pattern, or a logged exception.
    /// </summary>
    public static Dictionary<DateTime, CalendarExceptionalInstanceDate> CreateExceptionalInstanceDates(CalAppointmentRecurrencePattern a_sourcePattern)
    {
      if (a_sourcePattern == null) { return null; }

      var calRecurrencePattern = a_sourcePattern.RecurrencePattern;
      if (calRecurrencePattern == null) { return null; }

      try
      {
        return getExceptionalDates(calRecurrencePattern);
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }

      return null;
    }

    private static Dictionary<DateTime, CalendarExceptionalInstanceDate> getExceptionalDates(CalRecurrencePattern a_calRecurrencePattern)
    {
      if (a_calRecurrencePattern == null) { return null; }

      List<CalInstanceDate> modifiedInstanceDates = a_calRecurrencePattern.ModifiedInstanceDates;
      List<CalInstanceDate> deletedInstanceDates = a_calRecurrencePattern.DeletedInstanceDates;

      // A single null list is accepted, since addInstanceDatesMembership treats it as nothing to
      // add.
      if (deletedInstanceDates == null && modifiedInstanceDates == null) { return null; }
      // Exceptions in this block are swallowed without logging.
      try
      {
        Dictionary<DateTime, CalendarExceptionalInstanceDate> exceptionalDates = new Dictionary<DateTime, CalendarExceptionalInstanceDate>();
        // The callbacks ignore null and always return true, so a false result can only come from
        // an exception inside addInstanceDatesMembership.
        bool deletedAdded = addInstanceDatesMembership(exceptionalDates, deletedInstanceDates, (CalendarExceptionalInstanceDate exceptionalInstance) =>
        {
          if (exceptionalInstance == null) { return true; }
          exceptionalInstance.IsMemberOfDeletedInstanceDates = true;
          return true;
        });
        bool modifiedAdded = addInstanceDatesMembership(exceptionalDates, modifiedInstanceDates, (CalendarExceptionalInstanceDate exceptionalInstance) =>
        {
          if (exceptionalInstance == null) { return true; }
          exceptionalInstance.IsMemberOfModifiedInstanceDates = true;
          return true;
        });

        if (!deletedAdded || !modifiedAdded) { return null; }

        if (exceptionalDates.Count < 1) { return null; }

        return exceptionalDates;
      }
      catch
      {
      }

      return null;
    }


    #region private calendar' exceptional instances

    /// <summary>
    /// Returns true for a null or empty list so a missing list does not fail the merge; returns
    /// false on a null callback, a refused flag or an exception, possibly after some entries were
    /// already added.
    /// </summary>
    private static bool addInstanceDatesMembership(Dictionary<DateTime, CalendarExceptionalInstanceDate> a_exceptionalDates, List<CalInstanceDate> a_instanceDates, Func<CalendarExceptionalInstanceDate, bool> a_funcSetFlagOnInstanceDate)
    {
      if (a_instanceDates == null) { return true; }
      if (a_instanceDates.Count < 1) { return true; }
      Func<CalendarExceptionalInstanceDate, bool> funcSetFlag = a_funcSetFlagOnInstanceDate;
      if (funcSetFlag == null) { return false; }

      try
      {
        //collect the list of exceptional appointments 
        foreach (CalInstanceDate instanceDate in a_instanceDates)
        {
          if (instanceDate == null) { continue; }

          DateTime rawDate = instanceDate.Value;
          DateTime nDate = GetNormalized(rawDate);

          CalendarExceptionalInstanceDate exceptionalInstance;
          // Two raw dates in the same minute, such as 09:30:10 and 09:30:50, share one entry that
          // keeps the first raw date.
          if (a_exceptionalDates.TryGetValue(nDate, out exceptionalInstance))
          {//already exists, set flag
            if (funcSetFlag(exceptionalInstance)) { continue; }
            return false;
          }

          //create new instance
          exceptionalInstance = new CalendarExceptionalInstanceDate();
          exceptionalInstance.NormalizedInstanceDate = nDate;
          exceptionalInstance.InstanceDate = rawDate;
          // The flag is set before Add, so a rejected entry never enters the dictionary.
          if (!funcSetFlag(exceptionalInstance)) { return false; }
          a_exceptionalDates.Add(nDate, exceptionalInstance);
        }

        return true;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return false;
    }


    /// <summary>
    /// Drops seconds and sub-second ticks but keeps Kind; 09:30:45.500 becomes 09:30:00.
    /// </summary>
    protected static DateTime GetNormalized(DateTime a_src)
    {
      return new DateTime(a_src.Year, a_src.Month, a_src.Day, a_src.Hour, a_src.Minute, 0, a_src.Kind);
    }


    protected static IATLog Logger
    {
      get { return ATLog.Write; }
    }

    #endregion

  }
}
