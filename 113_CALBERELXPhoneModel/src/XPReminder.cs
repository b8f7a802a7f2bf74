/*
 * Keeps a reminder list, a list of toasts for due reminders and a week-long agenda of
 * appointments, meetings and dated reminders in step with a reminder service client. InitAsync
 * wires the contacts appointments and journal meetings into a property observer, initialises the
 * client and loads everything. After that, cache-change, push and day-change events drive
 * LoadReminders, which rebuilds the reminder tuples and then rebuilds the agenda from them. Each
 * mutating call and each cache or push event enqueues a marker on an event queue whose batches
 * trigger SaveLocal. Reloading reminders and showing toasts are skipped once Dispose has run, the
 * client is terminating or the reminder list is disabled by component flags.
 */
namespace CALBEREL.XPhone.Model
{
    using CALBEREL.Atlas;
    using CALBEREL.Atlas.Events;
    using CALBEREL.Atlas.Log;
    using CALBEREL.Atlas.Model;
    using CALBEREL.Atlas.TPL;
    using CALBEREL.Atlas.UserService.Appointment;
    using CALBEREL.Atlas.UserService.Reminder;
    using CALBEREL.XPhone.Model.Converter;
    using Unity;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// Z2009 Add reminder feature
    /// </summary>
    public sealed class XPReminder : ATPropertyChangedBase, IDisposable
    {
        private readonly USMReminderClient m_reminderClient;
        private readonly XPhoneClient m_root;
        /// <summary>
        /// Backing list for ReminderEntries: each tuple pairs a group with an entry, or with null
        /// as a placeholder when that group has no reminders.
        /// </summary>
        private readonly ATObservableCollection<Tuple<XPReminderGroup, XPReminderEntry>> m_reminderEntries;
        /// <summary>
        /// Backing list for AppointmentEntries; Item2 is null for a placeholder row added for
        /// today's group.
        /// </summary>
        private readonly ATObservableCollection<Tuple<XPAppointmentGroup, XPAppointmentEntry>> m_appointmentEntries;
        /// <summary>
        /// Reminders currently shown as toasts. LoadReminders creates new entry objects on every
        /// load, so toasts are matched to reminders by Id, not by reference.
        /// </summary>
        private readonly ATObservableCollection<XPReminderEntry> m_toasts;
        private readonly XPDayChangeTracker m_dayChangeTracker;
        /// <summary>
        /// Save trigger: every caller enqueues true, so the payload carries nothing but the fact
        /// that something changed; batches are handled by EventQueue_OnDequeueEvents.
        /// </summary>
        private readonly ATEventQueue<bool> m_eventQueue;
        /// <summary>
        /// Created with weak source references; the two collection handlers registered in the
        /// constructor ask for strong ones instead.
        /// </summary>
        private readonly ATPropertyObserver m_observer = ATPropertyObserver.Create(ATPropertyObserver.SourceReference.Weak);

        /// <summary>
        /// Set once by Dispose; LoadReminders and ShowReminderToasts return early when it is set.
        /// </summary>
        private bool m_disposed;

        /// <summary>
        /// Handles one batch of dequeued markers with a single SaveLocal, however many changes the
        /// batch holds; exceptions are logged and not rethrown.
        /// </summary>
        private void EventQueue_OnDequeueEvents(System.Collections.Generic.List<bool> a_eventDatas)
        {
            try
            {
                XPLog.Reminder.TRACE(() => "Queue event -> Save reminder list in user.config");
                SaveLocal();
            }
            catch (Exception ex)
            {
                XPLog.Reminder.ERROR(() => ex);
            }
        }

        public ATReadOnlyObservableCollection<Tuple<XPAppointmentGroup, XPAppointmentEntry>> AppointmentEntries { get; }
        /// <summary>
        /// Replaced wholesale by CreateAppointmentGroups on every agenda rebuild, so entries always
        /// refer to the groups of the latest rebuild.
        /// </summary>
        internal List<XPAppointmentGroup> AppointmentGroups { get; private set; }

        //GUI

        public ATReadOnlyObservableCollection<Tuple<XPReminderGroup, XPReminderEntry>> ReminderEntries { get; }
        public static readonly ATPropertyInfo ReminderEntriesProperty = ATPropertyInfo.Create((XPReminder a_r) => a_r.ReminderEntries);
        /// <summary>
        /// Fixed at two groups, Open and Done; LoadReminders relies on every entry's Group matching
        /// one of them.
        /// </summary>
        internal List<XPReminderGroup> ReminderGroups { get; }
        public ATReadOnlyObservableCollection<XPReminderEntry> Toasts { get; }
        public static readonly ATPropertyInfo ExpiredEntriesCountProperty = ATPropertyInfo.Create((XPReminder a_prop) => a_prop.ExpiredEntriesCount, true);

        /// <summary>
        /// Number of non-placeholder reminders with IsExpired set, recomputed by
        /// RefreshReminderEntries and stored through AutoGet/AutoSet.
        /// </summary>
        [ATSupportPropertyChanged(true)]
        public int ExpiredEntriesCount
        {
            get { return AutoGet(0); }
            private set { AutoSet(value); }
        }

        /// <summary>
        /// Only builds state and subscriptions; nothing is loaded until InitAsync. The groups,
        /// collections and queue all exist before the day tracker starts, because its DayChanged
        /// handler reads them.
        /// </summary>
        internal XPReminder([ATNotNull] XPhoneClient a_root)
        {
            m_root = a_root ?? throw new ArgumentNullException(nameof(a_root));
            m_reminderClient = new USMReminderClient(XPLog.Reminder);
            m_reminderClient.OnReminderCacheChanged += ReminderClient_OnReminderCacheChanged;
            m_reminderClient.OnPushReminders += ReminderClient_OnPushReminders;
            ReminderGroups = new List<XPReminderGroup>
            {
                new XPReminderGroup(ResX.Ids_Reminder_ReminderGroupOpen, XPReminderGroup.ReminderGroup.Open, true),
                new XPReminderGroup(ResX.Ids_Reminder_ReminderGroupDone, XPReminderGroup.ReminderGroup.Done, false)
            };
            m_reminderEntries = new ATObservableCollection<Tuple<XPReminderGroup, XPReminderEntry>>(true);
            ReminderEntries = new ATReadOnlyObservableCollection<Tuple<XPReminderGroup, XPReminderEntry>>(m_reminderEntries, true);
            m_eventQueue = new ATEventQueue<bool>();
            // EventCollectionTime is set to 5000 before the queue is enabled; markers reach
            // OnDequeueEvents as a list, so a burst of changes results in one SaveLocal per list.
            m_eventQueue.EventCollectionTime = 5000;
            m_eventQueue.Enabled = true;
            m_eventQueue.OnDequeueEvents += EventQueue_OnDequeueEvents;
            AppointmentGroups = new List<XPAppointmentGroup>();
            m_appointmentEntries = new ATObservableCollection<Tuple<XPAppointmentGroup, XPAppointmentEntry>>(true);
            AppointmentEntries = new ATReadOnlyObservableCollection<Tuple<XPAppointmentGroup, XPAppointmentEntry>>(m_appointmentEntries, true);

            // Handlers are registered with no source yet; InitAsync adds the appointment and
            // meeting collections, and a change to either reruns the matching loader over the
            // whole collection.
            m_observer.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<USMAppointmentEntry>, USMAppointmentEntry>(
                null,
                AppointmentsCollectionChanged, 
                ATPropertyObserver.SourceReference.Strong);

            m_observer.RegisterObservableCollectionHandler<ATReadOnlyObservableCollection<Tuple<XPMeetingGroup,XPMeetingEntry>>, Tuple<XPMeetingGroup,XPMeetingEntry>>(
                null,
                MeetingCollectionChanged, ATPropertyObserver.SourceReference.Strong);


            m_toasts = new ATObservableCollection<XPReminderEntry>(true);
            Toasts = new ATReadOnlyObservableCollection<XPReminderEntry>(m_toasts, true);

            // A day change reloads reminders, which also rebuilds the day groups relative to the
            // new current time.
            m_dayChangeTracker = new XPDayChangeTracker();
            m_dayChangeTracker.DayChanged += DayChangeTracker_DayChanged;
            m_dayChangeTracker.Start();
        }

        private void AppointmentsCollectionChanged(ATReadOnlyObservableCollection<USMAppointmentEntry> a_appointments, object a_obj, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
        {
            // Rebuilds the whole agenda from a copy of the current appointments; the change
            // arguments are not used.
            LoadAppointments(a_appointments.ToList());
        }

        private void MeetingCollectionChanged(ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> a_meetings, object a_obj, System.Collections.Specialized.NotifyCollectionChangedEventArgs a_args)
        {
            UpdateMeetingAppointments(a_meetings);
        }

        private void DayChangeTracker_DayChanged(object a_sender, EventArgs a_e)
        {
            LoadReminders();
        }

        /// <summary>
        /// Failures at any step are logged and swallowed, so the returned task completes normally
        /// and the remaining steps are skipped.
        /// </summary>
        internal async Task InitAsync()
        {
            try
            {
                XPLog.Reminder.TRACE(() => "Initialize reminder list");
                // With DisableReminderList set nothing is wired, and the client is never
                // initialised or started.
                if ((m_root.ComponentFlags & XPComponentFlags.DisableReminderList) != 0)
                {
                    XPLog.Reminder.TRACE(() => "Component in model is disabled (DisableReminderList) -> reminder list disabled");
                    return;
                }
                var appointmentEntries = m_root.GetComponentThrow<XPComponentContacts>().Appointment.AppointmentEntries;
                // Earlier sources are cleared first so that a repeated call starts from no
                // observed collections.
                m_observer.ClearSource();
                m_observer.AddCollectionSource(appointmentEntries, ATPropertyObserver.SourceReference.Default);
                // On the first call ReminderEntries is still empty, so this agenda has no
                // reminders; LoadReminders rebuilds it once the cache is loaded.
                LoadAppointments(appointmentEntries);

                var meetingEntries = m_root.GetComponentThrow<XPComponentJournal>().MeetingEntries;
                m_observer.AddCollectionSource(meetingEntries, ATPropertyObserver.SourceReference.Default);
                // Marks meetings that are already running before any change event arrives.
                UpdateMeetingAppointments(meetingEntries);

                // With local storage the cache is initialised from the local config section after
                // start-up; otherwise the local section is updated and compared. Both variants
                // create a cache when no configuration exists.
                var initFlags = m_root.ComponentFlags.HasFlag(XPComponentFlags.UseLocalStorage) ? (USMReminderClient.InitFlag.CreateCacheOnNoConfiguration | USMReminderClient.InitFlag.InitFromLocalConfigSectionAfterStartUp) : (USMReminderClient.InitFlag.CreateCacheOnNoConfiguration | USMReminderClient.InitFlag.UpdateLocalConfigSectionAndCompare);
                await m_reminderClient.InitAsync(m_root.Unity, m_root.GetComponentThrow<XPComponentConfiguration>().UserSettings, initFlags).ContinueWithThreadPool(false);
                // Reminders are loaded only after the client init completes, because LoadReminders
                // reads its cache; passing true clears every existing toast before the expired
                // ones are shown.
                LoadReminders();
                ShowToastsForExpiredReminders(true);

                // Push delivery starts last, so pushed ids can be resolved against already loaded
                // entries in FindReminderEntry.
                await m_reminderClient.TryStartPushRemindersAsync().ContinueWithThreadPool(false);
            }
            catch (Exception ex)
            {
                XPLog.Reminder.ERROR(() => ex);
            }
        }

        /// <summary>
        /// Idempotent through m_disposed. The queue handler is detached before the queue is
        /// disposed, and queue errors are ignored so the client, observer and day tracker are still
        /// released.
        /// </summary>
        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;

            try
            {
                m_eventQueue.OnDequeueEvents -= EventQueue_OnDequeueEvents;
                m_eventQueue.SafeDispose();
            }
            catch
            {
                // ignored
            }

            if (m_reminderClient != null)
            {
                m_reminderClient.OnReminderCacheChanged -= ReminderClient_OnReminderCacheChanged;
                m_reminderClient.OnPushReminders -= ReminderClient_OnPushReminders;
            }
            m_reminderClient.SafeDispose();
            m_observer.SafeDispose();
            m_dayChangeTracker.Stop();
            m_dayChangeTracker.SafeDispose();
        }

        internal Task<List<USMReminderEntry>> AddOrUpdateReminderAsync([ATNotNull] XPReminderEntry a_reminderEntry)
        {
            // A null entry throws before anything is queued.
            if (a_reminderEntry == null)
            {
                throw new ArgumentNullException(nameof(a_reminderEntry));
            }
            // The marker is queued before the client call; the client's task is returned
            // unawaited, so its failures reach the caller.
            m_eventQueue.Enqueue(true, true);
            return m_reminderClient.AddOrUpdateReminderAsync(a_reminderEntry.GetUsmReminderEntry());
        }

        internal Task SetDoneReminderAsync(List<XPReminderEntry> a_reminderEntries)
        {
            var reminderIds = a_reminderEntries.Select(a_r => a_r.Id).ToList();
            // Toasts for these ids are removed at once, before the client has finished marking the
            // reminders done.
            RemoveReminderToasts(reminderIds);
            m_eventQueue.Enqueue(true, true);
            return m_reminderClient.SetDoneReminderAsync(reminderIds);
        }

        internal async Task SetNotDoneReminderAsync(List<XPReminderEntry> a_reminderEntries)
        {
            var reminderIds = a_reminderEntries.Select(a_r => a_r.Id).ToList();
            // Unlike SetDoneReminderAsync, no toast is touched here; toasts are reconciled the
            // next time the cache-changed handler runs ShowToastsForExpiredReminders.
            m_eventQueue.Enqueue(true, true);
            await m_reminderClient.SetNotDoneReminderAsync(reminderIds).ContinueWithThreadPool(false);
        }

        internal Task DeleteAsync(XPReminderEntry a_reminderEntry)
        {
            var reminderId = a_reminderEntry.Id;
            // The toast is removed first so a deleted reminder does not stay on screen while the
            // client call runs.
            RemoveReminderToast(reminderId);
            m_eventQueue.Enqueue(true, true);
            return m_reminderClient.DeleteReminderAsync(new List<Guid> { reminderId });
        }

        internal Task DeleteAsync(List<XPReminderEntry> a_reminderEntries)
        {
            var reminderIds = a_reminderEntries.Select(a_r => a_r.Id).ToList();
            // Same order as the single-entry overload: toasts go first, then the marker, then one
            // client call for all ids.
            RemoveReminderToasts(reminderIds);
            m_eventQueue.Enqueue(true, true);
            return m_reminderClient.DeleteReminderAsync(reminderIds);
        }

        internal Task<List<USMReminderEntry>> DelayReminderByMinutesAsync([ATNotNull] USMReminderEntry a_reminderEntry, int a_delayInMinutes)
        {
            if (a_reminderEntry == null)
            {
                throw new ArgumentNullException(nameof(a_reminderEntry));
            }
            // Mutates the passed entry: a delay of 10 sets the due time to m_root.LocalNow plus
            // ten minutes, and the entry is marked not completed before it is sent.
            a_reminderEntry.DueDate = m_root.LocalNow.AddMinutes(a_delayInMinutes);
            a_reminderEntry.Uncomplete();
            m_eventQueue.Enqueue(true, true);
            return m_reminderClient.AddOrUpdateReminderAsync(a_reminderEntry);
        }

        /// <summary>
        /// Z2009 if no DueDate present set Tomorrow 8 am as DueDate
        /// </summary>
        /// <param name="a_reminderEntry">a_reminderEntry</param>
        internal Task<List<USMReminderEntry>> DelayReminderTillTomorrowAsync([ATNotNull] USMReminderEntry a_reminderEntry)
        {
            if (a_reminderEntry == null)
            {
                throw new ArgumentNullException(nameof(a_reminderEntry));
            }
            // An existing due time keeps its time of day and moves to tomorrow by DateTime.Today
            // rather than m_root.LocalNow: due at 14:30:15 on any day becomes 14:30:15 tomorrow,
            // with sub-second parts dropped.
            if (a_reminderEntry.DueDate.HasValue)
            {
                var time = a_reminderEntry.DueDate.Value;
                a_reminderEntry.DueDate = DateTime.Today.AddDays(1).AddHours(time.Hour).AddMinutes(time.Minute).AddSeconds(time.Second);
            }
            else
            {
                a_reminderEntry.DueDate = DateTime.Today.AddDays(1).AddHours(8);
            }
            a_reminderEntry.Uncomplete();
            m_eventQueue.Enqueue(true, true);
            return m_reminderClient.AddOrUpdateReminderAsync(a_reminderEntry);
        }

        /// <summary>
        /// Writes the client cache to the local config section keyed by the user's UserId and
        /// ServerId; a disabled list returns early, and any error is logged rather than thrown.
        /// </summary>
        internal void SaveLocal()
        {
            try
            {
                XPLog.Reminder.TRACE(() => "Save reminder list in user.config");
                if ((m_root.ComponentFlags & XPComponentFlags.DisableReminderList) != 0)
                {
                    XPLog.Reminder.TRACE(() => "Component in model is disabled (DisableReminderList) -> reminder list disabled");
                    return;
                }
                var client = m_root.GetComponentThrow<XPComponentConfiguration>();
                m_reminderClient.SaveToLocalConfigSection(client.ReminderAppDataLocal, client.UserSettings.UserId, client.UserSettings.ServerId);
            }
            catch (Exception ex)
            {
                XPLog.Reminder.ERROR(() => ex);
            }
        }

        /// <summary>
        /// async void, so callers cannot await it. IsRecognized is set first so ShouldShowToast
        /// rejects this reminder from then on; update failures are ignored and the toast is removed
        /// once the update has finished either way.
        /// </summary>
        public async void CloseToast(XPReminderEntry a_reminder)
        {
            try
            {
                a_reminder.IsRecognized = true;
                await AddOrUpdateReminderAsync(a_reminder).ContinueWithThreadPool(false);
            }
            catch
            {
                // ignored
            }
            RemoveReminderToast(a_reminder.Id);
        }

        /// <summary>
        /// A fresh Guid and the optional due date; like every overload, the result is flagged
        /// IsNewReminder.
        /// </summary>
        public static XPReminderEntry CreateReminderEntry([ATNotNull] XPhoneClient a_root, DateTime? a_dueDate = null)
        {
            if (a_root == null)
            {
                throw new ArgumentNullException(nameof(a_root));
            }
            var usmReminderEntry = new USMReminderEntry(Guid.NewGuid()) { DueDate = a_dueDate };
            return new XPReminderEntry(a_root, usmReminderEntry) { IsNewReminder = true };
        }

        public static XPReminderEntry CreateReminderEntry([ATNotNull] XPContact a_xpContact)
        {
            if (a_xpContact == null)
            {
                throw new ArgumentNullException(nameof(a_xpContact));
            }
            var usmReminderEntry = new USMReminderEntry(Guid.NewGuid());
            return new XPReminderEntry(a_xpContact.Root, usmReminderEntry) { Contact = a_xpContact, IsNewReminder = true };
        }

        public static XPReminderEntry CreateReminderEntry([ATNotNull] XPhoneClient a_root, [ATNotNull] string a_number)
        {
            if (a_root == null)
            {
                throw new ArgumentNullException(nameof(a_root));
            }
            // An empty number is rejected with ArgumentNullException, the same as null.
            if (string.IsNullOrEmpty(a_number))
            {
                throw new ArgumentNullException(nameof(a_number));
            }
            var usmReminderEntry = new USMReminderEntry(Guid.NewGuid());
            var xpReminderEntry = new XPReminderEntry(a_root, usmReminderEntry);
            xpReminderEntry.SetDummyContact(a_number);
            xpReminderEntry.IsNewReminder = true;
            return xpReminderEntry;
        }

        public static XPReminderEntry CreateReminderEntry([ATNotNull] XPJournalEntry a_journalEntry)
        {
            if (a_journalEntry == null)
            {
                throw new ArgumentNullException(nameof(a_journalEntry));
            }
            var usmReminderEntry = new USMReminderEntry(Guid.NewGuid());
            var xpReminderEntry = new XPReminderEntry(a_journalEntry.ComponentJournal.Root, usmReminderEntry);
            xpReminderEntry.SetJournalContact(a_journalEntry);
            xpReminderEntry.IsNewReminder = true;
            return xpReminderEntry;
        }

        /// <summary>
        /// Keeps the original Id and IsNewReminder flag but copies the data into a new
        /// USMReminderEntry, so edits on the copy do not go through the original's USMReminderEntry
        /// object.
        /// </summary>
        public static XPReminderEntry CreateReminderEntry([ATNotNull] XPReminderEntry a_reminderEntry)
        {
            if (a_reminderEntry == null)
            {
                throw new ArgumentNullException(nameof(a_reminderEntry));
            }
            var usmReminderEntry = new USMReminderEntry(a_reminderEntry.Id);
            usmReminderEntry.CopyData(a_reminderEntry.GetUsmReminderEntry());
            return new XPReminderEntry(a_reminderEntry.Root, usmReminderEntry)
            {
                Contact = a_reminderEntry.Contact,
                PartnerCallNumber = a_reminderEntry.PartnerCallNumber,
                CallSerial = a_reminderEntry.CallSerial,
                IsNewReminder = a_reminderEntry.IsNewReminder,
            };
        }

        /// <summary>
        /// Updates the expired count, toasts the pushed ids and queues a save; the reminder list
        /// itself is not reloaded. ShowReminderToasts is async void, so the save marker is queued
        /// before the toasts have been added.
        /// </summary>
        private void ReminderClient_OnPushReminders(object a_sender, USMReminderClient.PushRemindersEventArgs a_args)
        {
            try
            {
                XPLog.Reminder.TRACE(() => "ReminderClient_OnPushReminders called");
                RefreshReminderEntries();
                ShowReminderToasts(a_args.PushList);
                m_eventQueue.Enqueue(true, true);
            }
            catch (Exception e)
            {
                XPLog.Reminder.ERROR(() => e);
            }
        }

        private void RefreshReminderEntries()
        {
            try
            {
                // Counts non-null entries with IsExpired set: three open reminders with two
                // expired, plus a null placeholder for an empty Done group, gives 2.
                ExpiredEntriesCount = ReminderEntries.Select(a_r => a_r?.Item2).Count(a_r => a_r != null && a_r.IsExpired);
            }
            catch (Exception e)
            {
                XPLog.Reminder.ERROR(e, a_level: ATLogLevel.Error);
            }
        }

        /// <summary>
        /// Ids without a current entry, or whose entry is not expired or is already recognized, are
        /// skipped. Each contact search is awaited before its toast is added, so toasts appear one
        /// after another in id order.
        /// </summary>
        private async void ShowReminderToasts(List<Guid> a_reminderIds)
        {
            try
            {
                XPLog.Reminder.TRACE(() => $"ShowReminderToasts: disposed={m_disposed}, state={m_root.State}");
                if (m_disposed)
                {
                    return;
                }
                if (m_root.State == XPClientState.Terminating || m_root.ComponentFlags.HasFlag(XPComponentFlags.DisableReminderList))
                {
                    return;
                }
                foreach (var id in a_reminderIds)
                {
                    var reminder = FindReminderEntry(id);
                    if (reminder != null && ShouldShowToast(reminder))
                    {
                        await reminder.SearchContactAsync().ContinueWithThreadPool(false);
                        // The id predicate is how TryAdd matches a toast already present for this
                        // reminder.
                        m_toasts.TryAdd(reminder, a_r => a_r.Id == id);
                    }
                }
            }
            catch (Exception ex)
            {
                XPLog.Reminder.ERROR(() => ex);
            }
        }

        /// <summary>
        /// LoadReminders runs first so that the count and the toast reconciliation work on the new
        /// entry objects.
        /// </summary>
        private void ReminderClient_OnReminderCacheChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                XPLog.Reminder.TRACE(() => "ReminderClient_OnReminderCacheChanged called");
                LoadReminders();
                RefreshReminderEntries();
                // false keeps toasts that are still due and removes only those whose reminders are
                // no longer expired or are now recognized.
                ShowToastsForExpiredReminders(false);
                m_eventQueue.Enqueue(true, true);
            }
            catch (Exception e)
            {
                XPLog.Reminder.ERROR(() => e);
            }
        }

        /// <summary>
        /// Rebuilds ReminderEntries from the client cache with new XPReminderEntry objects each
        /// time, so references from an earlier load are no longer in the list. If an entry's Group
        /// matches neither group, First throws and the catch leaves the list as it was. It ends by
        /// rebuilding the agenda, which mixes in dated open reminders.
        /// </summary>
        private void LoadReminders()
        {
            try
            {
                XPLog.Reminder.TRACE(() => $"LoadReminders: disposed={m_disposed}, state={m_root.State}");
                if (m_disposed)
                {
                    return;
                }
                if (m_root.State == XPClientState.Terminating || m_root.ComponentFlags.HasFlag(XPComponentFlags.DisableReminderList))
                {
                    return;
                }
                var reminders = m_reminderClient.Cache.ReminderCollection.Values;
                var reminderItems = new List<Tuple<XPReminderGroup, XPReminderEntry>>();
                foreach (var reminder in reminders)
                {
                    var entry = new XPReminderEntry(m_root, reminder);
                    var group = ReminderGroups.First(a_g => a_g.Group == entry.Group);
                    reminderItems.Add(new Tuple<XPReminderGroup, XPReminderEntry>(group, entry));
                }
                // A group with no reminders gets a null placeholder so both groups stay in the
                // list.
                foreach (var group in ReminderGroups)
                {
                    if (reminderItems.All(a_r => a_r.Item1.Group != group.Group))
                    {
                        reminderItems.Add(new Tuple<XPReminderGroup, XPReminderEntry>(group, null));
                    }
                }

                // Open reminders sort by due date, then creation time; null due dates, the
                // placeholder included, come first under the default comparer for nullable values.
                var openReminderItems = new List<Tuple<XPReminderGroup, XPReminderEntry>>(reminderItems.Where(a_r => a_r.Item1.Group == XPReminderGroup.ReminderGroup.Open)
                    .OrderBy(a_r => a_r.Item1.Group)
                    .ThenBy(a_r => a_r.Item2?.DueDate)
                    .ThenBy(a_r => a_r.Item2?.Created));

                // Done reminders show the most recently completed first; ties fall back to
                // creation time.
                var doneReminderItems = new List<Tuple<XPReminderGroup, XPReminderEntry>>(reminderItems.Where(a_r => a_r.Item1.Group == XPReminderGroup.ReminderGroup.Done)
                    .OrderBy(a_r => a_r.Item1.Group)
                    .ThenByDescending(a_r => a_r.Item2?.Completed)
                    .ThenBy(a_r => a_r.Item2?.Created));

                // Open items always precede done items, whatever the sort inside each part.
                var sortedItems = openReminderItems.Concat(doneReminderItems);

                m_reminderEntries.Swap(sortedItems);

                LoadAppointments(m_root.GetComponentThrow<XPComponentContacts>().Appointment.AppointmentEntries);
            }
            catch (Exception ex)
            {
                XPLog.Reminder.ERROR(() => ex);
            }
        }

        /// <summary>
        /// Example: toasts show A and B, and the expired, unrecognized reminders are B and C. With
        /// a_clearExisting false, A is removed and B and C are passed on; with true, A and B are
        /// both removed first, then B and C are shown.
        /// </summary>
        private void ShowToastsForExpiredReminders(bool a_clearExisting)
        {
            try
            {
                var expiredReminders = ReminderEntries.Where(a_r => a_r.Item2 != null && ShouldShowToast(a_r.Item2)).Select(a_r => a_r.Item2.Id).ToList();

                var toastReminders = m_toasts.Select(a_t => a_t.Id).ToList();
                var toastsToRemove = a_clearExisting ? toastReminders : toastReminders.Where(a_t => !expiredReminders.Contains(a_t)).ToList();
                RemoveReminderToasts(toastsToRemove);
                ShowReminderToasts(expiredReminders);
            }
            catch (Exception e)
            {
                XPLog.Reminder.ERROR(() => e);
            }
        }

        private bool ShouldShowToast(XPReminderEntry a_reminderEntry)
        {
            // A toast is wanted only for an expired reminder that is not yet marked IsRecognized,
            // which CloseToast sets.
            return a_reminderEntry.IsExpired && !a_reminderEntry.IsRecognized;
        }

        private void RemoveReminderToast(Guid a_toastToRemove)
        {
            RemoveReminderToasts(new List<Guid> { a_toastToRemove });
        }

        private void RemoveReminderToasts(List<Guid> a_toastsToRemove)
        {
            // Each id is removed by predicate against the toast's Id, since toast objects can
            // differ from the current entries.
            foreach (var id in a_toastsToRemove)
            {
                m_toasts.TryRemove(a_t => a_t.Id == id);
            }
        }

        public XPReminderEntry FindReminderEntry(Guid a_id)
        {
            // Null placeholders are skipped by the null-conditional chain; returns null when no
            // entry has the id.
            return ReminderEntries.FirstOrDefault(a_entry => a_entry?.Item2?.Id == a_id)?.Item2;
        }

        /// <summary>
        /// Steps run in order: CreateAppointmentGroups replaces AppointmentGroups and fixes the
        /// window, appointments and then dated reminders are placed into those groups, a today
        /// placeholder is added, and the sorted result goes to Swap. An error before Swap leaves
        /// the previous entries in place.
        /// </summary>
        private void LoadAppointments(IEnumerable<USMAppointmentEntry> a_appointments)
        {
            try
            {
                var datePeriod = CreateAppointmentGroups();

                var appointmentEntries = GetAppointmentEntries(a_appointments, datePeriod.Item1, datePeriod.Item2);

                AddReminderEntries(appointmentEntries, datePeriod.Item1, datePeriod.Item2);

                AddTodayGroupIfNotExists(appointmentEntries, datePeriod.Item1);

                // Ordered by day group, then by the entry's own Group, SortTime and EndTime.
                var sortedItems = appointmentEntries
                    .OrderBy(a_r => a_r.Item1.Group)
                    .ThenBy(a_r => a_r.Item2?.Group)
                    .ThenBy(a_r => a_r.Item2?.SortTime)
                    .ThenBy(a_r => a_r.Item2?.EndTime);

                m_appointmentEntries.Swap(sortedItems);
            }
            catch (Exception e)
            {
                XPLog.Reminder.ERROR(e, a_level: ATLogLevel.Error);
            }
        }

        /// <summary>
        /// Sets IsActive on every non-placeholder agenda entry reached through the contacts
        /// component's Reminder; does nothing while m_root.Components is still null.
        /// </summary>
        private void UpdateMeetingAppointments(ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> a_meetings)
        {
            if(m_root.Components == null)
            {
                return;
            }
            try
            {
                var appointments = m_root.GetComponentThrow<XPComponentContacts>().Reminder.AppointmentEntries;
                foreach (var appointmentEntry in appointments)
                {
                    if (appointmentEntry.Item2 != null)
                    {
                        appointmentEntry.Item2.IsActive = IsMeetingActive(a_meetings, appointmentEntry.Item2);
                    }
                }
            }
            catch (Exception e)
            {
                XPLog.Reminder.ERROR(e, a_level: ATLogLevel.Error);
            }
        }

        /// <summary>
        /// True only for an appointment with a conference id, a start date before tomorrow's UTC
        /// date, and an active conference with the same id whose start matches. A match is either
        /// the exact start time or the conference's date plus its meeting setup's time of day:
        /// conference date D with a setup start of 10:00 matches an appointment starting at 10:00
        /// on D.
        /// </summary>
        private static bool IsMeetingActive(ATReadOnlyObservableCollection<Tuple<XPMeetingGroup, XPMeetingEntry>> a_meetings, XPAppointmentEntry a_appointment)
        {
            if(a_appointment?.ConferenceDbGuid == null)
            {
                return false;
            }

            if (a_appointment.StartTime == null)
            {
                return false;
            }
            else if(a_appointment.StartTime.Value.Date >= DateTime.UtcNow.AddDays(1).Date)
            {
                //The appointment is in the future
                return false;
            }

            var conference = a_meetings.FirstOrDefault(a_d => a_d.Item2?.Id == a_appointment.ConferenceDbGuid.Value.Guid)?.Item2;

            if(conference == null || !conference.IsActive)
            {
                return false;
            }
            else
            {
                if (a_appointment.StartTime == conference.StartTime)
                {
                    return true;
                }

                if (conference.Conversation?.MeetingInfo?.Setup != null)
                {
                    return a_appointment.StartTime == (conference.StartTime.Date + conference.Conversation.MeetingInfo.Setup.StartTime.TimeOfDay);
                }
            }

            return false;
        }

        /// <summary>
        /// Seven day groups from UtcNow (time of day included) through six days later, plus the
        /// additional group for anything beyond. Returns the two ends of that window for the
        /// placement steps.
        /// </summary>
        private (DateTime, DateTime) CreateAppointmentGroups()
        {
            var appointmentGroups = new List<XPAppointmentGroup>();

            var firstDate = DateTime.UtcNow;
            var maxDate = firstDate.AddDays(6);

            for (var i = 0; i <= 6; i++)
            {
                appointmentGroups.Add(new XPAppointmentGroup(m_root, firstDate.AddDays(i)));
            }

            appointmentGroups.Add(new XPAppointmentGroup(m_root, XPAppointmentGroup.AdditionalGroup));

            AppointmentGroups = appointmentGroups;

            return (firstDate, maxDate);
        }

        private List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> GetAppointmentEntries(IEnumerable<USMAppointmentEntry> a_appointments, DateTime a_firstDate, DateTime a_maxDate)
        {
            var appointmentEntries = new List<Tuple<XPAppointmentGroup, XPAppointmentEntry>>();

            foreach (var appointment in a_appointments)
            {
                AddAppointment(appointmentEntries, appointment, a_firstDate, a_maxDate);
            }

            return appointmentEntries;
        }

        /// <summary>
        /// Only reminders with a due date inside the window, not deleted and not completed, join
        /// the agenda. ReminderEntries is read here, so the result depends on LoadReminders having
        /// run.
        /// </summary>
        private void AddReminderEntries(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, DateTime a_firstDate, DateTime a_maxDate)
        {
            foreach (var reminder in ReminderEntries)
            {
                if (reminder.Item2?.DueDate == null 
                    || reminder.Item2.Deleted != null 
                    || reminder.Item2.Completed != null 
                    || reminder.Item2.DueDate.Value < a_firstDate 
                    || reminder.Item2.DueDate.Value > a_maxDate)
                {
                    continue;
                }

                AddReminderToAppointments(a_appointmentEntries, reminder.Item2);
            }
        }

        /// <summary>
        /// Appointments without OriginItemId or start time are dropped; a span over more than one
        /// calendar day is split into one entry per day.
        /// </summary>
        private void AddAppointment(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, USMAppointmentEntry a_appointment, DateTime a_firstDate, DateTime a_maxDate)
        {
            if (string.IsNullOrEmpty(a_appointment.OriginItemId))
            {
                return;
            }

            if (a_appointment.StartTime == null)
            {
                return;
            }

            var performance = GetAppointmentPeriod(a_appointment, a_firstDate);

            if (performance.Item3 > 1)
            {
                // Item2 is non-null here, because a day count above 1 is only computed when an end
                // time is set.
                AddAppointmentSeries(a_appointmentEntries, a_appointment, a_maxDate, performance.Item1, performance.Item2.Value, performance.Item3, performance.Item4);
            }
            else
            {
                AddAppointmentToGroup(a_appointmentEntries, a_appointment, a_maxDate, performance.Item1, performance.Item2, performance.Item4);
            }
        }

        /// <summary>
        /// Returns start, end, calendar days covered and an all-day flag. A 09:00 start on day D
        /// with a 17:00 end on D+2 is not whole days, so days = 2 + 1 = 3. A 00:00 start on D with
        /// a 00:00 end on D+2 is exactly two days, so all-day is true and days = 2. Without an end
        /// time the end is null and days is 1.
        /// </summary>
        private (DateTime, DateTime?, int, bool) GetAppointmentPeriod(USMAppointmentEntry a_appointment, DateTime a_firstDate)
        {
            var startTime = DateTime.MinValue;
            if (a_appointment.StartTime != null) startTime = a_appointment.StartTime.Value;
            DateTime? endTime = null;
            var diffDays = 1;
            var allDayEvent = false;
            if (a_appointment.EndTime != null)
            {
                if (a_appointment.EndTime.Value != DateTime.MinValue)
                {
                    endTime = a_appointment.EndTime.Value;
                    var diff = endTime.Value - startTime;
                    allDayEvent = Math.Abs(diff.TotalDays - diff.Days) < float.Epsilon;
                    diffDays = (endTime.Value.Date - startTime.Date).Days + (allDayEvent ? 0 : 1);
                }
            }

            return (startTime, endTime, diffDays, allDayEvent);
        }

        /// <summary>
        /// Each slice except the last ends at the next local midnight, converted back to UTC, and
        /// the next slice starts there. Three days from 09:00 on day D give D 09:00 to D+1 00:00,
        /// D+1 00:00 to D+2 00:00, and D+2 00:00 to the real end.
        /// </summary>
        private void AddAppointmentSeries(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, USMAppointmentEntry a_appointment, DateTime a_maxDate, DateTime a_startTime, DateTime a_endTime, int a_days, bool a_allDayEvent)
        {
            var day = 0;
            var startTime = a_startTime;
            do
            {
                DateTime endTime;
                if (day + 1 == a_days)
                {
                    endTime = a_endTime;
                }
                else
                {
                    endTime = startTime.ToLocalTime().AddDays(1).Date.ToUniversalTime();
                }
                AddAppointmentToGroup(a_appointmentEntries, a_appointment, a_maxDate, startTime, endTime, a_allDayEvent);
                startTime = endTime;
                day++;
            }
            while (day < a_days);
        }

        private void AddAppointmentToGroup(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, USMAppointmentEntry a_appointment, DateTime a_maxDate, DateTime a_startTime, DateTime? a_endTime, bool a_allDayEvent)
        {
            var localStartTime = XPDateTimeToDisplayStringConverter.ConvertToLocalDateTime(a_startTime, m_root.LocalTimeZone);

            // A start later than a_maxDate is replaced by the AdditionalGroup marker, so the entry
            // lands in the catch-all group instead of a day group.
            if (localStartTime > a_maxDate)
            {
                localStartTime = XPAppointmentGroup.AdditionalGroup;
            }
            var appointmentEntry = new XPAppointmentEntry(a_appointment, localStartTime, a_startTime, a_endTime, a_allDayEvent);
            AddAppointmentEntry(a_appointmentEntries, appointmentEntry);
        }

        private void AddReminderToAppointments(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, XPReminderEntry a_reminder)
        {
            var appointmentEntry = new XPAppointmentEntry(a_reminder);
            AddAppointmentEntry(a_appointmentEntries, appointmentEntry);
        }

        private void AddAppointmentEntry(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, XPAppointmentEntry a_appointmentEntry)
        {
            // An entry whose Group matches none of the current groups is dropped without notice.
            var firstGroup = AppointmentGroups.FirstOrDefault(a_g => a_g.Group == a_appointmentEntry.Group);
            if (firstGroup == null)
            {
                return;
            }
            a_appointmentEntries.Add(new Tuple<XPAppointmentGroup, XPAppointmentEntry>(firstGroup, a_appointmentEntry));
        }

        private void AddTodayGroupIfNotExists(List<Tuple<XPAppointmentGroup, XPAppointmentEntry>> a_appointmentEntries, DateTime a_firstDate)
        {
            foreach (var group in AppointmentGroups)
            {
                // When the list has entries, a null placeholder is added only for a group whose
                // Group equals a_firstDate and that no entry uses.
                if (a_appointmentEntries.All(a_r => a_r.Item1.Group != group.Group && group.Group == a_firstDate))
                {
                    a_appointmentEntries.Add(new Tuple<XPAppointmentGroup, XPAppointmentEntry>(group, null));
                }
            }
        }
    }
}
