using CALBEREL.Atlas.Resource;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Timers;


namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Zeitsteuerung für Cron.
	/// </summary>
	public class DCEvents
	{
		private IConnector m_connector4Timer;

		/// <summary>
		/// Keyed by each event's EventTime, so there is at most one event per weekday, hour and
		/// minute.
		/// </summary>
		internal SortedList m_ScheduledEvents;
		System.Timers.Timer m_scheduleTimer = new System.Timers.Timer();
		private object m_lockActive = 1;

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_connector"></param>
		public DCEvents(IConnector a_connector)
		{
			m_ScheduledEvents = new SortedList();
			m_connector4Timer = a_connector;
		}

		/// <summary>
		/// 
		/// </summary>
		public SortedList ScheduledEvents
		{
			get
			{
				return m_ScheduledEvents;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		public void DeInitializeScheduler()
		{
			m_scheduleTimer.Enabled = false;
			m_scheduleTimer.Elapsed -= new ElapsedEventHandler(DoScheduledActions);
		}


		/// <summary>
		/// Connector für Zeitsteuerung bekannt geben
		/// 
		/// Diese Routine sollte immer dann aufgerufen werden, wenn der Wizzard einen neuen Konnektor haben will.
		/// Hierbei ist es egal, ob in diesem Falle ein Undo durchgeführt wird oder ein neuer Konnektor hinzugefügt 
		/// wird oder ein alter Konnektor geändert wurde.
		/// Es wird also SET auf einer Prpoperty des Konnektors aufgerufen (Registrierung des neuen Konnektors) und der 
		/// Konnektor befindet sich im Modus StateConfigured
		/// </summary>
		/// <param name="a_connector"></param>
		public void InitializeScheduler(IConnector a_connector)
		{
			// The wizard's temporary connector never gets a timer.
			if (a_connector.Guid != new ATGuid(DCCltDefines.TemporaryGuidForWizard))
			{
				m_connector4Timer = a_connector;
				// The interval is shorter than a minute, so every minute of the clock sees at
				// least one tick.
				m_scheduleTimer.Interval = 45000; // 45 Sekunden 
				m_scheduleTimer.AutoReset = true;
				m_scheduleTimer.Enabled = true;
				// add event listener
				m_scheduleTimer.Elapsed -= new ElapsedEventHandler(DoScheduledActions);
				m_scheduleTimer.Elapsed += new ElapsedEventHandler(DoScheduledActions);
			}
		}

		/// <summary>
		/// Returns the soonest upcoming valid event, counting from the current weekday, hour and
		/// minute and wrapping past the end of the week; returns null when no event is valid.
		/// </summary>
		public DCScheduledEvent GetNextEvent()
		{
			DCScheduledEvent nextEventGreaterThanNow = null;
			// This event is built only to get an EventTime for "now" in the same form as the
			// stored events, so the two compare directly.
			DCScheduledEvent current = new DCScheduledEvent(DateTime.Now.DayOfWeek.ToString(), DateTime.Now.Hour.ToString(), DateTime.Now.Minute.ToString(), DCScheduledEvent.Actions.Dummy);
			DateTime now = current.EventTime;

			IList a_events = m_ScheduledEvents.GetValueList();

			for (int i = 0; i < m_ScheduledEvents.Count; i++)
			{
				current = (DCScheduledEvent)a_events[i];
				if (current.Valid)
				{
					if (nextEventGreaterThanNow == null)
						nextEventGreaterThanNow = current;

					DateTime eventTime = current.EventTime;
					DateTime definedEvent = nextEventGreaterThanNow.EventTime;

					// Events at or before now are pushed one week ahead. For example, at Wednesday
					// 10:00 a Monday 08:00 event counts as next Monday, which is later than a
					// Thursday 09:00 event.
					if (eventTime <= now)
						eventTime = eventTime.AddDays(7); // da wann anderes wichtig ist keine fehlerprüfung
					if (definedEvent <= now)
						definedEvent = definedEvent.AddDays(7); // da wann anderes wichtig ist keine fehlerprüfung

					if (eventTime < definedEvent)
						nextEventGreaterThanNow = current;

				}
			}

			return nextEventGreaterThanNow;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_source"></param>
		/// <param name="e"></param>
		private void DoScheduledActions(Object a_source, ElapsedEventArgs e)
		{
			{
				// Ticks only start anything while the connector is in Configured or Schedule mode.
				if ( m_connector4Timer.Mode == ConnectorMode.Configured || m_connector4Timer.Mode == ConnectorMode.Schedule )
				{
					// Herausfinden, in welcher Zeitparzelle wir stehen
					DateTime currentTime = DateTime.Now;
					IList a_events = m_ScheduledEvents.GetValueList();

					for (int i = 0; i < m_ScheduledEvents.Count; i++)
					{
						DCScheduledEvent scheduledEvent = (DCScheduledEvent)a_events[i];

						if (scheduledEvent.Activate(currentTime) == true)
						{
							// Herausfinden, welche Aktion wir ausführen müssen
							switch (scheduledEvent.Action)
							{
								// Only Cycle goes on to start a sync. Every other action skips the
								// event.
								case DCScheduledEvent.Actions.Dummy  : continue;
								case DCScheduledEvent.Actions.Start  : continue;
								case DCScheduledEvent.Actions.Stop   : continue;
								case DCScheduledEvent.Actions.Cycle  : break;
								default                              : continue;
							}
							{
								String msg = "Actions.Cycle Scheduled für Konnektor " + m_connector4Timer.Name + " (" + m_connector4Timer.Guid.ToString() + ")";
								Debug.WriteLine(msg);
							}
							// This runs once for each event whose Activate returns true on this
							// tick.
							m_connector4Timer.StartDownsync(true);
						}
					}
				}
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_timeProperties"></param>
		public void AddToCrontab(DCTimeProperties a_timeProperties)
		{
			try
			{
				// Each call replaces the whole table, so the earlier schedule is dropped.
				m_ScheduledEvents = new SortedList();
				// The fixed date only anchors the times; only the hour and minute are used.
				DateTime startTime = new DateTime(2004, 1, 1, a_timeProperties.Starttime.Hour, a_timeProperties.Starttime.Minute, 0);
				DateTime endTime = new DateTime(2004, 1, 1, a_timeProperties.Endtime.Hour, a_timeProperties.Endtime.Minute, 0);
				// An end before the start means the window crosses midnight. For example, 22:00 to
				// 02:00 becomes 22:00 to 02:00 on the next day.
				if (endTime < startTime)
					endTime = endTime.AddDays(1);

				// The 45-minute default applies when no lag entry is active; otherwise the first
				// active entry wins.
				int lag = 45;	// default wert
				int loop = 0;	// auch default
				foreach (DCLagSerial lagSerial in a_timeProperties.LagListSerial) // benutzen wir immer die zuerst gefundene
				{
					if (lagSerial.Active)
					{
						lag = lagSerial.MinutesOfLag;
						break;
					}
					loop++;
				}
				ArrayList timelist = new ArrayList();
				DateTime a = startTime;
				// This is a do-while, so the start time is always included. Example: start 08:00,
				// end 09:00, lag 45 gives 08:00 and 08:45. A lag that is not positive gives the
				// start time only.
				do
				{
					// Minute comes before hour, matching the order of the crontab fields.
					String str = a.Minute.ToString() + " " + a.Hour.ToString();
					timelist.Add(str);
					a = a.AddMinutes(lag);
				} while (lag > 0 && a <= endTime);

				DCDaysOfWeek a_daysOfWeek = a_timeProperties.DaysOfWeek;
				// The position in DaysOfWeek becomes the crontab day field, where 0 is Sunday.
				for (int day = 0; day < a_daysOfWeek.Count; day++)
				{
					if (a_daysOfWeek[day].Active)
					{
						for (int ind = 0; ind < timelist.Count; ind++)
						{
							// This produces a line such as "45 8 1 cycle".
							AddToCrontab(new String[] { timelist[ind] + " " + day.ToString() + " cycle" });
						}
					}
				}
			}
			catch (Exception ex)
			{
				Debug.WriteLine( ex.Message);
				throw;
			}
		}

		//****************************************

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_table"></param>
		public void AddToCrontab(String[] a_table)
		{
			foreach (String line in a_table)
			{
				String shrinkedLine = Compress(line);

				// 0 = min 1 = hour 2 = day (0-6 sonntag - samstag) 3 = cmd  
				String[] times = shrinkedLine.Split(" ".ToCharArray(), 6);
				MakeTimeTable(times);
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_commands"></param>
		private void MakeTimeTable(String[] a_commands)
		{
			StringCollection minList = new StringCollection();
			StringCollection hourList = new StringCollection();
			StringCollection dayList = new StringCollection();
			// Index 0 to 6 runs Sunday to Saturday. "once" is reached only by an explicit 7.
			String[] daysOfWeek = new String[] { "so", "mo", "di", "mi", "do", "fr", "sa", "once" };

			// A '*' anywhere in the field expands it to the full range.
			if (-1 < a_commands[0].IndexOf("*"))
			{
				int i = 0;
				while (i < 60)
				{
					minList.Add(String.Format("{0}", i++));
				}
			}
			else
			{
				String[] mins = a_commands[0].Split(",".ToCharArray());
				foreach (String str in mins)
				{
					minList.Add(str);
				}
			}
			if (-1 < a_commands[1].IndexOf("*"))
			{
				int i = 0;
				while (i < 24)
				{
					hourList.Add(String.Format("{0}", i++));
				}
			}
			else
			{
				String[] hours = a_commands[1].Split(",".ToCharArray());
				foreach (String str in hours)
				{
					hourList.Add(str);
				}
			}
			if (-1 < a_commands[2].IndexOf("*"))
			{
				int i = 0;
				while (i < 7)
				{
					dayList.Add(daysOfWeek[i++]);
				}
			}
			else
			{
				String[] days = a_commands[2].Split(",".ToCharArray());
				foreach (String str in days)
				{
					try
					{
						// A non-numeric or out-of-range day is dropped, and the other days of the
						// line are still used.
						dayList.Add(daysOfWeek[Convert.ToInt32(str)]);
					}
					catch (Exception ex)
					{
						String message = String.Format("Fehler bei der Konvertierung von '{0}' in einen Wochentag. Originalmeldung: '{1}'.", str, ex.Message);
					}
				}
			}

			for (int d = 0; d < dayList.Count; d++)
			{
				for (int h = 0; h < hourList.Count; h++)
				{
					for (int m = 0; m < minList.Count; m++)
					{
						// A failure building one event skips only that day, hour and minute
						// combination.
						try
						{
							DCScheduledEvent newEvent = new DCScheduledEvent(dayList[d], hourList[h], minList[m], a_commands[3]);
							String logrsp = String.Format("Neuer Event: {0} eingefügt. {1}, {2} Uhr", newEvent.Action.ToString(), newEvent.Day.ToString(), newEvent.EventTime.ToShortTimeString());

							lock (ScheduledEvents)
							{
								// An event for an existing time replaces the older one.
								if (m_ScheduledEvents.Contains(newEvent.EventTime))
									m_ScheduledEvents.Remove(newEvent.EventTime);

								m_ScheduledEvents.Add(newEvent.EventTime, newEvent);
							}
						}
						catch (Exception ex)
						{
							Debug.WriteLine("MakeTimeTable: " + ex.Message);
						}
					}
				}
			}
		}

		/// <summary>
		/// Aufräumen: 
		/// -Doppelte Leerzeichen werden in einfache Leerzeichen gewandelt.
		/// -Anfang und Ende der Zeile werden von Leerzeichen befreit.
		/// </summary>
		/// <param name="a_line"></param>
		/// <returns></returns>
		private String Compress(String a_line)
		{
			// This repeats until nothing shrinks. For example, four spaces become two, then one.
			String s = a_line;
			String comp;
			do
			{
				comp = s;
				s = comp.Replace("  ", " ");
			} while (comp.Length > s.Length);
			return s.Trim();
		}
	}

}
