using System;

namespace UMSMAPICalWrapper
{
    /// <summary>
    /// Definition of Class CalPatternTypeSpecific
    /// </summary>
    public class CalPatternTypeSpecific
    {
        /// <summary>
        /// The same stored value is exposed as the weekday mask, the month pattern or the day of
        /// week; which reading applies depends on the series' pattern type.
        /// </summary>
        private int pattern; //there are multiple possible types
        private int occurrence;
        //1) CalRecurrenceMonthly, CalRecurrenceMonthNth
        public const int rpn1st = 1;
        public const int rpn2nd = 2;
        public const int rpn3rd = 3;
        public const int rpn4th = 4;
        public const int rpnLast = 5;
        //2) CalRecurrenceWeekly
        public const int rdfSun = 1;
        /// <summary>
        /// The weekday values are single bits, so several days combine by OR, e.g. Mon|Wed|Fri =
        /// 2+8+32 = 42.
        /// </summary>
        public const int rdfMon = 2;
        public const int rdfTue = 4;
        public const int rdfWed = 8;
        public const int rdfThu = 16;
        public const int rdfFri = 32;
        public const int rdfSat = 64;
        // types and ranges of values
        // no matter the type, only one of: CalRecurrenceDaily, CalRecurrenceWeekly, CalRecurrenceMonthly, or CalRecurrenceMonthNth

        //Constructors
        public CalPatternTypeSpecific(int nPattern)
        {
            // Occurrence stays 0 here, which matches none of the rpn values 1 to 5.
            pattern = nPattern;
            occurrence = 0;
        }

        public CalPatternTypeSpecific(int nPattern, int nN)
        {
            pattern = nPattern;
            occurrence = nN;
        }
        //Properties
        public int WeekRecurrencePattern //only with CalRecurrenceWeekly
        {
            get { return pattern; }
        }

        public int MonthRecurrencePattern //only with CalRecurrenceMonthly, CalRecurrenceMonthNth
        {
            get { return pattern; }
        }

        /// <summary>
        /// Returns the same field as WeekRecurrencePattern, so a caller must know the pattern type
        /// to tell a mask from a single day.
        /// </summary>
        public int DayOfWeek //only with CalRecurrenceMonthNth
        {
            get { return pattern; }
        }

        public int Occurrence//only with CalRecurrenceMonthNth
        {
            get { return occurrence; }
        }

        public int N//only with CalRecurrenceMonthNth, same as Occurrence
        {
            get { return occurrence; }
        }
    }//end of CalPatternTypeSpecific
}
