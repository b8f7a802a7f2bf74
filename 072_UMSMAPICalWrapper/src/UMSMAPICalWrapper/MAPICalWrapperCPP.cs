using System;
using System.Collections.Generic;

namespace UMSMAPICalWrapper
{ 
    public class AroOverrideFlags
    {
        /// <summary>
        /// Each flag is a distinct bit, so OverrideFlags can hold several at once, e.g.
        /// Subject|Location = 0x11; test a flag with (flags &amp; Subject) != 0.
        /// </summary>
        public const int Subject = 0x00000001;	/* Subject is in the exception */
        public const int MeetingType = 0x00000002;	/* Meeting type is in the exception */
        public const int ReminderDelta = 0x00000004;	/* Minutes before is in the exception */
        public const int Reminder = 0x00000008;	/* Reminder flag is in the exception */
        public const int Location = 0x00000010;	/* Location in the exception */
        public const int BusyStatus = 0x00000020;	/* BusyStatus is in the exception */
        public const int Attachment = 0x00000040;	/* Attachment is in the exception */
        public const int SubType = 0x00000080;	/* SubType is in the exception */
        public const int ApptColor = 0x00000100;	/* Color is in the exception */
        public const int ExceptionalBody = 0x00000200;	/* entire body is in the exception */

        /// <summary>
        /// The private constructor keeps this a holder of constants with no instances.
        /// </summary>
        private AroOverrideFlags()
        {
        }
    }

    public class CalExceptionInfo
        {
            public DateTime StartDateTime;
            public DateTime EndDateTime;
            public DateTime OriginalStartDate;
            public string Subject;
            public string Location;
            /// <summary>
            /// Bits from AroOverrideFlags tell which of the fields below differ from the series; an
            /// unset bit means the series value applies.
            /// </summary>
            public int OverrideFlags;
            public int BusyStatus;
        }//end of class CalExceptionInfo

        /// <summary>
        /// Plain field holder: every member starts at its default, so both instance lists are null
        /// until a caller assigns them.
        /// </summary>
        public class CalRecurrencePattern
        {
            public CalRecurFrequency RecurFrequency;//Frequency
            public CalPatternType PatternType;//wrappers of MAPI's PatternType
            public CalPatternTypeSpecific PatternTypeSpecific;//wrappers of MAPI's PatternTypeSpecific
            public CalFirstDOW FirstDOW;//wrappers of MAPI's FirstDOW
            public DateTime FirstDateTime;//wrappers of MAPI's ApptStartWhole
            /// <summary>
            /// StartDate and EndDate carry only the date part; the time of day comes from the
            /// appointment's offsets.
            /// </summary>
            public DateTime StartDate;//start date of the recurring pattern; no time
            public DateTime EndDate;//end date; no time
            public List<CalInstanceDate> DeletedInstanceDates;
            public List<CalInstanceDate> ModifiedInstanceDates;

            public int Period; // "one year" or "every 3 months", or " every 5th week");
            public int OccurrenceCount; //How many such recurring appointments
            public int EndType;
            public int CalendarType;
        }//end of class CalRecurrencePattern

        public class CalAppointmentRecurrencePattern
        {
            public CalRecurrencePattern RecurrencePattern;
            /// <summary>
            /// Only the time part is meaningful; combine it with an instance date to get the actual
            /// start.
            /// </summary>
            public DateTime StartTimeOffset; //Start time of appointment, no date
            public DateTime EndTimeOffset; //End time of appointment, no date
            /// <summary>
            /// May be null or empty when no instance differs from the series.
            /// </summary>
            public List<CalExceptionInfo> ExceptionInfoList;//Optional extra info if an apppointment is diff
    }//end of class CalAppointmentRecurrencePattern

        /// <summary>
        /// Fields are plain stored values with no checks; nothing here converts the biases or
        /// dates.
        /// </summary>
        public class CalTZRule // 68 bytes for native MAPI_TIMEZONE_RULE struct
        {
            private int majorVersion;
            private int minorVersion;
            private int tzRuleFlags;
            private int wYear;
            private int bias;
            private int standardBias;
            private int daylightBias;
            private DateTime standardDate; //SYSTEMTIME	stdDate;
            private DateTime daylightDate; //SYSTEMTIME dayDate;
        
            public CalTZRule()
            {

            }
        
            public int MajorVersion
            {
                get { return majorVersion; }
                set { majorVersion= value; }
            }

            public int MinorVersion
            {
                get { return minorVersion; }
                set { minorVersion= value; }
            }

            public int TZRuleFlags
            {
                get { return tzRuleFlags; }
                set { tzRuleFlags = value; }
            }

            public int WYear
            {
                get { return wYear; }
                set { wYear= value; }
            }

            public int Bias
            {
                get { return bias; }
                set { bias = value; }
            }

            public int StandardBias
            {
                get { return standardBias; }
                set { standardBias= value; }
            }

            public int DaylightBias
            {
                get { return daylightBias; }
                set { daylightBias = value; }
            }

            public DateTime StandardDate
            {
                get { return standardDate; }
                set { standardDate = value; }
            }

            public DateTime DaylightDate
            {
                get { return daylightDate; }
                set { daylightDate = value; }
            }
        }//end of class CalTZRule

        public class CalTimeZoneDefinition //32 bytes for for native TimezoneDefinition struct
        {
            private int majorVersion; //To keep track of changes to the time zone definition strucure
            private int minorVersion; //To keep track of changes to the time zone definition strucure for a given major version
            private string keyName;
            /// <summary>
            /// Stays null until assigned; a caller must check it before enumerating the rules.
            /// </summary>
            private List<CalTZRule> tzRules;

            public CalTimeZoneDefinition()
            {

            }

            public int MajorVersion
            {
                get { return majorVersion; }
                set { majorVersion = value; }
            }

            public int MinorVersion
            {
                get { return minorVersion; }
                set { minorVersion = value; }
            }

            public String KeyName
            {
                get { return keyName; }
                set { keyName = value; }
            }

            public List<CalTZRule> TZRules
            {
                get { return tzRules; }
                set { tzRules = value; }
            }
        }//end of class CalTimeZoneDefinition

        public class CalInstanceDate
        {
            public DateTime Value;
        }

    }//end of namespace UMSMAPICalWrapper
