/*
 * Contract for loading appointments, given a UTC range and a sync day count.
 */
using System;

namespace XpSyncOutlookRedemption32
{
    interface IAppointmentLoader
    {
        void LoadAppointments(DateTime a_earliestUtc, DateTime a_latestUtc, Int32 a_syncDays);
    }
}
