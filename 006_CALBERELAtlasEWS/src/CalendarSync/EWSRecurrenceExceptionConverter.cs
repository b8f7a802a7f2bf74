/*
 * Turns Exchange recurring-series exceptions into RecurrenceException records. For full
 * Appointment exceptions, ConvertException checks for a RecurringMaster and an Exception
 * appointment, seeds the record from the master with LoadMasterData and fills it from the
 * exception with LoadExceptionData. It then overwrites the fields in which the exception differs
 * from the master. ConvertExceptions and ConvertExceptionsEx run this for each item and drop
 * failures; the Ex variant splits the results into cancelled and modified lists. The
 * OccurrenceInfo and DeletedOccurrenceInfo overloads build lighter records without a master, and
 * invalid or empty input gives null instead of throwing.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using EWSMicrosoft = Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSRecurrenceExceptionConverter
    {
        /// <summary>
        ///     Convert a single EWS calendar entry "AppointmentException" to our internal data format
        /// </summary>
        public static RecurrenceException ConvertException(EWSMicrosoft.Appointment appException, EWSMicrosoft.Appointment appMaster, IATLog a_log = null)
        {
            // A missing master returns null here without logging, because the organizer address
            // cannot be read without it.
            if (appMaster == null)
            {
                return null;
            }

            // The organizer address is resolved once here and passed on, so the core overload does
            // not read it from the master itself.
            var organizerEmail = appMaster.Organizer.GetAddressSafe();

            return ConvertException(appException, appMaster, organizerEmail, a_log);
        }

        /// <summary>
        ///     Convert a single EWS calendar entry "AppointmentException" to our internal data format
        /// </summary>
        public static RecurrenceException ConvertException(EWSMicrosoft.Appointment appException, EWSMicrosoft.Appointment appMaster, String organizerEmail, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            if (appException == null)
            {
                V_log.WARNING("InvalidParameter: AppointmentException == null.");
                return null;
            }

            if (appMaster == null)
            {
                V_log.WARNING("InvalidParameter: AppointmentMaster == null.");
                return null;
            }

            // Only appointments typed as Exception are converted; a single occurrence or a plain
            // appointment is rejected with a warning.
            if (appException.AppointmentType != EWSMicrosoft.AppointmentType.Exception)
            {
                V_log.WARNING("InvalidParameter: Exception appointment not of AppoinmentType.Exception.");
                return null;
            }

            if (appMaster.AppointmentType != EWSMicrosoft.AppointmentType.RecurringMaster)
            {
                V_log.WARNING("InvalidParameter: Master appointment not of AppoinmentType.RecurringMaster.");
                return null;
            }

            try
            {
                RecurrenceException exception = new RecurrenceException();

                // The master is loaded first and sets OriginalDate, which is then replaced by this
                // instance's original start. LoadExceptionData sets ChangedSubject and ChangedDate,
                // which the comparisons below may overwrite.
                LoadMasterData(exception, appMaster, V_log);
                // The bool results of both loaders are not checked. A loader that fails logs its
                // error and leaves its fields at their defaults, and conversion carries on with
                // that partial record.
                LoadExceptionData(exception, appException, V_log);
                exception.OriginalDate = appException.OriginalStart;

                // A cancelled instance returns early with only the fields set by the loaders and
                // OriginalDate. No location, time zone, subject or attendee comparison is done,
                // and ChangedMembers is left unset.
                if (appException.IsCancelled)
                {
                    exception.Cancelled = true;
                    return exception;
                }

                exception.Cancelled = false;

                // Full start values are compared, date and time. When they are equal, ChangedDate
                // keeps the date-only UTC value from LoadExceptionData. When they differ, it is
                // replaced by the converted start with its time of day. For example, a master at
                // 09:00 and an exception moved to 10:00 give a ChangedDate that carries the 10:00
                // time.
                if (appMaster.Start != appException.Start)
                {
                    exception.ChangedDate = appException.Start.ConvertUTCSafe(appException.TimeZone, V_log);
                }

                // ChangedLocation is written only on a difference; otherwise it keeps the
                // RecurrenceException default.
                if (appMaster.Location != appException.Location)
                {
                    exception.ChangedLocation = appException.Location;
                }

                // Time zone values are compared as they stand, and the name is recorded only when
                // the exception's differs from the master's.
                if (appMaster.TimeZone != appException.TimeZone)
                {
                    exception.ChangedTimezoneName = appException.TimeZone;
                }

                // This overwrites the empty-string value set by LoadExceptionData. If the
                // exception subject is null while the master's is not, ChangedSubject becomes null
                // here. If the subjects match, the normalised value from LoadExceptionData stays.
                if (appMaster.Subject != appException.Subject)
                {
                    exception.ChangedSubject = appException.Subject;
                }

                if (appMaster.OriginalStart != appException.OriginalStart)
                {
                }

                // Attendees are converted for every non-cancelled exception, whether or not they
                // differ from the master, and the organizer address resolved by the caller is
                // passed along.
                exception.ChangedMembers = appException.ConvertAttendeesSafe(organizerEmail, V_log);

                return exception;
            }
            catch (Exception E_Exception)
            {
                // Any exception thrown during conversion is logged as a warning and turned into a
                // null result. Batch callers treat that null as a skipped item.
                V_log.WARNING(E_Exception);
            }

            return null;
        }

        /// <summary>
        ///     Convert all EWS calendar entries "AppointmentException" to our internal data format
        /// </summary>
        public static List<RecurrenceException> ConvertExceptions(List<EWSMicrosoft.Appointment> appExeptions, EWSMicrosoft.Appointment appMaster, IATLog a_log = null)
        {
            // As in the single-item wrapper, a null master returns null silently before the
            // organizer is read.
            if (appMaster == null)
            {
                return null;
            }

            var organizerEmail = appMaster.Organizer.GetAddressSafe();

            return ConvertExceptions(appExeptions, appMaster, organizerEmail, a_log);
        }

        /// <summary>
        ///     Convert all EWS calendar entries "AppointmentException" to our internal data format
        /// </summary>
        public static List<RecurrenceException> ConvertExceptions(List<EWSMicrosoft.Appointment> appExeptions, EWSMicrosoft.Appointment appMaster, String organizerEmail, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            // Null and empty input both return null rather than an empty list, and neither is
            // logged.
            if (appExeptions == null)
            {
                return null;
            }

            if (appExeptions.Count < 1)
            {
                return null;
            }

            // In this overload the master is checked after the list, so a null master combined
            // with an empty list returns null without a warning.
            if (appMaster == null)
            {
                V_log.WARNING("InvalidParameter: Master appointment == null.");
                return null;
            }         

            try
            {
                List<RecurrenceException> exceptions = new List<RecurrenceException>();

                // Items that fail validation or conversion come back as null and are left out, so
                // the result can be shorter than the input. For example, three inputs with one of
                // them not typed as Exception give a list of two. If every item fails, the result
                // is an empty list, not null.
                foreach (EWSMicrosoft.Appointment appEx in appExeptions)
                {
                    RecurrenceException exception = ConvertException(appEx, appMaster, organizerEmail, V_log);
                    if (exception != null)
                    {
                        exceptions.Add(exception);
                    }
                }

                return exceptions;
            }
            catch (Exception E_Exception)
            {
                // Failures of the whole loop are logged at error level, while single-item failures
                // inside ConvertException are logged as warnings.
                V_log.ERROR(E_Exception);
            }

            return null;
        }

        /// <summary>
        /// Returns the two lists as a named tuple. Both are null on invalid input or on an error;
        /// otherwise both are non-null, and either can be empty.
        /// </summary>
        public static (List<RecurrenceException> CancelledReccurences, List<RecurrenceException> ModifiedReccurences) ConvertExceptionsEx(List<EWSMicrosoft.Appointment> appExeptions, EWSMicrosoft.Appointment appMaster, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            if (appExeptions == null)
            {
                return (null, null);
            }
            
            if (appExeptions.Count < 1)
            {
                return (null, null);
            }
            
            if (appMaster == null)
            {
                V_log.WARNING("InvalidParameter: Master appointment == null.");
                return (null, null);
            }

            try
            {
                // Unlike the other wrappers, the organizer address is read inside the try block,
                // so a failure there is logged and yields (null, null).
                var organizerEmail = appMaster.Organizer.GetAddressSafe();

                List<RecurrenceException> cancelledReccurences = new List<RecurrenceException>();
                List<RecurrenceException> modifiedReccurences = new List<RecurrenceException>();

                foreach (EWSMicrosoft.Appointment appEx in appExeptions)
                {
                    RecurrenceException exception = ConvertException(appEx, appMaster, organizerEmail, V_log);
                    if (exception != null)
                    {
                        // The split follows the Cancelled flag set by ConvertException, which is
                        // true only when the exception appointment is cancelled.
                        if (exception.Cancelled)
                        {
                            cancelledReccurences.Add(exception);
                        }
                        else
                        {
                            modifiedReccurences.Add(exception);
                        }
                        
                    }
                }

                return (cancelledReccurences, modifiedReccurences);
            }
            catch (Exception E_Exception)
            {
                V_log.ERROR(E_Exception);
            }

            return (null, null);
        }

        /// <summary>
        ///     Convert all calendar entries in EWS "OcurrenceInfo" format to our internal format
        /// </summary>
        public static List<RecurrenceException> ConvertOcurrences(EWSMicrosoft.OccurrenceInfoCollection occurrenceInfos, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            try
            {
                // The null and empty checks sit inside the try block but return before any work,
                // so they produce null without logging.
                if (occurrenceInfos == null)
                {
                    return null;
                }

                if (occurrenceInfos.Count < 1)
                {
                    return null;
                }

                List<RecurrenceException> exceptions = new List<RecurrenceException>();

                // Null results from ConvertOcurrence are skipped, so the list holds only the
                // records that were built.
                foreach (EWSMicrosoft.OccurrenceInfo occurrenceInfo in occurrenceInfos)
                {
                    RecurrenceException exception = ConvertOcurrence(occurrenceInfo, V_log);
                    if (exception != null)
                    {
                        exceptions.Add(exception);
                    }
                }

                return exceptions;
            }
            catch (Exception E_Exception)
            {
                V_log.WARNING(E_Exception);
            }

            return null;
        }

        /// <summary>
        ///     Convert all calender entries in EWS "DeletedOcurrenceInfo" format to our internal format
        /// </summary>
        public static List<RecurrenceException> ConvertOcurrences(EWSMicrosoft.DeletedOccurrenceInfoCollection deletedOccurrences, IATLog a_log = null)
        {
            // Mirrors the OccurrenceInfo overload: null or empty input gives null, and each
            // deleted entry becomes a cancelled record.
            IATLog V_log = a_log.Verify();

            try
            {
                if (deletedOccurrences == null)
                {
                    return null;
                }

                if (deletedOccurrences.Count < 1)
                {
                    return null;
                }

                List<RecurrenceException> exceptions = new List<RecurrenceException>();

                foreach (EWSMicrosoft.DeletedOccurrenceInfo deletedOccurrence in deletedOccurrences)
                {
                    RecurrenceException exception = ConvertOcurrence(deletedOccurrence, V_log);
                    if (exception != null)
                    {
                        exceptions.Add(exception);
                    }
                }

                return exceptions;
            }
            catch (Exception E_Exception)
            {
                V_log.WARNING(E_Exception);
            }

            return null;
        }

        /// <summary>
        ///     Convert a single "DeletedOcurrenceInfo" calendar entry to our internal format
        /// </summary>
        public static RecurrenceException ConvertOcurrence(EWSMicrosoft.DeletedOccurrenceInfo deletedOccurrenceInfo, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            try
            {
                if (deletedOccurrenceInfo == null)
                {
                    return null;
                }

                // A deleted occurrence carries only its original start, so the record has no
                // changed fields and needs no master appointment.
                RecurrenceException exception = new RecurrenceException()
                {
                    OriginalDate = deletedOccurrenceInfo.OriginalStart,
                    Cancelled = true
                };

                return exception;
            }
            catch (Exception E_Exception)
            {
                V_log.WARNING(E_Exception);
            }

            return null;
        }

        /// <summary>
        ///     Convert a single "OccurenceInfo" calendar entry to our internal format
        /// </summary>
        public static RecurrenceException ConvertOcurrence(EWSMicrosoft.OccurrenceInfo occurrenceInfo, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            try
            {
                if (occurrenceInfo == null)
                {
                    return null;
                }

                // ChangedDate takes the occurrence start as given, with no time zone conversion.
                // This differs from ConvertException, which converts the start.
                RecurrenceException exception = new RecurrenceException()
                {
                    OriginalDate = occurrenceInfo.OriginalStart,
                    Cancelled = false,
                    ChangedDate = occurrenceInfo.Start
                };

                return exception;
            }
            catch (Exception E_Exception)
            {
                V_log.WARNING(E_Exception);
            }

            return null;
        }

        /// <summary>
        ///     Loads data from an EWS calendar entry into our RecurrenceException structure
        /// </summary>
        /// <param name="recEx">a RecurrenceException that will be modified</param>
        /// <param name="appMaster">the EWS calendar entry containing the recurring master data</param>
        /// <param name="a_log">an ATLog that receives information about the operation</param>
        /// <returns>true on success, else false</returns>
        public static bool LoadMasterData(RecurrenceException recEx, EWSMicrosoft.Appointment appMaster, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            // Null arguments return false without logging; the caller in this class does not check
            // the result.
            if (recEx == null)
            {
                return false;
            }

            if (appMaster == null)
            {
                return false;
            }

            try
            {
                // Seeds OriginalDate with the series start; ConvertException later replaces it
                // with the instance's original start.
                recEx.OriginalDate = appMaster.Start;
                return true;
            }
            catch (Exception E_Exception)
            {
                V_log.WARNING(E_Exception);
            }

            return false;
        }

        /// <summary>
        ///     Loads data from an EWS calendar entry into our RecurennceException structure
        /// </summary>
        /// <param name="recEx">a RecurrenceException that will be modified</param>
        /// <param name="appEx">the EWS calendar entry containing the recurring exception data</param>
        /// <param name="a_log">an ATLog that receives information about the operation</param>
        /// <returns>true on success, else false</returns>
        public static bool LoadExceptionData(RecurrenceException recEx, EWSMicrosoft.Appointment appEx, IATLog a_log = null)
        {
            IATLog V_log = a_log.Verify();

            if (recEx == null)
            {
                return false;
            }

            if (appEx == null)
            {
                return false;
            }

            try
            {
                // A null subject is stored as an empty string, so ChangedSubject is never null
                // after this method succeeds.
                recEx.ChangedSubject = appEx.Subject ?? string.Empty;
                // The start is converted with the exception's start time zone; null is passed for
                // the third argument.
                DateTime startUtc = EWSConverterFunctions.ConvertToDateTimeUTC(appEx.Start, appEx.StartTimeZone, null);
                // Only the date of the UTC value is kept, so the calendar day can differ from the
                // local one. For example, a local start at 00:30 in a zone two hours ahead of UTC
                // becomes 22:30 UTC on the previous day. ChangedDate is then midnight of that
                // previous day.
                recEx.ChangedDate = startUtc.Date;
                recEx.LastModificationTime = appEx.LastModifiedTime;
                recEx.ChangedAllDayEvent = appEx.IsAllDayEvent;
                // The flags value is derived from the cancelled state by the shared converter
                // helper.
                recEx.AppointmentFlags = EWSConverterFunctions.GetIsCancelled(appEx.IsCancelled);
                return true;
            }
            catch (Exception E_Exception)
            {
                // A failure partway through leaves the fields set before it in place, and the
                // method returns false.
                V_log.WARNING(E_Exception);
            }

            return false;
        }
    }
}
