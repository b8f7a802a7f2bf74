using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewModels;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.XPhone.Model.Extensions;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaction logic for CtrlPresenceProfiles.xaml
    /// </summary>
    internal partial class CtrlPresenceProfiles : UserControl
    {
        #region Construction

        /// <summary>
        /// Standard constructor
        /// </summary>
        public CtrlPresenceProfiles()
        {
            // The generator handlers are attached after InitializeComponent because FindName can
            // only resolve the named combo boxes once the XAML is loaded; a missing name silently
            // skips the handler.
            InitializeComponent();
            InitializeViewModel();

            // Add status change
            if (FindName("ForwardingComboBox") is ComboBox forwardingComboBox)
            {
                forwardingComboBox.ItemContainerGenerator.StatusChanged += ForwardingComboBox_StatusChanged;
            }

            // Add status change
            if (FindName("AgentActionIdsComboBox") is ComboBox agentActionIdsComboBox)
            {
                agentActionIdsComboBox.ItemContainerGenerator.StatusChanged += AgentActionIdsComboBox_StatusChanged;
            }
        }

        /// <summary>
        /// Initializes he viemwodel for this view
        /// </summary>
        private async void InitializeViewModel()
        {
            try
            {
                // Get the view model
                if (!(DataContext is CtrlPresenceProfilesViewModel vm))
                {
                    return;
                }
                // The view model finishes initializing after the constructor returns, so other
                // handlers may see it before it is ready.
                await vm.Initialize();
            }
            catch (Exception ex)
            {
                XPConfigLog.Main.ERROR(ex);
                Messenger.Default.Send(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
            }
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Processes creation of the context menu
        /// </summary>
        private void TextBox_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            try
            {
                // Copy/Paste popup
                if (!(a_sender is XTextBox textBox) ||
                    (!textBox.IsEnabled))
                {
                    return;
                }
                ControlHelper.CreateCommandsContextMenu(textBox, XPConfigModel.Instance.Main.CommandManager);

                // Context menus do not close on scrolling
                if (textBox.ContextMenu != null)
                {
                    // The handler is attached every time the menu opens, and it removes itself
                    // when the menu hides, so it does not pile up across openings.
                    textBox.ContextMenu.IsVisibleChanged += ContextMenu_IsVisibleChanged;
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Handles the visibility change of the context menu view: Disable the popup animation
        /// </summary>
        /// <param name="a_sender">The sender of this event</param>
        /// <param name="a_args">The event args</param>
        private void ContextMenu_IsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            // Check the state of the context menu
            bool isOpen = (bool)a_args.NewValue;

            // Context menus do not close on scrolling
            if (a_sender is ContextMenu contextMenu &&
                contextMenu.Parent is Popup popup)
            {
                // Disable the PopUp animation (otherwise, the context menu does not show at all)
                popup.PopupAnimation = PopupAnimation.None;
            }

            // Remove the event handler if the menu closes
            if (!isOpen && a_sender is ContextMenu)
            {
                ((ContextMenu)a_sender).IsVisibleChanged -= ContextMenu_IsVisibleChanged;
            }
        }
        #endregion

        #region Event handling

        /// <summary>
        /// Handles the IsEnabledChanged event for the sub combo box on the ForwardingComboBox
        /// </summary>
        private void ForwardingSubComboBox_IsEnabledChanged(object a_sender, DependencyPropertyChangedEventArgs a_e)
        {
            // The inner TextBox exists only after the template is applied, so the context menu is
            // set when enabled-state changes rather than in the constructor.
            SetComboBoxContextMenu(ForwardingSubComboBox);
        }

        /// <summary>
        /// Handles the IsEnabledChanged event for the sub combo box on the AgentActionIdsComboBox
        /// </summary>
        private void AgentActionIdsSubComboBox_IsEnabledChanged(object a_sender, DependencyPropertyChangedEventArgs a_e)
        {
            SetComboBoxContextMenu(AgentActionIdsSubComboBox);
        }

        /// <summary>
        /// Sets our own context menu on the inner textbox of the given combobox
        /// </summary>
        /// <param name="a_comboBox">The combobox whose textbox inside should get our own context menu</param>
        private void SetComboBoxContextMenu(ComboBox a_comboBox)
        {
            try
            {
                // Add context menu to SubSelectionComboBox
                if (a_comboBox.FindVisualChild<TextBox>() is TextBox subTextBox &&
                    subTextBox.ContextMenu == null)
                {
                    subTextBox.ContextMenu = new CommandsContextMenu();
                    subTextBox.ContextMenuOpening += TextBox_ContextMenuOpening;
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Handles the PreviewKeyDown event for the ForwardingComboBox
        /// </summary>
        private void ComboBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                // Sanity check
                if (!(a_sender is ComboBox comboBox))
                {
                    return;
                }

                // pressing shift + tab focuses on previous control, pressing (shift +) tab doesn't add any tabs to the textbox part
                if (a_e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift && comboBox.IsEditable && !comboBox.IsDropDownOpen)
                {
                    comboBox.MoveFocus(new TraversalRequest(FocusNavigationDirection.Previous));
                    a_e.Handled = true;
                    return;
                }
                // open the ComboBox's dropdown with enter or space
                if (a_e.Key == Key.Return || a_e.Key == Key.Space)
                {
                    // bugfix: space key gets handled correctly, but it still reaches the TextBox and changes the selection of the shown items
                    // this disables that behavior
                    if (!comboBox.IsDropDownOpen)
                    {
                        comboBox.IsDropDownOpen = true;
                        a_e.Handled = true;
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Handles the StatusChanged event for the ForwardingComboBox
        /// </summary>
        private void ForwardingComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                // Sanity check
                if (!(a_sender is ItemContainerGenerator containerGenerator))
                {
                    return;
                }

                // Apply only, if containers have been generated
                if (containerGenerator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                // Get a hard look on the combo box
                XComboBox comboBox = ForwardingComboBox;
                if (comboBox?.Items == null)
                {
                    return;
                }

                // Get converters
                if (!(TryFindResource("AupCallForwardingActionToStringConverter") is IValueConverter forwardingActionConverter))
                {
                    return;
                }

                // Add outer name
                for (int index = 0; index < comboBox.Items.Count; index++)
                {
                    // Get item an appropriate container
                    object item = comboBox.Items[index];
                    // Virtualized or not yet realized items have no container and keep no
                    // accessible name until the next generation pass.
                    if (!(containerGenerator.ContainerFromIndex(index) is ComboBoxItem comboBoxItem))
                    {
                        continue;
                    }

                    // Convert to name and set it to the automation properties
                    if (forwardingActionConverter.Convert(item, typeof(string), null, CultureInfo.CurrentUICulture) is string name &&
                        !string.IsNullOrEmpty(name))
                    {
                        AutomationProperties.SetName(comboBoxItem, name);
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
            }
        }

        /// <summary>
        /// Handles the StatusChanged event for the AgentActionIdsComboBox
        /// </summary>
        private void AgentActionIdsComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                // Sanity check
                if (!(a_sender is ItemContainerGenerator containerGenerator))
                {
                    return;
                }

                // Apply only, if containers have been generated
                if (containerGenerator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                // Get a hard look on the combo box
                XComboBox comboBox = AgentActionIdsComboBox;
                if (comboBox?.Items == null)
                {
                    return;
                }

                // Get converters
                if (!(TryFindResource("AupAgentStateActionToStringConverter") is IMultiValueConverter agentStateActionConverter))
                {
                    return;
                }
                // The agent action label depends on whether the provider is a call center, so
                // without the view model no names are set.
                if (!(DataContext is CtrlPresenceProfilesViewModel viewModel))
                {
                    return;
                }

                // Add outer name
                for (int index = 0; index < comboBox.Items.Count; index++)
                {
                    // Get item an appropriate container
                    object item = comboBox.Items[index];
                    if (!(containerGenerator.ContainerFromIndex(index) is ComboBoxItem comboBoxItem))
                    {
                        continue;
                    }

                    // Convert to name and set it to the automation properties
                    if (agentStateActionConverter.Convert(new object[] { item, viewModel.IsProviderCallCenter }, typeof(string), null, CultureInfo.CurrentUICulture) is string name &&
                        !string.IsNullOrEmpty(name))
                    {
                        AutomationProperties.SetName(comboBoxItem, name);
                    }
                }
            }
            catch (Exception e)
            {
                XPConfigLog.Main.ERROR(e);
            }
        }
        #endregion
    }
}
