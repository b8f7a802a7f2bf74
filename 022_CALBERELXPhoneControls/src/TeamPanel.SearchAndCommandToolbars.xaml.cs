using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Threading;

// ReSharper disable once CheckNamespace
namespace CALBEREL.XPhone.Controls
{
	/// <summary>
	/// Team contacts panel, which is part of the QuickPanel.
	/// </summary>
	public sealed partial class TeamPanel : Control
	{
		#region private methods

		/// <summary>
		/// Performs the one-click command.
		/// </summary>
		/// <param name="a_contact">XPContact object</param>
		[SuppressMessage("ReSharper", "ExceptionNotDocumented")]
		private void OneClick(XPContact a_contact)
		{
			this.ErrorMessage = string.Empty;
			try
			{
				Log.Team.TRACE(() => "Entered OneClick command");
				// While the splitter flag is set, the click is swallowed. The finally block always
				// clears the flag, so it affects only one click.
				if (m_isSplitterActive == false)
				{
					// execute the default action (= calling).
					XPCommandToolbar ct = this.GetCommandToolbar(a_contact, XPCommandToolbarId.DblClickContactToolbar);
					if (ct != null && ct.Collection != null && ct.Collection.Count > 0)
					{
						// The command that runs is the first one in the toolbar that can execute.
						// It is started without being awaited, so its failures are not caught
						// here.
						var fcmd = ct.Collection.FirstOrDefault(a_cmd => a_cmd.CanExecute(null));
						if (fcmd != null)
						{
							Log.Team.TRACE(() => "Execute OneClick command: " + fcmd);
							fcmd.ExecuteAsync();
						}
					}
				}
			}
			catch (Exception e)
			{
				this.ErrorMessage = e.GetDetailedMessage(Log.Team);
			}
			finally
			{
				m_isSplitterActive = false;
			}
			Log.Team.TRACE(() => "Left OneClick command");
		}

		/// <summary>
		/// Handles the splitter click event and sets a property to switch between single click events in period
		/// without source event
		/// </summary>
		/// <param name="a_boolValue">String indicating a raised or cancled one click event</param>
		[SuppressMessage("ReSharper", "UnusedMember.Local")]
		[SuppressMessage("ReSharper", "ExceptionNotDocumented")]
		[SuppressMessage("ReSharper", "UnusedParameter.Local")]
		private void SplitterClick(string a_boolValue)
		{
			// Only the exact text of bool.TrueString turns the flag on; any other value, including
			// null, turns it off.
			m_isSplitterActive = a_boolValue == bool.TrueString;
		}

		/// <summary>
		/// Initializes the team list contact search object. Does nothing when called more than once.
		/// </summary>
		[SuppressMessage("ReSharper", "ExceptionNotDocumented")]
		private void InitializeContactSearch()
		{
			// avoid entering the lock unnecessarily
			if (m_search != null)
			{
				return;
			}
			// initialize the members
			lock (m_lockSync)
			{
				// This second check inside the lock stops two callers that both passed the
				// unlocked check from each creating a search object.
				if (m_search != null)
				{
					return;     // there might be a race condition without explicit memory fencings
				}
				m_search = ComponentContacts.CreateSearch(new SearchRequest { RequestMode = VDCRequestMode.Optimized }, XPhone.Model.XPContactExtensions.Default, ContactSortMode.Auto, "View.TeamPanel");
				m_search.AutoAdapterMode = XPContactSearch.AdapterMode.Action | XPContactSearch.AdapterMode.Pattern;
				// Any earlier wrapper is cleared before it is replaced by a new read-only view
				// over m_search.Contacts.
				m_contactsSearchSource?.Clear();
				m_contactsSearchSource = new ATReadOnlyObservableCollection<XPContact>(m_search.Contacts, true);
			}
		}

		/// <summary>
		/// Executes the async team list search and performs the UI update
		/// </summary>
		/// <param name="a_delay">adding a delay if the filter changes fast</param>
		[SuppressMessage("ReSharper", "ExceptionNotDocumented")]
		private async Task StartSearchAsync(bool a_delay = false)
		{
			// The flag is set only once this call has claimed the in-progress state, so an early
			// return or an exception before that point never clears a progress flag owned by
			// another call.
			bool stopProgress = false;      // we need an extra statement, because IsSearchInProgress is also set in another thread

			try
			{
				// check the object
				if (m_search == null)
				{
					throw new Exception("Null XPContactSearch object");
				}
				// get the current search string
				string searchString = Filter;
				// empty string?
				if (string.IsNullOrWhiteSpace(searchString))
				{
					StopSearch(false, false);
					return;     // we can stop here
				}
				// abort the search if there is no search necessary
				if (string.Equals(m_activeSearchString, searchString))
				{
					return;
				}
				// save the search string
				m_activeSearchString = searchString;
				// wait a moment in the case of input which changes fast
				if (a_delay)
				{
					await Task.Delay(TimeSpan.FromMilliseconds(400));
					// After the 400 ms pause, a newer keystroke will have replaced
					// m_activeSearchString, so this older call returns and only the most recent
					// filter goes on to search.
					if (!string.Equals(m_activeSearchString, searchString))
					{
						return;
					}
				}

				// SearchResults is rebuilt only when it is still null or when it currently shows
				// the contact list; otherwise the existing collection wrapping
				// m_contactsSearchSource is reused, because the search object refills that same
				// source.
				if (m_contactsHasContactList || SearchResults == null)
				{
					// search() calls also Clear(), so the SearchedListSource is empty during the search
					m_search.Clear();
					SearchResults = new TeamItemObservableCollection(m_contactsSearchSource, SynchronizationContext.Current, true);
					m_contactsHasContactList = false;
				}

				// start search
				m_isSearchInProgress = true;
				// From this point on, the finally block resets m_isSearchInProgress, even when the
				// search throws.
				stopProgress = true;

				Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>> adapter = SelectedAdapter ?? new Tuple<IVDCAdapter, IReadOnlyList<IVDCAdapter>>(null, null);
				Dictionary<Tuple<VDCProvider, IVDCAdapter>, object> filter = null;

				// The group filter depends on the roster adapter. A single group limits the search
				// to the selected team item and does nothing if none is selected; some groups
				// limits it to every group currently listed in m_teamsListBox.
				if (adapter.Item1 == CLSAdapter.RosterOnlyOneGroup)
				{
					var group = SelectedTeamItem;
					if (group != null)
					{
						filter = CLSAdapter.CreateSearchFilterForGroups(group.Item1.Id);
					}
				}
				else if (adapter.Item1 == CLSAdapter.RosterSomeGroups)
				{
					filter = CLSAdapter.CreateSearchFilterForGroups(m_teamsListBox.Items.Cast<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>>().Select(item => item.Item1.Id).ToList());
				}
				VDCSearchResponse r = await m_search.SearchFulltextAsync(searchString, adapter.Item2, XPContactSearch.SearchFlags.WildcardsInPatterns | XPContactSearch.SearchFlags.QueryInAdapters, null, filter);
				// check the search response for error messages
				if (r.State != VDCSearchState.Success)
				{
					var sb = new System.Text.StringBuilder();
					if (r.AdapterMessages != null)
					{
						foreach (string msg in r.AdapterMessages.Values.SelectMany(a_messages => a_messages))
						{
							sb.AppendLine(msg);
						}
					}
					if (r.ProviderMessages != null)
					{
						foreach (string msg in r.ProviderMessages.Values.SelectMany(a_messages => a_messages))
						{
							sb.AppendLine(msg);
						}
					}
					if (sb.Length > 0)
					{
						ErrorMessage = sb.ToString();
					}
				}

				// The search toolbar is created lazily on the first search that gets this far.
				if (false == m_isSearchResultsToolbarCreated)
				{
					CreateToolbarForSearchCommands();
				}

				RefreshAllSearchItems();
			}
			catch (Exception e)
			{
				ErrorMessage = e.GetDetailedMessage(Log.Team);
			}
			finally
			{
				if (stopProgress)
				{
					m_isSearchInProgress = false;
				}
			}
		}

		/// <summary>
		/// Initiates the refreshing of the search result items.
		/// </summary>
		[SuppressMessage("ReSharper", "ExceptionNotDocumented")]
		private void RefreshAllSearchItems()
		{
			// Dispatcher is captured here on the calling thread; the refresh itself is queued back
			// onto that dispatcher so the items are touched on the UI thread.
			Dispatcher dispatcher = Dispatcher;
			Task.Run(() =>
			{
				try
				{
					dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						if (SearchResults != null)
						{
							// The loop runs over a ToList snapshot, so changes made to
							// SearchResults while items refresh cannot break the enumeration.
							foreach (XPTeamItem item in SearchResults.ToList())
							{
								item.RefreshIfRequired();
							}
						}
					}));
				}
				catch (Exception)
				{
					// perform no action
				}
			});
		}

		/// <summary>
		/// Stops the actual searching task.
		/// </summary>
		/// <param name="a_resetFilter">optional flag to reset the filter</param>
		/// <param name="a_newAdapterSearch">optional flag to start a new search instead of resetting the filter</param>
		[SuppressMessage("ReSharper", "ExceptionNotDocumented")]
		private void StopSearch(bool a_resetFilter = true, bool a_newAdapterSearch = false)
		{
			// clear error message.
			ErrorMessage = null;

			try
			{
				// stop search if not finished and reset the active string
				m_search?.Cancel();

				// forget the search string
				m_activeSearchString = null;

				// empty string indicates the stopping of the search and restores the current FilterMode 
				if (a_resetFilter && !m_isSearchInProgress)
				{
					if (a_newAdapterSearch)
					{
						// The restart runs through DispatcherHelper on the UI thread with the 400
						// ms debounce. m_activeSearchString was nulled just above, so the current
						// filter is searched again.
						DispatcherHelper.RunAsync(async () =>
						{
							await StartSearchAsync(true);
						});
					}
					else
					{
						// reset the filter, which calls all handlers for the stop
						Filter = string.Empty;
					}
				}
				CreateAdditionalTabCommandsToolbar();

				RefreshAllSearchItems();
			}
			catch (Exception e)
			{
				this.ErrorMessage = e.GetDetailedMessage(Log.Team);
			}
		}

		/// <summary>
		/// Reload active search results
		/// </summary>
		private void ReloadSearchResults()
		{
			if (m_contactsSearchSource != null)
			{
				SearchResults = new TeamItemObservableCollection(m_contactsSearchSource, SynchronizationContext.Current, true);
			}
		}

		/// <summary>
		/// Hands the current sources to the observer again and re-reads the telephony state (the panel
		/// may have been out of the visual tree, e.g. after re-docking).
		/// </summary>
		private void ResetSource()
		{
			m_observer.AddOrReplaceSource(Teams);
			m_observer.AddOrReplaceSource(CommandManager);
			m_observer.AddOrReplaceSource(ComponentTelephony);
			UpdateActiveForwarding(ComponentTelephony);
			UpdateActiveDevice(ComponentTelephony);
		}

		private void UpdateActiveForwarding(XPComponentTelephony a_componentTelephony)
		{
			if (a_componentTelephony != null)
			{
				DispatcherHelper.CheckBeginInvokeOnUI(() =>
				{
					this.ActiveForwarding = a_componentTelephony.ActiveForwarding;
				});
			}
		}

		private void UpdateActiveDevice(XPComponentTelephony a_componentTelephony)
		{
			if (a_componentTelephony != null)
			{
				DispatcherHelper.CheckBeginInvokeOnUI(() =>
				{
					this.ActiveDevice = a_componentTelephony.ActiveDevice;
					if (ActiveDevice != null)
					{
						ConstructTeamPanelMainToolbar();
					}
				});
			}

		}

		private void ConstructTeamPanelMainToolbar()
		{
			XPCommandToolbar ct = this.GetCommandToolbar<XPEmptyContext>(null, XPCommandToolbarId.TeamPanelMainToolbar);
			if (ct != null && ct.Collection != null && ct.Collection.Count > 0)
			{
				var cm = TeamPanelCommandsMenu;
				if (cm != null)
				{
					cm.Initialize();
					cm.ItemsSource = ct.Collection;
				}
			}
		}

		#endregion

		#region event handlers

		private void ComponentTelephony_AgentProviderChanged(XPComponentTelephony args1, PropertyChangedEventArgs args2)
		{
			this.AgentProvider = args1.AgentProvider;
		}

		#endregion

		#region Command support

		/// <summary>
		/// Creates an XPCommandToolbar with the CommandToolbarBuilder and associates it with this TeamPanel.
		/// </summary>
		/// <typeparam name="T">The type of the context.</typeparam>
		/// <param name="a_t">The context as T.</param>
		/// <param name="a_toolbarId">The Id of the command toolbar.</param>
		/// <param name="a_key">key to add to the toolbar data</param>
		/// <param name="a_value">value to add to the toolbar data</param>
		/// <param name="a_key2">key to add to the toolbar data</param>
		/// <param name="a_value2">value to add to the toolbar data</param>
		/// <returns>The associated XPCommandToolbar or NULL, if it could not be retrieved.</returns>
		internal XPCommandToolbar GetCommandToolbar<T>(T a_t, XPCommandToolbarId a_toolbarId, string a_key = null, object a_value = null, string a_key2 = null, object a_value2 = null)
			where T : class
		{
			if (CommandManager == null)
			{
				Log.Team.WARNING("NULL CommandManager (Toolbar ID: {0})", new object[] { a_toolbarId });
				return null;
			}

			// The toolbar callbacks and SynchronizationContext.Current are bound when it is
			// created, so this should be called on the UI thread.
			XPCommandToolbar<T> commandToolbar = CommandManager.CreateCommandToolbar<T>(a_toolbarId, OnNewContext, OnBeforeExecute, OnAfterExecute, null, SynchronizationContext.Current);

			// A key/value pair is stored only when both the key and the value are non-null.
			if (a_key != null && a_value != null)
				commandToolbar.ToolbarData.SetValue(a_key, a_value);

			if (a_key2 != null && a_value2 != null)
				commandToolbar.ToolbarData.SetValue(a_key2, a_value2);

			commandToolbar.GetCommands(a_t);
			return commandToolbar;
		}

		private void OnBeforeExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			a_command.SetCommandData("CommandExecutionSource", XPhone.Classes.CommonDeclarations.CommandExecutionSource.MyColleagues);
			try
			{
				switch (a_command.CommandId)
				{
					case ATCommandId.ContactTeamDisplayOptionSet:
					case ATCommandId.ContactTeamSortByName:
					case ATCommandId.ContactTeamSortByNumber:
						IsInteractionInProgress = true;
						// With customized free positioning, the user is asked before display
						// options are applied. Answering No sets a flag in the command data
						// instead of cancelling the command.
						if (SelectedTeamItem.Item1.DisplayTeamItemsCustomized)
						{
							var result = ShowMessageDialog(Resource.TeamPanelConfirmDisplayOptionChangeOnFreePositioning, Resource.TeamPanelConfirmDisplayOptionChangeOnFreePositioningCaption, MessageBoxButton.YesNo);
							if (result == MessageBoxResult.No)
							{
								a_command.SetCommandData("teampanel_ignoredisplayoptionset", true);
							}
						}
						IsInteractionInProgress = false;
						break;
				}
			}
			catch (Exception ex)
			{
				ErrorMessage = ex.GetDetailedMessage(Log.Team);
			}
		}


		/// <summary>
		/// Called by XPCommandToolbar.Execute, when the toolbar instance has a callback function for the context switched event.
		/// </summary>
		/// <param name="a_commandToolbar">XPCommandToolbar object</param>
		/// <param name="a_command">XPCommand object</param>
		/// <returns>true, if the new context was handled successfully</returns>
		private Task<bool> OnNewContext(XPCommandToolbar a_commandToolbar, XPCommand a_command)
		{
			// When no case returns, the result is false unless a move command found a second
			// context; a command that throws also falls through to false.
			bool isSecondContext = false;
			ErrorMessage = string.Empty;

			try
			{
				switch (a_command.CommandId)
				{
					case ATCommandId.ContactMoveExistingToGroup:
					case ATCommandId.ContactMoveExistingToGroupMultiselect:
						if (a_command.GetCommandData("second_context", out object secondContext))
						{
							a_command.CommandContext = secondContext;
							isSecondContext = true;
						}
						break;

					case ATCommandId.ContactGroupRemove:
						var tg = (CLSGroup)a_command.CommandContext;
						// The favorites and other-contacts groups cannot be removed. The user is
						// told so and the command is refused.
						if (tg.Features.HasFlag(CLSGroup.Feature.IsFavourites))
						{
							string message = string.Format(Resource.Principal_CannotRemoveWellKnownGroup, Resource.Principal_Favorites);
							string title = a_command.CommandText.ToString();
							ShowMessageDialog(message, title, MessageBoxButton.OKCancel);
							return Task.FromResult(false);
						}
						if (tg.Features.HasFlag(CLSGroup.Feature.IsDefault))
						{
							string message = string.Format(Resource.Principal_CannotRemoveWellKnownGroup, Resource.Principal_OtherContacts);
							string title = a_command.CommandText.ToString();
							ShowMessageDialog(message, title, MessageBoxButton.OKCancel);
							return Task.FromResult(false);
						}

						IsInteractionInProgress = true;
						string explain = string.Format(Resource.Principal_ContactsGroupRemovalConfirmation, tg.Name);
						if (ShowMessageDialog(explain, a_command.CommandText.ToString(), MessageBoxButton.YesNo) == MessageBoxResult.Yes)
						{
							if (ComponentContacts?.ContactList != null)
							{
								// The removal task is started but neither awaited nor observed.
								// The method returns false either way, so the toolbar never runs
								// the command itself.
								Task.FromResult(ComponentContacts.ContactList.RemoveGroupAsync(tg));
							}
						}
						IsInteractionInProgress = false;
						return Task.FromResult(false);

					case ATCommandId.ContactRemoveFromGroup:
						IsInteractionInProgress = true;
						// Any answer other than No counts as consent, so closing the dialog still
						// removes.
						bool doRemove = ShowMessageDialog(Resource.Principal_ContactsContactRemovalConfirmation, Resource.Principal_ContactsRemoveContactFromGroup, MessageBoxButton.YesNo) != MessageBoxResult.No;
						IsInteractionInProgress = false;
						return Task.FromResult(doRemove);

					case ATCommandId.ContactRemoveFromGroupMultiselect:
						IsInteractionInProgress = true;
						bool doRemoveAll = ShowMessageDialog(Resource.Principal_ContactsContactsRemovalConfirmation, Resource.Principal_ContactsRemoveContactFromGroup, MessageBoxButton.YesNo) != MessageBoxResult.No;
						IsInteractionInProgress = false;
						return Task.FromResult(doRemoveAll);

					case ATCommandId.ContactGroupAddNewContact:
						IsInteractionInProgress = true;
						var completionSource = new TaskCompletionSource<bool>();
						Window win = this.FindVisualAncestor<Window>();
						var toolbar = a_commandToolbar.ParentToolbar as XPCommandToolbar;
						// The owner control is read from the parent toolbar's bulk add command
						// when there is one, otherwise from this command.
						var cmdAdd = toolbar?.Collection.FirstOrDefault(a_c => a_c.CommandId == ATCommandId.ContactGroupAddNewContact) ?? a_command;
						cmdAdd.GetCommandData(OwnerKey, out Control owner);
						Window addContactToGroupdlg = null;
						GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(ViewFactoryCallbackMessage.CreateAddContactToGroup(
							(a_wnd) =>
							{
								addContactToGroupdlg = a_wnd;
							},
							completionSource,
							owner,
							a_command,
							win,
							a_command.CommandContext as CLSGroup,
							win,
							true
						));
						// The dialog is set synchronously by the message handler's callback, if at
						// all. With no handler, it stays null and the command is refused.
						if (addContactToGroupdlg != null)
						{
							addContactToGroupdlg.Closed += (a_s, a_e) => IsInteractionInProgress = false;
							addContactToGroupdlg.Show();
							// The command waits for the dialog's TaskCompletionSource, and the
							// interaction flag is cleared when the dialog closes.
							return completionSource.Task;
						}
						IsInteractionInProgress = false;
						return Task.FromResult(false);

					case ATCommandId.AgentLogin:
						return AgentLogin(a_command);

					case ATCommandId.TeamPanelCommandAvailable:
					case ATCommandId.TeamPanelCommandNotAvailableMeals:
					case ATCommandId.TeamPanelCommandNotAvailableMeeting:
					case ATCommandId.TeamPanelCommandNotAvailablePausedByMyself:
					case ATCommandId.TeamPanelCommandNotAvailableTainingOrTeambuilding:
						return AgentNotReady(a_command);

					case ATCommandId.ContactTeamViewDisplayname:
					case ATCommandId.TeamSetFirstNameLastName:
					case ATCommandId.TeamSetFirstNameLongLastNameShort:
					case ATCommandId.TeamSetLastNameLongFirstNameLong:
					case ATCommandId.TeamSetLastNameLongFirstNameShort:
					case ATCommandId.TeamSetLastNameShortFirstNameLong:
					case ATCommandId.TeamSetOnlyFirstName:
					case ATCommandId.TeamSetOnlyLastName:

						a_command.GetCommandData("teampanel_view", out CLSContactDisplayNameType view);

						this.ComponentContacts.TeamList.SearchResultDisplayNameType = view;
						ReloadSearchResults();
						return Task.FromResult(true);

					case ATCommandId.TeamSetInfoTextToHideInfo:
					case ATCommandId.TeamSetInfoTextToDepartment:
					case ATCommandId.TeamSetInfoTextToPosition:
					case ATCommandId.TeamSetInfoTextToCountryCity:
					case ATCommandId.TeamSetInfoTextToCompany:

						a_command.GetCommandData("teampanel_infotexttype", out CLSContactInfoTextType view2);

						this.ComponentContacts.TeamList.SearchResultInfoTextType = view2;
						ReloadSearchResults();
						return Task.FromResult(true);

					case ATCommandId.TeamPanelShowOptions:
						IsInteractionInProgress = true;
						a_command.SetCommandData("CommandOwnerWindow", this.FindVisualAncestor<Window>());
						return Task.FromResult(true);

					case ATCommandId.ContactGroupRename:
						return ContactGroupRename(a_command);

					case ATCommandId.ContactTeamGroupManagement:
						a_command.SetCommandData("group", SelectedTeamItem.Item1);
						// When group management returns false, control breaks out of the switch
						// and the command result is false.
						if (ContactGroupManagement(a_command) == false)
						{
							break;
						}
						return Task.FromResult(true);

					case ATCommandId.TeamPanelNotify:
					case ATCommandId.TeamPanelMore:
					case ATCommandId.TeamPanelShowMyCalls:
					case ATCommandId.TeamPanelCommandsCollapseAll:
					case ATCommandId.TeamPanelMainMore:
						a_command.SetCommandData("CommandOwnerWindow", this.FindVisualAncestor<Window>());
						return Task.FromResult(true);

					case ATCommandId.TeamPanelDeactivateForwarding:
						XPContact reminderContact = a_command.CommandContext as XPContact;
						if (reminderContact == null)
						{
							throw new Exception("Null XPContact object");
						}

						Window reminderDialog = null;
						ReminderCallbackMessage reminderMessage = new ReminderCallbackMessage(Application.Current.MainWindow, reminderContact, (a_wnd) =>
						{
							reminderDialog = a_wnd;
						});
						GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(reminderMessage);
						// The reminder dialog is expected to be set by the Messenger callback
						// during Send.
						reminderDialog.Show();
						return Task.FromResult(false);

					case ATCommandId.TeamPanelLabelRename:
						return GroupLabelRename(a_command);

					case ATCommandId.TeamPanelLabelAdd:
						Point position = new Point();
						// The position defaults to (0,0) when the toolbar has no stored mouse
						// position.
						a_commandToolbar.ToolbarData.GetValue("FreePositioningContextMousePositionForLabel", out position, false, false);
						return GroupLabelAdd(a_command, SelectedTeamItem.Item1, position);

				}
			}
			catch (Exception e)
			{
				ErrorMessage = e.GetDetailedMessage(Log.Team);
			}

			return Task.FromResult(isSecondContext);
		}

		private Task<bool> AgentLogin(XPCommand a_command)
		{
			Window acdLogindlg = null;
			Messenger.Default.Send(ViewFactoryCallbackMessage.CreateAcdLoginDialog((a_wnd) =>
			{
				acdLogindlg = a_wnd;
			}));

			if (acdLogindlg != null)
			{
				IsInteractionInProgress = true;

				acdLogindlg.Topmost = true;
				// A closed dialog or a null result counts as cancel. On OK, the dialog's Tag is
				// taken as the credential pair and becomes the command context; any other Tag type
				// yields a null context.
				if (acdLogindlg.ShowDialog().GetValueOrDefault())
				{
					var loginCredentials = acdLogindlg.Tag as Tuple<string, string>;
					a_command.CommandContext = loginCredentials;
					IsInteractionInProgress = false;
					return Task.FromResult(true);
				}
			}
			IsInteractionInProgress = false;
			return Task.FromResult(false);
		}
		#endregion
	}
}
