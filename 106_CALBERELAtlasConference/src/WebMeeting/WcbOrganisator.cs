/*
 * Data contract for a meeting organiser's identity and profile, including a photo as raw bytes.
 * ToString gives a short form for logs.
 */
using System;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.Conference.WebMeeting
{
    [DataContract]
    public class WcbOrganisator
    {
        [DataMember]
        public ATGuid UserGuid { get; set; }
        [DataMember]
        public String FirstName { get; set; }
        [DataMember]
        public String LastName { get; set; }
        [DataMember]
        public String Company { get; set; }
        [DataMember]
        public String Position { get; set; }
        [DataMember]
        public byte[] Photo { get; set; }
        /// <summary>
        /// Only whether a photo is present is shown, never its bytes. Company and Position are left
        /// out.
        /// </summary>
        public override string ToString()
        {
            return String.Format("WcbOrganisator('{0}', '{1}', {2}, photo={3})",
                FirstName, LastName, UserGuid, Photo != null);
        }
    }
}
