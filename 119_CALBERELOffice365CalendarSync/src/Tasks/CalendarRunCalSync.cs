/*
 * Runs a one-shot full calendar read for a single mailbox: it fixes a time window starting now,
 * loads the calendar view over Graph, resolves the returned events into source appointments and
 * wraps them in appointment list data. Two paths share that sequence. The task override of Execute
 * uses the scheduler's client factory and marks the mailbox's delta query state pending and then
 * executed. The static SynchronizeCalendar wraps a caller's GraphServiceClient and converter in
 * the nested SimpleClientFactory and returns the list directly. The window has to be set before
 * the view is read, because the loader uses StartDateTime and EndDateTime.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Graph;
using Microsoft.Identity.Client;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Subscriptions;
using CALBEREL.XPGraphAPILibrary.Tasks;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
  public class CalendarRunCalSync : CalendarTaskBaseCalendarSync
  {
    #region con and des
    /// <summary>
    /// Builds a task with no client factory and no mailbox; a factory has to be set through
    /// SetServiceClientFactory before any Graph call.
    /// </summary>
    protected CalendarRunCalSync(IATLog a_log = null)
      : base(null, (GraphMailbox)null, a_log)
    {
    }
    /// <summary>
    /// The client factory stays null here and is supplied later by whichever Execute runs; the
    /// user's mail address is copied into the mailbox field when a user is given.
    /// </summary>
    public CalendarRunCalSync(GraphUser a_userData, IATLog a_log = null)
         : base(null, a_userData, a_log)
    {
      if (a_userData != null)
        m_mailbox = a_userData.Mail;
    }
    #endregion
    public override GraphTaskType TaskType
    {
      get
      {
        return GraphTaskType.CalendarSync;
      }
    }

    public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory
      , CalendarSubscriptionCollection a_calendarService
      , ICalendarSynchronizerCallback a_calndarSyncCallback)
    {
      SetServiceClientFactory(a_serviceClientFactory);
      IATLog log = Logger;

      try
      {
        if (a_calendarService != null)
          a_calendarService.SetDeltaQueryState(UserGuid, GraphDeltaQueryState.QueryPending);

        InitStartAndEndDateTime();
        List<Event> syncResult = base.GetCalendarViewEx(CancelToken, Account);
        List<CalendarSourceAppointment> result = ResolveSyncResult(CancelToken, Account, syncResult);

        // Stores the result in AppoinmentList instead of passing it on; an empty view makes
        // ResolveSyncResult return null, so nothing is stored.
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
    #region synchronize calendar

    /// <summary>
    /// Returns null both on an error and when no events were resolved. For example, a mailbox with
    /// no events in the window gives null from ResolveSyncResult, null from Execute and so null
    /// here, not an empty list.
    /// </summary>
    public static CalendarAppointmentListData SynchronizeCalendar(Microsoft.Graph.GraphServiceClient serviceClient
      , IO365GraphDataConverter dataConverter, GraphUser graphUser, IATLog a_log)
    {
      IATLog log = ATLogVerifier.Verify(a_log);
      try
      {
        CalendarRunCalSync calendarRunCalSync = new CalendarRunCalSync(graphUser, log);
        List<CalendarSourceAppointment> result = calendarRunCalSync.Execute(serviceClient, dataConverter);
        if (result == null)
          return null;
        return calendarRunCalSync.CreateSyncResult(result);
      }
      catch(Exception excep)
      {
        log.ERROR(excep);
      }
      return null;
    }
    protected List<CalendarSourceAppointment> Execute(Microsoft.Graph.GraphServiceClient serviceClient
      , IO365GraphDataConverter dataConverter)
    {
      IATLog log = Logger;
      try
      {

        // Wraps the caller's client so the base class helpers, which ask the factory for client
        // and converter, work without the scheduler's factory.
        SimpleClientFactory simpleClientFactory = new SimpleClientFactory(serviceClient, dataConverter);
        SetServiceClientFactory(simpleClientFactory);

        InitStartAndEndDateTime();
        List<Event> syncResult = base.GetCalendarViewEx(CancelToken, Account);
        return ResolveSyncResult(CancelToken, Account, syncResult);
      }
      catch (Exception excp)
      {
        log.ERROR(excp);
      }
      return null;
    }
    #endregion
    public override void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback)
    {
      // Drops any stored list; this task does not hand it to the callback.
      AppoinmentList = null;
    }
    /// <summary>
    /// Scans the list once. The flag tells whether any event is itself a series master, and the
    /// first occurrence carrying a series master id decides which master is fetched from Graph. For
    /// example, only occurrences of one series give (false, fetched master), and a master with no
    /// occurrences gives (true, null); null or empty lists give (false, null) without a Graph call.
    /// </summary>
    protected (bool masterFound, Event seriesMaster) FindASeriesMaster(List<Event> events
      , CancellationToken a_token, string a_mail)
    {
      if (events == null)
        return (false, null);

      if (events.Count < 1)
        return (false, null);

      bool found = false;
      string masterSeriesID = null;
      foreach (Event item in events)
      {
        if (item != null)
        {
          if (item.Type != null)
          {
            EventType? type = item.Type;
            EventType valueOrDefault = type.GetValueOrDefault();
            if (found == false && EventType.SeriesMaster == valueOrDefault)
              found = true;

            if (masterSeriesID == null && EventType.Occurrence == valueOrDefault)
              masterSeriesID = item.SeriesMasterId;
          }
        }
      }
      if (!string.IsNullOrEmpty(masterSeriesID))
      {
        Event foundSeriesMaster = GetEvent(a_token, a_mail, masterSeriesID);
        return (found, foundSeriesMaster);
      }
      return (found, null);

    }
    /// <summary>
    /// Returns the same client and converter on every call.
    /// </summary>
    private class SimpleClientFactory : IGraphServiceClientFactory
    {
      // --------------------------------------------------------------------------------
      private Microsoft.Graph.GraphServiceClient _graphServiceClient;
      protected readonly IO365GraphDataConverter _calendarConverter;

      // --------------------------------------------------------------------------------
      public SimpleClientFactory(Microsoft.Graph.GraphServiceClient graphServiceClient
      , IO365GraphDataConverter dataConverter)
      {
        _graphServiceClient = graphServiceClient;
        _calendarConverter = dataConverter;
      }

      // --------------------------------------------------------------------------------
      // IGraphServiceClientFactory
      public Microsoft.Graph.GraphServiceClient GetServiceClient()
      {
        return _graphServiceClient;
      }
      // --------------------------------------------------------------------------------
      public IGraphDataConverter GetConverter()
      {
        return _calendarConverter;
      }
    }
  }
}
