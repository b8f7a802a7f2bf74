/*
 * Holds a weekly working-time schedule made of per-weekday time ranges plus dated exclusions, all
 * read in one configured time zone. It answers two questions: whether a given moment is working
 * time, where exclusions are checked before weekday times, and when the in-time state next
 * changes, where TryGetNextChangeDateTime calls TryGetNextChangeImpl repeatedly and passes over
 * changes that are undone within two minutes. Every public mutator first calls Verify, which
 * throws when IsReadOnly is set. After any change to days, MergeWeek rebuilds m_days. After any
 * change to exclusions, MergeExclusions either moves past entries to the old list or shifts annual
 * ones by whole years. Time-zone conversion builds a new week through the public constructor, so
 * the merges run again on the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.ScheduleCollection
{
	[DataContract]
	public class ATScheduledWeek : ATScheduledBase
	{
		/// <summary>
		/// Assigned only by the public constructor and not a data member, so it is not part of the
		/// serialized state.
		/// </summary>
		private IATLog m_log;

		/// <summary>
		/// Defaults to UTC in the public constructor; every "now" used by the queries is first
		/// converted into this zone.
		/// </summary>
		[DataMember]
		public TimeZoneInfo ScheduledTimeZoneInfo { get; private set; }

		protected IATLog Logger
		{
			[MethodImpl(MethodImplOptions.AggressiveInlining)]
			get
			{
				return m_log.Verify();
			}
		}

		/// <summary>
		/// Rebuilt by MergeWeek after each change; each weekday then belongs to at most one entry,
		/// and entries follow weekday order.
		/// </summary>
		[DataMember]
		private readonly List<ATScheduledDays> m_days = new List<ATScheduledDays>();

		/// <summary>
		/// Exclusions that have not finished yet; only this list is consulted by the working-time
		/// and next-change queries.
		/// </summary>
		[DataMember]
		private readonly List<ATScheduledExclusion> m_exclusions = new List<ATScheduledExclusion>();

		/// <summary>
		/// Non-annual exclusions that MergeExclusions found finished; kept only for the Exclusions
		/// listing and for RemoveExclusion.
		/// </summary>
		[DataMember]
		private readonly List<ATScheduledExclusion> m_oldExclusions = new List<ATScheduledExclusion>();

		public IReadOnlyList<ATScheduledDays> Days
		{
			get { return m_days; }
		}

		/// <summary>
		/// Builds a new list on every access, with current exclusions first and old ones after, so
		/// positional comparisons depend on that order.
		/// </summary>
		public IReadOnlyList<ATScheduledExclusion> Exclusions
		{
			get
			{
				var result = m_exclusions.ToList();
				if (m_oldExclusions.Count > 0)
				{
					result.AddRange(m_oldExclusions.ToArray());
				}

				return result;
			}
		}

		public bool IsReadOnly { get; internal set; }
		/// <summary>
		/// Old exclusions are not counted; an empty week makes AreWorkingHours report working time
		/// at every moment.
		/// </summary>
		public bool IsEmpty { get { return m_days.Count == 0 && m_exclusions.Count == 0; } }

		#region InTime

		/// <summary>
		/// Returns a non-empty ID only when the current time is blocked by an exclusion. When
		/// AreWorkingHours reports working time, it returns no exclusion, so the ID stays
		/// Guid.Empty.
		/// </summary>
		public (bool result, Guid id) IsInTime
		{
			get
			{
				var now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, ScheduledTimeZoneInfo);
				var (result, exclusion) = AreWorkingHours(now, Logger);
				bool inTime = result;
				ATScheduledExclusion exclusion1 = exclusion;
				bool res = inTime;
				bool isReplacement = false;
				bool isReplacementForMoreDays = false;
				Guid id = Guid.Empty;
				if (exclusion1 != null)
				{
					id = exclusion1.ID;
					var (item1, item2) = exclusion1.IsReplacement(now);
					bool inTime1 = item1;
					bool isReplacementForMoreDays1 = item2;
					isReplacement = inTime1;
					isReplacementForMoreDays = isReplacementForMoreDays1;
				}

				// A blocking exclusion that IsReplacement(now) reports as a replacement spanning
				// more days turns the result back to in time, and its ID is dropped.
				if (!res)
				{
					res = isReplacement && isReplacementForMoreDays;
					if (res)
						id = Guid.Empty;
				}

				return (res, id);
			}
		}
		public (bool isWorkingTimeNow, ATScheduledExclusion exclusion) AreWorkingHoursNow(IATLog a_log = null)
		{
			var now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, ScheduledTimeZoneInfo);
			return AreWorkingHours(now, a_log);
		}

		/// <summary>
		/// Checks in this order: an empty week counts as working time, then the first exclusion
		/// covering the date, then a week with no days counts as working time, then the weekday's
		/// time ranges. A weekday without any entry is not working time.
		/// </summary>
		public (bool, ATScheduledExclusion) AreWorkingHours(DateTime now, IATLog a_log = null)
		{
			var log = a_log.Verify();
			if (IsEmpty)
				return (true, null);

			// The && binds tighter than ||, so this matches an exclusion starting on this date, or
			// one that started earlier and ends on or after it. Only the first match in list order
			// is considered.
			ATScheduledExclusion exclusion =
				m_exclusions
					.FirstOrDefault(x => x.Start.Date == now.Date ||
					                     x.Start.Date < now.Date && x.End.Date >= now.Date);

			if (exclusion != null)
			{
				if (exclusion.IsForTheCompleteDay || exclusion.IsForMoreDays)
				{
					// Reading the ID is wrapped so that an exception while building the trace text
					// leaves Guid.Empty in the message instead of escaping.
					log.TRACE(() =>
					{
						Guid id = Guid.Empty;
						try
						{		 
							id = exclusion.ID;
						}
						catch
						{
						}

						return $"AreWorkingHoursNow Exclusion.IsForTheCompleteDay: {id}";
					});
					return (false, exclusion);
				}

				// A partial-day exclusion blocks the half-open interval from its start time up to,
				// but not including, its end time. Outside that interval the weekday times below
				// decide.
				if (now.TimeOfDay >= exclusion.Start.TimeOfDay &&
				    now.TimeOfDay < exclusion.End.TimeOfDay)
				{
					log.TRACE(() =>
					{
						Guid id = Guid.Empty;
						try
						{		 
							id = exclusion.ID;
						}
						catch
						{
						}

						return $"AreWorkingHoursNow Exclusion.WithinTimeOfDay: {id}";
					});
					return (false, exclusion);
				}
			}

			// Exclusions only and none blocks now, so the default is working time.
			if (m_days.Count == 0)
			{
				log.TRACE(() => "AreWorkingHoursNow(NoExclusion) days.Count: 0");
				return (true, null);
			}

			if (TryGetTimeForDayOfWeek(now.DayOfWeek, out List<ATScheduledTime> times))
			{
				// Both bounds are exclusive: for a range 08:00–12:00, 08:00 and 12:00 are not
				// working time, but 08:01 is.
				var theDay = times.FirstOrDefault(x => x.Start.TimeOfDay < now.TimeOfDay && x.End.TimeOfDay > now.TimeOfDay);
				if (theDay == null)
					return (false, null);

				return (true, null);
			}

			return (false, null);
		}

		#endregion

		#region Ctor

		/// <summary>
		/// Null collections and null entries are skipped. The days and exclusions are merged before
		/// IsReadOnly is applied.
		/// </summary>
		public ATScheduledWeek(IEnumerable<ATScheduledDays> a_days = null,
		                       IEnumerable<ATScheduledExclusion> a_exclusions = null,
		                       bool a_isReadOnly = false,
		                       TimeZoneInfo a_scheduledTimeZoneInfo = null,
		                       IATLog a_log = null)
		{
			// Must come first, because Logger reads m_log for the trace on the next lines.
			m_log = a_log.Verify();
			ScheduledTimeZoneInfo = a_scheduledTimeZoneInfo ?? TimeZoneInfo.Utc;
			Logger.TRACE(() => $"TimeZoneInfo.ID = {ScheduledTimeZoneInfo.Id}\r\nTimeZoneInfo = {ScheduledTimeZoneInfo}");

			#region Validate parameter and fill local objects

			if (a_days != null)
			{
				foreach (var day in a_days)
				{
					if (day != null)
						m_days.Add(day);
				}
			}

			if (a_exclusions != null)
			{
				foreach (var exclusion in a_exclusions)
				{
					if (exclusion != null)
						m_exclusions.Add(exclusion);
				}
			}

			#endregion

			MergeWeek();
			MergeExclusions();
			IsReadOnly = a_isReadOnly;

			Logger.TRACE($"Created new ScheduledWeek {this}");
		}

		/// <summary>
		/// Parameterless path that sets neither a log nor a time zone, unlike the public
		/// constructor.
		/// </summary>
		private ATScheduledWeek()
		{ }

		#endregion

		#region public methods to manipulate week

		#region Week

		/// <summary>
		/// Always appends a new entry. Any combining with existing times on the same weekdays
		/// happens in MergeWeek through AddOrUpdateTimes.
		/// </summary>
		public void AddOrUpdateDays(ATDaysOfWeek a_days, IEnumerable<(DateTime, DateTime)> a_times)
		{
			Verify();

			if (a_days == ATDaysOfWeek.Unknown)
				throw new ArgumentException("'a_days' may not be 'Unknown'!");

			if (a_times == null)
				throw new ArgumentNullException(nameof(a_times));

			// Count() enumerates a_times once here, and the loop below enumerates it again.
			if (a_times.Count() == 0)
				throw new ArgumentException("'a_time' may not be empty!");

			var times = new List<ATScheduledTime>();
			foreach (var tuple in a_times)
			{
				var start = tuple.Item1;
				var end = tuple.Item2;
				var scheduleTime = new ATScheduledTime(start, end);
				times.Add(scheduleTime);
			}

			var days = new ATScheduledDays(a_days, times);
			m_days.Add(days);

			MergeWeek();
		}

		/// <summary>
		/// Strips the given weekday flags from every entry and drops entries left with Unknown,
		/// then re-merges.
		/// </summary>
		public void RemoveDays(ATDaysOfWeek a_days)
		{
			Verify();

			if (a_days == ATDaysOfWeek.Unknown)
				throw new ArgumentException("'a_days' may not be 'Unknown'!");

			// Iterates over a copy because entries are removed from m_days inside the loop.
			foreach (var day in m_days.ToArray())
			{
				day.RemoveDays(a_days);
				if (day.Days == ATDaysOfWeek.Unknown)
				{
					m_days.Remove(day);
				}
			}

			MergeWeek();
		}

		/// <summary>
		/// No MergeWeek is needed because the list ends up empty.
		/// </summary>
		public void RemoveAllDays()
		{
			Verify();
			m_days.Clear();
		}

		#endregion

		#region Exclusions

		/// <summary>
		/// Matches by ID only among current exclusions. An ID found only in the old list is not
		/// matched, so a new entry is added next to it.
		/// </summary>
		public void AddOrUpdateExclusion(Guid a_ID,
		                                 String a_name,
		                                 String a_description,
		                                 Boolean a_annual,
		                                 DateTime a_start,
		                                 DateTime a_end)
		{
			Verify();

			if (a_ID == Guid.Empty)
				throw new ArgumentException("'a_ID' my not be empty!");

			if (String.IsNullOrEmpty(a_name))
				throw new ArgumentException("'a_name' may not be null or empty!");

			var existing = m_exclusions.FirstOrDefault(x => x.ID.Equals(a_ID));
			if (existing != null)
			{
				existing.Update(a_name, a_description, a_annual, a_start, a_end);
			}
			else
			{
				m_exclusions.Add(new ATScheduledExclusion(a_ID, a_name, a_description, a_annual, a_start, a_end));
			}

			// May immediately move the added or updated exclusion to the old list, or shift it by
			// whole years if it is annual and already past.
			MergeExclusions();
		}

		/// <summary>
		/// Removes at most one entry, searching current exclusions before old ones. An unknown ID
		/// is ignored without error.
		/// </summary>
		public void RemoveExclusion(Guid a_ID)
		{
			Verify();

			if (Guid.Empty.Equals(a_ID))
				throw new ArgumentNullException(nameof(a_ID));

			ATScheduledExclusion exclusion;
			if ((exclusion = m_exclusions.FirstOrDefault(x => x.ID == a_ID)) != null)
			{
				m_exclusions.Remove(exclusion);
				return;
			}

			if ((exclusion = m_oldExclusions.FirstOrDefault(x => x.ID == a_ID)) != null)
			{
				m_oldExclusions.Remove(exclusion);
			}
		}

		public void RemoveAllExclusions()
		{
			Verify();
			m_exclusions.Clear();
			m_oldExclusions.Clear();
		}

		#endregion

		/// <summary>
		/// Each called method runs Verify again, so read-only weeks throw at the first check.
		/// </summary>
		public void RemoveAll()
		{
			Verify();
			RemoveAllDays();
			RemoveAllExclusions();
		}

		#endregion

		#region Matken deled

		/// <summary>
		/// Lists current exclusions only; old ones are not written.
		/// </summary>
		public override String ToString()
		{
			var sb = new StringBuilder();
			sb.Append("TimeZoneInfo: " + ScheduledTimeZoneInfo?.Id);
			sb.Append($"{Environment.NewLine}IsReadOnly: {IsReadOnly}");

			if (m_days != null)
				m_days.ForEach(day => { sb.Append($"{Environment.NewLine}{day}"); });

			if (m_exclusions != null)
				m_exclusions.ForEach(exclusion => { sb.Append($"{Environment.NewLine}{exclusion}"); });

			return sb.ToString();
		}

		/// <summary>
		/// Searches from a_dateTime, converted into the schedule's zone, for the next change of
		/// working state. The direction of the first change found becomes the target. A change that
		/// is reversed within two minutes is skipped together with its reversal. Example: with a
		/// change to out of time at 12:00 and back to in time at 12:01, a search from 10:00 passes
		/// both and returns the next out-of-time change, such as 17:00. On failure or an exception,
		/// it returns false with MinValue, false, Guid.Empty and null.
		/// </summary>
		public bool TryGetNextChangeDateTime(DateTime a_dateTime,
		                                     out DateTime a_nextDateTime,
		                                     out bool a_changeReasonToInTime,
		                                     out Guid? a_exclusionID,
		                                     out ATScheduledExclusion a_exclusion,
		                                     IATLog a_log = null)
		{
			var log = Logger;
			if (a_log != null)
				log = a_log;

			a_nextDateTime = DateTime.MinValue;
			a_changeReasonToInTime = false;
			a_exclusionID = Guid.Empty;
			a_exclusion = null;

			var now1 = TimeZoneInfo.ConvertTime(a_dateTime, ScheduledTimeZoneInfo);
			log.TRACE($"TryGetNextChangeDateTime for {now1}...{Environment.NewLine}==========================================");
			bool res = false;

			var dateTime = DateTime.MinValue;
			var isInTime = false;
			ATScheduledExclusion exclusion = null;
			var nextDateTime = DateTime.MinValue;
			var isInTime2 = false;
			ATScheduledExclusion exclusion2 = null;
			var nextDateTime2 = DateTime.MinValue;
			var isInTime3 = false;
			ATScheduledExclusion exclusion3 = null;
			bool checkInTime = false;
			bool result = false;

			try
			{
				int i = 0;
				// Caps the number of skipped changes at 50, so the search stops even if every
				// change is quickly reversed.
				while (i < 50)
				{
					result = TryGetNextChangeImpl(now1, out nextDateTime, out isInTime2, out exclusion2, log, 0);
					if (!result)
						break;
					// The first result fixes which direction of change is being looked for.
					if (i == 0)
					{
						checkInTime = isInTime2;
					}

					if (checkInTime == isInTime2)
					{
						res = true;
						isInTime = isInTime2;
						dateTime = nextDateTime;
						exclusion = exclusion2;
					}
					else
					{
						// A change in the other direction, reached after skipping a short gap, is
						// passed over one second later.
						now1 = nextDateTime.AddSeconds(1);
						++i;
						continue;
					}

					now1 = nextDateTime;
					// Looks one second past the candidate. If another change follows within two
					// minutes, the pair counts as a short gap and the search resumes after it.
					if (TryGetNextChangeImpl(now1.AddSeconds(1), out nextDateTime2, out isInTime3, out exclusion3, log, 2))
						if (nextDateTime2 - nextDateTime < TimeSpan.FromMinutes(2))
						{
							now1 = nextDateTime2.AddSeconds(1);
							++i;
							continue;
						}

					break;
				}

				// If no candidate was recorded, these are the defaults set at the start, and the
				// method returns false.
				a_nextDateTime = dateTime;
				a_changeReasonToInTime = isInTime;
				a_exclusion = exclusion;
				a_exclusionID = Guid.Empty;
				if (exclusion != null)
					a_exclusionID = exclusion.ID;
				return res;
			}
			catch (Exception e)
			{
				log.ERROR(() => e);
			}

			return false;
		}

		/// <summary>
		/// Finds the next single change from a_dateTime. a_ident only labels the log lines.
		/// a_dateTime may not be more than one minute earlier than the current time in the
		/// schedule's zone.
		/// </summary>
		private bool TryGetNextChangeImpl(DateTime a_dateTime,
		                                  out DateTime a_nextDateTime,
		                                  out bool a_changeReasonToInTime,
		                                  out ATScheduledExclusion a_exclusion,
		                                  IATLog a_log = null,
		                                  int a_ident = 0)
		{
			var log = Logger;
			if (a_log != null)
				log = a_log;

			a_nextDateTime = DateTime.MinValue;
			a_changeReasonToInTime = false;
			a_exclusion = null;

			try
			{
				var dateTimeContext = a_dateTime;
				log.INFO(() => $"TryGetNextChangeImpl({a_ident}) a_dateTime:{dateTimeContext.ToString("dd.MM.yyyy HH:mm")} kind:{dateTimeContext.Kind}");

				log.TRACE(() => ToString());
				var now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, ScheduledTimeZoneInfo);
				var now0DateTimeKind = now.Kind;

				if (now - dateTimeContext > TimeSpan.FromMinutes(1))
				{
					log.ERROR($"TryGetNextChangeImpl({a_ident}) 'a_dateTime' is older then one minute!");
					return false;
				}

				// From here on, now is the requested moment. The DateTimeKind of the real current
				// time is kept for the dates built below.
				now = dateTimeContext;
				var today = DayOfWeekToATDaysOfWeek(now.DayOfWeek);
				var checkToday = today;

				ATScheduledExclusion exclusion = null;

				// With exclusions only, working time is the default. An exclusion start is
				// therefore a change to out of time, and its end is a change back to in time.
				if (m_days.Count == 0)
				{
					log.TRACE(() => "No days configured!");

					if (m_exclusions.Count == 0)
					{
						log.TRACE(() => "No exclusions configured!");
						return false;
					}

					log.TRACE(() => "TryGetExclutionForDate " + a_dateTime.ToString("dd.MM.yyyy HH:mm"));
					if (TryGetExclutionForDate(a_dateTime, out exclusion))
					{
						log.TRACE(() => $"Exclusion found: {exclusion}");
						// A multi-day exclusion ends at the end of its last day, when working time
						// resumes.
						if (exclusion.IsForMoreDays)
						{
							a_nextDateTime = exclusion.End.EndOfDay();
							a_changeReasonToInTime = true;
							a_exclusion = exclusion;
							return true;
						}

						// HandleWholeDayExclusion returns a non-null exclusion for any whole-day
						// exclusion, so this branch always returns.
						if (exclusion.IsForTheCompleteDay)
						{
							var (exclusion1, exclusionEnd, isReplacement) = HandleWholeDayExclusion(a_dateTime, exclusion, log, a_ident);
							if (exclusion1 != null)
							{
								a_nextDateTime = exclusionEnd;
								a_exclusion = exclusion1;
								a_changeReasonToInTime = isReplacement;
                        		return true;
							}
						}
						
						// A partial-day exclusion either lies ahead of a_dateTime or is in
						// progress. Once its end has passed, the search moves on to later
						// exclusions.
						if (a_dateTime < exclusion.Start)
						{
							a_nextDateTime = exclusion.Start;
							a_changeReasonToInTime = false;
							a_exclusion = exclusion;
							return true;
						}

						if (a_dateTime <= exclusion.End)
						{
							a_nextDateTime = exclusion.End;
							a_changeReasonToInTime = true;
							a_exclusion = exclusion;
							return true;
						}
					}

					log.TRACE(() => "TryGetNextExclutionForDate " + a_dateTime.ToString("dd.MM.yyyy HH:mm"));
					// Takes the exclusion with the earliest start after a_dateTime. Whole-day and
					// multi-day ones change state at the start of their first day.
					if (TryGetNextExclutionForDate(a_dateTime, out exclusion))
					{
						log.TRACE(() => $"Exclusion found: {exclusion}");
						if (exclusion.IsForMoreDays || exclusion.IsForTheCompleteDay)
						{
							a_nextDateTime = exclusion.Start.StartOfDay();
						}
						else
						{
							a_nextDateTime = exclusion.Start;
						}

						a_changeReasonToInTime = false;
						a_exclusion = exclusion;
						return true;
					}

					return false;
				}

				// Scans day by day for at most one full week, until today returns to checkToday. A
				// multi-day exclusion resets both values, which restarts the week-long scan after
				// its end.
				do
				{
					// The next weekday time is used only if no exclusion falls on that date.
					// Otherwise the exclusion decides below. A day without times is skipped unless
					// an exclusion starts on it, and the seconds of the returned time are always
					// zero.
					if (TryGetDay(DayOfWeekToATDaysOfWeek(now.DayOfWeek), out var days) && days.TryGetNextTime(now, out DateTime timeOfDay, out bool changeReasonToInTime))
					{
						a_nextDateTime = new DateTime(now.Year, now.Month, now.Day, timeOfDay.Hour, timeOfDay.Minute, 0, now0DateTimeKind);
						if (!TryGetExclutionForDate(a_nextDateTime, out exclusion))
						{
							a_changeReasonToInTime = changeReasonToInTime;
							return true;
						}
					}
					else if (!(TryGetExclutionForDate(now, out exclusion) && now.Date == exclusion.Start.Date))
					{
						// Only on the first day is now moved back to midnight, so every following
						// day is scanned from its start.
						if (checkToday == today)
							now = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, now0DateTimeKind);

						today = today.Increment();
						now = now.AddDays(1);
						continue;
					}

					// Jumps to the exclusion's last day. After the increment below, the scan goes
					// on from the day after it.
					if (exclusion.IsForMoreDays)
					{
						now = new DateTime(exclusion.End.Year, exclusion.End.Month, exclusion.End.Day, 0, 0, 0, now0DateTimeKind);
						today = DayOfWeekToATDaysOfWeek(now.DayOfWeek);
						checkToday = today;
					}
					else if (exclusion.IsForTheCompleteDay)
					{
						// Always returns for a whole-day exclusion, because
						// HandleWholeDayExclusion returns it non-null.
						var (exclusion1, exclusionEnd, isReplacement) = HandleWholeDayExclusion(now, exclusion, log, a_ident);
						if (exclusion1 != null)
						{
							a_exclusion = exclusion1;
							a_nextDateTime = exclusionEnd;
							a_changeReasonToInTime = isReplacement;
                        	return true;
						}

						now = new DateTime(exclusion.Start.Year, exclusion.Start.Month, exclusion.Start.Day, 0, 0, 0, now0DateTimeKind);
					}
					else
					{
						// The partial-day checks compare against the original a_dateTime, not the
						// scanned day.
						if (a_dateTime.Date < exclusion.Start.Date || a_dateTime.Date == exclusion.Start.Date && a_dateTime.TimeOfDay < exclusion.Start.TimeOfDay)
						{
							a_nextDateTime = exclusion.Start;
							a_changeReasonToInTime = false;
							a_exclusion = exclusion;
							return true;
						}

						if (a_dateTime.TimeOfDay < exclusion.End.TimeOfDay)
						{
							a_nextDateTime = exclusion.End;
							a_exclusion = exclusion;
							a_changeReasonToInTime = true;
							return true;
						}

						// The exclusion is over for this day, so the scan continues from the day
						// after its start date.
						now = new DateTime(exclusion.Start.Year, exclusion.Start.Month, exclusion.Start.Day, 0, 0, 0, now0DateTimeKind);
					}

					today = today.Increment();
					now = now.AddDays(1);
				} while (today != checkToday);

				return false;
			}
			catch (Exception e)
			{
				log.ERROR(e);
			}

			return false;
		}
		
		/// <summary>
		/// Whole-day exclusions only; for anything else it logs a warning and returns (null,
		/// MinValue, false). A replacement makes in time start at Start and end at End, and after
		/// End the next change is just past the start day. A non-replacement always reports a
		/// change to out of time. When dateTime lies after the start day, it still returns the
		/// exclusion, with MinValue.
		/// </summary>
		protected static (ATScheduledExclusion, DateTime, bool) HandleWholeDayExclusion(
			DateTime dateTime, ATScheduledExclusion a_exclusion, IATLog a_log = null, int a_ident=0)
		{
			var log = a_log.Verify();
			var nextDateTime = DateTime.MinValue;
			ATScheduledExclusion exclusion = null;
			bool changeReasonToInTime = false;

			if (a_exclusion == null)
				return (exclusion, nextDateTime, changeReasonToInTime);

			// IsReplacement is read here, but the replacement branch applies only to whole-day
			// exclusions.
			var isReplacement = a_exclusion.IsReplacement();
			if (a_exclusion.IsForTheCompleteDay)
			{
				log.TRACE($"HandleWholeDayExclusion({a_ident})({a_exclusion}) start with {dateTime}...");
				if (isReplacement)
				{
					if (dateTime < a_exclusion.Start)
					{
						nextDateTime = a_exclusion.Start;
						changeReasonToInTime = true;
						exclusion = a_exclusion;
					}
					else if (dateTime <= a_exclusion.End)
					{
						nextDateTime = a_exclusion.End;
						changeReasonToInTime = false;
						exclusion = a_exclusion;
					}
					else
					{
						nextDateTime = StartOfNextDay(a_exclusion.Start);
						changeReasonToInTime = true;
						exclusion = a_exclusion;
					}

					return (exclusion, nextDateTime, changeReasonToInTime);
				}

				changeReasonToInTime = false;
				exclusion = a_exclusion;
				if (dateTime <= a_exclusion.Start.StartOfDay())
				{
					// Früh morgens bzw. am Tag vor dem Urlaub
					nextDateTime = a_exclusion.Start;
				}
				else if (dateTime <= a_exclusion.Start.EndOfDay())
				{
					// Noch eingetragener Urlaub heute
					nextDateTime = a_exclusion.Start.EndOfDay();
				}

				return (exclusion, nextDateTime, changeReasonToInTime);
			}

			log.WARNING($"HandleWholeDayExclusion({a_ident})(Exclusion not for whole day) returning null.");
			return (null, DateTime.MinValue, false);
		}

		/// <summary>
		/// Returns the next day's midnight plus one second, with an unspecified DateTimeKind.
		/// Example: 14:30 on a day gives 00:00:01 on the following day.
		/// </summary>
		public static DateTime StartOfNextDay(DateTime now)
		{
			var c = new DateTime(now.Year, now.Month, now.Day);
			c = c.AddDays(1);
			c = c.AddSeconds(1); // gives the system one second to realize what day it is
			return c;
		}

		/// <summary>
		/// Returns this same instance when the zone already matches. Otherwise it returns a new
		/// week that is not read-only, or null after a logged exception.
		/// </summary>
		public ATScheduledWeek ConvertToTimeZoneInfo(TimeZoneInfo a_timeZoneInfo)
		{
			if (a_timeZoneInfo == null)
				throw new ArgumentNullException();

			if (a_timeZoneInfo.Equals(ScheduledTimeZoneInfo))
				return this;

			try
			{
				var result = this;
				// Between two non-UTC zones, it first goes through UTC with a shift equal to the
				// difference of the base offsets. Example: from +01:00 to +02:00, the shift is 60
				// − 120 = −60 minutes. Then the UTC week is converted to the target with no shift.
				if (!ScheduledTimeZoneInfo.Equals(TimeZoneInfo.Utc) && !a_timeZoneInfo.Equals(TimeZoneInfo.Utc))
				{
					var correctionFactorInMin = ScheduledTimeZoneInfo.BaseUtcOffset
					                                                 .TotalMinutes -
					                            a_timeZoneInfo.BaseUtcOffset
					                                          .TotalMinutes;
					result = ConvertToTimeZoneInfo(TimeZoneInfo.Utc, correctionFactorInMin);
				}

				return result.ConvertToTimeZoneInfo(a_timeZoneInfo, 0);
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
			}

			return null;
		}

		/// <summary>
		/// Compares base UTC offsets only, so two different zones with the same base offset count
		/// as equal.
		/// </summary>
		public bool EqualTimeZoneInfo(ATScheduledWeek a_scheduledWeek)
		{
			if (a_scheduledWeek == null)
				return false;

			if (a_scheduledWeek == this)
				return true;

			return ScheduledTimeZoneInfo.BaseUtcOffset == a_scheduledWeek.ScheduledTimeZoneInfo.BaseUtcOffset;
		}

		/// <summary>
		/// Compares entries position by position, so the same days in a different order count as
		/// unequal. Exceptions are logged and rethrown.
		/// </summary>
		public bool EqualDays(ATScheduledWeek a_scheduledWeek)
		{
			if (a_scheduledWeek == null)
				return false;

			if (a_scheduledWeek == this)
				return true;

			if (!(EqualTimeZoneInfo(a_scheduledWeek)))
				return false;

			if (Days.Count != a_scheduledWeek.Days.Count)
				return false;

			if (Days.Count > 0)
			{
				try
				{
					for (int i = 0; i < Days.Count; i++)
					{
						if (!Days[i].IsEquals(a_scheduledWeek.Days[i]))
							return false;
					}
				}
				catch (Exception e)
				{
					Logger.ERROR(e);
					throw;
				}
			}

			return true;
		}

		public bool EqualExclusions(ATScheduledWeek a_scheduledWeek)
		{
			if (a_scheduledWeek == null)
				return false;

			if (a_scheduledWeek == this)
				return true;

			if (!(EqualTimeZoneInfo(a_scheduledWeek)))
				return false;

			// Exclusions is rebuilt on every access here. Current and old entries are compared
			// position by position, and a null entry on either side makes the weeks unequal.
			if (Exclusions.Count != a_scheduledWeek.Exclusions.Count)
				return false;

			if (Exclusions.Count > 0)
			{
				try
				{
					for (int i = 0; i < Exclusions.Count; i++)
					{
						if (Exclusions[i] == null || a_scheduledWeek.Exclusions[i] == null)
							return false;

						if (!Exclusions[i].IsEquals(a_scheduledWeek.Exclusions[i]))
							return false;
					}
				}
				catch (Exception e)
				{
					Logger.ERROR(e);
					throw;
				}
			}

			return true;
		}

		/// <summary>
		/// Two weeks are equal only when days and exclusions both match, and both checks also
		/// require equal base offsets.
		/// </summary>
		public bool IsEqual(ATScheduledWeek a_week)
		{
			if (a_week == null)
				return false;

			try
			{
				if (!EqualDays(a_week) ||
				    !EqualExclusions(a_week))
					return false;
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
				throw;
			}

			return true;
		}

		#endregion

		#region private methods

		/// <summary>
		/// Shifts every time range by a_correctionFactorInMin, converts it, and moves or splits it
		/// when its date changes. The result goes through the public constructor, so the pieces are
		/// merged again there. Null lists are passed when there are no entries, and the constructor
		/// treats them as empty.
		/// </summary>
		private ATScheduledWeek ConvertToTimeZoneInfo(TimeZoneInfo a_timeZoneInfo, double a_correctionFactorInMin)
		{
			try
			{
				#region Convert ATScheduledDays

				List<ATScheduledDays> scheduledDaysList = null;
				List<ATScheduledExclusion> scheduledExclusionList = null;

				bool makeScheduledListList = true;
				foreach (var scheduledDays in m_days)
				{
					if (makeScheduledListList)
					{
						scheduledDaysList = new List<ATScheduledDays>();
						makeScheduledListList = false;
					}

					List<ATScheduledTime> newTimes = new List<ATScheduledTime>();
					foreach (var scheduledTime in scheduledDays.Times)
					{
						DateTime start = scheduledTime.Value.Start;
						DateTime end = scheduledTime.Value.End;

						// The shift is applied before the conversion, so it adds to the zone
						// difference.
						if (a_correctionFactorInMin != 0d)
						{
							start = start.AddMinutes(a_correctionFactorInMin);
							end = end.AddMinutes(a_correctionFactorInMin);
						}

						DateTime convertedStart;
						DateTime convertedEnd;
						// The conversion depends on the target and the DateTimeKind. A target of
						// UTC with a known Kind uses ConvertTimeToUtc. A UTC value is converted
						// from UTC. Anything else is converted from ScheduledTimeZoneInfo to the
						// target.
						if (a_timeZoneInfo.Equals(TimeZoneInfo.Utc) && start.Kind != DateTimeKind.Unspecified)
						{
							convertedStart = TimeZoneInfo.ConvertTimeToUtc(start);
							convertedEnd = TimeZoneInfo.ConvertTimeToUtc(end);
						}
						else if (start.Kind == DateTimeKind.Utc)
						{
							convertedStart = TimeZoneInfo.ConvertTimeFromUtc(start, a_timeZoneInfo);
							convertedEnd = TimeZoneInfo.ConvertTimeFromUtc(end, a_timeZoneInfo);
						}
						else
						{
							convertedStart = TimeZoneInfo.ConvertTime(start, ScheduledTimeZoneInfo, a_timeZoneInfo);
							convertedEnd = TimeZoneInfo.ConvertTime(end, ScheduledTimeZoneInfo, a_timeZoneInfo);
						}

						// When both ends fall on the previous date, the whole range moves to the
						// previous weekday.
						if (convertedStart.Date < start.Date &&
						    convertedEnd.Date < end.Date)
						{
							scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days.DayBevore(),
							                                          new List<ATScheduledTime>
							                                          {
								                                          new ATScheduledTime(convertedStart, convertedEnd)
							                                          }));
							continue;
						}

						// ATScheduledTime kann nur für ein Datum gelten, falls Anfang bzw. Ende auf verschiedene Tage umgerechnet wird
						if (convertedStart.Date < start.Date)
						{
							// Wenn der Anfang eines Time-Objektes auf den Vortag fällt,teilen wir das Objekt auf
							// -> an dem ursprünglichen Tag die Anfangszeit und am Vortag die Endzeit
							scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days.DayBevore(),
							                                          new List<ATScheduledTime>
							                                          {
								                                          new ATScheduledTime(convertedStart, convertedStart.Date.AddDays(1).AddMinutes(-1))
							                                          }));

							// Der Tag danach bekommt nur die Endzeit zugeordnet
							scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days,
							                                          new List<ATScheduledTime>
							                                          {
								                                          new ATScheduledTime(convertedEnd.Date, convertedEnd)
							                                          }));
						}
						else if (convertedEnd.Date > end.Date &&
						         convertedStart.Date > start.Date)
						{
							// Beginn und Ende fallen beide auf den nächsten Tag
							scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days.DayAfter(),
							                                          new List<ATScheduledTime>
							                                          {
								                                          new ATScheduledTime(convertedStart, convertedEnd)
							                                          }));
						}
						else if (convertedEnd.Date > end.Date)
						{
							// Wenn das Ende des Time-Objektes auf den nächsten Tag fällt
							scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days,
							                                          new List<ATScheduledTime>
							                                          {
								                                          new ATScheduledTime(convertedStart, convertedStart.Date.AddDays(1).AddMinutes(-1))
							                                          }));

							// The part after midnight goes to the following weekday, from 00:00 up
							// to the converted end.
							scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days.DayAfter(),
							                                          new List<ATScheduledTime>
							                                          {
								                                          new ATScheduledTime(convertedEnd.Date, convertedEnd)
							                                          }));
						}
						else
						{
							// Ranges whose dates did not change stay together on the original
							// weekdays.
							newTimes.Add(new ATScheduledTime(convertedStart, convertedEnd));
						}
					}

					if (newTimes.Count > 0)
					{
						scheduledDaysList.Add(new ATScheduledDays(scheduledDays.Days, newTimes));
					}
				}

				#endregion

				#region Convert ATScheduledExclusions

				// Exclusions convert themselves; the list is created only when there is at least
				// one.
				makeScheduledListList = true;
				foreach (var exclusion in m_exclusions)
				{
					if (makeScheduledListList)
					{
						scheduledExclusionList = new List<ATScheduledExclusion>();
						makeScheduledListList = false;
					}

					scheduledExclusionList.Add(exclusion.ConvertToTimeZoneInfo(a_timeZoneInfo, ScheduledTimeZoneInfo, a_correctionFactorInMin));
				}

				#endregion

				return new ATScheduledWeek(scheduledDaysList, scheduledExclusionList, false, a_timeZoneInfo);
			}
			catch (Exception e)
			{
				Logger.ERROR(e);
			}

			return null;
		}

		/// <summary>
		/// Fasst ATScheduledDays Objekte mit den gleichen Wochentagen und Zeiten zusammen. Unvollständig!
		/// </summary>
		private void MergeWeek()
		{
			// Step 1 collects, for every weekday, the times of all entries that contain it, as one
			// single-day entry per weekday. Step 2 joins neighbouring weekdays with equal times.
			// Example: entries Mon–Wed and Thu–Fri, both 08:00–17:00, become one Mon–Fri entry.
			if (m_days.Count == 0)
				return;

			// 1. IST try to create a set of days with non double days
			//    and the wright times (create new ScheduledDays objects
			SortedList<ATDaysOfWeek, ATScheduledDays> daysSorted = new SortedList<ATDaysOfWeek, ATScheduledDays>();
			ATOrderedDictionary<ATDaysOfWeek, ATScheduledDays> dictionary = new ATOrderedDictionary<ATDaysOfWeek, ATScheduledDays>();
			ATDaysOfWeek idx = ATDaysOfWeek.Unknown;
			ATScheduledDays scheduledDays;

			// idx starts at Unknown and moves on with Increment until Sunday has been handled.
			do
			{
				idx = idx.Increment();

				foreach (ATScheduledDays days in m_days)
				{
					if (((days.Days & idx) == ATDaysOfWeek.Unknown))
						continue;

					var toAdd = days.Clone();

					// A weekday found in several entries gets all of their times, combined through
					// AddOrUpdateTimes.
					if (dictionary.TryGetValue(idx, out ATScheduledDays foundDays))
					{
						foundDays.AddOrUpdateTimes(toAdd.Times.Values);
					}
					else
					{
						dictionary.Add(idx, new ATScheduledDays(idx, toAdd.Times.Values));
					}
				}
			} while (idx != ATDaysOfWeek.Sunday);

			// 2. Merge all days how have the same times together

			scheduledDays = null;
			List<ATScheduledDays> mergedList = new List<ATScheduledDays>();

			ATDaysOfWeek daysContext = ATDaysOfWeek.Unknown;
			foreach (var valuePair in dictionary)
			{
				if (scheduledDays != null)
				{
					// A weekday is joined to the current run only if it is exactly the next
					// weekday and its times are equal. A weekday with no times breaks the run, so
					// Mon and Wed alone stay two entries.
					if ((valuePair.Key == daysContext) &&
					    scheduledDays.ContainsEqualTimes(valuePair.Value.Times))
					{
						scheduledDays.AddDays(valuePair.Value.Days);
						daysContext = daysContext.Increment();
						continue;
					}
				}

				scheduledDays = valuePair.Value;
				daysContext = scheduledDays.Days;
				mergedList.Add(scheduledDays);

				daysContext = daysContext.Increment();
			}

			// The merged entries are new objects from step 1, so the original entries are
			// replaced, not changed.
			m_days.Clear();
			m_days.AddRange(mergedList);
		}

		/// <summary>
		/// Works on a copy because entries are removed while iterating. It leaves any exclusion
		/// alone that has not finished by the current time in the schedule's zone.
		/// </summary>
		private void MergeExclusions()
		{
			if (m_exclusions.Count == 0)
				return;

			var now = TimeZoneInfo.ConvertTime(DateTime.UtcNow, TimeZoneInfo.Utc, ScheduledTimeZoneInfo);
			var exclusions = m_exclusions.ToArray();
			foreach (var exclusion in exclusions)
			{
				// Whole-day exclusions count as running until their start date is past, and
				// multi-day ones until their end date is past.
				if (exclusion.IsForTheCompleteDay)
				{
					if (exclusion.Start.Date >= now.Date)
						continue;
				}

				if (exclusion.IsForMoreDays)
				{
					if (exclusion.End.Date >= now.Date)
						continue;
				}

				// Any other exclusion stays while now is not after both its start and its end.
				if (now <= exclusion.Start ||
				    now <= exclusion.End)
					continue;

				if (!exclusion.Annual)
				{
					// verschiebe in alte Liste und entferne aus der aktuellen Liste
					m_oldExclusions.Add(exclusion);
					m_exclusions.Remove(exclusion);
					continue;
				}

				// Verschiebe bis in den Bereich, vor jetzt
				int dif = now.Year - exclusion.Start.Year;

				// A whole-day or multi-day exclusion is shifted into the current year only, even
				// if that date is already behind now. A whole-day one gets MinValue as its end.
				if (exclusion.IsForTheCompleteDay)
				{
					exclusion.Update(exclusion.Name, exclusion.Description, exclusion.Annual, exclusion.Start.AddYears(dif), DateTime.MinValue);
				}
				else if (exclusion.IsForMoreDays)
				{
					exclusion.Update(exclusion.Name, exclusion.Description, exclusion.Annual, exclusion.Start.AddYears(dif), exclusion.End.AddYears(dif));
				}
				else
				{
					// A partial-day exclusion whose moved end is still past is moved one more year.
					// Example: an exclusion on 03.02 at 10:00 that is past in the current year goes
					// to the next year.
					if (exclusion.End.AddYears(dif) < now)
						dif++;
					exclusion.Update(exclusion.Name, exclusion.Description, exclusion.Annual, exclusion.Start.AddYears(dif), exclusion.End.AddYears(dif));
				}
			}
		}

		/// <summary>
		/// Every public mutator calls this first.
		/// </summary>
		private void Verify()
		{
			if (IsReadOnly)
				throw new InvalidOperationException("ATScheduledWeek is write-protected!");
		}

		/// <summary>
		/// Gibt eine CLONE zurück
		/// </summary>
		private bool TryGetTimeForDayOfWeek(DayOfWeek a_day, out List<ATScheduledTime> a_times)
		{
			// Only the first entry containing the weekday counts. After MergeWeek each weekday is
			// in at most one entry.
			ATDaysOfWeek weekOfDay = DayOfWeekToATDaysOfWeek(a_day);
			a_times = null;
			foreach (var days in Days)
			{
				if ((days.Days & weekOfDay) != ATDaysOfWeek.Unknown)
				{
					a_times = days.Times.Values.ToList();
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gibt den ersten Treffer am angefragten Datum zurück
		/// </summary>
		private bool TryGetExclutionForDate(DateTime a_date, out ATScheduledExclusion a_exclusion)
		{
			a_exclusion = null;
			if (m_exclusions.Count == 0)
				return false;

			// List order decides when several exclusions match. Multi-day ones match any date in
			// their span, and all others match only on their start date.
			foreach (ATScheduledExclusion exclusion in m_exclusions)
			{
				// spanne mehrere Tage
				if (exclusion.IsForMoreDays && a_date.Date >= exclusion.Start.Date && a_date.Date <= exclusion.End.Date)
				{
					a_exclusion = exclusion;
					return true;
				}
				
				// ganzer Tag genau an diesem Tag
				if (a_date.Date == exclusion.Start.Date)
				{
					a_exclusion = exclusion;
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Gibt die nächste Ausnahme nach dem angefragten Zeitpunkt zurück
		/// </summary>
		private bool TryGetNextExclutionForDate(DateTime a_date, out ATScheduledExclusion a_exclusion)
		{
			a_exclusion = null;
			if (m_exclusions.Count == 0)
				return false;

			ATScheduledExclusion nextExclusion = null;
			foreach (ATScheduledExclusion exclusion in m_exclusions)
			{
				// Exclusions already started at a_date are ignored. Among later ones, the earliest
				// start wins, and on equal starts the first in list order stays.
				if (exclusion.Start <= a_date)
					continue;

				if (nextExclusion == null)
				{
					nextExclusion = exclusion; // first not found value
				}
				else
				{
					if (exclusion.Start < nextExclusion.Start)
						nextExclusion = exclusion;
				}
			}

			if (nextExclusion != null)
			{
				a_exclusion = nextExclusion;
				return true;
			}

			return false;
		}

		private bool TryGetDay(ATDaysOfWeek a_daysOfWeek, out ATScheduledDays a_days)
		{
			a_days = null;

			if (a_daysOfWeek == ATDaysOfWeek.Unknown)
				return false;

			foreach (var days in m_days)
			{
				// Any overlap of flags counts, so a combined a_daysOfWeek value matches the first
				// entry sharing one of its days.
				if ((days.Days & a_daysOfWeek) != ATDaysOfWeek.Unknown)
				{
					a_days = days.Clone();
					return true;
				}
			}

			return false;
		}

		private static ATDaysOfWeek DayOfWeekToATDaysOfWeek(DayOfWeek a_day)
		{
			switch (a_day)
			{
				case DayOfWeek.Monday: return ATDaysOfWeek.Monday;
				case DayOfWeek.Tuesday: return ATDaysOfWeek.Tuesday;
				case DayOfWeek.Wednesday: return ATDaysOfWeek.Wednesday;
				case DayOfWeek.Thursday: return ATDaysOfWeek.Thursday;
				case DayOfWeek.Friday: return ATDaysOfWeek.Friday;
				case DayOfWeek.Saturday: return ATDaysOfWeek.Saturday;
				case DayOfWeek.Sunday: return ATDaysOfWeek.Sunday;
				// Every named DayOfWeek value has its own case, so this is reached only for values
				// outside the enum.
				default:
				{
					return ATDaysOfWeek.Monday;
				}
			}
		}

		#endregion
	}
}
