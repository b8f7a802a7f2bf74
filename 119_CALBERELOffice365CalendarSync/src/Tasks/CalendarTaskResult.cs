/*
 * Holds one user, the calendar events loaded for that user, and the start and end of the time
 * window those events were loaded for. The private setters mean the values are fixed once the
 * constructor has run.
 */
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;
using System;
using System.Collections.Generic;

namespace CALBEREL.Office365.CalendarSync.Tasks
{
    /// <summary>
    /// Union class of user data and user's appointment reload result
    /// </summary>
    public class CalendarTaskResult
    {
        public GraphUser UserData { get; private set; }
        public List<Event> Appointments {get; private set;}
        public DateTime StartDateTime { get; private set; }
        public DateTime EndDateTime { get; private set; }

        /// <summary>
        /// Stores the arguments as given, with no null check and no check that start precedes end.
        /// </summary>
        public CalendarTaskResult(GraphUser a_userData, List<Event> a_appointments, DateTime a_startDateTime, DateTime a_endDateTime)
        {
            UserData = a_userData;
            Appointments = a_appointments;
            StartDateTime = a_startDateTime;
            EndDateTime = a_endDateTime;
        }
    }
}
