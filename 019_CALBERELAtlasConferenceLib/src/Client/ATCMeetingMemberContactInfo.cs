/*
 * Holds a meeting member's contact data as a data contract with private setters, compares two
 * records field by field, and hashes and prints by the display name alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.ConferenceLib.Client
{
    /// <summary>
    /// Contact data of a member: display name, directory contact, IM address, e-mail addresses
    /// and telephone numbers.
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingMemberContactInfo : IExtensibleDataObject, IEquatable<ATCMeetingMemberContactInfo>
    {
        /// <summary>
        /// Shared instance with every field null and both lists empty, since the constructor turns
        /// null sequences into new lists.
        /// </summary>
        public static readonly ATCMeetingMemberContactInfo Empty = new ATCMeetingMemberContactInfo(null, null, null, null, null, null);

        public ATCMeetingMemberContactInfo(string displayName, ATUri contactDN, ATUri imAddress,
            IEnumerable<ATUri> eMailAddresses, IEnumerable<ATUri> telephoneNumbers, bool? showContactTitle)
        {
            DisplayName = displayName;
            ContactDN = contactDN;
            IMAddress = imAddress;
            // ToList copies the given sequence, so later changes to the caller's collection do not
            // show here; null yields an empty list.
            EMailAddresses = eMailAddresses?.ToList() ?? new List<ATUri>();
            TelephoneNumbers = telephoneNumbers?.ToList() ?? new List<ATUri>();
            ShowContactTitle = showContactTitle;
        }

        [DataMember] public string DisplayName { get; private set; }
        [DataMember] public ATUri ContactDN { get; private set; }
        [DataMember] public ATUri IMAddress { get; private set; }
        [DataMember] public List<ATUri> EMailAddresses { get; private set; }
        [DataMember] public List<ATUri> TelephoneNumbers { get; private set; }
        [DataMember] public bool? ShowContactTitle { get; private set; }

        public ExtensionDataObject ExtensionData { get; set; }

        public bool Equals(ATCMeetingMemberContactInfo other)
        {
            // The lists are compared in order, so the same addresses in another order count as
            // unequal; a null list, possible after deserialization where the constructor does not
            // run, counts as empty.
            return other != null && DisplayName == other.DisplayName && Equals(ContactDN, other.ContactDN) && Equals(IMAddress, other.IMAddress) &&
                   (EMailAddresses ?? new List<ATUri>()).SequenceEqual(other.EMailAddresses ?? new List<ATUri>()) &&
                   (TelephoneNumbers ?? new List<ATUri>()).SequenceEqual(other.TelephoneNumbers ?? new List<ATUri>()) &&
                   ShowContactTitle == other.ShowContactTitle;
        }

        public override bool Equals(object obj) => Equals(obj as ATCMeetingMemberContactInfo);

        /// <summary>
        /// Uses only DisplayName, which keeps equal records on equal hashes; a null name hashes to
        /// 0.
        /// </summary>
        public override int GetHashCode() => DisplayName?.GetHashCode() ?? 0;

        public override string ToString() => DisplayName;
    }
}
