/*
 * Loads calendar appointments from Exchange through EWS and hands them to an output, or lists the
 * mailbox's categories, using the shared helpers in AppointmentLoaderBase. Initialize must succeed
 * first: it checks the output and builds the Exchange service provider from the user data, and
 * GetService later asks that provider for a service. LoadAppointments builds a result list for the
 * sync window, simplifies it when Convert2Simple is set, and sends it, timing the whole run. Each
 * public step catches exceptions, logs them and reports false or null instead of throwing.
 */
using CALBEREL.ClientSync.EWS;
using CALBEREL.ClientSync.EWS.ExchangeAccess;
using CALBEREL.ClientSync.EWS.Output;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.EWS.CategorySync;
using Microsoft.Exchange.WebServices.Data;
using System;
using System.Diagnostics;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.EWS;

namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    internal class AppointmentLoader : AppointmentLoaderBase
    {
        protected readonly IEWSCalendarDataOutput _output;
        protected readonly EWSCalendarUserData _calendarUserData;
        protected bool _debugMode;
        /// <summary>
        /// Stays null until Initialize succeeds, and GetService depends on it being set.
        /// </summary>
        private IEWSExchangeServiceProvider _exchangeServiceProvider;

        public AppointmentLoader(IEWSCalendarDataOutput output, EWSCalendarUserData calendarUserData, IATLog a_logger) : base(a_logger)
        {
            _output = output;
            _calendarUserData = calendarUserData;
        }

        public bool DebugMode
        {
            get { return _debugMode; }
            set { _debugMode = value; }
        }

        public string UserEmail
        {
            get
            {
                // Gives an empty string rather than null when no user data was given, so the
                // result's UserMailbox is never null.
                return _calendarUserData == null ? "" : _calendarUserData.Email;
            }
        }

        public override bool Initialize()
        {
            try
            {
                if (_output == null)
                {
                    Logger.WARNING("InvalidReference: output == null.", null, ATLogLevel.Warning);
                    return false;
                }

                // CreateServiceProvider returns null for null user data, so a loader built without
                // user data fails here and Initialize returns false.
                _exchangeServiceProvider = CreateServiceProvider(_calendarUserData);
                if (_exchangeServiceProvider == null)
                {
                    Logger.WARNING("Failed to create exchangeServiceProvider. Exiting...", null, ATLogLevel.Warning);
                    return false;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return false;
        }

        public override bool LoadAppointments(int nSyncDays)
        {
            try
            {
                // The returned service is not kept here, because CreateAppointmentsForServer
                // fetches it again. If there is no provider yet, GetService logs the exception and
                // yields null.
                GetService();

                CalendarAppointmentListData? results = null;
                // Started before the search, so the time logged in SendAppointments covers
                // loading, the optional conversion and sending.
                Stopwatch sw = Stopwatch.StartNew();
                results = CreateAppointmentsForServer(nSyncDays);
                var convertedResults = ModifyResultBeforeSendIfRequested(results);
                // A null result from CreateAppointmentsForServer reaches this call, and
                // SendAppointments then returns false without touching the output.
                return SendAppointments(_output, convertedResults, sw, Logger);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        public override bool ListCategories()
        {
            try
            {
                // Whatever GetService returns, null included, is passed straight to the category
                // listing.
                return EWSMasterCategoryListTest.ListCategories(GetService(), Logger);
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        /// <summary>
        /// If the result should be send simplified (because the receiver had a problem with complex recurrence appointment),
        /// the a simplified copy of the result is created.
        /// </summary>
        protected CalendarAppointmentListData? ModifyResultBeforeSendIfRequested(CalendarAppointmentListData? a_result)
        {
            // The flag is set through Convert2Simple on the base class; when it is false the same
            // instance is returned unchanged.
            if (_convert2Simple)
                return a_result.ConvertComplexToSimple(Logger);
            return a_result;
        }

        protected CalendarAppointmentListData? CreateAppointmentsForServer(int a_syncDays, Func<object,CalendarSourceAppointment>? fnConvertMail = null)
        {
            try
            {
                var email = UserEmail;
                // Only the start, which is the current UTC time, is used below; the search itself
                // receives the day count.
                var (startDateTime, endDateTime) = GetSyncDateTimes(a_syncDays);
                var searchStarted = startDateTime;
                var result = new CalendarAppointmentListData()
                {
                    SourceOrigin = "Outlook",
                    SyncMethod = CalendarSyncMethod.Client,
                    SyncSource = CalendarSyncSource.ExchangeEWS,
                    Version = 1,
                    SyncStartTime = searchStarted,
                    SyncDays = a_syncDays,
                    UserMailbox = email,
                    ComplexAppointments = new()
                };

                // The factory wraps the current Exchange service so the view search can query the
                // calendar for a_syncDays days; its list replaces the empty one created above.
                var appointments = EWSCalendarView.DebugSearchCalendarAppointments(new AppointmentLoaderClientFactory(Logger) { ServiceClient = GetService() }, a_syncDays, Logger);

                result.ComplexAppointments = appointments;
                return result;
            }
            catch (Exception e)
            {
                // Any failure is logged and turned into null, which LoadAppointments passes on so
                // that the send step reports false.
                Logger.WARNING(e, null, ATLogLevel.Warning);
            }
            return null;
        }

        protected IEWSExchangeServiceProvider ServiceProvider => _exchangeServiceProvider;

        protected ExchangeService? GetService()
        {
            try
            {
                // If no provider exists yet, the resulting NullReferenceException lands in the
                // catch below, so callers get null.
                return _exchangeServiceProvider.GetService();
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }
    }
}
