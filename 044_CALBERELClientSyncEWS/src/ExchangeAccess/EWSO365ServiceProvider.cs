/*
 * Supplies ExchangeService clients for one Office 365 tenant, app and user, built on
 * EWSTokenController. GetService tries to obtain a token under a lock while none is held, and then
 * returns the controller's service client.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.ClientSync.EWS.Authentication;

using Microsoft.Exchange.WebServices.Data;

namespace CALBEREL.ClientSync.EWS.ExchangeAccess
{
    public class EWSO365ServiceProvider : EWSTokenController, IEWSExchangeServiceProvider
    {
        public EWSO365ServiceProvider(string a_tenantId, string a_appId, string a_userAccount, IATLog a_logger)
            : base(a_tenantId, a_appId, a_userAccount)
        {
            m_logger = ATLogVerifier.Verify(a_logger);
        }

        public ExchangeService GetService()
        {
            lock (m_lock)
            {
                if (null == m_authResult)
                {
                    TryGetAuthResult();
                    // Still null after the attempt means no token could be obtained, so callers
                    // get null.
                    if (null == m_authResult)
                    {
                        LogEx.WARNING("Failed to get OAuth token. Unable to continue");
                        return null;
                    }
                }

                return GetServiceClient();
            }
        }

        protected readonly object m_lock = new object();

        private readonly IATLog m_logger;
        protected IATLog LogEx => m_logger;
    }
}
