/*
 * Scans the subscription collection for mailboxes whose subscription needs renewing within a
 * configurable interval, and publishes the matching user guids. Execute installs the given service
 * client factory, clears UsersDueForSubscriptionUpdate, runs the scan and stores its result, so
 * callers read that property after Execute returns. The scan gathers guids in a dictionary so each
 * user appears only once. It yields null, not an empty list, when nothing is due or when the scan
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    class CalendarTaskCheckForSubscriptionsDue : CalendarTaskBase
    {
        /// <summary>
        /// Look-ahead window passed to NeedsSubscriptionUpdateWithin for each mailbox; set it after
        /// construction to override the default.
        /// </summary>
        public TimeSpan IntervalCheckSubscriptions { get; set; }
        /// <summary>
        /// Five minutes (0 hours, 5 minutes, 0 seconds). The constructor copies it into each new
        /// task, so changing this static later affects only tasks created afterwards.
        /// </summary>
        public static TimeSpan DefaultIntervalCheckSubscriptions = new TimeSpan(0, 5, 0);
        /// <summary>
        /// List of users which sbuscriptions need update 
        /// </summary>
        public List<ATGuid> UsersDueForSubscriptionUpdate { get; protected set; }

        public CalendarTaskCheckForSubscriptionsDue(IGraphServiceClientFactory a_serviceClientFactory, IATLog a_log = null) 
                : base(a_serviceClientFactory, a_log)
        {
            IntervalCheckSubscriptions = DefaultIntervalCheckSubscriptions;
        }

        public override GraphTaskType TaskType { get => GraphTaskType.CheckSubscriptionsDue; }

        /// <summary>
        /// Returns true in every case, including a failed scan; a failure shows only as a null
        /// UsersDueForSubscriptionUpdate. The callback argument is not used.
        /// </summary>
        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_subscriptionCollection, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);
            //---
            UsersDueForSubscriptionUpdate = null;
            List<ATGuid> userList = getUsersDueForSubscriptionUpdate(a_subscriptionCollection);
            UsersDueForSubscriptionUpdate = userList;
            //---
            return true;
        }

        /// <summary>
        /// Returns the distinct guids of due users, or null when none are due or when an exception
        /// was caught and logged.
        /// </summary>
        List<ATGuid> getUsersDueForSubscriptionUpdate(CalendarSubscriptionCollection subscriptionCollection)
        {
            try
            {
                // ---
                Dictionary<ATGuid, string> userList = new Dictionary<ATGuid, string>();

                subscriptionCollection.ForEachMailbox((mbox) =>
                {
                    // Null entries are skipped without touching the map, and the callback returns
                    // true for them just as it does for processed mailboxes.
                    if (null == mbox)
                    {
                        return true;
                    }
                    //---
                    if (mbox.NeedsSubscriptionUpdateWithin(IntervalCheckSubscriptions))
                    {
                        var invokeUserGuid = mbox.UserGuid;
                        var invokeUserMail = mbox.Mail;                        
                        // Two mailboxes with the same user guid yield one key, and the later mail
                        // address overwrites the earlier one. Only the keys are returned, so the
                        // stored mail never reaches the caller.
                        if (userList.ContainsKey(invokeUserGuid))
                        {
                            userList[invokeUserGuid] = invokeUserMail;
                        }
                        else
                        {
                            userList.Add(invokeUserGuid, invokeUserMail);
                        }
                    }
                    //---
                    return true;
                });
                // ---
                if (userList.Count < 1)
                {
                    // Zero matches give null rather than an empty list, so callers must check for
                    // null.
                    return null;
                }
                else
                {
                    return userList.Keys.ToList();
                }
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }
    }
}
