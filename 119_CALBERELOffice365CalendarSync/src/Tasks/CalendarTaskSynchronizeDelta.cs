/*
 * Runs a delta-driven sync for one mailbox. It claims the mailbox's stored delta state by marking
 * it pending, then asks Graph for changes since that state within the current window. Only when
 * changes or a new next link come back does it reload the full calendar view and build a fresh
 * appointment list. The updated delta state is written back as executed, and FinishWork later
 * passes the stored list to the synchronizer callback. The stored state acts as a lock between
 * tasks for the same mailbox, so each exit after claiming it writes a new state or clears it.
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
  public class CalendarTaskSynchronizeDelta : CalendarTaskBaseCalendarSync
  {
    // --------------------------------------------------------------------------------
    #region Con/Des
    public CalendarTaskSynchronizeDelta(IGraphServiceClientFactory a_serviceClientFactory
      , GraphMailbox a_userData
      , IATLog a_log = null
      )
      : base(a_serviceClientFactory, a_userData, a_log)
    {
    }
    public CalendarTaskSynchronizeDelta(IGraphServiceClientFactory a_serviceClientFactory
      , GraphUser a_userData
      , IATLog a_log = null
      )
      : base(a_serviceClientFactory, a_userData, a_log)
    {
    }
    public CalendarTaskSynchronizeDelta(IGraphServiceClientFactory a_serviceClientFactory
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

      // Without the collection there is no delta state to claim, so the task does nothing.
      if (a_calendarService == null)
        return false;

      Logger.INFO(string.Format("{0} Start execute DeltaSync for Account({1}) User({2})..."
      , System.DateTime.Now, Account, getUsername()));

      System.Threading.CancellationToken cancelToken = CancelToken;
      IATLog log = Logger;
      String account;
      GraphDeltaState deltaState = null;
      try
      {
        bool isQueryPending = false;
        account = Account;

        // Reads and replaces the stored state in one callback. A pending state is left as it is
        // and stops this run; a stored state is claimed by setting it pending; with no stored
        // state a new one is created already pending.
        a_calendarService.SetDeltaState(UserGuid, (GraphDeltaState currentDeltaState) =>
        {
          if (currentDeltaState != null)
          {
            if (GraphDeltaQueryState.QueryPending == currentDeltaState.QueryState)
            {
              isQueryPending = true;
              return currentDeltaState;
            }
            currentDeltaState.SetQueryState(GraphDeltaQueryState.QueryPending);
            deltaState = currentDeltaState;
            return currentDeltaState;
          }
          deltaState = new GraphDeltaState(true);
          deltaState.SetQueryState(GraphDeltaQueryState.QueryPending);
          return deltaState;
        });

        // A pending state never assigns deltaState, so this check already ends the run when
        // another task holds the mailbox.
        if (deltaState == null)
          return false;

        if (isQueryPending)
          return false;

        InitStartAndEndDateTime();

        var deltaCalendarViewResult = GetDeltaCalendarView(cancelToken, account, deltaState);
        GraphDeltaState deltaStateUpdate = deltaCalendarViewResult.currentState;
        bool nextLinkChanged = deltaCalendarViewResult.changedNextLink;
        // Either condition triggers a full reload of the window rather than applying the changed
        // events one by one; for example, three changed events and a changed next link with no
        // events both cause a reload.
        if (AreEventChangesAvailable(deltaStateUpdate) || nextLinkChanged)
        {
          List<Event> syncResult = GetCalendarViewEx(CancelToken, account);
          List<CalendarSourceAppointment> result = ResolveSyncResult(CancelToken, account, syncResult);
          SendSyncResult(result);
          // The changed events are dropped once used, so the stored state does not keep them.
          deltaStateUpdate.ChangedEvents = null;
        }
        // Replaces whatever is stored with the new state; if the delta query returned null, null
        // is stored. On an exception the state is cleared in the catch block.
        a_calendarService.SetDeltaState(UserGuid, (GraphDeltaState dState) =>
                {
                  if (deltaStateUpdate != null)
                  {
                    deltaStateUpdate.LastModifiedUtc = DateTime.UtcNow;
                    deltaStateUpdate.SetQueryState(GraphDeltaQueryState.QueryExecuted);
                  }
                  return deltaStateUpdate;
                });

        return true;
      }
      catch (Exception excp)
      {
        log.ERROR(excp);
        // Clears the state this task marked as in processing so later tasks for the mailbox can run.
        if (deltaState != null)
        {
          try
          {
            a_calendarService.SetDeltaState(UserGuid, (GraphDeltaState dState) => null);
          }
          catch (Exception resetExcp)
          {
            log.ERROR(resetExcp);
          }
        }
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
    // --------------------------------------------------------------------------------
    protected static bool AreEventChangesAvailable(GraphDeltaState a_deltaState)
    {
      if (a_deltaState == null)
        return false;

      List<Event> changedEvents = a_deltaState.ChangedEvents;
      if (changedEvents == null)
        return false;

      if (changedEvents.Count > 0)
        return true;

      return false;
    }
    // --------------------------------------------------------------------------------
    protected (GraphDeltaState currentState, bool changedNextLink) GetDeltaCalendarView(System.Threading.CancellationToken a_cancelToken
      , string a_account, GraphDeltaState a_currentState)
    {
      return DeltaQuery.GetCalendarView(
        GetServiceClient(),
        a_cancelToken,
        a_account,
        a_currentState,
        StartDateTime,
        EndDateTime,
        Logger
        );
    }
  }
}
