using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.Classes;
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for ForwardingConfiguration.xaml
    /// </summary>
    public partial class ForwardingConfiguration : XWindow
    {
        #region [public methods]

        /// <summary>
        /// Ctor of ForwardingConfiguration
        /// </summary>
        public ForwardingConfiguration()
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            Loaded += OnLoaded;
            PreviewKeyDown += OnPreviewKeyDown;
        }

        /// <summary>
        /// set initial focus on ListBoxItem when window is shown
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Focus goes to the first option only when its container has already been generated.
            if (OptionsList.Items.Count > 0)
            {
                if (OptionsList.ItemContainerGenerator.ContainerFromIndex(0) is ListBoxItem item)
                {
                    item.Focus();
                }
            }
        }

        /// <summary>
        /// Handle Escape key to close the window.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Only a plain Escape closes the window; combinations with modifier keys are passed
            // through.
            if (e.Key == Key.Escape && e.KeyboardDevice.Modifiers == ModifierKeys.None)
            {
                Close();
                e.Handled = true;
            }
        }

        #endregion

        /// <summary>
        /// Open the dropdown list when the Enter or Space key is pressed.
        /// </summary>
        private void ComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is ComboBox comboBox)) return;

            if (e.Key == Key.Return || e.Key == Key.Space)
            {
                if (!comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = true;
                    e.Handled = true;

                }
            }
            else if (e.Key == Key.Escape)
            {
                if (comboBox.IsDropDownOpen)
                {
                    comboBox.IsDropDownOpen = false;
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Dispose the resources.
        /// </summary>
        /// <param name="e">event arguments.</param>
        protected override void OnClosed(EventArgs e)
        {
            Loaded -= OnLoaded;
            PreviewKeyDown -= OnPreviewKeyDown;
            FrameworkElement element = this as FrameworkElement;
            // The view model is cleaned up before base.OnClosed raises the Closed event.
            element.CleanUpViewModel();

            base.OnClosed(e);
        }

        /// <summary>
        /// Handles the ContextMenuOpening event of the TextBox control.
        /// </summary>
        /// <param name="a_sender">The event source.</param>
        /// <param name="a_e">The event data.</param>
        private void TextBox_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            try
            {
                if (!(a_sender is XComboBox comboBox))
                    return;

                // The cast throws if the template element is not a TextBox; the catch block logs
                // that case.
                var textBox = (TextBox)comboBox.Template.FindName("PART_EditableTextBox", comboBox);

                if (textBox == null || !textBox.IsEnabled)
                    return;

                ControlHelper.CreateCommandsContextMenu(textBox, MasterViewModel.Instance.Model.Main.CommandManager);

                // Register an event handler that will determine when the context menu closes
                if (textBox.ContextMenu != null)
                {
                    // The handler removes itself when the menu hides, so subscribing on every
                    // opening does not pile up handlers.
                    textBox.ContextMenu.IsVisibleChanged += ContextMenu_IsVisibleChanged;
                }
            }
            catch (Exception e)
            {
                Log.Write.ERROR(e);
            }
        }

        /// <summary>
        /// Turns off the popup animation of the context menu and unregisters the handler once the menu is closed
        /// </summary>
        /// <param name="a_sender">Sender is the context menu</param>
        /// <param name="a_args">parameters</param>
        private void ContextMenu_IsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            bool isOpen = (bool)a_args.NewValue;
            ContextMenu contextMenu = a_sender as ContextMenu;
            Popup popup = contextMenu?.Parent as Popup;

            if (popup != null)
            {
                // Popup animation is turned off every time visibility changes, whether the menu is
                // opening or closing.
                popup.PopupAnimation = PopupAnimation.None;
            }

            if (!isOpen && contextMenu != null)
            {
                contextMenu.IsVisibleChanged -= ContextMenu_IsVisibleChanged;
            }
        }

        /// <summary>
        /// Sets the <see cref="ForwardingConfigurationOption.ForwardingNumberIsEmpty"/> ok
        /// Event has to be marked as handled to ignore bubbling up, because a custom TextBoxChanged event is
        /// raised from the 'ForwardingValues'-Combobox (see xaml).
        /// </summary>
        /// <param name="a_sender"></param>
        /// <param name="a_e"></param>
        private void TextBoxBase_OnTextChanged(object a_sender, TextChangedEventArgs a_e)
        {
            // The event is marked handled before the checks, so it never bubbles up, even when the
            // source is not inside an option.
            a_e.Handled = true;

            if (a_e.OriginalSource is TextBox { } textbox)
            {
                if (textbox.FindVisualAncestor<ListBoxItem>() is { } listBoxItem)
                {
                    if (listBoxItem.Content is ForwardingConfigurationOption { } forwaringOption)
                    {
                        // An option counts as empty only when its TextBox text has zero length;
                        // whitespace counts as a number.
                        if (textbox.Text.Length > 0)
                            forwaringOption.ForwardingNumberIsEmpty = false;
                        else
                            forwaringOption.ForwardingNumberIsEmpty = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sets the <see cref="ForwardingConfigurationOption.ForwardingNumberIsEmpty"/> ok
        /// </summary>
        /// <param name="a_sender">ForwardingValues-Combobox</param>
        /// <param name="a_e"></param>
        private void ForwardingValuesCombobox_OnIsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_e)
        {
            if (a_sender is ComboBox { } combobox)
            {
                if (combobox.FindVisualAncestor<ListBoxItem>() is { } listBoxItem)
                {
                    if (listBoxItem.Content is ForwardingConfigurationOption { } forwaringOption)
                    {
                        // A hidden combobox never marks its option as empty, so only visible
                        // target fields can report a missing number.
                        if ((combobox.Visibility == Visibility.Visible && string.IsNullOrEmpty(combobox.Text)))
                            forwaringOption.ForwardingNumberIsEmpty = true;
                        else
                            forwaringOption.ForwardingNumberIsEmpty = false;


                        // The automation name and help text are set again every time the combobox
                        // becomes visible.
                        if ((combobox.Visibility == Visibility.Visible))
                        {
                            AutomationProperties.SetName(combobox, Properties.Resource.ScreenReader_ForwardingConfigurationTargetNumber);
                            AutomationProperties.SetHelpText(combobox, Properties.Resource.ScreenReader_ForwardingConfigurationTargetNumberHelpText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// automation peer for better contact properties
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new ForwardingConfigurationAutomationPeer(this);
        }
    }
}
