using static CALBEREL.ClientSDK.Model.MeetingPlanningService;
using static CALBEREL.ClientSDK.Model.MeetingServiceShared;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;

namespace AddInOutlookApp.Conference
{
    /// <summary>
    /// Holds one meeting's conference data; lists and arrays start as null except
    /// ModeratorEmailAddresses, so callers must check them before use.
    /// </summary>
    public class ConferenceMeetingData
    {
        #region -> Public Constructor <-
        public ConferenceMeetingData()
        {
            MeetingGuid                   = string.Empty;
            MeetingId                     = string.Empty;
            MeetingUrl                    = string.Empty;
            IsReadOnly                    = false;
            EntryId                       = string.Empty;
            OwnerGuid                     = string.Empty;
            Language                      = string.Empty;
            NumberMinutesBeforeStartTime  = 0;
            DialInNumbers                 = null;
            EmailAddresses                = null;
            FormSettings                  = null;
            XphoneSettings                = null;
            MembersResolved               = null;
            OrganizerPersonalAudioPin     = string.Empty;
            ModeratorGlobalAudioPin       = string.Empty;
            AvailablePermissionTemplates  = null;
            // The only collection created up front, so moderators can be added without a null
            // check.
            ModeratorEmailAddresses       = new List<string>();
            IsException                   = false;
        }
        #endregion
        #region -> Fields <-
        /// <summary>
        /// Volatile lets the getter read without the lock while writes are serialised by
        /// m_activateLock.
        /// </summary>
        private volatile bool m_isActivated;
        private readonly object m_activateLock = new object();
        #endregion
        #region -> Public Properties <-

        /// <summary>
        /// The MeetingGuid
        /// </summary>
        public string MeetingGuid { get; set; }

        /// <summary>
        /// A human readable unique MeetingId.
        /// </summary>
        public string MeetingId { get; set; }

        /// <summary>
        /// Has value true if all attendees are collected from server. Used in MeetingFormExtension.Form_Open() 
        /// to avoid this data be collected from server every time the meeting form is open and boost performance over ContactData_Ready event to be executed.
        /// </summary>
        public bool IsActivated
        {
            get => m_isActivated;
            // One-way latch: once true it stays true, and later assignments, including false, are
            // ignored.
            set
            {
                lock (m_activateLock)
                {
                    if (m_isActivated)
                        return;

                    m_isActivated = value;
                }
            }
        }

        /// <summary>
        /// Current appointment/conference EntryId.
        /// </summary>
        public string EntryId { get; set; }

        /// <summary>
        /// If conference is editable or just readonly. Using only IsReadOnly property to avoid strong coupling.
        /// </summary>
        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Has value true if the current appointment/conference is a recurring conference with one or multiple exceptions. False if is recurring but without any exception, otherwise false.
        /// </summary>
        public bool IsException { get; set; }

        /// <summary>
        /// The MeetingUrl
        /// </summary>
        public string MeetingUrl { get; set; }

        /// <summary>
        /// The OwnerGuid
        /// </summary>
        public string OwnerGuid { get; set; }

        /// <summary>
        /// The language
        /// </summary>
        public string Language { get; set; }

        /// <summary>
        /// The NumberMinutesBeforeStartTime
        /// </summary>
        public int NumberMinutesBeforeStartTime { get; set; }

        /// <summary>
        /// List of DialIn Numbers
        /// </summary>
		public ConferenceDialInNumber[] DialInNumbers { get; set; }

        /// <summary>
        /// The Settings
        /// </summary>
        public PlannedMeetingFormSettings FormSettings { get; set; }

        /// <summary>
        /// The XphoneSettings
        /// </summary>
        public PlannedMeetingXphoneSettings XphoneSettings { get; set; }

        /// <summary>
        /// List of EmailAddresses
        /// </summary>
        public List<string> EmailAddresses { get; set; }

        /// <summary>
        /// List of ModeratorEmailAddresses
        /// </summary>
        public List<string> ModeratorEmailAddresses { get; set; }

        /// <summary>
        /// Resolved xphone users from PlannedMeetingFormSettings.MembersSerialized
        /// </summary>
        public PlannedMeetingResolvedXphoneUserMember[] MembersResolved { get; set; }

        /// <summary>
        /// The OrganizerPersonalAudioPin
        /// </summary>
        public string OrganizerPersonalAudioPin { get; set; }

        /// <summary>
        /// The ModeratorGlobalAudioPin
        /// </summary>
        public string ModeratorGlobalAudioPin { get; set; }

        /// <summary>
        /// The AvailablePermissionTemplates
        /// </summary>
        public MeetingPermissionTemplate[] AvailablePermissionTemplates { get; set; }
        #endregion
    }
}
