/*
 * Builds the set of exceptional instances of a recurring appointment and turns it into
 * RecurrenceException entries. CreateExceptionalInstanceDates merges the deleted and modified
 * instance-date lists into one dictionary keyed by the date cut to whole minutes, and sets a
 * membership flag for each list on the shared entry. CalendarExceptionalInstanceDate holds those
 * flags and decides whether an instance counts as deleted. GetDeletedInstanceExceptions then
 * matches the dictionary against exception attachments by original date: attachments that match a
 * deleted instance are marked cancelled in place, and instances with no attachment become new
 * RecurrenceException entries. Failures are logged and reported as null, not thrown.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace XpClientSyncOutlook.Redemption
{
  using CALBEREL.Atlas.UserPresence.CalendarSync;
  using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

  public class MailRecurrenceExceptionLoader
  {
    /// <summary>
    /// Returns null when the source pattern or its inner pattern is missing, when building the
    /// dictionary fails, or when no instance dates are found.
    /// </summary>
    public static Dictionary<DateTime, CalendarExceptionalInstanceDate> CreateExceptionalInstanceDates(UMSMAPICalWrapper.CalAppointmentRecurrencePattern a_sourcePattern)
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
        return getExceptionalDates(recurrenceCl);
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return null;
    }

    /// <summary>
    /// Returns null when both lists are null, when either list cannot be merged, or when the merged
    /// dictionary is empty, so a non-null result always holds at least one entry.
    /// </summary>
    private static Dictionary<DateTime, CalendarExceptionalInstanceDate> getExceptionalDates(UMSMAPICalWrapper.CalRecurrencePattern a_calRecurrencePattern)
    {
      if (a_calRecurrencePattern == null)
      {
        return null;
      }
      List<UMSMAPICalWrapper.CalInstanceDate> modifiedInstanceDates = a_calRecurrencePattern.ModifiedInstanceDates;
      List<UMSMAPICalWrapper.CalInstanceDate> deletedInstanceDates = a_calRecurrencePattern.DeletedInstanceDates;

      if (deletedInstanceDates == null && modifiedInstanceDates == null)
      {
        return null;
      }

      try
      {
        Dictionary<DateTime, CalendarExceptionalInstanceDate> result = new Dictionary<DateTime, CalendarExceptionalInstanceDate>();

        // Deleted dates are merged first and modified dates second; a date in both lists shares
        // one entry with both flags set, which IsInstanceDeleted then reads as modified, not
        // deleted.
        bool deletedAdded = addInstanceDatesMembership(result, deletedInstanceDates, (CalendarExceptionalInstanceDate exceptionalInstance) =>
        {
          // The callback returns true even for a null entry, so with these lambdas only an
          // exception can make a merge fail.
          if (exceptionalInstance == null) return true;
          exceptionalInstance.IsMemberOfDeletedInstanceDates = true;
          return true;
        });

        bool modifiedAdded = addInstanceDatesMembership(result, modifiedInstanceDates, (CalendarExceptionalInstanceDate exceptionalInstance) =>
        {
          if (exceptionalInstance == null) return true;
          exceptionalInstance.IsMemberOfModifiedInstanceDates = true;
          return true;
        });

        if (!deletedAdded || !modifiedAdded)
        {
          return null;
        }

        if (result.Count < 1)
        {
          return null;
        }

        return result;
      }
      catch
      { }

      return null;
    }

    /// <summary>
    /// A null or empty list counts as success with nothing added. A null callback, a callback
    /// returning false, or an exception gives false, and entries added before that point stay in
    /// the dictionary.
    /// </summary>
    private static bool addInstanceDatesMembership(Dictionary<DateTime, CalendarExceptionalInstanceDate> a_exceptionalDates, List<UMSMAPICalWrapper.CalInstanceDate> a_instanceDates, Func<CalendarExceptionalInstanceDate, bool> a_funcSetFlagOnInstanceDate)
    {
      if (a_instanceDates == null)
      {
        return true;
      }

      if (a_instanceDates.Count < 1)
      {
        return true;
      }
  
      Func<CalendarExceptionalInstanceDate, bool> setFlagFunction = a_funcSetFlagOnInstanceDate;

      if (setFlagFunction == null)
      {
        return false;
      }

      try
      {
        foreach (UMSMAPICalWrapper.CalInstanceDate instanceDateOrg in a_instanceDates)
        {
          if (instanceDateOrg != null)
          {
            DateTime instanceDate = instanceDateOrg.Value;
            // Keying by minute makes two source dates that differ only in seconds share one entry;
            // the entry keeps the InstanceDate of the first one seen.
            DateTime normalized = GetNormalized(instanceDate);

            CalendarExceptionalInstanceDate exceptionalInstanceDate = null;
            if (a_exceptionalDates.TryGetValue(normalized, out exceptionalInstanceDate))
            {
              if (setFlagFunction(exceptionalInstanceDate))
              {
                continue;
              }
              else
              {
                return false;
              }
            }
            else
            {
              exceptionalInstanceDate = new CalendarExceptionalInstanceDate();
              exceptionalInstanceDate.NormalizedInstanceDate = normalized;
              exceptionalInstanceDate.InstanceDate = instanceDate;

              if (!setFlagFunction(exceptionalInstanceDate))
              {
                return false;
              }
              // The entry is added only after the flag is set, so a rejected entry never reaches
              // the dictionary.
              a_exceptionalDates.Add(normalized, exceptionalInstanceDate);
            }
          }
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
    /// For example, 2:15:59 PM becomes 2:15:00 PM with the same Kind.
    /// </summary>
    protected static DateTime GetNormalized(DateTime a_src)
    {
      return new DateTime(a_src.Year, a_src.Month, a_src.Day, a_src.Hour, a_src.Minute, 0, a_src.Kind);
    }

    protected static CALBEREL.Atlas.Log.IATLog Logger { get { return ATLog.Write; } }
  }

  /// <summary>
  /// One exceptional occurrence, keyed by its minute-truncated date, with flags for the source
  /// lists it appeared in.
  /// </summary>
  public class CalendarExceptionalInstanceDate
  {
    public CalendarExceptionalInstanceDate()
    {
      IsMemberOfDeletedInstanceDates = false;
      IsMemberOfModifiedInstanceDates = false;
    }

    public DateTime NormalizedInstanceDate { get; set; }

    public DateTime InstanceDate { get; set; }

    public bool IsMemberOfDeletedInstanceDates { get; set; }

    public bool IsMemberOfModifiedInstanceDates { get; set; }

    public bool IsInstanceModified()
    {
      if (IsMemberOfModifiedInstanceDates)
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// True only for an instance that is in the deleted list and not also in the modified list;
    /// being in both counts as modified.
    /// </summary>
    public bool IsInstanceDeleted()
    {
      if (!IsMemberOfDeletedInstanceDates)
      {
        return false;
      }

      if (IsMemberOfModifiedInstanceDates)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Converts every exceptional instance that has no matching attachment into a
    /// RecurrenceException, marking it cancelled when the instance is deleted. Returns null when
    /// there is no such instance or on failure.
    /// </summary>
    public static List<RecurrenceException> GetDeletedInstanceExceptions(Dictionary<DateTime, CalendarExceptionalInstanceDate> a_exceptionalInstanceDates, List<RecurrenceException> a_exceptionalAttachments, Func<CalendarSourceAppointment> a_funcGetAppointment)
    { 
      try
      {
        // The getter is invoked but its result is not kept, and anything it throws is swallowed so
        // the conversion below still runs.
        Func<CalendarSourceAppointment> funcAppGetter = a_funcGetAppointment;
        if (funcAppGetter != null) funcAppGetter();
      }
      catch
      { }

      try
      {
        // The appointment is passed as null, so when attachment dates are missing from the
        // dictionary, the logged report holds only the "not provided" message and not the
        // attachments.
        List<CalendarExceptionalInstanceDate> modifiedInstancesWithoutAttachment = GetInstancesWithoutAttachmentEntry(a_exceptionalInstanceDates, a_exceptionalAttachments, null);

        if (modifiedInstancesWithoutAttachment == null)
        {
          return null;
        }

        if (modifiedInstancesWithoutAttachment.Count < 1)
        {
          return null;
        }
      
        List<RecurrenceException> result = new List<RecurrenceException>();

        // Every leftover instance is converted, both deleted and modified-only ones; Convert
        // decides Cancelled per entry.
        foreach (CalendarExceptionalInstanceDate modifiedInstanceWithoutAttachment in modifiedInstancesWithoutAttachment)
        {
          RecurrenceException transformed = Convert(modifiedInstanceWithoutAttachment);
          result.Add(transformed);
          modifiedInstanceWithoutAttachment.IsInstanceDeleted();
        }
        return result;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }

      return null;
    }

    /// <summary>
    /// With no attachments, every instance counts as lacking one. Otherwise this also sets
    /// Cancelled on the caller's attachment objects whose date matches a deleted instance, so
    /// callers see that side effect on their list.
    /// </summary>
    protected static List<CalendarExceptionalInstanceDate> GetInstancesWithoutAttachmentEntry(Dictionary<DateTime, CalendarExceptionalInstanceDate> a_exceptionalInstanceDates, List<RecurrenceException> a_exceptionalAttachments, CalendarSourceAppointment a_appointment)
    {
      CalendarSourceAppointment appointment = a_appointment;
  
      if (a_exceptionalInstanceDates == null)
      {
        return null;
      }

      if (a_exceptionalInstanceDates.Count < 1)
      {
        return null;
      }

      try
      {
        if (a_exceptionalAttachments == null)
        {
          return a_exceptionalInstanceDates.Values.ToList();
        }

        if (a_exceptionalAttachments.Count < 1)
        {
          return a_exceptionalInstanceDates.Values.ToList();
        }

        List<CalendarExceptionalInstanceDate> result = new List<CalendarExceptionalInstanceDate>();
        List<RecurrenceException> missingShadowedAttachments = new List<RecurrenceException>();

        HashSet<DateTime> originalAttachmentDates = new HashSet<DateTime>();

        foreach (RecurrenceException attachment in a_exceptionalAttachments)
        {
          if (attachment != null)
          {
            DateTime originalDate = attachment.OriginalDate;
            originalAttachmentDates.Add(originalDate);
            
            CalendarExceptionalInstanceDate exceptionalInstance = null;
            // The lookup uses OriginalDate as is, while dictionary keys are cut to whole minutes,
            // so an attachment whose date has seconds finds no entry and is reported as missing.
            if (a_exceptionalInstanceDates.TryGetValue(originalDate, out exceptionalInstance))
            {
              if (exceptionalInstance.IsInstanceDeleted())
              {
                attachment.Cancelled = true;
              }
            }
            else
            {
              missingShadowedAttachments.Add(attachment);
            }
          }
        }

        logErrorReport(missingShadowedAttachments, appointment);

        // For example, with instances at 9:00 on the 3rd and 10th and one attachment for the 3rd,
        // only the 10th is returned.
        foreach (KeyValuePair<DateTime, CalendarExceptionalInstanceDate> kvp in a_exceptionalInstanceDates)
        {
          DateTime instanceDate = kvp.Key;
          CalendarExceptionalInstanceDate exceptionalInstanceDate = kvp.Value;
          if (exceptionalInstanceDate != null)
          {
            if (!originalAttachmentDates.Contains(instanceDate))
            {
              result.Add(exceptionalInstanceDate);
            }
          }
        }

        return result;
      }
      catch (Exception ex)
      { 
        Logger.WARNING(ex);
      }

      return null;
    }

    /// <summary>
    /// OriginalDate takes the minute-truncated date, not the raw InstanceDate.
    /// </summary>
    protected static RecurrenceException Convert(CalendarExceptionalInstanceDate a_instanceDate)
    {
      if (a_instanceDate == null)
      {
        return null;
      }

      RecurrenceException result = new RecurrenceException();
      result.OriginalDate = a_instanceDate.NormalizedInstanceDate;

      if (a_instanceDate.IsInstanceDeleted())
      {
        result.Cancelled = true;
      }
         
      return result;
    }

    /// <summary>
    /// Returns an empty string for a null or empty list and a fixed message when no appointment is
    /// given. Otherwise it numbers the display strings, skipping nulls and entries whose
    /// ToDisplayString throws.
    /// </summary>
    private static string createErrorReport(List<RecurrenceException> recurrenceExceptions, CalendarSourceAppointment app)
    {
      if (recurrenceExceptions == null)
      {
        return "";
      }

      if (recurrenceExceptions.Count < 1)
      {
        return "";
      }

      if (app == null)
      {
        return "CalendarSourceAppointment not provided for error report.";
      }

      int unCount = 0;

      System.Text.StringBuilder sbResult = new System.Text.StringBuilder();


      foreach (RecurrenceException recurrenceException in recurrenceExceptions)
      {
        if (recurrenceException != null)
        {
          string sDispString = null;
          try
          {
            sDispString = recurrenceException.ToDisplayString();
          }
          catch (Exception ex)
          {
            Logger.ERROR(ex);
          }
          if (sDispString != null)
          {
            ++unCount;
            sbResult.Append(String.Format("{0}. ", unCount));
            sbResult.AppendLine(sDispString);
          }
          // The check follows the increment, so the loop stops after the fifth listed entry.
          if(unCount > 4)
          {
            break;
          }
        }
      }
      return sbResult.ToString();
    }

    /// <summary>
    /// Logs only when the list has entries, so the common case of all attachments matching writes
    /// nothing.
    /// </summary>
    private static void logErrorReport(List<RecurrenceException> recurrenceExceptions, CalendarSourceAppointment app)
    {
      if (recurrenceExceptions == null)
      {
        return;
      }

      if (recurrenceExceptions.Count < 1)
      {
        return;
      }

      string errReport = createErrorReport(recurrenceExceptions, app);
      Logger.WARNING(String.Format("Attachment recurrence exceptions not found in instance dates {0}.", errReport));
    }

    protected static CALBEREL.Atlas.Log.IATLog Logger { get { return ATLog.Write; } }

  }

}
