/*
 * Models one participant of a conversation: it gathers that participant's media objects (call,
 * conference member, chat, desktop sharing, video, meeting member), at most one per media type,
 * and derives member-level state from them and from the partner contact. That state includes the
 * media state, the media flags, a status tuple per media kind, the role flags, the description and
 * the URI. A weakly referencing property observer watches the media, the partner party, the other
 * call parties and, while monitored, the contact. Its handlers call the private Update methods
 * that recompute the derived properties. Media enter through AddOrUpdateMedia and leave through
 * RemoveMedia or the purge at the end of UpdateMediaState, and each add starts an asynchronous
 * contact search. AttachConversation and DetachConversation switch contact monitoring and URI
 * conversion on and off.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.IM;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.User;
using CALBEREL.Atlas.UserService;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Common;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.Model.Extensions;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

using T2 = CALBEREL.Atlas.Telephony.ATTCallParty;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib;
using CALBEREL.Atlas.ConferenceLib.Client;

namespace CALBEREL.XPhone.Model
{
    /// <summary>
    /// Most state lives in the property store of the base class through AutoGet and AutoSet. The
    /// setters use the boolean result of AutoSet so that they log and react only when the stored
    /// value actually changed.
    /// </summary>
    public class XPCMember : ATPropertyChangedBase, IATExtensibleObject<XPCMember>
    {
        /// <summary>
        /// Nullable backing field of OrganizerId, so a GUID can be created lazily on first read.
        /// </summary>
        private ATGuid? m_organizerId;
        /// <summary>
        /// Backing field of IsMonitored; it is written only under DefaultPropertyLock.
        /// </summary>
        private bool m_monitored;
        /// <summary>
        /// Holds at most one media object per XPCMediaType, because AddOrUpdateMedia replaces by
        /// Type. The outside sees it only through the read-only Media wrapper.
        /// </summary>
        private readonly ATObservableCollection<XPCMedia> m_media;
        /// <summary>
        /// Weak source references mean the observer does not keep the watched media, parties or
        /// contact alive. Its sources are m_contact, every held media, the contact while monitored,
        /// and the connected, called, redirecting and redirection parties.
        /// </summary>
        private readonly ATPropertyObserver m_observer;
        /// <summary>
        /// The partner party of this member. Contact reads m_contact.Contact, and ContactMediaParty
        /// and PartnerMediaParty both return this one instance. It is created once and never
        /// replaced.
        /// </summary>
        private readonly XPCMediaParty m_contact;
        /// <summary>
        /// Becomes true as the last constructor step. The MediaState, MediaFlags and MediaStatus
        /// setters log only when it is true, so the defaults written during construction produce no
        /// log lines.
        /// </summary>
        private readonly bool m_initialized;
        /// <summary>
        /// Used by PartnerNumberDescription. Tuple equality is structural, so comparing by
        /// reference makes every newly built tuple count as a change even when its components are
        /// equal.
        /// </summary>
        private readonly LambdaEqualityComparer2<object> m_compareObjectByReference;
        /// <summary>
        /// Created on first access of Extensions; HasExtensions reads it without creating it.
        /// </summary>
        private IExtensionCollection<XPCMember> m_extensions;

        /// <summary>
        /// Every parameter is optional. The order matters: fields and Id first, then all observer
        /// handlers, then m_contact becomes a source, and only then are the URI and contact applied
        /// so that their change events reach the handlers.
        /// </summary>
        internal XPCMember(XPContact a_contact = null, ATUri a_uri = null, XPConversation a_conversation = null)
        {
            m_media = new ATObservableCollection<XPCMedia>(true);
            m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);
            m_contact = new XPCMediaParty(XPCMediaParty.PartyReason.Partner, enumCallStateFlags.CSF_EMPTY);
            m_compareObjectByReference = new(Object.ReferenceEquals);
            // The shared static counter gives process-wide unique ids: the first member gets 1,
            // the next 2, and so on, even across threads.
            Id = Interlocked.Increment(ref m_nextId);
            // The conversation is assigned before SetUri and the contact below. With a
            // conversation present, SetUri already starts AutoConvertUserUri and FindRoot can
            // reach the client.
            Conversation = a_conversation;
            Media = new ATReadOnlyObservableCollection<XPCMedia>(m_media);
            // Links the partner party back to this member before any observer event can be raised
            // for it.
            XPCMediaParty.SetMember(m_contact, this);

            // Observer registration
            m_observer.RegisterHandler<XPCMedia>(XPCMedia.DescriptionProperty, (s, c) =>
            {
                // A changed media description can change the partner number, the number
                // description and, through the media fallback in UpdateDescription, the member
                // description.
                UpdatePartnerNumber(s);
                UpdatePartnerNumberDescription(s);
                UpdateDescription();
            });
            m_observer.RegisterHandler<XPCMedia>(XPCMedia.NativeDescriptionProperty, (s, c) =>
            {
                // NativeDescription only feeds PartnerNumberDescription, so nothing else is
                // recomputed here.
                UpdatePartnerNumberDescription(s);
            });
            m_observer.RegisterHandler<XPCMedia>(XPCMedia.StateProperty, (s, c) =>
            {
                // The toast is skipped when no root is reachable, for example when the member has
                // neither a conversation nor a contact.
                XPhoneClient root = FindRoot(false);
                if (root != null)
                {
                    root.Main.ConversationManager.AddToast(s);
                }
                // MediaState and MediaFlags are recomputed first, and then the status tuple of the
                // media whose state changed.
                UpdateMediaState();
                UpdateMediaStatus(s);
            });
            m_observer.RegisterHandler<XPCMedia>(XPCMedia.StatusProperty, (s, c) =>
            {
                UpdateMediaState();
                UpdateMediaStatus(s);
            });
            m_observer.RegisterHandler<XPCMedia>(XPCMedia.ContactUriProperty, (s, c) => 
            {
                UpdatePartnerNumber(s);
                UpdatePartnerNumberDescription(s);
                // The search runs without being awaited; Forget discards the task, so its result
                // and timing do not hold up this handler.
                StartContactSearch(s).Forget();
            });
            m_observer.RegisterHandler<XPCMediaParty>(XPCMediaParty.ContactProperty, (s, c) => 
            {
                // Other observed parties (connected, called, redirecting, redirection) also raise
                // ContactProperty. Only the partner party defines the member's Contact, so only
                // its change rewires the contact observer and is forwarded as this member's
                // ContactProperty.
                if (Object.ReferenceEquals(s, m_contact))
                {
                    UpdateContactObserver(contactChanged:true);
                    RaisePropertyChanged<XPContact>(ContactProperty, c);
                }
            });
            m_observer.RegisterHandler<XPCMediaParty>(XPCMediaParty.ContactUriProperty, (s, c) =>
            {
                // Fires for every observed party, but UpdateUri reads only m_contact and the
                // contact.
                UpdateUri();
            });
            m_observer.RegisterHandler<XPCMediaParty>(XPCMediaParty.ContactSearchPendingProperty, (s, c) =>
            {
                // The pending state of a search can change which URI UpdateUri ends up with, so
                // the URI is re-evaluated when it flips.
                UpdateUri();
            });
            m_observer.RegisterHandler<XPCMediaParty>(XPCMediaParty.NumberTypeProperty, (s, c) =>
            {
                // UpdatePartnerNumberDescription ignores the party unless it is the party stored
                // in CallHistory.
                UpdatePartnerNumberDescription(mediaParty:s);
            });
            m_observer.RegisterHandler<XPCMediaParty>(XPCMediaParty.DescriptionProperty, (s, c) =>
            {
                // Only the partner party's description feeds the member description. Any observed
                // party can still be the CallHistory party and change the number description.
                if (Object.ReferenceEquals(s, m_contact))
                {
                    UpdateDescription();
                }
                UpdatePartnerNumberDescription(mediaParty:s);
            });
            m_observer.RegisterHandler<XPContact>(XPContact.DisplayNameProperty, (s, c) =>
            {
                // The contact handlers fire only while the contact is an observer source, which
                // UpdateContactObserver controls.
                UpdateDescription();
            });
            m_observer.RegisterHandler<XPContact>(XPContact.UriProperty, (s, c) =>
            {
                UpdateUri();
            });
            m_observer.RegisterHandler<XPContact>(XPContact.IsInternalProperty, (s, c) =>
            {
                UpdateUri();
            });
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceImStateProperty, (s, c) =>
            {
                // Presence changes can move the minimum chat and desktop-sharing status, which
                // UpdateMediaStatus takes from the contact.
                UpdateMediaStatusAll();
            });
            m_observer.RegisterHandler<XPContact>(XPContact.UserServiceStatusProperty, (s, c) =>
            {
                var contact = Contact;
                // False when there is no contact, because the null-propagated comparison with true
                // fails.
                IsExternal = contact?.UserServiceStatus.HasFlag(USMUserStatusFlags.ExternalUser) == true;
            });

            // Vor der Initialisierung darf diese Funktion nicht verwendet werden!
            m_observer.AddSource(m_contact);

            // Forced, so the Tel and XMPP guards of SetUri do not apply to the initial URI.
            if (a_uri != null) SetUri(a_uri, true);

            if (a_contact != null)
            {
                // IsSelf is taken from the contact before it is attached, so handlers triggered by
                // SetContact already see the self state.
                IsSelf = a_contact.IsSelf;
                m_contact.SetContact(a_contact);
                // Gives meeting information the chance to attach itself to this member;
                // MeetingInfo later reads it back from the extensions.
                XPMemberMeetingInfo.TryAttachMember(this, a_contact);
                // Recomputed here because this path sets the contact on the party directly instead
                // of going through SetContact.
                IsExternal = Contact?.UserServiceStatus.HasFlag(USMUserStatusFlags.ExternalUser) == true;
            }

            // Passing null makes each setter substitute its default tuple in the Disconnected
            // state. The chat and desktop-sharing setters use the contact's minimum status as that
            // default.
            MediaStatusSpeech = null;
            MediaStatusChat = null;
            MediaStatusVideo = null;
            MediaStatusDesktopSharing = null;
            m_initialized = true;
        }
        /// <summary>
        /// Same as the chained constructor, but it requires a conversation. The null check runs
        /// only after the chained constructor has finished, and then the background search on the
        /// contact's original data starts.
        /// </summary>
        internal XPCMember(XPConversation a_conversation, XPContact a_contact = null, ATUri a_uri = null)
            : this(a_contact, a_uri, a_conversation)
        {
            if (a_conversation == null)
                throw new ArgumentNullException(nameof(a_conversation));
            this.AutoStartOriginalContactSearch();
        }
        /// <summary>
        /// Constructor for a member without contact or URI. IsSelf is assigned only after the
        /// chained constructor, so everything computed during construction saw IsSelf as false.
        /// </summary>
        internal XPCMember(XPConversation a_conversation, bool a_self)
           : this(a_contact: null, a_uri: null, a_conversation)
        {
            if (a_conversation == null)
                throw new ArgumentNullException(nameof(a_conversation));
            IsSelf = a_self;
            this.AutoStartOriginalContactSearch();
        }

        // Members
        public long Id { get; private set; }
        public XPConversation Conversation { get; private set; }
        public bool IsSelf { get; private set; }

        /// <summary>
        /// Property key that the AutoGet and AutoSet of SignalingState resolve to.
        /// </summary>
        public static readonly ATPropertyInfo SignalingStateProperty = ATPropertyInfo.Create<XPCMember>(m => m.SignalingState);

        /// <summary>Signaling of this member in the conference or meeting room.</summary>
        [ATSupportPropertyChanged(true)]
        public XPCSignalingState SignalingState
        {
            get { return AutoGet(XPCSignalingState.None); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Pending marks an invited member; Confirmed raises it to the Default level; Ready is set
        /// on top of it and Default takes Ready back.
        /// </summary>
        internal void RaiseSignalingState(XPCSignalingState a_state, object a_source)
        {
            // Builds the new bit set from the current one. For example, Pending followed by
            // Confirmed gives Confirmed|Default with Pending cleared, and a later Ready adds the
            // Ready bit. Any value not named in a case clears Ready and the Mask bits and keeps
            // only its own bits inside Mask, while Confirmed and Pending stay as they were.
            var state = SignalingState;
            switch (a_state)
            {
                case XPCSignalingState.Pending: state = (state & ~XPCSignalingState.Confirmed) | XPCSignalingState.Pending; break;
                case XPCSignalingState.Confirmed: state = (state & ~(XPCSignalingState.Pending | XPCSignalingState.Mask)) | XPCSignalingState.Confirmed | XPCSignalingState.Default; break;
                case XPCSignalingState.Ready: state |= XPCSignalingState.Ready; break;
                default: state = (state & ~(XPCSignalingState.Ready | XPCSignalingState.Mask)) | (a_state & XPCSignalingState.Mask); break;
            }
            // The log line appears only on an actual change; the source object is logged to show
            // who raised it.
            if (state != SignalingState) XPLog.Conversation.INFO("{0}: SignalingState {1} by {2}", this, state, a_source);
            SignalingState = state;
        }

        /// <summary>
        /// Derived in UpdateUri from the contact or, without a usable contact URI, from the media
        /// connection.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsInternal
        {
            get { return AutoGet(false); }
            private set { AutoSet(value); }
        }
        /// <summary>
        /// Mirrors the ExternalUser flag of the contact's user-service status; it is false without
        /// a contact.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public bool IsExternal
        {
            get { return AutoGet(false); }
            private set { AutoSet(value); }
        }
        /// <summary>
        /// Has no setter. Changes go through SetFlags, or through the direct AutoSet with
        /// FlagsProperty in StartContactSearch.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public XPCMemberFlags Flags
        {
            get { return AutoGet(XPCMemberFlags.Empty); }
        }
        //Achtung! Dieser Aufruf wird aus dem Main-Thread verwendet. Sperren mit WaitMainCallback ist also nicht möglich.
        internal bool SetFlags(XPCMemberFlags a_flags, bool a_add)
        {
            // With a_add the given bits serve as both value and mask and are set; otherwise the
            // mask with empty values clears exactly those bits.
            if (a_add) return SetFlags(a_flags, a_flags);
            else return SetFlags(XPCMemberFlags.Empty, a_flags);
        }
        //Achtung! Dieser Aufruf wird aus dem Main-Thread verwendet. Sperren mit WaitMainCallback ist also nicht möglich.
        internal bool SetFlags(XPCMemberFlags a_flags, XPCMemberFlags a_mask)
        {
            // newFlags are the masked bits that are set in a_flags; clearFlags are the masked bits
            // that are not. Bits outside the mask keep their current value.
            XPCMemberFlags origFlags = Flags;
            XPCMemberFlags newFlags = a_flags & a_mask;
            XPCMemberFlags clearFlags = (~a_flags) & a_mask;

            // Member Roles immer in Paaaren setzen!
            const XPCMemberFlags memberRoleMask = XPCMemberFlags.Member | XPCMemberFlags.Moderator | XPCMemberFlags.Organizer;
            // A new role always brings MemberRolesActive along, and Organizer also brings
            // Moderator. For example, a_flags=Organizer with the full role mask ends as
            // Organizer|Moderator|MemberRolesActive with Member cleared.
            if ((newFlags & memberRoleMask) != 0)
            {
                newFlags |= XPCMemberFlags.MemberRolesActive;
                clearFlags &= ~XPCMemberFlags.MemberRolesActive;
                if ((newFlags & XPCMemberFlags.Organizer) != 0)
                {
                    newFlags |= XPCMemberFlags.Moderator;
                    clearFlags &= ~XPCMemberFlags.Moderator;
                }
            }
            else if ((clearFlags & XPCMemberFlags.MemberRolesActive) != 0)
            {
                // Clearing MemberRolesActive without setting any role drops all three roles with
                // it, so role bits never remain without the active marker.
                clearFlags |= memberRoleMask;
            }

            // Sonderfälle entfernen
            clearFlags &= ~(XPCMemberFlags.InitialContactSelection | XPCMemberFlags.OrganizerSet);

            // Flags setzen und löschen
            XPCMemberFlags mergedFlags = (origFlags | newFlags) & ~clearFlags;
            // Uses the explicit property key because Flags has no setter that AutoSet could infer.
            bool changed = this.AutoSet(mergedFlags, FlagsProperty);

            if (changed) XPLog.Conversation.INFO("{0}:{3}Flags changed {1}->{2}", this, origFlags, mergedFlags, Environment.NewLine);
            return changed;
        }


        [ATSupportPropertyChanged(true)]
        public ATUri Uri
        {
            // Starts as ATUri.Empty and changes only through SetUri.
            get { return AutoGet(ATUri.Empty); }
        }
        /// <summary>
        /// A null URI is stored as Empty. a_validateCurrentValue works as a compare-and-set guard:
        /// callers that computed a URI asynchronously pass the URI they started from, and the
        /// update is dropped if Uri has moved on since then.
        /// </summary>
        private bool SetUri(ATUri a_uri, bool a_force = false, ATUri a_validateCurrentValue = null)
        {
            if (a_uri == null) a_uri = ATUri.Empty;
            if (a_validateCurrentValue != null && !Object.Equals(Uri, a_validateCurrentValue)) return false;
            // Without a_force, a Tel URI is final once stored. An XMPP URI may only be replaced by
            // a Tel URI that equals the synchronous conversion of the old XMPP URI. Any other kind
            // can be replaced freely.
            if (!a_force)
            {
                ATUri uriOld = Uri;
                XPhoneClient root = FindRoot(false);

                if (uriOld.Kind == ATUri.UriKind.Tel)
                {
                    // Die Rufnummer nicht mehr verändern wenn sie gesetzt ist
                    return false;
                }

                if (uriOld.Kind == ATUri.UriKind.XMPP)
                {
                    // Es ist nur ein Update von XmppId auf Tel gestattet, wenn die KA-UserGuid korrekt ist!
                    if (a_uri.Kind != ATUri.UriKind.Tel) return false;
                    // Without a reachable root the conversion cannot be checked, and the XMPP to
                    // Tel change is accepted as it is.
                    if (root != null)
                    {
                        // Fehlerauswertung ist hier keine gute idee.
                        // Die Information der Rufnummer kann z.B. kurzzeitig im LDAP nicht gepflegt sein.
                        var res = root.Main.ConvertUserUri(uriOld, ATUri.UriKind.Tel, false, false, TimeSpan.Zero);
                        if (!res.Item1 || !Object.Equals(res.Item2, a_uri)) return false;
                    }
                }
            }

            // The callback repeats the compare-and-set guard against the value current at the
            // moment of the update and returns null to decline it.
            if (!AutoSetAndValidateUpdate(a_uri,
                (uriCurrent, uriNew) =>
                {
                    if (a_validateCurrentValue != null && !Object.Equals(uriCurrent, a_validateCurrentValue)) return null;
                    return Tuple.Create(true, uriNew);
                }, UriProperty)) return false;
            XPLog.Conversation.INFO("{0}: Uri changed", this);
            // Every accepted change starts a background attempt to turn the new URI into a Tel
            // URI. The attempt stops once the stored URI is already Tel.
            AutoConvertUserUri();
            return true;
        }
        /// <summary>
        /// Returns the stored URI when it is valid for a_kind, except when an XMPP account address
        /// is asked for. Otherwise it tries a synchronous conversion through the client and, for
        /// XMPP only, the contact's XMPP or IM address. Empty means none of these worked.
        /// </summary>
        public ATUri TryGetUri(ATUri.UriKind a_kind = ATUri.UriKind.Tel, bool a_toXmppAccount = false, TimeSpan? a_timeout = null)
        {
            ATUri uri = Uri;
            if (ATUri.IsUriValidAndNotEmpty(uri, a_kind, true))
            {
                if (a_kind != ATUri.UriKind.XMPP || !a_toXmppAccount)
                {
                    return uri;
                }
            }

            XPhoneClient root = FindRoot(false);
            // Without a root there is no conversion service, and even the contact fallback is
            // skipped.
            if (root == null) return ATUri.Empty;
            var res = root.Main.ConvertUserUri(uri, a_kind, false, a_toXmppAccount, a_timeout);
            if (res.Item1) return res.Item2;

            if (a_kind == ATUri.UriKind.XMPP)
            {
                XPContact contact = Contact;
                if (contact?.IsValidForXmpp == true)
                {
                    if (!a_toXmppAccount)
                    {
                        return contact.BaseContact.XmppAddress.Value;
                    }
                    else
                    {
                        return contact.IMAddress;
                    }
                }
            }

            return ATUri.Empty;
        }
        /// <summary>
        /// Follows the same order as TryGetUri, but converts asynchronously on the thread pool and
        /// has no timeout parameter.
        /// </summary>
        public async Task<ATUri> TryGetUriAsync(ATUri.UriKind a_kind = ATUri.UriKind.Tel, bool a_toXmppAccount = false)
        {
            ATUri uri = Uri;
            if (ATUri.IsUriValidAndNotEmpty(uri, a_kind, true))
            {
                if (a_kind != ATUri.UriKind.XMPP || !a_toXmppAccount)
                {
                    return uri;
                }
            }

            XPhoneClient root = FindRoot(false);
            if (root == null) return ATUri.Empty;
            var res = await root.Main.ConvertUserUriAsync(uri, a_kind, true, a_toXmppAccount)
                .ContinueWithThreadPool();
            if (res.Item1)
            {
                if (a_kind == ATUri.UriKind.Tel)
                {
                    // A converted Tel URI is also stored as the member URI, guarded by the URI
                    // this call started from, so a newer URI is not overwritten.
                    SetUri(res.Item2, a_validateCurrentValue:uri);
                }
                return res.Item2;
            }

            if (a_kind == ATUri.UriKind.XMPP)
            {
                XPContact contact = Contact;
                if (contact?.IsValidForXmpp == true)
                {
                    return a_toXmppAccount ? contact.IMAddress : contact.BaseContact.XmppAddress.Value;
                }
            }
            return ATUri.Empty;
        }

        [ATSupportPropertyChanged(true)]
        public XPContact Contact
        {
            // Reads the partner party. Change notifications come from the ContactProperty handler
            // in the constructor, not from a setter here.
            get { return m_contact.Contact; }
        }
        internal void SetContact(XPContact a_contact, bool a_contactSelection = false, XPCMediaParty a_party = null)
        {
            // For any other party, only that party's contact is replaced; the journal and
            // IsExternal are not touched.
            if (a_party != null && !Object.ReferenceEquals(a_party, m_contact))
            {
                a_party.SetContact(a_contact);
                return;
            }
            XPComponentJournal journal = FindRoot(false)?.GetComponent<XPComponentJournal>();
            // A user choice (a_contactSelection) is recorded in the journal as the selected
            // partner contact. Any other change clears the stored selection through the
            // null-and-true call.
            if (a_contactSelection)
                journal?.SelectPartnerContact(this, a_contact);
            else
                journal?.SelectPartnerContact(this, null, true);

            m_contact.SetContact(a_contact);
            IsExternal = Contact?.UserServiceStatus.HasFlag(USMUserStatusFlags.ExternalUser) == true;
        }

        [ATSupportPropertyChanged(true)]
        public Object Description
        {
            // Holds a display name, a media description, the self text, DescriptionPending or
            // DescriptionUnknown, so it is typed as object.
            get { return AutoGet<Object>(); }
            private set
            {
                if (AutoSet(value))
                {
                    XPLog.Conversation.INFO("{0}: Description changed {1}", this, value);
                }
            }
        }

        /// <summary>
        /// Both this property and PartnerMediaParty return m_contact.
        /// </summary>
        public XPCMediaParty ContactMediaParty
        {
            get { return m_contact; }
        }
        public XPCMediaParty PartnerMediaParty
        {
            get { return m_contact; }
        }
        private bool EvaluateHasAlternativeContacts(out XPComponentJournal a_journal, out XPCall a_call, bool? a_hasMoreContacts = null)
        {
            // Both out values are always assigned. a_call can be non-null even when the result is
            // false.
            a_journal = FindRoot(false)?.GetComponent<XPComponentJournal>();
            a_call = null;

            // Alternative contacts count only when they are flagged (or a_hasMoreContacts says
            // so), the conversation is not a conference, this member is the primary member and the
            // partner URI is a valid SIP URI.
            if ((a_hasMoreContacts ?? Flags.HasAlternativeContacts()) &&
                !this.Conversation.IsConference &&
                this.IsPrimary &&
                ATUri.IsUriValidAndNotEmpty(this.ContactMediaParty.ContactUri, ATUri.UriKind.Sip, false))
            {
                // In addition, a call media must exist and must not be idle, and the journal must
                // allow choosing a partner contact.
                if ((a_call = this.FindMediaSource<XPCall>()) != null && a_call.State != enumCallStates.CS_IDLE)
                {
                    return a_journal?.CanSelectPartnerContact == true;
                }
            }
            return false;
        }

        /// <summary>
        /// Erstellt ContactCard-Model für diesen Teilnehmer
        /// <para>ACHTUNG! "XPMedia.ContactSearchBegin/End" verwalten, bei Aufruf im Scheduler Thread</para>
        /// </summary>
        public XPContactCard CreateContactCardModel(XPCMediaParty a_party = null, bool a_loadData = true, Func<ValueTuple<ATUri, ATUri>, Task<(VDCContact, int)[]>> a_externalContactSearch = null)
        {
            // Needs a conversation with a reachable root; the component lookup throws otherwise.
            XPComponentContacts contacts = Conversation.Manager.Root.GetComponentThrow<XPComponentContacts>();

            if (a_party == null) a_party = ContactMediaParty;
            // Only the partner party gets the reinitialisable card with alternative-contact
            // support; every other party gets a plain card from the contacts component.
            if (Object.ReferenceEquals(a_party, ContactMediaParty))
            {
                bool hasAlternativeContacts = EvaluateHasAlternativeContacts(out var journal, out var call);

                XPContactCardInitData data = null;
                // Reinitialisation and contact choice are wired up only when the journal allows a
                // partner contact to be selected.
                if (journal?.CanSelectPartnerContact == true)
                {
                    // Makes the party, the call and this member observer sources of the card, with
                    // empty handlers for the listed properties. GetReinitData below decides what a
                    // change in them means for the card.
                    data = new(obs =>
                    {
                        // unset auto init
                        obs.RegisterHandler<XPCMediaParty>(XPCMediaParty.ContactUriProperty, ATPropertyObserver.EmptyHandler);
                        obs.RegisterHandler<XPCMediaParty>(XPCMediaParty.ContactProperty, ATPropertyObserver.EmptyHandler);
                        obs.RegisterHandler<XPCall>(XPCall.StateProperty, ATPropertyObserver.EmptyHandler);
                        obs.RegisterHandler<XPCMember>(MediaStatusSpeechProperty, ATPropertyObserver.EmptyHandler);
                        obs.RegisterHandler<XPCMember>(FlagsProperty, ATPropertyObserver.EmptyHandler);
                        obs.AddSource(a_party);
                        obs.AddSource(call);
                        obs.AddSource(this);
                    })
                    {
                        // Runs when the user picks another contact on the card.
                        SelectedContactChanged = async (data, newContact) =>
                        {
                            try
                            {
                                // The choice applies only while the party still has the URI the
                                // alternatives were searched for. A choice made after the URI
                                // changed is dropped.
                                if (data.SearchAlternativeContactsBaseUri == a_party.ContactUri)
                                {
                                    // The conversation must accept the new contact's URI. Only
                                    // then is the contact set, as a selection, which the journal
                                    // records.
                                    bool changed = await Conversation.HandleMemberUriChangedAsync(a_party, newContact?.Uri)
                                        .ContinueWithThreadPool();

                                    if (changed)
                                    {
                                        SetContact(newContact, a_contactSelection: true);
                                    }
                                }
                            }
                            catch (Exception x)
                            {
                                // The handler is async and nothing awaits it, so failures are
                                // logged here instead of being thrown.
                                XPLog.Conversation.ERROR(x);
                            }
                        }
                    };

                    // The base URI enables the alternative search on the card. An external search
                    // function turns the card's own automatic alternative search off.
                    if (hasAlternativeContacts || a_externalContactSearch != null)
                    {
                        data.SearchAlternativeContactsBaseUri = a_party.ContactUri;
                        if (a_externalContactSearch != null)
                            data.Flags |= XPContactCardFlags.DisableAutoSearchAlternativeContacts;
                    }

                    // Returns the new contact, null and the search URI when the card has to be
                    // rebuilt, and null when it is still current. With alternatives, a changed
                    // contact or URI rebuilds with the current URI. Without them, a card still
                    // holding a base URI rebuilds with a null URI to drop the alternatives.
                    data.GetReinitData = data =>
                    {
                        // The captured locals are reassigned here, so each later evaluation sees
                        // the current call and journal.
                        hasAlternativeContacts =
                            EvaluateHasAlternativeContacts(out journal, out call) ||
                            data.ExternalContactSearch != null;

                        if (hasAlternativeContacts)
                        {
                            if (data.OfflineContact != a_party.Contact ||
                                data.SearchAlternativeContactsBaseUri != a_party.ContactUri)
                            {
                                return (a_party.Contact, null, a_party.ContactUri);
                            }
                        }
                        else
                        {
                            if (data.OfflineContact != a_party.Contact ||
                                data.SearchAlternativeContactsBaseUri != null)
                            {
                                return (a_party.Contact, null, null);
                            }
                        }
                        return null;
                    };
                }

                // Plain card data without an observer, used when the journal does not allow a
                // contact choice.
                if (data == null) data = new(null);
                data.OfflineContact = a_party.Contact;

                data.ExternalContactSearch = a_externalContactSearch;

                // The card always gets the party's current contact as its offline contact and the
                // external search function, which may be null.
                return new(contacts, data, a_loadData);
            }
            else
            {
                return contacts.CreateContactCardModel(a_party.Contact, a_loadData: a_loadData);
            }
        }


        [ATSupportPropertyChanged(true)]
        public Object PartnerNumberDescription
        {
            // Either the native description of the conference or CTI media alone, or a tuple of
            // that description and the CallHistory tuple.
            get { return AutoGet<Object>(); }
            private set
            {
                if (AutoSet(value, m_compareObjectByReference))
                {
                    XPLog.Conversation.INFO("{0}: PartnerNumberDescription changed {1}", this, value);
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public XPCMediaState MediaState
        {
            get { return AutoGet(XPCMediaState.Unknown); }
            private set
            {
                // The old value is read before the set so that the log line can show the
                // transition.
                XPCMediaState state = MediaState;
                if (AutoSet(value) && m_initialized)
                {
                    XPLog.Conversation.INFO("{0}: MediaState changed {1}->{2}", this, state, value);
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public XPCMediaFlags MediaFlags
        {
            get { return AutoGet(XPCMediaFlags.Empty); }
            private set
            {
                XPCMediaFlags flags = MediaFlags;
                if (AutoSet(value) && m_initialized)
                {
                    XPLog.Conversation.INFO("{0}: MediaFlags changed ({1})->({2})", this, flags, value);
                }
            }
        }
        /// <summary>
        /// Media object collection.<para/>
        /// Each media type can only exist once.<para/>
        /// The XPCMediaState reflects the state of all media objects.
        /// </summary>
        public ATReadOnlyObservableCollection<XPCMedia> Media { get; private set; }

        /// <summary>
        /// CTI media and conference media both write this one property, as listed in
        /// m_mediaStatusMapping.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public Tuple<XPCMediaStatus, XPCMediaState> MediaStatusSpeech
        {
            get { return AutoGet<Tuple<XPCMediaStatus, XPCMediaState>>(); }
            private set
            {
                // The default status is taken from the conference type when conference media
                // exists and from CTI otherwise, always with the Disconnected state.
                if (value == null)
                {
                    if (HasMedia(XPCMediaType.Conference))
                        value = new Tuple<XPCMediaStatus, XPCMediaState>(XPConversationExtensions.GetDefaultMediaStatus(XPCMediaType.Conference), XPCMediaState.Disconnected);
                    else
                        value = new Tuple<XPCMediaStatus, XPCMediaState>(XPConversationExtensions.GetDefaultMediaStatus(XPCMediaType.CTI), XPCMediaState.Disconnected);
                }
                Tuple<XPCMediaStatus, XPCMediaState> state = MediaStatusSpeech;
                if (AutoSet(value) && m_initialized)
                {
                    XPLog.Conversation.INFO("{0}: MediaStatusSpeech changed {1}->{2}", this, state.GetTrace(), value.GetTrace());
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public Tuple<XPCMediaStatus, XPCMediaState> MediaStatusChat
        {
            get { return AutoGet<Tuple<XPCMediaStatus, XPCMediaState>>(); }
            private set
            {
                // The contact's chat status is the lower bound. A null value becomes that bound
                // with Disconnected, and a lower status is raised to the bound while its state is
                // kept.
                var minStatus = Contact.GetMediaStatusChat();
                if (value == null) value = new Tuple<XPCMediaStatus, XPCMediaState>(minStatus, XPCMediaState.Disconnected);
                if (value.Item1 < minStatus) value = new Tuple<XPCMediaStatus, XPCMediaState>(minStatus, value.Item2);
                Tuple<XPCMediaStatus, XPCMediaState> state = MediaStatusChat;
                if (AutoSet(value) && m_initialized)
                {
                    XPLog.Conversation.INFO("{0}: MediaStatusChat changed {1}->{2}", this, state.GetTrace(), value.GetTrace());
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public Tuple<XPCMediaStatus, XPCMediaState> MediaStatusVideo
        {
            get { return AutoGet<Tuple<XPCMediaStatus, XPCMediaState>>(); }
            private set
            {
                // Video has no contact-based lower bound; null becomes the default video status
                // with Disconnected.
                if (value == null)
                    value = new Tuple<XPCMediaStatus, XPCMediaState>(XPConversationExtensions.GetDefaultMediaStatus(XPCMediaType.Video), XPCMediaState.Disconnected);
                Tuple<XPCMediaStatus, XPCMediaState> state = MediaStatusVideo;
                if (AutoSet(value) && m_initialized)
                {
                    XPLog.Conversation.INFO("{0}: MediaStatusVideo changed {1}->{2}", this, state.GetTrace(), value.GetTrace());
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public Tuple<XPCMediaStatus, XPCMediaState> MediaStatusDesktopSharing
        {
            get { return AutoGet<Tuple<XPCMediaStatus, XPCMediaState>>(); }
            private set
            {
                // Same lower bound as chat, but taken from the contact's desktop-sharing status.
                var minStatus = Contact.GetMediaStatusDesktopSharing();
                if (value == null) value = new Tuple<XPCMediaStatus, XPCMediaState>(minStatus, XPCMediaState.Disconnected);
                if (value.Item1 < minStatus) value = new Tuple<XPCMediaStatus, XPCMediaState>(minStatus, value.Item2);
                Tuple<XPCMediaStatus, XPCMediaState> state = MediaStatusDesktopSharing;
                if (AutoSet(value) && m_initialized)
                {
                    XPLog.Conversation.INFO("{0}: MediaStatusDesktopSharing changed {1}->{2}", this, state.GetTrace(), value.GetTrace());
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public XPCMediaParty ConnectedMediaParty
        {
            // Assigned through UpdateMediaParty from UpdatePartnerNumber; it is null when the
            // partner number is also the connected number.
            get { return AutoGet<XPCMediaParty>(); }
            private set
            {
                XPCMediaParty party = ConnectedMediaParty;
                // On a change the new party is linked to this member and follows IsMonitored,
                // while the old one stops being monitored. The observer source moves from the old
                // party to the new one, and the call history is recomputed because the set of
                // candidate parties changed.
                if (AutoSet(value))
                {
                    XPCMediaParty.SetMember(value, this);
                    XPCMediaParty.SetMonitor(party, false);
                    XPCMediaParty.SetMonitor(value, IsMonitored);
                    m_observer.RemoveSource(party);
                    m_observer.TryAddSource(value);
                    UpdateCallHistory();
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public XPCMediaParty CalledMediaParty
        {
            // Set from the CTI media's CalledParty property; the setter follows the same pattern
            // as ConnectedMediaParty.
            get { return AutoGet<XPCMediaParty>(); }
            private set
            {
                XPCMediaParty party = CalledMediaParty;
                if (AutoSet(value))
                {
                    XPCMediaParty.SetMember(value, this);
                    XPCMediaParty.SetMonitor(party, false);
                    XPCMediaParty.SetMonitor(value, IsMonitored);
                    m_observer.RemoveSource(party);
                    m_observer.TryAddSource(value);
                    UpdateCallHistory();
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public XPCMediaParty RedirectingMediaParty
        {
            // Set from the CTI media's RedirectingParty property; same setter pattern.
            get { return AutoGet<XPCMediaParty>(); }
            private set
            {
                XPCMediaParty party = RedirectingMediaParty;
                if (AutoSet(value))
                {
                    XPCMediaParty.SetMember(value, this);
                    XPCMediaParty.SetMonitor(party, false);
                    XPCMediaParty.SetMonitor(value, IsMonitored);
                    m_observer.RemoveSource(party);
                    m_observer.TryAddSource(value);
                    UpdateCallHistory();
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public XPCMediaParty RedirectionMediaParty
        {
            // Set from the CTI media's RedirectionParty property; same setter pattern.
            get { return AutoGet<XPCMediaParty>(); }
            private set
            {
                XPCMediaParty party = RedirectionMediaParty;
                if (AutoSet(value))
                {
                    XPCMediaParty.SetMember(value, this);
                    XPCMediaParty.SetMonitor(party, false);
                    XPCMediaParty.SetMonitor(value, IsMonitored);
                    m_observer.RemoveSource(party);
                    m_observer.TryAddSource(value);
                    UpdateCallHistory();
                }
            }
        }
        [ATSupportPropertyChanged(true)]
        public XPCMediaParty PartnerWaitingMediaParty
        {
            // Unlike the other parties, the waiting party is neither an observer source nor part
            // of the call history; only its member link and monitoring are kept.
            get { return AutoGet<XPCMediaParty>(); }
            private set
            {
                XPCMediaParty party = PartnerWaitingMediaParty;
                if (AutoSet(value))
                {
                    XPCMediaParty.SetMember(value, this);
                    XPCMediaParty.SetMonitor(party, false);
                    XPCMediaParty.SetMonitor(value, IsMonitored);
                }
            }
        }

        [ATSupportPropertyChanged(true)]
        public Tuple<XPCMediaParty, enumCallStateFlags, int, T2> CallHistory
        {
            // Holds the party chosen by UpdateCallHistory, the state flags and the number from the
            // chosen history entry, and the call party whose number matched.
            get { return AutoGet<Tuple<XPCMediaParty, enumCallStateFlags, int, T2>>(); }
            private set
            {
                if (AutoSet(value))
                {
                    // Links the chosen party to this member and refreshes the description tuple
                    // that embeds this value.
                    if (value != null)
                        XPCMediaParty.SetMember(value.Item1, this);
                    UpdatePartnerNumberDescription();
                }
            }
        }

        /// <summary>
        /// Comparison of XPCMember objects includes ALL personal data properties like online states and so on
        /// </summary>
        public bool ContactEquals(XPCMember a_other)
        {
            // False whenever this member has no contact, even if the other member has none either.
            if (!(a_other is XPCMember)) return false;
            var c1 = Contact;
            if (c1 == null) return false;
            return c1.Equals(a_other.Contact, false);
        }
        public bool UriEquals(XPCMember a_other)
        {
            if (!(a_other is XPCMember)) return false;
            // Uses this member's root, or else the other member's root. Without any root,
            // FindRoot(true) on the other member throws.
            XPhoneClient root = FindRoot(false);
            if (root == null) root = a_other.FindRoot(true);
            // The comparison is left to the client's Compare instead of Object.Equals.
            return root.Main.Compare(Uri, a_other.Uri);
        }
        public bool UriEquals(ATUri a_other)
        {
            if (a_other == null) return false;
            // Throws through FindRoot(true) when this member has no root; a null URI returns false
            // first.
            return FindRoot(true).Main.Compare(Uri, a_other);
        }

        public XPCMedia FindMediaObject(XPCMediaType a_type)
        {
            // Since each type occurs at most once, the first match is the only one.
            return m_media.FirstOrDefault(m => m.Type == a_type);
        }
        public XPCMedia FindMediaObject<T>(Predicate<T> a_matchSource = null)
            where T : class, IExtensibleObject<T>
        {
            // Maps a source type to the concrete media wrapper type that holds it; for example
            // XPDevice is found as XPCMedia<XPCall> and a chat session as XPCMedia<IMChatMember>.
            // Other types map to XPCMedia<T>.
            Type type = null;
            if (typeof(T) == typeof(XPChatSession)) type = typeof(XPCMedia<IMChatMember>);
            else if (typeof(T) == typeof(XPConversationSession)) type = typeof(XPCMedia<IMConversationMember>);
            else if (typeof(T) == typeof(XPDesktopSharingSession)) type = typeof(XPCMedia<IMDesktopSharingMember>);
            else if (typeof(T) == typeof(XPDevice)) type = typeof(XPCMedia<XPCall>);
            else if (typeof(T) == typeof(ATTConferenceRoom)) type = typeof(XPCMedia<ATTConferenceMember>);
            else if (typeof(T) == typeof(ATCMeetingRoomMember)) type = typeof(XPCMedia<ATCMeetingRoomMember>);
            else type = typeof(XPCMedia<T>);
            // Matches the exact runtime type; a subclass of the wrapper would not be found.
            XPCMedia media = m_media.FirstOrDefault(m => m.GetType() == type);
            // The predicate only rejects a media whose source exists and fails it; a media without
            // a source is returned even when a predicate is given.
            if (media != null && a_matchSource != null)
            {
                T source = media.GetSource<T>();
                if (source != null && !a_matchSource(source)) return null;
            }
            return media;
        }
        public XPCMedia<T> FindMedia<T>(object a_mediaSource = null) where T : class, IExtensibleObject<T>
        {
            // With a source object, the media is found by source reference and null is returned if
            // it is not an XPCMedia<T>. Without a source, T must be the wrapper's own type
            // argument, because this overload does not map types the way FindMediaObject<T> does.
            if (a_mediaSource != null)
                return m_media.FirstOrDefault(m => m.GetSource<object>() == a_mediaSource) as XPCMedia<T>;
            return m_media.FirstOrDefault(m => m.GetType() == typeof(XPCMedia<T>)) as XPCMedia<T>;
        }
        public XPCMedia<T> FindMedia<T>(Predicate<T> a_matchSource) where T : class, IExtensibleObject<T>
        {
            return FindMediaObject<T>(a_matchSource) as XPCMedia<T>;
        }
        public T FindMediaSource<T>(Predicate<T> a_matchSource = null) where T : class, IExtensibleObject<T>
        {
            // Goes through the type mapping, so asking for XPDevice returns the XPCall source.
            XPCMedia media = FindMediaObject<T>(a_matchSource);
            if (media != null) return media.GetSource<T>();
            return null;
        }
        internal XPCMedia<T> FindMedia<T>(XPCMediaConnector<T> a_connector) where T : class, IExtensibleObject<T>
        {
            // Matches the connector by reference equality against each media's connector for T.
            return m_media.FirstOrDefault(m => a_connector == m.GetConnector<T>()) as XPCMedia<T>;
        }

        internal IReadOnlyList<Atlas.Model.ATCommand> GetNativeCommands(XPCMediaType a_type)
        {
            var media = FindMediaObject(a_type);
            // Without media of that type, a shared empty command list is returned.
            if (media != null) return media.GetNativeCommands();
            return ATCommand.EmptyList;
        }
        //Achtung! Dieser Aufruf wird aus dem Main-Thread verwendet. Sperren mit WaitMainCallback ist also nicht möglich.
        public XPCMediaState GetMediaState(XPCMediaType a_type)
        {
            XPCMedia media = FindMediaObject(a_type);
            if (media != null) return media.State;
            return XPCMediaState.Unknown;
        }
        public Tuple<XPCMediaStatus, XPCMediaState> GetMediaStatus(XPCMediaType a_type)
        {
            // Reads the matching status property by reflection; CTI and Conference both return the
            // speech tuple.
            if (m_mediaStatusMapping.TryGetValue(a_type, out var info))
            {
                return (Tuple<XPCMediaStatus, XPCMediaState>)info.Info.GetValue(this);
            }
            // Media types without a mapping report Hidden and Unknown.
            return new Tuple<XPCMediaStatus, XPCMediaState>(XPCMediaStatus.Hidden, XPCMediaState.Unknown);
        }
        /// <summary>
        /// Every log line of this class formats the member through this method using {0}.
        /// </summary>
        public override string ToString()
        {
            Object desc = Description;
            // Guards against recursion if the description is this member itself.
            if (desc == this) desc = "<this>";
            return string.Format("XPCMember({9}, {10}, {0}, ({8}), self={1}, {2}, speech={4}, chat={5}, ds={6}, video={7}): {3}",
                MediaState, IsSelf, desc, Contact, MediaStatusSpeech.GetTrace(),
                MediaStatusChat.GetTrace(), MediaStatusDesktopSharing.GetTrace(),
                MediaStatusVideo.GetTrace(), MediaFlags, Id, Uri);
        }

        internal ATGuid ConferenceMemberPending { get; set; }
        internal ATGuid MeetingMemberIdPending { get; set; }
        internal XPMemberMeetingInfo MeetingInfo
        {
            //Achtung! Dieser Aufruf wird aus dem Main-Thread verwendet. Sperren mit WaitMainCallback ist also nicht möglich.
            get
            {
                // Meeting information applies only to journal conversations that carry extensions;
                // Find does not create the collection because HasExtensions is checked first.
                if (HasExtensions && Conversation.Reason.HasFlag(XPCReason.Journal))
                    return Extensions.Find<XPMemberMeetingInfo>();
                return null;
            }
        }

        // Media
        internal ATGuid OrganizerId
        {
            get
            {
                // The first read without an assigned value creates a new GUID, and later reads
                // return the same one.
                if (!m_organizerId.HasValue) m_organizerId = ATGuid.NewGuid();
                return m_organizerId.Value;
            }
            set
            {
                m_organizerId = value;
            }
        }
        internal bool IsMonitored
        {
            get { return m_monitored; }
            set
            {
                // The lock keeps concurrent toggles from interleaving, so every party and the
                // contact observer end up with the same value.
                lock (DefaultPropertyLock)
                {
                    if (m_monitored == value) return;
                    m_monitored = value;
                    // The flag is pushed to the partner party and to every other party, including
                    // the waiting party.
                    XPCMediaParty.SetMonitor(m_contact, value);
                    XPCMediaParty.SetMonitor(CalledMediaParty, value);
                    XPCMediaParty.SetMonitor(RedirectingMediaParty, value);
                    XPCMediaParty.SetMonitor(RedirectionMediaParty, value);
                    XPCMediaParty.SetMonitor(PartnerWaitingMediaParty, value);
                    XPCMediaParty.SetMonitor(ConnectedMediaParty, value);
                    // Turning monitoring off removes the contact from the observer without
                    // recomputing anything. Turning it on adds the contact and recomputes URI,
                    // description and media statuses.
                    UpdateContactObserver(isMonitored:value);
                }
            }
        }
        internal bool IsPrimary
        {
            get
            {
                var o = Conversation;
                // False while the member has no conversation.
                return o != null && Object.ReferenceEquals(o.PrimaryMember, this);
            }
        }

        /// <summary>
        /// <para>Returns true if successfully attached, false otherwhise.</para>
        /// <para>Throws ArgumentNullException when a_conversation==null</para>
        /// </summary>
        internal bool AttachConversation(XPConversation a_conversation, bool a_overwriteConversation = false)
        {
            if (a_conversation == null) throw new ArgumentNullException(nameof(a_conversation));
            // Monitoring of the contact and the URI conversion start only on the first attach, not
            // on an overwrite of an existing conversation.
            bool conversationWasNull = (Conversation == null);
            if (conversationWasNull && Contact != null) Contact.EnableMonitor();
            // Attaching again to the same conversation counts as success and refreshes the
            // description. A different conversation is refused unless overwriting is asked for.
            if (Conversation == null || a_overwriteConversation) Conversation = a_conversation;
            else if (!Object.ReferenceEquals(Conversation, a_conversation)) return false;
            if (conversationWasNull) AutoConvertUserUri();
            UpdateDescription();
            AutoStartOriginalContactSearch();
            return true;
        }
        internal XPConversation DetachConversation(bool a_verifyTerminated = true, bool a_resetState = false)
        {
            XPConversation conversation = Conversation;
            if (conversation != null)
            {
                // Returns null and stays attached while the conversation has not terminated,
                // unless the caller skips that check.
                if (a_verifyTerminated && conversation.State != XPCState.Terminated) return null;
                var contact = Contact;
                // Monitoring of the contact stops together with the conversation link.
                if (contact != null) contact.EnableMonitor(false);
                Conversation = null;
            }
            // The reset can also run when no conversation was attached; the return value is then
            // null.
            if (a_resetState) UpdateMediaState(XPCMediaState.Unknown);
            return conversation;
        }

        internal bool HasMedia(object a_mediaSource)
        {
            // Compares sources by reference; a null source never matches.
            if (a_mediaSource == null) return false;
            return (m_media.Any(m => m.GetSource<object>() == a_mediaSource));
        }
        internal bool HasMedia(XPCMediaType a_type)
        {
            return m_media.Any(m => m.Type == a_type);
        }

        internal XPCMedia AddOrUpdateMedia(XPCMedia a_media)
        {
            // A media still held by another member is first taken from that member and then
            // attached to this one.
            if (a_media == null) throw new ArgumentNullException(nameof(a_media));
            if (!ReferenceEquals(a_media.Member, this))
            {
                a_media.Member.RemoveMedia(a_media);
                a_media.AttachMember(this, true);
            }
            // Replaces any media of the same type and returns the replaced one, null when there
            // was none, or the argument itself when it was already present.
            XPCMedia mediaRemove = m_media.AddOrReplace(a_media, m => m.Type == a_media.Type);
            // Re-adding the same instance changes nothing and skips all updates below.
            if (mediaRemove == a_media) return a_media;
            // The replaced media is detached from the event and the observer so that stale events
            // no longer reach this member.
            if (mediaRemove != null) mediaRemove.MediaPropertyChanged -= media_MediaPropertyChanged;

            XPConversation conversation = Conversation;
            // The manager receives both the new media and the replaced one.
            if (conversation != null) conversation.Manager.AddToast(a_media, mediaRemove);
            m_observer.RemoveSource(mediaRemove);
            m_observer.AddSource(a_media);
            a_media.MediaPropertyChanged += media_MediaPropertyChanged;
            // All derived state is recomputed in order: description, media state and flags, status
            // tuple, party properties, partner number and number description.
            UpdateDescription();
            UpdateMediaState();
            UpdateMediaStatus(a_media);
            UpdateMediaProperty(a_media);
            UpdatePartnerNumber(a_media);
            UpdatePartnerNumberDescription(a_media);
            XPLog.Conversation.INFO("{0}: Media added {1}", this, a_media);

            var call = a_media.GetSource<XPCall>();
            // A call whose agent call flags include Hidden collapses the conversation in the
            // background.
            if (((call?.AgentONDCall?.Item2).GetValueOrDefault() & XPCall.XPAgendONDCallFlags.Hidden) != 0)
            {
                conversation?.SetCollapsedAsync(true).Forget();
            }

            // Every add starts a contact search based on the URIs of all held media.
            StartContactSearch(a_media).Forget();

            return mediaRemove;
        }
        internal XPCMedia<T> RemoveMedia<T>(XPCMediaConnector<T> a_connector) where T : class, IExtensibleObject<T>
        {
            // Returns null when no media with this connector is held or it could not be removed.
            XPCMedia<T> media = FindMedia(a_connector);
            if (!RemoveMedia(media)) return null;
            return media;
        }
        internal XPCMedia RemoveMedia(XPCMediaType a_type)
        {
            XPCMedia media = m_media.FirstOrDefault(m => m.Type == a_type);
            if (RemoveMedia(media)) return media;
            return null;
        }
        internal bool RemoveMedia(XPCMedia a_media)
        {
            // Returns false for null or for a media that is not held. Nothing else changes then.
            if (a_media == null || !m_media.Remove(a_media)) return false;
            m_observer.RemoveSource(a_media);
            // Property change events are held back while description, state and status are
            // recomputed as one batch.
            using (SuspendPropertyChanged())
            {
                UpdateDescription();
                // Disconnected is the fallback used when the remaining media are Offline or none
                // are left. Removing the last media therefore leaves MediaState at Disconnected.
                UpdateMediaState(XPCMediaState.Disconnected);
                // The reset writes null into the status property of that media type, which the
                // setter turns into the default tuple.
                UpdateMediaStatus(a_media, true);
                a_media.MediaPropertyChanged -= media_MediaPropertyChanged;
            }
            // Raised after the batch; it reaches the telephony component only for call media.
            RaiseExternalMediaChange(a_media);
            XPLog.Conversation.INFO("{0}: Media removed {1}", this, a_media);

            return true;
        }

        internal void DisconnectMedia()
        {
            // Forces MediaState to Disconnected whatever the media report; media still in another
            // state stay in the collection.
            UpdateMediaState(XPCMediaState.Disconnected, a_forceDisconnect:true);
        }

        internal async Task RemoveMemberAsync()
        {
            bool? resetCloseBySelfPending = null;
            try
            {
                // In a meeting room the member is removed through its meeting room member; the
                // self member uses the room's own Self entry.
                if (Conversation.MeetingRoom != null)
                {
                    var video = FindMediaSource<ATCMeetingRoomMember>();
                    if (IsSelf)
                    {
                        video = Conversation.MeetingRoom?.Self;
                        // The previous CloseBySelfPending value is kept so that it can be restored
                        // if the removal fails.
                        resetCloseBySelfPending = Conversation.CloseBySelfPending;
                        Conversation.CloseBySelfPending = true;
                    }
                    if (video == null) throw new XPException("XPCMember.FindMediaSource failed");
                    await video.RemoveMemberAsync().ContinueWithThreadPool();
                    // After a successful meeting-room removal the method returns without
                    // terminating local media.
                    return;
                }
                else if (Conversation.Manager.Caps.HasFeature(ATCConversationCaps.FeatureFlags.Func_RemoveConversationMember) && 
                         (Conversation.MediaFlags & XPCMediaFlags.ActiveTypeMask) != 0)
                {
                    if (IsSelf)
                    {
                        resetCloseBySelfPending = Conversation.CloseBySelfPending;
                        Conversation.CloseBySelfPending = true;
                    }

                    ATUri uri = await TryGetUriAsync(ATUri.UriKind.XMPP).ContinueWithThreadPool();
                    var conf = FindMediaSource<ATTConferenceMember>();
                    // The member is identified by its XMPP URI and, if present, by the GUID of its
                    // conference member.
                    await Conversation.Manager.ConversationManager.Interface
                        .RemoveConversationMemberAsync(Conversation.ConversationId, null, uri, conf?.Guid)
                        .ContinueWithThreadPool();
                }
            }
            catch (Exception x)
            {
                // On failure the pending close marker is restored, and the method still falls
                // through to terminating its own media.
                if (resetCloseBySelfPending != null) Conversation.CloseBySelfPending = resetCloseBySelfPending.Value;
                XPLog.Conversation.WARNING(x);
            }

            await this.TerminateMediaAsync().ContinueWithThreadPool();
        }
        /// <summary>
        /// Terminates the matching media in parallel, or all media when no predicate is given.
        /// </summary>
        internal async Task TerminateMediaAsync(bool a_disconnect = true, Predicate<XPCMedia> a_matchMedia = null)
        {
            try
            {
                List<Task> tasks = new List<Task>();
                m_media.Where(m => a_matchMedia == null || a_matchMedia(m)).ToList().ForEach(
                    m => tasks.Add(m.TerminateAsync(a_disconnect)));
                // The media list is copied before termination starts, so changes to it during the
                // awaits do not disturb the loop.
                if (tasks.Count > 0) await Task.WhenAll(tasks).ContinueWithThreadPool();
            }
            catch (Exception x)
            {
                XPLog.Conversation.WARNING(x);
            }
            // Runs even when a termination failed, because the failure was already logged above.
            if (a_disconnect) DisconnectMedia();
        }

        /// <summary>
        /// <para>Setzt den Member als Moderator.<para/>
        /// Gilt aktuell nur für Conversations. Für Meetings gibt es im IM noch keine Funktion, die Meeting-Rolle zu setzen.
        /// Für Meeting-Sessions besteht schon eine OSC-Funktion.
        /// </para>
        /// </summary>
        internal async Task SetRoleModeratorAsync()
        {
            try
            {
                // Only conferences have roles: non-conferences throw InvalidOperationException and
                // scheduled meetings throw NotImplementedException.
                if (Conversation.IsConference == false) throw new InvalidOperationException();

                if (Conversation.Flags.IsScheduled()) throw new NotImplementedException("Moderator-Rolle über Meeting-Signalisierung setzen!");

                // For closed, scheduled or closing conversations nothing is done and no error is
                // raised.
                if (Conversation.Flags.IsClosedOrScheduledOrClosing() == false)
                {
                    XPChatSession chat = Conversation.Chat;
                    // With a conference room or an online chat the role is set by the server,
                    // which must support the role function.
                    if (Conversation.ConferenceRoom != null || (chat != null && chat.IsOffline == false))
                    {
                        if (Conversation.Manager.Caps.HasFeature(ATCConversationCaps.FeatureFlags.Func_SetConversationMemberRole) == false)
                            throw new NotImplementedException();

                        await Conversation.Manager.ConversationManager.Interface.SetConversationMemberRoleAsync(Conversation.ConversationId, Uri, ATCConversationMemberRole.Moderator).ContinueWithThreadPool();
                    }
                    else
                    {
                        // Otherwise the moderator is written into the tag of the chat session, and
                        // the chat is created if needed.
                        if (chat == null) chat = await Conversation.GetOrCreateChatAsync().ContinueWithThreadPool();
                        ATCChatSessionTag tag = Conversation.GetIMSessionTag(IMChannels.Chat, chat.Tag as ATCChatSessionTag);
                        var res = await Conversation.Manager.Root.Main.ConvertUserUriAsync(
                            Uri, ATUri.UriKind.XMPP, true, false).ContinueWithThreadPool();
                        ATUri uriXmpp = res.Item2;
                        // The tag is stored only when AddModerator reports a change.
                        if (tag.AddModerator(uriXmpp))
                        {
                            await chat.Execute(s => s.SetTagAsync(tag)).ContinueWithThreadPool();
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Every failure is logged and then rethrown to the caller.
                XPLog.Conversation.ERROR(x);
                throw;
            }
        }

        private XPhoneClient FindRoot(bool a_throw = true)
        {
            try
            {
                // The conversation is tried first, then the contact's root.
                XPConversation conversation = Conversation;
                if (conversation != null) return conversation.Manager.Root;
                XPContact contact = Contact;
                if (contact != null) return contact.Root;
            }
            catch
            {
                // With a_throw false, exceptions while resolving are swallowed and null is
                // returned.
                if (a_throw) throw;
            }
            if (a_throw) throw new XPException("XPCMember.FindRoot failed");
            return null;
        }
        private void UpdateContactObserver(bool isMonitored = true, bool contactChanged = false)
        {
            if (isMonitored)
            {
                // AddOrReplaceSource replaces the previous contact source, so at most one contact
                // is observed.
                m_observer.AddOrReplaceSource(m_contact.Contact);
            }
            else
            {
                m_observer.RemoveSource<XPContact>();
            }
            // A contact change always recomputes, even when monitoring is off, and forces the URI
            // update so that the new contact's URI is applied.
            if (isMonitored || contactChanged)
            {
                UpdateUri(force:contactChanged);
                UpdateDescription();
                UpdateMediaStatusAll();
            }
        }

        /// <summary>
        /// Chooses the member URI. The partner party's Tel URI comes first, then the contact's user
        /// GUID URI, and a Tel result overrides even an existing Tel. Any other valid URI is
        /// applied without force. With no valid contact URI, the party's URI is used and IsInternal
        /// comes from the media connection.
        /// </summary>
        private void UpdateUri(bool force = false)
        {
            // Suspended so that Uri and IsInternal change as one batch.
            using (SuspendPropertyChanged())
            {
                XPContact contact = Contact;
                if (contact != null)
                {
                    IsInternal = contact.IsInternal;
                    ATUri uri = m_contact.ContactUri;
                    if (!ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Tel, true))
                        uri = contact.GetUserGuidUri(contact.Uri, false, false);
                    if (ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Tel, true))
                        force = true;
                    if (ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Unknown, true))
                    {
                        SetUri(uri, force);
                        return;
                    }
                }
                SetUri(m_contact.ContactUri, force);
                // An undetermined connection (null) counts as not internal.
                IsInternal = IsMediaConnectionInternal == true;
            }
        }

        /// <summary>
        /// A call decides through the external flag of its base call; without a call, the
        /// conference member's caller number decides. Null means neither source could tell.
        /// </summary>
        private bool? IsMediaConnectionInternal
        {
            get
            {
                var call = FindMediaSource<XPCall>();
                if (call != null)
                {
                    var c = call.BaseCall;
                    if (c != null) return !c.Flags.HasFlag(enumCallStateFlags.CSA_EXTERNAL);
                }
                else
                {
                    var conf = FindMediaSource<ATTConferenceMember>();
                    if (conf != null)
                    {
                        ATTCallNumber n = conf.CallerFromNumber;
                        if (n != null) return n.IsInternal;
                    }
                }
                return null;
            }
        }
        private void UpdatePartnerNumber(XPCMedia a_media = null)
        {
            if (a_media != null)
            {
                // Only conference and CTI media matter; CTI is ignored while conference media
                // exists, so the conference number takes precedence.
                if (a_media.Type != XPCMediaType.Conference && a_media.Type != XPCMediaType.CTI) return;
                if (a_media.Type == XPCMediaType.CTI && HasMedia(XPCMediaType.Conference)) return;
            }

            var conferenceMedia = FindMediaObject<ATTConferenceMember>();
            var conference = conferenceMedia?.GetSource<ATTConferenceMember>();
            var party = m_contact.NumberParty;

            if (conference != null)
            {
                // A new call party is built only when the conference caller number differs from
                // the current one.
                if (party == null || party.Number != conference.CallerFromNumber)
                {
                    m_contact.NumberParty = new T2(
                        enumCallNumbers.CN_LINE, conference.CallerFromNumber, conference.Name, enumCallStateFlags.CSF_EMPTY);
                }

                // Passing null as the new value clears ConnectedMediaParty for conference members.
                UpdateMediaParty(conferenceMedia, ConnectedMediaParty, null, p =>
                {
                    ConnectedMediaParty = p;
                });
                return;
            }

            var callMedia = FindMediaObject<XPCall>();
            var call = callMedia?.GetSource<XPCall>();
            if (call != null)
            {
                // The partner party comes from the call, which receives the current party.
                m_contact.NumberParty = call.GetPartnerParty(party);
                var cp = ConnectedMediaParty;
                T2 partyConnected = null;

                // When partner and connected number are the same, ConnectedMediaParty is cleared,
                // since it would repeat the partner.
                if (Object.Equals(call.PartnerNumber, call.ConnectedNumber))
                {
                    UpdateMediaParty(callMedia, ConnectedMediaParty, null, p =>
                    {
                        ConnectedMediaParty = p;
                    });
                }
                else if (cp != null)
                {
                    partyConnected = call.GetConnectedParty(cp.NumberParty);
                    // An unchanged connected party (the same object) causes no update.
                    if (Object.ReferenceEquals(partyConnected, cp.NumberParty)) partyConnected = null;
                }
                else
                {
                    partyConnected = call.GetConnectedParty(null);
                }

                if (partyConnected != null)
                {
                    // The connected party's description is the display name, formatted by the
                    // telephony component when it is available.
                    UpdateMediaParty(callMedia, ConnectedMediaParty, new XPCMediaParty(XPCMediaParty.PartyReason.Connected, enumCallStateFlags.CSF_EMPTY)
                    {
                        ContactUri = T2.ToUri(partyConnected),
                        Description = T2.GetDisplayName(partyConnected, n => FindRoot(false)?.GetComponent<XPComponentTelephony>()?.NumberFormat.FormatDisplayNumber(n)),
                        NumberParty = partyConnected
                    }, p =>
                    {
                        ConnectedMediaParty = p;
                    });
                }
            }
        }
        private void UpdatePartnerNumberDescription(XPCMedia media = null, XPCMediaParty mediaParty = null)
        {
            if (media != null)
            {
                // The same type filter as in UpdatePartnerNumber, so conference media takes
                // precedence over CTI.
                if (media.Type != XPCMediaType.Conference && media.Type != XPCMediaType.CTI) return;
                if (media.Type == XPCMediaType.CTI && HasMedia(XPCMediaType.Conference)) return;
            }

            var partyObj = CallHistory;
            if (mediaParty != null)
            {
                // A party-triggered update acts only for the party currently stored in
                // CallHistory.
                if (partyObj == null || !ReferenceEquals(partyObj.Item1, mediaParty)) return;
            }
            if (media == null)
            {
                // Without a given media, conference media is preferred over CTI.
                media = FindMediaObject(XPCMediaType.Conference);
                if (media == null) media = FindMediaObject(XPCMediaType.CTI);
            }
            if (media == null)
            {
                PartnerNumberDescription = null;
                return;
            }
            
            if (partyObj != null)
            {
                // With a call history, the description carries both the native text and the
                // history tuple.
                PartnerNumberDescription = new Tuple<Object, Object>(media.NativeDescription, partyObj);
            }
            else
            {
                PartnerNumberDescription = media.NativeDescription;
            }
        }
        private object DescriptionTrace(object a_description)
        {
            return a_description;
        }
        private void UpdateDescription()
        {
            object description = Description;

            XPContact contact = Contact;
            // Priority: the contact's non-blank display name, then (for non-self members) the
            // first non-null media description in media type order. If neither exists, the current
            // description is kept.
            if (contact != null && !string.IsNullOrWhiteSpace(contact.DisplayName))
            {
                description = contact.DisplayName;
            }
            else if (!IsSelf)
            {
                foreach (XPCMedia media in m_media.OrderBy(m => m.Type))
                {
                    object mediaDescription = media.Description;
                    if (mediaDescription != null)
                    {
                        description = mediaDescription;
                        break;
                    }
                }
            }

            // A self member without any description shows the self text.
            if (IsSelf && description == null)
            {
                description = ResX.Ids_Self;
            }
            if (description == null || Object.ReferenceEquals(description, string.Empty))
            {
                // A missing or empty description shows the pending marker first.
                description = DescriptionPending;
                // Five seconds later the marker becomes DescriptionUnknown, but only if it is
                // still the pending marker; a description set meanwhile is kept.
                Task.Delay(TimeSpan.FromSeconds(5)).ContinueWith(t =>
                {
                    if (Description == DescriptionPending) Description = DescriptionUnknown;
                });
            }
            Description = DescriptionTrace(description);
        }

        private void UpdateMediaState(XPCMediaState? a_default = null, bool a_forceDisconnect = false)
        {
            XPCMedia hwOMedia = null;
            // In meeting conversations the conference media serves as the hardware object for the
            // member.
            if (Conversation?.Flags.IsMeeting() == true)
            {
                hwOMedia = m_media.FirstOrDefault(m => m.Type == XPCMediaType.Conference);
            }

            if (hwOMedia != null)
            {
                // Im Fehlerfall gibt es keine Hardware-Objekte
                if (hwOMedia.State == XPCMediaState.Disconnected)
                {
                    // If that object is disconnected while telephony is connected, the
                    // conversation is marked closed when this is the self member or the conference
                    // room is closing.
                    if (Conversation.IsTelephonyConnected && (this.IsSelf || Conversation.ConferenceRoom.IsClosing()))
                        Conversation.SetFlags(XPCFlags.Closed, true);
                }
                else
                {
                    // Otherwise a Disconnected default is replaced by the hardware state, so
                    // removing other media does not show the member as disconnected.
                    if (a_default == XPCMediaState.Disconnected) a_default = hwOMedia.State;
                }
            }

            XPCMediaState? state = null;
            // Conversation-type media are left out. The remaining states are sorted by GetOrder,
            // and the first one represents the member.
            List<XPCMediaState> states = m_media
                .Where(m => m.Type != XPCMediaType.Conversation)
                .Select(m => m.State).OrderBy(s => s.GetOrder()).ToList();
            if (states.Count > 0)
            {
                // An Offline winner gives way to a caller-supplied default; for example, a single
                // Offline chat during RemoveMedia yields Disconnected.
                if (states[0] == XPCMediaState.Offline)
                {
                    if (a_default != null)
                        state = a_default;
                    else
                        state = states[0];
                }
                else
                {
                    state = states[0];
                }
            }

            if (a_forceDisconnect) state = XPCMediaState.Disconnected;
            if (state != null) MediaState = state.Value;
            else if (a_default != null) MediaState = a_default.Value;
            else if (MediaState != XPCMediaState.Disconnected && m_media.Count > 0) MediaState = XPCMediaState.Unknown;

            XPCMediaFlags memberFlags = XPCMediaFlags.Empty;
            foreach (XPCMedia media in m_media)
            {
                // Disconnected media contribute no flags.
                if (media.State == XPCMediaState.Disconnected) continue;
                memberFlags |= media.GetDefaultMediaFlags();

                switch (media.Type)
                {
                    case XPCMediaType.CTI:
                        // CTI flags are skipped while conference media exists, so speech is not
                        // reported twice. A fully Connected call also sets SpeechAudioConnected.
                        if (!HasMedia(XPCMediaType.Conference))
                        {
                            if (media.State.IsConnectingState()) memberFlags |= media.Type.ToMediaFlagConnecting();
                            if (media.State.IsConnectedState())
                            {
                                memberFlags |= media.Type.ToMediaFlagConnected();
                                if (media.State == XPCMediaState.Connected) memberFlags |= XPCMediaFlags.SpeechAudioConnected;
                            }
                            if (media.State == XPCMediaState.Offering) memberFlags |= media.Type.ToMediaFlagOffering();
                        }
                        break;
                    case XPCMediaType.Conference:
                    case XPCMediaType.Video:
                        // For the self member, conference, video and chat flags are left out here;
                        // the chat and speech part is rebuilt from the conversation below.
                        if (IsSelf) break;
                        if (media.State.IsActiveState()) memberFlags |= media.Type.ToMediaFlagActive();
                        if (media.State.IsConnectingState()) memberFlags |= media.Type.ToMediaFlagConnecting();
                        if (media.State.IsConnectedState()) memberFlags |= media.Type.ToMediaFlagConnected();
                        if (media.State == XPCMediaState.Offering) memberFlags |= media.Type.ToMediaFlagOffering();
                        break;

                    case XPCMediaType.DesktopSharing:
                        if (media.State.IsActiveState()) memberFlags |= media.Type.ToMediaFlagActive();
                        if (media.State.IsConnectingState()) memberFlags |= media.Type.ToMediaFlagConnecting();
                        if (media.State.IsConnectedState())
                        {
                            memberFlags |= media.Type.ToMediaFlagConnected();
                            // A Connected desktop sharing also marks this member as the sharer.
                            if (media.State == XPCMediaState.Connected) memberFlags |= XPCMediaFlags.DesktopSharingSharer;
                        }
                        if (media.State == XPCMediaState.Offering) memberFlags |= media.Type.ToMediaFlagOffering();
                        break;

                    case XPCMediaType.Chat:
                        if (IsSelf) break;
                        if (media.State.IsActiveState()) memberFlags |= media.Type.ToMediaFlagActive();
                        if (media.State.IsConnectingState()) memberFlags |= media.Type.ToMediaFlagConnecting();
                        if (media.State.IsConnectedState()) memberFlags |= media.Type.ToMediaFlagConnected();
                        if (media.State == XPCMediaState.Offering) memberFlags |= media.Type.ToMediaFlagOffering();
                        break;
                }
            }
            if (IsSelf && Conversation != null)
            {
                if (memberFlags.HasFlag(XPCMediaFlags.Chat))
                {
                    var chat = Conversation.Chat;
                    // The self member's chat counts only when the conversation chat is online, not
                    // closed and not disabled or gone. A local state beyond Starting means
                    // connected, and exactly Starting means offering.
                    if (chat != null && !chat.IsOffline && !chat.IsClosed && chat.LocalState.IsNotDisabledOrGone())
                    {
                        memberFlags |= XPCMediaFlags.ChatActive;
                        if (chat.LocalState > IMChatState.Starting) memberFlags |= XPCMediaFlags.ChatConnected;
                        if (chat.LocalState == IMChatState.Starting) memberFlags |= XPCMediaFlags.ChatOffering;
                    }
                }
                if (memberFlags.HasFlag(XPCMediaFlags.Speech))
                {
                    var speech = FindMedia<ATCMeetingRoomMember>();
                    if (speech != null)
                    {
                        // Moderators are always shown as speech active, in addition to members
                        // whose speech media is active.
                        if (speech.Source.Role.IsModerator(true) || speech.State.IsActiveState()) memberFlags |= XPCMediaFlags.SpeechActive;
                        if (speech.State == XPCMediaState.Offering) memberFlags |= XPCMediaFlags.SpeechOffering;
                    }
                    var tel = FindMedia<ATTConferenceMember>();
                    if (tel != null)
                    {
                        if (tel.Source.IsModerator || tel.State.IsActiveState())
                            memberFlags |= XPCMediaFlags.SpeechActive;
                        if (tel.State.IsConnectedState())
                        {
                            memberFlags |= XPCMediaFlags.SpeechConnected;
                            if (tel.State == XPCMediaState.Connected) memberFlags |= XPCMediaFlags.SpeechAudioConnected;
                        }
                        if (tel.State == XPCMediaState.Offering) memberFlags |= XPCMediaFlags.SpeechOffering;
                    }
                }
            }
            MediaFlags = memberFlags;


            // Getrennte Leitungen entfernen
            using (m_media.SuspendChanges())
            {
                // The list is copied first because RemoveMedia changes the collection. Each
                // removal recomputes the media state again for the remaining media.
                m_media.Where(m => m.State == XPCMediaState.Disconnected).ToList().ForEach(m => RemoveMedia(m));
            }

            // Runs last so that it sees the final MediaFlags.
            UpdateModeratorActive();
        }
        private void media_MediaPropertyChanged(object sender, ATEventArg<Object> e)
        {
            XPCMedia media = sender as XPCMedia;
            // Events from media no longer held are ignored; this covers events raised between
            // removal and unsubscribing.
            if (m_media.Contains(media))
            {
                UpdateMediaProperty(media, e.Data);
            }
        }
        private void UpdateMediaProperty(XPCMedia a_media, object a_property = null)
        {
            // Without a property the default list is used, which covers every party property
            // except ConnectedParty.
            if (a_property == null) a_property = m_defaultPropertys;
            if (a_property is IEnumerable<XPCMediaProperty>)
            {
                // A list is applied as one batch with property change events held back.
                using (SuspendPropertyChanged())
                {
                    ((IEnumerable<XPCMediaProperty>)a_property).ForEach(p => DoUpdateMediaProperty(a_media, p));
                }
            }
            else if (a_property is XPCMediaProperty)
            {
                DoUpdateMediaProperty(a_media, (XPCMediaProperty)a_property);
            }
            // Raised after every update; it has an effect only for call media.
            RaiseExternalMediaChange(a_media);
        }
        private void DoUpdateMediaProperty(XPCMedia a_media, XPCMediaProperty a_property)
        {
            try
            {
                // Only CTI media supply called, redirecting, redirection and waiting parties and
                // the call history; ConnectedParty from any media type recomputes the partner
                // number.
                switch (a_property)
                {
                    case XPCMediaProperty.CalledParty:
                        if (a_media.Type == XPCMediaType.CTI) UpdateMediaParty(a_media, CalledMediaParty, a_media.GetProperty<XPCMediaParty>(a_property), p => CalledMediaParty = p);
                        break;
                    case XPCMediaProperty.RedirectingParty:
                        if (a_media.Type == XPCMediaType.CTI) UpdateMediaParty(a_media, RedirectingMediaParty, a_media.GetProperty<XPCMediaParty>(a_property), p => RedirectingMediaParty = p);
                        break;
                    case XPCMediaProperty.RedirectionParty:
                        if (a_media.Type == XPCMediaType.CTI) UpdateMediaParty(a_media, RedirectionMediaParty, a_media.GetProperty<XPCMediaParty>(a_property), p => RedirectionMediaParty = p);
                        break;
                    case XPCMediaProperty.PartnerWaitingParty:
                        if (a_media.Type == XPCMediaType.CTI) UpdateMediaParty(a_media, PartnerWaitingMediaParty, a_media.GetProperty<XPCMediaParty>(a_property), p => PartnerWaitingMediaParty = p);
                        break;
                    case XPCMediaProperty.CallHistory:
                        if (a_media.Type == XPCMediaType.CTI) UpdateCallHistory();
                        break;
                    case XPCMediaProperty.ConnectedParty:
                        UpdatePartnerNumber();
                        break;
                }
            }
            catch (Exception x)
            {
                // Failures are logged per property, so one failing property does not stop the rest
                // of a batch.
                XPLog.Conversation.ERROR(x);
            }
        }
        private void UpdateCallHistory()
        {
            try
            {
                var call = FindMediaSource<XPCall>();
                // Without a call or base call, CallHistory keeps its previous value.
                if (call != null)
                {
                    IATTCall atCall = call.BaseCall;
                    if (atCall != null)
                    {
                        List<XPCMediaParty> callParties = new();
                        List<T2> partyList = new();
                        // Collects the partner, connected, called, redirection and redirecting
                        // parties together with their call parties as candidates for the history
                        // lookup.
                        m_contact.AddToList(callParties, partyList);
                        ConnectedMediaParty.AddToList(callParties, partyList);
                        CalledMediaParty.AddToList(callParties, partyList);
                        RedirectionMediaParty.AddToList(callParties, partyList);
                        RedirectingMediaParty.AddToList(callParties, partyList);
                        // The lookup uses the line's own address number and the call's state and
                        // flag histories to choose the entry to show.
                        var history = ATTCltRoot.FindMostInterestingCallHistory(
                            atCall.Line.AddressNumber, atCall.StateHistory, atCall.FlagsHistory, partyList);
                        if (history == null)
                        {
                            CallHistory = null;
                        }
                        else
                        {
                            // The chosen call party is mapped back to the media party holding that
                            // very object; without such a party the history is cleared.
                            var party = callParties.FirstOrDefault(p => Object.ReferenceEquals(p.NumberParty, history.Item1));
                            if (party == null)
                            {
                                CallHistory = null;
                            }
                            else
                            {
                                CallHistory = new(party, history.Item2, history.Item3, history.Item1);
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                XPLog.Conversation.ERROR(x);
            }
        }

        /// <summary>
        /// Async void: callers continue before a contact search finishes, and every failure is
        /// logged here.
        /// </summary>
        private async void UpdateMediaParty(XPCMedia a_media, XPCMediaParty a_value, XPCMediaParty a_newValue, Action<XPCMediaParty> a_setValue)
        {
            try
            {
                bool contactSearchPending = false;
                // A null new value clears the property.
                if (a_newValue == null)
                {
                    a_setValue(null);
                    return;
                }
                // A first value is stored as it is; a search is needed only if it has a URI.
                if (a_value == null)
                {
                    a_setValue(a_newValue);
                    a_value = a_newValue;
                    contactSearchPending = !ATUri.IsUriNullOrEmpty(a_newValue.ContactUri);
                }
                else
                {
                    // An existing party is updated in place. An empty new URI removes its contact,
                    // and a changed URI needs a new search.
                    if (ATUri.IsUriNullOrEmpty(a_newValue.ContactUri))
                    {
                        SetContact(null, false, a_value);
                    }
                    contactSearchPending = !Object.Equals(a_value.ContactUri, a_newValue.ContactUri);
                    a_value.ContactUri = a_newValue.ContactUri;
                    a_value.NumberParty = a_newValue.NumberParty;
                }

                XPLog.Conversation.ASSERT("UpdateMediaParty should not be used for party of type 'Partner'. Look at code for UriChange in StartContactSearch.",
                    null, a_value.Reason != XPCMediaParty.PartyReason.Partner);

                try
                {
                    if (contactSearchPending)
                    {
                        // The search runs without ending the markers itself, so the finally block
                        // below can end them once the description is set.
                        await StartContactSearch(a_media, a_value, a_contactSearchEnd: false).ContinueWithThreadPool();
                    }

                    // Only a string description is passed on; any other description type arrives
                    // as null.
                    a_value.UpdateDescription((a_newValue.Description as string));
                }
                finally
                {
                    // The media and party search markers end only if a search was started. The
                    // telephony component hears about it when either reports that this matters.
                    if (contactSearchPending)
                    {
                        bool raiseCallChange = false;
                        if (a_media != null) raiseCallChange |= a_media.ContactSearchEnd();
                        raiseCallChange |= a_value.ContactSearchEnd(a_value.ContactUri);
                        if (raiseCallChange) RaiseExternalMediaChange(a_media);
                    }
                }
            }
            catch (Exception x)
            {
                XPLog.Conversation.ERROR(x);
            }
        }

        /// <summary>
        /// The speech status is not part of this; it follows the CTI and conference media only.
        /// </summary>
        private void UpdateMediaStatusAll()
        {
            UpdateMediaStatusChat();
            UpdateMediaStatusDesktopSharing();
            UpdateMediaStatusVideo();
        }
        private void UpdateMediaStatusChat()
        {
            var media = FindMediaObject(XPCMediaType.Chat);
            if (media == null)
            {
                // No media of this kind means the default tuple for the contact.
                MediaStatusChat = null;
                return;
            }
            UpdateMediaStatus(media);
        }
        private void UpdateMediaStatusDesktopSharing()
        {
            var media = FindMediaObject(XPCMediaType.DesktopSharing);
            if (media == null)
            {
                MediaStatusDesktopSharing = null;
                return;
            }
            UpdateMediaStatus(media);
        }
        private void UpdateMediaStatusVideo()
        {
            var media = FindMediaObject(XPCMediaType.Video);
            if (media == null)
            {
                MediaStatusVideo = null;
                return;
            }
            UpdateMediaStatus(media);
        }
        private void UpdateMediaStatus(XPCMedia a_media, bool a_reset = false)
        {
            if (a_media == null) return;

            // MediaStatus begrenzen auf Contact Media Status, um Konferenzteilnehmer trotz z.B. inaktiver Rufnummer nutzen zu können.
            XPCMediaStatus? min = null;
            var contact = Contact;
            // For other members, the contact's chat and desktop-sharing status are the lower
            // bound, so conference members remain usable even when their number is inactive.
            if (contact != null && !IsSelf)
            {
                switch (a_media.Type)
                {
                    case XPCMediaType.Chat:
                        min = Contact.GetMediaStatusChat();
                        break;
                    case XPCMediaType.DesktopSharing:
                        min = Contact.GetMediaStatusDesktopSharing();
                        break;
                }
            }

            // Für Teilnehmer ohne Rufnummer eigenen MediaStats verwenden
            XPCMedia ownMedia = a_media;
            XPCMedia connectedMedia = null;
            XPCMediaStatus status = a_media.GetMemberMediaStatus(min);
            if (a_media.Type == XPCMediaType.CTI)
            {
                // A CTI media takes its status and state from the conference media when one
                // exists. A Disabled conference status is raised to Inactive when the call itself
                // is better than Disabled.
                var conf = FindMedia<ATTConferenceMember>();
                connectedMedia = conf;
                if (conf != null)
                {
                    // With conference media present, removing the CTI media does not reset the
                    // speech status.
                    a_reset = false;
                    ownMedia = connectedMedia;
                    status = connectedMedia.Status;
                    if (status == XPCMediaStatus.Disabled && a_media.Status > XPCMediaStatus.Disabled)
                        status = XPCMediaStatus.Inactive;
                }
            }
            // Likewise, a Disabled conference status becomes Inactive when a call exists that is
            // better than Disabled.
            if (a_media.Type == XPCMediaType.Conference && !a_reset)
            {
                var call = FindMedia<XPCall>();
                connectedMedia = call;
                if (call != null && status == XPCMediaStatus.Disabled && connectedMedia.Status > XPCMediaStatus.Disabled)
                    status = XPCMediaStatus.Inactive;
            }

            // Role flags are recomputed for conference, chat and meeting media and on every reset.
            if (a_media.Type == XPCMediaType.Conference || a_media.Type == XPCMediaType.Chat || a_media.Type == XPCMediaType.Meeting || a_reset)
            {
                UpdateRoleFlags(a_reset);
            }
            if (a_media.Type == XPCMediaType.Conference || a_media.Type == XPCMediaType.Meeting)
            {
                UpdateFlags();
            }

            // A reset writes null, which the setter turns into its default tuple; otherwise the
            // tuple holds the computed status and the state of the media it came from.
            if (m_mediaStatusMapping.TryGetValue(a_media.Type, out var info))
            {
                if (a_reset)
                    info.Info.SetValue(this, null);
                else
                    info.Info.SetValue(this, new Tuple<XPCMediaStatus, XPCMediaState>(status, ownMedia.State));
            }
        }

        internal void UpdateRoleFlags(bool a_reset)
        {
            // Without a conversation no roles are computed.
            if (Conversation == null) return;
            XPCMemberFlags flags = XPCMemberFlags.Empty;
            // Role sources in order: the meeting room member; then, for conferences with roles
            // enabled, the meeting info, the conference member, or the chat session tag when there
            // is no conference room. Every branch that finds a source enables writing.
            if (Conversation.MeetingRoom != null)
            {
                var video = FindMediaSource<ATCMeetingRoomMember>();
                if (video != null)
                {
                    a_reset = true; // Meeting-Rollen immer neu setzen
                    if (video.Role.IsOrganizer())
                    {
                        // Wichtig bei Organisator aus isInRoom zusätzlich auch Moderator setzen
                        flags |= XPCMemberFlags.Moderator | XPCMemberFlags.Organizer;
                    }
                    else if (video.Role.IsModerator(false))
                    {
                        flags |= XPCMemberFlags.Moderator;
                    }
                    else
                    {
                        flags |= XPCMemberFlags.Member;
                    }
                }
            }
            else if (Conversation.IsConference == true && 
                     !Conversation.Flags.AreMemberRolesDisabled())
            {
                // Meeting info supplies its stored role flags directly.
                if (MeetingInfo != null)
                {
                    flags |= MeetingInfo?.RoleFlags ?? XPCMemberFlags.Empty;
                    a_reset = true;
                }
                else
                {
                    var tel = FindMediaSource<ATTConferenceMember>();
                    if (tel != null)
                    {
                        a_reset = true; // Meeting-Rollen immer neu setzen
                        // An organizer gets only Organizer here; SetFlags adds Moderator and
                        // MemberRolesActive to it.
                        if (tel.IsOrganizer)
                        {
                            flags |= XPCMemberFlags.Organizer;
                        }
                        else if (tel.State != enumConferenceMemberStates.CFMS_UNKNOWN &&
                            tel.IsModerator)
                        {
                            flags |= XPCMemberFlags.Moderator;
                        }
                        else
                        {
                            flags |= XPCMemberFlags.Member;
                        }
                    }
                    else if (Conversation.ConferenceRoom == null)
                    {
                        var chat = Conversation.Chat;
                        if (chat != null)
                        {
                            ATCChatSessionTag tag = chat.Execute(s => ATCChatSessionTag.GetTag(s));
                            if (tag != null && tag.Organizer != null)
                            {
                                var imMbr = FindMediaSource<IMChatMember>();
                                if (imMbr != null)
                                {
                                    a_reset = true; // Meeting-Rollen immer neu setzen
                                    // Organizer and moderators come from the chat session tag,
                                    // compared with the user of this member's chat media.
                                    if (tag.Organizer == imMbr.User)
                                    {
                                        flags |= XPCMemberFlags.Organizer;
                                    }
                                    else if (tag.IsModerator(imMbr.User))
                                    {
                                        flags |= XPCMemberFlags.Moderator;
                                    }
                                    else
                                    {
                                        flags |= XPCMemberFlags.Member;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                a_reset = true; // Meeting-Rollen immer neu setzen
                                   // leav flags empty
            }
            // Without a found source and a_reset false, the flags stay unchanged. For example, a
            // non-conference resets with empty flags, and because the mask contains
            // MemberRolesActive, SetFlags clears all roles.
            if (a_reset)
            {
                if (SetFlags(flags, 
                    XPCMemberFlags.MemberRolesActive | XPCMemberFlags.Member | XPCMemberFlags.Moderator | XPCMemberFlags.Organizer))
                    UpdateDescription();
            }
            if (IsSelf)
            {
                // The self member's organizer and moderator roles are mirrored into the
                // conversation flags.
                Conversation.SetFlags(Flags.ToConversationFlags(), XPCFlags.Organizer | XPCFlags.Moderator);
            }

            UpdateModeratorActive();
        }

        private void UpdateModeratorActive()
        {
            // The conversation flag is only ever set here, never cleared. It is set once a
            // moderator member has active chat or desktop sharing.
            if (Conversation == null ||
                !Flags.IsModerator() ||
                Conversation.Flags.IsModeratorActive()) return;

            if ((MediaFlags &
                (XPCMediaFlags.ChatActive | XPCMediaFlags.DesktopSharingActive)) != 0)
            {
                Conversation.SetFlags(XPCFlags.ModeratorActive, true);
            }
        }

        internal void UpdateFlags()
        {
            // The mask starts with AudioActivator and gains MeetingCreator only without a meeting
            // room, because with a room the meeting role decides the creator flag.
            XPCMemberFlags mask = XPCMemberFlags.AudioActivator;
            if (Conversation!.MeetingRoom != null)
            {
                var video = FindMediaSource<ATCMeetingRoomMember>();
                if (video != null)
                {
                    XPCMemberFlags flags = XPCMemberFlags.Empty;
                    if (video.Role.IsOrganizer())
                    {
                        flags |= XPCMemberFlags.MeetingCreator;
                    }
                    SetFlags(flags, XPCMemberFlags.MeetingCreator);
                }
            }
            else
            {
                mask |= XPCMemberFlags.MeetingCreator;
            }

            if (Conversation!.IsConference)
            {
                // Example without a meeting room: a creator who is not the activator gives
                // SetFlags(MeetingCreator, AudioActivator|MeetingCreator), which sets the creator
                // flag and clears the activator flag.
                var tel = FindMediaSource<ATTConferenceMember>();
                if (tel != null)
                {
                    XPCMemberFlags flags = XPCMemberFlags.Empty;
                    if (tel.IsCreator) flags |= XPCMemberFlags.MeetingCreator;
                    if (tel.IsActivator) flags |= XPCMemberFlags.AudioActivator;
                    SetFlags(flags, mask);
                }
            }
        }

        private ATUri FindMediaSearchUri()
        {
            // Returns the first valid contact URI in media search order, or null.
            return m_media
                .OrderBy(x => x.Type.GetMediaTypeSearchOrder())
                .Select(x => x.ContactUri)
                .FirstOrDefault(
                u => ATUri.IsUriValidAndNotEmpty(u, ATUri.UriKind.Unknown, true));
        }
        private List<Tuple<XPCMedia, ATUri, bool>> FindContactSearchUris()
        {
            // Each entry holds the media, the URI and a secondary flag. URIs whose scheme kind is
            // outside m_primarySearchUri are secondary; a Tel URI, for example, is secondary. Null
            // is returned when nothing valid was found, because the list is created only on the
            // first valid URI.
            Lazy<List<Tuple<XPCMedia, ATUri, bool>>> data = new Lazy<List<Tuple<XPCMedia, ATUri, bool>>>();
            foreach (var media in m_media.OrderBy(x => x.Type.GetMediaTypeSearchOrder()))
            {
                var list = media.GetProperty<IEnumerable<ATUri>>(XPCMediaProperty.ContactSearchUris);
                if (list != null)
                {
                    foreach (var uri in list)
                    {
                        if (ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Unknown, true)) 
                            data.Value.Add(Tuple.Create(media, uri, !m_primarySearchUri.Contains(uri.SchemeKind)));
                    }
                }
            }
            if (data.IsValueCreated) return data.Value;
            return null;
        }

        /// <summary>
        /// Kontaktsuche anstarten. Ruft ContactSearchBegin/End auf unabhängig von der Ausführung.
        /// </summary>
        private async Task<bool?> StartContactSearch(
            XPCMedia a_media, XPCMediaParty a_party, Func<ATUri> a_evaluateUri = null, 
            bool a_contactSearchEnd = true, bool a_secondarySearch = false, [CallerMemberName] string a_callerName = "")
        {
            if (a_party == null)
            {
                return false;
            }
            // A self member never searches; its markers end at once.
            if (IsSelf)
            {
                a_party.ContactSearchEnd(a_party.ContactUri);
                a_media?.ContactSearchEnd();
                return null;
            }

            ATUri uri = a_party.ContactUri;
            try
            {
                // Waits until the conversation is initialized before any URI or contact change.
                await Conversation.WaitInitialized.ContinueWithThreadPool();

                if (a_evaluateUri != null)
                {
                    uri = a_evaluateUri();
                    // An evaluated URI equal to the party's URI counts as already handled.
                    if (Object.Equals(uri, a_party.ContactUri))
                    {
                        XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} skipped, uri has not changed: {3}", this, a_callerName, uri, a_party);
                        return true;
                    }
                }
                
                // A partner party with a valid SIP URI still searches with an empty URI, so that
                // it can be matched among the conversation contacts.
                bool isConferenceMember = a_party.Reason == XPCMediaParty.PartyReason.Partner && 
                                          ATUri.IsUriValidAndNotEmpty(a_party.ContactUri, false, ATUri.UriKind.Sip);
                if (ATUri.IsUriNullOrEmpty(uri))
                {
                    if (!isConferenceMember)
                    {
                        XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} skipped: {3}", this, a_callerName, uri, a_party);
                        return false;
                    }
                    uri = ATUri.Empty;
                }

                XPConversation conversation = Conversation;
                // SIP URIs in version 10 meeting conferences are not searched.
                if (conversation?.ConferenceRoom.IsConferenceMeetingV10(conversation.Manager.Root) == true && ATUri.IsUriValidAndNotEmpty(uri, false, ATUri.UriKind.Sip))
                {
                    XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} skipped, Meeting-V10: {3}", this, a_callerName, uri, a_party);
                    return false;
                }

                ATUri updatedUri = uri;
                // A secondary search keeps the party's URI. A primary one first asks the
                // conversation to accept the new URI and then stores it on the party.
                if (a_secondarySearch)
                {
                    updatedUri = a_party.ContactUri;
                }
                else if (Conversation != null && !await Conversation.HandleMemberUriChangedAsync(a_party, uri).ContinueWithThreadPool())
                {
                    XPLog.Conversation.WARNING("{0}[{1}]: Search uri {2} skipped, HandleMemberUriChanged=false: {3}", this, a_callerName, uri, a_party);
                    return false;
                }
                else
                {
                    a_party.ContactUri = updatedUri = uri;
                }

                XPhoneClient root = FindRoot(false);

                // Use UriKind determination logic from component contacts
                try
                {
                    if (root != null)
                    {
                        // The number type is determined by the contacts component; a failure here
                        // only logs and the search goes on.
                        a_party.NumberType = await root.GetComponentThrow<XPComponentContacts>()
                            .SearchNumberTypeAsync(uri, CancellationToken.None)
                            .ContinueWithThreadPool();
                    }
                }
                catch (Exception x)
                {
                    XPLog.Conversation.ERROR(x);
                }

                var contact = a_party.Contact;
                // Consumes InitialContactSelection once: true only when the flag was set and this
                // call cleared it, so only the first search after it counts as a user selection.
                bool contactSelection = (Flags & XPCMemberFlags.InitialContactSelection) != 0 &&
                    this.AutoSet(Flags & ~XPCMemberFlags.InitialContactSelection, FlagsProperty);
                if (contact != null && contact.IsSearchMatch(uri))
                {
                    // A temporary contact matching the URI is first replaced by the contact found
                    // through its original distinguished name, if that one also matches.
                    if (contact.IsTemporary() && root != null)
                    {
                        ATUri originDN = contact.BaseContact.OriginalDistinguishedNameUri();
                        if (ATUri.IsUriValidAndNotEmpty(originDN, ATUri.UriKind.Unknown, true))
                        {
                            XPComponentContacts comp = root.GetComponentThrow<XPComponentContacts>();
                            XPContact originContact = await comp
                                .SearchFirstAsync(originDN, null,
                                    XPContactExtensions.Default, null, null, null, "XPCMember-DN", "StartContactSearch")
                                .ContinueWithThreadPool();
                            if (originContact != null && originContact.IsSearchMatch(uri))
                            {
                                contact = originContact;
                                SetContact(contact, contactSelection, a_party);
                                XPLog.Conversation.INFO("{0}[{1}]: Contact found by originDN: {2}", this, a_callerName, originDN);
                            }
                        }
                    }
                    // A non-temporary matching contact ends the search as found, and the journal
                    // gets an empty, non-forced selection.
                    if (!contact.IsTemporary())
                    {
                        XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} skipped, existing contact is valid match: {3} / {4}", this, a_callerName, uri, a_party, contact);
                        if (contactSelection) root.GetComponent<XPComponentJournal>()?.SelectPartnerContact(this, null, false);
                        return true;
                    }
                }

                if (root == null)
                {
                    XPLog.Conversation.WARNING("{0}[{1}]: Search skipped: root=null", this, a_callerName);
                    return null;
                }

                try
                {
                    // The current contact is kept aside, so that a search that finds nothing can
                    // still report it as a valid match.
                    XPContact offline = contact;
                    contact = null;

                    string note = string.Empty; bool? complex = null;
                    HashSet<XPContact> conversationContacts = new HashSet<XPContact>();
                    Conversation.AddContactsToList(this, conversationContacts);
                    // Contacts of the same conversation are checked before the directory, skipping
                    // the party's own contact.
                    foreach (XPContact item in conversationContacts)
                    {
                        if (!ReferenceEquals(item, a_party.Contact))
                        {
                            if (item.IsSearchMatch(uri))
                            {
                                contact = item;
                                note = "Found in conversation";
                                break;
                            }
                        }
                    }
                    // The directory search also reports whether more results exist; that answer
                    // later drives the AlternativeContacts flag.
                    if (contact == null && !ATUri.IsUriNullOrEmpty(uri))
                    {
                        (contact, complex) = await root.GetComponentThrow<XPComponentContacts>()
                            .SearchFirstAndMoreAsync(uri)
                            .ContinueWithThreadPool();
                    }
                    if (contact == null && offline != null && offline.IsSearchMatch(uri))
                    {
                        XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} not found, existing contact is valid match: {3} / {4}", this, a_callerName, uri, a_party, offline);
                        return true;
                    }
                    // A Tel URI without any contact gets a synthetic contact named after the
                    // description or the formatted partner number.
                    if (contact == null && ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Tel, true))
                    {
                        string postFix = (Description as string) ?? XPCMediaToStringConverter.Instance.Convert(this, XPCMediaToStringConverter.Parameter.PartnerNumber) as string;
                        contact = XPContact.CreateFromUri(
                            Conversation.Manager.Root, uri, postFix ?? DescriptionUnknown.ToString());
                    }

                    // If another search changed the party's URI meanwhile, this result is dropped.
                    if (a_party.ContactUri != updatedUri)
                    {
                        XPLog.Conversation.WARNING("{0}[{1}]: Search uri {2} (secondary={5}) skipped. Primary uri {3}. New uri {4}",
                            this, a_callerName, uri, updatedUri, a_party.ContactUri, a_secondarySearch);
                        return null;
                    }

                    // Offlinekontakt extern überschreiben
                    XPContact old = a_party.Contact;
                    // An empty result for a directory URI or a secondary search changes nothing.
                    if (contact == null && (uri.Kind == ATUri.UriKind.VDir || a_secondarySearch))
                    {
                        // Abbruch
                    }
                    else if (a_party.Reason == XPCMediaParty.PartyReason.Partner)
                    {
                        string contactUpdateSuppress = null;
                        if (old != null)
                        {
                            // For temporary XMPP users and Tel URIs, an existing contact is not
                            // replaced by a temporary one.
                            if (ATUserCltServices.IsTemporaryUserXmpp(uri) ||
                                ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Tel, true))
                            {
                                if (contact.IsTemporary())
                                    contactUpdateSuppress = "WebUser";
                            }
                        }

                        // The conversation must also accept the new contact's URI before it is
                        // applied.
                        if (contactUpdateSuppress == null && Conversation != null &&
                            !await Conversation.HandleMemberUriChangedAsync(a_party, contact?.Uri).ContinueWithThreadPool())
                        {
                            contactUpdateSuppress = "HandleMemberUriChanged";
                        }
                        
                        if (contactUpdateSuppress == null) SetContact(contact, a_party: a_party);
                        else XPLog.Conversation.WARNING("{0}[{1}]: Search uri {2} contact update skipped({4}), HandleMemberUriChanged=false: {3}",
                                this, a_callerName, uri, a_party, contactUpdateSuppress);

                        // Only a directory search produces the answer about further results, and
                        // only then is AlternativeContacts set or cleared.
                        if (complex != null)
                        {
                            SetFlags(XPCMemberFlags.AlternativeContacts,
                                EvaluateHasAlternativeContacts(out var journal, out var call, 
                                    a_hasMoreContacts:complex));
                        }
                        a_party.UpdateDescription(null);
                    }
                    else
                    {
                        SetContact(contact, a_party: a_party);
                    }
                    if (contact != null)
                    {
                        XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} (secondary={6}) succeeded({5}): {3} / {4}", this, a_callerName, uri, a_party, contact, note, a_secondarySearch);
                    }
                    else
                    {
                        XPLog.Conversation.INFO("{0}[{1}]: Search uri {2} (secondary={4}) not found: {3}", this, a_callerName, uri, a_party, a_secondarySearch);
                    }
                }
                catch (Exception x)
                {
                    XPLog.Conversation.ERROR(x);
                }
                // True only when a contact was found; failures inside the search were logged and
                // give false.
                return contact != null;
            }
            finally
            {
                // Runs also on the early returns inside the try block, and ends the markers with
                // the URI that was searched.
                if (a_contactSearchEnd)
                {
                    bool raiseCallChange = false;
                    if (a_media != null) raiseCallChange |= a_media.ContactSearchEnd();
                    raiseCallChange |= a_party.ContactSearchEnd(uri);
                    if (raiseCallChange) RaiseExternalMediaChange(a_media);
                }
            }
        }
        private async Task<bool?> StartContactSearch(
            IEnumerable<Tuple<ATUri, bool>> a_searchData, bool a_contactSearchEnd = true, 
            [CallerMemberName] string a_callerName = "")
        {
            // Tries the entries one after another against the partner party and stops at the first
            // result that is not false. The second item of each entry marks the search as
            // secondary.
            if (a_searchData == null) return false;
            try
            {
                foreach (var it in a_searchData)
                {
                    if (it != null && ATUri.IsUriValidAndNotEmpty(it.Item1, ATUri.UriKind.Unknown, true))
                    {
                        var res = await StartContactSearch(null, m_contact, 
                            () => it.Item1, 
                            a_contactSearchEnd, it.Item2, a_callerName)
                            .ContinueWithThreadPool();
                        if (res != false) return res;
                    }
                }
            }
            catch (Exception x)
            {
                XPLog.Contacts.ERROR(x);
            }

            return false;
        }
        private async Task<bool?> StartContactSearch(XPCMedia a_media, bool a_contactSearchEnd = true, [CallerMemberName] string a_callerName = "")
        {
            // The media argument only gates the call and decides the conference follow-up. The URI
            // searches themselves use the media listed in FindContactSearchUris.
            if (a_media == null) return false;
            bool? res = null;
            try
            {
                var uris = FindContactSearchUris();
                if (uris != null)
                {
                    foreach (var it in uris)
                    {
                        if (it != null && ATUri.IsUriValidAndNotEmpty(it.Item2, ATUri.UriKind.Unknown, true))
                        {
                            res = await StartContactSearch(it.Item1, m_contact, 
                                () => it.Item2, 
                                a_contactSearchEnd, a_secondarySearch:it.Item3, 
                                a_callerName)
                                .ContinueWithThreadPool();
                            if (res != false) return res;
                        }
                    }
                }

                // The media-supplied URIs are tried first; the first valid contact URI of all
                // media is the fallback.
                res = await StartContactSearch(a_media, m_contact, FindMediaSearchUri, a_contactSearchEnd, a_callerName:a_callerName)
                    .ContinueWithThreadPool();
                // If that fallback left no contact or a temporary one for a conference member
                // other than self, a contact is built from the conference member data.
                if (res == true && 
                    this.Contact.IsNullOrTemporary() == true && a_media.Type == XPCMediaType.Conference)
                {
                    var conf = a_media.GetSource<ATTConferenceMember>();
                    if (conf?.IsSelf == false)
                    {
                        var root = this.FindRoot(false);
                        if (root != null)
                        {
                            SetContact(XPContact.CreateFromConferenceMember(root, conf), false, m_contact);
                            UpdateDescription();
                            res = true;
                        }
                    }
                }
                return res;
            }
            catch (Exception x)
            {
                XPLog.Contacts.ERROR(x);
            }
            return false;
        }

        private void AutoStartOriginalContactSearch()
        {
            try
            {
                // Collects the contact's original distinguished name, when it comes from the VDir
                // provider, and its stored search data, all as secondary searches. The party's URI
                // therefore stays unchanged.
                Lazy<List<Tuple<ATUri, bool>>> infoList = new Lazy<List<Tuple<ATUri, bool>>>();
                XPContact contact = Contact;
                if (contact != null)
                {
                    VDCContact baseContact = contact.BaseContact;
                    if (baseContact != null && baseContact.AdapterRef.Provider == VDCProvider.VDir && 
                        !string.IsNullOrEmpty(baseContact.OriginalDistinguishedName))
                    {
                        infoList.Value.Add(Tuple.Create(new ATUri(baseContact.OriginalDistinguishedName, ATUri.UriKind.VDir), true));
                    }
                    if (contact.SearchData != null)
                    {
                        infoList.Value.AddRange(contact.SearchData.Select(x => Tuple.Create(x, true)));
                    }
                }
                if (infoList.IsValueCreated)
                {
                    // Fire and forget; failures inside the search are logged there.
                    StartContactSearch(infoList.Value).Forget();
                }
            }
            catch (Exception x)
            {
                XPLog.Contacts.ERROR(x);
            }
        }

        /// <summary>
        /// Async void, started from SetUri and AttachConversation. It does nothing without a
        /// conversation or when the URI is already Tel.
        /// </summary>
        private async void AutoConvertUserUri()
        {
            try
            {
                if (Conversation == null) return;
                var uri = Uri;
                if (ATUri.IsUriValidAndNotEmpty(uri, ATUri.UriKind.Unknown, true) && uri.Kind != ATUri.UriKind.Tel)
                {
                    var res = await Conversation.Manager.Root.Main.ConvertUserUriAsync(
                        uri, ATUri.UriKind.Tel, true, false)
                        .ContinueWithThreadPool();
                    // The converted Tel URI is stored only if the URI is still the one that was
                    // converted. SetUri then calls this method again, which stops at once because
                    // the stored URI is now Tel.
                    if (res.Item1) SetUri(res.Item2, a_validateCurrentValue:uri);
                }
            }
            catch (Exception x)
            {
                XPLog.Conversation.ERROR(x);
            }
        }

        private void RaiseExternalMediaChange(XPCMedia a_media, XPhoneClient a_root = null)
        {
            // Only call media are reported to the telephony component.
            XPCMedia<XPCall> call = a_media as XPCMedia<XPCall>;
            if (call == null) return;
            // Without an explicit root, FindRoot is called in its throwing mode.
            if (a_root == null) a_root = FindRoot();
            if (a_root == null) return;
            XPComponentTelephony tel = a_root.GetComponent<XPComponentTelephony>();
            tel?.RaiseCallChange(call);
        }

        // Extensions
        public IExtensionCollection<XPCMember> Extensions
        {
            get
            {
                if (m_extensions == null)
                {
                    // CompareExchange makes concurrent first readers share one collection; an
                    // instance created by a losing thread is dropped.
                    Interlocked.CompareExchange<IExtensionCollection<XPCMember>>(
                        ref m_extensions, new ExtensionCollection<XPCMember>(this), null);
                }
                return m_extensions;
            }
        }
        public bool HasExtensions
        {
            // Checks without creating the collection.
            get { return m_extensions != null && m_extensions.Count > 0; }
        }
        public void ClearExtensions()
        {
            if (m_extensions != null) m_extensions.Clear();
        }

        // Static
        private static long m_nextId = 0;

        /// <summary>
        /// These keys serve AutoSet, RaisePropertyChanged, observer registrations and the
        /// reflective access through m_mediaStatusMapping.
        /// </summary>
        public static readonly ATPropertyInfo ContactProperty = ATPropertyInfo.Create<XPCMember>(c => c.Contact, true, false);
        public static readonly ATPropertyInfo UriProperty = ATPropertyInfo.Create<XPCMember>(c => c.Uri, true, false);
        public static readonly ATPropertyInfo IsInternalProperty = ATPropertyInfo.Create<XPCMember>(c => c.IsInternal, true, false);
        public static readonly ATPropertyInfo DescriptionProperty = ATPropertyInfo.Create<XPCMember>(c => c.Description, true, false);
        public static readonly ATPropertyInfo MediaStateProperty = ATPropertyInfo.Create<XPCMember>(c => c.MediaState, true, false);
        public static readonly ATPropertyInfo MediaFlagsProperty = ATPropertyInfo.Create<XPCMember>(c => c.MediaFlags, true, false);
        public static readonly ATPropertyInfo MediaStatusSpeechProperty = ATPropertyInfo.Create<XPCMember>(c => c.MediaStatusSpeech, true, false);
        public static readonly ATPropertyInfo MediaStatusChatProperty = ATPropertyInfo.Create<XPCMember>(c => c.MediaStatusChat, true, false);
        public static readonly ATPropertyInfo MediaStatusVideoProperty = ATPropertyInfo.Create<XPCMember>(c => c.MediaStatusVideo, true, false);
        public static readonly ATPropertyInfo MediaStatusDesktopSharingProperty = ATPropertyInfo.Create<XPCMember>(c => c.MediaStatusDesktopSharing, true, false);
        public static readonly ATPropertyInfo CalledMediaPartyProperty = ATPropertyInfo.Create<XPCMember>(c => c.CalledMediaParty, true, false);
        public static readonly ATPropertyInfo RedirectingMediaPartyProperty = ATPropertyInfo.Create<XPCMember>(c => c.RedirectingMediaParty, true, false);
        public static readonly ATPropertyInfo RedirectionMediaPartyProperty = ATPropertyInfo.Create<XPCMember>(c => c.RedirectionMediaParty, true, false);
        public static readonly ATPropertyInfo PartnerWaitingMediaPartyProperty = ATPropertyInfo.Create<XPCMember>(c => c.PartnerWaitingMediaParty, true, false);
        public static readonly ATPropertyInfo PartnerNumberDescriptionProperty = ATPropertyInfo.Create<XPCMember>(c => c.PartnerNumberDescription, true, false);
        public static readonly ATPropertyInfo FlagsProperty = ATPropertyInfo.Create<XPCMember>(c => c.Flags, true, false);
        public static readonly ATPropertyInfo CallHistoryProperty = ATPropertyInfo.Create<XPCMember>(c => c.CallHistory, true, false);
        public static readonly ATPropertyInfo IsExternalProperty = ATPropertyInfo.Create<XPCMember>(c => c.IsExternal, true, false);

        /// <summary>
        /// Compared by reference in the delayed check of UpdateDescription, so only this exact
        /// instance counts as pending.
        /// </summary>
        public static readonly object DescriptionPending = new ATFormatString("?");
        public static readonly object DescriptionUnknown = ResX.Ids_UnknownObj;

        /// <summary>
        /// The properties refreshed when a media is added. ConnectedParty is missing because
        /// UpdatePartnerNumber handles it.
        /// </summary>
        private static readonly IReadOnlyList<XPCMediaProperty> m_defaultPropertys = new List<XPCMediaProperty>
        {
            XPCMediaProperty.CalledParty,
            XPCMediaProperty.RedirectingParty,
            XPCMediaProperty.RedirectionParty,
            XPCMediaProperty.PartnerWaitingParty,
            XPCMediaProperty.CallHistory
        }.AsReadOnly();

        /// <summary>
        /// Scheme kinds whose URIs count as primary in FindContactSearchUris; URIs of any other
        /// kind are searched as secondary and do not change the party's URI.
        /// </summary>
        private static readonly HashSet<ATUri.UriKind> m_primarySearchUri = new HashSet<ATUri.UriKind>
        {
            ATUri.UriKind.Mailto,
            ATUri.UriKind.UserGuid,
            ATUri.UriKind.Sip,
            ATUri.UriKind.XMPP
        };

        /// <summary>
        /// Maps media types to their status properties; CTI and Conference share the speech
        /// property. Types missing here get no status tuple, and GetMediaStatus reports them as
        /// Hidden.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPCMediaType, ATPropertyInfo> m_mediaStatusMapping = new Dictionary<XPCMediaType, ATPropertyInfo>
        {
            { XPCMediaType.Chat, MediaStatusChatProperty },
            { XPCMediaType.CTI, MediaStatusSpeechProperty },
            { XPCMediaType.Conference, MediaStatusSpeechProperty },
            { XPCMediaType.Video, MediaStatusVideoProperty },
            { XPCMediaType.DesktopSharing, MediaStatusDesktopSharingProperty }
        };
    }
}
