using System;

namespace CALBEREL.Atlas.UserPresence.CalendarSync
{
	/// <summary>
	/// Represents the recurrence patterns of calendar entries
	/// </summary>
	public class CalendarRecurrencePattern
	{
		/// <summary>
		/// Gets or sets the the recurrence frequency.
		/// </summary>
		/// <remarks>
		/// Possible values are: Minute, Hour, Day, Week, Month, and Year.
		///
		///	Corresponds to PT_LONG variable RECURRENCE_FREQUENCY in Recurrence Table(distribution list).
		///	Stored in aFreq in aRecurrencePattern table.
		/// </remarks>
		public CalendarRecurrenceFrequency RecurrenceFrequency { get; set; }

		/// <summary>
		/// Gets or sets the the recurrence type of recurrence.
		/// </summary>
		/// <remarks>
		///	For values, see class CalendarRecurrenceHelper.CalendarRecurrencePatternType.
		///
		///	Corresponds to PT_LONG variable RECURRENCE_PATTERN_TYPECODE in Recurrence Table (distribution list).
		///	Stored in aPatternType in aRecurrencePattern table.
		/// </remarks>
		public CalendarRecurrencePatternType RecurrencePatternType { get; set; }

		/// <summary>
		/// Gets or sets the flags that define the type of pattern of recurrence. 
		/// </summary>
		/// <remarks>
		///
		///	Corresponds to PT_LONG variable PATTERNTYPE_SPECIFIC in Recurrence Table.
		///	Stored in ulActionFlags in aModifiedProperty table.
		/// Number of constants:
		/// - For Day frequency 1
		/// - For Week frequency 128 (Sunday: 1, Monday 2, Tuesday 4, etc. 3 0 for double-digit numbers)
		/// - For Month frequency 1
		/// - For Year frequency 2
		///	</remarks>
		public int PatternSpecificPattern { get; set;}

		/// <summary>
		/// Gets or sets a value indicating the Nth pattern of recurrence.
		/// </summary>
		///	<remarks>
		///	Corresponds to PT_LONG variable PATTERNTYPE_SPECIFIC_NTH in Recurrence Table.
		///	Stored in  aFreq in aRecurrencePattern table.
		///	</remarks>
		public int PatternSpecificNth { get; set;}


		/// <summary>
		/// Gets or sets a value indicating the recurrence calendar type.
		/// </summary>
		///	<remarks>
		///	For values, see class CalendarRecurrenceHelper.CalendarType.
		///	Calendar types: default, Gregorian, GregorianUs, GregorianMeFrench,
		///	GregorianArabic, GregorianXlitEnglish, GregorianXlitFrench, Hebrew,
		///	Hijri, Japan, Korea, Taiwan, ThaiBuddhist
		///	
		///	Corresponds to PT_LONG variable RECURRENCE_CALTYPE in Recurrence Table.
		///	Stored in  aCalType in aRecurrencePattern table.
		///	</remarks>
		public CalendarType RecurrenceCalendarType { get; set; }

		/// <summary>
		/// Gets or sets a RecurrenceEndType. 
		/// </summary>
		///	<remarks>
		///	For values, see class CalendarRecurrenceHelper.CalendarRecurrenceEndType.
		///	End types: NoEnd, EndAfterDate, EndAfterNOccurrences.
		///	
		///	Corresponds to PT_LONG variable ENDTYPE in Recurrence Table.
		///	</remarks>
		public CalendarRecurrenceEndType RecurrenceEndType { get; set; }

		/// <summary>
		/// Gets or sets the number of recurrence occurrences.
		/// </summary>
		///	<remarks>
		///	Corresponds to PT_LONG variable OCCURRENCECOUNT in Recurrence Table.
		///	Stored in  aOcc in aRecurrencePattern table.
		///	</remarks>
		public int OccurrenceCount { get; set; }

		/// <summary>
		/// Gets or sets the recurrence period.
		/// </summary>
		///	<remarks>
		///	Corresponds to PT_LONG variable F_PERIOD/PERIOD/PARAM_PERIOD ID 0x00003201 in Recurrence Table.
		///	Stored in  aPeriod in aRecurrencePattern table.
		///	
		///	RecurrenceGUID {00062002-0000-0000-C000-000000000046}.
		///	</remarks>
		public int Period { get; set; }

		/// <summary>
		/// Gets or sets a value indicating the first day of the week.
		/// </summary>
		///	<remarks>
		///	For values, see class CalendarRecurrenceHelper.CalendarFirstDayOfWeek.
		///	First days of week: Sunday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday
		///	</remarks>
		public CalendarFirstDayOfWeek FirstDayOfWeek { get; set; }

		/// <summary>
		/// Gets or sets the start date of the first occurrence of a series.
		/// </summary>
		///	<remarks>
		///	Corresponds to FILETIME variable aDate and PT_SYSTIME variable F_DATE/DATE/PARAM_DATE ID 0x00003200 in Recurrence Table.
		///	Stored in  aDate in aRecurrencePattern table.
		/// </remarks>
		public DateTime FirstDateTime { get; set; }

		/// <summary>
		/// Gets or sets the start date of a recurring entry.
		/// </summary>
		///	<remarks>
		///	Corresponds to PT_SYSTIME variable F_STARTDATE/STARTDATE/PARAM_STARTDATE ID 0x00003204 in Recurrence Table.
		///	</remarks>
		public DateTime StartDate { get; set; }

		/// <summary>
		/// Gets or sets the end date of a recurring entry.
		/// </summary>
		///	<remarks>
		///	Corresponds to PT_SYSTIME variable F_ENDDATE/ENDDATE/PARAM_ENDDATE ID 0x00003205 in Recurrence Table.
		///	</remarks>
		public DateTime EndDate { get; set; }
	}
}
