/*
 * Window for setting presence data that, once loaded, puts keyboard focus into the date picker's
 * inner text box. It gives screen-reader names to the item containers of three combo boxes once
 * their containers have been generated, taking the text from a reflected Name property or from a
 * converter resource. Return or Space opens a closed combo box or date picker drop-down. Combo
 * boxes get no context menu, while enabled text boxes get one built from the application's command
 * manager. Every subscription made in the constructor is removed again in OnClosed, and exceptions
 * in the handlers are logged instead of propagated.
 */
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using CALBEREL.XPhone.ViewModel;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for ContactPresenceDataSetter.xaml
    /// </summary>
    public partial class ContactPresenceDataSetter : XWindow
    {
        public ContactPresenceDataSetter()
        {
            InitializeComponent();
            // OnClosed detaches both of these handlers as well as the three generator
            // subscriptions below.
            this.Loaded += OnLoaded;
            this.Closed += OnClosed;
            this.IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            // Each StatusChanged handler does nothing until its generator reports
            // ContainersGenerated, so subscribing before the items exist is harmless.
            if (PresenceStatusComboBox != null)
                PresenceStatusComboBox.ItemContainerGenerator.StatusChanged += PresenceStatusComboBox_StatusChanged;

            if (CmbForwardingActions != null)
                CmbForwardingActions.ItemContainerGenerator.StatusChanged += CmbForwardingActions_StatusChanged;

            if (PresenceTimeComboBox != null)
                PresenceTimeComboBox.ItemContainerGenerator.StatusChanged += PresenceTimeComboBox_StatusChanged;
        }

        /// <summary>
        /// Mirrors the constructor with the same null checks, so every handler attached there is
        /// detached here, including this Closed handler itself.
        /// </summary>
        private void OnClosed(object sender, EventArgs e)
        {
            this.Loaded -= OnLoaded;
            this.Closed -= OnClosed;
            if (PresenceStatusComboBox != null)
                PresenceStatusComboBox.ItemContainerGenerator.StatusChanged -= PresenceStatusComboBox_StatusChanged;

            if (CmbForwardingActions != null)
                CmbForwardingActions.ItemContainerGenerator.StatusChanged -= CmbForwardingActions_StatusChanged;

            if (PresenceTimeComboBox != null)
                PresenceTimeComboBox.ItemContainerGenerator.StatusChanged -= PresenceTimeComboBox_StatusChanged;
        }

        /// <summary>
        /// Focuses the DatePicker first, then searches its visual tree for the first TextBox so
        /// that typing goes straight into the date text. If the template contains no TextBox,
        /// keyboard focus falls back to the picker itself.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (DatePickerName != null)
            {
                DatePickerName.Focus();

                var textBox = FindVisualChild<TextBox>(DatePickerName);
                if (textBox != null)
                {
                    textBox.Focus();
                    // Focus is followed by an explicit Keyboard.Focus so that the text box is also
                    // the target of keyboard input.
                    Keyboard.Focus(textBox);
                }
                else
                {
                    Keyboard.Focus(DatePickerName);
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search in which each child is tested before its own descendants.
        /// With children A, whose subtree holds TextBox X, and B, itself a TextBox, the result is
        /// X, because A's whole subtree is searched before B is tested. A null parent or no match
        /// returns null.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
            {
                return null;
            }

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                    return child as T;

                var childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                    return childOfChild;
            }

            return null;
        }

        private void ComboBox_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            try
            {
                // Marking the event handled suppresses any context menu on the combo boxes that
                // use this handler.
                a_e.Handled = true;
                // no context menu
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        private void TextBox_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
        {
            try
            {
                // For a disabled text box or any other sender, the method returns and leaves the
                // event unhandled.
                if (a_sender is not TextBox textBox || !textBox.IsEnabled)
                {
                    return;
                }

                ControlHelper.CreateCommandsContextMenu(textBox, MasterViewModel.Instance.Model.Main.CommandManager);
                // The null check covers the case where no ContextMenu ends up attached to the text
                // box.
                if (textBox.ContextMenu != null)
                {
                    // This subscription is added on each opening and removed by
                    // ContextMenu_IsVisibleChanged when the menu hides, so handlers do not pile up
                    // across openings.
                    textBox.ContextMenu.IsVisibleChanged += ContextMenu_IsVisibleChanged;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// On every visibility change this turns off the animation of the hosting popup, so the
        /// menu appears without animation. Once the menu becomes hidden, the handler detaches
        /// itself, pairing with the subscription made in TextBox_ContextMenuOpening.
        /// </summary>
        private void ContextMenu_IsVisibleChanged(object a_sender, DependencyPropertyChangedEventArgs a_args)
        {
            var isOpen = (bool)a_args.NewValue;
            var menu = a_sender as ContextMenu;
            if (menu?.Parent is Popup parent)
            {
                parent.PopupAnimation = PopupAnimation.None;
            }

            if (!isOpen && menu != null)
            {
                menu.IsVisibleChanged -= ContextMenu_IsVisibleChanged;
            }
        }

        private void ComboBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                var comboBox = a_sender as ComboBox;
                if (comboBox == null)
                {
                    return;
                }

                // Handled is set only when the drop-down is actually opened here. If it is already
                // open, the key passes through to the combo box's own handling.
                if (a_e.Key == Key.Return || a_e.Key == Key.Space)
                {
                    if (!comboBox.IsDropDownOpen)
                    {
                        comboBox.IsDropDownOpen = true;
                        a_e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Follows the same rule as the combo box handler: Return or Space opens a closed calendar
        /// drop-down and consumes the key, otherwise the key is left to the DatePicker.
        /// </summary>
        private void DatePicker_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                var datePicker = a_sender as DatePicker;
                if (datePicker == null)
                {
                    return;
                }

                if (a_e.Key == Key.Return || a_e.Key == Key.Space)
                {
                    if (!datePicker.IsDropDownOpen)
                    {
                        datePicker.IsDropDownOpen = true;
                        a_e.Handled = true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Runs on every generator status change. For each item whose container is a ComboBoxItem,
        /// it reads a public Name property through reflection, so an item of any type with a
        /// non-empty string Name gets that text as its automation name. Items without such a
        /// property keep their default name.
        /// </summary>
        private void PresenceStatusComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (a_sender is not ItemContainerGenerator generator)
                {
                    return;
                }

                // At earlier statuses the containers do not exist yet, so ContainerFromIndex would
                // have nothing to return.
                if (generator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                // Ensure the combo box and its items are not null
                var comboBox = PresenceStatusComboBox;
                if (comboBox?.Items == null)
                {
                    return;
                }

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    var itemObj = comboBox.Items[i];
                    // Indexes without a generated container yield null here and are skipped.
                    if (generator.ContainerFromIndex(i) is ComboBoxItem comboBoxItem)
                    {
                        var nameProp = itemObj?.GetType().GetProperty("Name");
                        if (nameProp != null && nameProp.GetValue(itemObj) is string name && !string.IsNullOrEmpty(name))
                        {
                            AutomationProperties.SetName(comboBoxItem, name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Same flow as the presence status handler, but the name comes from a converter resource
        /// found through TryFindResource. If that resource is missing or is not an IValueConverter,
        /// no names are set.
        /// </summary>
        private void CmbForwardingActions_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (a_sender is not ItemContainerGenerator generator)
                {
                    return;
                }

                if (generator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                // Ensure the combo box and its items are not null
                var comboBox = CmbForwardingActions;
                if (comboBox?.Items == null)
                {
                    return;
                }

                if (TryFindResource("AupCallForwardingActionToStringConverter") is not IValueConverter converter)
                {
                    return;
                }

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    var itemObj = comboBox.Items[i];
                    if (generator.ContainerFromIndex(i) is ComboBoxItem comboBoxItem)
                    {
                        // A converter result that is not a string becomes null through the as cast
                        // and is then skipped by the empty check.
                        string name = converter.Convert(itemObj, typeof(string), null, CultureInfo.CurrentUICulture) as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            AutomationProperties.SetName(comboBoxItem, name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Uses the same steps with a duration converter resource. Unlike the other two handlers,
        /// it accepts any generated container, not only a ComboBoxItem.
        /// </summary>
        private void PresenceTimeComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (a_sender is not ItemContainerGenerator generator)
                {
                    return;
                }

                if (generator.Status != GeneratorStatus.ContainersGenerated)
                {
                    return;
                }

                // Ensure the combo box and its items are not null
                var comboBox = PresenceTimeComboBox;
                if (comboBox?.Items == null)
                {
                    return;
                }

                if (TryFindResource("XpPresenceDurationToStringConverter") is not IValueConverter converter)
                {
                    return;
                }

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    var itemObj = comboBox.Items[i];
                    var container = generator.ContainerFromIndex(i);
                    if (container != null)
                    {
                        string name = converter.Convert(itemObj, typeof(string), null, CultureInfo.CurrentUICulture) as string;
                        if (!string.IsNullOrEmpty(name))
                        {
                            // AutomationProperties.SetName takes any DependencyObject, which is
                            // why the container needs no cast here.
                            AutomationProperties.SetName(container, name);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }
    }
}
