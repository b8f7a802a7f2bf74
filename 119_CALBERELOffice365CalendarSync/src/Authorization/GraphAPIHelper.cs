/*
 * Wraps one user's Graph access, which covers the token and account calls, the service client and
 * the stored per-user settings. The constructor first builds the settings object, then reads any
 * saved user name through it, and then creates the access controller with that name and the
 * settings' scopes. Construction errors are logged and not thrown, so the object can exist without
 * a controller. Most methods then forward directly to the controller, while the config and
 * user-name methods go through the settings file keyed by the user GUID.
 */
using Microsoft.Graph;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Identity.Client;
using CALBEREL.Atlas;
using CALBEREL.XPGraphAPILibrary.Access;
using CALBEREL.Atlas.Log;
using System.Security;

namespace CALBEREL.Office365.CalendarSync.Authorization
{
    public class GraphAPIHelper
    {
        private IATLog _logger;
        protected IATLog Logger => _logger;

        /// <summary>
        /// Created in the constructor; every token, client and account method forwards to it.
        /// </summary>
        IGraphAccess? m_graphAccess;

        /// <summary>
        /// Holds the app id, tenant and scopes; SetUserConfig replaces it.
        /// </summary>
        GraphCalSyncUserData? m_graphUserData;

        /// <summary>
        /// Key for the stored settings file; both the read and persist calls use it.
        /// </summary>
        System.Guid m_userGuid;

        public GraphAPIHelper(
            ATGuid a_clientID,
            string a_tenantId,
            System.Guid a_userGuid,
            IATLog a_logger)
        {
            _logger = ATLogVerifier.Verify(a_logger);

            try
            {
                m_userGuid = a_userGuid;

                // Must be assigned before GetUserName, which reads the stored file through this
                // instance.
                m_graphUserData = new GraphCalSyncUserData(a_clientID, a_tenantId);
                // Null when nothing is stored or the stored email is empty; it is handed to the
                // controller as is.
                string username = GetUserName();

                m_graphAccess = new GraphAccessController2(
                    a_clientID,
                    a_tenantId,
                    m_graphUserData.PermissionsScope,
                    username,
                    _logger);
            }
            catch (Exception ex)
            {
                // Only logged, so a failure here leaves later fields unset rather than aborting
                // construction.
                Log.Office365CalendarSync.ERROR(ex);
            }
        }

        public Task<bool> Connect()
        {
            return m_graphAccess!.ConnectAsync();
        }

        public GraphServiceClient? GetServiceClient()
        {
            return m_graphAccess!.GetServiceClient();
        }

        public IPublicClientApplication? GetClientApp()
        {
            return m_graphAccess!.GetClientApp();
        }

        public string[] GetScopes()
        {
            return m_graphUserData!.PermissionsScope;
        }

        public GraphCalSyncUserData GetUserConfig() {
            // A stored copy wins; without one, the in-memory defaults built in the constructor are
            // returned.
            GraphCalSyncUserData? cfg = m_graphUserData!.ReadData(m_userGuid);
            return (cfg is not null) ? cfg : m_graphUserData;
        }

        public void SetUserConfig(GraphCalSyncUserData a_userData)
        {
            m_graphUserData = a_userData;
            // Writes the new settings to the GUID-keyed file, so the next GetUserConfig or
            // GetUserName reads them back.
            m_graphUserData.PersistData(m_userGuid);
        }

        public string? GetUserName()
        {
            GraphCalSyncUserData? cfg = m_graphUserData!.ReadData(m_userGuid);
            if (cfg is not null && cfg.Email is not null)
            {
                // Email is kept as UTF-8 bytes; for example, the bytes from SetUserName decode
                // back to the same address.
                string name = new UTF8Encoding().GetString(cfg.Email);
                if (!String.IsNullOrEmpty(name))
                {
                    return name;
                }
            }
            return null;
        }

        /// <summary>
        /// Stores nothing itself; it returns the UTF-8 bytes a caller can put into Email.
        /// </summary>
        public byte[] SetUserName(string a_email)
        {
            return new UTF8Encoding().GetBytes(a_email);
        }

        public async Task<bool> AcquireTokenSilent(IAccount a_account)
        {
            return await m_graphAccess!.AcquireTokenSilentAsync(a_account);
        }

        public async Task<bool> AcquireTokenInteractive (System.IntPtr a_windowPtr)
        {
            return await m_graphAccess!.AcquireTokenInteractive(a_windowPtr);
        }

        public async Task<bool> AcquireTokenByIntegratedWindowsAuth()
        {
            return await m_graphAccess!.AcquireTokenByIntegratedWindowsAuthAsync();
        }

        public async Task<bool> AcquireTokenByUsernamePassword(string a_username, SecureString a_pw)
        {
            // Routed to the controller's interactive call, with the username and password passed
            // along.
            return await m_graphAccess!.AcquireTokenInteractiveAsync(a_username, a_pw);
        }

        public async Task<IAccount?> TryGetAccountFromUserTokenCache(string a_email)
        {
            return await m_graphAccess!.TryGetAccountFromUserTokenCache(a_email);
        }

        public async Task<bool> RemoveCurrentUserTokenFromUserCache(string a_userToken)
        {
            // The argument is used as the email to look up; when no cached account matches, the
            // result is false without any removal.
            IAccount? account = await TryGetAccountFromUserTokenCache(a_userToken);
            return (account != null && await RemoveAsync(account));
        }

        public async Task<IEnumerable<IAccount>> GetAccountsAsync()
        {
            return await m_graphAccess!.GetAccountsAsync();
        }

        public async Task<bool> RemoveAsync(IAccount a_account)
        {
            await m_graphAccess!.RemoveAsync(a_account);
            // Returns true once removal completes; an exception from the controller propagates
            // instead.
            return true;
        }

        public AuthenticationResult GetAuthResult()
        {
            return m_graphAccess!.GetAuthResult();
        }
    }
}
