/*
 * Holds the shared steps of the calendar sync tasks: a time window, loaders for the calendar view
 * and single events over Graph, a resolver that turns raw events into source appointments, and a
 * builder that wraps those appointments in appointment list data. Subclasses call
 * InitStartAndEndDateTime first, then GetCalendarViewEx, then ResolveSyncResult, then
 * SendSyncResult or CreateSyncResult. The result waits in AppoinmentList until the subclass's
 * FinishWork takes it. All Graph calls go through the client factory set on the base, so one must
 * be set before the loaders run.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Microsoft.Graph;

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
  public abstract class CalendarTaskBaseCalendarSync : CalendarTaskBaseSynchronize
  {
    // --------------------------------------------------------------------------------
    protected CalendarAppointmentListData m_appointmentList = null;

    // --------------------------------------------------------------------------------
    #region con and des
    public CalendarTaskBaseCalendarSync(IGraphServiceClientFactory a_serviceClientFactory
      , GraphMailbox a_userData
      , IATLog a_log = null)
      : base(a_serviceClientFactory, a_userData, a_log)
    {
    }
    // --------------------------------------------------------------------------------
    public CalendarTaskBaseCalendarSync(IGraphServiceClientFactory a_serviceClientFactory
      , GraphUser a_userData
      , IATLog a_log = null)
      : base(a_serviceClientFactory, a_userData, a_log)
    {
    }
    public CalendarTaskBaseCalendarSync(IGraphServiceClientFactory a_serviceClientFactory
      , ATGuid a_userGuid
      , string a_account
      , IATLog a_log = null)
      : base(a_serviceClientFactory, a_userGuid, a_account, a_log)
    {
    }
    #endregion
    /// <summary>
    /// Window used by both calendar view loaders; both hold default(DateTime) until
    /// InitStartAndEndDateTime runs.
    /// </summary>
    public DateTime StartDateTime { get; set; }
    public DateTime EndDateTime { get; set; }
    public CalendarAppointmentListData AppoinmentList
    {
      // -------------------------------------------------------
      get
      {
        return m_appointmentList;
      }
      // -------------------------------------------------------
      protected set
      {
        m_appointmentList = value;
      }
    }
    // --------------------------------------------------------------------------------
    public override GraphTaskType TaskType
    {
      get
      {
        return GraphTaskType.CalendarSync;
      }
    }
    // --------------------------------------------------------------------------------
    protected void InitStartAndEndDateTime()
    {
      StartDateTime = System.DateTime.UtcNow;
      EndDateTime = StartDateTime.AddDays(this.GroupWareSyncDays);
    }
    #region helper methode(s)
    /// <summary>
    /// Null and empty input both give null without calling the resolver; a resolver exception is
    /// logged and also gives null.
    /// </summary>
    protected List<CalendarSourceAppointment> ResolveSyncResult(CancellationToken a_cancelToken, string a_email, List<Event> a_syncResult)
    {
      IATLog log = Logger;
      if (a_syncResult == null)
        return null;

      if (a_syncResult.Count < 1)
        return null;

      try
      {
        return GraphCalendarSeriesResolver.CreateCalendarEvents(GetServiceClient()
      , GetDataConverter(), a_cancelToken
      , a_syncResult, log);

      }
      catch (Exception excp)
      {
        log.ERROR(excp);
      }
      return null;
    }
    // --------------------------------------------------------------------------------
    protected bool SendSyncResult(List<CalendarSourceAppointment> a_syncResult)
    {
      IATLog log = Logger;
      if (a_syncResult == null)
        return false;

      if (a_syncResult.Count < 1)
        return true;

      try
      {
        CalendarAppointmentListData calendarAppointmentListData = new CalendarAppointmentListData()
        {
          UserGuid = this.UserGuid,
          ComplexAppointments = a_syncResult,
          SourceOrigin = "Office365",
          SyncSource = CalendarSyncSource.Office365,
          SyncMethod = CalendarSyncMethod.Client,
          SyncStartTime = StartDateTime,
          SyncDays = this.GroupWareSyncDays,
          UserMailbox = this.Mailbox
        };
        AppoinmentList = calendarAppointmentListData;
        return true;
      }
      catch (Exception excp)
      {
        log.ERROR(excp);
      }
      return false;
    }
    // --------------------------------------------------------------------------------
    protected CalendarAppointmentListData CreateSyncResult(List<CalendarSourceAppointment> a_syncResult)
    {

      IATLog log = Logger;
      if (a_syncResult == null)
        return null;

      try
      {
        CalendarAppointmentListData calendarAppointmentListData = new CalendarAppointmentListData()
        {
          UserGuid = this.UserGuid,
          ComplexAppointments = a_syncResult,
          SourceOrigin = "Office365",
          SyncSource = CalendarSyncSource.Office365,
          SyncMethod = CalendarSyncMethod.Client,
          SyncStartTime = StartDateTime,
          SyncDays = this.GroupWareSyncDays,
          UserMailbox = this.Mailbox
        };
        AppoinmentList = calendarAppointmentListData;
        return calendarAppointmentListData;
      }
      catch (Exception excp)
      {
        log.ERROR(excp);
      }
      return null;
    }
    #region GetCalendarView 
    // --------------------------------------------------------------------------------
    protected List<Event> GetCalendarView(CancellationToken a_cancelToken, string a_mail)
    {
      return GraphCalendarLoaderFunctions.GetCalendarView(
        GetServiceClient(),
        a_cancelToken,
        a_mail,
        StartDateTime,
        EndDateTime,
        Logger
        );
    }
    // --------------------------------------------------------------------------------  
    protected List<Event> GetCalendarViewEx(CancellationToken a_cancelToken, string a_mail)
    {
      return GraphCalendarLoaderFunctions.GetCalendarViewEx(
        GetServiceClient(),
        a_cancelToken,
        a_mail,
        StartDateTime,
        EndDateTime,
        Logger
        );
    }
    #endregion
    // --------------------------------------------------------------------------------
    protected Event GetEvent(CancellationToken a_cancelToken, string a_mail, string a_eventId)
    {
      return GraphCalendarLoaderFunctions.GetEvent(GetServiceClient(), a_cancelToken, a_mail, a_eventId, Logger); ;
    }
    #endregion
  }
}
