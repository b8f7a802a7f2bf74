/*
 * Backs the meeting options dialog for a conference appointment: Initialize copies a
 * ConferenceMeetingData into bindable properties, the user edits them, and SaveChangesCommand
 * writes them back into that same data object and passes it to the conference module to update the
 * Outlook appointment. Initialize must run before the dialog is used, because the properties stay
 * empty until then and saving reads m_conferenceMeetingData and the selected template. The
 * m_initialized flag separates loading from user editing. A template switch by the user resets the
 * permission fields to that template, while the initial load applies the saved values instead.
 * ErrorMessage also drives the window height, so showing a message enlarges the dialog.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using static CALBEREL.ClientSDK.Model.MeetingServiceShared;
using CALBEREL.XPhone.Enums;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using AddInOutlookApp.Conference;
using AddinOutlookApp;
using AddinOutlookApp.Conference;

namespace AddInOutlookApp.Conference
{
    internal sealed class MeetingOptionsDialogViewModel : ViewModelBase
    {
        private const string LogPrefix = "MeetingOptionsDialogViewModel";

        private Microsoft.Office.Interop.Outlook.AppointmentItem m_appointmentItem;
        private ConferenceMeetingData m_conferenceMeetingData;

        private ICommand m_saveChangesCommand;
        private ICommand m_cancelChangesCommand;

        private string m_teilnehmerId;
        private string m_meetingId;
        private string m_moderatorPin;

        /// <summary>
        /// The error height is 55 units taller than the normal one, which leaves room for the error
        /// text; the ErrorMessage setter switches between the two.
        /// </summary>
        private readonly double m_windowHeightNormal = 700;
        private readonly double m_windowHeightError = 755;
        private double m_windowHeight = 700;

        private Languages m_language;

        private ObservableCollection<Member> m_members;
        private string m_errorMessage;
        private bool m_meetingIsReadOnly;

        /// <summary>
        /// Language as loaded by Initialize, kept so that saving can report whether the user
        /// changed the language.
        /// </summary>
        private Languages m_oldLanguage;

        /// <summary>
        /// Set only at the end of a successful Initialize; until then SelectedPermissionTemplate
        /// does not push template defaults into the permission fields, so loading can set the saved
        /// values itself.
        /// </summary>
        private bool m_initialized = false;

        /// <summary>
        /// Choices offered for each permission drop-down; adding members leaves out AllMembers, so
        /// that permission can only be limited to moderators or to the XphoneUsers level and up.
        /// </summary>
        public List<MeetingRolePermission> SendChatPermissionTypes { get; private set; }
        public List<MeetingRolePermission> AddMemberPermissionTypes { get; private set; }
        public List<MeetingRolePermission> ScreenSharingPermissionTypes { get; private set; }

        public bool IsModeratedMeeting { get; set; }

        private bool m_audioMuteOnJoin;

        private bool m_moderatedMuteOnEntry;
        private bool m_startMeetingWithModeratorOnly;
        private bool m_canSetMuteModeratorOnly;
        private bool m_canChangePermissionSettings;
        private bool m_canAddModeratorRights;

        private bool m_canUseAudio = true;
        private bool m_canUseChat = true;
        private bool m_canUseScreensharing = true;
        private bool m_canUseVideo = true;

        private ATObservableCollection<MeetingPermissionTemplate> m_availablePermissionTemplates;

        private MeetingRolePermission m_selectedSendChatPermission;
        private MeetingRolePermission m_selectedScreenSharingPermission;
        private MeetingRolePermission m_selectedAddMemberPermission;
        private MeetingPermissionTemplate m_selectedPermissionTemplate;

        /// <summary>
        /// Konstruktor
        /// </summary>
        public MeetingOptionsDialogViewModel()
        {
            SendChatPermissionTypes = new List<MeetingRolePermission>()
            {
                MeetingRolePermission.AllMembers,
                MeetingRolePermission.OnlyModeratorsAndUp,
                MeetingRolePermission.OnlyXphoneUsersAndUp
            };

            AddMemberPermissionTypes = new List<MeetingRolePermission>()
            {
                MeetingRolePermission.OnlyModeratorsAndUp,
                MeetingRolePermission.OnlyXphoneUsersAndUp
            };

            ScreenSharingPermissionTypes = new List<MeetingRolePermission>()
            {
                MeetingRolePermission.AllMembers,
                MeetingRolePermission.OnlyModeratorsAndUp,
                MeetingRolePermission.OnlyXphoneUsersAndUp
            };

            // Template collection created once here; Initialize appends to it rather than
            // replacing it, so the binding keeps the same instance.
            m_availablePermissionTemplates = new ATObservableCollection<MeetingPermissionTemplate>(true);
        }

        /// <summary>
        /// Loads the meeting into the dialog. Null meeting data is caught by the outer catch and
        /// only logged; missing XphoneSettings shows an error and stops before m_initialized is
        /// set. Loading follows a fixed order: the initial template is chosen first, and then the
        /// saved settings overwrite the template's defaults.
        /// </summary>
        public void Initialize(ConferenceMeetingData a_conferenceMeetingData, Microsoft.Office.Interop.Outlook.AppointmentItem a_appointmentItem)
        {
            // Clearing the message also resets WindowHeight to the normal height.
            ErrorMessage = "";

            try
            {
                m_conferenceMeetingData = a_conferenceMeetingData ?? throw new ArgumentNullException(nameof(a_conferenceMeetingData));
                m_appointmentItem = a_appointmentItem;

                if (m_conferenceMeetingData.XphoneSettings == null)
                {
                    ErrorMessage = "Meeting settings could not be loaded.";
                    return;
                }

                if (a_conferenceMeetingData.AvailablePermissionTemplates != null)
                {
                    foreach (var template in a_conferenceMeetingData.AvailablePermissionTemplates)
                        m_availablePermissionTemplates.Add(template);
                }
                // Notifies explicitly because the collection instance was filled in place, not
                // reassigned.
                RaisePropertyChanged(() => AvailablePermissionTemplates);

                MeetingID = a_conferenceMeetingData.MeetingId;
                ModeratorPin = a_conferenceMeetingData.ModeratorGlobalAudioPin;

                // Media switches come from the meeting's allowed media list, independent of the
                // permission template.
                CanUseAudio = a_conferenceMeetingData.XphoneSettings.AllowedMedia.Contains(MeetingMedia.Audio);
                CanUseChat = a_conferenceMeetingData.XphoneSettings.AllowedMedia.Contains(MeetingMedia.Chat);
                CanUseScreensharing = a_conferenceMeetingData.XphoneSettings.AllowedMedia.Contains(MeetingMedia.ScreenSharing);
                CanUseVideo = a_conferenceMeetingData.XphoneSettings.AllowedMedia.Contains(MeetingMedia.Video);

                MeetingIsReadOnly = a_conferenceMeetingData.IsReadOnly;

                // Falls back to the saved template when no available template has the saved
                // template type. The saved values below are still applied.
                SelectedPermissionTemplate = AvailablePermissionTemplates.FirstOrDefault(p => p.TemplateType == a_conferenceMeetingData.XphoneSettings.PermissionTemplate.TemplateType)
                    ?? a_conferenceMeetingData.XphoneSettings.PermissionTemplate;

                // Called explicitly because m_initialized is still false, so the
                // SelectedPermissionTemplate setter above did not apply the template; this also
                // sets the CanChangePermissionSettings and CanAddModeratorRights flags.
                SetPermissionTemplateSettings();

                // Overwrites the template's defaults from SetPermissionTemplateSettings with the
                // values saved for this meeting, which may differ when the template was
                // customized.
                CanSetMuteModeratorOnly = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.OnlyModeratorsCanMuteMembers;
                ModeratedMuteOnEntry = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.ActivateModeratedMuteOnEntry;
                StartMeetingWithModeratorOnly = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.ActivateMeetingOnlyIfModeratorIsPresent;

                SelectedSendChatPermission = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.SendChatMessage;
                SelectedScreenSharingPermission = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.ShareScreen;
                SelectedAddMemberPermission = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.AddMember;

                AudioMuteOnJoin = a_conferenceMeetingData.XphoneSettings.PermissionTemplate.MuteMembersOnEntry;

                m_members = new ObservableCollection<Member>();
                foreach (var member in a_conferenceMeetingData.MembersResolved ?? Array.Empty<PlannedMeetingResolvedXphoneUserMember>())
                {
                    try
                    {
                        // Maps a resolved member to a dialog row. The Moderator role makes the
                        // moderator flag fixed, and the Organizer role marks the row as a
                        // moderator without fixing it.
                        var memberResolved = new Member();

                        memberResolved.MemberEmail = member.EmailAddress;
                        memberResolved.IsModerator = false;
                        memberResolved.IsModeratorReadOnly = member.Roles.Contains(MemberRole.Moderator);
                        memberResolved.IsOrganizer = member.Roles.Contains(MemberRole.Organizer);

                        memberResolved.MemberName = member.DisplayName;

                        if (member.Roles.Contains(MemberRole.Moderator))
                        {
                            memberResolved.IsModerator = true;
                            memberResolved.IsModeratorReadOnly = true;
                        }

                        if (member.Roles.Contains(MemberRole.Organizer))
                        {
                            memberResolved.IsOrganizer = true;
                            memberResolved.IsModerator = true;
                            // Appends the localized organizer label to the display name.
                            memberResolved.MemberName += " (" + AddinOutlookApp.Conference.ResX.Organisator + ")";

                            if (!string.IsNullOrEmpty(a_conferenceMeetingData.OrganizerPersonalAudioPin))
                            {
                                // The organizer's personal audio PIN is shown as the participant
                                // ID; it is left unchanged when the PIN is empty or when no
                                // organizer is found.
                                TeilnehmerID = a_conferenceMeetingData.OrganizerPersonalAudioPin;
                            }
                        }

                        m_members.Add(memberResolved);
                    }
                    catch (Exception e)
                    {
                        // A member that fails to map is logged and left out, and the loop
                        // continues with the next one.
                        AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Initialize - member{e}");
                    }

                }
                // Sorting on the boolean in descending order puts organizers first (true before
                // false). OrderByDescending is stable, so the rest keep their original order.
                Members = new ObservableCollection<Member>(Members.OrderByDescending(i => i.IsOrganizer));

                // Both short and region forms are accepted. For example "de-DE" gives German,
                // while null or any code not listed falls back to English.
                var sLang = a_conferenceMeetingData.XphoneSettings?.Language;

                switch (sLang)
                {
                    case "en":
                    case "en-US":
                        Language = Languages.English;
                        break;
                    case "de":
                    case "de-DE":
                        Language = Languages.German;
                        break;
                    case "fr":
                    case "fr-FR":
                        Language = Languages.French;
                        break;
                    case "it":
                    case "it-IT":
                        Language = Languages.Italian;
                        break;
                    default:
                        Language = Languages.English;
                        break;
                }

                m_oldLanguage = Language;

                // Set before the read-only message, so later template changes by the user apply
                // template defaults.
                m_initialized = true;

                if (MeetingIsReadOnly)
                {
                    // A read-only meeting still loads fully; only the message is shown.
                    ErrorMessage = ResX.MeetingAlreadyStarted;
                }

            }
            catch (Exception e)
            {
                // Any failure while loading is logged, and the dialog stays partly filled.
                AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Initialize {e}");
            }
        }

        /// <summary>
        /// Returns early until Initialize has completed.
        /// </summary>
        private void CheckIfSettingsAreCustomized()
        {
            if (!m_initialized)
                return;
        }

        /// <summary>
        /// Copies every permission field and the two capability flags from the selected template.
        /// It does nothing when no template is selected. Only templates of type Custom let the user
        /// edit the permission settings.
        /// </summary>
        private void SetPermissionTemplateSettings()
        {
            if (SelectedPermissionTemplate != null)
            {
                CanChangePermissionSettings = SelectedPermissionTemplate.TemplateType == MeetingPermissionTemplateType.Custom;
                CanAddModeratorRights = SelectedPermissionTemplate.IsModeratorRoleEnabled;

                CanSetMuteModeratorOnly = SelectedPermissionTemplate.OnlyModeratorsCanMuteMembers;
                ModeratedMuteOnEntry = SelectedPermissionTemplate.ActivateModeratedMuteOnEntry;
                StartMeetingWithModeratorOnly = SelectedPermissionTemplate.ActivateMeetingOnlyIfModeratorIsPresent;

                SelectedSendChatPermission = SelectedPermissionTemplate.SendChatMessage;
                SelectedScreenSharingPermission = SelectedPermissionTemplate.ShareScreen;
                SelectedAddMemberPermission = SelectedPermissionTemplate.AddMember;

                AudioMuteOnJoin = SelectedPermissionTemplate.MuteMembersOnEntry;
            }
        }

        /// <summary>
        /// Runs the save on a thread pool thread so the dialog does not block. The window comes in
        /// as the command parameter.
        /// </summary>
        private void SaveChanges(Window window)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (await SaveChangesInternal(window))
                    {
                        // Closing is marshalled to the UI thread because the window belongs to it.
                        DispatcherHelper.CheckBeginInvokeOnUI(window.Close);
                    }
                    else
                    {
                        // A false result from the save shows the fixed error message, and the
                        // dialog stays open.
                        ErrorMessage = "Beim Speichern ist ein Fehler aufgetreten";
                    }
                }
                catch (Exception e)
                {
                    AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.SaveChanges {e}");
                }
            });
        }

        /// <summary>
        /// Writes the dialog state into m_conferenceMeetingData and the selected template, then
        /// asks the conference module to update the appointment. The result is true on success; any
        /// exception gives false and an error message.
        /// </summary>
        private async Task<bool> SaveChangesInternal(Window window)
        {
            try
            {
                ErrorMessage = "";

                CultureInfo culture;

                // Maps the chosen language to a neutral culture, whose two-letter name is stored.
                // For example German gives "de", and an unknown value gives "en".
                switch (Language)
                {
                    case Languages.English:
                        culture = new CultureInfo("en");
                        break;
                    case Languages.German:
                        culture = new CultureInfo("de");
                        break;
                    case Languages.French:
                        culture = new CultureInfo("fr");
                        break;
                    case Languages.Italian:
                        culture = new CultureInfo("it");
                        break;
                    default:
                        culture = new CultureInfo("en");
                        break;
                }

                m_conferenceMeetingData.Language = culture.TwoLetterISOLanguageName;
                m_conferenceMeetingData.XphoneSettings.Language = culture.TwoLetterISOLanguageName;

                // The dialog values are written into the selected template object itself, and that
                // object becomes the meeting's permission template.
                m_selectedPermissionTemplate.ActivateMeetingOnlyIfModeratorIsPresent = StartMeetingWithModeratorOnly;
                m_selectedPermissionTemplate.OnlyModeratorsCanMuteMembers = CanSetMuteModeratorOnly;
                m_selectedPermissionTemplate.ActivateModeratedMuteOnEntry = ModeratedMuteOnEntry;

                m_selectedPermissionTemplate.SendChatMessage = SelectedSendChatPermission;
                m_selectedPermissionTemplate.ShareScreen = SelectedScreenSharingPermission;
                m_selectedPermissionTemplate.AddMember = SelectedAddMemberPermission;

                m_selectedPermissionTemplate.MuteMembersOnEntry = AudioMuteOnJoin;
                m_conferenceMeetingData.XphoneSettings.PermissionTemplate = SelectedPermissionTemplate;

                // Moderators to store are the checked non-organizer members. For example, an
                // organizer A, a checked member B and an unchecked member C give [B].
                m_conferenceMeetingData.ModeratorEmailAddresses = Members.Where(x => x.IsModerator == true && x.IsOrganizer == false).Select(e => e.MemberEmail).ToList();

                // With no explicit moderator, the first member's address is used; after the sort
                // in Initialize that is the organizer, if there is one.
                if (m_conferenceMeetingData.ModeratorEmailAddresses?.Count == 0)
                {
                    m_conferenceMeetingData.ModeratorEmailAddresses.Add(Members.FirstOrDefault()?.MemberEmail);
                }

                // Only an existing empty list gets the first moderator address added; a null list
                // is left as it is.
                if (m_conferenceMeetingData.EmailAddresses?.Count == 0)
                {
                    m_conferenceMeetingData.EmailAddresses.Add(m_conferenceMeetingData?.ModeratorEmailAddresses?.FirstOrDefault());
                }

                // A null title is replaced with an empty string before it is passed on.
                if (m_conferenceMeetingData != null && m_conferenceMeetingData.FormSettings.Title == null)
                {
                    m_conferenceMeetingData.FormSettings.Title = string.Empty;
                }

                // The last argument tells the module whether the language differs from the one
                // loaded in Initialize.
                return await AddinOutlookApp.AddinModule.CurrentInstance.ConferenceModule.UpdateConferenceAppointment(m_appointmentItem, m_conferenceMeetingData, !m_oldLanguage.Equals(Language));
            }
            catch (Exception e)
            {
                // Failures are logged and reported to the caller as false, so SaveChanges shows
                // the same message.
                ErrorMessage = "Beim Speichern ist ein Fehler aufgetreten";
                AddinOutlookApp.AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.SaveChangesInternal {e}");

                return false;
            }
        }

        /// <summary>
        /// Closes without writing anything, so edits made in the dialog are discarded.
        /// </summary>
        private void CancelChanges(Window window)
        {
            window.Close();
        }

        /// <summary>
        /// Bound window height; it is normally set through ErrorMessage rather than directly.
        /// </summary>
        public double WindowHeight
        {
            get => m_windowHeight;
            set
            {
                m_windowHeight = value;
                RaisePropertyChanged(() => WindowHeight);
            }
        }

        public bool AudioMuteOnJoin
        {
            get => m_audioMuteOnJoin;
            set
            {
                m_audioMuteOnJoin = value;
                RaisePropertyChanged(() => AudioMuteOnJoin);
            }
        }

        /// <summary>
        /// Templates offered in the template selector; they are filled once by Initialize.
        /// </summary>
        public ATObservableCollection<MeetingPermissionTemplate> AvailablePermissionTemplates
        {
            get => m_availablePermissionTemplates;
            set
            {
                m_availablePermissionTemplates = value;
                RaisePropertyChanged(() => AvailablePermissionTemplates);
            }
        }

        public bool ModeratedMuteOnEntry
        {
            get => m_moderatedMuteOnEntry;
            set
            {
                m_moderatedMuteOnEntry = value;
                RaisePropertyChanged(() => ModeratedMuteOnEntry);
            }
        }

        public bool StartMeetingWithModeratorOnly
        {
            get => m_startMeetingWithModeratorOnly;
            set
            {
                m_startMeetingWithModeratorOnly = value;
                RaisePropertyChanged(() => StartMeetingWithModeratorOnly);
            }
        }

        public bool CanSetMuteModeratorOnly
        {
            get => m_canSetMuteModeratorOnly;
            set
            {
                m_canSetMuteModeratorOnly = value;
                RaisePropertyChanged(() => CanSetMuteModeratorOnly);
            }
        }

        /// <summary>
        /// True only for a Custom template; it is set by SetPermissionTemplateSettings.
        /// </summary>
        public bool CanChangePermissionSettings
        {
            get => m_canChangePermissionSettings;
            set
            {
                m_canChangePermissionSettings = value;
                RaisePropertyChanged(() => CanChangePermissionSettings);
            }
        }

        /// <summary>
        /// Mirrors the selected template's IsModeratorRoleEnabled.
        /// </summary>
        public bool CanAddModeratorRights
        {
            get => m_canAddModeratorRights;
            set
            {
                m_canAddModeratorRights = value;
                RaisePropertyChanged(() => CanAddModeratorRights);
            }
        }

        public bool CanUseAudio
        {
            get => m_canUseAudio;
            set
            {
                m_canUseAudio = value;
                RaisePropertyChanged(() => CanUseAudio);
            }
        }

        public bool CanUseChat
        {
            get => m_canUseChat;
            set
            {
                m_canUseChat = value;
                RaisePropertyChanged(() => CanUseChat);
            }
        }

        public bool CanUseScreensharing
        {
            get => m_canUseScreensharing;
            set
            {
                m_canUseScreensharing = value;
                RaisePropertyChanged(() => CanUseScreensharing);
            }
        }

        public bool CanUseVideo
        {
            get => m_canUseVideo;
            set
            {
                m_canUseVideo = value;
                RaisePropertyChanged(() => CanUseVideo);
            }
        }

        /// <summary>
        /// Applies the new template's settings only after initialization, when both the old and the
        /// new template are non-null and their TemplateType differs. Selecting another template of
        /// the same type keeps the user's current values. The field is assigned before the settings
        /// are applied, because SetPermissionTemplateSettings reads SelectedPermissionTemplate.
        /// </summary>
        public MeetingPermissionTemplate SelectedPermissionTemplate
        {
            get => m_selectedPermissionTemplate;
            set
            {
                bool raiseSettings = false;

                if (m_initialized && m_selectedPermissionTemplate != null && value != null && m_selectedPermissionTemplate.TemplateType != value.TemplateType)
                {
                    raiseSettings = true;
                }

                m_selectedPermissionTemplate = value;

                if (raiseSettings)
                    SetPermissionTemplateSettings();
                RaisePropertyChanged(() => SelectedPermissionTemplate);

            }
        }


        public MeetingRolePermission SelectedAddMemberPermission
        {
            get => m_selectedAddMemberPermission;
            set
            {
                m_selectedAddMemberPermission = value;
                RaisePropertyChanged(() => SelectedAddMemberPermission);
            }
        }

        public MeetingRolePermission SelectedSendChatPermission
        {
            get => m_selectedSendChatPermission;
            set
            {
                m_selectedSendChatPermission = value;
                RaisePropertyChanged(() => SelectedSendChatPermission);
            }
        }

        public MeetingRolePermission SelectedScreenSharingPermission
        {
            get => m_selectedScreenSharingPermission;
            set
            {
                m_selectedScreenSharingPermission = value;
                RaisePropertyChanged(() => SelectedScreenSharingPermission);
            }
        }

        /// <summary>
        /// Private setter: only Initialize sets this, from the meeting data.
        /// </summary>
        public bool MeetingIsReadOnly
        {
            get => m_meetingIsReadOnly;
            private set
            {
                m_meetingIsReadOnly = value;
                RaisePropertyChanged(() => MeetingIsReadOnly);
            }
        }

        /// <summary>
        /// Rebuilt by Initialize, and then replaced with the sorted copy so bindings are notified.
        /// </summary>
        public ObservableCollection<Member> Members
        {
            get => m_members;
            private set
            {
                m_members = value;
                RaisePropertyChanged(() => Members);
            }
        }

        public Languages Language
        {
            get => m_language;
            set
            {
                m_language = value;
                RaisePropertyChanged(() => Language);
            }
        }

        public string MeetingID
        {
            get => m_meetingId;
            private set { m_meetingId = value; RaisePropertyChanged(() => MeetingID); }
        }

        /// <summary>
        /// Holds the organizer's personal audio PIN, set while members are loaded.
        /// </summary>
        public string TeilnehmerID
        {
            get => m_teilnehmerId;
            private set { m_teilnehmerId = value; RaisePropertyChanged(() => TeilnehmerID); }
        }

        public string ModeratorPin
        {
            get => m_moderatorPin;
            private set { m_moderatorPin = value; RaisePropertyChanged(() => ModeratorPin); }
        }

        /// <summary>
        /// Any non-empty message switches the window to the error height, and null or empty
        /// switches it back to the normal height.
        /// </summary>
        public string ErrorMessage
        {
            get => m_errorMessage;
            set
            {
                m_errorMessage = value;

                if (string.IsNullOrEmpty(m_errorMessage))
                {
                    WindowHeight = m_windowHeightNormal;
                }
                else
                {
                    WindowHeight = m_windowHeightError;
                }
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Created lazily on first access and reused after that; the bound Window is passed to
        /// SaveChanges.
        /// </summary>
        public ICommand SaveChangesCommand => m_saveChangesCommand ?? (m_saveChangesCommand = new RelayCommand<Window>(SaveChanges));

        public ICommand CancelChangesCommand => m_cancelChangesCommand ?? (m_cancelChangesCommand = new RelayCommand<Window>(CancelChanges));
    }
}
