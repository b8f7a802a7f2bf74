/*
 * Data contract holding an application's identifier and language, its welcome and goodbye titles
 * and texts, a company logo as raw bytes, two retention periods counted in days, and a flag for
 * showing profile photos.
 */
using System;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.Conference.WebMeeting
{
    [DataContract]
    public class WcbApplicationInfo
    {
        [DataMember]
        public string ApplicationId { get; set; }
        [DataMember]
        public string Language { get; set; }
        [DataMember]
        public string WelcomeTitle { get; set; }
        [DataMember]
        public string WelcomeText { get; set; }
        [DataMember]
        public string GoodbyeTitle { get; set; }
        [DataMember]
        public string GoodbyeText { get; set; }
        /// <summary>
        /// The logo is serialized inline as a byte array with the rest of the object.
        /// </summary>
        [DataMember]
        public byte[] CompanyLogo { get; set; }
        [DataMember]
        public int JournalDeleteAfterDays { get; set; }
        [DataMember]
        public int IMDeleteAfterDays { get; set; }
        [DataMember]
        public bool ShowUserProfilePhoto { get; set; }
    }
}
