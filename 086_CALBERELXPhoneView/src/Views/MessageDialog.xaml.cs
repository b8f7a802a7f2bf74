/*
 * Shows a modal message box with a message, a caption, up to two buttons and an optional
 * hyperlink, and reports which choice ended it as a MessageBoxResult. Show builds the dialog,
 * whose constructor fills the read-only properties and sets default button captions and results
 * from the MessageBoxButton setup. Show then replaces those captions with any given text and
 * blocks in ShowDialog until the window closes. Button clicks, Escape and CloseAndCancel write
 * m_result before closing, and Show returns that field afterwards. Keyboard handlers move focus by
 * hand among MessageText, SecondButton and FirstButton, and a custom automation peer reports the
 * caption and message to assistive tools.
 */
using CALBEREL.GUI.Windows;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewModel;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Input;
using System.Windows.Navigation;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for MessageDialog.xaml
    /// </summary>
    public sealed partial class MessageDialog : XWindow
    {
        #region Properties

        public string Message { get; }

        public string Caption { get; }

        /// <summary>
        /// Visible link text; when it is null or whitespace the link is collapsed.
        /// </summary>
        public string HyperlinkText { get; }

        /// <summary>
        /// Target that the hyperlink starts. The constructor falls back to HyperlinkText when the
        /// tuple's URI is blank, and to an empty string when no tuple is given, so it is never null
        /// after construction.
        /// </summary>
        public string HyperlinkUri { get; }

        /// <summary>
        /// Command-line arguments passed along with HyperlinkUri when the link starts a process;
        /// null when no tuple is given.
        /// </summary>
        private string HyperlinkParameter { get; }

        /// <summary>
        /// Keeps its default of Visible, the enum's zero value, unless HyperlinkText is null or
        /// whitespace, in which case the constructor sets Collapsed.
        /// </summary>
        public Visibility HyperlinkVisible { get; }

        /// <summary>
        /// When true, a successful launch from the link also closes the dialog, leaving m_result
        /// unchanged.
        /// </summary>
        public bool HyperlinkClosesDialog { get; }

        /// <summary>
        /// Kept so the Escape key can pick a result that matches the button setup.
        /// </summary>
        public MessageBoxButton ButtonSetup { get; }
        #endregion

        /// <summary>
        /// Result that Show returns. It starts as MessageBoxResult.None and stays that way if the
        /// window closes without a button click, a handled Escape or CloseAndCancel setting it.
        /// </summary>
        private MessageBoxResult m_result;

        #region Constructor

        /// <summary>
        /// The hyperlink tuple holds text, URI, process arguments and a close-on-click flag, in
        /// that order; null means no link. Example: ("Help", "", null, true) gives both text and
        /// URI "Help", and the dialog closes after the launch.
        /// </summary>
        private MessageDialog(string a_message, string a_caption, Tuple<string, string, string, bool> a_hyperlink, MessageBoxButton a_button, Window a_owner)
        {
            this.InitializeComponent();
            // Read once at construction, so a later change to the shared setting does not reach a
            // dialog that is already open.
            this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;
            this.Message = a_message;
            this.Caption = a_caption;
            this.ButtonSetup = a_button;
            if (a_hyperlink != null)
            {
                this.HyperlinkText = a_hyperlink.Item1;
                this.HyperlinkUri = a_hyperlink.Item2;
                if (string.IsNullOrWhiteSpace(this.HyperlinkUri))
                {
                    this.HyperlinkUri = this.HyperlinkText;
                }
                this.HyperlinkParameter = a_hyperlink.Item3;
                this.HyperlinkClosesDialog = a_hyperlink.Item4;
            }
            if (this.HyperlinkUri == null)
            {
                this.HyperlinkUri = string.Empty;
            }
            if (string.IsNullOrWhiteSpace(this.HyperlinkText))
            {
                this.HyperlinkVisible = Visibility.Collapsed;
            }
            // Falls back to the application's main window. The dialog centres on screen instead of
            // on its owner only when both of these are null.
            this.Owner = a_owner ?? Application.Current.MainWindow;
            this.WindowStartupLocation = this.Owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen;
            this.Topmost = true;
            // Runs before Show applies custom captions, so those captions replace the defaults set
            // here.
            SetButtons(a_button);

            // Set accessibility properties
            AutomationProperties.SetName(this, Caption);
            AutomationProperties.SetHelpText(this, Message);

            // Subscribe to Loaded event for deferred focus setting
            this.Loaded += OnDialogLoaded;
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Blocks until the dialog closes. Caption arguments that are null or empty keep the
        /// defaults from SetButtons. Non-empty ones replace the captions without changing each
        /// button's result. Example: OKCancel with first text "Discard" shows Discard and OK, and
        /// the first button still returns Cancel.
        /// </summary>
        public static MessageBoxResult Show(string a_message, string a_caption, MessageBoxButton a_button, Window a_owner, string a_firstButtonText, string a_secondButtonText, Tuple<string, string, string, bool> a_hyperlink)
        {
            MessageDialog messageDialog = new MessageDialog(a_message, a_caption, a_hyperlink, a_button, a_owner);
            messageDialog.SetButtonText(messageDialog.FirstButton, a_firstButtonText);
            messageDialog.SetButtonText(messageDialog.SecondButton, a_secondButtonText);
            messageDialog.ShowDialog();

            return messageDialog.m_result;
        }

        /// <summary>
        /// Closes every open MessageDialog whose owner equals a_owner and sets Cancel first, so the
        /// pending Show call returns Cancel. A null a_owner closes nothing: dialogs without an
        /// owner are skipped, and Object.Equals between a non-null owner and null is false.
        /// </summary>
        public static void CloseAndCancel(Window a_owner)
        {
            System.Collections.IEnumerator ienum = Application.Current.Windows.GetEnumerator();
            while (ienum.MoveNext())
            {
                if (ienum.Current is MessageDialog win)
                {
                    if (win.Owner != null && Object.Equals(win.Owner, a_owner))
                    {
                        win.m_result = MessageBoxResult.Cancel;
                        win.Close();
                    }
                }
            }
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Starts HyperlinkUri as a process with HyperlinkParameter as its arguments and ignores
        /// the URI carried in the event args. If the start throws, the exception is logged, the
        /// dialog stays open and the event is left unhandled.
        /// </summary>
        private void Hyperlink_RequestNavigate(object a_sender, RequestNavigateEventArgs a_e)
        {
            try
            {
                Process.Start(new ProcessStartInfo(this.HyperlinkUri, this.HyperlinkParameter));

                if (this.HyperlinkClosesDialog)
                {
                    this.Close();
                }

                a_e.Handled = true;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// A sender that is not an XButton still closes the dialog, but m_result keeps whatever
        /// value it had.
        /// </summary>
        private void MessageDialogButton_Click(object a_sender, RoutedEventArgs a_e)
        {
            XButton clickedButton = a_sender as XButton;
            if (clickedButton != null)
            {
                this.m_result = clickedButton.MessageBoxResult;
            }
            this.Close();
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Maps the setup to captions and results. OK sets only SecondButton. OKCancel puts Cancel
        /// on FirstButton and OK on SecondButton. YesNo and YesNoCancel both put No on FirstButton
        /// and Yes on SecondButton. Any other value changes nothing.
        /// </summary>
        private void SetButtons(MessageBoxButton a_button)
        {
            switch (a_button)
            {
                default:
                    break;
                case MessageBoxButton.OK:
                    this.SetButtonTextAndResult(this.SecondButton, Resource.MessageDialog_Ok, MessageBoxResult.OK);
                    break;
                case MessageBoxButton.OKCancel:
                    this.SetButtonTextAndResult(this.FirstButton, Resource.MessageDialog_Cancel, MessageBoxResult.Cancel);
                    this.SetButtonTextAndResult(this.SecondButton, Resource.MessageDialog_Ok, MessageBoxResult.OK);
                    break;
                case MessageBoxButton.YesNoCancel:
                case MessageBoxButton.YesNo:
                    this.SetButtonTextAndResult(this.FirstButton, Resource.MessageDialog_No, MessageBoxResult.No);
                    this.SetButtonTextAndResult(this.SecondButton, Resource.MessageDialog_Yes, MessageBoxResult.Yes);
                    break;
            }
        }

        private void SetButtonTextAndResult(XButton button, string text, MessageBoxResult messageBoxResult)
        {
            SetButtonText(button, text);
            button.MessageBoxResult = messageBoxResult;
        }

        /// <summary>
        /// Null or empty text is ignored, so the button keeps its current content.
        /// </summary>
        private void SetButtonText(XButton button, string text)
        {
            if (!String.IsNullOrEmpty(text))
            {
                button.Content = text;
            }
        }

        #endregion


        #region Virtual methods

        protected override void OnClosed(System.EventArgs e)
        {
            // Unsubscribe to prevent memory leaks
            this.Loaded -= OnDialogLoaded;
            base.OnClosed(e);
        }

        #endregion

        #region Focus Management

        private void OnDialogLoaded(object sender, RoutedEventArgs e)
        {
            SetInitialFocus();
        }

        /// <summary>
        /// Sets initial focus to SecondButton, or to FirstButton if SecondButton is not visible, when dialog loads.
        /// </summary>
        private void SetInitialFocus()
        {
            // Set focus to second button when present (the "OK/Yes" option)
            if (SecondButton.Visibility == Visibility.Visible)
            {
                // Every focus move in this class uses the same pair of calls: UIElement.Focus
                // followed by Keyboard.Focus on the same element.
                SecondButton.Focus();
                Keyboard.Focus(SecondButton);
            }
            else if (FirstButton.Visibility == Visibility.Visible)
            {
                FirstButton.Focus();
                Keyboard.Focus(FirstButton);
            }
        }

        /// <summary>
        /// Handles keyboard events for the message text element.
        /// </summary>
        private void MessageText_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Tab is left unhandled so that the window-level key handling can move focus. Return
            // and Space are consumed in the preview stage and jump to the preferred button, which
            // is SecondButton when it is visible.
            if (e.Key == Key.Tab)
            {
                // Allow normal tab navigation
                e.Handled = false;
                return;
            }

            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                e.Handled = true;

                // Move to appropriate button based on available options
                if (SecondButton.Visibility == Visibility.Visible)
                {
                    SecondButton.Focus();
                    Keyboard.Focus(SecondButton);
                }
                else if (FirstButton.Visibility == Visibility.Visible)
                {
                    FirstButton.Focus();
                    Keyboard.Focus(FirstButton);
                }
            }
        }

        /// <summary>
        /// While MessageText has focus, Tab, Shift+Tab, Return and Space are resolved here and
        /// return early, so they never reach the switch below. Other keys fall through to it.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Special handling for MessageText focus case
            if (MessageText != null && MessageText.IsFocused)
            {
                if (e.Key == Key.Tab)
                {
                    e.Handled = true;

                    // Shift+Tab - move to first button
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        if (FirstButton.Visibility == Visibility.Visible)
                        {
                            FirstButton.Focus();
                            Keyboard.Focus(FirstButton);
                        }
                        else if (SecondButton.Visibility == Visibility.Visible)
                        {
                            SecondButton.Focus();
                            Keyboard.Focus(SecondButton);
                        }
                    }
                    // Regular Tab - move to second button
                    else
                    {
                        if (SecondButton.Visibility == Visibility.Visible)
                        {
                            SecondButton.Focus();
                            Keyboard.Focus(SecondButton);
                        }
                        else if (FirstButton.Visibility == Visibility.Visible)
                        {
                            FirstButton.Focus();
                            Keyboard.Focus(FirstButton);
                        }
                    }
                    return;
                }
                else if (e.Key == Key.Return || e.Key == Key.Space)
                {
                    e.Handled = true;
                    // Move to appropriate button
                    if (SecondButton.Visibility == Visibility.Visible)
                    {
                        SecondButton.Focus();
                        Keyboard.Focus(SecondButton);
                    }
                    else if (FirstButton.Visibility == Visibility.Visible)
                    {
                        FirstButton.Focus();
                        Keyboard.Focus(FirstButton);
                    }
                    return;
                }
            }

            switch (e.Key)
            {
                case Key.Escape:
                    // Escape gives Cancel for OKCancel and YesNoCancel, No for YesNo and OK for
                    // OK. For any other setup, Escape is left unhandled and the dialog stays open.
                    if (this.ButtonSetup == MessageBoxButton.OKCancel || this.ButtonSetup == MessageBoxButton.YesNoCancel)
                    {
                        this.m_result = MessageBoxResult.Cancel;
                        this.Close();
                        e.Handled = true;
                    }
                    else if (this.ButtonSetup == MessageBoxButton.YesNo)
                    {
                        this.m_result = MessageBoxResult.No;
                        this.Close();
                        e.Handled = true;
                    }
                    else if (this.ButtonSetup == MessageBoxButton.OK)
                    {
                        this.m_result = MessageBoxResult.OK;
                        this.Close();
                        e.Handled = true;
                    }
                    break;
                // Tab is always marked handled here, so the default WPF tab traversal never runs.
                // NavigateElements chooses the next element instead.
                case Key.Tab:
                    if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                    {
                        this.NavigateElements(false); // Backward navigation
                    }
                    else
                    {
                        this.NavigateElements(true);  // Forward navigation
                    }
                    e.Handled = true;
                    break;
                // Arrow keys move only between the two buttons. With both buttons visible, either
                // arrow switches to the other one.
                case Key.Left:
                    this.NavigateButtons(false);
                    e.Handled = true;
                    break;

                case Key.Right:
                    this.NavigateButtons(true);
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Handles navigation between dialog elements using Tab keys.
        /// </summary>
        /// <param name="forward">True for forward navigation, false for backward</param>
        private void NavigateElements(bool forward)
        {
            // Get current focused element
            IInputElement focusedElement = Keyboard.FocusedElement;

            // Forward order cycles MessageText, SecondButton, FirstButton and back to MessageText,
            // skipping hidden buttons; backward order is the reverse. If focus is on none of these
            // three elements, nothing moves. Example: with only SecondButton visible, Tab from it
            // goes to MessageText.
            if (forward)
            {
                // Forward navigation (Tab)
                if (focusedElement == MessageText)
                {
                    if (SecondButton.Visibility == Visibility.Visible)
                    {
                        SecondButton.Focus();
                        Keyboard.Focus(SecondButton);
                    }
                    else if (FirstButton.Visibility == Visibility.Visible)
                    {
                        FirstButton.Focus();
                        Keyboard.Focus(FirstButton);
                    }
                }
                else if (focusedElement == SecondButton)
                {
                    if (this.FirstButton.Visibility == Visibility.Visible)
                    {
                        this.FirstButton.Focus();
                        Keyboard.Focus(FirstButton);
                    }
                    else
                    {
                        MessageText?.Focus();
                        Keyboard.Focus(MessageText);
                    }
                }
                else if (focusedElement == FirstButton)
                {
                    MessageText?.Focus();
                    Keyboard.Focus(MessageText);
                }
            }
            else
            {
                // Backward navigation (Shift+Tab)
                if (focusedElement == MessageText)
                {
                    if (FirstButton.Visibility == Visibility.Visible)
                    {
                        FirstButton.Focus();
                        Keyboard.Focus(FirstButton);
                    }
                    else if (SecondButton.Visibility == Visibility.Visible)
                    {
                        SecondButton.Focus();
                        Keyboard.Focus(SecondButton);
                    }
                }
                else if (focusedElement == FirstButton)
                {
                    if (SecondButton.Visibility == Visibility.Visible)
                    {
                        SecondButton.Focus();
                        Keyboard.Focus(SecondButton);
                    }
                    else
                    {
                        MessageText?.Focus();
                        Keyboard.Focus(MessageText);
                    }
                }
                else if (focusedElement == SecondButton)
                {
                    MessageText?.Focus();
                    Keyboard.Focus(MessageText);
                }
            }
        }

        /// <summary>
        /// Handles arrow key navigation between dialog buttons.
        /// </summary>
        /// <param name="forward">True for right arrow, false for left arrow</param>
        private void NavigateButtons(bool forward)
        {
            // Null when focus is not on an XButton. Neither branch then matches, and the arrow
            // does nothing.
            XButton focusedButton = Keyboard.FocusedElement as XButton;

            if (forward)
            {
                // Right arrow navigation
                if (focusedButton == FirstButton && SecondButton.Visibility == Visibility.Visible)
                {
                    SecondButton.Focus();
                    Keyboard.Focus(SecondButton);
                }
                else if (focusedButton == SecondButton && FirstButton?.Visibility == Visibility.Visible)
                {
                    FirstButton.Focus();
                    Keyboard.Focus(FirstButton);
                }
            }
            else
            {
                // Left arrow navigation
                if (focusedButton == SecondButton && FirstButton.Visibility == Visibility.Visible)
                {
                    FirstButton.Focus();
                    Keyboard.Focus(FirstButton);
                }
                else if (focusedButton == FirstButton && SecondButton?.Visibility == Visibility.Visible)
                {
                    SecondButton.Focus();
                    Keyboard.Focus(SecondButton);
                }
            }
        }

        /// <summary>
        /// Handles keyboard events for hyperlink.
        /// </summary>
        private void Hyperlink_KeyDown(object sender, KeyEventArgs e)
        {
            // Return and Space trigger the same launch as a click. The args built from the
            // hyperlink only fill the handler's signature, because the handler reads HyperlinkUri
            // instead.
            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                // Simulate hyperlink click
                if (sender is System.Windows.Documents.Hyperlink hyperlink)
                {
                    RequestNavigateEventArgs args = new RequestNavigateEventArgs(hyperlink.NavigateUri, hyperlink.TargetName);
                    Hyperlink_RequestNavigate(sender, args);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Overrides the automation peer creation to provide a dialog specific peer.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new MessageDialogAutomationPeer(this);
        }

        #endregion
    }
}
