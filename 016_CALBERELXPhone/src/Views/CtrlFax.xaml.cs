using System;
using System.Windows;
using System.Windows.Controls;

using CALBEREL.Atlas.UMS;

using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

using Resource = CALBEREL.XPhone.Properties.Resource;

namespace CALBEREL.XPhone.Views
{

    /// <summary>
    ///		Interaction logic for CtrlFax.xaml
    /// </summary>
	internal partial class CtrlFax : UserControl
	{

        #region Construction

		/// <summary>
		/// Initialize the object.
		/// </summary>
		public CtrlFax()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because the view model is taken from the
			// DataContext set up there.
			InitializeViewModel();

			Loaded += OnLoaded;

			if (ForwardingSourceComboBox != null)
				ForwardingSourceComboBox.ItemContainerGenerator.StatusChanged += ForwardingSourceComboBox_StatusChanged;
			if (FormatCreationComboBox != null)
				FormatCreationComboBox.ItemContainerGenerator.StatusChanged += FormatCreationComboBox_StatusChanged;
			if (DefaultCoverpageComboBox != null)
				DefaultCoverpageComboBox.ItemContainerGenerator.StatusChanged += DefaultCoverpageComboBox_StatusChanged;
		}

		/// <summary>
		///		Initialize the model whenever the user control is created.
		/// </summary>
		private void InitializeViewModel()
		{
			//	HINT: Ignore it when loaded in design mode!
			if (ViewModelBase.IsInDesignModeStatic) return;

			//	HINT: Check, if this control is loaded for the ConfigurationOption 'CtrlFax'.
			if (Tag is ConfigurationOption option && !option.HasFlag(ConfigurationOption.Fax)) return;

			CtrlFaxViewModel viewModel = DataContext as CtrlFaxViewModel;
			if (viewModel == null) return;

			try
			{
				// Failures are logged and then sent as a fatal exception through the messenger,
				// the same way as on the device page.
				viewModel.Initialize();
			}
			catch (Exception exception)
			{
				XPConfigLog.Main.ERROR(exception);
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
			TextBox textBox = a_sender as TextBox;
			if (textBox != null && textBox.IsEnabled)
			{
				ControlHelper.CreateCommandsContextMenu(textBox, XPConfigModel.Instance.Main.CommandManager);
				// A handler is attached each time the menu opens, and it detaches itself when the
				// menu becomes invisible.
				if (textBox.ContextMenu != null) textBox.ContextMenu.IsVisibleChanged += CommandsMenuOnIsVisibleChanged;
			}
		}

		/// <summary>
		///		Set back the animation when the context menu was closed.
		/// </summary>
		/// <param name="a_sender"></param>
		/// <param name="a_args"></param>
		private void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
		{
			bool isVisible = (bool)a_args.NewValue;

			ContextMenu contextMenu = a_sender as ContextMenu;

			if (contextMenu?.Parent is System.Windows.Controls.Primitives.Popup popup) popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
			// Only the close removes the handler; while the menu stays open the subscription
			// remains.
			if (!isVisible && contextMenu != null) contextMenu.IsVisibleChanged -= CommandsMenuOnIsVisibleChanged;
		}

        /// <summary>
        ///     Event that occurs when the control is laoded.
        /// </summary>
        private void OnLoaded(object a_sender, RoutedEventArgs a_e)
        {
            // Deferred to Loaded so the resource string is available while UI Automation inspects
            // the control.
            SetControlDescriptionForScreenReader();
        }

        /// <summary>
        /// Set the screen reader description of this control.
        /// This takes some time as the resources need to be loaded before since it is important that the resource
        /// is present while UI Automation works with this control, otherwise it will not recognize the description.
        /// </summary>
        private void SetControlDescriptionForScreenReader()
        {
            try
            {
                string faxConfigurationControlDescription = Resource.ScreenReader_FaxConfigurationControlDescription;
                System.Windows.Automation.AutomationProperties.SetHelpText(this, faxConfigurationControlDescription);
            }
            catch(Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
            
        }

        #endregion Construction

        #region Event Handlers

        /// <summary>
        ///     Event that occurs when a key is pressed while the combo box has the input focus. This handler is used to work
        ///     around
        ///     the scenario in which the drop down list was closed with the RETURN key, which normally also triggers the click
        ///     event
        ///     of the XButton that contains the combo box. Event type:    PreviewKeyDown    
        /// </summary>
        /// <param name="sender">
        ///     The sender of the event.
        /// </param>
        /// <param name="e">
        ///     Information about the event.
        /// </param>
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

        private void ForwardingSourceComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (!(a_sender is System.Windows.Controls.ItemContainerGenerator generator))
                    return;

                // Containers exist only once the status is ContainersGenerated; earlier status
                // changes are ignored.
                if (generator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    return;

                XComboBox comboBox = ForwardingSourceComboBox;
                if (comboBox?.Items == null)
                    return;

                // The items are enum values, so the same converter the XAML uses for display text
                // supplies the spoken text; if the resource is missing, no names are set.
                if (!(TryFindResource("MailForwardingSourceToStringConverter") is System.Windows.Data.IValueConverter converter))
                    return;

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    object item = comboBox.Items[i];
                    // ContainerFromIndex returns null for items that have not been realized, for
                    // example when virtualization is on; those items are skipped and picked up on
                    // a later generation pass.
                    var container = generator.ContainerFromIndex(i) as System.Windows.DependencyObject;

                    if (container == null)
                        continue;

                    string itemText = converter.Convert(item, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;
                    // An empty converter result leaves the item's existing automation name in
                    // place.
                    if (!string.IsNullOrEmpty(itemText))
                        System.Windows.Automation.AutomationProperties.SetName(container, itemText);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        private void FormatCreationComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (!(a_sender is System.Windows.Controls.ItemContainerGenerator generator))
                    return;

                if (generator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    return;

                XComboBox comboBox = FormatCreationComboBox;
                if (comboBox?.Items == null)
                    return;

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    object item = comboBox.Items[i];
                    var container = generator.ContainerFromIndex(i) as System.Windows.DependencyObject;

                    if (container == null)
                        continue;

                    // Unlike the forwarding source list, this list uses ToString as the spoken
                    // text, with no converter.
                    string itemText = item?.ToString();
                    if (!string.IsNullOrEmpty(itemText))
                        System.Windows.Automation.AutomationProperties.SetName(container, itemText);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        private void DefaultCoverpageComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (!(a_sender is System.Windows.Controls.ItemContainerGenerator generator))
                    return;

                if (generator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    return;

                XComboBox comboBox = DefaultCoverpageComboBox;
                if (comboBox?.Items == null)
                    return;

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    // Items that are not cover pages give null, so the name is cleared rather than
                    // left as it was.
                    UMSFaxCoverPage coverPage = comboBox.Items[i] as UMSFaxCoverPage;
                    var container = generator.ContainerFromIndex(i) as System.Windows.DependencyObject;

                    if (container == null)
                        continue;

                    System.Windows.Automation.AutomationProperties.SetName(container, coverPage?.Name);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        ///     Event that occurs when the Default Cover Page combobox is loaded.
        ///     Sets the initial accessibility name for the combobox.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Information about the event.</param>
        private void DefaultCoverpageComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ComboBox comboBox)
                {
                    // Sets the label once on load, because SelectionChanged may not fire for the
                    // initial selection.
                    UpdateDefaultCoverpageComboBoxAutomationName(comboBox);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        ///     Event that occurs when the Default Cover Page combobox selection changes.
        ///     Updates the accessibility name for the combobox.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Information about the event.</param>
        private void DefaultCoverpageComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (!(sender is ComboBox comboBox))
                {
                    return;
                }

                UpdateDefaultCoverpageComboBoxAutomationName(comboBox);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        ///     Updates the automation name (accessibility label) of the Default Cover Page combobox.
        /// </summary>
        /// <param name="comboBox">The combobox to update.</param>
        private void UpdateDefaultCoverpageComboBoxAutomationName(ComboBox comboBox)
        {
            try
            {
                if (comboBox == null)
                {
                    return;
                }

                // The result is the fixed label, optionally followed by the selection, for example
                // "<label>, Standard"; with no named selection it is the label alone.
                string desiredName = Resource.ScreenReader_FaxDefaultCoverpageComboBox;
                UMSFaxCoverPage selectedCoverpage = comboBox.SelectedItem as UMSFaxCoverPage;

                if (selectedCoverpage != null && !string.IsNullOrEmpty(selectedCoverpage.Name))
                {
                    desiredName = desiredName + ", " + selectedCoverpage.Name;
                }

                System.Windows.Automation.AutomationProperties.SetName(comboBox, desiredName);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        #endregion Event Handlers
    }
}
