using System;
using System.Net;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Syntax checks and patterns for addresses: e-mail addresses and the "user[:password]@host[:port][;params]"
    /// part of sip/turn/stun/xmpp URIs (groups User1, User2, Host, Port, Params).
    /// </summary>
    public static class ATValidation
    {
        private const string UriValuePattern = @"(?:(?<User1>[^:@;]*)(?::(?<User2>[^@;]*))?@)?(?<Host>[^:;@/\s]+)(?::(?<Port>[^;]*))?(?:;(?<Params>.*))?";

        public static readonly Regex RegexMatchUriValue = new Regex("^" + UriValuePattern + "$", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        private static readonly Regex RegexEmail = new Regex(@"^[^@\s;:<>()\[\],""]+@(?<Host>[A-Za-z0-9](?:[A-Za-z0-9\-]*[A-Za-z0-9])?(?:\.[A-Za-z0-9](?:[A-Za-z0-9\-]*[A-Za-z0-9])?)*)$", RegexOptions.Compiled);

        /// <summary>
        /// Pattern for a whole URI with one of the given schemes ("sip|sips"), e.g. "sip:user@host:5060;transport=tcp".
        /// </summary>
        public static Regex RegexMatchUri(string a_schemes)
        {
            return new Regex(@"^(?<Uri>" + a_schemes + @")\:" + UriValuePattern + "$", RegexOptions.IgnoreCase);
        }

        public static bool IsValidEmail(string a_address)
        {
            return !string.IsNullOrEmpty(a_address) && RegexEmail.IsMatch(a_address);
        }

        /// <summary>
        /// True for "[user@]host[:port][;params]"; with a_userRequired the user part must be there.
        /// </summary>
        public static bool IsValidUri(string a_value, bool a_userRequired)
        {
            if (string.IsNullOrEmpty(a_value))
                return false;
            Match match = RegexMatchUriValue.Match(a_value);
            if (!match.Success)
                return false;
            if (a_userRequired && !match.Groups["User1"].Success)
                return false;
            return Uri.CheckHostName(match.Groups["Host"].Value) != UriHostNameType.Unknown;
        }
    }

    /// <summary>
    /// Checks the syntax of an e-mail address and, on request, that its domain resolves.
    /// </summary>
    internal static class EmailSyntaxValidator
    {
        public static bool Valid(string a_address, bool a_checkDomain)
        {
            if (!ATValidation.IsValidEmail(a_address))
                return false;
            if (!a_checkDomain)
                return true;
            try
            {
                return Dns.GetHostAddresses(a_address.Substring(a_address.IndexOf('@') + 1)).Length > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
