using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Threading;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for ReminderToast.xaml
    /// </summary>
    public partial class ReminderToast : XWindow, IToastView
    {
        #region Constructors

        /// <summary>
        /// Pop-up reminder with keyboard shortcuts and screen-reader announcements.
        /// </summary>
        public ReminderToast()
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            CreationTimeStamp = DateTime.Now;

            // Register event handlers that we need for accessibility
            Loaded += OnLoaded;
            Closed += OnClosed;
            PreviewKeyDown += OnPreviewKeyDown;
        }

        /// <summary>
        /// Cleans up event handlers when window is closed
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            // Clean up event handlers to prevent memory leaks
            Loaded -= OnLoaded;
            // The window unsubscribes itself from Closed inside that handler, which is allowed
            // because the event is already being raised.
            Closed -= OnClosed;
            PreviewKeyDown -= OnPreviewKeyDown;
        }

        #endregion

        #region Public Properties

        public System.Windows.Window Window => this;
        public System.Windows.Controls.Border AnimationBorder => MainBorder;
        public bool AnimateLeftPosition { get; set; }
        public DateTime CreationTimeStamp { get; }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Handles the window loaded event to set initial focus and announce the reminder
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Set focus to the window immediately for accessibility
            if (AccessibilityHelper.IsAutoFocusToastActivated())
            {
                // Focus is only taken when auto-focus for toasts is turned on, so a reminder does
                // not steal typing focus by default.
                Focus();
                Keyboard.Focus(this);
            }

            // Double delayed announcement to ensure screen readers pick up the focus change
            Dispatcher.BeginInvoke(DispatcherPriority.DataBind, new Action(() =>
            {
                // Two nested dispatches put the announcement after binding and then after
                // rendering, so the view model values and focus change are in place first.
                Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
                {
                    // Announce the reminder content to screen readers
                    AnnounceReminderToScreenReader();
                }));
            }));
        }

        /// <summary>
        /// Handles keyboard navigation for accessibility
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Handle keyboard shortcuts
            if (e.Key == Key.Escape)
            {
                // Escape to close
                if (DataContext is ReminderToastViewModel viewModel)
                {
                    // Escape and Alt+C share the same close path; the key is marked handled even
                    // without a view model or when closing is not allowed.
                    if (viewModel.CloseCommand?.CanExecute(null) == true)
                    {
                        viewModel.CloseCommand.Execute(null);
                    }
                }
                e.Handled = true;
            }
            else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.C && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Alt+C to close with keyboard shortcut
                if (DataContext is ReminderToastViewModel viewModel)
                {
                    if (viewModel.CloseCommand?.CanExecute(null) == true)
                    {
                        viewModel.CloseCommand.Execute(null);
                    }
                }
                e.Handled = true;
            }
            else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.E && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Alt+E to edit reminder
                if (DataContext is ReminderToastViewModel viewModel)
                {
                    // Alt+E runs the edit command only when it can execute; the key is still
                    // consumed.
                    if (viewModel.EditCommand?.CanExecute(null) == true)
                    {
                        viewModel.EditCommand.Execute(null);
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                // F1 for help/announce accessibility help
                AnnounceAccessibilityHelp();
                // F1 only sets help text on the window; it is spoken only when a screen reader
                // reads the help property.
                e.Handled = true;
            }
        }

        #endregion

        #region Accessibility Methods

        /// <summary>
        /// Announces the reminder content to screen readers
        /// </summary>
        private void AnnounceReminderToScreenReader()
        {
            // Nothing is announced until a reminder entry exists; missing contact, subject or due
            // date become empty strings.
            if (DataContext is ReminderToastViewModel viewModel && viewModel.ReminderEntry != null)
            {
                var contactName = viewModel.ReminderEntry.Contact?.DisplayName ?? string.Empty;
                var subject = viewModel.ReminderEntry.Subject ?? string.Empty;
                // The due date uses the current culture's default format.
                var dueDate = viewModel.ReminderEntry.DueDate?.ToString() ?? string.Empty;

                // Create announcement text for screen readers
                var announcementText = string.Format(Properties.Resource.ScreenReader_ReminderToastAnnouncement, subject, dueDate);

                if (!string.IsNullOrEmpty(contactName))
                {
                    // With a contact name, the contact variant replaces the plain announcement
                    // entirely.
                    announcementText = string.Format(Properties.Resource.ScreenReader_ReminderToastAnnouncementWithContact, subject, dueDate, contactName);
                }

                // Set the accessible name on the window to trigger announcement
                AutomationProperties.SetName(this, announcementText);

                // Set the accessible names of the subject and due date
                AutomationProperties.SetName(SubjectTextBlock, string.Format(Properties.Resource.ScreenReader_ReminderSubject, subject));
                // The text blocks get labeled names so each field is spoken with its meaning.
                AutomationProperties.SetName(DueDateTextBlock, string.Format(Properties.Resource.ScreenReader_ReminderDueDate, dueDate));
                
                // Raise automation event to ensure screen reader announces the window opening
                var automationPeer = UIElementAutomationPeer.FromElement(this);
                if (automationPeer != null)
                {
                    // LiveRegionChanged makes screen readers read the new name without the window
                    // needing focus.
                    automationPeer.RaiseAutomationEvent(AutomationEvents.LiveRegionChanged);
                }
            }
        }


        /// <summary>
        /// Announces accessibility help information when F1 is pressed
        /// </summary>
        private void AnnounceAccessibilityHelp()
        {
            var helpText = Properties.Resource.ScreenReader_ReminderToastHelpText;
            AutomationProperties.SetHelpText(this, helpText);
        }

       
        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ReminderToasterAutomationPeer(this);
        }
    }

    /// <summary>
    /// Custom automation peer for XPhone reminder toast window that provides semantic information
    /// for screen readers, making it identify as a notification/dialog window rather than a button.
    /// </summary>
    public class ReminderToasterAutomationPeer : WindowAutomationPeer
    {
        public ReminderToasterAutomationPeer(ReminderToast owner) : base(owner)
        {
        }


        /// <summary>
        /// Provides the class name for the reminder toast automation peer
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "ReminderToast";
        }

        /// <summary>
        /// Overrides the base implementation to specify Window control type for reminder notifications
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        /// <summary>
        /// Provides the accessible name for the reminder toast
        /// </summary>
        protected override string GetNameCore()
        {
            // Falls back to a generic notification name until an announcement has been set.
            var name = AutomationProperties.GetName(Owner as ReminderToast);
            if (string.IsNullOrEmpty(name))
            {
                return Properties.Resource.ScreenReader_ReminderToastNotification;
            }
            return name;
        }

        /// <summary>
        /// Provides help text for the reminder toast
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return Properties.Resource.ScreenReader_ReminderToastHelpText;
        }

        /// <summary>
        /// Provides additional item type property to indicate this is a notification
        /// </summary>
        protected override string GetItemTypeCore()
        {
            // Marks the item type so assistive tools can treat the window as a notification.
            return "Notification";
        }
    }
}
