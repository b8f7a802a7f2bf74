using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Contacts.Edit;
using CALBEREL.XPhone.Model.CContacts;
using CALBEREL.XPhone.Model.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// A contact of the client model. It wraps a directory contact (<see cref="BaseContact"/>) and adds
    /// what the client shows and does with it: display name, call numbers by type, the user service
    /// presence (or the own presence for the self contact), team and call center information,
    /// monitoring and editing.
    /// </summary>
    public sealed class XPContact : ATPropertyChangedBase, IATExtensibleObject<XPContact>, IATSmartDisposable
    {
        #region Properties (static)
        public static readonly ATPropertyInfo BaseContactProperty = ATPropertyInfo.Create<XPContact>(c => c.BaseContact);
        public static readonly ATPropertyInfo DisplayNameProperty = ATPropertyInfo.Create<XPContact>(c => c.DisplayName);
        public static readonly ATPropertyInfo UriProperty = ATPropertyInfo.Create<XPContact>(c => c.Uri);
        public static readonly ATPropertyInfo CallNumbersProperty = ATPropertyInfo.Create<XPContact>(c => c.CallNumbers);
        public static readonly ATPropertyInfo PictureProperty = ATPropertyInfo.Create<XPContact>(c => c.Picture);
        public static readonly ATPropertyInfo IsSelfProperty = ATPropertyInfo.Create<XPContact>(c => c.IsSelf);
        public static readonly ATPropertyInfo IsInternalProperty = ATPropertyInfo.Create<XPContact>(c => c.IsInternal);
        public static readonly ATPropertyInfo IsMonitoredProperty = ATPropertyInfo.Create<XPContact>(c => c.IsMonitored);
        public static readonly ATPropertyInfo PresenceStatusProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceStatus);
        public static readonly ATPropertyInfo PresenceStatusTextProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceStatusText);
        public static readonly ATPropertyInfo PresenceInfoProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceInfo);
        public static readonly ATPropertyInfo PresencePeriodProperty = ATPropertyInfo.Create<XPContact>(c => c.PresencePeriod);
        public static readonly ATPropertyInfo PresenceFlagsProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceFlags);
        public static readonly ATPropertyInfo PresenceTelephoneProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceTelephone);
        public static readonly ATPropertyInfo PresenceTelephoneDetailProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceTelephoneDetail);
        public static readonly ATPropertyInfo PresenceImStateProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceImState);
        public static readonly ATPropertyInfo PresencePickupCallsProperty = ATPropertyInfo.Create<XPContact>(c => c.PresencePickupCalls);
        public static readonly ATPropertyInfo PresenceCallCenterStateProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceCallCenterState);
        public static readonly ATPropertyInfo PresenceRoleAndRightsProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceRoleAndRights);
        public static readonly ATPropertyInfo PresenceWebRTCProperty = ATPropertyInfo.Create<XPContact>(c => c.PresenceWebRTC);
        public static readonly ATPropertyInfo UserServiceStatusProperty = ATPropertyInfo.Create<XPContact>(c => c.UserServiceStatus);

        /// <summary>
        /// Properties whose values come from the user service fields of the base contact (or from the
        /// own presence for the self contact), raised together by <see cref="RaisePresenceChanged"/>.
        /// </summary>
        private static readonly ATPropertyInfo[] m_presenceProperties =
        {
            PresenceStatusProperty, PresenceStatusTextProperty, PresenceInfoProperty, PresencePeriodProperty, PresenceFlagsProperty,
            PresenceTelephoneProperty, PresenceTelephoneDetailProperty, PresenceImStateProperty, PresencePickupCallsProperty,
            PresenceCallCenterStateProperty, PresenceRoleAndRightsProperty, PresenceWebRTCProperty, UserServiceStatusProperty,
            IsInternalProperty
        };

        /// <summary>User service field names whose change is a presence change.</summary>
        private static readonly HashSet<string> m_presenceFields = new HashSet<string>
        {
            "us_user", "us_userIMAddress", "us_userStatus", "us_precenseFlags", "us_precenseState", "us_precense", "us_teamText",
            "us_companyText", "us_presencePeriod", "us_telState", "us_telStateDetail", "us_imState", "us_pickupState",
            "us_callCenterState", "us_roleAndRights", "us_webRTC"
        };
        #endregion

        #region Fields
        private const string DefaultMonitorKey = "XPContact";
        private readonly bool m_isPrimary;
        private readonly HashSet<string> m_monitorKeys = new HashSet<string>();
        private VDCContact m_baseContact;
        private ExtensionCollection<XPContact> m_extensions;
        private XPContactTeamInfo m_teamInfo;
        private XPContactCallCenterInfo m_callCenterInfo;
        private bool m_isVisible;
        #endregion

        #region Construction
        private XPContact(XPhoneClient a_root, VDCContact a_baseContact, bool a_isPrimary)
        {
            Root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            m_isPrimary = a_isPrimary;
            SetBaseContact(a_baseContact ?? new VDCContact(VDCAdapter.Temporary));

            // The self contact follows the own picture through the self monitor of the contacts
            // component.
            if (IsSelf)
            {
                var monitor = Root.GetComponent<XPComponentContacts>()?.SelfMonitor;
                if (monitor != null)
                {
                    Extensions.Add(monitor);
                }
            }
        }

        /// <summary>
        /// Creates a contact for a directory contact. The primary contact is the user's own one.
        /// </summary>
        public static XPContact Create(XPhoneClient a_root, VDCContact a_baseContact, bool isPrimary = false)
        {
            return new XPContact(a_root, a_baseContact, isPrimary);
        }

        /// <summary>
        /// Creates a temporary contact for an uri: phone uris become the office number, mail uris
        /// the mail address, xmpp uris the xmpp address and user uris the user guid.
        /// </summary>
        public static XPContact CreateFromUri(XPhoneClient a_root, ATUri a_uri, string displayName = null, IVDCAdapter a_adapter = null, string companyName = null)
        {
            var values = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(displayName))
                values["displayName"] = displayName;
            if (!string.IsNullOrEmpty(companyName))
                values["company"] = companyName;
            if (ATUri.IsUriValidAndNotEmpty(a_uri))
            {
                switch (a_uri.Kind)
                {
                    case ATUri.UriKind.Tel:
                    case ATUri.UriKind.Tel_E164:
                    case ATUri.UriKind.Tel_Hash:
                    case ATUri.UriKind.Tel_Internal:
                        values["telephoneNumber"] = a_uri;
                        break;
                    case ATUri.UriKind.Mailto:
                        values["mail"] = a_uri.Value;
                        break;
                    case ATUri.UriKind.XMPP:
                        values["xmppAddress"] = a_uri.Value;
                        break;
                    case ATUri.UriKind.Sip:
                    case ATUri.UriKind.Sip_Secure:
                        values["sipAddress"] = a_uri.Value;
                        break;
                    case ATUri.UriKind.UserGuid:
                        values["intuserguid"] = a_uri;
                        break;
                    case ATUri.UriKind.VDir:
                        values["distinguishedName"] = a_uri.Value;
                        break;
                }
            }
            if (!values.ContainsKey("distinguishedName"))
                values["distinguishedName"] = VDCAdapter.BuildTemporaryDistinguishedName();

            var contact = new XPContact(a_root, new VDCContact(a_adapter ?? VDCAdapter.Temporary, values), false);
            if (ATUri.IsUriValidAndNotEmpty(a_uri))
                contact.SearchData = new[] { a_uri };
            return contact;
        }

        /// <summary>
        /// Creates a temporary contact that only has a display name.
        /// </summary>
        public static XPContact CreateFromDisplayName(XPhoneClient a_root, string a_displayName)
        {
            return CreateFromUri(a_root, null, a_displayName);
        }

        /// <summary>
        /// Creates a temporary contact for a member of a conference setup. With a_addSearchData the
        /// member's user and mail addresses are kept for the later contact search.
        /// </summary>
        public static XPContact CreateFromConferenceMember(XPhoneClient a_root, ATTSetupConferenceMember a_member, bool a_addSearchData = true)
        {
            if (a_member == null)
                throw new ArgumentNullException(nameof(a_member));

            var values = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(a_member.DisplayName))
                values["displayName"] = a_member.DisplayName;
            if (!string.IsNullOrEmpty(a_member.Company))
                values["company"] = a_member.Company;
            if (!string.IsNullOrEmpty(a_member.XpXmppAddress))
                values["xmppAddress"] = a_member.XpXmppAddress;
            var mail = a_member.EmailAddresses?.FirstOrDefault();
            if (ATUri.IsUriValidAndNotEmpty(mail))
                values["mail"] = mail.Value;
            if (ATUri.IsUriValidAndNotEmpty(a_member.UserId, ATUri.UriKind.UserGuid))
                values["intuserguid"] = a_member.UserId;
            values["distinguishedName"] = !string.IsNullOrEmpty(a_member.DnReference) ? a_member.DnReference : VDCAdapter.BuildTemporaryDistinguishedName();

            var contact = new XPContact(a_root, new VDCContact(VDCAdapter.Temporary, values), false);
            if (a_addSearchData)
            {
                var search = new List<ATUri>();
                if (ATUri.IsUriValidAndNotEmpty(a_member.UserId))
                    search.Add(a_member.UserId);
                if (ATUri.IsUriValidAndNotEmpty(mail))
                    search.Add(mail);
                contact.SearchData = search;
            }
            return contact;
        }

        /// <summary>
        /// Creates a temporary contact for a participant of a running conference room: its user,
        /// else its number, else its xmpp address.
        /// </summary>
        public static XPContact CreateFromConferenceMember(XPhoneClient a_root, ATTConferenceMember a_member)
        {
            if (a_member == null)
                throw new ArgumentNullException(nameof(a_member));
            ATUri uri = null;
            if (a_member.IsXPhoneUserGuid && a_member.UserId.HasValue)
                uri = ATUri.FromUserGuid(a_member.UserId.Value);
            else if (!ATTCallNumber.IsNullOrEmpty(a_member.CallerFromNumber))
                uri = ATTCallNumber.ToUri(a_member.CallerFromNumber);
            else if (ATUri.IsUriValidAndNotEmpty(a_member.UserXmpp))
                uri = a_member.UserXmpp;
            return CreateFromUri(a_root, uri, string.IsNullOrWhiteSpace(a_member.Name) ? null : a_member.Name);
        }

        /// <summary>
        /// Creates a temporary contact for a member of a meeting room.
        /// </summary>
        public static XPContact CreateFromMeetingRoomMember(XPhoneClient a_root, ATCMeetingRoomMember a_member)
        {
            if (a_member == null)
                throw new ArgumentNullException(nameof(a_member));

            var info = a_member.Member?.ContactInfo;
            var values = new Dictionary<string, object>();
            var displayName = info?.DisplayName ?? a_member.DisplayName;
            if (!string.IsNullOrEmpty(displayName))
                values["displayName"] = displayName;
            if (ATUri.IsUriValidAndNotEmpty(info?.IMAddress))
                values["xmppAddress"] = info.IMAddress.Value;
            var mail = info?.EMailAddresses?.FirstOrDefault();
            if (ATUri.IsUriValidAndNotEmpty(mail))
                values["mail"] = mail.Value;
            if (ATUri.IsUriValidAndNotEmpty(a_member.UserId, ATUri.UriKind.UserGuid))
                values["intuserguid"] = a_member.UserId;
            values["distinguishedName"] = ATUri.IsUriValidAndNotEmpty(info?.ContactDN) ? info.ContactDN.Value : VDCAdapter.BuildTemporaryDistinguishedName();

            var contact = new XPContact(a_root, new VDCContact(VDCAdapter.Temporary, values), false);
            if (ATUri.IsUriValidAndNotEmpty(a_member.UserId))
                contact.SearchData = new[] { a_member.UserId };
            return contact;
        }

        /// <summary>
        /// Compares by display name, ignoring case in the current culture; null sorts last.
        /// </summary>
        public static int CompareByDisplayName(XPContact a_contact1, XPContact a_contact2)
        {
            if (ReferenceEquals(a_contact1, a_contact2))
                return 0;
            if (a_contact1 == null)
                return 1;
            if (a_contact2 == null)
                return -1;
            return string.Compare(a_contact1.DisplayName, a_contact2.DisplayName, StringComparison.CurrentCultureIgnoreCase);
        }
        #endregion

        #region Base contact
        public XPhoneClient Root { get; private set; }

        /// <summary>
        /// The directory contact. A new one raises the change with old and new value and refreshes
        /// every value taken from it.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public VDCContact BaseContact
        {
            get => m_baseContact;
            set
            {
                if (value == null)
                    throw new ArgumentNullException(nameof(value));
                var old = m_baseContact;
                if (ReferenceEquals(old, value))
                    return;
                SetBaseContact(value);
                using (SuspendPropertyChanged())
                {
                    RaisePropertyChanged(BaseContactProperty, old, value);
                    RaiseContactChanged();
                    RaisePresenceChanged();
                }
                // A new base contact gets the monitor state of this contact.
                if (IsMonitored)
                    value.ChangeOptionalExtensions(true);
            }
        }

        private void SetBaseContact(VDCContact a_contact)
        {
            if (m_baseContact != null)
                m_baseContact.FieldsChanged -= BaseContact_FieldsChanged;
            m_baseContact = a_contact;
            m_baseContact.FieldsChanged += BaseContact_FieldsChanged;
        }

        private void BaseContact_FieldsChanged(object a_sender, ATEventArg<IReadOnlyDictionary<string, VDCField>> a_args)
        {
            var keys = a_args?.Data?.Keys.ToList();
            if (keys == null || keys.Count == 0)
                return;

            using (SuspendPropertyChanged())
            {
                if (keys.Any(k => !m_presenceFields.Contains(k)))
                    RaiseContactChanged();
                if (keys.Any(k => m_presenceFields.Contains(k)))
                {
                    foreach (var p in m_presenceProperties)
                        RaisePropertyChanged<object>(p);
                }
            }
            m_teamInfo?.RefreshChangedData(keys);
        }

        private void RaiseContactChanged()
        {
            RaisePropertyChanged<object>(DisplayNameProperty);
            RaisePropertyChanged<object>(UriProperty);
            RaisePropertyChanged<object>(CallNumbersProperty);
            RaisePropertyChanged<object>(PictureProperty);
            RaisePropertyChanged<object>(IsSelfProperty);
        }

        /// <summary>Additional uris under which this contact was found or is searched.</summary>
        public IEnumerable<ATUri> SearchData { get; internal set; }
        #endregion

        #region Identity
        /// <summary>
        /// The display name of the directory contact (display name, first and last name, name,
        /// first name or company), or the text of the primary uri.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public string DisplayName
        {
            get
            {
                var name = BaseContact.GetDisplayName();
                if (string.IsNullOrWhiteSpace(name))
                    name = SearchData?.FirstOrDefault()?.Value ?? string.Empty;
                return name;
            }
        }

        /// <summary>Raises a change of the display name, for example after the title setting changed.</summary>
        public void RefreshDisplayName()
        {
            RaisePropertyChanged<object>(DisplayNameProperty);
        }

        /// <summary>
        /// The identity of the contact: the user uri of an XPhone user, else the xmpp address, else
        /// the directory entry (distinguished name).
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public ATUri Uri
        {
            get
            {
                var user = BaseContact.GetData("us_user").TryGetValueOrDefault((ATUri)null);
                if (ATUri.IsUriValidAndNotEmpty(user, ATUri.UriKind.UserGuid))
                    return user;
                user = BaseContact.UserGuid.GetValueOrDefault();
                if (ATUri.IsUriValidAndNotEmpty(user, ATUri.UriKind.UserGuid))
                    return user;
                if (BaseContact is CLSContact cls && cls.IsUserContact && cls.Id != Guid.Empty)
                    return ATUri.FromUserGuid(new ATGuid(cls.Id));
                var xmpp = BaseContact.XmppAddress.GetValueOrDefault();
                if (ATUri.IsUriValidAndNotEmpty(xmpp))
                    return xmpp;
                var dn = BaseContact.DistinguishedName.GetValueOrDefault("");
                if (!string.IsNullOrEmpty(dn))
                    return new ATUri(dn, ATUri.UriKind.VDir);
                return SearchData?.FirstOrDefault() ?? ATUri.Empty;
            }
        }

        /// <summary>True when both contacts (or this contact and the uri) name the same user or entry.</summary>
        public bool UriEquals(XPContact a_other)
        {
            if (a_other == null)
                return false;
            if (ReferenceEquals(this, a_other) || ReferenceEquals(BaseContact, a_other.BaseContact))
                return true;
            return UriEquals(a_other.Uri);
        }

        /// <summary>Same instance, or (unless a_referenceOnly) separate instances of the same contact.</summary>
        public bool Equals(XPContact a_other, bool a_referenceOnly)
        {
            if (a_other == null)
                return false;
            return ReferenceEquals(this, a_other) || (!a_referenceOnly && UriEquals(a_other));
        }

        public bool UriEquals(ATUri a_uri)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_uri))
                return false;
            var own = Uri;
            if (ATUri.IsUriValidAndNotEmpty(own))
            {
                var main = Root.Main;
                if (main != null ? main.Compare(own, a_uri) : own.Equals(a_uri))
                    return true;
            }
            if (a_uri.Kind == ATUri.UriKind.XMPP)
                return a_uri.Equals(IMAddress) || a_uri.Equals(BaseContact.XmppAddress.GetValueOrDefault());
            return false;
        }

        /// <summary>
        /// The uris the user service is asked with for this contact: user uri, xmpp address and, with
        /// a_includeXmppAccount, the xmpp account.
        /// </summary>
        public ATUri[] GetMonitorSubscription(bool includeXmppAccount = false)
        {
            var ret = new List<ATUri>();
            void Add(ATUri a_uri)
            {
                if (ATUri.IsUriValidAndNotEmpty(a_uri) && !ret.Contains(a_uri))
                    ret.Add(a_uri);
            }
            var uri = Uri;
            if (uri.Kind == ATUri.UriKind.UserGuid)
                Add(uri);
            Add(BaseContact.XmppAddress.GetValueOrDefault());
            if (includeXmppAccount)
                Add(BaseContact.XmppAccount.GetValueOrDefault());
            return ret.ToArray();
        }

        /// <summary>
        /// The instant messaging address: the one the user service reported, else the directory's im
        /// address, xmpp account or xmpp address.
        /// </summary>
        public ATUri IMAddress
        {
            get
            {
                var uri = BaseContact.GetData("us_userIMAddress").TryGetValueOrDefault((ATUri)null);
                if (ATUri.IsUriValidAndNotEmpty(uri))
                    return uri;
                uri = BaseContact.IMAddress.GetValueOrDefault();
                if (ATUri.IsUriValidAndNotEmpty(uri))
                    return uri;
                uri = BaseContact.XmppAccount.GetValueOrDefault();
                if (ATUri.IsUriValidAndNotEmpty(uri))
                    return uri;
                return BaseContact.XmppAddress.GetValueOrDefault() ?? ATUri.Empty;
            }
        }

        /// <summary>True for the user's own contact.</summary>
        [ATSupportPropertyChanged(true)]
        public bool IsSelf
        {
            get
            {
                if (m_isPrimary)
                    return true;
                var uri = Uri;
                if (uri.Kind != ATUri.UriKind.UserGuid)
                    return false;
                var self = Root.Main?.SelfGuid;
                return ATUri.IsUriValidAndNotEmpty(self) && uri.Equals(self);
            }
        }

        /// <summary>True for a contact of the own company: an XPhone or local user, or the user itself.</summary>
        [ATSupportPropertyChanged(true)]
        public bool IsInternal
        {
            get
            {
                if (IsSelf)
                    return true;
                if ((UserServiceStatus & (USMUserStatusFlags.XPhoneUser | USMUserStatusFlags.LocalUser)) != 0)
                    return true;
                return Uri.Kind == ATUri.UriKind.UserGuid && (UserServiceStatus & (USMUserStatusFlags.ExternalUser | USMUserStatusFlags.FederationUser)) == 0;
            }
        }

        /// <summary>True for a user of a federated company.</summary>
        public bool IsFederationUser => UserServiceStatus.HasFlag(USMUserStatusFlags.FederationUser);

        /// <summary>True for a person, false for a call center queue.</summary>
        public bool IsPerson => !BaseContact.IsCallCenterQueue();

        /// <summary>True when the xmpp address is a temporary user's address.</summary>
        public bool IsTemporaryXmpp => ATUserCltServices.IsTemporaryUserXmpp(BaseContact.XmppAddress.GetValueOrDefault());

        /// <summary>True when chat can address this contact: it has a valid, non temporary im address.</summary>
        public bool IsValidForXmpp => ATUri.IsUriValidAndNotEmpty(IMAddress) && !IsTemporaryXmpp;

        /// <summary>The contact list id of a contact list entry, else empty.</summary>
        public Guid ClsId => (BaseContact as CLSContact)?.Id ?? Guid.Empty;

        /// <summary>The contact list groups of a contact list entry, else none.</summary>
        public IReadOnlyList<Guid> ClsGroupIds => (IReadOnlyList<Guid>)(BaseContact as CLSContact)?.GroupIds?.ToList() ?? Array.Empty<Guid>();
        #endregion

        #region Numbers and picture
        /// <summary>The non-empty numbers of the contact by type (office, mobile, home office, ...).</summary>
        [ATSupportPropertyChanged(true)]
        public IReadOnlyList<XPCallNumber> CallNumbers => BaseContact.GetCallNumbers().AsReadOnly();

        /// <summary>The first number that can be dialed by CTI, office first.</summary>
        public XPCallNumber DefaultCTINumber => CallNumbers.FirstOrDefault(n => n.IsCTI);

        /// <summary>The first fax number of the contact.</summary>
        public XPCallNumber DefaultFaxNumber => CallNumbers.FirstOrDefault(n => n.IsFax);

        /// <summary>The voicemail number of the contact (xp_voicemailnumber), else null.</summary>
        public XPCallNumber DefaultVoicemailNumber => CallNumbers.FirstOrDefault(n => n.Type == XPCallNumberType.Voicemail);

        /// <summary>The picture; other self contacts show the user's own picture.</summary>
        [ATSupportPropertyChanged(true)]
        public byte[] Picture
        {
            get
            {
                var monitor = XPContactSelfMonitor.GetSelfMonitor(this);
                var own = Root.GetComponent<XPComponentContacts>()?.Self;
                if (monitor != null && own != null && !ReferenceEquals(own, this))
                    return monitor.Picture;
                return BaseContact.Picture?.Value;
            }
        }

        internal void RaisePictureChanged(byte[] a_oldValue, byte[] a_newValue)
        {
            RaisePropertyChanged(PictureProperty, a_oldValue, a_newValue);
        }
        #endregion

        #region Presence
        private XPContactSelfPresence SelfPresence => XPContactSelfPresence.GetSelfPresence(this);

        private T Field<T>(string a_name, T a_default = default(T)) => BaseContact.GetData(a_name).TryGetValueOrDefault(a_default);

        [ATSupportPropertyChanged(true)]
        public AUPAppointmentStatus PresenceStatus
        {
            get
            {
                var self = SelfPresence;
                return self != null ? self.PresenceStatus : Field<AUPAppointmentStatus>("us_precenseState");
            }
        }

        [ATSupportPropertyChanged(true)]
        public IAUPPeriod PresencePeriod
        {
            get
            {
                var self = SelfPresence;
                return self != null ? self.PresencePeriod : Field<AUPPeriod>("us_presencePeriod");
            }
        }

        /// <summary>The team status text.</summary>
        [ATSupportPropertyChanged(true)]
        public string PresenceStatusText
        {
            get
            {
                var self = SelfPresence;
                return self != null ? self.PresenceStatusText : Field<string>("us_teamText");
            }
        }

        /// <summary>The company status text.</summary>
        [ATSupportPropertyChanged(true)]
        public string PresenceInfo
        {
            get
            {
                var self = SelfPresence;
                return self != null ? self.PresenceInfo : Field<string>("us_companyText");
            }
        }

        /// <summary>What of the presence may be shown.</summary>
        [ATSupportPropertyChanged(true)]
        public USMPresenceState PresenceFlags
        {
            get
            {
                var self = SelfPresence;
                return self != null ? self.PresenceFlags : Field<USMPresenceState>("us_precenseFlags");
            }
        }

        [ATSupportPropertyChanged(true)]
        public USMDataTelephoneState PresenceTelephone => Field<USMDataTelephoneState>("us_telState");

        [ATSupportPropertyChanged(true)]
        public USMDataTelephoneDetail PresenceTelephoneDetail => Field<USMDataTelephoneDetail>("us_telStateDetail");

        [ATSupportPropertyChanged(true)]
        public IMState PresenceImState => Field<IMState>("us_imState");

        [ATSupportPropertyChanged(true)]
        public USMDataPickupCalls PresencePickupCalls => Field<USMDataPickupCalls>("us_pickupState");

        [ATSupportPropertyChanged(true)]
        public USMDataCallCenterState PresenceCallCenterState => Field<USMDataCallCenterState>("us_callCenterState");

        [ATSupportPropertyChanged(true)]
        public USMDataRoleAndRights PresenceRoleAndRights => Field<USMDataRoleAndRights>("us_roleAndRights");

        [ATSupportPropertyChanged(true)]
        public USMDataWebRTC PresenceWebRTC => Field<USMDataWebRTC>("us_webRTC");

        [ATSupportPropertyChanged(true)]
        public USMUserStatusFlags UserServiceStatus => Field<USMUserStatusFlags>("us_userStatus");

        /// <summary>Raises the change of every presence value and refreshes the team info.</summary>
        internal void RaisePresenceChanged()
        {
            using (SuspendPropertyChanged())
            {
                foreach (var p in m_presenceProperties)
                    RaisePropertyChanged<object>(p);
            }
            m_teamInfo?.RefreshAll();
        }

        /// <summary>Raises the change of the agent state shown by the team info.</summary>
        internal void RaiseAgentChanged()
        {
            m_teamInfo?.RefreshACDInfo();
        }

        /// <summary>The team view of this contact (presence icons and texts), created on first use.</summary>
        public XPContactTeamInfo TeamInfo
        {
            get
            {
                if (m_teamInfo == null)
                {
                    var info = new XPContactTeamInfo(this);
                    if (System.Threading.Interlocked.CompareExchange(ref m_teamInfo, info, null) == null)
                        info.RefreshAll();
                    else
                        info.SmartDispose();
                }
                return m_teamInfo;
            }
        }

        /// <summary>The call center view of a queue or agent contact, created on first use.</summary>
        public XPContactCallCenterInfo CallCenterInfo
        {
            get
            {
                if (m_callCenterInfo == null)
                    System.Threading.Interlocked.CompareExchange(ref m_callCenterInfo, new XPContactCallCenterInfo(this), null);
                return m_callCenterInfo;
            }
        }
        #endregion

        #region Monitor
        /// <summary>
        /// True while the presence of the contact is monitored, i.e. while at least one owner asked
        /// for it. Set to false, every request ends.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsMonitored
        {
            get { lock (m_monitorKeys) { return m_monitorKeys.Count > 0; } }
            set
            {
                if (value)
                {
                    EnableMonitor(true);
                    return;
                }
                bool changed;
                lock (m_monitorKeys)
                {
                    changed = m_monitorKeys.Count > 0;
                    m_monitorKeys.Clear();
                }
                if (changed)
                {
                    BaseContact.ChangeOptionalExtensions(false);
                    RaisePropertyChanged(IsMonitoredProperty, true, false);
                }
            }
        }

        /// <summary>
        /// Shown by a view. A visible contact is monitored; the contacts component ends the monitor
        /// when the contact was not shown again for a while.
        /// </summary>
        public bool IsVisible
        {
            get => m_isVisible;
            set
            {
                m_isVisible = value;
                if (value)
                {
                    EnableMonitor(true, "visible");
                    Root.GetComponent<XPComponentContacts>()?.TriggerVisibility(this);
                }
            }
        }

        /// <summary>
        /// Starts or ends the monitor for one owner (a_key). The optional extensions of the base
        /// contact (presence, picture, references) are switched on with the first owner and off with
        /// the last; a_force switches them on again although the contact is already monitored.
        /// </summary>
        public void EnableMonitor(bool a_enable = true, string a_key = null, bool a_force = false)
        {
            var key = a_key ?? DefaultMonitorKey;
            bool wasMonitored, isMonitored;
            lock (m_monitorKeys)
            {
                wasMonitored = m_monitorKeys.Count > 0;
                if (a_enable)
                    m_monitorKeys.Add(key);
                else
                    m_monitorKeys.Remove(key);
                isMonitored = m_monitorKeys.Count > 0;
            }

            if (isMonitored && (!wasMonitored || a_force))
                BaseContact.ChangeOptionalExtensions(true);
            else if (!isMonitored && wasMonitored)
                BaseContact.ChangeOptionalExtensions(false);

            if (wasMonitored != isMonitored)
                RaisePropertyChanged(IsMonitoredProperty, wasMonitored, isMonitored);
        }

        /// <summary>
        /// Hands the monitor state to the optional extensions of the base contact again, for example
        /// after it was added to another contact set. a_onlyWhenMonitored skips unmonitored contacts.
        /// </summary>
        public void UpdateMonitor(bool a_onlyWhenMonitored = true)
        {
            var monitored = IsMonitored;
            if (a_onlyWhenMonitored && !monitored)
                return;
            BaseContact.ChangeOptionalExtensions(monitored);
        }
        #endregion

        #region Edit
        /// <summary>Starts editing; the returned contact takes the changes until save or cancel.</summary>
        public VDCContact BeginEdit()
        {
            var set = XPContactOwner.FindContactSet(this);
            var edit = set != null ? set.BeginEdit(BaseContact) : BaseContact.BeginEdit();
            return edit.Item1;
        }

        public void CancelEdit()
        {
            BaseContact.CancelEdit();
        }

        /// <summary>Saves the pending changes; the saved contact becomes the base contact.</summary>
        public async Task SaveAsync(Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> a_providerInfo = null)
        {
            var edit = VDCContactEditExtension.Lookup(BaseContact, null, true);
            var saved = await edit.SaveAsync(BaseContact, null, a_providerInfo).ConfigureAwait(false);
            if (saved != null)
                BaseContact = saved;
        }
        #endregion

        #region IATExtensibleObject, IATSmartDisposable
        public IExtensionCollection<XPContact> Extensions
        {
            get
            {
                if (m_extensions == null)
                    System.Threading.Interlocked.CompareExchange(ref m_extensions, new ExtensionCollection<XPContact>(this), null);
                return m_extensions;
            }
        }

        public bool HasExtensions => m_extensions != null && m_extensions.Count > 0;

        public void ClearExtensions()
        {
            m_extensions?.Clear();
        }

        /// <summary>Ends the monitor and releases the owners (extensions) of this contact.</summary>
        public void SmartDispose()
        {
            IsMonitored = false;
            XPContactOwner.SafeDispose(this);
            m_teamInfo?.SmartDispose();
            BaseContact.FieldsChanged -= BaseContact_FieldsChanged;
        }
        #endregion

        public override string ToString()
        {
            return $"XPContact({DisplayName}, {Uri}, self={IsSelf}, monitored={IsMonitored})";
        }
    }
}
