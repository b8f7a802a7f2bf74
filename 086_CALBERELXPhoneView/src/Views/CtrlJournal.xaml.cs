/*
 * Adds keyboard navigation and screen reader announcements to the journal view. A custom Tab order
 * runs from the filter tab control to the pin button, then to the search box's inner text field,
 * then to the first list box found in the visual tree, which gets a selection if it had none.
 * Handlers are attached in the constructor, detached on Unloaded and attached again on Loaded. The
 * search box handlers are attached only on Loaded, and their tab setup waits until the search box
 * is visible, tracked by a flag. Announcements briefly swap the control's automation name and
 * raise a live-region event, and Shift+F10 or the Apps key opens a context menu chosen by the
 * selected entry's type.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.Properties;
using System.Windows.Media;

namespace CALBEREL.XPhone.View.Views;

public sealed partial class CtrlJournal : UserControl
{
    /// <summary>
    /// Opens the context menus for the selected list entry; the menu kind depends on the entry
    /// type.
    /// </summary>
    private readonly JournalDataToolbarHelper m_journalDataToolbarHelper = new ();
    /// <summary>
    /// Focus-within state from the previous change event, so the handler can tell when focus first
    /// enters the control from outside.
    /// </summary>
    private bool m_hadKeyboardFocusWithin;
    /// <summary>
    /// True once the search box's EditArea has its key handler and tab mode set. It stops a second
    /// setup from attaching the handler twice and tells Unloaded whether there is a handler to
    /// remove.
    /// </summary>
    private bool m_searchBoxTabNavigationSetup;

    public CtrlJournal()
    {
        InitializeComponent();

        // Loaded and Unloaded are both subscribed here. Unloaded removes every handler except
        // Loaded, and Loaded attaches them again, so a reloaded control keeps this handling.
        Loaded += CtrlJournal_Loaded;
        Unloaded += CtrlJournal_Unloaded;
        IsVisibleChanged += CtrlJournal_IsVisibleChanged;
        IsKeyboardFocusWithinChanged += CtrlJournal_IsKeyboardFocusWithinChanged;
        PreviewKeyDown += CtrlJournal_PreviewKeyDown;

        if (TabControlFilterSelection != null)
        {
            TabControlFilterSelection.SelectionChanged += TabControl_SelectionChanged;
            TabControlFilterSelection.PreviewKeyDown += TabControlFilterSelection_PreviewKeyDown;
        }

        if (PinButton != null)
        {
            PinButton.PreviewKeyDown += PinButton_PreviewKeyDown;
        }
    }

    /// <summary>
    /// Detaches everything attached in the constructor and in Loaded, except Loaded itself, which
    /// attaches the rest again when the control returns to the tree.
    /// </summary>
    private void CtrlJournal_Unloaded(object sender, RoutedEventArgs e)
    {
        // Unloaded removes itself here; the next Loaded attaches it again.
        Unloaded -= CtrlJournal_Unloaded;
        IsVisibleChanged -= CtrlJournal_IsVisibleChanged;
        IsKeyboardFocusWithinChanged -= CtrlJournal_IsKeyboardFocusWithinChanged;
        PreviewKeyDown -= CtrlJournal_PreviewKeyDown;

        if (TabControlFilterSelection != null)
        {
            TabControlFilterSelection.SelectionChanged -= TabControl_SelectionChanged;
            TabControlFilterSelection.PreviewKeyDown -= TabControlFilterSelection_PreviewKeyDown;
        }

        if (PinButton != null)
        {
            PinButton.PreviewKeyDown -= PinButton_PreviewKeyDown;
        }

        // Clean up SearchBox event handlers
        if (FindName("SearchBox") is SearchBox searchBox)
        {
            searchBox.IsVisibleChanged -= SearchBox_IsVisibleChanged;
            searchBox.DropDownOpened -= SearchBox_DropDownOpened;
            searchBox.DropDownClosed -= SearchBox_DropDownClosed;
            
            // The EditArea is only searched for when setup succeeded, since only then does it
            // carry the handler.
            if (m_searchBoxTabNavigationSetup)
            {
                // The EditArea lives in the search box's template, so the template must be applied
                // before the visual tree search can find it.
                searchBox.ApplyTemplate();
                var editArea = FindVisualChild<TextBox>(searchBox, "EditArea");
                if (editArea != null)
                {
                    editArea.PreviewKeyDown -= SearchBox_PreviewKeyDown;
                }
                // Clearing the flag lets the next Loaded or visibility change run the setup again.
                m_searchBoxTabNavigationSetup = false;
            }
        }
    }

    private void TabControlFilterSelection_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        try
        {
            // Only a plain Tab is handled; Shift+Tab and other combinations keep the default
            // backward navigation.
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
            {
                // If the pin button is hidden, the event stays unhandled and WPF moves focus in
                // its default order.
                if (PinButton?.IsVisible == true)
                {
                    PinButton.Focus();
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Space || e.Key == Key.Return)
            {
                MoveFocusToJournalList();
                e.Handled = true;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Handle keyboard navigation from the pin button tab
    /// </summary>
    private void PinButton_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        try
        {
            // Only handle Tab key to move to search box
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
            {
                var searchBox = FindName("SearchBox") as SearchBox;
                if (searchBox?.IsVisible == true)
                {
                    // The template is applied so the named EditArea exists even if the search box
                    // has not rendered yet.
                    searchBox.ApplyTemplate();
                    var editArea = FindVisualChild<TextBox>(searchBox, "EditArea");
                    if (editArea != null)
                    {
                        editArea.Focus();
                        e.Handled = true;
                        return;
                    }
                }
                
                // If no search box, move to journal list
                MoveFocusToJournalList();
                e.Handled = true;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void CtrlJournal_IsKeyboardFocusWithinChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
    {
        try
        {
            bool hasFocus = (bool)e.NewValue;

            // Acts only on the change from no focus to focus inside the control, not on focus
            // moves within it.
            if (hasFocus && !m_hadKeyboardFocusWithin)
            {
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                var searchBox = FindName("SearchBox") as SearchBox;
                
                // Focus that enters the search box but not its text field is sent on to the filter
                // tab control, for example when it lands on the search box itself or on a template
                // part.
                if (searchBox != null && focusedElement != null && IsDescendantOf(focusedElement, searchBox))
                {
                    // Allow normal tab navigation within SearchBox
                    if (focusedElement is TextBox textBox && textBox.Name == "EditArea")
                    {
                        m_hadKeyboardFocusWithin = hasFocus;
                        return;
                    }
                    
                    if (TabControlFilterSelection?.IsVisible == true)
                    {
                        // Queued at Input priority so the redirect runs after the current focus
                        // change has finished, not nested inside it.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            TabControlFilterSelection.Focus();
                        }), System.Windows.Threading.DispatcherPriority.Input);
                    }
                }
            }

            // Stored on every path, so the next event can be compared against this one.
            m_hadKeyboardFocusWithin = hasFocus;
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Walks up the visual parents, so elements that are only logically nested, such as popup
    /// content, do not count. An element counts as its own descendant.
    /// </summary>
    private bool IsDescendantOf(DependencyObject child, DependencyObject parent)
    {
        if (child == null || parent == null) return false;
        if (child == parent) return true;

        var current = System.Windows.Media.VisualTreeHelper.GetParent(child);
        while (current != null)
        {
            if (current == parent) return true;
            current = System.Windows.Media.VisualTreeHelper.GetParent(current);
        }

        return false;
    }

    /// <summary>
    /// PreviewKeyDown tunnels from the outer element inward, so this handler sees keys before the
    /// tab control's and pin button's own handlers do.
    /// </summary>
    private void CtrlJournal_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        try
        {
            // AD 49.2: Handle Tab key to move from TabControlFilterSelection to PinButton
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
            {
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                bool isFocusOnTabControl = false;
                
                if (focusedElement != null)
                {
                    // Checks descendants as well, since focus usually sits on a tab item inside
                    // the tab control rather than on the control itself.
                    if (focusedElement == TabControlFilterSelection || IsDescendantOf(focusedElement, TabControlFilterSelection))
                    {
                        isFocusOnTabControl = true;
                    }
                }
                
                // If focus is on TabControlFilterSelection, move to PinButton
                if (isFocusOnTabControl && PinButton?.IsVisible == true)
                {
                    PinButton.Focus();
                    e.Handled = true;
                    return;
                }
            }

            // When F10 is pressed, WPF reports Key.System and puts F10 in SystemKey. This picks
            // the real key so Shift+F10 is recognised.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;
            if ((key == Key.F10 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) ||
                (key == Key.Apps))
            {
                var journalListBox = FindJournalListBox(this);
                // The shortcut is handled only while focus is inside the journal list. Elsewhere
                // the key passes through unchanged.
                if (journalListBox?.IsKeyboardFocusWithin == true)
                {
                    HandleContextMenuKeyboardShortcut(journalListBox, e);
                }
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void CtrlJournal_Loaded(object sender, RoutedEventArgs e)
    {
        try
        {
            // Each handler is removed before it is added. On the first load the constructor has
            // already attached it, and a plain += would attach a second copy that runs twice per
            // event.
            Unloaded -= CtrlJournal_Unloaded;
            Unloaded += CtrlJournal_Unloaded;
            IsVisibleChanged -= CtrlJournal_IsVisibleChanged;
            IsVisibleChanged += CtrlJournal_IsVisibleChanged;
            IsKeyboardFocusWithinChanged -= CtrlJournal_IsKeyboardFocusWithinChanged;
            IsKeyboardFocusWithinChanged += CtrlJournal_IsKeyboardFocusWithinChanged;
            PreviewKeyDown -= CtrlJournal_PreviewKeyDown;
            PreviewKeyDown += CtrlJournal_PreviewKeyDown;
            if (TabControlFilterSelection != null)
            {
                TabControlFilterSelection.SelectionChanged -= TabControl_SelectionChanged;
                TabControlFilterSelection.SelectionChanged += TabControl_SelectionChanged;
                TabControlFilterSelection.PreviewKeyDown -= TabControlFilterSelection_PreviewKeyDown;
                TabControlFilterSelection.PreviewKeyDown += TabControlFilterSelection_PreviewKeyDown;
            }
            if (PinButton != null)
            {
                PinButton.PreviewKeyDown -= PinButton_PreviewKeyDown;
                PinButton.PreviewKeyDown += PinButton_PreviewKeyDown;
            }

            // AD 38.10: Container loaded - announce to screen reader
            AnnounceToScreenReader(Resource.ScreenReader_JournalViewLoaded);
            
            if (TabControlFilterSelection?.IsVisible == true)
            {
                // Initial keyboard focus goes to the filter tabs every time the control is loaded.
                TabControlFilterSelection.Focus();
            }

            if (FindName("SearchBox") is SearchBox searchBox)
            {
                // These search box handlers are attached only here. Unloaded detaches them, so
                // each load cycle adds exactly one copy.
                searchBox.IsVisibleChanged += SearchBox_IsVisibleChanged;
                searchBox.DropDownOpened += SearchBox_DropDownOpened;
                searchBox.DropDownClosed += SearchBox_DropDownClosed;
                
                // A search box that is not yet visible is set up later by
                // SearchBox_IsVisibleChanged.
                if (searchBox.IsVisible)
                {
                    SetupSearchBoxTabNavigation(searchBox);
                }
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Depth-first search that checks each child before its subtree and returns the first element
    /// of type T with a matching Name, or null. It only sees elements whose templates are already
    /// applied.
    /// </summary>
    private T FindVisualChild<T>(DependencyObject parent, string name) where T : FrameworkElement
    {
        if (parent == null) return null;

        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
        {
            var child = VisualTreeHelper.GetChild(parent, i);
            if (child is T element && element.Name == name)
                return element;

            var result = FindVisualChild<T>(child, name);
            if (result != null) return result;
        }
        return null;
    }

    private void SearchBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            // Runs only when the search box becomes visible and setup has not yet succeeded.
            if ((bool)e.NewValue && sender is SearchBox searchBox && !m_searchBoxTabNavigationSetup)
            {
                // Deferred to Loaded priority so the template and layout are in place before the
                // EditArea is searched for.
                Dispatcher.BeginInvoke(new Action(() => SetupSearchBoxTabNavigation(searchBox)), System.Windows.Threading.DispatcherPriority.Loaded);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    // FIX 4.6: Set up Tab navigation for SearchBox EditArea by removing it from tab navigation
    private void SetupSearchBoxTabNavigation(SearchBox searchBox)
    {
        try
        {
            // Makes repeated calls harmless once setup has succeeded.
            if (m_searchBoxTabNavigationSetup || searchBox == null)
                return;
            
            searchBox.ApplyTemplate();
            var editArea = FindVisualChild<TextBox>(searchBox, "EditArea");
            // If the EditArea is not found, the flag stays false, so a later visibility change or
            // load tries again.
            if (editArea != null)
            {
                // With tab navigation set to None, Tab does not move focus inside the EditArea.
                // The key handler below chooses the next target instead.
                KeyboardNavigation.SetTabNavigation(editArea, KeyboardNavigationMode.None);
                editArea.PreviewKeyDown += SearchBox_PreviewKeyDown;
                
                searchBox.GotFocus += (s, e) =>
                {
                    // Only focus given to the search box itself is forwarded to the text field.
                    // Focus events that bubble up from its children are ignored.
                    if (e.OriginalSource == searchBox)
                    {
                        editArea.Focus();
                    }
                };
                
                m_searchBoxTabNavigationSetup = true;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Handle keyboard navigation from the search box
    /// </summary>
    private void SearchBox_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
        try
        {
            // AD 49.9: When Tab is pressed, move GetFocus to the Journal List (bottom of view)
            if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
            {
                MoveFocusToJournalList();
                e.Handled = true;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Moves keyboard focus into the opened drop-down so the arrow keys work on its items. An empty
    /// list leaves focus where it is.
    /// </summary>
    private void SearchBox_DropDownOpened(object sender, EventArgs e)
    {
        try
        {
            var searchBox = sender as SearchBox;
            if (searchBox != null && searchBox.Items.Count > 0)
            {
                // Queued at Background priority so the popup can open and create its item
                // containers first.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        // Checked again because the drop-down may have closed, or its items been
                        // cleared, while the call was queued.
                        if (!searchBox.IsDropDownOpen || searchBox.Items.Count == 0)
                            return;
                        
                        // Forces layout so the container for item 0 exists. If it is still not
                        // created, focus moves to the first focusable element instead.
                        searchBox.UpdateLayout();
                        if (searchBox.ItemContainerGenerator.ContainerFromIndex(0) is FrameworkElement firstItem)
                        {
                            firstItem.Focus();
                            Keyboard.Focus(firstItem);
                        }
                        else
                        {
                            var traversalRequest = new System.Windows.Input.TraversalRequest(FocusNavigationDirection.First);
                            searchBox.MoveFocus(traversalRequest);
                        }
                    }
                    catch (Exception ex)
                    {
                        MasterViewModel.Instance.Logger.ERROR(ex);
                    }
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Closing the drop-down sends focus back to the text field so typing can continue.
    /// </summary>
    private void SearchBox_DropDownClosed(object sender, EventArgs e)
    {
        try
        {
            // FIX 4.6: When dropdown closes, return focus to EditArea to allow keyboard input
            var searchBox = sender as SearchBox;
            if (searchBox != null)
            {
                searchBox.ApplyTemplate();
                var editArea = FindVisualChild<TextBox>(searchBox, "EditArea");
                if (editArea != null)
                {
                    // FIX 4.6: Set focus immediately without delay to prevent any interference
                    editArea.Focus();
                    // Called in addition to Focus so that keyboard focus, not just logical focus,
                    // ends up on the text field.
                    Keyboard.Focus(editArea);
                }
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void CtrlJournal_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
        try
        {
            // AD 38.10: Container Visible - announce to screen reader
            if ((bool)e.NewValue)
            {
                // Announced each time the control becomes visible, in addition to the announcement
                // on load.
                AnnounceToScreenReader(Resource.ScreenReader_JournalViewActive);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Announce message to screen reader using UI Automation + LiveRegionChanged
    /// </summary>
    private void AnnounceToScreenReader(string message)
    {
        try
        {
            // Check if screen reader is active
            if (!System.Windows.Automation.Peers.AutomationPeer.ListenerExists(System.Windows.Automation.Peers.AutomationEvents.LiveRegionChanged))
            {
                return;
            }

            // FromElement returns only a peer that already exists. Until an automation client has
            // created one, nothing is announced.
            var automationPeer = UIElementAutomationPeer.FromElement(this);
            if (automationPeer != null)
            {
                // Set AutomationProperties.Name to the message
                System.Windows.Automation.AutomationProperties.SetName(this, message);
                
                // Raise LiveRegionChanged event to announce to screen reader
                automationPeer.RaiseAutomationEvent(System.Windows.Automation.Peers.AutomationEvents.LiveRegionChanged);
                
                // Reset name after announcement to avoid repeated announcements
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Queued at Background priority so the reset runs after the live-region event
                    // has been raised. The name then returns to the control's normal label.
                    System.Windows.Automation.AutomationProperties.SetName(this, Resource.ScreenReader_JournalControl);
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Creates a custom automation peer
    /// </summary>
    protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
    {
        // CtrlJournalAutomationPeer is the peer that AnnounceToScreenReader raises events on.
        return new CtrlJournalAutomationPeer(this);
    }

    /// <summary>
    /// Shift+F10 and the Apps key both open the menu for the selected item. Marking the event
    /// handled stops any further processing of the key.
    /// </summary>
    public void HandleContextMenuKeyboardShortcut(XListBox listBox, System.Windows.Input.KeyEventArgs e)
    {
        try
        {
            // Same Key.System to SystemKey mapping as in CtrlJournal_PreviewKeyDown, so Shift+F10
            // is detected.
            var key = e.Key == Key.System ? e.SystemKey : e.Key;

            if (key == Key.F10 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                OpenContextMenuForSelectedItem(listBox);
                e.Handled = true;
            }
            else if (key == Key.Apps)
            {
                OpenContextMenuForSelectedItem(listBox);
                e.Handled = true;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    private void OpenContextMenuForSelectedItem(XListBox listBox)
    {
        // Returns without a menu or announcement when the list or its selection is null.
        if (listBox?.SelectedItem == null) return;

        try
        {
            var selectedItem = listBox.SelectedItem;
            
            // Journal entries are matched directly. Meetings, reminders and appointments are
            // matched as Tuple pairs of group and entry. Any other item type opens nothing and
            // announces nothing.
            if (selectedItem is XPJournalEntry journalEntry)
            {
                // The menu is placed below the list box, not at the mouse pointer, because the
                // menu is opened from the keyboard.
                m_journalDataToolbarHelper.OpenJournalContextMenu((listBox, journalEntry, System.Windows.Controls.Primitives.PlacementMode.Bottom));
                AnnounceToScreenReader(Resource.ScreenReader_JournalContextMenuOpened);
            }
            else if (selectedItem is System.Tuple<XPMeetingGroup, XPMeetingEntry> meetingTuple)
            {
                m_journalDataToolbarHelper.OpenMeetingContextMenu((listBox, meetingTuple, System.Windows.Controls.Primitives.PlacementMode.Bottom));
                AnnounceToScreenReader(Resource.ScreenReader_JournalContextMenuOpened);
            }
            else if (selectedItem is System.Tuple<XPReminderGroup, XPReminderEntry> reminderTuple)
            {
                m_journalDataToolbarHelper.OpenReminderContextMenu((listBox, reminderTuple, System.Windows.Controls.Primitives.PlacementMode.Bottom));
                AnnounceToScreenReader(Resource.ScreenReader_JournalContextMenuOpened);
            }
            else if (selectedItem is System.Tuple<XPAppointmentGroup, XPAppointmentEntry> appointmentTuple)
            {
                m_journalDataToolbarHelper.OpenAppointmentContextMenu((listBox, appointmentTuple, System.Windows.Controls.Primitives.PlacementMode.Bottom));
                AnnounceToScreenReader(Resource.ScreenReader_JournalContextMenuOpened);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Move focus from search box to the bottom of the view
    /// </summary>
    private void MoveFocusToJournalList()
    {
        try
        {
            var listBox = FindJournalListBox(this);
            if (listBox != null)
            {
                // Focus is set first; then, for example, a list with five items and SelectedIndex
                // -1 gets index 0 selected and scrolled into view. An empty list only gets focus.
                listBox.Focus();
                
                if (listBox.SelectedIndex < 0 && listBox.Items.Count > 0)
                {
                    listBox.SelectedIndex = 0;
                }
                
                if (listBox.SelectedItem != null)
                {
                    listBox.ScrollIntoView(listBox.SelectedItem);
                }
                
                // Announced whenever the list box is found, even if it has no items.
                AnnounceToScreenReader(Resource.ScreenReader_JournalListFocused);
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }

    /// <summary>
    /// Depth-first search that returns the first XListBox in visual order whose Name is not
    /// "TabControlFilterSelection". Whichever list matches first is treated as the journal list.
    /// Exceptions are logged and give null.
    /// </summary>
    private XListBox FindJournalListBox(DependencyObject parent)
    {
        try
        {
            if (parent == null) return null;

            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is XListBox listBox && listBox.Name != "TabControlFilterSelection")
                {
                    return listBox;
                }

                var result = FindJournalListBox(child);
                if (result != null)
                    return result;
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }

        return null;
    }

    /// <summary>
    /// Handle TabControl selection changes to announce tab selection to screen reader
    /// </summary>
    private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        try
        {
            // If the sender is not an ExtendedTabControl or has no selection, nothing is
            // announced.
            var tabControl = sender as ExtendedTabControl;
            if (tabControl?.SelectedItem != null)
            {
                // Extract tab header name
                var selectedItem = tabControl.SelectedItem;
                string tabHeader = selectedItem.ToString(); // Fallback
                
                // A selected element with a Name uses that name as the header. For example, a tab
                // item named "Calls" is announced with "Calls" after the tab-selected text. Other
                // items fall back to ToString.
                if (selectedItem is FrameworkElement fe && !string.IsNullOrEmpty(fe.Name))
                {
                    tabHeader = fe.Name;
                }
                
                // Announce selected tab via screen reader
                AnnounceToScreenReader($"{Resource.ScreenReader_TabSelected}: {tabHeader}");
            }
        }
        catch (Exception ex)
        {
            MasterViewModel.Instance.Logger.ERROR(ex);
        }
    }
}
