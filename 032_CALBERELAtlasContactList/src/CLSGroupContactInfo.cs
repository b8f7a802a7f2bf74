using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.Serialisation;

namespace CALBEREL.Atlas.ContactList {

    /// <summary>
    /// SimpleAtlas specific group class. These functions give you access to the groups contacts.
    /// </summary>
    [Serializable]
    public class CLSGroupContactInfo : ISerializable, IEquatable<CLSGroupContactInfo> {

        /// <summary>
        /// Setting the virtual Version property here is why the analyzer warning about overridable
        /// calls in constructors is suppressed.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CLSGroupContactInfo() {
            // New instances always start at version 1 with an empty contact list.
            Version = 1;
            Contacts = new List<ContactInfo>();
        }
   
        #region ISerializable Members

        /// <summary>
        /// Restores the "v" and "c" entries written by GetObjectData; the keys must stay identical
        /// on both sides.
        /// </summary>
        public CLSGroupContactInfo(SerializationInfo a_info, StreamingContext a_context) {
            try {
                Version = a_info.GetByte("v");
                Contacts = a_info.GetValue("c", typeof(List<ContactInfo>)) as List<ContactInfo>;
            }
            catch (Exception) {
                // If either entry is missing or of the wrong type, the instance falls back to
                // version 1, but Contacts stays null when its read never succeeded.
                this.Version = 1;
            }
        }

        /// <summary>
        /// Virtual so that subclasses can add their own entries; they should still write "v" and
        /// "c" for the deserializing constructor.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo a_info, StreamingContext a_context) {
            a_info.AddValue("v", this.Version);
            a_info.AddValue("c", this.Contacts);
        }

        /// <summary>
        /// Converts the send data into a serialized byte array so you can transfer this to another client via the server.
        /// </summary>
        /// <param name="a_info"></param>
        /// <returns></returns>
        public static byte[] ToSerializedBytes(CLSGroupContactInfo a_info) {
            // A null group gives null bytes rather than an exception, and FromBytes maps null back
            // to null.
            if (a_info == null) {
                return null;
            }

            return ATSerialisationServices.ToByteArray(a_info);
        }

        /// <summary>
        /// Gets the group info from a serialized binary data.
        /// </summary>
        /// <param name="a_serializedBytes"></param>
        /// <returns></returns>
        public static CLSGroupContactInfo FromBytes(byte[] a_serializedBytes) {
            if (a_serializedBytes == null) {
                return null;
            }
         
            return ATSerialisationServices.FromByteArray<CLSGroupContactInfo>(a_serializedBytes, false);       
        }

        /// <summary>
        /// Clone the current instance of this object.
        /// </summary>
        /// <returns></returns>
        public CLSGroupContactInfo Clone() {
            // Gives a deep copy: each contact is cloned, so changing the copy's list or entries
            // leaves this instance unchanged.
            CLSGroupContactInfo result = new CLSGroupContactInfo {Version=this.Version};
            result.Contacts.AddRange(this.Contacts.Select(a_info=>a_info.Clone()));
            return result;
        }

        /// <summary>
        /// Compares this object for equallity with the other.
        /// </summary>
        /// <param name="a_other"></param>
        /// <returns></returns>
        public bool Equals(CLSGroupContactInfo a_other) {
            // Equality depends on the order of the contacts: the same contacts in a different
            // order count as unequal.
            if (a_other.Version != this.Version) {
                return false;
            }

            if(a_other.Contacts.Count != this.Contacts.Count) {
                return false;
            }

            // Compares each contact with the entry at the same index in the other list; the count
            // check above keeps the indexes in range.
            if(Contacts.Where((t,i)=> !a_other.Contacts[i].Equals(t)).Any()) {
                return false;
            }

            return true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The version of this instance.
        /// </summary>
        public byte Version { get; private set; }

        /// <summary>
        /// The contacts of this group.
        /// </summary>
        public List<ContactInfo> Contacts { get; private set; }
        #endregion

        /// <summary>
        /// Only the contact Guid is serialized under the key "g"; any member added here has to be
        /// written in GetObjectData as well to survive transfer.
        /// </summary>
        [Serializable]
        public class ContactInfo : ISerializable, IEquatable<ContactInfo>  {

            #region ISerializable Members

            public ContactInfo() { }

            public ContactInfo(SerializationInfo a_info, StreamingContext a_context) {

                try {
                    this.Guid = (Guid) a_info.GetValue("g", typeof (Guid));
                }
                catch (Exception) {
                    // A missing or unreadable "g" entry turns into Guid.Empty instead of causing
                    // deserialization to fail.
                    this.Guid = Guid.Empty;
                }

            }

            public void GetObjectData(SerializationInfo a_info, StreamingContext a_context) {
                a_info.AddValue("g", this.Guid);
            }

            /// <summary>
            /// Clones this instance.
            /// </summary>
            /// <returns></returns>
            internal ContactInfo Clone() {
                    return new ContactInfo() { Guid = this.Guid};
            }

            /// <summary>
            /// Compares this object for equallity with the other.
            /// </summary>
            /// <param name="a_other"></param>
            /// <returns></returns>
            public bool Equals(ContactInfo a_other) {
                // Two contacts are equal when their Guids match; a null argument throws here.
                return this.Guid == a_other.Guid;
            }
            #endregion

            /// <summary>
            /// The Guid of this contact.
            /// </summary>
            public Guid Guid { get; set; }
        }
    }
}
