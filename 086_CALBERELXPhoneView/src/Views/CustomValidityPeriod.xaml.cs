/*
 * Code-behind for a dialog window that adds keyboard and screen-reader support around its XAML
 * controls. The constructor hooks Loaded and Closed and subscribes to the time-stamp combo box's
 * container generator, and OnClosed removes all three. On load the window builds one accessible
 * description from the view model and a resource string. It then queues keyboard focus onto
 * TxtDate, or onto the first TextBox inside it. Preview key handlers let Enter and Space open a
 * closed drop-down, and each time the combo box finishes generating containers, their accessible
 * names are set from a converter's text.
 */
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace CALBEREL.XPhone.View.Views
{
    /// <summary>
    /// Interaction logic for CustomValidityPeriod.xaml
    /// </summary>
    public partial class CustomValidityPeriod : XWindow
    {
        #region [public methods]

        /// <summary>
        /// Ctor of CustomValidityPeriod
        /// </summary>
        public CustomValidityPeriod()
        {
            InitializeComponent();
            IsEnhancedAccessibility = MasterViewModel.Instance.IsEnhancedAccessibilityActivated;

            Loaded += OnLoaded;

            Closed += OnClosed;

            // Subscribe to ItemContainerGenerator status changes
            if (TimeStampComboBox != null)
            {
                // Named elements exist only after InitializeComponent, so this subscription must
                // follow it; the null check skips it when no such element is defined.
                TimeStampComboBox.ItemContainerGenerator.StatusChanged += TimeStampComboBox_StatusChanged;
            }
        }

        #endregion

        private void OnClosed(object sender, EventArgs e)
        {
            Loaded -= OnLoaded;
            Closed -= OnClosed;

            // Unsubscribe from event to avoid memory leaks
            if (TimeStampComboBox != null)
            {
                TimeStampComboBox.ItemContainerGenerator.StatusChanged -= TimeStampComboBox_StatusChanged;
            }
        }

        /// <summary>
        /// Default focus and set WindowDescription for screen reader.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            SetWindowDescriptionForScreenReader();

            // Focus is queued at Input priority rather than set directly, so it runs after the
            // Loaded handling returns, when the control's template parts can be searched in the
            // visual tree.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (TxtDate != null)
                {
                    TxtDate.Focus();

                    // Focusing the outer control can leave keyboard focus on a wrapper, so the
                    // first TextBox in its visual tree is focused instead, with a fallback to the
                    // outer control when none is found.
                    TextBox innerTextBox = FindVisualChild<TextBox>(TxtDate);
                    if (innerTextBox != null)
                    {
                        innerTextBox.Focus();
                        Keyboard.Focus(innerTextBox);
                    }
                    else
                    {
                        Keyboard.Focus(TxtDate);
                    }
                }
            }), DispatcherPriority.Input);
        }

        /// <summary>
        /// Sets the window description for screen readers.
        /// </summary>
        private void SetWindowDescriptionForScreenReader()
        {
            try
            {
                // If DataContext is not this view model type, no name or help text is set here.
                var viewModel = DataContext as CustomValidationPeriodViewModel;

                if (viewModel != null)
                {
                    // Get attributes from viewmodel/resources
                    string title = viewModel.Title ?? string.Empty;
                    string explanation = Properties.Resource.CustomValidationPeriod_Explanation;
                    string pattern = viewModel.AppointmentPattern?.Name ?? string.Empty;

                    // Example: title "A", explanation "B" and pattern name "C" give "A. B C"; a
                    // null title or pattern adds nothing, but the separators stay.
                    string windowDescription = $"{title}. {explanation} {pattern}";

                    // Set for screen reader
                    AutomationProperties.SetName(this, windowDescription);
                    // Name and help text get the same string, so a reader that announces either
                    // one hears the full description.
                    AutomationProperties.SetHelpText(this, windowDescription);
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: each child is tested before its own descendants and
        /// before later siblings, so the first match in that order wins. Example: children A (a
        /// Border holding TextBox X) and B (TextBox Y) yield X. Returns null for a null parent or
        /// when nothing matches.
        /// </summary>
        private static T FindVisualChild<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null) return null;

            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);

                if (child is T t)
                {
                    return t;
                }

                T result = FindVisualChild<T>(child);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Handles the PreviewKeyDown event for ComboBox to open the dropdown with Enter or Space key.
        /// </summary>
        /// <param name="a_sender">The sender (ComboBox).</param>
        /// <param name="a_e">The event arguments.</param>
        private void ComboBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                if (!(a_sender is ComboBox comboBox))
                    return;

                // PreviewKeyDown tunnels before the combo box handles the key itself; the key is
                // consumed only when the drop-down was closed, so Enter or Space on an open list
                // still reaches the combo box.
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
        /// Handles the PreviewKeyDown event for DatePicker to open the dropdown with Enter or Space key.
        /// </summary>
        /// <param name="a_sender">The sender (DatePicker).</param>
        /// <param name="a_e">The event arguments.</param>
        private void DatePicker_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                if (!(a_sender is DatePicker datePicker))
                    return;

                // Same rule as for the combo box: open only when closed, and consume the key only
                // then.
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

        // Handle ItemContainerGenerator status changed
        private void TimeStampComboBox_StatusChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                if (!(a_sender is ItemContainerGenerator generator))
                    return;

                // StatusChanged is raised for several generator states; containers can be fetched
                // by index only once generation has finished.
                if (generator.Status != GeneratorStatus.ContainersGenerated)
                    return;

                XComboBox comboBox = TimeStampComboBox;
                if (comboBox?.Items == null)
                    return;

                // The resource lookup walks up from this window to the application resources;
                // without the converter, no names are set.
                IValueConverter converter = TryFindResource("XpPresenceDurationToStringConverter") as IValueConverter;
                if (converter == null)
                    return;

                for (int i = 0; i < comboBox.Items.Count; i++)
                {
                    object item = comboBox.Items[i]; // predefined item

                    // ContainerFromIndex gives null for items without a generated container, and
                    // those items keep their existing name.
                    DependencyObject container = generator.ContainerFromIndex(i);
                    if (container != null)
                    {
                        // Converted with the current UI culture and no parameter; a non-string or
                        // empty result leaves that container's name unchanged.
                        string valueToString = converter.Convert(item, typeof(string), null, CultureInfo.CurrentUICulture) as string;

                        if (!string.IsNullOrEmpty(valueToString))
                        {
                            AutomationProperties.SetName(container, valueToString);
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
