/*
 * Data-contract object holding a PBX id and name, FindAll and WholeDay flags, an optional time and
 * an array of log tuples; everything else starts null or false.
 */
using System;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.TeamDesk;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Config;

namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
    [DataContract]
    public class CFGPBXLogsLogfiles : ATVisualParamObject
    {
        public CFGPBXLogsLogfiles()
        {
            FindAll = false;
            GuidPBX = null;
            Logs = null;
            Time = null;
            WholeDay = false;
        }

        [DataMember] public bool FindAll { get; set; }
        [DataMember] public ATGuid? GuidPBX { get; set; }
        [DataMember] public Tuple<string, string, string, DateTime>[] Logs { get; set; }
        [DataMember] public string NamePBX { get; set; }
        [DataMember] public DateTime? Time { get; set; }
        [DataMember] public bool WholeDay { get; set; }

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            // After deserialization Time is marked as UTC without shifting its clock value, so
            // 10:00 of unspecified kind becomes 10:00 UTC.
            if (Time != null && Time.HasValue)
            {
                Time = DateTime.SpecifyKind(Time.Value, DateTimeKind.Utc);
            }
        }

        public override string ToString()
        {
            // A null GuidPBX gives an empty string, because Nullable.ToString returns "" when no
            // value is set.
            return GuidPBX.ToString();
        }
    }
}
