/*
 * Data-contract carrier for one exclusion: identity, name, description, start and end moments and
 * an annual flag, plus extension data for unknown members.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.ScheduleCollection.Public.DTOs
{
  [DataContract]
  public class ATScheduledExclusionDto : IExtensibleDataObject
  {
    [DataMember]
    public Guid ID { get; set; }

    [DataMember]
    public string Name { get; set; }

    [DataMember]
    public string Description { get; set; }

    [DataMember]
    public DateTime Start { get; set; }

    [DataMember]
    public DateTime End { get; set; }

    [DataMember]
    public bool Annual { get; set; }

    public ExtensionDataObject ExtensionData
    {
      get;
      set;
    }
  }
}
