/*
 * Static helpers that turn a StartSyncMethod into on/off switches for each sync starter, find the
 * users whose delta sync is due, and build category and calendar sync tasks for a user. The two
 * due-user scans walk the worker's mailboxes once against a single UTC timestamp and key results
 * by user guid. CreateAddOrUpdateUserSyncTasks compares old and new user data and adds tasks to a
 * transaction the caller supplies. For a new user or a changed mail address it adds both sync
 * tasks; otherwise it adds only the tasks whose change checks fire. Exceptions in single-mailbox
 * checks are swallowed so the scan continues.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Tasks;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Office365.CalendarSync
{
  public class CalendarStartSyncHelper
  {
    /// <summary>
    /// True for Notifications and Both; every other value gives false.
    /// </summary>
    public static bool UseSyncStarterNotifications(StartSyncMethod a_syncStarterMethod)
    {
      if (StartSyncMethod.Notifications == a_syncStarterMethod)
        return true;
      if (StartSyncMethod.Both == a_syncStarterMethod)
        return true;
      return false;
    }

    /// <summary>
    /// True for Delta and Both; every other value gives false.
    /// </summary>
    public static bool UseSyncStarterDelta(StartSyncMethod a_syncStarterMethod)
    {
      if (StartSyncMethod.Delta == a_syncStarterMethod)
        return true;
      if (StartSyncMethod.Both == a_syncStarterMethod)
        return true;
      return false;
    }

    /// <summary>
    /// Only Polling enables polling; unlike the other two switches, Both does not include it.
    /// </summary>
    public static bool UseSyncStarterPolling(StartSyncMethod a_syncStarterMethod)
    {
      if (StartSyncMethod.Polling == a_syncStarterMethod)
        return true;
      return false;
    }

    public static StartSyncMethod Default => StartSyncMethod.Notifications;

    //_________________________________________________________________________ COMMON CLASSES

    protected internal static Dictionary<ATGuid, string> GetUsersForNextSyncDue(ICalendarWorkerThread a_worker, IATLog a_log)
    {
      IATLog log = ATLogVerifier.Verify(a_log);
      // A null worker yields null, the same result as a failed scan, while an empty dictionary
      // means the scan ran and nothing was due.
      if (a_worker == null)
        return null;

      try
      {
        // Now is captured once so every mailbox is judged against the same instant, however long
        // the scan takes.
        DateTime utcNow = DateTime.UtcNow;
        Dictionary<ATGuid, string> dictUsersDue = new Dictionary<ATGuid, string>();

        // The callback returns true on every path, including after a swallowed exception.
        a_worker.ForEachMailbox((GraphMailbox mbox) =>
        {
          if (mbox == null)
            return true;

          try
          {
            if (mbox.IsNextDeltaSyncDue(utcNow) == false)
              return true;

            // Only the guid (the key) and objectId (the value) are taken from the tuple.
            var (calbeRelUserGuid, objectId, account, subscription) = mbox.GetAccountValuesEx();
            // Several mailboxes with the same guid collapse to one entry, and the last one wins:
            // objectIds "A" then "B" leave "B".
            if (dictUsersDue.ContainsKey(calbeRelUserGuid))
              dictUsersDue[calbeRelUserGuid] = objectId;
            else
              dictUsersDue.Add(calbeRelUserGuid, objectId);
            return true;
          }
          catch
          {
          }
          // An exception from a single mailbox is discarded and that mailbox is simply left out.
          return true;
        });
        return dictUsersDue;
      }
      catch (Exception ex)
      {
        // Only a failure of the enumeration itself reaches here; it is logged and null is returned
        // instead of a partial dictionary.
        log.ERROR(ex);
      }
      return null;
    }

    /// <summary>
    /// Same scan as GetUsersForNextSyncDue, but it stores a GraphUser built from each due mailbox
    /// instead of the objectId.
    /// </summary>
    protected internal static Dictionary<ATGuid, GraphUser> GetUsersForNextSyncDueEx(ICalendarWorkerThread a_worker, IATLog a_log)
    {
      IATLog log = ATLogVerifier.Verify(a_log);
      if (a_worker == null)
        return null;

      try
      {
        DateTime utcNow = DateTime.UtcNow;
        Dictionary<ATGuid, GraphUser> dictUsersDue = new Dictionary<ATGuid, GraphUser>();

        a_worker.ForEachMailbox((GraphMailbox mbox) =>
        {
          if (mbox == null)
            return true;

          try
          {
            if (mbox.IsNextDeltaSyncDue(utcNow) == false)
              return true;

            GraphUser user = GraphUser.Create(mbox);
            // Mailboxes from which no GraphUser can be built are skipped, and the key comes from
            // the built user's UserGuid.
            if (user == null)
              return true;
            ATGuid calbeRelUserGuid = user.UserGuid;
            if (dictUsersDue.ContainsKey(calbeRelUserGuid))
              dictUsersDue[calbeRelUserGuid] = user;
            else
              dictUsersDue.Add(calbeRelUserGuid, user);
            return true;
          }
          catch
          {
          }
          return true;
        });
        return dictUsersDue;
      }
      catch (Exception ex)
      {
        log.ERROR(ex);
      }
      return null;
    }

    /// <summary>
    /// User with PFO Profile Added.
    /// </summary>
    /// <param name="a_serviceClientFactory"></param>
    /// <param name="a_transactionTask"></param>
    /// <param name="a_userData"></param>
    /// <returns></returns>
    protected static bool AddCategorySyncTask(IGraphServiceClientFactory a_serviceClientFactory, CalendarTaskTransaction a_transactionTask, GraphUser a_userData)
    {
      // The parameter is already a GraphUser, so the cast acts only as a null check.
      var userData = a_userData as GraphUser;
      if (userData == null)
        return false;

      Log.Office365CalendarSync.TRACE("SyncStarter.addCategorySyncTask(transaction). CalendarTaskCategorySync added for user: ", userData);
      CalendarTaskCategorySync kat = new CalendarTaskCategorySync(a_serviceClientFactory, userData);
      // The task and the trace come before this check, so a null transaction still logs "added"
      // but returns false and the task is dropped.
      if (a_transactionTask != null)
      {
        a_transactionTask.Add(kat);
        return true;
      }
      return false;
    }

    /// <summary>
    /// user with PFO Profile Added.
    /// </summary>
    /// <param name="a_serviceClientFactory"></param>
    /// <param name="a_workerThread"></param>
    /// <param name="a_userData"></param>
    /// <returns></returns>
    protected static bool AddCategorySyncTask(IGraphServiceClientFactory a_serviceClientFactory, CalendarWorkerThread a_workerThread, GraphUser a_userData)
    {
      var userData = a_userData as GraphUser;
      if (userData == null)
        return false;

      Log.Office365CalendarSync.TRACE("SyncStarter.addCategorySyncTask(WorkerThread). CalendarTaskCategorySync is queued for user: ", userData);
      CalendarTaskCategorySync kat = new CalendarTaskCategorySync(a_serviceClientFactory, userData);
      // Unlike the transaction overload, this one queues the task straight on the worker thread; a
      // null worker returns false after the trace.
      if (a_workerThread != null)
      {
        a_workerThread.AddTask(kat);
        return true;
      }
      return false;
    }

    protected static bool AddCalenderSyncTask(IGraphServiceClientFactory a_serviceClientFactory, CalendarTaskTransaction a_transactionTask, GraphUser a_user, GraphTaskReasonForIssuing a_reason)
    {
      var user = a_user as GraphUser;
      if (user == null)
        return false;
      // Null or invalid users are rejected before any task is built.
      if (user.IsUserValid() == false)
        return false;

      // The fallback text is used only in the trace messages below.
      string m_mail = user.Mail ?? "unknown user, no mail address";
      Log.Office365CalendarSync.TRACE("addCalenderSyncTask. Try add CalendarSync for user: ", user);
      CalendarTaskSynchronize sc = new CalendarTaskSynchronize(a_serviceClientFactory, user)
      {
        ReasonForIssuing = a_reason
      };

      if (a_transactionTask != null)
      {
        string str;
        // True is returned below whenever a transaction exists, even if Add reports false; only
        // the trace records the failure.
        if (a_transactionTask.Add(sc))
          str = string.Format("addCalenderSyncTask()  Add CalendarSync for user: {0} successfull.", m_mail);
        else
          str = string.Format("addCalenderSyncTask()  Queue CalendarSync for user: {0} failed (addTask=false)", m_mail);

        Log.Office365CalendarSync.TRACE(str);
        return true;
      }
      else
      {
        string str = "addCalenderSyncTask()  Add CalendarSync for user: " + m_mail + " failed (transaction=null)";
        Log.Office365CalendarSync.TRACE(str);
      }
      return false;
    }

    /// <summary>
    /// Has Users Mail Address Changed?
    /// </summary>
    /// <returns></returns>
    protected internal static bool HasMailAddrChanged(GraphUser oldUserData, GraphUser a_userData)
    {
      try
      {
        if (string.CompareOrdinal(oldUserData.Mail.Trim(), a_userData.Mail.Trim()) != 0)
        {
          return true;
        }
        else
        {
          return false;
        }
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// User with GroupWare Days modified or Added. <br/>
    /// </summary>
    /// <param name="a_oldUserData"></param>
    /// <param name="a_newUserData"></param>
    /// <returns></returns>
    protected static bool IsCalendarSyncRequired(GraphUser a_oldUserData, GraphUser a_newUserData)
    {
      try
      {
        // Only an increase triggers a sync: 14 → 30 days is true, 30 → 14 is false; a null user
        // gives false.
        return a_newUserData.GroupWareSyncDays > a_oldUserData.GroupWareSyncDays;
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Checks if the user profiles changed
    /// </summary>
    /// <param name="a_oldUserData"></param>
    /// <param name="a_newUserData"></param>
    /// <returns></returns>
    protected static bool IsCategorySyncRequired(GraphUser a_oldUserData, GraphUser a_newUserData)
    {
      try
      {
        string[] oldProfiles = a_oldUserData.Profiles;
        string[] newProfiles = a_newUserData.Profiles;
        // Order is ignored: {a,b} vs {b,a} gives false. Duplicates can hide a change: {a,a} vs
        // {a,b} has equal counts and every old entry exists in the new set, so it also gives
        // false. Null arrays are logged as a warning and give false.
        if (oldProfiles.Count() != newProfiles.Count())
          return true;

        if (oldProfiles.Any(a_profile => !newProfiles.Contains(a_profile)))
          return true;

        return false;
      }
      catch (Exception ex)
      {
        Log.Office365CalendarSync.WARNING(ex);
      }
      return false;
    }

    protected internal static bool CreateAddOrUpdateUserSyncTasks(
      IGraphServiceClientFactory serviceClientFactory, 
      CalendarTaskTransaction transactionTask, 
      GraphUser oldUserData, 
      GraphUser a_userData)
    {
      // Without a transaction nothing is added and false is returned.
      if(transactionTask == null)
        return false;

      if (oldUserData == null)
      { // User Added
        transactionTask.Add(new CalendarTaskCategorySync(serviceClientFactory, a_userData));
        transactionTask.Add(new CalendarTaskSynchronize(serviceClientFactory, a_userData, Log.Office365CalendarSync));
        return true;
      }

      if (HasMailAddrChanged(oldUserData, a_userData))
      { //Rename == UPDATE 
        transactionTask.Add(new CalendarTaskCategorySync(serviceClientFactory, a_userData));
        transactionTask.Add(new CalendarTaskSynchronize(serviceClientFactory, a_userData, Log.Office365CalendarSync));
        return true;
      }

      // Synchronize both on the Database
      bool doCalenderSync = IsCalendarSyncRequired(oldUserData, a_userData);
      var doCategorySync = IsCategorySyncRequired(oldUserData, a_userData);
      // Neither, one or both tasks may be added here, and true is returned in every case.
      if (doCategorySync)
      {
        AddCategorySyncTask(serviceClientFactory, transactionTask, a_userData);
      }

      if (doCalenderSync)
      {
        // This path applies IsUserValid and marks the sync as ForceUpdate.
        AddCalenderSyncTask(serviceClientFactory, transactionTask, a_userData, GraphTaskReasonForIssuing.ForceUpdate);
      }

      return true;
    }

  }
}
