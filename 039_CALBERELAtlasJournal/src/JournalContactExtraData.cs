/*
 * Holds three string identifiers for a contact and serializes them by hand through ISerializable,
 * reading and writing the same three keys.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Journal
{
    [Serializable]
    public class JournalContactExtraData : ISerializable
    {
        public string AdressatenId { get; set; }
        public string SyncId { get; set; }
        public string DataSource { get; set; }

        public JournalContactExtraData()
        {
        }

        /// <summary>
        /// Ordinal string comparison of all three fields, where two nulls count as equal; a null
        /// a_other gives false.
        /// </summary>
        public bool IsEqual(JournalContactExtraData a_other)
        {
            if (a_other == null)
                return false;

            return this.AdressatenId == a_other.AdressatenId &&
                   this.SyncId == a_other.SyncId &&
                   this.DataSource == a_other.DataSource;
        }

        /// <summary>
        /// Deserialization constructor. GetString throws SerializationException for a missing key,
        /// so the data must carry the names written by GetObjectData.
        /// </summary>
        protected JournalContactExtraData(SerializationInfo a_info, StreamingContext a_context)
        {
            AdressatenId = a_info.GetString("AdressatenId");
            SyncId = a_info.GetString("SyncId");
            DataSource = a_info.GetString("DataSource");
        }
        public void GetObjectData(SerializationInfo a_info, StreamingContext a_context)
        {
            a_info.AddValue("AdressatenId", AdressatenId);
            a_info.AddValue("SyncId", SyncId);
            a_info.AddValue("DataSource", DataSource);
        }
    }
}
