/*
 * Holds integer identifiers for extended calendar and message properties as public constants. The
 * class adds no members of its own beyond these constants and derives from EWSConverterFunctions,
 * so code that uses it also gets those converter helpers.
 */
using System;
using EWSMicrosoft = Microsoft.Exchange.WebServices.Data;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;

namespace CALBEREL.Atlas.EWS.CalendarSync
{
    public class EWSCalendarDefines : EWSConverterFunctions
    {
        public const Int32 PidLidAppointmentRecur = 0x8216;
        public const Int32 PidLidAppointmentTimeZoneRecur = 0x8260;
        public const Int32 PidLidAppointmentTimeZoneDefinitionStartDisplay = 0x825E;
        public const Int32 PidLidAppointmentTimeZoneDefinitionEndDisplay = 0x825F;
        public const Int32 PidLidAppointmentStartWhole = 0x820D;
        public const Int32 PidLidAppointmentEndWhole = 0x820E;
        public const Int32 PropertyRecipientFlags = 0x5ffd;
        public const Int32 PropertyMessageFlags = 0x0e07;
    }
}
