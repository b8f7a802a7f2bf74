/*
 * Signs a user in to the Microsoft identity platform through MSAL and hands out a Microsoft Graph
 * client whose requests carry the resulting bearer token. The constructor builds one public client
 * application. When the session is remote it uses a localhost redirect for the system browser;
 * otherwise it uses the default redirect for an embedded web view. Every token acquisition method
 * writes the shared m_authResult field, and the Graph client's authentication callback reads that
 * field on each request and renews it when it nears expiry. ConnectAsync and TryGetAuthResult try
 * Integrated Windows Auth when the cache holds no accounts, silent acquisition for the account
 * matching UserToken when it does, and interactive sign-in last.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Prompt = Microsoft.Identity.Client.Prompt;
using Microsoft.Identity.Client.Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Security;
using System.Threading.Tasks;
using System.Threading;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    public class GraphAccessController2 : IGraphAccess, IDisposable
    {
        /// <summary>
        /// Authority base; the tenant id is appended directly, so it must end with the slash shown
        /// here.
        /// </summary>
        private readonly string Instance = "https://login.microsoftonline.com/";
        /// <summary>
        /// Fallback redirect port for the browser flow, used when the registry gives no usable
        /// port.
        /// </summary>
        public const int     DefaultRedirectUrlPort = 1234;

        private readonly IATLog _logger;
        private readonly ATGuid ClientId;
        private readonly string TenantId;

        private readonly string[] Scopes;
        /// <summary>
        /// Compared case-insensitively with cached account user names to pick the account for
        /// silent acquisition.
        /// </summary>
        private readonly string   UserToken;

        private readonly bool RememberAccount;
        private readonly bool _useBrowser;

        /// <summary>
        /// Starts as DefaultRedirectUrlPort and is replaced by the registry value in
        /// BuildBrowserApp, so it only differs from the default in browser mode.
        /// </summary>
        protected int _redirectUrlPort;

        /// <summary>
        /// Built once in the constructor and required by every acquisition method; it is null if
        /// building failed or after CloseSafe.
        /// </summary>
        private IPublicClientApplication    m_clientApp;
        /// <summary>
        /// Most recent token result, overwritten by whichever acquisition succeeded last and read
        /// per request by the Graph client's auth callback.
        /// </summary>
        private AuthenticationResult        m_authResult;
        /// <summary>
        /// Created lazily by GetServiceClient or after a username/password sign-in, and then reused
        /// for all later calls.
        /// </summary>
        private GraphServiceClient          m_graphServiceClient;

        #region Construction 
        /// <summary>
        /// Picks browser or embedded mode from whether the process runs in a remote session, and
        /// logs to the GraphAPI log.
        /// </summary>
        public GraphAccessController2(ATGuid                            a_clientID, 
                                      string                            a_tenantId, 
                                      string[]                          a_scopes, 
                                      string                            a_userToken)
            : this( a_clientID, 
                    a_tenantId, 
                    a_scopes, 
                    a_userToken, 
                    RdpSessionInfo.IsRemoteSession(), 
                    Log.GraphAPI)
        { }

        /// <summary>
        /// Same remote-session mode choice as above, but with a caller-supplied logger.
        /// </summary>
        public GraphAccessController2(ATGuid             a_clientID, 
                                      string             a_tenantId, 
                                      string[]           a_scopes, 
                                      string             a_userToken, 
                                      IATLog             a_logger)
            : this( a_clientID, 
                    a_tenantId, 
                    a_scopes, 
                    a_userToken, 
                    RdpSessionInfo.IsRemoteSession(), 
                    a_logger)
        { }

        /// <summary>
        /// Stores the settings and builds the client app at once, so the instance is ready for
        /// token calls when construction returns. A null logger falls back to Log.GraphAPI.
        /// </summary>
        protected GraphAccessController2(ATGuid             a_clientID, 
                                         string             a_tenantId, 
                                         string[]           a_scopes, 
                                         string             a_userToken, 
                                         bool               useBrowser,
                                         IATLog             a_logger)
        {
            _redirectUrlPort = DefaultRedirectUrlPort;

            ClientId = a_clientID;
            TenantId = a_tenantId;
            Scopes = a_scopes;
            UserToken = a_userToken;
            RememberAccount = true;
            _useBrowser = useBrowser;
            _logger = a_logger;
            if (_logger is null)
                _logger = Log.GraphAPI;

            // The Boolean result of the build is ignored here; a failed build leaves m_clientApp
            // null and is visible only in the log.
            if (_useBrowser)
                BuildBrowserApp(true);
            else
                BuildNativeClientApp(true);

        }

        /// <summary>
        /// Builds the app for the embedded web view flow with the platform default redirect URI;
        /// the flag is passed as MSAL's PII logging switch.
        /// </summary>
        protected bool BuildNativeClientApp(bool logAdditionalPersonalData)
        {
            try
            {
                // The client id GUID is turned into its string form because MSAL identifies the
                // app by that string.
                m_clientApp = PublicClientApplicationBuilder.Create(ClientId.Guid.ToString())
                    .WithAuthority(Instance + TenantId, true) // true: validate authority
                    .WithDefaultRedirectUri()
                    .WithLogging(MsalLogging, null, logAdditionalPersonalData)
                    .WithHttpClientFactory(GraphLoginHttpClientFactory.Create())
                    .Build();

                // The cache is handed to TokenCacheHelper before any token request, so the first
                // acquisition already runs with it attached.
                TokenCacheHelper.EnableSerialization(m_clientApp.UserTokenCache);
                return true;
            }
            catch (Exception ex)
            {
                // On failure m_clientApp keeps its prior value, which during construction is null,
                // and the method returns false.
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Builds the app for the system browser flow, whose redirect must be a localhost URI on a
        /// port this process can listen on.
        /// </summary>
        protected bool BuildBrowserApp(bool logAdditionalPersonalData)
        {
            try
            {
                // The port is resolved before building because it is baked into the redirect URI.
                // Changing RedirectUrlPort later does not affect an app that is already built.
                _redirectUrlPort = GetRedirectPortUrl(DefaultRedirectUrlPort);
                m_clientApp = PublicClientApplicationBuilder.Create(ClientId.Guid.ToString())
                    .WithAuthority(Instance + TenantId, true) // true: validate authority
                    .WithRedirectUri($"http://localhost:{_redirectUrlPort}")
                    .WithLogging(MsalLogging, null, logAdditionalPersonalData)
                    .WithHttpClientFactory(GraphLoginHttpClientFactory.Create())
                    .Build();
                
                TokenCacheHelper.EnableSerialization(m_clientApp.UserTokenCache);
                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Clears the token result and detaches each disposable field before disposing it, so the
        /// instance holds no disposed object even if a disposal throws. It returns false only when
        /// an exception was logged.
        /// </summary>
        protected bool CloseSafe()
        {
            try
            {
                m_authResult = null;

                IPublicClientApplication publicClientApp = m_clientApp;
                m_clientApp = null;
                publicClientApp?.SafeDispose(); publicClientApp = null;

                GraphServiceClient graphServiceClient = m_graphServiceClient;
                m_graphServiceClient = null;
                graphServiceClient?.SafeDispose(); graphServiceClient = null;

                return true;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        public void Dispose()
        {
            // CloseSafe nulls m_clientApp, so a second Dispose returns here and does nothing.
            if (m_clientApp == null)
                return;

            CloseSafe();
        }
        #endregion

        /// <summary>
        /// Uses only the cache and refresh token for the given account. MsalUiRequiredException is
        /// an expected outcome that calls for interactive sign-in, so it is logged as info, not as
        /// an error.
        /// </summary>
        public async Task<bool> AcquireTokenSilentAsync(IAccount a_account)
        {
            try
            {
                m_authResult = await m_clientApp.AcquireTokenSilent(Scopes, a_account)
                                                .ExecuteAsync();
                return true;
            }
            catch (MsalUiRequiredException ex)
            {
                Logger.INFO("MsalUiRequiredException: " + ex.Message);
                return false;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Runs on the caller's context without a dedicated STA thread. true uses the system
        /// browser, false the embedded web view; both prompt for account selection.
        /// </summary>
        public async Task<bool> AcquireTokenInteractiveAsync(bool useBrowser)
        {
            try
            {
                if (useBrowser)
                {
                    m_authResult = await m_clientApp.AcquireTokenInteractive(Scopes)
                        .WithPrompt(Prompt.SelectAccount)
                        .WithUseEmbeddedWebView(false)
                        .ExecuteAsync();
                }
                else
                {
                    m_authResult = await m_clientApp.AcquireTokenInteractive(Scopes)
                        .WithPrompt(Prompt.SelectAccount)
                        .WithUseEmbeddedWebView(true)
                        .ExecuteAsync();
                }
                return true;
            }
            catch (MsalException ex)
            {
                // MSAL failures such as user cancellation are logged as warnings; any other
                // exception is logged as an error. Both return false.
                Logger.WARNING(ex);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Uses the mode fixed at construction.
        /// </summary>
        public async Task<bool> AcquireTokenInteractiveAsync()
            => await AcquireTokenInteractiveAsync(_useBrowser);

        /// <summary>
        /// Dispatches to one of the synchronous STA-thread variants. Despite the Task return type,
        /// the work has finished before this returns.
        /// </summary>
        public Task<bool> AcquireTokenInteractive(IntPtr a_windowPtr)
        {
            if (_useBrowser)
            {
                Logger.INFO("Remote session detected. Calling AquireTokenInteractiveDefaultBrowser.");

                return AcquireTokenInteractiveDefaultBrowser(a_windowPtr);
            }

            return AcquireTokenInteractiveDefault(a_windowPtr);
        }

        /// <summary>
        /// Runs the embedded web view sign-in on a new STA thread, because embedded browser UI
        /// needs a single-threaded apartment, and blocks the caller with Join until it ends.
        /// </summary>
        public Task<bool> AcquireTokenInteractiveDefault(IntPtr a_windowPtr)
        {
            try
            {
                Exception threadException = null;
                var thread = new Thread(() =>
                {
                    try
                    {
                        m_authResult = m_clientApp.AcquireTokenInteractive(Scopes)
                            .WithPrompt(Prompt.SelectAccount)
                            .WithUseEmbeddedWebView(true)
                            .ExecuteAsync().Result;
                    }
                    catch (Exception ex)
                    {
                        // .Result wraps failures in AggregateException; unwrapping it lets the
                        // MsalException handler below see the real MSAL error.
                        threadException = (ex as AggregateException)?.InnerException ?? ex;
                    }
                });

                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();

                // Rethrown on the calling thread so the same catch blocks handle failures from the
                // worker.
                if (threadException != null)
                    throw threadException;
            }
            catch (MsalException ex)
            {
                Logger.WARNING(ex);
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                return Task.FromResult(false);
            }
            // Success is reported only when the worker stored a result without an exception.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Same STA-thread pattern as AcquireTokenInteractiveDefault, but sign-in opens the system
        /// browser and returns through the localhost redirect.
        /// </summary>
        public Task<bool> AcquireTokenInteractiveDefaultBrowser(IntPtr a_windowPtr)
        {
            try
            {
                Exception threadException = null;
                var thread = new Thread(() =>
                {
                    try
                    {
                        m_authResult = m_clientApp.AcquireTokenInteractive(Scopes)
                            .WithPrompt(Prompt.SelectAccount)
                            .WithUseEmbeddedWebView(false)
                            .ExecuteAsync().Result;
                    }
                    catch (Exception ex)
                    {
                        threadException = (ex as AggregateException)?.InnerException ?? ex;
                    }
                });

                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();

                if (threadException != null)
                    throw threadException;
            }
            catch (MsalException ex)
            {
                Logger.WARNING(ex);
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Same STA-thread pattern, but the UI is an EmbeddedBrowserWebUi window of 800 by 600
        /// passed as custom web UI. No prompt option is set, and MSAL errors are logged as errors
        /// here, not as warnings.
        /// </summary>
        public Task<bool> AcquireTokenInteractiveUseEmbeddedUi(IntPtr a_windowPtr)
        {
            try
            {
                Exception threadException = null;
                var thread = new Thread(() =>
                {
                    try
                    {
                        m_authResult = m_clientApp.AcquireTokenInteractive(Scopes)
                            .WithCustomWebUi(new EmbeddedBrowserWebUi(windowHeight: 600, windowWidth: 800))
                            .ExecuteAsync().Result;
                    }
                    catch (Exception ex)
                    {
                        threadException = (ex as AggregateException)?.InnerException ?? ex;
                    }
                });

                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();

                if (threadException != null)
                    throw threadException;
            }
            catch (MsalException ex)
            {
                Logger.ERROR(ex);
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                return Task.FromResult(false);
            }
            return Task.FromResult(true);
        }

        /// <summary>
        /// Gets a token for the signed-in Windows user with no UI. TryGetAuthResult and
        /// ConnectAsync try it only when the cache holds no accounts.
        /// </summary>
        public async Task<bool> AcquireTokenByIntegratedWindowsAuthAsync()
        {
            try
            {
                m_authResult = await m_clientApp.AcquireTokenByIntegratedWindowsAuth(Scopes)
                    .ExecuteAsync();
            }
            catch (MsalException ex)
            {
                Logger.WARNING(ex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Despite its name, this overload uses the username and password flow without UI, and it
        /// also creates the Graph client if none exists yet.
        /// </summary>
        public async Task<bool> AcquireTokenInteractiveAsync(string a_username, SecureString a_pw)
        {
            try
            {
                m_authResult = await m_clientApp.AcquireTokenByUsernamePassword(Scopes, a_username, a_pw)
                                                .ExecuteAsync();
                if (m_graphServiceClient == null)
                    CreateServiceClient();

                return true;
            }
            catch (MsalException ex)
            {
                Logger.WARNING(ex);
                return false;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// The Graph client is built once with a callback that runs before every request. Because
        /// it reads m_authResult at request time, any later successful acquisition is used without
        /// rebuilding the client.
        /// </summary>
        protected void CreateServiceClient()
        {
            try
            {
                DelegateAuthenticationProvider oAuthProvider = new ( (requestMessage) =>
                {
                    // add token
                    if (IsAuthTokenExpired())
                    {
                        //Refresh token
                        Logger.INFO(string.Format("{0}  AuthTokenExpired. Trying to aquire new token silently...", DateTime.Now));
                        // Runs the full blocking sign-in sequence inside the request pipeline. If
                        // every step fails, m_authResult keeps its old value or stays null.
                        TryGetAuthResult();
                    }

                    requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Bearer", m_authResult.AccessToken);

                    // Done
                    return Task.CompletedTask;
                });

                // Targets the v1.0 Graph endpoint. On failure the error is logged and
                // m_graphServiceClient stays null.
                m_graphServiceClient = new GraphServiceClient(GraphServiceClientFactory.GetGraphServiceUrl(GraphApiVersion.V1_0).AbsoluteUri, oAuthProvider);
            }
            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
            }
        }

        /// <summary>
        /// Callback for MSAL's internal log. Every message gets the person-related prefix whether
        /// or not containsPii is set, and goes to the GraphAPI log rather than the injected logger.
        /// </summary>
        private void MsalLogging(LogLevel level, string message, bool containsPii)
        {
            string strMessagePiiRelated = $"person-related: {message}";

            switch (level)
            {
                case LogLevel.Error:
                    Log.GraphAPI.ERROR($"Error: {strMessagePiiRelated}");
                    break;
                case LogLevel.Warning:
                    Log.GraphAPI.INFO($"Warning: {strMessagePiiRelated}");
                    break;
                case LogLevel.Verbose:
                    Log.GraphAPI.ERROR($"Verbose: {strMessagePiiRelated}");
                    break;
                case LogLevel.Info:
                    Log.GraphAPI.INFO($"Info: {strMessagePiiRelated}");
                    break;
                default:
                    Log.GraphAPI.INFO($"{strMessagePiiRelated}");
                    break;
            }
        }

        /// <summary>
        /// Checks the token currently held by this instance, counting a missing one as expired.
        /// </summary>
        protected bool IsAuthTokenExpired()
            => IsAuthTokenExpired(m_authResult);

        /// <summary>
        /// Blocking twin of ConnectAsync that waits on each step with .Result. It is used from the
        /// Graph auth callback, and its last fallback is AcquireTokenInteractiveAsync rather than
        /// the STA-thread variant.
        /// </summary>
        protected bool TryGetAuthResult()
        {
            try
            {
                // An empty cache means no silent path is possible, so Integrated Windows Auth is
                // tried first. If it fails, control falls through to interactive sign-in.
                if (!GetAccountsAsync().Result.Any())
                {
                    Logger.INFO("Trying to acquire token with integrated windows auth.");
                    if (AcquireTokenByIntegratedWindowsAuthAsync().Result)
                    {
                        Logger.INFO("AcquireTokenByIntegratedWindowsAuth was successfull.");
                        return true;
                    }
                }
                else
                {
                    // Accounts exist, but only one whose user name matches UserToken is used. With
                    // no match, or a null or empty UserToken, silent acquisition is skipped.
                    IAccount account = TryGetAccountFromUserTokenCache(UserToken).Result;
                    if (account != null)
                    {
                        Logger.INFO("Trying to acquire token silently.");
                        if (AcquireTokenSilentAsync(account).Result)
                        {
                            Logger.INFO("Trying to acquire token silently was successfull.");
                            return true;
                        }
                    }   
                }

                Logger.INFO("Trying to acquire token interactively.");
                if (AcquireTokenInteractiveAsync(_useBrowser).Result)
                {
                    Logger.INFO("AcquireTokenInteractive was successfull.");
                    return true;
                }
                else
                {
                    Logger.WARNING("AcquireTokenInteractive failed.");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Async connection sequence: Integrated Windows Auth when the cache is empty, silent
        /// acquisition for the UserToken account otherwise, then interactive sign-in. Each earlier
        /// step's failure leads to the next one, and it returns true on the first success.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            try
            {
                // Same sequence as TryGetAuthResult; each step is awaited before the next one
                // starts.
                if (!(await GetAccountsAsync()).Any())
                {
                    Logger.INFO("Trying to acquire token with integrated windows auth.");

                    // There is no account, acquire token by integrated Windows auth.
                    if (await AcquireTokenByIntegratedWindowsAuthAsync())
                    {
                        Logger.INFO("AcquireTokenByIntegratedWindowsAuth was successfull.");
                        return true;
                    }
                }
                else
                {
                    IAccount account = await TryGetAccountFromUserTokenCache(UserToken);
                    if (account != null)
                    {
                        Logger.INFO("Trying to acquire token silently.");

                        // Acquire token silent

                        if (await AcquireTokenSilentAsync(account))
                        {
                            Logger.INFO("Trying to acquire token silently was successfull.");
                            return true;
                        }
                    }   

                }

                Logger.INFO("Trying to acquire token interactively.");
                // IntPtr.Zero gives no parent window; the call runs on an STA worker thread and
                // has completed when the returned task is awaited.
                if (await AcquireTokenInteractive(IntPtr.Zero))
                {
                    Logger.INFO("AcquireTokenInteractive was successfull.");
                    return true;
                }
                else
                    Logger.WARNING("AcquireTokenInteractive failed.");
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        public IPublicClientApplication GetClientApp()
        {
            return m_clientApp;
        }

        /// <summary>
        /// Creates the Graph client on first use. A null return means creation failed and was
        /// logged.
        /// </summary>
        public GraphServiceClient GetServiceClient()
        {
            if (m_graphServiceClient is null)
                CreateServiceClient();

            return m_graphServiceClient;
        }

        /// <summary>
        /// Returns the first cached account whose user name equals a_email ignoring case, or null
        /// when a_email is null or empty or nothing matches.
        /// </summary>
        public async Task<IAccount> TryGetAccountFromUserTokenCache(string a_email)
        {
            IAccount rememberedAccount = null;
            if (!string.IsNullOrEmpty(a_email))
            {
                // The query is deferred, so Any and First each enumerate the fetched account list;
                // the cache is still fetched only once by the await.
                var accounts = from account in await m_clientApp.GetAccountsAsync()
                                where string.Equals(account.Username, a_email, StringComparison.InvariantCultureIgnoreCase)
                                select account;
                if (accounts.Any())
                    rememberedAccount = accounts.First();
            }
            return rememberedAccount;
        }

        public async Task<IEnumerable<IAccount>> GetAccountsAsync()
            => await m_clientApp.GetAccountsAsync();
        
        /// <summary>
        /// Returns true whenever removal completes without throwing, so a true result only tells
        /// that no exception occurred.
        /// </summary>
        public async Task<bool> RemoveAsync(IAccount a_account)
        {
            await m_clientApp.RemoveAsync(a_account);
            return true;
        }

        public AuthenticationResult GetAuthResult()
        {
            return m_authResult;
        }

        /// <summary>
        /// The &amp;&amp; short-circuits: without a matching account nothing is removed and false
        /// is returned.
        /// </summary>
        public async Task<bool> RemoveCurrentUserTokenFromUserCache(string a_userToken)
        {
            IAccount currentUser = await this.TryGetAccountFromUserTokenCache(a_userToken);
            return (currentUser != null) && 
                        await RemoveAsync(currentUser);
        }

        /// <summary>
        /// Read and write access to the browser redirect port. Writing it does not rebuild the
        /// client app.
        /// </summary>
        public int RedirectUrlPort
        {
            get
            {
                return _redirectUrlPort;
            }
            set
            {
                _redirectUrlPort = value;
            }
        }

        /// <summary>
        /// Treats a token as expired three minutes early, so requests never go out with a token
        /// about to lapse. Example: ExpiresOn 12:00 UTC gives a threshold of 11:57, so the check
        /// returns false at 11:56 and true at 11:57 or later.
        /// </summary>
        public static bool IsAuthTokenExpired(AuthenticationResult authResult)
        {
            if (authResult is null)
                return true;

            DateTimeOffset offsetCopy = authResult.ExpiresOn;
            DateTimeOffset offsetExpiredManually = offsetCopy.Subtract(new TimeSpan(0, 3, 0));   // 180 sec reserve

            return (DateTimeOffset.UtcNow < offsetExpiredManually) ? false : true;
        }

        /// <summary>
        /// Falls back to the GraphAPI log in case _logger is null, although the constructor already
        /// ensures a value.
        /// </summary>
        protected IATLog Logger
            => _logger ?? Log.GraphAPI;


        /// <summary>
        /// Reads the port from registry values through GraphAccessRegistry and accepts only 2
        /// through 65534. Example: a stored 8080 is used as is, while 0 or 65535 yields
        /// nDefaultValue.
        /// </summary>
        protected static int GetRedirectPortUrl(int nDefaultValue)
        {
            GraphAccessRegistry graphAccessRegistry = GraphAccessRegistry.GetGraphAccessValues();
            
            if (graphAccessRegistry is null)
                return nDefaultValue;

            if (!graphAccessRegistry.HasValue)
                return nDefaultValue;

            int nPort = graphAccessRegistry.RedirectUrlPort;

            if (nPort < 2)   // 0, 1 are system ports.
                return nDefaultValue;
            if (nPort > 65534)
                return nDefaultValue;
            
            return nPort;
        }

        /// <summary>
        /// One-shot interactive login that picks browser or embedded mode from remote-session
        /// detection. It blocks until sign-in ends and returns only success; the token stays in the
        /// temporary controller.
        /// </summary>
        public static bool AquireTokenInteractive(string          a_clientID, 
                                                  string          a_tenantId, 
                                                  string[]        a_scopes, 
                                                  IATLog          a_logger)
        {
            // This local Logger shadows the instance property of the same name, because static
            // methods have no instance.
            IATLog Logger = a_logger.Verify();

            if (string.IsNullOrEmpty(a_clientID))
            {
                Logger.WARNING("InvalidParameter: clientId null or empty.");
                return false;
            }

            if (string.IsNullOrEmpty(a_tenantId))
            {
                Logger.WARNING("InvalidParameter: tenantId null or empty.");
                return false;
            }

            // An empty scopes array passes this check; only null is rejected.
            if (a_scopes is null)
            {
                Logger.WARNING("InvalidParameter: scopes == null.");
                return false;
            }

            try
            {
                // A null user token is passed because this flow never looks up an account for
                // silent acquisition.
                GraphAccessController2 graphAccessController 
                  = new ( new ATGuid(a_clientID), 
                          a_tenantId, 
                          a_scopes,
                          null,
                          Logger);

                Task<bool> tsk = graphAccessController.AcquireTokenInteractive(IntPtr.Zero);

                if (tsk is null)
                {
                    Logger.WARNING("AquireTokenInteractive failed. Tsk.Result == false.");
                    return false;
                }

                // The task is already complete, so Result does not wait here.
                return tsk.Result;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Same as the overload above, but the caller chooses between the system browser and the
        /// embedded web view instead of relying on remote-session detection.
        /// </summary>
        public static bool AquireTokenInteractive(bool          useDefaultBrowser,
                                                  string        a_clientID, 
                                                  string        a_tenantId, 
                                                  string[]      a_scopes, 
                                                  IATLog        a_logger)
        {
            IATLog Logger = a_logger.Verify();

            if (string.IsNullOrEmpty(a_clientID))
            {
                Logger.WARNING("InvalidParameter: clientId null or empty.");
                return false;
            }

            if (string.IsNullOrEmpty(a_tenantId))
            {
                Logger.WARNING("InvalidParameter: tenantId null or empty.");
                return false;
            }

            if (a_scopes is null)
            {
                Logger.WARNING("InvalidParameter: scopes == null.");
                return false;
            }

            try
            {
                GraphAccessController2 graphAccessController 
                  = new ( new ATGuid(a_clientID), 
                          a_tenantId, 
                          a_scopes,
                          null,
                          useDefaultBrowser,
                          Logger);

                Task<bool> tsk = graphAccessController.AcquireTokenInteractive(IntPtr.Zero);

                if (tsk is null)
                {
                    Logger.WARNING("AcquireTokenInteractive failed. Task.Result == false.");
                    return false;
                }

                return tsk.Result;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }

        /// <summary>
        /// Forces the native client app (useBrowser false) and signs in through the custom embedded
        /// browser window, taking the given parent window handle.
        /// </summary>
        public static bool AquireTokenInteractive(IntPtr       parentWindow, 
                                                  string       a_clientID, 
                                                  string       a_tenantId, 
                                                  string[]     a_scopes, 
                                                  IATLog       a_logger)
        {
            IATLog Logger = a_logger.Verify();

            if (string.IsNullOrEmpty(a_clientID))
            {
                Logger.WARNING("InvalidParameter: clientId null or empty.");
                return false;
            }

            if (string.IsNullOrEmpty(a_tenantId))
            {
                Logger.WARNING("InvalidParameter: tenantId null or empty.");
                return false;
            }

            if (a_scopes is null)
            {
                Logger.WARNING("InvalidParameter: scopes == null.");
                return false;
            }

            try
            {
                GraphAccessController2 graphAccessController 
                  = new ( new ATGuid(a_clientID), 
                          a_tenantId, 
                          a_scopes,
                          null,
                          false, 
                          Logger);

                Task<bool> tsk = graphAccessController.AcquireTokenInteractiveUseEmbeddedUi(parentWindow);

                if (tsk is null)
                {
                    Logger.WARNING("AcquireTokenInteractiveUseEmbeddedUi failed. Task.Result == false.");
                    return false;
                }

                return tsk.Result;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
            return false;
        }
    }
}
