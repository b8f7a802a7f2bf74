/*
 * Data contract for a user account. It carries the keys that identify the user, branch and config
 * group, the login name, password, personal audio PIN and language, and the contact and profile
 * fields used for searching users. ToString shows only a short identifying form.
 */
using System;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.Conference.WebMeeting
{
    [DataContract]
    public class WcbUser
    {
        //
        // Key values identifying everything about the user
        //
        [DataMember]
        public ATGuid UserGuid { get; set; }
        [DataMember]
        public ATGuid BranchGuid { get; set; }
        [DataMember]
        public ATGuid ConfigGroupGuid { get; set; }
        [DataMember]
        public String AccountName { get; set; }
        /// <summary>
        /// As a DataMember, the password is written out whenever a WcbUser is serialized.
        /// </summary>
        [DataMember]
        public String Password { get; set; }
        [DataMember]
        public String PersonalAudioPin { get; set; }
        [DataMember]
        public String Language { get; set; }

        //
        // Used by user-to-user search engine
        //
        [DataMember]
        public String FirstName { get; set; }
        [DataMember]
        public String LastName { get; set; }
        [DataMember]
        public String Company { get; set; }
        [DataMember]
        public String Position { get; set; }
        [DataMember]
        public String EmailAddress { get; set; }
        [DataMember]
        public String PhoneNumber { get; set; }
        [DataMember]
        public byte[] Photo { get; set; }
        /// <summary>
        /// Branch, config group, password, language, company, position and phone number are left
        /// out of the output entirely.
        /// </summary>
        public override string ToString()
        {
            // PersonalAudioPin and the photo are each reduced to true or false in the ToString
            // output.
            return String.Format("WcbUser('{0}', '{1}', '{2}', {3}, {4}, {5}, photo={6})",
                FirstName, LastName, EmailAddress, UserGuid, AccountName, PersonalAudioPin != null, Photo != null);
        }
    }
}
