/*
 * Owns one lazily started ExchangeService per instance, guarded by m_lock. GetService starts it on
 * first call and returns the cached instance afterwards. It starts either by process-user
 * autodiscovery with default credentials or with the credential given to the constructor. A failed
 * start leaves the field null, so the next call tries again. ImpersonateUser acts on whatever
 * instance exists at that moment. Dispose closes the service and clears the field, after which
 * GetService would start a fresh one.
 */
using System;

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
    public class EWSClientService : EWSClientServiceBase, IDisposable
    {
        public EWSClientService(IATLog a_logger = null)
        {
            m_logger = a_logger;

            if (m_logger == null)
                m_logger = Log.EWSLibrary;

            // EMPTY
        }

        /// <summary>
        /// A non-null credential makes GetService use it instead of default credentials, and it is
        /// also what Credentials returns.
        /// </summary>
        public EWSClientService(System.Net.NetworkCredential a_credential, IATLog a_logger = null)
        {
            m_logger = a_logger;

            if (m_logger == null)
                m_logger = Log.EWSLibrary;

            m_credential = a_credential;
        }

        public void Dispose()
        {
            if (m_exchangeService == null)
                return;
            lock (m_lock)
                CloseService();
        }

        public System.Net.ICredentials Credentials
        {
            get
            {
                return m_credential;
            }
        }

        /// <summary>
        /// The credential choice matters only on the first successful start; once m_exchangeService
        /// is set, both overloads return it unchanged.
        /// </summary>
        public ExchangeService GetService()
        {
            lock (m_lock)
                return m_credential == null ? StartService() : StartService(m_credential);
        }
        /// <summary>
        /// Every read goes through GetService, so reading this property can trigger autodiscovery
        /// and network calls.
        /// </summary>
        public ExchangeService Service => GetService();

        /// <summary>
        /// Uses the field directly without starting the service, so before any successful
        /// GetService it passes null and gets false.
        /// </summary>
        public bool ImpersonateUser(string emailAdress)
        {
            lock (m_lock)
                return ImpersonateUser(m_exchangeService, emailAdress, Logger);
        }

        /// <summary>
        /// Starts Exchange service with default user.
        /// </summary>
        /// <returns></returns>
        protected ExchangeService StartService()
        {
            try
            {
                if (m_exchangeService != null)
                    return m_exchangeService;
                m_exchangeService = StartDefaultService(Logger);
                return m_exchangeService;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            m_exchangeService = null;
            return null;
        }

        /// <summary>
        /// Connect EWS Service with given user.
        /// </summary>
        /// <param name="credential"></param>
        protected ExchangeService StartService(System.Net.NetworkCredential credential)
        {
            try
            {
                if (m_exchangeService != null)
                    return m_exchangeService;

                // Returns null without touching the field, so no connection is attempted.
                if (credential == null)
                    return null;

                m_exchangeService = StartService(credential, Logger);
                return m_exchangeService;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            m_exchangeService = null;
            return null;
        }

        /// <summary>
        /// Close EWS Service.
        /// </summary>
        protected void CloseService()
        {
            CloseService(ref m_exchangeService);
        }

        protected IATLog Logger { get { return m_logger; } }
        private readonly IATLog m_logger;
        private ExchangeService m_exchangeService;

        private System.Net.NetworkCredential m_credential;
        protected readonly object m_lock = new object();
    }
}
