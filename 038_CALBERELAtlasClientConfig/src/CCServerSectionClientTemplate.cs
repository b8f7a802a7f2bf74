/*
 * Exposes the client-template settings as typed properties over a keyed store. Each getter passes
 * a fallback value to the base-class GetBool, GetInt or GetString helpers, and each setter calls
 * Set under a dotted or slash-separated key. Every setter in the file first checks IsReadOnly and
 * throws before anything is written. Callers that need to change values take a writable copy from
 * GetSnapshot, which builds it under the shared config-file lock. Assigning CommanderAutoStart
 * also mirrors the choice into the current user's Run registry key. CommitChangesAsync logs the
 * three dashboard flags and then hands off to the base commit.
 */
namespace CALBEREL.Atlas.ClientConfig
{
    using CALBEREL.Atlas.Log;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Threading.Tasks;
    using System.Windows.Input;

	/// <summary>
	/// Section for client templates.
	/// </summary>
	[SettingsGroupName("ClientTemplate")]
	[SettingsProvider(typeof(LocalFileSettingsProvider))]
	public partial class CCServerSectionClientTemplate : CCServerSectionBase
	{
		#region initialization and utilities

		/// <summary>
		/// Internal, so sections of this type are created only inside this assembly. GetSnapshot
		/// reuses this constructor with the same settings key and owning CCUserSettings to build
		/// its copy.
		/// </summary>
		internal CCServerSectionClientTemplate(string aSettingsKey, CCUserSettings aUserSettings)
			: base(aSettingsKey, aUserSettings)
		{
		}

		/// <summary>
		/// Returns a snapshot of the current settings. Since the application returns a cached object and only checks for updates
		/// when the file changes, this method can be used to ensure that only consistent data is returned (ie. will not begin to 
		/// update while a property access is in progress, since it is taking a snapshot and from then on using its own data)
		/// </summary>
		/// 
		public new CCServerSectionClientTemplate GetSnapshot()
		{
			// The shared SyncConfigFileAccess lock keeps other code that takes it from touching
			// the config file while the copy and its cache are being set up, so the snapshot does
			// not mix old and new values.
			lock (CCUserSettings.SyncConfigFileAccess)
			{
				// The new instance has the same key and owner as this one. The result of
				// Synchronized is cast back to this type so callers get the typed properties
				// instead of the base type.
				CCServerSectionClientTemplate columns = (CCServerSectionClientTemplate)Synchronized(new CCServerSectionClientTemplate(this.SettingsKey, this.UserSettings));
				// The snapshot gets its own CCCache built from this section's CacheAccess, so its
				// reads go through that object rather than the live section's cache.
				columns.Cache = new CCCache(this.CacheAccess);
				// Snapshots are always writable, whatever the source's IsReadOnly says, so the
				// setters below do not throw on them.
				columns.IsReadOnly = false;

				return columns;
			}
		}

		/// <summary>
		/// Lets code that only knows CCSectionBase take a snapshot; it returns the same typed copy
		/// as GetSnapshot.
		/// </summary>
		public override CCSectionBase GetBaseSnapshot()
		{
			return this.GetSnapshot();
		}

		/// <summary>
		/// Only adds a trace entry; a_bTaskRun is passed to the base commit unchanged, and the base
		/// task is returned as is.
		/// </summary>
		public override Task CommitChangesAsync(bool a_bTaskRun = true)
		{
			// Format slot {0} receives the runtime type name, and slots {1} to {3} receive the
			// three dashboard flags in the order listed.
			CCUserSettings.CltLog.TRACE("CommitChangesAsync server section {0}: DashboardAutoActivateInContactCard={1}, DashboardAutoActivateInConversations={2}, DashboardShowBeforePickup={3}",
				new object[] { this.GetType().Name, this.DashboardAutoActivateInContactCard, this.DashboardAutoActivateInConversations, this.DashboardShowBeforePickup });

			return base.CommitChangesAsync(a_bTaskRun);
		}
		#endregion initialization and utilities

		/// <summary>
		/// Reports this section's kind as ClientTemplate, which code outside this class can use to
		/// pick the section.
		/// </summary>
		public override CCServerSectionType GetServerSectionType()
		{
			return CCServerSectionType.ClientTemplate;
		}

		/// <summary>
		/// The order matters. The IsReadOnly check comes first, so a rejected assignment changes
		/// neither the store nor the registry. After Set, the registry is updated, and any registry
		/// failure is swallowed, so the assignment itself never fails for that reason. The getter
		/// reads only the store, so the stored flag and the Run entry can disagree if the registry
		/// write fails.
		/// </summary>
		public bool CommanderAutoStart { get { return GetBool("Commander/AutoStart", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/AutoStart", value); SetCommanderAutostartValueToRegistry(value); } }

		/// <summary>
		/// The install path is looked up only when enabling. For false or null the path stays
		/// empty, so the HKCU step can only delete the Run entry.
		/// </summary>
		private void SetCommanderAutostartValueToRegistry(bool? a_autostart)
		{
			try
			{
				// An empty string means "no install path found". The HKCU method treats it as "do
				// not write a value".
				string xphoneInstallPath = "";
				// GetValueOrDefault turns a null argument into false, so null behaves like
				// disabling.
				if (a_autostart.GetValueOrDefault())
				{
					// Each lookup is made twice: once to test for null, and once more to read and
					// convert the value to a string. The Wow6432Node path is tried first.
					if (CCHelper.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "InstallPath") != null)
						xphoneInstallPath = CCHelper.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "InstallPath").ToString();
					// The non-Wow6432Node path is consulted only when the first lookup gave null
					// or an empty string.
					if (string.IsNullOrEmpty(xphoneInstallPath))
						if (CCHelper.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallPath") != null)
							xphoneInstallPath = CCHelper.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallPath").ToString();
				}
				// Called for both enabling and disabling. Any exception from the lookups above
				// skips this call, because the outer catch swallows it.
				MaintainCommanderAutostartValueInHKCU(a_autostart, xphoneInstallPath);
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Deletes and then rewrites the "XPhone Connect" value under the current user's Run key.
		/// For example, with autostart true and path C:\App\client.exe, the stored value becomes
		/// "C:\App\client.exe" including the surrounding double quotes. With false, or an empty
		/// path, only the delete happens.
		/// </summary>
		private void MaintainCommanderAutostartValueInHKCU(bool? a_autostart, string a_xphoneInstallPath)
		{ 
			try
			{
				// Opened writable. OpenSubKey returns null when the key is missing, which is why
				// rk is tested before each use. The using block disposes the handle on every path.
				using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Run", true))
				{
					//Delete if entry exists (no matter if since version changed the registry entry value needs to be overwritten)
					if (rk != null && rk.GetValue("XPhone Connect") != null)
					{
						// Deleting first guarantees that an old value is gone even when nothing
						// new will be written, such as when disabling or when no path was found.
						rk.DeleteValue("XPhone Connect");
					}
					//Add the value into registry
					if (a_autostart.GetValueOrDefault() && !string.IsNullOrEmpty(a_xphoneInstallPath))
					{
						// Rechecked because a missing Run key must not turn into a
						// NullReferenceException. A missing key simply means nothing gets written.
						if (rk != null)
						{
							//Note: ClickOnce applications use registry temp mapping to \Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\[...].
							//If we use "XPhone Connect50 Connect",name, this will cause an error. Also on uninstall the entry is not removed.
							//If we use "Xphone connect50", which is the correct product folder name, this will cause an error in OnQuit method because
							//Finalize is called and it's not working with ClickOnce. In addition it seems to have the same effect as the version above anyway.
							//So for now, we'll use the "XPhone Connect" name and ignore the ClickOnce mapping.
							rk.SetValue("XPhone Connect", string.Format("\"{0}\"", a_xphoneInstallPath));
						}
					}
				}
			}
			catch{/*just swallow in case of error because this is not crucial for application*/}
		}

		/// <summary>
		/// Runs the same delete-then-write sequence as the HKCU method, but against the 32-bit Run
		/// key under LocalMachine. Opening that key for writing usually needs elevated rights, and
		/// any resulting exception ends in the empty catch.
		/// </summary>
		private void MaintainCommanderAutostartValueInHKLM(bool? a_autostart, string a_xphoneInstallPath)
		{
			try
			{
				// Like the HKCU variant, a null rk skips both the delete and the write.
				using (RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\Microsoft\Windows\CurrentVersion\Run", true))
				{
					//Delete if entry exists (no matter if since version changed the registry entry value needs to be overwritten)
					if (rk != null && rk.GetValue("XPhone Connect") != null)
					{
						rk.DeleteValue("XPhone Connect");
					}
					//Add the value into registry
					if (a_autostart.GetValueOrDefault() && !string.IsNullOrEmpty(a_xphoneInstallPath))
					{
						if (rk != null)
						{
							//Note: ClickOnce applications use registry temp mapping to \Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\[...].
							//If we use "XPhone Connect50 Connect",name, this will cause an error. Also on uninstall the entry is not removed.
							//If we use "Xphone connect50", which is the correct product folder name, this will cause an error in OnQuit method because
							//Finalize is called and it's not working with ClickOnce. In addition it seems to have the same effect as the version above anyway.
							//So for now, we'll use the "XPhone Connect" name and ignore the ClickOnce mapping.
							rk.SetValue("XPhone Connect", string.Format("\"{0}\"", a_xphoneInstallPath));
						}
					}
				}
			}
			catch{/*just swallow in case of error because this is not crucial for application*/}
		}

		/// <summary>
		/// A plain stored flag with no registry side effect, unlike CommanderAutoStart.
		/// </summary>
		public bool CommanderAutoStartAndQuitWithGroupwareClient { get { return GetBool("Commander/AutoStartAndQuitWithGroupwareClient", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/AutoStartAndQuitWithGroupwareClient", value); } }
		/// <summary>
		/// This flag and the next two default to true when the store has no value. The autostart
		/// flags and ConversationsPopOut default to false.
		/// </summary>
		public bool CommanderReplaceOSPhoneDialer { get { return GetBool("Commander/ReplaceOSPhoneDialer", true); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/ReplaceOSPhoneDialer", value); } }
        public bool CommanderBringToFrontOnPhoneCall { get { return GetBool("Commander/BringToFrontOnPhoneCall", true); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/BringToFrontOnPhoneCall", value); } }
        public bool CommanderShowToastOnPhoneCall { get { return GetBool("Commander/ShowToastOnPhoneCall", true); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/ShowToastOnPhoneCall", value); } }
        public bool ConversationsPopOut { get { return GetBool("Conversations/PopOut", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Conversations/PopOut", value); } }
        /// <summary>
        /// The default is the bitwise OR of AlwaysBeginNewChat and LoadIfNoActiveChat, so the enum
        /// is used as a set of flags and the stored int can hold both at once.
        /// </summary>
        public ATChatBehaviourEnum ChatBehaviour { get { 
				try
                {
					// The combined default is handed to GetInt, which returns it when the store
					// has no value under this key.
					return (ATChatBehaviourEnum)GetInt("Commander/ChatBehaviour", (int)ATChatBehaviourEnum.AlwaysBeginNewChat | (int)ATChatBehaviourEnum.LoadIfNoActiveChat); 
				}
                catch
                {
					// If GetInt throws for any reason, the getter returns the same combined
					// default instead of propagating the exception.
					return (ATChatBehaviourEnum)((int)ATChatBehaviourEnum.AlwaysBeginNewChat | (int)ATChatBehaviourEnum.LoadIfNoActiveChat);
                }
            } 
				// Stored as the enum's integer value, including any combination of flags.
				set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/ChatBehaviour", (int)value); }
		}
		/// <summary>
		/// Defaults to an empty string rather than null, so callers can test it with
		/// string.IsNullOrEmpty or a length check.
		/// </summary>
		public string NotificationSound { get { return GetString("Commander/NotificationSound", string.Empty); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Commander/NotificationSound", value); } }

		#region Dashboard
		/// <summary>
		/// Has no setter, so the URL comes only from the store and falls back to an empty string.
		/// </summary>
		public string DashboardUrl { get { return GetString("Dashboard/Url", string.Empty); } }
		/// <summary>
		/// This flag and the next two are the values traced by CommitChangesAsync.
		/// </summary>
		public bool DashboardAutoActivateInContactCard { get { return GetBool("Dashboard/AutoActivateInContactCard", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Dashboard/AutoActivateInContactCard", value); } }
		public bool DashboardAutoActivateInConversations { get { return GetBool("Dashboard/AutoActivateInConversations", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Dashboard/AutoActivateInConversations", value); } }
		public bool DashboardShowBeforePickup { get { return GetBool("Dashboard/ShowBeforePickup", true); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Dashboard/ShowBeforePickup", value); } }
		#endregion

		public bool MiscOfficePresenceIntegrationActive { get { return GetBool("Misc/OfficePresenceIntegrationActive", true); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Misc/OfficePresenceIntegrationActive", value); } }

		#region Addressbooks
		public bool AddressbooksPrioritizeLocalAddressbooksHigherThanVDir { get { return GetBool("Addressbooks/PrioritizeLocalAddressbooksHigherThanVDir", true); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Addressbooks/PrioritizeLocalAddressbooksHigherThanVDir", value); } }
		/// <summary>
		/// This property and the next are read-only and default to true.
		/// </summary>
		public bool ConnectToOutlookDefaultContactsFolder { get { return GetBool("Addressbooks/ConnectToOutlookDefaultContactsFolder", true); } }
		public bool ConnectToNotesDefaultContactsFolder { get { return GetBool("Addressbooks/ConnectToNotesDefaultContactsFolder", true); } }
		#endregion Addressbooks

		#region Commander
		public bool NavigationBarCollapsed { get { return GetBool("NavigationBar/Collapsed", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("NavigationBar/Collapsed", value); } }
		#endregion Commander

		#region Settings
		/// <summary>
		/// The key comes from nameof, so it is "ExtendedCallForwardingTimes" with no group prefix,
		/// unlike the other keys here. Renaming the property changes the stored key. The default is
		/// 0.
		/// </summary>
		public int ExtendedCallForwardingTimes { get { return Get(nameof(ExtendedCallForwardingTimes), 0); } }
		public bool SettingPagesFaxVisible { get { return GetBool("SettingPages/FaxVisible", true); } }
		public bool SettingPagesGeneralVisible { get { return GetBool("SettingPages/GeneralVisible", true); } }
		public bool SettingPagesHotkeyVisible { get { return GetBool("SettingPages/HotkeyVisible", true); } }
		/// <summary>
		/// Always false and never reads the store, so this page stays hidden whatever the
		/// configuration says.
		/// </summary>
		public bool SettingPagesInstantMessagingVisible { get { return false; } }
		public bool SettingPagesLoggingVisible { get { return GetBool("SettingPages/LoggingVisible", true); } }
		public bool SettingPagesPresenceVisible { get { return GetBool("SettingPages/PresenceVisible", true); } }
		public bool SettingPagesSmsVisible { get { return GetBool("SettingPages/SmsVisible", true); } }
		public bool SettingPagesTelephonyVisible { get { return GetBool("SettingPages/TelephonyVisible", true); } }
		public bool SettingPagesVoicemailVisible { get { return GetBool("SettingPages/VoicemailVisible", true); } }
		public bool SettingPagesAddressbooksVisible { get { return GetBool("SettingPages/AddressbooksVisible", true); } }
		#endregion Settings

		#region Accessibility
		/// <summary>
		/// Read-only. The welcome screen is suppressed by default, while the feedback menu below is
		/// shown by default.
		/// </summary>
		public bool GlobalSuppressWelcomeScreen { get { return GetBool("Commander/GlobalSuppressWelcomeScreen", true); } }

		public bool GlobalSuppressFeedbackMenu { get { return GetBool("Commander/GlobalSuppressFeedbackMenu", false); } }

		#endregion Accessibility

		#region Hotkeys

		/// <summary>
		/// Each hotkey action uses three keys under Hotkeys/&lt;Action&gt;/: Active, Key and
		/// Modifiers. Key and Modifiers are stored as the integer values of the WPF Key and
		/// ModifierKeys enums. Every action defaults to inactive.
		/// </summary>
		public bool BringToFrontActive { get { return GetBool("Hotkeys/BringToFront/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/BringToFront/Active", value); } }
		/// <summary>
		/// The stored int is cast straight back to Key without any range check, so any integer in
		/// the store becomes a Key value.
		/// </summary>
		public Key BringToFrontKey { get { return (Key)GetInt("Hotkeys/BringToFront/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/BringToFront/Key", (int)value); } }
		/// <summary>
		/// ModifierKeys is a flags enum, so one stored int can hold a combination such as Control
		/// and Shift. The default is None.
		/// </summary>
		public ModifierKeys BringToFrontModifiers { get { return (ModifierKeys)GetInt("Hotkeys/BringToFront/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/BringToFront/Modifiers", (int)value); } }

		public bool HoldCallActive { get { return GetBool("Hotkeys/HoldCall/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/HoldCall/Active", value); } }
		/// <summary>
		/// Several actions share the default F11 with no modifiers, so their defaults coincide.
		/// This matters only once more than one of them is activated.
		/// </summary>
		public Key HoldCallKey { get { return (Key)GetInt("Hotkeys/HoldCall/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/HoldCall/Key", (int)value); } }
		public ModifierKeys HoldCallModifiers { get { return (ModifierKeys)GetInt("Hotkeys/HoldCall/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/HoldCall/Modifiers", (int)value); } }

		public bool BlindTransferActive { get { return GetBool("Hotkeys/BlindTransfer/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/BlindTransfer/Active", value); } }
		public Key BlindTransferKey { get { return (Key)GetInt("Hotkeys/BlindTransfer/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/BlindTransfer/Key", (int)value); } }
		public ModifierKeys BlindTransferModifiers { get { return (ModifierKeys)GetInt("Hotkeys/BlindTransfer/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/BlindTransfer/Modifiers", (int)value); } }

		public bool ShiftNavigationItemsActive { get { return GetBool("Hotkeys/ShiftNavigationItems/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/ShiftNavigationItems/Active", value); } }
		public Key ShiftNavigationItemsKey { get { return (Key)GetInt("Hotkeys/ShiftNavigationItems/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/ShiftNavigationItems/Key", (int)value); } }
		public ModifierKeys ShiftNavigationItemsModifiers { get { return (ModifierKeys)GetInt("Hotkeys/ShiftNavigationItems/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/ShiftNavigationItems/Modifiers", (int)value); } }

		public bool TeamDeskAvailableNotAvailableActive { get { return GetBool("Hotkeys/TeamDeskAvailableNotAvailable/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/TeamDeskAvailableNotAvailable/Active", value); } }
		/// <summary>
		/// This action defaults to F6 with no modifiers, which differs from the F11 used by most
		/// other actions.
		/// </summary>
		public Key TeamDeskAvailableNotAvailableKey { get { return (Key)GetInt("Hotkeys/TeamDeskAvailableNotAvailable/Key", (int)Key.F6); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/TeamDeskAvailableNotAvailable/Key", (int)value); } }
		public ModifierKeys TeamDeskAvailableNotAvailableModifiers { get { return (ModifierKeys)GetInt("Hotkeys/TeamDeskAvailableNotAvailable/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/TeamDeskAvailableNotAvailable/Modifiers", (int)value); } }

		public bool TeamDeskWrapUpActive { get { return GetBool("Hotkeys/TeamDeskWrapUp/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/TeamDeskWrapUp/Active", value); } }
		/// <summary>
		/// This action defaults to F7 with no modifiers.
		/// </summary>
		public Key TeamDeskWrapUpKey { get { return (Key)GetInt("Hotkeys/TeamDeskWrapUp/Key", (int)Key.F7); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/TeamDeskWrapUp/Key", (int)value); } }
		public ModifierKeys TeamDeskWrapUpModifiers { get { return (ModifierKeys)GetInt("Hotkeys/TeamDeskWrapUp/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/TeamDeskWrapUp/Modifiers", (int)value); } }

		public bool ConsultationConferenceActive { get { return GetBool("Hotkeys/ConsultationConference/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/ConsultationConference/Active", value); } }
		public Key ConsultationConferenceKey { get { return (Key)GetInt("Hotkeys/ConsultationConference/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/ConsultationConference/Key", (int)value); } }
		public ModifierKeys ConsultationConferenceModifiers { get { return (ModifierKeys)GetInt("Hotkeys/ConsultationConference/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/ConsultationConference/Modifiers", (int)value); } }

		public bool SwapHoldActive { get { return GetBool("Hotkeys/SwapHold/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/SwapHold/Active", value); } }
		public Key SwapHoldKey { get { return (Key)GetInt("Hotkeys/SwapHold/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/SwapHold/Key", (int)value); } }
		public ModifierKeys SwapHoldModifiers { get { return (ModifierKeys)GetInt("Hotkeys/SwapHold/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/SwapHold/Modifiers", (int)value); } }

		public bool ConsultationActive { get { return GetBool("Hotkeys/Consultation/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Consultation/Active", value); } }
		public Key ConsultationKey { get { return (Key)GetInt("Hotkeys/Consultation/Key", (int)Key.F11); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Consultation/Key", (int)value); } }
		public ModifierKeys ConsultationModifiers { get { return (ModifierKeys)GetInt("Hotkeys/Consultation/Modifiers", (int)ModifierKeys.None); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Consultation/Modifiers", (int)value); } }

		public bool DialSearchActive { get { return GetBool("Hotkeys/DialSearch/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/DialSearch/Active", value); } }
		/// <summary>
		/// DialSearch, Hangup and Pickup all default to F12 with the Alt modifier.
		/// </summary>
		public Key DialSearchKey { get { return (Key)GetInt("Hotkeys/DialSearch/Key", (int)Key.F12); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/DialSearch/Key", (int)value); } }
		public ModifierKeys DialSearchModifiers { get { return (ModifierKeys)GetInt("Hotkeys/DialSearch/Modifiers", (int)ModifierKeys.Alt); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/DialSearch/Modifiers", (int)value); } }

		public bool HangupActive { get { return GetBool("Hotkeys/Hangup/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Hangup/Active", value); } }
		public Key HangupKey { get { return (Key)GetInt("Hotkeys/Hangup/Key", (int)Key.F12); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Hangup/Key", (int)value); } }
		/// <summary>
		/// Same Alt+F12 default as DialSearch and Pickup.
		/// </summary>
		public ModifierKeys HangupModifiers { get { return (ModifierKeys)GetInt("Hotkeys/Hangup/Modifiers", (int)ModifierKeys.Alt); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Hangup/Modifiers", (int)value); } }

		public bool PickupActive { get { return GetBool("Hotkeys/Pickup/Active", false); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Pickup/Active", value); } }
		public Key PickupKey { get { return (Key)GetInt("Hotkeys/Pickup/Key", (int)Key.F12); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Pickup/Key", (int)value); } }
		public ModifierKeys PickupModifiers { get { return (ModifierKeys)GetInt("Hotkeys/Pickup/Modifiers", (int)ModifierKeys.Alt); } set { if (this.IsReadOnly) throw new InvalidOperationException("Section is read only."); Set("Hotkeys/Pickup/Modifiers", (int)value); } }

		#endregion Hotkeys

		#region ProblemReporting
	/// <summary>
	/// Reads a lowercase dotted key with a default of 0. It returns true only when the stored int
	/// is exactly 1, so a value such as 2 gives false.
	/// </summary>
	public bool ProblemReportEnable { get { return GetInt("problemreport.enable", 0) == 1; } }
	#endregion ProblemReporting
}
}
