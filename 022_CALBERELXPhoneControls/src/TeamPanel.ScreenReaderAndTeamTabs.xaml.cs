using CALBEREL.Atlas;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace CALBEREL.XPhone.Controls
{
    public sealed partial class TeamPanel : Control
    {
        /// <summary>
        /// Handles F6 key navigation to move focus between team panel components.
        /// Returns: true if F6 was handled, false to allow default processing.
        /// </summary>
        private bool HandleF6Navigation()
        {
            try
            {
                // Focus navigation sequence: searchbox -> contacts list -> groups list -> (back to start)
                
                // Check if focus is currently in search box
                if (m_searchBox != null && m_searchBox.IsKeyboardFocusWithin)
                {
                    // Move to contacts list
                    if (m_contactsListBox != null && m_contactsListBox.HasItems)
                    {
                        // Select the first item if nothing is selected
                        if (m_contactsListBox.SelectedIndex < 0)
                        {
                            m_contactsListBox.SelectedIndex = 0;
                        }
                        
                        // SelectedIndex was forced to at least 0 above, so this reads the selected
                        // row. A null container, for example a virtualized row, makes the method
                        // fall through and return false.
                        var firstContactItem = m_contactsListBox.ItemContainerGenerator.ContainerFromIndex(m_contactsListBox.SelectedIndex) as ListBoxItem;
                        if (firstContactItem != null)
                        {
                            firstContactItem.Focus();
                            AnnounceToScreenReader(XPhone.Properties.Resource.ScreenReader_TeamContactsListFocused);
                            return true;
                        }
                    }
                }
                // Check if focus is in contacts list
                else if (m_contactsListBox != null && m_contactsListBox.IsKeyboardFocusWithin)
                {
                    // Move to teams list
                    if (m_teamsListBox != null && m_teamsListBox.HasItems)
                    {
                        // Select the first item if nothing is selected
                        if (m_teamsListBox.SelectedIndex < 0)
                        {
                            m_teamsListBox.SelectedIndex = 0;
                        }
                        
                        var firstTeamItem = m_teamsListBox.ItemContainerGenerator.ContainerFromIndex(m_teamsListBox.SelectedIndex) as ListBoxItem;
                        if (firstTeamItem != null)
                        {
                            firstTeamItem.Focus();
                            AnnounceToScreenReader(XPhone.Properties.Resource.ScreenReader_TeamGroupsListFocused);
                            return true;
                        }
                    }
                }
                // Check if focus is in teams list
                else if (m_teamsListBox != null && m_teamsListBox.IsKeyboardFocusWithin)
                {
                    // Move to searchbox if visible, otherwise back to contacts list
                    if (m_searchBox != null && m_searchBox.IsVisible)
                    {
                        m_searchBox.Focus();
                        AnnounceToScreenReader(XPhone.Properties.Resource.ScreenReader_TeamSearchBoxFocused);
                        return true;
                    }
                    else if (m_contactsListBox != null && m_contactsListBox.HasItems)
                    {
                        // Select the first item if nothing is selected
                        if (m_contactsListBox.SelectedIndex < 0)
                        {
                            m_contactsListBox.SelectedIndex = 0;
                        }
                        
                        var firstContactItem = m_contactsListBox.ItemContainerGenerator.ContainerFromIndex(m_contactsListBox.SelectedIndex) as ListBoxItem;
                        if (firstContactItem != null)
                        {
                            firstContactItem.Focus();
                            AnnounceToScreenReader(XPhone.Properties.Resource.ScreenReader_TeamContactsListFocused);
                            return true;
                        }
                    }
                }
                else
                {
                    // Default fallback - focus teams list
                    if (m_teamsListBox != null && m_teamsListBox.HasItems)
                    {
                        // Select the first item if nothing is selected
                        if (m_teamsListBox.SelectedIndex < 0)
                        {
                            m_teamsListBox.SelectedIndex = 0;
                        }
                        
                        var firstTeamItem = m_teamsListBox.ItemContainerGenerator.ContainerFromIndex(m_teamsListBox.SelectedIndex) as ListBoxItem;
                        if (firstTeamItem != null)
                        {
                            firstTeamItem.Focus();
                            AnnounceToScreenReader(XPhone.Properties.Resource.ScreenReader_TeamGroupsListFocused);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Team.WARNING(ex);
            }

            // Returned when no target could take focus or an exception was logged, so the key
            // keeps its default handling.
            return false;
        }
        /// <summary>
        /// Announces text to screen readers using UIAutomationPeer notifications.
        /// </summary>
        /// <param name="a_message">Message to announce to screen reader.</param>
        private void AnnounceToScreenReader(string a_message)
        {
            try
            {
                if (string.IsNullOrEmpty(a_message))
                {
                    return;
                }

                // Get the automation peer for this control
                var automationPeer = UIElementAutomationPeer.FromElement(this);
                if (automationPeer == null)
                {
                    // CreatePeerForElement is a fallback for when no peer exists yet. The
                    // null-conditional call below tolerates a peer that still cannot be created.
                    automationPeer = UIElementAutomationPeer.CreatePeerForElement(this);
                }

                // Attach the message to this control as a live region so it is read out
                AutomationProperties.SetName(this, a_message);
                AutomationProperties.SetLiveSetting(this, AutomationLiveSetting.Assertive);

                // Raise a live region change notification
                automationPeer?.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            }
            catch (Exception ex)
            {
                Log.Team.WARNING(ex);
            }
        }

        /// <summary>
        /// Announces contact information to screen reader when focus enters a contact.
        /// </summary>
        /// <param name="a_contact">Contact item to announce.</param>
        private void AnnounceContactToScreenReader(object a_contact)
        {
            try
            {
                if (a_contact is XPTeamItem teamItem && teamItem.Contact != null)
                {
                    // Create announcement with contact name and online state
                    string contactName = teamItem.Contact.DisplayName ?? string.Empty;
                    // With no TeamInfo, onlineState is empty and the announcement becomes "Name,
                    // ". A null DisplayName likewise gives ", State".
                    string onlineState = teamItem.Contact.TeamInfo?.AdvancedPresenceState.ToString() ?? string.Empty;
                    string announcement = $"{contactName}, {onlineState}";

                    AnnounceToScreenReader(announcement);
                }
            }
            catch (Exception ex)
            {
                Log.Team.WARNING(ex);
            }
        }

        /// <summary>
        /// Attempts to open the team group dropdown menu for the currently selected group.
        /// Returns: True if menu opened successfully, false otherwise.
        /// </summary>
        private bool OpenTeamGroupDropdownMenu()
        {
            try
            {
                if (m_teamsListBox == null || m_teamsListBox.SelectedIndex < 0)
                {
                    return false;
                }

                // ContainerFromIndex returns null when the selected row has no generated
                // container, for example when it is virtualized out of view. In that case no menu
                // opens.
                var selectedListBoxItem = m_teamsListBox.ItemContainerGenerator.ContainerFromIndex(m_teamsListBox.SelectedIndex) as ListBoxItem;
                if (selectedListBoxItem == null)
                {
                    return false;
                }

                // The group list items are expected to be (group, members) tuples. Any other
                // DataContext makes the method return false without opening a menu.
                var groupTuple = selectedListBoxItem.DataContext as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
                if (groupTuple == null)
                {
                    return false;
                }

                var group = groupTuple.Item1;

                // Get the dropdown menu panel from the template
                var dropDownMenu = selectedListBoxItem.Template?.FindName("DropDownMenuPanel", selectedListBoxItem) as StackPanel;
                
                // Get reference to the CommandsMenu from the template
                var commandsMenu = selectedListBoxItem.Template?.FindName("Menu", selectedListBoxItem) as CommandsMenu
                    ?? selectedListBoxItem.FindVisualChild<CommandsMenu>();
                if (commandsMenu != null)
                {
                    // Build the menu first
                    var commandToolbar = this.GetCommandToolbar(group, XPCommandToolbarId.TeamPanelTabContextMenuDropDown, "group", group);
                    
                    // Initialize menu
                    commandsMenu.Initialize();
                    // A toolbar with no commands yields a null ItemsSource rather than an empty
                    // collection. The items are copied into a new ObservableCollection, so later
                    // changes to the toolbar collection are not reflected in the open menu.
                    commandsMenu.ItemsSource = commandToolbar?.Collection != null && commandToolbar.Collection.Count > 0
                        ? new ObservableCollection<XPCommand>(commandToolbar.Collection)
                        : null;

                    // Show menu container only after items are set (this may trigger item generation)
                    if (dropDownMenu != null)
                    {
                        dropDownMenu.Visibility = Visibility.Visible;
                    }

                    // Now wait for the ItemContainerGenerator to generate the menu items
                    // This is critical - items are generated asynchronously
                    Action focusFirstMenuItem = null;
                    // Re-posts itself at Background priority until the generator reports
                    // ContainersGenerated, so it can loop for as long as generation stays pending.
                    // The local is declared before assignment so the lambda can refer to itself.
                    focusFirstMenuItem = () =>
                    {
                        try
                        {
                            // Check if generator has finished generating
                            if (commandsMenu.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                // Generator has finished - now we can access the items
                                // Focus the first menu item - PopupMenuItemStackPanel is the actual control's PART name
                                var popupMenuItemPanel = commandsMenu.FindVisualChild<PopupMenuItemStackPanel>();
                                if (popupMenuItemPanel != null)
                                {
                                    // Manually trigger internal state update to move focus from panel to first item
                                    popupMenuItemPanel.FocusFirstItem();
                                }
                            }
                            else
                            {
                                // Still generating, try again after a short delay
                                Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Background,
                                    new Action(() => focusFirstMenuItem()));
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Team.WARNING(ex);
                        }
                    };

                    // Check current generator status and start the process
                    if (commandsMenu.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                    {
                        // Already generated - focus immediately after layout
                        Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.Loaded,
                            focusFirstMenuItem);
                    }
                    else
                    {
                        // Still generating - wait for it to complete by subscribing to StatusChanged
                        EventHandler statusChangedHandler = null;
                        // Fires on every generator status change, not only on completion. The
                        // handler detaches itself only after ContainersGenerated, so a generator
                        // that never finishes leaves it attached.
                        statusChangedHandler = (sender, e) =>
                        {
                            if (commandsMenu.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated)
                            {
                                // Unsubscribe to avoid memory leaks
                                commandsMenu.ItemContainerGenerator.StatusChanged -= statusChangedHandler;
                                
                                // Focus after next layout pass
                                Dispatcher.BeginInvoke(
                                    System.Windows.Threading.DispatcherPriority.Loaded,
                                    focusFirstMenuItem);
                            }
                        };

                        // Subscribing before the ContextIdle layout pass below means a completion
                        // raised by that pass is still observed.
                        commandsMenu.ItemContainerGenerator.StatusChanged += statusChangedHandler;
                        
                        // Trigger layout in case generation is still pending
                        Dispatcher.BeginInvoke(
                            System.Windows.Threading.DispatcherPriority.ContextIdle,
                            new Action(() =>
                            {
                                // Force layout to complete if needed
                                if (commandsMenu.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                                {
                                    // Force a layout update
                                    commandsMenu.UpdateLayout();
                                }
                            }));
                    }
                    // Returns true once the menu is populated and shown. Focusing the first item
                    // happens later on the dispatcher and is not part of the result.
                    return true;
                }
            }
            catch (Exception ex)
            {
                Log.Team.WARNING(ex);
            }
            return false;
        }

        //**************************************************************************
        #region Protected Methods
        #region OnPreviewMouseDown()

        /// <summary>
        /// Clear selection when clicking on empty areas (like empty contacts list).
        /// </summary>
        protected override void OnPreviewMouseDown(System.Windows.Input.MouseButtonEventArgs a_args)
        {
            // Check if the click was on empty area (not on a list item)
            FrameworkElement originalSource = a_args.OriginalSource as FrameworkElement;
            if (originalSource != null)
            {
                ListBoxItem listBoxItem = originalSource.FindVisualAncestor<ListBoxItem>();
                // A click whose source has no ListBoxItem ancestor counts as an empty-area click
                // and clears the members selection. A click in the groups list outside its rows
                // also clears it.
                if (listBoxItem == null)
                {
                    // Clicked on empty area - clear contacts list selection
                    var contactsListBox = ContactsListBox;
                    if (contactsListBox != null && contactsListBox.HasItems)
                    {
                        // The HasItems check avoids changing selection on an empty list.
                        contactsListBox.SelectedIndex = -1;
                    }
                }
            }

            // The base call runs after clearing, and the event is not marked handled, so the click
            // still reaches its target.
            base.OnPreviewMouseDown(a_args);
        }
        #endregion OnPreviewMouseDown()
        #endregion Protected Methods
        //**************************************************************************
        #region Private helpers
        #region CreateToolbarForSearchCommands()

        /// <summary>
        /// Marks the search results toolbar as created and stores the selected team index.
        /// </summary>
        private void CreateToolbarForSearchCommands()
        {
            ErrorMessage = string.Empty;
            m_isSearchResultsToolbarCreated = true;

            try
            {
                // Throws if m_teamsListBox is null. The error is reported through ErrorMessage
                // instead of being logged as a warning.
                SetLastSelectedIndex(m_teamsListBox.SelectedIndex);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team);
            }
        }
        #endregion CreateToolbarForSearchCommands()

        #region CreateAdditionalTabCommandsToolbar()

        /// <summary>
        /// Updates the command toolbar to display the commands for the specified contact and additional tab.
        /// </summary>
        private void CreateAdditionalTabCommandsToolbar()
        {
            ErrorMessage = string.Empty;
            m_isSearchResultsToolbarCreated = false;

            try
            {
                if (m_teamsListBox == null)
                {
                    Log.Team.TRACE("_teamsListBox is null");
                    return;
                }
                Log.Team.TRACE("CreateAdditionalTabCommandsToolbar(): Start.");

                Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> team = SelectedTeamItem;

                // With no current selection, the stored index is restored only when it lies within
                // 0..Count-1. The method returns without recording an index, since changing
                // SelectedIndex is expected to bring it back here.
                if (team == null)
                {
                    if (m_teamsListBox.Items.Count > 0)
                    {
                        // With 5 groups and a stored index of 7, the range check fails and nothing
                        // is selected.
                        int lastSelectedIndex = GetLastSelectedIndex(true);
                        Log.Team.TRACE("CreateAdditionalTabCommandsToolbar(): _teamsListBox.Items.Count: {0} GetLastSelectedIndex: {1} _teamsListBox.Items.Count: {2}", m_teamsListBox.Items.Count, lastSelectedIndex, m_teamsListBox.Items.Count);
                        if (lastSelectedIndex >= 0 && lastSelectedIndex < m_teamsListBox.Items.Count)
                        {
                            m_teamsListBox.SelectedIndex = lastSelectedIndex;
                        }
                    }
                    else
                    {
                        Log.Team.TRACE("CreateAdditionalTabCommandsToolbar(): _teamsListBox.Items.Count: 0");
                    }
                    return;
                }

                if (team.Item1 != null)
                {
                    m_observer.AddOrReplaceSource(team.Item1);
                }

                // Saves the current index so it can be restored after a reload, mirroring the
                // search-toolbar path.
                SetLastSelectedIndex(m_teamsListBox.SelectedIndex);
            }
            catch (Exception ex)
            {
                Log.Team.WARNING(ex);
                ErrorMessage = ex.GetDetailedMessage(Log.Team);
            }
        }
        #endregion CreateAdditionalTabCommandsToolbar()

        #region OnContactsLayoutUpdated()

        /// <summary>
        /// Handles contacts list ui layout update.
        /// </summary>
        /// <param name="a_sender">The sender.</param>
        /// <param name="a_args">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnContactsLayoutUpdated(object a_sender, EventArgs a_args)
        {
            if (m_teamsListBox == null)
            {
                return;
            }

            var selectedTab = SelectedTeamItem;

            // No selected group, or a tuple without a group, leaves TeamDisplayOptions unchanged.
            if (selectedTab?.Item1 == null)
            {
                return;
            }
            TeamDisplayOptions = selectedTab.Item1.TeamDisplayOptions;
        }

        #endregion OnContactsLayoutUpdated()

        #region OnTeamContactDisplayOptionsChanged()

        /// <summary>
        /// Handle team contacts display options changes.
        /// </summary>
        /// <param name="a_group">The <see cref="CLSGroup"/> instance.</param>
        /// <param name="a_args">The <see cref="PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void OnTeamContactDisplayOptionsChanged(CLSGroup a_group, PropertyChangedEventArgs a_args)
        {
            try
            {
                // A failed relayout is reported through ErrorMessage rather than thrown into the
                // caller raising the property change.
                ContactsUpdateLayout();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team);
            }
        }

        #endregion OnTeamContactDisplayOptionsChanged()
        #region Private Properties


        /// <summary>
        /// Get or Set last selected tab.
        /// </summary>
        private Guid LastSelectedTab
        {
            get
            {
                // With no ComponentContacts this returns Guid.Empty, and setting the value does
                // nothing.
                return ComponentContacts?.TeamList.LastSelectedTeamPanelTab ?? Guid.Empty;
            }
            set
            {
                var componentContacts = ComponentContacts;
                if (componentContacts != null)
                {
                    componentContacts.TeamList.LastSelectedTeamPanelTab = value;
                    Log.Team.TRACE("LastSelectedTab: {0}", value);
                }
            }
        }
        #endregion Private Properties

        #region OnTeamsCountChanged()

        /// <summary>
        /// Handles teams list changes.
        /// </summary>
        /// <param name="a_collection">The collection.</param>
        /// <param name="a_args">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        private void OnTeamsCountChanged(ATReadOnlyObservableCollectionVM<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> a_collection, System.ComponentModel.PropertyChangedEventArgs a_args)
        {
            try
            {
                if (m_teamsListBox == null)
                {
                    return;
                }

                // Set last selected team item on startup.
                if (m_teamsCount < a_collection.Count)
                {
                    Log.Team.TRACE("OnTeamsCountChanged (is team loaded: {0})", m_isTeamLoaded);
                    if (m_isTeamLoaded)
                    {
                        TrySelectTeam(a_collection.LastOrDefault());
                    }
                    else
                    {
                        // When no group matches the stored Id, or the stored Id is Guid.Empty,
                        // TrySelectTeam gets null and selects nothing.
                        // CreateAdditionalTabCommandsToolbar then falls back to the stored index.
                        TrySelectTeam(a_collection.FirstOrDefault(a_item => a_item.Item1.Id == LastSelectedTab));
                        CreateAdditionalTabCommandsToolbar();
                    }
                }


		        // Runs on every change, not only on growth, so each group's
		        // DisplayTeamItemsCustomized follows the team list setting.
		        foreach (Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> item in a_collection)
                {
                    if (ComponentContacts != null && item.Item1 != null)
                    {
                        item.Item1.DisplayTeamItemsCustomized = ComponentContacts.TeamList.GetIsCustomizedTeamPositioning(item.Item1);
                    }
                }

                // Stored last, so the next change event compares against this count. If an
                // exception occurs earlier, the old count is kept and the growth is seen again on
                // the next event.
                m_teamsCount = a_collection.Count;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team);
            }
        }
        #endregion OnTeamsCountChanged()

        #region TrySelectTeam()
        /// <summary>
        /// Loads team tab if first start.
        /// </summary>
        /// <param name="a_collection">The collection.</param>
        private void LoadTeamTabIfFirstStart(ATReadOnlyObservableCollectionVM<Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>> a_collection)
        {
            if (m_isTeamLoaded)
            {
                return;
            }

            if (a_collection == null)
            {
                return;
            }

            // This lambda dereferences Item1, so every tuple is expected to carry a group.
            var item = a_collection.FirstOrDefault(a_item => a_item.Item1.Id == LastSelectedTab);// LoadTeamTabIfFirstStart happens only once.
            Log.Team.TRACE("LoadTeamTabIfFirstStart: selected group={0}", item?.Item1 != null ? item.Item1.ToString() : "NULL");
            // m_isTeamLoaded is set only when a group was actually selected. A missing match
            // leaves it false, so a later call retries.
            if (TrySelectTeam(item))
            {
                m_isTeamLoaded = true;
            }
        }

        /// <summary>
        /// Selects the specified team in list box.
        /// </summary>
        /// <param name="a_item">The team.</param>
        /// <returns> True if team is selected, false otherwise.</returns>
        private bool TrySelectTeam(Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> a_item)
        {
            if (a_item != null && m_teamsListBox != null)
            {
                Log.Team.TRACE("TeamPanel.TrySelectTeam: Item: {0}", a_item.Item1.Id);
                m_teamsListBox.SelectedItem = a_item;

                // Setting SelectedItem alone does not scroll the row into view. Deferring to
                // ContextIdle lets the container be generated first; if it still does not exist,
                // the scroll is skipped.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() =>
                {
                    var itemListBox = m_teamsListBox.ItemContainerGenerator.ContainerFromItem(a_item) as ListBoxItem;
                    if (itemListBox != null)
                    {
                        itemListBox.BringIntoView();
                        itemListBox.IsSelected = true;
                    }
                }));
                // True means the selection was requested, not that the container was found or
                // scrolled into view.
                return true;
            }

            if (m_teamsListBox == null)
            {
                Log.Team.TRACE("TeamPanel.TrySelectTeam: _teamsListBox is null!!!");
            }
            return false;
        }
        #endregion TrySelectTeam()

        #region OpenContactPresenceSetter()

        /// <summary>
        /// Opens the contact presence setter.
        /// </summary>
        /// <param name="a_contact">Contact,  the presence is managed for.</param>
        private void OpenContactPresenceSetter(XPContact a_contact)
        {
            // Cleared first so an error from an earlier attempt does not outlive a successful one.
            ErrorMessage = string.Empty;

            try
            {
                // Does nothing for a null contact or when ComponentPresence is unavailable.
                if (a_contact != null && ComponentPresence != null)
                {
                    // Sends a (contact, presence object, owning window) tuple through the default
                    // messenger. A receiver has to register for this exact tuple type. The window
                    // is null when the panel is not in a Window.
                    Messenger.Default.Send(Tuple.Create(a_contact, ComponentPresence.Create(a_contact.Uri, true), this.FindVisualAncestor<Window>()));
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.GetDetailedMessage(Log.Team);
            }
        }
        #endregion OpenContactPresenceSetter()
        #endregion Private helpers
    }
}
