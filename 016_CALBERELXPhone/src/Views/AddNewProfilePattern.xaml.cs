using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.ViewModels;

namespace CALBEREL.XPhone.Views
{
    /// <summary>
    /// Interaktionslogik für AddNewProfilePattern.xaml
    /// </summary>
    /// 
    internal partial class AddNewProfilePattern : XWindow
    {
        #region [public] *** [ ctor ] ***

        public AddNewProfilePattern()
        {
            this.InitializeComponent();

            // The accessibility setting is read once, at construction, so it is already known when
            // OnLoaded runs.
            this.IsEnhancedAccessibility = AccessibilityHelper.IsEnhancedAccessibilityActivated();

            this.Loaded += new System.Windows.RoutedEventHandler(this.OnLoaded);

            this.PreviewKeyDown += this.OnPreviewKeyDown;
        }

        #endregion

        #region [private] {event handler}

        /// <summary>
        /// Handles the Loaded event of the UserControl control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.PatternNameTextBox?.Focus();

            // Focus() alone may only set logical focus. Keyboard.Focus also moves keyboard focus,
            // which screen reader users rely on.
            if (this.IsEnhancedAccessibility && this.PatternNameTextBox != null)
            {
                System.Windows.Input.Keyboard.Focus(this.PatternNameTextBox);
            }
        }

        /// <summary>
        /// Check if escape key pressed to close the window properly.
        /// Check whether alt-C is pressed either, because the XWindow can only handle when the window is in focus.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Input.KeyEventArgs" /> instance containing the event data.</param>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Setting DialogResult closes a window shown with ShowDialog. Marking the key
                // handled stops it from reaching child controls.
                this.DialogResult = false;
                e.Handled = true;
            }
            else if((e.Key == Key.System ? e.SystemKey : e.Key) == Key.C && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Alt+C cancels the same way as Escape, because the XWindow's own handling only
                // works while the window has focus.
                this.DialogResult = false;
                e.Handled = true;
            }
            else if ((e.Key == Key.System ? e.SystemKey : e.Key) == Key.O && (Keyboard.Modifiers & ModifierKeys.Alt) == ModifierKeys.Alt)
            {
                // Perform the OK action if the OK button can be executed
                if (this.OkButton?.Command?.CanExecute(this) ?? false)
                {
                    // The OK button's command runs only when CanExecute allows it. This is the
                    // same command a click would run.
                    this.OkButton.Command.Execute(this);
                }

                // Alt+O is consumed even when OK cannot run, so the keystroke never reaches the
                // text box.
                e.Handled = true;
            }
            else if (e.Key == Key.F1)
            {
                // F1 is consumed here and produces no other help action.
                this.AnnounceDialogHelp();

                e.Handled = true;
            }
        }

        /// <summary>
        /// Announces the dialog help effectively.
        /// </summary>
        private void AnnounceDialogHelp()
        {
            // The resource format string receives the window title as its first argument.
            string helpText = string.Format(
                    Properties.Resource.ScreenReader_ConfigAddNewProfilePatternHelpText,
                    this.Title);

            // The help is only exposed as automation HelpText for screen readers. Nothing is
            // displayed on screen.
            AutomationProperties.SetHelpText(this, helpText);
        }

        #endregion
    }
}
