/*
 * Signs the add-in in to the meeting web API with a short-lived desktop identity token. It stores
 * the returned bearer and refresh tokens and sets the bearer token as the default Authorization
 * header of MeetingService's shared HttpClient, so later web API calls are authenticated. A
 * one-shot timer fires five minutes before the token expires and calls the update-token endpoint
 * with the refresh token. Each successful refresh re-arms the timer for the new expiry. A failed
 * result clears the authenticated flag and hides the conference controls, and an exception also
 * reinitialises MeetingService.
 */
using CALBEREL.Atlas.Connection;
using static CALBEREL.ClientSDK.Model.AuthenticationService;
using AddinOutlookApp;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AddInOutlookApp.Conference.WebApi
{
    internal class Authentication
    {
        private const string LogPrefix = "Authentication";

        /// <summary>
        /// Volatile because the timer thread reads and replaces these tokens while other threads
        /// may read them.
        /// </summary>
        private volatile string s_token = string.Empty;
        private volatile string s_refreshToken = string.Empty;
        private MeetingService m_meetingService;
        private ATClientConnectionIdentityToken m_identityTokenManager;
        private Timer s_refreshTokenTimer = null;
        /// <summary>
        /// Minus one millisecond is the Timer value for "never". As a period it makes the timer
        /// one-shot, and as a due time it stops the timer.
        /// </summary>
        private readonly TimeSpan s_intervallDisabled = TimeSpan.FromMilliseconds(-1);
        /// <summary>
        /// Time until expiry minus five minutes, for example 55 minutes for a token valid for one
        /// hour. A token valid for less than five minutes gives a negative value, which Timer
        /// rejects with an exception that the surrounding catch handles.
        /// </summary>
        private TimeSpan s_intervall;
        private volatile bool m_authenticated;
        private volatile string m_authenticatedUserGuid;

        public Authentication(MeetingService a_meetingService)
        {
            m_identityTokenManager = new ATClientConnectionIdentityToken(CALBEREL.GetUMSettings.Atlas.ClientConnection.ClientConnector.Unity);
            m_meetingService = a_meetingService;
        }

        internal bool IsAuthenticated()
        {
            return m_authenticated;
        }

        internal string AuthenticatedUserGuid()
        {
            return m_authenticatedUserGuid;
        }

        internal async Task<bool> Authenticate()
        {
            string authUrl = "";

            try
            {
                var identityTokenManager = m_identityTokenManager;

                // Dispose sets the manager to null, so signing in after Dispose throws here. The
                // catch turns that into a false result and a reinitialisation.
                if (identityTokenManager == null)
                {
                    throw new InvalidOperationException("App not started");
                }

                // The token lets the already logged-in desktop user sign in without entering credentials again.
                var token = identityTokenManager.CreateAuthorizationToken(TimeSpan.FromSeconds(30));

                string baseUrl = m_meetingService.BaseUri().ToString();
                // A slash is inserted only when the base URI lacks a trailing one, so the path
                // never gets a double slash.
                authUrl = baseUrl + (!baseUrl.EndsWith("/") ? "/" : "") + "api/v10/Authentication/authenticateByXphoneDesktopToken";

                var jsonData = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new AuthenticateByXphoneDesktopTokenRequest() { XphoneDesktopToken = token }), System.Text.Encoding.UTF8, "application/json");
                var response = await m_meetingService.GetClient().PostAsync(authUrl, jsonData);

                // EnsureSuccessStatusCode throws on any non-2xx status, which sends control to the
                // catch instead of reading a reply.
                var (authenticationReply, _) = await MeetingService.GetResponse<AuthenticateReply>(response.EnsureSuccessStatusCode());

                AuthenticationResult atAuthenticateResult = authenticationReply.Result;

                if (atAuthenticateResult == AuthenticationResult.Succeeded)
                {
                    m_authenticated = true;
                    m_authenticatedUserGuid = authenticationReply.UserData.Guid;
                    AddinModule.CurrentInstance.ConferenceGuiControlVisibility(true);
                    s_token = authenticationReply.TokenData.Token;
                    s_refreshToken = authenticationReply.TokenData.RefreshToken;
                    // The expiry arrives as Unix milliseconds and is converted to local time so
                    // that it can be subtracted from DateTime.Now.
                    DateTime tokenExpires = DateTimeOffset.FromUnixTimeMilliseconds(authenticationReply.TokenData.TokenExpiresAt).LocalDateTime;
                    TimeSpan timeSpanTillTokenExpires = tokenExpires.Subtract(DateTime.Now);
                    s_intervall = timeSpanTillTokenExpires - TimeSpan.FromMinutes(5);

                    // Set on the shared client, so every later request through MeetingService
                    // carries this token.
                    m_meetingService.GetClient().DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", s_token);

                    AddinModule.CurrentInstance.DI.GetLogger().INFO("Authentication was successful");

                    // The timer is created only on the first successful sign-in; later sign-ins
                    // re-arm it with the new interval.
                    if (s_refreshTokenTimer != null)
                    {
                        s_refreshTokenTimer.Change(s_intervall, s_intervallDisabled);
                    }
                    if (s_refreshTokenTimer == null)
                    {
                        s_refreshTokenTimer = new Timer(RefreshToken, null, s_intervall, s_intervallDisabled); 
                    }                    
                }
                else
                {
                    // A rejected sign-in only clears the flag and hides the controls.
                    // Reinitialisation happens only on exceptions.
                    AddinModule.CurrentInstance.DI.GetLogger().ERROR("Authentication was NOT successful");
                    AddinModule.CurrentInstance.ConferenceGuiControlVisibility(false);
                    m_authenticated = false;
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Authenticate {ex} URL: {authUrl}");
                m_authenticated = false;

                await m_meetingService.ReInitialize();
            }

            return m_authenticated;
        }

        /// <summary>
        /// Timer callback. The returned task is not awaited, but RefreshToken catches its own
        /// errors.
        /// </summary>
        private void RefreshToken (object state)
        {
            RefreshToken();
        }

        private async Task RefreshToken()
        {
            string authUrl = "";

            try
            {
                string baseUrl = m_meetingService.BaseUri().ToString();
                authUrl = baseUrl + (!baseUrl.EndsWith("/") ? "/" : "") + "api/v10/Authentication/updateTokenData";

                // Sends the most recently stored refresh token. A successful reply replaces it
                // with a new one.
                var jsonData = new System.Net.Http.StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(new UpdateTokenDataRequest() { RefreshToken = this.s_refreshToken }), System.Text.Encoding.UTF8, "application/json");
                var response = await m_meetingService.GetClient().PostAsync(authUrl, jsonData);

                var (updateTokenDataReply, _) = await MeetingService.GetResponse<UpdateTokenDataReply>(response.EnsureSuccessStatusCode());

                UpdateTokenDataResult atAuthenticateResult = updateTokenDataReply.Result;

                if (atAuthenticateResult == UpdateTokenDataResult.Succeeded)
                {
                    m_authenticated = true;
                    AddinModule.CurrentInstance.ConferenceGuiControlVisibility(true);
                    s_token = updateTokenDataReply.NewTokenData.Token;
                    s_refreshToken = updateTokenDataReply.NewTokenData.RefreshToken;
                    DateTime tokenExpires = DateTimeOffset.FromUnixTimeMilliseconds(updateTokenDataReply.NewTokenData.TokenExpiresAt).LocalDateTime;
                    TimeSpan timeSpanTillTokenExpires = tokenExpires.Subtract(DateTime.Now);
                    s_intervall = timeSpanTillTokenExpires - TimeSpan.FromMinutes(5);

                    AddinModule.CurrentInstance.DI.GetLogger().INFO("New RefreshToken attached to HttpClient");
                    m_meetingService.GetClient().DefaultRequestHeaders.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", s_token);
                }
                else
                {
                    AddinModule.CurrentInstance.DI.GetLogger().ERROR("Getting RefreshToken was NOT successful");

                    AddinModule.CurrentInstance.ConferenceGuiControlVisibility(false);
                    m_authenticated = false;
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.RefreshToken {ex} URL: {authUrl}");
                m_authenticated = false;

                await m_meetingService.ReInitialize();
            }
            finally
            {
                // The timer is re-armed only after success. After a failure no refresh runs again
                // until Authenticate re-arms the existing timer.
                if (m_authenticated)
                {
                    s_refreshTokenTimer.Change(s_intervall, s_intervallDisabled);
                }
            }
        }

        internal void Dispose()
        {
            try
            {
                CALBEREL.Atlas.ATCSServices.SafeDispose(m_identityTokenManager);
                m_identityTokenManager = null;

                if (s_refreshTokenTimer != null)
                {
                    // Stops any pending callback before the timer is disposed.
                    s_refreshTokenTimer.Change(s_intervallDisabled, s_intervallDisabled);

                    s_refreshTokenTimer.Dispose();
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.Dispose {ex}");
            }
        }
    }
}
