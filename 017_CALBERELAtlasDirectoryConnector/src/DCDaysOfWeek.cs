using CALBEREL.Atlas.DirectoryConnector;
using System;
using System.Collections;


namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// List with most objects ConnectorScheduleDay ...
	/// </summary>
	[System.Serializable()]
	public class DCDaysOfWeek : System.Collections.CollectionBase
	{
		public DCDaysOfWeek()
		{
		}
        
		public DCDaysOfWeek(System.String a_constructor)
		{
			string[] parts = null;
			try 
			{
				// Entries are split on colon. The trailing colon from ToString leaves an empty
				// part, and empty parts are skipped.
				parts = a_constructor.Split(":".ToCharArray());
				IEnumerator myEnum = parts.GetEnumerator();
				myEnum.Reset();
				while (myEnum.MoveNext()) 
				{
					if (((string)myEnum.Current).Length > 0) 
					{
						ConnectorScheduleDay ACSD = new ConnectorScheduleDay((string)myEnum.Current);
						this.List.Add(ACSD);
					}
				}
			}
			catch 
			{
				// The inner error is dropped; only the input string is kept in the message.
				throw new System.ArgumentException("Not a valid constructor for DCDaysOfWeek: '" + a_constructor + "'");
			}
		}

		/// <summary>
		/// Get or set a list of objects for a specified index. That's always less than the count.
		/// </summary>
		/// <value>ConnectorScheduleDay</value>
		public ConnectorScheduleDay this[int a_index]
		{
			get 
			{
				return (ConnectorScheduleDay) List[a_index];
			}
			set 
			{
				this.List[a_index] = value;
			}
		}

		/// <summary>
		/// Build a string out of all objects in the list.
		/// </summary>
		/// <returns>Concatinated string of list.</returns>
		public override System.String ToString()
		{
			String ret = "";
			for (int i = 0; i < this.List.Count; i++)
			{
				// Every day, including the last, gets a trailing colon. Example:
				// "Sunday;False:Monday;True:".
				ret = ret + ((ConnectorScheduleDay)this.List[i]).ToString() + ":";
			}
			return ret;
		}

		/// <summary>
		/// Get or set a list of objects for a specified name of day.
		/// </summary>
		/// <value>ConnectorScheduleDay</value>
		public ConnectorScheduleDay this[String a_index]
		{
			get 
			{
				// An unknown name gives IndexOf -1, and indexing with it throws
				// ArgumentOutOfRangeException.
				return (ConnectorScheduleDay) List[this.IndexOf(a_index)];
			}
			set 
			{
				this.List[this.IndexOf(a_index)] = value;
			}
		}

		
		/// <summary>
		/// Add a Scheduled Day to the collection.
		/// </summary>
		/// <param name="a_value">The scheduled day to add.</param>
		/// <returns>The index at which the new element was inserted.</returns>
		public int Add(ConnectorScheduleDay a_value)
		{
			return this.List.Add(a_value);
		}


		/// <summary>
		/// Return zero-based index of specified DayName.
		/// </summary>
		/// <param name="value">DayName</param>
		/// <returns>index, else -1.</returns>
		public int IndexOf(String value)
		{
			for (int i = 0; i < this.List.Count; i ++)
				if (((ConnectorScheduleDay)this.List[i]).NameOfDay == value)
					return i;
			return -1;
		}


		/// <summary>
		/// Insert a Day to the collection at a specific position.
		/// </summary>
		/// <param name="index">The zero-based index at which the Day should be inserted.</param>
		/// <param name="value">The Day to insert, cannot be <b>null</b>.</param>
		public void Insert(int index, ConnectorScheduleDay value)
		{
			this.List.Insert(index, value);
		}

		/// <summary>
		/// Determine whether the specified day name is in the collection.
		/// </summary>
		/// <param name="value">The day name to search in the collection.</param>
		/// <returns>
		/// <b>true</b> if the specified day name is in the collection; 
		/// otherwise, <b>false</b>.
		/// </returns>
		/// <remarks>
		/// <para>This method performs a linear search; therefore, the average execution time is 
		/// proportional to Count.  That is, this method is an O(<i>n</i>) operation, where <i>n</i> is Count.</para>
		/// </remarks>
		public bool Contains(String value)
		{
			for (int i = 0; i < this.List.Count; i ++)
				if (((ConnectorScheduleDay)this.List[i]).NameOfDay == value)
					return true;
			return false;
		}

		/// <summary>
		/// Determine whether the object is a ConnectorScheduleDay.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		/// <remarks>OnInsert, OnSet, and OnClear and OnValidate are internal methods of						    ///the inherited CollectionBase class that is called automatically when the user operates 
		/// these methodes. You do not have to take care of calling these methodes in the 
		/// derived class.</remarks>
		protected override void OnValidate(object value)
		{
			// Only the exact type is accepted; null throws NullReferenceException.
			if (value.GetType() != typeof(ConnectorScheduleDay))
				throw new System.ArgumentException("value must be of type ConnectorScheduleDay.", "value");
		}
	} //DCDaysOfWeek
} //Namespace
