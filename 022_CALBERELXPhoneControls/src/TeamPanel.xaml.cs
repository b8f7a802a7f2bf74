/*
 * Code-behind for a WPF control that shows team contacts as a list of team tabs and a contact
 * list, with a search box, a scroll button whose popup lists the team groups, and several
 * context-menu commands. OnApplyTemplate finds the named template parts, attaches mouse, keyboard
 * and property-change handlers to them, starts contact search and loads the team tab. CleanUp
 * detaches those same handlers, clears the component references, disposes the observer and
 * unregisters the message handler, so it belongs after OnApplyTemplate once the hosting window
 * closes. The command properties are created on first access and cached in fields. Selection of
 * team tabs is driven by the control itself: mouse presses are swallowed, mouse-up and the wheel
 * set the selection, and the wheel also clears any running search.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using Log = CALBEREL.Atlas.Log;

namespace CALBEREL.XPhone.Controls
{
    /// <summary>
    /// TeamPanel control represents an items control which displays XPhone Team contacts.
    /// </summary>
    public sealed partial class TeamPanel : Control
    {
        #region Dependency Properties

        /// <summary>
        /// Only the control writes this value, because the setter is private; outside code and
        /// template bindings can read it but not change it.
        /// </summary>
        [Description("Specifies whether the team panel shown ony one team item.")]
        [Category("CALBEREL Additional")]
        public bool IsOneColumn
        {
            get { return (bool)GetValue(IsOneColumnProperty); }
            private set { SetValue(IsOneColumnProperty, value); }
        }

        [Description("Gets/Sets the CollectionViewSourceUpdateTrigger.")]
        [Category("CALBEREL Additional")]
        public bool CollectionViewSourceUpdateTrigger
        {
            get { return (bool)GetValue(CollectionViewSourceUpdateTriggerProperty); }
            private set { SetValue(CollectionViewSourceUpdateTriggerProperty, value); }
        }

        [Description("Gets/Sets the AgentProvider.")]
        [Category("CALBEREL Additional")]
        public XPAgentProvider AgentProvider
        {
            get { return (XPAgentProvider)GetValue(AgentProviderProperty); }
            private set { SetValue(AgentProviderProperty, value); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each command below is created on first read and cached in its field, so every later
        /// read, including repeated binding evaluations, returns the same instance.
        /// </summary>
        public ICommand OpenContactPresenceSetterCommand
        {
            get
            {
                return m_openContactPresenceSetterCommand ??
                       (m_openContactPresenceSetterCommand = new RelayCommand<XPContact>(OpenContactPresenceSetter));
            }
        }
        /// <summary>
        /// The parameter must be a four-element object tuple to reach OpenContactContextMenu; the
        /// label variant takes the same shape, while the free-positioning command below takes three
        /// elements.
        /// </summary>
        public ICommand OpenContactContextMenuCommand
        {
            get
            {
                return m_openContactContextMenuCommand ??
                       (m_openContactContextMenuCommand = new RelayCommand<Tuple<object, object, object, object>>(OpenContactContextMenu));
            }
        }
        public ICommand OpenLabelContextMenuCommand
        {
            get
            {
                return m_openLabelContextMenuCommand ??
                       (m_openLabelContextMenuCommand = new RelayCommand<Tuple<object, object, object, object>>(OpenLabelContextMenu));
            }
        }
        public ICommand OpenFreePositioningContextMenuCommand
        {
            get
            {
                return m_openFreePositioningContextMenuCommand ??
                       (m_openFreePositioningContextMenuCommand =
                           new RelayCommand<Tuple<object, object, object>>(OpenFreePositioningContextMenu));
            }
        }
        public ICommand OneClickCommand => m_oneClickCommand ?? (m_oneClickCommand = new RelayCommand<XPContact>(OneClick));
        public ICommand SplitterClickCommand
        {
            get
            {
                return m_splitterClickCommand ??
                       (m_splitterClickCommand = new RelayCommand<string>(SplitterClick));
            }
        }
        /// <summary>
        /// Runs the same StopSearch(true, false) call as ResetSearchOnTeamTabClick; the mouse-wheel
        /// and search-box visibility handlers also invoke it.
        /// </summary>
        public ICommand ClearSearchCommand
        {
            get { return m_clearSearchCommand ?? (m_clearSearchCommand = new RelayCommand(() => StopSearch(true, false))); }
        }
        public ICommand TeamsSelectionChangedCommand
        {
            get
            {
                return m_teamsSelectionChangedCommand ??
                       (m_teamsSelectionChangedCommand = new RelayCommand<object>(TeamSelectionChanged));
            }
        }
        public ICommand TeamsSelectionChanged2Command
        {
            get
            {
                return m_teamsSelectionChanged2Command ??
                       (m_teamsSelectionChanged2Command = new RelayCommand<object>(TeamSelectionChanged2));
            }
        }
        /// <summary>
        /// Null before the template supplies the "Teams" list, when nothing is selected, or when
        /// the selected item is not this tuple type.
        /// </summary>
        public Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>> SelectedTeamItem =>
            m_teamsListBox?.SelectedItem as Tuple<CLSGroup, ATReadOnlyObservableCollection<XPTeamItem>>;
        /// <summary>
        /// With an empty or whitespace-only Filter the selected team group decides the display
        /// name; during a search the team list's search-result setting decides it. Any null along
        /// either chain yields the enum default. ContactInfoTextType below follows the same rule.
        /// </summary>
        public CLSContactDisplayNameType ContactDisplayNameType
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Filter))
                {
                    return SelectedTeamItem?.Item1?.TeamContactDisplayName ?? default(CLSContactDisplayNameType);
                }
                else
                {
                    return ComponentContacts?.TeamList?.SearchResultDisplayNameType ?? default(CLSContactDisplayNameType);
                }
            }
        }
        public CLSContactInfoTextType ContactInfoTextType
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Filter))
                {
                    return SelectedTeamItem?.Item1?.TeamContactInfoTextType ?? default(CLSContactInfoTextType);
                }
                else
                {
                    return ComponentContacts?.TeamList?.SearchResultInfoTextType ?? default(CLSContactInfoTextType);
                }
            }
        }
        /// <summary>
        /// A null result from GetTemplateChild is stored too, so access before the template is
        /// applied returns null and the next access tries again; once found, the part is cached.
        /// </summary>
        public ListBox ContactsListBox => m_contactsListBox ?? (m_contactsListBox = GetTemplateChild("Contacts") as ListBox);
        public CommandsMenu TeamPanelCommandsMenu => m_teamPanelCommandsMenu ??
                                                     (m_teamPanelCommandsMenu = GetTemplateChild("TeamPanelCommandsMenu") as CommandsMenu);

        public CommandsMenu TeamPanelCommandsMenu2 => m_teamPanelCommandsMenu2 ??
                                                     (m_teamPanelCommandsMenu2 = GetTemplateChild("TeamPanelCommandsMenu2") as CommandsMenu);
        /// <summary>
        /// Recomputed on every read from the currently selected team group, which is passed both as
        /// owner and as argument; null when GetCommandToolbar returns no toolbar.
        /// </summary>
        public IReadOnlyList<XPCommand> AdditionalCommands
        {
            get
            {
                var teamItem = SelectedTeamItem?.Item1;
                return this
                    .GetCommandToolbar(teamItem, XPCommandToolbarId.TeamPanelTabContextMenu, "group", teamItem)
                    ?.Collection;
            }
        }

        public int OneColumnTeamPanelItemWidth { get { return 115; } }

        #endregion

        /// <summary>
        /// Public entry point for the team-tab click; clears the search exactly as
        /// ClearSearchCommand does.
        /// </summary>
        public void ResetSearchOnTeamTabClick()
        {
            StopSearch(true, false);
        }

        /// <summary>
        /// Does nothing when no container exists for the selected index, for example when nothing
        /// is selected or the container has not been generated.
        /// </summary>
        private void BringSelectedGroupIntoView()
        {
            var item = m_teamsListBox?.ItemContainerGenerator.ContainerFromIndex(m_teamsListBox.SelectedIndex) as
                FrameworkElement;

            item?.BringIntoView();
        }
        /// <summary>
        /// Reverses OnApplyTemplate's subscriptions one for one; the scroll-button teams list is
        /// not touched because no handler was attached to it.
        /// </summary>
        public void CleanUp()
        {
            Log.Team.INFO("Clean up Team Panel (Team Panel container window closed).");

            // Runs first, while Teams and the component references are still set.
            SaveLastSelectedTab();

            if (m_contactsListBox != null)
            {
                m_contactsListBox.LayoutUpdated -= OnContactsLayoutUpdated;
            }

            if (m_teamsListBox != null)
            {
                m_teamsListBox.MouseUp -= OnTeamsListBoxMouseUp;
                m_teamsListBox.PreviewMouseDown -= OnTeamsListBoxMouseDown;
                m_teamsListBox.PreviewMouseWheel -= OnTeamsListBoxPreviewMouseWheel;
                m_teamsListBox.PreviewMouseMove -= OnTeamsMouseMove;
            }

            if (m_searchBox != null)
            {
                m_searchBox.PropertyChanged -= SearchBoxOnPropertyChanged;
                m_searchBox.IsVisibleChanged -= SearchBoxOnIsVisibleChanged;
            }

            if (m_searchBox2 != null)
            {
                m_searchBox2.PropertyChanged -= SearchBoxOnPropertyChanged;
            }

            if (m_scrollButton != null)
            {
                m_scrollButton.Checked -= OnScrollButtonChecked;
                m_scrollButton.Unchecked -= OnScrollButtonUnchecked;
            }

            if (m_scrollButtonPopup != null)
            {
                m_scrollButtonPopup.Opened -= OnScrollButtonPopupOpened;
            }

            if (m_scrollButtonPopupContent != null)
            {
                m_scrollButtonPopupContent.PreviewKeyDown -= OnScrollButtonPopupContentPreviewKeyDown;
            }

            // Clearing these drops the control's hold on the team data and components once its
            // container window is gone.
            LoggedInUser = null;
            Teams = null;
            CommandManager = null;
            ComponentContacts = null;
            ComponentPresence = null;
            ComponentTelephony = null;
            m_observer.SmartDispose();
            Messenger.Default.Unregister<TeamPanelMessage>(this, HandleMessages);
        }
        /// <summary>
        /// The whole setup is wrapped in one try block: an exception in any step, including
        /// Teams.Count when Teams is null, is logged as a warning and the remaining steps,
        /// base.OnApplyTemplate among them, are skipped.
        /// </summary>
        public override void OnApplyTemplate()
        {
            try
            {
                m_teamsListBox = GetTemplateChild("Teams") as ListBox;
                if (m_teamsListBox != null)
                {
                    // The first tab is selected before the mouse handlers are attached.
                    m_teamsListBox.SelectedIndex = 0;
                    m_teamsListBox.MouseUp += OnTeamsListBoxMouseUp;
                    m_teamsListBox.PreviewMouseDown += OnTeamsListBoxMouseDown;
                    m_teamsListBox.PreviewMouseWheel += OnTeamsListBoxPreviewMouseWheel;
                    m_teamsListBox.PreviewMouseMove += OnTeamsMouseMove;

                    // The additional tab commands toolbar is only built when the "Teams" part
                    // exists.
                    CreateAdditionalTabCommandsToolbar();
                }

                ConstructTeamPanelMainToolbar();

                // Reading ContactsListBox here looks up and caches the "Contacts" part.
                if (ContactsListBox != null)
                {
                    ContactsListBox.LayoutUpdated += OnContactsLayoutUpdated;
                }

                m_searchBox = GetTemplateChild("SearchBox") as SearchBox;
                if (m_searchBox != null)
                {
                    // Both search boxes get this control's CommandManager and share one
                    // property-change handler; only the first one also reports visibility changes.
                    m_searchBox.CommandManager = CommandManager;
                    m_searchBox.PropertyChanged += SearchBoxOnPropertyChanged;
                    m_searchBox.IsVisibleChanged += SearchBoxOnIsVisibleChanged;
                }

                m_searchBox2 = GetTemplateChild("SearchBox2") as SearchBox;
                if (m_searchBox2 != null)
                {
                    m_searchBox2.CommandManager = CommandManager;
                    m_searchBox2.PropertyChanged += SearchBoxOnPropertyChanged;
                }

                m_scrollButton = GetTemplateChild("ScrollButton") as ToggleButton;
                if (m_scrollButton != null)
                {
                    m_scrollButton.Checked += OnScrollButtonChecked;
                    m_scrollButton.Unchecked += OnScrollButtonUnchecked;
                }

                m_scrollButtonPopup = GetTemplateChild("ScrollButtonPopup") as Popup;
                if (m_scrollButtonPopup != null)
                {
                    m_scrollButtonPopup.Opened += OnScrollButtonPopupOpened;
                }

                // Kept without handlers; the popup-opened handler uses it to focus a team group.
                m_scrollButtonTeamsList = GetTemplateChild("ScrollButtonTeamsList") as ListBox;

                m_scrollButtonPopupContent = GetTemplateChild("ScrollButtonPopupContent") as Grid;
                if (m_scrollButtonPopupContent != null)
                {
                    m_scrollButtonPopupContent.PreviewKeyDown += OnScrollButtonPopupContentPreviewKeyDown;
                }

                // Runs after both search boxes are found and wired.
                InitializeContactSearch();

                // Stores the team count as of template application.
                m_teamsCount = Teams.Count;
                LoadTeamTabIfFirstStart(Teams);
                base.OnApplyTemplate();
            }
            catch (Exception e)
            {
                Log.Team.WARNING(e);
            }
        }
        /// <summary>
        /// Messages arrive through the default Messenger; CleanUp unregisters this handler.
        /// </summary>
        private void HandleMessages(TeamPanelMessage a_args)
        {
            try
            {
                // A null message is turned into an exception so it is logged by the catch below
                // rather than escaping the messenger call.
                if (a_args == null)
                {
                    throw new Exception("Null MessengerViewControllerState argument on HandleMessages(...) call.");
                }

                // Only this message state is acted on; every other state is ignored.
                if (a_args.State == ViewControllerMessageState.TeamPanelBringSelectedGroupIntoView)
                {
                    BringSelectedGroupIntoView();
                }
            }
            catch (Exception ex)
            {
                Log.Team.ERROR(ex);
            }
        }
        /// <summary>
        /// Together with OnScrollButtonUnchecked this reverts a check that follows the last uncheck
        /// too closely. DateTime ticks are 100 ns, so 2,000,000 ticks is 0.2 s.
        /// </summary>
        private void OnScrollButtonChecked(object a_sender, RoutedEventArgs a_args)
        {
            var now = DateTime.Now.Ticks;
            // Tag holds the tick count of the last uncheck, written by OnScrollButtonUnchecked.
            var last = m_scrollButton.Tag as long?;
            // Example: unchecked at tick T and checked again at T + 1,500,000 gives a delta of
            // 1,500,000, below the limit, so the button is unchecked again; at T + 3,000,000 it
            // stays checked. Before any uncheck the delta is null, the lifted comparison is false,
            // and the check stands.
            var delta = last != null ? now - (long)last : (long?)null;
            if (delta < 2000000)
            {
                m_scrollButton.IsChecked = false;
            }
        }
        /// <summary>
        /// Stores the time for the debounce check in OnScrollButtonChecked.
        /// </summary>
        private void OnScrollButtonUnchecked(object a_sender, RoutedEventArgs a_args)
        {
            m_scrollButton.Tag = DateTime.Now.Ticks;
        }
        /// <summary>
        /// Does nothing if the popup's team list is missing or empty.
        /// </summary>
        private void OnScrollButtonPopupOpened(object a_sender, EventArgs a_args)
        {
            if (m_scrollButtonTeamsList != null && m_scrollButtonTeamsList.HasItems)
            {
                // Focusing is deferred to Input priority on the dispatcher so it runs after the
                // popup has opened, when the item containers are more likely to exist.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                {
                    try
                    {
                        // Focus the selected item or the first one
                        int selectedIndex = m_scrollButtonTeamsList.SelectedIndex >= 0 ? m_scrollButtonTeamsList.SelectedIndex : 0;
                        var container = m_scrollButtonTeamsList.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem;
                        if (container != null)
                        {
                            container.Focus();
                            // The screen-reader announcement is made only when a container was
                            // actually focused.
                            AnnounceToScreenReader(Resource.ScreenReader_TeamGroupsMenuOpened);
                        }
                    }
                    catch (Exception ex) { Log.Team.WARNING(ex); }
                }));
            }
        }
        /// <summary>
        /// Keyboard handling inside the scroll-button popup. Escape is handled only while the popup
        /// is open; otherwise the key passes on.
        /// </summary>
        private void OnScrollButtonPopupContentPreviewKeyDown(object a_sender, KeyEventArgs a_args)
        {
            // Handle Esc key to close the popup
            if (a_args.Key == Key.Escape)
            {
                if (m_scrollButtonPopup != null && m_scrollButtonPopup.IsOpen)
                {
                    m_scrollButtonPopup.IsOpen = false;
                    // Focus returns to the toggle button so keyboard users are not left without a
                    // focused element once the popup closes.
                    m_scrollButton?.Focus();
                    a_args.Handled = true;
                }
            }
            // Handle Enter key to execute focused commands
            else if (a_args.Key == Key.Return || a_args.Key == Key.Space)
            {
                // Enter and Space resolve one command through an else-if chain, so the first
                // matching case wins: a Button as event source, a focused Button, a focused
                // ListBoxItem, a focused ListBox, a ListBox as event source, and finally any
                // element inside a ListBoxItem. For list items, an item or DataContext that is
                // itself an ICommand is used directly; otherwise the first Button found in the
                // item supplies the command and its parameter.
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                ICommand commandToExecute = null;
                object commandParameter = null;
                

                // If the key came from a button, execute its command
                if (a_args.OriginalSource is Button sourceButton)
                {
                    commandToExecute = sourceButton.Command;
                    commandParameter = sourceButton.CommandParameter;
                }
                // Check if a Button has focus
                else if (focusedElement is Button focusedButton)
                {
                    commandToExecute = focusedButton.Command;
                    commandParameter = focusedButton.CommandParameter;
                }
                // Check if a ListBoxItem has focus
                else if (focusedElement is ListBoxItem focusedItem)
                {
					// Get the command from the item's DataContext
                    var itemCommand = focusedItem.DataContext as ICommand;

                    if (itemCommand != null)
                    {
                        commandToExecute = itemCommand;
                    }
                    else
                    {
                        // Find the button in the item's visual tree and execute its command
                        var button = focusedItem.FindVisualChild<Button>();
                        if (button != null)
                        {
                            commandToExecute = button.Command;
                            commandParameter = button.CommandParameter;
                        }
                    }
                }
                // Check if inside items of a ListBox
                else if (focusedElement is ListBox focusedListBox)
                {
                    var selectedItem = focusedListBox.SelectedItem;
                    int selectedIndex = focusedListBox.SelectedIndex;

                    // If no selection, use first item
                    if (selectedItem == null && focusedListBox.Items.Count > 0)
                    {
                        selectedItem = focusedListBox.Items[0];
                        selectedIndex = 0;
                    }

                    if (selectedItem != null)
                    {
						// Get the command from the item's DataContext
                        if (selectedItem is ICommand cmd)
                        {
                            commandToExecute = cmd;
                        }
                        else
                        {
                            // Get the ListBoxItem container
                            var container = focusedListBox.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem;
                            if (container != null)
                            {
                                // Find the button in the item's visual tree
                                var button = container.FindVisualChild<Button>();
                                if (button != null)
                                {
                                    commandToExecute = button.Command;
                                    commandParameter = button.CommandParameter;
                                }
                            }
                        }
                    }
                }
                // Check if the source is inside of a ListBox
                else if (a_args.OriginalSource is ListBox originalSourceListBox && commandToExecute == null)
                {
                    // Example: with nothing selected and three items, item 0 and container 0 are
                    // used. With an empty list the selected item is null and no command is found.
                    var selectedItem = originalSourceListBox.SelectedItem ?? (originalSourceListBox.Items.Count > 0 ? originalSourceListBox.Items[0] : null);
                    int selectedIndex = originalSourceListBox.SelectedIndex >= 0 ? originalSourceListBox.SelectedIndex : 0;

                    if (selectedItem is ICommand cmd)
                    {
                        commandToExecute = cmd;
                    }
                    else if (selectedItem != null)
                    {
                        // Get the ListBoxItem container
                        var container = originalSourceListBox.ItemContainerGenerator.ContainerFromIndex(selectedIndex) as ListBoxItem;
                        if (container != null)
                        {
                            // Find the button in the item's visual tree
                            var button = container.FindVisualChild<Button>();
                            if (button != null)
                            {
                                commandToExecute = button.Command;
                                commandParameter = button.CommandParameter;
                            }
                        }
                    }
                }
                // Check if the source is inside of an item (this item may be a non-visual container)
                else if (a_args.OriginalSource is FrameworkElement sourceElement && commandToExecute == null)
                {
                    var ancestorItem = sourceElement.FindVisualAncestor<ListBoxItem>();
                    if (ancestorItem != null)
                    {
                        // Get the command from the item's DataContext
                        if (ancestorItem.DataContext is ICommand cmd)
                        {
                            commandToExecute = cmd;
                        }
                        else
                        {
                            // Find the button within the ancestor item
                            var button = ancestorItem.FindVisualChild<Button>();
                            if (button != null)
                            {
                                commandToExecute = button.Command;
                                commandParameter = button.CommandParameter;
                            }
                        }
                    }
                }

                // Execute the command if found
                if (commandToExecute != null && commandToExecute.CanExecute(commandParameter))
                {
                    // Runs only when a command was found and CanExecute allows it; otherwise the
                    // key is not marked handled and the popup stays open.
                    commandToExecute.Execute(commandParameter);

                    // Close the popup after executing the command
                    if (m_scrollButtonPopup != null)
                    {
                        m_scrollButtonPopup.IsOpen = false;
                        m_scrollButton?.Focus();
                    }

                    a_args.Handled = true;
                }
            }
        }
        /// <summary>
        /// Escape in a dropdown popup closes it together with its parent menu item and returns
        /// focus to that menu item.
        /// </summary>
        private void OnDropdownPopupPreviewKeyDown(object a_sender, KeyEventArgs a_args)
        {
            if (a_args.Key == Key.Escape)
            {
                var popup = a_sender as Popup;
                if (popup != null)
                {
                    popup.IsOpen = false;
                    // The handler removes itself, so each attachment handles a single Escape.
                    popup.PreviewKeyDown -= OnDropdownPopupPreviewKeyDown;

                    var parentMenuItem = popup.FindVisualAncestor<MenuItem>();
                    if (parentMenuItem != null)
                    {
                        parentMenuItem.IsSubmenuOpen = false;

                        var toggleButton = parentMenuItem.FindVisualChild<ToggleButton>();
                        if (toggleButton != null)
                        {
                            toggleButton.IsChecked = false;
                        }

                        // Focus is set at Input priority, after the popup and submenu have closed;
                        // both the element focus and the keyboard focus are set explicitly.
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                        {
                            parentMenuItem.Focus();
                            Keyboard.Focus(parentMenuItem);
                        }));
                    }

                    a_args.Handled = true;
                }
            }
        }
        /// <summary>
        /// Marks the preview press handled for every FrameworkElement source except one tagged
        /// "Dummy" or a Path shape, which keeps the ListBox from changing selection on press. The
        /// selection is set instead on mouse-up by OnTeamsListBoxMouseUp. Sources that are not
        /// FrameworkElements pass through unchanged.
        /// </summary>
        private static void OnTeamsListBoxMouseDown(object a_sender, MouseButtonEventArgs a_args)
        {
            var source = a_args.OriginalSource as FrameworkElement;
            a_args.Handled = source != null && source.Tag as string != "Dummy" && !(source is System.Windows.Shapes.Path);
        }
        /// <summary>
        /// The wheel moves the tab selection and clears any active search; the wheel event itself
        /// is not marked handled.
        /// </summary>
        private void OnTeamsListBoxPreviewMouseWheel(object a_sender, MouseWheelEventArgs a_args)
        {
            // Starts from m_lastSelectedIndex, not from the list's SelectedIndex. A negative Delta
            // (wheel toward the user) moves to the next tab.
            int index = m_lastSelectedIndex;
            if (a_args.Delta < 0)
            {
                ++index;
            }
            else
            {
                --index;
            }

            int maxIndex = m_teamsListBox.Items.Count - 1;
            // Clamped to the valid range. Example: with four tabs and index 3, wheeling down gives
            // 4, which is clamped to 3; wheeling up from 0 gives -1, which is clamped to 0.
            m_lastSelectedIndex = index < 0 ? 0 : index > maxIndex ? maxIndex : index;
            m_teamsListBox.SelectedIndex = m_lastSelectedIndex;
            if (ClearSearchCommand.CanExecute(null))
            {
                ClearSearchCommand.Execute(null);
            }
        }
        /// <summary>
        /// While the left button is held over a TextBlock in the teams list, every mouse move
        /// raises a synthetic left MouseDown, with timestamp 0, on this control rather than on the
        /// list.
        /// </summary>
        private void OnTeamsMouseMove(object sender, MouseEventArgs e)
        {
            if ((sender is ListBox) && e.OriginalSource is TextBlock)
            {
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    MouseButtonEventArgs eventArgs =
                        new MouseButtonEventArgs(Mouse.PrimaryDevice, 0, MouseButton.Left)
                        {
                            RoutedEvent = MouseDownEvent
                        };

                    RaiseEvent(eventArgs);
                }
            }
        }
        /// <summary>
        /// Left-button release selects the item taken from the DataContext of the element under the
        /// mouse, which the tab's template elements inherit from their item.
        /// </summary>
        private void OnTeamsListBoxMouseUp(object a_sender, MouseButtonEventArgs a_args)
        {
            if (a_args.ChangedButton == MouseButton.Left)
            {
                var source = a_args.OriginalSource as FrameworkElement;
                if (source != null && source.DataContext != null)
                {
                    m_teamsListBox.SelectedItem = source.DataContext;
                }
            }
        }
        /// <summary>
        /// Both search boxes report here. IsInteractionInProgress is true from
        /// "EditAreaContextMenuOpen" until "EditAreaContextMenuClosed"; any other property name
        /// leaves it unchanged.
        /// </summary>
        private void SearchBoxOnPropertyChanged(object a_sender, PropertyChangedEventArgs a_args)
        {
            if (a_args.PropertyName.Equals("EditAreaContextMenuClosed"))
            {
                IsInteractionInProgress = false;
            }

            if (a_args.PropertyName.Equals("EditAreaContextMenuOpen"))
            {
                IsInteractionInProgress = true;
            }
        }
        /// <summary>
        /// Only the first search box reports visibility changes, and the search is cleared only on
        /// the change to hidden and only if the command allows it.
        /// </summary>
        private void SearchBoxOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            if (m_searchBox != null && !m_searchBox.IsVisible && ClearSearchCommand != null && ClearSearchCommand.CanExecute(null))
            {
                //when we open XPhone again using the hotkey, the WPF keyboard focus might get stuck inside the TeamPanelControl
                //so clearing the search on visibilty change fixes this issue
                ClearSearchCommand.Execute(null);
            }
        }

    }
}
