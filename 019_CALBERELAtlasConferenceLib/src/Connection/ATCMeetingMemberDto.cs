using System;
using System.Linq;
using System.Runtime.Serialization;
using CALBEREL.Atlas.ConferenceLib.Client;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.ConferenceLib.Connection
{
    /// <summary>
    /// Atlas Conferencing Member - Data transfer object
    /// </summary>
    [DataContract]
    public sealed class ATCMeetingMemberDto : IExtensibleDataObject, ICloneable
    {
        /// <summary>
        /// Shared empty baseline so comparing an update against an unset SignalsActive needs no
        /// allocation; an empty update against null therefore counts as no change.
        /// </summary>
        internal static readonly ValueTuple<ATCMeetingMemberSignal, long>[] SignalsActiveEmpty
            = Array.Empty<ValueTuple<ATCMeetingMemberSignal, long>>();

        /// <summary>
        /// Create a member DTO with only the member id, optional properties will be either unset or empty depending on <paramref name="optionalEmpty"/>.
        /// </summary>
        public static ATCMeetingMemberDto FromId(ATGuid? id, bool optionalEmpty = false)
        {
            // A null id becomes ATGuid.Empty, so Update only matches such a DTO against another
            // with an empty id.
            var dto = new ATCMeetingMemberDto { Id = id ?? ATGuid.Empty };
            // With optionalEmpty false the optional fields stay null, meaning "not part of this
            // DTO"; with true they are present but Unset. Access is left null in both cases.
            if (optionalEmpty)
            {
                dto.UserId = ATOptional<ATUri>.Unset;
                dto.DisplayName = ATOptional<string>.Unset;
                dto.Origin = ATOptional<ATCMeetingMemberOrigin>.Unset;
                dto.Caps = ATOptional<ATCMeetingCaps>.Unset;
                dto.Role = ATOptional<ATCMeetingMemberRole>.Unset;
                dto.Flags = ATOptional<ATCMeetingMemberFlags>.Unset;
                dto.ContactInfo = ATOptional<ATCMeetingMemberContactInfo>.Unset;
            }

            return dto;
        }

        /// <summary>
        /// Globally unique member ID
        /// </summary>
        [DataMember]
        public ATGuid Id { get; set; }

        /// <summary>
        /// Mapping to a ATC user ID (any URI scheme).
        /// </summary>
        [DataMember]
        public ATOptional<ATUri>? UserId { get; set; }

        /// <summary>
        /// Display name of the member
        /// </summary>
        [DataMember]
        public ATOptional<string>? DisplayName { get; set; }

        /// <summary>
        /// Entered via web or dialed-in
        /// </summary>
        [DataMember]
        public ATOptional<ATCMeetingMemberOrigin>? Origin { get; set; }

        /// <summary>
        /// Read only
        /// </summary>
        [DataMember]
        public ATOptional<ATCMeetingCaps>? Caps { get; set; }

        /// <summary>
        /// Some views may reflect a different role for influencing the server behaviour.
        /// </summary>
        [DataMember]
        public ATOptional<ATCMeetingMemberRole>? Role { get; set; }

        /// <summary>
        /// Various member status flags, see <see cref="ATCMeetingMemberFlags"/>
        /// </summary>
        [DataMember]
        public ATOptional<ATCMeetingMemberFlags>? Flags { get; set; }

        /// <summary>
        /// Generic contact information
        /// </summary>
        [DataMember]
        public ATOptional<ATCMeetingMemberContactInfo>? ContactInfo { get; set; }

        /// <summary>
        /// Access information, e.g. a personal PIN
        /// </summary>
        [DataMember]
        public ATOptional<ATCMeetingMemberAccess>? Access { get; set; }

        /// <summary>
        /// The media ID of this member for all audio-video streams
        /// </summary>
        [DataMember]
        public ATGuid? MediaIdAudioVideo { get; set; }

        /// <summary>
        /// The media ID and media pins of this member for incoming screen sharing.
        /// Pins might differ from the standard pins, e.g. for custom streaming outputs.
        /// Pins for outgoing screen sharing are configured via the ATC main settings.
        /// </summary>
        [DataMember]
        public ValueTuple<ATUri, string[]>? MediaIdScreenSharing { get; set; }

        /// <summary>
        /// The media ID of this member for the member specific 1:1 chat
        /// </summary>
        [DataMember]
        public ATUri MediaIdChat { get; set; }

        /// <summary>
        /// Accessible time periods for this member
        /// </summary>
        [DataMember]
        public ValueTuple<DateTime?, DateTime?>[] AccessibleTimes { get; set; }

        /// <summary>
        /// Member rendering should be collapsed
        /// </summary>
        [DataMember]
        public bool? IsCollapsed { get; set; }

        /// <summary>
        /// The member attached to this member, e.g. a remote screen-sharing member the user of this member controls
        /// </summary>
        [DataMember]
        public ATGuid? AttachedMemberId { get; set; }

        /// <summary>
        /// The screen sharing state of this member. Note that a copy of this field is also exchanged via its screen sharing out member.
        /// </summary>
        [DataMember]
        public ATCMeetingScreenSharingMemberState? ScreenSharingState { get; set; }

        /// <summary>
        /// Signals active with their TTL (time to live)
        /// </summary>
        [DataMember]
        public ValueTuple<ATCMeetingMemberSignal, long>[] SignalsActive { get; set; }

        /// <summary>
        /// The audio mute state
        /// </summary>
        [DataMember]
        public ValueTuple<bool?, ATCMeetingAudioMuteMemberState>? AudioMuteState { get; set; }

        /// <summary>
        /// Active UI keys
        /// </summary>
        [DataMember]
        public string[] ActiveUIKeys { get; set; }

        /// <summary>
        /// Data of unknown members kept for round-trip serialization
        /// </summary>
        public ExtensionDataObject ExtensionData { get; set; }

        /// <summary>
        /// Create a shallow copy of the member DTO (otherwise inaccessible MemberwiseClone())
        /// </summary>
        public ATCMeetingMemberDto Clone()
        {
            // MemberwiseClone shares arrays and reference members with the source, so mutating
            // SignalsActive or ActiveUIKeys elements affects both copies.
            var member = (ATCMeetingMemberDto)MemberwiseClone();
            // Extension data is dropped so the copy does not carry round-trip data of unknown
            // members.
            member.ExtensionData = null;
            return member;
        }

        /// <summary>
        /// ICloneable
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Update this member with the complementary non null fields of the given <paramref name="update"/>.
        /// Returns the actual changed member data in <paramref name="change"/> if changes were made (return value is also true).
        /// </summary>
        public bool Update(ATCMeetingMemberDto update, out ATCMeetingMemberDto change, bool? roomMember = null, bool updateOptionalUnset = true)
        {
            // change stays null on every false return, including id mismatch and no difference
            // found.
            change = null;
            // Updates for another member are ignored rather than merged, so ids must match
            // exactly.
            if (update == null || Id != update.Id)
                return false;

            // The change DTO is only built when the first field differs; IsValueCreated later
            // tells whether anything changed. It starts from FromId with optional fields null, so
            // only changed fields appear in it.
            var changeF = new Lazy<ATCMeetingMemberDto>(() => FromId(Id));
            
            // optional fields
            if (update.UserId is {} userId && (updateOptionalUnset || userId.IsSet) && !UserId.Equals(userId))
            {
                UserId = update.UserId;
                changeF.Value.UserId = update.UserId;
            }

            if (update.DisplayName is { } displayName && (updateOptionalUnset || displayName.IsSet) && !DisplayName.Equals(displayName))
            {
                DisplayName = update.DisplayName;
                changeF.Value.DisplayName = update.DisplayName;
            }

            if (update.Origin is { } origin && (updateOptionalUnset || origin.IsSet) && origin != Origin)
            {
                Origin = update.Origin;
                changeF.Value.Origin = update.Origin;
            }

            if (update.Caps is { } caps && (updateOptionalUnset || caps.IsSet) && caps != Caps)
            {
                Caps = update.Caps;
                changeF.Value.Caps = update.Caps;
            }

            if (update.Flags is { } flags && (updateOptionalUnset || flags.IsSet) && flags != Flags)
            {
                Flags = update.Flags;
                changeF.Value.Flags = update.Flags;
            }

            if (update.Role is { } role && (updateOptionalUnset || role.IsSet) && role != Role)
            {
                Role = update.Role;
                changeF.Value.Role = update.Role;
            }

            // ContactInfo is compared through Equals on the nullable wrapper instead of the !=
            // operator used for the other optional fields.
            if (update.ContactInfo is { } contactInfo && (updateOptionalUnset || contactInfo.IsSet) && !update.ContactInfo.Equals(ContactInfo))
            {
                ContactInfo = update.ContactInfo;
                changeF.Value.ContactInfo = update.ContactInfo;
            }

            if (update.Access is { } access && (updateOptionalUnset || access.IsSet) && !Access.Equals(access))
            {
                Access = update.Access;
                changeF.Value.Access = update.Access;
            }

            // we do not allow conversion to/from room-/non-room member
            if (roomMember ?? true)
            {
                // Non-optional fields have no Unset state, so they can be changed but never
                // cleared back to null through Update.
                if (update.MediaIdAudioVideo is { } mediaIdAudioVideo && mediaIdAudioVideo != MediaIdAudioVideo)
                {
                    MediaIdAudioVideo = update.MediaIdAudioVideo;
                    changeF.Value.MediaIdAudioVideo = update.MediaIdAudioVideo;
                }

                // Both the screen-sharing URI and its pin array must be non-null, otherwise the
                // whole tuple update is skipped.
                if (update.MediaIdScreenSharing is { Item1: { } mediaIdScreenSharing, Item2: { } mediaIdPins }
                    && !update.MediaIdScreenSharing.EqualTo(MediaIdScreenSharing))
                {
                    MediaIdScreenSharing = update.MediaIdScreenSharing;
                    changeF.Value.MediaIdScreenSharing = update.MediaIdScreenSharing;
                }

                if (update.MediaIdChat != null && !update.MediaIdChat.Equals(MediaIdChat))
                {
                    MediaIdChat = update.MediaIdChat;
                    changeF.Value.MediaIdChat = update.MediaIdChat;
                }

                // Arrays compare by element order; a stored null counts as empty, so an empty
                // update against null is not a change. The update array is stored by reference,
                // not copied.
                if (update.AccessibleTimes != null
                    && !update.AccessibleTimes.SequenceEqual(AccessibleTimes ?? []))
                {
                    AccessibleTimes = update.AccessibleTimes;
                    changeF.Value.AccessibleTimes = update.AccessibleTimes;
                }

                if (update.IsCollapsed is { } isCollapsed && (isCollapsed != IsCollapsed))
                {
                    IsCollapsed = update.IsCollapsed;
                    changeF.Value.IsCollapsed = update.IsCollapsed;
                }

                if (update.AttachedMemberId is { } attachedMemberId && (attachedMemberId != AttachedMemberId))
                {
                    AttachedMemberId = update.AttachedMemberId;
                    changeF.Value.AttachedMemberId = update.AttachedMemberId;
                }

                if (update.ScreenSharingState is { } screenSharingState && (screenSharingState != ScreenSharingState))
                {
                    ScreenSharingState = update.ScreenSharingState;
                    changeF.Value.ScreenSharingState = update.ScreenSharingState;
                }

                if (update.SignalsActive != null
                    && !update.SignalsActive.SequenceEqual(SignalsActive ?? SignalsActiveEmpty))
                {
                    SignalsActive = update.SignalsActive;
                    changeF.Value.SignalsActive = update.SignalsActive;
                }

                // new info since ATC 10.0
                if (update.AudioMuteState != null && !update.AudioMuteState.Equals(AudioMuteState))
                {
                    AudioMuteState = update.AudioMuteState;
                    changeF.Value.AudioMuteState = update.AudioMuteState;
                }

                if (update.ActiveUIKeys != null
                    && !update.ActiveUIKeys.SequenceEqual(ActiveUIKeys ?? Array.Empty<string>()))
                {
                    ActiveUIKeys = update.ActiveUIKeys;
                    changeF.Value.ActiveUIKeys = update.ActiveUIKeys;
                }
            }

            // No field differed, so the caller gets false and a null change.
            if (!changeF.IsValueCreated)
                return false;
                
            change = changeF.Value;
            return true;
        }
    }
}
