/*
 * Turns keyboard text typed into a dial pad into key presses and closes the pad once its
 * phone-number box becomes editable. OnAttached hooks the pad's Loaded and TextInput events. Each
 * recognised key briefly enlarges the matching key label and then passes the typed character to
 * PressKeyCommand. Loaded registers a value-changed listener on the IsReadOnly property of the
 * pad's TxtPhoneNumber box, and that listener closes the pad whenever the box turns editable.
 * OnDetaching undoes these subscriptions and clears the pad's DataContext.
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
    public sealed class DialPadBehavior : Behavior<DialPad>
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
        /// Runs on the UI thread for each TextInput event; the key feedback is awaited first, so
        /// the command runs about 300 ms after the keystroke.
        /// </summary>
        private async void DialPad_TextInput(Object a_sender, TextCompositionEventArgs a_e)
        {
            try
            {
                if (AssociatedObject != null && PressKeyCommand != null)
                {
                    // Only the digits 0 to 9, "*" and "#" are accepted; the default branch returns
                    // early, so any other text, such as "a" or "12", neither highlights a key nor
                    // reaches the command.
                    switch (a_e.Text)
                    {
                        case "1":
                            // Looks up the pad's inner CtrlDialPad each time to reach the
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
                    // Reached only after a matching case has finished its highlight, with the raw
                    // typed text as the parameter.
                    PressKeyCommand.Execute(a_e.Text);
                }
            }
            catch (Exception ex)
            {
                // Because the handler is async void, catching here keeps exceptions from the
                // lookup, highlight or command from escaping; they are only logged.
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// Changes the size relatively, so overlapping presses still end at the starting size: from
        /// 14, two quick presses give 16 and then 18, and the two delayed decrements bring it back
        /// to 14.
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
                // Clears the binding source before the event handlers are removed.
                AssociatedObject.DataContext = null;
                AssociatedObject.Loaded -= OnAssociatedObjectLoaded;
                AssociatedObject.TextInput -= DialPad_TextInput;
                // Removes the same IsReadOnly listener that OnAssociatedObjectLoaded added, so the
                // descriptor no longer calls back into this behavior.
                var descriptor = DependencyPropertyDescriptor.FromProperty(TextBox.IsReadOnlyProperty, typeof(TextBox));
                descriptor.RemoveValueChanged(AssociatedObject.CtrlDialPad.TxtPhoneNumber, OnTextBoxIsReadOnlyChanged);
            }
            base.OnDetaching();
        }
        #endregion

        #region Event Handling

        /// <summary>
        /// Registers the IsReadOnly listener when the pad loads, not when the behavior attaches,
        /// and targets the TxtPhoneNumber box of the pad's CtrlDialPad.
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
        /// Called on each IsReadOnly change in either direction; only the change to editable acts.
        /// </summary>
        private void OnTextBoxIsReadOnlyChanged(Object a_sender, EventArgs a_args)
        {
            if (AssociatedObject != null)
            {
                if (a_sender is TextBox textbox)
                {
                    if (!textbox.IsReadOnly)
                    {
                        // Closing the pad here means an editable number box ends the dial pad
                        // session.
                        AssociatedObject.Close();
                    }
                }
            }
        }

        #endregion

        #endregion
    }
}
