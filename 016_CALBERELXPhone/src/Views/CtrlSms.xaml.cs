namespace CALBEREL.XPhone.Views
{
    using CALBEREL.Atlas.Log;
    using CALBEREL.XPhone.Controls;
    using CALBEREL.XPhone.Enums;
    using CALBEREL.XPhone.Model;
    using CALBEREL.XPhone.Model.Extensions;
    using CALBEREL.XPhone.Properties;
    using CALBEREL.XPhone.ViewModels;
    using GalaSoft.MvvmLight;
    using GalaSoft.MvvmLight.Messaging;
    using System;
    using System.Windows;
    using System.Windows.Automation;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    #region COMPILERPROPERTIES
    using System.CodeDom.Compiler;
    using System.Runtime.CompilerServices;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    #endregion

    /// <summary>
    /// Interaction logic for CtrlSms.xaml
    /// </summary>
    internal partial class CtrlSms : UserControl
    {
        /// <summary>
        /// Builds the SMS settings panel. The view model is initialized from the constructor, so it
        /// sees whatever DataContext and Tag are set at construction time. Screen reader names are
        /// set on Loaded and again on every selection change.
        /// </summary>
        public CtrlSms()
        {
            // Must run before anything else, because the named combo box fields stay null until
            // the XAML is loaded.
            this.InitializeComponent();
            this.InitializeViewModel();
            // Automation names and focus handlers are attached on Loaded rather than here, because
            // the ComboBox template and the automation peer only exist once the control is in the
            // visual tree.
            this.Loaded += this.OnLoaded;
            
            // Initialize automation properties for combo boxes
            if (this.NotificationCallingNumberComboBox != null)
            {
                ((ItemContainerGenerator)this.NotificationCallingNumberComboBox.ItemContainerGenerator).StatusChanged += this.NotificationCallingNumberComboBox_StatusChanged;
            }
            
            // Each combo box gets its own StatusChanged handler, because the handler reads the
            // items from that specific box.
            if (this.SenderCallingNumberComboBox != null)
            {
                ((ItemContainerGenerator)this.SenderCallingNumberComboBox.ItemContainerGenerator).StatusChanged += this.SenderCallingNumberComboBox_StatusChanged;
            }
        }



        /// <summary>
        /// Leaves the view model alone in the designer, when the SMS option flag is missing from a
        /// ConfigurationOption Tag, or when the DataContext is not a CtrlSmsViewModel. A Tag of any
        /// other type does not block initialization.
        /// </summary>
        private void InitializeViewModel()
        {
            // For design time, do not setup the ViewModel
            if (ViewModelBase.IsInDesignModeStatic) { return; }

            // check if feature is enabled
            if (this.Tag is ConfigurationOption configOption) { if (!configOption.HasFlag(ConfigurationOption.Sms)) return; }

            var viewModel = this.DataContext as CtrlSmsViewModel;
            if (viewModel == null) { return; }

            // Initialization errors are logged and sent to the message tile instead of being
            // rethrown, so a failure never stops the panel from being built.
            try
            {
                viewModel.Initialize();
            }
            catch (Exception exc) 
            {
                XPConfigLog.Main.ERROR(exc);
                // in case of exception forward it to the message tile where it will be displayed
                Messenger.Default.Send(new Exception(exc.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }

        /// <summary>
        /// The menu is rebuilt on every opening so it reflects the current commands. Disabled text
        /// boxes get no command menu.
        /// </summary>
        private void OnContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            if (a_sender is TextBox textBox && textBox.IsEnabled)
            {
                ControlHelper.CreateCommandsContextMenu(textBox, XPConfigModel.Instance.Main.CommandManager);

                if (textBox.ContextMenu != null)
                {
                    // This subscription is removed when the menu hides, so repeated openings do
                    // not stack handlers.
                    textBox.ContextMenu.IsVisibleChanged += this.CommandsMenuOnIsVisibleChanged;
                }
            }
        }

        /// <summary>
        /// Turns off the popup animation each time visibility changes, then unsubscribes once the
        /// menu hides.
        /// </summary>
        private void CommandsMenuOnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            var visible = (bool)a_args.NewValue;
            var contextMenu = a_sender as ContextMenu;
            // Parent is only a Popup while the menu is hosted in one; otherwise the animation
            // setting is skipped.
            var popup = contextMenu?.Parent as System.Windows.Controls.Primitives.Popup;
            
            if (popup != null)
            {
                popup.PopupAnimation = System.Windows.Controls.Primitives.PopupAnimation.None;
            }
                
            if (!visible && contextMenu != null)
            {
                contextMenu.IsVisibleChanged -= this.CommandsMenuOnIsVisibleChanged;
            }
        }

        /// <summary>
        /// Called when the control is loaded.
        /// </summary>
        private void OnLoaded(object a_sender, RoutedEventArgs a_e)
        {
            // The help text is set before the enabled-state handlers are attached.
            this.SetControlDescriptionForScreenReader();
            this.SetupFocusManagement();
        }

        /// <summary>
        /// Sets up focus-aware screen reader announcements.
        /// </summary>
        private void SetupFocusManagement()
        {
            // Loaded can fire more than once, for example when the control is re-added to the
            // tree. Each time it adds another IsEnabledChanged subscription, so announcements can
            // repeat.
            try
            {
                // Monitor focus changes to update screen reader context

                if (this.NotificationCallingNumberComboBox != null)
                {
                    this.NotificationCallingNumberComboBox.IsEnabledChanged += this.OnControlEnabledChanged;
                }
                
                if (this.SenderCallingNumberComboBox != null)
                {
                    this.SenderCallingNumberComboBox.IsEnabledChanged += this.OnControlEnabledChanged;
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles notification combo box loaded event.
        /// </summary>
        private void NotificationCallingNumberComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ComboBox comboBox)
                {
                    // The name is set before the toggle button is hidden, so the name the combo
                    // box exposes already includes the selection.
                    this.UpdateComboBoxAutomationName(comboBox, true);
                    // Hide ToggleButton from automation after XComboBox template is applied
                    this.HideToggleButtonFromAutomation(comboBox);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles sender combo box loaded event.
        /// </summary>
        private void SenderCallingNumberComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is ComboBox comboBox)
                {
                    this.UpdateComboBoxAutomationName(comboBox, false);
                    // Hide ToggleButton from automation after XComboBox template is applied
                    this.HideToggleButtonFromAutomation(comboBox);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Hides the ToggleButton from automation to prevent it from overriding the Name property.
        /// Applied after XComboBox template is fully initialized.
        /// </summary>
        private void HideToggleButtonFromAutomation(ComboBox comboBox)
        {
            try
            {
                // The tree is searched depth-first, so only the first ToggleButton and the first
                // TextBlock inside it are changed.
                if (comboBox == null) return;
                
                // Ensure the template is applied
                comboBox.ApplyTemplate();
                
                // Find the ToggleButton within the ComboBox template
                var toggleButton = this.FindVisualChild<System.Windows.Controls.Primitives.ToggleButton>(comboBox);
                if (toggleButton != null)
                {
                    // A single space rather than an empty string, which leaves a value that is
                    // actually set on the button.
                    System.Windows.Automation.AutomationProperties.SetName(toggleButton, " ");
                    System.Windows.Automation.AutomationProperties.SetAutomationId(toggleButton, " ");
                    
                    // Additional approach: Find the text display element in the ToggleButton and set its automation properties
                    var textBlock = this.FindVisualChild<TextBlock>(toggleButton);
                    // When nothing is selected, the TextBlock keeps the text the template gave it.
                    if (textBlock != null && comboBox.SelectedItem != null)
                    {
                        // Get the correctly appended text from the converter
                        var converter = this.TryFindResource("CallingNumberSourceToStringConverter") as IValueConverter;
                        if (converter != null)
                        {
                            var convertedText = converter.Convert(comboBox.SelectedItem, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;
                            if (!string.IsNullOrEmpty(convertedText))
                            {
                                // Set the displayed text to match converted text (with appended description)
                                textBlock.Text = convertedText;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Finds visual child element of specified type.
        /// </summary>
        private T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            // Depth-first, pre-order search: a direct child is tested before its own subtree, and
            // the first match wins. A null parent yields null.
            if (parent == null) return null;

            var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is T result)
                    return result;

                var descendant = this.FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }
            return null;
        }

        /// <summary>
        /// Handles control enabled state changes for screen reader announcements.
        /// </summary>
        private void OnControlEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                // Announcements only work through this control's own peer. When no peer exists
                // yet, for example with no UI Automation client attached, nothing is announced.
                if (!(sender is FrameworkElement element)) return;

                var automationPeer = UIElementAutomationPeer.FromElement(this) as CtrlSmsAutomationPeer;
                if (automationPeer == null) return;

                // Announce state change to screen reader
                var controlName = AutomationProperties.GetName(element);
                // e.NewValue holds the new IsEnabled value. The resource strings take the
                // control's automation name as argument {0}.
                var stateMessage = (bool)e.NewValue 
                    ? string.Format(Resource.ScreenReader_ControlEnabled, controlName)
                    : string.Format(Resource.ScreenReader_ControlDisabled, controlName);
                
                automationPeer.RaiseAutomationNotification(stateMessage);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles notification combo box selection changes.
        /// </summary>
        private void NotificationCallingNumberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox comboBox)
                {
                    this.UpdateComboBoxAutomationName(comboBox, true);
                    // Re-hide ToggleButton after selection change
                    this.HideToggleButtonFromAutomation(comboBox);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles sender combo box selection changes.
        /// </summary>
        private void SenderCallingNumberComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender is ComboBox comboBox)
                {
                    this.UpdateComboBoxAutomationName(comboBox, false);
                    // Re-hide ToggleButton after selection change
                    this.HideToggleButtonFromAutomation(comboBox);
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Updates combo box automation name to include selected item.
        /// </summary>
        private void UpdateComboBoxAutomationName(ComboBox comboBox, bool isNotification)
        {
            // The name is the fixed label, plus ", " and the converted selection when there is
            // one. For example, a label and a selection of "Office" give "label, Office". With no
            // selection, or empty converted text, only the label is used.
            try
            {
                if (comboBox == null) return;

                var baseName = isNotification 
                    ? Resource.ScreenReader_SmsNotificationCallingNumberComboBox
                    : Resource.ScreenReader_SmsSenderCallingNumberComboBox;
                
                // Add selected item to automation name
                if (comboBox.SelectedItem != null)
                {
                    // Convert selected item using converter to get proper text
                    var converter = this.TryFindResource("CallingNumberSourceToStringConverter") as IValueConverter;
                    if (converter != null)
                    {
                        var convertedText = converter.Convert(comboBox.SelectedItem, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;
                        if (!string.IsNullOrEmpty(convertedText))
                        {
                            baseName += ", " + convertedText;
                        }
                    }
                }

                // SetName replaces the whole name each time, so repeated selection changes do not
                // keep adding suffixes.
                AutomationProperties.SetName(comboBox, baseName);
                // Set ItemStatus to empty space to override any redundant "button" text from ToggleButton
                AutomationProperties.SetItemStatus(comboBox, " ");
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Sets overall control description for screen reader users.
        /// </summary>
        private void SetControlDescriptionForScreenReader()
        {
            try
            {
                var helpText = Resource.ScreenReader_SmsConfigurationControlDescription;
                AutomationProperties.SetHelpText(this, helpText);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles ComboBox keyboard interactions to announce state changes and provide proper navigation.
        /// </summary>
        private void ComboBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                if (!(a_sender is ComboBox comboBox)) return;

                // Handle Enter and Space keys to announce dropdown states
                if (a_e.Key == Key.Return || a_e.Key == Key.Space)
                {
                    // Only the opening is intercepted. Enter or Space on an open dropdown falls
                    // through to the normal ComboBox handling, which commits the choice.
                    if (!comboBox.IsDropDownOpen)
                    {
                        // About to open - announce that dropdown is opening
                        comboBox.IsDropDownOpen = true;
                        // Marking the key handled stops the ComboBox from toggling the dropdown a
                        // second time on the same key press.
                        a_e.Handled = true;
                        this.AnnounceComboBoxState(comboBox, true);
                    }
                }
                else if (a_e.Key == Key.Escape && comboBox.IsDropDownOpen)
                {
                    // Close dropdown and return focus to ComboBox
                    comboBox.IsDropDownOpen = false;
                    a_e.Handled = true;
                    this.AnnounceComboBoxState(comboBox, false);
                    // Focus goes back to the combo box itself, not to an item left behind in the
                    // closed popup.
                    comboBox.Focus();
                }
                // Handle arrow keys to optionally open dropdown and navigate
                else if (!comboBox.IsDropDownOpen)
                {
                    // Up and Down on a closed box open it instead of changing the selection
                    // directly, so the change is not made without the user seeing the list.
                    if (a_e.Key == Key.Up || a_e.Key == Key.Down)
                    {
                        // Allow arrow keys to open dropdown for navigation
                        comboBox.IsDropDownOpen = true;
                        a_e.Handled = true;
                        this.AnnounceComboBoxState(comboBox, true);
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Announces ComboBox open/close state to screen reader users.
        /// </summary>
        private void AnnounceComboBoxState(ComboBox comboBox, bool isOpen)
        {
            try
            {
                // Announcements go through the panel's peer, not the combo box's peer, so only
                // RaiseAutomationNotification is used.
                var automationPeer = UIElementAutomationPeer.FromElement(this) as CtrlSmsAutomationPeer;
                if (automationPeer == null) return;

                var comboBoxName = AutomationProperties.GetName(comboBox);
                var stateAnnouncement = isOpen 
                    ? string.Format(Resource.ScreenReader_ComboBoxOpened, comboBoxName)
                    : string.Format(Resource.ScreenReader_ComboBoxClosed, comboBoxName);

                automationPeer.RaiseAutomationNotification(stateAnnouncement);
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles notification combo box generator status changes to set automation name for dropdown items.
        /// </summary>
        private void NotificationCallingNumberComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                var generator = a_sender as ItemContainerGenerator;
                if (generator == null) return;

                // Containers only exist once generation has finished; other statuses are ignored.
                if (generator.Status != GeneratorStatus.ContainersGenerated) return;

                var comboBox = this.NotificationCallingNumberComboBox;
                if (comboBox?.Items == null) return;

                var converter = this.TryFindResource("CallingNumberSourceToStringConverter") as IValueConverter;
                if (converter == null) return;

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    var item = comboBox.Items[i];
                    // With virtualization, a container can be null for items that are not
                    // realized; those items keep their default names.
                    var container = generator.ContainerFromIndex(i) as DependencyObject;
                    if (container != null)
                    {
                        var automationText = converter.Convert(item, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;
                        if (!string.IsNullOrEmpty(automationText))
                        {
                            AutomationProperties.SetName(container, automationText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Handles sender combo box generator status changes to set automation name for dropdown items.
        /// </summary>
        private void SenderCallingNumberComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                var generator = a_sender as ItemContainerGenerator;
                if (generator == null) return;

                if (generator.Status != GeneratorStatus.ContainersGenerated) return;

                var comboBox = this.SenderCallingNumberComboBox;
                if (comboBox?.Items == null) return;

                var converter = this.TryFindResource("CallingNumberSourceToStringConverter") as IValueConverter;
                if (converter == null) return;

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    var item = comboBox.Items[i];
                    var container = generator.ContainerFromIndex(i) as DependencyObject;
                    if (container != null)
                    {
                        var automationText = converter.Convert(item, typeof(string), null, System.Globalization.CultureInfo.CurrentUICulture) as string;
                        if (!string.IsNullOrEmpty(automationText))
                        {
                            AutomationProperties.SetName(container, automationText);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
            }
        }

        /// <summary>
        /// Creates the custom automation peer for this control.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Supplies the peer that the announcement methods look up with FromElement.
            return new CtrlSmsAutomationPeer(this);
        }
    }
}
