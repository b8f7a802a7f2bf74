/*
 * Picks and builds the IEWSExchangeServiceProvider that matches a calendar user's authentication
 * type. The overload taking only user data reads the type from it and defers to the typed
 * overload. That overload routes DefaultCredentials to EWSDefaultServiceProvider and O365 to
 * CreateO365ServiceProvider. Unsupported or unknown types, missing data and invalid O365 data all
 * end in null, with a warning where a reason is known.
 */
using System;

using CALBEREL.Atlas.Log;

namespace CALBEREL.ClientSync.EWS.ExchangeAccess
{
    public class EWSServiceCreator
    {
        public static IEWSExchangeServiceProvider CreateServiceProvider(EWSAuthType ewsAuthType, EWSCalendarUserData userData, IATLog a_logger)
        {
            var logger = ATLogVerifier.Verify(a_logger);
            IEWSExchangeServiceProvider serviceProvider = null;
            // NetworkCredentials and any value without a case leave serviceProvider null; only the
            // NetworkCredentials case logs.
            switch (ewsAuthType)
            {
                case EWSAuthType.NetworkCredentials:
                    logger.WARNING("AuthType.NetworkCredentials not supported yet.");
                    break;

                case EWSAuthType.DefaultCredentials:
                    serviceProvider = new EWSDefaultServiceProvider(logger);
                    break;

                case EWSAuthType.O365:
                    serviceProvider = CreateO365ServiceProvider(userData, logger);
                    break;
            }
            return serviceProvider;
        }

        public static IEWSExchangeServiceProvider CreateServiceProvider(EWSCalendarUserData userData, IATLog a_logger)
        {
            var logger = ATLogVerifier.Verify(a_logger);
            if (null == userData) return null;

            // The stored AuthType is cast without a range check, so a value with no matching case
            // reaches the switch and yields null.
            return CreateServiceProvider((EWSAuthType)userData.AuthType, userData, logger);
        }

        protected static EWSO365ServiceProvider CreateO365ServiceProvider(EWSCalendarUserData userData, IATLog a_logger)
        {
            var logger = ATLogVerifier.Verify(a_logger);
            if (null == userData)
                return null;

            try
            {
                var authType = (EWSAuthType)userData.AuthType;
                // Rejects non-O365 data here as well, since this method can be called without
                // going through the switch.
                if (EWSAuthType.O365 != authType)
                {
                    logger.WARNING(string.Format("Wrong AuthType:{0}. Unable to continue...", authType));
                    return null;
                }

                // AreO365DataValid must pass before the tenant, app and email values are read
                // next.
                if (false == EWSClientSyncExtensions.AreO365DataValid(userData))
                {
                    logger.WARNING("Invalid UserData:" + userData.ToShortString() + ". Unable to continue...");
                    return null;
                }

                var tenantId = userData.TenantId;
                var appId = userData.AppId.ToString();
                var userAccount = userData.Email;

                return new EWSO365ServiceProvider(tenantId, appId, userAccount, logger);
            }
            catch (Exception e)
            {
                // Exceptions from reading the data or building the provider are logged as warnings
                // and give null.
                logger.WARNING(e);
            }

            return null;
        }
    }
}
