/*
 * Fans one appointment list out to any number of IEWSCalendarDataOutput targets, in the order they
 * were added. The list is created lazily by Add when the logger-only constructor is used.
 * Duplicates are kept, so a target added twice receives the data twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

namespace CALBEREL.ClientSync.EWS.Output
{
    /// <summary>
    /// EWS Output aggregator
    /// </summary>
    public class EWSOutputMultiple : IEWSCalendarDataOutput
    {
        #region Constructor/Destructors

        /// <summary>
        /// Constructor with params.
        /// </summary>
        /// <param name="a_logger"></param>
        public EWSOutputMultiple(IATLog a_logger)
        {
            m_logger = a_logger;

            if (m_logger == null)
                m_logger = Log.EWSLibrary;
        }

        /// <summary>
        /// Constructor with params.
        /// </summary>
        /// <param name="outputList"></param>
        public EWSOutputMultiple(IATLog a_logger, params IEWSCalendarDataOutput[] outputList)
        {
            m_logger = a_logger;

            if (m_logger == null)
                m_logger = Log.EWSLibrary;

            // Null entries in the params array are skipped by Add rather than stored.
            _outputList = new List<IEWSCalendarDataOutput>();
            if (outputList != null)
                foreach (var o in outputList)
                    Add(o);
        }

        #endregion // Constructor/Destructors

        #region IEWSCalendarDataOutput

        /// <summary>
        /// Null data is rejected with false, while having no targets counts as success. The
        /// targets' own return values are ignored. Only an exception fails the call, and it stops
        /// delivery to the remaining targets.
        /// </summary>
        public bool SendAppointments(CalendarAppointmentListData a_appointmentData)
        {
            if (a_appointmentData == null)
                return false;

            if (_outputList == null)
                return true;


            if (_outputList.Count < 1)
                return true;

            try
            {
                foreach (var o in _outputList)
                    o.SendAppointments(a_appointmentData);

                return true;
            }
            catch (Exception ex)
            {
                Logger.WARNING(ex);
            }
            return false;
        }
        #endregion // IEWSCalendarDataOutput

        #region Public methods

        /// <summary>
        /// Add a new EWSOUtput to list.
        /// </summary>
        /// <param name="output"></param>
        /// <returns></returns>
        public bool Add(IEWSCalendarDataOutput output)
        {
            // Returns false for null and true for every other target, including one already in the
            // list.
            if (output == null)
                return false;

            if (_outputList == null)
                _outputList = new List<IEWSCalendarDataOutput>();
            _outputList.Add(output);
            return true;
        }

        #endregion // Public methods

        #region Accessors

        /// <summary>
        /// Stays null after the logger-only constructor until the first successful Add.
        /// </summary>
        protected List<IEWSCalendarDataOutput> _outputList;

        /// <summary>
        /// Logger.
        /// </summary>
        protected IATLog Logger { get { return m_logger; }  }
        private readonly IATLog m_logger;

        #endregion // Accessors
    }
}
