using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Threading;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    ///     Control for viewing and interacting with contacts, supporting audio and video calls, messaging, and details view.
    /// </summary>
    public sealed partial class CtrlContacts
    {
        private bool m_searchBoxEventsSubscribed;
        private bool m_searchBoxTabNavigationSetup; // Track if Tab navigation has been set up
        /// <summary>
        ///     Initializes a new instance of the <see cref="CtrlContacts" /> class.
        /// </summary>
        public CtrlContacts()
        {
            
            InitializeComponent();
            
            Loaded += CtrlContacts_Loaded;
            Unloaded += CtrlContacts_Unloaded;
            DataContextChanged += CtrlContacts_DataContextChanged;
            
            // The named part is checked before hooking the tab strip's key and selection handlers.
            if (TabControlFilterSelection != null)
            {
                TabControlFilterSelection.PreviewKeyDown += TabControl_PreviewKeyDown;
                TabControlFilterSelection.SelectionChanged += TabControl_SelectionChanged;
            }
            // Key handlers are attached at control level so Tab and the menu shortcuts are seen in
            // the tunnelling phase, before any child handles them.
            PreviewKeyDown += CtrlContacts_PreviewKeyDown;
            PreviewKeyUp += CtrlContacts_PreviewKeyUp;
        }

        // Cleanup to prevent duplicate event handlers
        private void CtrlContacts_Unloaded(object sender, RoutedEventArgs e)
        {
            
            // Remove all subscribed event handlers to prevent memory leaks and duplicate screen reader announcements
            // Loaded stays attached, so the handlers detached here are attached again by Loaded
            // if the control is loaded later.
            Unloaded -= CtrlContacts_Unloaded;
            DataContextChanged -= CtrlContacts_DataContextChanged;
            PreviewKeyDown -= CtrlContacts_PreviewKeyDown;
            PreviewKeyUp -= CtrlContacts_PreviewKeyUp;
            
            if (DialPadPopup != null)
                DialPadPopup.Opened -= DialPadPopup_Opened;
            
            if (TabControlFilterSelection != null)
            {
                TabControlFilterSelection.PreviewKeyDown -= TabControl_PreviewKeyDown;
                TabControlFilterSelection.SelectionChanged -= TabControl_SelectionChanged;
            }
            // Search box handlers are removed only if Loaded actually attached them, as tracked by
            // m_searchBoxEventsSubscribed.
            if (SearchTextBox != null && m_searchBoxEventsSubscribed)
            {
                SearchTextBox.IsVisibleChanged -= SearchTextBox_IsVisibleChanged;
                SearchTextBox.DropDownOpened -= SearchTextBox_DropDownOpened;
                SearchTextBox.DropDownClosed -= SearchTextBox_DropDownClosed;
                // Remove SearchBox PreviewKeyDown handler from EditArea TextBox if it was attached dynamically
                if (m_searchBoxTabNavigationSetup)
                {
                    // The template must be applied before EditArea can be found and its handler
                    // removed. This mirrors the lookup in SetupSearchBoxTabNavigation.
                    SearchTextBox.ApplyTemplate();
                    var editArea = FindVisualChild<TextBox>(SearchTextBox, "EditArea");
                    if (editArea != null)
                    {
                        editArea.PreviewKeyDown -= SearchBox_PreviewKeyDown;
                    }
                    m_searchBoxTabNavigationSetup = false;
                }
                m_searchBoxEventsSubscribed = false;
            }
            
            // Unsubscribe from ViewModel PropertyChanged events
            if (DataContext is CtrlContactsViewModel viewModel)
            {
                // The view model can outlive this control. Detaching here keeps it from holding
                // the control and keeps it from triggering announcements after unload.
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
            }
        }

        /// <summary>
        /// Handles PreviewKeyUp at control level to detect Shift+F10 when a group header is focused
        /// </summary>
        private void CtrlContacts_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Handle both regular keys and System keys (Alt combinations)
                var actualKey = e.Key == Key.System ? e.SystemKey : e.Key;
                
                // Check for Shift+F10
                if (actualKey == Key.F10 && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (TryOpenGroupHeaderActionsMenu())
                    {
                        e.Handled = true;
                        return;
                    }
                }
                
                // Also handle context menu key (Apps key) as alternative
                if (actualKey == Key.Apps)
                {
                    if (TryOpenGroupHeaderActionsMenu())
                    {
                        e.Handled = true;
                        return;
                    }
                }
                
                // Alternative: F4 key without modifiers
                if (actualKey == Key.F4 && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (TryOpenGroupHeaderActionsMenu())
                    {
                        e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Control-level PreviewKeyDown handler to catch Shift+Tab from search box at the browse list level
        /// </summary>
        private void CtrlContacts_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                var originalSource = Keyboard.FocusedElement as DependencyObject;
                
                // Handle Shift+Tab from search box at control level - catch it early before it reaches search box
                if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    if (originalSource != null && SearchTextBox != null)
                    {
                        // Check if focus is already in search box or its child elements
                        if (originalSource == SearchTextBox || IsDescendantOf(originalSource, SearchTextBox))
                        {
                            var principal = Window.GetWindow(this) as Principal;
                            if (principal != null)
                            {
                                // BtnExpandCollapse is looked up by name on the Principal window,
                                // outside this control. If the window is not a Principal, or the
                                // name does not resolve, the normal Shift+Tab handling applies.
                                UIElement? expander = principal.FindName("BtnExpandCollapse") as UIElement;
                                if (expander != null && expander.IsVisible && expander.Focusable)
                                {
                                    System.Diagnostics.Debug.WriteLine($"CtrlContacts_PreviewKeyDown: Shift+Tab from search box (control level) - moving to expander (BtnExpandCollapse)");
                                    // Focus expander FIRST before handling event
                                    Dispatcher.BeginInvoke(() =>
                                    {
                                        FocusManager.SetFocusedElement(FocusManager.GetFocusScope(expander), expander);
                                        Keyboard.Focus(expander);
                                        System.Diagnostics.Debug.WriteLine($"CtrlContacts_PreviewKeyDown: Focused expander (BtnExpandCollapse)");
                                    }, DispatcherPriority.Background);
                                    
                                    // Handle event to prevent search box from handling it
                                    e.Handled = true;
                                    return;
                                }
                            }
                        }
                    }
                }
                
                // Handle Tab from TabControl - move to active content
                if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
                {
                    if (originalSource != null)
                    {
                        // Tab on the tab strip moves into the selected tab's content instead of on
                        // to the next control. The event is marked handled even when
                        // MoveFocusToActiveContent finds nothing to focus, and then focus stays
                        // where it is.
                        if (originalSource == TabControlFilterSelection || IsDescendantOf(originalSource, TabControlFilterSelection))
                        {
                            System.Diagnostics.Debug.WriteLine($"CtrlContacts_PreviewKeyDown: Tab from TabControl - moving to active content");
                            MoveFocusToActiveContent();
                            e.Handled = true;
                        }
                    }
                }
                
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Attempts to open the group header actions menu (dropdown) via keyboard
        /// Shift+F10 opens the dropdown menu itself, not just individual menu items
        /// </summary>
        /// <returns>True if menu was opened, false otherwise</returns>
        private bool TryOpenGroupHeaderActionsMenu()
        {
            try
            {
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                if (focusedElement == null)
                {
                    return false;
                }
                
                // Method 1: Try to find ListBoxItem if focus is in items
                var listBoxItem = FindAncestorOrSelf<ListBoxItem>(focusedElement);
                if (listBoxItem != null)
                {
                    // This is a regular item, not a group header - use regular menu handling
                    return false;
                }
                
                // Method 2: Try to find group header expander
                var groupHeader = FindAncestorOrSelf<XExpander>(focusedElement);
                if (groupHeader != null)
                {
                    System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Found group header expander: {groupHeader.GetType().Name}");
                    
                    // Find the CommandsMenu control that contains the dropdown
                    var actionsControl = FindVisualChildByType<CommandsMenu>(groupHeader);
                    if (actionsControl != null)
                    {
                        System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Found CommandsMenu control");
                        
                        // Make the control visible if it's hidden
                        actionsControl.Visibility = Visibility.Visible;
                        actionsControl.UpdateLayout();
                        
                        // Find the main dropdown MenuItem and its ToggleButton
                        // The main MenuItem usually contains a ToggleButton with IsDropDown=True
                        // Use Dispatcher to ensure visual tree is fully loaded after visibility change
                        Dispatcher.BeginInvoke(() =>
                        {
                            try
                            {
                                // Only MenuItems that are visible and enabled count. An empty list
                                // means nothing is focused or opened, and only a debug line is
                                // written.
                                var allMenuItems = FindAllVisualChildren<MenuItem>(actionsControl).Where(mi => mi.IsVisible && mi.IsEnabled).ToList();
                                System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Found {allMenuItems.Count} visible MenuItems");
                                
                                if (allMenuItems.Count > 0)
                                {
                                    // Find the main dropdown MenuItem (the one with IsDropDown ToggleButton)
                                    MenuItem? mainDropdownMenuItem = null;
                                    ToggleButton? dropdownToggleButton = null;
                                    
                                    // Iterate through all MenuItems and their child ToggleButtons
                                    foreach (var menuItem in allMenuItems)
                                    {
                                        var toggleButton = FindVisualChildByType<ToggleButton>(menuItem);
                                        if (toggleButton != null)
                                        {
                                            System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Found ToggleButton in MenuItem with DataContext: {toggleButton.DataContext?.GetType().Name}");
                                            
                                            // Check if this toggle button has IsDropDown=True (via reflection since we're in View layer)
                                            var dataContext = toggleButton.DataContext;
                                            if (dataContext != null)
                                            {
                                                var dataContextType = dataContext.GetType();
                                                
                                                // Check if it's a XMenuToggleButton with IsDropDown=True
                                                var isDropDownProp = dataContextType.GetProperty("IsDropDown");
                                                if (isDropDownProp != null)
                                                {
                                                    var isDropDown = isDropDownProp.GetValue(dataContext) as bool?;
                                                    if (isDropDown == true)
                                                    {
                                                        mainDropdownMenuItem = menuItem;
                                                        dropdownToggleButton = toggleButton;
                                                        System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Found main dropdown ToggleButton with IsDropDown=True");
                                                        break;
                                                    }
                                                }
                                                
                                                // Also check if it has CommandToolbar property (alternative method)
                                                var commandToolbarProp = dataContextType.GetProperty("CommandToolbar");
                                                if (commandToolbarProp != null)
                                                {
                                                    var commandToolbar = commandToolbarProp.GetValue(dataContext);
                                                    if (commandToolbar != null)
                                                    {
                                                        mainDropdownMenuItem = menuItem;
                                                        dropdownToggleButton = toggleButton;
                                                        System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Found ToggleButton with CommandToolbar");
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    
                                    // If we found the dropdown, focus its MenuItem and open it via the ToggleButton
                                    if (mainDropdownMenuItem != null && dropdownToggleButton != null)
                                    {
                                        System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Focusing hidden MenuItem and opening dropdown via ToggleButton");
                                        
                                        // Focus the MenuItem container (required for accessibility)
                                        mainDropdownMenuItem.Focusable = true;
                                        mainDropdownMenuItem.Focus();
                                        
                                        // Ensure the ToggleButton is bound to the menu items/commands
                                        var dataContext = dropdownToggleButton.DataContext;
                                        if (dataContext != null)
                                        {
                                            var dataContextType = dataContext.GetType();
                                            var commandToolbarProp = dataContextType.GetProperty("CommandToolbar");
                                            if (commandToolbarProp != null)
                                            {
                                                var commandToolbar = commandToolbarProp.GetValue(dataContext);
                                                if (commandToolbar != null)
                                                {
                                                    var collectionProp = commandToolbar.GetType().GetProperty("Collection");
                                                    if (collectionProp != null)
                                                    {
                                                        var collection = collectionProp.GetValue(commandToolbar) as System.Collections.ICollection;
                                                        // If collection is null or empty, call Execute to initialize the menu
                                                        if (collection == null || collection.Count == 0)
                                                        {
                                                            System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Collection is empty/null, invoking InitializeCommandToolbar via ToggleButton.Execute()");
                                                            // The ToggleButton has Execute() which can trigger menu initialization
                                                            var executeMethod = dataContextType.GetMethod("Execute");
                                                            if (executeMethod != null)
                                                            {
                                                                // Execute is called with a null parameter
                                                                executeMethod.Invoke(dataContext, new object[] { null });
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        
                                        // Open the dropdown by programmatically triggering the hidden ToggleButton
                                        // The ToggleButton is hidden but can still be controlled programmatically
                                        Dispatcher.BeginInvoke(() =>
                                        {
                                            dropdownToggleButton.IsChecked = true;
                                            System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Successfully set hidden ToggleButton IsChecked=True to open menu");
                                        }, DispatcherPriority.ContextIdle);
                                    }
                                    else
                                    {
                                        // Fallback: Try to focus the first visible MenuItem
                                        var firstMenuItem = allMenuItems[0];
                                        firstMenuItem.Focusable = true;
                                        firstMenuItem.Focus();
                                        System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Could not find main dropdown ToggleButton, focusing first MenuItem as fallback");
                                    }
                                }
                                else
                                {
                                    System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: No visible MenuItems found in CommandsMenu (might be data-dependent)");
                                }
                            }
                            catch (Exception ex)
                            {
                                System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Error in dispatcher: {ex.Message}");
                                MasterViewModel.Instance.Logger.ERROR(ex);
                            }
                        }, DispatcherPriority.Loaded);
                        
                        return true;
                    }
                    else
                    {
                        System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: No CommandsMenu found within group header");
                    }
                }
                else
                {
                    System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: No XExpander ancestor found (focused element: {focusedElement.GetType().Name})");
                }
                
                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine($"TryOpenGroupHeaderActionsMenu: Exception: {ex.Message}");
                MasterViewModel.Instance.Logger.ERROR(ex);
                return false;
            }
        }
        
        /// <summary>
        /// Finds all visual children of a specific type in the visual tree
        /// </summary>
        private IEnumerable<T> FindAllVisualChildren<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                yield break;
                
            // Children are yielded lazily in depth-first pre-order, so callers that stop early do
            // not walk the rest of the tree.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is T typedChild)
                {
                    yield return typedChild;
                }
                
                // Recursively search children
                foreach (var descendant in FindAllVisualChildren<T>(child))
                {
                    yield return descendant;
                }
            }
        }
        
        /// <summary>
        /// Finds the first visual child of a specific type in the visual tree
        /// </summary>
        private T? FindVisualChildByType<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;
                
            // This returns the first match in depth-first pre-order, so the parent's earlier
            // children and their subtrees win over later children.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is T typedChild)
                {
                    return typedChild;
                }
                
                // Recursively search children
                var found = FindVisualChildByType<T>(child);
                if (found != null)
                {
                    return found;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Finds an ancestor or the element itself that matches the specified type
        /// </summary>
        private T? FindAncestorOrSelf<T>(DependencyObject element) where T : DependencyObject
        {
            DependencyObject? current = element;
            while (current != null)
            {
                // The element itself is checked before its visual parents. Logical-only parents,
                // such as a popup's owner, are not reached.
                if (current is T match)
                {
                    return match;
                }
                current = VisualTreeHelper.GetParent(current);
            }
            return null;
        }
        
        /// <summary>
        /// Finds the first focusable MenuItem in the visual tree
        /// </summary>
        private MenuItem? FindFirstFocusableMenuItem(DependencyObject parent)
        {
            if (parent == null)
                return null;
                
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                if (child is MenuItem menuItem)
                {
                    // Check if it's visible and enabled
                    if (menuItem.IsVisible && menuItem.IsEnabled)
                    {
                        return menuItem;
                    }
                }
                
                // Recursively search children
                var found = FindFirstFocusableMenuItem(child);
                if (found != null)
                {
                    return found;
                }
            }
            
            return null;
        }
        
        /// <summary>
        /// Helper method to check if a dependency object is a descendant of another
        /// </summary>
        private bool IsDescendantOf(DependencyObject child, DependencyObject parent)
        {
            if (child == null || parent == null)
                return false;
                
            // An element counts as its own descendant. Only visual parents are followed, so
            // content hosted in a popup is not found under its owner.
            if (child == parent)
                return true;
            
            DependencyObject current = VisualTreeHelper.GetParent(child);
            while (current != null)
            {
                if (current == parent)
                    return true;
                
                current = VisualTreeHelper.GetParent(current);
            }
            
            return false;
        }

        /// <summary>
        /// Handles the Loaded event of the CtrlContacts control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void CtrlContacts_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // Handlers detached in Unloaded are attached again; removing first keeps exactly one of each.
                Unloaded -= CtrlContacts_Unloaded;
                Unloaded += CtrlContacts_Unloaded;
                DataContextChanged -= CtrlContacts_DataContextChanged;
                DataContextChanged += CtrlContacts_DataContextChanged;
                PreviewKeyDown -= CtrlContacts_PreviewKeyDown;
                PreviewKeyDown += CtrlContacts_PreviewKeyDown;
                PreviewKeyUp -= CtrlContacts_PreviewKeyUp;
                PreviewKeyUp += CtrlContacts_PreviewKeyUp;
                if (TabControlFilterSelection != null)
                {
                    TabControlFilterSelection.PreviewKeyDown -= TabControl_PreviewKeyDown;
                    TabControlFilterSelection.PreviewKeyDown += TabControl_PreviewKeyDown;
                    TabControlFilterSelection.SelectionChanged -= TabControl_SelectionChanged;
                    TabControlFilterSelection.SelectionChanged += TabControl_SelectionChanged;
                }
                if (DataContext is CtrlContactsViewModel viewModel)
                {
                    viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                    viewModel.PropertyChanged += ViewModel_PropertyChanged;
                }
                
                // Set initial focus to search box for keyboard accessibility
                SearchTextBox?.Focus();
                
                // Accessibility: Add comprehensive screen reader support
                AnnounceToScreenReader("Contacts control loaded");
                UpdateAccessibilityProperties();
                
                // Ensure we have only one subscription for DialPadPopup to avoid duplicate handlers
                if (DialPadPopup != null)
                {
                    // Removing before adding keeps exactly one Opened handler even if Loaded runs
                    // more than once.
                    DialPadPopup.Opened -= DialPadPopup_Opened;  // Remove any existing subscription
                    DialPadPopup.Opened += DialPadPopup_Opened;  // Add a fresh subscription
                }
                
                // Accessibility: Subscribe to search box events for keyboard navigation and screen reader support
                // Check by field, not IsVisible, to ensure we subscribe even if search box is not visible
                if (SearchTextBox != null && !m_searchBoxEventsSubscribed)
                {
                    // The flag is set before subscribing so a re-entrant Loaded cannot subscribe
                    // twice.
                    m_searchBoxEventsSubscribed = true;
                    
                    // Subscribe to IsVisibleChanged to ensure Tab navigation is set up when search box becomes visible
                    SearchTextBox.IsVisibleChanged += SearchTextBox_IsVisibleChanged;
                    SearchTextBox.DropDownOpened += SearchTextBox_DropDownOpened;
                    SearchTextBox.DropDownClosed += SearchTextBox_DropDownClosed;
                    
                    // If search box is already visible, set up Tab navigation immediately
                    if (SearchTextBox.IsVisible)
                    {
                        SetupSearchBoxTabNavigation(SearchTextBox);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Handles IsVisibleChanged event of SearchTextBox to ensure Tab navigation is set up when it becomes visible
        /// </summary>
        private void SearchTextBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Only react when the search box becomes visible
                if ((bool)e.NewValue == true)
                {
                    var searchBox = sender as SearchBox;
                    if (searchBox != null && !m_searchBoxTabNavigationSetup)
                    {
                        // Use Dispatcher to ensure visual tree is ready
                        Dispatcher.BeginInvoke(() =>
                        {
                            SetupSearchBoxTabNavigation(searchBox);
                        }, DispatcherPriority.Loaded);
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Sets up Tab navigation from SearchBox EditArea TextBox
        /// </summary>
        /// <param name="searchBox">The SearchBox instance</param>
        private void SetupSearchBoxTabNavigation(SearchBox searchBox)
        {
            try
            {
                // Setup happens at most once. The flag is set only after EditArea is found, so a
                // failed attempt is retried the next time the search box becomes visible.
                if (m_searchBoxTabNavigationSetup || searchBox == null)
                    return;
                
                // Ensure template is applied
                searchBox.ApplyTemplate();
                
                // Find and subscribe to the EditArea TextBox's PreviewKeyDown event
                var editArea = FindVisualChild<TextBox>(searchBox, "EditArea");
                if (editArea != null)
                {
                    // Explicitly set TabNavigation to None to allow our custom handler to work
                    KeyboardNavigation.SetTabNavigation(editArea, KeyboardNavigationMode.None);
                    
                    // Attach our PreviewKeyDown handler
                    editArea.PreviewKeyDown += SearchBox_PreviewKeyDown;
                    
                    // Also handle focus events - when SearchBox gets focus, ensure EditArea has focus
                    searchBox.GotFocus += (s, e) =>
                    {
                        // If focus goes to SearchBox itself, move it to EditArea
                        if (e.OriginalSource == searchBox)
                        {
                            editArea.Focus();
                        }
                    };
                    
                    m_searchBoxTabNavigationSetup = true;
                    System.Diagnostics.Debug.WriteLine($"CtrlContacts: SearchTextBox Tab navigation set up successfully");
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Handles PreviewKeyDown on SearchBox EditArea TextBox for Tab navigation.
        /// </summary>
        private void SearchBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Forward-tab: from search field to the next control (NumPad button or the tab header).
                if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.None)
                {
                    MoveFocusToNextControl();
                    e.Handled = true;
                }
                // Handle Shift+Tab from EditArea itself - move to BtnExpandCollapse
                else if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    System.Diagnostics.Debug.WriteLine($"CtrlContacts.SearchBox_PreviewKeyDown: Shift+Tab detected");
                    MoveFocusToPreviousControl();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Moves focus to previous control (BtnExpandCollapse)
        /// </summary>
        private void MoveFocusToPreviousControl()
        {
            try
            {
                System.Diagnostics.Debug.WriteLine($"CtrlContacts.MoveFocusToPreviousControl: Starting - moving from search box to BtnExpandCollapse");
                
                // Try to find BtnExpandCollapse in Principal window - this is the previous control in the layout
                var principal = Window.GetWindow(this) as Principal;
                if (principal != null)
                {
                    UIElement? expandCollapseButton = principal.FindName("BtnExpandCollapse") as UIElement;
                    if (expandCollapseButton != null && expandCollapseButton.IsVisible && expandCollapseButton.Focusable)
                    {
                        // Set focus within the button's focus scope and give it keyboard focus
                        Dispatcher.BeginInvoke(() =>
                        {
                            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(expandCollapseButton), expandCollapseButton);
                            Keyboard.Focus(expandCollapseButton);
                            System.Diagnostics.Debug.WriteLine($"CtrlContacts.MoveFocusToPreviousControl: Moved from search box to BtnExpandCollapse");
                        }, DispatcherPriority.Background);
                        return;
                    }
                }
                
                // Fallback: Use keyboard navigation to move to previous control
                var tRequest = new TraversalRequest(FocusNavigationDirection.Previous);
                MoveFocus(tRequest);
                System.Diagnostics.Debug.WriteLine($"CtrlContacts.MoveFocusToPreviousControl: Used standard MoveFocus");
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Moves focus to next control (NumPad button or TabControl)
        /// </summary>
        private void MoveFocusToNextControl()
        {
            try
            {
                // Try to find NumPad button or TabControl - these are the next controls in the layout
                if (NumPadButton != null && NumPadButton.IsVisible)
                {
                    NumPadButton.Focus();
                    System.Diagnostics.Debug.WriteLine($"CtrlContacts.MoveFocusToNextControl: Moved from search box to NumPad button");
                    return;
                }
                
                if (TabControlFilterSelection != null && TabControlFilterSelection.IsVisible)
                {
                    TabControlFilterSelection.Focus();
                    System.Diagnostics.Debug.WriteLine($"CtrlContacts.MoveFocusToNextControl: Moved from search box to TabControl");
                    return;
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        // Accessibility: Helper method to find visual child controls by type and name
        private T? FindVisualChild<T>(DependencyObject parent, string name) where T : FrameworkElement
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                
                // Both the type and the exact Name must match. The first match in depth-first
                // order is returned.
                if (child is T typedChild && typedChild.Name == name)
                {
                    return typedChild;
                }

                var result = FindVisualChild<T>(child, name);
                if (result != null) return result;
            }

            return null;
        }

        /// <summary>
        ///     Handles the DropDownOpened event of the SearchTextBox.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void SearchTextBox_DropDownOpened(object sender, EventArgs e)
        {
            // Accessibility: Ensure proper keyboard navigation when dropdown opens
            try
            {
                var searchBox = sender as SearchBox;
                if (searchBox != null && searchBox.Items.Count > 0)
                {
                    // Use Dispatcher to ensure dropdown is fully rendered before setting focus
                    Dispatcher.BeginInvoke(() =>
                    {
                        try
                        {
                            // The dropdown may have closed or emptied between the event and this
                            // queued callback, so the state is checked again.
                            if (!searchBox.IsDropDownOpen || searchBox.Items.Count == 0)
                                return;
                            
                            // Try to get the first item container
                            searchBox.UpdateLayout();
                            var firstItemContainer = searchBox.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
                            if (firstItemContainer != null)
                            {
                                firstItemContainer.Focus();
                                Keyboard.Focus(firstItemContainer);
                            }
                            else
                            {
                                // Fallback: Use keyboard navigation
                                var tRequest = new TraversalRequest(FocusNavigationDirection.First);
                                searchBox.MoveFocus(tRequest);
                            }
                        }
                        catch (Exception ex)
                        {
                            MasterViewModel.Instance.Logger.ERROR(ex);
                        }
                    }, DispatcherPriority.Background);
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Handles the DropDownClosed event of the SearchTextBox.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void SearchTextBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                // Accessibility: Return focus to edit area after dropdown closes
                var searchBox = sender as SearchBox;
                if (searchBox != null)
                {
                    searchBox.ApplyTemplate();
                    // After the dropdown closes, focus returns to EditArea, not to the SearchBox
                    // element, so typing continues at once.
                    var editArea = FindVisualChild<TextBox>(searchBox, "EditArea");
                    if (editArea != null)
                    {
                        editArea.Focus();
                        Keyboard.Focus(editArea);
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        ///     Handles the Opened event of the DialPadPopup.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void DialPadPopup_Opened(object sender, EventArgs e)
        {
            try
            {
                // Input priority lets the popup content be laid out before CtrlDialPad is looked
                // up and TxtPhoneNumber focused. If either is missing, nothing is focused.
                this.Dispatcher.BeginInvoke(() => {
                    try
                    {
                        var ctrlDialPad = FindVisualChildByType<CtrlDialPad>(DialPadPopup.Child);
                        
                        if (ctrlDialPad?.TxtPhoneNumber != null)
                        {
                            // Set focus to the TxtPhoneNumber TextBox in the dial pad
                            ctrlDialPad.TxtPhoneNumber.Focus();
                            Keyboard.Focus(ctrlDialPad.TxtPhoneNumber);
                        }
                    }
                    catch (Exception ex)
                    {
                        MasterViewModel.Instance.Logger.ERROR(ex);
                    }
                }, DispatcherPriority.Input);
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        // Accessibility: Handle DataContext changes to monitor ViewModel state
        private void CtrlContacts_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Unsubscribe from old ViewModel
                if (e.OldValue is CtrlContactsViewModel oldViewModel)
                {
                    oldViewModel.PropertyChanged -= ViewModel_PropertyChanged;
                }
                
                // Subscribe to new ViewModel
                if (e.NewValue is CtrlContactsViewModel newViewModel)
                {
                    newViewModel.PropertyChanged += ViewModel_PropertyChanged;
                }
                
                UpdateAccessibilityProperties();
            }
            catch (Exception)
            {
                // Ignore accessibility errors
            }
        }
        
        // Accessibility: Monitor ViewModel property changes to announce important state changes
        private void ViewModel_PropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // The current DataContext is read, not the sender, so a stale event from a
                // previous view model is ignored if it is no longer the DataContext.
                var viewModel = DataContext as CtrlContactsViewModel;
                if (viewModel == null) return;
                
                switch (e.PropertyName)
                {
                    case nameof(CtrlContactsViewModel.IsSearchInProgress):
                        // Announce search state changes
                        AnnounceSearchProgress(viewModel.IsSearchInProgress);
                        break;
                        
                    case nameof(CtrlContactsViewModel.Data):
                        // Announce when search results are available
                        AnnounceSearchResults(viewModel);
                        break;
                        
                    case nameof(CtrlContactsViewModel.SelectedTab):
                        // Announce tab changes
                        AnnounceTabChange(viewModel.SelectedTab);
                        break;
                        
                    case nameof(CtrlContactsViewModel.Filter):
                        // Announce filter changes if filter is not empty
                        if (!string.IsNullOrEmpty(viewModel.Filter))
                        {
                            AnnounceFilterChange(viewModel.Filter);
                        }
                        break;
                }
            }
            catch (Exception)
            {
                // Ignore accessibility errors
            }
        }
        
        // Accessibility: Announce search progress to screen readers
        private void AnnounceSearchProgress(bool isSearching)
        {
            string message = isSearching 
                ? Resource.ScreenReader_ContactsSearchInProgress
                : Resource.ScreenReader_ContactsSearchCompleted;
                
            AnnounceToScreenReader(message);
        }
        
        // Accessibility: Announce search results to screen readers
        private void AnnounceSearchResults(CtrlContactsViewModel viewModel)
        {
            if (viewModel.Data == null) return;
            
            // The count is taken now, and the message is announced later at Background priority.
            // The numbers spoken are those at the time Data changed, for example 0 gives the
            // no-results text and 5 gives the results-found text with 5.
            int resultCount = viewModel.Data.Count;
            string message = resultCount == 0
                ? Resource.ScreenReader_ContactsNoResultsFound
                : string.Format(Resource.ScreenReader_ContactsResultsFound, resultCount);
            
            // Delay announcement slightly to ensure UI is updated
            Dispatcher.BeginInvoke(() =>
            {
                AnnounceToScreenReader(message);
            }, DispatcherPriority.Background);
        }
        
        // Accessibility: Announce tab change to screen readers
        private void AnnounceTabChange(object selectedTab)
        {
            // A null tab is announced as "Unknown".
            string tabName = selectedTab?.ToString() ?? "Unknown";
            string message = string.Format(Resource.ScreenReader_ContactsTabChanged, tabName);
            AnnounceToScreenReader(message);
        }
        
        // Accessibility: Announce filter change to screen readers
        private void AnnounceFilterChange(string filter)
        {
            // Only filters of three or more characters are announced. For example, "ab" is silent
            // and "abc" is announced.
            if (filter.Length > 2) // Only announce meaningful filters to avoid excessive announcements
            {
                string message = string.Format(Resource.ScreenReader_ContactsFilterChanged, filter);
                AnnounceToScreenReader(message);
            }
        }
        
        /// <summary>
        /// Handles PreviewKeyDown event for TabControl - moves focus to active content after tab selection
        /// </summary>
        private void TabControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            try
            {
                // Check if TabControl is focused and Enter or Space is pressed
                if (e.Key == Key.Space || e.Key == Key.Return)
                {
                    // Move focus to active tab content (NOT the tab header itself)
                    MoveFocusToActiveContent();
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles SelectionChanged event for TabControl - announces tab selection to screen readers
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The announcement uses SelectedValue.ToString(). A null selection announces
                // nothing.
                if (sender is ExtendedTabControl tabControl && tabControl.SelectedValue != null)
                {
                    string selectedTabType = tabControl.SelectedValue.ToString();
                    string? announcementText = GetTabAnnouncementText(selectedTabType);
                    
                    if (!string.IsNullOrEmpty(announcementText))
                    {
                        AnnounceToScreenReader(announcementText);
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Moves focus to the currently active tab content (contacts list or contact requests)
        /// NOTE: This method is designed to move focus INTO tab content, NOT to the tab header
        /// </summary>
        private void MoveFocusToActiveContent()
        {
            try
            {
                var viewModel = DataContext as CtrlContactsViewModel;
                if (viewModel != null)
                {
                    // Move focus to active content ONLY (NOT the tab header)
                    switch (viewModel.SelectedTab.ToString())
                    {
                        case "Contact":
                            // Move focus into ContactsListbox only if it's visible
                            if (ContactsListbox != null && ContactsListbox.IsVisible)
                            {
                                ContactsListbox.Focus();
                                // With no selection, the first item is selected so the list has a
                                // current item for arrow keys and the screen reader. An empty list
                                // stays unselected.
                                if (ContactsListbox.SelectedIndex < 0 && ContactsListbox.Items.Count > 0)
                                {
                                    ContactsListbox.SelectedIndex = 0;
                                }
                                AnnounceToScreenReader(Resource.ScreenReader_ContactsListFocused);
                            }
                            break;
                            
                        case "Request":
                            // Find RequestsTabContent in tab container
                            var requestsTabContent = FindChild<FrameworkElement>(this, "RequestsTabContent");
                            if (requestsTabContent != null && requestsTabContent.IsVisible)
                            {
                                requestsTabContent.Focus();
                                AnnounceToScreenReader(Resource.ScreenReader_ContactsRequestsFocused);
                            }
                            else
                            {
                                // If RequestsTabContent not found, try to find the federation contact requests control
                                var federationCtrl = FindChild<CtrlFederationContactRequests>(this, null);
                                if (federationCtrl != null)
                                {
                                    // Try to find and focus on the UnProccessedListbox inside the requests control
                                    var listbox = FindChild<XListBox>(federationCtrl, "UnProccessedListbox");
                                    if (listbox != null && listbox.IsVisible)
                                    {
                                        // Focus on the listbox if it's visible
                                        listbox.Focus();
                                        // The rule is the same as for the contacts list: select
                                        // the first item when nothing is selected, then scroll the
                                        // selection into view.
                                        if (listbox.SelectedIndex < 0 && listbox.Items.Count > 0)
                                        {
                                            listbox.SelectedIndex = 0;
                                        }
                                        // Scroll into view if item is selected
                                        if (listbox.SelectedItem != null)
                                        {
                                            listbox.ScrollIntoView(listbox.SelectedItem);
                                        }
                                        AnnounceToScreenReader(Resource.ScreenReader_ContactsRequestsFocused);
                                    }
                                    else
                                    {
                                        // Try to focus on the requests control directly if it is focusable
                                        if (federationCtrl.Focusable && federationCtrl.IsVisible)
                                        {
                                            federationCtrl.Focus();
                                            AnnounceToScreenReader(Resource.ScreenReader_ContactsRequestsFocused);
                                        }
                                        else
                                        {
                                            // Last resort: try to find any focusable element in Request tab
                                            var focusable = FindFocusableInRequestsTab();
                                            if (focusable != null)
                                            {
                                                focusable.Focus();
                                                AnnounceToScreenReader(Resource.ScreenReader_ContactsRequestsFocused);
                                            }
                                        }
                                    }
                                }
                            }
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }
        
        /// <summary>
        /// Finds a child element by name or type in the visual tree
        /// </summary>
        private T? FindChild<T>(DependencyObject parent, string? childName) where T : DependencyObject
        {
            try
            {
                if (parent == null) return null;
                
                T? foundChild = null;
                int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                
                for (int i = 0; i < childrenCount; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                    
                    // Only children that are not of type T are searched recursively. A T with a
                    // different name is skipped without searching below it. With a null or empty
                    // childName, the first T found is returned.
                    if (!(child is T))
                    {
                        foundChild = FindChild<T>(child, childName);
                        if (foundChild != null)
                            break;
                    }
                    else if (string.IsNullOrEmpty(childName) || (child is FrameworkElement fe && fe.Name == childName))
                    {
                        foundChild = (T)child;
                        break;
                    }
                }
                
                return foundChild;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Finds any focusable element in the Requests tab
        /// </summary>
        private FrameworkElement? FindFocusableInRequestsTab()
        {
            try
            {
                // Try to find the requests control or any focusable element related to requests
                var allChildren = GetAllChildren(this);
                
                foreach (var child in allChildren)
                {
                    // This returns the first visible, focusable FrameworkElement in depth-first
                    // order whose type name contains "Federation" or "Request", or which is an
                    // XListBox. A visible XListBox elsewhere in this control can therefore match
                    // before any request element.
                    if (child is FrameworkElement fe && fe.IsVisible && fe.Focusable)
                    {
                        // Check if it's related to requests (type name contains "Federation" or "Request", or it is a list box)
                        if (fe.GetType().Name.Contains("Federation") || 
                            fe.GetType().Name.Contains("Request") ||
                            fe is XListBox)
                        {
                            return fe;
                        }
                    }
                }
                
                return null;
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// Gets all children in visual tree recursively
        /// </summary>
        private IEnumerable<DependencyObject> GetAllChildren(DependencyObject parent)
        {
            // The whole subtree is collected eagerly in depth-first pre-order. This is
            // proportional to the size of the visual tree and runs only on the last-resort path.
            try
            {
                var children = new List<DependencyObject>();
                if (parent == null) return children;
                
                int childCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    children.Add(child);
                    children.AddRange(GetAllChildren(child));
                }
                
                return children;
            }
            catch
            {
                return new List<DependencyObject>();
            }
        }

        /// <summary>
        /// Gets announcement text for tab selection
        /// </summary>
        /// <param name="tabType">The type of tab selected</param>
        /// <returns>Announcement text for screen readers</returns>
        private string GetTabAnnouncementText(string tabType)
        {
            try
            {
                switch (tabType)
                {
                    case "Contact":
                        return Resource.ScreenReader_ContactsTabSelected;
                    case "Request":
                        return Resource.ScreenReader_RequestsTabSelected;
                    default:
                        return Resource.ScreenReader_TabSelected;
                }
            }
            catch
            {
                // This literal is used only when reading the resource strings throws.
                return "Tab selected";
            }
        }

        /// <summary>
        /// Announces a message to screen readers using Windows UI Automation
        /// </summary>
        /// <param name="message">The message to announce</param>
        private void AnnounceToScreenReader(string message)
        {
            try
            {
                if (AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged))
                {
                    // The announcement works by setting this control's automation name to the
                    // message and raising LiveRegionChanged on its peer. The queued call below
                    // then restores the state-based name. Nothing is raised when no UI Automation
                    // client is listening.
                    var peer = UIElementAutomationPeer.FromElement(this);
                    if (peer != null)
                    {
                        // Use live region announcement for better screen reader support
                        AutomationProperties.SetName(this, message);
                        peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                        
                        // Reset property after announcement
                        Dispatcher.BeginInvoke(() =>
                        {
                            UpdateAccessibilityProperties();
                        }, System.Windows.Threading.DispatcherPriority.Background);
                    }
                }
            }
            catch (Exception ex)
            {
                MasterViewModel.Instance.Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Updates accessibility properties based on current state
        /// </summary>
        private void UpdateAccessibilityProperties()
        {
            try
            {
                var viewModel = DataContext as CtrlContactsViewModel;
                if (viewModel != null)
                {
                    // A null Data counts as 0 results. A non-empty filter adds the filter text to
                    // the name, for example the filter "abc" with 5 results.
                    int resultCount = viewModel.Data?.Count ?? 0;
                    string currentState = string.IsNullOrEmpty(viewModel.Filter) 
                        ? string.Format(Resource.ScreenReader_ContactsControlWithCount, resultCount)
                        : string.Format(Resource.ScreenReader_ContactsControlWithFilter, viewModel.Filter, resultCount);
                    
                    AutomationProperties.SetName(this, currentState);
                }
                else
                {
                    // Without a CtrlContactsViewModel, the name falls back to the generic contacts
                    // control text.
                    AutomationProperties.SetName(this, Resource.ScreenReader_ContactsControl);
                }
            }
            catch (Exception)
            {
                // Ignore accessibility property errors
            }
        }

        /// <summary>
        /// Creates an automation peer for this control.
        /// </summary>
        /// <returns>An automation peer for this control.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // A custom peer is needed because AnnounceToScreenReader raises LiveRegionChanged on
            // the peer for this element.
            return new CtrlContactsAutomationPeer(this);
        }
    }
}
