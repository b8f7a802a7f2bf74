/*
 * Debounces calendar change notifications. Each incoming notification is kept as one entry per
 * subscription id. A later poll hands out only the entries that have passed the created and
 * last-modified cut-offs, so a burst of events on one calendar is handed out once.
 * SetCalendarModifiedNotification adds or extends an entry, GetNotificationsDue takes the ripe
 * entries out grouped by creation time, and RemoveNotifications drops one subscription's entry.
 * All access to the shared dictionary goes through one lock object, which the caller may supply. A
 * throttled purge removes entries older than the much longer bug-check limits so that
 * GenerateErrorReport can list them.
 */
using CALBEREL.Office365.CalendarSync.Notifications;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.Office365.CalendarSync
{
    public class CalendarSyncStarterNotification : CalendarSyncStarterBase
    {
        #region - - -     memb.variables   - - -
        /// <summary>
        /// The lock object for m_dictNotifications. It is the caller's object when one is passed to
        /// the constructor, so other code can serialize with this class.
        /// </summary>
        private readonly object m_notificationSync;
        private readonly IATLog m_logger;
        #endregion

        #region - - -     Interface functions   - - -
        // NotificationEntry is deleted if Created-date is older than as m_intervalNotificationCreated.
        // In addition to this, it is checked, if the m_intervalNotificationLastModified is passed.
        // By this mechanism, we prevent, that a SyncProcess is started too often if there are multiple consecutive events.
        protected readonly TimeSpan m_intervalNotificationCreated = new TimeSpan(0, 1, 0);
        protected readonly TimeSpan m_intervalNotificationLastModified = new TimeSpan(0, 0, 30);
        /// <summary>
        /// Every later notification for an existing entry sets LastModified to now plus this
        /// offset. With the 30 s interval, such an entry becomes due about 32 s after its latest
        /// event.
        /// </summary>
        protected readonly TimeSpan m_intervalNotificationLastModifiedAddOffset = new TimeSpan(0, 0, 2);
        #endregion
        #region - - -     for bug check   - - -
        /// <summary>
        /// The bug-check limits: entries past 30 minutes since creation or last modification count
        /// as invalid, and the check runs at most once every 20 minutes.
        /// </summary>
        protected readonly TimeSpan TimeSpanNotificationInvalidAfterCreated = new TimeSpan(0, 30, 0);
        protected readonly TimeSpan TimeSpanNotificationInvalidAfterLastModified = new TimeSpan(0, 30, 0);
        protected readonly TimeSpan TimeSpanBetweenChecksForInvalidNotifications = new TimeSpan(0, 20, 0);
        /// <summary>
        /// The start point of the purge throttle. tryRemoveInvalidNotificationEntries sets it to
        /// the current time whenever a purge actually runs.
        /// </summary>
        private DateTime m_lastCheckForInvalidNotificationsUTC = DateTime.Now;
        #endregion

        #region - - -     memb.variables   - - -
        /// <summary>
        /// The pending notifications, keyed by subscription id. One entry per subscription collects
        /// every notification value until the entry is handed out or removed.
        /// </summary>
        private readonly Dictionary<string, CalendarModifiedNotification> m_dictNotifications = new Dictionary<string, CalendarModifiedNotification>();
        /// <summary>
        /// Reset to the local time on each due-check that finds at least one pending entry, whether
        /// or not any entry is due.
        /// </summary>
        protected DateTime m_localTimeLastNotificationEvent = DateTime.Now;
        #endregion

        #region - - -     Constructor   - - -
        public CalendarSyncStarterNotification(object a_syncObject, IATLog a_log = null)
        {
            m_logger = ATLogVerifier.Verify<IATLog>(a_log);
            m_notificationSync = new object();
            // Without a shared sync object, the private one created above stays the lock.
            if (a_syncObject != null)
            {
                m_notificationSync = a_syncObject;
            }
        }

        public CalendarSyncStarterNotification(IATLog a_log = null) : this(null, a_log)
        {
        }
        #endregion


        #region - - -     overrides   - - -
        public override bool UseSyncStarter(StartSyncMethod a_method)
        {
            bool bRetval = CalendarStartSyncHelper.UseSyncStarterNotifications(a_method);
            return bRetval;
        }

        /// <summary>
        /// Chooses the tasks from the old and new user data. A new user gets sync tasks followed by
        /// add-and-subscribe. A changed mail address first closes the old mailbox, then gets sync
        /// tasks and a new subscription. Any other change only gets sync tasks.
        /// </summary>
        public override CalendarTaskBase CreateAddOrUpdateUserTasks(IGraphServiceClientFactory serviceClientFactory, GraphUser oldUserData, GraphUser a_userData)
        {
            // The subscribe task is built first. If it cannot be created, null is returned in
            // every case, including the unchanged-address case that does not use it.
            CalendarTaskSubscribeMailbox subcribeTask = CalendarTaskSubscribeMailbox.CreateAddMailboxAndSubscribeTask(serviceClientFactory, a_userData);
            if (subcribeTask == null)
            {
                return null;
            }

            if (oldUserData == null)
            {
                CalendarTaskTransaction tTrans = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
                CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, tTrans, oldUserData, a_userData);
                tTrans.Add(subcribeTask);
                return tTrans;
            }

            if (CalendarStartSyncHelper.HasMailAddrChanged(oldUserData, a_userData))
            {
                CalendarTaskTransaction tTrans = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
                // The old mailbox is closed by the old guid before the new one is subscribed, so
                // the old subscription is closed before the new one is created.
                tTrans.Add(new CalendarTaskCloseMailbox(serviceClientFactory, oldUserData.UserGuid));
                CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, tTrans, oldUserData, a_userData);
                tTrans.Add(subcribeTask);
                return tTrans;
            }
            else
            {
                CalendarTaskTransaction tTrans = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
                CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, tTrans, oldUserData, a_userData);
                return tTrans;
            }
        }
        #endregion

        #region - - - interface (Receiver)given notifications into my list - - -
        public void SetCalendarModifiedNotification(string a_subscriptionId, NotificationValue a_notificationValue, GraphTaskReasonForIssuing a_reason)
        {
            // Every notification uses the 2 s offset as its delay.
            setCalendarModifiedNotification(a_subscriptionId, a_notificationValue, m_intervalNotificationLastModifiedAddOffset, a_reason);
        }

        public void RemoveNotifications(string a_subscriptionId)
        {
            removeSubscriptionFromNotificationList(a_subscriptionId);
        }

        /// <summary>
        /// Each call consumes what it returns. A second call right after returns only the entries
        /// that became due in between.
        /// </summary>
        public SortedDictionary<DateTime, List<CalendarModifiedNotification>> GetNotificationsDue()
        {
            return getNotificationEntriesAndRemoveThem();
        }
        #endregion

        #region - - -     memb.functions (intern)   - - -
        protected SortedDictionary<DateTime, List<CalendarModifiedNotification>> getNotificationEntriesAndRemoveThem()
        {
            // Records the keys taken, so that they can be removed after the loop. Removing entries
            // while enumerating the dictionary would make the foreach throw.
            Dictionary<string, CalendarModifiedNotification> dictAll = new Dictionary<string, CalendarModifiedNotification>();
            SortedDictionary<DateTime, List<CalendarModifiedNotification>> sortedValues = new SortedDictionary<DateTime, List<CalendarModifiedNotification>>();
            try
            {
                lock (m_notificationSync)
                {
                    // Example: at 12:00:00 UTC the last-modified cut-off is 11:59:30 and the
                    // created cut-off is 11:59:00, and both are passed to
                    // IsCreatedOrLastModifiedBefore.
                    DateTime todoTimeUTC = DateTime.UtcNow;
                    DateTime todoTimeLastModifiedUTC = todoTimeUTC - m_intervalNotificationLastModified;
                    DateTime todoTimeCreatedUTC = todoTimeUTC - m_intervalNotificationCreated;
                    if (m_dictNotifications.Count > 0)
                    {
                        m_localTimeLastNotificationEvent = DateTime.Now;
                    }

                    foreach (KeyValuePair<string, CalendarModifiedNotification> kv in m_dictNotifications)
                    {
                        if (kv.Value.IsCreatedOrLastModifiedBefore(todoTimeCreatedUTC, todoTimeLastModifiedUTC))
                        {
                            CalendarModifiedNotification curEntry = kv.Value;
                            string usedSubscriptionId = kv.Key;
                            // The key is written into the entry so that consumers still know the
                            // subscription after entries are grouped by time.
                            curEntry.SubscriptionId = usedSubscriptionId;
                            dictAll.Add(usedSubscriptionId, curEntry);
                            DateTime createdUTC = curEntry.Created;
                            // fill a sorted dictionary
                            List<CalendarModifiedNotification> lstEntries;
                            // Entries created at the same instant share one list. The
                            // SortedDictionary orders the groups by creation time, oldest first.
                            bool bHasKey = sortedValues.TryGetValue(createdUTC, out lstEntries);
                            if (bHasKey)
                            {
                                // This method only stores new non-null lists, but a null list
                                // would be replaced rather than dereferenced.
                                if (lstEntries == null)
                                {
                                    lstEntries = new List<CalendarModifiedNotification>();
                                    lstEntries.Add(curEntry);
                                    sortedValues[createdUTC] = lstEntries;
                                }
                                else
                                {
                                    lstEntries.Add(curEntry);
                                }
                            }
                            else
                            {
                                lstEntries = new List<CalendarModifiedNotification>();
                                lstEntries.Add(curEntry);
                                sortedValues.Add(createdUTC, lstEntries);
                            }
                        }
                    }
                    // now remove all processed entries
                    foreach (string key in dictAll.Keys)
                    {
                        m_dictNotifications.Remove(key);
                    }
                }
            }
            catch (Exception ex)
            {
                // On an exception the groups collected so far are still returned, and any keys not
                // yet removed stay pending.
                NLogger.WARNING(ex);
            }
            return sortedValues;
        }


        /// <summary>
        /// Reports whether any entry is past the last-modified cut-off only. The created-time
        /// cut-off used by getNotificationEntriesAndRemoveThem plays no part here, and errors give
        /// false.
        /// </summary>
        protected bool isAnythingTodo()
        {
            try
            {
                lock (m_notificationSync)
                {
                    DateTime todoTime = DateTime.UtcNow - m_intervalNotificationLastModified;
                    if (m_dictNotifications.Any(a_kv => a_kv.Value.IsLastModifiedBefore(todoTime)))
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.ERROR(ex);
                return false;
            }
            return false;
        }

        protected void setCalendarModifiedNotification(string a_subscriptionId, NotificationValue a_notificationValue, TimeSpan a_delaytime, GraphTaskReasonForIssuing a_reason)
        {
            // Blank ids are logged and ignored, so nothing is ever stored under an empty key.
            if (String.IsNullOrWhiteSpace(a_subscriptionId))
            {
                NLogger.WARNING("setCalendarModifiedNotification() failed. SubscriptionId null or empty.");
                return;
            }
            NLogger.INFO("Calendar with subscriptionId(" + a_subscriptionId + ") is set to modified.");
            try
            {
                lock (m_notificationSync)
                {
                    CalendarModifiedNotification entry;
                    // For an existing entry only LastModified moves, pushing its due time back
                    // with each event. Its creation time is untouched, so the created-time cut-off
                    // still limits how long a steady stream of events can delay the entry.
                    // Example: events at t and t+10 s set LastModified to t+12 s. The reason
                    // passed with a later event is not stored on the entry.
                    if (m_dictNotifications.TryGetValue(a_subscriptionId, out entry))
                    {
                        // A null value stored under the key is replaced by a fresh entry, as if
                        // the key were absent.
                        if (entry == null)
                        {
                            // generate a new one
                            entry = new CalendarModifiedNotification(a_delaytime, a_subscriptionId, a_reason);
                            entry.Add(a_notificationValue);
                            m_dictNotifications[a_subscriptionId] = entry;
                        }
                        else
                        {
                            DateTime modifiedTimeUTC = DateTime.UtcNow + a_delaytime;
                            entry.LastModified = modifiedTimeUTC;
                            entry.Add(a_notificationValue);
                        }
                    }
                    else
                    {
                        // generate a new one
                        CalendarModifiedNotification entryNew = new CalendarModifiedNotification(a_delaytime, a_subscriptionId, a_reason);
                        entryNew.Add(a_notificationValue);
                        m_dictNotifications.Add(a_subscriptionId, entryNew);
                    }
                }
            }
            catch (Exception ex)
            {
                NLogger.WARNING(ex);
            }
        }

        protected void removeSubscriptionFromNotificationList(string a_subscriptionId)
        {
            if (String.IsNullOrWhiteSpace(a_subscriptionId))
            {
                // no exception
                return;
            }
            // The blank-id check above runs before the lock. Removing an unknown id does nothing.
            lock (m_notificationSync)
            {
                try
                {
                    if (m_dictNotifications.ContainsKey(a_subscriptionId))
                    {
                        m_dictNotifications.Remove(a_subscriptionId);
                    }
                    return;
                }
                catch (Exception ex)
                {
                    NLogger.WARNING(ex);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns null when the throttle interval has not passed or nothing is invalid. Otherwise
        /// it returns the entries it removed. Example: with 20 minutes and a last run at 10:00, a
        /// call at 10:15 returns null and a call at 10:21 checks.
        /// </summary>
        protected Dictionary<string, CalendarModifiedNotification> tryRemoveInvalidNotificationEntries(TimeSpan tsBetweenChecksForInvalidNotifications)
        {
            DateTime todoTimeUTCNow = DateTime.UtcNow;
            DateTime todoCheckAfterUTC = m_lastCheckForInvalidNotificationsUTC + tsBetweenChecksForInvalidNotifications;
            if (todoTimeUTCNow < todoCheckAfterUTC)
            {
                return null;
            }
            // The throttle timestamp is updated before any entry is examined, so a run that finds
            // nothing still postpones the next check.
            m_lastCheckForInvalidNotificationsUTC = todoTimeUTCNow;
            Dictionary<string, CalendarModifiedNotification> invalidNotifications = new Dictionary<string, CalendarModifiedNotification>();
            lock (m_notificationSync)
            {
                try
                {
                    DateTime todoTimeUTC = DateTime.UtcNow;
                    // Uses the 30-minute bug-check limits instead of the short debounce intervals,
                    // so only entries that were never handed out in time qualify.
                    DateTime todoTimeLastModifiedUTC = todoTimeUTC - TimeSpanNotificationInvalidAfterLastModified;
                    DateTime todoTimeCreatedUTC = todoTimeUTC - TimeSpanNotificationInvalidAfterCreated;
                    foreach (KeyValuePair<string, CalendarModifiedNotification> kv in m_dictNotifications)
                    {
                        if (kv.Value.IsCreatedOrLastModifiedBefore(todoTimeCreatedUTC, todoTimeLastModifiedUTC))
                        {
                            CalendarModifiedNotification curEntry = kv.Value;
                            string usedSubscriptionId = kv.Key;
                            curEntry.SubscriptionId = usedSubscriptionId;
                            DateTime dtCreatedUTC = curEntry.Created;
                            try
                            {
                                // Keys come from a dictionary, so an Add failure here would not
                                // come from a duplicate id. Any failure is logged and the entry
                                // stays pending.
                                invalidNotifications.Add(usedSubscriptionId, curEntry);
                            }
                            catch (Exception ex)
                            {
                                NLogger.ERROR(ex);
                            }
                        }
                    }
                    if (invalidNotifications.Count < 1)
                    {
                        return null;
                    }
                    foreach (string strKey in invalidNotifications.Keys)
                    {
                        m_dictNotifications.Remove(strKey);
                    }
                }
                catch (Exception ex)
                {
                    NLogger.WARNING(ex);
                }
            }
            return invalidNotifications;
        }

        /// <summary>
        /// Returns null for a null or empty map. Entries with blank keys are skipped. Each other
        /// entry is written as a blank line, the key, the notification's display string when the
        /// notification is not null, and another blank line.
        /// </summary>
        public static string GenerateErrorReport(Dictionary<string, CalendarModifiedNotification> a_invalidNotifications)
        {
            if (a_invalidNotifications == null)
            {
                return null;
            }
            if (a_invalidNotifications.Count < 1)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            sb.AppendLine();
            foreach (KeyValuePair<string, CalendarModifiedNotification> kv in a_invalidNotifications)
            {
                string strKey = kv.Key;
                CalendarModifiedNotification notification = kv.Value;
                if (!String.IsNullOrWhiteSpace(strKey))
                {
                    sb.AppendLine();
                    sb.AppendLine(strKey);
                    if (notification != null)
                    {
                        sb.AppendLine(notification.ToDisplayString());
                    }
                    sb.AppendLine();
                }
            }
            sb.AppendLine();
            return sb.ToString();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Falls back to the calendar sync log when no logger was kept.
        /// </summary>
        protected IATLog NLogger
        {
            get
            {
                if (m_logger != null)
                {
                    return m_logger;
                }
                return Log.Office365CalendarSync;
            }
        }
        #endregion
    }
}
