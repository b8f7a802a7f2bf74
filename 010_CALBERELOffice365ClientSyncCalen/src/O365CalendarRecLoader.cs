/*
 * Turns binary recurrence data of a calendar item into the program's own recurrence model, and
 * merges the item's deleted and modified occurrences into a sync appointment. Parse and ParseTZ
 * decode the pattern and time-zone bytes. CreateRecurrencePattern maps the decoded pattern field
 * by field into a CalendarRecurrencePattern and builds a blob from it. GetDeletedExceptionDates
 * and GetDeletedExceptions turn deleted instance dates into cancelled RecurrenceException objects
 * keyed by calendar day, and the exception-info maps use the same day keys. AddExceptionData then
 * merges these into the appointment's exception list and passes each entry to the abstract Adjust
 * methods that subclasses implement. Failures are mostly caught where they occur, logged as
 * warnings and turned into a null or false result.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarDatabase;
using CALBEREL.Atlas.UserPresence.CalendarDatabase.RecurrencePattern;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Office365.CalendarSync.Graph;
using System;
using System.Collections.Generic;
using System.Linq;
using UMSMAPICalWrapper;

namespace CALBEREL.Office365.ClientSync.Calendar
{
	/// <summary>
	/// Abstract base holding the static conversion helpers and the merge logic. A subclass supplies
	/// only the two per-exception adjustments that copy exception-info details onto a
	/// RecurrenceException.
	/// </summary>
	public abstract class O365CalendarRecLoader : O365CalendarDefines
	{
		#region ===== Protected and private methods =====
		/// <summary>
		/// Called only from the list overload below, and only when a matching info exists, so
		/// calInfo is never null here; the return value is ignored.
		/// </summary>
		protected abstract bool AdjustDeletedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo);

		/// <summary>
		/// Called for each existing non-null exception; calInfo is null when no info matches the
		/// exception's ChangedDate day, so implementations must accept null. The return value is
		/// ignored.
		/// </summary>
		protected abstract bool AdjustModifiedExceptionData(RecurrenceException exc, CalExceptionInfo calInfo);
		#endregion
		#region ==================== INTERFACE ====================

		/// <summary>
		/// Any parser exception is logged and turns into a null result, so callers must treat null
		/// as undecodable data.
		/// </summary>
		public static CalAppointmentRecurrencePattern Parse(byte[] a_recPatternBytes, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify(a_logger);
			try
			{
				return MAPICalParser.Parse(a_recPatternBytes);
			}
			catch (Exception _x)
			{
				logger.WARNING(_x);
			}
			return null;
		}


		/// <summary>
		/// Null in gives null out without logging; conversion failures are logged by
		/// loadRecurrencePattern and also come back as null.
		/// </summary>
		public static RecurrencePatternBlob_t? CreateRecurrencePattern(CalAppointmentRecurrencePattern a_sourcePattern, IATLog a_logger)
		{
			if (a_sourcePattern == null)
			{
				return null;
			}
			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				return loadRecurrencePattern(a_sourcePattern, logger);
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return null;
		}

		/// <summary>
		/// Mirrors Parse for the time-zone bytes: failures are logged and yield null rather than
		/// propagating.
		/// </summary>
		public static CalTimeZoneDefinition ParseTZ(byte[] a_recPatternTZBytes, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify(a_logger);
			try
			{
				return MAPITZParser.Parse(a_recPatternTZBytes);
			}
			catch (Exception _x)
			{
				logger.WARNING(_x);
			}
			return null;
		}


		//---------------------
		static RecurrencePatternBlob_t? loadRecurrencePattern(CalAppointmentRecurrencePattern a_sourcePattern, IATLog a_logger)
		{
			// Repeats the null checks of CreateRecurrencePattern so that it can also be called
			// directly without a prior check.
			IATLog logger = ATLogVerifier.Verify(a_logger);
			var s = a_sourcePattern;
			if (s == null)
			{
				return null;
			}

			var p = s.RecurrencePattern;
			if (p == null)
			{
				return null;
			}

			try
			{
				// All three dates are relabelled as DateTimeKind.Unspecified below without
				// shifting their ticks, so the stored wall-clock values reach the builder
				// unchanged.
				var endDateValue = p.EndDate;
				var occCount = p.OccurrenceCount;
				var perVal = p.Period;
				var calType = p.CalendarType;

				CalendarRecurrenceEndType endType = getRecurrenceEndType(p.EndType);
				CalendarFirstDayOfWeek dowVal = getFirstDOW(p);
				CalendarRecurrenceFrequency frequency = getFrequency(p);
				CalendarRecurrencePatternType patternType = getPatternType(p);
				var startDateValue = p.StartDate;
				var firstDateValue = p.FirstDateTime;

				// Item1 carries the week or month bitmask and Item2 the nth value; Item2 is 0 for
				// every pattern type except the Nth ones.
				Tuple<int, int> pattern_nth = getPatternTypeSpecific(p);
				CalendarRecurrencePattern rp = new CalendarRecurrencePattern
				{
					EndDate = DateTime.SpecifyKind(endDateValue, DateTimeKind.Unspecified),
					OccurrenceCount = occCount,
					Period = perVal,
					FirstDayOfWeek = dowVal,
					FirstDateTime = DateTime.SpecifyKind(firstDateValue, DateTimeKind.Unspecified),
					StartDate = DateTime.SpecifyKind(startDateValue, DateTimeKind.Unspecified),
					RecurrenceFrequency = frequency,
					RecurrencePatternType = patternType,
					PatternSpecificPattern = pattern_nth.Item1,
					PatternSpecificNth = pattern_nth.Item2,
					RecurrenceEndType = endType,
					RecurrenceCalendarType = getCalendarType(calType, logger)
				};
				// The builder receives null as its first argument, so the blob is built from rp
				// alone.
				return RecurrencePatternBuilder.Build(null, rp);
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return null;
		}

		#region ===== GET RECURRENCE PATTERN PARAMETERS =====

		/// <summary>
		/// An unknown enum value, or a null pattern whose access throws and is swallowed, falls
		/// back to Undefined.
		/// </summary>
		private static CalendarRecurrenceFrequency getFrequency(CalRecurrencePattern a_pattern)
		{
			try
			{
				switch (a_pattern.RecurFrequency)
				{
					case CalRecurFrequency.rfNone: return CalendarRecurrenceFrequency.Undefined;
					case CalRecurFrequency.rfDaily: return CalendarRecurrenceFrequency.Daily;
					case CalRecurFrequency.rfWeekly: return CalendarRecurrenceFrequency.Weekly;
					case CalRecurFrequency.rfMonthly: return CalendarRecurrenceFrequency.Monthly;
					case CalRecurFrequency.rfYearly: return CalendarRecurrenceFrequency.Yearly;
				}
			}
			catch { }
			return CalendarRecurrenceFrequency.Undefined;
		}


		/// <summary>
		/// Yearly types fold into their monthly equivalents (ptYear to Month, ptYearNth to
		/// MonthNth, ptYearEnd to MonthEnd); yearly spacing is left to the frequency and period
		/// fields. Unknown values fall back to Day.
		/// </summary>
		private static CalendarRecurrencePatternType getPatternType(CalRecurrencePattern a_pattern)
		{
			try
			{
				switch (a_pattern.PatternType)
				{
					case CalPatternType.ptDay: return CalendarRecurrencePatternType.Day;
					case CalPatternType.ptWeek: return CalendarRecurrencePatternType.Week;
					case CalPatternType.ptMonth: return CalendarRecurrencePatternType.Month;
					case CalPatternType.ptMonthNth: return CalendarRecurrencePatternType.MonthNth;
					case CalPatternType.ptMonthEnd: return CalendarRecurrencePatternType.MonthEnd;
					case CalPatternType.ptYear: return CalendarRecurrencePatternType.Month;
					case CalPatternType.ptYearNth: return CalendarRecurrencePatternType.MonthNth;
					case CalPatternType.ptYearEnd: return CalendarRecurrencePatternType.MonthEnd;
				}
			}
			catch { }
			return CalendarRecurrencePatternType.Day;
		}


		/// <summary>
		/// Returns (mask, nth): for example ptMonthNth with MonthRecurrencePattern 4 and N 2 gives
		/// (4, 2), ptWeek gives (WeekRecurrencePattern, 0), and ptDay or a null pattern gives (0,
		/// 0).
		/// </summary>
		private static Tuple<int, int> getPatternTypeSpecific(CalRecurrencePattern a_pattern)
		{
			if (a_pattern == null)
			{
				return new Tuple<int, int>(0, 0);
			}

			CalPatternTypeSpecific pattern_nth = a_pattern.PatternTypeSpecific;
			switch (a_pattern.PatternType)
			{
				case CalPatternType.ptWeek:
					{ return new Tuple<int, int>(pattern_nth.WeekRecurrencePattern, 0); }
				case CalPatternType.ptMonth:
				case CalPatternType.ptMonthEnd:
				case CalPatternType.ptYear:
				case CalPatternType.ptYearEnd:
					{ return new Tuple<int, int>(pattern_nth.MonthRecurrencePattern, 0); }
				case CalPatternType.ptMonthNth:
				case CalPatternType.ptYearNth:
					{ return new Tuple<int, int>(pattern_nth.MonthRecurrencePattern, pattern_nth.N); }
				default:
					{ return new Tuple<int, int>(0, 0); }
			}
		}


		/// <summary>
		/// Unknown values, or an exception while reading FirstDOW, fall back to Sunday.
		/// </summary>
		private static CalendarFirstDayOfWeek getFirstDOW(CalRecurrencePattern a_pattern)
		{
			try
			{
				switch (a_pattern.FirstDOW)
				{
					case CalFirstDOW.fwdSun: return CalendarFirstDayOfWeek.Sunday;
					case CalFirstDOW.fwdMon: return CalendarFirstDayOfWeek.Monday;
					case CalFirstDOW.fwdTue: return CalendarFirstDayOfWeek.Tuesday;
					case CalFirstDOW.fwdWed: return CalendarFirstDayOfWeek.Wednesday;
					case CalFirstDOW.fwdThu: return CalendarFirstDayOfWeek.Thursday;
					case CalFirstDOW.fwdFri: return CalendarFirstDayOfWeek.Friday;
					case CalFirstDOW.fwdSat: return CalendarFirstDayOfWeek.Saturday;
				}
			}
			catch { }
			return CalendarFirstDayOfWeek.Sunday;
		}


		/// <summary>
		/// Only the two listed codes map to a bounded end; any other value, including 0, is treated
		/// as NoEndDate.
		/// </summary>
		private static CalendarRecurrenceEndType getRecurrenceEndType(Int32 a_endType)
		{
			switch (a_endType)
			{
				case 8225: return CalendarRecurrenceEndType.EndAfterDate;
				case 8226: return CalendarRecurrenceEndType.EndAfterOccurrences;
			}
			return CalendarRecurrenceEndType.NoEndDate;
		}


		/// <summary>
		/// Integers that are not defined members of CalendarType map to CalendarType.Default
		/// instead of being cast to an undefined enum value.
		/// </summary>
		private static CalendarType getCalendarType(int nCalendarType, IATLog a_logger)
		{
			IATLog logger = ATLogVerifier.Verify(a_logger);
			try
			{
				if (Enum.IsDefined(typeof(CalendarType), nCalendarType))
				{
					return (CalendarType)nCalendarType;
				}
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return CalendarType.Default;
		}

		/// <summary>
		/// Drops seconds and sub-second ticks and keeps the Kind; for example 10:15:42.500 becomes
		/// 10:15:00.000.
		/// </summary>
		static DateTime getNormalized(DateTime a_src)
		{
			return new DateTime(a_src.Year, a_src.Month, a_src.Day, a_src.Hour, a_src.Minute, 0, a_src.Kind);
		}
		#endregion


		/// <summary>
		/// Gives the first and last occurrence timestamps by joining each pattern date with the
		/// matching time offset through CombineDateAndTime, plus the time zone's KeyName when calTZ
		/// is present. All three values are null on null input, a missing inner pattern or an
		/// exception.
		/// </summary>
		public static (DateTime? startDateTimeRecPattern, DateTime? endDateTimeRecPattern, string tzKeyName) CalculateRecurrencePatternTimestamps(
			CalAppointmentRecurrencePattern recurrencePattern,
			CalTimeZoneDefinition calTZ,
			IATLog a_logger)
		{
			if (recurrencePattern == null)
			{
				return (null, null, null);
			}

			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var r = recurrencePattern.RecurrencePattern;
				if (r == null)
				{
					// r == null => invalid or corrupt recurrencePattern...
					return (null, null, null);
				}

				DateTime startDate = r.StartDate;
				DateTime endDate = r.EndDate;

				DateTime startTimeOffset = recurrencePattern.StartTimeOffset;
				DateTime endTimeOffset = recurrencePattern.EndTimeOffset;

				var startDateTimeRecPattern = CombineDateAndTime(startDate, startTimeOffset);
				var endDateTimeRecPattern = CombineDateAndTime(endDate, endTimeOffset);

				string tzKeyName = null;
				if (calTZ != null)
				{
					tzKeyName = calTZ.KeyName;
				}
				return (startDateTimeRecPattern, endDateTimeRecPattern, tzKeyName);

			}
			catch (Exception x)
			{
				logger.WARNING(x);
			}

			return (null, null, null);
		}

		/// <summary>
		/// Returns the deleted instance dates, keyed by day, that are truly deleted. A date that
		/// also has an exception info, keyed by the info's OriginalStartDate day, is a moved or
		/// modified occurrence and is dropped. Example: deleted {Mar 3, Mar 10} and one info
		/// originally on Mar 10 give {Mar 3}.
		/// </summary>
		public static Dictionary<DateTime, CalInstanceDate> GetDeletedExceptionDates(
			CalAppointmentRecurrencePattern calAppointmentPattern,
			IATLog a_logger)
		{
			// So far dates main key and in exceptions sub keys:
			var ca = calAppointmentPattern;
			if (ca == null)
			{
				return null;
			}

			var pattern = ca.RecurrencePattern;
			if (pattern == null)
			{
				return null;
			}

			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var deletedExceptions = CreateExceptionDatesMap(pattern.DeletedInstanceDates, logger);
				if (deletedExceptions == null)
				{
					return null;
				}

				// No deleted dates yields null rather than an empty map, and later steps rely on
				// that by checking for null or empty.
				if (deletedExceptions.Count < 1)
				{
					return null;
				}

				var calInfos = CreateExceptionInfosMap(
					ca.ExceptionInfoList,
					exceptionInfo => exceptionInfo.OriginalStartDate.Date,
					logger);

				// With no exception infos nothing can be filtered out, so the whole deleted map is
				// returned as is.
				if (calInfos == null)
				{
					return deletedExceptions;
				}

				if (calInfos.Count < 1)
				{
					return deletedExceptions;
				}

				var ret = new Dictionary<DateTime, CalInstanceDate>();

				foreach (var kvp in deletedExceptions)
				{
					var key = kvp.Key;
					if (!calInfos.ContainsKey(key))
					{
						ret[key] = kvp.Value;
					}
				}

				return ret;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return null;
		}

		/// <summary>
		/// Builds one cancelled RecurrenceException per deleted date, keeping the same day key. The
		/// caller-supplied function turns each instance date into the start timestamp; entries with
		/// a null value, or for which the function returns null, are skipped.
		/// </summary>
		public static Dictionary<DateTime, RecurrenceException> GetDeletedExceptions
		(
			Func<CalInstanceDate, DateTime?> fnCreateStartDate,
			Dictionary<DateTime, CalInstanceDate> deletedInstanceDates,
			IATLog a_logger
		)
		{
			if (deletedInstanceDates == null)
			{
				return null;
			}

			if (deletedInstanceDates.Count < 1)
			{
				return null;
			}

			var logger = ATLogVerifier.Verify(a_logger);

			if (fnCreateStartDate == null)
			{
				logger.WARNING("InvalidParameter: startDateConversionFunc == null.");
				return null;
			}

			try
			{
				var deletedExceptions = new Dictionary<DateTime, RecurrenceException>();
				foreach (var kvp in deletedInstanceDates)
				{
					var key = kvp.Key;
					var value = kvp.Value;
					if (value == null)
					{
						continue;
					}

					var start = fnCreateStartDate(value);
					if (!start.HasValue)
					{
						continue;
					}

					// OriginalDate and ChangedDate are equal, and AddDeletedExceptionsAndInfos and
					// GetCorrespondingInfo rely on that to match deleted entries by day.
					var deletedException = new RecurrenceException
					{
						Cancelled = true,
						OriginalDate = start.Value,
						ChangedDate = start.Value
					};
					deletedExceptions[key] = deletedException;
				}
				return deletedExceptions;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}

			return null;
		}


		/// <summary>
		/// Keys by the date part of each instance, so two instances on the same day collapse into
		/// one and the later one wins. Null or empty input gives null, not an empty map.
		/// </summary>
		public static Dictionary<DateTime, CalInstanceDate> CreateExceptionDatesMap(List<CalInstanceDate> dates, IATLog a_logger)
		{
			if (dates == null)
			{
				return null;
			}
			if (dates.Count < 1)
			{
				return null;
			}
			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var ret = new Dictionary<DateTime, CalInstanceDate>();
				foreach (var d in dates)
				{
					if (d != null)
					{
						var key = d.Value.Date;
						ret[key] = d;
					}
				}
				return ret;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return null;
		}




		/// <summary>
		/// Keys infos by the day of their StartDateTime, where an occurrence currently starts;
		/// GetDeletedExceptionDates uses the overload with OriginalStartDate instead.
		/// </summary>
		public static Dictionary<DateTime, CalExceptionInfo> CreateExceptionInfosMap(List<CalExceptionInfo> calInfos, IATLog a_logger)
		{
			return CreateExceptionInfosMap(calInfos, exceptionInfo => exceptionInfo.StartDateTime.Date, a_logger);
		}

		/// <summary>
		/// Same-day infos overwrite each other, so the last one in list order is kept. Null or
		/// empty input and a null key selector all give null.
		/// </summary>
		protected static Dictionary<DateTime, CalExceptionInfo> CreateExceptionInfosMap(
			List<CalExceptionInfo> calInfos,
			Func<CalExceptionInfo, DateTime> fnGetKey,
			IATLog a_logger)
		{
			if (calInfos == null)
			{
				return null;
			}
			if (calInfos.Count < 1)
			{
				return null;
			}
			if (fnGetKey == null)
			{
				return null;
			}
			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var ret = new Dictionary<DateTime, CalExceptionInfo>();
				foreach (var info in calInfos)
				{
					if (info != null)
					{
						DateTime key = fnGetKey(info);
						ret[key] = info;
					}
				}
				return ret;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return null;
		}



		public static Dictionary<DateTime, CalExceptionInfo> GetDefaultExceptionInfos(
			CalAppointmentRecurrencePattern recPattern, IATLog a_logger)
		{
			if (recPattern == null)
			{
				return null;
			}

			return CreateExceptionInfosMap(recPattern.ExceptionInfoList, a_logger);
		}



		/// <summary>
		/// Returns true whenever both timestamps are present and no exception occurs; a mismatch is
		/// only logged, never reported through the result. End times are compared by time of day
		/// alone, and only when the appointment's pattern ends by date.
		/// </summary>
		protected static bool CheckAndCompareTimestamps(CalendarSourceAppointment calendarAppointment,
			DateTime? startDateVal,
			DateTime? endDateVal,
			IATLog a_logger)
		{
			if (calendarAppointment == null)
			{
				return false;
			}

			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var sub = calendarAppointment.Subject ?? "n.a.";
				if (!startDateVal.HasValue)
				{
					logger.INFO("Appointment " + sub + " no startDateVal retrieved. Comparison impossible.");
					return false;
				}

				if (!endDateVal.HasValue)
				{
					logger.INFO("Appointment " + sub + " no endDateVal retrieved. Comparison impossible.");
					return false;
				}

				var rStartDate = startDateVal.Value;
				var rEndDate = endDateVal.Value;

				int comp = DateTime.Compare(rStartDate, calendarAppointment.StartTime);
				if (comp != 0)
				{
					logger.INFO(string.Format("Appointment {0}. startDates rec({1}) : app({2}) do not match.", sub, rStartDate, calendarAppointment.StartTime));
				}

				var rr = calendarAppointment.RecurrencePattern;
				// Without a pattern there is no end rule to check, so only the start comparison
				// above applies.
				if (!rr.HasValue)
				{
					return true;
				}

				var r = rr.Value;
				var endKind = r.RecurrenceEndKind;
				if (RecurrenceEndKind_t.EndByDate != endKind)
				{
					return true;
				}

				TimeSpan rEndTime = rEndDate.TimeOfDay;
				TimeSpan endTime = calendarAppointment.EndTime.TimeOfDay;
				comp = TimeSpan.Compare(rEndTime, endTime);
				if (comp != 0)
				{
					logger.INFO(string.Format("Appointment {0}. endDateTimes rec({1}) : app({2}) do not match.", sub, rEndTime, endTime));
				}

				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}



		/// <summary>
		/// Chooses the merge path: without deleted exceptions only existing exceptions are
		/// adjusted, otherwise deleted and existing ones are merged. With neither deleted
		/// exceptions nor infos the result is false.
		/// </summary>
		protected bool AddExceptionData(CalendarSourceAppointment calendarAppointment,
			Dictionary<DateTime, RecurrenceException> deletedExceptions,
			Dictionary<DateTime, CalExceptionInfo> calInfos,
			IATLog a_logger)
		{
			if (calendarAppointment == null)
			{
				return false;
			}
			var logger = ATLogVerifier.Verify(a_logger);

			if (deletedExceptions == null)
			{
				return AddModifiedExceptionInfos(calendarAppointment, calInfos, logger);
			}

			if (deletedExceptions.Count < 1)
			{
				return AddModifiedExceptionInfos(calendarAppointment, calInfos, logger);
			}

			return AddDeletedExceptionsAndInfos(calendarAppointment, deletedExceptions, calInfos, a_logger);
		}




		/// <summary>
		/// Returns false when there are no infos to apply, but true when the appointment simply has
		/// no exceptions. Exceptions are adjusted in place and the list itself is not replaced.
		/// </summary>
		protected bool AddModifiedExceptionInfos(CalendarSourceAppointment calendarAppointment,
			Dictionary<DateTime, CalExceptionInfo> calInfos, IATLog a_logger)
		{
			if (calendarAppointment == null)
			{
				return false;
			}
			if (calInfos == null)
			{
				return false;
			}
			if (calInfos.Count < 1)
			{
				return false;
			}

			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var exceptions = calendarAppointment.RecurrenceExceptions;
				if (exceptions == null)
				{
					return true;
				}
				if (exceptions.Count < 1)
				{
					return true;
				}

				foreach (var exc in exceptions)
				{
					if (exc == null)
					{
						continue;
					}

					var calInfo = GetCorrespondingInfo(exc, calInfos, logger);
					AdjustModifiedExceptionData(exc, calInfo);
				}

				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}



		/// <summary>
		/// The appointment's exception list ends up holding the existing exceptions first, each
		/// adjusted as modified, followed by any deleted entries not matched to them by day.
		/// Deleted entries are removed from the caller's dictionary as they are matched.
		/// </summary>
		protected bool AddDeletedExceptionsAndInfos(CalendarSourceAppointment calendarAppointment,
			Dictionary<DateTime, RecurrenceException> deletedExceptions,
			Dictionary<DateTime, CalExceptionInfo> calInfos,
			IATLog a_logger)
		{
			if (calendarAppointment == null)
			{
				return false;
			}
			if (deletedExceptions == null)
			{
				return false;
			}
			if (deletedExceptions.Count < 1)
			{
				return false;
			}

			var logger = ATLogVerifier.Verify(a_logger);

			try
			{
				// Get list of existing exceptions: exceptions (a call description list of normal changed and deleted calls - mixed!
				// Must be extended by the deleted exceptions.
				var exceptionList = calendarAppointment.RecurrenceExceptions;

				if (exceptionList == null)
				{
					// With no existing exceptions, all deleted entries become the new list after
					// the per-entry deleted adjustment.
					var allDeleted = deletedExceptions.Values.ToList();
					AdjustDeletedExceptionData(allDeleted, calInfos, logger);
					calendarAppointment.RecurrenceExceptions = allDeleted;
					return true;
				}
				if (exceptionList.Count < 1)
				{
					var allDeleted = deletedExceptions.Values.ToList();
					AdjustDeletedExceptionData(allDeleted, calInfos, logger);
					calendarAppointment.RecurrenceExceptions = allDeleted;
					return true;
				}

				var modifiedExceptions = new List<RecurrenceException>();
				foreach (var exc in exceptionList)
				{
					if (exc == null)
					{
						continue;
					}

					// The statement: exc.OriginalDate == exc.ChangedDate must be true if deleted.
					//
					var key = exc.OriginalDate.Date;
					// Matching is by the calendar day of OriginalDate, so at most one deleted
					// entry per day can pair with an existing exception. Removing the entry
					// changes the caller's dictionary, and exc is added to the result in its place.
					if (deletedExceptions.TryGetValue(key, out var _))
					{
						// deletedInstanceDates contains the exceptionsDates...
						// so if modified, it can be removed and use exc instead.
						try
						{
							// Remove on a key just found by TryGetValue does not throw here.
							deletedExceptions.Remove(key);
						}
						catch (Exception ex)
						{
							logger.WARNING(ex);
						}
					}

					// Every existing exception is kept and adjusted, whether or not a deleted
					// entry on the same day was dropped for it.
					var calInfo = GetCorrespondingInfo(exc, calInfos, logger);
					AdjustModifiedExceptionData(exc, calInfo);
					modifiedExceptions.Add(exc);
				}

				if (deletedExceptions.Count < 1)
				{
					// could be that all deletExceptions has already been removed by the modified Exceptions.
					calendarAppointment.RecurrenceExceptions = modifiedExceptions;
					return true;
				}
				// Unmatched deleted entries are appended as built by GetDeletedExceptions; this
				// path does not pass them through AdjustDeletedExceptionData.
				foreach (var kvp in deletedExceptions)
				{
					var exc = kvp.Value;
					if (exc != null)
					{
						modifiedExceptions.Add(exc);
					}
				}

				calendarAppointment.RecurrenceExceptions = modifiedExceptions;
				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return false;
		}



		/// <summary>
		/// Applies the deleted-exception adjustment to each entry with a matching info; entries
		/// without one, including null entries, are left unchanged. Returns false when either
		/// collection is null or empty, although AddDeletedExceptionsAndInfos ignores the result.
		/// </summary>
		protected bool AdjustDeletedExceptionData(List<RecurrenceException> excList,
			Dictionary<DateTime, CalExceptionInfo> calInfos, IATLog a_logger)
		{
			if (excList == null)
			{
				return false;
			}
			if (excList.Count < 1)
			{
				return false;
			}
			if (calInfos == null)
			{
				return false;
			}
			if (calInfos.Count < 1)
			{
				return false;
			}

			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				foreach (var exc in excList)
				{
					var calInfo = GetCorrespondingInfo(exc, calInfos, logger);
					if (calInfo != null)
					{
						AdjustDeletedExceptionData(exc, calInfo);
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}

			return false;
		}

		/// <summary>
		/// Looks up the info by the day of ChangedDate, where the occurrence now falls. For a
		/// deleted entry this equals its original day; for a moved occurrence the map must be keyed
		/// by the new day, as GetDefaultExceptionInfos does. Example: an occurrence moved from Mar
		/// 10 to Mar 12 matches the info keyed Mar 12.
		/// </summary>
		protected static CalExceptionInfo GetCorrespondingInfo(RecurrenceException exc,
			Dictionary<DateTime, CalExceptionInfo> calInfos, IATLog a_logger)
		{
			if (exc == null)
			{
				return null;
			}

			if (calInfos == null)
			{
				return null;
			}

			if (calInfos.Count < 1)
			{
				return null;
			}

			var logger = ATLogVerifier.Verify(a_logger);
			try
			{
				var oDate = exc.ChangedDate;
				if (!oDate.HasValue)
				{
					return null;
				}

				if (!oDate.HasValue)
				{
					return null;
				}

				var key = oDate.Value.Date;

				// A missing key leaves calInfo at its default of null, so no match returns null
				// without an exception.
				calInfos.TryGetValue(key, out CalExceptionInfo calInfo);
				return calInfo;
			}
			catch (Exception ex)
			{
				logger.WARNING(ex);
			}
			return null;
		}


		#endregion



	}
}
