/*
 * Runs a full, non-delta sync for one mailbox each time it executes. It marks the mailbox's delta
 * query state pending, loads the calendar view for a window starting now, resolves and stores the
 * appointment list, and marks the state executed. FinishWork then passes the stored list to the
 * synchronizer callback.
 */
using System;
using System.Collections.Generic;
using Microsoft.Graph;

using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;

using CALBEREL.Atlas;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
  public class CalendarTaskSynchronizePolling : CalendarTaskBaseCalendarSync
  {
    // --------------------------------------------------------------------------------
    #region Con/Des
    public CalendarTaskSynchronizePolling(IGraphServiceClientFactory a_serviceClientFactory
      , GraphMailbox a_userData
      , IATLog a_log = null
      )
      : base(a_serviceClientFactory, a_userData, a_log)
    {
    }
    public CalendarTaskSynchronizePolling(IGraphServiceClientFactory a_serviceClientFactory
      , GraphUser a_userData
      , IATLog a_log = null
      )
      : base(a_serviceClientFactory, a_userData, a_log)
    {
    }
    public CalendarTaskSynchronizePolling(IGraphServiceClientFactory a_serviceClientFactory
    , ATGuid a_userGuid
    , string a_account
    , IATLog a_log = null)
    : base(a_serviceClientFactory, a_userGuid, a_account, a_log)
    {
    }
    #endregion
    public override GraphTaskType TaskType
    {
      get
      {
        return GraphTaskType.CalendarSync;
      }
    }
    // --------------------------------------------------------------------------------
    public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory
        , CalendarSubscriptionCollection a_calendarService
        , ICalendarSynchronizerCallback a_calndarSyncCallback)
    {
      SetServiceClientFactory(a_serviceClientFactory);

      // A missing collection ends the run before any Graph call, unlike the one-shot task, which
      // runs without one.
      if (a_calendarService == null)
        return false;

      IATLog log = Logger;
      try
      {
        if (a_calendarService != null)
          a_calendarService.SetDeltaQueryState(UserGuid, GraphDeltaQueryState.QueryPending);

        // The window is fixed before loading, because the loader reads StartDateTime and
        // EndDateTime.
        InitStartAndEndDateTime();
        List<Event> syncResult = GetCalendarViewEx(CancelToken, Account);
        List<CalendarSourceAppointment> result = ResolveSyncResult(CancelToken, Account, syncResult);

        // The return value is not checked; a null or empty result stores nothing, and FinishWork
        // then has nothing to send.
        SendSyncResult(result);

        if (a_calendarService != null)
          a_calendarService.SetDeltaQueryState(UserGuid, GraphDeltaQueryState.QueryExecuted);

        return true;
      }
      catch (Exception excp)
      {
        log.ERROR(excp);
      }

      return false;
    }
    // --------------------------------------------------------------------------------
    public override void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback)
    {
      CalendarAppointmentListData appointmentList = AppoinmentList;
      AppoinmentList = null;
      if (appointmentList == null)
        return;

      try
      {

        a_synchronizerCallback.OnTaskFinished(appointmentList);

      }
      catch (Exception excp)
      {
        Logger.ERROR(excp);
      }
    }
  }
}
