/*
 * Abstract base that gives sync starters a logger and a time-based throttle on due-user scans.
 * Both scan variants share m_utcLastUsersDueCheck, so a call to either resets the window for both.
 * The timestamp starts at construction time, so no scan runs until one full interval has passed.
 * Once the window is open, the timestamp update and the helper scan run under m_lock. AddTask
 * places tasks on the worker and reports failures through the logger.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Office365.CalendarSync.Threading;
using CALBEREL.XPGraphAPILibrary.Graph;
using System;
using System.Collections.Generic;

namespace CALBEREL.Office365.CalendarSync
{
  public abstract class CalendarSyncStarterExtended : CalendarSyncStarterBase
  {
    public static readonly TimeSpan DefaultIntervalLastUsersDueCheck = new TimeSpan(0, 0, 30);

    //_________________________________________________________________________
    // VARS
    protected readonly IATLog m_logger;
    protected readonly object m_lock = new object();
    /// <summary>
    /// Shared by both scan variants and written only while m_lock is held.
    /// </summary>
    protected DateTime m_utcLastUsersDueCheck = DateTime.UtcNow;

    //_________________________________________________________________________
    // CONSTRUCTOR
    //_________________________________________________________________________

    protected CalendarSyncStarterExtended(IATLog a_log)
    {
      m_logger = ATLogVerifier.Verify(a_log);
    }

    #region public Methods

    public abstract bool StartSync(IGraphServiceClientFactory a_serviceClientFactory, ICalendarWorkerThread a_worker);

    /// <summary>
    /// Will be called by the XPhone Watchdog <br/>
    /// Here we check which users are due for ATLag sync. <br/>
    /// </summary>
    public virtual Dictionary<ATGuid, string> GetUsersForNextSyncDue(ICalendarWorkerThread a_worker)
    {
      return GetUsersForNextSyncDue(DefaultIntervalLastUsersDueCheck, a_worker);
    }

    public virtual Dictionary<ATGuid, GraphUser> GetUsersForNextSyncDueEx(ICalendarWorkerThread a_worker)
    {
      return GetUsersForNextSyncDueEx(DefaultIntervalLastUsersDueCheck, a_worker);
    }

    protected Dictionary<ATGuid, string> GetUsersForNextSyncDue(TimeSpan intervalLastUsersDueCheck, ICalendarWorkerThread a_worker)
    {
      DateTime utcNow = DateTime.UtcNow;
      // With a 30 s interval and the last check at time t, a call at t+30s returns null because of
      // <=, and a call at t+31s scans.
      if (utcNow <= m_utcLastUsersDueCheck + intervalLastUsersDueCheck)
        return null;

      lock (m_lock)
      {
        // The timestamp moves before the scan, so a scan that fails or finds nothing still waits a
        // full interval before the next one.
        m_utcLastUsersDueCheck = utcNow;
        return CalendarStartSyncHelper.GetUsersForNextSyncDue(a_worker, Logger);
      }
    }

    protected Dictionary<ATGuid, GraphUser> GetUsersForNextSyncDueEx(TimeSpan intervalLastUsersDueCheck, ICalendarWorkerThread a_worker)
    {
      DateTime utcNow = DateTime.UtcNow;
      // Same throttle and shared timestamp as GetUsersForNextSyncDue.
      if (utcNow <= m_utcLastUsersDueCheck + intervalLastUsersDueCheck)
        return null;

      lock (m_lock)
      {
        m_utcLastUsersDueCheck = utcNow;
        return CalendarStartSyncHelper.GetUsersForNextSyncDueEx(a_worker, Logger);
      }
    }

    #endregion

    protected bool AddTask(Tasks.CalendarTaskBase a_task, ICalendarWorkerThread a_worker)
    {
      // A null worker or a throwing AddTask is logged and returns false instead of propagating.
      try
      {
        a_worker.AddTask(a_task);
        return true;
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
      return false;
    }

    /// <summary>
    /// Gets the logger. If logger in constructor is null, the static <see cref="Log.Office365CalendarSync"/> is used.
    /// </summary>
    /// <value>
    /// The Logger.
    /// </value>
    protected IATLog Logger => m_logger ?? Log.Office365CalendarSync;
  }
}
