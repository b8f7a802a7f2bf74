using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for MeetingWindow.xaml
    /// </summary>
    public partial class MeetingWindow
    {
        #region Constructors
        
        /// <summary>
        /// Bails out before InitializeComponent when WebView2 is missing, so the XAML and the
        /// browser control are never built in that case.
        /// </summary>
        private MeetingWindow()
        {
            if (!Dashboard.Client.WebView2Extensions.IsWebView2Available())
            {
                this.CloseMeetingWindowAndSendMessage();
                return;
            }

            InitializeComponent();

            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            // Clamps the XAML size to the primary monitor's scaled working area; a window larger
            // than the screen would otherwise spill off it.
            this.AdjustSizeToMonitor();

            this.InitWebView();

            this.Loaded += this.OnLoaded;
        }

        private void AdjustSizeToMonitor()
        {
            var monitor = Monitor.GetPrimaryMonitor();

            var rect = monitor.WorkingAreaScaled;
            
            this.Width = Math.Min(this.Width, rect.Width);
            this.Height = Math.Min(this.Height, rect.Height);
        }

        public MeetingWindow(CreateMeetingMessage a_createMeetingMessage) : this()
        {
            if (this.DataContext is MeetingWindowViewModel model)
            {
                // A null message is allowed and passes null contacts to the view model.
                model.Initialize(a_createMeetingMessage?.Contacts);
            }
        }

        public MeetingWindow(ShowMeetingMessage a_showMeetingMessage) : this()
        {
            if (this.DataContext is MeetingWindowViewModel model)
            {
                model.Initialize(a_showMeetingMessage.MeetingId, a_showMeetingMessage.Subject);
            }
            
            // Showing a meeting from a conversation closes that conversation's toast.
            MasterViewModel.Instance.ApplicationController.ConversationsViewManager.CloseToast(a_showMeetingMessage.Conversation);
        }

        #endregion

        #region Props

        public bool IsEnhancedAccessibility { get; }

        #endregion

        /// <summary>
        /// async void: failures after the first await are not observed by the caller, and the
        /// constructor continues before initialization ends.
        /// </summary>
        private async void InitWebView()
        {
            if (!await Dashboard.Client.WebView2Extensions.InitAsync(this.WebView))
            {
                // No return follows the close, so the settings step below still runs; CoreWebView2
                // is null-checked for that reason.
                this.CloseMeetingWindowAndSendMessage();
            }

            if (this.WebView.CoreWebView2?.Settings != null)
            {
                // Turns off browser autofill inside the meeting page.
                this.WebView.CoreWebView2.Settings.IsGeneralAutofillEnabled = false;
            }
        }

        private void CloseMeetingWindowAndSendMessage()
        {
            // Tells the user meetings need WebView2 before closing this window.
            Messenger.Default.Send(Resource.Principal_NoWebViewMeetings, MessengerToken.NotificationMessage);
            this.Close();
        }

        #region Event Handler

        protected override void OnClosed(EventArgs e)
        {
            this.Loaded -= this.OnLoaded;
            base.OnClosed(e);
        }

        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Set focus to the web page. Otherwise the user has to click into the window to see the focus rectangles and provide keyboard navigation.
            if (this.WebView != null)
            {
                // Both logical and keyboard focus go to the browser so the page shows focus
                // rectangles and takes keys without a click.
                this.WebView.Focus();
                Keyboard.Focus(this.WebView);
            }

            // Let Screen Reader announce this window, if activated
            AnnounceWindow();
        }

        /// <summary>
        /// Announces the opening of this meeting window thru the ScreenReader, if it is activated
        /// </summary>
        private void AnnounceWindow()
        {
            try
            {
                var tSubject = (DataContext as MeetingWindowViewModel)?.Subject ?? Resource.Principal_XPhoneMeeting;
                var tAnnouncement = string.Format(Resource.ScreenReader_MeetingWindowAnnouncement, tSubject);
                // The window's automation name is overwritten with the announcement text, which
                // the custom peer then reports.
                AutomationProperties.SetName(this, tAnnouncement);

                // The peer may not exist yet on first load, so it is created on demand.
                var tAutomationPeer = UIElementAutomationPeer.FromElement(this) ?? UIElementAutomationPeer.CreatePeerForElement(this);

                // The event is raised only when an accessibility client is listening, avoiding
                // needless work otherwise.
                if (tAutomationPeer != null && AutomationPeer.ListenerExists(AutomationEvents.AutomationFocusChanged))
                {
                    tAutomationPeer.RaiseAutomationEvent(AutomationEvents.AutomationFocusChanged);
                }
            }
            catch (System.Exception)
            {
                // ignored
            }
        }

        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MeetingWindowAutomationPeer(this);
        }
    }

    /// <summary>
    /// Custom automation peer for XPhone meeting window that provides semantic information
    /// for screen readers, making it identify as a meeting window rather than a regular window.
    /// </summary>
    public class MeetingWindowAutomationPeer : WindowAutomationPeer
    {
        public MeetingWindowAutomationPeer(MeetingWindow owner) : base(owner)
        {
        }


        /// <summary>
        /// Provides the class name for the meeting window automation peer
        /// </summary>
        protected override string GetClassNameCore()
        {
            return "MeetingWindow";
        }

        /// <summary>
        /// Specifies that this is a Window control type for proper window announcement
        /// </summary>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Window;
        }

        /// <summary>
        /// Provides the accessible name for the window
        /// </summary>
        protected override string GetNameCore()
        {
            // Falls back to a default name when nothing was set, so the window is never announced
            // without a name.
            var name = AutomationProperties.GetName(Owner as MeetingWindow);
            if (string.IsNullOrEmpty(name))
            {
                return Resource.ScreenReader_MeetingWindowDefaultName;
            }
            return name;
        }

        /// <summary>
        /// Provides help text for the meeting window
        /// </summary>
        protected override string GetHelpTextCore()
        {
            return Resource.ScreenReader_MeetingWindowDefaultName;
        }
    }
}
