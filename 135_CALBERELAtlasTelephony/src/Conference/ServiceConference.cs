using System.Collections.Generic;
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony.Conference;

namespace CALBEREL.Atlas.Telephony.Conference
{
    /// <summary>
    /// Extension methods for <see cref="ATTConferenceRoom"/>.
    /// </summary>
    public static class ATTConferenceExtensionMethods
    {
        /// <summary>
        /// Active is included with AudioConference, so a room counts as having audio once it is
        /// active, including while the audio conference is still being set up.
        /// </summary>
        static readonly HashSet<enumConferenceRoomStates> m_audioConferenceStates = new HashSet<enumConferenceRoomStates>
        {
            enumConferenceRoomStates.CFRS_ACTIVE,
            enumConferenceRoomStates.CFRS_IDLE
        };

        /// <summary>
        /// Returns whether there is an audio conference in <paramref name="a_room"/>.
        /// </summary>
        /// <remarks>
        /// Always returns <c>false</c> if <paramref name="a_room"/> is <c>null</c>.
        /// This method also considers audio conferences that are about to be established!
        /// </remarks>
        public static bool HasAudioConference(this ATTConferenceRoom a_room)
        {
            if (a_room == null)
                return false;

            return m_audioConferenceStates.Contains(a_room.State);
        }

        /// <summary>
        /// Returns <c>true</c> if the specified <see cref="ATTConferenceRoom"/>
        /// is in or about to change to the state <see cref="enumConferenceRoomStates.CFRS_CLOSED"/>.
        /// </summary>
        public static bool IsClosing(this ATTConferenceRoom a_room)
        {
            if (a_room == null)
                return false;

            // Covers both a room that is already closed and one in the Closing state, so callers
            // can stop using it before the close completes.
            return a_room.IsClosed || (a_room.State == enumConferenceRoomStates.CFRS_CLOSING);
        }

        /// <summary>
        /// Validates a moderator action. <see cref="enumConferenceMuteActions.CFMT_ACTION_NONE"/>
        /// is treated according to the value of <paramref name="a_validateNone"/>.
        /// </summary>
        internal static bool ValidateModeratorAction(this enumConferenceMuteActions? a_action, bool a_validateNone = true)
        {
            // A missing action is always valid, regardless of a_validateNone, so optional
            // parameters pass through unchanged.
            if (a_action == null)
                return true;
            return ValidateModeratorAction(a_action.Value, a_validateNone);
        }

        /// <summary>
        /// Validates a moderator action. <see cref="enumConferenceMuteActions.CFMT_ACTION_NONE"/>
        /// is treated according to the value of <paramref name="a_validateNone"/>.
        /// </summary>
        internal static bool ValidateModeratorAction(this enumConferenceMuteActions a_action, bool a_validateNone = true)
        {
            // None is not tested against the mask; the caller decides through a_validateNone
            // whether "no action" counts as valid.
            if (a_action == enumConferenceMuteActions.CFMT_ACTION_NONE)
                return a_validateNone;
            // Exactly one bit must be set
            if (!Services.IsOnlyOneBitSet((int) a_action))
                return false;
            // Checked after the single-bit test, so a value with two moderator bits set is
            // rejected even though it overlaps the mask.
            return ((int) a_action & (int) (enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE | enumConferenceMuteActions.CFMT_ACTION_MODERATOR_MUTE_LOCK | enumConferenceMuteActions.CFMT_ACTION_MODERATOR_UNLOCK)) != 0;
        }

        /// <summary>
        /// Validates a member action. <see cref="enumConferenceMuteActions.CFMT_ACTION_NONE"/>
        /// is treated according to the value of <paramref name="a_validateNone"/>.
        /// </summary>
        internal static bool ValidateMemberAction(this enumConferenceMuteActions? a_action, bool a_validateNone = true)
        {
            // A missing action is always valid, regardless of a_validateNone, so optional
            // parameters pass through unchanged.
            if (a_action == null)
                return true;
            return ValidateMemberAction(a_action.Value, a_validateNone);
        }

        /// <summary>
        /// Validates a member action. <see cref="enumConferenceMuteActions.CFMT_ACTION_NONE"/>
        /// is treated according to the value of <paramref name="a_validateNone"/>.
        /// </summary>
        internal static bool ValidateMemberAction(this enumConferenceMuteActions a_action, bool a_validateNone = true)
        {
            if (a_action == enumConferenceMuteActions.CFMT_ACTION_NONE)
                return a_validateNone;
            // Exactly one bit must be set
            if (!Services.IsOnlyOneBitSet((int) a_action))
                return false;
            // Checked after the single-bit test, so a value with two member bits set is rejected
            // even though it overlaps the mask.
            return ((int) a_action & (int) (enumConferenceMuteActions.CFMT_ACTION_MEMBER_MUTE | enumConferenceMuteActions.CFMT_ACTION_MEMBER_UNMUTE | enumConferenceMuteActions.CFMT_ACTION_MEMBER_UNMUTE_LOCKED)) != 0;
        }
    }

    public class ATTConferenceMemberEventArgs: EventArgs
    {
        /// <summary>
        /// The optional old identity values stay null when the user identity did not change, so
        /// null means "unchanged" and not "no previous value".
        /// </summary>
        internal ATTConferenceMemberEventArgs(ATTConferenceMember a_member, enumConferenceMemberStates a_newState, enumConferenceMemberStates a_oldState, enumConferenceMemberStateFlags a_newFlags, enumConferenceMemberStateFlags a_oldFlags, bool?a_oldIsXPhoneUserGuid = null, ATGuid? a_oldUserId = null, ATUri a_oldUserXmpp = null)
        {
            Member = a_member;
            NewState = a_newState;
            OldState = a_oldState;
            NewStateFlags = a_newFlags;
            OldStateFlags = a_oldFlags;
            // Each bit that differs between the old and new flags is set, so a flag that was
            // cleared also shows up here; for example old 0b0110 and new 0b0011 give 0b0101.
            ChangedStateFlags = NewStateFlags ^ OldStateFlags;
            OldIsXPhoneUserGuid = a_oldIsXPhoneUserGuid;
            OldUserId = a_oldUserId;
            OldUserXmpp = a_oldUserXmpp;
        }

        /// <summary>
        /// C# equivalent to XCS_CONFERENCE_MEMBER_STATE
        /// </summary>
        public ATTConferenceMember Member { get; private set; }

        public enumConferenceMemberStates NewState { get; private set; }

        public enumConferenceMemberStates OldState { get; private set; }

        public enumConferenceMemberStateFlags NewStateFlags { get; private set; }

        public enumConferenceMemberStateFlags OldStateFlags { get; private set; }

        public enumConferenceMemberStateFlags ChangedStateFlags { get; private set; }

        /// <summary>
        /// The previous value of <see cref="ATTConferenceMember.IsXPhoneMember"/>.
        /// </summary>
        public bool? OldIsXPhoneUserGuid { get; private set; }

        /// <summary>
        /// The previous value of <see cref="ATTConferenceMember.UserId"/>.
        /// </summary>
        public ATGuid? OldUserId { get; private set; }

        /// <summary>
        /// The previous value of <see cref="ATTConferenceMember.UserXmpp"/>.
        /// </summary>
        public ATUri OldUserXmpp { get; private set; }

        public override string ToString()
        {
            // Member is placed last in the output even though it is argument {0}.
            return string.Format("ATTConferenceMemberEventArgs: state={1}->{2}, flags={3}->{4}, {0}", Member, OldState, NewState, OldStateFlags, NewStateFlags);
        }
    }
}
