/*
 * Declares the request and reply contracts for creating, reading, updating and removing planned
 * meetings and single recurring-appointment items, and for fetching options-dialog settings. Each
 * operation has its own result enum. Every one of them uses Succeeded 0, Failed 1 and NotAllowed
 * 101, and all but the create enum add MeetingNotFound 200. Requests reuse the two nested settings
 * types at the end, while dial-in numbers, origins and permission templates come from
 * MeetingServiceShared. No type has behaviour: every member is an auto-property that defaults to
 * null, zero or false.
 */
namespace CALBEREL.ClientSDK.Model
{
    public class MeetingPlanningService
    {
        public enum CreatePlannedMeetingResult
        {
            Succeeded,
            Failed,
            /// <summary>
            /// Unlike every other result enum in this class, this one has no MeetingNotFound
            /// member.
            /// </summary>
            NotAllowed = 101,
        }

        public enum RemovePlannedMeetingResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            /// <summary>
            /// The values are 0, 1, 101 and 200, and the same four recur in each enum below. Each
            /// enum is still its own type, so comparing across them needs a cast to int.
            /// </summary>
            MeetingNotFound = 200
        }

        public enum GetXphoneOptionsDialogSettingsResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        public enum UpdatePlannedMeetingResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        public enum UpdatePlannedMeetingWithXphoneSettingsResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        public enum GetPlannedMeetingResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        public enum UpdateRecurringAppointmentItemResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        public enum UpdateRecurringAppointmentItemWithXphoneSettingsResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        public enum RemoveRecurringAppointmentItemResult
        {
            Succeeded,
            Failed,
            NotAllowed = 101,
            MeetingNotFound = 200
        }

        /// <summary>
        /// Has no properties, so every create request is identical. The reply's MeetingGuid has the
        /// same name and type as the key field of the remove, get and update requests.
        /// </summary>
        public class CreatePlannedMeetingRequest
        {
        }
        
        public class CreatePlannedMeetingReply
        {
            public CreatePlannedMeetingResult Result { get; set; }

            public string MeetingGuid { get; set; }

            public string MeetingId { get; set; }

            public string MeetingUrl { get; set; }

            public string Language { get; set; }

            public int NumberMinutesBeforeStartTime { get; set; }

            /// <summary>
            /// An unset array is null rather than empty, so code reading it must handle both.
            /// </summary>
            public MeetingServiceShared.ConferenceDialInNumber[] DialInNumbers { get; set; }
        }

        public class RemovePlannedMeetingRequest
        {
            public string MeetingGuid { get; set; }
        }

        public class RemovePlannedMeetingReply
        {
            public RemovePlannedMeetingResult Result { get; set; }
        }

        public class GetXphoneOptionsDialogSettingsRequest
        {
            public string MeetingGuid { get; set; }

            public string[] MemberEmailAddresses { get; set; }

            /// <summary>
            /// Carried as a raw long rather than a DateTime, and it shares its name with fields in
            /// GetPlannedMeetingRequest and RemoveRecurringAppointmentItemRequest. A default of 0
            /// cannot be told apart from an explicit zero.
            /// </summary>
            public long OriginalStartTimeOfRecurringAppointmentItem { get; set; }
        }

        public class GetXphoneOptionsDialogSettingsReply
        {
            public GetXphoneOptionsDialogSettingsResult Result { get; set; }

            public string MeetingId { get; set; }

            public string OrganizerPersonalAudioPin { get; set; }

            public string ModeratorGlobalAudioPin { get; set; }

            public PlannedMeetingXphoneSettings XphoneSettings { get; set; }

            /// <summary>
            /// These are the templates offered, while the one applied sits separately in
            /// XphoneSettings.PermissionTemplate, which has the same type.
            /// </summary>
            public MeetingServiceShared.MeetingPermissionTemplate[] AvailablePermissionTemplates { get; set; }

            public MeetingServiceShared.PlannedMeetingResolvedXphoneUserMember[] ResolvedXphoneUserMembers { get; set; }
        }

        public class UpdatePlannedMeetingRequest
        {
            public string MeetingGuid { get; set; }

            public MeetingServiceShared.PlannedMeetingOrigin Origin { get; set; }

            public PlannedMeetingFormSettings FormSettings { get; set; }

            public string[] MemberEmailAddresses { get; set; }

            /// <summary>
            /// bool defaults to false, so a request built without setting Activate sends false.
            /// </summary>
            public bool Activate { get; set; }
        }

        public class UpdatePlannedMeetingReply
        {
            public UpdatePlannedMeetingResult Result { get; set; }
        }

        /// <summary>
        /// Repeats all five fields of UpdatePlannedMeetingRequest and adds ModeratorEmailAddresses
        /// and XphoneSettings. The two are not related by inheritance, so a field change must be
        /// made in both by hand.
        /// </summary>
        public class UpdatePlannedMeetingWithXphoneSettingsRequest
        {
            public string MeetingGuid { get; set; }

            public MeetingServiceShared.PlannedMeetingOrigin Origin { get; set; }

            public PlannedMeetingFormSettings FormSettings { get; set; }

            public string[] MemberEmailAddresses { get; set; }

            public bool Activate { get; set; }

            public string[] ModeratorEmailAddresses { get; set; }

            public PlannedMeetingXphoneSettings XphoneSettings { get; set; }
        }

        public class UpdatePlannedMeetingWithXphoneSettingsReply
        {
            public UpdatePlannedMeetingWithXphoneSettingsResult Result { get; set; }
        }

        public class GetPlannedMeetingRequest
        {
            public string MeetingGuid { get; set; }

            public MeetingServiceShared.PlannedMeetingOrigin Origin { get; set; }

            /// <summary>
            /// Together with MeetingGuid, this long selects one occurrence; left at 0 it is sent as
            /// zero.
            /// </summary>
            public long OriginalStartTimeOfRecurringAppointmentItem { get; set; }
        }

        public class GetPlannedMeetingReply
        {
            public GetPlannedMeetingResult Result { get; set; }

            /// <summary>
            /// IsReadOnly and IsActivated both read false when the reply does not set them.
            /// </summary>
            public bool IsReadOnly { get; set; }

            public bool IsActivated { get; set; }

            public string OrganizerUserGuid { get; set; }

            public string MeetingId { get; set; }

            public string MeetingUrl { get; set; }

            public string Language { get; set; }

            public int NumberMinutesBeforeStartTime { get; set; }

            public MeetingServiceShared.ConferenceDialInNumber[] DialInNumbers { get; set; }
        }

        /// <summary>
        /// Has the same fields as UpdatePlannedMeetingRequest, but is a separate type with its own
        /// result enum. Changes to one are not reflected in the other.
        /// </summary>
        public class UpdateRecurringAppointmentItemRequest
        {
            public string MeetingGuid { get; set; }

            public MeetingServiceShared.PlannedMeetingOrigin Origin { get; set; }

            public PlannedMeetingFormSettings FormSettings { get; set; }

            public string[] MemberEmailAddresses { get; set; }

            public bool Activate { get; set; }
        }

        public class UpdateRecurringAppointmentItemReply
        {
            public UpdateRecurringAppointmentItemResult Result { get; set; }
        }

        /// <summary>
        /// Has the same seven fields as UpdatePlannedMeetingWithXphoneSettingsRequest, again as an
        /// unrelated type.
        /// </summary>
        public class UpdateRecurringAppointmentItemWithXphoneSettingsRequest
        {
            public string MeetingGuid { get; set; }

            public MeetingServiceShared.PlannedMeetingOrigin Origin { get; set; }

            public PlannedMeetingFormSettings FormSettings { get; set; }

            public string[] MemberEmailAddresses { get; set; }

            public bool Activate { get; set; }

            public string[] ModeratorEmailAddresses { get; set; }

            public PlannedMeetingXphoneSettings XphoneSettings { get; set; }
        }

        public class UpdateRecurringAppointmentItemWithXphoneSettingsReply
        {
            public UpdateRecurringAppointmentItemWithXphoneSettingsResult Result { get; set; }
        }

        public class RemoveRecurringAppointmentItemRequest
        {
            public string MeetingGuid { get; set; }

            /// <summary>
            /// Identifies one occurrence by MeetingGuid plus this original start time, without the
            /// Origin that GetPlannedMeetingRequest also carries.
            /// </summary>
            public long OriginalStartTimeOfRecurringAppointmentItem { get; set; }
        }

        public class RemoveRecurringAppointmentItemReply
        {
            public RemoveRecurringAppointmentItemResult Result { get; set; }
        }


        // Shared complex types

        public class PlannedMeetingFormSettings
        {
            public string Title { get; set; }

            /// <summary>
            /// The three times are plain longs with no ordering check here, so the model does not
            /// reject a PlannedEndTime earlier than PlannedStartTime.
            /// </summary>
            public long OriginalStartTime { get; set; }

            public bool IsRecurring { get; set; }

            public long PlannedStartTime { get; set; }

            public long PlannedEndTime { get; set; }
        }

        public class PlannedMeetingXphoneSettings
        {
            public string Language { get; set; }

            /// <summary>
            /// MeetingMedia.Unknown is 0, so a default-valued element of this array reads as
            /// Unknown.
            /// </summary>
            public MeetingServiceShared.MeetingMedia[] AllowedMedia { get; set; }

            public MeetingServiceShared.MeetingPermissionTemplate PermissionTemplate { get; set; }
        }
    }
}
