/*
 * Reads Outlook calendar appointments that fall within a window of days from now, turns each into
 * a CalendarSourceAppointment and hands the collected list to an IAppointmentDataOutput. A static
 * LoadAndSend builds an instance, and LoadAppointments opens the calendar folder with retries,
 * filters it by date and walks the matching items. Each item goes through AddAppointment, which
 * picks a typed-interop reader or a late-bound reflection reader. An optional progress form is
 * updated on its UI thread, and an optional stop callback is polled between items. The readers
 * release the COM objects they touch, including the item itself; LoadAppointments releases the
 * folder and the filtered collection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.XpSyncOutlookOM;
using CALBEREL.XpSyncOutlookOM.CalendarListing;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using ListBox = System.Windows.Forms.ListBox;
using OlResponseStatus = Microsoft.Office.Interop.Outlook.OlResponseStatus;
using Atlas = CALBEREL.Atlas;


namespace CALBEREL.XpSyncOutlookOM
{
    /// <summary>
    /// Loads and forwards appointments for one sync run; an instance holds the window length, the
    /// output sink, the optional form and stop callback, and the optional debug logger for that run
    /// only.
    /// </summary>
    internal class COutlookAppointments : OLWrapper
    {
        public const  string _ModuleName     = "COutlookAppointments";
        /// <summary>
        /// Window length in days used when a caller passes a value below 1.
        /// </summary>
        public const  int    DefaultSyncDays = 30;
        /// <summary>
        /// Property name passed to PropertyAccessor.GetProperty when a late-bound item is
        /// recurring.
        /// </summary>
        private const string EXCHANGE_WEEK_START_PROPERTY_NAME = "urn:schemas:calendar:weekstartday";

        /// <summary>
        /// Number of days after the current time that bounds both the folder filter and the
        /// per-item start check.
        /// </summary>
        protected readonly int                   m_syncDays;
        /// <summary>
        /// Receives the finished CalendarAppointmentListData through
        /// OutlookFunctions.SendAppointments.
        /// </summary>
        protected readonly IAppointmentDataOutput m_output;
        /// <summary>
        /// Progress form; null when the run has no UI, in which case InvokeSafe does nothing.
        /// </summary>
        protected          frmSync               _frmSyncRef;
        /// <summary>
        /// Optional extra logger; every write goes through CallDebugLoggerSafe, so a null value or
        /// a throwing logger never stops the sync.
        /// </summary>
        protected          IATLog                m_debugLogger;

        /// <summary>
        /// Optional callback polled once per item; a true result ends the item loop early.
        /// </summary>
        protected readonly Func<bool> _fnStopRequested;

        /// <summary>
        /// Reports false when no callback was given or when the callback throws, so a faulty
        /// callback never ends a sync.
        /// </summary>
        protected bool IsStopRequested
        {
            get
            {
                if( _fnStopRequested == null )
                    return false;
                try
                {
                    return _fnStopRequested();
                }
                catch
                {
                // ignored
                }

                return false;
            }
        }

        /// <summary>
        /// Runs the action on the form's UI thread through Control.Invoke, and only while the form
        /// is visible. Invoke blocks until the action has run, so values captured from the caller,
        /// such as the loop index, are still current. Any exception, for example from a form being
        /// closed, is logged as a warning and swallowed.
        /// </summary>
        void InvokeSafe( Action<frmSync> fnInvokeOnForm )
        {
            var sync = _frmSyncRef;
            if( sync == null ) return;
            if( fnInvokeOnForm == null ) return;
            try
            {
                if( sync.Visible )
                {
                    sync.Invoke( new MethodInvoker( () => fnInvokeOnForm( sync ) ) );
                }
            }
            catch( Exception e )
            {
                OutlookFunctions.Logger.WARNING( e );
            }
        }

        /// <summary>
        /// Writes one INFO line to the optional debug logger and swallows any exception, so
        /// diagnostics can be called freely inside the sync path.
        /// </summary>
        protected void CallDebugLoggerSafe( string msg )
        {
            try
            {
                m_debugLogger?.INFO( msg );
            }
            catch
            {
            // ignored
            }
        }

        /// <summary>
        /// Set after construction, as the second LoadAndSend overload does through an object
        /// initializer.
        /// </summary>
        public IATLog DebugLogger
        {
            get { return m_debugLogger; }
            set { m_debugLogger = value; }
        }

        /// <summary>
        /// UI entry point: sends to a new AppointmentDataSender and drives the given progress form.
        /// A day count below 1 becomes DefaultSyncDays, so 0 or -5 both give 30. Returns the result
        /// of LoadAppointments; any exception is logged and gives false.
        /// </summary>
        public static bool LoadAndSend( int nSyncDays, frmSync syncForm, Func<bool> fnStopRequested = null )
        {
            if( nSyncDays < 1 )
                nSyncDays = DefaultSyncDays;
            try
            {
                var oa = new COutlookAppointments( new AppointmentDataSender(), nSyncDays, syncForm, fnStopRequested );
                return oa.LoadAppointments();
            }
            catch( Exception e )
            {
                OutlookFunctions.Logger.WARNING( e );
            }

            return false;
        }

        /// <summary>
        /// Entry point for a caller-supplied output with no form and no stop callback. It returns
        /// false at once for a null output, and a day count below 1 becomes DefaultSyncDays. The
        /// optional debugLogger is attached before loading starts.
        /// </summary>
        public static bool LoadAndSend( IAppointmentDataOutput a_output, int nSyncDays, IATLog debugLogger = null )
        {
            if( a_output == null )
                return false;
            if( nSyncDays < 1 )
                nSyncDays = DefaultSyncDays;
            try
            {
                var appointment = new COutlookAppointments( a_output, nSyncDays, null, null )
                {
                    DebugLogger = debugLogger
                };
                return appointment.LoadAppointments();
            }
            catch( Exception e )
            {
                OutlookFunctions.Logger.WARNING( e );
            }
            return false;
        }

        /// <summary>
        /// Protected, so instances come only from LoadAndSend or derived types; the arguments are
        /// stored unchanged, since the day-count default is applied by the callers.
        /// </summary>
        protected COutlookAppointments( IAppointmentDataOutput a_output, int nSyncDays, frmSync syncForm, Func<bool> fnStopRequested )
        {
            m_output      = a_output;
            m_syncDays    = nSyncDays;
            _frmSyncRef   = syncForm;
            _fnStopRequested = fnStopRequested;
        }

        /// <summary>
        /// Runs one full sync and returns true when sending succeeded. It returns false when the
        /// calendar cannot be opened, when the filter returns nothing, when sending fails or when
        /// any step throws. The finally block releases the folder and the filtered collection on
        /// every exit path, including the early returns.
        /// </summary>
        protected bool LoadAppointments()
        {
            var     ret                = true;
            object  olCalendarFolder   = null;
            string  rstCriteria        = String.Empty;
            dynamic olAppointmentItems = null;
            try
            {
                // SyncMethod, SyncSource and Version are fixed for every list sent from this path;
                // UserMailbox is filled in once the folder is open.
                var                                  syncData       = new CalendarAppointmentListData {SourceOrigin = "Outlook", SyncMethod = CalendarSyncMethod.Client, SyncSource = CalendarSyncSource.Outlook, Version = 1};
                bool                                 isComplex      = false;
                var                                  appointments   = new List<CalendarSourceAppointment>();

                CallDebugLoggerSafe($"{DateTime.Now} OM CalendarSync. Start calendar item search for {m_syncDays} days...");

                // CreateCalendarItems retries opening the folder and yields a null folder after
                // repeated failure, which ends the run with false.
                var (calendarUser_t, mailBox) = CreateCalendarItems();
                olCalendarFolder = calendarUser_t;
                if(olCalendarFolder == null) return false;
                
                syncData.UserMailbox = mailBox;
                CallDebugLoggerSafe($"{DateTime.Now} Start OM CalendarSync for {mailBox}...");

                var syncEnd = DateTime.Now.AddDays( m_syncDays );
                // Outlook Restrict filter that keeps items ending after now and starting before
                // now plus m_syncDays. Dates and times are formatted with the current culture's
                // short patterns; for example, at 14:30 with 30 days the bounds are today's date
                // at 14:30 and the date 30 days on at 14:30.
                rstCriteria = "[End] > '" + DateTime.Now.Date.ToShortDateString() + " " + DateTime.Now.ToShortTimeString()
                              + "' AND [Start] < '" + syncEnd.Date.ToShortDateString() + " " + syncEnd.ToShortTimeString() + "'";

                // Restrict is called late-bound through reflection because the folder is held as a
                // plain object; the result is kept dynamic so Count and the indexer bind at run
                // time.
                olAppointmentItems = olCalendarFolder
                    .GetType().InvokeMember( "Restrict", BindingFlags.InvokeMethod, null, olCalendarFolder,
                                             new object[] {rstCriteria} );
                if( olAppointmentItems == null )
                {
                    CallDebugLoggerSafe($"{DateTime.Now} OM CalendarSync. No AppointmentItems for {mailBox}. Closing...");
                    return false;
                }

                // The count is read once here, so the loop bound does not change while items are
                // being read.
                int olAppointmentItemsCount = olAppointmentItems.Count;

                CallDebugLoggerSafe($"{DateTime.Now} OM CalendarSync. {olAppointmentItemsCount}. AppointmentItems found for {mailBox}...");

                // Sets up the progress bar with one step per filtered item.
                InvokeSafe( (SyncForm) =>
                {
                    if( SyncForm.Visible )
                    {
                        SyncForm.LblSync = ResX.RES_ReadOutlook;

                        SyncForm.PgbMax  = olAppointmentItems.Count;
                        SyncForm.PgbMin  = 0;
                        SyncForm.PgbStep = 1;
                    }
                } );

                Stopwatch stopWatch = Stopwatch.StartNew();
                // Outlook collections are indexed from 1, so the loop runs from 1 to Count
                // inclusive.
                for( var i = 1; i <= olAppointmentItemsCount; i++ )
                {
                    object appointmentItem = olAppointmentItems[i];
                    // A null item or a stop request ends the loop, but the appointments collected
                    // so far are still sent below.
                    if(appointmentItem == null || IsStopRequested) break;
                    
                    InvokeSafe( (SyncForm) =>
                    {
                        if( SyncForm.Visible )
                        {
                            SyncForm.PgbValue = i;
                        }
                    } );

                    //appointments
                    var (calendarSourceAppointment,isComplexAppointment) = AddAppointment( i, appointmentItem );

                    // A null result means the item was skipped or failed to read; it is neither
                    // added nor counted toward isComplex.
                    if( calendarSourceAppointment != null )
                    {
                        OutlookFunctions.Logger.INFO( $"All data for Appointment {i}: {calendarSourceAppointment}" );

                        // One typed AppointmentItem is enough to mark the whole list as complex.
                        isComplex |= isComplexAppointment;
                        appointments.Add( calendarSourceAppointment );
                    }
                }

                // The whole list goes to exactly one of the two properties: ComplexAppointments
                // when any typed item was read, otherwise Appointments.
                if(isComplex)
                    syncData.ComplexAppointments = appointments;
                else
                    syncData.Appointments = appointments;
                
                

                if( ret )
                {
                    // Taken before sending, so the log lines report how many appointments were
                    // handed over.
                    var sendAppointments =  syncData.GetCountSafe();
                    OutlookFunctions.Logger.INFO( $"About to send {sendAppointments} outlook appointments to server..." );
                    CallDebugLoggerSafe($"{DateTime.Now} About to send {sendAppointments} outlook appointments to server...");

                    // The stopwatch started before the item loop is passed along, and its elapsed
                    // time is logged afterwards, so the reported time covers reading and sending.
                    ret = OutlookFunctions.SendAppointments( m_output, syncData, stopWatch );
                    OutlookFunctions.Logger.INFO( $"Loaded and sent {sendAppointments} appointments from Outlook / Exchange in {stopWatch.ElapsedMilliseconds}ms" );
                    CallDebugLoggerSafe($"{DateTime.Now} Loaded and sent {sendAppointments} appointments from Outlook / Exchange in {stopWatch.ElapsedMilliseconds}ms");
                }
                else
                {
                    stopWatch.Stop();
                    OutlookFunctions.Logger.WARNING( $"Failed to load appointments from Outlook / Exchange after {stopWatch.ElapsedMilliseconds}ms" );
                    CallDebugLoggerSafe($"{DateTime.Now} Failed to load appointments from Outlook / Exchange after {stopWatch.ElapsedMilliseconds}ms");
                }

                // Fills the progress bar whatever index the loop stopped at.
                InvokeSafe( (SyncForm) =>
                {
                    if( SyncForm.Visible )
                    {
                        SyncForm.PgbValue = SyncForm.PgbMax;
                    }
                } );
            }
            catch( Exception e )
            {
                // Any exception, including one from a dynamic COM call, makes the run report
                // failure.
                ret = false;
                OutlookFunctions.Logger.ERROR( e );
            }
            finally
            {
                ReleaseComObjectSafe( olCalendarFolder, olAppointmentItems );
            }

            return ret;
        }

        /// <summary>
        /// Dispatches on whether the COM item can be cast to the typed interop AppointmentItem. The
        /// bool in the result is true only for the typed path, and LoadAppointments uses it to
        /// choose ComplexAppointments. Either reader releases appointmentItem before returning, so
        /// the caller must not touch the item afterwards.
        /// </summary>
        protected (CalendarSourceAppointment,bool) AddAppointment( int i, object appointmentItem )
        {
            if( appointmentItem == null ) return (null,false);
            if( appointmentItem is AppointmentItem dotNetItem )
            {
                return (AddOutlookAppointment( i, dotNetItem ),true);
            }
            return (AddAppointmentObject( i, appointmentItem ),false);
        }

        /// <summary>
        /// Late-bound reader that gets each property by name through InvokeMember or
        /// InvokePropertyGet. It returns null for an item that starts after now plus m_syncDays,
        /// and also when any read outside the ResponseStatus block throws. The finally block
        /// releases the user-property objects and the item on every path.
        /// </summary>
        protected CalendarSourceAppointment AddAppointmentObject( int i, object appointmentItem )
        {
            if( appointmentItem == null ) return null;

            object userProperties = null;
            object calbeRelConferenceGuidProp = null;
            object calbeRelConferenceOwnerGuidProp = null;
            object calbeRelOriginalEntryIdProp = null;
            
            try
            {
                // Defaults used when a value is never assigned; for example, organizerName stays
                // empty on this path.
                DateTime startUtc = DateTime.MaxValue;
                DateTime endUtc = DateTime.MaxValue;
                int responseStatus = 0;
                int busyStatus = 0;
                string category = String.Empty;
                string subject = String.Empty;
                string entryId = String.Empty;
                DateTime lastModificationTime = DateTime.MaxValue;
                bool isPrivate = false;
                int meetingStatus = 0;
                string organizerName = String.Empty;
                string location = String.Empty;
                
                CalendarSourceAppointment calendarAppointment = new CalendarSourceAppointment();
                
                Type appointmentItemType = appointmentItem.GetType();
                Type userPropertyType = null;

                responseStatus = 0;
                startUtc = Convert.ToDateTime( appointmentItemType
                    .InvokeMember( "StartUTC", BindingFlags.GetProperty, null, appointmentItem, null ) );
                endUtc = Convert.ToDateTime( appointmentItemType
                    .InvokeMember( "EndUTC", BindingFlags.GetProperty, null, appointmentItem, null ) );
                
                var maxSyncTime = DateTime.Now.AddDays( m_syncDays );
                // Items whose start lies beyond now plus m_syncDays are dropped here, before any
                // other property is read.
                if( startUtc.CompareTo( maxSyncTime ) > 0 ) return null;

                OutlookFunctions.Logger.INFO(
                    $"Reading Properties for Appointment {i}: Start: {startUtc}  End: {endUtc}" );

                
                subject = Convert.ToString( appointmentItemType.InvokeMember( "Subject", BindingFlags.GetProperty,
                                                                              null, appointmentItem, null ) );
                OutlookFunctions.Logger.INFO( $"Subject for Appointment {i}: {subject}" );

                busyStatus = Convert.ToInt32( appointmentItemType.InvokeMember( "BusyStatus", BindingFlags.GetProperty,
                                                                                null, appointmentItem, null ) );
                OutlookFunctions.Logger.INFO( $"BusyStatus for Appointment {i}: {busyStatus}" );

                category = Convert.ToString( appointmentItemType.InvokeMember( "Categories", BindingFlags.GetProperty,
                                                                               null, appointmentItem, null ) );
                OutlookFunctions.Logger.INFO( $"Categories for Appointment {i}: {category}" );

                entryId = Convert.ToString( appointmentItemType.InvokeMember( "EntryID", BindingFlags.GetProperty,
                                                                              null, appointmentItem, null ) );
                OutlookFunctions.Logger.INFO( $"EntryID for Appointment {i}: {entryId}" );
                lastModificationTime = Convert.ToDateTime( appointmentItemType.InvokeMember( "LastModificationTime", BindingFlags.GetProperty,
                                                                                             null, appointmentItem, null ) );
                OutlookFunctions.Logger.INFO( $"LastModificationTime for Appointment {i}: {lastModificationTime}" );
                
                // Sensitivity value 2 is olPrivate in the Outlook enumeration; any other value
                // counts as not private.
                isPrivate = Convert.ToString( appointmentItemType.InvokeMember( "Sensitivity", BindingFlags.GetProperty,
                                                                                null, appointmentItem, null ) ).Equals( "2" );
                OutlookFunctions.Logger.INFO( $"IsPrivate for Appointment {i}: {isPrivate}" );

                meetingStatus = Convert.ToInt32( appointmentItemType.InvokeMember( "MeetingStatus", BindingFlags.GetProperty,
                                                                                   null, appointmentItem, null ) );
                OutlookFunctions.Logger.INFO( $"MeetingStatus for Appointment {i}: {meetingStatus}" );
                
                location = Convert.ToString( appointmentItem.InvokePropertyGet( "Location" ) );
                OutlookFunctions.Logger.INFO( $"Location for Appointment {i}: {location}" );
                
                bool isRecurring = Convert.ToBoolean( appointmentItem.InvokePropertyGet( "IsRecurring" ) );
                OutlookFunctions.Logger.INFO( $"IsRecurringAppointment {i}: {isRecurring}" );

                // For a recurring item the pattern is fetched and released, and the week-start
                // property is requested inside its own try, so a failure there does not drop the
                // item.
                if(isRecurring)
                {
                    var tmpZonePattern = (object)appointmentItem.GetType()
                                                   .InvokeMember( "GetRecurrencePattern", BindingFlags.InvokeMethod, null, appointmentItem, null );
                    if( tmpZonePattern is RecurrencePattern outlookRecurrencePattern )
                    {
                        var type = outlookRecurrencePattern.RecurrenceType;
                        tmpZonePattern.ReleaseSafe();
                    }

                    var propertyAccessor = appointmentItem.InvokePropertyGet( "PropertyAccessor" );

                    try
                    {
                        var val = propertyAccessor.GetType()
                                                  .InvokeMember( "GetProperty", BindingFlags.InvokeMethod, null, propertyAccessor, new object[] {EXCHANGE_WEEK_START_PROPERTY_NAME} );
                    }
                    catch( Exception )
                    {
                    }
                }
                
                // UserProperties holds custom fields on the item; each Find looks up one field by
                // name and gives null when it is missing.
                userProperties = appointmentItemType.InvokeMember( "UserProperties", BindingFlags.GetProperty, null, appointmentItem, null );
                if( userProperties != null )
                {
                    OutlookFunctions.Logger.INFO( $"userProperties exist for Appointment {i}" );
                    userPropertyType = userProperties.GetType();
                    calbeRelConferenceGuidProp = userPropertyType.InvokeMember( "Find", BindingFlags.GetProperty,
                                                                           null,
                                                                           userProperties, new object[] {"x-c4bconferenceguid"} );
                    OutlookFunctions.Logger.INFO( $"ConferenceGuid for Appointment {i}: {calbeRelConferenceGuidProp}" );

                    calbeRelConferenceOwnerGuidProp = userPropertyType.InvokeMember( "Find", BindingFlags.GetProperty,
                                                                                null,
                                                                                userProperties,
                                                                                new object[] {"x-c4bconferenceownerguid"} );
                    OutlookFunctions.Logger.INFO( $"ConferenceOwnerGuid for Appointment {i}: {calbeRelConferenceOwnerGuidProp}" );


                    calbeRelOriginalEntryIdProp = userPropertyType.InvokeMember( "Find", BindingFlags.GetProperty, null,
                                                                            userProperties,
                                                                            new object[] {"x-c4boriginalentryid"} );
                    OutlookFunctions.Logger.INFO( $"ConferenceOriginalEntryId for Appointment {i}: {calbeRelOriginalEntryIdProp}" );
                }
                else
                {
                    OutlookFunctions.Logger.INFO( $"userProperties do not exist for Appointment {i}" );
                }

                // ResponseStatus is read in its own try, so an item whose status cannot be read is
                // still returned with status 0.
                try
                {
                    responseStatus = Convert.ToInt32( appointmentItemType.InvokeMember( "ResponseStatus",
                                                                                       BindingFlags.GetProperty,
                                                                                       null,
                                                                                       appointmentItem,
                                                                                       null ) );
                    OutlookFunctions.Logger.INFO( $"ResponseStatus for Appointment {i}: {responseStatus}" );
                }
                catch( Exception e )
                {
                    OutlookFunctions.Logger.WARNING(
                        $"{_ModuleName}.{MethodBase.GetCurrentMethod().Name} {"ResponseStatus cannot be accessed, Set Status to 0"}" );
                    OutlookFunctions.Logger.ERROR( e );
                }

              
                /*
                    Need to be set for new Appointments
                */
                var conferenceGuid = ATGuid.Empty;
                // All three custom values start empty and are overwritten only when the matching
                // user property was found.
                var conferenceOwnerGuid = ATGuid.Empty;
                string conferenceOriginalEntryId = string.Empty;
                
                // The Value of each found property is read late-bound as a string; the guid values
                // are then parsed with ATGuid.TryParse.
                if(calbeRelConferenceOwnerGuidProp != null) ATGuid.TryParse( Convert.ToString( calbeRelConferenceOwnerGuidProp.GetType().InvokeMember( "Value", BindingFlags.GetProperty, null, calbeRelConferenceOwnerGuidProp, null ) ), out conferenceOwnerGuid );
                if(calbeRelConferenceGuidProp != null) ATGuid.TryParse( Convert.ToString( calbeRelConferenceGuidProp.GetType().InvokeMember( "Value", BindingFlags.GetProperty, null, calbeRelConferenceGuidProp, null ) ), out conferenceGuid );
                if(calbeRelOriginalEntryIdProp != null) conferenceOriginalEntryId = Convert.ToString( calbeRelOriginalEntryIdProp.GetType().InvokeMember( "Value", BindingFlags.GetProperty, null, calbeRelOriginalEntryIdProp, null ) );


                calendarAppointment.BusyState              = busyStatus;
                calendarAppointment.ResponseState          = responseStatus;
                calendarAppointment.StartTime              = startUtc;
                calendarAppointment.EndTime                = endUtc;
                calendarAppointment.Category               = category;
                // MeetingStatus is copied as its raw integer into AppointmentStateFlags.
                calendarAppointment.AppointmentStateFlags  = meetingStatus;
                calendarAppointment.ConferenceGuid         = conferenceGuid;
                calendarAppointment.ConferenceOwnerGuid    = conferenceOwnerGuid;
                calendarAppointment.EntryId                = entryId;
                calendarAppointment.LastModificationTime   = lastModificationTime;
                calendarAppointment.Private                = isPrivate;
                calendarAppointment.Subject                = subject;
                // The original entry id is stored only when the property exists and is non-empty.
                // ConferenceFlags is set to 2 only when that id equals this item's own EntryID;
                // for example, stored "A1" with EntryID "A1" sets the flag, while "A1" with "B2"
                // stores the id without the flag.
                if( calbeRelOriginalEntryIdProp != null && !String.IsNullOrEmpty(conferenceOriginalEntryId))
                {
                    if(conferenceOriginalEntryId.ToString().Equals(entryId))
                    calendarAppointment.ConferenceFlags = 2;
                    calendarAppointment.ConferenceOriginalEntryId = conferenceOriginalEntryId;   
                }
                calendarAppointment.Location               = location;
                calendarAppointment.OrganizerName          = organizerName;


                OutlookFunctions.Logger.INFO( $"All data for Appointment {i}: {calendarAppointment}" );

                return calendarAppointment;
            }
            catch( Exception e )
            {
                OutlookFunctions.Logger.ERROR( $"Item({i}): {e}" );
            }
            finally
            {
                OutlookFunctions.ReleaseComObjectSafe( userProperties, calbeRelConferenceGuidProp, calbeRelConferenceOwnerGuidProp, calbeRelOriginalEntryIdProp, appointmentItem );
            }

            return null;
        }
        
        /// <summary>
        /// Typed-interop reader. It fills the same fields as AddAppointmentObject and also sets the
        /// organizer, time zone, all-day flag, recipients, recurrence pattern blob and recurrence
        /// exceptions. It returns null for items starting after the window or when a read throws,
        /// and it always releases the user-property objects and the item.
        /// </summary>
        protected CalendarSourceAppointment AddOutlookAppointment( int i, AppointmentItem appointmentItem )
        {
            if( appointmentItem == null ) return null;

            UserProperties userProperties = null;
            UserProperty calbeRelConferenceGuidProp = null;
            UserProperty calbeRelConferenceOwnerGuidProp = null;
            UserProperty calbeRelOriginalEntryIdProp = null;
            
            try
            {
                DateTime startUtc            = DateTime.MaxValue;
                DateTime endUtc              = DateTime.MaxValue;
                int responseStatus           = 0;
                int busyStatus               = 0;
                string category              = String.Empty;
                string subject               = String.Empty;
                string entryId               = String.Empty;
                DateTime lastModificationTime = DateTime.MaxValue;
                bool isPrivate               = false;
                int meetingStatus            = 0;
                string organizerName         = String.Empty;
                string location              = String.Empty;
                
                CalendarSourceAppointment calendarAppointment = new CalendarSourceAppointment();
                
                responseStatus    = 0;
                startUtc          = Convert.ToDateTime( appointmentItem.StartUTC );
                endUtc            = Convert.ToDateTime( appointmentItem.EndUTC );
                var maxSyncTime = DateTime.Now.AddDays( m_syncDays );
                // Same window check as the late-bound reader: an item starting after now plus
                // m_syncDays is skipped.
                if( startUtc.CompareTo( maxSyncTime ) > 0 ) return null;

                OutlookFunctions.Logger.INFO(
                    $"Reading Properties for Appointment {i}: Start: {startUtc}  End: {endUtc}" );

                subject = Convert.ToString( appointmentItem.Subject );

                OutlookFunctions.Logger.INFO( $"Subject for Appointment {i}: {subject}" );

                busyStatus = Convert.ToInt32( appointmentItem.BusyStatus );
                 OutlookFunctions.Logger.INFO( $"BusyStatus for Appointment {i}: {busyStatus}" );

                 category = Convert.ToString( appointmentItem.Categories );

                 OutlookFunctions.Logger.INFO( $"Categories for Appointment {i}: {category}" );

                 entryId = Convert.ToString( appointmentItem.EntryID );
                 OutlookFunctions.Logger.INFO( $"EntryID for Appointment {i}: {entryId}" );
                 lastModificationTime =
                     Convert.ToDateTime( appointmentItem.LastModificationTime );
                 OutlookFunctions.Logger.INFO(
                     $"LastModificationTime for Appointment {i}: {lastModificationTime}" );
                 // Converting the Sensitivity enum to a string gives its name rather than its
                 // number, so this compares against "2" as the late-bound reader does.
                 isPrivate = Convert.ToString( appointmentItem.Sensitivity ).Equals( "2" );
                 OutlookFunctions.Logger.INFO( $"IsPrivate for Appointment {i}: {isPrivate}" );

                 meetingStatus = Convert.ToInt32( appointmentItem.MeetingStatus );
                 OutlookFunctions.Logger.INFO( $"MeetingStatus for Appointment {i}: {meetingStatus}" );

                 organizerName = Convert.ToString( appointmentItem.Organizer );
                 location      = Convert.ToString( appointmentItem.Location );
                 OutlookFunctions.Logger.INFO( $"Location for Appointment {i}: {location}" );
                
                 // Find returns null for a field the item does not carry; the null checks below
                 // depend on that.
                 userProperties = appointmentItem.UserProperties;
                 if( userProperties != null )
                 {
                     OutlookFunctions.Logger.INFO( $"userProperties exist for Appointment {i}" );
                     calbeRelConferenceGuidProp =
                         userProperties.Find( "x-c4bconferenceguid" );
                     OutlookFunctions.Logger.INFO( $"ConferenceGuid for Appointment {i}: {calbeRelConferenceGuidProp}" );
                     calbeRelConferenceOwnerGuidProp =
                         userProperties.Find( "x-c4bconferenceownerguid" );
                     OutlookFunctions.Logger.INFO(
                         $"ConferenceOwnerGuid for Appointment {i}: {calbeRelConferenceOwnerGuidProp}" );
                     calbeRelOriginalEntryIdProp =
                         userProperties.Find( "x-c4boriginalentryid" );
                     OutlookFunctions.Logger.INFO(
                         $"ConferenceOriginalEntryId for Appointment {i}: {calbeRelOriginalEntryIdProp}" );
                 }
                 else
                 {
                     OutlookFunctions.Logger.INFO( $"userProperties do not exist for Appointment {i}" );
                 }

                 // Kept in a separate try so an unreadable ResponseStatus leaves 0 and does not
                 // drop the appointment.
                 try
                 {
                     responseStatus = Convert.ToInt32( appointmentItem.ResponseStatus );
                     OutlookFunctions.Logger.INFO( $"ResponseStatus for Appointment {i}: {responseStatus}" );
                 }
                 catch( Exception e )
                 {
                     OutlookFunctions.Logger.WARNING(
                         $"ResponseStatus cannot be accessed, Set Status to 0"
                     );
                     OutlookFunctions.Logger.ERROR( e );
                 }
                

                 /*
                     Need to be set for new Appointments
                 */
                var conferenceGuid = ATGuid.Empty;
                var conferenceOwnerGuid = ATGuid.Empty;
                string conferenceOriginalEntryId = string.Empty;
                
                // The typed UserProperty objects are still read through reflection on Value, the
                // same way as the late-bound reader.
                if(calbeRelConferenceOwnerGuidProp != null) ATGuid.TryParse( Convert.ToString( calbeRelConferenceOwnerGuidProp.GetType().InvokeMember( "Value", BindingFlags.GetProperty, null, calbeRelConferenceOwnerGuidProp, null ) ), out conferenceOwnerGuid );
                if(calbeRelConferenceGuidProp != null) ATGuid.TryParse( Convert.ToString( calbeRelConferenceGuidProp.GetType().InvokeMember( "Value", BindingFlags.GetProperty, null, calbeRelConferenceGuidProp, null ) ), out conferenceGuid );
                if(calbeRelOriginalEntryIdProp != null) conferenceOriginalEntryId = Convert.ToString( calbeRelOriginalEntryIdProp.GetType().InvokeMember( "Value", BindingFlags.GetProperty, null, calbeRelOriginalEntryIdProp, null ) );


                calendarAppointment.BusyState              = busyStatus;
                calendarAppointment.ResponseState          = responseStatus;
                calendarAppointment.StartTime              = startUtc;
                calendarAppointment.EndTime                = endUtc;
                calendarAppointment.Category               = category;
                calendarAppointment.AppointmentStateFlags  = meetingStatus;
                calendarAppointment.ConferenceGuid         = conferenceGuid;
                calendarAppointment.ConferenceOwnerGuid    = conferenceOwnerGuid;
                calendarAppointment.EntryId                = entryId;
                calendarAppointment.LastModificationTime   = lastModificationTime;
                calendarAppointment.Private                = isPrivate;
                calendarAppointment.Subject                = subject;
                // Same rule as the late-bound reader: flag 2 only when the stored original entry
                // id equals this item's EntryID.
                if( calbeRelOriginalEntryIdProp != null && !String.IsNullOrEmpty(conferenceOriginalEntryId))
                {
                    if(conferenceOriginalEntryId.ToString().Equals(entryId))
                    calendarAppointment.ConferenceFlags = 2;
                    calendarAppointment.ConferenceOriginalEntryId = conferenceOriginalEntryId;   
                }
                calendarAppointment.Location               = location;
                calendarAppointment.OrganizerName          = organizerName;
                // Time zone, all-day flag and recipients are set only on this typed path; the two
                // helper calls read them from the interop item.
                calendarAppointment.TimeZoneId = OMAppointmentLoaderExtensions.GetStartTimeZoneId(appointmentItem);
                calendarAppointment.AllDayEvent = appointmentItem.AllDayEvent;
                calendarAppointment.MessageRecipients =  OMAppointmentLoaderExtensions.GetMemberListSafe(appointmentItem);
                bool isRecurring = Convert.ToBoolean( appointmentItem.IsRecurring );
                OutlookFunctions.Logger.INFO(
                    $"IsRecurringAppointment {i}: {isRecurring}" );

                // The end time zone id is passed when the pattern is turned into a blob.
                // Exceptions are computed only when a blob was produced, because the converter
                // receives the appointment that already carries the pattern.
                if(isRecurring)
                {
                    var outlookRecurrencePattern = appointmentItem.GetRecurrencePattern() ;
                    if( outlookRecurrencePattern != null )
                    {
                        string endTimeZoneId = OMAppointmentLoaderExtensions.GetEndTimeZoneId(appointmentItem);
                        var type = outlookRecurrencePattern.RecurrenceType;

                        var recurrencePatternBlob = outlookRecurrencePattern.GetRecurrencePatternBlobSafe( endTimeZoneId );
                        if( recurrencePatternBlob.HasValue )
                        {
                            calendarAppointment.RecurrencePattern = recurrencePatternBlob;
                            var exceptions = OMRecurrencePatternConverter.GetRecurrenceExceptions( outlookRecurrencePattern, calendarAppointment );
                            calendarAppointment.RecurrenceExceptions = exceptions;
                        }
                        
                        // The pattern is released after the blob and exceptions have been built
                        // from it, since both reads need it alive.
                        outlookRecurrencePattern.ReleaseSafe();
                    }
                }
                

                OutlookFunctions.Logger.INFO( $"All data for Appointment {i}: {calendarAppointment}" );
                // The debug line carries the recurrence flag and, when there are any, the
                // exception count from GetExceptionsDebugString.
                CallDebugLoggerSafe($"{DateTime.Now} OM CalendarSync. Adding appointment {i}. {subject}  Recurring({isRecurring}) {GetExceptionsDebugString(calendarAppointment)}...");

                return calendarAppointment;
            }
            catch( Exception e )
            {
                OutlookFunctions.Logger.ERROR( $"Item({i}): {e}" );
            }
            finally
            {
                OutlookFunctions.ReleaseComObjectSafe( userProperties, calbeRelConferenceGuidProp, calbeRelConferenceOwnerGuidProp, calbeRelOriginalEntryIdProp, appointmentItem );
            }

            return null;
        }

        /// <summary>
        /// Returns an empty string for a null appointment or when fewer than one exception is
        /// counted; otherwise it gives a label such as "Exceptions(3)".
        /// </summary>
        private static string GetExceptionsDebugString( CalendarSourceAppointment appointment )
        {
            if( appointment == null ) return "";
            int exceptionCount = OutlookFunctionExtensions.GetExceptionCountSafe( appointment );
            if( exceptionCount < 1 ) return "";
            return $"Exceptions({exceptionCount})";
        }

        /// <summary>
        /// Calls OpenCalendarItems up to 3 times and sleeps 3 seconds after each attempt that gives
        /// no folder, including the last, so a full failure waits about 9 seconds before returning
        /// (null, null). An exception ends the retries at once and is logged; the result is then
        /// also (null, null).
        /// </summary>
        private (object, string) CreateCalendarItems()
        {
            var delay = TimeSpan.FromSeconds( 3 );
            try
            {
                for( int x = 0; x < 3; x++)
                {
                    var (olCalendarFolder, mailBox) = OpenCalendarItems();
                    if(olCalendarFolder != null) return (olCalendarFolder,mailBox);
                    System.Threading.Thread.Sleep( delay );
                }
            }
            catch( Exception e )
            {
                OutlookFunctions.Logger.ERROR( $"{_ModuleName}.{MethodBase.GetCurrentMethod().Name} {e}" );
            }

            return (null,null);
        }


        protected static void Test()
        {
             var s1 = CultureInfo.CurrentUICulture;
             var s2 = System.Threading.Thread.CurrentThread.CurrentUICulture;
             var s3 = System.Threading.Thread.CurrentThread.CurrentCulture;
             CultureInfo info = CultureInfo.GetCultureInfo( "it-IT" );
             var xx = info.Calendar;
             var x1 = info.DateTimeFormat.FirstDayOfWeek;
        }
    }
}
