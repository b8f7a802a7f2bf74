/*
 * Code-behind for a call-center queue details window. Its view model is built from a group and
 * contact tuple together with the window itself. Once loaded, the window sets a fixed tab order
 * across the caption's pin and close buttons, the analytics button, the team state tile and the
 * tab control, and then places the initial focus. A preview key handler closes the window on
 * Escape, moves focus into the selected tab's content on Enter, Down or Tab, and cycles the
 * visible tab buttons on F6. Handlers attached on load are detached on close, placement is left to
 * ArrangeWindowManager, and a custom automation peer supplies screen reader text.
 */
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.Atlas.ContactList;
using CALBEREL.XPhone.View.Classes;

namespace CALBEREL.XPhone.View.Views
{
    public partial class CallCenterQueueDetails : XWindow, IArrangeWindow
    {
        public CallCenterQueueDetails(Tuple<CLSGroup, XPContact> a_tuple)
        {
            // The DataContext is assigned before InitializeComponent, so the bindings created from
            // the XAML find the view model already in place.
            DataContext = new CallCenterQueueDetailsViewModel(a_tuple, this);
            InitializeComponent();
            // The flag is copied once at construction, so the window does not follow later changes
            // to the master setting.
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            this.Loaded += OnLoaded;
            this.Closed += OnClosed;
        }

        /// <summary>
        /// These IArrangeWindow members report fixed values and their setters discard what is
        /// assigned, so the window always counts as not started from the team panel.
        /// </summary>
        public bool IsExecutedFromTeamPanel 
        {
            get { return false; }
            set {}
        }

        /// <summary>
        /// Setting ReferringWindow has no effect, so the referring window can only be changed
        /// through Owner.
        /// </summary>
        public Window ReferringWindow
        {
            get { return Owner; }
            set {}
        }

        public bool IsAutoClosingAfterDeactivation
        {
            get { return false; }
        }

        protected override void OnSourceInitialized(EventArgs a_e)
        {
            base.OnSourceInitialized(a_e);
            // Arranging runs after the base call, because OnSourceInitialized fires once the
            // window's native handle exists and placement depends on it.
            ArrangeWindowManager<CallCenterQueueDetails>.Arrange(this);
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Named elements and templates are reliably available only after Loaded, so tab order,
            // the focus redirect and the initial focus are all set up here rather than in the
            // constructor.
            CALBEREL.XPhone.Classes.AccessibilityHelper.ApplyEnhancedFocusVisualStyle(this);
            SetupKeyboardNavigation();
            
            if (TabControl != null)
            {
                TabControl.GotKeyboardFocus += TabControl_GotKeyboardFocus;
            }
            
            // Initial focus is placed after SetupKeyboardNavigation because that method applies
            // the caption template that SetInitialFocus searches for the pin button.
            SetInitialFocus();
        }

        private void OnClosed(object sender, EventArgs e)
        {
            // The window detaches its own handlers so they do not keep references to the closed
            // window.
            this.Loaded -= OnLoaded;
            this.Closed -= OnClosed;

            if (TabControl != null)
            {
                TabControl.GotKeyboardFocus -= TabControl_GotKeyboardFocus;
            }
        }

        private void SetupKeyboardNavigation()
        {
            if (WindowCaptionControl != null)
            {
                // ApplyTemplate builds the caption's visual tree immediately, so that
                // Template.FindName can locate PinButton before the caption has rendered.
                WindowCaptionControl.ApplyTemplate();

                var pinButton = WindowCaptionControl.Template.FindName("PinButton", WindowCaptionControl) as UIElement;
                if (pinButton != null)
                {
                    // The resulting order is pin 0, close 1, analytics 2, team state tile 3 and
                    // tab control 4, and Shift+Tab in Window_PreviewKeyDown jumps back to index 3.
                    KeyboardNavigation.SetIsTabStop(pinButton, true);
                    KeyboardNavigation.SetTabIndex(pinButton, 0);
                }

                // The close button is matched by its automation name, not by a template name.
                var closeButton = FindCloseButtonInWindowCaption(WindowCaptionControl);
                if (closeButton != null)
                {
                    KeyboardNavigation.SetIsTabStop(closeButton, true);
                    KeyboardNavigation.SetTabIndex(closeButton, 1);
                }
            }

            if (AnalyticsButton != null)
            {
                KeyboardNavigation.SetTabIndex(AnalyticsButton, 2);
            }

            if (MyTeamStateTile != null)
            {
                KeyboardNavigation.SetTabIndex(MyTeamStateTile, 3);
            }

            if (TabControl != null)
            {
                KeyboardNavigation.SetTabIndex(TabControl, 4);
            }
        }

        private UIElement FindCloseButtonInWindowCaption(FrameworkElement windowCaption)
        {
            // The method returns the first Button in the caption's visual tree whose
            // AutomationProperties name equals the localized close-window string, or null if there
            // is none.
            return FindVisualChild<Button>(windowCaption, button =>
            {
                var name = AutomationProperties.GetName(button);
                return name == XPhone.Properties.Resource.ScreenReader_CloseWindow;
            });
        }

        /// <summary>
        /// The search is depth-first: each child is tested before its own children are searched, so
        /// the match nearest the top of the tree in traversal order wins. A null predicate accepts
        /// the first T found, and null means no match.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent, Func<T, bool> predicate = null) where T : DependencyObject
        {
            for (int i = 0; i < System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                if (child is T typedChild)
                {
                    if (predicate == null || predicate(typedChild))
                    {
                        return typedChild;
                    }
                }
                var result = FindVisualChild<T>(child, predicate);
                if (result != null)
                {
                    return result;
                }
            }
            return null;
        }

        private void TabControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // The redirect runs only when the tab control itself receives focus, for example when
            // tabbing to index 4, and not when focus lands on an element inside it. Focus then
            // goes to the selected tab button.
            if (e.NewFocus == TabControl)
            {
                FocusSelectedTabButton();
                e.Handled = true;
            }
        }

        private void FocusSelectedTabButton()
        {
            if (TabControl == null)
            {
                return;
            }

            // If a header selector exists, its selected item's container gets focus.
            // ContainerFromItem gives null for items not yet generated, so in that case the
            // selector itself takes focus instead.
            var headerSelector = TabControl.HeaderSelector;
            if (headerSelector != null)
            {
                var selectedItem = headerSelector.SelectedItem;
                if (selectedItem != null)
                {
                    var container = headerSelector.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
                    if (container != null)
                    {
                        container.Focus();
                        return;
                    }
                }
                headerSelector.Focus();
            }
            else
            {
                // Without a header selector, the items themselves are treated as tab buttons. The
                // selected one is focused only if it is a visible Button; otherwise focus stays
                // where it is.
                var selectedIndex = TabControl.SelectedIndex;
                if (selectedIndex >= 0 && selectedIndex < TabControl.Items.Count)
                {
                    var tabButton = TabControl.Items[selectedIndex] as Button;
                    if (tabButton != null && tabButton.Visibility == Visibility.Visible)
                    {
                        tabButton.Focus();
                    }
                }
            }
        }

        private void FocusNextTabButton()
        {
            if (TabControl == null)
            {
                return;
            }

            // Only visible Button items are cycled, and they keep their order in Items.
            var visibleButtons = new System.Collections.Generic.List<Button>();
            foreach (var item in TabControl.Items)
            {
                if (item is Button button && button.Visibility == Visibility.Visible)
                {
                    visibleButtons.Add(button);
                }
            }

            if (visibleButtons.Count == 0)
            {
                return;
            }

            // SelectedIndex counts all tabs, while the list holds only visible ones, so the selected
            // button is looked up in the list; if it is not found, 0 is used before stepping.
            var selectedIndex = TabControl.SelectedIndex;
            var currentIndex = selectedIndex >= 0 && selectedIndex < TabControl.Items.Count
                ? visibleButtons.IndexOf(TabControl.Items[selectedIndex] as Button)
                : -1;
            if (currentIndex < 0 || currentIndex >= visibleButtons.Count)
            {
                currentIndex = 0;
            }

            // The index wraps around. With three visible buttons and the second-to-last selected,
            // currentIndex 2 gives next 0. When the selection is not among the visible buttons, F6
            // goes to the second visible button, or to the only one if there is one.
            var nextIndex = (currentIndex + 1) % visibleButtons.Count;
            var nextButton = visibleButtons[nextIndex];

            // The tab is switched by running the button's command rather than by focusing it. If
            // the command is null or cannot run, the selection stays the same, but focus still
            // moves to the header below.
            if (nextButton.Command != null && nextButton.Command.CanExecute(nextButton.CommandParameter))
            {
                nextButton.Command.Execute(nextButton.CommandParameter);
            }
            
            // The container that gets focus is whatever the header selector reports as selected
            // after the command ran. Without a header selector, focus does not move.
            var headerSelector = TabControl.HeaderSelector;
            if (headerSelector != null)
            {
                var selectedItem = headerSelector.SelectedItem;
                if (selectedItem != null)
                {
                    var container = headerSelector.ItemContainerGenerator.ContainerFromItem(selectedItem) as ListBoxItem;
                    if (container != null)
                    {
                        container.Focus();
                        return;
                    }
                }
                headerSelector.Focus();
            }
        }

        /// <summary>
        /// The pin button gets focus first if it is visible; otherwise the first tab item does, but
        /// only when it is a visible Button. If neither applies, focus is left unchanged.
        /// </summary>
        private void SetInitialFocus()
        {
            if (WindowCaptionControl != null)
            {
                var pinButton = WindowCaptionControl.Template.FindName("PinButton", WindowCaptionControl) as UIElement;
                if (pinButton != null && pinButton.Visibility == Visibility.Visible)
                {
                    System.Windows.Input.Keyboard.Focus(pinButton);
                    return;
                }
            }

            if (TabControl != null)
            {
                if (TabControl.Items.Count > 0)
                {
                    var firstButton = TabControl.Items[0] as Button;
                    if (firstButton != null && firstButton.Visibility == Visibility.Visible)
                    {
                        System.Windows.Input.Keyboard.Focus(firstButton);
                    }
                }
            }
        }

        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape and F6 are handled wherever focus is. Enter, Down and Tab are taken over only
            // while focus is within the tab control; otherwise they keep their default behavior.
            switch (e.Key)
            {
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;
                    
                case Key.Enter:
                case Key.Down:
                    {
                        if (IsTabControlFocused())
                        {
                            FocusSelectedTabContent();
                            e.Handled = true;
                        }
                        break;
                    }
                    
                case Key.F6:
                    // F6 is marked handled even when no visible tab button exists and nothing
                    // moves.
                    FocusNextTabButton();
                    e.Handled = true;
                    break;
                    
                case Key.Tab:
                    {
                        if (IsTabControlFocused())
                        {
                            // With Shift held, focus goes back to the team state tile. The key
                            // counts as handled even when the tile is null.
                            if (System.Windows.Input.Keyboard.Modifiers.HasFlag(ModifierKeys.Shift))
                            {
                                MyTeamStateTile?.Focus();
                                e.Handled = true;
                            }
                            else
                            {
                                FocusSelectedTabContent();
                                e.Handled = true;
                            }
                        }
                        break;
                    }
            }
        }

        private bool IsTabControlFocused()
        {
            if (TabControl == null)
            {
                return false;
            }

            // This is true when focus is on the tab control or on any element inside it.
            return TabControl.IsKeyboardFocusWithin;
        }

        private void FocusSelectedTabContent()
        {
            if (TabControl == null)
            {
                return;
            }

            // The selected item must be a FrameworkElement whose Tag is a
            // CallCenterQueueDetailsTabs value. Any other item or tag leaves focus unchanged.
            var selectedItem = TabControl.SelectedItem as FrameworkElement;
            if (selectedItem == null)
            {
                return;
            }

            var tag = selectedItem.Tag;
            if (tag == null)
            {
                return;
            }

            if (tag is CallCenterQueueDetailsTabs tabType)
            {
                switch (tabType)
                {
                    case CallCenterQueueDetailsTabs.Overview:
                        if (TabContentOverview != null && TabContentOverview.Visibility == Visibility.Visible)
                        {
                            // Focusing is deferred at Input priority so that it happens after the
                            // current key event finishes. The overview tab uses its own
                            // FocusStrategyTile rather than generic traversal.
                            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() => { TabContentOverview.FocusStrategyTile(); }));
                        }
                        break;
                        
                    case CallCenterQueueDetailsTabs.Member:
                        FocusFirstElementInContent(TabContentMember);
                        break;
                        
                    case CallCenterQueueDetailsTabs.Supervisor:
                        FocusFirstElementInContent(TabContentSupervisor);
                        break;
                        
                    case CallCenterQueueDetailsTabs.Exclusions:
                        FocusFirstElementInContent(TabContentExclusions);
                        break;
                }
            }
        }

        private void FocusFirstElementInContent(FrameworkElement targetContent)
        {
            if (targetContent != null && targetContent.Visibility == Visibility.Visible)
            {
                // The content must be visible when the key is pressed. The deferred request then
                // moves focus to its first focusable element.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Input, new Action(() =>
                {
                    targetContent.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
                }));
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Screen readers get this window's class name, name and help text from the custom
            // peer.
            return new CallCenterQueueDetailsAutomationPeer(this);
        }
    }
}
