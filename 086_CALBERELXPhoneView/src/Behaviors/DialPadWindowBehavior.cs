/*
 * Turns keyboard text typed into a dial pad window into key presses and clears the window's
 * phone-number box once it becomes editable. OnAttached hooks the window's Loaded and TextInput
 * events. Each recognised key briefly enlarges the matching key label and then passes the typed
 * character to PressKeyCommand. Loaded registers a value-changed listener on the IsReadOnly
 * property of TxtPhoneNumber, and that listener clears the box's text whenever it turns editable.
 * OnDetaching undoes these subscriptions and clears the window's DataContext.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.View.Views;
using Microsoft.Xaml.Behaviors;

namespace CALBEREL.XPhone.View.Behaviors
{
    public sealed class DialPadWindowBehavior : Behavior<DialPadWindow>
    {
        #region Properties

        #region Commands

        /// <summary>
        /// Bound command that receives the typed key as a one-character string; while it is null,
        /// typed text is ignored completely, and no key is highlighted either.
        /// </summary>
        public ICommand PressKeyCommand { get; set; }

        #endregion

        #endregion
        #region Methods

        #region Overridden Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            Log.Write.TRACE("DialPadBehavior OnAttached...");
            if (AssociatedObject != null)
            {
                AssociatedObject.Loaded += OnAssociatedObjectLoaded;
                AssociatedObject.TextInput += DialPad_TextInput;
            }
        }

        /// <summary>
        /// Runs on the UI thread for each TextInput event of the window; the command runs only
        /// after the awaited 300 ms key highlight has finished.
        /// </summary>
        private async void DialPad_TextInput(Object a_sender, TextCompositionEventArgs a_e)
        {
            try
            {
                if (AssociatedObject != null && PressKeyCommand != null)
                {
                    // Only the digits 0 to 9, "*" and "#" are accepted; any other text returns
                    // early through the default branch, without a highlight or a command call.
                    switch (a_e.Text)
                    {
                        case "1":
                            // Finds the CtrlDialPad inside the window on each press to get the
                            // TextBlock label for the key.
                            var ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text1);
                            break;

                        case "2":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text2);
                            break;

                        case "3":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text3);
                            break;

                        case "4":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text4);
                            break;

                        case "5":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text5);
                            break;

                        case "6":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text6);
                            break;

                        case "7":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text7);
                            break;

                        case "8":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text8);
                            break;

                        case "9":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text9);
                            break;

                        case "*":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.TextStar);
                            break;

                        case "0":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.Text0);
                            break;

                        case "#":
                            ctrlDialPad = AssociatedObject.FindVisualChild<CtrlDialPad>();
                            await HighlightElement(ctrlDialPad.TextDiez);
                            break;

                        default:
                            return;
                    }
                    // Passes the raw typed text, for example "#", to the command once the
                    // highlight has completed.
                    PressKeyCommand.Execute(a_e.Text);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the lookup, highlight or command are logged here, so they do not
                // escape the async void handler.
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Adds 2 to the font size and later subtracts 2, so rapid repeats still return to the
        /// original size: 12 becomes 14, then 16, and then steps back down to 12.
        /// </summary>
        private async Task HighlightElement(TextBlock a_control)
        {
            a_control.FontSize += 2;
            await Task.Delay(300);
            a_control.FontSize -= 2;
        }

        protected override void OnDetaching()
        {
            Log.Write.TRACE("DialPadBehavior OnDetaching...");
            if (AssociatedObject != null)
            {
                // Drops the window's binding source before its event handlers are removed.
                AssociatedObject.DataContext = null;
                AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
                AssociatedObject.TextInput -= DialPad_TextInput;
                // Unregisters the IsReadOnly listener that OnAssociatedObjectLoaded registered on
                // the same TxtPhoneNumber box.
                var descriptor = DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox));
                descriptor.RemoveValueChanged(AssociatedObject.CtrlDialPad.TxtPhoneNumber, OnTextBoxIsReadOnlyChanged);
            }
            base.OnDetaching();
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Waits for the window to load before hooking IsReadOnly changes on the TxtPhoneNumber box
        /// of the window's CtrlDialPad.
        /// </summary>
        private void OnAssociatedObjectLoaded(Object a_sender, RoutedEventArgs a_args)
        {
            if (AssociatedObject != null)
            {
                var descriptor = DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox));
                descriptor.AddValueChanged(AssociatedObject.CtrlDialPad.TxtPhoneNumber, OnTextBoxIsReadOnlyChanged);
            }
        }

        /// <summary>
        /// Called on each IsReadOnly change; a change to read-only is ignored.
        /// </summary>
        private void OnTextBoxIsReadOnlyChanged(Object a_sender, EventArgs a_args)
        {
            if (AssociatedObject != null)
            {
                if (a_sender is TextBox textbox)
                {
                    if (!textbox.IsReadOnly)
                    {
                        // Unlike closing the whole pad, this only empties the number box, so the
                        // window stays open with a blank editable field.
                        textbox.Text = "";
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
