/*
 * Delta-based sync starter. StartSync asks the base class for the users whose delta sync is due
 * and queues one CalendarTaskSynchronizeDelta per user that has an account on the worker. The base
 * class throttles that lookup to once per IntervalLastUsersDueCheck. CreateAddOrUpdateUserTasks
 * returns a new transaction that holds mailbox add or close tasks first, followed by the sync
 * tasks the helper derives from the old and new user data.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.XPGraphAPILibrary.Graph;
using System;
using System.Collections.Generic;

namespace CALBEREL.Office365.CalendarSync
{
  public class CalendarSyncStarterDelta : CalendarSyncStarterExtended
  {
    //_________________________________________________________________________
    // DEFAULT TIMERS
    public static readonly TimeSpan IntervalLastUsersDueCheck = new TimeSpan(0, 0, 30);

    //_________________________________________________________________________
    // CONSTRUCTOR
    //_________________________________________________________________________

    public CalendarSyncStarterDelta(IATLog a_log = null)
      :base(a_log)
    {
    }

#region private methodes

    #region public Methods

    public override bool StartSync(IGraphServiceClientFactory a_serviceClientFactory, ICalendarWorkerThread a_worker)
    {
      // A null factory returns false before any due-user lookup.
      if (a_serviceClientFactory == null)
        return false;

      try
      {
        Logger.INFO("Lock aquired, now checking for users due for delta sync.");
        var usersForNextSyncDue = GetUsersForNextSyncDueEx(a_worker);
        // A throttled call, a null worker and a failed scan all give null, and here they count as
        // success just like an empty result.
        if (usersForNextSyncDue == null)
          return true;

        if (usersForNextSyncDue.Count < 1)
          return true;

        var serviceClientFactory = a_serviceClientFactory;
        foreach (KeyValuePair<ATGuid, GraphUser> keyValuePair in usersForNextSyncDue)
        {
          var user = keyValuePair.Value;
          var gmb = user as GraphUser;
          if (gmb == null)
            continue;
          // Users without an account are skipped and get no delta task.
          if (string.IsNullOrEmpty(gmb.Account) == true)
            continue;

          CalendarTaskSynchronizeDelta taskSyncDelta = new CalendarTaskSynchronizeDelta(serviceClientFactory, gmb, Logger);
          // The AddTask result is ignored; a failed enqueue is logged inside AddTask and the loop
          // moves on to the next user.
          AddTask(taskSyncDelta, a_worker);
        }
        return true;
      }
      catch (Exception ex)
      {
        // Any other exception is logged and makes StartSync return false.
        Logger.ERROR(ex);
      }
      return false;
    }

    public override CalendarTaskBase CreateAddOrUpdateUserTasks(IGraphServiceClientFactory serviceClientFactory, GraphUser oldUserData, GraphUser a_userData)
    {
      // New user: the transaction order is AddMailbox, then CategorySync, then Synchronize from
      // the helper.
      if (oldUserData == null)
      { // User Added
        var transactionTask = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
        transactionTask.Add(new CalendarTaskAddMailbox(serviceClientFactory, a_userData, Logger));
        CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, transactionTask, oldUserData, a_userData);
        return transactionTask;
      }

      if (CalendarStartSyncHelper.HasMailAddrChanged(oldUserData, a_userData))
      { //Rename == UPDATE 
        var transactionTask = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
        // Rename: the old mailbox is closed by the old user's guid before the new one is added,
        // and then the helper adds both sync tasks because the mail differs.
        transactionTask.Add(new CalendarTaskCloseMailbox(serviceClientFactory, oldUserData.UserGuid));
        transactionTask.Add(new CalendarTaskAddMailbox(serviceClientFactory, a_userData, Logger));
        CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, transactionTask, oldUserData, a_userData);
        return transactionTask;
      }
      else
      { // Synchronize both on the Database
        // No identity change: the transaction may end up empty if neither helper check fires, but
        // it is still returned.
        var transactionTask = new CalendarTaskTransaction(serviceClientFactory, Log.Office365CalendarSync);
        CalendarStartSyncHelper.CreateAddOrUpdateUserSyncTasks(serviceClientFactory, transactionTask, oldUserData, a_userData);
        return transactionTask;
      }
    }

    #endregion

    #region Create CalendarTaskLists

    /// <summary>
    /// True for Delta and Both.
    /// </summary>
    public override bool UseSyncStarter(StartSyncMethod a_method)
    {
      return CalendarStartSyncHelper.UseSyncStarterDelta(a_method);
    }

    /// <summary>
    /// Will be called by the XPhone Watchdog <br/>
    /// Here we check which users are due for ATLag sync. <br/>
    /// </summary>
    public override Dictionary<ATGuid, string> GetUsersForNextSyncDue(ICalendarWorkerThread a_worker)
    {
      // Uses this class's interval rather than DefaultIntervalLastUsersDueCheck.
      return GetUsersForNextSyncDue(IntervalLastUsersDueCheck, a_worker);
    }

    public override Dictionary<ATGuid, GraphUser> GetUsersForNextSyncDueEx(ICalendarWorkerThread a_worker)
    {
      return GetUsersForNextSyncDueEx(IntervalLastUsersDueCheck, a_worker);
    }

    #endregion
#endregion
  }
}
