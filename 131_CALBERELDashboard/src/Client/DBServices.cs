/*
 * Builds the default HTTP search URL for a server, choosing the path by login mode.
 */
namespace CALBEREL.Dashboard.Client
{
    using System;

    public static class DBServices
    {
        public static string CreateDefaultURL(string a_server, DBLoginMode a_login)
        {
            // Null, empty or whitespace server names throw. Other text is inserted verbatim, so
            // "host:8080" keeps its port in the URL.
            if (string.IsNullOrWhiteSpace(a_server)) { throw new ArgumentNullException("a_server"); }

            // Anonymous login maps to the applink path and Windows-integrated login to applink2;
            // any other mode throws ArgumentOutOfRangeException.
            switch (a_login)
            {
                case DBLoginMode.Anonymous:
                    return string.Format("http://{0}/xphoneconnect/applink/search", a_server);
                case DBLoginMode.WindowsIntegrated:
                    return string.Format("http://{0}/xphoneconnect/applink2/search", a_server);
                default:
                    throw new ArgumentOutOfRangeException("a_login");
            }
        }
    }
}
