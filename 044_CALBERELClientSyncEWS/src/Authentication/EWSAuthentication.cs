/*
 * Acquires OAuth tokens for Exchange Online through an interactive Microsoft Identity sign-in and
 * turns them into EWS ExchangeService clients. The static entry points build a temporary instance
 * that carries the tenant, app and redirect values. That instance's CreateTokenInteractive checks
 * the values, starts CreateOAuthTokenInteractive and blocks on the task, and CreateExchangeService
 * then wraps the access token in OAuthCredentials. Subclasses can instead call BuildBrowserApp,
 * which keeps a client application in m_clientApp, routes MSAL logging to the shared logger and
 * hooks the token cache to EWSTokenCache file storage. Failures are logged and reported as null or
 * false rather than thrown.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using CALBEREL.Atlas.Log;

using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;

namespace CALBEREL.ClientSync.EWS.Authentication
{
    public class EWSAuthentication
    {
        /// <summary>
        /// Standard native-client redirect for public client apps; EWSAuthenticationTest passes it
        /// as its redirect.
        /// </summary>
        public const string DefaultEWSRedirectUri = "https://login.microsoftonline.com/common/oauth2/nativeclient";

        public string TenantId
        {
            get => m_tenantId;
            set => m_tenantId = value;
        }

        public string AppId
        {
            get => m_appId;
            set => m_appId = value;
        }

        public string RedirectUri
        {
            get => m_redirectUri;
            set => m_redirectUri = value;
        }

        public int RedirectUrlPort
        {
            get => _redirectUrlPort;
            set => _redirectUrlPort = value;
        }

        /// <summary>
        /// Authority base; BuildBrowserApp appends TenantId to it to form the tenant-specific
        /// authority.
        /// </summary>
        private readonly string Instance = "https://login.microsoftonline.com/";

        private readonly IATLog m_logger;

        private string m_tenantId;
        private string m_appId;
        private string m_redirectUri;

        /// <summary>
        /// Read by the instance IsAuthTokenExpired; a null value counts as expired.
        /// </summary>
        private AuthenticationResult m_authResult;
        private IPublicClientApplication m_clientApp;

        /// <summary>
        /// Reset to 0 by BuildBrowserApp before it is put into the localhost redirect URI.
        /// </summary>
        protected int _redirectUrlPort;

        protected EWSAuthentication(IATLog log)
        {
            // The verified logger is what Logger returns for every instance method.
            m_logger = ATLogVerifier.Verify(log);
        }

        /// <summary>
        /// Reports a token as expired from three minutes before its real expiry. Example: ExpiresOn
        /// 12:00 UTC gives a cut-off of 11:57, so at 11:56 the result is false and from 11:57 on it
        /// is true. A null result is always expired.
        /// </summary>
        public static bool IsAuthTokenExpired(AuthenticationResult authResult)
        {
            if (null == authResult)
                return true;

            var expiresOn = authResult.ExpiresOn;
            var expiresOnMinusThree = expiresOn.Subtract(new TimeSpan(0, 3, 0));
            if (DateTimeOffset.UtcNow < expiresOnMinusThree)
                return false;

            return true;
        }

        public static ExchangeService CreateExchangeService(string tenantId, string appId, string redirectUri, CancellationTokenSource cancelSource, IATLog a_logger)
        {
            // A null token means sign-in failed or was cancelled; no service is built then.
            var authResult = CreateTokenInteractive(tenantId, appId, redirectUri, cancelSource, a_logger);
            if (null == authResult)
                return null;

            return CreateExchangeService(authResult, a_logger);
        }

        public static AuthenticationResult CreateTokenInteractive(string tenantId, string appId, string redirectUri, CancellationTokenSource cancelSource, IATLog a_logger)
        {
            // The constructor is protected, so outside callers reach the instance flow only
            // through this static wrapper or a subclass.
            var ews = new EWSAuthentication(a_logger);
            ews.TenantId = tenantId;
            ews.AppId = appId;
            ews.RedirectUri = redirectUri;
            return ews.CreateTokenInteractive(cancelSource);
        }

        public AuthenticationResult CreateTokenInteractive(CancellationTokenSource cancelTokenSource)
        {
            // Tenant and app are required; an empty RedirectUri is still passed on to MSAL.
            if (string.IsNullOrEmpty(m_tenantId))
            {
                Logger.WARNING("Unable to create token. TenantId == null.");
                return null;
            }

            if (string.IsNullOrEmpty(m_appId))
            {
                Logger.WARNING("Unable to create token. AppId == null.");
                return null;
            }

            try
            {
                // Without a source the default token is used, so the wait below cannot be
                // cancelled.
                var cancellationToken = default(CancellationToken);
                if (null != cancelTokenSource)
                    cancellationToken = cancelTokenSource.Token;

                var authTask = CreateOAuthTokenInteractive(m_tenantId, m_appId, m_redirectUri, Logger);

                if (null == authTask)
                    return null;

                // Blocks the caller until sign-in finishes; cancelling the source throws
                // OperationCanceledException here, which the catch logs and turns into null.
                authTask.Wait(cancellationToken);

                var authResult = authTask.Result;
                // CreateOAuthTokenInteractive returns null rather than throwing when MSAL fails,
                // so a null result is the failure signal here.
                if (null == authResult)
                {
                    Logger.WARNING("CreateTokenInteractive for Tenant(" + m_tenantId + "), App(" + m_appId + ") failed. authResult == null.");
                    return null;
                }

                return authResult;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return null;
        }

        /// <summary>
        /// Builds a service for the Exchange Online EWS endpoint with the bearer token; a null
        /// authResult throws inside the try and yields null after logging.
        /// </summary>
        protected static ExchangeService CreateExchangeService(AuthenticationResult authResult, IATLog a_log)
        {
            var logger = ATLogVerifier.Verify(a_log);
            try
            {
                var exchangeService = new ExchangeService(ExchangeVersion.Exchange2016)
                {
                    Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx")                    
                };
                exchangeService.Credentials = new OAuthCredentials(authResult.AccessToken);

                return exchangeService;
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }
            return null;
        }

        protected  static async Task<AuthenticationResult> CreateOAuthTokenInteractive(string tenantId, string appId, string redirectUri, IATLog a_log)
        {
            var logger = ATLogVerifier.Verify(a_log);

            try
            {
                // Each call builds a new client application without EWSTokenCache hooks, so tokens
                // from earlier calls are not reused here.
                var options = new PublicClientApplicationOptions()
                {
                    ClientId = appId,
                    TenantId = tenantId,
                    RedirectUri = redirectUri
                };
                var publicClientApplication = PublicClientApplicationBuilder.CreateWithApplicationOptions(options).Build();

                var scopes = new[]
                {
                    "https://outlook.office365.com/EWS.AccessAsUser.All"
                };
                // Opens the interactive sign-in for the single EWS delegated scope; exceptions,
                // including a user cancelling sign-in, are logged and end in null.
                var task = await publicClientApplication.AcquireTokenInteractive(scopes)
                    .ExecuteAsync();

                return task;
            }
            catch (Exception e)
            {
                logger.ERROR(e);
            }
            return null;
        }

        protected bool BuildBrowserApp(bool logAdditionalPersonalData)
        {
            try
            {
                _redirectUrlPort = 0;
                // Authority validation is on, and personal data is written to the MSAL log only
                // when logAdditionalPersonalData is true.
                m_clientApp = PublicClientApplicationBuilder.Create(AppId)
                    .WithAuthority(Instance + TenantId, true)
                    .WithRedirectUri(string.Format("http://localhost:{0}", _redirectUrlPort))
                    .WithLogging(MsalLogging, enablePiiLogging: logAdditionalPersonalData)
                    .Build();

                // Hooking the cache makes tokens from this app persist to disk between runs.
                EWSTokenCache.EnableSerialization(m_clientApp.UserTokenCache);
                return true;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
            }
            return false;
        }

        private void MsalLogging(LogLevel level, string message, bool containsPii)
        {
            // Every message gets the same prefix, whatever containsPii says, before it is mapped
            // to a logger level.
            var containsPiiMagicMessage = "person-related: " + message;

            switch (level)
            {
                case LogLevel.Error:
                    Logger.ERROR("Error: " + containsPiiMagicMessage);
                    break;

                case LogLevel.Warning:
                    Logger.INFO("Warning: " + containsPiiMagicMessage);
                    break;

                case LogLevel.Verbose:
                    Logger.ERROR("Verbose: " + containsPiiMagicMessage);
                    break;

                case LogLevel.Info:
                    Logger.INFO("Info: " + containsPiiMagicMessage);
                    break;

                default:
                    Logger.INFO(containsPiiMagicMessage ?? "");
                    break;
            }
        }

        protected bool IsAuthTokenExpired()
        {
            return IsAuthTokenExpired(m_authResult);
        }

        protected IATLog Logger => m_logger;
    }
}
