/*
 * Models one party of a call or media in a conversation: its reason (how it relates to the call,
 * taken from native call state flags or given), a description, number details and a linked
 * contact. Properties are stored with AutoGet and AutoSet and raise change notifications. While
 * the party is monitored and has a contact, it registers itself as an extension of that contact
 * and in the conversation manager's media party set. It also observes the contact's presence
 * properties so it can rebuild its description. ContactUri, ContactSearchEnd and a sticky flag
 * track whether a contact search for the current URI is still open.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.Resource;
    using CALBEREL.Atlas.Telephony;
    using CALBEREL.XPhone.Model.Extensions;          //Service extensions
    using System;
    using System.Collections.Generic;           //collections
    using System.ComponentModel;                //for PropertyChanged
    using System.Linq.Expressions;
    using System.ServiceModel;

    /// <summary>XPhone conversation model call/media party object type</summary>
    public class XPCMediaParty : ATPropertyChangedBase, IExtension<XPContact>
    {
        //property registry -----------------------------------------------------

        /// <summary>Property info for property <see cref="P:CALBEREL.XPhone.Model.XPCMediaParty.Contact"/></summary>
        public static readonly ATPropertyInfo ContactProperty = ATPropertyInfo.Create((XPCMediaParty c) => c.Contact, true, false);

        /// <summary>Property info for property <see cref="P:CALBEREL.XPhone.Model.XPCMediaParty.ContactUri"/></summary>
        public static readonly ATPropertyInfo ContactUriProperty = ATPropertyInfo.Create((XPCMediaParty c) => c.ContactUri, true, false);

        /// <summary>Property info for property <see cref="P:CALBEREL.XPhone.Model.XPCMediaParty.Description"/></summary>
        public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create((XPCMediaParty c) => c.Description, true, false);

        /// <summary>Property info for property <see cref="P:CALBEREL.XPhone.Model.XPCMediaParty.NumberType"/></summary>
        public static readonly ATPropertyInfo NumberTypeProperty = ATPropertyInfo.Create((XPCMediaParty c) => c.NumberType, true, false);

        /// <summary>Property info for property <see cref="P:CALBEREL.XPhone.Model.XPCMediaParty.NumberParty"/></summary>
        public static readonly ATPropertyInfo NumberPartyProperty = ATPropertyInfo.Create((XPCMediaParty c) => c.NumberParty, true, false);

        /// <summary>Property info for property <see cref="P:CALBEREL.XPhone.Model.XPCMediaParty.ContactSearchPending"/></summary>
        public static readonly ATPropertyInfo ContactSearchPendingProperty = ATPropertyInfo.Create((XPCMediaParty c) => c.ContactSearchPending, true, false);

        /// <summary>
        /// Keys are single reason flags, compared against the native flags masked by
        /// `CSA_REASON_MASK` or `CSA_REASON2_MASK`. A masked value that matches no key yields no
        /// reason. Forwarded and completion share RedirectingForward, and do-not-disturb and
        /// redirected2 share RedirectionForward.
        /// </summary>
        private static readonly IReadOnlyDictionary<enumCallStateFlags, PartyReason> m_convertPartyReason = new Dictionary<enumCallStateFlags, PartyReason>()
        {
            { enumCallStateFlags.CSA_TRANSFERRED, PartyReason.RedirectingTransfer },
            { enumCallStateFlags.CSA_PICKUPED, PartyReason.RedirectingPickup },
            { enumCallStateFlags.CSA_FORWARDED, PartyReason.RedirectingForward }, {enumCallStateFlags.CSA_COMPLETION, PartyReason.RedirectingForward },
            { enumCallStateFlags.CSA_TRANSFERRED2, PartyReason.RedirectionTransfer },
            { enumCallStateFlags.CSA_PICKUPED2, PartyReason.RedirectionPickup },
            { enumCallStateFlags.CSA_DONOTDISTURB, PartyReason.RedirectionForward },
            { enumCallStateFlags.CSA_REDIRECTED2, PartyReason.RedirectionForward }
        };

        /// <summary>
        /// Redirecting and Redirection act as generic values: ConvertReason replaces them with a
        /// specific value from the flag table, while other given reasons override the flags.
        /// </summary>
        public enum PartyReason
        {
            Unknown = 0,
            Partner = 1,
            Connected = 2,
            Called = 3,
            Redirecting = 4,
            RedirectingForward = 5,
            RedirectingPickup = 6,
            RedirectingTransfer = 7,
            Redirection = 8,
            RedirectionForward = 9,
            RedirectionPickup = 10,
            RedirectionTransfer = 11,
            PartnerCall = 12
        }

        //construction/destruction ----------------------------------------------

        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak, null, true, true);
        /// <summary>
        /// Backs IsMonitored; presence observation and contact extension registration are active
        /// only while it is true.
        /// </summary>
        private bool m_monitored;
        /// <summary>
        /// Set whenever ContactSearchPending becomes true and cleared only by ContactSearchEnd, so
        /// a search end is accepted only if a search was actually started.
        /// </summary>
        private bool m_contactSearchPending;

        internal XPCMediaParty(PartyReason? a_reason = null, enumCallStateFlags a_nativeReason = enumCallStateFlags.CSF_EMPTY)
        {
            // The reason resolves from the native flags first, then the given reason, then
            // Unknown.
            this.Reason = ConvertReason(a_nativeReason, a_reason) ?? a_reason ?? PartyReason.Unknown;
            this.NativeReason = a_nativeReason;

            // The handlers rebuild the description when the observed contact's presence changes;
            // the observer has no source until UpdateMonitor adds one.
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusProperty, (s, c) => this.UpdateDescription());
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusTextProperty, (s, c) => this.UpdateDescription());
        }

        internal XPCMediaParty(ATTCallParty a_nativeParty, PartyReason? a_reason = null, string a_description = null)
        {
            if (a_nativeParty == null) throw new System.ArgumentNullException(nameof(a_nativeParty));
            this.Reason = ConvertReason(a_nativeParty.Reason, a_reason) ?? a_reason ?? PartyReason.Unknown;
            this.NativeReason = a_nativeParty.Reason;
            // No contact is set yet, so the description here is the given text or the native
            // display name.
            this.UpdateDescription(a_description ?? a_nativeParty.DisplayName);
            this.NumberParty = a_nativeParty;

            m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusProperty, (s, c) => this.UpdateDescription());
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceStatusTextProperty, (s, c) => this.UpdateDescription());
        }

        /// <summary>
        /// With flags masked by `CSA_REASON_MASK` equal to `CSA_TRANSFERRED`, a null or Redirecting
        /// reason becomes RedirectingTransfer, while a Partner reason stays Partner. The second
        /// mask is consulted only when no bit of the first mask is set. Null means no flag decided
        /// the reason.
        /// </summary>
        internal static PartyReason? ConvertReason(enumCallStateFlags a_nativeReason, PartyReason? a_reason = null)
        {
            if ((a_nativeReason & enumCallStateFlags.CSA_REASON_MASK) != 0)
            {
                if (a_reason != null && (a_reason != PartyReason.Redirecting)) return a_reason;
                if (m_convertPartyReason.TryGetValue(a_nativeReason & enumCallStateFlags.CSA_REASON_MASK, out PartyReason reason)) return reason;
            }
            else if ((a_nativeReason & enumCallStateFlags.CSA_REASON2_MASK) != 0)
            {
                if (a_reason != null && (a_reason != PartyReason.Redirection)) return a_reason;
                if (m_convertPartyReason.TryGetValue(a_nativeReason & enumCallStateFlags.CSA_REASON2_MASK, out PartyReason reason)) return reason;
            }

            return null;
        }

        //public properties -----------------------------------------------------

        public XPCMember Member
        {
            get;
            private set;
        }

        public PartyReason Reason
        {
            get;
            private set;
        }

        public enumCallStateFlags NativeReason
        {
            get;
            private set;
        }

        /// <summary>Accessor for property Contact</summary>
        [ATSupportPropertyChanged(true)]
        public XPContact Contact
        {
            get { return this.AutoGet(default(XPContact)); }
        }

        /// <summary>
        /// Returns the previous contact. Notifications are suspended so that listeners see the new
        /// contact only after the monitor and extension registrations have been moved.
        /// </summary>
        internal XPContact SetContact(XPContact a_newContact)
        {
            XPContact contact = this.Contact;

            using (this.SuspendPropertyChanged())
            {
                if (this.AutoSet(a_newContact, ContactProperty))
                {
                    this.UpdateMonitor(contact, a_newContact);
                }
            }

            return contact;
        }

        [ATSupportPropertyChanged(true)]
        public ATUri ContactUri
        {
            // default(ATUri) is null, so an unset URI reads as ATUri.Empty.
            get { return this.AutoGet(default(ATUri) ?? ATUri.Empty); }
            internal set
            {
                // An empty URI closes any pending search, a different non-empty URI opens one, and
                // re-setting the same URI leaves the pending state as it is.
                if (value == null) value = ATUri.Empty;
                ATUri contactUri = this.ContactUri;
                if (ATUri.IsUriNullOrEmpty(value)) this.ContactSearchPending = false;
                else if (!object.Equals(contactUri, value)) this.ContactSearchPending = true;
                this.AutoSet(value);
            }
        }

        /// <summary>Accessor for property Description</summary>
        [ATSupportPropertyChanged(true)]
        public object Description
        {
            get { return this.AutoGet(default(object)); }
            internal set
            {
                object oldValue = this.Description;
                // The trace is written only when the value actually changed.
                if (this.AutoSet(value))
                {
                    XPLog.Conversation.TRACE(this);
                }
            }
        }

        /// <summary>
        /// Any means no number type is known yet; UpdateDescription fills it from a call-center
        /// contact or by matching the party number against the contact.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public XPCallNumberType NumberType
        {
            get { return this.AutoGet(XPCallNumberType.Any); }
            internal set { this.AutoSet(value); }
        }

        [ATSupportPropertyChanged(true)]
        public ATTCallParty NumberParty
        {
            get { return this.AutoGet(default(ATTCallParty)); }
            internal set { this.AutoSet(value); }
        }

        /// <summary>True while contact search is in progress</summary>
        [ATSupportPropertyChanged(true)]
        public bool ContactSearchPending
        {
            get { return this.AutoGet(false); }
            private set
            {
                if (value) m_contactSearchPending = true;           //set flag (remains until end of session, even when property is changed multiple times)
                this.AutoSet(value);
            }
        }

        /// <summary>
        /// Returns URI, contact and pending state together. If no contact was found and no search
        /// is pending, URI and contact are read again so a contact stored between the first reads
        /// is not lost; the pending value keeps its first reading.
        /// </summary>
        public Tuple<ATUri, XPContact, bool> SnapshotContactSearch()
        {
            ATUri uri = this.ContactUri;
            XPContact contact = this.Contact;
            bool pending = this.ContactSearchPending;

            if (contact == null && !pending)
            {
                //consistency check
                uri = this.ContactUri;
                contact = this.Contact;
            }

            return Tuple.Create(uri, contact, pending);
        }

        public override string ToString()
        {
            return string.Format("XPCMediaParty({0}/{5}, {1}, {3}): {2}, {4}, searchPending={6}", this.Reason, this.ContactUri, this.Description, this.NumberType, this.NumberParty, this.ContactSearchPending, base.GetHashCode());
        }

        //protected/internal members ----------------------------------------------

        internal void UpdateDescription(string a_description = null)
        {
            string description = null;
            string addition = null;
            string presence = null;

            XPContact contact = this.Contact;
            if (contact != null && !string.IsNullOrWhiteSpace(contact.DisplayName)) description = contact.DisplayName;                //contact
            else if (a_description != null) description = a_description;                                                               //given
            else
            {
                switch (this.Description)                                                                                               //old
                {
                    case Tuple<object, object, object> tuple: description = tuple.Item1 as string; break;
                    default: description = this.Description as string; break;
                }
            }

            if (contact != null && !contact.IsTemporary())
            {
                if (contact.IsCallCenterQueue())
                {
                    this.NumberType = XPCallNumberType.CallCenterQueue;
                    addition = this.NumberType.Description();
                }
                else
                {
                    if (this.NumberType == XPCallNumberType.Any)
                    {
                        // The number type is matched only while it is still Any, so a type found
                        // once is kept.
                        XPCallNumber number = contact.MatchNumber(ATTCallParty.GetNumber(this.NumberParty));
                        if (number != null) this.NumberType = number.Type;
                    }
                    if (this.NumberType != XPCallNumberType.Any) addition = this.NumberType.Description();

                    var status = contact.PresenceStatus;
                    // Presence names use the current resource culture.
                    if (status != null) presence = status.GetName(ATResourceServices.CurrentResourceCultureInfo);
                }
            }

            //combine information (for: Description, DescriptionLines)
            if (!string.IsNullOrEmpty(description) && (!string.IsNullOrEmpty(addition) || !string.IsNullOrEmpty(presence))) this.Description = Tuple.Create<object, object, object>(description, addition, presence);
            else if (string.IsNullOrEmpty(description) && (this.Reason == PartyReason.PartnerCall)) this.Description = XPCMember.DescriptionUnknown;        //stored numbers do not include display name (only number)
            else this.Description = description;
        }

        /// <summary>
        /// These helpers accept a null party and then do nothing.
        /// </summary>
        internal static void SetMonitor(XPCMediaParty a_party, bool a_monitored)
        {
            if (a_party == null) return;
            a_party.IsMonitored = a_monitored;
        }

        internal static void SetMember(XPCMediaParty a_party, XPCMember a_member)
        {
            if (a_party == null) return;
            a_party.Member = a_member;
        }

        internal bool IsMonitored
        {
            get
            {
                return m_monitored;
            }
            set
            {
                // Under the property lock the method re-runs UpdateMonitor with the same contact
                // and the changed flag, so observation and extension registration follow the new
                // value.
                lock (DefaultPropertyLock)
                {
                    if (m_monitored == value) return;
                    m_monitored = value;
                    XPContact contact = this.Contact;
                    this.UpdateMonitor(contact, contact, true);
                }
            }
        }

        internal bool ContactSearchEnd(ATUri a_uri)
        {
            // A search result counts only if a search was started and it is for the URI currently
            // set; a late result for an earlier URI returns false.
            if (!m_contactSearchPending || !object.Equals(a_uri, this.ContactUri)) return false;

            m_contactSearchPending = false;
            this.ContactSearchPending = false;
            return true;
        }

        /// <summary>
        /// Called with the old and new contact, or twice the same contact when only the monitored
        /// flag changed. The description is rebuilt afterwards if the contact changed or presence
        /// observation was newly attached.
        /// </summary>
        private void UpdateMonitor(XPContact a_old, XPContact a_new, bool a_monitorChanged = false)
        {
            bool descriptionUpdate = (a_new != a_old);
            lock (DefaultPropertyLock)
            {
                XPContactExtensionSet contactSet = null;

                XPConversation conversation = this.Member?.Conversation;
                // The manager's media party set is updated only when the party belongs to a member
                // with a conversation.
                if (conversation != null) contactSet = conversation.Manager.MediaPartyExtensions;

                // Partner parties never observe presence; other parties observe only while
                // monitored and holding a contact.
                if ((this.Reason != PartyReason.Partner))
                {
                    //watch new contact
                    if ((a_new == null) || !this.IsMonitored) m_observer.RemoveSource<XPContact>();
                    else if (((a_new != null) && this.IsMonitored && ((a_new != a_old) || a_monitorChanged) && m_observer.AddOrReplaceSource(a_new))) descriptionUpdate = true;
                }

                if (a_old != null)
                {
                    // The old contact is released when it was replaced or monitoring ended; it
                    // leaves the manager set only when no other `XPCMediaParty` extension remains
                    // on it, checked under the extensions lock.
                    if ((a_new != a_old || !this.IsMonitored))
                    {
                        //unwatch
                        if (a_old.HasExtensions && a_old.Extensions.Remove(this))
                        {
                            a_old.EnableMonitor(false);

                            if (contactSet != null)
                            {
                                using (new ATAutoLock(a_old.Extensions))
                                {
                                    if (a_old.Extensions.Find<XPCMediaParty>() == null) contactSet.RemoveContact(a_old);
                                }
                            }
                        }
                    }
                }

                // TryAddExtension guards against registering the same party twice before
                // monitoring is enabled on the contact.
                if ((a_new != null) && this.IsMonitored && ((a_new != a_old) || a_monitorChanged) && a_new.Extensions.TryAddExtension(this))
                {
                    if (contactSet != null) contactSet.AddContact(a_new, XPContactExtensionSet.UpdateMonitor.Optimized);
                    a_new.EnableMonitor(true);
                }
            }

            if (descriptionUpdate) this.UpdateDescription();
        }

        #region IExtension<XPContact> Members

        /// <summary>Called when the extension is added to an owner's <see cref="P:CALBEREL.Atlas.Model.ATModelExtensions.Extensions"/></summary>
        /// <param name="owner">The owner (container)</param>
        public void Attach(XPContact owner)
        {
        }

        /// <summary>Called when the extension is removed from an owner's <see cref="P:CALBEREL.Atlas.Model.ATModelExtensions.Extensions"/></summary>
        /// <param name="owner">The owner (container)</param>
        public void Detach(XPContact owner)
        {
        }

        #endregion
    }
}
