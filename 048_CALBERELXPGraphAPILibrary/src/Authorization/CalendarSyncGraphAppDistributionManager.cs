/*
 * Wraps a calendar synchronization callback so that GetDomain never throws: any exception,
 * including one from a null callback, is logged to the GraphAPI log and an empty string is
 * returned, which callers cannot tell apart from an empty domain.
 */
using CALBEREL.XPGraphAPILibrary.Access;
using Microsoft.Graph;
using System;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    public class CalendarSyncGraphAppDistributionManager
    {
        private ICalendarSynchronizationServiceCallback m_callback;

        public CalendarSyncGraphAppDistributionManager(ICalendarSynchronizationServiceCallback a_callback)
        {
            this.m_callback = a_callback;
        }

        public string GetDomain()
        {
            try
            {
                return this.m_callback.GetDomain();
            }
            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
            }
            return string.Empty;
        }
    }
}
