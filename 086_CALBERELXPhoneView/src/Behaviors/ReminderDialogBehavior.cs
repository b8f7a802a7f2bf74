/*
 * Restricts and reshapes keyboard input in a reminder dialog's time combo box and date picker, and
 * replaces the context menus of its subject and description text boxes. OnAttached wires handlers
 * onto the dialog's named child controls and OnDetaching removes them, including the TextChanged
 * handler that is only added once the time box has loaded. In the time box, TextChanged inserts a
 * colon after two hour digits, and PreviewKeyDown makes backspace remove that colon together with
 * a digit, so the two handlers do not undo each other. Typed characters are filtered by static
 * regular expressions, and the date picker's digits are turned into a date when it loses keyboard
 * focus.
 */
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Microsoft.Xaml.Behaviors;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CALBEREL.XPhone.Controls;
using System.Text.RegularExpressions;


namespace CALBEREL.XPhone.View.Behaviors
{
    /// <summary>
    /// Behavior for the dialog of creating a new reminder.
    /// </summary>
    /// <seealso cref="Microsoft.Xaml.Behaviors.Behavior{CALBEREL.XPhone.View.Views.ReminderDialog}" />
    public class ReminderDialogBehavior : Behavior<ReminderDialog>
    {
        #region [Overrides]

        /// <summary>
        /// Every subscription made here has a matching removal in OnDetaching; the time box
        /// TextChanged handler is subscribed later, in SelectTimeBox_Loaded.
        /// </summary>
        protected override void OnAttached( )
        {
            base.OnAttached( );

            //  Add event handlers
            AssociatedObject.Loaded   += AssociatedObject_Loaded;

            AssociatedObject.SelectTimeBox.DropDownOpened += SelectTimeBox_DropDownOpened;
            AssociatedObject.SelectTimeBox.LostFocus      += SelectTimeBox_LostFocus;
            AssociatedObject.SelectTimeBox.PreviewKeyDown += SelectTimeBox_PreviewKeyDown;
            AssociatedObject.SelectTimeBox.PreviewTextInput += SelectTimeBox_PreviewTextInput;
            AssociatedObject.SelectTimeBox.Loaded         += SelectTimeBox_Loaded; 

            AssociatedObject.SelectDateBox.PreviewTextInput += SelectDateBox_PreviewTextInput;
            AssociatedObject.SelectDateBox.PreviewKeyDown   += SelectDateBox_PreviewKeyDown;
            AssociatedObject.SelectDateBox.DateValidationError += SelectDateBox_DateValidationError;
            AssociatedObject.SelectDateBox.PreviewLostKeyboardFocus += SelectDateBox_PreviewLostKeyboardFocus;


            // Both text boxes share one handler, which builds the menu for whichever TextBox
            // raised the event.
            AssociatedObject.SubjectTextBox.ContextMenuOpening     += TextBox_ContextMenuOpening;
            AssociatedObject.DescriptionTextBox.ContextMenuOpening += TextBox_ContextMenuOpening;
        }

        protected override void OnDetaching( )
        {
            //  Remove event handlers
            AssociatedObject.Loaded   -= AssociatedObject_Loaded;

            AssociatedObject.SelectTimeBox.DropDownOpened -= SelectTimeBox_DropDownOpened;
            AssociatedObject.SelectTimeBox.LostFocus      -= SelectTimeBox_LostFocus;
            AssociatedObject.SelectTimeBox.PreviewKeyDown -= SelectTimeBox_PreviewKeyDown;
            AssociatedObject.SelectTimeBox.PreviewTextInput -= SelectTimeBox_PreviewTextInput;
            AssociatedObject.SelectTimeBox.Loaded         -= SelectTimeBox_Loaded;
            // This subscription was made in SelectTimeBox_Loaded, not in OnAttached, and is
            // removed here together with the rest.
            AssociatedObject.SelectTimeBox.EditableTextBox.TextChanged -= EditableTextBox_TextChanged;

            AssociatedObject.SelectDateBox.PreviewTextInput -= SelectDateBox_PreviewTextInput;
            AssociatedObject.SelectDateBox.PreviewKeyDown   -= SelectDateBox_PreviewKeyDown;
            AssociatedObject.SelectDateBox.DateValidationError -= SelectDateBox_DateValidationError;
            AssociatedObject.SelectDateBox.PreviewLostKeyboardFocus -= SelectDateBox_PreviewLostKeyboardFocus;

            AssociatedObject.SubjectTextBox.ContextMenuOpening     -= TextBox_ContextMenuOpening;
            AssociatedObject.DescriptionTextBox.ContextMenuOpening -= TextBox_ContextMenuOpening;

            base.OnDetaching( );
        }

        #endregion [Overrides]

        #region [Private methods]

        /// <summary>
        /// Disable the context menu of the datepicker and timecombobox.
        /// </summary>
        private void AssociatedObject_Loaded( object a_sender, RoutedEventArgs a_e )
        {
            //  Remove ContextMenu from the DatePicker
            if( ( AssociatedObject.SelectDateBox.Template.FindName( "PART_TextBox",
                                                                    AssociatedObject.SelectDateBox ) is DatePickerTextBox tb ) )
            {
                // Setting ContextMenu to null removes the template text box's own menu; if no
                // template part has that name, the menu is left as it is.
                tb.ContextMenu = null;
            }

            //  Remove ContextMenu from the XComboBox
            if( ( AssociatedObject.SelectTimeBox.Template.FindName( "PART_EditableTextBox",
                                                                    AssociatedObject.SelectTimeBox ) is TextBox eb ) )
            {
                eb.ContextMenu = null;
            }
        }

        /// <summary>
        /// Auswahlbox geöffnet -> Liste scrollen
        /// </summary>
        private void SelectTimeBox_DropDownOpened(object a_sender,
                                                  EventArgs a_e )
        {
            //  Get VM and Item
            if( !( AssociatedObject.DataContext is ReminderDialogViewModel vm ) )
                return;
            // FindItemIndex returns 0 when the selected time is not among the items, which scrolls
            // to the top. Starting two items early leaves up to two entries visible above the
            // selection: index 10 scrolls to 8, while index 1 gives -1 and is clamped to 0.
            int cboItemsToScroll = FindItemIndex( AssociatedObject.SelectTimeBox,
                                                  vm.SelectedTimeInDropdown );
            cboItemsToScroll -= 2;
            cboItemsToScroll  = cboItemsToScroll < 0 ? 0 : cboItemsToScroll;

            //  Scroll ComboBox
            ScrollDown( AssociatedObject.SelectTimeBox,
                        cboItemsToScroll );
        }

        /// <summary>
        /// ComboBox verlassen -> Eingabe auf Format prüfen
        /// </summary>
        private void SelectTimeBox_LostFocus( object a_sender,
                                              EventArgs a_e )
        {
            if( a_sender is XComboBox time )
            {
                time.Text = time.Text.AddColonToTimeString();
            }
        }

        /// <summary>
        /// ComboBox PreviewKeyDown event
        /// </summary>
        private void SelectTimeBox_PreviewKeyDown( object         a_sender,
                                                   KeyEventArgs   a_e )
        {
            // Backspace at caret 3 needs special handling: deleting only the colon of '10:' would
            // leave '10', which EditableTextBox_TextChanged would turn straight back into '10:'.
            if( a_e.Key == Key.Back )
            {
                if( a_sender is XComboBox time )
                {
                    string timeText = time.Text;

                    //  Remove 3-Chars pattern like '10:' as a whole by BS-Pattern like '100'=>'1'
                    if( (time.EditableTextBox?.CaretIndex == 3) &&
                        (s_timehoursWithComma.IsMatch( timeText )) )
                    {
                        // '10:' becomes '1' with the caret after the digit, and Handled stops the
                        // normal backspace from deleting a further character.
                        time.Text = time.Text.Substring( 0, 1 );
                        time.EditableTextBox.CaretIndex = 1;
                        a_e.Handled = true;
                        return;
                    }
                    //  Remove digit and colon of 5-chars pattern like '10:00', giving '100'
                    else if( (time.EditableTextBox?.CaretIndex == 3) &&
                             (s_timefullWithComma.IsMatch( timeText )) )
                    {
                        // Remove(1, 2) drops the second hour digit and the colon, so '10:00'
                        // becomes '100'. That text matches none of the colon-inserting patterns
                        // and so stays as it is.
                        time.Text = time.Text.Remove( 1, 2 );
                        time.EditableTextBox.CaretIndex = 1;
                        a_e.Handled = true;
                        return;
                    }
                }
            }
            //  Set flag when key should be ignored
            a_e.Handled = s_timeBoxIgnoreKeys.Contains( a_e.Key );
        }

        /// <summary>
        /// ComboBox PreviewTextInput event
        /// </summary>
        private void SelectTimeBox_PreviewTextInput( object                   a_sender,
                                                     TextCompositionEventArgs a_e )
        {
            //  Set flag of text not allowed
            a_e.Handled = !IsTimeTextAllowed( a_e.Text );
        }

        /// <summary>
        /// ComboBox Loaded Event
        /// </summary>
        private void SelectTimeBox_Loaded( object         a_sender,
                                           RoutedEventArgs a_e )
        {
            // EditableTextBox is reached here, on the time box's Loaded event, rather than in
            // OnAttached; OnDetaching removes this subscription.
            AssociatedObject.SelectTimeBox.EditableTextBox.TextChanged += EditableTextBox_TextChanged;
        }

        /// <summary>
        /// ComboBox TextChange Event
        /// </summary>
        private void EditableTextBox_TextChanged( object    a_sender,
                                                  EventArgs a_e )
        {
            XComboBox time = AssociatedObject.SelectTimeBox;
            // Without an editable text box there is nothing to reformat, and the caret access
            // below would fail.
            if( time.EditableTextBox == null )
                return;

            string timeText = time.Text;
            if( !String.IsNullOrEmpty( timeText ) )
            {
                // Assigning Text resets the caret, so its position is saved here and restored
                // after the colon is inserted.
                int caretIdx = time.EditableTextBox.CaretIndex;

                //  time mit 2stelliger Stunden-Eingabe versehen
                if( (s_timehours.IsMatch( timeText )) ||
                    (s_timefull .IsMatch( timeText )) )
                {
                    // Example: typing the second digit of '10' (caret 2) gives '10:', with the
                    // caret moved to 3, past the colon; '1000' gives '10:00'. The new text matches
                    // neither pattern, so the TextChanged raised by this assignment changes
                    // nothing further.
                    time.Text = timeText.Insert( 2, ":" );
                    time.EditableTextBox.CaretIndex = caretIdx;
                    if( caretIdx == 2 )
                        time.EditableTextBox.CaretIndex += 1;
                }
            }
        }

        /// <summary>
        /// DatePicker PreviewTextInput Event
        /// </summary>
        private void SelectDateBox_PreviewTextInput( object                    a_sender,
						                             TextCompositionEventArgs  a_e )
        {
			//  Set flag of text not allowed
			a_e.Handled = !IsDateTextAllowed( a_e.Text );
        }

        /// <summary>
        /// DatePicker PreviewKeyDown Event
        /// </summary>
        private void SelectDateBox_PreviewKeyDown( object       a_sender,
                                                   KeyEventArgs a_e )
        {
			// Only Space is blocked; every other key reaches the date picker.
			a_e.Handled = s_datePickerIgnoreKeys.Contains( a_e.Key );
        }

        /// <summary>
        /// Find item at ComboBox
        /// </summary>
        private int FindItemIndex( ComboBox a_combo,
                                   object   a_value )
        {
            //  Iterate over all items of the combobox and check for equals
            for (int idx = 0; idx < a_combo.Items.Count; idx++)
            {
                // == between object operands compares references, so a match needs the very same
                // instance as SelectedTimeInDropdown; otherwise the loop ends and index 0 is
                // returned.
                if (a_combo.Items[ idx ] == a_value)
                    return idx;
            }
            return 0;
        }

        /// <summary>
        /// Scroll comboBox down
        /// </summary>
        private void ScrollDown( ComboBox a_combo,
                                 int      a_linesDown )
        {
            //  Get ScrollViewer of ComboBox
            var sv = GetScrollViewer( a_combo );

            //  Exists ScrollViewer?
            if( sv != null )
            {
                //  Scroll ComboBox Items down
                sv.ScrollToVerticalOffset( a_linesDown );
            }
        }

        /// <summary>
        /// Get ScrollViewer of ComboBox
        /// </summary>
        private ScrollViewer GetScrollViewer( ComboBox a_combo )
        {
            // The ScrollViewer is looked up by name in the combo box template; if no part has that
            // name the result is null, and ScrollDown then does nothing.
            return a_combo.Template.FindName( "ScrollViewer",
                                              AssociatedObject.SelectTimeBox ) as ScrollViewer;
        }

        private bool IsTimeTextAllowed( string a_text )
        {
            // The pattern matches any run of characters other than digits and ':', so text is
            // allowed only when it contains none: '1' and ':' pass, 'a' is rejected, and an empty
            // string passes.
            return !s_timeAllowedText.IsMatch( a_text );
        }

		private bool IsDateTextAllowed( string a_text )
		{
			// Same rule for dates, with digits, '/' and '.' allowed: '3' and '.' pass, '-' is
			// rejected.
			return !s_dateAllowedText.IsMatch( a_text );
		}

		private void SelectDateBox_DateValidationError( object                              a_sender,
		                                                DatePickerDateValidationErrorEventArgs a_e )
		{
            // Any text the picker fails to parse results in no selected date.
            AssociatedObject.SelectDateBox.SelectedDate = null;
		}

        private void SelectDateBox_PreviewLostKeyboardFocus( object                         a_sender,
                                                             KeyboardFocusChangedEventArgs  a_e )
        {
            // The direct cast relies on this handler being attached only to the date picker, as
            // OnAttached does.
            DatePicker dp = (DatePicker)a_sender;

            //  Get digits of text
            var digits = new string( dp.Text.Where( Char.IsDigit ).ToArray( ) );
            //  Valid input?
            if( ( digits.Length == 8 ) ||
                ( digits.Length == 6 ) )
            {
                //  Insert digits to a valid datetime string, e.g. "30/09/21"
                DateTimeFormatInfo dtfi = new DateTimeFormatInfo( );
                // With six or eight digits, the separator of a culture-independent
                // DateTimeFormatInfo ('/') is inserted after the second and fourth digit. For
                // example, '30.09.21' yields the digits '300921' and then '30/09/21', and
                // '30092021' becomes '30/09/2021'. Parsing uses the current UI culture, which
                // decides the order of day and month. Any other digit count, or a failed parse,
                // leaves the selection unchanged.
                if( DateTime.TryParse( digits.Insert( 2, dtfi.DateSeparator )
                                             .Insert( 5, dtfi.DateSeparator ),
                                       CultureInfo.CurrentUICulture,
                                       DateTimeStyles.AssumeLocal,
                                       out DateTime dt ) )
                {
                    dp.SelectedDate = dt;
                }
            }
        }

        /// <summary>
        /// Create custom context menu for all TextBoxes + ComboBoxes
        /// </summary>
        private void TextBox_ContextMenuOpening( object               a_sender,
                                                 ContextMenuEventArgs a_e )
        {
            //  Sender is TextBox?
            if( !(a_sender is TextBox tb) )
                return;

            //  Create own context menu
            ControlHelper.CreateCommandsContextMenu( tb,
                                                     MasterViewModel.Instance.Model.Main.CommandManager );
        }
        #endregion [Private methods]

        /// <summary>
        /// Keys that the PreviewKeyDown handlers swallow; Space is the only entry in both arrays.
        /// </summary>
        private static readonly Key []     s_timeBoxIgnoreKeys    = new  Key []{ Key.Space };
		private static readonly Key []     s_datePickerIgnoreKeys = new Key []{ Key.Space };
        /// <summary>
        /// Negated character class: a match means the input holds at least one character that is
        /// not allowed.
        /// </summary>
        private static readonly Regex      s_timeAllowedText    = new Regex( "[^0-9:]+" );
        /// <summary>
        /// The anchored patterns with a colon drive the backspace handling, and those without one
        /// drive colon insertion in TextChanged; each tests the whole text.
        /// </summary>
        private static readonly Regex      s_timehoursWithComma = new Regex( @"^\d\d:$" );
        private static readonly Regex      s_timefullWithComma  = new Regex( @"^\d\d:\d\d$" );
        private static readonly Regex      s_timehours          = new Regex( @"^\d\d$" );
        private static readonly Regex      s_timefull           = new Regex( @"^\d\d\d\d$" );
		/// <summary>
		/// The date counterpart of s_timeAllowedText, allowing digits, '/' and '.'.
		/// </summary>
		private static readonly Regex      s_dateAllowedText    = new Regex( "[^0-9/.]+" );
	}
}
