using System;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// Scheduled Day of one connector
	/// </summary>
	[System.Serializable()]
	public class ConnectorScheduleDay
	{
		private bool m_active;
		private string m_nameOfDay;

		/// <summary>
		/// Create a scheduled day.
		/// </summary>
		/// <param name="a_nameOfDay">Name of the Day like "Sunday".</param>
		/// <param name="a_active">"true" server provides the connector, else "false".</param>
		public ConnectorScheduleDay(string a_nameOfDay, bool a_active)
		{
			this.m_nameOfDay = a_nameOfDay;
			this.m_active = a_active;
		}

		/// <summary>
		/// Build a Scheduleday out of one string.
		/// </summary>
		/// <param name="a_constructor">string in constructor form</param>
		public ConnectorScheduleDay(string a_constructor)
		{
			string[] parts = null;
			try 
			{
				// Form "Name;Bool". A missing part or a value that is not a boolean becomes
				// ArgumentException.
				parts = a_constructor.Split(";".ToCharArray());
				this.m_nameOfDay = parts[0];
				this.m_active = System.Convert.ToBoolean(parts[1]);
			}
			catch 
			{
				throw new System.ArgumentException("Not a valid ConnectorScheduleDay constructor: '" + a_constructor + "'");
			}
		}

		/// <summary>
		/// Assembles all properties in one string like "Sunday;True"
		/// </summary>
		/// <returns>one string with day and active</returns>
		public override string ToString()
		{
			// bool formats as "True"/"False", which Convert.ToBoolean reads back.
			return String.Format("{0};{1}",m_nameOfDay, m_active);
		}

		/// <summary>
		/// Gets/Sets the acitvation
		/// </summary>
		public bool Active
		{
			get {return this.m_active;}
			set {this.m_active = value;}
		}

		/// <summary>
		/// Gets the name of the day
		/// </summary>
		public string NameOfDay
		{
			get {return this.m_nameOfDay;}
		}
	} //ConnectorScheduleDay
} //Namespace
