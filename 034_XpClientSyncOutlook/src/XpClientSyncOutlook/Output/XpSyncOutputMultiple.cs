/*
 * Fans one appointment list out to any number of outputs, so the sync can write to several targets
 * through a single IAppointmentDataOutput. Outputs are kept, and called, in the order they were
 * added.
 */
#region Usings

using System;
using System.Collections.Generic;
using CALBEREL.Atlas.UserPresence.CalendarSync;

#endregion

namespace XpClientSyncOutlook.Output
{
	public class XpSyncOutputMultiple : IAppointmentDataOutput
	{
		#region Protected Members

		protected List<IAppointmentDataOutput> _outputList;

		#endregion

		#region Constructors

		/// <summary>
		/// Leaves the list null; Add creates it on first use.
		/// </summary>
		public XpSyncOutputMultiple()
		{

		}

		public XpSyncOutputMultiple(params IAppointmentDataOutput[] outputList)
		{
			_outputList = new List<IAppointmentDataOutput>();
			if (outputList != null)
			{
				foreach(var output in outputList)
					Add(output);

			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Null data fails, and having no outputs counts as success. Each output's own result is
		/// ignored. An exception from one output skips the rest and returns false.
		/// </summary>
		public bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
		{
			if (calendarAppointmentListData == null)
				return false;

			if (_outputList == null)
				return true;

			if (_outputList.Count < 1)
				return true;

			try
			{
				foreach (var output in _outputList)
				{
					output.SendAppointments(calendarAppointmentListData);
				}

				return true;
			}
			catch (Exception ex)
			{
				Logger.WARNING(ex);
			}
			return false;
		}

		public bool Add(IAppointmentDataOutput output)
		{
			if (output == null)
				return false;

			if (_outputList == null)
				_outputList = new List<IAppointmentDataOutput>();

			_outputList.Add(output);
			return true;
		}

		#endregion

		#region Private Members

		protected static CALBEREL.Atlas.Log.IATLog Logger { get { return ATLog.Write; } }

		#endregion
	}
}
