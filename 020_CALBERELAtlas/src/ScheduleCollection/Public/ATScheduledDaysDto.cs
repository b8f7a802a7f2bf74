/*
 * Data-contract carrier for one day group: a flag set of weekdays plus a list of start/end pairs,
 * with extension data that keeps unknown members across round trips.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml.Serialization;

using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.ScheduleCollection;
using CALBEREL.Atlas.ScheduleCollection.Public;

namespace CALBEREL.Atlas.ScheduleCollection.Public
{
  [DataContract]
  public class ATScheduledDaysDto : IExtensibleDataObject
  {
    [DataMember]
    public ATScheduledDaysOfWeek Days { get; set; }

    [DataMember]
    public List<(DateTime, DateTime)> Times { get; set; }

    public ExtensionDataObject ExtensionData
    {
      get;
      set;
    }
  }
}
