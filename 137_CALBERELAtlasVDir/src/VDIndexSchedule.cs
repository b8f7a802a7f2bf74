/*
 * Holds a weekly indexing schedule and computes its next run time from the local clock. The
 * schedule is made of weekday flags, a daily window from StartTime to EndTime, and a repeat
 * interval in minutes. NextRunTime first checks RunToday for a slot left today; when there is
 * none, it adds DaysToWait to today's start time. The schedule round-trips through binary
 * serialization, via GetObjectData and the internal constructor, and through XML, via
 * CreateConfigXml and CreateFromXml, which use matching element names. Unknown child elements,
 * such as the ExpirationInterval added by the private address book config, are ignored on parsing.
 */
using System;
using System.Xml.Linq;
using System.Runtime.Serialization;
namespace CALBEREL.Atlas.VDir
{
	[Serializable]
	public class VDIndexSchedule : ISerializable
	{
		//
		// Class Constructor
		//
		public VDIndexSchedule()
		{
			// Defaults make the schedule run on every weekday across the whole day (00:00 to
			// 24:00), once every 60 minutes.
			StartTime = new TimeSpan( 0, 0, 0 );
			EndTime = new TimeSpan( 24, 0, 0 );
			Monday = true;
			Tuesday = true;
			Wednesday = true;
			Thursday = true;
			Friday = true;
			Saturday = true;
			Sunday = true;
			MinutesInterval = 60;
			// LastIndexUpdate starts at the construction time, not at DateTime.MinValue.
			LastIndexUpdate = DateTime.Now;
		}

		//
		// Class Constructor ( Deserialization )
		//
		internal VDIndexSchedule( SerializationInfo info, StreamingContext context )
			: this()
		{
			// The chained default constructor runs first, so any value not read here keeps its
			// default. The catch swallows a missing or mistyped entry and leaves that entry and
			// every one after it at its default; for example, a missing "MinutesInterval" leaves
			// MinutesInterval at 60 and LastIndexUpdate at construction time.
			try
			{
				StartTime = (TimeSpan)info.GetValue( "StartTime", typeof( TimeSpan ) );
				EndTime = (TimeSpan)info.GetValue( "EndTime", typeof( TimeSpan ) );
				Monday = info.GetBoolean( "Monday" );
				Tuesday = info.GetBoolean( "Tuesday" );
				Wednesday = info.GetBoolean( "Wednesday" );
				Thursday = info.GetBoolean( "Thursday" );
				Friday = info.GetBoolean( "Friday" );
				Saturday = info.GetBoolean( "Saturday" );
				Sunday = info.GetBoolean( "Sunday" );
				MinutesInterval = info.GetInt32( "MinutesInterval" );
				LastIndexUpdate = info.GetDateTime( "LastIndexUpdate" );
			}
			catch
			{
				// nothing
			}
		}

		#region ISerializable members
		/// <summary>
		/// Key names written here must match those read in the deserialization constructor; a
		/// failing AddValue is swallowed and the remaining values are not written.
		/// </summary>
		public void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			try
			{
				info.AddValue( "StartTime", StartTime );
				info.AddValue( "EndTime", EndTime );
				info.AddValue( "Monday", Monday );
				info.AddValue( "Tuesday", Tuesday );
				info.AddValue( "Wednesday", Wednesday );
				info.AddValue( "Thursday", Thursday );
				info.AddValue( "Friday", Friday );
				info.AddValue( "Saturday", Saturday );
				info.AddValue( "Sunday", Sunday );
				info.AddValue( "MinutesInterval", MinutesInterval );
				info.AddValue( "LastIndexUpdate", LastIndexUpdate );
			}
			catch
			{
				// nothing
			}
		}
		#endregion

		//
		// Properties
		//
		/// <summary>
		/// start time
		/// </summary>
		public TimeSpan StartTime { get; set; }

		/// <summary>
		/// end time
		/// </summary>
		public TimeSpan EndTime { get; set; }

		/// <summary>
		/// true : run on Mondays
		/// </summary>
		public bool Monday { get; set; }

		/// <summary>
		/// true : run on Tuesdays
		/// </summary>
		public bool Tuesday { get; set; }

		/// <summary>
		/// true : run on Wednesdays
		/// </summary>
		public bool Wednesday { get; set; }

		/// <summary>
		/// true : run on Thursdays
		/// </summary>
		public bool Thursday { get; set; }

		/// <summary>
		/// true : run on Fridays
		/// </summary>
		public bool Friday { get; set; }

		/// <summary>
		/// true : run on Saturdays
		/// </summary>
		public bool Saturday { get; set; }

		/// <summary>
		/// true : run on Sundays
		/// </summary>
		public bool Sunday { get; set; }

		/// <summary>
		/// runs every MinutesInterval
		/// </summary>
		public int MinutesInterval { get; set; }

		/// <summary>
		/// Stored and serialized but not read by NextRunTime.
		/// </summary>
		public DateTime LastIndexUpdate { get; set; }

		public virtual DateTime NextRunTime
		{
			get
			{
				DateTime currentTime = DateTime.Now;

				// On an enabled day, the start time is returned if it has not passed. Inside the
				// window with a nonzero interval, the first interval slot not before now is
				// returned if it does not pass EndTime. Every other case falls through to the next
				// enabled day.
				if ( RunToday == true )
				{
					// Seconds are compared here, but milliseconds of StartTime are dropped from
					// the returned value.
					if ( currentTime.TimeOfDay.CompareTo( StartTime ) < 0 )
					{
						// we are before start time, return our start time today
						return new DateTime( currentTime.Year, currentTime.Month, currentTime.Day, StartTime.Hours, StartTime.Minutes, StartTime.Seconds );
					}
					else if ( ( currentTime.TimeOfDay.CompareTo( EndTime ) < 0 ) && ( MinutesInterval != 0 ) )
					{
						// we are after the start time, before the end time, and we run multiple times
						// so calculate when the next interval will be
						TimeSpan nextTime = StartTime;
						// Steps from StartTime in MinutesInterval increments until reaching or
						// passing now; for example, StartTime 08:00, interval 60 and now 10:15
						// give 08:00, 09:00, 10:00, then 11:00.
						while ( nextTime.CompareTo( currentTime.TimeOfDay ) < 0 )
							nextTime = nextTime.Add( TimeSpan.FromMinutes( MinutesInterval ) );

						// A slot exactly at EndTime still counts, so an EndTime of 24:00 allows a
						// slot at midnight.
						if ( nextTime.CompareTo( EndTime ) <= 0 )
						{
							// next time happens before the end time, so return it
							DateTime theNextTime = new DateTime( currentTime.Year, currentTime.Month, currentTime.Day, nextTime.Hours, nextTime.Minutes, nextTime.Seconds );
							// Hours only holds the 0-23 part, so a slot at or beyond 24:00 is
							// moved to the next date here; 24:00 gives Days 1 and Hours 0, which
							// is tomorrow at 00:00.
							theNextTime = theNextTime.AddDays( nextTime.Days );
							return theNextTime;
						}
					}
				}

				// either we already ran today or we never run on this day, return the next day time
				DateTime nextDayTime = new DateTime( currentTime.Year, currentTime.Month, currentTime.Day, StartTime.Hours, StartTime.Minutes, StartTime.Seconds );
				// Uses today's date plus the days to the next enabled weekday. With no weekday
				// enabled, DaysToWait is 0, so today's start time is returned even when it has
				// already passed.
				nextDayTime = nextDayTime.AddDays( DaysToWait );
				return nextDayTime;
			}
		}

		/// <summary>
		/// true : we run today at some point
		/// </summary>
		private bool RunToday
		{
			get
			{
				DateTime currentTime = DateTime.Now;

				// True only when the flag for today's local weekday is set.
				if ( ( Monday == true && currentTime.DayOfWeek == DayOfWeek.Monday ) ||
					( Tuesday == true && currentTime.DayOfWeek == DayOfWeek.Tuesday ) ||
					( Wednesday == true && currentTime.DayOfWeek == DayOfWeek.Wednesday ) ||
					( Thursday == true && currentTime.DayOfWeek == DayOfWeek.Thursday ) ||
					( Friday == true && currentTime.DayOfWeek == DayOfWeek.Friday ) ||
					( Saturday == true && currentTime.DayOfWeek == DayOfWeek.Saturday ) ||
					( Sunday == true && currentTime.DayOfWeek == DayOfWeek.Sunday ) )
				{
					// we run today
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Number of days from today to the next enabled weekday, scanning forward in weekday order
		/// and wrapping round the week.
		/// </summary>
		private int DaysToWait
		{
			get
			{
				DateTime currentTime = DateTime.Now;
				// Each case checks the following days in order, so the first set flag wins; for
				// example, on Friday with only Monday and Wednesday set the result is 3. Today's
				// own flag is checked last and gives 7, the same weekday next week.
				switch ( currentTime.DayOfWeek )
				{
					case DayOfWeek.Monday:
					{
						if ( Tuesday == true )
						{
							return 1;
						}
						else if ( Wednesday == true )
						{
							return 2;
						}
						else if ( Thursday == true )
						{
							return 3;
						}
						else if ( Friday == true )
						{
							return 4;
						}
						else if ( Saturday == true )
						{
							return 5;
						}
						else if ( Sunday == true )
						{
							return 6;
						}
						else if ( Monday == true )
						{
							return 7;
						}
						break;
					}
					case DayOfWeek.Tuesday:
					{
						if ( Wednesday == true )
						{
							return 1;
						}
						else if ( Thursday == true )
						{
							return 2;
						}
						else if ( Friday == true )
						{
							return 3;
						}
						else if ( Saturday == true )
						{
							return 4;
						}
						else if ( Sunday == true )
						{
							return 5;
						}
						else if ( Monday == true )
						{
							return 6;
						}
						else if ( Tuesday == true )
						{
							return 7;
						}
						break;
					}
					case DayOfWeek.Wednesday:
					{
						if ( Thursday == true )
						{
							return 1;
						}
						else if ( Friday == true )
						{
							return 2;
						}
						else if ( Saturday == true )
						{
							return 3;
						}
						else if ( Sunday == true )
						{
							return 4;
						}
						else if ( Monday == true )
						{
							return 5;
						}
						else if ( Tuesday == true )
						{
							return 6;
						}
						else if ( Wednesday == true )
						{
							return 7;
						}
						break;
					}
					case DayOfWeek.Thursday:
					{
						if ( Friday == true )
						{
							return 1;
						}
						else if ( Saturday == true )
						{
							return 2;
						}
						else if ( Sunday == true )
						{
							return 3;
						}
						else if ( Monday == true )
						{
							return 4;
						}
						else if ( Tuesday == true )
						{
							return 5;
						}
						else if ( Wednesday == true )
						{
							return 6;
						}
						else if ( Thursday == true )
						{
							return 7;
						}
						break;
					}
					case DayOfWeek.Friday:
					{
						if ( Saturday == true )
						{
							return 1;
						}
						else if ( Sunday == true )
						{
							return 2;
						}
						else if ( Monday == true )
						{
							return 3;
						}
						else if ( Tuesday == true )
						{
							return 4;
						}
						else if ( Wednesday == true )
						{
							return 5;
						}
						else if ( Thursday == true )
						{
							return 6;
						}
						else if ( Friday == true )
						{
							return 7;
						}
						break;
					}
					case DayOfWeek.Saturday:
					{
						if ( Sunday == true )
						{
							return 1;
						}
						else if ( Monday == true )
						{
							return 2;
						}
						else if ( Tuesday == true )
						{
							return 3;
						}
						else if ( Wednesday == true )
						{
							return 4;
						}
						else if ( Thursday == true )
						{
							return 5;
						}
						else if ( Friday == true )
						{
							return 6;
						}
						else if ( Saturday == true )
						{
							return 7;
						}
						break;
					}
					case DayOfWeek.Sunday:
					{
						if ( Monday == true )
						{
							return 1;
						}
						else if ( Tuesday == true )
						{
							return 2;
						}
						else if ( Wednesday == true )
						{
							return 3;
						}
						else if ( Thursday == true )
						{
							return 4;
						}
						else if ( Friday == true )
						{
							return 5;
						}
						else if ( Saturday == true )
						{
							return 6;
						}
						else if ( Sunday == true )
						{
							return 7;
						}
						break;
					}
				}

				// Reached only when no weekday flag is set.
				return 0;
			}
		}

		/// <summary>
		/// Builds an IndexSchedule element with one child per property, under the names
		/// CreateFromXml reads.
		/// </summary>
		public XElement CreateConfigXml()
		{
			XElement configXml = new XElement( "IndexSchedule" );

			configXml.Add( new XElement( "Monday", Monday ) );
			configXml.Add( new XElement( "Tuesday", Tuesday ) );
			configXml.Add( new XElement( "Wednesday", Wednesday ) );
			configXml.Add( new XElement( "Thursday", Thursday ) );
			configXml.Add( new XElement( "Friday", Friday ) );
			configXml.Add( new XElement( "Saturday", Saturday ) );
			configXml.Add( new XElement( "Sunday", Sunday ) );
			// TimeSpan.ToString writes forms such as "08:00:00", or "1.00:00:00" for 24 hours,
			// which TimeSpan.Parse in CreateFromXml reads back.
			configXml.Add( new XElement( "StartTime", StartTime.ToString() ) );
			configXml.Add( new XElement( "EndTime", EndTime.ToString() ) );
			configXml.Add( new XElement( "MinutesInterval", MinutesInterval ) );
			configXml.Add( new XElement( "LastIndexUpdate", LastIndexUpdate ) );

			return configXml;
		}

		/// <summary>
		/// Starts from a default schedule and overwrites only the values whose child elements
		/// exist, so a missing element keeps its default. A present element whose value does not
		/// parse throws instead of being skipped.
		/// </summary>
		public static VDIndexSchedule CreateFromXml( XElement a_configXml )
		{
			VDIndexSchedule indexSchedule = new VDIndexSchedule();

			// Monday
			XElement monday = a_configXml.Element( "Monday" );
			if ( monday != null )
			{
				indexSchedule.Monday = Convert.ToBoolean( monday.Value );
			}

			// Tuesday
			XElement tuesday = a_configXml.Element( "Tuesday" );
			if ( tuesday != null )
			{
				indexSchedule.Tuesday = Convert.ToBoolean( tuesday.Value );
			}

			// Wednesday
			XElement wednesday = a_configXml.Element( "Wednesday" );
			if ( wednesday != null )
			{
				indexSchedule.Wednesday = Convert.ToBoolean( wednesday.Value );
			}

			// Thursday
			XElement thursday = a_configXml.Element( "Thursday" );
			if ( thursday != null )
			{
				indexSchedule.Thursday = Convert.ToBoolean( thursday.Value );
			}

			// Friday
			XElement friday = a_configXml.Element( "Friday" );
			if ( friday != null )
			{
				indexSchedule.Friday = Convert.ToBoolean( friday.Value );
			}

			// Saturday
			XElement saturday = a_configXml.Element( "Saturday" );
			if ( saturday != null )
			{
				indexSchedule.Saturday = Convert.ToBoolean( saturday.Value );
			}

			// Sunday
			XElement sunday = a_configXml.Element( "Sunday" );
			if ( sunday != null )
			{
				indexSchedule.Sunday = Convert.ToBoolean( sunday.Value );
			}

			// StartTime
			XElement startTime = a_configXml.Element( "StartTime" );
			if ( startTime != null )
			{
				indexSchedule.StartTime = TimeSpan.Parse( startTime.Value );
			}

			// EndTime
			XElement endTime = a_configXml.Element( "EndTime" );
			if ( endTime != null )
			{
				indexSchedule.EndTime = TimeSpan.Parse( endTime.Value );
			}

			// MinutesInterval
			XElement minutesInterval = a_configXml.Element( "MinutesInterval" );
			if ( minutesInterval != null )
			{
				indexSchedule.MinutesInterval = Convert.ToInt32( minutesInterval.Value );
			}

			// LastIndexUpdate
			XElement lastIndexUpdate = a_configXml.Element( "LastIndexUpdate" );
			if ( lastIndexUpdate != null )
			{
				// Convert.ToDateTime parses the text with the current culture.
				indexSchedule.LastIndexUpdate = Convert.ToDateTime( lastIndexUpdate.Value );
			}

			return indexSchedule;
		}
	}
}
