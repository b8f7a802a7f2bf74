/*
 * Backs a dialog for creating and editing one reminder entry. Assigning ReminderModel starts
 * Initialize. Initialize attaches the model to a shared property observer, resolves the reminder's
 * contact, copies the model into the editable properties and builds the toolbar whose commands
 * perform the actual add, delete and done/not-done operations. The save, done and not-done
 * handlers first run UpdateModel, which validates the form and writes the fields back to the
 * model, and then run toolbar commands by id. The observer keeps the window title, contact,
 * blocked flag and presence availability in step with later changes on the model and on the
 * current contact.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserService;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Classes.CommonDeclarations;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Extensions;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.ViewControllerMessages;
using CALBEREL.XPhone.ViewModel.MessengerArgs;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.VDir.Contacts;
using PresenceAvailability = CALBEREL.XPhone.Model.Extensions.XPContactExtensions.PresenceAvailability;
using XPContactExtensions = CALBEREL.XPhone.Model.XPContactExtensions;

namespace CALBEREL.XPhone.ViewModel.ViewModels
{
    /// <summary>
    ///     Defines operations for displaying reminders.
    /// </summary>
    public class ReminderDialogViewModel : ViewModel
    {
        private bool m_hasReminder;
        private bool m_noReminder;
        private bool m_isPresenceAvailable;
        private bool m_isNotifyWhenPresent;
        private bool m_isContactBlocked;
        private string m_windowTitle;
        private string m_errorMessage;
        /// <summary>
        /// Every entry must be a string, because the TimeStamps setter casts each one to string to
        /// build the search copy.
        /// </summary>
        private IReadOnlyList<object> m_timeStamps;
        /// <summary>
        /// Sorted copy of the time slots, used by FindNextAvailableTime to snap a typed time onto a
        /// slot; the constructor fills it before anything can set the dropdown selection.
        /// </summary>
        private List<string> m_timeStampsForSearch;
        /// <summary>
        /// One observer is shared by the model and the current contact. It receives the
        /// synchronization context of the thread that constructs the view model. The handlers are
        /// registered in the constructor, and sources are added later by Initialize and
        /// ReminderContact.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Default, SynchronizationContext.Current, true, true);
        private object m_selectedTimeInDropdown;
        private string m_timeStamp;
        private string m_date;
        private string m_subject;
        private string m_description;
        private string m_displayName;
        private string m_presenceNotAvailableReason;

        private XPContact m_contact;
        /// <summary>
        /// Last availability result reported by IsNotifyWhenPresentAllowed; null while no contact
        /// is set, which makes GetPresenceNotAvailableReason return no availability text.
        /// </summary>
        private PresenceAvailability? m_presenceAvailability;

        /// <summary>
        /// Entry point of the dialog: each assignment re-runs Initialize, which reloads every
        /// editable field from the new model.
        /// </summary>
        public XPReminderEntry ReminderModel
        {
            get { return m_reminderModel; }
            set
            {
                m_reminderModel = value;
                RaisePropertyChanged(() => ReminderModel);

                Initialize();
            }
        }

        public string WindowTitle
        {
            get { return m_windowTitle; }
            set
            {
                m_windowTitle = value;
                RaisePropertyChanged(() => WindowTitle);
            }
        }

        public string ErrorMessage
        {
            get { return m_errorMessage; }
            set
            {
                if (m_errorMessage == value)
                {
                    return;
                }

                m_errorMessage = value;
                RaisePropertyChanged(() => ErrorMessage);
            }
        }

        public IReadOnlyList<object> TimeStamps
        {
            get { return m_timeStamps; }
            private set
            {
                if (Equals(m_timeStamps, value))
                {
                    return;
                }

                m_timeStamps = value;
                // Sorting makes FindNextAvailableTime's neighbour comparisons valid. Setting this
                // to a collection that holds non-string items throws an InvalidCastException here.
                m_timeStampsForSearch = value.Cast<string>().OrderBy(a_s => a_s).ToList();
                RaisePropertyChanged(() => TimeStamps);
            }
        }

        public string TimeStamp
        {
            get { return m_timeStamp; }
            set
            {
                if (m_timeStamp == value)
                {
                    return;
                }

                m_timeStamp = value;
                // The typed text is kept as is, while the dropdown snaps to a slot; for example
                // "09:10" stays in TimeStamp but selects "09:30".
                SelectedTimeInDropdown = value;
                RaisePropertyChanged(() => TimeStamp);
            }
        }

        public string Date
        {
            get { return m_date; }
            set
            {
                if (m_date == value)
                {
                    return;
                }

                m_date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        public string Subject
        {
            get { return m_subject; }
            set
            {
                if (m_subject == value)
                {
                    return;
                }

                m_subject = value;
                RaisePropertyChanged(() => Subject);
            }
        }

        public string Description
        {
            get { return m_description; }
            set
            {
                if (m_description == value)
                {
                    return;
                }

                m_description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public string DisplayName
        {
            get { return m_displayName; }
            set
            {
                if (m_displayName == value)
                {
                    return;
                }

                m_displayName = value;
                RaisePropertyChanged(() => DisplayName);
            }
        }

        /// <summary>
        /// Switching contacts rewires the observer and the contact monitor, refreshes the display
        /// name, the blocked flag and presence availability, may prefill the subject, and always
        /// recomputes the reason text.
        /// </summary>
        public XPContact ReminderContact
        {
            get
            {
                return m_contact;
            }
            set
            {
                // Runs before the new contact is added, so the presence handlers follow the
                // contact that is being set instead of an earlier one.
                m_observer.RemoveSource(typeof(XPContact));
                m_contact = value;

                DisplayName = value?.DisplayName;

                // Treated as not blocked when the contact or its rights are null.
                IsContactBlocked = m_contact?.PresenceRoleAndRights?.IsBlockedContact == true;

                // With no contact, presence notification cannot apply, so the flags and the cached
                // availability are reset instead of queried.
                if (value == null)
                {
                    IsPresenceAvailable = false;
                    IsNotifyWhenPresent = false;

                    m_presenceAvailability = null;
                }
                else
                {
                    m_observer.AddSource(value, ATPropertyObserver.SourceReference.Strong);

                    // The extension set is created on the first non-null contact and cleared on
                    // later ones, so it holds only the contact just added.
                    if (m_contactMonitor == null)
                    {
                        m_contactMonitor = MasterViewModel.Instance.Model.GetComponentThrow<XPComponentContacts>().CreateExtensionSet(XPContactExtensions.RequestUserServiceInfos_Enabled, true);
                    }
                    else
                    {
                        m_contactMonitor?.Clear();
                    }

                    m_contactMonitor?.AddContact(value, XPContactExtensionSet.UpdateMonitor.Enabled);

                    SetIsPresenceAvailable();

                    // A subject the user already typed or loaded is never overwritten; only an
                    // empty subject gets the contact-based text.
                    if (string.IsNullOrEmpty(Subject))
                    {
                        Subject = GetPrefilledSubject(value);
                    }
                }

                // Recomputed last so that it sees the contact, blocked flag and availability set
                // above.
                PresenceNotAvailableReason = GetPresenceNotAvailableReason();

                RaisePropertyChanged(() => ReminderContact);
            }
        }

        public string PresenceNotAvailableReason
        {
            get { return m_presenceNotAvailableReason; }
            set
            {
                if (m_presenceNotAvailableReason == value)
                {
                    return;
                }

                m_presenceNotAvailableReason = value;
                RaisePropertyChanged(() => PresenceNotAvailableReason);
            }
        }

        /// <summary>
        /// Called when the contact is set and whenever the observer reports changed presence flags;
        /// a null contact is handled by the ReminderContact setter instead.
        /// </summary>
        private void SetIsPresenceAvailable()
        {
            if (m_contact == null)
            {
                return;
            }

            PresenceAvailability availability;
            // The out value is cached so that GetPresenceNotAvailableReason can explain a false
            // result without querying again.
            IsPresenceAvailable = m_contact.IsNotifyWhenPresentAllowed(MasterViewModel.Instance.Model.GetComponent<XPComponentConfiguration>(), out availability);
            m_presenceAvailability = availability;
        }

        public bool IsPresenceAvailable
        {
            get { return m_isPresenceAvailable; }
            set
            {
                m_isPresenceAvailable = value;
                RaisePropertyChanged(() => IsPresenceAvailable);
            }
        }

        public bool IsContactBlocked
        {
            get { return m_isContactBlocked; }
            set
            {
                m_isContactBlocked = value;
                RaisePropertyChanged(() => IsContactBlocked);
            }
        }

        public bool IsNotifyWhenPresent
        {
            get { return m_isNotifyWhenPresent; }
            set
            {
                m_isNotifyWhenPresent = value;
                RaisePropertyChanged(() => IsNotifyWhenPresent);
            }
        }

        /// <summary>
        /// HasReminder and NoReminder drive the dialog's two choices. Both setters do nothing until
        /// a model is assigned or when the value is unchanged.
        /// </summary>
        public bool HasReminder
        {
            get { return m_hasReminder; }
            set
            {
                if (ReminderModel == null || m_hasReminder == value)
                {
                    return;
                }

                m_hasReminder = value;
                RaisePropertyChanged(() => HasReminder);

                if (m_hasReminder)
                {
                    // The field is written directly so that NoReminder's setter logic does not run
                    // again while this one is in progress.
                    m_noReminder = false;
                    RaisePropertyChanged(() => NoReminder);

                    // A default date is filled in only when the current Date/TimeStamp text does
                    // not parse, so an existing due date is kept when the user switches back to a
                    // reminder.
                    if (!GetDueDate().HasValue)
                    {
                        SetDefaultDate();
                    }
                }
                else
                {
                    // Presence notification requires a due date, so turning the reminder off also
                    // clears the notify option. NoReminder is left as it was here.
                    IsNotifyWhenPresent = false;
                }

                PresenceNotAvailableReason = GetPresenceNotAvailableReason();
            }
        }

        public bool NoReminder
        {
            get { return m_noReminder; }
            set
            {
                if (ReminderModel == null || m_noReminder == value)
                {
                    return;
                }

                m_noReminder = value;
                RaisePropertyChanged(() => NoReminder);

                if (m_noReminder)
                {
                    IsNotifyWhenPresent = false;
                    // Mirrors HasReminder's setter by writing the other flag's field directly.
                    // Setting NoReminder to false does not turn HasReminder on.
                    m_hasReminder = false;
                    RaisePropertyChanged(() => HasReminder);
                }

                PresenceNotAvailableReason = GetPresenceNotAvailableReason();
            }
        }

        /// <summary>
        /// Every incoming value is replaced by a slot from the sorted list before it is stored, so
        /// the dropdown only ever holds one of its own entries.
        /// </summary>
        public object SelectedTimeInDropdown
        {
            get { return m_selectedTimeInDropdown; }
            set
            {
                bool update = true;
                var nextDateTime = FindNextAvailableTime(value);

                // Compared by reference. Snapped values always come from the same list, so picking
                // the same slot again returns the same instance and no notification is raised.
                if (m_selectedTimeInDropdown == nextDateTime)
                {
                    update = false;
                }

                if (!update)
                {
                    return;
                }

                m_selectedTimeInDropdown = nextDateTime;
                RaisePropertyChanged(() => SelectedTimeInDropdown);
            }
        }

        public IReadOnlyList<XPCommand> ToolbarCommands
        {
            get { return m_toolbarCommands; }
            private set
            {
                if (Equals(m_toolbarCommands, value))
                {
                    return;
                }

                m_toolbarCommands = value;
                RaisePropertyChanged(() => ToolbarCommands);
            }
        }

        /// <summary>
        /// Handlers are registered before any source exists. They only start firing once Initialize
        /// and ReminderContact add the model and the contact as sources.
        /// </summary>
        public ReminderDialogViewModel()
        {
            m_observer.RegisterHandler<XPReminderEntry>(XPReminderEntry.SubjectProperty, ReminderEntry_SubjectChanged);
            m_observer.RegisterHandler<XPReminderEntry>(XPReminderEntry.ContactProperty, ReminderEntry_ContactChanged);
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceFlagsProperty, ContactPresenceFlags_Changed);
            m_observer.RegisterHandler<XPContact>(XPContact.PresenceRoleAndRightsProperty, (a_c, a_arg) => IsContactBlocked = a_c?.PresenceRoleAndRights?.IsBlockedContact == true);

            // Must run before anything sets SelectedTimeInDropdown, because the snapping search
            // reads the sorted copy this setter builds.
            TimeStamps = new List<string>(CreateTimestamps());
        }

        #region Commands

        public ICommand SaveReminderCommand
        {
            get
            {
                return m_saveReminderCommand ?? (m_saveReminderCommand = new RelayCommand<Window>(SaveReminder));
            }
        }

        public ICommand DeleteReminderCommand
        {
            get
            {
                return m_deleteReminderCommand ?? (m_deleteReminderCommand = new RelayCommand<Window>(DeleteReminder));
            }
        }

        public ICommand SetDoneReminderCommand
        {
            get
            {
                return m_setDoneReminderCommand ?? (m_setDoneReminderCommand = new RelayCommand<Window>(SetDoneReminder));
            }
        }

        public ICommand SetNotDoneReminderCommand
        {
            get
            {
                return m_setNotDoneReminderCommand ?? (m_setNotDoneReminderCommand = new RelayCommand<Window>(SetNotDoneReminder));
            }
        }

        private ICommand m_saveReminderCommand;
        private ICommand m_deleteReminderCommand;
        private ICommand m_setDoneReminderCommand;
        private ICommand m_setNotDoneReminderCommand;

        #endregion

        /// <summary>
        /// The checks are ordered: a missing contact wins over a missing due date, and only with
        /// both present does the availability result decide. Null means there is nothing to
        /// explain.
        /// </summary>
        private string GetPresenceNotAvailableReason()
        {
            if (ReminderContact == null)
            {
                return Resource.Reminder_PresenceNotAvailableReason_NoContact;
            }

            if (!HasReminder)
            {
                return Resource.Reminder_PresenceNotAvailableReason_NoReminderDate;
            }

            // Also null when availability is unknown or Available. Values that have no mapped text
            // come back null from PresenceAvailabilityToString.
            return m_presenceAvailability.HasValue && m_presenceAvailability != PresenceAvailability.Available ? PresenceAvailabilityToString(m_presenceAvailability.Value) : null;
        }

        /// <summary>
        /// Both the no-subscription case and the unsupported contact type share one message. Every
        /// other value, Available included, yields null.
        /// </summary>
        private string PresenceAvailabilityToString(PresenceAvailability a_availability)
        {
            switch (a_availability)
            {
                case PresenceAvailability.NoSubscriptions:
                case PresenceAvailability.ContactTypeDoesNotSupportPresence: return Resource.Reminder_PresenceNotAvailableReason_PresenceNotSupportedByContact;
                case PresenceAvailability.FeatureNotActivatedOnServer: return Resource.Reminder_PresenceNotAvailableReason_PresenceFeatureNotActivated;
                default: return null;
            }
        }

        /// <summary>
        /// Returns the first slot that is at or after the given text and strictly after the slot
        /// before it, using current-culture string comparison. Text that is null or not a string
        /// compares below every slot and falls through to the first one.
        /// </summary>
        private object FindNextAvailableTime(object a_time)
        {
            var selectedTime = a_time as string;

            // With a single slot there is nothing to search, so that slot is always returned.
            if (m_timeStampsForSearch.Count == 1)
            {
                return m_timeStampsForSearch[0];
            }

            // The search starts at 1 so that each slot can be compared with its predecessor. For
            // example, "09:10" lies between "09:00" and "09:30", so "09:30" is returned.
            for (int i = 1; i < m_timeStampsForSearch.Count; i++)
            {
                if (string.Compare(m_timeStampsForSearch[i - 1], selectedTime, StringComparison.CurrentCulture) < 0 &&
                    string.Compare(m_timeStampsForSearch[i], selectedTime, StringComparison.CurrentCulture) >= 0)
                {
                    return m_timeStampsForSearch[i];
                }
            }

            // Reached when nothing matched. An exact "00:00" ends up here, and so does anything
            // after the last slot, such as "23:45", which wraps round to "00:00".
            return m_timeStampsForSearch[0];
        }

        private void SetDefaultDate()
        {
            var newDueDate = CalculateSuggestedDate();
            SetDueDate(newDueDate);
        }

        /// <summary>
        /// Splits one DateTime into the two text fields that GetDueDate later parses back together.
        /// </summary>
        private void SetDueDate(DateTime a_dueDate)
        {
            Date = a_dueDate.ToShortDateString();
            // The time of day is formatted as zero-padded "hh:mm", the same shape as the dropdown
            // slots, and the TimeStamp setter then snaps the dropdown to the matching or next
            // slot.
            TimeStamp = a_dueDate.TimeOfDay.ToString("hh\\:mm", CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Keeps the day of an existing due date but takes the current time of day. It then adds 30
        /// minutes and moves forward to the next 10-minute mark.
        /// </summary>
        private DateTime CalculateSuggestedDate()
        {
            var fowardOid = ReminderModel.DueDate.HasValue ? ReminderModel.DueDate.Value.Date + DateTime.Now.TimeOfDay : DateTime.Now;
            var defaultTime = fowardOid.AddMinutes(30);

            // A minute value that is already a multiple of 10 still moves a full 10 minutes
            // forward. For example, 14:07 becomes 14:37 and then 14:40, while 14:10 becomes 14:40
            // and then 14:50. Seconds are carried over.
            int minuteDiff = defaultTime.Minute % 10;
            int newMinutes = 10 - minuteDiff;
            return defaultTime.AddMinutes(newMinutes);
        }

        /// <summary>
        /// Asks for confirmation, then runs the toolbar's delete command. A USMException shows its
        /// own message, while any other failure shows a generic deletion error. In both cases the
        /// window stays open.
        /// </summary>
        private async void DeleteReminder(Window a_window)
        {
            try
            {
                MessageBoxResult result = MessageBoxResult.None;
                // The answer is read right after Send, so the callback has to run before Send
                // returns. If no recipient answers, the result stays None and nothing is deleted.
                Messenger.Default.Send(new MessageDialogMessage(Resource.Reminder_DeleteEntryMessage, Resource.Reminder_DeleteEntryTitle, MessageBoxButton.YesNoCancel, a_result => result = a_result));

                // Only an explicit Yes goes ahead; No and Cancel both leave the reminder
                // unchanged.
                if (result != MessageBoxResult.Yes)
                {
                    return;
                }

                // Unlike the other actions, deleting does not call UpdateModel, so unsaved edits
                // in the form are discarded.
                await TryExecuteCommandAsync(ATCommandId.ReminderDelete);
                a_window?.Close();
                Messenger.Default.Send(string.Format(Resource.ReminderMessage_Deleted, ReminderModel.Subject), MessengerToken.NotificationMessage);
            }
            catch (USMException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (Exception e)
            {
                ErrorMessage = Resource.ReminderErrorMessage_DeletionFailed;
                Logger.ERROR(() => e);
            }
        }

        /// <summary>
        /// Validation failures raised by UpdateModel surface as InvalidOperationException and show
        /// their message in ErrorMessage. The model has not been changed at that point, because
        /// Validate runs first.
        /// </summary>
        private async void SaveReminder(Window a_window)
        {
            try
            {
                // Reset before the save so that the stored entry counts as not yet recognized.
                ReminderModel.IsRecognized = false;
                UpdateModel();

                await TryExecuteCommandAsync(ATCommandId.ReminderAdd);

                Logger.TRACE(() => $"Reminder saved: {ReminderModel.Subject} {ReminderModel.Description} {ReminderModel.ContactDisplayName}");
                a_window?.Close();
                // IsNewReminder is read after the add command has run, and it selects between the
                // "created" and "saved" notification texts.
                var text = string.Format(ReminderModel.IsNewReminder ? Resource.ReminderMessage_Created : Resource.ReminderMessage_Saved, ReminderModel.Subject);
                Messenger.Default.Send(text, MessengerToken.NotificationMessage);
            }
            catch (InvalidOperationException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (USMException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (Exception e)
            {
                ErrorMessage = Resource.ReminderErrorMessage_SavingFailed;
                Logger.ERROR(() => e);
            }
        }

        /// <summary>
        /// Writes the form to the model and saves it before the state change, so edits made in the
        /// dialog are kept when the entry is marked done. SetNotDoneReminder uses the same order.
        /// </summary>
        private async void SetDoneReminder(Window a_window)
        {
            try
            {
                UpdateModel();
                // If the first command throws, the second never runs and the window stays open
                // with an error.
                await TryExecuteCommandAsync(ATCommandId.ReminderAdd);
                await TryExecuteCommandAsync(ATCommandId.ReminderSetDone);

                a_window?.Close();
                Messenger.Default.Send(string.Format(Resource.ReminderMessage_SetDone, ReminderModel.Subject), MessengerToken.NotificationMessage);
            }
            catch (InvalidOperationException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (USMException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (Exception e)
            {
                ErrorMessage = Resource.ReminderErrorMessage_SavingFailed;
                Logger.ERROR(() => e);
            }
        }

        private async void SetNotDoneReminder(Window a_window)
        {
            try
            {
                UpdateModel();
                await TryExecuteCommandAsync(ATCommandId.ReminderAdd);
                await TryExecuteCommandAsync(ATCommandId.ReminderSetNotDone);

                a_window?.Close();
                Messenger.Default.Send(string.Format(Resource.ReminderMessage_SetNotDone, ReminderModel.Subject), MessengerToken.NotificationMessage);
            }
            catch (InvalidOperationException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (USMException e)
            {
                ErrorMessage = e.Message;
                Logger.ERROR(() => e);
            }
            catch (Exception e)
            {
                ErrorMessage = Resource.ReminderErrorMessage_SavingFailed;
                Logger.ERROR(() => e);
            }
        }

        /// <summary>
        /// Copies the form back into the model. Validate is called first, so invalid input throws
        /// before any model field is touched.
        /// </summary>
        private void UpdateModel()
        {
            Validate();

            var dueDate = GetDueDate();

            ReminderModel.Subject = Subject;
            ReminderModel.Description = Description;

            // A null ReminderContact does not clear the model's contact here; clearing depends on
            // DisplayName further down.
            if (ReminderContact != null)
            {
                ReminderModel.Contact = ReminderContact;
            }

            bool oldIsNotifyWhenPresent = ReminderModel.IsNotifyWhenPresent;
            // Stored only when a contact exists, presence is available and the user asked for it.
            // Any of these missing stores false.
            ReminderModel.IsNotifyWhenPresent = ReminderContact != null && IsPresenceAvailable && IsNotifyWhenPresent;

            // Clearing the contact sets DisplayName to null through the ReminderContact setter,
            // and that is the signal used here to drop the model's contact.
            if (DisplayName == null)
            {
                ReminderModel.Contact = null;
            }

            // With a reminder set, dueDate is non-null here, because Validate has already rejected
            // an unparseable date.
            if (HasReminder)
            {
                if (dueDate != null)
                {
                    ReminderModel.DueDate = dueDate.Value;
                }
            }
            else
            {
                ReminderModel.DueDate = null;
            }

            // An entry that is not completed is re-armed when its due time lies in the future,
            // presence notification is requested, or the notify setting changed. For example,
            // moving yesterday's due date to tomorrow clears Notified so the reminder fires again.
            if (!ReminderModel.Completed.HasValue && ((dueDate != null && dueDate > DateTime.Now) || IsNotifyWhenPresent || oldIsNotifyWhenPresent != ReminderModel.IsNotifyWhenPresent))
            {
                ReminderModel.Notified = false;
                ReminderModel.IsRecognized = false;
            }
        }

        /// <summary>
        /// Returns null unless both the date text and the time text parse; used for validation, for
        /// saving and for deciding whether a default date is needed.
        /// </summary>
        private DateTime? GetDueDate()
        {
            DateTime date;
            TimeSpan time;

            // The date is parsed with CurrentCulture and the time with CurrentUICulture, after
            // passing through AddColonToTimeString. The time of day is added to midnight of the
            // parsed date, so "09:30" gives 09:30 on that day.
            if (DateTime.TryParse(Date, CultureInfo.CurrentCulture, DateTimeStyles.AssumeLocal, out date) && TimeSpan.TryParse(TimeStamp.AddColonToTimeString(), CultureInfo.CurrentUICulture, out time))
            {
                return date.Date + time;
            }

            return null;
        }

        /// <summary>
        /// Throws InvalidOperationException carrying a user-facing message for the first rule that
        /// fails. The subject is required in every case, and the date rules apply only with a
        /// reminder.
        /// </summary>
        private void Validate()
        {
            if (string.IsNullOrEmpty(Subject))
            {
                throw new InvalidOperationException(Resource.ReminderDialog_PleaseProvideSubject);
            }

            // Without a due date, a subject alone is enough to save.
            if (!HasReminder)
            {
                return;
            }

            var dueDate = GetDueDate();

            if (!dueDate.HasValue)
            {
                throw new InvalidOperationException(Resource.ReminderDialog_PleaseProvideDate);
            }

            if (string.IsNullOrEmpty(TimeStamp))
            {
                throw new InvalidOperationException(Resource.ReminderDialog_PleaseProvideTime);
            }

            TimeSpan result;

            if (!TimeSpan.TryParse(TimeStamp.AddColonToTimeString(), CultureInfo.CurrentUICulture, out result))
            {
                throw new InvalidOperationException(Resource.ReminderDialog_PleaseProvideTimeInCorrectFormat);
            }

            // Only new reminders have to lie at least 30 seconds in the future; existing ones may
            // keep a due time that has passed.
            if (dueDate.HasValue && ReminderModel.IsNewReminder && dueDate < DateTime.Now.AddSeconds(30))
            {
                throw new InvalidOperationException(Resource.ReminderDialog_PleaseProvideDateInFuture);
            }
        }

        /// <summary>
        /// The popup window and the chosen contact both come back through callbacks. The window is
        /// shown right after Send, so the window callback has to run before Send returns.
        /// </summary>
        private void SearchContact(FrameworkElement a_frameworkElement)
        {
            Window contactFinder = null;

            // A picked contact goes through the ReminderContact setter, which updates the display
            // name, the presence state and possibly the subject.
            Messenger.Default.Send(new CreateFindContactPopupCallbackMessage(a_frameworkElement, a_w => contactFinder = a_w, a_c => ReminderContact = a_c));
            contactFinder.Show();
        }

        public ICommand SearchContactCommand
        {
            get
            {
                return m_searchContactCommand ?? (m_searchContactCommand = new RelayCommand<FrameworkElement>(SearchContact));
            }
        }

        public ICommand ClearContactCommand
        {
            get
            {
                return m_clearContactCommand ?? (m_clearContactCommand = new RelayCommand(ClearContact));
            }
        }

        public ICommand ClearSubjectCommand
        {
            get
            {
                return m_clearSubjectCommand ?? (m_clearSubjectCommand = new RelayCommand(ClearSubject));
            }
        }

        public ICommand ClearDescriptionCommand
        {
            get
            {
                return m_clearDescriptionCommand ?? (m_clearDescriptionCommand = new RelayCommand(ClearDescription));
            }
        }

        public ICommand OpenContactCardCommand
        {
            get
            {
                return m_openContactCardCommand ?? (m_openContactCardCommand = new RelayCommand(OpenContactCard));
            }
        }

        public ICommand OpenHelpCommand
        {
            get
            {
                return m_openHelpCommand ?? (m_openHelpCommand = new RelayCommand(OpenHelp));
            }
        }

        private ICommand m_searchContactCommand;
        private ICommand m_clearContactCommand;
        private ICommand m_clearSubjectCommand;
        private ICommand m_clearDescriptionCommand;
        private ICommand m_openContactCardCommand;
        private ICommand m_openHelpCommand;

        private void ClearContact()
        {
            ReminderContact = null;
        }

        private void ClearDescription()
        {
            Description = null;
        }

        private void ClearSubject()
        {
            Subject = null;
        }

        /// <summary>
        /// Does nothing without a contact; otherwise it builds a contact card model and asks the
        /// application controller to open it over the main window.
        /// </summary>
        private void OpenContactCard()
        {
            if (ReminderContact == null)
            {
                return;
            }

            var contactCard = MasterViewModel.Instance.Contacts.CreateContactCardModel(ReminderContact);
            var args = new OpenContactCardArgs
            {
                Owner = Application.Current.MainWindow,
                Model = contactCard
            };

            MasterViewModel.Instance.ApplicationController.Send(null, ApplicationControllerState.OpenContactCard, args);
        }

        /// <summary>
        /// Runs on every ReminderModel assignment. The fields are filled only after the contact
        /// search completes. Contact, subject, description and notify state are loaded only for
        /// existing reminders, while new ones start with a reminder enabled and a suggested date.
        /// </summary>
        private async void Initialize()
        {
            // Clears the sources left over from an earlier model before the new one is attached.
            m_observer.ClearSource();
            m_observer.AddSource(ReminderModel, ATPropertyObserver.SourceReference.Strong);

            try
            {
                // A failed search is logged and ignored, so the dialog still opens with whatever
                // contact the model already holds.
                await ReminderModel.SearchContactAsync();
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }

            // Set before the reminder flags so that the reason text and the prefilled subject see
            // the contact.
            ReminderContact = ReminderModel.Contact;

            // For a new model the date fields are empty, so turning HasReminder on makes its
            // setter fill in the suggested date.
            if (ReminderModel.IsNewReminder)
            {
                HasReminder = true;
            }
            else
            {
                HasReminder = ReminderModel.DueDate != null;

                if (ReminderModel.DueDate != null)
                {
                    // The stored due date is shown in local time.
                    SetDueDate(ReminderModel.DueDate.Value.ToLocalTime());
                }
                else
                {
                    Date = null;
                    TimeStamp = null;
                }

                Subject = ReminderModel.Subject;
                Description = ReminderModel.Description;
                IsNotifyWhenPresent = ReminderContact != null && ReminderModel.IsNotifyWhenPresent;
            }

            // Keeps the two choices opposite even when HasReminder did not change and its setter
            // returned early.
            NoReminder = !HasReminder;
            // Overrides the name set by the ReminderContact setter with the name stored on the
            // reminder.
            DisplayName = ReminderModel.ContactDisplayName;

            SetWindowTitle();
            CreateToolbar();
        }

        /// <summary>
        /// The commands are collected for this model. On failure a warning is logged and
        /// ToolbarCommands is left unchanged, so the save and delete actions later fail with their
        /// generic error.
        /// </summary>
        private void CreateToolbar()
        {
            try
            {
                var toolbar = MasterViewModel.Instance.Model.Main.CommandManager.CreateCommandToolbar<XPReminderEntry>(XPCommandToolbarId.ReminderWindow, beforeExecute: ReminderDialogToolbar_BeforeExecute);
                toolbar.GetCommands(ReminderModel);
                ToolbarCommands = toolbar.Collection;
            }
            catch (Exception a_e)
            {
                MasterViewModel.Instance.Logger.WARNING(a_e);
            }
        }

        /// <summary>
        /// Tags each toolbar command before it runs so that its handler can tell the command came
        /// from this dialog.
        /// </summary>
        private static void ReminderDialogToolbar_BeforeExecute(XPCommandToolbar a_commandToolbar, XPCommand a_command)
        {
            a_command.SetCommandData("CommandExecutionSource", CommandExecutionSource.ReminderDialog);
        }

        /// <summary>
        /// Builds a default subject from the contact's display name, falling back to the company
        /// field and then to the other field.
        /// </summary>
        private static string GetPrefilledSubject(XPContact a_xpContact)
        {
            var candidate = (!string.IsNullOrEmpty(a_xpContact.DisplayName)
                ? a_xpContact.DisplayName
                : ((VDCField)a_xpContact.BaseContact.CnoCompany)?.RawValue
                  ?? ((VDCField)a_xpContact.BaseContact.CnoOther2)?.RawValue);

            // Returns an empty string rather than null when none of the three sources has text, so
            // the Subject setter still receives a value.
            return !string.IsNullOrEmpty(candidate)
                ? string.Format(Resource.ReminderDialog_PrefilledSubjectTemplate, candidate ?? "")
                : "";
        }

        private void ReminderEntry_SubjectChanged(XPReminderEntry a_reminderEntry, System.ComponentModel.PropertyChangedEventArgs a_e)
        {
            SetWindowTitle();
        }

        /// <summary>
        /// Runs when the observer reports that the model's contact changed, and passes the new
        /// value through the full ReminderContact setter.
        /// </summary>
        private void ReminderEntry_ContactChanged(XPReminderEntry a_reminderEntry, System.ComponentModel.PropertyChangedEventArgs a_e)
        {
            ReminderContact = a_reminderEntry.Contact;
        }

        private void ContactPresenceFlags_Changed(XPContact a_contact, System.ComponentModel.PropertyChangedEventArgs a_e)
        {
            SetIsPresenceAvailable();
        }

        /// <summary>
        /// New reminders get a fixed title. Existing ones show their subject and are refreshed when
        /// the observer reports a change to the model's subject.
        /// </summary>
        private void SetWindowTitle()
        {
            WindowTitle = ReminderModel.IsNewReminder
                ? Resource.ReminderDialog_Title_NewReminder
                : $"{Resource.ReminderDialog_Title_ExistingReminder}: {ReminderModel.Subject}";
        }

        /// <summary>
        /// Produces 48 slots from 00:00 to 23:30 in 30-minute steps. They are zero-padded, so
        /// string order follows clock order.
        /// </summary>
        private static IEnumerable<string> CreateTimestamps()
        {
            for (int i = 0; i < 24; i++)
            {
                yield return GetLocalTime(TimeSpan.FromHours(i));
                yield return GetLocalTime(TimeSpan.FromHours(i) + TimeSpan.FromMinutes(30));
            }
        }

        /// <summary>
        /// The "hh" format of a TimeSpan gives the hour component as two digits, for example 9
        /// hours 30 minutes becomes "09:30".
        /// </summary>
        private static string GetLocalTime(TimeSpan a_time)
        {
            return a_time.ToString("hh\\:mm", CultureInfo.CurrentUICulture);
        }

        /// <summary>
        /// Finds the toolbar command with the given id and awaits it. A missing command or toolbar
        /// raises an exception, which the calling action catches and shows as its generic error.
        /// </summary>
        private async Task TryExecuteCommandAsync(ATCommandId a_cmdId)
        {
            await ToolbarCommands.FirstOrDefault(a_c => a_c.CommandId == a_cmdId).ExecuteAsync();
        }

        /// <summary>
        /// Any exception while opening the documentation is passed to the error display instead of
        /// being thrown.
        /// </summary>
        private static void OpenHelp()
        {
            try
            {
                DocumentationHelper.Open(MasterViewModel.Instance.DocumentationUrl, 211);
            }
            catch (Exception e)
            {
                Messenger.Default.Send(e, MessengerToken.ShowError);
            }
        }

        /// <summary>
        /// Releases the observer, which drops the model and contact sources, and the contact
        /// monitor before the base cleanup runs.
        /// </summary>
        public override void Cleanup()
        {
            m_observer.SmartDispose();
            m_contactMonitor.SafeDispose();
            base.Cleanup();
        }

        private IReadOnlyList<XPCommand> m_toolbarCommands;
        private XPReminderEntry m_reminderModel;
        private XPContactExtensionSet m_contactMonitor;
    }
}
