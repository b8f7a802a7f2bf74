/*
 * Code-behind for a contact card control that exposes an IReadOnlyList of XPCommand through the
 * MediaButtons dependency property and handles input on a contact button and a combo box. Pressing
 * Enter or Space on the contact button, clicking it while it has keyboard focus, or
 * double-clicking it all open the contact details through the bound ContactCardViewModel, passing
 * the nearest ancestor window. The combo box gets its own preview key handling that opens and
 * closes its dropdown. SmartDispose passes disposal on to the ActionsControl element.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using CALBEREL.Atlas;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Views
{
    public partial class CtrlContactCardMediaButtons : UserControl, IATSmartDisposable
    {
        /// <summary>
        /// Registered without metadata, so the default value is null and no change callback runs.
        /// </summary>
        public static readonly DependencyProperty MediaButtonsProperty = DependencyProperty.Register(nameof(MediaButtons), typeof(IReadOnlyList<XPCommand>), typeof(CtrlContactCardMediaButtons));

        public CtrlContactCardMediaButtons()
        {
            this.InitializeComponent();
        }

        public IReadOnlyList<XPCommand> MediaButtons
        {
            get { return (IReadOnlyList<XPCommand>)GetValue(MediaButtonsProperty); }
            set { SetValue(MediaButtonsProperty, value); }
        }

        private void ContactButton_OnClick(object a_sender, RoutedEventArgs a_e)
        {
            try
            {
                // Opening needs a routed event and the sender holding keyboard focus; a click on a
                // button without focus does nothing here.
                if (a_e.RoutedEvent != null && Keyboard.FocusedElement == a_sender)
                {
                    OpenContactDetails();
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(exc);
            }
        }

        private void ContactButton_OnPreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e)
        {
            try
            {
                // ClickCount is 2 on the second press of a double click; the preview event is not
                // marked handled, so the button still receives it.
                if (a_e.ClickCount == 2)
                {
                    DoubleClick();
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(exc);
            }
        }

        private void ContactButton_OnKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                if (a_e.Key == Key.Return || a_e.Key == Key.Space)
                {
                    OpenContactDetails();
                    // Handled stops the key from routing further once the details were opened.
                    a_e.Handled = true;
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(exc);
            }
        }

        /// <summary>
        /// Handles keyboard events on the ComboBox to ensure proper keyboard navigation.
        /// Opens the dropdown with Space, Enter or Down and closes it with Escape.
        /// </summary>
        private void ComboContactSource_OnPreviewKeyDown(object a_sender, KeyEventArgs a_e)
        {
            try
            {
                var comboBox = a_sender as ComboBox;
                if (comboBox == null)
                    return;

                // Handling depends on the dropdown state: a closed box opens on the keys below, an
                // open box reacts only to Escape and leaves all other keys to the ComboBox.
                if (!comboBox.IsDropDownOpen)
                {
                    // Allow Space, Enter, or Alt+Down Arrow to open the dropdown
                    if (a_e.Key == Key.Space || a_e.Key == Key.Return ||
                        (a_e.Key == Key.Down && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt))
                    {
                        comboBox.IsDropDownOpen = true;
                        a_e.Handled = true;
                    }
                    // When dropdown is collapsed and Down arrow is pressed, open it
                    else if (a_e.Key == Key.Down)
                    {
                        // Plain Down opens too, so Down opens the dropdown with or without Alt.
                        comboBox.IsDropDownOpen = true;
                        a_e.Handled = true;
                    }
                }
                else
                {
                    // When dropdown is open, Escape closes it without focus loss
                    if (a_e.Key == Key.Escape)
                    {
                        // Handled keeps Escape from reaching other handlers once this closes the
                        // dropdown.
                        comboBox.IsDropDownOpen = false;
                        a_e.Handled = true;
                    }
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(exc);
            }
        }

        private void OpenContactDetails()
        {
            // The ancestor window may be null; a DataContext that is not a ContactCardViewModel
            // makes the call a no-op.
            var window = this.FindVisualAncestor<Window>();
            var contactCardViewModel = this.DataContext as ContactCardViewModel;

            contactCardViewModel?.OpenContactDetails(window);
        }

        private void DoubleClick()
        {
            // Same lookup and call as OpenContactDetails, so a double click ends in the same
            // details view as a focused click or key press.
            var window = this.FindVisualAncestor<Window>();
            var contactCardViewModel = this.DataContext as ContactCardViewModel;
            contactCardViewModel?.OpenContactDetails(window);
        }

        public void SmartDispose()
        {
            this.ActionsControl.SafeDispose();
        }
    }
}
