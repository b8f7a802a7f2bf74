/*
 * Holds the data of one contact-resolution job as eleven strings and converts it to and from a
 * single semicolon-separated line. The field order of that line is fixed by Splitted_Offsets, so
 * Serialize and Try_Deserialize must change together. Equality compares field values, and JobList
 * uses it to skip a job that is already queued or running.
 */
using System;

namespace CALBEREL.ControlCTI.XPhone.ResolveContact
{
  internal class Job
  {
    #region Create_deep_Copy

    /// <summary>
    /// Copies all eleven properties into a new Job. They are immutable strings, so the copy shares
    /// no mutable state with the source. A null source throws NullReferenceException.
    /// </summary>
    public static Job Create_deep_Copy(Job a_source)
    {
      return new Job()
             {
               CallerId = a_source.CallerId,
               CallerName = a_source.CallerName,
               CallerNumber = a_source.CallerNumber,
               Date = a_source.Date,
               DocPages = a_source.DocPages,
               EntryId = a_source.EntryId,
               Kind = a_source.Kind,
               Period = a_source.Period,
               PhoneSettings = a_source.PhoneSettings,
               StoreId = a_source.StoreId,
               Time = a_source.Time
             };
    }

    #endregion

    public Job()
    {
      // Every property starts as an empty string rather than null, so Serialize of a fresh job
      // yields ten semicolons and no text.
      Kind = string.Empty;
      CallerNumber = string.Empty;
      EntryId = string.Empty;
      StoreId = string.Empty;
      PhoneSettings = string.Empty;
      Date = string.Empty;
      Time = string.Empty;
      DocPages = string.Empty;
      Period = string.Empty;
      CallerName = string.Empty;
      CallerId = string.Empty;
    }

    #region Data

    public string Kind { get; set; }
    public string CallerNumber { get; set; }
    public string EntryId { get; set; }
    public string StoreId { get; set; }
    public string PhoneSettings { get; set; }
    public string Date { get; set; }
    public string Time { get; set; }
    public string DocPages { get; set; }
    public string Period { get; set; }
    public string CallerName { get; set; }
    public string CallerId { get; set; }

    #endregion

    #region Serialize

    /// <summary>
    /// Index of each field in the split line; it must match the order of the placeholders in
    /// Serialize.
    /// </summary>
    enum Splitted_Offsets
    {
      CallerNumber = 0,
      Kind = 1,
      EntryId = 2,
      StoreId = 3,
      CallerId = 4,
      PhoneSettings = 5,
      Date = 6,
      Time = 7,
      Period = 8,
      DocPages = 9,
      CallerName = 10
    }

    public string Serialize()
    {
      return $"{CallerNumber};{Kind};{EntryId};{StoreId};{CallerId};{PhoneSettings};{Date};{Time};{Period};{DocPages};{CallerName}";
    }

    public static bool Try_Deserialize(string a_serialized, Action<Job> out_job, Action<Exception> out_Exception)
    {
      // Null or empty input returns false without invoking either callback.
      if (string.IsNullOrEmpty(a_serialized)) { return false; }
      var isOk = false;

      try
      {
        // A line with fewer than eleven parts throws IndexOutOfRangeException in the indexing
        // below. That exception is reported through out_Exception and the method returns false.
        // Parts beyond the eleventh are ignored.
        var splitted = a_serialized.Split(new[] { ';' });
        out_job(new Job()
                {
                  CallerId = splitted[(int)Splitted_Offsets.CallerId],
                  CallerName = splitted[(int)Splitted_Offsets.CallerName],
                  CallerNumber = splitted[(int)Splitted_Offsets.CallerNumber],
                  Date = splitted[(int)Splitted_Offsets.Date],
                  DocPages = splitted[(int)Splitted_Offsets.DocPages],
                  EntryId = splitted[(int)Splitted_Offsets.EntryId],
                  Kind = splitted[(int)Splitted_Offsets.Kind],
                  Period = splitted[(int)Splitted_Offsets.Period],
                  PhoneSettings = splitted[(int)Splitted_Offsets.PhoneSettings],
                  StoreId = splitted[(int)Splitted_Offsets.StoreId],
                  Time = splitted[(int)Splitted_Offsets.Time]
                });

        isOk = true;
      }
      catch (Exception ex) { out_Exception(ex); }
      return isOk;
    }

    #endregion

    #region Equals

    /// <summary>
    /// Compares ten of the eleven properties with ordinal string equality. CallerId is not
    /// compared, so two jobs differing only in CallerId count as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (!(obj is Job)) { return false; }
      var job = obj as Job;

      return (job.CallerName == CallerName
              && job.CallerNumber == CallerNumber
              && job.Date == Date
              && job.DocPages == DocPages
              && job.EntryId == EntryId
              && job.Kind == Kind
              && job.Period == Period
              && job.PhoneSettings == PhoneSettings
              && job.StoreId == StoreId
              && job.Time == Time);
    }

    #endregion

    #region GetHashCode

    public override int GetHashCode() { return base.GetHashCode(); }

    #endregion
  }
}
