/*
 * Provides an ExchangeService started with the process user's default credentials, created once
 * with double-checked locking and disposed on Dispose.
 */
using System;
using Microsoft.Exchange.WebServices.Data;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;

namespace CALBEREL.ClientSync.EWS.ExchangeAccess
{
    public class EWSDefaultServiceProvider : EWSClientServiceBase, IEWSExchangeServiceProvider, IDisposable
    {
        public EWSDefaultServiceProvider(IATLog a_logger)
        {
            m_logger = ATLogVerifier.Verify(a_logger);
        }

        public void Dispose()
        {
            // Clears the field before disposing, so a later GetService would start a new service.
            CloseService(ref m_service);
        }

        public ExchangeService GetService()
        {
            var service = m_service;
            if (service != null)
                return service;

            lock (m_lock)
            {
                if (m_service != null)
                    return m_service;

                // A null result from a failed start is stored, so the next GetService call tries
                // again.
                m_service = StartDefaultService(Logger);
                return m_service;
            }
        }

        protected IATLog Logger => m_logger;
        private readonly IATLog m_logger;
        private ExchangeService m_service;

        protected readonly object m_lock = new object();
    }
}
