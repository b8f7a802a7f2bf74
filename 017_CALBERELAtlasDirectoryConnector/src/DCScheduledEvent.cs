using CALBEREL.Atlas.DirectoryConnector;
using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Scheduled event of one connector.
	/// </summary>
	public class DCScheduledEvent
	{
		/// <summary>
		/// One possible action to be triggered by an event.
		/// </summary>
		public enum Actions {
			Dummy,
			Start,
			Stop,
			Cycle
		}

		//Event is only checked if last checked time has been passed for at least one min.
		private int m_lastCheckedMinute = 0;
		private DateTime m_eventTime;
		private DCScheduledEvent.Actions m_action;
		private bool m_valid = true;

		/// <summary>
		/// Create a scheduled event on sunday, 0:00, with the specified action
		/// </summary>
		/// <param name="a_action">with "Start" the event triggers the start of a connector; 
		///with "Stop" the event triggers the stop of a connector; 
		///with "Cycle" the event triggers the run of a connector</param>
		public DCScheduledEvent(DCScheduledEvent.Actions a_action)
		{
			// Goes through the string constructor so that day, hour and minute parsing lives in
			// one place.
			DCScheduledEvent help = new DCScheduledEvent("sun", "0", "0", a_action.ToString());
			m_action = help.Action;
			m_eventTime = help.EventTime;
			m_lastCheckedMinute = help.m_lastCheckedMinute;
		}

		public DCScheduledEvent(String a_action)
		{
			DCScheduledEvent help = new DCScheduledEvent("sun", "0", "0", a_action);
			m_action = help.Action;
			m_eventTime = help.EventTime;
			m_lastCheckedMinute = help.m_lastCheckedMinute;
		}

		/// <summary>
		/// Create a scheduled event
		/// </summary>
		/// <param name="a_day">day of execution</param>
		/// <param name="a_hour">hour of execution (0-23)</param>
		/// <param name="a_minute">minute of execution (0-59)</param>
		/// <param name="a_action">with "Start" the event triggers the start of a connector; 
		///with "Stop" the event triggers the stop of a connector; 
		///with "Cycle" the event triggers the run of a connector</param>
		public DCScheduledEvent(string a_day, string a_hour, string a_minute, DCScheduledEvent.Actions a_action)
		{
			DCScheduledEvent help = new DCScheduledEvent(a_day, a_hour, a_minute, a_action.ToString());
			m_action = help.Action;
			m_eventTime = help.EventTime;
			m_lastCheckedMinute = help.m_lastCheckedMinute;
		}


		/// <summary>
		/// Create a scheduled event
		/// </summary>
		/// <param name="a_day">day of execution</param>
		/// <param name="a_hour">hour of execution (0-23)</param>
		/// <param name="a_minute">minute of execution (0-59)</param>
		/// <param name="a_action">with "Start" the event triggers the start of a connector; 
		///with "Stop" the event triggers the stop of a connector; 
		///with "Cycle" the event triggers the run of a connector</param>
		public DCScheduledEvent(string a_day, string a_hour, string a_minute, string a_action)
		{
			// 1 Sep 2002 is a Sunday, so adding the day index 0..6 gives the matching DayOfWeek.
			// Example: "tue" gives 3 Sep 2002, a Tuesday.
			DateTime help = new DateTime(2002,9,1,0,0,0,0, DateTimeKind.Utc);
			int _inHelp;
			int _Hour = 0;
			int _Minute = 0;

			// English and German names and abbreviations plus digits are accepted, compared in
			// lower case.
			switch (a_day.ToLower())
			{
				case "sun": 
				case "sunday":
				case "so":
                case "sonntag":
                case "0":
					_inHelp = 0; break;

				case "mon":
				case "montag":
				case "monday":
				case "mo":
                case "1":
					_inHelp = 1; break;

				case "tue":
                case "di":
                case "tuesday":
				case "dienstag":
				case "2":
					_inHelp = 2; break;

				case "wed":
				case "mi":
				case "mittwoch":
				case "wednesday":
				case "3":
					_inHelp = 3; break;

				case "thu":
				case "do":
				case "thursday":
                case "donnerstag":
				case "4":
					_inHelp = 4; break;

				case "fri":
                case "friday":
				case "fr":
                case "freitag":
				case "5":
					_inHelp = 5; break;

				case "sat":
				case "sa":
				case "samstag":
				case "saturday":
				case "6":
					_inHelp = 6; break;

                // "once" adds 7 days, which lands on Sunday again; by DayOfWeek alone it cannot be
                // told apart from Sunday.
                case "once": _inHelp = 7; break;

				default:
					throw new DCInvalidDayException("ActiveDirectory",a_day);
			}

			help = help.AddDays((double)_inHelp);

			//Parse hour
			try {
                (_Hour) = Convert.ToInt32(a_hour);
			}
			catch (Exception e) 
			{
				Debug.WriteLine(e.Message);
				throw new DCInvalidHourException("AD",a_hour);
			}
			if (_Hour < 0) throw new DCInvalidHourException("AD",a_hour);
			if (_Hour > 23) throw new DCInvalidHourException("AD",a_hour);
			help = help.AddHours(_Hour);

            try
            {
                _inHelp = Convert.ToInt32(a_minute);
            }
            catch { throw new DCInvalidMinuteException("AD", a_minute); }
			if (_inHelp < 0) throw new DCInvalidMinuteException("AD",a_minute);
			if (_inHelp > 59) throw new DCInvalidMinuteException("AD",a_minute);
			help = help.AddMinutes(_inHelp);

			// Set to one less than the event minute, so the first Activate at that minute does not
			// see it as already handled. Example: minute 0 gives -1.
			m_lastCheckedMinute = --_inHelp;

			m_eventTime = help;


            // An unknown action leaves m_action at its default, Dummy, without throwing.
            switch (a_action.ToLower())
            {
                case "cycle":
                    m_action = DCScheduledEvent.Actions.Cycle;
                    break;

                case "dummy":
                    m_action = DCScheduledEvent.Actions.Dummy;
                    break;


                case "start":
                    m_action = DCScheduledEvent.Actions.Start;
                    break;

                case "stop":
                    m_action = DCScheduledEvent.Actions.Stop;
                    break;
            }
        }



		/// <summary>
		/// Check if event should be activated.
		/// That's the case if the day matches and the last check has been more than one minute ago.
		/// </summary>
		/// <returns>true if event should be activated.</returns>
		public Boolean Activate(DateTime a_referenceDate)
		{
			if (!this.Valid) return false;

			// Any minute other than the last fired one resets the marker, so the event can fire
			// again on a later week.
			if (m_lastCheckedMinute != a_referenceDate.Minute) 
			{
				m_lastCheckedMinute = a_referenceDate.Minute - 1;
			}
			if (this.EventTime.DayOfWeek   != a_referenceDate.DayOfWeek)   return false;
			if (this.EventTime.Hour        != a_referenceDate.Hour)        return false;
			if (this.EventTime.Minute      != a_referenceDate.Minute)      return false;
			
			// Stops a second fire when Activate is called again within the same minute.
			if (m_lastCheckedMinute == a_referenceDate.Minute) return false;
			m_lastCheckedMinute = a_referenceDate.Minute;
			return true;
		} //Activate

		#region ReadOnlyProperties

		/// <summary>
		/// Helper datetime to prepare activate time.
		/// </summary>
		public DateTime EventTime
		{
			get {return m_eventTime;}
		}


		public DayOfWeek  Day
		{
			get {return m_eventTime.DayOfWeek; }
		}

		public int Hour 
		{
			get {return m_eventTime.Hour; }
		}

		public int Minute 
		{
			get {return m_eventTime.Minute; }
		}

		public DCScheduledEvent.Actions  Action 
		{
			get {return m_action; }
		}

		public bool Valid 
		{
			get {return m_valid; }
		}
		#endregion	//ReadOnlyProperties
	} //DCScheduledEvent
} //Namespace
