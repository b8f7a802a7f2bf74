/*
 * Turns Exchange Web Services appointments into CalendarSourceAppointment records.
 * ConvertAppointment reads the simple fields through the mapping helpers of the base class and
 * normalises start and end times through ConvertToUTC. It parses two extended string properties
 * into ATGuid values and builds the recipient list from the required and optional attendees
 * through EWSAttendeeConverter. The ConvertAppointments overloads run that single conversion over
 * a result set or an array and drop items that come back null. Errors are logged and become a null
 * return instead of being thrown, so callers must check for null.
 */
using CALBEREL.Atlas.EWS;

using CALBEREL.Atlas.Log;

using Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using System;
using System.Collections.Generic;
using System.Linq;


namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSAppointmentConverter : EWSCalendarConverterFunctions
    {
        #region Public Functions

        /// <summary>
        /// Converts a EWS appointment to a CalendarSourceAppointment.
        /// </summary>
        /// <param name="a_msAppointment">
        /// EWS appointment
        /// </param>
        /// <returns>
        /// CalendarSourceAppointment
        /// </returns>
        public static CalendarSourceAppointment ConvertAppointment(Appointment a_msAppointment, IATLog a_log = null)
        {
            // The verified logger, not a_log, is used everywhere below, including the catch block
            // and the attendee conversion.
            IATLog logger = ATLogVerifier.Verify(a_log);

            Appointment appointment = a_msAppointment;
            if (appointment == null)
                return null;

            // Any exception thrown while reading the EWS object, such as touching a property that
            // was not loaded in its property set, is caught below and logged, and the whole
            // appointment then yields null.
            try
            {
                ExtendedPropertyCollection extendedProperties = appointment.ExtendedProperties;

                bool isAllDayEvent = appointment.IsAllDayEvent;

                // Times are normalised to UTC here, so the record carries no zone id (an empty
                // TimeZoneId marks UTC times); the recurrence converters set the zone where they
                // turn a series into its local times.
                CalendarSourceAppointment a_calappointment = new CalendarSourceAppointment()
                {
                    BusyState = (int)ConvertBusyState(appointment.LegacyFreeBusyStatus),
                    Subject = appointment.Subject ?? String.Empty,
                    Location = appointment.Location ?? String.Empty,
                    EntryId = appointment.Id.GetEntryIdSafe(),
                    ResponseState = (int)ConvertResponseStatus(appointment.MyResponseType),

                    /// The last-modification time of this Appointment object
                    LastModificationTime = ParseDateTimeOffsetToDateTime(appointment.LastModifiedTime),
                    StartTime = ConvertToUTC(appointment.Start, appointment.StartTimeZone, logger),
                    EndTime = ConvertToUTC(appointment.End, appointment.EndTimeZone, logger),
        
                    Private = IsSensitivityPrivate(appointment.Sensitivity),
                    Category = ConvertCategories(appointment.Categories),
                    AllDayEvent = isAllDayEvent,
                    OrganizerName = appointment.Organizer.GetNameSafe(),
                    OrganizerEmail = appointment.Organizer.GetAddressSafe(),
                    RecurrencePattern = appointment.ConvertRecurrenceSafe(),
                    AppointmentStateFlags = appointment.AppointmentState,
                    ConferenceGuid = ConvertExtendedProperty(appointment,
                                                                       "x-c4bconferenceguid", logger),

                    ConferenceOwnerGuid = ConvertExtendedProperty(appointment,
                                                                       "x-c4bconferenceownerguid", logger),
                };
                a_calappointment.ExtensionData = null;
                string strOrganizer = a_calappointment.OrganizerEmail;
                // Required attendees become To recipients and optional ones become Cc. The
                // organizer's email is passed along so the attendee converter can flag the
                // matching entry. That converter returns null for a null attendee collection.
                List<CalendarMessageRecipient> recsRequired = EWSAttendeeConverter.Convert(appointment.RequiredAttendees, strOrganizer,
                    RecipientType.To, logger);

                a_calappointment.MessageRecipients = recsRequired.AddSafe(EWSAttendeeConverter.Convert(appointment.OptionalAttendees, strOrganizer,
                    RecipientType.Cc, logger));

                // When the mailbox owner organised the meeting, the organizer may be missing from
                // the attendee lists, so this block adds them as a recipient. It runs only if an
                // organizer address exists and a recipient list was built.
                if (a_calappointment.ResponseState == (int)eCalendarResponseState.Organized
                    && !String.IsNullOrWhiteSpace(a_calappointment.OrganizerEmail)
                    && a_calappointment.MessageRecipients != null)
                {
                    if (!a_calappointment.MessageRecipients.Any(r => String.Equals(r.EmailAddress, strOrganizer, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        // The display name falls back to the email address when OrganizerName is
                        // null. RecipientType, RecipientFlags and ResponseStatus are not set, so
                        // they keep their defaults, unlike the entries built by
                        // EWSAttendeeConverter, which set the organizer flag.
                        a_calappointment.AddMessageRecipient(new CalendarMessageRecipient()
                        {
                            DisplayName = (a_calappointment.OrganizerName ?? a_calappointment.OrganizerEmail),
                            EmailAddress = a_calappointment.OrganizerEmail,
                            SmtpAddress = a_calappointment.OrganizerEmail,
                        });
                    }
                }

                return a_calappointment;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// The FindItemsResults is enumerated directly, so only the items it already holds are
        /// converted. A null input gives an empty list, while an exception during the loop gives
        /// null.
        /// </summary>
        public static List<CalendarSourceAppointment> ConvertAppointments(FindItemsResults<Appointment> a_microsoftAppointments,
                                                                           IATLog a_logger = null)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                List<CalendarSourceAppointment> appointments = new List<CalendarSourceAppointment>();
                if (a_microsoftAppointments == null)
                    return appointments;

                foreach (Appointment ap in a_microsoftAppointments)
                {
                    // Items that fail conversion come back as null and are skipped, so the list
                    // can be shorter than the input.
                    CalendarSourceAppointment a_calappointment = EWSAppointmentConverter.ConvertAppointment(ap);
                    if (a_calappointment != null)
                        appointments.Add(a_calappointment);
                }
                return appointments;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }

        /// <summary>
        /// This is the same loop as the FindItemsResults overload but over an array. The logger
        /// comes first because a params array must be the last parameter.
        /// </summary>
        public static List<CalendarSourceAppointment> ConvertAppointments(IATLog a_logger, params Appointment[] a_microsoftAppointments)
        {
            IATLog logger = ATLogVerifier.Verify(a_logger);

            try
            {
                List<CalendarSourceAppointment> appointments = new List<CalendarSourceAppointment>();
                if (a_microsoftAppointments == null)
                    return appointments;

                foreach (Appointment ap in a_microsoftAppointments)
                {
                    CalendarSourceAppointment a_calappointment = EWSAppointmentConverter.ConvertAppointment(ap);
                    if (a_calappointment != null)
                        appointments.Add(a_calappointment);
                }
                return appointments;
            }
            catch (Exception ex)
            {
                logger.ERROR(ex);
            }

            return null;
        }


        public static List<CalendarSourceAppointment> ConvertAppointments(params Appointment[] a_microsoftAppointments)
        {
            // The cast binds this call to the (IATLog, params Appointment[]) overload with a null
            // logger, so this method does not call itself.
            return ConvertAppointments((IATLog)null, a_microsoftAppointments);
        }

        #endregion Public Functions

        #region Private Functions

        /// <summary>
        /// A missing offset yields default(DateTime), which is DateTime.MinValue. Otherwise
        /// .DateTime drops the offset and keeps the clock time with Kind Unspecified, so 10:00
        /// +02:00 becomes 10:00 rather than 08:00 UTC.
        /// </summary>
        private static DateTime ParseDateTimeOffsetToDateTime(DateTimeOffset? a_dateTimeOffset)
        {
            if (a_dateTimeOffset == null)
                return new DateTime();

            return a_dateTimeOffset.Value.DateTime;
        }

        /// <summary>
        /// The Kind of the value picks the path. Utc is returned as is and Local goes through
        /// ToUniversalTime, so tzInfo is consulted only for Unspecified values.
        /// </summary>
        protected static DateTime ConvertToUTC(DateTime a_ewsDateTime, TimeZoneInfo tzInfo
            , IATLog a_logger)
        {
            DateTime value = a_ewsDateTime;

            switch (value.Kind)
            {
                case DateTimeKind.Utc:
                    return value;
                case DateTimeKind.Local:
                    return value.ToUniversalTime();
            }

            // For a UTC zone the value is only relabelled as Utc, and the clock time is not
            // shifted.
            if (tzInfo.IsUTCSafe())
            {
                return DateTime.SpecifyKind(value, DateTimeKind.Utc);
            }

            IATLog logger = ATLogVerifier.Verify(a_logger);
            try
            {
                // ConvertTimeToUtc reads the Unspecified value as wall-clock time in tzInfo, so
                // 09:00 in a UTC+1 zone becomes 08:00 UTC.
                return TimeZoneInfo.ConvertTimeToUtc(value, tzInfo);
            }
            catch (Exception ex)
            {
                // If the conversion throws, for instance for a time that falls in a
                // daylight-saving gap, only a warning is logged and the unconverted value is
                // returned with its Unspecified kind.
                logger.WARNING(ex);
            }

            return value;
        }




        #endregion Private Functions
    }
}
