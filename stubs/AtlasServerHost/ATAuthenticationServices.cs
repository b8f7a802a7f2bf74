// Stand-in for the authentication services of the XPhone server host (not in the tree). On the server a
// call runs on behalf of the authenticated client that made it; the stand-in host has no authenticated
// callers, so the current identity is the anonymous one (no user) and the net authentication is the object
// the host registers with ATLoaderServices (none without a host).
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Security
{
    /// <summary>
    /// The identity of the client a call runs for.
    /// </summary>
    public class ATClientIdentity
    {
        public ATClientIdentity(ATGuid a_userGuid)
        {
            UserGuid = a_userGuid;
        }

        public ATGuid UserGuid { get; private set; }
    }

    /// <summary>
    /// The access token of an authenticated user.
    /// </summary>
    [Serializable]
    public class ATSecurityAccessToken
    {
        public ATSecurityAccessToken(ATGuid a_clientUserID)
        {
            ClientUserID = a_clientUserID;
        }

        public ATGuid ClientUserID { get; private set; }
    }

    /// <summary>
    /// The net authentication of the server host (ATLoaderServices object "NetAuthentication").
    /// </summary>
    public interface IATNetAuthentication
    {
        ATSecurityAccessToken GetSecurityAccessToken(string a_systemId);
        ATSecurityAccessToken GetSecurityAccessTokenSimple(string a_account, string a_password, ATUserIncludeFlag a_include);
        ATSecurityAccessToken GetSecurityAccessTokenFromAuthorizationToken(string a_authorizationToken);
    }

    public static class ATAuthenticationServices
    {
        [ThreadStatic]
        private static Stack<ATSecurityAccessToken> s_tokens;

        /// <summary>
        /// The token the current call runs with: the last one pushed, none without a caller.
        /// </summary>
        public static ATSecurityAccessToken SecurityAccessToken
        {
            get { return s_tokens != null && s_tokens.Count > 0 ? s_tokens.Peek() : null; }
        }

        public static ATClientIdentity ClientIdentity
        {
            get
            {
                ATSecurityAccessToken token = SecurityAccessToken;
                return new ATClientIdentity(token != null ? token.ClientUserID : ATGuid.EmptyGuid());
            }
        }

        /// <summary>
        /// Runs the following code of this thread as the server's system user until PopAuthenticationToken.
        /// </summary>
        public static void PushSystemToken()
        {
            if (s_tokens == null)
            {
                s_tokens = new Stack<ATSecurityAccessToken>();
            }
            s_tokens.Push(new ATSecurityAccessToken(ATServices.UserXSSystemGuid));
        }

        public static void PopAuthenticationToken()
        {
            if (s_tokens != null && s_tokens.Count > 0)
            {
                s_tokens.Pop();
            }
        }
    }
}
