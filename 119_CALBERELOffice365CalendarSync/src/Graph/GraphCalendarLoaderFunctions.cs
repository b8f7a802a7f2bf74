/*
 * Static helpers that read and change Outlook calendar data through the Microsoft Graph SDK,
 * either for the signed-in account or for a named mailbox. Each public call first checks its
 * arguments, logging a warning and returning null or false on bad input. It then uses IsMeQuery to
 * choose between the Me and Users[mail] request paths and blocks on the async Graph call with the
 * caller's cancellation token. Exceptions are logged and turned into null or false, so no call
 * here throws to its caller. Both calendar-view entry points go through one protected
 * GetCalendarView, which takes a filter factory and follows result pages with GetNextRequestPages.
 * The CreateSingleValue helpers build the expand strings that ask Graph for extended and named
 * MAPI properties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALBEREL.Atlas.Log;
using Microsoft.Graph;
using CALBEREL.XPGraphAPILibrary;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.Office365.CalendarSync.Graph
{
    /// <summary>
    /// Holds only static members and constants and inherits the named property ids (PidLid...,
    /// Property...) that the filter builders pass to GraphTaskDefines.
    /// </summary>
    public class GraphCalendarLoaderFunctions : O365CalendarDefines
    {
        #region Static

        /// <summary>
        /// Public, mutable and shared by every call; GetCalendarView and GetEvent read its
        /// ConferenceFilter at request time, so replacing this instance changes the expand filter
        /// of all later requests.
        /// </summary>
        public static GraphCalendarDefines Defines = new GraphCalendarDefines();

        /// <summary>
        /// Round-trip format: a UTC DateTime is written with a trailing Z, a Local one with its
        /// offset, and an Unspecified one with neither. The time zone Graph assumes for the view
        /// window therefore depends on the Kind of the values passed in.
        /// </summary>
        public const string GraphDateTimeFormat   = "o";
        /// <summary>
        /// Passed to Select on every calendar-view and single-event request in this class.
        /// </summary>
        public const string CalendarViewFilter    = "";
        /// <summary>
        /// Sent as $top on calendar-view requests and caps each result page; further pages are
        /// fetched through NextPageRequest, so the view is not limited to this many events.
        /// </summary>
        public const string TopValue = "1000";
        /// <summary>
        /// Custom named-property name that CreateExtendedCalendarViewExpandFilter requests next to
        /// the conference properties.
        /// </summary>
        private const string WebAddinCustomPropsName = "cecp-a1b2c3d4-e5f6-7890-abcd-ef1234567890";

        #endregion
        
        #region Constructor

        /// <summary>
        /// Protected, so only derived classes can construct it; every member shown is static.
        /// </summary>
        protected GraphCalendarLoaderFunctions() {}

        #endregion
        
        #region Public

        /// <summary>
        /// Decides the request root in every Graph call here: true sends the request to Me, false
        /// to Users[a_mail].
        /// </summary>
        public static bool IsMeQuery(string a_mail)
        {
            return GraphResourceDefines.IsMeAccount(a_mail);
        }

        /// <summary>
        /// Loads calendar view between the given start and end time
        /// </summary>
        /// <param name="a_serviceClient"></param>
        /// <param name="a_mail"></param>
        /// <param name="startDateTime"></param>
        /// <param name="endDateTime"></param>
        /// <param name="a_log"></param>
        /// <returns></returns>
        public static List<Event> GetCalendarView(GraphServiceClient  a_serviceClient,
                                                  CancellationToken   a_cancelToken,
                                                  string              a_mail,
                                                  DateTime            startDateTime,
                                                  DateTime            endDateTime,
                                                  IATLog              a_log)
        {   
            // Expands the shared conference filter, read from Defines when GetCalendarView invokes
            // the lambda rather than when this method is called.
            return GetCalendarView(a_serviceClient,
                                   a_cancelToken,
                                   a_mail,
                                   startDateTime,
                                   endDateTime,
                                   () => Defines.ConferenceFilter,
                                   a_log);
        }

        /// <summary>
        /// Same calendar view as GetCalendarView, but the expand filter also requests the add-in
        /// custom property and the UTC start/end named properties, and it is rebuilt on every call.
        /// </summary>
        public static List<Event> GetCalendarViewEx(GraphServiceClient  a_serviceClient,
                                                    CancellationToken   a_cancelToken,
                                                    string              a_mail,
                                                    DateTime            startDateTime,
                                                    DateTime            endDateTime,
                                                    IATLog              a_log)
        {
            return GetCalendarView(a_serviceClient,
                                   a_cancelToken,
                                   a_mail,
                                   startDateTime,
                                   endDateTime,
                                   () => CreateExtendedCalendarViewExpandFilter(),
                                   a_log);
        }

        /// <summary>
        /// Returns null on invalid arguments, on any request or paging failure, or on cancellation,
        /// and returns an empty list when the service sends no page. So null means failure and an
        /// empty list means no events in the window. The filter factory is checked first, then the
        /// mail and then the client, and the first failing check decides which warning is logged.
        /// </summary>
        protected static List<Event> GetCalendarView(GraphServiceClient  a_serviceClient,
                                                     CancellationToken   a_cancelToken,
                                                     string              a_mail,
                                                     DateTime            startDateTime,
                                                     DateTime            endDateTime,
                                                     Func<string>        a_fnGetFilter,
                                                     IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if(a_fnGetFilter==null)
            {
                logVerifier.WARNING(() => "invalid argument: fnGetFilter == null.");
                return null;
            }
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "invalid argument Mail == null or empty.");
                return null;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "invalid argument GraphServiceClient == null.");
                return null;
            }

            var isMeQuery = IsMeQuery(a_mail);
            
            try
            {
                var eventList = new List<Event>();
                // The window bounds are query parameters of the calendar-view endpoint, which
                // expands recurring series into single occurrences. The Prefer header asks Graph
                // for immutable ids, which stay the same when an item moves between folders, so
                // ids from this view can be used with GetEvent later.
                var queryOptions = new List<Option>()
                {
                    new QueryOption("startDateTime", startDateTime.ToString(GraphDateTimeFormat,System.Globalization.CultureInfo.InvariantCulture)),
                    new QueryOption("endDateTime", endDateTime.ToString(GraphDateTimeFormat,System.Globalization.CultureInfo.InvariantCulture)),
                    new QueryOption("$top", TopValue),
                    new HeaderOption("Prefer", "IdType=\"ImmutableId\"")
                };


                // Called inside the try, so an exception thrown while building the filter is
                // logged and gives null, like a failed request.
                var filter = a_fnGetFilter();
                
                IUserCalendarViewCollectionRequest currentRequest;

                if (isMeQuery)
                {
                    currentRequest = a_serviceClient.Me.CalendarView.Request(queryOptions).Select(CalendarViewFilter).Expand(filter);
                }
                else
                {
                    // the account is not me
                    currentRequest = a_serviceClient.Users[a_mail].CalendarView.Request(queryOptions).Select(CalendarViewFilter).Expand(filter);
                }

                // Wait with the token throws OperationCanceledException on cancellation, and it
                // throws an AggregateException when the Graph call faults, for example on an error
                // response. Both are caught below, and Result is read only after the task has
                // finished.
                var eventsTask = currentRequest.GetAsync(a_cancelToken);
                eventsTask.Wait(a_cancelToken);
                var eventCollectionPage = eventsTask.Result;

                // When no page comes back, the method returns the still-empty list rather than
                // null.
                if (eventCollectionPage != null)
                {
                    // The first page is added before paging starts, so events keep the service
                    // order. If Graph returns pages of 1000, 1000 and 500 events, the list ends
                    // with 2500 entries in that order.
                    eventList.AddRange(eventCollectionPage);
                    // Paging errors are logged inside GetNextRequestPages, and the view then
                    // returns null instead of a partial list.
                    if (!GetNextRequestPages(eventCollectionPage, eventList, a_cancelToken, logVerifier))
                    {
                        return null;
                    }
                }

                return eventList;
            }
            catch (Exception ex)
            {
                logVerifier.ERROR(ex);
            }

            // Reached only through the catch, so a partly filled list is never returned.
            return null;
        }

        /// <summary>
        /// Get the next page of results
        /// </summary>
        /// <param name="a_page">Current page</param>
        /// <param name="a_eventList">List of events</param>
        protected static bool GetNextRequestPages(IUserCalendarViewCollectionPage a_page, List<Event> a_eventList, CancellationToken a_cancelToken, IATLog a_log)
        {            
            var logVerifier = ATLogVerifier.Verify(a_log);
            try
            {
                var eventList = a_eventList;
                var eventCollection = a_page;
                // A page without NextPageRequest is the last one; each fetched page replaces
                // eventCollection, so the loop moves forward one link at a time.
                while (eventCollection.NextPageRequest != null)
                {
                    var nextPageEventsTask = eventCollection.NextPageRequest.GetAsync(a_cancelToken);
                    // Cancellation or a failed page request throws here and ends paging with false
                    // after the error is logged.
                    nextPageEventsTask.Wait(a_cancelToken);
                    eventCollection = nextPageEventsTask.Result;
                    if (eventCollection != null)
                    {
                        eventList.AddRange(eventCollection);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                logVerifier.ERROR(ex);
            }

            return false;
        }

        #region MasterCategories

        /// <summary>
        /// Returns the first page of the mailbox's master category list, or null on invalid
        /// arguments or failure. It does not follow NextPageRequest, so the caller receives the
        /// page object together with any next-page link.
        /// </summary>
        public static IOutlookUserMasterCategoriesCollectionPage GetMasterCategories(
                                                    GraphServiceClient  a_serviceClient,
                                                    CancellationToken   a_cancelToken,
                                                    string              a_mail,
                                                    IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "invalid argument Mail == null or empty.");
                return null;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "invalid argument GraphServiceClient == null.");
                return null;
            }

            bool isMeQuery = IsMeQuery(a_mail);
            
            try
            {
                System.Threading.Tasks.Task<IOutlookUserMasterCategoriesCollectionPage> result;
                if (isMeQuery)
                {
                    result = a_serviceClient.Me.Outlook.MasterCategories.Request().GetAsync(a_cancelToken);
                }
                else
                {
                    // the mail is not mine
                    result = a_serviceClient.Users[a_mail].Outlook.MasterCategories.Request().GetAsync(a_cancelToken);
                }

                // Blocks until the request completes; cancellation and service errors are caught
                // and logged below.
                result.Wait(a_cancelToken);

                return result.Result;
            }
            catch (Exception ex)
            {
                logVerifier.ERROR(ex);
            }
            
            return null;
        }

        public static OutlookCategory AddMasterCategory(
                                                GraphServiceClient  a_serviceClient,
                                                CancellationToken   a_cancelToken,
                                                string              a_mail,
                                                string              a_category,
                                                IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "invalid argument Mail == null or empty.");
                return null;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "invalid argument GraphServiceClient == null.");
                return null;
            }

            var cat = a_category;
            // Checked only after the mail and client checks, so with several bad arguments only
            // the first of them is reported.
            if (string.IsNullOrEmpty(a_category))
            {
                logVerifier.WARNING(() => "invalid argument OutlookCategory == null or empty.");
                return null;
            }
            
            var isMeQuery = IsMeQuery(a_mail);
            
            try
            {
                // The "@" prefix is part of the stored name, so a caller that looks up this
                // category later must search for "@" plus the original text.
                var toAdd = new OutlookCategory()
                {
                    DisplayName = $"@{cat}",
                    Color = GetRandomCategoryColor()
                };
                
                System.Threading.Tasks.Task<OutlookCategory> result;
                if (isMeQuery)
                {
                    result = a_serviceClient.Me.Outlook.MasterCategories.Request().AddAsync(toAdd, a_cancelToken);
                }
                else
                {
                    result = a_serviceClient.Users[a_mail].Outlook.MasterCategories.Request().AddAsync(toAdd, a_cancelToken);
                }

                result.Wait(a_cancelToken);

                return result.Result;
            }
            catch (Exception ex)
            {
                logVerifier.WARNING(ex);
            }
            
            return null;
        }

        /// <summary>
        /// Chooses uniformly from every value defined in CategoryColor. Enum.GetValues lists them,
        /// and Next(Length) yields an index from 0 to Length - 1, so the index always stays within
        /// the array.
        /// </summary>
        protected static CategoryColor GetRandomCategoryColor()
        {
            var availableColors = (CategoryColor[])Enum.GetValues(typeof(CategoryColor));
            var rnd = new System.Random();
            return availableColors[rnd.Next(availableColors.Length)];
        }

        /// <summary>
        /// Deletes the category by its Id and returns true only after the delete task has finished
        /// without an exception. Invalid arguments return false without sending any request;
        /// service errors and cancellation are logged as warnings and also return false.
        /// </summary>
        public static bool RemoveMasterCategory(
                                                GraphServiceClient  a_serviceClient,
                                                CancellationToken   a_cancelToken,
                                                string              a_mail,
                                                OutlookCategory     a_category,
                                                IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "invalid argument Mail == null or empty.");
                return false;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "invalid argument GraphServiceClient == null.");
                return false;
            }

            var cat = a_category;
            if (cat == null)
            {
                logVerifier.WARNING(() => "invalid argument OutlookCategory == null or empty.");
                return false;
            }

            bool isMeQuery = IsMeQuery(a_mail);

            try
            {
                System.Threading.Tasks.Task result;
                if (isMeQuery)
                {
                    // Only cat.Id is used to address the category; its display name and color play
                    // no part in the delete.
                    result = a_serviceClient.Me.Outlook.MasterCategories[cat.Id].Request().DeleteAsync(a_cancelToken);
                }
                else
                {
                    // the mail is not mine
                    result = a_serviceClient.Users[a_mail].Outlook.MasterCategories[cat.Id].Request().DeleteAsync(a_cancelToken);
                }

                result.Wait(a_cancelToken);

                return true;
            }
            catch (Exception ex)
            {
                logVerifier.WARNING(ex);
            }

            return false;
        }
        
        #endregion

        #region GetEvent

        /// <summary>
        /// Loads one event by id from the mailbox's default calendar, expanding the shared
        /// conference filter. It returns null on invalid arguments, cancellation, or any error
        /// response from Graph, so a missing event and a failed request look the same to the
        /// caller.
        /// </summary>
        public static Event GetEvent(GraphServiceClient  a_serviceClient,
                                     CancellationToken   a_cancelToken,
                                     string              a_mail,
                                     string              a_eventId,
                                     IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "Invalid argument: Mail == null or empty. Forgot to set MeAccount?");
                return null;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "Invalid argument GraphServiceClient == null.");
                return null;
            }
            // Uses IsNullOrWhiteSpace, which is stricter than the mail check, so an id made only
            // of spaces is rejected before any request is made.
            if (string.IsNullOrWhiteSpace(a_eventId))
            {
                logVerifier.WARNING(() => "Invalid argument eventId == null.");
                return null;
            }

            var isMeQuery = IsMeQuery(a_mail);
            
            try
            {
                var eventList = new List<Event>();
                var queryOptions = new List<Option>
                {
                    new QueryOption("$top", TopValue),
                    new HeaderOption("Prefer", "IdType=\"ImmutableId\"")
                };
                
                System.Threading.Tasks.Task<Event> result;
                
                if (isMeQuery)
                {
                    // OfType<HeaderOption> passes only the Prefer header to the single-event
                    // request, which addresses the event directly by id.
                    result = a_serviceClient.Me.Calendar.Events[a_eventId].Request(queryOptions.OfType<HeaderOption>()).Select(CalendarViewFilter).Expand(Defines.ConferenceFilter).GetAsync(a_cancelToken);
                }
                else
                {
                    // the account is not me
                    result = a_serviceClient.Users[a_mail].Calendar.Events[a_eventId].Request(queryOptions.OfType<HeaderOption>()).Select(CalendarViewFilter).Expand(Defines.ConferenceFilter).GetAsync(a_cancelToken);
                }
                result.Wait(a_cancelToken);
                return result.Result;
            }
            catch (Exception ex)
            {
                logVerifier.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetEvent, but instead of the conference filter it expands the binary
        /// recurrence and recurrence time-zone named properties, so the caller gets the raw
        /// recurrence data of the event.
        /// </summary>
        public static Event GetEventEx(GraphServiceClient  a_serviceClient,
                                       CancellationToken   a_cancelToken,
                                       string              a_mail,
                                       string              a_eventId,
                                       IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "Invalid argument: Mail == null or empty. Forgot to set MeAccount?");
                return null;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "Invalid argument GraphServiceClient == null.");
                return null;
            }
            if (string.IsNullOrWhiteSpace(a_eventId))
            {
                logVerifier.WARNING(() => "Invalid argument eventId == null.");
                return null;
            }

            var isMeQuery = IsMeQuery(a_mail);
            
            try
            {
                var eventList = new List<Event>();
                // Both ids are combined into one binary single-value filter, so a single request
                // returns both properties.
                var exFilter = GraphTaskDefines.CreateSingleValueBinaryNameIdFilter(new int[] { PidLidAppointmentRecur, PidLidAppointmentTimeZoneRecur });
                var queryOptions = new List<Option>
                {
                    new QueryOption("$top", TopValue), 
                    new HeaderOption("Prefer", "IdType=\"ImmutableId\"")
                };
                
                System.Threading.Tasks.Task<Event> result;
                
                if (isMeQuery)
                {
                    result = a_serviceClient.Me.Calendar.Events[a_eventId].Request(queryOptions.OfType<HeaderOption>()).Select(CalendarViewFilter).Expand(exFilter).GetAsync(a_cancelToken);
                }
                else
                {
                    // the account is not me
                    result = a_serviceClient.Users[a_mail].Calendar.Events[a_eventId].Request(queryOptions.OfType<HeaderOption>()).Select(CalendarViewFilter).Expand(exFilter).GetAsync(a_cancelToken);
                }
                result.Wait(a_cancelToken);
                return result.Result;
            }
            catch (Exception ex)
            {
                logVerifier.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Same lookup as GetEventEx, but it expands the UTC start and end of the appointment
        /// together with the time-zone definition used for displaying the start, through
        /// CreateAllDaySingleInstanceExpandFilter.
        /// </summary>
        public static Event GetAllDayEventEx(GraphServiceClient  a_serviceClient,
                                       CancellationToken   a_cancelToken,
                                       string              a_mail,
                                       string              a_eventId,
                                       IATLog              a_log)
        {
            var logVerifier = ATLogVerifier.Verify(a_log);
            if (string.IsNullOrEmpty(a_mail))
            {
                logVerifier.WARNING(() => "Invalid argument: Mail == null or empty. Forgot to set MeAccount?");
                return null;
            }
            if (a_serviceClient == null)
            {
                logVerifier.WARNING(() => "Invalid argument GraphServiceClient == null.");
                return null;
            }
            if (string.IsNullOrWhiteSpace(a_eventId))
            {
                logVerifier.WARNING(() => "Invalid argument eventId == null.");
                return null;
            }

            var isMeQuery = IsMeQuery(a_mail);
            
            try
            {
                var eventList = new List<Event>();
                var exFilter = CreateAllDaySingleInstanceExpandFilter();
                var queryOptions = new List<Option>
                {
                    new QueryOption("$top", TopValue), 
                    new HeaderOption("Prefer", "IdType=\"ImmutableId\"")
                };
                
                System.Threading.Tasks.Task<Event> result;
                
                if (isMeQuery)
                {
                    result = a_serviceClient.Me.Calendar.Events[a_eventId].Request(queryOptions.OfType<HeaderOption>()).Select(CalendarViewFilter).Expand(exFilter).GetAsync(a_cancelToken);
                }
                else
                {
                    // the account is not me
                    result = a_serviceClient.Users[a_mail].Calendar.Events[a_eventId].Request(queryOptions.OfType<HeaderOption>()).Select(CalendarViewFilter).Expand(exFilter).GetAsync(a_cancelToken);
                }
                result.Wait(a_cancelToken);
                return result.Result;
            }
            catch (Exception ex)
            {
                logVerifier.ERROR(ex);
            }

            return null;
        }
        
        /// <summary>
        /// Creates the expand filter for the conference, add-in and appointment time properties
        /// </summary>
        /// <returns></returns>
        public static string CreateExtendedCalendarViewExpandFilter()
        {
            var singleValCALBERELConferenceGuid = CreateSingleValueCALBERELConferenceGuid();
            var singleValCALBERELConferenceOwnerGuid = CreateSingleValueCALBERELConferenceOwnerGuid();
            var singleValCustomProps = GraphTaskDefines.CreateSingleValueCustomNameId(WebAddinCustomPropsName);
            var singleValAppointmentStartWhole = CreateSingleValueAppointmentStartWhole();
            var singleValAppointmentEndWhole = CreateSingleValueAppointmentEndWhole();

            return GraphTaskDefines.CreateSingleValueNameIdFilter(
                singleValCALBERELConferenceGuid,
                singleValCALBERELConferenceOwnerGuid,
                singleValCustomProps,
                singleValAppointmentStartWhole,
                singleValAppointmentEndWhole);
        }     
        
        /// <summary>
        /// Combines the UTC start and end properties with the binary start-display time-zone
        /// definition; only GetAllDayEventEx uses it.
        /// </summary>
        public static string CreateAllDaySingleInstanceExpandFilter()
        {
            var singleValAppointmentStartWhole = CreateSingleValueAppointmentStartWhole();
            var singleValAppointmentEndWhole = CreateSingleValueAppointmentEndWhole();
            var singleValAppointmentTimeZoneStartDisplay = CreateSingleValueTimeZoneStartDisplay();

            return GraphTaskDefines.CreateSingleValueNameIdFilter(
                singleValAppointmentStartWhole,
                singleValAppointmentEndWhole,
                singleValAppointmentTimeZoneStartDisplay);
        }        
        
        /// <summary>
        /// Builds the SysTime single-value expression for PidLidAppointmentStartWhole; both
        /// composite filters include it.
        /// </summary>
        public static string CreateSingleValueAppointmentStartWhole()
        {
            /**
            Resource: <https://docs.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxocal/8ceca477-8ac3-4cf8-b9bf-e011d61af2a6>
                0x820d PidLidAppointmentStartWhole PtypTime | SysTime | A default value of 0x7FF7E3817000 is set when the property is created.
                This property is updated by server, and the value can be updated by the client with the following usage considerations. When set on input, the value MUST be in UTC. When set on output, the value is in UTC.
                If this is a recurring appointmentObject, this value is equal to the value set on the property 0x8235 (PidLidClipEnd). It's value defines the actual start time of the first instance in UTC.
                If this is an Exception, the value defines the actual start time of the instance.
                This value is equal to the value set on the property 0x820D (PidLidAppointmentStartWhole). It determines the actual start time of the calendar item, allowing time-aware clients to locate and display the item for reminders and other time-sensitive operations.
                This value SHOULD NOT be used for display, use PidLidStartDate instead. PidLidStartDateinstead determines the start date and time of the calendar itembut not in UTC.
            **/
            return GraphTaskDefines.CreateSingleValueSysTimeNameId(PidLidAppointmentStartWhole);
        }
        
        /// <summary>
        /// Builds the SysTime single-value expression for PidLidAppointmentEndWhole, paired with
        /// the start property in both composite filters.
        /// </summary>
        public static string CreateSingleValueAppointmentEndWhole()
        {
            /**
             Resource: <https://docs.microsoft.com/en-us/openspecs/exchange_server_protocols/ms-oxocal/9de88bb1-dc72-48ba-bcc7-1dee6362e08a>
                0x820e PidLidAppointmentEndWhole PtypTime | SysTime | A default value of 0x7FF7E3817000 is set when the property is created.
                This property is updated by server, and the value can be updated by the client with the following usage considerations. When set on input, the value MUST be in UTC. When set on output, the value is given in UTC. For a recurring appointment, this value is equal to the value set on the property 0x8236 (PidLidClipStart). It defines the end time of the first instance in UTC for a recurring appointmentObject. If this is an Exception, the value defines the actual end time of the instance. This value is equal to the value set on the property 0x820e (Calendaruments.PidLidAppointmentEndWhole). It determines the actual start time of the calendar item, allowing time-aware clients to locate and display the item for reminders and other time-sensitive operations. This value SHOULD NOT be used for display, use PidLidEndDate instead. PidLidEndDateinstead determines the end date and time of the calendar itembut not in UTC.
            **/
            return GraphTaskDefines.CreateSingleValueSysTimeNameId(PidLidAppointmentEndWhole);
        }
        
        /// <summary>
        /// Builds a binary single-value expression for the start-display time-zone definition,
        /// because that property holds binary data and not a time value.
        /// </summary>
        public static string CreateSingleValueTimeZoneStartDisplay()
        {
            return GraphTaskDefines.CreateSingleValueBinaryNameId(PidLidAppointmentTimeZoneDefinitionStartDisplay);
        }
        
        /// <summary>
        /// Builds a custom named-property expression for the conference id string; the extended
        /// calendar-view filter includes it.
        /// </summary>
        public static string CreateSingleValueCALBERELConferenceGuid()
        {
            return GraphTaskDefines.CreateSingleValueCustomNameId("x-c4bconferenceguid");
        }
        
        /// <summary>
        /// Builds the matching custom named-property expression for the conference owner id,
        /// requested next to the conference id.
        /// </summary>
        public static string CreateSingleValueCALBERELConferenceOwnerGuid()
        {
            return GraphTaskDefines.CreateSingleValueCustomNameId("x-c4bconferenceownerguid");
        }
        
        /// <summary>
        /// Builds a long-typed single-value property expression for the PropertyMessageFlags tag
        /// inherited from the base class.
        /// </summary>
        public static string CreateSingleValueTagMessageFlags()
        {
            return GraphTaskDefines.CreateSingleValueLongProperty(PropertyMessageFlags);
        }

        /// <summary>
        /// Builds a long-typed single-value property expression for the PropertyRecipientFlags tag
        /// inherited from the base class.
        /// </summary>
        public static string CreateSingleValueTagRecipientFlags()
        {
            return GraphTaskDefines.CreateSingleValueLongProperty(PropertyRecipientFlags);
        }

        #endregion

        #endregion
    }
}
