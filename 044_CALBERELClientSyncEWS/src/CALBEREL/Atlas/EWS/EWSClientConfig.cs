/*
 * Finds the e-mail address of the Windows user running the process. It takes the SID of the
 * current Windows identity, binds an Active Directory domain context, looks the user up by SID and
 * reads the mailbox DN and mail properties from the underlying DirectoryEntry.
 * GetCurrentProcessUserMailbox passes GetProcessUserSid's result into GetUserMailbox, which calls
 * CreateContext and then ExtractProp through its two wrappers. CreateContext first tries the
 * current domain and otherwise retries with the container that GetSearchRoot reads from a default
 * DirectorySearcher. The XML attribute helpers and convert read string or boolean settings from an
 * XPathNavigator, and the two properties read their fields under the shared m_lock.
 */
using System;

namespace CALBEREL.Atlas.EWS
{
    /// <summary>
    /// The static members do all the directory and XML work and need no instance; instance state is
    /// limited to the two fields that the getters read under m_lock.
    /// </summary>
    public class EWSClientConfig
    {
        /// <summary>
        ///  Unknown/unused return value
        /// </summary>
        public const int ErrorUnknown = -1;
        /// <summary>
        ///   function call with invalid arguments.
        /// </summary>
        public const int ErrorInvalidArg = -2;
        /// <summary>
        ///  Error: user not found.
        /// </summary>
        public const int ErrorUserNotFound = -3;

        public const string AttributeExchangeProfilesUseTemporary = "UseTemporary";

        /// <remarks>
        /// Exchange DN Syntax is defined in RFC 2253:http://www.ietf.org/rfc/rfc2253.txt
        /// </remarks>
        internal const string ExchangeMailboxDN = "legacyExchangeDN";

        /// <remarks>
        /// The user's e-mail address
        /// </remarks>
        /// <remarks>
        /// Desired value in same format as the 'e-mail' field in the Active Directory "Exchange General" tab.
        /// </remarks>
        internal const string MailAddress = "mail";

        private string m_ExchangeClientAccessServer;
        /// <summary>
        /// Protected so that subclasses can guard further state with the same monitor the property
        /// getters use.
        /// </summary>
        protected readonly object m_lock = new object();
        /// <summary>
        /// Starts as true, and nothing in this class writes it after construction.
        /// </summary>
        private bool m_UseTemporaryProfiles = true;

        /// <summary>
        /// Protected, so this class can only be instantiated through a derived type.
        /// </summary>
        protected EWSClientConfig()
        {
        }

        /// <summary>
        /// Url of the Exchange Web Services endpoint on the Client Access Server.
        /// </summary>
        public string ExchangeClientAccessServer
        {
            get
            {
                lock (m_lock)
                {
                    return m_ExchangeClientAccessServer;
                }
            }
        }

        public bool UseTemporaryProfiles
        {
            get
            {
                lock (m_lock)
                {
                    return m_UseTemporaryProfiles;
                }
            }
        }

        /// <summary>
        /// Returns false with a_mailbox null when the SID can't be read; otherwise both the result
        /// and the address come straight from GetUserMailbox.
        /// </summary>
        public static bool GetCurrentProcessUserMailbox(out string a_mailbox)
        {
            a_mailbox = null;
            string sUserSID = GetProcessUserSid();
            if (sUserSID == null)
            {
                return false;
            }
            return GetUserMailbox(sUserSID, out a_mailbox);
        }

        /// <summary>
        /// Returns true only when both the mailbox DN and the mail address were read as strings.
        /// a_mail can still be filled when the result is false, because the address is extracted
        /// even after the DN lookup fails. Every exception raised during the lookup is swallowed
        /// and reported as false.
        /// </summary>
        public static bool GetUserMailbox(string a_sid, out string a_mail)
        {
            int nRet = (int)ErrorUnknown;
            bool bRet = false;
            a_mail = null;
            if (a_sid == null)
            {
                return false;
            }
            System.DirectoryServices.AccountManagement.PrincipalContext pc = null;
            System.DirectoryServices.AccountManagement.Principal p = null;
            System.DirectoryServices.DirectoryEntry dirEntry = null;
            string smbdn = null;
            try
            {
                pc = CreateContext();
                if (pc != null)
                {
                    p = System.DirectoryServices.AccountManagement.UserPrincipal.FindByIdentity(pc, System.DirectoryServices.AccountManagement.IdentityType.Sid, a_sid);
                }
                if (p != null)
                {
                    dirEntry = p.GetUnderlyingObject() as System.DirectoryServices.DirectoryEntry;
                    if (dirEntry != null)
                    {
                        // Each extractor returns 0 or ErrorUnknown (-1), so the sum is 0 only if
                        // both succeed: a missing DN with a present mail gives -1 + 0 = -1, and
                        // both missing gives -2.
                        nRet = ExtractMailboxDN(dirEntry, out smbdn);
                        nRet += ExtractMailAddress(dirEntry, out a_mail);
                    }
                }
            }
            catch
            {
            }

            // With no DirectoryEntry (no context, no matching user, or a throw before the cast),
            // the result is forced to ErrorUserNotFound; any non-zero value ends as false either
            // way.
            if (dirEntry != null)
            {
                dirEntry.Dispose();
                dirEntry = null;
            }
            else
            {
                nRet = ErrorUserNotFound;
            }

            // Disposal sits outside the try, so the context and principal are also released after
            // a swallowed exception.
            if (pc != null)
            {
                pc.Dispose();
                pc = null;
            }
            if (p != null)
            {
                p.Dispose();
                p = null;
            }

            if (nRet == 0)
            {
                bRet = true;
            }
            return bRet;
        }


        /// <summary>
        /// Returns the SID of the current Windows identity in its string form, or null when the
        /// identity or its User SID is missing or any call throws.
        /// </summary>
        protected static string GetProcessUserSid()
        {
            string usid = null;
            try
            {
                System.Security.Principal.WindowsIdentity impersonatedUser = System.Security.Principal.WindowsIdentity.GetCurrent(false);
                if (impersonatedUser == null)
                {
                    return null;
                }
                if (null == impersonatedUser.User)
                {
                    return null;
                }
                usid = impersonatedUser.User.ToString();
                impersonatedUser.Dispose();
            }
            catch
            {
                usid = null;
            }
            return usid;
        }

        /// <param name="a_dirEntry">DirectoryEntry element of user in Active Directory</param>
        protected static int ExtractMailAddress(System.DirectoryServices.DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return ExtractProp(a_dirEntry, MailAddress, out a_propValue);
        }

        /// <param name="a_dirEntry">DirectoryEntry element of user in Active Directory</param>
        /// <param name="a_propValue">mail box dn, i.e. logical id of mail recipient</param>
        /// <returns> 0 on success, else nono-zero (ErrorUnknown: unspecific, ErrorInvalidArg: invalid parameter)</returns>
        protected static int ExtractMailboxDN(System.DirectoryServices.DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return ExtractProp(a_dirEntry, ExchangeMailboxDN, out a_propValue);
        }

        /// <summary>
        /// Returns 0 with the first value of a_propName when that property exists, has at least one
        /// value and that value is a string. Every other case, including null arguments, returns
        /// ErrorUnknown with a_propValue null.
        /// </summary>
        protected static int ExtractProp(System.DirectoryServices.DirectoryEntry a_dirEntry, string a_propName, out string a_propValue)
        {
            int nRet = ErrorUnknown;
            a_propValue = null;
            if (a_dirEntry == null)
            {
                return nRet;
            }
            if (a_propName == null)
            {
                return nRet;
            }
            System.DirectoryServices.PropertyCollection coll = null;
            System.DirectoryServices.PropertyValueCollection vals = null;
            coll = a_dirEntry.Properties;
            if (coll == null)
            {
                return nRet;
            }
            if (!coll.Contains(a_propName))
            {
                return nRet;
            }
            vals = coll[a_propName];
            if (vals == null)
            {
                return nRet;
            }
            if (vals.Count < 1)
            {
                return nRet;
            }
            // Only index 0 is read, so later values of a multi-valued property are ignored; a
            // non-string value fails the cast and counts as missing.
            a_propValue = vals[0] as string;
            if (a_propValue == null)
            {
                return nRet;
            }
            nRet = 0;
            return nRet;
        }

        /// <summary>
        /// A DirectorySearcher built without arguments has its SearchRoot at the current domain, so
        /// this reads that root's distinguishedName and name; any failure leaves both outputs null.
        /// </summary>
        protected static void GetSearchRoot(out string a_containerName, out string a_containerPath)
        {
            a_containerName = null;
            a_containerPath = null;
            try
            {
                System.DirectoryServices.DirectorySearcher ds = new System.DirectoryServices.DirectorySearcher();
                a_containerPath = ds.SearchRoot.Properties["distinguishedName"][0].ToString();
                a_containerName = ds.SearchRoot.Properties["name"][0].ToString();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Tries a plain domain context first and falls back to the search root's name and path
        /// only when that returns null. If GetSearchRoot fails, both values are null and the second
        /// call takes the same domain-only branch as the first.
        /// </summary>
        protected static System.DirectoryServices.AccountManagement.PrincipalContext CreateContext()
        {
            // try to connect using current domain information
            System.DirectoryServices.AccountManagement.PrincipalContext pc = null;
            string sConnectedServer = null;
            pc = CreateContext(null, null, out sConnectedServer);
            if (pc != null)
            {
                return pc;
            }

            // try to connect to named domain and specified search root
            string sDefaultContainername = null;
            string sDefaultContainerpath = null;
            GetSearchRoot(out sDefaultContainername, out sDefaultContainerpath);
            return CreateContext(sDefaultContainername, sDefaultContainerpath, out sConnectedServer);
        }

        /// <summary>
        /// Picks the PrincipalContext constructor by which arguments are present: name and path,
        /// name only, or neither; a path without a name is ignored. Returns null when construction
        /// or reading ConnectedServer throws.
        /// </summary>
        private static System.DirectoryServices.AccountManagement.PrincipalContext CreateContext(string a_containerName, string a_containerPath, out string a_connectedServer)
        {
            int nRet = 0;
            System.DirectoryServices.AccountManagement.PrincipalContext ctx = null;
            a_connectedServer = null;
            string getServer = null;

            try
            {
                if ((a_containerName != null) && (a_containerPath != null))
                {
                    ctx = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain, a_containerName, a_containerPath);
                    getServer = ctx.ConnectedServer;
                }
                else if (a_containerName != null)
                {
                    ctx = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain, a_containerName);
                    getServer = ctx.ConnectedServer;
                }
                else
                {
                    ctx = new System.DirectoryServices.AccountManagement.PrincipalContext(System.DirectoryServices.AccountManagement.ContextType.Domain);
                    getServer = ctx.ConnectedServer;
                }

                a_connectedServer = getServer;
            }

            catch (Exception)
            {
                nRet = -1;
            }

            // A context that was created but then failed on ConnectedServer is disposed here, so
            // only a context whose server could be read is returned.
            if (nRet != 0)
            {
                if (ctx != null)
                {
                    ctx.Dispose();
                    ctx = null;
                }
            }

            return ctx;
        }

        /// <summary>
        /// Any non-empty string counts as a successful parse, and only "true" or "yes", ignoring
        /// case, give true: "no", "1" or "on" all return true with bValue false.
        /// </summary>
        protected static bool convert(string sValue, out bool bValue)
        {
            bValue = false;
            if (String.IsNullOrEmpty(sValue))
            {
                return false;
            }

            if (String.Compare(sValue, "true", true) == 0)
            {
                bValue = true;
                return true;
            }

            if (String.Compare(sValue, "yes", true) == 0)
            {
                bValue = true;
            }

            return true;
        }

        protected static bool GetAttribute(System.Xml.XPath.XPathNavigator xNode, string s_attr, out bool bValue)
        {
            return GetAttribute(xNode, s_attr, false, out bValue);
        }

        /// <summary>
        /// Falls back to bDefault when the attribute is absent or empty; any other text goes
        /// through convert.
        /// </summary>
        protected static bool GetAttribute(System.Xml.XPath.XPathNavigator xNode, string s_attr, bool bDefault, out bool bValue)
        {
            bValue = bDefault;
            string s_value = null;
            if (!GetAttribute(xNode, s_attr, out s_value))
            {
                return false;
            }
            bool b = convert(s_value, out bValue);
            if (!b)
            {
                bValue = bDefault;
            }
            return b;
        }

        protected static bool GetAttribute(System.Xml.XPath.XPathNavigator xNode, string a_attr, out string sValue)
        {
            return GetAttribute(xNode, a_attr, null, out sValue);
        }

        /// <summary>
        /// Reads the attribute in the empty namespace and returns true only for a non-empty value.
        /// XPathNavigator.GetAttribute returns an empty string for a missing attribute, so in that
        /// case sValue ends as "" rather than sDefault, and the method returns false.
        /// </summary>
        protected static bool GetAttribute(System.Xml.XPath.XPathNavigator xNode, string a_attr, string sDefault, out string sValue)
        {
            sValue = sDefault;
            if (xNode == null)
            {
                return false;
            }
            if (a_attr == null)
            {
                return false;
            }
            bool bRet = false;
            try
            {
                sValue = xNode.GetAttribute(a_attr, "");
                if (!String.IsNullOrEmpty(sValue))
                {
                    bRet = true;
                }
            }
            catch (System.Exception)
            {
                bRet = false;
            }
            return bRet;
        }
    }
}
