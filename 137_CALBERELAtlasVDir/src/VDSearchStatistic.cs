using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Search statistic of an adapter or endpoint, as handed out by its admin interface.
    /// </summary>
    [Serializable]
    [DataContract]
    public class VDSearchStatistic
    {
        [DataMember]
        public bool CacheEnabled { get; set; }

        [DataMember]
        public long SearchCount { get; set; }

        [DataMember]
        public long ResultCount { get; set; }

        [DataMember]
        public long CacheResultCount { get; set; }

        /// <summary>Summed duration of the counted searches in milliseconds.</summary>
        [DataMember]
        public long DurationTotal { get; set; }
    }
}
