/*
 * Holds the serializable result of a meeting data request: an overall Result plus optional
 * per-meeting items, copied deeply by Clone. Because the constructor is private, callers create
 * instances through New or Empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    [DataContract]
    public sealed class ATCMeetingDataResultDto : IExtensibleDataObject, ICloneable
    {
        private ATCMeetingDataResultDto()
        {
        }
        
        public static ATCMeetingDataResultDto New => new ATCMeetingDataResultDto();
        
        public static ATCMeetingDataResultDto Empty(ATCMeetingDataResult? result = null)
        {
            return new ATCMeetingDataResultDto
            {
                Result = result.GetValueOrDefault(),
            };
        }

        /// <summary>
        /// Empty means a zero Result and no item list; an empty but non-null list does not count.
        /// HasRoom looks only at the first item.
        /// </summary>
        public bool IsEmpty => Result == 0 && Items == null;
        public bool HasRoom => Items?.Count > 0 && Items[0].Rooms?.Count > 0;

        [DataMember]
        public ATCMeetingDataResult Result { get; set; }

        [DataMember]
        public List<ATCMeetingDataResultItemDto> Items { get; set; }

        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Items are cloned one by one, and a null list stays null. ExtensionData is not copied.
        /// </summary>
        public ATCMeetingDataResultDto Clone()
        {
            return new ATCMeetingDataResultDto
            { 
                Result = Result,
                Items = Items?.Select(x => x.Clone()).ToList(),
            };
        }
        
        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
