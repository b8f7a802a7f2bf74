/*
 * Shows a topmost WPF toast window for a conversation and gives screen readers and keyboard users
 * a way to act on it. The constructor hands the window and the toast to the view model that comes
 * from the XAML. The Loaded handler then defers the spoken announcement, auto-activation and focus
 * setup until input priority. PreviewKeyDown changes how Escape, F4 and Shift+Tab behave inside
 * the toolbar. AnnounceNotification writes the window's automation name, which the custom
 * automation peer reads back. OnClosed unhooks the window's own handlers and cleans up the view
 * model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Converter;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaktionslogik für ConversationToaster.xaml
    /// </summary>
    public sealed partial class ConversationToaster : XWindow, IToastView
    {
        /// <summary>
        /// Topmost is set before InitializeComponent. The view model is initialized only when the
        /// DataContext built by the XAML is a ConversationToasterViewModel; any other DataContext
        /// is left untouched. CreationTimeStamp is assigned once here and never changes.
        /// </summary>
        public ConversationToaster(XPCToast a_toaster)
        {
            this.Topmost = true;
            InitializeComponent();

            this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            this.CreationTimeStamp = DateTime.Now;
            if (this.DataContext is ConversationToasterViewModel currentViewModel)
            {
                currentViewModel.InitializeViewModel(this, a_toaster);
            }

            this.Loaded += ConversationToaster_Loaded;
            this.PreviewKeyDown += ConversationToaster_PreviewKeyDown;
        }

        private void ConversationToaster_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Escape works in two stages: the first press closes an open toolbar submenu and
            // returns focus to its item. Only a press with no submenu open runs the close command.
            if (e.Key == Key.Escape)
            {
                // Close open toolbar submenu first; only close the toast if no submenu was open.
                if (Toolbar != null)
                {
                    var openMenuItem = Toolbar.FindVisualChilds<MenuItem>()?.FirstOrDefault(m => m.IsSubmenuOpen);
                    if (openMenuItem != null)
                    {
                        openMenuItem.IsSubmenuOpen = false;
                        openMenuItem.Focus();
                        e.Handled = true;
                        return;
                    }
                }

                if (this.DataContext is ConversationToasterViewModel vm)
                {
                    // The close command closes the toast and the window it is handed, as the close button does.
                    if (vm.CloseToasterCommand?.CanExecute(this) == true)
                    {
                        vm.CloseToasterCommand.Execute(this);
                    }
                }

                // Escape is marked handled even when the view model or its close command is
                // missing or cannot execute, so the key never travels past this window.
                e.Handled = true;
            }
            else if (e.Key == Key.F4 && Toolbar != null && Toolbar.IsKeyboardFocusWithin)
            {
                // Find the MenuItem whose branch has keyboard focus and open its submenu.
                var focusedElement = Keyboard.FocusedElement as DependencyObject;
                // Starts at the focused element itself and walks up, so F4 works both on a
                // top-level menu item and on anything nested inside one.
                var menuItem = FindAncestorMenuItem(focusedElement);
                if (menuItem != null && menuItem.HasItems && !menuItem.IsSubmenuOpen)
                {
                    menuItem.IsSubmenuOpen = true;
                    // Focusing the first child is deferred to input priority, so the submenu that
                    // was just opened can generate its item containers first. If no container
                    // exists yet, the null-conditional simply skips the focus.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
                    {
                        if (menuItem.ItemContainerGenerator.Items.Count > 0)
                            (menuItem.ItemContainerGenerator.ContainerFromIndex(0) as MenuItem)?.Focus();
                    }));
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift
                     && Toolbar != null && Toolbar.IsKeyboardFocusWithin
                     && AcceptChatButton != null && AcceptChatButton.IsVisible)
            {
                // The first visible and enabled button, in visual-tree order, is where Shift+Tab
                // would normally leave the toolbar. Here it is redirected to the accept-chat
                // button, but only while that button is visible.
                var firstButton = Toolbar.FindVisualChilds<ButtonBase>()?.FirstOrDefault(b => b.IsVisible && b.IsEnabled);
                if (firstButton != null && (firstButton.IsKeyboardFocused || firstButton.IsKeyboardFocusWithin))
                {
                    AcceptChatButton.Focus();
                    Keyboard.Focus(AcceptChatButton);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns the element itself if it is a MenuItem, otherwise its nearest MenuItem ancestor
        /// in the visual tree. Returns null when none is found or the start element is null.
        /// </summary>
        private static MenuItem FindAncestorMenuItem(DependencyObject element)
        {
            while (element != null)
            {
                if (element is MenuItem mi) return mi;
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        private void ConversationToaster_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after loading, at input priority, so the window content and view model are in
            // place before the announcement is composed and before the window takes activation.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Input, new Action(() =>
            {
                AnnounceNotification();

                if (AccessibilityHelper.IsAutoFocusToastActivated())
                {
                    // Activates the toaster when it appears for immediately accessibility with keyboard
                    this.Activate();
                }

                if (this.DataContext is ConversationToasterViewModel toasterViewModel
                    && !toasterViewModel.IsChat)
                {
                    // For non-chat toasts, Continue lets Tab move out of the toolbar past its last
                    // item instead of staying inside it.
                    KeyboardNavigation.SetTabNavigation(Toolbar, KeyboardNavigationMode.Continue);
                }

                if (this.IsEnhancedAccessibility)
                {
                    AccessibilityHelper.ApplyEnhancedFocusVisualStyleToChildren(this);
                }
            }));
        }

        public DateTime CreationTimeStamp { get; }

        public Window Window => this;

        public Border AnimationBorder => this.MainBorder;

        public bool AnimateLeftPosition { get; set; }

        /// <summary>
        /// Reports true only while the message text box exists, is visible and focused, and the
        /// view model has not yet executed. In every other case, including a different DataContext,
        /// it reports false.
        /// </summary>
        public bool HasUserToasterInputFocus()
        {
            if (this.MessageTextBox != null)
            {
                if (this.MessageTextBox.IsVisible && this.MessageTextBox.IsFocused
                    && this.DataContext is ConversationToasterViewModel viewModel)
                {
                    return !viewModel.Executed;
                }
            }

            return false;
        }

        /// <summary>
        /// These explicit interface members forward straight to the base window, so code that holds
        /// an IToastView sees the same state as the window.
        /// </summary>
        object IToastView.DataContext { get => base.DataContext; set => base.DataContext = value; }
        bool IToastView.AllowsTransparency { get => base.AllowsTransparency; set => base.AllowsTransparency = value; }
        bool IToastView.IsToastAnimationRunning { get => base.IsToastAnimationRunning; set => base.IsToastAnimationRunning = value; }

        void IToastView.Close() => base.Close();

        protected override void OnClosed(EventArgs a_e)
        {
            // The window's own handlers are removed before the view model is cleaned up and before
            // the base close logic runs.
            this.Loaded -= ConversationToaster_Loaded;
            this.PreviewKeyDown -= ConversationToaster_PreviewKeyDown;
            this.CleanUpViewModel();

            base.OnClosed(a_e);
        }

        private void TextBox_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            try
            {
                if (a_sender is XTextBox textBox && textBox.IsEnabled)
                {
                    // The context menu is rebuilt from the main command manager each time it
                    // opens. A visibility handler is attached per opening and removes itself on
                    // hide, so subscriptions do not pile up. Any failure is logged and swallowed,
                    // and the opening continues.
                    textBox.CreateCommandsContextMenu(MasterViewModel.Instance.Model.Main.CommandManager);
                    if (textBox.ContextMenu != null)
                    {
                        textBox.ContextMenu.IsVisibleChanged += ContextMenu_IsVisibleChanged;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        private void ContextMenu_IsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            bool isVisible = (bool)a_args.NewValue;
            var menu = a_sender as ContextMenu;
            var popup = menu?.Parent as System.Windows.Controls.Primitives.Popup;

            if (popup != null)
            {
                // Turns off the popup animation on every visibility change, in both directions.
                popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
            }

            if (!isVisible && menu != null)
            {
                // Unsubscribing on hide pairs with the subscription made at each opening in
                // TextBox_ContextMenuOpening.
                menu.IsVisibleChanged -= ContextMenu_IsVisibleChanged;
            }
        }

        private void AnnounceNotification()
        {
            try
            {
                if (this.DataContext is ConversationToasterViewModel viewModel)
                {
                    string callerName = viewModel.WindowTitle?.ToString() ?? string.Empty;
                    string announcement = string.Empty;

                    // The branches are checked in order and the first match wins. A chat whose
                    // LastChatMessage is empty falls through to the desktop-sharing, conference
                    // and name-only checks.
                    if (viewModel.IsChat && !string.IsNullOrEmpty(viewModel.LastChatMessage))
                    {
                        announcement = callerName + " " + Properties.Resource.ScreenReader_ConversationToasterLastChatMessage + ": " + viewModel.LastChatMessage;
                    }
                    else if (viewModel.IsDesktopSharing)
                    {
                        announcement = callerName + " " + Properties.Resource.ScreenReader_ConversationToasterScreensharingInvitation;
                    }
                    else if (viewModel.IsConference)
                    {
                        var converter = new XPCToastToIsSelfModeratorBooleanConverter();
                        // Any converter result that is not a boolean counts as not being the
                        // moderator.
                        bool isModerator = converter.Convert(viewModel.Toaster, null, null, null) is bool b && b;
                        announcement = isModerator
                            ? callerName + " " + Properties.Resource.ConversationToaster_ConferenceRoomIsActive
                            : callerName + " " + Properties.Resource.Principal_ConversationConferenceInvitation;
                    }
                    else
                    {
                        announcement = callerName;
                    }

                    // If Dashboard is not visible, disable it so the screen reader announcement is read correctly
                    if (!this.Dashboard.IsVisible)
                    {
                        // Once disabled here, the dashboard is not re-enabled anywhere in this
                        // class.
                        this.Dashboard.IsEnabled = false;
                    }

                    // The name set here is what ConversationToasterAutomationPeer.GetNameCore
                    // returns. An empty announcement makes the peer fall back to the generic
                    // notification text.
                    AutomationProperties.SetName(this, announcement);
                    AutomationProperties.SetHelpText(this, Properties.Resource.ScreenReader_ConversationToasterHelpText);
                }
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ConversationToasterAutomationPeer(this);
        }
    }

    // Custom WindowAutomationPeer for ConversationToaster
    public class ConversationToasterAutomationPeer : WindowAutomationPeer
    {
        /// <summary>
        /// Exposes the toast to UI Automation as a Window. It has a fixed class name, the item type
        /// "Notification", the fixed help resource as help text, and a name taken from the window's
        /// AutomationProperties.Name.
        /// </summary>
        public ConversationToasterAutomationPeer(ConversationToaster owner) : base(owner) { }

        protected override string GetClassNameCore()
        {
            // Always return "ConversationToaster" as class name for automation tools
            return "ConversationToaster";
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        protected override string GetNameCore()
        {
            // The fixed class name is returned only when the owner is not a ConversationToaster.
            if (!(Owner is ConversationToaster toaster))
            {
                return "ConversationToaster";
            }

            string name = AutomationProperties.GetName(toaster);

            // An empty name occurs before AnnounceNotification has run, or when it produced no
            // text. In that case the generic notification resource is returned.
            if (string.IsNullOrEmpty(name))
            {
                return Properties.Resource.ScreenReader_ConversationToasterNotification;
            }
            else
            {
                return name;
            }
        }

        protected override string GetHelpTextCore()
        {
            return Properties.Resource.ScreenReader_ConversationToasterHelpText;
        }

        protected override string GetItemTypeCore()
        {
            return "Notification";
        }
    }
}
