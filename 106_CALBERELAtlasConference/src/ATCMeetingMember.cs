using CALBEREL.Atlas.Telephony;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.ServiceModel;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// Represents a conference participant like.
    /// </summary>
    [DataContract(IsReference = true)]
    public class ATCMeetingMember : IExtensibleDataObject, ICloneable, IExtensibleObject<ATCMeetingMember>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="a_dbGuid"></param>
        public ATCMeetingMember(ATGuid? a_dbGuid = null)
        {
            // An explicit non-empty guid is kept. A missing or empty one is replaced by a fresh
            // guid, so DBGuid is never empty after construction.
            if (a_dbGuid != null)
                DBGuid = a_dbGuid.Value;

            // If db guid is empty the new guid is generated.
            // This is design by purpose. Otherwise creation of conversation members should get a db guid.
            if (DBGuid.IsEmptyGuid)
                DBGuid = ATGuid.NewGuid();
        }

        /// <summary>
        /// If the conversation/participant is member of a conversation, refers to this one.
        /// </summary>
        [DataMember]
        public ATCMeeting? Conversation { get; internal set; }

        /// <summary>
        /// Gets if current object is read only.
        /// </summary>
        public bool IsReadonly => Conversation?.IsReadonly ?? false;

        /// <summary>
        /// Gets the global guid used by the ATLAS Ids service.
        /// </summary>
        [DataMember]
        public ATGuid DBGuid { get; private set; }

        /// <summary>
        /// Gets or sets the role of the participant.
        /// If invalid if a_value == null.
        /// </summary>
        public ATCMemberRole? Role
        {
            get => m_role;
            set
            {
                VerifyAccess();

                // Role can never go back to null once set. Assigning null is accepted only while
                // it is still unset, and then the equality check below returns without marking
                // dirty.
                if (value == null && m_role != null)
                    throw new ArgumentNullException();

                if (m_role == value)
                    return;

                m_role = value;
                SetDirty();
            }
        }
        [DataMember]
        private ATCMemberRole? m_role;

        /// <summary>
        /// Gets or sets the XMPP address.
        /// </summary>
        public ATUri XmppAddress
        {
            // The getter never returns null. An unset address reads as ATUri.Empty.
            get => m_xmppAddress ?? ATUri.Empty;
            set
            {
                VerifyAccess();

                // An empty value clears the address. A non-empty value must be a valid XMPP URI or
                // the setter throws.
                if (ATUri.IsUriNullOrEmpty(value))
                {
                    SetDirty(m_xmppAddress != null);
                    m_xmppAddress = null;
                }
                else if (!ATUri.IsUriValidAndNotEmpty(value, ATUri.UriKind.XMPP))
                    throw new ArgumentOutOfRangeException();

                if (m_xmppAddress != null && m_xmppAddress == value)
                    return;

                m_xmppAddress = value;
                SetDirty();
            }
        }
        [DataMember]
        private ATUri? m_xmppAddress;

        /// <summary>
        /// Gets or sets the initial userid to identify a given user.
        /// The initial userid is created on creation of a given participant and wont be changed after.
        /// </summary>
        public ATUri InitialUserId
        {
            get => m_initialUserId ?? ATUri.Empty;
            set
            {
                VerifyAccess();

                if (ATUri.IsUriNullOrEmpty(value))
                {
                    SetDirty(m_initialUserId != null);
                    m_initialUserId = null;
                }

                if (m_initialUserId != null && m_initialUserId == value)
                    return;

                m_initialUserId = value;
                SetDirty();
            }
        }
        [DataMember]
        private ATUri? m_initialUserId;

        /// <summary>
        /// Gets or sets the user guid.
        /// </summary>
        public ATUri UserGuid
        {
            get => m_userGuid ?? ATUri.Empty;
            set
            {
                VerifyAccess();

                // An empty value clears the user guid. Anything else must be a valid guid URI.
                if (ATUri.IsUriNullOrEmpty(value))
                {
                    SetDirty(m_userGuid != null);
                    m_userGuid = null;
                }
                else if (!ATUri.IsUriValidAndNotEmpty(value, ATUri.UriKind.UserGuid))
                    throw new ArgumentOutOfRangeException();

                if (m_userGuid != null && m_userGuid == value)
                    return;

                m_userGuid = value;
                SetDirty();
            }
        }
        [DataMember]
        private ATUri? m_userGuid;

        /// <summary>
        /// Gets or sets the (logical) name of the participant.
        /// At least on of the properties Telephone and XmppAddress MUST be set.
        /// </summary>
        public string DisplayName 
        { 
            get => m_displayName;
            set
            {
                VerifyAccess();

                // Null is normalised to empty, so the getter never returns null and null and empty
                // compare equal.
                if (value == null)
                    value = string.Empty;

                if (string.Equals(m_displayName, value))
                    return;

                m_displayName = value;
                SetDirty();
            }
        }
        [DataMember]
        private string m_displayName = string.Empty;

        /// <summary>
        /// Gets the E-Mail addresses of the participant.
        /// At least on of the properties Telephone and XmppAddress MUST be set.
        /// </summary>
        public IReadOnlyList<ATUri> EMailAddresses => m_emailAddresses ?? m_emailAddressesEmpty;
        [DataMember]
        private IReadOnlyList<ATUri>? m_emailAddresses;
        /// <summary>
        /// A shared empty list is returned while nothing is stored, so reads never allocate and
        /// never see null.
        /// </summary>
        private static readonly IReadOnlyList<ATUri> m_emailAddressesEmpty = new List<ATUri>().AsReadOnly();

        /// <summary>
        /// Replace existing E-Mail addresses with the ones in the given param.
        /// Duplicates will be removed.
        /// </summary>
        /// <param name="a_emailAddresses"></param>
        public void SetEMailAddresses(params ATUri[] a_emailAddresses)
        {
            VerifyAccess();

            // Null with nothing stored does nothing. Null with stored addresses falls through and
            // clears them.
            if (a_emailAddresses == null && m_emailAddresses == null)
                return;

            // Prepare new properties.
            List<ATUri>? addresses = null;
            // Invalid addresses are dropped silently, and Distinct keeps the first occurrence in
            // order. For example, [a, bad, a, b] becomes [a, b].
            if (a_emailAddresses != null && a_emailAddresses.Length > 0)
                addresses = a_emailAddresses.Where(x => ATUri.IsUriValidAndNotEmpty(x, ATUri.UriKind.Mailto)).Distinct().ToList();

            // If nothing valid is left, the list is cleared to null rather than kept as an empty
            // list, so the getter falls back to the shared empty instance.
            if (addresses == null || addresses.Count == 0)
            {
                if (m_emailAddresses == null)
                    return;

                m_emailAddresses = null;
                SetDirty();
                return; // Done.
            }

            // SequenceEqual depends on order, so the same addresses in a different order count as
            // a change and mark the conversation dirty.
            if (m_emailAddresses != null && m_emailAddresses.SequenceEqual(addresses))
                return;

            m_emailAddresses = addresses.AsReadOnly();
            SetDirty();
        }

        /// <summary>
        /// Add E-Mail addresses to the existing ones.
        /// Duplicates will be removed.
        /// </summary>
        /// <param name="a_emailAddresses"></param>
        public void AddEMailAddresses(ATUri[] a_emailAddresses)
        {
            VerifyAccess();

            if (a_emailAddresses == null || a_emailAddresses.Length == 0)
                return;

            // Existing addresses come first and new ones are appended. SetEMailAddresses then
            // filters and deduplicates, so re-adding a known address changes nothing.
            var addresses = EMailAddresses.ToList();
            addresses.AddRange(a_emailAddresses);

            SetEMailAddresses(addresses.ToArray());
        }

        /// <summary>
        /// Gets the telephone numbers of the participant.
        /// At least on of the properties Telephone and XmppAddress MUST be set.
        /// </summary>
        public IReadOnlyList<ATUri> TelephoneNumbers => m_telephoneNumbers ?? m_telephoneNumbersEmpty;
        [DataMember]
        private IReadOnlyList<ATUri>? m_telephoneNumbers;
        private static readonly IReadOnlyList<ATUri> m_telephoneNumbersEmpty = new List<ATUri>().AsReadOnly();

        /// <summary>
        /// Replace existing telephone numbers with the ones in the given param.
        /// Duplicates will be removed.
        /// </summary>
        /// <param name="a_numbers"></param>
        public void SetTelephoneNumbers(params ATUri[] a_numbers)
        {
            VerifyAccess();

            if (a_numbers == null && m_telephoneNumbers == null)
                return;

            // Prepare new properties.
            List<ATUri>? numbers = null;
            // Numbers that are not valid phone-number URIs are dropped without an error, and
            // duplicates keep their first position.
            if (a_numbers != null && a_numbers.Length > 0)
                numbers = a_numbers.Where(x => ATUri.IsUriValidAndNotEmpty(x, ATUri.UriKind.Tel, false)).Distinct().ToList();

            if (numbers == null || numbers.Count == 0)
            {
                if (m_telephoneNumbers == null)
                    return;

                m_telephoneNumbers = null;
                SetDirty();
                return; // Done.
            }

            // The comparison depends on order, so reordered but otherwise equal numbers still
            // count as a change.
            if (m_telephoneNumbers != null && m_telephoneNumbers.SequenceEqual(numbers))
                return;

            m_telephoneNumbers = numbers.AsReadOnly();
            SetDirty();
        }

        /// <summary>
        /// Add telephone numbers to the existing ones.
        /// Duplicates will be removed.
        /// </summary>
        /// <param name="a_numbers"></param>
        public void AddTelephoneNumbers(ATUri[] a_numbers)
        {
            VerifyAccess();

            if (a_numbers == null || a_numbers.Length == 0)
                return;

            // Existing numbers keep their position ahead of the added ones. Duplicates are removed
            // in the set call.
            var numbers = TelephoneNumbers.ToList();
            numbers.AddRange(a_numbers);

            SetTelephoneNumbers(numbers.ToArray());
        }

        /// <summary>
        /// Replaces existing telephone numbers with the ones in the given param.
        /// Duplicates will be removed.
        /// </summary>
        /// <param name="a_numbers"></param>
        public void SetTelephoneNumbers(params ATTCallNumber[] a_numbers)
        {
            VerifyAccess();

            if (a_numbers == null && m_telephoneNumbers == null)
                return;

            // Each call number is converted with ToUri(n, false) and then goes through the same
            // validation and deduplication as URI input. A null array clears the stored numbers.
            SetTelephoneNumbers(a_numbers?.Select(n => ATTCallNumber.ToUri(n, false)).ToArray());
        }

        /// <summary>
        /// Adds telephone numbers to the existing ones.
        /// Duplicates will be removed.
        /// </summary>
        /// <param name="a_numbers"></param>
        public void AddTelephoneNumbers(params ATTCallNumber[] a_numbers)
        {
            VerifyAccess();

            if (a_numbers == null || a_numbers.Length == 0)
                return;

            // These are converted the same way as in SetTelephoneNumbers, so both overloads store
            // identical URI forms.
            AddTelephoneNumbers(a_numbers.Select(n => ATTCallNumber.ToUri(n, false)).ToArray());
        }

        /// <summary>
        /// Gets or sets the company name of the participant.
        /// </summary>
        public string CompanyName 
        { 
            get => m_companyName;
            set
            {
                VerifyAccess();

                // Null becomes an empty string, just as for DisplayName.
                if (value == null)
                    value = string.Empty;

                if (string.Equals(m_companyName, value))
                    return;

                m_companyName = value;
                SetDirty();
            }
        }
        [DataMember]
        private string m_companyName = string.Empty;

        /// <summary>
        /// Gets or sets the LDAP contact reference of the participant.
        /// </summary>
        public ATUri ContactDN
        {
            get => m_contactDN ?? ATUri.Empty;
            set
            {
                VerifyAccess();

                // An empty value clears the reference. Anything else must be a valid LDAP path.
                if (ATUri.IsUriNullOrEmpty(value))
                {
                    SetDirty(m_contactDN != null);
                    m_contactDN = null;
                }
                else if (!ATUri.IsUriValidAndNotEmpty(value, ATUri.UriKind.VDir))
                    throw new ArgumentOutOfRangeException();

                if (m_contactDN != null && m_contactDN == value)
                    return;

                m_contactDN = value;
                SetDirty();
            }
        }
        [DataMember]
        private ATUri? m_contactDN;

        /// <summary>
        /// Gets or sets the DialInId of the participant.
        /// </summary>
        public string DialInId
        {
            get => m_dialInId;
            set
            {
                VerifyAccess();

                // Null becomes an empty string, so clearing an already empty id does not mark
                // dirty.
                if (value == null)
                    value = string.Empty;

                if (string.Equals(m_dialInId, value))
                    return;

                m_dialInId = value;
                SetDirty();
            }
        }
        [DataMember]
        private string m_dialInId = string.Empty;

        /// <summary>
        /// Gets or sets the information about whether an email has been sent.
        /// </summary>
        public ATCSendEMailStatus? SendMailStatus
        {
            get => m_sendMailStatus;
            set
            {
                VerifyAccess();

                // Same rule as Role: a status that has been set can be changed but never cleared
                // back to null.
                if (value == null && m_sendMailStatus != null)
                    throw new ArgumentNullException();

                if (m_sendMailStatus == value)
                    return;

                m_sendMailStatus = value;
                SetDirty();
            }
        }

        [DataMember]
        private ATCSendEMailStatus? m_sendMailStatus;

        #region Optional Data

        /// <summary>
        /// Gets all extensible keys.
        /// </summary>
        public IReadOnlyList<string> OptionalDataKeys => m_optionalData.Keys.ToList();

        /// <summary>
        ///  Gets an optional, protocol or account specified data entity by key. If key is not available, returns null.
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_defaultValue"></param>
        /// <returns></returns>
        public string? GetOptionalData(string a_key, string? a_defaultValue = null)
        {
            if (a_key == null)
                throw new ArgumentNullException(nameof(a_key));

            // The default is returned only for an absent key. A stored value is never null,
            // because SetOptionalData removes the key instead.
            return m_optionalData.TryGetValue(a_key, out var value) ? value : a_defaultValue;
        }

        /// <summary>
        ///  Adds or updates an optional, protocol or account specified data entity. If a_value is null, removes the data entity <see cref="GetOptionalData"/>.
        /// </summary>
        /// <param name="a_key"></param>
        /// <param name="a_value"></param>
        public void SetOptionalData(string a_key, string? a_value)
        {
            VerifyAccess();

            if (a_key == null)
                throw new ArgumentNullException(nameof(a_key));

            if (a_value == null)
            {
                // Remove returns true only if the key existed, so the conversation is marked dirty
                // only on an actual removal.
                SetDirty(m_optionalData.Remove(a_key));
                return;
            }

            // Writing the value already stored is a no-op and does not mark dirty.
            if (GetOptionalData(a_key) == a_value)
                return;

            m_optionalData[a_key] = a_value;
            SetDirty();
        }

        /// <summary>
        /// Gets all protocol or account specific optional data. <see cref="SetOptionalData"/>
        /// </summary>
        [DataMember]
        private Dictionary<string, string> m_optionalData = new Dictionary<string, string>();

        /// <summary>
        /// Clears all protocol or account specific optional data. <see cref="SetOptionalData"/>
        /// </summary>
        public void ClearOptionalData()
        {
            VerifyAccess();

            // The dirty state is decided before clearing, because afterwards the count is always
            // zero.
            SetDirty(m_optionalData.Count > 0);

            m_optionalData.Clear();
        }

        /// <summary>
        /// Gets an IEqualityComparer to compare by <see cref="DBGuid"/>
        /// </summary>
        public static readonly IEqualityComparer<ATCMeetingMember> CompareByGuid = new CALBEREL.Common.LambdaEqualityComparer2<ATCMeetingMember>((x, y) => x.DBGuid == y.DBGuid, x => x.DBGuid.GetHashCode());

        #endregion

        /// <summary>
        /// Clone this object.
        /// </summary>
        /// <returns>A new object with same content.</returns>
        public ATCMeetingMember Clone() => Clone(null);

        /// <summary>
        /// Clones this object.
        /// </summary>
        /// <returns>A new object with same content.</returns>
        internal ATCMeetingMember Clone(ATCMeeting? a_conversation)
        {
            var r = (ATCMeetingMember)MemberwiseClone();
            // Unknown serializer data from a received contract is not carried over to the copy.
            r.ExtensionData = null;
            // The copy creates its own extension collection on first access.
            r.m_extensions = null;

            // No need to clone immutable.
            // Otherwise, clone mutable fields.
            r.m_optionalData = new Dictionary<string, string>(m_optionalData);
            // The copy is attached to the given conversation. The public Clone passes null, so
            // that copy is detached and writable, since IsReadonly follows the conversation.
            r.Conversation = a_conversation;

            return r;
        }

        object ICloneable.Clone() => Clone();

        /// <summary>
        /// Gets or sets the ExtensionData.
        /// </summary>
        public ExtensionDataObject? ExtensionData { get; set; }

        /// <summary>
        /// Gets the ATConversationMember extension collection.
        /// </summary>
        public IExtensionCollection<ATCMeetingMember> Extensions
        {
            get
            {
                // CompareExchange lets concurrent first reads agree on a single collection. An
                // instance created by a losing thread is discarded.
                if (m_extensions == null)
                    _ = System.Threading.Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<ATCMeetingMember>(this), null);
                return m_extensions;
            }
        }
        private IExtensionCollection<ATCMeetingMember>? m_extensions;

        #region Helper methods

        /// <summary>
        ///  Verifys access to public and internal setters. If <see cref="IsReadonly"/> is set, of <see cref="ATCMeetingMember"/> object, than throws an exception.
        /// </summary>
        private void VerifyAccess()
        {
            // The read-only state comes only from the owning conversation, so a member without a
            // conversation can always be changed.
            if (IsReadonly) throw new InvalidOperationException("ATConversationMember is readonly");
        }

        /// <summary>
        /// Sets <see cref="ATCMeeting.IsDirty"/> to indicate that the member has changed and therefor also the conversation.
        /// </summary>
        /// <param name="a_dirty"></param>
        private void SetDirty(bool a_dirty = true)
        {
            if (!a_dirty)
                return;

            // Changes to a member without a conversation are not tracked anywhere.
            if (Conversation != null)
                Conversation.IsDirty = true;
        }

        #endregion
    }
}
