/*
 * Serializable snapshot of a week: its day groups, its exclusions and a time zone that is stored
 * only by its ID.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection.Public.DTOs
{
  [DataContract]
  public class ATScheduledWeekReadonlyDto : IExtensibleDataObject
  {
    [DataMember]
    public List<ATScheduledDaysDto> Days { get; set; }

    [DataMember]
    public List<ATScheduledExclusionDto> Exclusions { get; set; }

    /// <summary>
    /// Only the ID string is serialized, and the TimeZoneInfo is rebuilt on each get.
    /// </summary>
    [DataMember]
    private string _timeZoneInfoID = string.Empty;

    public TimeZoneInfo TimeZoneInfo 
    {
      get
      {
        // An empty ID, or an ID the system cannot resolve, yields UTC, because the lookup's
        // exceptions are swallowed.
        var tz = TimeZoneInfo.Utc;
        try
        {
          if(!string.IsNullOrWhiteSpace(_timeZoneInfoID))
          {
            tz = TimeZoneInfo.FindSystemTimeZoneById(_timeZoneInfoID);
          }
        }
        catch { }
        return tz;
      }
      set
      {
        // Null clears the ID, which then reads back as UTC.
        if(value == null)
        {
          _timeZoneInfoID = string.Empty;
          return;
        }
        _timeZoneInfoID = value.Id;
      }
    }

    public ExtensionDataObject ExtensionData
    {
      get;
      set;
    }
  }
}
