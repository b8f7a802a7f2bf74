/*
 * Holds a server settings identifier and its last-change time, with value equality on both; after
 * deserialization the timestamp is marked as UTC.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Settings
{
    [Serializable]
    public class ATServerSettings
    {
        public ATServerSettings(ATGuid guid, DateTime modifyTimeStamp)
        {
            this.Guid = guid;
            this.ModifyTimeStamp = modifyTimeStamp;
        }

        public ATGuid Guid
        {
            get;
            private set;
        }

        public DateTime ModifyTimeStamp { get; set; }

        public override bool Equals(object obj)
        {
            ATServerSettings serverSettings;

            if ((serverSettings = (obj as ATServerSettings)) == null)
                return false;

            // DateTime equality compares ticks only, so two stamps differing only in Kind are
            // equal.
            return this.Guid == serverSettings.Guid && this.ModifyTimeStamp == serverSettings.ModifyTimeStamp;
        }

        public override int GetHashCode()
        {
            // Adding as long before hashing avoids int overflow; the settable ModifyTimeStamp
            // feeds the hash too.
            return ((long)this.Guid.GetHashCode() + (long)this.ModifyTimeStamp.GetHashCode()).GetHashCode();
        }

        [OnDeserialized]
        private void OnDeserializedMethod(StreamingContext context)
        {
            // SpecifyKind only relabels the value; the clock time is not converted.
            this.ModifyTimeStamp = DateTime.SpecifyKind(this.ModifyTimeStamp, System.DateTimeKind.Utc);
        }

        public static bool operator ==(ATServerSettings obj1, ATServerSettings obj2)
        {
            // Casting to object keeps the null test from calling this operator again; two nulls
            // compare equal.
            if (((object)obj1) == null)
            {
                if (((object)obj2) == null)
                    return true;

                return false;
            }

            return obj1.Equals(obj2);
        }

        public static bool operator !=(ATServerSettings obj1, ATServerSettings obj2)
        {
            if (((object)obj1) == null)
            {
                if (((object)obj2) != null)
                    return true;

                return false;
            }

            return !obj1.Equals(obj2);
        }
    }
}
