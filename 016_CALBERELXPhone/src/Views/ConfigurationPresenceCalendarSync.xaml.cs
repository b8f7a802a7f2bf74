/*
 * Code-behind for a WPF dialog that edits calendar sync settings through a
 * CtrlPresenceProfilesViewModel taken from DataContext. The constructor wires the key handlers.
 * The Loaded handler caches the view model, records the remember-login value, sets the initial
 * focus, and then sets m_isInitialized. Until that flag is set, the checkbox handler ignores
 * changes, so only a user's check after loading asks the view model for a login prompt tied to
 * this window's handle. Escape, Alt+C and Alt+O close the dialog or run its OK command, and
 * Ctrl+Home and Ctrl+End move focus. While the default pattern combo box's list is open, Escape
 * goes to that combo box instead.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;

using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.ViewModels;
using CALBEREL.XPhone.Properties;


namespace CALBEREL.XPhone.Views
{
  /// <summary>
  ///   Interaction logic for ConfigurationPresenceCalendarSync.xaml
  /// </summary>
    internal partial class ConfigurationPresenceCalendarSync : XWindow
    {
        #region Private Data

        /// <summary>
        /// Stays false until the Loaded handler has finished, so CheckBox_CheckedChanged ignores
        /// checked states set while the window is being built and bound.
        /// </summary>
        private bool m_isInitialized;

        /// <summary>
        /// It stays false if DataContext is not a CtrlPresenceProfilesViewModel when the window
        /// loads.
        /// </summary>
        private bool m_initialValueRememberLogin;    // the initial value before opening the dialog box 
        /// <summary>
        /// Null before Loaded, or when DataContext has another type; the context menu and checkbox
        /// handlers then return without doing anything.
        /// </summary>
        private CtrlPresenceProfilesViewModel m_viewModel;

        #endregion


        #region Constructor
        /// <summary>
        /// initialize component and set up event handlers 
        /// </summary>
        public ConfigurationPresenceCalendarSync()
        {
            InitializeComponent();

            // Read once at construction; the Loaded handler uses it to decide whether to also give
            // the first checkbox keyboard focus.
            this.IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();

            this.Loaded += ConfigurationPresenceCalendarSync_Loaded;
            this.PreviewKeyDown += OnPreviewKeyDown;

            // The window's PreviewKeyDown tunnels before this combo box handler, which is why the
            // window handler checks IsDropDownOpen before treating Escape as a close.
            if (DefaultPatternComboBox != null)
            {
                DefaultPatternComboBox.PreviewKeyDown += ComboBox_PreviewKeyDown;
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// sets the initial value for variable m_initialValueRememberLogin
        /// </summary>
        private void ConfigurationPresenceCalendarSync_Loaded(object sender, RoutedEventArgs e)
        {
            // The `as` cast yields null for any other DataContext type rather than throwing.
            m_viewModel = DataContext as CtrlPresenceProfilesViewModel;
            if (m_viewModel != null)
            {
                m_initialValueRememberLogin = m_viewModel.RememberO365SyncLogin;
            }

            // set the initial focus, so that we can use keyboard shortcuts for OK & CANCEL
            AutoCalendarSyncCheckBox.Focus();
            // In enhanced accessibility mode the checkbox is also given keyboard focus explicitly
            // through Keyboard.Focus.
            if (this.IsEnhancedAccessibility
                && AutoCalendarSyncCheckBox != null)
            {
                Keyboard.Focus(AutoCalendarSyncCheckBox);
            }

            // Set last, so that checked events raised before or during loading never reach the
            // login prompt.
            m_isInitialized = true;
        }

        // create context menu for the syncDays textbox
        private void OnContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Without a view model there is no command manager to build the menu from, so the
            // event is left unhandled.
            if (m_viewModel == null)
            {
                return;
            }

            TextBox textBox = sender as TextBox;
            if (textBox != null && textBox.IsEnabled)
            {
                // The menu is rebuilt from the view model's command manager on every opening of an
                // enabled text box.
                ControlHelper.CreateCommandsContextMenu(textBox, m_viewModel.XPhoneCommandManager);
                if (textBox.ContextMenu != null)
                {
                    // The handler unsubscribes itself when the menu hides, so subscribing on each
                    // opening does not stack handlers.
                    textBox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
                }
            }
        }

        /// <summary>
        /// fix for context menu flickering when opening
        /// </summary>
        private void CommandsMenuOnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            bool newValue = (bool)args.NewValue;

            ContextMenu contextMenu = sender as ContextMenu;
            Popup popup = contextMenu?.Parent as Popup;
            if (popup != null)
            {
                popup.PopupAnimation = PopupAnimation.None;
            }
            // Detaching on hide pairs with the subscription made in OnContextMenuOpening.
            if (newValue == false && contextMenu != null)
            {
                contextMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
            }
        }

        void CheckBox_CheckedChanged(object sender, RoutedEventArgs e)
        {
            if (!m_isInitialized)
            {
                return;
            }

            if (m_viewModel == null)
            {
                return;
            }
            // if the remember login checkbox gets checked,
            // the username/password dialog box should appear
            CheckBox cb = sender as CheckBox;
            if (cb != null)
            {
                // IsChecked is nullable; null (indeterminate) and false do nothing, so unchecking
                // never opens or clears anything here, and only true opens the prompt.
                if (cb.IsChecked.HasValue)
                {
                    // WindowInteropHelper gives this window's Win32 handle, which the view model
                    // receives for the prompt; the window is already loaded at this point.
                    if (cb.IsChecked.Value)
                        m_viewModel.ShowO365LoginPrompt(new WindowInteropHelper(this).Handle);
                }
            }
        }

        // pressing ESC should close the dialog box
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // With the list open, Escape matches no branch and goes on to ComboBox_PreviewKeyDown,
            // which closes only the list.
            if (e.Key == Key.Escape && DefaultPatternComboBox?.IsDropDownOpen != true)
            {
                DialogResult = false;
                e.Handled = true;
            }
            else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.C && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Alt combinations arrive as Key.System with the real key in SystemKey, which the
                // condition above unwraps; Alt+C cancels exactly like Escape.
                DialogResult = false;
                e.Handled = true;
            }
            else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.O && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Alt+O mirrors a click only when the button is enabled and its command can
                // execute; the key is marked handled either way.
                if (this.OkButton?.IsEnabled == true)
                {
                    if (this.OkButton.Command?.CanExecute(this.OkButton.CommandParameter) == true)
                    {
                        this.OkButton.Command.Execute(this.OkButton.CommandParameter);
                    }
                }
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                // F1 puts the dialog help text on the window as UI Automation help text.
                AnnounceAccessibilityHelp();
                e.Handled = true;
            }
            else if (e.Key == Key.Home && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                // Ctrl+Home jumps to the first checkbox and Ctrl+End to the OK button.
                this.AutoCalendarSyncCheckBox?.Focus();
                e.Handled = true;
            }
            else if (e.Key == Key.End && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                this.OkButton?.Focus();
                e.Handled = true;
            }
        }

        // handle keyboard navigation inside combo boxes
        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            XComboBox combobox = sender as XComboBox;

            if (combobox != null && combobox.IsEnabled)
            {
                // Alt+Down on a closed list is caught here and opens it, so the Alt toggle below
                // in practice only closes an open list.
                if (e.Key == Key.Return || e.Key == Key.Space || e.Key == Key.Down || e.Key == Key.Up)
                {
                    // open the item list for the active combobox
                    if (!combobox.IsDropDownOpen)
                    {
                        combobox.IsDropDownOpen = true;
                        e.Handled = true;
                        return;
                    }
                }

                if (e.Key == Key.Down || e.Key == Key.Up)
                {
                    // ALT+UP/DOWN key toggles visibility of the combobox item list
                    if ((Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
                    {
                        combobox.IsDropDownOpen = !combobox.IsDropDownOpen;
                        e.Handled = true;
                        return;
                    }
                }

                if (e.Key == Key.Escape && combobox.IsDropDownOpen)
                {
                    // close the combobox item list, do not close the window
                    combobox.IsDropDownOpen = false;
                    e.Handled = true;
                }
            }
        }

        private void AnnounceAccessibilityHelp()
        {
            string helpText = Resource.ScreenReader_CalendarSyncDialogHelpText;
            // Nothing is spoken here; the text is only set as the window's automation help text
            // for assistive tools to read.
            AutomationProperties.SetHelpText(this, helpText);
        }

        #endregion
    }
}
