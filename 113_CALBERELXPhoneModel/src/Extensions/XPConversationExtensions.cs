/*
 * Extension methods that translate the conversation model's enums and flag sets. Media types
 * become sort ranks, default statuses and per-phase media flags. Media states become active,
 * connected and connecting tests, sort ranks and conversation states, and flags or reasons are
 * reduced to one display icon. Other helpers collect the non-temporary contacts of members and
 * parties into a caller's set, derive media flags and types from a session status, map between the
 * XPC and ATC media-type enums, and test flag bits. They also decide from meeting room, media
 * state and open toasts whether a meeting shows as a web view or as a toast. The only shared state
 * is a set of read-only lookup tables built once when the type is initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using CALBEREL.Atlas.Conference;
using CALBEREL.Atlas.ConferenceLib;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.Telephony.Conference;
using CALBEREL.Atlas.Telephony.Fmc;
using CALBEREL.Atlas.ConferenceLib.Client;

namespace CALBEREL.XPhone.Model.Extensions
{
    public static partial class XPConversationExtensions
    {
        #region XPCMediaType

        /// <summary>
        /// Lower values sort first, so speech media (CTI, then Conference) come before Chat, Video
        /// and DesktopSharing; every unlisted type, such as Unknown, Conversation or Meeting,
        /// returns int.MaxValue and sorts after all of them.
        /// </summary>
        public static int GetMediaTypeSearchOrder(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.Chat: return 2;
                case XPCMediaType.Conference: return 1;
                case XPCMediaType.CTI: return 0;
                case XPCMediaType.Video: return 3;
                case XPCMediaType.DesktopSharing: return 4;
            }
            return int.MaxValue;
        }

        /// <summary>
        /// Speech media (CTI, Conference) start out Disabled and all other media start Hidden; the
        /// value after the switch gives Hidden to any type not listed.
        /// </summary>
        public static XPCMediaStatus GetDefaultMediaStatus(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.CTI:
                case XPCMediaType.Conference: return XPCMediaStatus.Disabled;
                case XPCMediaType.Chat:
                case XPCMediaType.Video:
                case XPCMediaType.DesktopSharing: return XPCMediaStatus.Hidden;
            }
            return XPCMediaStatus.Hidden;
        }

        #endregion

        #region XPCMediaStatus

        /// <summary>
        /// Status shown for a member's medium of one type. A null medium means the member has none,
        /// so the caller's offline status is used, or Hidden when none is given.
        /// </summary>
        public static XPCMediaStatus GetMemberMediaStatus(this XPCMedia a_this, XPCMediaStatus? a_offlineStatus = null)
        {
            if (a_this == null) return a_offlineStatus ?? XPCMediaStatus.Hidden;
            // Immer ein Chat-Medium vorhanden, dann kann im XPConversationContactView das Chat-Icon gehovert werden.
            if (a_this.Type == XPCMediaType.Chat && a_offlineStatus != null && a_this.Status == XPCMediaStatus.Inactive && a_offlineStatus.Value == XPCMediaStatus.Disabled) return XPCMediaStatus.Disabled;
            // Reached for every medium except an Inactive chat whose caller passed Disabled; e.g.
            // Chat/Inactive with offline Disabled returns Disabled, while with offline Hidden or
            // no offline status it returns Inactive from here.
            return a_this.Status;
        }

        #endregion

        #region XPCMediaFlags

        /// <summary>
        /// Initial flags for a medium, from its type. CTI is marked both present and active, a
        /// Conference contributes Speech only while its state is not Offline, and Meeting counts as
        /// Speech; a null medium or unlisted type gives Empty.
        /// </summary>
        public static XPCMediaFlags GetDefaultMediaFlags(this XPCMedia a_this)
        {
            if (a_this == null) return XPCMediaFlags.Empty;
            switch (a_this.Type)
            {
                case XPCMediaType.Chat: return XPCMediaFlags.Chat;
                case XPCMediaType.CTI:
                    return XPCMediaFlags.Speech | XPCMediaFlags.SpeechActive;
                case XPCMediaType.Conference: return a_this.State == XPCMediaState.Offline ? XPCMediaFlags.Empty : XPCMediaFlags.Speech;
                case XPCMediaType.Video: return XPCMediaFlags.Video;
                case XPCMediaType.DesktopSharing: return XPCMediaFlags.DesktopSharing;
                case XPCMediaType.Meeting: return XPCMediaFlags.Speech;
            }
            return XPCMediaFlags.Empty;
        }

        /// <summary>
        /// Maps a media type to its presence bit, with CTI and Conference sharing Speech. The four
        /// methods below use the same mapping for the Active, Connected, Offering and Connecting
        /// bits, and each returns Empty for Unknown, Conversation, Meeting or any other unlisted
        /// type.
        /// </summary>
        public static XPCMediaFlags ToMediaFlag(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.Chat: return XPCMediaFlags.Chat;
                case XPCMediaType.CTI:
                case XPCMediaType.Conference: return XPCMediaFlags.Speech;
                case XPCMediaType.Video: return XPCMediaFlags.Video;
                case XPCMediaType.DesktopSharing: return XPCMediaFlags.DesktopSharing;
            }
            return XPCMediaFlags.Empty;
        }

        public static XPCMediaFlags ToMediaFlagActive(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.Chat: return XPCMediaFlags.ChatActive;
                case XPCMediaType.CTI:
                case XPCMediaType.Conference: return XPCMediaFlags.SpeechActive;
                case XPCMediaType.Video: return XPCMediaFlags.VideoActive;
                case XPCMediaType.DesktopSharing: return XPCMediaFlags.DesktopSharingActive;
            }
            return XPCMediaFlags.Empty;
        }

        public static XPCMediaFlags ToMediaFlagConnected(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.Chat: return XPCMediaFlags.ChatConnected;
                case XPCMediaType.CTI:
                case XPCMediaType.Conference: return XPCMediaFlags.SpeechConnected;
                case XPCMediaType.Video: return XPCMediaFlags.VideoConnected;
                case XPCMediaType.DesktopSharing: return XPCMediaFlags.DesktopSharingConnected;
            }
            return XPCMediaFlags.Empty;
        }

        public static XPCMediaFlags ToMediaFlagOffering(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.Chat: return XPCMediaFlags.ChatOffering;
                case XPCMediaType.CTI:
                case XPCMediaType.Conference: return XPCMediaFlags.SpeechOffering;
                case XPCMediaType.Video: return XPCMediaFlags.VideoOffering;
                case XPCMediaType.DesktopSharing: return XPCMediaFlags.DesktopSharingOffering;
            }
            return XPCMediaFlags.Empty;
        }

        public static XPCMediaFlags ToMediaFlagConnecting(this XPCMediaType a_this)
        {
            switch (a_this)
            {
                case XPCMediaType.Chat: return XPCMediaFlags.ChatConnecting;
                case XPCMediaType.CTI:
                case XPCMediaType.Conference: return XPCMediaFlags.SpeechConnecting;
                case XPCMediaType.Video: return XPCMediaFlags.VideoConnecting;
                case XPCMediaType.DesktopSharing: return XPCMediaFlags.DesktopSharingConnecting;
            }
            return XPCMediaFlags.Empty;
        }

        #region Trace

        /// <summary>
        /// Trace text for a status/state pair, e.g. Item1 Hidden and Item2 Offline give
        /// "(Hidden/Offline)"; a null tuple gives "()".
        /// </summary>
        public static string GetTrace(this Tuple<XPCMediaStatus, XPCMediaState> a_this)
        {
            if (a_this == null) return "()";
            return string.Format("({0}/{1})", a_this.Item1, a_this.Item2);
        }

        #endregion Trace
        #endregion

        #region XPCMediaState

        /// <summary>
        /// States in which a medium counts as in use. Besides connected and held states it includes
        /// transitional ones (Offering, Notified, Connecting, Disconnecting, Prepared); Failed,
        /// Offline, Unknown, Disconnected and Inactive1/2 are absent, so IsActiveState is false for
        /// them.
        /// </summary>
        private static readonly HashSet<XPCMediaState> m_activeStates = new HashSet<XPCMediaState>
        {
            XPCMediaState.Connected,
            XPCMediaState.Connecting,
            XPCMediaState.Offering,
            XPCMediaState.OnHold,
            XPCMediaState.Notified,
            XPCMediaState.Disconnecting,
            XPCMediaState.Prepared,
            XPCMediaState.Active1,
            XPCMediaState.Active2,
            XPCMediaState.Connected1,
            XPCMediaState.Connected2
        };

        /// <summary>
        /// Set lookup; any value not listed, including an undefined enum value, returns false.
        /// </summary>
        public static bool IsActiveState(this XPCMediaState a_state)
        {
            return m_activeStates.Contains(a_state);
        }

        /// <summary>
        /// Subset of the active states in which the medium is really connected; OnHold counts as
        /// connected here.
        /// </summary>
        private static readonly HashSet<XPCMediaState> m_connectedStates = new HashSet<XPCMediaState>
        {
            XPCMediaState.Connected,
            XPCMediaState.OnHold,
            XPCMediaState.Connected1,
            XPCMediaState.Connected2
        };

        public static bool IsConnectedState(this XPCMediaState a_state)
        {
            return m_connectedStates.Contains(a_state);
        }

        /// <summary>
        /// Only Connecting and Notified count as connecting, so Offering is active but neither
        /// connecting nor connected.
        /// </summary>
        private static readonly HashSet<XPCMediaState> m_connectingStates = new HashSet<XPCMediaState>
        {
            XPCMediaState.Connecting,
            XPCMediaState.Notified
        };

        public static bool IsConnectingState(this XPCMediaState a_state)
        {
            return m_connectingStates.Contains(a_state);
        }

        /// <summary>
        /// Sort rank for media states, most urgent first: Offering 0, then connecting, connected
        /// and held states, Failed, Prepared and the Active/Inactive variants, down to Disconnected
        /// 16.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPCMediaState, int> m_mediaOrder = new Dictionary<XPCMediaState, int>
        {
            { XPCMediaState.Offering, 0 },
            { XPCMediaState.Connecting, 1 },
            { XPCMediaState.Notified, 2 },
            { XPCMediaState.Connected, 3 },
            { XPCMediaState.Connected1, 4 },
            { XPCMediaState.Connected2, 5 },
            { XPCMediaState.OnHold, 6 },
            { XPCMediaState.Failed, 7 },
            { XPCMediaState.Prepared, 8 },
            { XPCMediaState.Active1, 9 },
            { XPCMediaState.Active2, 10 },
            { XPCMediaState.Inactive1, 11 },
            { XPCMediaState.Inactive2, 12 },
            { XPCMediaState.Offline, 13 },
            { XPCMediaState.Unknown, 14 },
            { XPCMediaState.Disconnecting, 15 },
            { XPCMediaState.Disconnected, 16 }
        };

        /// <summary>
        /// Ascending sort key from the table above; a state missing from it returns int.MaxValue
        /// and sorts after Disconnected.
        /// </summary>
        public static int GetOrder(this XPCMediaState a_state)
        {
            if (m_mediaOrder.TryGetValue(a_state, out int v)) return v;
            return int.MaxValue;
        }

        /// <summary>
        /// Collapses media states into four conversation states: setup states (Offering,
        /// Connecting, Notified, Prepared) become Progress, the connected states Active,
        /// Disconnected becomes Terminated, and the rest, including OnHold, Failed and Active1/2,
        /// become Inactive.
        /// </summary>
        private static readonly IReadOnlyDictionary<XPCMediaState, XPCState> m_mediaToConversationState = new Dictionary<XPCMediaState, XPCState>
        {
            { XPCMediaState.Offering, XPCState.Progress },
            { XPCMediaState.Connecting, XPCState.Progress },
            { XPCMediaState.Notified, XPCState.Progress },
            { XPCMediaState.Connected, XPCState.Active },
            { XPCMediaState.OnHold, XPCState.Inactive },
            { XPCMediaState.Failed, XPCState.Inactive },
            { XPCMediaState.Prepared, XPCState.Progress },
            { XPCMediaState.Offline, XPCState.Inactive },
            { XPCMediaState.Unknown, XPCState.Inactive },
            { XPCMediaState.Disconnecting, XPCState.Inactive },
            { XPCMediaState.Disconnected, XPCState.Terminated },
            { XPCMediaState.Inactive1, XPCState.Inactive },
            { XPCMediaState.Inactive2, XPCState.Inactive },
            { XPCMediaState.Active1, XPCState.Inactive },
            { XPCMediaState.Active2, XPCState.Inactive },
            { XPCMediaState.Connected1, XPCState.Active },
            { XPCMediaState.Connected2, XPCState.Active }
        };

        /// <summary>
        /// Offline is replaced by the caller's value when one is given, e.g. Offline with
        /// a_convertOffline = Active yields Active; without it Offline maps to Inactive through the
        /// table, and a state missing from the table also yields Inactive.
        /// </summary>
        public static XPCState ConvertToConversationState(this XPCMediaState a_state, XPCState? a_convertOffline = null)
        {
            if (a_state == XPCMediaState.Offline && a_convertOffline.HasValue) return a_convertOffline.Value;
            XPCState s;
            if (m_mediaToConversationState.TryGetValue(a_state, out s)) return s;
            return XPCState.Inactive;
        }

        // Offering/Connecting/Conneced sollen ganz nach oben. Das klappt nur, wenn die sich ständig ändernde MediaState verwendet wird.
        private static readonly IReadOnlyDictionary<XPCState, int> m_conversationStateOrder = new Dictionary<XPCState, int>
        {
            { XPCState.Active, 0 },
            { XPCState.Progress, 1 },
            { XPCState.Inactive, 2 },
            { XPCState.Terminated, 3 }
        };

        /// <summary>
        /// Ascending order puts active conversations first and terminated ones last; a value absent
        /// from the table gets int.MaxValue and sorts after Terminated.
        /// </summary>
        public static int GetOrder(this XPCState a_state)
        {
            if (m_conversationStateOrder.TryGetValue(a_state, out int v)) return v;
            return int.MaxValue;
        }

        /// <summary>
        /// Picks one icon by priority: any active bit beats every presence bit, and within each
        /// group the order is video, speech, desktop sharing, chat. Example: Chat | ChatActive |
        /// Speech returns Chat, because ChatActive is tested before plain Speech. No matching bit
        /// gives Unknown.
        /// </summary>
        public static XPCIcon ConvertToIcon(this XPCMediaFlags a_flags)
        {
            if ((a_flags & XPCMediaFlags.VideoActive) != 0) return XPCIcon.Video;
            if ((a_flags & XPCMediaFlags.SpeechActive) != 0) return XPCIcon.Speech;
            if ((a_flags & XPCMediaFlags.DesktopSharingActive) != 0) return XPCIcon.DesktopSharing;
            if ((a_flags & XPCMediaFlags.ChatActive) != 0) return XPCIcon.Chat;
            if ((a_flags & XPCMediaFlags.Video) != 0) return XPCIcon.Video;
            if ((a_flags & XPCMediaFlags.Speech) != 0) return XPCIcon.Speech;
            if ((a_flags & XPCMediaFlags.DesktopSharing) != 0) return XPCIcon.DesktopSharing;
            if ((a_flags & XPCMediaFlags.Chat) != 0) return XPCIcon.Chat;
            return XPCIcon.Unknown;
        }

        /// <summary>
        /// Either the Call or the Conference bit selects Speech, which wins over Chat when both
        /// kinds are set; with neither, Chat, and otherwise Unknown.
        /// </summary>
        public static XPCIcon ConvertToIcon(this XPCReason a_reason)
        {
            if ((a_reason & (XPCReason.Call | XPCReason.Conference)) != 0) return XPCIcon.Speech;
            if ((a_reason & XPCReason.Chat) != 0) return XPCIcon.Chat;
            return XPCIcon.Unknown;
        }
        #endregion

        #region XPCMedia/XPCMember/Conversation - Contact-Ermittlung

        /// <summary>
        /// Appends the party to the media-party list and its number party to the call-party list.
        /// Either list may be null to skip it, a null party adds nothing, and a party without a
        /// number party still goes into the first list.
        /// </summary>
        public static void AddToList(this XPCMediaParty a_party, List<XPCMediaParty> a_mediaPartys, List<ATTCallParty> a_callPartys)
        {
            if (a_party == null) return;
            if (a_mediaPartys != null) a_mediaPartys.Add(a_party);
            if (a_callPartys != null)
            {
                var attCallParty = a_party.NumberParty;
                if (attCallParty != null) a_callPartys.Add(attCallParty);
            }
        }

        #region XPCMediaParty

        /// <summary>
        /// Adds the party's contact unless it is null or temporary; duplicates collapse in the
        /// HashSet. a_contacts must not be null whenever the party has a usable contact, or Add
        /// throws.
        /// </summary>
        public static void AddContactToList(this XPCMediaParty a_party, HashSet<XPContact> a_contacts)
        {
            if (a_party == null) return;
            var c = a_party.Contact;
            if (c != null && !c.IsTemporary()) a_contacts.Add(c);
        }

        #endregion

        #region XPCMember

        /// <summary>
        /// Collects the member's own contact and those of its connected, called, redirection and
        /// redirecting parties, skipping temporary ones. A null party property is harmless because
        /// AddContactToList returns early on a null receiver, which extension methods allow.
        /// </summary>
        public static void AddContactsToList(this XPCMember a_member, HashSet<XPContact> a_contacts)
        {
            if (a_member == null) return;
            var c = a_member.Contact;
            if (c != null && !c.IsTemporary()) a_contacts.Add(c);
            a_member.ConnectedMediaParty.AddContactToList(a_contacts);
            a_member.CalledMediaParty.AddContactToList(a_contacts);
            a_member.RedirectionMediaParty.AddContactToList(a_contacts);
            a_member.RedirectingMediaParty.AddContactToList(a_contacts);
        }

        #endregion

        #region Conversation

        /// <summary>
        /// Collects the contacts of all members. a_firstMember is added first only when it belongs
        /// to this conversation, and the loop then skips it so it is not visited twice; a null
        /// a_firstMember simply lets every member through the loop.
        /// </summary>
        public static void AddContactsToList(this XPConversation a_conversation, XPCMember a_firstMember, HashSet<XPContact> a_contacts)
        {
            if (a_conversation == null) return;
            // Leider kann es sein, dass es sonst zwei spezielle Contacts gibt (z.B. Enthemen und Konferenzsender zeigen im XPMiniToastView auf unterschiedlich Contacts):
            // - das zuerst 'a_firstMember', also z.B. der Konferenzsender
            // - die Medien einer Konversation
            if (a_firstMember != null && a_firstMember.Conversation == a_conversation) a_firstMember.AddContactsToList(a_contacts);
            foreach (var member in a_conversation.Members)
            {
                if (a_firstMember == null || member != a_firstMember) member.AddContactsToList(a_contacts);
            }
        }
        #endregion Conversation
        #endregion

        #region XPCMedia/XPCMember/Conversation - Media-Ermittlung

        #region XPCMember

        /// <summary>
        /// True when any medium of the member has a type also present in a_other; a null member or
        /// collection gives false. The scan is nested, so cost grows with the product of both
        /// counts.
        /// </summary>
        public static bool HasMediaOfSameType(this XPCMember a_member, IEnumerable<XPCMedia> a_other)
        {
            if (a_member == null || a_other == null) return false;
            foreach (var media in a_member.Media) if (a_other.Any((m) => m.Type == media.Type)) return true;
            return false;
        }

        /// <summary>
        /// True when the member has a medium found for source type T whose source differs from
        /// a_mediaSource and whose state is active; a null member or source gives false.
        /// </summary>
        public static bool HasActiveMediaWithDifferentSource<T>(this XPCMember a_member, T a_mediaSource) where T : class, IExtensibleObject<T>
        {
            if (a_member == null || a_mediaSource == null) return false;
            var media = a_member.FindMedia<T>((object)null);
            return media != null && media.Source != a_mediaSource && media.State.IsActiveState();
        }

        /// <summary>
        /// Tells whether the own user was ever connected to the room behind a conference toast, by
        /// testing the connected bit in the self member's state history rather than the current
        /// state. Non-conference toasts, a missing room or self, and any exception raised while
        /// walking toast, conversation and room all give false.
        /// </summary>
        public static bool HasPreviousConnectionToConferenceRoom(this XPCToast a_toast)
        {
            try
            {
                if (a_toast == null || a_toast.Media.Type != XPCMediaType.Conference) return false;
                var conferenceRoom = a_toast.Conversation.ConferenceRoom;
                if (conferenceRoom == null) return false;
                var self = conferenceRoom.Self;
                if (self == null) return false;
                return (self.StateHistory & enumConferenceMemberStates.CFMS_CONNECTED) != 0;
            }
            catch { }
            return false;
        }

        #endregion

        #region XPCMember / Conversation

        /// <summary>
        /// Flags of a member as they count for the conversation. The own member keeps all its
        /// flags; for others the value is masked to the presence, active, connected,
        /// audio-connected, offering and connecting bits listed, so any other bit, such as
        /// DesktopSharingSharer, is dropped.
        /// </summary>
        public static XPCMediaFlags GetMediaFlagsForConversation(this XPCMember a_member)
        {
            if (a_member == null) return XPCMediaFlags.Empty;
            if (a_member.IsSelf) return a_member.MediaFlags; // für Self irrelevant

            return a_member.MediaFlags & (
                XPCMediaFlags.Speech | // für alle erlauben
                XPCMediaFlags.Chat | // für alle erlauben
                XPCMediaFlags.Video | // für alle erlauben
                XPCMediaFlags.DesktopSharing | // für alle erlauben
                XPCMediaFlags.SpeechActive | // für alle erlauben
                XPCMediaFlags.ChatActive | // für alle erlauben
                XPCMediaFlags.VideoActive | // für alle erlauben
                XPCMediaFlags.DesktopSharingActive | // für alle erlauben
                XPCMediaFlags.SpeechConnected | // für alle erlauben
                XPCMediaFlags.ChatConnected | // für alle erlauben
                XPCMediaFlags.VideoConnected | // für alle erlauben
                XPCMediaFlags.DesktopSharingConnected | // für alle erlauben
                XPCMediaFlags.SpeechAudioConnected | // für alle erlauben
                XPCMediaFlags.SpeechOffering | // für alle erlauben
                XPCMediaFlags.ChatOffering | // für alle erlauben
                XPCMediaFlags.VideoOffering | // für alle erlauben
                XPCMediaFlags.DesktopSharingOffering | // für alle erlauben
                XPCMediaFlags.SpeechConnecting | // für alle erlauben
                XPCMediaFlags.ChatConnecting | // für alle erlauben
                XPCMediaFlags.VideoConnecting | // für alle erlauben
                XPCMediaFlags.DesktopSharingConnecting); // für alle erlauben
        }

        #endregion

        #region XPCMember / Conversation (ShortCut CreateMedia)

        /// <summary>
        /// Pending media type of the session status in the XPC enum; a null status gives Unknown.
        /// </summary>
        public static XPCMediaType PendingMedia(this ATCConversationSessionStatus a_status)
        {
            if (a_status == null) return XPCMediaType.Unknown;
            return a_status.PendingMedia.ToMediaType();
        }

        /// <summary>
        /// Builds presence bits from a session status: the pending media's bit, then Chat,
        /// DesktopSharing or Video for each session id with a value, then Speech for a conference
        /// room guid or a non-empty device address. Example: pending Chat with a video session id
        /// and a device address gives Chat | Video | Speech.
        /// </summary>
        public static XPCMediaFlags GetMediaFlags(this ATCConversationSessionStatus a_status)
        {
            if (a_status == null) return XPCMediaFlags.Empty;
            var flags = a_status.PendingMedia().ToMediaFlag();
            if (a_status.ChatSessionId.HasValue) flags |= XPCMediaFlags.Chat;
            if (a_status.DesktopSharingSessionId.HasValue) flags |= XPCMediaFlags.DesktopSharing;
            if (a_status.VideoSessionId.HasValue) flags |= XPCMediaFlags.Video;
            if (a_status.ConferenceRoomGuid.HasValue || !string.IsNullOrEmpty(a_status.DeviceAddress)) flags |= XPCMediaFlags.Speech;
            return flags;
        }

        /// <summary>
        /// Shared empty result, so a null status does not allocate a list.
        /// </summary>
        private static readonly IReadOnlyList<XPCMediaType> m_emptyMediaTypes = (new List<XPCMediaType>()).AsReadOnly();

        /// <summary>
        /// Every non-null status yields a new list of converted types on each call; only the null
        /// case returns the shared read-only empty list.
        /// </summary>
        public static IReadOnlyList<XPCMediaType> GetMediaTypes(this ATCConversationSessionStatus a_status)
        {
            if (a_status == null) return m_emptyMediaTypes;
            return a_status.CollectMediaTypes().Select((x) => x.ToMediaType()).ToList();
        }

        /// <summary>
        /// Maps each ATC media type onto the XPC type of the same name; any other value becomes
        /// Unknown.
        /// </summary>
        public static XPCMediaType ToMediaType(this ATCMediaType a_mediaType)
        {
            switch (a_mediaType)
            {
                case ATCMediaType.Unknown: return XPCMediaType.Unknown;
                case ATCMediaType.Conversation: return XPCMediaType.Conversation;
                case ATCMediaType.Chat: return XPCMediaType.Chat;
                case ATCMediaType.CTI: return XPCMediaType.CTI;
                case ATCMediaType.Conference: return XPCMediaType.Conference;
                case ATCMediaType.Video: return XPCMediaType.Video;
                case ATCMediaType.DesktopSharing: return XPCMediaType.DesktopSharing;
            }
            return XPCMediaType.Unknown;
        }

        /// <summary>
        /// Inverse of the mapping above for the same seven values; XPC types without an ATC
        /// counterpart, such as Meeting, become Unknown, so going XPC to ATC and back turns Meeting
        /// into Unknown.
        /// </summary>
        public static ATCMediaType ToMediaType(this XPCMediaType a_mediaType)
        {
            switch (a_mediaType)
            {
                case XPCMediaType.Unknown: return ATCMediaType.Unknown;
                case XPCMediaType.Conversation: return ATCMediaType.Conversation;
                case XPCMediaType.Chat: return ATCMediaType.Chat;
                case XPCMediaType.CTI: return ATCMediaType.CTI;
                case XPCMediaType.Conference: return ATCMediaType.Conference;
                case XPCMediaType.Video: return ATCMediaType.Video;
                case XPCMediaType.DesktopSharing: return ATCMediaType.DesktopSharing;
            }
            return ATCMediaType.Unknown;
        }

        #endregion

        #endregion

        #region XPCFlags
        /// <summary>
        /// This test and those below are true when at least one of the named bits is set, whatever
        /// other bits are present.
        /// </summary>
        public static bool IsConference(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Conference) != 0;
        }

        public static bool IsMeeting(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Meeting) != 0;
        }

        public static bool IsMeetingCti(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.MeetingCti) != 0;
        }

        public static bool IsAdHocMeeting(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.AdHocMeeting) != 0;
        }

        public static bool IsClosed(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Closed) != 0;
        }

        public static bool IsScheduled(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Scheduled) != 0;
        }

        /// <summary>
        /// True when Closed, Scheduled or both are set.
        /// </summary>
        public static bool IsClosedOrScheduled(this XPCFlags a_flags)
        {
            return (a_flags & (XPCFlags.Closed | XPCFlags.Scheduled)) != 0;
        }

        /// <summary>
        /// Equals IsClosedOrScheduled() || IsClosing(): the final Closed and Scheduled bits plus
        /// the two closing bits.
        /// </summary>
        public static bool IsClosedOrScheduledOrClosing(this XPCFlags a_flags)
        {
            return (a_flags & (XPCFlags.Closed | XPCFlags.ClosedBySelf | XPCFlags.ClosedByRemove | XPCFlags.Scheduled)) != 0;
        }

        /// <summary>
        /// Closing means closed by the own user or by removal, as distinct from the Closed bit
        /// itself.
        /// </summary>
        public static bool IsClosing(this XPCFlags a_flags)
        {
            return (a_flags & (XPCFlags.ClosedBySelf | XPCFlags.ClosedByRemove)) != 0;
        }

        public static bool IsModeratorActive(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.ModeratorActive) != 0;
        }

        public static bool IsAudioMeeting(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.AudioMeeting) != 0;
        }

        public static bool IsLocked(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Locked) != 0;
        }

        public static bool IsOrganizer(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Organizer) != 0;
        }

        public static bool IsModerator(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.Moderator) != 0;
        }

        public static bool AreMemberRolesDisabled(this XPCFlags a_flags)
        {
            return (a_flags & XPCFlags.MemberRolesDisabled) != 0;
        }

        #endregion XPCFlags

        #region XPCMemberFlags

        public static bool IsOrganizer(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.Organizer) != 0;
        }

        public static bool IsModerator(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.Moderator) != 0;
        }

        /// <summary>
        /// Three-valued: null while MemberRolesActive is clear, so the Member bit is ignored;
        /// otherwise whether Member is set. E.g. Member without MemberRolesActive gives null, and
        /// MemberRolesActive alone gives false.
        /// </summary>
        public static bool? IsMember(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.MemberRolesActive) != 0 ? (a_flags & XPCMemberFlags.Member) != 0 : (bool?)null;
        }

        public static bool IsMeetingCreator(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.MeetingCreator) != 0;
        }

        public static bool IsAudioActivator(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.AudioActivator) != 0;
        }

        public static bool HasAlternativeContacts(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.AlternativeContacts) != 0;
        }

        public static bool HasActiveContactSelection(this XPCMemberFlags a_flags)
        {
            return (a_flags & XPCMemberFlags.ActiveContactSelection) != 0;
        }

        /// <summary>
        /// Carries over only Organizer and Moderator to their conversation-flag equivalents; every
        /// other member bit is dropped, and with neither set the result is Empty.
        /// </summary>
        public static XPCFlags ToConversationFlags(this XPCMemberFlags a_flags)
        {
            var result = XPCFlags.Empty;
            if ((a_flags & XPCMemberFlags.Organizer) != 0) result |= XPCFlags.Organizer;
            if ((a_flags & XPCMemberFlags.Moderator) != 0) result |= XPCFlags.Moderator;
            return result;
        }

        #endregion XPCMemberFlags

        #region XPCMediaFlags
        /// <summary>
        /// True for a participant in an active desktop share who is not the sharer:
        /// DesktopSharingActive alone gives true, adding DesktopSharingSharer gives false.
        /// </summary>
        public static bool IsDesktopSharingViewer(this XPCMediaFlags a_flags)
        {
            return a_flags.HasFlag(XPCMediaFlags.DesktopSharingActive) && !a_flags.HasFlag(XPCMediaFlags.DesktopSharingSharer);
        }
        #endregion XPCMediaFlags

        #region Erweiterungsmethoden für bestehende Datentypen
        /// <summary>
        /// Add-member flag for a medium's type; CTI, Video, Meeting and other types give Empty, as
        /// does a null medium.
        /// </summary>
        internal static XPConversation.AddMemberFlags ToAddMemberFlags(this XPCMedia a_media)
        {
            if (a_media == null) return XPConversation.AddMemberFlags.Empty;
            switch (a_media.Type)
            {
                case XPCMediaType.Chat: return XPConversation.AddMemberFlags.AddMemberMediaChat;
                case XPCMediaType.Conference: return XPConversation.AddMemberFlags.AddMemberMediaConference;
                case XPCMediaType.Conversation: return XPConversation.AddMemberFlags.AddMemberMediaSession;
                case XPCMediaType.DesktopSharing: return XPConversation.AddMemberFlags.AddMemberMediaDesktopSharing;
            }
            return XPConversation.AddMemberFlags.Empty;
        }

        /// <summary>
        /// Returns the conversation's ConferenceMaster property; only a null conversation is
        /// handled here, giving null.
        /// </summary>
        public static XPConversation FindConferenceMaster(this XPConversation a_conversation)
        {
            if (a_conversation == null) return null;
            // alte Variante (die nicht richtig war) rauswerfen
            return a_conversation.ConferenceMaster;
        }

        /// <summary>
        /// True for an outgoing dial (CSC_DIAL or CSA_OUTCALL set) on a softphone device when the
        /// active device's softphone type shares no bit with the locally active softphone types.
        /// Without a softphone connection the local types default to no bits, so the result is then
        /// true once the earlier checks pass.
        /// </summary>
        public static bool IsAssistedSoftphoneDialWithoutLocalToast(this XPCToast a_toast)
        {
            // The null-conditional chain turns a missing toast, medium or call source into a null
            // call, which the next check rejects.
            var call = a_toast?.Media?.GetSource<XPCall>();
            // Voraussetzungen
            if (call == null || (call.Flags & (enumCallStateFlags.CSC_DIAL | enumCallStateFlags.CSA_OUTCALL)) == 0) return false;
            if (call.Device.IsSoftphoneDevice() == false) return false;
            var componentTelephony = a_toast.Conversation.Manager.Root.GetComponent<XPComponentTelephony>();
            if (componentTelephony == null) return false;
            var type = componentTelephony.Client.SoftphoneConnection?.ActiveLocalSoftphoneTypes ?? default(ATTFmcDeviceTypes);
            return (componentTelephony.ActiveDevice.GetSoftphoneType() & type) == 0;
        }

        #endregion // Erweiterungsmethoden für bestehende Datentypen

        #region Conference
        /// <summary>
        /// Returns null, not an empty sequence, when either argument is null. The result is
        /// evaluated lazily, and members without a meeting contact are left out.
        /// </summary>
        /// <summary>
        /// The contact a member is invited to a meeting with: its contact, else a contact for its
        /// uri; none for the own user.
        /// </summary>
        internal static XPContact GetContactForMeeting(this XPCMember a_member, XPhoneClient a_root)
        {
            if (a_member == null || a_member.IsSelf) return null;
            if (a_member.Contact != null) return a_member.Contact;
            return Atlas.ATUri.IsUriValidAndNotEmpty(a_member.Uri) ? XPContact.CreateFromUri(a_root, a_member.Uri) : null;
        }

        internal static IEnumerable<XPContact> GetContactsForMeeting(this XPConversation a_conversation, XPhoneClient a_root)
        {
            if (a_conversation == null || a_root == null) return null;
            return a_conversation.Members.Select((m) => m.GetContactForMeeting(a_root)).Where((c) => c != null);
        }
        #endregion

        #region XPConferenceMeetingExtensions

        /// <summary>
        /// True when the conversation carries speech (a phone call).
        /// </summary>
        public static bool IsSpeechConversation(this XPConversation a_conversation) => (a_conversation.MediaFlags & XPCMediaFlags.Speech) != 0;

        /// <summary>
        /// True for a conference that carries speech.
        /// </summary>
        public static bool IsSpeechConference(this XPConversation a_conversation) => a_conversation.IsConference && a_conversation.IsSpeechConversation();

        /// <summary>
        /// True while the speech of the conversation is connected, so digits can be sent.
        /// </summary>
        public static bool CanDialDigits(this XPConversation a_conversation) => (a_conversation.MediaFlags & XPCMediaFlags.SpeechConnected) != 0;

        /// <summary>
        /// A conversation counts as MeetingV2 when it has a meeting room; a null conversation gives
        /// false.
        /// </summary>
        public static bool IsMeetingV2(this XPConversation a_conversation)
        {
            return a_conversation?.MeetingRoom != null;
        }

        /// <summary>
        /// True only when a meeting room exists, is neither closed nor removed, and the media state
        /// is active. A missing conversation or room makes both fallbacks true, so the result is
        /// false before the media state is read.
        /// </summary>
        public static bool IsMeetingV2OfferingOrActive(this XPConversation a_conversation)
        {
            return (a_conversation?.MeetingRoom?.IsClosed ?? true) == false && (a_conversation?.MeetingRoom?.IsRemoved ?? true) == false && a_conversation.MediaState.IsActiveState();
        }

        // XPChatListView oder XPMiniChatListView?
        public static bool ShowMeetingV2WebView(this XPConversation a_conversation)
        {
            // Web view for an offering or active MeetingV2 when the organizer exception applies or
            // no open toast belongs to this conversation; an empty toast list counts as no open
            // toast.
            return a_conversation.IsMeetingV2OfferingOrActive() && (a_conversation.ShowMeetingV2ConversationInsteadOfToast() || a_conversation.Manager.Toasters.All((t) => t.IsClosed || t.Conversation != a_conversation));
        }

        // XPMeetingToastView?
        public static bool ShowMeetingV2Toast(this XPConversation a_conversation)
        {
            // Toast only while the meeting is still Offering, the organizer exception does not
            // apply and an open toast for this conversation exists. Since the web view needs the
            // exception or no open toast, the two methods are never both true.
            return a_conversation.IsMeetingV2OfferingOrActive() && a_conversation.MediaState == XPCMediaState.Offering && a_conversation.ShowMeetingV2ConversationInsteadOfToast() == false && a_conversation.Manager.Toasters.Any((t) => t.Conversation == a_conversation && t.IsClosed == false);
        }

        // Ausnahme für Organizer -> dann direkt XPChatListView anzeigen
        public static bool ShowMeetingV2ConversationInsteadOfToast(this XPConversation a_conversation)
        {
            // Organizer exception: the own member's role must be organizer and the meeting
            // component must exist with AutoOpenNewMeetingForOrganizer set; a missing room, self
            // or component gives false.
            if (a_conversation?.MeetingRoom?.Self?.Role.IsOrganizer() == true) return a_conversation.Manager.Root.GetComponent<XPComponentMeeting>()?.AutoOpenNewMeetingForOrganizer == true;
            return false;
        }

        #endregion // XPConferenceMeetingExtensions
    }
}
