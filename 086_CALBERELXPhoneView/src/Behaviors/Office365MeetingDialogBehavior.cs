/*
 * Restricts and reformats what the user can type into the meeting dialog's two time comboboxes and
 * two date pickers, and replaces the context menus of its input fields. OnAttached wires the
 * handlers and OnDetaching removes them. The TextChanged handler of each time box's inner text box
 * is added later, from that combobox's Loaded event. Time text is filtered to digits and colons,
 * gets a colon after two typed digits, and has that colon removed together with a digit on
 * Backspace. Date text is filtered to digits, slashes and periods, and a run of six or eight bare
 * digits is turned back into a date when focus leaves.
 */
using CALBEREL.XPhone.Controls;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.View.Views;
using CALBEREL.XPhone.ViewModel;
using CALBEREL.XPhone.ViewModel.ViewModels;
using Microsoft.Xaml.Behaviors;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CALBEREL.XPhone.View.Behaviors
{
  public class Office365MeetingDialogBehavior : Behavior<Office365MeetingDialog>
  {
    /// <summary>
    /// Keys that PreviewKeyDown marks as handled so the time combobox never receives them; Space is
    /// the only entry.
    /// </summary>
    private static readonly Key[] s_timeBoxIgnoreKeys = new Key[] { Key.Space };
    private static readonly Key[] s_datePickerIgnoreKeys = new Key[] { Key.Space };

    /// <summary>
    /// Matches any run of characters other than digits and colons. Input is accepted only when
    /// there is no match, so "7" or ":" pass and "a" or "7a" are rejected.
    /// </summary>
    private static readonly Regex s_timeAllowedText =
      new Regex("[^0-9:]+");
    /// <summary>
    /// Two digits followed by a colon, e.g. "12:", the state left right after the auto-inserted
    /// colon.
    /// </summary>
    private static readonly Regex s_timehoursWithComma =
      new Regex(@"^\d\d:$");
    private static readonly Regex s_timefullWithComma =
      new Regex(@"^\d\d:\d\d$");
    /// <summary>
    /// Two bare digits ("09") or four ("0930") are the inputs that EditableTextBox_TextChanged
    /// gives a colon at index 2.
    /// </summary>
    private static readonly Regex s_timehours =
      new Regex(@"^\d\d$");
    private static readonly Regex s_timefull =
      new Regex(@"^\d\d\d\d$");

    /// <summary>
    /// Same accept-if-no-match scheme for dates: only digits, '/' and '.' may be typed.
    /// </summary>
    private static readonly Regex s_dateAllowedText =
      new Regex("[^0-9/.]+");

    /// <summary>
    /// The inner text boxes' TextChanged is not wired here; SelectStartTimeBox_Loaded and
    /// SelectEndTimeBox_Loaded add it, and OnDetaching removes it.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();
      this.AssociatedObject.Loaded += AssociatedObject_Loaded;

      this.AssociatedObject.SelectStartTimeBox.DropDownOpened += SelectStartTimeBox_DropDownOpened;
      this.AssociatedObject.SelectStartTimeBox.LostFocus += SelectStartTimeBox_LostFocus;
      this.AssociatedObject.SelectStartTimeBox.PreviewKeyDown += SelectStartTimeBox_PreviewKeyDown;
      this.AssociatedObject.SelectStartTimeBox.PreviewTextInput += SelectStartTimeBox_PreviewTextInput;
      this.AssociatedObject.SelectStartTimeBox.Loaded += SelectStartTimeBox_Loaded;

      this.AssociatedObject.SelectEndTimeBox.DropDownOpened += SelectEndTimeBox_DropDownOpened;
      this.AssociatedObject.SelectEndTimeBox.LostFocus += SelectEndTimeBox_LostFocus;
      this.AssociatedObject.SelectEndTimeBox.PreviewKeyDown += SelectEndTimeBox_PreviewKeyDown;
      this.AssociatedObject.SelectEndTimeBox.PreviewTextInput += SelectEndTimeBox_PreviewTextInput;
      this.AssociatedObject.SelectEndTimeBox.Loaded += SelectEndTimeBox_Loaded;

      this.AssociatedObject.SelectStartDateBox.PreviewTextInput += SelectStartDateBox_PreviewTextInput;
      this.AssociatedObject.SelectStartDateBox.PreviewKeyDown += SelectStartDateBox_PreviewKeyDown;
      this.AssociatedObject.SelectStartDateBox.DateValidationError += SelectStartDateBox_DateValidationError;
      this.AssociatedObject.SelectStartDateBox.PreviewLostKeyboardFocus += SelectStartDateBox_PreviewLostKeyboardFocus;

      this.AssociatedObject.SelectEndDateBox.PreviewTextInput += SelectEndDateBox_PreviewTextInput;
      this.AssociatedObject.SelectEndDateBox.PreviewKeyDown += SelectEndDateBox_PreviewKeyDown;
      this.AssociatedObject.SelectEndDateBox.DateValidationError += SelectEndDateBox_DateValidationError;
      this.AssociatedObject.SelectEndDateBox.PreviewLostKeyboardFocus += SelectEndDateBox_PreviewLostKeyboardFocus;

      this.AssociatedObject.SubjectTextBox.ContextMenuOpening += TextBox_ContextMenuOpening;
    }

    protected override void OnDetaching()
    {
      this.AssociatedObject.Loaded -= AssociatedObject_Loaded;

      this.AssociatedObject.SelectStartTimeBox.DropDownOpened -= SelectStartTimeBox_DropDownOpened;
      this.AssociatedObject.SelectStartTimeBox.LostFocus -= SelectStartTimeBox_LostFocus;
      this.AssociatedObject.SelectStartTimeBox.PreviewKeyDown -= SelectStartTimeBox_PreviewKeyDown;
      this.AssociatedObject.SelectStartTimeBox.PreviewTextInput -= SelectStartTimeBox_PreviewTextInput;
      this.AssociatedObject.SelectStartTimeBox.Loaded -= SelectStartTimeBox_Loaded;
      this.AssociatedObject.SelectStartTimeBox.EditableTextBox.TextChanged -= EditableTextBox_TextChanged;

      this.AssociatedObject.SelectEndTimeBox.DropDownOpened -= SelectEndTimeBox_DropDownOpened;
      this.AssociatedObject.SelectEndTimeBox.LostFocus -= SelectEndTimeBox_LostFocus;
      this.AssociatedObject.SelectEndTimeBox.PreviewKeyDown -= SelectEndTimeBox_PreviewKeyDown;
      this.AssociatedObject.SelectEndTimeBox.PreviewTextInput -= SelectEndTimeBox_PreviewTextInput;
      this.AssociatedObject.SelectEndTimeBox.Loaded -= SelectEndTimeBox_Loaded;
      this.AssociatedObject.SelectEndTimeBox.EditableTextBox.TextChanged -= EditableTextBox_TextChanged;

      this.AssociatedObject.SelectStartDateBox.PreviewTextInput -= SelectStartDateBox_PreviewTextInput;
      this.AssociatedObject.SelectStartDateBox.PreviewKeyDown -= SelectStartDateBox_PreviewKeyDown;
      this.AssociatedObject.SelectStartDateBox.DateValidationError -= SelectStartDateBox_DateValidationError;
      this.AssociatedObject.SelectStartDateBox.PreviewLostKeyboardFocus -= SelectStartDateBox_PreviewLostKeyboardFocus;

      this.AssociatedObject.SelectEndDateBox.PreviewTextInput -= SelectEndDateBox_PreviewTextInput;
      this.AssociatedObject.SelectEndDateBox.PreviewKeyDown -= SelectEndDateBox_PreviewKeyDown;
      this.AssociatedObject.SelectEndDateBox.DateValidationError -= SelectEndDateBox_DateValidationError;
      this.AssociatedObject.SelectEndDateBox.PreviewLostKeyboardFocus -= SelectEndDateBox_PreviewLostKeyboardFocus;

      this.AssociatedObject.SubjectTextBox.ContextMenuOpening -= TextBox_ContextMenuOpening;

      base.OnDetaching();
    }

    /// <summary>
    /// The template parts are looked up by name, and FindName yields null when a template lacks the
    /// part, so each result is checked before its built-in context menu is removed.
    /// </summary>
    private void AssociatedObject_Loaded(object a_sender, RoutedEventArgs a_e)
    {
      // disable context menu on input elements
      DatePickerTextBox pickerTextBox = this.AssociatedObject.SelectStartDateBox.Template.FindName("PART_TextBox", this.AssociatedObject.SelectStartDateBox) as DatePickerTextBox;

      if (pickerTextBox != null)
      {
        pickerTextBox.ContextMenu = null;
      }

      TextBox timeBox = this.AssociatedObject.SelectStartTimeBox.Template.FindName("PART_EditableTextBox", this.AssociatedObject.SelectStartTimeBox) as TextBox;

      if (timeBox != null)
      {
        timeBox.ContextMenu = null;
      }

      pickerTextBox = this.AssociatedObject.SelectEndDateBox.Template.FindName("PART_TextBox", this.AssociatedObject.SelectEndDateBox) as DatePickerTextBox;

      if (pickerTextBox != null)
      {
        pickerTextBox.ContextMenu = null;
      }

      timeBox = this.AssociatedObject.SelectEndTimeBox.Template.FindName("PART_EditableTextBox", this.AssociatedObject.SelectEndTimeBox) as TextBox;

      if (timeBox != null)
      {
        timeBox.ContextMenu = null;
      }
    }

    private void SelectStartTimeBox_DropDownOpened(object a_sender, EventArgs a_e)
    {
      if (!(this.AssociatedObject.DataContext is Office365MeetingDialogViewModel viewModel))
      {
        return;
      }

      // FindItemIndex compares items by reference and returns 0 when the selected value is not
      // found.
      int i = FindItemIndex(this.AssociatedObject.SelectStartTimeBox, viewModel.SelectedStartTimeInDropdown);

      // Two items are subtracted so the selected entry sits a couple of rows below the top instead
      // of at the very edge. For example, index 10 gives offset 8, and index 1 gives -1, which is
      // clamped to 0.
      i -= 2;
      i = i < 0 ? 0 : i;
      ScrollDown(this.AssociatedObject.SelectStartTimeBox, i);
    }

    private void SelectEndTimeBox_DropDownOpened(object a_sender, EventArgs a_e)
    {
      if (!(this.AssociatedObject.DataContext is Office365MeetingDialogViewModel viewModel))
      {
        return;
      }

      int i = FindItemIndex(this.AssociatedObject.SelectEndTimeBox, viewModel.SelectedEndTimeInDropdown);

      i -= 2;
      i = i < 0 ? 0 : i;
      ScrollDown(this.AssociatedObject.SelectEndTimeBox, i);
    }

    private void SelectStartTimeBox_LostFocus(object a_sender, EventArgs a_e)
    {
      if (a_sender is XComboBox comboBox)
      {
        // When focus leaves, the typed text is normalized through the AddColonToTimeString
        // extension.
        comboBox.Text = comboBox.Text.AddColonToTimeString();
      }
    }

    private void SelectEndTimeBox_LostFocus(object a_sender, EventArgs a_e)
    {
      if (a_sender is XComboBox comboBox)
      {
        comboBox.Text = comboBox.Text.AddColonToTimeString();
      }
    }

    private void SelectStartTimeBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
      if (a_e.Key == Key.Back)
      {
        if (a_sender is XComboBox comboBox)
        {
          string startTimeText = comboBox.Text;

          // With the caret right after the colon of "12:", Backspace would delete only the colon,
          // leaving "12", and TextChanged would put the colon straight back. Instead the digit
          // before the colon is removed too: "12:" becomes "1" with the caret at 1.
          if (comboBox.EditableTextBox?.CaretIndex == 3 && s_timehoursWithComma.IsMatch(startTimeText))
          {
            comboBox.Text = comboBox.Text.Substring(0, 1);
            comboBox.EditableTextBox.CaretIndex = 1;
            a_e.Handled = true;
            return;

          }
          else if (comboBox.EditableTextBox?.CaretIndex == 3 && s_timefullWithComma.IsMatch(startTimeText))
          {
            // For "12:30" with the caret at 3, Remove(1, 2) drops the "2" and the colon, giving
            // "130" with the caret at 1. Three digits match neither colon pattern, so no colon is
            // reinserted.
            comboBox.Text = comboBox.Text.Remove(1, 2);
            comboBox.EditableTextBox.CaretIndex = 1;
            a_e.Handled = true;
            return;
          }
        }
      }
      // Every other key, and Backspace in any other position, is blocked only if it is in the
      // ignore list.
      a_e.Handled = s_timeBoxIgnoreKeys.Contains(a_e.Key);
    }

    private void SelectEndTimeBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
      if (a_e.Key == Key.Back)
      {
        if (a_sender is XComboBox comboBox)
        {
          string startTimeText = comboBox.Text;

          if (comboBox.EditableTextBox?.CaretIndex == 3 && s_timehoursWithComma.IsMatch(startTimeText))
          {
            comboBox.Text = comboBox.Text.Substring(0, 1);
            comboBox.EditableTextBox.CaretIndex = 1;
            a_e.Handled = true;
            return;

          }
          else if (comboBox.EditableTextBox?.CaretIndex == 3 && s_timefullWithComma.IsMatch(startTimeText))
          {
            comboBox.Text = comboBox.Text.Remove(1, 2);
            comboBox.EditableTextBox.CaretIndex = 1;
            a_e.Handled = true;
            return;
          }
        }
      }
      a_e.Handled = s_timeBoxIgnoreKeys.Contains(a_e.Key);
    }

    private void SelectStartTimeBox_PreviewTextInput(object a_sender, TextCompositionEventArgs a_e)
    {
      // The whole composed text is rejected if it contains any disallowed character.
      a_e.Handled = !IsTimeTextAllowed(a_e.Text);
    }

    private void SelectEndTimeBox_PreviewTextInput(object a_sender, TextCompositionEventArgs a_e)
    {
      a_e.Handled = !IsTimeTextAllowed(a_e.Text);
    }

    private void SelectStartTimeBox_Loaded(object a_sender, RoutedEventArgs a_e)
    {
      // Subscribed on Loaded rather than in OnAttached, where only the combobox itself is wired.
      this.AssociatedObject.SelectStartTimeBox.EditableTextBox.TextChanged += EditableTextBox_TextChanged;
    }

    private void SelectEndTimeBox_Loaded(object a_sender, RoutedEventArgs a_e)
    {
      this.AssociatedObject.SelectEndTimeBox.EditableTextBox.TextChanged += EditableTextBox_TextChanged;
    }

    private void EditableTextBox_TextChanged(object a_sender, EventArgs a_e)
    {
      // The sender is the inner text box, and its TemplatedParent is the owning XComboBox, so one
      // handler serves both time boxes.
      if (!((a_sender as FrameworkElement)?.TemplatedParent is XComboBox comboBox) || comboBox.EditableTextBox == null)
      {
        return;
      }

      string text = comboBox.Text;

      if (!string.IsNullOrEmpty(text))
      {
        int caretIndex = comboBox.EditableTextBox.CaretIndex;

        // Example: typing "09" becomes "09:", and pasting "0930" becomes "09:30". The new text no
        // longer matches either pattern, so the TextChanged raised by this assignment changes
        // nothing further.
        if (s_timehours.IsMatch(text) || s_timefull.IsMatch(text))
        {
          comboBox.Text = text.Insert(2, ":");
          // Assigning Text can move the caret, so the saved position is put back. When the caret
          // stood at 2, the end of "09", it is advanced past the new colon to 3.
          comboBox.EditableTextBox.CaretIndex = caretIndex;

          if (caretIndex == 2)
          {
            comboBox.EditableTextBox.CaretIndex++;
          }
        }
      }
    }

    private void SelectStartDateBox_PreviewTextInput(object a_sender, TextCompositionEventArgs a_e)
    {
      a_e.Handled = !IsDateTextAllowed(a_e.Text);
    }

    private void SelectEndDateBox_PreviewTextInput(object a_sender, TextCompositionEventArgs a_e)
    {
      a_e.Handled = !IsDateTextAllowed(a_e.Text);
    }

    private void SelectStartDateBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
      // Space is swallowed before the DatePicker sees it; all other keys pass.
      a_e.Handled = s_datePickerIgnoreKeys.Contains(a_e.Key);
    }

    private void SelectEndDateBox_PreviewKeyDown(object a_sender, KeyEventArgs a_e)
    {
      a_e.Handled = s_datePickerIgnoreKeys.Contains(a_e.Key);
    }

    private int FindItemIndex(ComboBox a_combo, object a_value)
    {
      for (int index = 0; index < a_combo.Items.Count; index++)
      {
        // The check uses == on object, which is reference equality, so the dropdown value must be
        // the same instance as the list item.
        if (a_combo.Items[index] == a_value)
        {
          return index;
        }
      }

      // Returning 0 for a missing value or an empty list makes the dropdown scroll to the top.
      return 0;
    }

    private void ScrollDown(ComboBox a_combo, int a_linesDown)
    {
      ScrollViewer scrollViewer = GetScrollViewer(a_combo);
      // If the template has no part named "ScrollViewer", nothing scrolls. The offset is passed as
      // an item count, not pixels.
      scrollViewer?.ScrollToVerticalOffset(a_linesDown);
    }

    private ScrollViewer GetScrollViewer(ComboBox a_combo)
    {
      return a_combo.Template.FindName("ScrollViewer", a_combo) as ScrollViewer;
    }

    private bool IsTimeTextAllowed(string a_text)
    {
      return !s_timeAllowedText.IsMatch(a_text);
    }

    private bool IsDateTextAllowed(string a_text)
    {
      return !s_dateAllowedText.IsMatch(a_text);
    }

    private void SelectStartDateBox_DateValidationError(object a_sender, DatePickerDateValidationErrorEventArgs a_e)
    {
      // Text the DatePicker cannot parse clears the selection instead of keeping the previous
      // date.
      this.AssociatedObject.SelectStartDateBox.SelectedDate = null;
    }

    private void SelectEndDateBox_DateValidationError(object a_sender, DatePickerDateValidationErrorEventArgs a_e)
    {
      this.AssociatedObject.SelectEndDateBox.SelectedDate = null;
    }

    private void SelectStartDateBox_PreviewLostKeyboardFocus(object a_sender, System.Windows.Input.KeyboardFocusChangedEventArgs a_e)
    {
      // Runs in the tunneling PreviewLostKeyboardFocus, so it acts before the picker's own
      // focus-loss handling.
      DatePicker datePicker = (DatePicker)a_sender;

      // Only digits are kept: "31.12.2024" becomes "31122024" (8 digits) and "31.12.24" becomes
      // "311224" (6 digits). Other lengths are left to the picker.
      string text = new string(datePicker.Text.Where(c => char.IsDigit(c)).ToArray());

      if (text.Length == 8 || text.Length == 6)
      {
        // A new DateTimeFormatInfo is culture-independent, so its DateSeparator is "/".
        DateTimeFormatInfo dateTimeFormat = new DateTimeFormatInfo();

        // "31122024" becomes "31/12/2024", and "311224" becomes "31/12/24". The current UI culture
        // decides whether this parses and in which day/month order. A failed parse leaves
        // SelectedDate unchanged.
        if (DateTime.TryParse(text.Insert(2, dateTimeFormat.DateSeparator).Insert(5, dateTimeFormat.DateSeparator), CultureInfo.CurrentUICulture, DateTimeStyles.AssumeLocal, out DateTime newDate))
        {
          datePicker.SelectedDate = newDate;
        }
      }
    }

    private void SelectEndDateBox_PreviewLostKeyboardFocus(object a_sender, System.Windows.Input.KeyboardFocusChangedEventArgs a_e)
    {
      // Same digit-only reparse as for the start date, applied to the end date picker.
      DatePicker datePicker = (DatePicker)a_sender;

      string text = new string(datePicker.Text.Where(c => char.IsDigit(c)).ToArray());

      if (text.Length == 8 || text.Length == 6)
      {
        DateTimeFormatInfo dateTimeFormat = new DateTimeFormatInfo();

        if (DateTime.TryParse(text.Insert(2, dateTimeFormat.DateSeparator).Insert(5, dateTimeFormat.DateSeparator), CultureInfo.CurrentUICulture, DateTimeStyles.AssumeLocal, out DateTime newDate))
        {
          datePicker.SelectedDate = newDate;
        }
      }
    }

    private void TextBox_ContextMenuOpening(object a_sender, ContextMenuEventArgs a_e)
    {
      if (!(a_sender is TextBox textBox))
      {
        return;
      }

      // The menu is built each time it opens, from the command manager of the shared
      // MasterViewModel instance. Senders that are not TextBoxes are ignored.
      ControlHelper.CreateCommandsContextMenu(textBox, MasterViewModel.Instance.Model.Main.CommandManager);
    }
  }
}
