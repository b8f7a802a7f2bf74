using System;
using System.Windows;
using System.Windows.Controls;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using Resource = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.Views
{
	/// <summary>
	///     Interaction logic for CtrlDeviceManager.xaml
	/// </summary>
	internal partial class CtrlDeviceManager : UserControl
	{
		/// <summary>
		/// Initialize the component.
		/// </summary>
		public CtrlDeviceManager()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the named password box exists before the
			// asynchronous load writes into it.
			InitializeViewModel();
		}

		/// <summary>
		///		Initialize the model whenever the user control is created.
		/// </summary>
		private async void InitializeViewModel()
		{
			//	HINT: Ignore it when loaded in design mode!
			if (ViewModelBase.IsInDesignModeStatic) return;

			//	HINT: Check, if this control is loaded for the ConfigurationOption 'CtrlDeviceManager'.
			if (Tag is ConfigurationOption option && !option.HasFlag(ConfigurationOption.DeviceManager)) return;

			var viewModel = DataContext as CtrlDeviceManagerViewModel;
			if (viewModel == null) return;

			try
			{
				await viewModel.InitializeAsync();
				// PasswordBox.Password is not a dependency property and cannot be bound, so the
				// loaded value is copied in by hand; this assignment also raises PasswordChanged,
				// which writes the same value back to the view model.
				sipPasswordBox.Password = viewModel.SipPassword;
			}
			catch (Exception exception)
			{
				XPConfigLog.Main.ERROR(exception);
				// Any failure while loading is sent as a fatal exception through the messenger,
				// after it has been logged.
				Messenger.Default.Send(
					new Exception(exception.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() },
					MessengerToken.ErrorMessage);
			}
		}

		/// <summary>
		///		Create the context menu for 'Commands' when the using context menu was triggered.
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_e"></param>
		private void OnContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
		{
			TextBox secureString = a_sender as TextBox;
			if (secureString != null && secureString.IsEnabled)
			{
				ControlHelper.CreateCommandsContextMenu(secureString, XPConfigModel.Instance.Main.CommandManager);
				// A new handler is attached on every opening; the visibility handler removes
				// itself when the menu closes, so handlers do not pile up across openings.
				if (secureString.ContextMenu != null) secureString.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
			}
		}

		/// <summary>
		///		Set back the animation when the context menu was closed.
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_args"></param>
		private void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
		{
			var isVisible = (bool)a_args.NewValue;

			var contextMenu = a_sender as ContextMenu;
			// Animation is switched off on each visibility change so that opening and closing the
			// menu show no popup animation.
			if (contextMenu?.Parent is System.Windows.Controls.Primitives.Popup popup) popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;

			if (!isVisible && contextMenu != null) contextMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
		}

		/// <summary>
		///		The event is called after the user has changed the password.
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_e"></param>
		private void PasswordBox_PasswordChanged(object a_sender, RoutedEventArgs a_e)
		{
			//	HINT: Save the entered password when the PasswordBox has changed.

			var viewModel = DataContext as CtrlDeviceManagerViewModel;
			if (viewModel != null)
			{
				// The cast assumes this handler is wired only to PasswordBox controls; any other
				// sender throws.
				var passwordBox = (PasswordBox)a_sender;

				viewModel.SipPassword = passwordBox.Password;
			}
		}


		/// <summary>
		///     Event that occurs when a key is pressed while the combo box has the input focus.
		///     This handler is used to work around the scenario in which the drop down list was
		///     closed with the RETURN key, which normally also triggers the click event of the
		///     ATLButton that contains the combo box. 
		///     Event type:    PreviewKeyDown    
		/// </summary>
		/// <param name="sender">The sender of the event.</param>
		/// <param name="e">Information about the event.</param>
		private void ComboBox_PreviewKeyDown(object a_sender, System.Windows.Input.KeyEventArgs a_e)
		{
			try
			{
				if (!(a_sender is ComboBox comboBox))
					return;

				if (a_e.Key == System.Windows.Input.Key.Return || a_e.Key == System.Windows.Input.Key.Space)
				{
					if (comboBox.IsDropDownOpen == false)
					{
						// Return or Space opens a closed drop-down and marks the key as handled,
						// so the containing button does not also see it as a click; once the list
						// is open the key passes through unchanged.
						comboBox.IsDropDownOpen = true;
						a_e.Handled = true;
					}
				}
			}
			catch (Exception ex)
			{
				XPConfigLog.Main.ERROR(ex);
			}
		}

		/// <summary>
		///		Event that occurs when a key is pressed anywhere in the visual tree of the ToggleButton.
		///		This handler is used to allow controlling the toggle state per keyboard.
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_e"></param>
		private void ToggleButton_PreviewKeyDown(object a_sender, System.Windows.Input.KeyEventArgs a_e)
		{
			try
			{
				if (!(a_sender is System.Windows.Controls.Primitives.ToggleButton button))
					return;

				if (a_e.Key == System.Windows.Input.Key.Return)
				{
					// IsChecked is a nullable bool: false becomes true, true becomes false, and
					// null stays null.
					button.IsChecked = !button.IsChecked;
					a_e.Handled = true;
				}
			}
			catch (Exception ex)
			{
				XPConfigLog.Main.ERROR(ex);
			}
		}
	}
}
