/*
 * Holds the state of a connection dialog: login credentials and a server address that the user
 * edits, which sections are visible, and a server list filled by discovery. The constructor reads
 * the UI option flags first, then calls InitCredentialSettings, InitServerSettings and
 * InitShowMode in that order, because the later steps use the options and the original copies made
 * by the earlier ones. Each credential and server setter writes into LoginData or m_serverData and
 * raises IsOkEnabled, so the OK button re-runs HasErrors through the IDataErrorInfo indexer.
 * StartDiscoveryTaskInBackground fills the server combo box, and GetServerData turns the final
 * selection into an ATServerAddressData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.Base;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection
{
	public class ConnectionDialogViewModel : ViewModelBase, IDataErrorInfo, IDisposable
	{
		/// <summary>
		/// The button the user closed the dialog with; it is kept in SelectedButton.
		/// </summary>
		public enum Result
		{
			Cancel,
			Ok,
			TryAgainLater,
		}

		/// <summary>
		/// One entry of the server combo box. IsSearchingInfo marks the progress placeholder that
		/// AddIsSearchingEntry removes and re-adds. IsAutoDiscover marks the auto-discovery entry
		/// that AddAutoDiscoveryEntry adds only once.
		/// </summary>
		public class ServerComboBoxItem
		{
			public ServerComboBoxItem(string a_displayText)
			{
				DisplayText = a_displayText;
			}

			public string DisplayText { get; set; }
			public bool IsSearchingInfo { get; set; }
			public bool IsAutoDiscover { get; set; }
		}

		public class ClientLoginModeComboBoxItem
		{
			public string DisplayText { get; set; }
			public ATClientLoginMode LoginMode { get; set; }

			/// <summary>
			/// The combo box shows this text for the item.
			/// </summary>
			public override string ToString() =>
				DisplayText;
		}
		
		/// <summary>
		/// Password-less clone of the login data made in InitCredentialSettings. WindowsDomain
		/// falls back to it, and InitShowMode restores credentials from it.
		/// </summary>
		private ATClientLoginData m_originalLoginData;
		/// <summary>
		/// Clone made in InitServerSettings. It supplies the "last server" list entry and the
		/// address GetServerData returns for auto-discovery.
		/// </summary>
		private ATServerAddressData m_originalServerData;
		private readonly ATConnectionDialogUiOptions m_uiOptions;
		private readonly IATServerDiscoveryUiSupport m_serverDiscovery;

		/// <summary>
		/// The user name exactly as typed, which may include a domain; LoginData only receives the
		/// transformed name.
		/// </summary>
		private string m_inputWindowsUsername;

		#region Login data
		public string UcUsername
		{
			get { return LoginData.UcUsername; }
			set
			{
				LoginData.UcUsername = value;
				OnPropertyChanged(nameof(UcUsername));
				OnPropertyChangedExplicit(nameof(IsOkEnabled));
			}
		}

		bool AllowAdvancedMode => m_uiOptions.HasFlag(ATConnectionDialogUiOptions.AllowAdvancedMode);

		bool ShowGetPassword => m_uiOptions.HasFlag(ATConnectionDialogUiOptions.ShowGetPassword);

		bool ShowGetServerAddress => m_uiOptions.HasFlag(ATConnectionDialogUiOptions.ShowGetServerAddress);

		public bool ShowButtonTryAgainLater => m_uiOptions.HasFlag(ATConnectionDialogUiOptions.ShowButtonTryAgainLater);

		public bool ShowUsernamePasswordForAutoAuthentification => m_uiOptions.HasFlag(ATConnectionDialogUiOptions.ShowUsernamePasswordForAutoAuthentification);

		/// <summary>
		/// True when advanced mode is allowed and at least one section is hidden. After the
		/// ShowGetPassword start (reduced shown, advanced and server hidden) it is true; once
		/// ShowAdvancedSettingsExecute shows all three it becomes false.
		/// </summary>
		public bool IsAdvancedSettingsButtonVisible =>
			AllowAdvancedMode
			&& (!IsReducedCredentialSettingsVisible
				|| !IsAdvancedCredentialSettingsVisible
				|| !IsServerSettingsVisible);

		/// <summary>
		/// The counterpart of the advanced button: it needs all three sections visible and a dialog
		/// started in a reduced mode, so going back runs InitShowMode.
		/// </summary>
		public bool IsReducedSettingsButtonVisible =>
			(ShowGetPassword || ShowGetServerAddress)
			&& IsReducedCredentialSettingsVisible
			&& IsAdvancedCredentialSettingsVisible
			&& IsServerSettingsVisible;

		/// <summary>
		/// These setters raise no change events of their own; RefreshUiSettings announces them
		/// after each change.
		/// </summary>
		public bool IsReducedCredentialSettingsVisible { get; private set; }
		public bool IsAdvancedCredentialSettingsVisible { get; private set; }
		public bool IsServerSettingsVisible { get; private set; }

		public ICommand ShowAdvancedSettingsCommand { get; }
		public ICommand ShowReducedSettingsCommand { get; }

		public string WindowsUsername
		{
			get
			{
				return m_inputWindowsUsername;
			}
			set
			{
				m_inputWindowsUsername = value;
				// The helper splits the typed text into a name and a domain. The domain goes
				// through the WindowsDomain setter, so its validation and notifications run as
				// well.
				ATClientLoginDataHelper.ExtractDomainFromUsername(m_inputWindowsUsername, out string domainFromUsername, out string transformedUsername);
				LoginData.WindowsUsername = transformedUsername;
				WindowsDomain = domainFromUsername;
				OnPropertyChanged(nameof(WindowsUsername));
				OnPropertyChangedExplicit(nameof(IsOkEnabled));
			}
		}

		public string WindowsDomain
		{
			get
			{
				// An empty domain in the live data shows the domain of the original login data
				// instead.
				if (string.IsNullOrEmpty(LoginData.WindowsDomain))
				{
					return m_originalLoginData.WindowsDomain;
				}

				return LoginData.WindowsDomain;
			}
			set
			{
				LoginData.WindowsDomain = value;
				OnPropertyChanged(nameof(WindowsDomain));
				OnPropertyChangedExplicit(nameof(IsOkEnabled));
			}
		}

		public System.Security.SecureString Password
		{
			get { return LoginData.Password; }
			set
			{
				LoginData.Password = value;
				OnPropertyChanged(nameof(Password));
				OnPropertyChangedExplicit(nameof(IsOkEnabled));
			}
		}

		public ATClientLoginMode LoginMode
		{
			// LoginData is null after Dispose, so the getter then reports WindowsIntegrated. The
			// setter has no such guard.
			get { return LoginData?.LoginMode ?? ATClientLoginMode.WindowsIntegrated; }
			set
			{
				LoginData.LoginMode = value;
				OnPropertyChanged(nameof(LoginMode));
				OnPropertyChangedExplicit(nameof(LoginModeItem));
			}
		}

		public bool UserHasPasswordChanged { get; set; }

		public bool SavePassword { get; set; }
		public bool ShowDummyPassword { get; set; }

		public ClientLoginModeComboBoxItem LoginModeItem
		{
			get
			{
				// Looks up the item for the current mode. If none exists, for example for
				// WindowsWithUserCredentials, which CreateClientLoginModeList never adds,
				// AddHiddenLoginItems appends it and the search runs again. Modes that are still
				// missing afterwards give null.
				var displayedLoginMode =
					AllLoginModes.FirstOrDefault(a_item => a_item.LoginMode == LoginData.LoginMode);
				if (displayedLoginMode == null)
				{
					AddHiddenLoginItems(LoginData.LoginMode);
					displayedLoginMode =
						AllLoginModes.FirstOrDefault(a_item => a_item.LoginMode == LoginData.LoginMode);
				}
				return displayedLoginMode;
			}
			set
			{
				// A null selection leaves the mode unchanged, but the dependent fields are still
				// announced because their validation depends on LoginMode.
				if (value != null)
				{
					LoginData.LoginMode = value.LoginMode;
				}

				OnPropertyChanged(nameof(LoginModeItem));
				OnPropertyChangedExplicit(nameof(UcUsername));
				OnPropertyChangedExplicit(nameof(WindowsUsername));
				OnPropertyChangedExplicit(nameof(WindowsDomain));
				OnPropertyChangedExplicit(nameof(IsOkEnabled));
			}
		}

		public ObservableCollection<ClientLoginModeComboBoxItem> AllLoginModes { get; set; }
		#endregion

		public string Message { get; set; }
		public string ButtonOkText { get; set; }
		public string ButtonTryAgainLaterText { get; set; }

		public string ButtonCancelText { get; set; }

		public ATClientLoginData LoginData { get; private set; }
		
		public bool IsErrorMessageVisible => false == string.IsNullOrWhiteSpace(ErrorMessage);
		public string ErrorMessage { get; set; }
		#region Implementation of IDataErrorInfo

		public bool IsOkEnabled => false == HasErrors;

		/// <summary>
		/// Any of the three validated properties returning a non-empty message counts as an error
		/// and disables OK.
		/// </summary>
		public bool HasErrors
		{
			get
			{
				return (false == String.IsNullOrEmpty(this[nameof(WindowsUsername)]))
					   || (false == String.IsNullOrEmpty(this[nameof(UcUsername)]))
					   || (false == String.IsNullOrEmpty(this[nameof(ServerAddress)]));
			}
		}

		public string Error
		{
			// Only the per-property messages are used; the object-level error is always empty.
			get { return String.Empty; }
		}

		public string this[string a_columnName]
		{
			get
			{
				var result = String.Empty;
				try
				{
					switch (a_columnName)
					{
						case nameof(WindowsUsername):
							// The Windows user name and domain are checked only in
							// WindowsWithUserCredentials mode.
							if (LoginMode != ATClientLoginMode.WindowsWithUserCredentials)
							{
								break;
							}

							if (String.IsNullOrWhiteSpace(WindowsUsername))
							{
								result = ClientConnectorClt.ids_CredentialValidation_WindowsUsernameEmpty;
							}

							// A missing domain is appended to any user-name message. With both
							// empty the result holds both texts; with only the domain empty it
							// starts with a space.
							if (!String.IsNullOrWhiteSpace(WindowsDomain)) break;
							result += " " + ClientConnectorClt.ids_CredentialValidation_WindowsDomainEmpty;

							break;
						case nameof(UcUsername):
							// && binds tighter than ||, so the mode test reads Atlas OR
							// (AutomaticLogon AND ShowUsernamePasswordForAutoAuthentification),
							// and it applies only while a credential section is visible.
							if (
								(IsReducedCredentialSettingsVisible || IsAdvancedCredentialSettingsVisible)
								&& (LoginMode == ATClientLoginMode.Atlas || LoginMode == ATClientLoginMode.AutomaticLogon 
									&& ShowUsernamePasswordForAutoAuthentification)
								&& string.IsNullOrWhiteSpace(UcUsername))
							{
								result = ClientConnectorClt.ids_CredentialValidation_UcUsernameEmpty;
							}
							break;
						case nameof(ServerAddress):
							// The stored address is read directly, so choosing the searching
							// placeholder, which the ServerAddress setter does not store, cannot
							// hide an empty address.
							if (String.IsNullOrWhiteSpace(m_serverData.ServerAddress))
							{
								result = ClientConnectorClt.ids_SettingsDlg_InavlidServername;
							}
							break;
					}
				}
				catch (Exception e)
				{
					// A throwing check is logged as a warning and returns an empty message, so it
					// does not block OK.
					AtlasCltLog.Connection.WARNING(e);
				}
				return result;
			}
		}

		#endregion

		/// <summary>
		/// The options must be set before InitCredentialSettings, because CreateClientLoginModeList
		/// reads them. UseServerUrisOnly is set before InitShowMode so that later server list
		/// refreshes see it.
		/// </summary>
		public ConnectionDialogViewModel(ATConnectionDialogInit a_initData)
		{
			ShowAdvancedSettingsCommand = new RelayCommand(ShowAdvancedSettingsExecute);
			ShowReducedSettingsCommand = new RelayCommand(ShowReducedSettingsExecute);
			m_uiOptions = a_initData.UiOptions;
			ErrorMessage = a_initData.ErrorMessage;
			m_serverDiscovery = a_initData.ServerDiscoveryUiSupport;
			SavePassword = a_initData.SaveUserPassword;
			InitCredentialSettings(a_initData.LoginData);
			InitServerSettings(a_initData.ServerAddress);
			ButtonOkText = string.IsNullOrEmpty(a_initData.ButtonConnectText) ? ClientConnectorClt.ids_Dialog_ButtonOk : a_initData.ButtonConnectText;
			ButtonCancelText = string.IsNullOrEmpty(a_initData.ButtonCancelText) ? ClientConnectorClt.ids_Dialog_ButtonCancel : a_initData.ButtonCancelText;
			ButtonTryAgainLaterText = string.IsNullOrEmpty(a_initData.ButtonTryAgainLaterText) ? ClientConnectorClt.ids_Dialog_ButtonTryAgainLater : a_initData.ButtonTryAgainLaterText;
			UseServerUrisOnly = a_initData.UseServerUrIsOnly;
			InitShowMode();
		}

		#region Server Address

		private ATServerAddressData m_serverData;
		private ATObservableCollection<ServerComboBoxItem> m_allServerAddresses;

		public bool IsManualServerSelection
		{
			get { return false == m_serverData.AutoServerDiscovery; }
		}

		public string ServerAddress
		{
			get { return m_serverData.ServerAddress; }
			set
			{
				// Choosing the searching placeholder keeps the previous address. Choosing the
				// discovery text switches AutoServerDiscovery on, and any other text switches it
				// off. Notifications are raised in every case, so bindings re-read the stored
				// value.
				if (value != ClientConnectorClt.ids_SettingsDlg_SearchServers)
				{
					m_serverData.ServerAddress = value;
					m_serverData.AutoServerDiscovery = value == ClientConnectorClt.ids_ServerDiscovery;
				}
				OnPropertyChanged(nameof(ServerAddress));
				OnPropertyChangedExplicit(nameof(IsOkEnabled));
				OnPropertyChangedExplicit(nameof(IsManualServerSelection));
			}
		}

		/// <summary>
		/// Created lazily on first access, with the SynchronizationContext current at that moment.
		/// It wraps whichever collection m_allServerAddresses held then.
		/// </summary>
		public ATReadOnlyObservableCollectionVM<ServerComboBoxItem> AllServerAddresses => m_allServerAddressesVM ?? (m_allServerAddressesVM = new ATReadOnlyObservableCollectionVM<ServerComboBoxItem>(m_allServerAddresses, SynchronizationContext.Current));

		/// <summary>
		/// Maps the localized discovery entry to the "&lt;autodiscover&gt;" literal so that
		/// ATServerAddressHelper can recognize it; any other address is returned unchanged.
		/// </summary>
		private string GetServerAddress()
		{
			if (String.CompareOrdinal(ServerAddress, ClientConnectorClt.ids_ServerDiscovery) != 0)
			{
				return ServerAddress;
			}

			return "<autodiscover>";
		}

		/// <summary>
		/// If the user picked the discovery entry, ServerAddress becomes "&lt;autodiscover&gt;",
		/// the helper reports auto-discovery, and the returned address becomes the original
		/// ServerAddressWithAccessType with AutoServerDiscovery set to true.
		/// </summary>
		public ATServerAddressData GetServerData()
		{
			var addressAsString = GetServerAddress();
			var autoDiscovery = ATServerAddressHelper.IsServerAutoDiscoverAddress(addressAsString);
			if (autoDiscovery)
			{
				addressAsString = m_originalServerData.ServerAddressWithAccessType;
			}
			ATServerAddressData result = new ATServerAddressData()
			{
				AutoServerDiscovery = autoDiscovery,
				ServerAddress = addressAsString
			};
			return result;
		}
		
		/// <summary>
		/// Shows all three sections and refreshes both toggle buttons.
		/// </summary>
		private void ShowAdvancedSettingsExecute(object a_parameter)
		{
			IsReducedCredentialSettingsVisible = true;
			IsAdvancedCredentialSettingsVisible = true;
			IsServerSettingsVisible = true;
			RefreshUiSettings();
		}

		/// <summary>
		/// Going back to reduced view re-runs InitShowMode, which also resets some of the edited
		/// data to the originals.
		/// </summary>
		private void ShowReducedSettingsExecute(object a_parameter)
		{
			InitShowMode();
		}

		private void InitShowMode()
		{
			// Password mode restores AutoAuthentication and re-inits the server settings from the
			// original, which discards server edits. The LoginMode assignment rewrites the same
			// value only to raise its notifications.
			if (m_uiOptions.HasFlag(ATConnectionDialogUiOptions.ShowGetPassword))
			{
				LoginData.AutoAuthentication = m_originalLoginData.AutoAuthentication;
				LoginMode = LoginData.LoginMode;
				InitServerSettings(m_originalServerData);
				IsReducedCredentialSettingsVisible = true;
				IsAdvancedCredentialSettingsVisible = false;
				IsServerSettingsVisible = false;
				// Advanced credentials stay visible when the original mode was WindowsIntegrated.
				if (m_originalLoginData != null
					&& m_originalLoginData.LoginMode == ATClientLoginMode.WindowsIntegrated)
				{
					IsAdvancedCredentialSettingsVisible = true;
				}
			}
			else if (m_uiOptions.HasFlag(ATConnectionDialogUiOptions.ShowGetServerAddress))
			{
				// Server-only mode replaces LoginData with the password-less original clone, so
				// typed credentials are dropped.
				InitCredentialSettings(m_originalLoginData);
				IsReducedCredentialSettingsVisible = false;
				IsAdvancedCredentialSettingsVisible = false;
				IsServerSettingsVisible = true;
			}
			else
			{
				IsReducedCredentialSettingsVisible = true;
				IsAdvancedCredentialSettingsVisible = true;
				IsServerSettingsVisible = true;
			}
			RefreshUiSettings();
		}

		/// <summary>
		/// Announces the five visibility properties whose private setters raise nothing themselves.
		/// </summary>
		private void RefreshUiSettings()
		{
			OnPropertyChangedExplicit(nameof(IsAdvancedSettingsButtonVisible));
			OnPropertyChangedExplicit(nameof(IsReducedSettingsButtonVisible));
			OnPropertyChangedExplicit(nameof(IsReducedCredentialSettingsVisible));
			OnPropertyChangedExplicit(nameof(IsAdvancedCredentialSettingsVisible));
			OnPropertyChangedExplicit(nameof(IsServerSettingsVisible));
		}

		private void InitCredentialSettings(ATClientLoginData a_loginData)
		{
			try
			{
				LoginData = a_loginData;

				// The clone is taken before any mode correction below, so it keeps the caller's
				// mode.
				m_originalLoginData = a_loginData.CloneWithoutPassword();

				AllLoginModes = CreateClientLoginModeList(ATClientLoginModeHelper.GetAll());

				// When the current mode has no list item, the first item is selected and its mode
				// becomes the login mode.
				if (LoginModeItem == null && AllLoginModes.Count > 0)
				{
					LoginModeItem = AllLoginModes[0];
					LoginData.LoginMode = AllLoginModes[0].LoginMode;
				}

				m_inputWindowsUsername = a_loginData.WindowsUsername;
			}
			catch (Exception)
			{
				// Any exception ends initialization silently, so the fields set after the failing
				// step keep their previous values.
				return;
			}
		}
		#endregion

		private ObservableCollection<ClientLoginModeComboBoxItem> CreateClientLoginModeList(ATClientLoginMode[] a_loginModes)
		{
			ObservableCollection<ClientLoginModeComboBoxItem> result = new ObservableCollection<ClientLoginModeComboBoxItem>();
			// The automatic entry comes first and only when the option allows it. From the given
			// modes only Atlas and WindowsIntegrated get entries; other values are skipped.
			if (m_uiOptions.HasFlag(ATConnectionDialogUiOptions.AllowAutoAuthentification))
			{
				result.Add(new ClientLoginModeComboBoxItem() { DisplayText = ClientConnectorClt.ids_AutoCredentialCheck, LoginMode = ATClientLoginMode.AutomaticLogon });
			}
			foreach (var item in a_loginModes)
			{
				switch (item)
				{
					case ATClientLoginMode.Atlas:
						result.Add(new ClientLoginModeComboBoxItem() { DisplayText = ClientConnectorClt.ids_CredentialDlg_LoginAtlas, LoginMode = ATClientLoginMode.Atlas });
						break;
					case ATClientLoginMode.WindowsIntegrated:
						result.Add(new ClientLoginModeComboBoxItem() { DisplayText = ClientConnectorClt.ids_CredentialDlg_LoginIntegratedWindows, LoginMode = ATClientLoginMode.WindowsIntegrated });
						break;
				}
			}

			return result;
		}
		private void InitServerSettings(ATServerAddressData a_serverData)
		{
			// A null argument becomes a fresh ATServerAddressData. Each call starts a new, empty
			// server list.
			m_serverData = a_serverData ?? new ATServerAddressData();
			m_originalServerData = m_serverData.Clone();
			m_allServerAddresses = new ATObservableCollection<ServerComboBoxItem>(true);

			// For auto-discovery the discovery text is shown, and the setter then sets
			// AutoServerDiscovery to true again.
			ServerAddress = m_serverData.AutoServerDiscovery
								? ClientConnectorClt.ids_ServerDiscovery
								: m_serverData.ServerAddress;
		}

		private async Task StartServerDiscoveryAsync()
		{
			if (m_serverDiscovery != null)
			{
				// The first refresh passes no servers and "not finished", which shows the fixed
				// entries plus the searching placeholder.
				RefreshServerListAndDisplayProgress(null, false);
				StateText = ClientConnectorClt.ids_SettingsDlg_SearchServers;
				IsWorking = true;
				List<Task<IEnumerable<ATServerDiscoveryResultItem>>> searchTasks = m_serverDiscovery.GetFindServerTasks("");
				List<string> completeServerList = new List<string>();
				while (searchTasks.Count > 0)
				{
					// Results are processed in the order the tasks finish, not the order they were
					// created.
					Task<IEnumerable<ATServerDiscoveryResultItem>> finishedTask = await Task.WhenAny(searchTasks);
					searchTasks.Remove(finishedTask);

					IEnumerable<ATServerDiscoveryResultItem> servers = finishedTask.Result;
					completeServerList.AddRange(servers.Select(a_server => a_server.Address));
					// Duplicates are removed with the default case-sensitive string comparison, so
					// "a" and "A" both stay in the list.
					completeServerList = CheckForDoubleEntries(completeServerList);
					// Only the last finished task passes true, which removes the searching
					// placeholder. For example, task results {"a"} and then {"b","a"} give a
					// merged list of "a" and "b" and a count of 2.
					RefreshServerListAndDisplayProgress(completeServerList, searchTasks.Count == 0);
				}

				IsWorking = false;
			}
			else
			{
				RefreshServerListAndDisplayProgress(null, true);
			}
		}

		private static List<string> CheckForDoubleEntries(List<string> a_list)
		{
			HashSet<string> hashSet = new HashSet<string>();
			foreach (var item in a_list)
			{
				hashSet.Add(item);
			}

			return hashSet.ToList();
		}

		/// <summary>
		/// Entries are added in a fixed order: auto-discovery, last server, found servers, then the
		/// placeholder at the end. Any exception is swallowed.
		/// </summary>
		private void RefreshServerListAndDisplayProgress(IEnumerable<string> a_servers, bool a_isfinishedWithSearch)
		{
			try
			{
				AddAutoDiscoveryEntry();
				AddLastServerSetEntry();
				int foundServers = AddNewServerEntries(a_servers);
				AddIsSearchingEntry(a_isfinishedWithSearch);
				RefreshServerListDisplayText(foundServers);
			}
			catch
			{
			}
		}
		private void AddAutoDiscoveryEntry()
		{
			// No auto-discovery entry is added when the option is missing or only server URIs may
			// be used.
			if (!m_uiOptions.HasFlag(ATConnectionDialogUiOptions.AllowAutoGetServerAddress) || UseServerUrisOnly)
			{
				return;
			}

			if (m_allServerAddresses.Any(a_item => a_item.IsAutoDiscover) == false)
			{
				m_allServerAddresses.Add(new ServerComboBoxItem(ClientConnectorClt.ids_ServerDiscovery) { IsAutoDiscover = true });
			}
		}

		private void AddLastServerSetEntry()
		{
			string originalServerAddress = m_originalServerData.ServerAddress;
			// The last used address is added only if it is not blank and no entry matches it,
			// ignoring case.
			if (m_allServerAddresses.Any(a_item => string.Compare(originalServerAddress, a_item.DisplayText, StringComparison.OrdinalIgnoreCase) == 0) == false
				&& string.IsNullOrWhiteSpace(originalServerAddress) == false)
			{
				m_allServerAddresses.Add(new ServerComboBoxItem(originalServerAddress));
			}
		}

		private int AddNewServerEntries(IEnumerable<string> a_servers)
		{
			if (a_servers == null)
			{
				a_servers = new string[0];
			}
			int foundServers = 0;
			foreach (var server in a_servers)
			{
				if (m_allServerAddresses.Any(a_item => String.Compare(server, a_item.DisplayText, StringComparison.OrdinalIgnoreCase) == 0) == false)
				{
					m_allServerAddresses.Add(new ServerComboBoxItem(server));
				}
				// The count includes servers that were already listed, so it reflects everything
				// found so far, not just the new entries.
				foundServers++;
			}

			return foundServers;
		}
		
		private void AddIsSearchingEntry(bool a_isfinishedWithSearch)
		{
			// The placeholder is removed and re-added so it stays at the end of the list.
			m_allServerAddresses.RemoveAll(a_item => a_item.IsSearchingInfo);
			if (a_isfinishedWithSearch == false)
			{
				m_allServerAddresses.Add(new ServerComboBoxItem(ClientConnectorClt.ids_SettingsDlg_SearchServers) { IsSearchingInfo = true });
			}
		}

		private void RefreshServerListDisplayText(int a_foundServersCount)
		{
			switch (a_foundServersCount)
			{
				case 0:
					StateText = ClientConnectorClt.ids_SettingsDlg_FoundNoServers;
					break;
				case 1:
					StateText = ClientConnectorClt.ids_SettingsDlg_FoundOneServer;
					break;
				default:
					// For example, a count of 3 is formatted into the plural text.
					StateText = String.Format(ClientConnectorClt.ids_SettingsDlg_FoundServers, a_foundServersCount);
					break;
			}

			// Because each refresh clears IsWorking, it is true only until the first discovery
			// task finishes.
			IsWorking = false;
		}

		#region OnPropertyChanged

		private string m_stateText;

		public string StateText
		{
			get { return m_stateText; }
			set
			{
				m_stateText = value;
				OnPropertyChanged(nameof(StateText));
			}
		}

		private bool m_isWorking;
		private bool m_useServerUrisOnly;
		private ATReadOnlyObservableCollectionVM<ServerComboBoxItem> m_allServerAddressesVM;

		public bool IsWorking
		{
			get { return m_isWorking; }
			set
			{
				m_isWorking = value;
				OnPropertyChanged(nameof(IsWorking));
			}
		}

		public bool UseServerUrisOnly
		{
			get
			{
				return m_useServerUrisOnly;
			}
			set
			{
				m_useServerUrisOnly = value;
				OnPropertyChanged(nameof(UseServerUrisOnly));
			}
		}

		#endregion

		public ConnectionDialogViewModel.Result SelectedButton { get; set; }

		public void Dispose()
		{
			// After this, LoginMode falls back to WindowsIntegrated, but the other credential
			// properties dereference LoginData directly.
			LoginData?.Dispose();
			LoginData = null;
		}

		/// <summary>
		/// Adds the WindowsWithUserCredentials item at most once. It is added when called without a
		/// mode or with that mode; any other mode adds nothing.
		/// </summary>
		public void AddHiddenLoginItems(ATClientLoginMode? a_loginMode = null)
		{
			if (AllLoginModes.Any(a_item => a_item.LoginMode == ATClientLoginMode.WindowsWithUserCredentials))
			{
				return;
			}

			if (a_loginMode == ATClientLoginMode.WindowsWithUserCredentials
				|| a_loginMode == null)
			{
				AllLoginModes.Add(new ClientLoginModeComboBoxItem() { DisplayText = ClientConnectorClt.ids_CredentialDlg_LoginWindows, LoginMode = ATClientLoginMode.WindowsWithUserCredentials });
			}
		}

		public void StartDiscoveryTaskInBackground()
		{
			// Starts discovery on the thread pool and returns without waiting for it.
			Task.Run(
				() =>
				{
					StartServerDiscoveryAsync().ContinueWithThreadPool(false);
				});
		}
	}
}
