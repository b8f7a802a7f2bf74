/*
 * A toast window for journal notifications that screen readers announce and the keyboard can
 * dismiss. On load it may take focus, then queues a two-stage dispatcher callback. That callback
 * composes an announcement from the notification type and partner name, stores it as the window's
 * automation name and raises a live-region event. Keys are limited to Tab, which reveals the close
 * button, and Escape, which runs the close button's command. A custom automation peer returns
 * resource fallbacks until the announced name is set.
 */
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Views
{
    /// <inheritdoc cref="IToastView" />
    public partial class JournalToaster : CALBEREL.XPhone.Controls.XWindow, CALBEREL.XPhone.Interfaces.IToastView
    {
        public Window Window => this;

        public Border AnimationBorder => MainBorder;

        public bool AnimateLeftPosition { get; set; }

        public DateTime CreationTimeStamp { get; }

        /// <summary>
        /// The creation time is fixed here, and the handlers subscribed below are removed again in
        /// OnClosed.
        /// </summary>
        public JournalToaster()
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
                // The callback chain waits for DataBind and then Render priority, so
                // PartnerNameText and NotificationTypeText hold their bound values and the window
                // is drawn before the announcement text is built.
                Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() => {
                    AnnounceNotification();
                }));
            }));
        }

        /// <summary>
        /// Tab is never marked handled, so focus still moves after the close button is revealed.
        /// Escape is always consumed, even when the close command cannot execute and the toast
        /// stays open.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Tab:
                    // Tab key shows the close button. 
                    if (BtnClose != null && BtnClose.Visibility == Visibility.Hidden)
                    {
                        BtnClose.Visibility = Visibility.Visible;
                        IconMedia.Visibility = Visibility.Hidden;
                    }

                    break;

                case Key.Escape:
                    // Close the notification
                    ExecuteCloseCommand();
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Runs the close button's command only when it exists and CanExecute(null) allows it;
        /// otherwise nothing happens.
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
        /// Announces the notification to screen readers
        /// </summary>
        private void AnnounceNotification()
        {
            try
            {
                // A missing partner text block gives an empty name, while a missing type block
                // falls back to a generic resource text. The type is the first format argument and
                // the partner the second, the reverse of the availability toast.
                string partnerName = PartnerNameText?.Text ?? "";
                string notificationType = NotificationTypeText?.Text ?? Resource.ScreenReader_JournalToasterNotification;

                // Create comprehensive announcement
                string announcement = string.Format(Resource.ScreenReader_JournalToasterFullAnnouncement, notificationType, partnerName);

                // Set accessible name for the window
                System.Windows.Automation.AutomationProperties.SetName(this, announcement);

                // Set live region for dynamic announcements
                System.Windows.Automation.AutomationProperties.SetHelpText(this, Resource.ScreenReader_JournalToasterHelpText);

                // Trigger announcement
                var automationPeer = System.Windows.Automation.Peers.UIElementAutomationPeer.FromElement(this) ?? System.Windows.Automation.Peers.UIElementAutomationPeer.CreatePeerForElement(this);
                // The peer comes from OnCreateAutomationPeer when none exists yet. The event fires
                // only while some UI Automation client listens for live-region changes.
                if (automationPeer != null && System.Windows.Automation.Peers.AutomationPeer.ListenerExists(System.Windows.Automation.Peers.AutomationEvents.LiveRegionChanged))
                {
                    automationPeer.RaiseAutomationEvent(System.Windows.Automation.Peers.AutomationEvents.LiveRegionChanged);
                }
            }
            catch (Exception)
            {
                // Ignore announcement errors
            }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new JournalToasterAutomationPeer(this);
        }
    }

    /// <summary>
    /// AutomationPeer for JournalToaster to provide better screen reader support
    /// </summary>
    public class JournalToasterAutomationPeer : System.Windows.Automation.Peers.WindowAutomationPeer
    {
        public JournalToasterAutomationPeer(JournalToaster owner) : base(owner)
        {
        }

        protected override string GetClassNameCore()
        {
            return "JournalToaster";
        }

        protected override System.Windows.Automation.Peers.AutomationControlType GetAutomationControlTypeCore()
        {
            return System.Windows.Automation.Peers.AutomationControlType.Window;
        }

        /// <summary>
        /// Returns the name stored by AnnounceNotification, or a resource text while that name is
        /// still empty.
        /// </summary>
        protected override string GetNameCore()
        {
            string name = System.Windows.Automation.AutomationProperties.GetName(Owner as JournalToaster);
            return string.IsNullOrEmpty(name) ? Resource.ScreenReader_JournalToasterJournalNotification : name;
        }

        protected override string GetHelpTextCore()
        {
            return Resource.ScreenReader_JournalToasterHelpText;
        }

        protected override string GetItemTypeCore()
        {
            return "Notification";
        }
    }
}
