/*
 * Holds enums and data types shared by the meeting service contracts: meeting kinds, media, member
 * roles, permission-template kinds, role-scoped permission levels and planned-meeting origins. It
 * also holds dial-in numbers, contacts as members, permission templates, member permission flags
 * and resolved user members. MeetingPlanningService refers to several of these through the
 * MeetingServiceShared prefix. Every enum here puts Unknown, or None for MemberRole, at 0, so a
 * value left at its default reads as that placeholder rather than a real choice.
 */
namespace CALBEREL.ClientSDK.Model
{
    public class MeetingServiceShared
    {
        public enum MeetingType
        {
            Unknown,
            AdHoc,
            Appointment,
            RecurringAppointment,
        }

        public enum MeetingMedia
        {
            Unknown,
            Audio,
            Chat,
            ScreenSharing,
            Video,
        }

        public enum MemberRole
        {
            /// <summary>
            /// None is 0 and the rest count up in order, so Organizer is 1 and InvitedByEmailMember
            /// is 6.
            /// </summary>
            None = 0,
            Organizer,
            Moderator,
            XphoneUser,
            Guest,
            ConferenceOnlyMember,
            InvitedByEmailMember
        }

        public enum MeetingPermissionTemplateType
        {
            Unknown,
            Moderated,
            Unmoderated,
            Custom
        }

        public enum MeetingRolePermission
        {
            Unknown,
            AllMembers,
            OnlyModeratorsAndUp,
            /// <summary>
            /// After Unknown (0) come three levels: AllMembers 1, OnlyModeratorsAndUp 2 and
            /// OnlyXphoneUsersAndUp 3.
            /// </summary>
            OnlyXphoneUsersAndUp,
        }

        public enum PlannedMeetingOrigin
        {
            Unknown,
            Outlook,
            Notes,
            Office365,
        }

        // Shared complex types

        public class ConferenceDialInNumber
        {
            public string Language { get; set; }
            public string NumberToDisplay { get; set; }
            /// <summary>
            /// NumberToDisplay and NumberToDial are separate strings, and Language tags each entry,
            /// so one reply can hold an entry per language.
            /// </summary>
            public string NumberToDial { get; set; }
        }

        public class ContactAsMember
        {
            /// <summary>
            /// ContactData is a single string whose format this type does not constrain.
            /// </summary>
            public string ContactData { get; set; }
            public bool IsModerator { get; set; }
        }

        public class MeetingPermissionTemplate
        {
            /// <summary>
            /// Combines three MeetingRolePermission levels with five bool switches. A template
            /// built without setting them holds Unknown levels and false switches.
            /// </summary>
            public MeetingPermissionTemplateType TemplateType { get; set; }

            public MeetingServiceShared.MeetingRolePermission ShareScreen { get; set; }

            public MeetingServiceShared.MeetingRolePermission AddMember { get; set; }

            public MeetingServiceShared.MeetingRolePermission SendChatMessage { get; set; }

            public bool OnlyModeratorsCanMuteMembers { get; set; }

            public bool MuteMembersOnEntry { get; set; }

            public bool ActivateModeratedMuteOnEntry { get; set; }

            public bool ActivateMeetingOnlyIfModeratorIsPresent { get; set; }

            public bool IsModeratorRoleEnabled { get; set; }
        }

        public class MemberPermissions
        {
            /// <summary>
            /// Roles is an array, so one member may hold several roles at once, and every
            /// Is...Allowed flag defaults to false.
            /// </summary>
            public MemberRole[] Roles { get; set; }

            public bool IsCloseMeetingAllowed { get; set; }

            public bool IsSetTitleAllowed { get; set; }

            public bool IsAddContactAsMemberAllowed { get; set; }

            public bool IsRemoveMemberAllowed { get; set; }

            public bool IsSetMemberAsModeratorAllowed { get; set; }

            public bool IsStartScreenSharingAllowed { get; set; }

            public bool IsSendChatMessageAllowed { get; set; }

            public bool IsAccessFromWaitingRoomAllowed { get; set; }

            public bool IsDisplayingInvitedMembersAllowed { get; set; }

            public bool IsDisplayingToastForNewDialInMembersAllowed { get; set; }
        }

        public class PlannedMeetingResolvedXphoneUserMember
        {
            public string UserGuid { get; set; }

            public string EmailAddress { get; set; }

            public string DisplayName { get; set; }

            public string FirstName { get; set; }

            public string LastName { get; set; }

            public string Title { get; set; }

            public string Company { get; set; }

            public string Department { get; set; }

            /// <summary>
            /// HasPhoto is only a flag, and this type carries no image data.
            /// </summary>
            public bool HasPhoto { get; set; }

            /// <summary>
            /// Uses the same array-of-roles shape as MemberPermissions.Roles, so a resolved member
            /// can also hold several roles.
            /// </summary>
            public MemberRole[] Roles { get; set; }
        }
    }
}
