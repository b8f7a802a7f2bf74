using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.Log;
using System.Security.Principal;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    /// <summary>
    /// Loads upcoming appointments from the default Exchange calendar and hands them to a converter
    /// that produces CalendarSourceAppointment records; every public entry point returns null on a
    /// failed precondition or exception rather than throwing.
    /// </summary>
    public class EWSCalendarView: EWSLoaderFunctions
    {
        private readonly IATLog m_logger;
        protected IEWSServiceClientFactory m_serviceClientFactory;

        /// <summary>
        /// Creates an *EWSCalendarView* that loads *CalendarSourceAppointment* elements from the MS Exchange.
        /// </summary>
        /// <param name="logger">Gets or sets the *ATLog* for the traceability.</param>
        protected EWSCalendarView(IATLog logger)
        {
            // The logger is fixed at construction; the service client factory is set afterwards
            // through SetServiceClientFactory, so it stays null until that call.
            m_logger = ATLogVerifier.Verify(logger);
        }

        /// <summary>
        /// Gets the *ExchangeService* for the UMS *Exchange Web Service API*.
        /// </summary>
        protected virtual ExchangeService GetServiceClient()
        {
            // Errors from the factory are logged and turned into a null result, so callers must
            // check for null instead of catching.
            try
            {
                return m_serviceClientFactory.GetServiceClient();
            }
            catch(Exception ex)
            {
                Logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Gets the *IEWSUMSMapiCalConverter* for the UMS *Exchange Web Service API*.
        /// </summary>
        protected virtual IEWSUMSMapiCalConverter GetDataConverter()
        {
            try
            {
                return m_serviceClientFactory.GetConverter();
            }
            catch(Exception ex)
            {
                Logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Sets the *IEWSServiceClientFactory* for the UMS *Exchange Web Service API*.
        /// </summary>
        protected virtual bool SetServiceClientFactory(IEWSServiceClientFactory a_serviceClientFactory)
        {
            // A null factory is still stored, replacing any earlier one; the false result only
            // reports that the view now has no usable factory.
            if(a_serviceClientFactory == null)
            {
                m_serviceClientFactory = a_serviceClientFactory;
                return false;
            }

            m_serviceClientFactory = a_serviceClientFactory;
            return true;
        }

        /// <summary>
        /// Gets the *IEWSServiceClientFactory* for the UMS *Exchange Web Service API*
        /// </summary>
        protected IEWSServiceClientFactory GetServiceClientFactory()
        {
            return m_serviceClientFactory;
        }

        /// <summary>
        /// Finds the calendar appointments in MS Exchange for the current user. 
        /// This Method coverts *Microsoft.Exchange.WebServices.Data.CalendarFolder* elements to a *CALBEREL.Atlas.UserPresence.CalendarSourceAppointment* elements array.
        /// <summary>
        protected List<CalendarSourceAppointment> FindCalendarAppointments(int a_syncDays, PropertySet a_propertySet, Func<FindItemsResults<Appointment>, List<CalendarSourceAppointment>> fnResultConverter)
        {
            // Without a service client nothing can be queried, so the method stops before touching
            // the calendar.
            ExchangeService serviceClient = GetServiceClient();
            if(serviceClient == null)
            {
                Logger.WARNING("InvalidParameter: ExchangeService == null.");
                return null;
            }

            PropertySet theProperties = a_propertySet;
            if(theProperties == null)
            {
                Logger.WARNING("InvalidParameter: PropertySet == null.");
                return null;
            }

            // Out-of-range day counts are not clamped: anything below 1 or above MaxSyncDays falls
            // back to 30, so asking for MaxSyncDays + 1 days yields 30, not MaxSyncDays.
            int syncDays = a_syncDays;
            if(syncDays < 1)
                syncDays = 30;

            if(syncDays > MaxSyncDays)
                syncDays = 30;

            try
            {
                // The window starts at the current UTC time, so appointments that began earlier
                // today are outside it; for example syncDays 7 queries from now until now plus 7
                // days.
                var start = DateTime.UtcNow;
                var end = start.AddDays(syncDays);

                List<CalendarSourceAppointment> calendarResults = new List<CalendarSourceAppointment>();

                // Bind to the default calendar folder for the specified mailbox.
                CalendarFolder calendar = CalendarFolder.Bind(serviceClient, WellKnownFolderName.Calendar, new PropertySet());

                // Specify a time-span for the appointments to be searched. 
                CalendarView view = new CalendarView(start, end, NUM_APPTS);
                view.PropertySet = theProperties;
                // The view is capped at NUM_APPTS results, so later appointments in a busy window
                // are not returned.
                FindItemsResults<Appointment> findResults = calendar.FindAppointments(view);

                // With no converter the method returns an empty list, which callers can tell apart
                // from the null returned on failure.
                if(fnResultConverter != null)
                {
                    calendarResults = fnResultConverter.Invoke(findResults);
                }

                // The elapsed time covers the bind, the query and the conversion, and is logged in
                // seconds.
                var time     = DateTime.UtcNow - start;
                var timeInMS = time.TotalSeconds;

                Logger.INFO("It took " + timeInMS + " seconds to run...");

                return calendarResults;
            }
            catch(Exception ex)
            {
                Logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Finds the calendar appointments in MS Exchange for the current user. 
        /// This Method coverts *Microsoft.Exchange.WebServices.Data.CalendarFolder* elements to a *CALBEREL.Atlas.UserPresence.CalendarSourceAppointment* elements array.
        /// <summary>
        protected List<CalendarSourceAppointment> FindCalendarAppointments(int a_syncDays, PropertySet a_propertySet)
        {
            // Passes a null mailbox address, so conversion always works on the service client's
            // own calendar.
            return FindCalendarAppointments(a_syncDays, a_propertySet, (findItemsResult) => ResolveSyncResult(null, findItemsResult));
        }

        /// <summary>
        /// Searches the calendar appointments in MS Exchange for the current user. 
        public static List<CalendarSourceAppointment> SearchCalendarAppointments(IEWSServiceClientFactory a_serviceFactory, int a_syncDays, PropertySet a_propertySet, IATLog a_log = null)
        {
            // The logger is verified first so the warnings below always have a target, even when
            // the caller passes none.
            var logger = ATLogVerifier.Verify(a_log);

            var serviceFactory = a_serviceFactory;
            if(serviceFactory == null)
            {
                logger.WARNING("InvalidParameter: IEWSServiceClientFactory == null.");
                return null;
            }

            var actualProperties = a_propertySet;
            if(actualProperties == null)
            {
                logger.WARNING("InvalidParameter: PropertySet == null.");
                return null;
            }

            int syncDays = a_syncDays;
            if(syncDays < 1)
                syncDays = 30;

            if(syncDays > MaxSyncDays)
                syncDays = 30;

            try
            {
                // A fresh view per call keeps each search's factory and logger separate, so
                // concurrent callers share no state here.
                var calendarView = new EWSCalendarView(logger);
                calendarView.SetServiceClientFactory(serviceFactory);

                return calendarView.FindCalendarAppointments(syncDays, actualProperties);
            }
            catch(Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Searches the calendar appointments in MS Exchange for the current user. 
        /// This Method coverts *Microsoft.Exchange.WebServices.Data.CalendarFolder* elements to a *CALBEREL.Atlas.UserPresence.CalendarSourceAppointment* elements array.
        /// <summary>
        public static List<CalendarSourceAppointment> SearchCalendarAppointments(IEWSServiceClientFactory a_serviceFactory, int a_syncDays, IATLog a_log = null)
        {
            var logger = ATLogVerifier.Verify(a_log);
            // Uses the extended property set for opening entries; if it comes back null the
            // overload below logs a warning and returns null.
            var actualProperties = EWSLoaderFunctions.GetExtendedTagsForOpenEntry(logger);

            return SearchCalendarAppointments(a_serviceFactory, a_syncDays, actualProperties, logger);
        }

        /// <summary>
        /// Searches the calendar appointments in MS Exchange for the current user. 
        /// This Method coverts *Microsoft.Exchange.WebServices.Data.CalendarFolder* elements to a *CALBEREL.Atlas.UserPresence.CalendarSourceAppointment* elements array.
        /// <summary>
        public static List<CalendarSourceAppointment> DebugSearchCalendarAppointments(IEWSServiceClientFactory a_serviceFactory, int a_syncDays, IATLog a_log = null)
        {
            var logger = ATLogVerifier.Verify(a_log);

            var serviceFactory = a_serviceFactory;
            if(serviceFactory == null)
            {
                logger.WARNING("InvalidParameter: IEWSServiceClientFactory == null.");
                return null;
            }

            var actualProperties = EWSLoaderFunctions.GetExtendedTagsForOpenEntry(logger);
            if(actualProperties == null)
            {
                logger.WARNING("InvalidParameter: PropertySet == null.");
                return null;
            }

            int syncDays = a_syncDays;
            if(syncDays < 1)
                syncDays = 30;

            if(syncDays > MaxSyncDays)
                syncDays = 30;

            try
            {
                var calendarView = new EWSCalendarView(logger);
                calendarView.SetServiceClientFactory(serviceFactory);

                // Same search as SearchCalendarAppointments, but it writes the raw appointment
                // count to the console and returns an empty list rather than null when the query
                // result is null.
                return calendarView.FindCalendarAppointments(syncDays, actualProperties, (findItemsResult => 
                {
                    if(findItemsResult != null)
                    {
                        Console.WriteLine(string.Format("FindCalendar returned {0}. appointments.", findItemsResult.Count()));
                        return calendarView.ResolveSyncResult(null, findItemsResult);
                    }

                    return new List<CalendarSourceAppointment>();
                }));

            }
            catch(Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Resolves the 'FindItemsResults<T> a_syncResult' which is the result of the cal query to the MS EWS API.
        /// This Method coverts 'FindItemsResults<T> a_syncResult' elements to a *CALBEREL.Atlas.UserPresence.CalendarSourceAppointment* elements array.
        /// <summary>
        protected List<CalendarSourceAppointment> ResolveSyncResult(string a_email, FindItemsResults<Appointment> a_syncResult)
        {
            IATLog logger = Logger;

            // A null or empty query result yields null rather than an empty list, so callers must
            // treat both as no appointments.
            if(a_syncResult == null)
                return null;

            if(a_syncResult.Count() < 1)
                return null;

            try
            {
                var msAppointments      = GetAppointments(a_syncResult, logger);
                // Creates a new service client and converter here, separate from the ones used for
                // the query; either may be null if the factory fails.
                var calendarAppointments = EWSCalendarAppointmentResolver.CreateCalendarAppointments(GetServiceClient(), GetDataConverter(), msAppointments, logger);

                return calendarAppointments;
            }
            catch(Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// Converts the 'FindItemsResults<Appointment> a_microsoftAppointments' to a List<Appointment>
        ///  which are the result of the cal query to the MS EWS API.
        /// <summary>
        protected static List<Appointment> GetAppointments(FindItemsResults<Appointment> a_microsoftAppointments, IATLog a_logger = null)
        {
            var logger = ATLogVerifier.Verify(a_logger);

            try
            {
                List<Appointment> appointments = new List<Appointment>();
                // A null input yields an empty list; null is returned only when enumeration
                // throws.
                if(a_microsoftAppointments == null)
                {
                    return appointments;
                }

                foreach(Appointment item in a_microsoftAppointments)
                {
                    if(item != null)
                    {
                        appointments.Add(item);
                    }
                }

                return appointments;
            }
            catch(Exception ex)
            {
                logger.ERROR(ex);
            }
            return null;
        }

        protected IATLog Logger
        {
            get
            {
                return m_logger;
            }
        }
    }
}
