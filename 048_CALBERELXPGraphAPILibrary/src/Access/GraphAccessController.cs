/*
 * Obtains access tokens for Microsoft Graph through an MSAL public client application and hands
 * out a GraphServiceClient that attaches the most recent token to each request. The constructor
 * builds one of two MSAL apps: a native app with the default redirect URI, or a browser app
 * redirecting to a local port read from the registry. The public constructors choose the browser
 * variant when a remote session is detected. ConnectAsync tries integrated Windows auth, silent
 * acquisition for a remembered account and interactive sign-in, in that order. Every successful
 * acquisition stores its result in m_authResult, which the service client reads at request time.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.XPGraphAPILibrary.Access;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using Prompt = Microsoft.Identity.Client.Prompt;
using Microsoft.Identity.Client.Extensibility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Application = System.Windows.Application;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    public class GraphAccessController : IGraphAccess, IDisposable
    {
        private readonly IATLog _logger;
        /// <summary>
        /// Its Guid, formatted as a string, is the MSAL client ID for both builder variants.
        /// </summary>
        private readonly ATGuid  ClientId;            // AAD
        private readonly String  TenantId;            // AAD
        /// <summary>
        /// Concatenated directly with TenantId to form the authority, so the trailing slash is what
        /// separates the two parts.
        /// </summary>
        private readonly String  Instance = "https://login.microsoftonline.com/";
        /// <summary>
        /// The same array is passed to every token acquisition; the static helpers reject null but
        /// accept an empty array.
        /// </summary>
        private readonly String[] Scopes;
        /// <summary>
        /// Matched case-insensitively against cached account usernames when ConnectAsync looks for
        /// a remembered account.
        /// </summary>
        private readonly string   UserToken;
        /// <summary>
        /// When false, ConnectAsync removes a matching cached account and falls through to
        /// interactive sign-in instead of trying silent acquisition.
        /// </summary>
        private readonly bool     RememberAccount;
        
        public const int DefaultRedirectUrlPort = 1234;          // port of "http://localhost:1234" default redirect url
        /// <summary>
        /// Fixed at construction; it selects both which MSAL app is built and which interactive
        /// path AcquireTokenInteractive takes, so the redirect setup and the login flow stay
        /// matched.
        /// </summary>
        private readonly bool _useBrowser;

        /// <summary>
        /// BuildBrowserApp overwrites this before building. The redirect URI is baked into the app
        /// at build time, so changing RedirectUrlPort afterwards does not affect the existing app.
        /// </summary>
        protected int _redirectUrlPort = DefaultRedirectUrlPort;

        /// <summary>
        /// Assigned only after an acquisition completes without throwing, so a failed attempt
        /// leaves the previous result in place.
        /// </summary>
        private AuthenticationResult                 m_authResult;
        /// <summary>
        /// Stays null if the builder throws, because the failure is only logged and the constructor
        /// ignores the build method's return value.
        /// </summary>
        private IPublicClientApplication             m_clientApp;
        private GraphServiceClient                   m_graphServiceClient;
        /// <summary>
        /// m_winApp, m_mainWindow and _winThread are filled by CreateMainWindowIfRequired;
        /// m_mainWindow is the owner handed to the embedded web UI.
        /// </summary>
        private Application                          m_winApp;
        private Window                               m_mainWindow;
        private Thread                               _winThread;

        /// <param name="a_clientID">      AAD Anwendungs-ID      </param>
        /// <param name="a_tenantId">      AAD Mandanten-ID       </param>
        /// <param name="a_scopes">        Berechtigungen         </param>
        /// <param name="a_userToken">     Nutzer-ID              </param>
        /// <param name="a_rememberAccount"></param>
        public GraphAccessController(ATGuid   a_clientID,
                                     String   a_tenantId,
                                     String[] a_scopes,
                                     string   a_userToken,
                                     bool     a_rememberAccount) : this(a_clientID, a_tenantId, a_scopes, a_userToken, a_rememberAccount, RdpSessionInfo.IsRemoteSession(), Log.GraphAPI)
        {
        }

        /// <param name="a_clientID">      AAD Anwendungs-ID      </param>
        /// <param name="a_tenantId">      AAD Mandanten-ID       </param>
        /// <param name="a_scopes">        Berechtigungen         </param>
        /// <param name="a_userToken">     Nutzer-ID              </param>
        /// <param name="a_rememberAccount"></param>
        /// <param name="a_logger">        Logger                 </param>
        public GraphAccessController(ATGuid a_clientID,
                                     string a_tenantId,
                                     string[] a_scopes,
                                     string a_userToken,
                                     bool a_rememberAccount,
                                     IATLog a_logger) : this(a_clientID, a_tenantId, a_scopes, a_userToken, a_rememberAccount, RdpSessionInfo.IsRemoteSession(), a_logger)
        {
        }

        /// <summary>
        /// The public constructors pass RdpSessionInfo.IsRemoteSession() as useBrowser. The client
        /// app is built here, and construction succeeds even when building fails.
        /// </summary>
        protected GraphAccessController(ATGuid a_clientID,
                                        String a_tenantId,
                                        String[] a_scopes,
                                        string a_userToken,
                                        bool a_rememberAccount, bool useBrowser, IATLog a_logger)
        {
            ClientId              = a_clientID;
            TenantId              = a_tenantId;
            Scopes                = a_scopes;
            UserToken             = a_userToken;
            RememberAccount       = a_rememberAccount;
            _useBrowser           = useBrowser;
            _logger               = a_logger;

            // A null logger is replaced so that later Logger calls have a target; the Logger
            // property applies the same fallback.
            if (_logger == null)
            {
                _logger = Log.GraphAPI;
            }

            if (_useBrowser)
            {
                BuildBrowserApp(true);
            }
            else
            {
                BuildNativeClientApp(true);
            }
            
        }

        /// <summary>
        /// Builds the app with the default redirect URI used by the embedded web view flow. The
        /// flag is MSAL's PII logging switch. Failures are written to Log.GraphAPI rather than the
        /// injected logger, and the method returns false.
        /// </summary>
        protected bool BuildNativeClientApp(bool logAdditionalPersonalData)
        {
            try
            {
                m_clientApp =
                    PublicClientApplicationBuilder
                        .Create(ClientId.Guid.ToString())
                        .WithAuthority(Instance + TenantId, true)
                        .WithDefaultRedirectUri()
                        .WithLogging(MsalLogging, null, logAdditionalPersonalData)
                        .WithHttpClientFactory(GraphLoginHttpClientFactory.Create())
                        .Build();

                // The serializer is attached before the app is used, so silent acquisition and
                // account lookups in ConnectAsync see accounts persisted by earlier runs.
                TokenCacheHelper.EnableSerialization(m_clientApp.UserTokenCache);

                return true;

            }

            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Same as BuildBrowserApp's native counterpart, except that the redirect URI points to a
        /// local port so the system browser can hand the authorization response back to MSAL.
        /// </summary>
        protected bool BuildBrowserApp(bool logAdditionalPersonalData)
        {
            try
            {
                // The port is resolved first because the redirect URI below is built from it. The
                // value comes from the registry if valid, otherwise the default constant.
                _redirectUrlPort = GetRedirectPortUrl(DefaultRedirectUrlPort);

                m_clientApp =
                    PublicClientApplicationBuilder
                        .Create(ClientId.Guid.ToString())
                        .WithAuthority(Instance + TenantId, true)
                        .WithRedirectUri($"http://localhost:{_redirectUrlPort}")
                        .WithLogging(MsalLogging, null, logAdditionalPersonalData)
                        .WithHttpClientFactory(GraphLoginHttpClientFactory.Create())
                        .Build();

                TokenCacheHelper.EnableSerialization(m_clientApp.UserTokenCache);

                return true;

            }

            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// Convenience overload that treats the logon as interactive, so the window creation path
        /// is always taken.
        /// </summary>
        private void CreateMainWindowIfRequired(Visibility a_visibility)
        {
            CreateMainWindowIfRequired(true, a_visibility);
        }

        /// <summary>
        /// Reuses the host application's main window when one exists. Otherwise it starts an STA
        /// thread that runs a WPF dispatcher loop on a zero-size window kept out of the taskbar.
        /// m_mainWindow is assigned on that new thread, so it may still be unset when this method
        /// returns.
        /// </summary>
        private void CreateMainWindowIfRequired(bool a_interactiveLogonRequired, Visibility a_visibility)
        {
            // MainWindow gibts ggf bereits in der eigenen WPF-Anwendung(app): Application.Current.MainWindow
            // der _winThread erstellt die MainWindow nur in interactiven Anmeldeverfahren (a_interactiveLogonRequired == true) 
            //   und sonst NUR einmalig!!
            if (! a_interactiveLogonRequired) return;
            try
            {
                if (Application.Current != null)
                {
                    m_mainWindow = Application.Current.MainWindow;
                    if (m_mainWindow != null) return;
                }

                // The lambda either creates a new WPF Application or reuses the current one; both
                // paths run the hidden window on this thread.
                var winThread = new Thread(() =>
                                        {
                                            if (Application.Current == null)
                                            {
                                                m_winApp = new Application();
                                            }
                                            else
                                            {
                                                m_winApp = Application.Current;
                                            }

                                            m_mainWindow                = new Window();
                                            m_mainWindow.Height         = 0;
                                            m_mainWindow.Width          = 0;
                                            m_mainWindow.ShowInTaskbar  = false;
                                            m_mainWindow.WindowStyle    = WindowStyle.None;
                                            m_mainWindow.ShowActivated  = false;
                                            m_mainWindow.Visibility     = a_visibility;

                                            // Run blocks this thread and pumps messages until the
                                            // application shuts down, which keeps the window
                                            // usable as an owner for login UI.
                                            m_winApp.Run(m_mainWindow);
                                            return;
                                        });

                // WPF windows and the application object require a single-threaded apartment.
                winThread.SetApartmentState(ApartmentState.STA);
                winThread.Start();
                _winThread = winThread;
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }
        }

        /// <summary>
        /// Any exception from setting Visibility is swallowed, including a null window or access
        /// from a thread that does not own it.
        /// </summary>
        private void SetMainWindowVisibility(Visibility visibility)
        {
            try
            {
                m_mainWindow.Visibility = visibility;
            }
            catch
            {
                // If not Open -> not show
                return;
            }
        }

        /// <summary>
        /// Creates the Graph v1.0 client. The delegate runs for each outgoing request and reads
        /// m_authResult at that moment, so a later token acquisition is picked up without
        /// rebuilding the client. A successful acquisition must happen before the first request.
        /// </summary>
        private void CreateServiceClient()
        {
            try
            {
                m_graphServiceClient = new GraphServiceClient(
                    GraphServiceClientFactory.GetGraphServiceUrl(GraphApiVersion.V1_0).AbsoluteUri,
                    new DelegateAuthenticationProvider(
                        (requestMessage) =>
                        {
                            // Append the access token to the request.
                            requestMessage.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", m_authResult.AccessToken);

                            return Task.CompletedTask;
                        }), null);
            }
            catch (Exception ex)
            {
                // On failure m_graphServiceClient stays null; GetServiceClient then returns null.
                Log.GraphAPI.ERROR(ex);
            }
        }

        /// <summary>
        /// Forwards MSAL log callbacks to Log.GraphAPI with a level label. For example, a Warning
        /// with message "x" is logged at INFO as "Warning: person-related: x". Error and Verbose go
        /// to ERROR; Warning, Info and any other level go to INFO.
        /// </summary>
        private void MsalLogging(LogLevel level, string message, bool containsPii)
        {
            string personalDataIndicator = "person-related: " + message;

            switch (level)
            {
                case LogLevel.Error:
                    Log.GraphAPI.ERROR("Error: " + personalDataIndicator);
                    break;
                case LogLevel.Warning:
                    Log.GraphAPI.INFO("Warning: " + personalDataIndicator);
                    break;
                case LogLevel.Verbose:
                    Log.GraphAPI.ERROR("Verbose: " + personalDataIndicator);
                    break;
                case LogLevel.Info:
                    Log.GraphAPI.INFO("Info: " + personalDataIndicator);
                    break;
                default:
                    Log.GraphAPI.INFO(personalDataIndicator);
                    break;
            }
        }

        /// <summary>
        /// Asks MSAL for a token for the given account from the cache, refreshing if possible.
        /// MsalUiRequiredException returns false without logging, since it only means interaction
        /// is needed. Other errors are logged and also return false. The service client is not
        /// created here.
        /// </summary>
        public async Task<bool> AcquireTokenSilentAsync(IAccount a_account)
        {
            try
            {
                m_authResult = await m_clientApp
                    .AcquireTokenSilent(Scopes, a_account)
                    .ExecuteAsync();
            }
            catch (MsalUiRequiredException)
            {
                // Wenn "MsalUiRequiredException" -> Anmeldung nötig
                return false;
            }
            catch (Exception e)
            {
                Logger.ERROR(e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Routes to the system-browser or embedded-web-view flow according to the same flag that
        /// chose the app variant.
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
        /// Runs the interactive login with a custom embedded web UI owned by m_mainWindow. It
        /// follows the same thread pattern as the two methods below: MSAL runs on a dedicated STA
        /// thread, and the caller blocks on Join until the login finishes. The returned task is
        /// therefore already completed.
        /// </summary>
        public Task<bool> AcquireTokenInteractiveUseEmbeddedUi(IntPtr a_windowPtr)
        {
            try
            {
                // Captured by the lambda, because exceptions thrown on the worker thread would
                // otherwise not reach this method's handlers.
                Exception threadException = null;
                var thread = new Thread(() =>
                {
                    try
                    {
                        m_authResult = m_clientApp.AcquireTokenInteractive(Scopes)
                            .WithCustomWebUi(new EmbeddedBrowserWebUi(m_mainWindow, 600, 800))
                            .ExecuteAsync().Result;
                    }
                    catch (Exception ex)
                    {
                        threadException = ex;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                // .Result wraps failures in an AggregateException; GetBaseException unwraps it so
                // an MsalException reaches its own catch block.
                if (threadException != null) throw threadException.GetBaseException();
            }
            catch (MsalException msalex)
            {
                Log.GraphAPI.ERROR(msalex);
                return Task.FromResult(false);
            }
            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
                return Task.FromResult(false);
            }

            return Task.FromResult(true);
        }

        /// <summary>
        /// Interactive login in MSAL's embedded web view, with the account picker forced by
        /// SelectAccount. It is the default flow when no remote session was detected.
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
                        threadException = ex;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                // Rethrows the unwrapped worker exception on the calling thread; both catch blocks
                // log it and report false.
                if (threadException != null) throw threadException.GetBaseException();
            }
            catch (MsalException msalex)
            {
                Logger.ERROR(msalex);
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
        /// Interactive login in the system browser. The redirect goes to the local port fixed when
        /// BuildBrowserApp built the app, so this flow matches the browser variant of m_clientApp.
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
                        threadException = ex;
                    }
                });
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
                thread.Join();
                // As in the other interactive methods, the unwrapped exception is rethrown so the
                // catch blocks below can log it and return false.
                if (threadException != null) throw threadException.GetBaseException();
            }
            catch (MsalException msalex)
            {
                Logger.ERROR(msalex);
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
        /// Acquires a token for the signed-in Windows identity without UI. Any failure is logged
        /// and returns false, which lets ConnectAsync fall back to interactive login.
        /// </summary>
        public async Task<bool> AcquireTokenByIntegratedWindowsAuthAsync()
        {
            try
            {
                m_authResult = await m_clientApp
                    .AcquireTokenByIntegratedWindowsAuth(Scopes)
                    .ExecuteAsync();
            }
            catch (MsalException msalex)
            {
                Logger.ERROR(msalex);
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
        /// Username and password acquisition. It is the only acquisition path here that also
        /// creates the service client on success; the other paths leave that to GetServiceClient.
        /// </summary>
        public async Task<bool> AcquireTokenInteractiveAsync(string a_username, SecureString a_pw)
        {
            try
            {
                m_authResult = await m_clientApp
                    .AcquireTokenByUsernamePassword(Scopes, a_username, a_pw)
                        .ExecuteAsync();

                if (m_graphServiceClient == null)
                {
                    CreateServiceClient();
                }
            }
            catch (MsalException msalex)
            {
                Logger.ERROR(msalex);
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
        /// Reading returns the port resolved at construction for the browser variant; writing only
        /// changes the stored value.
        /// </summary>
        public int RedirectUrlPort
        {
            get => _redirectUrlPort;
            set => _redirectUrlPort = value;
        }


        /// <summary>
        /// Example traces: with an empty cache, integrated Windows auth is tried first and
        /// interactive login follows on failure. With cached accounts but none matching UserToken,
        /// integrated auth is skipped and interactive login is used. With a match and
        /// RememberAccount true, silent acquisition runs first. Any exception returns false.
        /// </summary>
        public async Task<bool> ConnectAsync()
        {
            try
            {
                bool acquireInteractive = false;

                // Integrated Windows auth is attempted only when the cache holds no accounts at
                // all.
                if (!(await GetAccountsAsync()).Any())
                {
                    Logger.INFO("Trying to acquire token with integrated windows auth.");
                    if (await AcquireTokenByIntegratedWindowsAuthAsync())
                    {
                        Logger.INFO("Acquireing token with integrated windows auth was successfull.");
                        return true;
                    }

                    Logger.INFO("Acquireing token with integrated windows auth failed.");
                    acquireInteractive = true;
                }
                else
                {
                    // Looks up the cached account whose username equals UserToken; a null or empty
                    // UserToken yields null.
                    IAccount userAccount = await TryGetAccountFromUserTokenCache(UserToken);

                    if (userAccount != null)
                    {
                        //Da RememberAccount = false -> RememberedAccount aus Cache entefrnen
                        if (!RememberAccount)
                        {
                            Logger.INFO("Found remembered account, user dont want to remember account anymore => Remove remembered account.");
                            
                            // Removing the account from the cache means later runs will not find
                            // it, and the user has to choose an account again.
                            await RemoveAsync(userAccount);

                            // Kein Fehler, interaktive login bitte!
                            acquireInteractive = true;
                        }
                        else
                        {
                            Logger.INFO("Trying to acquire token silently.");
                            // 'Datei': Token light speichern, im Memory ist es Teil der Cache
                            if (await AcquireTokenSilentAsync(userAccount))
                            {
                                Logger.INFO("Trying to acquire token silently was successfull.");
                                return true;
                            }

                            Logger.INFO("Acquireing token silently failed.");
                            acquireInteractive = true;
                        }
                    }
                    else
                    {
                        Logger.INFO("no remembered account found.");
                        acquireInteractive = true;
                    }
                }


                // Reached only when the earlier steps did not already return true.
                if (acquireInteractive)
                {
                    Logger.INFO("Trying to acquire token interactively.");
                    // The window handle argument is not read by the interactive methods, so
                    // IntPtr.Zero is sufficient.
                    if (await AcquireTokenInteractive(IntPtr.Zero))
                    {
                        Logger.INFO("Acquireing token interactively was successfull.");
                        return true;
                    }

                    Logger.INFO("Acquireing token interactively failed.");
                }
            }
            catch (Exception ex)
            {
                Logger.ERROR(ex);
            }

            return false;
        }

        /// <summary>
        /// May be null if building the app failed in the constructor.
        /// </summary>
        public IPublicClientApplication GetClientApp()
        {
            return m_clientApp;
        }

        /// <summary>
        /// Lazily creates the client on first use. Its requests still depend on m_authResult being
        /// set.
        /// </summary>
        public GraphServiceClient GetServiceClient()
        {
            if (m_graphServiceClient == null)
                CreateServiceClient();

            return m_graphServiceClient;
        }

        /// <summary>
        /// returns accounts in cache for clientid with username = UserToken
        /// </summary>
        /// <returns></returns>
        public async Task<IAccount> TryGetAccountFromUserTokenCache(string a_email)
        {
            // A null or empty address returns null without querying the cache. Otherwise the first
            // account whose username matches case-insensitively is returned; for example, "A@x"
            // matches a cached "a@X".
            IAccount rememberedAccount = null;

            if (!string.IsNullOrEmpty(a_email))
            {
                var result = (await m_clientApp.GetAccountsAsync()).Where(x => String.Equals(x.Username, a_email, StringComparison.InvariantCultureIgnoreCase));

                if (result.Any())
                {
                    rememberedAccount = result.First();
                }
            }

            return rememberedAccount;
        }

        /// <summary>
        /// returns accounts in cache for clientid
        /// </summary>
        /// <returns></returns>
        public async Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            // Returns every account in the serialized cache for this client ID, not only the one
            // matching UserToken.
            return await m_clientApp.GetAccountsAsync();
        }

        /// <summary>
        /// removes account from cache for clientid
        /// </summary>
        /// <returns></returns>
        public async Task<bool> RemoveAsync(IAccount a_account)
        {
            // Returns true once MSAL has finished removing the account; exceptions from MSAL
            // propagate to the caller.
            await m_clientApp.RemoveAsync(a_account);
            return true;
        }

        /// <summary>
        /// Null before the first successful acquisition and after Dispose.
        /// </summary>
        public AuthenticationResult GetAuthResult()
        {
            return m_authResult;
        }

        public async Task<bool> RemoveCurrentUserTokenFromUserCache(string a_userToken)
        {
            var userAccount = await TryGetAccountFromUserTokenCache(a_userToken);

            // Short-circuits: with no matching account, false is returned and nothing is removed.
            return userAccount != null && await RemoveAsync(userAccount);
        }

        /// <summary>
        /// Releases the MSAL app and drops the token and Graph client. The window reference is
        /// cleared only when this instance started its own window thread; a borrowed host main
        /// window is left referenced. Exceptions are logged, not thrown.
        /// </summary>
        public void Dispose()
        {
            try
            {
                m_authResult = null;

                if (m_clientApp != null)
                {
                    m_clientApp.SafeDispose();
                    m_clientApp = null;
                }

                m_graphServiceClient = null;

                if (_winThread != null)
                {
                    m_mainWindow = null;
                }
            }
            catch (Exception ex)
            {
                Log.GraphAPI.ERROR(ex);
            }
        }

        /// <summary>
        /// Falls back to Log.GraphAPI if no logger was set.
        /// </summary>
        protected IATLog Logger => _logger ?? Log.GraphAPI;

        /// <summary>
        /// Validates the registry port. For example, a missing entry, 1 or 65535 yields the
        /// default, while 8080 is returned unchanged.
        /// </summary>
        protected static int GetRedirectPortUrl(int nDefaultValue)
        {
            GraphAccessRegistry graphAccessRegistry = GraphAccessRegistry.GetGraphAccessValues();

            if (graphAccessRegistry == null) return nDefaultValue;
            if (!graphAccessRegistry.HasValue) return nDefaultValue;

            int nRedirectUrlPort = graphAccessRegistry.RedirectUrlPort;
            if (nRedirectUrlPort < 2) return nDefaultValue;
            if (nRedirectUrlPort > 65534) return nDefaultValue;
            return nRedirectUrlPort;
        }

        /// <summary>
        /// One-shot helper that validates its inputs and builds a controller without a user token.
        /// The remote-session check decides between browser and embedded login. The method blocks
        /// until the login finishes.
        /// </summary>
        public static bool AquireTokenInteractive(string        a_clientID,
                                                  string        a_tenantId,
                                                  string[]      a_scopes,
                                                  bool a_rememberAccount, IATLog a_logger)
        {
            IATLog l_logger = a_logger.Verify();

            if (string.IsNullOrEmpty(a_clientID))
            {
                l_logger.WARNING("InvalidParameter: clientId null or empty.");
                return false;
            }

            if (string.IsNullOrEmpty(a_tenantId))
            {
                l_logger.WARNING("InvalidParameter: tenantId null or empty.");
                return false;
            }

            if (a_scopes == null)
            {
                l_logger.WARNING("InvalidParameter: scopes == null.");
                return false;
            }
            

            try
            {
                // The injected logger is not passed on here, so the controller logs through
                // Log.GraphAPI.
                GraphAccessController controller = new GraphAccessController(new ATGuid(a_clientID), a_tenantId, a_scopes, null, a_rememberAccount);
                Task<bool> result = controller.AcquireTokenInteractive(IntPtr.Zero);
                if (result == null)
                {
                    l_logger.WARNING("AquireTokenInteractive failed. Tsk.Result == false.");
                    return false;
                }

                // The interactive methods return tasks that are already completed, so Result does
                // not wait here.
                return result.Result;
            }
            catch (Exception e)
            {
                l_logger.ERROR(e);
            }

            return false;
        }


        /// <summary>
        /// Same as the overload above, but the caller chooses the browser flow explicitly instead
        /// of relying on remote-session detection, and the controller uses the given logger.
        /// </summary>
        public static bool AquireTokenInteractive(bool useDefaultBrowser, string a_clientID, string a_tenantId, string[] a_scopes, bool a_rememberAccount, IATLog a_logger)
        {
            IATLog l_logger = a_logger.Verify();

            if (string.IsNullOrEmpty(a_clientID))
            {
                l_logger.WARNING("InvalidParameter: clientId null or empty.");
                return false;
            }

            if (string.IsNullOrEmpty(a_tenantId))
            {
                l_logger.WARNING("InvalidParameter: tenantId null or empty.");
                return false;
            }

            if (a_scopes == null)
            {
                l_logger.WARNING("InvalidParameter: scopes == null.");
                return false;
            }


            try
            {

                // useDefaultBrowser reaches the protected constructor directly, so it sets both
                // the app variant and the interactive flow.
                GraphAccessController controller = new GraphAccessController(new ATGuid(a_clientID), a_tenantId, a_scopes, null, a_rememberAccount, useDefaultBrowser, l_logger);
                Task<bool> result = controller.AcquireTokenInteractive(IntPtr.Zero);
                if (result == null)
                {
                    l_logger.WARNING("AquireTokenInteractive failed. Task.Result == false.");
                    return false;
                }
                // The task is already completed when AcquireTokenInteractive returns, so reading
                // Result yields the login outcome immediately.
                return result.Result;
            }
            catch (Exception e)
            {
                l_logger.ERROR(e);
            }

            return false;
        }


    }
}
