/*
 * Asks the handler to open a reminder dialog and return its window through the callback. Every
 * public constructor chains to the private one, which fixes the dialog state and sets Owner. Each
 * then builds the Reminder entry through XPReminder.CreateReminderEntry from a different source:
 * the client with an optional due date, a contact, the client with a number, a journal entry, or
 * an existing reminder entry.
 */
using System;
using System.Windows;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;

namespace CALBEREL.XPhone.ViewControllerMessages
{
    public class ReminderCallbackMessage : MessengerViewControllerCallbackArgs<Window>
    {
        private ReminderCallbackMessage(Window a_owner, Action<Window> a_callback) : base(ViewControllerMessageState.CreateReminderDialog, a_callback)
        {
            Owner = a_owner;
        }

        public ReminderCallbackMessage(Window a_owner, XPhoneClient a_root, Action<Window> a_callback, DateTime? a_dueDate = null) : this(a_owner, a_callback)
        {
            Reminder = XPReminder.CreateReminderEntry(a_root, a_dueDate);
        }

        public ReminderCallbackMessage(Window a_owner, XPContact a_contact, Action<Window> a_callback) : this(a_owner, a_callback)
        {
            Reminder = XPReminder.CreateReminderEntry(a_contact);
        }

        public ReminderCallbackMessage(Window a_owner, XPhoneClient a_root, string a_number, Action<Window> a_callback) : this(a_owner, a_callback)
        {
            Reminder = XPReminder.CreateReminderEntry(a_root, a_number);
        }

        public ReminderCallbackMessage(Window a_owner, XPJournalEntry a_journalEntry, Action<Window> a_callback) : this(a_owner, a_callback)
        {
            Reminder = XPReminder.CreateReminderEntry(a_journalEntry);
        }

        public ReminderCallbackMessage(Window a_owner, XPReminderEntry a_reminderEntry, Action<Window> a_callback) : this(a_owner, a_callback)
        {
            Reminder = XPReminder.CreateReminderEntry(a_reminderEntry);
        }

        /// <summary>
        /// Reads Reminder on every access, so it reports the Id of the entry the constructor
        /// created.
        /// </summary>
        public Guid Id => Reminder.Id;

        public XPReminderEntry Reminder { get; }
    }
}
