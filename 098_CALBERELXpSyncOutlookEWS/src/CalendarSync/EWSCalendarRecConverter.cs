/*
 * Converts one calendar source appointment into a recurrence pattern and time-zone definition. The
 * static Convert picks one of three converter types from the requested kind and delegates the
 * actual work to that converter's Convert method. Errors are logged and reported as false, not
 * thrown.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.EWS.CalendarSync;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using UMSMAPICalWrapper;

namespace CALBEREL.XpSyncOutlookEWS.CalendarSync
{
    public class EWSCalendarRecConverter
    {
        /// <summary>
        /// The constructor is protected, so the class is used only through its static Convert
        /// method.
        /// </summary>
        protected EWSCalendarRecConverter()
        {
        }

        /// <summary>
        /// Converts CalendarSourceAppointment to recurrence patterns.
        /// </summary>
        /// <param name="recConverterType"></param>
        /// <param name="calendarAppointment"></param>
        /// <returns></returns>
        public static bool Convert(EWSCalendarRecConverterType recConverterType, CalendarSourceAppointment calendarAppointment, CalAppointmentRecurrencePattern recPattern, CalTimeZoneDefinition tzDef, object additionalArg, IATLog a_logger)
        {
            // A null appointment returns false before any logger or converter is created.
            if (calendarAppointment == null)
            {
                return false;
            }

            IATLog logger = a_logger.Verify();
            {
                try
                {
                    IEWSCalendarRecConverter recConverter = null;

                    // Occurence selects the UTC converter and AllDay selects the all-day
                    // converter, which is the only one given additionalArg. Every other value,
                    // including any added to the enum later, falls to the local-time converter.
                    switch (recConverterType) 
                    {
                        case EWSCalendarRecConverterType.Occurence:
                            {
                                recConverter = new EWSCalendarRecUtcConverter(recPattern, tzDef, logger);
                            }
                            break;
                        case EWSCalendarRecConverterType.AllDay:
                            {
                                recConverter = new EWSCalendarRecAllDayConverter(recPattern, tzDef, additionalArg, logger);
                            }
                            break;
                        default:
                            {
                                recConverter = new EWSCalendarRecLocalConverter(recPattern, tzDef, logger);
                            }
                            break;
                    }

                    return recConverter.Convert(calendarAppointment);
                }
                catch (System.Exception e)
                {
                    // Exceptions from either building or running the converter are logged as
                    // warnings and turn into a false result.
                    logger.WARNING(e);
                }

                return false;
            }
        }
    }
}
