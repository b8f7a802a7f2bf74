/*
 * Starts calendar syncs by polling. Each StartSync call asks the base class which users are due
 * and queues one polling sync task per user on the given worker. Both due-user queries pass the
 * fixed one-minute interval to the base implementations. CreateAddOrUpdateUserTasks builds task
 * transactions that add or close mailboxes directly and creates no subscription task.
 */
using CALBEREL.Office365.CalendarSync.Config;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Office365.CalendarSync
{
    public class CalendarSyncStarterPolling : CalendarSyncStarterExtended
    {
        #region - - -     Constructor   - - -

        public CalendarSyncStarterPolling(IATLog a_log=null) : base(a_log)
        {
        }
        #endregion

        #region - - -     overrides   - - -
        /// <summary>
        /// The check interval handed to both base due-user queries.
        /// </summary>
        public static readonly TimeSpan IntervalLastUsersDueCheck = new TimeSpan(0, 1, 0);
        /// <summary>
        /// That function has to be called periodically.
        /// It checks, if there are users which are due for sync.
        /// If yes, it queues a sync task for each of them.
        /// </summary>
        /// <returns>false if no client factory is given or an error occurred</returns>
        public override bool StartSync(IGraphServiceClientFactory a_serviceClientFactory, ICalendarWorkerThread a_worker)
        {
            // Without a client factory nothing is queued and false is returned.
            if (a_serviceClientFactory == null)
            {
                return false;
            }
            try
            {
                Logger.INFO("Lock aquired, now checking for users due for sync by polling.");

                // A null or empty result counts as success and gives true, because there is simply
                // nothing to queue.
                Dictionary<ATGuid, GraphUser> dictUserDatas = GetUsersForNextSyncDueEx(a_worker);
                if(dictUserDatas == null)
                {
                    return true;
                }
                if (dictUserDatas.Count < 1)
                {
                    return true;
                }
                IGraphServiceClientFactory tmpClientFactory = a_serviceClientFactory;
                foreach (KeyValuePair<ATGuid, GraphUser> userkv in dictUserDatas)
                {
                    ATGuid guidUser = userkv.Key;
                    GraphUser userData = userkv.Value;
                    // Users with null data or an empty Account are skipped without a log entry.
                    if (userData == null)
                    {
                        continue;
                    }
                    if (String.IsNullOrEmpty(userData.Account))
                    {
                        continue;
                    }
                    // Each due user gets its own task with the same client factory and this
                    // class's logger.
                    CalendarTaskSynchronizePolling syncTask = new CalendarTaskSynchronizePolling(tmpClientFactory, userData, Logger);
                    AddTask(syncTask, a_worker);
                }
                return true;
            }
            catch (Exception ex)
            {
                // An exception is logged and gives false. Tasks queued before it are not taken
                // back here.
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Handles the same three cases as the notification starter. In the new-user and
        /// address-change cases, the mailbox is added before the sync tasks are appended. On an
        /// address change the old mailbox is closed first, by the old guid.
        /// </summary>
        public override CalendarTaskBase CreateAddOrUpdateUserTasks(IGraphServiceClientFactory serviceClientFactory, GraphUser oldUserData, GraphUser a_userData)
        {
            if (oldUserData == null)
            {
                CalendarTaskTransaction tTrans = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
                tTrans.Add(new CalendarTaskAddMailbox(serviceClientFactory, a_userData, Logger));
                CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, tTrans, oldUserData, a_userData);
                return tTrans;
            }

            if (CalendarStartSyncHelper.HasMailAddrChanged(oldUserData, a_userData))
            {
                CalendarTaskTransaction tTrans = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
                tTrans.Add(new CalendarTaskCloseMailbox(serviceClientFactory, oldUserData.UserGuid));
                tTrans.Add(new CalendarTaskAddMailbox(serviceClientFactory, a_userData, Logger));
                CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, tTrans, oldUserData, a_userData);
                return tTrans;
            }
            else
            {
                // With an unchanged address only sync tasks are built, and the existing mailbox is
                // kept.
                CalendarTaskTransaction tTrans = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
                CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, tTrans, oldUserData, a_userData);
                return tTrans;
            }
        }

        public override bool UseSyncStarter(StartSyncMethod a_method)
        {
            bool bRetval = CalendarStartSyncHelper.UseSyncStarterPolling(a_method);
            return bRetval;
        }

        #endregion

        #region - - -     SyncTasks   - - -
        /// <summary>
        /// Both overrides only supply the fixed one-minute interval, and the base class does the
        /// selection.
        /// </summary>
        public override Dictionary<ATGuid, string> GetUsersForNextSyncDue(ICalendarWorkerThread a_worker)
        {
            return GetUsersForNextSyncDue(IntervalLastUsersDueCheck, a_worker);
        }

        public override Dictionary<ATGuid, GraphUser> GetUsersForNextSyncDueEx(ICalendarWorkerThread a_worker)
        {
            return base.GetUsersForNextSyncDueEx(IntervalLastUsersDueCheck, a_worker);
        }
        #endregion
     
    }
}
