/*
 * Wires the EWS authentication classes to fixed tenant, app and redirect constants and a console
 * logger for manual testing. CreateTokenInteractive and CreateExchangeService forward to the
 * static EWSAuthentication entry points. Connect drives an EWSTokenController and returns its
 * service client only after Connect reports success. ConnectEx adds a callback that saves the
 * signed-in account name through EWSTokenUserData when none was stored. Errors are logged and
 * return null.
 */
using System;
using System.Threading;

using CALBEREL.Atlas.EWS.Logging;
using CALBEREL.Atlas.Log;

using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;

namespace CALBEREL.ClientSync.EWS.Authentication
{
    public class EWSAuthenticationTest
    {
        public static AuthenticationResult CreateTokenInteractive(CancellationTokenSource cancelSource)
        {
            IATLog logger = new EWSConsoleLogger();
            return EWSAuthentication.CreateTokenInteractive(TenantId, AppId, AppRedirectUri, cancelSource, logger);
        }

        public static ExchangeService CreateExchangeService(CancellationTokenSource cancelSource)
        {
            IATLog logger = new EWSConsoleLogger();
            return EWSAuthentication.CreateExchangeService(TenantId, AppId, AppRedirectUri, cancelSource, logger);
        }

        public static ExchangeService Connect(string a_userAccount, Func<AuthenticationResult,bool> a_fnOnTokenInteractive)
        {
            IATLog logger = new EWSConsoleLogger();

            var tokenController = new EWSTokenController(TenantId, AppId, a_userAccount);
            try
            {
                // a_fnOnTokenInteractive is passed through unchanged; when it runs is decided by
                // the controller.
                var task = tokenController.Connect(a_fnOnTokenInteractive);
                if (null == task)
                {
                    logger.WARNING("Connect failed (task == null). Unable to continue...");
                    return null;
                }

                // Reading Result blocks until the connect task completes; an exception from it
                // lands in the catch below.
                if (!task.Result)
                {
                    logger.WARNING("Connect failed. Unable to continue...");
                    return null;
                }

                return tokenController.GetServiceClient();
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }
            return null;
        }

        public static ExchangeService ConnectEx()
        {
            var userDataLoader = new EWSTokenUserData(TenantId, AppId);
            // Read once before connecting; the callback tests this snapshot, not the current
            // stored data.
            var userData = userDataLoader.ReadData();

            // The callback always returns true; it persists the username only when no user data
            // existed and a token result arrived.
            return Connect(UserAccountBre, (authResult) =>
            {
                if (null != userData)
                    return true;

                if (null == authResult)
                    return true;

                var account = authResult.Account;
                userDataLoader.UserAccount = account.Username;
                userDataLoader.PersistData();
                return true;
            });
        }

        protected EWSAuthenticationTest()
        {
        }

        #region OAUTH2

        /// <summary>
        /// Subclass that hands EWSAuthentication the library log; its protected constructor means
        /// only further subclasses can create it.
        /// </summary>
        public class OAUTH2: EWSAuthentication
        {
            protected OAUTH2() : base(Log.EWSLibrary)
            {
            }
        }
        
        #endregion

        /// <summary>
        /// Aliases of the constants below, so both sets of names carry the same values.
        /// </summary>
        public const string EWSCalSyncApp2_TenantId = TenantId;
        public const string EWSCalSyncApp2_AppId = AppId;
        public const string EWSCalSyncApp2_RedirectUri = AppRedirectUri;

        public const string TenantId = "YOUR_TENANT_ID";
        public const string AppId = "YOUR_APP_ID";
        public const string AppRedirectUri = EWSAuthentication.DefaultEWSRedirectUri;

        public const string UserAccountBre = "test.user@tenant.example";
    }
}
