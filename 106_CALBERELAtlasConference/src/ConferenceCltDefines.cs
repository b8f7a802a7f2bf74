

namespace CALBEREL.Atlas.Conference
{
    /// <summary>
    /// defines for the conference client library
    /// </summary>
    public class ConferenceCltDefines
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ConferenceCltDefines()
        {
        }

        #region inner classes
        /// <summary>
        /// class hosting module info constants
        /// </summary>
        public class ModuleInfo
        {
            /// <summary>
            /// the module public name
            /// name is also used to construct the resource string name
            /// </summary>
            public const string ModuleId = "Conference";
            
            /// <summary>
            /// The private constructor keeps this constants holder from being created.
            /// </summary>
            private ModuleInfo() { }
        }

        /// <summary>
        /// class hosting logging constants
        /// </summary>
        public class Logging
        {
            #region category constants

            /// <summary>
            /// general conference related logging statements
            /// </summary>
            public const string LogCategoryCommon = "General";

            /// <summary>
            /// conversation related logging statements
            /// </summary>
            public const string LogCategoryConversation = "Conversation";

            /// <summary>
            /// web meeting related logging statements
            /// </summary>
            public const string LogCategoryWebMeeting = "WebMeeting";
            

            /// <summary>
            /// view manager related statements.
            /// </summary>
            public const string LogCategoryViewManager = "ViewManager";

            /// <summary>
            /// calendar sync related statements.
            /// </summary>
            public const string LogCategoryCalendarSync = "CalendarSync";

            /// <summary>
            /// conference server web service statements.
            /// </summary>
            public const string LogCategoryMeetingServer = "MeetingServer";

            #endregion

            /// <summary>
            /// The private constructor keeps this constants holder from being created; the category
            /// names are plain strings shared by log callers and must stay stable.
            /// </summary>
            private Logging() { }
        }

        /// <summary>
        /// class hosting resource constants
        /// </summary>
        public class ResourceInfo
        {
            /// <summary>
            /// the system id of the Conference module
            /// Used by the diagnostic class for 'ResourceCheck'.
            /// </summary>
            public const string SystemResourceIdentifierConference = "ConferenceCltExport";

            /// <summary>
            /// the system satellite assembly base name of the Conference module
            /// Used by the diagnostic class for 'ResourceCheck'.
            /// </summary>
            public const string SystemSatelliteAssemblyBaseNameConference = SystemResourceIdentifierConference;

            /// <summary>
            /// the system resource base name for the Conference module
            /// </summary>
            public const string SystemResourceBaseNameConference = "CALBEREL.Atlas.Conference." + SystemSatelliteAssemblyBaseNameConference;

            /// <summary>
            /// The private constructor keeps this constants holder from being created.
            /// SystemResourceBaseNameConference joins the namespace and the satellite assembly base
            /// name, giving "CALBEREL.Atlas.Conference.ConferenceCltExport". That matches the base
            /// name the generated resource class passes to ResourceManager, so renaming either one
            /// breaks resource lookup.
            /// </summary>
            private ResourceInfo() { }
        }
        #endregion

        /// <summary>
        /// Defines related to web meetings.
        /// </summary>
        public static class WebMeeting
        {
            /// <summary>
            /// The welcome mail template resource key name.
            /// </summary>
            public const string WelcomeMailTemplate = "WebMeetingWelcomeText";

            /// <summary>
            /// The goodbye mail template resource key name.
            /// </summary>
            public const string GoodbyeMailTemplate = "WebMeetingGoodbyeText";
            
            /// <summary>
            /// The RDP session password.
            /// </summary>
            public const string RdpSessionPassword = "<RDP_SESSION_PASSWORD>";

            /// <summary>
            /// The RDP proxy attendee.
            /// </summary>
            public static ATGuid RdpProxyAttendee = new ATGuid("E48C311E-48F0-4579-81E3-333554A2A38A");
        }

        /// <summary>
        /// Defines for MailTemplate filenames
        /// </summary>
        public static class MailTemplates
        {
            #region filenames
            /// <summary>
            /// Filename of the conference info email template for the owner.
            /// </summary>
            public const string FilenameOwner = "ConferenceInfoOwnerMailConfig";

            /// <summary>
            /// Filename of the web meeting conference info email template for the owner.
            /// </summary>
            public const string FilenameOwnerWebMeeting = "WebMeetingConferenceInfoOwnerMailConfig";

            /// <summary>
            /// Filename of the ad-hoc conference info email template for the owner.
            /// </summary>
            public const string FilenameOwnerAdHoc = "ConferenceInfoAdHocOwnerMailConfig";

            /// <summary>
            /// Filename of the ad-hoc web meeting conference info email template for the owner.
            /// </summary>
            public const string FilenameOwnerAdHocWebMeeting = "WebMeetingConferenceInfoAdHocOwnerMailConfig";

            /// <summary>
            /// Filename of the ad-hoc conference info email template for the participant.
            /// </summary>
            public const string FilenameMemberAdHoc = "ConferenceInfoAdHocParticipantMailConfig";

            /// <summary>
            /// Filename of the ad-hoc conference info email template for the web meeting participant.
            /// </summary>
            public const string FilenameMemberAdHocWebMeeting = "WebMeetingConferenceInfoAdHocParticipantMailConfig";

            /// <summary>
            /// Filename of the ad-hoc conference info email template for the web meeting participant without audio.
            /// </summary>
            public const string FilenameMemberAdHocWebMeetingWithoutAudio = "WebMeetingConferenceInfoAdHocParticipantWithoutAudioMailConfig";

            /// <summary>
            /// Filename of the conference info email template for participants.
            /// </summary>
            public const string FilenameMember = "ConferenceInfoParticipantMailConfig";
            
            /// <summary>
            /// Filename of the web meeting conference info email template for participants.
            /// </summary>
            public const string FilenameMemberWebMeeting = "WebMeetingConferenceInfoParticipantMailConfig";
            #endregion
        }
    }
}
