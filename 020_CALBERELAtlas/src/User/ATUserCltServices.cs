/*
 * Builds and parses user identifiers: readable user names, XMPP addresses under the fixed
 * ucserver.local domain, and compact user keys made from name tags and an ATGuid. Permanent users
 * get addresses whose user part starts with x, either x<guid> or x.<key> with the key ending in
 * the Guid, while temporary users use the bare Guid as user part. ToXPhoneUserKey produces a key,
 * ToXPhoneUserConstXmpp turns Guid plus key into an address and checks it round-trips through
 * TryParseXPhoneUserConstXmpp, and the Parse and Is methods recover the Guid and the temporary
 * flag from a string or ATUri.
 */
namespace CALBEREL.Atlas.User
{
    using System;
    using System.Text;
    using System.Globalization;

    #region ATUserCltServices

    public static class ATUserCltServices
    {
        /// <summary>
        /// TryParseXPhoneUserConstXmpp requires this host with an exact, case-sensitive string
        /// comparison; ToXPhoneUserKey and ToXPhoneUserConstXmpp spell the same domain out
        /// literally.
        /// </summary>
        public const string XmppConstDomain = "ucserver.local";

        #region UserName / DisplayName Services
        
        /// <summary>
        /// Blank or null parts count as empty, and the final Trim drops the joining space when one
        /// side is empty: (" Ann ", null) gives "Ann".
        /// </summary>
        public static string BuildUserName(string a_firstName, string a_lastName)
        {
            string userName = string.Format("{0} {1}",
                (string.IsNullOrWhiteSpace(a_firstName) ? string.Empty : a_firstName.Trim()),
                (string.IsNullOrWhiteSpace(a_lastName) ? string.Empty : a_lastName.Trim()));

            userName = userName.Trim();
            return userName;
        }

        public static string BuildUserDisplayName(string a_firstName, string a_lastName, string a_title)
        {
            string userName = BuildUserName(a_firstName, a_lastName);

            if (string.IsNullOrWhiteSpace(a_title))
                return userName;

            // With a title but no name the empty name is returned, so a title is never shown
            // alone; ("Ann", "Lee", "Dr.") gives "Dr. Ann Lee".
            if (string.IsNullOrWhiteSpace(userName))
                return userName;

            string displayName = a_title + " " + userName;
            return displayName.Trim();
        }

        #endregion
        #region UserXmpp Parser
        
        /// <summary>
        /// True for any valid XMPP address whose user part parses as a System.Guid; the host is not
        /// checked here.
        /// </summary>
        public static bool IsTemporaryUserXmpp(this ATUri a_xmpp)
        {
            if (!ATUri.IsUriValidAndNotEmpty(a_xmpp, ATUri.UriKind.XMPP, true))
            { return false; }

            Guid xmppGuid;
            return Guid.TryParse(a_xmpp.UserInfo, out xmppGuid);
        }

        public static bool IsTemporaryUserXmpp(string a_xmpp)
        {
            ATUri uri;
            if (!ATUri.TryParse(a_xmpp, ATUri.UriKind.XMPP, out uri)) { return false; }

            return IsTemporaryUserXmpp(uri);
        }

        public static bool IsXPhoneUserConstXmpp(this ATUri a_xmpp, bool? a_temporaryUser = default)
            => TryParseXPhoneUserConstXmpp(a_xmpp, a_temporaryUser).HasValue;

        public static bool IsXPhoneUserConstXmpp(string a_xmpp, bool? a_temporaryUser = default)
        {
            ATUri uri;
            if (!ATUri.TryParse(a_xmpp, ATUri.UriKind.XMPP, out uri)) { return false; }

            return IsXPhoneUserConstXmpp(uri, a_temporaryUser);
        }

        /// <summary>
        /// a_temporaryUser filters the form: null accepts both, true accepts only a bare Guid user
        /// part, false only the x-prefixed form; the tuple flag reports which form matched.
        /// </summary>
        public static (ATGuid Guid, bool IsTemporaryUser)? TryParseXPhoneUserConstXmpp(this ATUri a_xmpp, bool? a_temporaryUser = default)
        {
            if (false == ATUri.IsUriValidAndNotEmpty(a_xmpp, ATUri.UriKind.XMPP, true) ||
                a_xmpp.Host != XmppConstDomain)
            {
                return default((ATGuid Guid, bool IsTemporaryUser)?);
            }

            // Case-insensitive, so X and x both mark the permanent form, while a null user part
            // falls to the else branch.
            if (a_xmpp.UserInfo?.StartsWith("x", StringComparison.InvariantCultureIgnoreCase) == true)
            {
                if (true == a_temporaryUser) { return default((ATGuid Guid, bool IsTemporaryUser)?); }

                var xmppUserInfo = a_xmpp.UserInfo.Substring(1);
                // For x.<key> addresses everything up to the last dot is dropped: x.ann.lee.G
                // becomes .ann.lee.G and then G, which ATGuid.TryParse must accept.
                if (xmppUserInfo.StartsWith("."))
                {
                    var lastDotIndex = xmppUserInfo.LastIndexOf('.');
                    if (lastDotIndex < 0) { lastDotIndex = 0; }
                    xmppUserInfo = xmppUserInfo.Remove(0, lastDotIndex + 1);
                }

                if (ATGuid.TryParse(xmppUserInfo, out var xmppGuid))
                {
                    return (xmppGuid, false);
                }
            }
            else
            {
                if (false == a_temporaryUser) { return default((ATGuid Guid, bool IsTemporaryUser)?); }

                if (ATGuid.TryParse(a_xmpp.UserInfo, out var xmppGuid))
                {
                    return (xmppGuid, true);
                }
            }

            return default((ATGuid Guid, bool IsTemporaryUser)?);
        }

        /// <summary>
        /// Parses without a temporary filter, so both forms convert. On failure the input is
        /// returned by default; with a_fallbackReturnInput false the callback result is used, or
        /// a_fallback when there is no callback or it returns null.
        /// </summary>
        public static ATUri ParseXPhoneUserConstXmpp(this ATUri a_xmpp, bool a_fallbackReturnInput = true, Func<ATUri, ATUri> a_fallbackCallback = null, ATUri a_fallback = null)
        {
            var parsed = TryParseXPhoneUserConstXmpp(a_xmpp);
            if (parsed.HasValue)
            {
                return ATUri.FromUserGuid(parsed.Value.Guid);
            }

            return a_fallbackReturnInput ?
                a_xmpp :
                ((a_fallbackCallback != null ? a_fallbackCallback(a_xmpp) : null) ??
                a_fallback);
        }

        public static (ATGuid Guid, bool IsTemporaryUser)? TryParseXPhoneUserConstXmpp(string a_xmpp, bool? a_temporaryUser = default)
        {
            if (!ATUri.TryParse(a_xmpp, ATUri.UriKind.XMPP, out var uri)) { return default((ATGuid Guid, bool IsTemporaryUser)?); }

            return TryParseXPhoneUserConstXmpp(uri, a_temporaryUser);
        }
        #endregion

        #region ToXPhoneUserKey Routines

        #region Helpers
        /// <summary>
        /// FormD splits a letter such as é into a base letter plus a combining mark; dropping
        /// NonSpacingMark characters and recomposing with FormC leaves e.
        /// </summary>
        private static string RemoveDiacritics(string text)
        {
            string normalized = text.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder();

            foreach (char c in normalized)
            {
                UnicodeCategory category = CharUnicodeInfo.GetUnicodeCategory(c);
                if (category != UnicodeCategory.NonSpacingMark)
                {
                    sb.Append(c);
                }
            }

            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        /// <summary>
        /// Lowercases, keeps only characters listed in m_userTagCharacters, collapses dot runs to
        /// one dot and trims dots at both ends: "..J. .Doe." becomes "j.doe". Blank input and any
        /// exception give an empty string.
        /// </summary>
        private static string NormalizeUserTag(string a_userTag)
        {
            if (string.IsNullOrWhiteSpace(a_userTag))
            { return string.Empty; }

            try
            {
                string tag = RemoveDiacritics(a_userTag).ToLower();
                tag = tag.Replace("ä", "ae");
                tag = tag.Replace("ö", "oe");
                tag = tag.Replace("ü", "ue");
                tag = tag.Replace("ß", "ss");

                StringBuilder sb = new StringBuilder();
                // Starts as a non-dot so a leading dot is kept until the final Trim removes it.
                char lastchar = '0';
                foreach (var c in tag)
                {
                    if (m_userTagCharacters.IndexOf(c) >= 0)
                    {
                        if (c != '.' || lastchar != '.')
                        {
                            lastchar = c;
                            sb.Append(c);
                        }
                    }
                }
                tag = sb.ToString();
                tag = tag.Trim('.');

                return tag;
            }
            catch { ; }

            return string.Empty;
        }

        private const string m_userTagCharacters = ".0123456789abcdefghijklmnopqrstuvwxyz";
        #endregion

        /// <summary>
        /// Joins the normalized first, last and display tags with dots, fits them into 61
        /// characters together with the Guid string, then appends the Guid; returns the Guid alone
        /// when the first tag already is the Guid or the result fails the e-mail or URI check.
        /// </summary>
        public static string ToXPhoneUserKey(this ATGuid a_guid, (string First, string Last, string Display)? a_tags = default)
        {
            var guidString = a_guid.ToString();
            if (string.Equals(a_tags?.First, guidString, StringComparison.InvariantCultureIgnoreCase)) { return guidString; }

            var first = NormalizeUserTag(a_tags?.First);
            var last = NormalizeUserTag(a_tags?.Last);
            var display = NormalizeUserTag(a_tags?.Display);

            // Tags already contained in the first tag are dropped to avoid repeating them; an
            // empty tag is always found, so it stays empty.
            if (first.IndexOf(last) >= 0) { last = string.Empty; }
            if (first.IndexOf(display) >= 0) { display = string.Empty; }

            // The 3 counts the dots between first, last, display and the Guid, so maxLen is the
            // full length without last.
            var maxLen = first.Length + display.Length + 3 + guidString.Length;
            if (maxLen + last.Length <= 61)
            {
                first = first + "." + last + "." + display;
            }
            else
            {
                // When everything does not fit but maxLen is under 61, last is cut to the
                // remaining room: with maxLen 55 only its first 6 characters stay.
                if (maxLen < 61)
                {
                    first = first + "." + last.Substring(0, 61 - maxLen) + "." + display;
                }
                else
                {
                    first = first + "." + display;
                }
                // Keeps the last characters that fit beside the Guid within 61, which may cut into
                // the start of the name.
                var tagLen = 61 - guidString.Length - 1;
                if (first.Length > tagLen) { first = first.Substring(first.Length - tagLen); }
            }

            // Renormalizing collapses the double dots left by empty tags and trims edge dots, so
            // "ann.." becomes "ann".
            first = NormalizeUserTag(first);

            var key = string.IsNullOrEmpty(first) ? guidString : first + "." + guidString;
            // The key is validated inside a full address string; a key that fails either check is
            // replaced by the bare Guid string.
            var xmpp = "xxx" + key + "@ucserver.local";
            if (false == ATValidation.IsValidEmail(xmpp) ||
                false == ATValidation.IsValidUri(xmpp, true))
            {
                key = guidString;
            }

            return key;
        }
        #endregion

        #region ToXPhoneUserConstXmpp Routines
        
        public static string ToXPhoneUserConstXmpp(this ATGuid a_guid, bool a_temporaryUser = false, string a_userKey = null)
        {
            if (a_temporaryUser)
            {
                return string.Format("{0}@{1}", a_guid, XmppConstDomain);
            }
            else
            {
                if (!string.IsNullOrEmpty(a_userKey))
                {
                    var xmpp = "x." + a_userKey + "@ucserver.local";
                    if (a_guid !=
                        TryParseXPhoneUserConstXmpp(xmpp, a_temporaryUser)?.Guid)
                    {
                        throw new ArgumentOutOfRangeException(nameof(a_userKey), $"Failed parsing xmpp='{xmpp}' with userKey='{a_userKey}' to guid={a_guid}");
                    }

                    return xmpp;
                }

                return string.Format("x{0}@{1}", a_guid, XmppConstDomain);
            }
        }
        
        public static ATUri ToXPhoneUserConstXmppUri(this ATGuid a_guid, bool a_temporaryUser = false, string a_userKey = null)
        {
            return new ATUri(ToXPhoneUserConstXmpp(a_guid, a_temporaryUser, a_userKey), ATUri.UriKind.XMPP);
        }

        /// <summary>
        /// Returns an address already in the requested form unchanged, converts a user-Guid URI,
        /// and otherwise throws, or returns null when a_throw is false. Because a_temporaryUser is
        /// a plain bool here, an existing address of the other form is not returned as it is.
        /// </summary>
        public static ATUri ToXPhoneUserConstXmppUri(this ATUri a_uri, bool a_temporaryUser = false, string a_userKey = null, bool a_throw = true)
        {
            if (ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.XMPP, true) &&
                a_uri.IsXPhoneUserConstXmpp(a_temporaryUser))
            {
                return a_uri;
            }
            else if (ATUri.IsUriValidAndNotEmpty(a_uri, ATUri.UriKind.UserGuid, true))
            {
                return a_uri.ToUserGuid().ToXPhoneUserConstXmppUri(a_temporaryUser, a_userKey);
            }
            else if (a_throw) { throw new ArgumentOutOfRangeException(nameof(a_uri)); }

            return null;
        }
        #endregion
    }

    #endregion
}
