/*
 * Creates the reminder commands of the contact list command provider and stores each one in a
 * field of the class. Every command pairs an ATCommandId with a handler method, two predicates
 * over the target and an extra data argument, a null fifth argument, and two lambdas that return
 * resource strings. The ReminderAdd id is reused for seven commands whose generic target type
 * differs, so which one applies depends on the kind of object being acted on. Commands typed on
 * lists of reminder entries act on a whole selection, and the dropdown commands carry no handler
 * at all.
 */
using System.Linq;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Model;

namespace CALBEREL.XPhone.Model
{
   public partial class XPContactListCommandProvider
   {
      /// <summary>
      /// Sets up all reminder commands in one pass; the handler methods it names, such as
      /// ReminderSave_Execute, are passed as delegates and are not invoked here.
      /// </summary>
      private void Reminder_InitCommands()
      {
         // Used from the reminder window: although its id is ReminderAdd, it binds
         // ReminderSave_Execute and the save text and tooltip resources. Both predicates return
         // true unconditionally, so nothing about the entry limits it.
         m_cmdReminderAddFromReminderWindow = new ATCommand<XPReminderEntry>(ATCommandId.ReminderAdd, ReminderSave_Execute, (a_contact, a_data) => true, (a_contact, a_data) => true, null,
                                                                             (a_contact, a_data) => ResX.Ids_ReminderSave, (a_contact, a_data) => ResX.Ids_Reminder_SaveTooltipText);

         // Closing the reminder window has its own id and handler; like most commands here, both
         // predicates are constant true.
         m_cmdReminderCloseWindow = new ATCommand<XPReminderEntry>(ATCommandId.ReminderCloseWindow, ReminderCloseWindow_Execute, (a_contact, a_data) => true, (a_contact, a_data) => true, null,
                                                                   (a_contact, a_data) => ResX.Ids_ReminderCloseWindow,
                                                                   (a_contact, a_data) => ResX.Ids_Reminder_CloseWindowTooltipText);

         // Adds a reminder starting from a contact. Its text and tooltip resources are shared with
         // the other ReminderAdd variants below, which differ only in target type and handler.
         m_cmdReminderAddFromContact = new ATCommand<XPContact>(ATCommandId.ReminderAdd, ReminderAddFromContact_Execute, (a_contact, a_data) => true, (a_contact, a_data) => true, null,
                                                                (a_contact, a_data) => ResX.Ids_Reminder_AddCmdText,
                                                                (a_contact, a_data) => ResX.Ids_Reminder_AddTooltipText);

         // Variant for an XPEmptyContext target; its lambdas name their parameter a_ec but, like
         // the others, ignore it.
         m_cmdReminderAddFromEmptyContext = new ATCommand<XPEmptyContext>(ATCommandId.ReminderAdd, ReminderAddFromEmptyContext_Execute, (a_ec, a_data) => true, (a_ec, a_data) => true, null,
                                                                          (a_ec, a_data) => ResX.Ids_Reminder_AddCmdText,
                                                                          (a_ec, a_data) => ResX.Ids_Reminder_AddTooltipText);

         // The reminder group and appointment group targets each get their own handler. The
         // appointment group command below reuses the a_reminderGroup parameter name even though
         // its target is XPAppointmentGroup.
         m_cmdReminderAddFromReminderGroup = new ATCommand<XPReminderGroup>(ATCommandId.ReminderAdd, ReminderAddFromReminderGroup_Execute, (a_reminderGroup, a_data) => true,
                                                                            (a_reminderGroup, a_data) => true, null,
                                                                            (a_reminderGroup, a_data) => ResX.Ids_Reminder_AddCmdText,
                                                                            (a_reminderGroup, a_data) => ResX.Ids_Reminder_AddTooltipText);

         m_cmdReminderAddFromAppointmentGroup = new ATCommand<XPAppointmentGroup>(ATCommandId.ReminderAdd, ReminderAddFromAppointmentGroup_Execute, (a_reminderGroup, a_data) => true,
                                                                                  (a_reminderGroup, a_data) => true, null,
                                                                                  (a_reminderGroup, a_data) => ResX.Ids_Reminder_AddCmdText,
                                                                                  (a_reminderGroup, a_data) => ResX.Ids_Reminder_AddTooltipText);

         // Journal entries and conversations also map to ReminderAdd with their own handlers, so a
         // reminder can be started from either kind of item.
         m_cmdReminderAddFromJournalEntry = new ATCommand<XPJournalEntry>(ATCommandId.ReminderAdd, ReminderAddFromJournalEntry_Execute, (a_journalEntry, a_data) => true,
                                                                          (a_journalEntry, a_data) => true, null,
                                                                          (a_journalEntry, a_data) => ResX.Ids_Reminder_AddCmdText,
                                                                          (a_journalEntry, a_data) => ResX.Ids_Reminder_AddTooltipText);

         m_cmdReminderAddFromConversation = new ATCommand<XPConversation>(ATCommandId.ReminderAdd, ReminderAddFromConversation_Execute, (a_conversation, a_data) => true,
                                                                          (a_conversation, a_data) => true, null,
                                                                          (a_conversation, a_data) => ResX.Ids_Reminder_AddCmdText,
                                                                          (a_conversation, a_data) => ResX.Ids_Reminder_AddTooltipText);

         // Edit shows the same ResX.Ids_ReminderOpenReminder string in both text positions. The
         // set-done, set-not-done, delete and delay commands follow the same pattern, each with
         // its own single resource.
         m_cmdReminderEdit = new ATCommand<XPReminderEntry>(ATCommandId.ReminderEdit, ReminderEdit_Execute, (a_reminderEntry, a_data) => true, (a_reminderEntry, a_data) => true, null,
                                                            (a_reminderEntry, a_data) => ResX.Ids_ReminderOpenReminder, (a_reminderEntry, a_data) => ResX.Ids_ReminderOpenReminder);

         // Operates on a whole list of entries. The second predicate is true only when every entry
         // has Completed == null. For one completed and one open entry it is false. For an empty
         // list Enumerable.All returns true.
         m_cmdReminderSetDone = new ATCommand<System.Collections.Generic.List<XPReminderEntry>>(ATCommandId.ReminderSetDone, ReminderSetDone_Execute, (a_reminderEntries, a_data) => true,
                                                                                                (a_reminderEntries, a_data) => a_reminderEntries.All(a_r => a_r.Completed == null), null,
                                                                                                (a_reminderEntries, a_data) => ResX.Ids_ReminderSetDone,
                                                                                                (a_reminderEntries, a_data) => ResX.Ids_ReminderSetDone);

         // Mirror of set-done: true only when every entry has a non-null Completed. With a mixed
         // selection neither this nor the set-done predicate holds, and with an empty list both
         // hold.
         m_cmdReminderSetNotDone = new ATCommand<System.Collections.Generic.List<XPReminderEntry>>(ATCommandId.ReminderSetNotDone, ReminderSetNotDone_Execute, (a_reminderEntries, a_data) => true,
                                                                                                    (a_reminderEntries, a_data) => a_reminderEntries.All(a_r => a_r.Completed != null), null,
                                                                                                    (a_reminderEntries, a_data) => ResX.Ids_ReminderSetNotDone,
                                                                                                    (a_reminderEntries, a_data) => ResX.Ids_ReminderSetNotDone);

         // Delete also takes a list but sets no condition on it. Its lambda parameter is named
         // a_reminderEntry even though it receives the whole list.
         m_cmdReminderDelete = new ATCommand<System.Collections.Generic.List<XPReminderEntry>>(ATCommandId.ReminderDelete, ReminderDelete_Execute, (a_reminderEntry, a_data) => true,
                                                                                               (a_reminderEntry, a_data) => true, null,
                                                                                               (a_reminderEntry, a_data) => ResX.Ids_ReminderDelete,
                                                                                               (a_reminderEntry, a_data) => ResX.Ids_ReminderDelete);

         // Toolbar dropdown: the handler argument is null, so this command carries only an id,
         // constant-true predicates and the shared more-dropdown text and tooltip.
         m_cmdReminderEntryToolbarDropdown = new ATCommand<XPReminderEntry>(ATCommandId.ReminderEntryToolbarDropDown, null, (a_reminderEntry, a_data) => true,
                                                                            (a_reminderEntry, a_data) => true, null,
                                                                            (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownCmdText,
                                                                            (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownTooltipText);

         // The three fixed delays use separate ids and handlers. The number of minutes appears
         // only in the names of those ids, handlers and resources, not in any value passed here.
         m_cmdReminderDelayBy15Minutes = new ATCommand<XPReminderEntry>(ATCommandId.ReminderDelayBy15Minutes, ReminderDelayBy15Minutes_Execute, (a_reminderEntry, a_data) => true,
                                                                        (a_reminderEntry, a_data) => true, null,
                                                                        (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayBy15Minutes, (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayBy15Minutes);

         m_cmdReminderDelayBy30Minutes = new ATCommand<XPReminderEntry>(ATCommandId.ReminderDelayBy30Minutes, ReminderDelayBy30Minutes_Execute, (a_reminderEntry, a_data) => true,
                                                                        (a_reminderEntry, a_data) => true, null,
                                                                        (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayBy30Minutes, (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayBy30Minutes);

         m_cmdReminderDelayBy60Minutes = new ATCommand<XPReminderEntry>(ATCommandId.ReminderDelayBy60Minutes, ReminderDelayBy60Minutes_Execute, (a_reminderEntry, a_data) => true,
                                                                        (a_reminderEntry, a_data) => true, null,
                                                                        (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayBy60Minutes, (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayBy60Minutes);

         // Delay till tomorrow has the same shape, with no condition on the entry.
         m_cmdReminderDelayTillTomorrow = new ATCommand<XPReminderEntry>(ATCommandId.ReminderDelayTillTomorrow, ReminderDelayTillTomorrow_Execute, (a_reminderEntry, a_data) => true,
                                                                         (a_reminderEntry, a_data) => true, null,
                                                                         (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayTillTomorrow, (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayTillTomorrow);

         // The only command here whose predicates are not inline lambdas.
         // ReminderDelayUntilAvailable_CanExecute is passed in both predicate positions, so it
         // must accept the entry and the data argument and return bool, and both checks give the
         // same answer.
         m_cmdReminderDelayUntilAvailable = new ATCommand<XPReminderEntry>(ATCommandId.ReminderDelayUntilAvailable, ReminderDelayUntilAvailable_Execute, ReminderDelayUntilAvailable_CanExecute,
                                                                           ReminderDelayUntilAvailable_CanExecute, null,
                                                                           (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayUntilAvailable,
                                                                           (a_reminderEntry, a_data) => ResX.Ids_ReminderDelayUntilAvailable);

         // The two toast dropdowns, with and without contact, differ only in their id. Neither has
         // a handler, and both share the more-dropdown resources with the toolbar dropdown.
         m_cmdReminderToastDropdownWithContact = new ATCommand<XPReminderEntry>(ATCommandId.ReminderToastDropDownWithContact, null, (a_reminderEntry, a_data) => true,
                                                                                (a_reminderEntry, a_data) => true, null,
                                                                                (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownCmdText,
                                                                                (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownTooltipText);

         m_cmdReminderToastDropdownWithoutContact = new ATCommand<XPReminderEntry>(ATCommandId.ReminderToastDropDownWithoutContact, null, (a_reminderEntry, a_data) => true,
                                                                                   (a_reminderEntry, a_data) => true, null,
                                                                                   (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownCmdText,
                                                                                   (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownTooltipText);

         // Reminder window dropdown: its second predicate is false while IsNewReminder is true.
         // That makes it the only dropdown whose result depends on the entry; the other dropdowns
         // are always true.
         m_cmdReminderWindowDropdown = new ATCommand<XPReminderEntry>(ATCommandId.ReminderWindowToolbarDropDown, null, (a_reminderEntry, a_data) => true,
                                                                      (a_reminderEntry, a_data) => !a_reminderEntry.IsNewReminder, null,
                                                                      (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownCmdText,
                                                                      (a_reminderEntry, a_data) => ResX.Ids_ContactList_MoreDropDownTooltipText);
      }
   }
}
