/*
 * Keeps one process-wide EWSClientService, created under s_lock when Service, Credential or
 * GetService finds the field empty; later calls return that instance.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence.CalendarSync;

using Microsoft.Exchange.WebServices.Autodiscover;
using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.ClientSync.EWS
{
    /// <summary>
    /// XPhone-Client EWS access service.
    /// </summary>
    public class EWSClientServiceSingleton
    {
        public static System.Net.ICredentials Credential
        {
            get { return GetService().Credentials; }
            // The assigned credential reaches the constructor only when no instance exists yet;
            // otherwise the existing service is kept and the value is not used.
            set { GetService(value as System.Net.NetworkCredential); }
        }

        public static EWSClientService Service
        {
            get { return GetService(); }
        }

        protected static EWSClientService GetService(System.Net.NetworkCredential a_credential = null, IATLog a_log = null)
        {
            // Reading the field before locking lets the common case skip the lock.
            var service = s_service;
            if (service != null)
                return service;

            lock (s_lock)
            {
                s_service = new EWSClientService(a_credential, a_log);
                return s_service;
            }
        }

        protected EWSClientServiceSingleton() { } // EMPTY.

        private static readonly object s_lock = new object();
        private static EWSClientService s_service = null;
    }
}
