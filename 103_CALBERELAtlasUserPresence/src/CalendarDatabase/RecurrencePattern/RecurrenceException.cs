/*
 * Describes how one occurrence of a recurring series differs from the regular pattern. It is
 * matched by its original date and either cancels that occurrence or carries replacement values in
 * nullable fields, where null keeps the series value. The data-contract attributes let ToXml and
 * FromXml round-trip it as XML, and Clone copies it with an optional deep copy of the changed
 * members.
 */
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern
{
    [DataContract()]
    public class RecurrenceException
    {
        /// <summary>
        /// This is the unadjusted start date without any adjustment for timezone etc.
        /// (midnight of the day that the meeting would start on, without the recurrence exception)
        /// </summary>
        [DataMember()]
        public DateTime OriginalDate { get; set; }

        [DataMember()]
        public string ChangedSubject { get; set; }

        [DataMember()]
        public string ChangedLocation { get; set; }

        [DataMember()]
        public bool? ChangedAllDayEvent { get; set; }

        /// <summary>
        /// Works together with ChangedStartTime_TZ: the moved start is this date (or OriginalDate)
        /// plus that time of day (or the series' time of day).
        /// </summary>
        [DataMember()]
        public DateTime? ChangedDate { get; set; }

        [DataMember()]
        public string ChangedTimezoneName { get; set; }

        [DataMember()]
        public TimeSpan? ChangedStartTime_TZ { get; set; }

        /// <summary>
        /// Replaces the series duration for this occurrence and also sets the occurrence's Duration
        /// in whole minutes.
        /// </summary>
        [DataMember()]
        public TimeSpan? ChangedDuration { get; set; }

        [DataMember()]
        public int? ResponseState { get; set; }

        [DataMember()]
        public DateTime LastModificationTime { get; set; }

        /// <summary>
        /// Recipients, keyed by SMTP address, replace or add to the series recipients for this
        /// occurrence; they never remove any.
        /// </summary>
        [DataMember()]
        public List<CalendarMessageRecipient> ChangedMembers { get; set; }

        [DataMember()]
        public ATGuid? ChangedXPhoneMeeting { get; set; }

        [DataMember()]
        public bool Cancelled { get; set; }

        [DataMember()]
        public int AppointmentFlags { get; set; }

        public RecurrenceException Clone(bool a_includeChangedMembers = true)
        {
            // MemberwiseClone copies every field, so the copy shares the source's list until it is
            // replaced below.
            var copy =  (RecurrenceException) this.MemberwiseClone();

            // Note: we just clone the items. Recipients are not logically updated

            if ((this.ChangedMembers != null) && a_includeChangedMembers)
            {
                copy.ChangedMembers = new List<CalendarMessageRecipient>(ChangedMembers.Count);
                for (int i = 0; i < ChangedMembers.Count; i++)
                {
                    copy.ChangedMembers.Add(ChangedMembers[i].Clone());
                }
            }
            else
            {
                // Without the members flag, the copy has no changed members at all instead of
                // sharing the source list.
                copy.ChangedMembers = null;
            }
            return copy;
        }

        public string ToDisplayString()
        {
            StringBuilder sb = new StringBuilder();
            try
            {
                CALBEREL.Atlas.UserPresence.CalendarSync.CalendarSyncHelperFunctions.printObject(sb, this, null, null, 0, 5);
                return (sb.ToString());
            }
            catch { }
            // A failure while printing gives an empty string instead of an exception.
            return ("");
        }

        public string ToXml()
        {            
            DataContractSerializer serializer = new DataContractSerializer(typeof(RecurrenceException));
            using (StringWriter sw = new StringWriter())
            using (XmlTextWriter xtw = new XmlTextWriter(sw))
            {
                xtw.Formatting = Formatting.Indented;
                serializer.WriteObject(xtw, this);
                return (sw.ToString());
            }
        }

        public static RecurrenceException FromXml(string a_xml)
        {
            if (a_xml == null)
                return null;

            try
            {
                DataContractSerializer serializer = new DataContractSerializer(typeof(RecurrenceException));
                using (StringReader sr = new StringReader(a_xml))
                using (XmlTextReader xtr = new XmlTextReader(sr))
                {
                    // DTD processing is prohibited and no resolver is set, so reading does not
                    // fetch external entities.
                    xtr.DtdProcessing = DtdProcessing.Prohibit;
                    xtr.XmlResolver = null;

                    var result = (RecurrenceException)serializer.ReadObject(xtr);

                    return (result);
                }
            }
            catch (Exception)
            {
                // Malformed or non-matching XML returns null, the same as null input, so callers
                // cannot tell the two cases apart.
                return null;
            }
        }
    }
}
