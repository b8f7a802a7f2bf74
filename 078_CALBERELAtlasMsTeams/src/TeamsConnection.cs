/*
 * Keeps one user's presence session with the Microsoft Teams presence service. Sign-in goes
 * through MSAL: cached accounts silently, then integrated Windows auth, then an interactive
 * prompt. The service then returns a skype token and region URLs, and candidate service URLs are
 * probed until one answers. Start resets the shared state and runs TryStart on the thread pool.
 * Once the first presence read succeeds, own presence is polled again 5 seconds after each poll
 * and events fire on changes. StopAsync cancels the shared stop token, waits under the
 * authentication semaphore for start, polling and endpoint deletion, then rebuilds the token
 * source. Many failures call ReconnectOnError, which stops and restarts after a one-minute delay.
 */
#region Using Directives

using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.MsTeams.Log;
using Microsoft.Identity.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static CALBEREL.Atlas.MsTeams.TeamsRestModel;

#endregion

namespace CALBEREL.Atlas.MsTeams
{
    internal class TeamsConnection : ITeamsConnection
    {
        #region Constants

        /// <summary>
        /// Joined to Host in CreateClientApplication to form the MSAL authority, which is passed
        /// with validation switched on.
        /// </summary>
        private static readonly string Tenant = "organizations";
        private static readonly string Host = "https://login.microsoftonline.com/";
        /// <summary>
        /// Client id of the MSAL public client application built in CreateClientApplication.
        /// </summary>
        private static readonly string TeamAppId = "00000000-0000-0000-0000-000000000000";
        /// <summary>
        /// Scopes requested by every silent, integrated Windows and interactive token acquisition
        /// in AuthenticateAsync.
        /// </summary>
        private static readonly string[] m_scopes = new string[] { "https://api.spaces.skype.com/.default" };
        /// <summary>
        /// Tried in this order by TryFindUrlPrefix when the registry names no area prefix. Each
        /// entry goes to TeamsServices.CreateDefaultUrls, and the first prefix whose presence probe
        /// succeeds is kept.
        /// </summary>
        private static readonly string[] m_knownAreaPrefix = new string[] { "", "emea.", "noam.", "apac.", "noamdf." };
        /// <summary>
        /// The environment variable XPHONE_TEAMS_URL names another sign-in and Teams service (e.g. a local stand-in,
        /// "http://127.0.0.1:18230/"): the requests of the HTTP client go there instead, with path and query kept.
        /// </summary>
        private static readonly string TeamsUrl = Environment.GetEnvironmentVariable("XPHONE_TEAMS_URL");
        
        /// <summary>
        /// Names are parsed case-insensitively from the availability and ShowAs strings in service
        /// responses, and sent back with ToString by SetPresenceAsync and SetEndpointPresenceAsync,
        /// so renaming a member changes what is sent and what can be parsed.
        /// </summary>
        public enum Availabilities
        {
            Offline,
            Available,
            AvailableIdle,
            Busy,
            BusyIdle,
            Away,
            DoNotDisturb,
            BeRightBack,
            /// <summary>
            /// Default out value of TryParsePresenceContent when no response entry matches.
            /// </summary>
            PresenceUnknown
        }

        /// <summary>
        /// Parsed case-insensitively from the activity strings of presence responses and sent back
        /// with ToString, so member names have to match the service's activity strings.
        /// </summary>
        public enum Activities
        {
            InAConferenceCall, 
            InACall,
            Presenting,
            OffWork,
            InAMeeting,
            Available,
            Inactive,
            Busy,
            DoNotDisturb,
            BeRightBack,
            Away,
            OutOfOffice,
            Offline,
            UrgentInterruptionsOnly,
            /// <summary>
            /// Default out value of TryParsePresenceContent when no response entry matches.
            /// </summary>
            PresenceUnknown
        }

        /// <summary>
        /// Filled by TryGetTeamsInformation from the authorization response. SkypeToken is sent by
        /// AddHeaderToRequest for every mode other than TeamsToken, and Services is the first
        /// candidate TryFindUrlPrefix probes.
        /// </summary>
        public class TeamsInformation
        {
            public string SkypeToken;
            public string Region;
            public string Partition;
            public TeamsServices Services;
        }

        #endregion

        /// <summary>
        /// The start completion source is created already completed with false, so a StopAsync
        /// before any Start can await it without hanging.
        /// </summary>
        public TeamsConnection(ILog a_log)
        {
            Log = a_log;
            ConnectionState = ATConnectionState.NotConnected;
            m_startTaskCompleted = new TaskCompletionSource<bool>();
            m_startTaskCompleted.SetResult(false);
        }

        #region Events

        /// <summary>
        /// Raised synchronously on whichever thread sets ConnectionState, and only when the value
        /// really changes.
        /// </summary>
        public event EventHandler<ATEventArg<ATConnectionState>> ConnectionStateChanged;
        /// <summary>
        /// Raised with null when presence is cleared (start, stop, unparseable response), otherwise
        /// with the newly stored presence.
        /// </summary>
        public event EventHandler<ATEventArg<TeamsPresence?>> PresenceStateChanged;
        /// <summary>
        /// Raised when MSAL writes its token cache (new serialized bytes) or the signed-in user
        /// name changes, so the host can persist the token bytes and pass them back to Start.
        /// </summary>
        public event EventHandler<ATEventArg<(byte[] userToken, string userName)>> UserInformationChanged;
        /// <summary>
        /// Raised with true by GetPresenceSelfAsync whenever its authentication check fails.
        /// </summary>
        public event EventHandler<ATEventArg<bool>> TeamsAuthenticationFailed;

        #endregion

        #region Properties

        private ILog Log { get; set; }

        /// <summary>
        /// Set to the local time of the first probe run that ends in a name resolution failure, and
        /// kept through further failing runs. Cleared when a probe succeeds or a run fails for
        /// another reason.
        /// </summary>
        public DateTime? LastNetworkErrorTime { get; private set; }

        public ATConnectionState ConnectionState
        {
            get { return m_connectionState; }
            // The equality check keeps repeated assignments, such as ConnectionPending in both
            // Start and ReconnectOnError, from raising duplicate events.
            private set
            {
                if (value == m_connectionState)
                {
                    return;
                }

                m_connectionState = value;
                ConnectionStateChanged?.Invoke(this, new ATEventArg<ATConnectionState>(m_connectionState));
            }
        }

        public (byte[] userToken, string userName) UserInformation
        {
            get { return (m_userToken, m_userName); }

            // A non-null token always replaces the stored one and counts as a change, even with
            // identical bytes. A null token leaves the stored one in place. A name counts only
            // when non-null and different under a culture-invariant comparison. Example: (null,
            // "a") set twice raises one event, while (bytes, null) set twice raises two.
            private set
            {
                var changed = value.userToken != null;
                if (changed) 
                {
                    m_userToken = value.userToken;
                }

                if (value.userName != null && !string.Equals(value.userName, m_userName, StringComparison.InvariantCulture))
                {
                    changed = true;
                    m_userName = value.userName;
                }

                if (changed)
                {
                    UserInformationChanged?.Invoke(this, new ATEventArg<(byte[] userToken, string userName)>((m_userToken, m_userName)));
                }
            }
        }

        public TeamsPresence? PresenceState
        {
            get
            {
                lock (m_presenceLock)
                {
                    return m_presenceState; 
                }
            }
            // Comparison and store happen under the lock, but logging and the event happen outside
            // it, so handlers run without holding m_presenceLock. Only the caller that actually
            // changed the value raises the event.
            private set
            {
                TeamsPresence? eventPayload = null;
                bool presenceSet;
                // ICS UI C4BIMClient runs on UI thread and MS Team signals observe this changes on other thread pool thread
                // -> must protect this for example to ensure only the latest event is fired
                lock (m_presenceLock)
                {
                    presenceSet = !IsEqual(m_presenceState, value);
                    if (presenceSet)
                    {
                        m_presenceState = value;
                        // The payload is captured inside the lock, so the log and event report
                        // exactly the value this call stored, even if another thread replaces it
                        // right after.
                        eventPayload = m_presenceState;
                    }
                }
                if (presenceSet)
                {
                    if (eventPayload != null)
                    {
                        Log.LogInfo($"Availability = '{eventPayload.Value.Availability}' Activity = '{eventPayload.Value.Activity}' Forced = '{eventPayload.Value.Forced}");
                    }
                    else
                    {
                        Log.LogInfo("Presence not available");
                    }
                    PresenceStateChanged?.Invoke(this, new ATEventArg<TeamsPresence?>(eventPayload));
                }
            }
        }

        #endregion

        /// <summary>
        /// Two nulls are equal and one null against a value is unequal; otherwise all three fields
        /// must match. Example: null against {Available, Available, false} is unequal, so the first
        /// parsed presence after a reset always raises PresenceStateChanged.
        /// </summary>
        internal static bool IsEqual(TeamsPresence? a_first, TeamsPresence? a_second)
        {
            if (a_second == null || a_first == null)
            {
                return a_second == null && a_first == null;
            }

            return a_second.Value.Availability == a_first.Value.Availability &&
                   a_second.Value.Activity == a_first.Value.Activity &&
                   a_second.Value.Forced == a_first.Value.Forced;
        }

        #region Start / Stop / ReConnect

        /// <summary>
        /// Starts with no parent window for the interactive prompt and no stored token cache bytes.
        /// </summary>
        public void Start()
        {
            Start(IntPtr.Zero, null);
        }

        /// <summary>
        /// Ignored while a stop is in progress. Otherwise a fresh completion source is created
        /// under the lock so that a later StopAsync waits for this run. State is reset, with
        /// PresenceState = null raising an event if a presence was known, and TryStart runs on the
        /// thread pool, so this returns at once.
        /// </summary>
        public void Start(IntPtr a_parentWindow, byte[] a_userToken)
        {
            lock (m_startStopLock)
            {
                if (m_stopPending)
                {
                    return;
                }

                m_startTaskCompleted = new TaskCompletionSource<bool>();
            }

            // A new client for each start, built with the cached proxy choice. StopAsync disposed
            // the previous one, and a new MSAL application is later bound to this one when proxies
            // are off.
            m_httpClient = CreateHttpClient();
            m_parentWindow = a_parentWindow;
            m_userName = null;
            m_userToken = a_userToken;
            ConnectionState = ATConnectionState.ConnectionPending;
            // The name is cleared but the supplied token bytes are kept, so the MSAL cache
            // callbacks load them on the next token acquisition.
            PresenceState = null;
            m_teamsServices = null;
            m_teamsInformation = null;
            Task.Run(() => TryStart(false));
        }

        /// <summary>
        /// With proxies on, the handler leaves Proxy null with UseProxy set, so the system default
        /// proxy is used with the process's default credentials. With proxies off, connections go
        /// direct. When the redirect environment variable is set, either handler is wrapped in
        /// RedirectHandler.
        /// </summary>
        private HttpClient CreateHttpClient()
        {
            HttpClient result;
            if (IsEnableProxy()) 
            {
                Log.LogInfo("Build HTTP client that uses the default Proxy Settings");
                var handler = new HttpClientHandler()
                {
                    Proxy = null,
                    UseProxy = true,
                    DefaultProxyCredentials = CredentialCache.DefaultCredentials
                };
                result = new HttpClient(TeamsUrl == null ? (HttpMessageHandler)handler : new RedirectHandler(handler));
            }
            else
            {
                Log.LogInfo("Build HTTP client that that does not use any Proxy Settings");
                var handler = new HttpClientHandler()
                {
                    Proxy = null,	
                    UseProxy = false,
                };
                result = new HttpClient(TeamsUrl == null ? (HttpMessageHandler)handler : new RedirectHandler(handler));
            }

            return result;
        }

        /// <summary>
        /// A false argument begins a new session id and resets the scenario counter, then reads
        /// presence with isConnect true so success moves the state to Connected. Polling starts
        /// after that. On failure, or when called with true from ReconnectOnError, it waits one
        /// minute on the stop token and reruns itself without delay. The rerun completes the start
        /// task later.
        /// </summary>
        private async Task TryStart(bool a_startWithDelay = false)
        {
            try
            {
                if (!a_startWithDelay)
                {
                    m_sessionId = Guid.NewGuid().ToString();
                    m_scenarioId = 1u;
                    // Arguments: not inside the authentication lock, no reconnect on error (this
                    // method does its own retry), and mark the connection as established on
                    // success.
                    if (await GetPresenceSelfAsync(false, false, true))
                    {
                        // Removes an endpoint id still set from an earlier run without scheduling
                        // reconnects. With no id it returns at once.
                        await DeleteEndpointAsync(false, false);
                        TriggerNextGetPresenceSelf();
                        m_startTaskCompleted.SetResult(true);
                        return;
                    }
                }

                // A StopAsync cancels this delay with TaskCanceledException, which completes the
                // start task with false so StopAsync's wait can finish.
                await Task.Delay(TimeSpan.FromSeconds(1.0 * 60.0), m_stopTokenSource.Token); //wait to many system resources
                Task.Run(() => TryStart());
            }
            catch (TaskCanceledException) 
            {
                m_startTaskCompleted.SetResult(false);
            }
            catch (Exception e)
            {
                m_startTaskCompleted.SetResult(false);
                Log.LogException(e);
            }
        }

        /// <summary>
        /// Only the first concurrent call proceeds. A second call returns at once without waiting
        /// for the stop to finish. Cancelling the stop token under the lock ends TryStart's delay,
        /// the presence poll chain and any MSAL call waiting on that token.
        /// </summary>
        public async Task StopAsync()
        {
            lock (m_startStopLock)
            {
                if (m_stopPending)
                {
                    return;
                }

                m_stopPending = true;
                m_stopTokenSource.Cancel();
            }

            try
            {
                ConnectionState = ATConnectionState.Disconnecting;

                // Holding the authentication semaphore keeps any sign-in from running while the
                // connection is torn down. Endpoint deletion therefore runs with the inside-lock
                // flag set.
                await m_authenticationLock.WaitAsync();
                try
                {
                    // Waits for start to settle, the poll chain to end and the endpoint to be
                    // deleted. The poll task ends as cancelled, so the exception is swallowed.
                    await Task.WhenAll(m_startTaskCompleted.Task, m_getPresenceSelfTask, DeleteEndpointAsync(true, false));
                }
                catch { }

                PresenceState = null;
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
            finally
            {
                // Clearing the result, the renewal time (MinValue makes IsTokenExpired true) and
                // the MSAL application forces the next start to sign in again with a newly built
                // client application.
                m_authenticationResult = null;
                m_renewalTime = DateTimeOffset.MinValue;
                m_publicClientApplication = null;
                m_httpClient?.SafeDispose();
                m_httpClient = null;

                // The token source is replaced and the stop flag cleared only after teardown, so
                // Start calls during the stop are ignored rather than racing with it.
                lock (m_startStopLock)
                {
                    m_stopTokenSource.SafeDispose();
                    m_stopTokenSource = new CancellationTokenSource();
                    m_stopPending = false;
                }

                m_authenticationLock.Release();
            }

            Log.LogInfo("Connection to Microsoft Teams closed");
            ConnectionState = ATConnectionState.NotConnected;
        }

        #endregion

        #region Teams Authentication

        /// <summary>
        /// MSAL keeps no persistent cache here. Before each cache access it loads the bytes in
        /// UserInformation.userToken, and after each access it serializes the cache back through
        /// the UserInformation setter, which raises UserInformationChanged for the host to store.
        /// </summary>
        private void CreateClientApplication()
        {
            PublicClientApplicationBuilder builder = PublicClientApplicationBuilder.Create(TeamAppId)
                .WithAuthority(Host + Tenant, true)
                .WithDefaultRedirectUri();

            m_publicClientApplication = CreateClientApplication(builder);

            // Cache Calbacks own UserToken and get it invoked by MSAL
            m_publicClientApplication.UserTokenCache.SetBeforeAccess(
                (TokenCacheNotificationArgs a_args) => { a_args.TokenCache.DeserializeMsalV3((UserInformation.userToken)); }
                );

            m_publicClientApplication.UserTokenCache.SetAfterAccess(
                (TokenCacheNotificationArgs a_args) => { UserInformation = ((a_args.TokenCache.SerializeMsalV3()), null); }
                );
        }

        /// <summary>
        /// Logging is attached in both cases. With proxies on, MSAL uses its own HTTP handling.
        /// Otherwise it gets a factory over the connection's current m_httpClient, so the client
        /// application has to be created after Start has built that client.
        /// </summary>
        private IPublicClientApplication CreateClientApplication(PublicClientApplicationBuilder a_builder)
        {
            a_builder.WithLogging(MsalLogging, enablePiiLogging: true);

            if (IsEnableProxy()) 
            {
                Log.LogInfo("Build ClientApplication that uses the default Proxy Settings.");
                return a_builder.Build();
            }
            
            Log.LogInfo("Build ClientApplication that does not use any Proxy Settings");
            return a_builder.WithHttpClientFactory(GetNoProxyHttpClientFactory()).Build();
        }

        /// <summary>
        /// The registry is read once per instance. Later registry changes take effect only for a
        /// new TeamsConnection.
        /// </summary>
        private bool IsEnableProxy()
        {
            if (m_enableProxy == null) 
            {
                m_enableProxy = RegistrySettings.GetEnableProxy();
            }

            return (bool)m_enableProxy;
        }

        /// <summary>
        /// Every MSAL message is prefixed as person-related because PII logging is enabled for
        /// MSAL. MSAL levels are mapped onto the two log methods available.
        /// </summary>
        private void MsalLogging(LogLevel level, string message, bool containsPii)
        {
            var messageWithPiiInfo = "person-related: "+message;
            switch (level)
            {
                case LogLevel.Error:
                    Log.LogError("Error: " + messageWithPiiInfo);
                    break;
                case LogLevel.Warning:
                    Log.LogInfo("Warning: " + messageWithPiiInfo);
                    break;
                case LogLevel.Verbose:
                    Log.LogError("Verbose: " + messageWithPiiInfo);
                    break;
                case LogLevel.Info:
                    Log.LogInfo("Info: " + messageWithPiiInfo);
                    break;
                default:
                    Log.LogInfo(messageWithPiiInfo ?? "");
                    break;
            }
        }

        /// <summary>
        /// Shares the connection's proxy-free HttpClient with MSAL instead of creating another one.
        /// </summary>
        private IMsalHttpClientFactory GetNoProxyHttpClientFactory()
        {
            return new NoProxyHttpClientFactory(m_httpClient);
        }

        /// <summary>
        /// Pass true only when the caller already holds m_authenticationLock, as StopAsync does for
        /// endpoint deletion, otherwise this would wait on itself. Waiting honours the stop token.
        /// If that wait is cancelled, the outer catch returns false and, with lockTaken still
        /// false, nothing is released.
        /// </summary>
        private async Task<bool> AuthenticateAsync(bool a_calledInsideAuthenticationLock = false)
        {
            var lockTaken = false;
            try
            {
                if (!a_calledInsideAuthenticationLock) 
                {
                    await m_authenticationLock.WaitAsync(m_stopTokenSource.Token);
                    lockTaken = true;
                }

                if (m_publicClientApplication == null)
                    CreateClientApplication();

                // The loop ends only by returning or when a stop is pending. trySilent turns false
                // after a non-network service failure, so later passes go straight to the
                // interactive prompt where another account can be picked.
                var trySilent = true;
                while(true)
                {
                    // Each pass first clears the result and MRI, so a failed pass leaves no stale
                    // token or identity for requests to use.
                    m_authenticationResult = null;
                    m_mri = null;
                    AuthenticationResult authResult = null;
                    string authMethod = "";

                    if (trySilent)
                    {
                        try
                        {
                            // Cached accounts are tried in order and the first non-null silent
                            // result wins. Each failure is appended to authMethod for the final
                            // log line.
                            IEnumerable<IAccount> accounts = (await m_publicClientApplication.GetAccountsAsync()).ToList();
                            if (accounts.Any())
                            {
                                authMethod = "AcquireTokenSilent";
                                foreach (var account in accounts)
                                {
                                    try
                                    {
                                        Log.LogInfo($"Start '{authMethod}' with account '{account}'");
                                        authResult = await m_publicClientApplication.AcquireTokenSilent(m_scopes, account).ExecuteAsync(m_stopTokenSource.Token);
                                        Log.LogInfo($"Finished '{authMethod}' with account '{account}'");
                                        if (authResult != null) 
                                        {
                                            authMethod += " ('" + account.Username + "' succeeded)";
                                            break;
                                        }
                                        else {
                                            authMethod += " ('" + account.Username + "' failed with null result)";
                                        }
                                    }
                                    catch (MsalException e)
                                    {
                                        // Only the first 20 characters of the MSAL message are
                                        // kept. A 50-character message is cut to 20, and a
                                        // 12-character one is kept whole.
                                        authMethod += " ('" + account.Username + "' failed with " + e.Message.Substring(0, Math.Min(20, e.Message.Length)) + ")";
                                    }
                                }
                            }
                            else
                            {
                                // With no cached account, integrated Windows auth is tried. An
                                // MsalException from it falls through to the interactive prompt,
                                // while cancellation or any other exception ends the attempt with
                                // false.
                                authMethod = "AcquireTokenByIntegratedWindowsAuth";
                                Log.LogInfo("Start '" + authMethod + "'");
                                authResult = await m_publicClientApplication.AcquireTokenByIntegratedWindowsAuth(m_scopes).ExecuteAsync(m_stopTokenSource.Token);
                                Log.LogInfo("Finished '" + authMethod + "'");
                            }
                        }
                        catch (MsalException e)
                        {
                            Log.LogException(e, "Exception in " + authMethod);
                        }
                        catch (OperationCanceledException e)
                        {
                            Log.LogException(e, "Exception in " + authMethod);
                            return false;
                        }
                        catch (Exception e)
                        {
                            Log.LogException(e, "Exception in " + authMethod);
                            return false;
                        }
                    }

                    // The interactive prompt runs only when the silent stage produced nothing or
                    // was skipped. It forces account selection and is owned by the host window
                    // when one was passed to Start.
                    if (!m_stopPending && authResult == null)
                    {
                        authMethod += " -> AcquireTokenInteractive";
                        try
                        {
                            Log.LogInfo("Start '" + authMethod + "'");
                            var builder = m_publicClientApplication.AcquireTokenInteractive(m_scopes);
                            builder.WithPrompt(Prompt.SelectAccount);
                            if (m_parentWindow != IntPtr.Zero)
                            {
                                builder.WithParentActivityOrWindow(m_parentWindow);
                            }
                            authResult = await builder.ExecuteAsync(m_stopTokenSource.Token).WithCancellation(m_stopTokenSource.Token);
                            Log.LogInfo("Finished '" + authMethod + "'");
                        }
                        catch (OperationCanceledException e)
                        {
                            Log.LogException(e, "Exception in " + authMethod);
                            return false;
                        }
                        catch (MsalException e)
                        {
                            Log.LogException(e, "Exception in " + authMethod);
                            return false;
                        }
                    }

                    if (!m_stopPending && authResult !=  null)
                    {
                        m_authenticationResult = authResult;
                        // Renewal is one minute before expiry. A token expiring at 10:00:00 gets a
                        // renewal time of 09:59:00, and from then on IsTokenExpired makes the next
                        // call sign in again.
                        m_renewalTime = authResult.ExpiresOn - TimeSpan.FromSeconds(60);
                        // A null token leaves the cache bytes unchanged and only updates the user
                        // name.
                        UserInformation = (null, authResult.Account.Username);
                        // Presence responses are matched against this MRI, so it has to be set
                        // before any presence request.
                        m_mri = CreateMri(m_authenticationResult.UniqueId);

                        Log.LogInfo($"Successfull autenticated to Microsoft by {authMethod}. User: '{authResult.Account.Username}' renewal: '{m_renewalTime}'");

                        // The result is ignored. On failure m_teamsInformation is null, and
                        // TryFindUrlPrefix falls back to the known area prefixes.
                        await TryGetTeamsInformation();

                        var (success, isNetworkError) = await TryFindUrlPrefix();
                        if (success)
                        {
                            Log.LogInfo("Access to Teams succeeded with user '" + authResult.Account.Username + "' and presence service '" + m_teamsServices.UnifiedPresence + "'");
                            return true;
                        }
                        else
                        {
                            Log.LogInfo($"Access to Teams failed. isNetworkError: '{isNetworkError}'");
                            // A name resolution failure keeps the silent path for the next pass,
                            // because the account itself is not in question.
                            if (!isNetworkError)
                            {
                                trySilent = false;
                            }
                        }
                    }
                    var authResultLog = authResult != null ? authResult.Account.Username : "no authentication result";
                    Log.LogInfo($"StopPending: {m_stopPending} AuthenticationResult: {authResultLog}");

                    if (m_stopPending)
                    {
                        break;
                    }
                    authResult = null;
                }
            }
            catch(Exception e)
            {
                Log.LogException(e);
                return false;
            }
            finally
            {
                if (lockTaken)
                {
                    m_authenticationLock.Release();
                }
            }

            return false;
        }

        /// <summary>
        /// A registry prefix overrides the search. Without one, the region services from the
        /// authorization response are tried first, then each known prefix. isNetworkError ends up
        /// reflecting only the last failed probe. Example: the regional services fail on name
        /// resolution and the last prefix fails with an HTTP error status, so the result is (false,
        /// false).
        /// </summary>
        private async Task<(bool success, bool isNetworkError)> TryFindUrlPrefix()
        {
            IEnumerable<string> searchPrefix;
            var isNetworkError = false;

            if (RegistrySettings.GetAreaPrefix() == null)
            {
                if (m_teamsInformation != null)
                {
                    var res = await CheckTeamsServices(m_teamsInformation.Services);
                    if (res.success)
                    {
                        LastNetworkErrorTime = null;
                        m_teamsServices = m_teamsInformation.Services;
                        Log.LogInfo("Connect with received team services '" + m_teamsServices.UnifiedPresence + "', '" + m_teamsServices.ChatService + "' and '" + m_teamsServices.AppService + "' succeeded.");
                        return (true, false);
                    }
                    else
                    {
                        isNetworkError = res.isNetworkError;
                    }
                }
                searchPrefix = m_knownAreaPrefix;
            }
            else
            {
                searchPrefix = new[] { RegistrySettings.GetAreaPrefix() };
            }

            foreach (var areaPrefix in searchPrefix)
            {
                Log.LogInfo("Try to connect with area prefix '" + areaPrefix + "'.");
                // Candidate URLs come from the prefix. m_teamsServices is set only once the probe
                // succeeds, so later requests never use an unverified set.
                var services = TeamsServices.CreateDefaultUrls(areaPrefix);
                var res = await CheckTeamsServices(services);

                if (res.success)
                {
                    LastNetworkErrorTime = null;
                    Log.LogInfo("Connect with area prefix '" + areaPrefix + "' succeeded.");
                    m_teamsServices = services;
                    return (true, false);
                }
                else
                {
                    isNetworkError = res.isNetworkError;
                }
                Log.LogInfo("Connect with area prefix '" + areaPrefix + "' failed.");
            }

            if (!isNetworkError)
            {
                LastNetworkErrorTime = null;
            }
            else
            {
                if (LastNetworkErrorTime == null)
                {
                    LastNetworkErrorTime = DateTime.Now;
                }
            }

            return (false, isNetworkError);
        }

        /// <summary>
        /// Probes candidate URLs by requesting own presence with the bearer token. Error statuses
        /// are returned without retry, and success means a 2xx status. A name resolution
        /// HttpRequestException reports a network error, and other HttpRequestExceptions report a
        /// plain failure. Any other exception propagates to AuthenticateAsync, which returns false.
        /// </summary>
        private async Task<(bool success, bool isNetworkError)> CheckTeamsServices(TeamsServices a_services)
        {
            try
            {
                using (var response = await SendCommandAsync(GetPresence.Method, Authenticate.TeamsToken, GetPresence.Uri(a_services),
                    new GetPresence.RequestEntry[]
                    {
                        new GetPresence.RequestEntry()
                        {
                            Mri = m_mri,
                        },
                    },
                    a_retryOnlyOnExceptions: true))
                {
                    return (response.IsSuccessStatusCode, false);
                }
            }
            catch (HttpRequestException e)
            {
                if (IsNoConnectionException(e))
                {
                    return (false, true);
                }
            }
            return (false, false);
        }

        /// <summary>
        /// Only a WebException inner exception with NameResolutionFailure counts as having no
        /// connection. Every other status or inner exception type is treated as a service failure.
        /// </summary>
        private bool IsNoConnectionException(HttpRequestException a_requestEx)
        {
            // Exception WinHTTP error code 12007 NameResolutionFailure WinHTTP not initialized for the current process
            var ex = a_requestEx.InnerException as WebException;
            if (ex == null)
            {
                return false;
            }
            return ex.Status == WebExceptionStatus.NameResolutionFailure;
        }

        /// <summary>
        /// Posts with the bearer token and no body, then reads tokens.skypeToken, region, partition
        /// and the regionGtms service URLs from the JSON. A missing nested node throws, and the
        /// catch leaves m_teamsInformation null, so a partly filled object is never kept.
        /// </summary>
        private async Task<bool> TryGetTeamsInformation()
        {
            try
            {
                using (var skypeTokenResponse = await SendCommandAsync(HttpMethod.Post, Authenticate.TeamsToken, "https://authsvc.teams.microsoft.com/v1.0/authz",null))
                {
                    if (skypeTokenResponse.IsSuccessStatusCode)
                    {
                        JObject skypeToken = (JObject) JsonConvert.DeserializeObject(await skypeTokenResponse.Content.ReadAsStringAsync());
                        Log.LogInfo($"TryGetTeamsInformation Result region '{(string)skypeToken["region"]}' partition '{(string)skypeToken["partition"]}'");
                        m_teamsInformation = new TeamsInformation()
                        {
                            Services = new TeamsRestModel.TeamsServices(),
                        };
                        m_teamsInformation.SkypeToken = (string)skypeToken["tokens"]["skypeToken"];
                        m_teamsInformation.Region = (string)skypeToken["region"];
                        m_teamsInformation.Partition = (string)skypeToken["partition"];
                        m_teamsInformation.Services.UnifiedPresence = (string)skypeToken["regionGtms"]["unifiedPresence"];
                        m_teamsInformation.Services.AppService = (string)skypeToken["regionGtms"]["appService"];
                        m_teamsInformation.Services.ChatService = (string)skypeToken["regionGtms"]["chatService"];
                        return true;
                    }
                    Log.LogError($"TryGetSkypeToken Failed {skypeTokenResponse}");
                    m_teamsInformation = null;
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            m_teamsInformation = null;
            return false;
        }

        /// <summary>
        /// The result is compared for equality with response entry MRIs in TryParsePresenceContent,
        /// so both sides must use this same form.
        /// </summary>
        private static string CreateMri(string a_uniqueId)
        {
            return "8:orgid:" + a_uniqueId;
        }

        /// <summary>
        /// Runs on the thread pool so callers never wait for the restart. The restart is a full
        /// stop followed by a new client and TryStart(true), which waits one minute before reading
        /// presence again. The parent window and stored token bytes from Start are kept. The
        /// restart is skipped if another stop began in between.
        /// </summary>
        private void ReconnectOnError()
        {
            Task.Run(async () =>
            {
                await StopAsync();
                ConnectionState = ATConnectionState.ConnectionPending;

                lock (m_startStopLock)
                {
                    if (m_stopPending)
                    {
                        return;
                    }

                    m_startTaskCompleted = new TaskCompletionSource<bool>();
                }

                m_httpClient = CreateHttpClient();
                Task.Run(() => TryStart(true));
            });
        }

        /// <summary>
        /// Compared against UTC now. MinValue, both initially and after a stop, always reads as
        /// expired.
        /// </summary>
        private bool IsTokenExpired => m_renewalTime < DateTimeOffset.UtcNow;

        /// <summary>
        /// Signs in only after the renewal time has passed. On failure it schedules
        /// ReconnectOnError when asked, yet still returns false, so callers must not schedule
        /// another reconnect for that case.
        /// </summary>
        private async Task<bool> IsAuthenticateAsync(bool a_calledInsideAuthenticationLock = false, bool a_reconnectOnError = true)
        {
            bool result = !IsTokenExpired;
            if (result == false)
            {
                result = await AuthenticateAsync(a_calledInsideAuthenticationLock);
            }

            var returnValue = result;

            if (result == false && a_reconnectOnError)
            {
                ReconnectOnError();
            }

            return returnValue;
        }

        /// <summary>
        /// Null whenever no authentication result is held, for example while a sign-in pass is
        /// running.
        /// </summary>
        private string AccessToken => m_authenticationResult?.AccessToken;

        #endregion

        #region Endpoint Creation and Presence

        /// <summary>
        /// The endpoint id is reserved under the lock so two concurrent callers create one
        /// endpoint. A second caller returns true at once, possibly before the first caller's
        /// request has finished. Every failure path clears the id so the next call tries again.
        /// Success starts the three-minute activity reports.
        /// </summary>
        private async Task<bool> CreateEndpointAsync()
        {
            try
            {
                lock (m_startStopLock)
                {
                    if (m_endpointId != null)
                    {
                        return true;
                    }

                    // Assigned before the request because AddHeaderToRequest sends m_endpointId in
                    // x-ms-endpoint-id.
                    m_endpointId = Guid.NewGuid().ToString();
                }

                if (!await IsAuthenticateAsync())
                {
                    lock (m_startStopLock)
                    {
                        m_endpointId = null;
                    }
                    return false;
                }

                using (var response = await SendCommandAsync(
                    CreateEndpoint.Method, CreateEndpoint.Authenticate, CreateEndpoint.Uri(m_teamsServices),
                    new CreateEndpoint.Request(m_endpointId)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        lock (m_startStopLock)
                        {
                            m_endpointId = null;
                        }
                        ReconnectOnError();
                        Log.LogError($"CreateEndpoint Failed {response}");
                    }
                    else
                    {
                        TriggerNextActivityReporting();
                        Log.LogInfo("Endpoint " + m_endpointId + " created.");
                    }
                    return response.IsSuccessStatusCode;
                }
            }
            catch (Exception e)
            {
                lock (m_startStopLock)
                {
                    m_endpointId = null;
                }
                ReconnectOnError();
                Log.LogException(e);
            }
            return false;
        }

        /// <summary>
        /// Signs in, ensures an endpoint, publishes the availability and activity names for that
        /// endpoint, then reads own presence again so PresenceState reflects the server. The result
        /// is that read. An error status or exception schedules a reconnect. Authentication or
        /// endpoint failures return false directly, since those paths already schedule their own
        /// reconnect.
        /// </summary>
        public async Task<bool> SetEndpointPresenceAsync((TeamsConnection.Availabilities Availability, TeamsConnection.Activities Activity) a_presenceState)
        {
            try
            {
                if (!await IsAuthenticateAsync())
                {
                    return false;
                }

                if (!await CreateEndpointAsync())
                {
                    return false;
                }

                using (var response = await SendCommandAsync(
                    SetEndpointPresence.Method, SetEndpointPresence.Authenticate, SetEndpointPresence.Uri(m_teamsServices),
                    new SetEndpointPresence.Request(m_endpointId, a_presenceState.Availability.ToString(), a_presenceState.Activity.ToString())))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        Log.LogInfo($"EndpointPresence for {m_endpointId} set to Availability ='{a_presenceState.Availability} Activity = '{a_presenceState.Activity}'.");
                        return await GetPresenceSelfAsync();
                    }
                    Log.LogError($"SetEndpointPresenceAsync Failed {response}");

                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            ReconnectOnError();
            return false;
        }

        /// <summary>
        /// Public entry point: not called inside the authentication lock, and failures schedule a
        /// reconnect.
        /// </summary>
        public Task DeleteEndpointAsync()
        {
            return DeleteEndpointAsync(false, true);
        }

        /// <summary>
        /// Order matters. Activity reporting is cancelled and awaited so no scheduled report races
        /// the deletion, a fresh token source is made for the next endpoint, the endpoint is
        /// reported inactive, and then it is deleted. The id is cleared on every path that gets
        /// past the first check.
        /// </summary>
        private async Task DeleteEndpointAsync(bool a_calledInsideAuthenticationLock, bool a_reconnectOnError)
        {
            try
            {
                if (m_endpointId == null)
                {
                    return;
                }

                if (!await IsAuthenticateAsync(a_calledInsideAuthenticationLock, a_reconnectOnError))
                {
                    return;
                }

                lock (m_startStopLock)
                {
                    // The cancel runs under the lock so it cannot interleave with
                    // TriggerNextActivityReporting reading the same token source.
                    m_reportActivityStopTokenSource.Cancel();
                }

                try
                {
                    await m_reportActivityTask;
                }
                catch { }

                lock (m_startStopLock)
                {
                    m_reportActivityStopTokenSource.Dispose();
                    m_reportActivityStopTokenSource = new CancellationTokenSource();
                }

                try 
                {
                    // ReportMyActivityAsync returns false only without an endpoint or after failed
                    // authentication. In that case the public call stops here, because a reconnect
                    // is already scheduled.
                    var activityReported = await ReportMyActivityAsync(a_calledInsideAuthenticationLock, a_reconnectOnError, false);
                    if (a_reconnectOnError && !activityReported)
                    {
                        return;
                    }
                }
                catch { }

                using (var response = await SendCommandAsync(
                    DeleteEndpoint.Method, DeleteEndpoint.Authenticate, DeleteEndpoint.Uri(m_teamsServices, m_endpointId)))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        m_endpointId = null;
                        Log.LogError($"DeleteEndpoint Failed {response}");
                    }
                    else
                    {
                        // A successful delete is followed by a presence read without the connect
                        // flag, so PresenceState reflects the server after the endpoint is gone.
                        await GetPresenceSelfAsync(a_calledInsideAuthenticationLock, a_reconnectOnError, false);
                        Log.LogInfo("Endpoint " + m_endpointId + " deleted.");
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            m_endpointId = null;
        }

        /// <summary>
        /// A self-renewing chain: three minutes after scheduling, it reports the endpoint active
        /// and schedules the next run. The continuation runs only if the delay completed, so
        /// cancelling m_reportActivityStopTokenSource ends the chain. The stored task is what
        /// DeleteEndpointAsync awaits.
        /// </summary>
        private void TriggerNextActivityReporting()
        {
            try
            {
                lock (m_startStopLock)
                {
                    if (m_stopPending)
                    {
                        return;
                    }

                    m_reportActivityTask = Task.Delay(TimeSpan.FromMinutes(3.0), m_reportActivityStopTokenSource.Token)
                        .ContinueWith(
                            t =>
                            {
                                // Blocks a thread pool thread until the report finishes, so the
                                // next delay starts only after this report completes.
                                ReportMyActivityAsync().Wait();
                                TriggerNextActivityReporting();
                            },
                            m_reportActivityStopTokenSource.Token,
                            TaskContinuationOptions.OnlyOnRanToCompletion,
                            System.Threading.Tasks.TaskScheduler.Default
                            );
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
        }

        /// <summary>
        /// Returns false only when there is no endpoint or authentication failed. Once a request is
        /// attempted it returns true even after an error status or exception, and then schedules a
        /// reconnect if the caller allowed it. a_isActive false is sent when the endpoint is about
        /// to be deleted.
        /// </summary>
        private async Task<bool> ReportMyActivityAsync(bool a_calledInsideAuthenticationLock = false, bool a_reconnectOnError = true, bool a_isActive = true)
        {
            var reconnect = a_reconnectOnError;
            try
            {
                if (m_endpointId == null)
                {
                    return false;
                }

                if (!await IsAuthenticateAsync(a_calledInsideAuthenticationLock, a_reconnectOnError))
                {
                    return false;
                }

                using (var response = await SendCommandAsync(
                    ReportMyActivity.Method, ReportMyActivity.Authenticate, ReportMyActivity.Uri(m_teamsServices),
                    new ReportMyActivity.Request(m_endpointId) { IsActive = a_isActive }))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.LogError($"ReportMyActivityAsync Failed {response}");
                    }
                    else
                    {
                        reconnect = false;
                        Log.LogInfo("ReportMyActivityAsync for " + m_endpointId + " succeeded.");
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            if (reconnect)
            {
                ReconnectOnError();
            }
            return true;
        }

        /// <summary>
        /// Polls own presence 5 seconds after the previous poll finished. Tied to the stop token,
        /// so StopAsync's cancel ends the chain and leaves m_getPresenceSelfTask cancelled, an
        /// exception StopAsync swallows.
        /// </summary>
        private void TriggerNextGetPresenceSelf()
        {
            try
            {
                lock (m_startStopLock)
                {
                    if (m_stopPending)
                    {
                        return;
                    }

                    m_getPresenceSelfTask = Task.Delay(TimeSpan.FromSeconds(5), m_stopTokenSource.Token)
                        .ContinueWith(
                            t =>
                            {
                                GetPresenceSelfAsync().Wait();
                                TriggerNextGetPresenceSelf();
                            },
                            m_stopTokenSource.Token,
                            TaskContinuationOptions.OnlyOnRanToCompletion,
                            System.Threading.Tasks.TaskScheduler.Default
                            );
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
        }

        /// <summary>
        /// A missing path returns false with the default value. A conversion failure is caught and
        /// also returns false with the default value, so callers see no exceptions.
        /// </summary>
        private static bool TryGetTokenValue<TValue>(JToken a_token, string a_node, out TValue a_value)
        {
            a_value = default(TValue);
            try
            {
                var jValue = a_token.SelectToken(a_node);
                if (jValue == null)
                {
                    return false;
                }
                a_value = jValue.Value<TValue>();
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The first entry whose MRI equals m_mri, with a presence object and both strings
        /// parseable (case-insensitive, so "available" gives Available), wins. Forced means
        /// ForcedAvailability was present. A null list returns false. When no entry qualifies it
        /// still returns true with PresenceUnknown twice and forced false.
        /// </summary>
        private bool TryParsePresenceContent(List<GetPresence.ResponseEntry> a_result, out Availabilities a_availability, out Activities a_activity, out bool a_forced)
        {
            a_availability = Availabilities.PresenceUnknown;
            a_activity = Activities.PresenceUnknown;
            a_forced = false;

            try
            {
                if (a_result == null)
                {
                    return false;
                }

                foreach (var entry in a_result)
                {
                    if (entry.Mri != m_mri)
                    {
                        continue;
                    }

                    if (entry.Presence == null)
                    {
                        continue;
                    }

                    if (!Enum.TryParse(entry.Presence.Availability, true, out Availabilities availability))
                    {
                        continue;
                    }

                    if (!Enum.TryParse(entry.Presence.Activity, true, out Activities activity))
                    {
                        continue;
                    }

                    a_forced = entry.Presence.ForcedAvailability != null;
                    a_availability = availability;
                    a_activity = activity;

                    return true;
                }

                return true;
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            return false;
        }

        /// <summary>
        /// <para>On errors in Network or API function ReconnectOnError is invoked but this will be called behind authentication lock
        /// Therefore calledInsideAuthenticationLock (false in called from foreground thread) .</para>
        /// <para>On connecting <paramref name="a_isConnect"/>  value is true and the connection event gets fired,
        /// to differentiate from events that occurs after presence change.</para>
        /// </summary>
        /// <param name="a_calledInsideAuthenticationLock">true iff the caller navigate this thread through authentication (locked by semaphore)</param>
        private async Task<bool> GetPresenceSelfAsync(bool a_calledInsideAuthenticationLock = false, bool a_reconnectOnError = true, bool a_isConnect = false)
        {
            // reconnect starts as the caller's flag and is cleared once the server answers with a
            // success status. An error status or send exception schedules a reconnect, but a 2xx
            // response whose body fails to deserialize or parse does not.
            var reconnect = a_reconnectOnError;
            try
            {
                if (!await IsAuthenticateAsync(a_calledInsideAuthenticationLock, a_reconnectOnError))
                {
                    TeamsAuthenticationFailed?.Invoke(this, new ATEventArg<bool>(true));
                    return false;
                }

                using (var response = await SendCommandAsync(
                    GetPresence.Method, GetPresence.Authenticate, GetPresence.Uri(m_teamsServices),
                    new GetPresence.RequestEntry[]
                    {
                        new GetPresence.RequestEntry()
                        {
                            Mri = m_mri,
                        }
                    }))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.LogError($"GetPresenceSelfAsync Failed {response}");
                    }
                    else
                    {
                        reconnect = false;
                        
                        string content = await response.Content.ReadAsStringAsync();

                        // A body of JSON null yields a null list, which the parser rejects, so
                        // PresenceState becomes null. Malformed JSON throws into the catch after
                        // reconnect was already cleared.
                        List<GetPresence.ResponseEntry> result = JsonConvert.DeserializeObject<List<GetPresence.ResponseEntry>>(content);
                        if (TryParsePresenceContent(result, out var availability, out var activity, out bool forced))
                        {
                            // The setter raises PresenceStateChanged only when availability,
                            // activity or forced differs from the stored value, so identical
                            // five-second polls are silent.
                            PresenceState = new TeamsPresence { Activity = activity, Availability = availability, Forced = forced };
                            if (a_isConnect)
                            {
                                // Only the startup read in TryStart passes isConnect, so later
                                // polls never re-raise Connected, and a stop's Disconnecting is
                                // not overwritten.
                                ConnectionState = ATConnectionState.Connected;
                            }
                            return true;
                        }
                        else
                        {
                            PresenceState = null;
                            Log.LogInfo("GetPresenceSelfAsync parse failed. Content: " + content);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            if (reconnect)
            {
                ReconnectOnError();
            }
            return false;
        }

        /// <summary>
        /// Forces availability and activity for the user rather than for an endpoint, then reads
        /// presence again so Forced and the values reflect the server. An error status or exception
        /// schedules a reconnect. An authentication failure returns false, since
        /// IsAuthenticateAsync has already scheduled one.
        /// </summary>
        public async Task<bool> SetPresenceAsync((TeamsConnection.Availabilities Availability, TeamsConnection.Activities Activity) a_presenceState)
        {
            try
            {
                if (!await IsAuthenticateAsync())
                {
                    return false;
                }
                using (var response = await SendCommandAsync(
                    ForceAvailability.Method, ForceAvailability.Authenticate, ForceAvailability.Uri(m_teamsServices),
                    new ForceAvailability.Request(a_presenceState.Availability.ToString(), a_presenceState.Activity.ToString())))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        Log.LogInfo($"Presence set to Availability ='{a_presenceState.Availability} Activity = '{a_presenceState.Activity}'.");
                        return await GetPresenceSelfAsync();
                    }
                    Log.LogError($"SetPresenceAsync Failed {response}");
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            ReconnectOnError();
            return false;
        }

        /// <summary>
        /// Removes a forced availability, then reads presence again. The failure handling is the
        /// same as in SetPresenceAsync.
        /// </summary>
        public async Task<bool> ResetPresenceAsync()
        {
            try
            {
                if (!await IsAuthenticateAsync())
                {
                    return false;
                }
                using (var response = await SendCommandAsync(
                    ResetAvailability.Method,ResetAvailability.Authenticate,ResetAvailability.Uri(m_teamsServices)))
                {
                    if (response.IsSuccessStatusCode)
                    {
                        Log.LogInfo("Presence reseted");
                        return await GetPresenceSelfAsync();
                    }

                    Log.LogError($"ResetPresenceAsync Failed {response}");
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }

            ReconnectOnError();
            return false;
        }

        #endregion

        #region Other

        /// <summary>
        /// Queries events in a window whose start and end are both now, skipping events whose times
        /// or ShowAs do not parse. Of the rest, it keeps the latest start not after now, and the
        /// end time is not checked here. Example: events starting 09:00 and 09:30 at 09:45 give the
        /// 09:30 one, and an event starting at 10:00 is ignored. With equal starts, the first
        /// listed wins because the comparison is strict.
        /// </summary>
        public async Task<TeamsCalendarEntry> GetCurrentLastStartedCalenderEntry()
        {
            try
            {
                var startDateTime = DateTimeOffset.Now;
                var endDateTime = startDateTime;

                if (!await IsAuthenticateAsync())
                {
                    return null;
                }

                using (var response = await SendCommandAsync(
                    CalendarEvents.Method, CalendarEvents.Authenticate, CalendarEvents.Uri(m_teamsServices,startDateTime,endDateTime),
                    null, a_retryOnlyOnExceptions: true))
                {
                    // An error status returns null without reconnecting, since the request was not
                    // retried and may just mean no calendar data. Only exceptions reach the
                    // reconnect below.
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.LogInfo(
                            $"{nameof(GetCurrentLastStartedCalenderEntry)} does not found a calendar entry. Response: {response.StatusCode}");
                        return null;
                    }

                    string responseContent = await response.Content.ReadAsStringAsync();

                    var result = JsonConvert.DeserializeObject<CalendarEvents.ResponseEntry>(responseContent);
                    TeamsCalendarEntry candidate = null;

                    foreach (var calenderEvent in result.Value)
                    {
                        if (!(DateTimeOffset.TryParse(calenderEvent.StartTime, out var calenderEventStartTime)
                            && DateTimeOffset.TryParse(calenderEvent.EndTime, out var calenderEventEndTime)
                            && Enum.TryParse(
                                calenderEvent.ShowAs, true, out Availabilities calenderEventShowAs)))
                        {
                            continue;
                        }

                        if (calenderEventStartTime <= startDateTime)
                        {
                            if (candidate != null)
                            {
                                if (candidate.StartTime < calenderEventStartTime)
                                {
                                    candidate.Id = calenderEvent.ObjectId;
                                    candidate.StartTime = calenderEventStartTime;
                                    candidate.EndTime = calenderEventEndTime;
                                    candidate.ShowAs = calenderEventShowAs;
                                }
                            }
                            else
                            {
                                candidate = new TeamsCalendarEntry
                                {
                                    Id = calenderEvent.ObjectId,
                                    StartTime = calenderEventStartTime,
                                    EndTime = calenderEventEndTime,
                                    ShowAs = calenderEventShowAs
                                };
                            }

                        }
                    }

                    if (candidate == null)
                    {
                        Log.LogInfo(
                            $"{nameof(GetCurrentLastStartedCalenderEntry)} does not found a calendar entry");
                    }
                    else
                    {
                        Log.LogInfo(
                            $"{nameof(GetCurrentLastStartedCalenderEntry)} found a calendar entry started at {candidate.StartTime}");
                    }

                    return candidate;
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
            }
            ReconnectOnError();

            return null;
        }

        /// <summary>
        /// Sends no authentication check first, so it relies on the token and m_mri from an earlier
        /// sign-in. Only exceptions schedule a reconnect. An error status is just logged.
        /// </summary>
        public async Task<bool> GetConversations()
        {
            try
            {
                using (var response = await SendCommandAsync(
                    TeamsConversations.Method, TeamsConversations.Authenticate, TeamsConversations.Uri(m_teamsServices,m_mri),
                    null, a_retryOnlyOnExceptions: true))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        Log.LogError($"GetConversations Failed {response}");
                    }
                    else
                    {
                        await response.Content.ReadAsStringAsync();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
                ReconnectOnError();
            }

            return false;
        }
        #endregion

        #region RestCommand Tools

        // Invoking SendAsync will fail with an ObjectDisposedException if the HttpRequestMessage is already in use.
        private async Task<HttpResponseMessage> SendCommandAsync(HttpMethod a_method, Authenticate a_authenticate, string a_uri, object a_jsonRequest = null, bool a_retryOnlyOnExceptions = false, [CallerMemberName] string a_caller = null)
        {
            // Allows one retry, building a new HttpRequestMessage on each pass. A response is
            // returned when it is 2xx, when the caller asked for retries only on exceptions, or
            // when no retry is left. Example: with the default false, a first 500 is logged, the
            // thread sleeps 10 ms and the request is resent, and a second 500 goes back to the
            // caller. A second exception is rethrown.
            var retriesLeft = 1;
            while (true)
            {
                try
                {
                    using (var message = CreateMessage(a_method, a_authenticate, a_uri))
                    {
                        if (a_jsonRequest != null)
                        {
                            AddCommandToRequest(message, a_jsonRequest);
                        }

                        var response = await m_httpClient.SendAsync(message);

                        if (response != null && (a_retryOnlyOnExceptions || response.IsSuccessStatusCode) || retriesLeft == 0)
                        {                            
                            return response;
                        }
                        else 
                        {
                            Log.LogError("SendCommandAsync (" + a_caller + ") retry on failure response " + (response != null? response.ToString() : "<null>"));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (retriesLeft == 0)
                    {
                        throw;
                    }
                    Log.LogError($"SendCommandAsync ({a_caller}) retry on Exception {e}");
                }

                --retriesLeft;
                Thread.Sleep(10); //waits 10ms
            }
        }

        /// <summary>
        /// Each message gets its own headers, so every send, retries included, carries a new
        /// correlation id and the next scenario number.
        /// </summary>
        private HttpRequestMessage CreateMessage(HttpMethod a_method, Authenticate a_authenticate, string a_uri)
        {
            var message = new HttpRequestMessage(a_method, a_uri);
            AddHeaderToRequest(message, a_authenticate);
            return message;
        }

        private void AddHeaderToRequest(HttpRequestMessage a_request, Authenticate a_authenticate)
        {
            // Authenticate.TeamsToken sends the MSAL bearer token. Every other mode sends the skype
            // token, and without Teams information no authentication header is added at all.
            if (a_authenticate == Authenticate.TeamsToken)
            {
                a_request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", AccessToken);
            }
            else if (m_teamsInformation != null)
            {
                a_request.Headers.Add("authentication", $"skypetoken={m_teamsInformation.SkypeToken}");
            }

            // The remaining headers identify the client and session. x-ms-endpoint-id carries the
            // current endpoint id, null until CreateEndpointAsync reserves one.
            a_request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
            a_request.Headers.Add("x-ms-client-env", "pckgsvc-prod-c1-euwe-01");
            a_request.Headers.Add("x-ms-client-type", "desktop");
            a_request.Headers.Add("x-ms-client-version", "27/1.0.0.2020110432");
            a_request.Headers.Add("x-ms-correlation-id", Guid.NewGuid().ToString());
            a_request.Headers.Add("x-ms-endpoint-id", m_endpointId);
            // Pre-increment: after TryStart sets the counter to 1, the first request of a session
            // sends 2.
            a_request.Headers.Add("x-ms-scenario-id", (++m_scenarioId).ToString());
            a_request.Headers.Add("x-ms-session-id", m_sessionId);
            a_request.Headers.Add("x-ms-user-type", "null");
        }

        /// <summary>
        /// Sets the JSON body as UTF-8 with an application/json content type.
        /// </summary>
        private void AddCommandToRequest(HttpRequestMessage a_request, string a_command)
        {
            a_request.Content = new StringContent(a_command, Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Serialized with Newtonsoft's default settings, so the model types decide property names.
        /// </summary>
        private void AddCommandToRequest(HttpRequestMessage a_request, object a_jsonRequest)
        {
            var requestJson = JsonConvert.SerializeObject(a_jsonRequest);
            AddCommandToRequest(a_request, requestJson);
        }
        #endregion

        /// <summary>
        /// Replaces scheme, host and port with the configured base and keeps the original path and
        /// query. Because the path starts with a slash, any path in the configured base is dropped.
        /// A request for /v1.0/authz goes to that base's host at /v1.0/authz.
        /// </summary>
        private class RedirectHandler : DelegatingHandler
        {
            public RedirectHandler(HttpMessageHandler a_inner) : base(a_inner) { }

            protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage a_request, CancellationToken a_cancellationToken)
            {
                a_request.RequestUri = new Uri(new Uri(TeamsUrl), a_request.RequestUri.PathAndQuery);
                return base.SendAsync(a_request, a_cancellationToken);
            }
        }

        #region Members

        /// <summary>
        /// Window handle used to own the interactive sign-in prompt. Zero means the prompt gets no
        /// owner.
        /// </summary>
        private nint m_parentWindow;
        private HttpClient m_httpClient;
        /// <summary>
        /// Guards m_stopPending, both token sources, the start completion source, endpoint id
        /// reservation and the scheduling of the report and poll chains.
        /// </summary>
        private object m_startStopLock = new object();
        /// <summary>
        /// Cancelled by StopAsync and replaced once the stop finishes, so each start session has a
        /// token that has not been cancelled.
        /// </summary>
        private CancellationTokenSource m_stopTokenSource = new CancellationTokenSource();
        /// <summary>
        /// Cancelled and replaced by DeleteEndpointAsync, so the next endpoint's activity chain
        /// starts on a fresh token.
        /// </summary>
        private CancellationTokenSource m_reportActivityStopTokenSource = new CancellationTokenSource();
        private bool m_stopPending;
        /// <summary>
        /// Completed with true after the first successful presence read, or with false on
        /// cancellation or error. StopAsync awaits it.
        /// </summary>
        private TaskCompletionSource<bool> m_startTaskCompleted;
        private IPublicClientApplication m_publicClientApplication;
        private AuthenticationResult m_authenticationResult;
        /// <summary>
        /// Time after which the next IsAuthenticateAsync signs in again. Default and after-stop
        /// value is MinValue.
        /// </summary>
        private DateTimeOffset m_renewalTime;
        /// <summary>
        /// Lets only one sign-in or teardown run at a time.
        /// </summary>
        private SemaphoreSlim m_authenticationLock = new SemaphoreSlim(1, 1);
        private string m_sessionId;
        /// <summary>
        /// Per-session request counter sent in x-ms-scenario-id. Reset to 1 by TryStart.
        /// </summary>
        private ulong m_scenarioId;
        /// <summary>
        /// Own identity in presence requests and responses. Cleared at the start of each sign-in
        /// pass.
        /// </summary>
        private string m_mri;
        /// <summary>
        /// Null until IsEnableProxy first reads the registry, then fixed for this instance.
        /// </summary>
        private bool? m_enableProxy;

        private TeamsInformation m_teamsInformation;
        /// <summary>
        /// The service URLs verified by TryFindUrlPrefix. Every later request URI is built from
        /// them.
        /// </summary>
        private TeamsServices m_teamsServices;

        /// <summary>
        /// Id of the endpoint created by CreateEndpointAsync, or null when none exists.
        /// </summary>
        private string m_endpointId;
        /// <summary>
        /// Starts as a completed task, so DeleteEndpointAsync can await it before any reporting was
        /// scheduled.
        /// </summary>
        private Task m_reportActivityTask = Task.FromResult(true);

        private object m_presenceLock = new object();
        /// <summary>
        /// Starts as a completed task, so StopAsync can await it before polling began.
        /// </summary>
        private Task m_getPresenceSelfTask = Task.FromResult(true);
        /// <summary>
        /// Read and written only under m_presenceLock through PresenceState.
        /// </summary>
        private TeamsPresence? m_presenceState;

        private ATConnectionState m_connectionState;

        /// <summary>
        /// Serialized MSAL token cache bytes loaded before and saved after each cache access.
        /// </summary>
        private byte[] m_userToken;
        private string m_userName;

        #endregion
    }
}
