/*
 * Runs a Microsoft Graph calendarView delta query for one account and turns the result into a
 * GraphDeltaState. GetDeltaCalendarView asks IsRequestWithoutDeltaLinkRequired whether to start a
 * fresh date-windowed query or to resume from the stored delta link. It then follows
 * NextPageRequest through every page to collect events, copies the @odata.deltaLink from the last
 * page into the state together with the query dates, and attaches the changed events. Each Graph
 * call is waited on synchronously, either with the caller's cancellation token or with a fixed
 * millisecond limit. Exceptions in the Graph steps are caught, logged and returned as null.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Graph;

using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.XPGraphAPILibrary.Delta
{
    /// <summary>
    /// Library functions related to Microsoft Graph
    /// </summary>
    public class GraphDeltaFunctions : GraphHelperFunctions
    {
        /// <summary>
        /// Filter on delta (required by MS Graph)
        /// </summary>
        public const string DeltaQueryFilterOnId = "id";

        /// <summary>
        /// Delta date-time format.
        /// </summary>
        public const string DeltaDateTimeFormat = "o";

        /// <summary>
        /// Max. 6 seconds wait.
        /// </summary>
        public const int MaxWaitCalendarViewDeltaInSeconds = 6;

        /// <summary>
        /// Is the delta link valid.
        /// </summary>
        static public bool IsDeltaLinkValid(string a_deltaLink)
        {
            // Only a null or empty string counts as invalid, so no check is made on the link's
            // content.
            return GraphDeltaState.IsDeltaLinkValid(a_deltaLink);
        }

        /// <summary>
        /// Is a request without delta link required? If not, the saved delta link is returned.
        /// </summary>
        static public (bool requestDelta, string deltaLink) IsRequestWithoutDeltaLinkRequired(GraphDeltaState a_deltaState, DateTime a_startDate)
        {
            // Without any saved state there is no link to resume from, so a fresh windowed query
            // is needed.
            if (a_deltaState == null)
                return (true, null);

            // The state asks for a fresh query when its link is null or empty, or when its stored
            // start date falls on a different calendar day than a_startDate. For example, a start
            // one day later than the stored start discards the saved link.
            if (a_deltaState.IsRequestWithoutDeltaLinkRequired(a_startDate))
                return (true, null);

            // Resume from the saved link, so the new start date is not sent again.
            return (false, a_deltaState.DeltaLink);
        }

        /// <summary>
        /// Get calendar view delta events since date.
        /// https://docs.microsoft.com/en-us/graph/api/event-delta?view=graph-rest-1.0&tabs=cs#python-sample
        /// https://github.com/microsoftgraph/msgraph-sdk-dotnet#authentication
        /// https://docs.microsoft.com/de-de/graph/api/user-get-calendarview?view=graph-rest-1.0&tabs=cs
        /// https://docs.microsoft.com/en-us/previous-versions/office/developer/exchange-server-2010/aa563801(v%3Dexchg.140)
        /// </summary>
        static protected (GraphDeltaState state, bool querySigIsEmpty) GetDeltaCalendarView
            (GraphServiceClient a_graphClient, CancellationToken? a_cancelToken
             , string a_account
             , GraphDeltaState a_deltaState
             , DateTime qryStartDate, DateTime qryEndDate, IATLog a_log)
        {
            IATLog p_log = ATLogVerifier.Verify(a_log);

            GraphServiceClient p_graphClient = a_graphClient;
            if (p_graphClient == null)
            {
                p_log.WARNING(() =>
                {
                    string p_account = a_account ?? "null";
                    return $"GetDeltaCalendarView for id({p_account}) failed. argument(graphClient) == null.";
                });
                // A failure also reports true as the second value, so callers must test the state
                // for null to tell a failure apart from a fresh query.
                return (null, true);
            }

            try
            {
                IEventDeltaCollectionPage p_collectedPage = null;
                List<Event> p_eventList = new List<Event>();

                // requestDelta is true for a fresh windowed query. It is returned unchanged as
                // querySigIsEmpty on success.
                var (requestDelta, deltaLink) = IsRequestWithoutDeltaLinkRequired(a_deltaState, qryStartDate);

                // https://stackoverflow.com/questions/53033379/ms-graph-using-the-calendar-view-delta-api-to-track-recurring-events
                // https://www.c-sharpcorner.com/article/mapping-and-enumerating-nested-lists-in-entity-framework/
                // https://docs.microsoft.com/es-es/graph/api/calendar-list-calendarview?view=graph-rest-1.0&tabs=http
                // endDate >= '2018-02-15T18:00:00Z' and startDate <= '2018-02-15T19:00:00Z'&
                // https://docs.microsoft.com/en-us/graph/query-parameters?context=graph%2Fapi%2F1.0&view=graph-rest-1.0
                if (requestDelta == true)
                {
                    p_collectedPage = StartDeltaCalendarViewNoDeltaLinkYet(p_graphClient, a_cancelToken, a_account, qryStartDate, qryEndDate, p_log);
                }
                else
                {
                    p_collectedPage = StartDeltaCalendarViewByDeltaLink(p_graphClient, a_cancelToken, deltaLink, p_log);
                }

                // The start helpers return null on a missing client, a missing link or any
                // exception, so no state is produced in those cases.
                if (p_collectedPage == null)
                    return (null, true);
            
                // The events of the first page are added before the remaining pages are followed.
                // The page walker then adds the events of each later page.
                p_eventList.AddRange(p_collectedPage);
                // Returns the final page, which carries the delta link, or null on an exception. A
                // null here makes GetLastDeltaState return null.
                var p_lastPage = GetCalendarViewPageCollection(a_cancelToken, p_collectedPage, p_eventList, p_log);

                // When a_deltaState is not null it is updated in place, so the caller's object
                // receives the new link and dates. A new state is only created when none was
                // passed in.
                var p_deltaState = GetLastDeltaState(p_lastPage, a_deltaState, qryStartDate, qryEndDate, p_log);
                p_log.INFO($"{DateTime.Now} GetDeltaCalendarView() No of delta events: {GetCountSafe(p_eventList)}");
                // With the flag set to true, an empty result leaves the state's previous
                // ChangedEvents untouched instead of clearing it.
                SetChangedEventsSignalIfNecessary(p_deltaState, p_eventList, setIfChangedEventsAvailableOnly: true);
                return (p_deltaState, requestDelta);
            }
            catch (Exception e)
            {
                // Any exception, including cancellation raised by the waits in the helpers, is
                // logged here and ends as (null, true).
                p_log.ERROR(e);
            }

            return (null, true);
        }

        /// <summary>
        /// Count events if collection is available.
        /// </summary>
        static protected int GetCountSafe(List<Event> eventList)
        {
            // A null list counts as zero events, so the log line above never throws.
            if (eventList == null)
                return 0;
            return eventList.Count;
        }

        /// <summary>
        /// StartDeltaCalendarViewNoDeltaLinkYet 
        /// </summary>
        static protected IEventDeltaCollectionPage StartDeltaCalendarViewNoDeltaLinkYet
            (GraphServiceClient a_graphClient, CancellationToken? a_cancelToken
             , string a_userId
             , DateTime a_startDateTime, DateTime a_endDateTime, IATLog a_log)
        {
            IATLog p_log = ATLogVerifier.Verify(a_log);

            GraphServiceClient p_graphClient = a_graphClient;
            if (p_graphClient == null)
            {
                p_log.WARNING(() =>
                {
                    string p_userId = a_userId ?? "null";
                    return $"StartDeltaCalendarViewNoDeltaLinkYet for id({p_userId}) failed. argument(graphClient) == null.";
                });
                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);
            bool isMeQuery = IsMeQuery(a_userId);
            // The window bounds go out as startDateTime and endDateTime in the round-trip "o"
            // format with invariant culture, so the digits and separators do not depend on the
            // machine's locale.
            try
            {
                // Setup delta query optionslist 
                var p_optionsList = new List<QueryOption>() {
                    new QueryOption("startDateTime", a_startDateTime.ToString(DeltaDateTimeFormat, CultureInfo.InvariantCulture)),
                    new QueryOption("endDateTime",   a_endDateTime.ToString(DeltaDateTimeFormat, CultureInfo.InvariantCulture)),
                };

                /* ODATA request example: 
                 https://graph.microsoft.com/v1.0/users/{id}/calendarView/delta?$select=subject,body,dateTimeCreated,start,end
                */
                IEventDeltaRequest p_eventDeltaViewRequest = null;
                // The current user must be addressed through the Me path, while every other
                // account goes through Users[a_userId].
                if (isMeQuery == true)
                {// Must handle special "ME" user with "Me"
                    // Selecting only "id" limits each returned event to its identifier, which
                    // keeps the delta pages small.
                    p_eventDeltaViewRequest = p_graphClient
                    .Me
                    .CalendarView
                    .Delta()
                    .Request(p_optionsList)
                    .Select(DeltaQueryFilterOnId)
                    ;
                }
                else
                {
                    p_eventDeltaViewRequest = p_graphClient
                    .Users[a_userId]
                    .CalendarView
                    .Delta()
                    .Request(p_optionsList)
                    .Select(DeltaQueryFilterOnId)
                    ;
                }

                Task<IEventDeltaCollectionPage> p_task = null;
                if (useCancelToken)
                {
                    var p_cancelToken = a_cancelToken.Value;
                    p_task = p_eventDeltaViewRequest.GetAsync(p_cancelToken);
                    // When the token is cancelled, Wait throws OperationCanceledException, which
                    // the catch below logs before null is returned.
                    p_task.Wait(p_cancelToken);
                }
                else
                {
                    p_task = p_eventDeltaViewRequest.GetAsync();
                    // Without a token, Wait is given MaxWaitCalendarViewDeltaInSeconds * 1000 = 6
                    // * 1000 = 6000 milliseconds.
                    p_task.Wait(MaxWaitCalendarViewDeltaInSeconds * 1000);
                }

                // Result blocks until the task completes and rethrows any failure wrapped in
                // AggregateException, which is caught below.
                return p_task.Result;
            }
            catch (Exception e)
            {
                p_log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// StartDeltaCalendarViewByDeltaLink
        /// </summary>
        static protected IEventDeltaCollectionPage StartDeltaCalendarViewByDeltaLink
            (GraphServiceClient a_graphClient, CancellationToken? a_cancelToken
            , string a_deltaLink
            , IATLog a_log)
        {
            IATLog p_log = ATLogVerifier.Verify(a_log);

            GraphServiceClient p_graphClient = a_graphClient;
            if (p_graphClient == null)
            {
                p_log.WARNING(() =>
                {
                    string p_deltaLink = a_deltaLink ?? "null";
                    return $"StartDeltaCalendarViewByDeltaLink for link({p_deltaLink}) failed. argument(graphClient) == null.";
                });
                return null;
            }

            bool useCancelToken = UseCancelToken(a_cancelToken);
            string deltaLink = a_deltaLink;
            // An empty link cannot be resumed, so null is returned and the caller ends with no
            // state.
            if (String.IsNullOrEmpty(deltaLink))
            {
                p_log.WARNING(() => { return "StartDeltaCalendarViewByDeltaLink failed. argument(deltaLink) == null."; });
                return null;
            }

            try
            {
                // Now create new delta request from existing delta link.
                IEventDeltaCollectionPage p_existingState = new EventDeltaCollectionPage();
                // A blank page object is used only to turn the stored delta link into a request
                // through NextPageRequest. The link itself already holds the query that was
                // originally sent.
                p_existingState.InitializeNextPageRequest(p_graphClient, deltaLink);
                // The "id" selection is applied again, so resumed pages have the same shape as
                // fresh ones.
                IEventDeltaRequest p_eventDeltaViewRequest = p_existingState.NextPageRequest.Select(DeltaQueryFilterOnId);

                Task<IEventDeltaCollectionPage> p_task = null;
                if (useCancelToken)
                {
                    var p_cancelToken = a_cancelToken.Value;
                    p_task = p_eventDeltaViewRequest.GetAsync(p_cancelToken);
                    p_task.Wait(p_cancelToken);
                }
                else
                {
                    p_task = p_eventDeltaViewRequest.GetAsync();
                    p_task.Wait(MaxWaitCalendarViewDeltaInSeconds * 1000);
                }

                return p_task.Result;
            }
            catch (Exception e)
            {
                p_log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Collecting all data if page available.
        /// </summary>   
        static protected IEventDeltaCollectionPage GetCalendarViewPageCollection
            (CancellationToken? a_cancelToken
            , IEventDeltaCollectionPage a_page
            , List<Event> a_eventList
            , IATLog a_log)
        {
            IATLog p_log = ATLogVerifier.Verify(a_log);

            bool useCancelToken = UseCancelToken(a_cancelToken);
            try
            {
                var p_current = a_page;
                // This loop only exits normally when a_page is null, in which case the return
                // after the loop yields null.
                while (p_current != null)
                {
                    var p_nextPage = p_current.NextPageRequest;
                    // A page without a next request is the final page, and in Graph delta
                    // responses that page holds @odata.deltaLink, so it is returned for
                    // GetLastDeltaState.
                    if (p_nextPage == null)
                    {
                        return p_current;
                    }

                    Task<IEventDeltaCollectionPage> p_task = null;
                    if (useCancelToken)
                    {
                        var p_cancelToken = a_cancelToken.Value;
                        p_task = p_nextPage.GetAsync(p_cancelToken);
                        p_task.Wait(p_cancelToken);
                    }
                    else
                    {
                        p_task = p_nextPage.GetAsync();
                        p_task.Wait(MaxWaitCalendarViewDeltaInSeconds * 1000);
                    }

                    // The previous page is kept so that a null response still returns the last
                    // page that was actually received.
                    var p_lastPage = p_current;
                    p_current = p_task.Result;
                    if (p_current == null)
                        return p_lastPage;

                    // Events of every later page are appended to the caller's list, which
                    // therefore holds all pages after the loop.
                    a_eventList.AddRange(p_current);
                }

                return p_current;
            }
            catch (Exception e)
            {
                p_log.ERROR(e);
            }

            // After an exception the events already appended stay in the list, but the null result
            // means no delta state is built.
            return null;
        }

        /// <summary>
        /// Get last delta state if possible.
        /// </summary> 
        static protected GraphDeltaState GetLastDeltaState
            (IEventDeltaCollectionPage a_lastPage, GraphDeltaState a_currentState
            , DateTime qryStartDate, DateTime qryEndDate
            , IATLog a_log)
        {
            IATLog p_log = ATLogVerifier.Verify(a_log);
            try
            {
                // When no usable link is found, null is returned and the existing state is left
                // unchanged, even if events were collected.
                if (TryGetDeltaLink(a_lastPage, out string deltaLink) == false)
                {
                    return null;
                }

                var p_state = a_currentState;
                // Setup state
                if (p_state == null)
                    p_state = new GraphDeltaState(true);
                // The link and both query dates are replaced together, so the next start-date
                // check compares against this query's start.
                p_state.DeltaLink = deltaLink;
                p_state.LastDeltaQueryStartDate = qryStartDate;
                p_state.LastDeltaQueryEndDate = qryEndDate;
                return p_state;
            }
            catch (Exception e)
            {
                p_log.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Try to get a delta link from last page.
        /// </summary> 
        static protected bool TryGetDeltaLink(IEventDeltaCollectionPage a_lastPage, out string a_deltaLink)
        {
            a_deltaLink = null;

            if (a_lastPage == null)
                return false;

            try
            {
                // Graph places the delta link in the page's AdditionalData dictionary rather than
                // in a typed property.
                var p_additionalData = a_lastPage.AdditionalData; // Method: GET https://graph.microsoft.com/v1.0/me/calendarView/delta?(...)
                if (p_additionalData == null)
                    return false;

                // Only the "@odata.deltaLink" key is read. A page that only has "@odata.nextLink"
                // yields false.
                if (p_additionalData.TryGetValue("@odata.deltaLink", out object p_obj) == true)
                {
                    if (p_obj != null)
                    {
                        string p_deltaLink = p_obj.ToString();
                        // The value's string form is accepted only when it is non-empty.
                        if (IsDeltaLinkValid(p_deltaLink) == true)
                        {
                            a_deltaLink = p_deltaLink;
                            return true;
                        }
                    }
                }
                return false;
            }
            catch { }
            // Any exception while reading the page is swallowed and reported as "no link".
            return false;
        }

        /// <summary>
        /// Set changed events if necessary (based on control flags).
        /// </summary>
        static protected bool SetChangedEventsSignalIfNecessary
            (GraphDeltaState a_state, List<Event> a_changedEvents,
            bool setIfChangedEventsAvailableOnly)
        {
            if (a_state == null)
                return false;

            try
            {
                // With the flag set to true, a null or empty list leaves ChangedEvents unchanged
                // but still returns true. With the flag set to false, the list is always assigned,
                // even when it is null.
                if (setIfChangedEventsAvailableOnly == true)
                { 
                    if(a_changedEvents == null)
                        return true;

                    if(a_changedEvents.Count < 1)
                        return true;
                    a_state.ChangedEvents = a_changedEvents;
                    return true;
                }

                a_state.ChangedEvents = a_changedEvents;
                return true;
            }
            catch { }
            // False is returned only when the state is null or the assignment throws.
            return false;
        }
    }
}
