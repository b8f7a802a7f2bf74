/*
 * Contract for Graph access through MSAL. It covers getting tokens silently for an account,
 * interactively with a parent window handle, through integrated Windows authentication, or with a
 * user name and password. It also lists, finds and removes cached accounts, connects, and exposes
 * the client application, authentication result and GraphServiceClient.
 */
using CALBEREL.XPGraphAPILibrary.Graph;
using Microsoft.Graph;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Security;
using System.Threading.Tasks;

namespace CALBEREL.XPGraphAPILibrary.Access
{
    #region IGraphAccess

    public interface IGraphAccess
    {
        Task<bool> AcquireTokenSilentAsync(IAccount a_account);

        Task<bool> AcquireTokenInteractive(IntPtr a_windowPtr);

        Task<bool> AcquireTokenByIntegratedWindowsAuthAsync();

        Task<bool> AcquireTokenInteractiveAsync(String a_username, SecureString a_pw);

        Task<IAccount> TryGetAccountFromUserTokenCache(String a_email);

        Task<IEnumerable<IAccount>> GetAccountsAsync();

        Task<bool> RemoveAsync(IAccount a_account);

        Task<bool> ConnectAsync();

        IPublicClientApplication GetClientApp();

        AuthenticationResult GetAuthResult();

        GraphServiceClient GetServiceClient();

        Task<bool> RemoveCurrentUserTokenFromUserCache(string a_userToken);

        void Dispose();
    }

    #endregion IGraphAccess
}
