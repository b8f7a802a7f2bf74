/*
 * Tracks whether one occurrence of a recurring appointment was deleted, modified or both, and
 * turns occurrences that have no matching exception entry into recurrence exceptions.
 * GetDeletedInstanceExceptions is the entry point: it fetches the appointment through the supplied
 * getter, asks GetInstancesWithoutAttachmentEntry which occurrences lack an entry, then runs each
 * of them through Convert. Matching uses exact DateTime equality between an entry's OriginalDate
 * and the dictionary key. Entries with no matching occurrence are logged as a short numbered
 * warning, and entries that match a deleted occurrence are marked cancelled in place.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace XpClientSyncOutlook.Redemption
{

  /// <summary>
  /// One occurrence date of a recurring appointment, with flags recording which exception lists it
  /// appeared in; both flags can be set at once.
  /// </summary>
  public class CalendarExceptionalInstanceDate
  {
    public CalendarExceptionalInstanceDate()
    {
      this.IsMemberOfDeletedInstanceDates = false;
      this.IsMemberOfModifiedInstanceDates = false;
    }
    /// <summary>
    /// Used as the dictionary key for matching; MailRecurrenceExceptionLoader sets it to
    /// InstanceDate truncated to the minute.
    /// </summary>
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
    /// Modified takes precedence over deleted: the flag pair (deleted true, modified true) gives
    /// false, and only (true, false) gives true.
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
    /// Returns null rather than an empty list when nothing is found or anything throws. Every
    /// occurrence without an attachment entry becomes one exception, so modified-only occurrences
    /// appear too, just without Cancelled set.
    /// </summary>
    public static List<RecurrenceException> GetDeletedInstanceExceptions(Dictionary<DateTime, CalendarExceptionalInstanceDate> a_exceptionalInstanceDates, List<RecurrenceException> a_exceptionalAttachments, Func<CalendarSourceAppointment> a_funcGetAppointment)
    {
      CalendarSourceAppointment appointment = null;
      // A missing or throwing getter leaves the appointment null; it is used only to build the
      // warning text.
      try
      {
        appointment = a_funcGetAppointment?.Invoke();
      }
      catch
      {

      }

      try
      {
        var instancesWithoutAttachments = GetInstancesWithoutAttachmentEntry(a_exceptionalInstanceDates, a_exceptionalAttachments, appointment);
        if (instancesWithoutAttachments == null) { return null; }
        if (instancesWithoutAttachments.Count < 1) { return null; }

        List<RecurrenceException> deletedInstances = new List<RecurrenceException>();

        foreach (var instanceDate in instancesWithoutAttachments)
        {
          var deletedInstanceException = Convert(instanceDate);
          deletedInstances.Add(deletedInstanceException);
          instanceDate.IsInstanceDeleted();
        }

        return deletedInstances;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }

      return null;
    }

    #region private recurrence exception

    /// <summary>
    /// Returns every dictionary value when there are no attachments at all; otherwise only values
    /// whose key equals no attachment's OriginalDate, skipping null values. A null or empty
    /// dictionary gives null.
    /// </summary>
    protected static List<CalendarExceptionalInstanceDate> GetInstancesWithoutAttachmentEntry(Dictionary<DateTime, CalendarExceptionalInstanceDate> a_exceptionalInstanceDates, List<RecurrenceException> a_exceptionalAttachments, CalendarSourceAppointment a_appointment)
    {
      CalendarSourceAppointment cal_appointment = a_appointment;
      if (a_exceptionalInstanceDates == null) { return null; }
      if (a_exceptionalInstanceDates.Count < 1) { return null; }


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

        List<CalendarExceptionalInstanceDate> instanceDatesWithoutAttachments = new List<CalendarExceptionalInstanceDate>();
        List<RecurrenceException> attachmentsWithoutInstances = new List<RecurrenceException>();
        HashSet<DateTime> instanceDatesUsedToMatchAttachment = new HashSet<DateTime>();

        foreach (RecurrenceException attachment in a_exceptionalAttachments)
        {
          if (attachment == null) { continue; }

          DateTime originalDate = attachment.OriginalDate;
          // Recorded even when no occurrence matches, because this set only serves to exclude keys
          // in the second loop.
          instanceDatesUsedToMatchAttachment.Add(originalDate);

          //find corresponding exceptional instance
          CalendarExceptionalInstanceDate exceptionalInstance;
          if (a_exceptionalInstanceDates.TryGetValue(originalDate, out exceptionalInstance))
          {//found
            if (exceptionalInstance.IsInstanceDeleted())
            {
              // Mutates the caller's attachment, so a deleted-only occurrence that also has an
              // attachment is reported through that attachment as cancelled.
              attachment.Cancelled = true;
            }
          }
          else
          {
            // Collected only for the warning log.
            attachmentsWithoutInstances.Add(attachment);
          }
        }
        logErrorReport(attachmentsWithoutInstances, cal_appointment);

        foreach (var pair in a_exceptionalInstanceDates)
        {
          DateTime normalizedInstanceDate = pair.Key;
          CalendarExceptionalInstanceDate exceptionalInstances = pair.Value;
          if (exceptionalInstances == null) { continue; }

          // For example, keys 09:00 and 10:00 with one attachment dated 09:00 leave only the 10:00
          // occurrence.
          if (instanceDatesUsedToMatchAttachment.Contains(normalizedInstanceDate)) { continue; }

          instanceDatesWithoutAttachments.Add(exceptionalInstances);
        }

        return instanceDatesWithoutAttachments;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return null;
    }

    protected static RecurrenceException Convert(CalendarExceptionalInstanceDate a_instanceDate)
    {
      if (a_instanceDate == null) { return null; }

      RecurrenceException recurrenceException = new RecurrenceException();
      // The normalized date, not the raw InstanceDate, becomes the original date.
      recurrenceException.OriginalDate = a_instanceDate.NormalizedInstanceDate;
      if (a_instanceDate.IsInstanceDeleted())
      {
        recurrenceException.Cancelled = true;
      }
      return recurrenceException;
    }


    private static string createErrorReport(List<RecurrenceException> recurrenceExceptions, CalendarSourceAppointment app)
    {
      if (recurrenceExceptions == null) { return ""; }
      if (recurrenceExceptions.Count < 1) { return ""; }
      // The appointment is only checked for null; its content is not used in the text.
      if (app == null) { return "CalendarSourceAppointment not provided for error report."; }

      int index = 0;
      StringBuilder sb = new StringBuilder();
      foreach (var recurrenceException in recurrenceExceptions)
      {
        if (recurrenceException == null) { continue; }
        string errorString = null;
        try
        {
          errorString = recurrenceException.ToDisplayString();
        }
        catch (Exception ex)
        {
          Logger.ERROR(ex);
        }

        if (errorString != null)
        {
          // Numbering counts only entries that produced text, so a null or throwing
          // ToDisplayString leaves no gap.
          index++;
          sb.Append($"{index}. ");
          sb.AppendLine(errorString);
        }

        // Stops after the fifth numbered line; seven entries yield lines "1. " through "5. ".
        if (index > 4) { break; }
      }

      return sb.ToString();
    }

    private static void logErrorReport(List<RecurrenceException> recurrenceExceptions, CalendarSourceAppointment app)
    {
      if (recurrenceExceptions == null) { return; }
      if (recurrenceExceptions.Count < 1) { return; }

      var errorReport = createErrorReport(recurrenceExceptions, app);
      Logger.WARNING($"Attachment recurrence exceptions not found in instance dates {errorReport}.");
    }



    /// <summary>
    /// Reads ATLog.Write on every access rather than caching it.
    /// </summary>
    protected static IATLog Logger
    {
      get { return ATLog.Write; }
    }

    #endregion

  }
}
