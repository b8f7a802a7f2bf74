// Sign-in stand-in, client side: signs the user in with MSAL (user name and password) at the sign-in stand-in of
// GraphStandIn (MSAL's HTTP goes there through 048's GraphLoginHttpClientFactory, XPHONE_LOGIN_URL) and keeps the
// result in the token cache of the M365 parts (048 TokenCacheHelper: %APPDATA%\CALBEREL\O365\msalcache.bin3). The sync
// program then gets its token from that cache as after an earlier sign-in (AcquireTokenSilent).
using System;
using System.Security;
using CALBEREL.XPGraphAPILibrary.Access;
using Microsoft.Identity.Client;

namespace GraphLocal
{
    public static class SignIn
    {
        public const string CloudSignIn = "https://login.microsoftonline.com/";

        /// <summary>Returns the account name the cache now holds a token for.</summary>
        public static string Run(string a_clientId, string a_tenant, string a_user, string[] a_scopes)
        {
            if (string.IsNullOrEmpty(GraphLoginHttpClientFactory.LoginUrl))
                throw new InvalidOperationException("XPHONE_LOGIN_URL must name the sign-in stand-in.");
            var app = PublicClientApplicationBuilder.Create(a_clientId)
                .WithAuthority(CloudSignIn + a_tenant, true)
                .WithHttpClientFactory(GraphLoginHttpClientFactory.Create())
                .Build();
            TokenCacheHelper.EnableSerialization(app.UserTokenCache);
            var password = new SecureString();
            foreach (char c in "standin") password.AppendChar(c);
            var result = app.AcquireTokenByUsernamePassword(a_scopes, a_user, password).ExecuteAsync().GetAwaiter().GetResult();
            return result.Account.Username;
        }
    }
}
