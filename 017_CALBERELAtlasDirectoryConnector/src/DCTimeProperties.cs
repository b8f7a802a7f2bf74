using CALBEREL.Atlas.DirectoryConnector;
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Time Schedule of one service
	/// </summary>
	[Serializable()]
	public class DCTimeProperties
	{
		private DCLagListSerial m_lagList;
		private DateTime m_endtime;
		private DateTime m_startTime;
		private DCDaysOfWeek m_daysOfWeek;

		/// <summary>
		/// Initialize with full capabilities.
		/// </summary>
		public DCTimeProperties() 
		{
			//Fill WDays of schedule.
			this.DaysOfWeek = new DCDaysOfWeek();
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Sunday,    false));
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Monday,    false));
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Tuesday,   false));
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Wednesday, false));
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Thursday,  false));
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Friday,    false));
			this.DaysOfWeek.Add(new ConnectorScheduleDay(ResX.Ids_Saturday,  false));

			//fill lags
			this.LagListSerial = new DCLagListSerial();
			// The third argument holds the lag values: 120, 360, 480, 720. Only the second entry
			// is created as true.
			this.LagListSerial.Add(new DCLagSerial(ResX.Ids_Lag_000_text, false, 120, ResX.Ids_Lag_000_textObj));
			this.LagListSerial.Add(new DCLagSerial(ResX.Ids_Lag_001_text, true, 360, ResX.Ids_Lag_001_textObj));
			this.LagListSerial.Add(new DCLagSerial(ResX.Ids_Lag_002_text, false, 480, ResX.Ids_Lag_002_textObj));
			this.LagListSerial.Add(new DCLagSerial(ResX.Ids_Lag_003_text, false, 720, ResX.Ids_Lag_003_textObj));

			// Only hour and minute carry meaning; the date 2004-01-01 is a fixed base.
			this.Endtime   = new DateTime(2004,1,1,17, 0, 0, DateTimeKind.Utc);
			this.Starttime = new DateTime(2004,1,1, 7, 0, 0, DateTimeKind.Utc);
		}

		public DCTimeProperties(String a_constructor)
		{
			String[] parts = null;
			try 
			{
				// The layout is days, start, end and lags, split on backslash; ToString writes it
				// the same way. Any extra parts are ignored.
				parts = a_constructor.Split("\\".ToCharArray());
				if (parts.GetUpperBound(0) >= 3)
				{
					this.m_daysOfWeek	= new DCDaysOfWeek(parts[0]);
					this.m_startTime	= this.SplitTime(parts[1]);
					this.m_endtime		= this.SplitTime(parts[2]);
					this.m_lagList		= new DCLagListSerial(parts[3]);
				}
				else
				{
					throw new ArgumentException("Wrong number of Parameters in TimePropertieString: " + a_constructor);
				}
			}
			catch (Exception e)
			{
				// Every failure, including the count check above, comes out as ArgumentException
				// with the input string in the message.
				throw new ArgumentException("Not a valid ConnectorScheduleDay constructor: '" + a_constructor + "' " + e.Message);
			}
		}

		/// <summary>
		/// Reads a string in form hh:mm and returns a DateTime with hh and mm embedded.
		/// </summary>
		/// <param name="a_time">string in form hh:mm</param>
		/// <returns>DateTime with hh and mm embedded</returns>
		private DateTime SplitTime(String a_time)
		{
			String[] hourMinParts = null;
			hourMinParts = a_time.Split(":".ToCharArray());
			// Needs exactly one colon. Example: "7:0" is 07:00; "7" or "7:0:0" is rejected.
			if (hourMinParts.GetUpperBound(0) == 1) 
			{
				try
				{
					int hour	= Convert.ToInt32(hourMinParts[0]);
					int minute	= Convert.ToInt32(hourMinParts[1]);
					if ((hour < 0) | (hour > 23)) 
					{
						throw new ArgumentException("hour invalid invalid: " + hour.ToString() + " should be between 0 and 23");
					}
					if ((minute < 0) | (minute > 59)) 
					{
						throw new ArgumentException("minute invalid invalid: " + minute.ToString() + " should be between 0 and 59");
					}
					return new DateTime(2004,1,1,hour, minute, 0, 0, DateTimeKind.Utc);
				} catch (Exception e) {
					throw new ArgumentException("Time format invalid: " + a_time + " should be hh:mm : " + e.Message);
				}
			} else {
				throw new ArgumentException("Time format invalid: " + a_time + " should be hh:mm");
			}
		}

		/// <summary>
		/// Assembles all properties in one string like
		/// Sunday;False:Monday;True: ...\7:0\17:0\...
		/// </summary>
		/// <returns>one string with all informations</returns>
		public override string ToString()
		{
			String ret = "";
			ret = this.m_daysOfWeek.ToString() + "\\";
			// No zero padding, for example "7:0"; SplitTime accepts that form.
			ret += (String.Format("{0}:{1}",m_startTime.Hour, m_startTime.Minute)) + "\\";
			ret += (String.Format("{0}:{1}",m_endtime.Hour, m_endtime.Minute)) + "\\";
			ret += this.m_lagList.ToString();
			return ret;
		}

		/// <summary>
		/// Days of the week of the schedule.
		/// </summary>
		public DCDaysOfWeek DaysOfWeek
		{
			set {this.m_daysOfWeek = value;}
			get 
			{
				if (this.m_daysOfWeek == null) {return null;}
				return this.m_daysOfWeek;
			}
		}

		/// <summary>
		/// Start time of the day, only hour and minute are used.
		/// </summary>
		public DateTime Starttime
		{
			// Date, seconds and kind are dropped so values compare and serialise the same way.
			set {this.m_startTime = new System.DateTime(2004,1,1, value.Hour, value.Minute, 0, DateTimeKind.Utc);}
			get {return this.m_startTime;}
		}

		/// <summary>
		/// End time of the day, only hour and minute are used.
		/// </summary>
		public DateTime Endtime
		{
			set {this.m_endtime = new System.DateTime(2004,1,1, value.Hour, value.Minute, 0, DateTimeKind.Utc);}
			get {return this.m_endtime;}
		}

		/// <summary>
		/// List of lags of the schedule.
		/// </summary>
		public DCLagListSerial LagListSerial
		{
			set {this.m_lagList= value;}
			get {return this.m_lagList;}
		}

		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod(System.Runtime.Serialization.StreamingContext context)
		{
			// Marks the restored times as UTC again after binary deserialisation, matching the
			// setters.
			m_endtime = DateTime.SpecifyKind(m_endtime, DateTimeKind.Utc);
			m_startTime = DateTime.SpecifyKind(m_startTime, DateTimeKind.Utc);
		}
	}
}
