/*
 * Drives the hover toolbar and double-click action of one list item in a journal or calendar list.
 * On mouse enter it decides what the item's DataContext holds (journal entry, past meeting,
 * meeting, reminder or appointment) and runs that kind's show-menu command from the view model,
 * which is the DataContext of the nearest ListBox ancestor. The command receives a Tuple of the
 * menu Control, stored in the element's Tag, and the entry, so it can fill the menu. On mouse
 * leave the menu is emptied through reflection unless the pointer is still inside. A double click
 * runs the matching default command instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Xaml.Behaviors;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Interfaces;
using CALBEREL.XPhone.Model;


namespace CALBEREL.XPhone.Behaviors
{
  /// <summary>
  /// Behavior for data toolbar - fired when an item is clicked for commands.
  /// </summary>
  public sealed class JournalDataToolbarBehavior : Behavior<FrameworkElement>
  {
    #region Private Methods

    /// <summary>
    /// The three subscriptions here are undone one for one in OnDetaching; the same handler
    /// references must be used so removal matches.
    /// </summary>
    protected override void OnAttached()
    {
      base.OnAttached();

      // Attach to events
      var element = AssociatedObject;
      if (element == null)
      {
        return;
      }

      element.MouseEnter += AssociatedObject_MouseEnter;
      element.MouseLeave += AssociatedObject_MouseLeave;
      element.PreviewMouseLeftButtonDown += AssociatedObject_PreviewMouseLeftButtonDown;
    }

    protected override void OnDetaching()
    {
      // Detach from events
      var element = AssociatedObject;
      if (element != null)
      {
        element.MouseEnter -= AssociatedObject_MouseEnter;
        element.MouseLeave -= AssociatedObject_MouseLeave;
        element.PreviewMouseLeftButtonDown -= AssociatedObject_PreviewMouseLeftButtonDown;
      }
      base.OnDetaching();
    }

    /// <summary>
    /// Checks run in a fixed order and the first match wins. Because the past-meeting check comes
    /// before the meeting check, a meeting entry that has a JournalEntry gets the past-meeting
    /// menu. An appointment of type Meeting or Reminder is caught by the meeting or reminder check
    /// before the plain appointment check. async void with a catch-all, so failures are silently
    /// dropped.
    /// </summary>
    private async void AssociatedObject_MouseEnter(object a_sender, MouseEventArgs a_args)
    {
      try
      {
        var target = a_sender as FrameworkElement;
        if (target == null)
        {
          return;
        }

        if (TryShowJournalMenu(target))
        {
          return;
        }

        if (TryShowPastMeetingMenu(target))
        {
          return;
        }

        if (TryShowMeetingMenu(target))
        {
          return;
        }

        // Awaited because the reminder check first loads the reminder's contact; later checks wait
        // for that to finish.
        if (await TryShowReminderMenu(target))
        {
          return;
        }

        if (TryShowAppointmentMenu(target))
        {
          return;
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Static because it uses only the sender and no behavior state.
    /// </summary>
    private static void AssociatedObject_MouseLeave(object a_sender, MouseEventArgs a_args)
    {
      try
      {
        ClearCommandsIfOnElement(a_sender as FrameworkElement);
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Only the second press of a double click acts; single presses return at once. Handled is
    /// never set, so the click keeps routing to the list. The order of checks matches the hover
    /// handler.
    /// </summary>
    private async void AssociatedObject_PreviewMouseLeftButtonDown(object a_sender, MouseButtonEventArgs a_e)
    {
      try
      {
        // Skip if not the target element
        var target = a_sender as FrameworkElement;
        if (target == null || a_e.ClickCount != 2)
        {
          return;
        }

        if (TryExecuteJournalEntryDefaultCommand(target))
        {
          return;
        }

        if (TryExecutePastMeetingDefaultCommand(target))
        {
          return;
        }

        if (TryExecuteMeetingEntryDefaultCommand(target))
        {
          return;
        }

        if (await TryExecuteReminderEntryDefaultCommand(target))
        {
          return;
        }

        if (TryExecuteAppointmentEntryDefaultCommand(target))
        {
          return;
        }
      }
      catch (Exception)
      {
      }
    }

    /// <summary>
    /// Each TryShow method pairs one Is check with one show-menu command; returning true stops the
    /// caller's chain even if the command itself did not run.
    /// </summary>
    private static bool TryShowJournalMenu(FrameworkElement a_target)
    {
      var (isJournalEntry, journalEntry, journalCommandInfo) = IsJournalEntry(a_target);
      if (isJournalEntry)
      {
        CheckAndExecuteCommand(a_target, journalCommandInfo.GetShowMenuCommand(), journalEntry);
        return true;
      }
      return false;
    }

    private static bool TryShowPastMeetingMenu(FrameworkElement a_target)
    {
      var (isPastMeeting, journalEntry, appointmentCommandInfo) = IsPastMeetingEntry(a_target);
      if (isPastMeeting)
      {
        CheckAndExecuteCommand(a_target, appointmentCommandInfo.GetShowPastMeetingMenuCommand(), journalEntry);
        return true;
      }
      return false;
    }

    private static bool TryShowMeetingMenu(FrameworkElement a_target)
    {
      var (isMeeting, meetingEntryPair, appointmentCommandInfo) = IsMeetingEntry(a_target);
      if (isMeeting)
      {
        CheckAndExecuteCommand(a_target, appointmentCommandInfo.GetShowMeetingMenuCommand(), meetingEntryPair);
        return true;
      }
      return false;
    }

    private static async Task<bool> TryShowReminderMenu(FrameworkElement a_target)
    {
      var (isReminder, reminderEntryPair, appointmentCommandInfo) = await IsReminderEntry(a_target);
      if (isReminder)
      {
        CheckAndExecuteCommand(a_target, appointmentCommandInfo.GetShowReminderMenuCommand(), reminderEntryPair);
        return true;
      }
      return false;
    }

    private static bool TryShowAppointmentMenu(FrameworkElement a_target)
    {
      var (isAppointment, appointmentEntryPair, appointmentCommandInfo) = IsAppointmentEntry(a_target);
      if (isAppointment)
      {
        CheckAndExecuteCommand(a_target, appointmentCommandInfo.GetAppointmentMenuCommand(), appointmentEntryPair);
        return true;
      }
      return false;
    }

    /// <summary>
    /// The TryExecute methods call the default command with the bare entry, not the menu tuple.
    /// </summary>
    private static bool TryExecuteJournalEntryDefaultCommand(FrameworkElement a_target)
    {
      var (isJournalEntry, journalEntry, journalCommandInfo) = IsJournalEntry(a_target);
      if (isJournalEntry)
      {
        ExecuteDefaultCommand(journalCommandInfo.GetDefaultCommand(), journalEntry);
        return true;
      }
      return false;
    }

    private static bool TryExecutePastMeetingDefaultCommand(FrameworkElement a_target)
    {
      var (isPastMeeting, journalEntry, appointmentCommandInfo) = IsPastMeetingEntry(a_target);
      if (isPastMeeting)
      {
        ExecuteDefaultCommand(appointmentCommandInfo.GetPastMeetingDefaultCommand(), journalEntry);
        return true;
      }
      return false;
    }

    private static bool TryExecuteMeetingEntryDefaultCommand(FrameworkElement a_target)
    {
      var (isMeeting, meetingEntryPair, appointmentCommandInfo) = IsMeetingEntry(a_target);
      if (isMeeting)
      {
        ExecuteDefaultCommand(appointmentCommandInfo.GetMeetingDefaultCommand(), meetingEntryPair);
        return true;
      }
      return false;
    }

    private static async Task<bool> TryExecuteReminderEntryDefaultCommand(FrameworkElement a_target)
    {
      var (isReminder, reminderEntryPair, appointmentCommandInfo) = await IsReminderEntry(a_target);
      if (isReminder)
      {
        // Only the reminder entry is passed here, while the reminder menu command receives the
        // whole group and entry pair.
        ExecuteDefaultCommand(appointmentCommandInfo.GetReminderDefaultCommand(), reminderEntryPair.Item2);
        return true;
      }
      return false;
    }

    private static bool TryExecuteAppointmentEntryDefaultCommand(FrameworkElement a_target)
    {
      var (isAppointment, appointmentEntryPair, appointmentCommandInfo) = IsAppointmentEntry(a_target);
      if (isAppointment)
      {
        ExecuteDefaultCommand(appointmentCommandInfo.GetAppointmentDefaultCommand(), appointmentEntryPair);
        return true;
      }
      return false;
    }

    /// <summary>
    /// Each Is check returns a tuple of (matched, entry, view model) so callers can deconstruct it
    /// in one step.
    /// </summary>
    private static (bool, XPJournalEntry, IJournalCommandInfo) IsJournalEntry(FrameworkElement a_target)
    {
        var journalEntry = a_target.DataContext as XPJournalEntry;
        var journalCommandInfo = GetViewModel(a_target) as IJournalCommandInfo;
        return (journalEntry != null && journalCommandInfo != null, journalEntry, journalCommandInfo);
    }

    private static (bool, XPJournalEntry, IAppointmentCommandInfo) IsPastMeetingEntry(FrameworkElement a_target)
    {
        // A past meeting is a meeting pair whose entry carries a JournalEntry; that journal entry,
        // not the pair, becomes the command argument.
        var journalEntry = (a_target.DataContext as Tuple<XPMeetingGroup, XPMeetingEntry>)?.Item2.JournalEntry;
        var appointmentCommandInfo = GetViewModel(a_target) as IAppointmentCommandInfo;
        return (journalEntry != null && appointmentCommandInfo != null, journalEntry, appointmentCommandInfo);
    }

    private static (bool, Tuple<XPMeetingGroup, XPMeetingEntry>, IAppointmentCommandInfo)
        IsMeetingEntry(FrameworkElement a_target)
    {
        var appointmentCommandInfo = GetViewModel(a_target) as IAppointmentCommandInfo;
        Tuple<XPMeetingGroup, XPMeetingEntry> meetingEntryPair;
        var appointmentEntryPair = a_target.DataContext as Tuple<XPAppointmentGroup, XPAppointmentEntry>;
        // An appointment of type Meeting is mapped to its meeting pair through the view model;
        // otherwise the DataContext must already be a meeting pair.
        if (appointmentCommandInfo != null && appointmentEntryPair != null &&
            appointmentEntryPair.Item2.Type == XPAppointmentType.Meeting)
        {
            meetingEntryPair = appointmentCommandInfo.FindMeetingEntryFromAppointment(appointmentEntryPair.Item2);
        }
        else
        {
            meetingEntryPair = a_target.DataContext as Tuple<XPMeetingGroup, XPMeetingEntry>;
        }

        // The match depends only on finding a meeting pair, not on the view model type.
        return (meetingEntryPair != null, meetingEntryPair, appointmentCommandInfo);
    }

    private static async Task<(bool, Tuple<XPReminderGroup, XPReminderEntry>, IAppointmentCommandInfo)>
        IsReminderEntry(FrameworkElement a_target)
    {
        var appointmentCommandInfo = GetViewModel(a_target) as IAppointmentCommandInfo;
        Tuple<XPReminderGroup, XPReminderEntry> reminderEntryPair;
        var appointmentEntryPair = a_target.DataContext as Tuple<XPAppointmentGroup, XPAppointmentEntry>;
        if (appointmentCommandInfo != null && appointmentEntryPair != null &&
            appointmentEntryPair.Item2.Type == XPAppointmentType.Reminder)
        {
          reminderEntryPair = appointmentCommandInfo.FindReminderEntryFromAppointment(appointmentEntryPair.Item2);
        }
        else
        {
          reminderEntryPair = a_target.DataContext as Tuple<XPReminderGroup, XPReminderEntry>;
        }
        // The contact search finishes before the command runs, so a menu or default action sees
        // the reminder with its contact already looked up.
        if (reminderEntryPair?.Item2 != null)
        {
          await reminderEntryPair.Item2.SearchContactAsync();
        }
        var found = reminderEntryPair != null && appointmentCommandInfo != null;
        return (found, reminderEntryPair, appointmentCommandInfo);
    }

    /// <summary>
    /// The most general check, tried last in both handlers.
    /// </summary>
    private static (bool, Tuple<XPAppointmentGroup, XPAppointmentEntry>, IAppointmentCommandInfo) 
        IsAppointmentEntry(FrameworkElement a_target)
    {
        var appointmentCommandInfo = GetViewModel(a_target) as IAppointmentCommandInfo;
        var appointmentEntryPair = a_target.DataContext as Tuple<XPAppointmentGroup, XPAppointmentEntry>;

        return (appointmentEntryPair != null && appointmentCommandInfo != null, appointmentEntryPair,
                       appointmentCommandInfo);
    }

    /// <summary>
    /// The command source is the list's DataContext rather than the item's own, since the item's
    /// DataContext is the entry itself.
    /// </summary>
    private static object GetViewModel(FrameworkElement a_target)
    {
        var listBox = a_target.FindVisualAncestor<ListBox>();
        return listBox.DataContext;
    }

    /// <summary>
    /// Does nothing when Tag holds no Control, so an element without a menu never runs a show
    /// command.
    /// </summary>
    private static void CheckAndExecuteCommand<T>(FrameworkElement a_target, ICommand a_command, T a_entry)
    {
        var commandsMenu = a_target.Tag as Control;
        if (commandsMenu == null)
        {
            return;
        }

        // If not the clicked item, then nothing to do here ...
        if (!CheckIfMultipleSelectAndOnWrongElement(a_target, commandsMenu, a_entry))
        {
          return;
        }

        // Execute command which will add the appropriate command items
        ExecuteCommand(a_command, commandsMenu, a_entry);
    }

    /// <summary>
    /// Returns true when the command may run: zero or one item selected, or the hovered item is
    /// part of the selection. Example: three items selected and the pointer enters an unselected
    /// one; the menu is emptied and false is returned.
    /// </summary>
    private static bool CheckIfMultipleSelectAndOnWrongElement<T>(FrameworkElement a_target, Control a_commandsMenu, T a_entry)
    {
      // Check for a list of selected items and if so then we'll handle showing commands
      // differently
      var listBox = a_target.FindVisualAncestor<ListBox>();
      if (listBox?.SelectedItems == null || listBox.SelectedItems.Count <= 1)
      {
        return true;
      }
      
      // Check and see if we're in the selection
      if (listBox.SelectedItems.OfType<object>().All(a_item => !a_item.Equals(a_target.DataContext)))
      {
        // Clean out any old commands
        const string initStr = "Initialize";
        // Initialize and ItemsSource are found by reflection, so any menu Control with a public
        // parameterless Initialize method and an ItemsSource of type IReadOnlyList<XPCommand>
        // works.
        const string itemsSourceStr = "ItemsSource";
        var iType = a_commandsMenu.GetType();
        // If Initialize is missing, nothing is cleared but false is still returned, so no command
        // runs.
        var iInit = iType.GetMethod(initStr);
        if (iInit == null)
        {
          return false;
        }
        iInit.Invoke(a_commandsMenu, null);
        // The property is looked up by name and type together; if no match exists only Initialize
        // runs.
        var iCmds = iType.GetProperty(itemsSourceStr, typeof(IReadOnlyList<XPCommand>));
        iCmds?.SetValue(a_commandsMenu, null);

        // There's nothing for this item
        return false;
      }

      return true;
    }

    // If we're not on the menu position then clear the command items
    private static void ClearCommandsIfOnElement(FrameworkElement a_frameworkElement)
    {
      // The position is relative to the element, so (0,0) is its top-left corner.
      var point = Mouse.GetPosition(a_frameworkElement);
      // The width is not checked, so leaving on the right at a valid height keeps the commands.
      // The 1.5 margin treats the bottom edge as outside. Example: ActualHeight 30 and Y 29 gives
      // 29 < 28.5, which is false, so the menu is cleared; Y 20 keeps it.
      if (point.X >= 0 && point.Y >= 0 && point.Y < a_frameworkElement.ActualHeight - 1.5)
      {
        return;
      }

      // Here the Tag is read as the menu Control, as in CheckAndExecuteCommand.
      var data = a_frameworkElement.Tag as Control;
      if (data == null)
      {
        return;
      }

      // Same reflection clearing as in CheckIfMultipleSelectAndOnWrongElement.
      const string initStr = "Initialize";
      const string itemsSourceStr = "ItemsSource";
      var iType = data.GetType();
      var iInit = iType.GetMethod(initStr);
      if (iInit == null)
      {
        return;
      }
      iInit.Invoke(data, null);
      var iCmds = iType.GetProperty(itemsSourceStr, typeof(IReadOnlyList<XPCommand>));
      iCmds?.SetValue(data, null);
    }

    /// <summary>
    /// The same tuple goes to CanExecute and Execute; a null command or a false CanExecute skips
    /// the call silently.
    /// </summary>
    private static void ExecuteCommand<T>(ICommand a_command, Control a_commandsMenu, T a_item)
    {
      var tuple = new Tuple<Control, T>(a_commandsMenu, a_item);
      if (a_command != null && a_command.CanExecute(tuple))
      {
        a_command.Execute(tuple);
      }
    }

    /// <summary>
    /// Like ExecuteCommand but with the bare item as the parameter, since no menu is involved.
    /// </summary>
    private static void ExecuteDefaultCommand<T>(ICommand a_command, T a_iItem)
    {
        if (a_command != null && a_command.CanExecute(a_iItem))
      {
        a_command.Execute(a_iItem);
      }
    }

    #endregion
  }
}
