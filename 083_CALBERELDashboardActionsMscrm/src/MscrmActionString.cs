/*
 * Builds the web URL of a CRM record from a parsed action string. GetUrl takes the root from the
 * action string's server, adding the organization for versions 3/4.0. Without a server it reads a
 * WebAppUrl registry value under the current user, and an empty root gives a failed result. If the
 * CRM client's registry key exists and its offline flag contains "1", the root is replaced by
 * localhost on the client's port. The entity path and id format are then chosen by DbAppVersion,
 * and an unknown version throws NotSupportedException.
 */
using Microsoft.Win32;

using CALBEREL.Atlas;

using System;
using System.Diagnostics.CodeAnalysis;


namespace CALBEREL.Dashboard.Actions.Mscrm
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal class MscrmActionString
    {
        #region static

        [SuppressMessage("ReSharper", "UnusedMember.Local")]
        private static class UrlsV2011
        {
            /// <summary>
            /// Path for 2011/2013; GetEntityId appends "&amp;id=" and the bare native id to it.
            /// </summary>
            public static string GetUrl(string a_entity)
            {
                return "/main.aspx?etn=" + a_entity + "&pagetype=entityrecord";
            }
        }

        private static class UrlsV2016
        {
            /// <summary>
            /// The 2016 path ends with "id=%7B", an encoded opening brace, which GetEntityId closes
            /// with "%7D" after the id; appid is included only when the configured value is
            /// non-empty.
            /// </summary>
            public static string GetUrl(string a_entity, string a_appId)
            {
                if (!string.IsNullOrEmpty(a_appId))
                {
                    return "/main.aspx?appid=" + a_appId + "&etn=" + a_entity + "&pagetype=entityrecord&id=%7B";
                }
                return "/main.aspx?etn=" + a_entity + "&pagetype=entityrecord&id=%7B";
            }
        }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private static class MscrmRegistryKeys
        {
            /// <summary>
            /// Subkey and value names of the CRM client under HKEY_CURRENT_USER.
            /// </summary>
            public const string Key = @"Software\Microsoft\MSCRMClient";
            public const string CassinePort = "CassiniPort";
            public const string WebAppUrl = "WebAppUrl";
            public const string OfflineMode = "RCOffline";
        }

        [SuppressMessage("ReSharper", "InconsistentNaming")]
        private static class UrlsV3V4
        {
            /// <summary>
            /// Fixed edit pages for 3/4.0, selected by entity type; GetEntityId appends "?id=" plus
            /// the native id.
            /// </summary>
            public const string Account = "/SFA/accts/edit.aspx";
            public const string Contact = "/SFA/conts/edit.aspx";
            public const string Lead = "/SFA/leads/edit.aspx";
        }

        /// <summary>
        /// Subkey whose WebAppUrl value supplies the root when the action string has no server.
        /// </summary>
        private const string CALBERELRegistryKey = "Software\\CALBEREL\\XPhone50\\MSCRMClient";

        #endregion static

        #region properties

        public ActionString ActionString { get; }

        #endregion properties

        #region fields

        /// <summary>
        /// Configured app id, possibly null or empty; only the 2016 URL reads it.
        /// </summary>
        private readonly string m_appId;
        #endregion fields

        #region ctor

        public MscrmActionString(ActionString a_actionString, string a_appId)
        {
            m_appId = a_appId;
            ActionString = a_actionString;
        }

        #endregion ctor

        #region public methods

        public ATOperationResult<string> GetUrl()
        {
            var url = string.Empty;

            // The server in the action string takes precedence; the registry is consulted only
            // when it is null or empty.
            url = ExistsServer ? 
                  GetRootUrl() : 
                  GetRootUrlFromRegistry();

            if (IsUrlNotFound(url))
            {
                return ATOperationResult<string>.CreateFailed("Mscrm ActionExecutor Url not found - actionString: " + ActionString.OrigActionString);
            }
           
            // The offline override comes after the not-found check, so a client in offline mode
            // still needs a server or registry URL to be present.
            if (IsCrmClientInstalled() && IsCrmClientInOfflineMode())
            {
                url = GetLocalRootUrl();
            }

            url += GetEntitySpecificUrl();
            url += GetEntityId();

            return ATOperationResult<string>.CreateSucceeded(url);
        }
        #endregion public methods

        #region private helper properties

        private bool ExistsServer
        {
            get { return !string.IsNullOrEmpty(ActionString.DbServer); }
        }

        private string GetRootUrl()
        {
            var url = GetServerUrl();

            if (IsV3V4() && ExistsDataBase())
            {
                url += "/";
                url += GetOrganization();
            }

            return url;
        }

        private string GetServerUrl()
        {
            var server = ActionString.DbServer;
            // Strips one trailing slash so the entity paths, which start with "/", don't produce a
            // double slash; GetUrl calls this only after ExistsServer confirmed a non-empty
            // server.
            if (server.Substring(server.Length - 1) == "/")
            {
                server = server.Substring(0, server.Length - 1);
            }

            return server;
        }

        private bool ExistsDataBase()
        {
            return !string.IsNullOrEmpty(ActionString.DbDataBase);
        }

        private string GetOrganization()
        {
            // Removes every "_MSCRM" occurrence, case-sensitively, to turn the database name into
            // the organization name.
            return ActionString.DbDataBase.Replace("_MSCRM", "");
        }

        private bool IsCrmClientInstalled()
        {
            return ExistsRegValueInCurrentUser(@"Software\Microsoft\MSCRMClient");
        }

        /// <summary>
        /// True when the subkey can be opened; any exception counts as absent.
        /// </summary>
        private static bool ExistsRegValueInCurrentUser(string a_subKey)
        {
            var result = false;
            try
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(a_subKey))
                {
                    if (key != null)
                    {
                        result = true;
                    }
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        private bool IsCrmClientInOfflineMode()
        {
            string mode;
            RegValueGetFromCurrentUser(@"Software\Microsoft\MSCRMClient", "RCOffline", out mode);
            // An empty or missing value yields -1 here, so the client counts as online; any value
            // containing "1" counts as offline.
            return mode.IndexOf("1", 0, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private string GetLocalRootUrl()
        {
            string port;
            RegValueGetFromCurrentUser(@"Software\Microsoft\MSCRMClient", "CassiniPort", out port);
            port = port.Substring(0, 4);

            var url = "http://localhost:" + port;
            return url;
        }

        private string GetRootUrlFromRegistry()
        {
            string url;
            RegValueGetFromCurrentUser(CALBERELRegistryKey, "WebAppUrl", out url);
            return url;
        }

        /// <summary>
        /// Reports true even when the subkey is missing, leaving val empty; only an exception gives
        /// false, and the callers here ignore the return value and rely on val.
        /// </summary>
        private static bool RegValueGetFromCurrentUser(string subKey, string key, out string val)
        {
            val = string.Empty;
            bool result;
            try
            {
                using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(subKey))
                {
                    if (regKey != null)
                    {
                        // A missing value falls back to the empty-string default; non-string
                        // values are converted with ToString.
                        object o = regKey.GetValue(key, string.Empty);

                        if (o is string)
                        {
                            val = o as string;
                        }
                        else
                        {
                            val = o.ToString();
                        }
                    } 
                }
                result = true;
            }
            catch (Exception)
            {
                val = string.Empty;
                result = false;
            }

            return result;
        }

        private string GetEntitySpecificUrl()
        {
            // For 3/4.0 with an entity other than account, contact or lead, none of the version
            // checks below match, so the method throws.
            if (IsV3V4())
            {
                if (IsAccount)
                {
                    return UrlsV3V4.Account;
                }

                if (IsContact)
                {
                    return UrlsV3V4.Contact;
                }

                if (IsLead)
                {
                    return UrlsV3V4.Lead;
                }
            }

            if (IsV2011V2013())
            {
                return UrlsV2011.GetUrl(ActionString.DbEntityType);
            }

            if (IsV2016())
            {
                return UrlsV2016.GetUrl(ActionString.DbEntityType, m_appId);
            }

            // Also reached for any version string other than "3", "4.0", "2011", "2013" or "2016";
            // the executor catches and logs this.
            throw new NotSupportedException("The actionString could not be interpreted: " + ActionString.OrigActionString);
        }

        private string GetEntityId()
        {
            // For 2016 no prefix is added because the "id=%7B" part is already in the entity path.
            var idText = string.Empty;
            if (IsV3V4())
            {
                idText = "?id=";
            }
            if (IsV2011V2013())
            {
                idText = "&id=";
            }

            idText += ActionString.DbNativeId;
            if (IsV2016())
            {
                idText += "%7D";
            }

            return idText;
        }

        private bool IsUrlNotFound(string url)
        {
            return string.IsNullOrEmpty(url);
        }

        private bool IsV3V4()
        {
            // Versions are matched as exact strings, so "4" or "2011.0" match no branch.
            return ActionString.DbAppVersion == "3" || ActionString.DbAppVersion == "4.0";
        }

        private bool IsV2011V2013()
        {
            return ActionString.DbAppVersion == "2011" || ActionString.DbAppVersion == "2013";
        }

        private bool IsV2016()
        {
            return ActionString.DbAppVersion == "2016";
        }

        #endregion private helper properties

        #region public member methods

        /// <summary>
        /// Same trailing-slash trimming as GetServerUrl, but an empty or null server returns the
        /// empty string.
        /// </summary>
        public string GetDbServer()
        {
            var server = ActionString.DbServer;

            if (string.IsNullOrEmpty(server))
            {
                return string.Empty;
            }

            if (server.Substring(server.Length - 1) == @"/")
            {
                server = server.Substring(0, server.Length - 1);
            }

            return server;
        }

        #endregion public member methods

        #region private member methods

        private bool IsAccount
        {
            // Entity type comparisons lower-case with the current culture before matching.
            get { return ActionString.DbEntityType.ToLower() == "account"; }
        }

        private bool IsContact
        {
            get { return ActionString.DbEntityType.ToLower() == "contact"; }
        }

        private bool IsLead
        {
            get { return ActionString.DbEntityType.ToLower() == "lead"; }
        }

        #endregion private member methods
    }
}
