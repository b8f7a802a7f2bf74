/*
 * Passes one appointment list on to several outputs, calling SendAppointments on each registered
 * output in the order it was added. Add creates the list of outputs on first use, because the
 * parameterless constructor leaves it null. Both a null list and an empty list count as success.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.XpSyncOutlookOM.Output
{
    public class XpSyncOutputMultiple : IAppointmentDataOutput
    {
        protected List<IAppointmentDataOutput> _outputList;

        public XpSyncOutputMultiple() { }

        public XpSyncOutputMultiple(params IAppointmentDataOutput[] outputList)
        {
            _outputList = new List<IAppointmentDataOutput>();
            if (outputList != null)
            {
                foreach (var output in outputList)
                {
                    // Going through Add drops null entries.
                    Add(output);
                }
            }
        }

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
                    // Each output's own bool result is ignored; only an exception stops the loop,
                    // which skips the remaining outputs and makes the result false.
                    output.SendAppointments(calendarAppointmentListData);
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.WARNING(e);
            }
            return false;
        }

        public bool Add(IAppointmentDataOutput output)
        {
            if (output == null) return false;
            if (_outputList == null)
                _outputList = new List<IAppointmentDataOutput>();
            _outputList.Add(output);
            return true;
        }

        protected static IATLog Logger => Log.Write;
    }
}
