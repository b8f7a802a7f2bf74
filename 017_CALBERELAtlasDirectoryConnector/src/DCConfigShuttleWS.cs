/*
 * Holds configuration and status values in public fields so the whole object can be serialized and
 * passed along as one unit. Once deserialization finishes, a callback marks TimeStamp as UTC; the
 * class has no other logic.
 */
using System;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.DirectoryConnector
{
    [Serializable]
    public class DCConfigShuttleWS
    {
        public string Version;
        public bool Active;
        public bool Changed;
        public long Cycle;
        public DateTime TimeStamp;
        public string Description;
        public string DisplayName;
        public string DisplayNameTyp;
        public string Guid;
        public string PreliminaryGuid;
        public string LastError;
        public bool MayReadConfig;
        public bool MayWriteConfig;
        public string SmartClientName;
        public string ConfigAssemblyname;
        public bool ConfigWizzardActive;
        public string ConfigWizzardAssemblyName;
        public int CreationFlags;
        public string Status;
        public string Typ;
        public int PreFligthLogging;
        public string TimeProperties;
        public StringCollection AnonymousConfigString;
        public Int64 CyclesBeforeDelete;
        public StringCollection Resources;

        [OnDeserialized]
        void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind only changes the kind and leaves the clock value alone, so a stored
            // 10:00 stays 10:00 and is then read as 10:00 UTC, whatever kind it came back with.
            TimeStamp = DateTime.SpecifyKind(TimeStamp, DateTimeKind.Utc);
        }
    }
}
