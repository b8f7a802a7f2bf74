/*
 * Code-behind for a WPF connection dialog that passes user input to a ConnectionDialogViewModel
 * taken from DataContext. Both the OK and Try Again Later buttons copy the password box into the
 * model, record which button was pressed and close with DialogResult true. Password-box input sets
 * UserHasPasswordChanged on the model. The server combo box clears its discovery text when the
 * user starts typing and starts background discovery when focused. Every handler does nothing to
 * the model when DataContext is not that view model.
 */
using System;
using System.Security;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.Atlas.Connection {
    public partial class ConnectionDialog {
        /// <summary>
        /// Activated fires each time the window regains activation, so this flag limits the initial
        /// focus placement to the first one.
        /// </summary>
        private bool m_isFirstActivation = true;

        public ConnectionDialog() {
            InitializeComponent();
        }

        private void ConnectionDialog_Activated(object a_sender, EventArgs a_eventArgs) {
            if (!m_isFirstActivation) {
                return;
            }

            m_isFirstActivation = false;

            // Focus goes to the first visible element in this order. Only TextBox entries are
            // skipped when they already hold text, so a visible password box or combo box always
            // takes focus once it is reached.
            var shouldFocus = new FrameworkElement[] { TextUcUsername, TextWindowsUsername, UserPassword, ComboLoginModes, };
            foreach (var element in shouldFocus) {
                if (!element.IsVisible) {
                    continue;
                }

                var textBox = element as TextBox;
                if (textBox != null && !string.IsNullOrEmpty(textBox.Text)) {
                    continue;
                }

                element.Focus();
                return;
            }
        }

        private void ButtonOk_OnClick(object a_sender, RoutedEventArgs a_e) {
            SavePasswordToModel();
            var viewModel = DataContext as ConnectionDialogViewModel;
            if (viewModel != null) {
                // Both buttons return true, so callers tell them apart by SelectedButton.
                viewModel.SelectedButton = ConnectionDialogViewModel.Result.Ok;
            }
            DialogResult = true;
            Close();
        }

        private void ButtonTryAgainLater_OnClick(object a_sender, RoutedEventArgs a_e) {
            SavePasswordToModel();
            var viewModel = DataContext as ConnectionDialogViewModel;
            if (viewModel != null) {
                viewModel.SelectedButton = ConnectionDialogViewModel.Result.TryAgainLater;
            }
            DialogResult = true;
            Close();
        }

        private void SavePasswordToModel() {
            var viewModel = DataContext as ConnectionDialogViewModel;
            if (viewModel == null) {
                return;
            }

            // Copying gives the model its own read-only instance, independent of the control's
            // SecurePassword.
            var writablePassword = UserPassword.SecurePassword.Copy();
            writablePassword.MakeReadOnly();

            var viewModelPassword = viewModel.Password;
            // The new password is stored before the old one is disposed, so the model never holds
            // a disposed instance.
            viewModel.Password = writablePassword;
            viewModelPassword?.Dispose();
        }

        private void UserPassword_OnPreviewTextInput(object a_sender, TextCompositionEventArgs a_e) {
            var viewModel = DataContext as ConnectionDialogViewModel;
            if (viewModel != null) {
                // Typed characters count as a change; keys that raise no text input are handled in
                // the key-down handler below.
                viewModel.UserHasPasswordChanged = true;
            }
        }

        private void UserPassword_OnPreviewKeyDown(object a_sender, KeyEventArgs a_e) {
            switch (a_e.Key) {
                case Key.Back:
                case Key.Space:
                case Key.Delete:
                    var viewModel = DataContext as ConnectionDialogViewModel;
                    if (viewModel != null) {
                        viewModel.UserHasPasswordChanged = true;
                    }
                    break;
            }
        }

        private void UserPassword_PasswordChanged(object a_sender, RoutedEventArgs a_e) {
            var viewModel = DataContext as ConnectionDialogViewModel;
            if (viewModel != null) {
                viewModel.UserHasPasswordChanged = true;
            }
        }

        private bool IsServerDiscoveryDisplayText(string a_text) {
            // Ordinal comparison, so only an exact match with the discovery entry counts.
            return string.CompareOrdinal(a_text, ClientConnectorClt.ids_ServerDiscovery) == 0;
        }

        private void ServerComboBox_OnPreviewKeyDown(object a_sender, KeyEventArgs a_e) {
            switch (a_e.Key) {
                // The following keys could leave the combobox in a state where either the current text or the selected
                // text is invalid. Once that happened the whole combo box would become unusable.
                case Key.Tab:
                case Key.Return:
                case Key.Up:
                case Key.Down:
                    break;
                default:
                    // Any other key first clears the discovery entry's text, so the user types
                    // into an empty box instead of appending to that entry.
                    RemoveServerDiscoverText(a_sender);
                    break;
            }
        }

        private void RemoveServerDiscoverText(object a_sender) {
            var serverComboBox = a_sender as ComboBox;
            if (serverComboBox == null) {
                return;
            }

            var text = serverComboBox.Text;
            if (IsServerDiscoveryDisplayText(text)) {
                serverComboBox.Text = string.Empty;
            }
        }

        private void ConnectionDialog_OnMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e) {
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift)) {
                // Shift plus a left click reveals extra login items; a plain left click drags the
                // window.
                GetViewModel()?.AddHiddenLoginItems();
            } else {
                DragMove();
            }
        }

        private void ConnectionDialog_OnDataContextChanged(object a_sender, DependencyPropertyChangedEventArgs a_e) {
            var viewModel = GetViewModel();
            if (viewModel != null && viewModel.ShowDummyPassword) {
                // The box receives a fixed text when the model asks for ShowDummyPassword; the
                // model's own password is not changed here.
                UserPassword.Password = "c4bsecret";
            }
        }

        private ConnectionDialogViewModel GetViewModel() {
            return DataContext as ConnectionDialogViewModel;
        }

        private void ServerList_OnGotFocus(object a_sender, RoutedEventArgs a_e) {
            // Server discovery starts when the server list gains focus.
            GetViewModel()?.StartDiscoveryTaskInBackground();
        }
    }
}
