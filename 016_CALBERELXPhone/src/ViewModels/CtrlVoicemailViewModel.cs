/*
 * Loads the voicemail settings from the configuration component into bindable properties and
 * writes the user's edits back to the server. Initialize fills every property once, and only then
 * sets m_isInitialized, so the values it loads do not count as edits. After that, each
 * user-editable setter sets m_isDirty. A bool message on the Configuration token from the
 * MvvmLight Messenger triggers SaveConfiguration. It commits only when the message is true and
 * something changed, then answers with this instance on the same token. The command handlers open
 * modal dialogs, push PIN or password resets, and rebuild the announcement list after the greeting
 * editor closes.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace CALBEREL.XPhone.ViewModels
{
	internal sealed class CtrlVoicemailViewModel : ViewModelBase
	{
		/// <summary>
		/// Set by user-editable setters once m_isInitialized is true, checked by SaveConfiguration
		/// before committing, and cleared after a save attempt that reaches the commit block.
		/// </summary>
		private bool m_isDirty;
		/// <summary>
		/// Becomes true only at the end of a successful Initialize, so a failed load leaves it
		/// false and a later Initialize call runs again; until then no setter marks the view model
		/// dirty.
		/// </summary>
		private bool m_isInitialized;
		/// <summary>
		/// The numeric values match the Ids of the combo box items built in the constructor, and
		/// SaveConfiguration compares against the literals 1 (Off) and 2 (Always).
		/// </summary>
		private enum Notification
		{
			Off = 1,
			Always,
			OnlyWithMessage
		}

		/// <summary>
		/// Server voicemail section captured by Initialize; the RemoteAccessCallingNumberSource
		/// setter reads its stored number when the source is Other.
		/// </summary>
		private Atlas.ClientConfig.CCServerSectionVoicemail m_voicemail;
		/// <summary>
		/// Obtained in Initialize and fetched again after the greeting editor closes; ResetPin and
		/// ResetPostOfficePassword throw into their catch blocks while it is null.
		/// </summary>
		private XPVoicemailConfiguration m_voicemailConfig;
		private ICommand m_openPinManagementCommand;
		private ICommand m_openPostOfficeManagementCommand;
		private ICommand m_openPlaybackGreetingCommand;
		private ICommand m_openGreetingEditorCommand;
		private ICommand m_openOwnNameRecorderCommand;

		#region Constractur
		/// <summary>
		/// In design mode the constructor returns before building the items or registering, so
		/// m_notifications stays null there.
		/// </summary>
		public CtrlVoicemailViewModel()
		{
			if (IsInDesignModeStatic)
				return;

			// Ids 1, 2 and 3 must stay in step with the Notification enum, because the selected Id
			// is stored in SelectedEmailNotificationId and SelectedSMSNotificationId and mapped
			// back to server flags when saving.
			m_notifications = new List<VoicemailNotificationComboBoxItem>
			{
				new VoicemailNotificationComboBoxItem
				{
					Id = 1,
					Name = Resource.ConfigurationVoicemail_NotificationOff
				},
				new VoicemailNotificationComboBoxItem
				{
					Id = 2,
					Name = Resource.ConfigurationVoicemail_NotificationAlways
				},
                new VoicemailNotificationComboBoxItem
                {
                    Id = 3,
					Name = Resource.ConfigurationVoicemail_NotificationOnlyWithMessage
				}
            };

			// Every bool sent on the Configuration token reaches SaveConfiguration until Cleanup
			// unregisters this instance.
			Messenger.Default.Register<bool>(this, (MessengerToken.Configuration), SaveConfiguration);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Properties with an internal setter hold server-driven permissions or state and never
		/// mark the view model dirty; the public setters below are the user-editable ones that do.
		/// </summary>
		public bool IsSmsFeatureAvailable
        {
			get { return m_isSmsFeatureAvailable; }
			internal set 
			{
				if (m_isSmsFeatureAvailable == value)
					return;

				m_isSmsFeatureAvailable = value;
				RaisePropertyChanged(() => IsSmsFeatureAvailable);
			}
        }

		public bool IsFeatureEnabled
		{
			get { return m_isFeatureEnabled; }
			internal set
			{
				if (m_isFeatureEnabled == value)
					return;

				m_isFeatureEnabled = value;
				RaisePropertyChanged(() => IsFeatureEnabled);
			}
		}

		public bool AllowRemoteAccessModification
		{
			get { return m_allowRemoteAccessModification; }
			internal set
			{
				if (m_allowRemoteAccessModification == value)
					return;

				m_allowRemoteAccessModification = value;
				RaisePropertyChanged(() => AllowRemoteAccessModification);
			}
		}

		public bool AllowRemoteAccess
		{
			get { return m_allowRemoteAccess; }
			internal set
			{
				if (m_allowRemoteAccess == value)
					return;

				m_allowRemoteAccess = value;
				RaisePropertyChanged(() => AllowRemoteAccess);
			}
		}

		public string VoiceMailCallingNumber
		{
			get { return m_voiceMailCallingNumber; }
			internal set
			{
				if (m_voiceMailCallingNumber == value)
					return;

				m_voiceMailCallingNumber = value;
				RaisePropertyChanged(() => VoiceMailCallingNumber);
			}
		}

		public string VoiceMailPort
		{
			get { return m_voiceMailPort; }
			internal set
			{
				if (m_voiceMailPort == value)
					return;

				m_voiceMailPort = value;
				RaisePropertyChanged(() => VoiceMailPort);
			}
		}

		public bool IsRemoteAccessActive
		{
			get { return m_isRemoteAccessActive; }
			set
			{
				if (m_isRemoteAccessActive == value)
					return;

				m_isRemoteAccessActive = value;
				RaisePropertyChanged(() => IsRemoteAccessActive);

				// Changes made while Initialize is still loading are not counted as edits.
				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public bool IsPinEnforceUser
		{
			get { return m_isPinEnforceUser; }
			set
			{
				if (m_isPinEnforceUser == value)
					return;

				m_isPinEnforceUser = value;
				RaisePropertyChanged(() => IsPinEnforceUser);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}
		/// <summary>
		/// This setter also marks the view model dirty, although SaveConfiguration writes only
		/// IsPinEnforceUser and not this enabled state.
		/// </summary>
		public bool IsPinEnforceUserEnabled
		{
			get { return m_isPinEnforceUserEnabled; }
			set
			{
				if (m_isPinEnforceUserEnabled == value)
					return;

				m_isPinEnforceUserEnabled = value;
				RaisePropertyChanged(() => IsPinEnforceUserEnabled);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public string RemoteAccessCallingNumber
		{
			get { return m_remoteAccessCallingNumber; }
			set
			{
				if (m_remoteAccessCallingNumber == value)
					return;

				m_remoteAccessCallingNumber = value;
				RaisePropertyChanged(() => RemoteAccessCallingNumber);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		/// <summary>
		/// After the source changes, the setter refills RemoteAccessCallingNumber. For Other it
		/// uses the number stored on the server, and otherwise it uses the master data mobile
		/// number when master data exists. Assigning the number can itself mark the view model
		/// dirty.
		/// </summary>
		public Atlas.User.ATUserUmsCallingNumberSource RemoteAccessCallingNumberSource
		{
			get { return m_remoteAccessCallingNumberSource; }
			set
			{
				if (m_remoteAccessCallingNumberSource == value)
					return;

				m_remoteAccessCallingNumberSource = value;
				RaisePropertyChanged(() => RemoteAccessCallingNumberSource);
				if (m_isInitialized)
					m_isDirty = true;

				if (m_remoteAccessCallingNumberSource == Atlas.User.ATUserUmsCallingNumberSource.Other)
				{
					RemoteAccessCallingNumber = m_voicemail.RemoteAccessCallingNumber;
				}
				else
				{
					// If the configuration component or its master data is missing, the current
					// number is left unchanged.
					Atlas.ClientConfig.CCServerSectionMasterData masterData = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>()?.MasterData;

					if (masterData != null)
						RemoteAccessCallingNumber = masterData.MobileTelephoneNumber;
				}
			}
		}

		public bool AllowSmsNotification
		{
			get { return m_allowSmsNotification; }
			internal set
			{
				if (m_allowSmsNotification == value)
					return;

				m_allowSmsNotification = value;
				RaisePropertyChanged(() => AllowSmsNotification);
			}
		}

		public bool IsSmsNotification
		{
			get { return m_isSmsNotification; }
			set
			{
				if (m_isSmsNotification == value)
					return;

				m_isSmsNotification = value;
				RaisePropertyChanged(() => IsSmsNotification);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public bool AllowSmsNotificationIfNoMessage
		{
			get { return m_allowSmsNotificationIfNoMessage; }
			set
			{
				if (m_allowSmsNotificationIfNoMessage == value)
					return;

				m_allowSmsNotificationIfNoMessage = value;
				RaisePropertyChanged(() => AllowSmsNotificationIfNoMessage);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public bool AllowMailNotification
		{
			get { return m_allowMailNotification; }
			internal set
			{
				if (m_allowMailNotification == value)
					return;

				m_allowMailNotification = value;
				RaisePropertyChanged(() => AllowMailNotification);
			}
		}

		public bool AllowMailNotificationUserEdit
		{
			get { return m_allowMailNotificationUserEdit; }
			internal set
			{
				if (m_allowMailNotificationUserEdit == value)
					return;

				m_allowMailNotificationUserEdit = value;
				RaisePropertyChanged(() => AllowMailNotificationUserEdit);
			}
		}
		public bool IsMailNotification
		{
			get { return m_isMailNotification; }
			set
			{
				if (m_isMailNotification == value)
					return;

				m_isMailNotification = value;
				RaisePropertyChanged(() => IsMailNotification);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public bool IsImapAccessible
		{
			get { return m_isImapAccessible; }
			internal set
			{
				if (m_isImapAccessible == value)
					return;

				m_isImapAccessible = value;
				RaisePropertyChanged(() => IsImapAccessible);
			}
		}

		public bool AllowMailNotificationIfNoMessage
		{
			get { return m_allowMailNotificationIfNoMessage; }
			set
			{
				if (m_allowMailNotificationIfNoMessage == value)
					return;

				m_allowMailNotificationIfNoMessage = value;
				RaisePropertyChanged(() => AllowMailNotificationIfNoMessage);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public string MailForwardingAddress
		{
			get { return m_mailForwardingAddress; }
			set
			{
				if (m_mailForwardingAddress == value)
					return;

				m_mailForwardingAddress = value;
				RaisePropertyChanged(() => MailForwardingAddress);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public int PinMinLength
		{
			get { return m_pinMinLength; }
			internal set
			{
				if (m_pinMinLength == value)
					return;

				m_pinMinLength = value;
				RaisePropertyChanged(() => PinMinLength);
			}
		}

		public bool IsPinDefined
		{
			get { return m_isPinDefined; }
			internal set
			{
				if (m_isPinDefined == value)
					return;

				m_isPinDefined = value;
				RaisePropertyChanged(() => IsPinDefined);
			}
		}

		public bool IsPasswordDefined
		{
			get { return m_isPasswordDefined; }
			internal set
			{
				if (m_isPasswordDefined == value)
					return;

				m_isPasswordDefined = value;
				RaisePropertyChanged(() => IsPasswordDefined);
			}
		}

		public string PostOffice
		{
			get { return m_postOffice; }
			internal set
			{
				if (m_postOffice == value)
					return;

				m_postOffice = value;
				RaisePropertyChanged(() => PostOffice);
			}
		}

		public bool AllowUserToActivateRouting
		{
			get { return m_allowUserToActivateRouting; }
			internal set
			{
				if (m_allowUserToActivateRouting == value)
					return;

				m_allowUserToActivateRouting = value;
				RaisePropertyChanged(() => AllowUserToActivateRouting);
			}
		}

		public bool IsRoutingActive
		{
			get { return m_isRoutingActive; }
			set
			{
				if (m_isRoutingActive == value)
					return;

				m_isRoutingActive = value;
				RaisePropertyChanged(() => IsRoutingActive);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public Atlas.Model.ATReadOnlyObservableCollectionVM<Atlas.UMS.UMSVoicemailAnnouncement> Announcements
		{
			get { return m_announcements; }
			private set
			{
				if (m_announcements == value)
					return;

				m_announcements = value;
				RaisePropertyChanged(() => Announcements);
			}
		}

		public Atlas.UMS.UMSVoicemailAnnouncement ActiveAnnouncement
		{
			get { return m_activeAnnouncement; }
			set
			{
				if (m_activeAnnouncement == value)
					return;

				m_activeAnnouncement = value;
				RaisePropertyChanged(() => ActiveAnnouncement);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		/// <summary>
		/// Loaded from the user settings in Initialize and never marks the view model dirty.
		/// </summary>
		public bool IsNameRecorded
		{
			get { return m_isNameRecorded; }
			set
			{
				if (m_isNameRecorded == value)
					return;

				m_isNameRecorded = value;
				RaisePropertyChanged(() => IsNameRecorded);
			}
		}

		private readonly IList<VoicemailNotificationComboBoxItem> m_notifications;
		/// <summary>
		/// Each get returns a new read-only copy of the list; in design mode the field is null, so
		/// the result is null too.
		/// </summary>
		public IReadOnlyCollection<VoicemailNotificationComboBoxItem> NotificationItems => m_notifications?.ToList().AsReadOnly();
		
		/// <summary>
		/// Holds one of the Ids 1 to 3; SaveConfiguration turns it into the MailNotification and
		/// MailNotificationIfNoMessage flags.
		/// </summary>
		public int SelectedEmailNotificationId
		{
			get { return m_selectedEmailNotificationId; }
			set
			{
				if (m_selectedEmailNotificationId == value)
					return;

				m_selectedEmailNotificationId = value;
				RaisePropertyChanged(() => SelectedEmailNotificationId);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

		public int SelectedSMSNotificationId
		{
			get { return m_selectedSmsNotificationId; }
			set
			{
				if (m_selectedSmsNotificationId == value)
					return;

				m_selectedSmsNotificationId = value;
				RaisePropertyChanged(() => SelectedSMSNotificationId);

				if (m_isInitialized)
					m_isDirty = true;
			}
		}

        #endregion

        #region Commands
        /// <summary>
        /// Each command is created on first access and cached in its field; the command parameter
        /// is the window that becomes the owner of the dialog.
        /// </summary>
        public ICommand OpenPinManagementCommand => m_openPinManagementCommand ?? (m_openPinManagementCommand = new RelayCommand<Window>(OpenPinManagement));
        public ICommand OpenPostOfficeManagementCommand => m_openPostOfficeManagementCommand ?? (m_openPostOfficeManagementCommand = new RelayCommand<Window>(OpenPostOfficeManagement));
        public ICommand OpenPlaybackGreetingCommand => m_openPlaybackGreetingCommand ?? (m_openPlaybackGreetingCommand = new RelayCommand<Window>(OpenPlaybackGreeting));
        public ICommand OpenGreetingEditorCommand => m_openGreetingEditorCommand ?? (m_openGreetingEditorCommand = new RelayCommand<Window>(OpenGreetingEditor));
        public ICommand OpenOwnNameRecorderCommand => m_openOwnNameRecorderCommand ?? (m_openOwnNameRecorderCommand = new RelayCommand<Window>(OpenOwnNameRecorder));
        #endregion

        #region Methodes
        /// <summary>
        /// The parameter of this command is the open PinManagement dialog itself, from which the
        /// new PIN is read.
        /// </summary>
        ICommand m_resetPinCommand;
		public ICommand ResetPinCommand => m_resetPinCommand ?? (m_resetPinCommand = new RelayCommand<PinManagement>(ResetPin));

        /// <summary>
        /// The parameter of this command is the open PostOfficeManagement dialog, from which the
        /// new password is read.
        /// </summary>
        ICommand m_resetPostOfficePasswordCommand;
		public ICommand ResetPostOfficePasswordCommand => m_resetPostOfficePasswordCommand ?? (m_resetPostOfficePasswordCommand = new RelayCommand<PostOfficeManagement>(ResetPostOfficePassword));

        /// <summary>
        /// Runs as async void, so callers cannot await it; all exceptions are caught and reported
        /// on the ErrorMessage token. The order is feature flags first, then the voicemail section,
        /// and last the asynchronously loaded user settings and announcements.
        /// </summary>
        public async void Initialize()
		{
			if (m_isInitialized)
				return;

			try
			{
				XPComponentConfiguration component = XPConfigModel.Instance?.GetComponent<XPComponentConfiguration>();

				if (component != null)
				{
					Atlas.ClientConfig.CCServerSectionWorkplace workplace = component.Workplace;
					if (workplace != null)
					{
						IsFeatureEnabled = workplace.HasFeature(Atlas.License.ATFeature.VoiceMail);
						IsSmsFeatureAvailable = workplace.HasFeature(Atlas.License.ATFeature.Sms);
					}

					Atlas.ClientConfig.CCServerSectionMasterData masterData = component.MasterData;
					m_voicemail = component.Voicemail;

					if (m_voicemail != null)
					{
						AllowRemoteAccessModification = m_voicemail.AllowUserToModifyRemoteAccess;
						IsRemoteAccessActive = m_voicemail.ActivateRemoteAccess;
						AllowRemoteAccess = m_voicemail.AllowRemoteAccess;

						// A template setting forces PIN enforcement on and locks the checkbox.
						// Without it, the user's stored value is shown, and the checkbox is
						// editable only while remote access is active and may be modified.
						if (m_voicemail.PinEnforceTemplateSetting)
						{
							IsPinEnforceUser = true;
							IsPinEnforceUserEnabled = false;
						}
						else
						{
							IsPinEnforceUser = m_voicemail.PinEnforceUser;
							IsPinEnforceUserEnabled = IsRemoteAccessActive && AllowRemoteAccessModification;
						}

						AllowSmsNotification = m_voicemail.AllowSmsNotification;

						// Exactly one of these four checks matches the pair (SmsNotification,
						// SmsNotificationIfNoMessage): (false, true) and (true, true) give Always,
						// (true, false) gives OnlyWithMessage and (false, false) gives Off. Saving
						// Always writes (true, true), so a loaded (false, true) comes back as
						// (true, true).
						if (!m_voicemail.SmsNotification && m_voicemail.SmsNotificationIfNoMessage)
						{
							SelectedSMSNotificationId = (int)Notification.Always;
						}

						if (m_voicemail.SmsNotification && m_voicemail.SmsNotificationIfNoMessage)
						{
							SelectedSMSNotificationId = (int)Notification.Always;
						}

						if (m_voicemail.SmsNotification && !m_voicemail.SmsNotificationIfNoMessage)
						{
							SelectedSMSNotificationId = (int)Notification.OnlyWithMessage;
						}

						if (!m_voicemail.SmsNotification && !m_voicemail.SmsNotificationIfNoMessage)
						{
							SelectedSMSNotificationId = (int)Notification.Off;
						}

						AllowMailNotificationUserEdit = m_voicemail.AllowForwardToOtherMail;
						MailForwardingAddress = m_voicemail.MailForwardingAdress;

						// With mail notification off the Id is 1. Otherwise it is 2 when
						// notification also happens without a message and 3 when it does not.
						if (!m_voicemail.MailNotification)
						{
							SelectedEmailNotificationId = (int)Notification.Off;
						}
						else
						{
							SelectedEmailNotificationId = m_voicemail.MailNotificationIfNoMessage ?
							(int)Notification.Always :
							(int)Notification.OnlyWithMessage;
						}

						// Mail notification is offered when forwarding to either the own address
						// or another address is allowed.
						if (!m_voicemail.AllowForwardToOwnMail && !m_voicemail.AllowForwardToOtherMail)
						{
							AllowMailNotification = false;
						}
						else
						{
							AllowMailNotification = true;
						}

						// When only the own address is allowed, the stored forwarding address is
						// replaced by the master data e-mail. When both are allowed and nothing is
						// stored, the master e-mail is used as a default. When only another
						// address is allowed, the stored address is kept.
						if (m_voicemail.AllowForwardToOwnMail && !m_voicemail.AllowForwardToOtherMail && masterData != null)
						{
							MailForwardingAddress = masterData.Email;
						}

						if (m_voicemail.AllowForwardToOtherMail && m_voicemail.AllowForwardToOwnMail && string.IsNullOrEmpty(m_voicemail.MailForwardingAdress) && masterData != null)
						{
							MailForwardingAddress = masterData.Email;
						}

						// Shows the display form of the own default voicemail number, or an empty
						// string when there is no Self entry.
						VoiceMailPort = component.Self != null ? component.Self.DefaultVoicemailNumber.DisplayNumber : string.Empty;

						AllowUserToActivateRouting = m_voicemail.AllowUserToActivateRouting;
						IsRoutingActive = m_voicemail.RoutingActive;

						// For any source other than Other, the office telephone number from master
						// data is shown, provided master data exists.
						if (m_voicemail.VoiceMailCallingNumberSource == Atlas.User.ATUserUmsCallingNumberSource.Other)
						{
							VoiceMailCallingNumber = m_voicemail.VoiceMailCallingNumber;
						}
						else if (masterData != null)
						{
							VoiceMailCallingNumber = masterData.TelephoneNumber;
						}

						// The setter refills the number only when the source differs from the
						// field's current value. On a first load whose source equals the field's
						// default, the explicit assignment below is what fills
						// RemoteAccessCallingNumber.
						RemoteAccessCallingNumberSource = m_voicemail.RemoteAccessCallingNumberSource;

						if (m_voicemail.RemoteAccessCallingNumberSource == Atlas.User.ATUserUmsCallingNumberSource.Other)
						{
							RemoteAccessCallingNumber = m_voicemail.RemoteAccessCallingNumber;
						}
						else
						{
							if (masterData != null)
								RemoteAccessCallingNumber = masterData.MobileTelephoneNumber;
						}
					}

					// InitAsync must finish before UserSettings, Announcements and
					// ActiveAnnouncement are read.
					m_voicemailConfig = component.GetVoicemailConfiguration();

					if (m_voicemailConfig != null)
					{
						await m_voicemailConfig.InitAsync();

						Atlas.UMS.UMSVoicemailUserSettings userSettings = m_voicemailConfig.UserSettings;

						if (userSettings != null)
						{
							IsPinDefined = userSettings.IsPinDefinded;
							PinMinLength = userSettings.PinMinLength;
							IsPasswordDefined = userSettings.IsPasswordDefinded;
							IsImapAccessible = userSettings.MailboxAccessType == Atlas.UMS.UMSMailAccessTypeEnum.IMAP;
							PostOffice = userSettings.MailboxAccessDisplayName;
							IsNameRecorded = userSettings.IsNameRecorded;
						}

						// Builds the list shown for announcements, with null entries as
						// separators. The active announcement is checked first, so it goes to the
						// top with a null after it and does not trigger the personal separator.
						// Example: [A active, B, C personal, D personal] becomes [A, null, B,
						// null, C, D].
						bool foundNormalVoicemail = false;
						bool foundActiveAnnonuncement = false;

						Atlas.Model.ATObservableCollection<Atlas.UMS.UMSVoicemailAnnouncement> announcements = new Atlas.Model.ATObservableCollection<Atlas.UMS.UMSVoicemailAnnouncement>(true);

						foreach (Atlas.UMS.UMSVoicemailAnnouncement announcement in m_voicemailConfig.Announcements)
						{
							if (announcement.Id == m_voicemailConfig.ActiveAnnouncement.Id && !foundActiveAnnonuncement)
							{
								announcements.Add(announcement);
								announcements.Add(null);
								foundActiveAnnonuncement = true;
								continue;
							}

							if (announcement.IsPersonalAnnouncement && !foundNormalVoicemail)
							{
								announcements.Add(null);
								foundNormalVoicemail = true;
							}
							announcements.Add(announcement);
						}
						// Replacing the whole collection raises one change notification for
						// Announcements.
						Announcements = new Atlas.Model.ATReadOnlyObservableCollectionVM<Atlas.UMS.UMSVoicemailAnnouncement>(announcements);
						// The selection is set after the new list is in place, so the chosen
						// announcement is among its items. The call runs at once on the UI thread
						// and is otherwise queued there.
						DispatcherHelper.CheckBeginInvokeOnUI(() => ActiveAnnouncement = m_voicemailConfig.ActiveAnnouncement);
					}
					// Raises the notification for the forwarding address again after the awaited
					// loading.
					RaisePropertyChanged(() => MailForwardingAddress);
				}

				XPConfigLog.Main?.TRACE($"{GetType().Name} initialized");
				// Set only after every step above succeeded; an exception skips this line.
				m_isInitialized = true;
			}
			catch (ATConnectionException exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Handler for the Configuration token. When a_o is false or nothing changed, it only sends
		/// the reply. Otherwise it writes the edited values into the server section and commits
		/// them. The reply on the Configuration token is sent only when no exception occurred; on
		/// failure an error message is sent instead.
		/// </summary>
		private async void SaveConfiguration(bool a_o)
		{
			try
			{
				if (a_o && m_isDirty)
				{
					// Saving requires the client to be online and running or dialing; in any other
					// state a ServerNotAvailable exception goes to the connection catch block.
					if (XPConfigModel.Instance.State != XPClientState.OnlineAndRunning && XPConfigModel.Instance.State != XPClientState.Dialing)
					{
						XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", new object[] { XPConfigModel.Instance.State });
						throw ATConnectionException.ServerNotAvailable();
					}

					XPComponentConfiguration component = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
					// Edits are made on the object returned by GetSnapshot and sent with
					// CommitChangesAsync.
					Atlas.ClientConfig.CCServerSectionVoicemail voicemail = component?.Voicemail.GetSnapshot();

					if (voicemail != null)
					{
						voicemail.ActivateRemoteAccess = IsRemoteAccessActive;

						voicemail.PinEnforceUser = IsPinEnforceUser;

						Atlas.ClientConfig.CCServerSectionMasterData masterData = component.MasterData;

						if (masterData != null)
						{
							// The source is UserMasterData when the two numbers match after '(',
							// ')', '-' and '+' are removed, and Other otherwise. Example: "+12 (3)
							// 45-6" becomes "12 3 456"; it matches "12 3 456" but not "123456",
							// because spaces are kept.
							voicemail.RemoteAccessCallingNumberSource = masterData.MobileTelephoneNumber
								.Replace("(", "")
								.Replace(")", "")
								.Replace("-", "")
								.Replace("+", "")
								.Equals(RemoteAccessCallingNumber
									.Replace("(", "")
									.Replace(")", "")
									.Replace("-", "")
									.Replace("+", ""))
									? Atlas.User.ATUserUmsCallingNumberSource.UserMasterData
									: Atlas.User.ATUserUmsCallingNumberSource.Other;
						}
						// The number is stored whatever source was detected.
						voicemail.RemoteAccessCallingNumber = RemoteAccessCallingNumber;

						// Id 1 gives (false, false), Id 2 gives (true, true) and Id 3 gives (true,
						// false); this is the reverse of the mapping in Initialize.
						voicemail.SmsNotification = SelectedSMSNotificationId != 1; //Off
						voicemail.SmsNotificationIfNoMessage = SelectedSMSNotificationId == 2; //Always

						voicemail.MailNotification = SelectedEmailNotificationId != 1; // Off
						voicemail.MailNotificationIfNoMessage = SelectedEmailNotificationId == 2; // Always

						voicemail.MailForwardingAdress = MailForwardingAddress;

						// A forwarding source is recorded only when e-mail notification is on and
						// an address is present. Otherwise forwarding is set to None.
						voicemail.MailForwardingSource = voicemail.MailNotification && 
							! string.IsNullOrEmpty(voicemail.MailForwardingAdress)? 
							Atlas.User.ATUserUmsMailForwardingSource.Other :
							Atlas.User.ATUserUmsMailForwardingSource.None;

						voicemail.RoutingActive = IsRoutingActive;

						// Stores only the Id of the selected announcement.
						voicemail.ActiveAnnouncement = ActiveAnnouncement.Id;

						await voicemail.CommitChangesAsync(true)
							.ContinueWithThreadPool(false);
					}
					// Cleared even when no voicemail section was available to commit.
					m_isDirty = false;
				}
				// Answers on the Configuration token with this instance once any commit has
				// completed.
				Messenger.Default.Send(this, MessengerToken.Configuration);
			}
			catch (ATConnectionException exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Opens the PIN dialog modally with this view model as its DataContext; that dialog's
		/// ResetPinCommand closes it after a successful reset.
		/// </summary>
		private void OpenPinManagement(Window a_window)
		{
			try
			{
				var pinManagement = new PinManagement
				{
					DataContext = this,
					Owner = a_window
				};

				pinManagement.ShowDialog();
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Same pattern for the post office password dialog. Unlike the other handlers, this catch
		/// block reports the error without logging it.
		/// </summary>
		private void OpenPostOfficeManagement(Window a_window)
		{
			try
			{
				var postOfficeManagement = new PostOfficeManagement
				{
					DataContext = this,
					Owner = a_window
				};

				postOfficeManagement.ShowDialog();
			}
			catch (Exception exc)
			{
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// The player receives its inputs through Tag as a tuple of log, playback dialog object for
		/// the active announcement's Id, and component. With no active announcement, the resulting
		/// exception ends up in the catch block.
		/// </summary>
		private void OpenPlaybackGreeting(Window a_window)
		{
			try
			{
				XPComponentConfiguration component = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

				if (component != null)
				{
					var playbackGreeting = new VoicemailPlaybackGreeting
					{
						Owner = a_window,
						Tag = Tuple.Create(XPConfigLog.Main, component.GetVoicemailDlgPlayAnnouncement(ActiveAnnouncement.Id), component)
					};
					playbackGreeting.ShowDialog();
				}
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// After the modal editor closes, this handler fetches and initializes the voicemail
		/// configuration again. It then rebuilds Announcements and ActiveAnnouncement the same way
		/// Initialize does, so edits made in the editor appear in the list.
		/// </summary>
		private async void OpenGreetingEditor(Window a_window)
		{
			try
			{
				XPComponentConfiguration component = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();
				if (component != null)
				{
					var editGreeting = new VoicemailGreetingEditor
					{
						Owner = a_window,
						Tag = Tuple.Create(XPConfigLog.Main, component, m_activeAnnouncement, XPConfigModel.Instance)
					};
					editGreeting.ShowDialog();

					// Replaces the shared configuration object, so later PIN and password resets
					// use the new instance.
					m_voicemailConfig = component.GetVoicemailConfiguration();
					await m_voicemailConfig.InitAsync();

					bool foundNormalVoicemail = false;
					bool foundActiveAnnonuncement = false;

					Atlas.Model.ATObservableCollection<Atlas.UMS.UMSVoicemailAnnouncement> announcements = new Atlas.Model.ATObservableCollection<Atlas.UMS.UMSVoicemailAnnouncement>(true);

					// Same separator rules as in Initialize: active announcement first with a null
					// after it, then a null before the first personal announcement.
					foreach (Atlas.UMS.UMSVoicemailAnnouncement announcement in m_voicemailConfig.Announcements)
					{
						if (announcement.Id == m_voicemailConfig.ActiveAnnouncement.Id && !foundActiveAnnonuncement)
						{
							announcements.Add(announcement);
							announcements.Add(null);
							foundActiveAnnonuncement = true;
							continue;
						}

						if (announcement.IsPersonalAnnouncement && !foundNormalVoicemail)
						{
							announcements.Add(null);
							foundNormalVoicemail = true;
						}
						announcements.Add(announcement);
					}
					Announcements = new Atlas.Model.ATReadOnlyObservableCollectionVM<Atlas.UMS.UMSVoicemailAnnouncement>(announcements);
					DispatcherHelper.CheckBeginInvokeOnUI(() => ActiveAnnouncement = m_voicemailConfig.ActiveAnnouncement);
				}
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Opens the name recorder modally, passing log, recording dialog object and component
		/// through Tag. Like OpenPostOfficeManagement, its catch block reports the error without
		/// logging it.
		/// </summary>
		private void OpenOwnNameRecorder(Window a_window)
		{
			try
			{
				XPComponentConfiguration component = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

				if (component != null)
				{
					var recordOwnName = new VoicemailOwnNameRecorder
					{
						Owner = a_window,
						Tag = Tuple.Create(XPConfigLog.Main, component.GetVoicemailDlgRecordUserName(), component)
					};
					recordOwnName.ShowDialog();
				}
			}
			catch (Exception exc)
			{
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Sends the PIN typed in the dialog to the server, and only after that succeeds closes the
		/// dialog. It then sends an empty string on the ErrorMessage token and marks the PIN as
		/// defined. A null configuration or dialog throws into the general catch block.
		/// </summary>
		private async void ResetPin(PinManagement a_window)
		{
			try
			{
				if (m_voicemailConfig != null)
				{
					if (a_window != null)
					{
						await m_voicemailConfig.SetPinAsync(a_window.Pin.Password);
						a_window.Close();
						Messenger.Default.Send(string.Empty, MessengerToken.ErrorMessage);
						IsPinDefined = true;
					}
					else 
						throw new ArgumentNullException(nameof(a_window));
				}
				else 
					throw new NullReferenceException("Null voicemail configuration object");
			}
			catch (ATConnectionException exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		/// Same flow as ResetPin for the mailbox password, but it sends no empty string on the
		/// ErrorMessage token after success.
		/// </summary>
		private async void ResetPostOfficePassword(PostOfficeManagement a_window)
		{
			try
			{
				if (m_voicemailConfig != null)
				{
					if (a_window != null)
					{
						await m_voicemailConfig.SetPasswordAsync(a_window.Password.Password);
						
						a_window.Close();
						IsPasswordDefined = true;
					}
					else 
						throw new ArgumentNullException(nameof(a_window));
				}
				else 
					throw new NullReferenceException("Null voicemail configuration object");
			}
			catch (ATConnectionException exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
			catch (Exception exc)
			{
				XPConfigLog.Main.ERROR(exc);
				Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
			}
		}

		#region Cleanup
		/// <summary>
		/// Unregisters the bool handler for the Configuration token, so SaveConfiguration is no
		/// longer called for this instance.
		/// </summary>
		public override void Cleanup()
		{
			Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
			base.Cleanup();
			XPConfigLog.Main?.TRACE($"{GetType().Name} cleaned up");
		}
		#endregion

		#endregion

		#region Attributes
		/// <summary>
		/// Backing fields for the properties above; each setter compares against its field and
		/// raises a change notification only when the value changes.
		/// </summary>
		private bool m_isFeatureEnabled;
		private string m_voiceMailCallingNumber;
		private string m_voiceMailPort;
		private bool m_allowRemoteAccessModification;
		private bool m_isRemoteAccessActive;
		private bool m_isPinEnforceUser;
		private string m_remoteAccessCallingNumber;
		private Atlas.User.ATUserUmsCallingNumberSource m_remoteAccessCallingNumberSource;
		private bool m_allowSmsNotification;
		private bool m_isSmsNotification;
		private bool m_allowSmsNotificationIfNoMessage;
		private bool m_allowMailNotification;
		private bool m_isMailNotification;
		private bool m_isImapAccessible;
		private string m_mailForwardingAddress;
		private bool m_allowMailNotificationIfNoMessage;
		private int m_pinMinLength;
		private bool m_isPinDefined;
		private bool m_isPasswordDefined;
		private string m_postOffice;
		private bool m_allowUserToActivateRouting;
		private bool m_isRoutingActive;
		private bool m_isNameRecorded;
		private Atlas.Model.ATReadOnlyObservableCollectionVM<Atlas.UMS.UMSVoicemailAnnouncement> m_announcements;
		private Atlas.UMS.UMSVoicemailAnnouncement m_activeAnnouncement;
		private bool m_allowMailNotificationUserEdit;

		private int m_selectedEmailNotificationId;
		private int m_selectedSmsNotificationId;
		private bool m_isPinEnforceUserEnabled;
        private bool m_isSmsFeatureAvailable;
        private bool m_allowRemoteAccess;
        #endregion Attributes
    }
}
