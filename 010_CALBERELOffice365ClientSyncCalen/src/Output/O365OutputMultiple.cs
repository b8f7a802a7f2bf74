/*
 * Fans one appointment list out to several outputs in the order they were added. An instance made
 * with the parameterless constructor starts with no list, which Add creates on first use. The bool
 * each output returns does not change the overall result. The result is false only for null data
 * or when an output throws, and a throw stops the outputs after it.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.UserPresence.CalendarSync;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Office365.ClientSync.Calendar.Output
{
    public class O365OutputMultiple : IAppointmentDataOutput
    {
        protected List<IAppointmentDataOutput> _outputList;

        public O365OutputMultiple()
        {
        }

        /// <summary>
        /// A null array leaves an empty list, and null entries are dropped by Add.
        /// </summary>
        public O365OutputMultiple(params IAppointmentDataOutput[] outputList)
        {
            _outputList = new List<IAppointmentDataOutput>();
            if (outputList == null)
            {
                return;
            }

            foreach (var x in outputList)
            {
                Add(x);
            }
        }
        #region Implementation of IAppointmentDataOutput

        public bool SendAppointments(CalendarAppointmentListData calendarAppointmentListData)
        {
            if (calendarAppointmentListData == null)
            {
                return false;
            }

            // Having no outputs counts as success.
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

        #endregion

        /// <summary>
        /// Always the global Log.Write; this class takes no logger.
        /// </summary>
        protected static IATLog Logger
        {
            get { return Log.Write; }
        }

    }
}
