using System.Collections.Generic;
using System.Runtime.Serialization;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.ContactList {

    /// <summary>
    /// Holds all information to one contact of a group member.
    /// </summary>
    [DataContract]
    public class CLSRelationshipInfo {
        /// <summary>
        /// Your concrete binding to a user.
        /// </summary>
        [DataMember]
        public ATUri ContactUri { get; set; }
        /// <summary>
        /// The role you gave your contact.
        /// </summary>
        [DataMember]
        public ATUserRelationshipType AssignedRole { get; set; }
        /// <summary>
        /// A list of standard roles you could choose from.
        /// </summary>
        [DataMember]
        public List<ATUserRelationshipType> StandardRoles { get; set; }
    }
}
