/*
 * Performs a full calendar sync for one account. Execute marks the account's delta query as
 * pending in the shared collection and sets the query window. It then reads the calendar view,
 * resolves the events into appointments, sends the result and marks the query initialized.
 * FinishWork later takes the list held in AppoinmentList, clears it and hands it once to the
 * synchronizer callback. FindASeriesMaster scans events for series masters and fetches the master
 * of the first occurrence it meets.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Graph;
using CALBEREL.XPGraphAPILibrary.Delta;
using CALBEREL.XPGraphAPILibrary.Graph;
using CALBEREL.XPGraphAPILibrary.Tasks;
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Threading;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    public class CalendarTaskSynchronize : CalendarTaskBaseCalendarSync
    {
        #region Construction
        public CalendarTaskSynchronize(IGraphServiceClientFactory a_serviceClientFactory, GraphMailbox a_userData, IATLog a_log = null) : base(a_serviceClientFactory, a_userData, a_log)
        { }
        
        public CalendarTaskSynchronize(IGraphServiceClientFactory a_serviceClientFactory, GraphUser a_userData, IATLog a_log = null) : base(a_serviceClientFactory, a_userData, a_log)
        { }
        #endregion Construction

        public override GraphTaskType TaskType
        {
            get
            {
                return GraphTaskType.CalendarSync;
            }
        }
        
        public override bool Execute(IGraphServiceClientFactory a_serviceClientFactory, CalendarSubscriptionCollection a_calendarService, ICalendarSynchronizerCallback a_calndarSyncCallback)
        {
            SetServiceClientFactory(a_serviceClientFactory);
            IATLog log = Logger;

            // Any exception in the steps below is logged and turns into false; the Initialized
            // update is then skipped, so the state set to QueryPending stays.
            try
            {
                if (a_calendarService != null)
                {
                    a_calendarService.SetDeltaQueryState(UserGuid, GraphDeltaQueryState.QueryPending);
                }

                // Called first so the start and end dates are in place before the calendar view is
                // read.
                InitStartAndEndDateTime();

                List<Event> events = GetCalendarViewEx(CancelToken, Account);
                List<CalendarSourceAppointment> appoinments = ResolveSyncResult(CancelToken, Account, events);

                SendSyncResult(appoinments);

                if (a_calendarService != null)
                {
                    a_calendarService.SetDeltaQueryState(UserGuid, GraphDeltaQueryState.Initialized);
                }

                return true;
            }
            catch (Exception ex)
            {
                log.ERROR(ex, null);
            }

            return false;
        }

        /// <summary>
        /// Returns a pair: whether any non-null, typed event is a SeriesMaster, and the event
        /// fetched by the SeriesMasterId of the first Occurrence that has one. Null or empty input
        /// gives (false, null); if no occurrence supplies a non-empty id, no fetch happens and the
        /// event is null. Example: [SeriesMaster, Occurrence(master "A"), Occurrence(master "B")]
        /// gives (true, GetEvent for "A").
        /// </summary>
        protected (bool, Event) FindASeriesMaster(List<Event> events, CancellationToken a_token, string a_mail)
        {
            if (events == null)
            {
                return (false, null);
            }

            if (events.Count < 1)
            {
                return (false, null);
            }

            bool foundSeriesException = false;
            string seriesId = null;

            foreach (Event nextEvent in events)
            {
                if (nextEvent == null)
                {
                    continue;
                }

                if (!nextEvent.Type.HasValue)
                {
                    continue;
                }

                EventType evtType = nextEvent.Type.Value;
                // Once true the flag is never reset, so a later non-master event cannot clear it.
                if (!foundSeriesException)
                {
                    // at least one
                    foundSeriesException = (EventType.SeriesMaster == evtType);
                }

                // The null check keeps the first occurrence's master id; an occurrence whose
                // SeriesMasterId is null leaves seriesId null, so a later occurrence can still
                // supply one.
                if (seriesId == null && (EventType.Occurrence == evtType))
                {
                    seriesId = nextEvent.SeriesMasterId;
                }

            }

            if (!string.IsNullOrEmpty(seriesId))
            {
                Event seriesEvt = GetEvent(a_token, a_mail, seriesId);
                return (foundSeriesException, seriesEvt);
            }

            return (foundSeriesException, null);
        }

        #region ISyncTaskFinished
        /// <summary>
        /// Reads and nulls AppoinmentList before calling back, so a second call returns at once; if
        /// the callback throws, the error is logged and the data is not kept.
        /// </summary>
        public override void FinishWork(ICalendarSynchronizerCallback a_synchronizerCallback)
        {
            CalendarAppointmentListData data = AppoinmentList;
            AppoinmentList = null;

            if (data == null)
            {
                return;
            }

            try
            {
                a_synchronizerCallback.OnTaskFinished(data);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex, null);
            }
        }
        #endregion ISyncTaskFinished

    }
}
