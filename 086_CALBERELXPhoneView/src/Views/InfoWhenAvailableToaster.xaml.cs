/*
 * A toast window telling the user that a contact has become available, usable by keyboard and by
 * screen readers. On load it may take focus, then queues a two-stage dispatcher callback. That
 * callback builds a spoken text from the contact and availability text blocks, stores it as the
 * window's automation name and raises a live-region event. A preview key handler routes Escape,
 * Tab, Enter/Space and Down to closing a dropdown or the toast, revealing the close button and
 * actions panel, or opening a command's dropdown and focusing its first entry. The custom
 * automation peer supplies resource fallbacks until the announced name exists.
 */
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CALBEREL.XPhone.View.Views
{
    /// <inheritdoc cref="IToastView" />
    public partial class InfoWhenAvailableToaster : CALBEREL.XPhone.Controls.XWindow, CALBEREL.XPhone.Interfaces.IToastView
    {
        public Window Window => this;

        public Border AnimationBorder => MainBorder;

        public bool AnimateLeftPosition { get; set; }

        public System.DateTime CreationTimeStamp { get; }

        /// <summary>
        /// CreationTimeStamp is captured once here, and the three handlers subscribed below are
        /// removed again in OnClosed.
        /// </summary>
        public InfoWhenAvailableToaster()
        {
            InitializeComponent();
            
            // Initialize enhanced accessibility from MasterViewModel
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            
            CreationTimeStamp = DateTime.Now;

            // Event handler for keyboard navigation and announcements
            Loaded += OnLoaded;
            Closed += OnClosed;
            PreviewKeyDown += OnPreviewKeyDown;
        }

        /// <summary>
        /// Undoes exactly the three subscriptions made in the constructor, so a closed toast no
        /// longer reacts to load or key events.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            // Clean up event handlers
            Loaded -= OnLoaded;
            Closed -= OnClosed;
            PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (AccessibilityHelper.IsAutoFocusToastActivated())
            {
                // Focus the notification for screen reader accessibility
                Focus();
                Keyboard.Focus(this);
            }

            // Make screen readers (NVDA) announce the notification when visible
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.DataBind, new Action(() => {
                // The outer callback runs only after pending DataBind-priority work, and this
                // inner one waits further for Render priority. By then ContactNameText and
                // AvailabilityText hold their bound values and the window has been drawn when the
                // announcement is built.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => {
                    AnnounceNotification();
                }));
            }));
        }

        /// <summary>
        /// Only Escape, Enter/Space and Down can mark the key as handled; Tab is never handled, so
        /// normal focus movement still happens after the panel is revealed.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // An open dropdown takes precedence: Escape closes it and leaves the toast open,
                // and only when none is open does Escape close the toast. The key is consumed in
                // both cases, even if the close command cannot execute.
                case Key.Escape:
                    // ESC key closes both dropdown menu and notification
                    if (TryCloseDropdownMenu())
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        // Close the notification
                        ExecuteCloseCommand();
                        e.Handled = true;
                    }
                    break;

                // The close button replaces the icon only when it is Hidden; a Collapsed or
                // already visible button is left as is.
                case Key.Tab:
                    // Tab key shows the close button and actions panel. 
                    if (BtnClose != null && BtnClose.Visibility == Visibility.Hidden)
                    {
                        BtnClose.Visibility = Visibility.Visible;
                        IconMedia.Visibility = Visibility.Hidden;
                    }

                    // Ensure the actions panel is visible when Tab is pressed
                    if (ActionsPanel != null)
                    {
                        ActionsPanel.Visibility = Visibility.Visible;
                    }

                    break;

                // The key is consumed only when a dropdown open was scheduled; otherwise it passes
                // on, for example to activate the focused button.
                case Key.Enter:
                case Key.Space:
                    if (TryOpenDropdownMenu())
                    {
                        e.Handled = true;
                    }
                    break;

                // Down opens a dropdown only while keyboard focus is somewhere inside
                // ActionsPanel, so arrow keys elsewhere keep their normal behaviour.
                case Key.Down:
                    // Arrow Down key opens dropdown if focus is on actions panel (any element within MenuItem)
                    if (ActionsPanel != null && ActionsPanel.IsKeyboardFocusWithin && TryOpenDropdownMenu())
                    {
                        e.Handled = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// CanExecute(null) is checked first, so a disabled or missing close command is skipped
        /// without error.
        /// </summary>
        private void ExecuteCloseCommand()
        {
            // Find and execute the close button command
            if (BtnClose?.Command != null && BtnClose.Command.CanExecute(null))
            {
                BtnClose.Command.Execute(null);
            }
        }

        /// <summary>
        /// Checks each item's generated container in order and closes the first open one it finds,
        /// either an open submenu or a checked toggle. Focus then returns to that menu item and the
        /// method returns true. Items without a generated container are skipped, and any exception
        /// yields false.
        /// </summary>
        private bool TryCloseDropdownMenu()
        {
            try
            {
                if (ActionsPanel == null)
                    return false;

                // Look for expanded dropdown menu
                foreach (var item in ActionsPanel.Items)
                {
                    if (ActionsPanel.ItemContainerGenerator.ContainerFromItem(item) is MenuItem container)
                    {
                        // Check if dropdown is open
                        if (container.IsSubmenuOpen)
                        {
                            container.IsSubmenuOpen = false;
                            container.Focus();
                            return true;
                        }

                        // Look for ToggleButton with expanded state
                        var toggle = container.FindVisualChild<ToggleButton>();
                        if (toggle != null && toggle.IsChecked == true)
                        {
                            toggle.IsChecked = false;
                            container.Focus();
                            return true;
                        }
                    }
                }
                return false;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        private bool TryOpenDropdownMenu()
        {
            try
            {
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                if (focusedElement == null)
                    return false;

                var parentMenuItem = FindParentMenuItem(focusedElement);
                if (parentMenuItem == null)
                    return false;

                // Only top-level menu items own a dropdown toggle here; submenu entries are
                // rejected.
                if (parentMenuItem.Role != MenuItemRole.TopLevelHeader && parentMenuItem.Role != MenuItemRole.TopLevelItem)
                    return false;

                var toggleButton = parentMenuItem.FindVisualChild<ToggleButton>();
                // IsChecked != false rejects both true (already open) and null, so only a closed
                // toggle is opened.
                if (toggleButton == null || toggleButton.IsChecked != false)
                    return false;

                var xpCommand = toggleButton.DataContext as XPCommand;
                if (xpCommand == null || !xpCommand.IsDropDown)
                    return false;

                var dropDownToolbar = xpCommand.GetDropDownToolbar();
                // When the command's dropdown toolbar exists but has no entries, the command is
                // executed before the toggle is checked. A null toolbar skips this step.
                if (dropDownToolbar != null && (dropDownToolbar.Collection == null || dropDownToolbar.Collection.Count == 0))
                {
                    xpCommand.Execute(null);
                }

                // Checking the toggle is deferred to ContextIdle priority, so the method returns
                // true once the open is scheduled, before the dropdown is actually shown.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle, new Action(() =>
                {
                    toggleButton.IsChecked = true;
                    TryFocusFirstSubmenuItem(parentMenuItem);
                }));

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true as soon as the lookup is queued; the search itself runs later at Loaded
        /// priority. If the popup is not open yet, or the first MenuItem found is disabled or
        /// invisible, focus stays where it was.
        /// </summary>
        private bool TryFocusFirstSubmenuItem(MenuItem parentMenuItem)
        {
            try
            {
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Loaded, new Action(() =>
                {
                    var popup = parentMenuItem.FindVisualChild<Popup>();
                    if (popup != null && popup.IsOpen && popup.Child != null)
                    {
                        var firstSubMenuItem = popup.Child.FindVisualChild<MenuItem>();
                        if (firstSubMenuItem != null && firstSubMenuItem.IsEnabled && firstSubMenuItem.IsVisible)
                        {
                            firstSubMenuItem.Focus();
                            Keyboard.Focus(firstSubMenuItem);
                        }
                    }
                }));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Walks up the visual tree until it reaches a MenuItem or the root, where it returns null.
        /// VisualTreeHelper.GetParent throws for elements that are not visuals; TryOpenDropdownMenu
        /// catches that and reports false.
        /// </summary>
        private MenuItem FindParentMenuItem(DependencyObject obj)
        {
            while (obj != null && !(obj is MenuItem))
            {
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj as MenuItem;
        }


        /// <summary>
        /// Announces the notification to screen readers
        /// </summary>
        private void AnnounceNotification()
        {
            try
            {
                // A missing contact text block yields an empty name, while a missing availability
                // block falls back to a generic resource text. The name is passed as the first
                // format argument and the status as the second.
                string contactName = ContactNameText?.Text ?? "";
                string statusInfo = AvailabilityText?.Text ?? Resource.ScreenReader_InfoWhenAvailableToasterNotification;
                
                // Create comprehensive announcement
                string announcement = string.Format(Resource.ScreenReader_InfoWhenAvailableToasterFullAnnouncement, contactName, statusInfo);
                
                // Set accessible name for the window
                System.Windows.Automation.AutomationProperties.SetName(this, announcement);
                
                // Set live region for dynamic announcements
                System.Windows.Automation.AutomationProperties.SetHelpText(this, Resource.ScreenReader_InfoWhenAvailableToasterHelpText);
                
                // Trigger announcement
                var automationPeer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(this) ?? System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(this);
                // FromElement returns an existing peer, otherwise CreatePeerForElement builds one
                // through OnCreateAutomationPeer, i.e. the custom peer. The event is raised only
                // while some UI Automation client listens for live-region changes.
                if (automationPeer != null && System.Windows.Automation.Peers.AutomationPeer.ListenerExists(System.Windows.Automation.Peers.AutomationEvents.LiveRegionChanged))
                {
                    automationPeer.RaiseAutomationEvent(System.Windows.Automation.Peers.AutomationEvents.LiveRegionChanged);
                }
            }
            catch (System.Exception)
            {
                // Ignore announcement errors
            }
        }

        /// <summary>
        /// Supplies the custom peer so screen readers get the toast's own class name, name fallback
        /// and help text.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new InfoWhenAvailableToasterAutomationPeer(this);
        }
    }

    /// <summary>
    /// AutomationPeer for InfoWhenAvailableToaster to provide better screen reader support
    /// </summary>
    public class InfoWhenAvailableToasterAutomationPeer : WindowAutomationPeer
    {
        public InfoWhenAvailableToasterAutomationPeer(InfoWhenAvailableToaster owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "InfoWhenAvailableToaster";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        /// <summary>
        /// Reads the name that AnnounceNotification stored on the window; before that runs, the
        /// name is empty and a resource text is returned instead.
        /// </summary>
        protected override string GetNameCore()
        {
            string name = System.Windows.Automation.AutomationProperties.GetName(Owner as InfoWhenAvailableToaster);
            return string.IsNullOrEmpty(name) ? Resource.ScreenReader_InfoWhenAvailableToasterAvailabilityNotification : name;
        }

        protected override string GetHelpTextCore()
        {
            return Resource.ScreenReader_InfoWhenAvailableToasterHelpText;
        }

        protected override string GetItemTypeCore()
        {
            return "Notification";
        }
    }
}
