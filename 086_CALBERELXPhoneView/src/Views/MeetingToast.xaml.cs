#region Using Directives

using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

#endregion

namespace CALBEREL.XPhone.View.Views;

/// <summary>
///     Interaktionslogik für MeetingToast.xaml
/// </summary>
public sealed partial class MeetingToast : IToastView {
    /// <summary>
    /// Builds the toast window. The view model is initialized only when the XAML has already set a
    /// MeetingToastViewModel as DataContext, so InitializeComponent must run first.
    /// </summary>
    public MeetingToast(XPCToast a_toaster) {
        InitializeComponent();

        IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

        // Captured once at construction; the property has no setter, so the value never changes
        // for this window.
        CreationTimeStamp = DateTime.Now;
        if (DataContext is MeetingToastViewModel l_toastViewModel) l_toastViewModel.InitializeViewModel(this, a_toaster);

        // Both handlers are detached again in OnClosed, so every subscription added here needs a
        // matching removal there.
        Loaded += OnLoaded;
        PreviewKeyDown += OnPreviewKeyDown;
    }

    public DateTime CreationTimeStamp { get; }

    public Window Window => this;

    public Border AnimationBorder => MainBorder;

    public bool AnimateLeftPosition { get; set; }


    /// <summary>
    /// Unsubscribes before base.OnClosed so no key or load handler can run against a closed window
    /// whose view model has been cleaned up.
    /// </summary>
    protected override void OnClosed(EventArgs a_e) {
        Loaded -= OnLoaded;
        PreviewKeyDown -= OnPreviewKeyDown;

        this.CleanUpViewModel();

        base.OnClosed(a_e);
    }

    private void OnLoaded(object sender, RoutedEventArgs e) {
        // Focus is taken only when the auto-focus setting is on; otherwise the toast opens without
        // stealing keyboard focus from the active window.
        if (AccessibilityHelper.IsAutoFocusToastActivated()) {
            Focus();
            Keyboard.Focus(this);
        }

        // Use Dispatcher delay to ensure UI is fully rendered before announcement
        Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
        {
            // The nested BeginInvoke queues the announcement behind data binding and then
            // rendering, so the bound title, subject and organizer texts are filled before they
            // are read.
            Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                AnnounceNotification();
            }));
        }));
    }

    /// <summary>
    ///     Handles keyboard navigation within the MeetingToast.
    /// </summary>
    private void OnPreviewKeyDown(object sender, KeyEventArgs e) {
        // Escape closes an open dropdown first and closes the toast only when no dropdown was
        // open, so one press never does both.
        switch (e.Key) {
            case Key.Escape:
                // Try to close dropdown first, otherwise close toast
                if (TryCloseDropdownMenu()) {
                    e.Handled = true;
                    return;
                }

                // Execute close command
                ExecuteCloseCommand();
                e.Handled = true;
                break;

            case Key.Tab:
                // If close button is hidden, show it when Tab is pressed
                if (BtnClose != null && BtnClose.Visibility == Visibility.Hidden) {
                    BtnClose.Visibility = Visibility.Visible;
                    IconMedia.Visibility = Visibility.Collapsed;
                }

                break;

            case Key.Enter:
            case Key.Space:
                // Try to open dropdown menu on Enter/Space
                if (TryOpenDropdownMenu()) e.Handled = true;

                break;

            // Down opens a dropdown only while focus is inside the toolbar, so arrow keys
            // elsewhere keep their default behaviour.
            case Key.Down:
                // Try to open dropdown and highlight first item
                if (Toolbar != null && Toolbar.IsKeyboardFocusWithin)
                    if (TryOpenDropdownMenu())
                        e.Handled = true;

                break;
        }
    }

    /// <summary>
    /// Executes the close command on the ViewModel.
    /// </summary>
    private void ExecuteCloseCommand() {
        // Does nothing when the button has no command or CanExecute is false.
        if (BtnClose?.Command != null && BtnClose.Command.CanExecute(null)) BtnClose.Command.Execute(null);
    }

    /// <summary>
    /// Attempts to close any open dropdown menu.
    /// </summary>
    private bool TryCloseDropdownMenu() {
        // Returns true as soon as the first open menu is closed, so one Escape closes at most one
        // dropdown. Any exception is reported as "nothing closed".
        try {
            if (Toolbar == null) return false;

            foreach (var item in Toolbar.Items) {
                // Containers may not be generated yet, so items without a container are skipped.
                var container = Toolbar.ItemContainerGenerator.ContainerFromItem(item) as MenuItem;
                if (container == null) continue;

                // Check if submenu is open
                if (container.IsSubmenuOpen) {
                    container.IsSubmenuOpen = false;
                    container.Focus();
                    return true;
                }

                // Check if ToggleButton is checked (for XCommand dropdowns)
                var toggleButton = container.FindVisualChild<ToggleButton>();
                if (toggleButton?.IsChecked == true) {
                    toggleButton.IsChecked = false;
                    container.Focus();
                    return true;
                }
            }

            return false;
        } catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// Attempts to open the first dropdown menu and focus its first item.
    /// </summary>
    private bool TryOpenDropdownMenu() {
        // Works from the keyboard-focused element rather than the sender, so Enter or Space opens
        // a dropdown only when focus is on a top-level menu item or inside one.
        try {
            var focusedElement = Keyboard.FocusedElement as DependencyObject;
            if (focusedElement == null) return false;

            // Find the parent MenuItem
            var menuItem = FindParentMenuItem(focusedElement);
            if (menuItem == null) return false;

            // Check if it's a TopLevelHeader (dropdown button)
            if (menuItem.Role != MenuItemRole.TopLevelHeader && menuItem.Role != MenuItemRole.TopLevelItem)
                return false;

            // Find ToggleButton for XCommand dropdowns
            var toggleButton = menuItem.FindVisualChild<ToggleButton>();
            // Runs only when the toggle is unchecked; an already open dropdown is left alone, and
            // the key is not marked handled.
            if (toggleButton != null && toggleButton.IsChecked == false) {
                var command = toggleButton.DataContext as XPCommand;
                if (command != null && command.IsDropDown) {
                    var toolbar = command.GetDropDownToolbar();
                    
                    if (toolbar != null) {
                        // If collection is empty, execute the command to populate it
                        if (toolbar.Collection == null || toolbar.Collection.Count == 0) {
                            // An empty or null collection is filled by executing the command
                            // before the dropdown opens, so the popup has items to focus.
                            command.Execute(null);
                        }
                    }
                    
                    // Open the dropdown
                    Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        toggleButton.IsChecked = true;
                        
                        // After opening, try to focus the first menu item
                        TryFocusFirstSubmenuItem(menuItem);
                    }));

                    // Returns true once the open has been queued, before the dropdown has actually
                    // opened.
                    return true;
                }
            }

            return false;
        } catch (Exception) {
            return false;
        }
    }

    /// <summary>
    /// Attempts to focus the first item in an open submenu.
    /// </summary>
    private bool TryFocusFirstSubmenuItem(MenuItem parentMenuItem) {
        // The returned true only means the focus attempt was queued. It still fails quietly when
        // the popup is closed or the first item is disabled or invisible.
        try {
            // Use delayed invoke to allow menu to open first
            Dispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(() =>
            {
                // Find the popup for the submenu
                var popup = parentMenuItem.FindVisualChild<Popup>();
                if (popup != null && popup.IsOpen && popup.Child != null) {
                    // Find the first MenuItem in the popup content
                    var firstMenuItem = popup.Child.FindVisualChild<MenuItem>();
                    if (firstMenuItem != null && firstMenuItem.IsEnabled && firstMenuItem.IsVisible) {
                        firstMenuItem.Focus();
                        Keyboard.Focus(firstMenuItem);
                    }
                }
            }));

            return true;
        } catch {
            return false;
        }
    }

    /// <summary>
    /// Finds the parent MenuItem of the given dependency object.
    /// </summary>
    private MenuItem FindParentMenuItem(DependencyObject obj) {
        while (obj != null && !(obj is MenuItem)) obj = VisualTreeHelper.GetParent(obj);
        // Walks the visual tree upward and returns null when no MenuItem ancestor exists.
        return obj as MenuItem;
    }

    /// <summary>
    /// Announces the meeting notification to screen readers when toast opens.
    /// </summary>
    private void AnnounceNotification() {
        try {
            // A missing title control falls back to the generic meeting text, and missing subject
            // or organizer controls become empty strings.
            var meetingTitle = MeetingTitleText?.Text ?? Resource.Principal_XPhoneMeeting;
            var subject = SubjectText?.Text ?? "";
            var organizer = OrganizerText?.Text ?? "";

            string announcement;
            // An empty subject selects the shorter format without a subject placeholder.
            if (!string.IsNullOrEmpty(subject)) {
                announcement = string.Format(Resource.ScreenReader_MeetingToastFullAnnouncement, 
                    meetingTitle, subject, organizer);
            } else {
                announcement = string.Format(Resource.ScreenReader_MeetingToastAnnouncementNoSubject, 
                    meetingTitle, organizer);
            }

            // Setting the Name here is what MeetingToastAutomationPeer.GetNameCore reports.
            AutomationProperties.SetName(this, announcement);
            AutomationProperties.SetHelpText(this, Resource.ScreenReader_MeetingToastHelpText);

            // Refresh peer and raise LiveRegionChanged event for screen readers
            var peer = UIElementAutomationPeer.FromElement(this) ?? UIElementAutomationPeer.CreatePeerForElement(this);
            if (peer != null && AutomationPeer.ListenerExists(AutomationEvents.LiveRegionChanged)) {
                peer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
            }
        } catch (Exception) {
            // Accessibility announcement is not critical - fail silently
        }
    }

    #region Accessibility

    protected override AutomationPeer OnCreateAutomationPeer() =>
        new MeetingToastAutomationPeer(this);

    #endregion

    #region IToastView Interface

    object IToastView.DataContext {
        get => DataContext;

        set => DataContext = value;
    }

    bool IToastView.AllowsTransparency {
        get => AllowsTransparency;

        set => AllowsTransparency = value;
    }

    bool IToastView.IsToastAnimationRunning {
        get => IsToastAnimationRunning;

        set => IsToastAnimationRunning = value;
    }

    void IToastView.Close() {
        Close();
    }

    #endregion

}
