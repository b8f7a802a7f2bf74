/*
 * Fans one appointment list out to any number of registered outputs and presents them to callers
 * as a single output.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using XpClientSyncOutlook.Redemption;

namespace XpClientSyncOutlook.Output
{
	public class XpSyncOutputMultiple : IAppointmentDataOutput
	{
		protected List<IAppointmentDataOutput> _outputList;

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
				foreach (IAppointmentDataOutput output in outputList)
				{
					Add(output);
				}
			}
		}

		/// <summary>
		/// Null input fails, and with no outputs there is nothing to do, so the call succeeds. Each
		/// output's own result is ignored, but an exception from one output stops the rest, is
		/// logged as a warning and yields false.
		/// </summary>
		public bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
		{
			if (calendarAppointmentListData == null)
			{
				return false;
			}

			if (_outputList == null)
			{
				return true;
			}

			if (_outputList.Count < 1)
			{
				return true;
			}

			try
			{
				foreach (IAppointmentDataOutput output in _outputList)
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
			{
				return false;
			}

			if (_outputList == null)
			{
				_outputList = new List<IAppointmentDataOutput>();
			}

			_outputList.Add(output);
			return true;
		}

		protected static IATLog Logger => ATLog.Write;
	}
}
