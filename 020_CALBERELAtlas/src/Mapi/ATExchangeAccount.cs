/*
 * Looks up a Windows account's Exchange-related attributes in Active Directory by its SID. The SID
 * comes from the current process identity, or is supplied by the caller. A domain PrincipalContext
 * is opened to find the user principal, and three string attributes are read from its underlying
 * DirectoryEntry into a new instance. The constructor is private, so instances come only from the
 * static methods, and their fields are exposed read-only. Failures are reported as null or false
 * rather than as exceptions.
 */
using System;
using System.Linq;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

namespace CALBEREL.Atlas.Mapi
{
    public class ATExchangeAccount
    {
        /// <summary>
        /// LDAP attribute names that are passed to extractProp as property keys.
        /// </summary>
        public const string ExchangeServerDN = "msExchHomeServerName";
        public const string ExchangeMailboxDN = "legacyExchangeDN";
        public const string MailAddress = "mail";

        private string m_mailbox = null;
        private string m_legacyExchangeDN = null;
        private string m_msExchHomeServerName = null;
        /// <summary>
        /// Set only by GetCurrentProcessUser, from WindowsIdentity.IsSystem.
        /// </summary>
        private bool m_bIsSystemUser = false;

        private ATExchangeAccount()
        {
        }

        public string Mailbox
        {
            get { return m_mailbox; }
        }

        public string LegacyExchangeDN
        {
            get { return m_legacyExchangeDN; }
        }

        public string MsExchHomeServerName
        {
            get { return m_msExchHomeServerName; }
        }

        public bool IsSystemUser()
        {
            return m_bIsSystemUser;
        }

        /// <summary>
        /// There are three outcomes. With no SID but a system identity, this returns an instance
        /// whose only set value is the system flag. With no SID and no system identity, it returns
        /// null. Otherwise it returns the result of the directory lookup with the system flag
        /// copied onto it, which is null when the lookup fails.
        /// </summary>
        public static ATExchangeAccount GetCurrentProcessUser()
        {
            bool bIsSystem = false;
            string strSid = getProcessUserSid(out bIsSystem);

            if (strSid == null)
            {
                if (bIsSystem == true)
                {
                    ATExchangeAccount p_Acc = new ATExchangeAccount();
                    p_Acc.m_bIsSystemUser = true;

                    return p_Acc;
                }

                return null;
            }

            ATExchangeAccount p_Account = GetUserProfile(strSid);

            if (p_Account != null)
            {
                p_Account.m_bIsSystemUser = bIsSystem;
            }

            return p_Account;
        }

        /// <summary>
        /// This uses the SID overload that does not report the system flag. A true result can still
        /// give a null mailbox when the account has no mail attribute, because GetUserProfile keeps
        /// the instance in that case.
        /// </summary>
        public static bool GetCurrentProcessUserMailbox(out string a_mailbox)
        {
            a_mailbox = null;
            string sid = getProcessUserSid();

            if (sid == null)
            {
                return false;
            }

            return GetUserMailbox(sid, out a_mailbox);
        }

        public static bool GetUserMailbox(string a_sid, out string a_mailbox)
        {
            a_mailbox = null;
            if (a_sid == null)
            {
                return false;
            }

            ATExchangeAccount p_account = GetUserProfile(a_sid);
            if (p_account == null)
            {
                return false;
            }

            a_mailbox = p_account.m_mailbox;
            return true;
        }

        /// <summary>
        /// A missing attribute only leaves its field null. The instance itself is discarded only
        /// when an exception occurs or no DirectoryEntry is obtained.
        /// </summary>
        public static ATExchangeAccount GetUserProfile(string a_sid)
        {
            if (a_sid == null)
            {
                return null;
            }

            int iresult = -1;

            ATExchangeAccount account = new ATExchangeAccount();

            PrincipalContext context = null;
            Principal    principal = null;
            System.DirectoryServices.DirectoryEntry dirEntry = null;

            try
            {
                context = createContext();

                if (context != null)
                {
                    principal = UserPrincipal.FindByIdentity(context, IdentityType.Sid, a_sid);
                }

                if (principal != null)
                {
                    dirEntry = principal.GetUnderlyingObject() as System.DirectoryServices.DirectoryEntry;

                    if (dirEntry != null)
                    {
                        // Each extract call returns 0 or -1, so the sum is 0 when all three
                        // attributes are found. For example, it is -2 when two are missing.
                        iresult =  extractExchangeDN(dirEntry, out account.m_msExchHomeServerName);
                        iresult += extractMailboxDN(dirEntry, out account.m_legacyExchangeDN);
                        iresult += extractMailAddress(dirEntry, out account.m_mailbox);
                    }
                }
            }
            catch
            {
                iresult = -1;
                account = null;
            }

            // dirEntry stays null when the context or principal could not be found, when the
            // underlying object is not a DirectoryEntry, or when an exception came first. Each of
            // these cases gives a null result.
            if (dirEntry != null)
            {
                dirEntry.Dispose();
                dirEntry = null;
            }
            else
            {
                iresult = -1;
                account = null;
            }

            // The context and principal are disposed here on every path, including the failure
            // paths above.
            if (context != null)
            {
                context.Dispose();
                context = null;
            }

            if (principal != null)
            {
                principal.Dispose();
                principal = null;
            }

            return account;
        }

        /// <summary>
        /// Returns the string form of the process token's user SID. It returns null when the
        /// identity or its User is unavailable, or when any exception occurs.
        /// </summary>
        private static string getProcessUserSid()
        {
            string sid = null;

            try
            {
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent(false);

                if (wi == null)
                {
                    return null;
                }

                if(null == wi.User)
                {
                    return null;
                }

                sid = wi.User.ToString();

                wi.Dispose();
            }
            catch
            {
                sid = null;
            }

            return sid;
        }

        /// <summary>
        /// isSystem is assigned before the User check, so it can be true even when null is
        /// returned. GetCurrentProcessUser relies on this to detect a system account without a user
        /// SID.
        /// </summary>
        private static string getProcessUserSid(out bool isSystem)
        {
            isSystem = false;
            string sid = null;

            try
            {
                System.Security.Principal.WindowsIdentity wi = System.Security.Principal.WindowsIdentity.GetCurrent(false);

                if (wi == null)
                {
                    return null;
                }

                isSystem = wi.IsSystem;

                if (null == wi.User)
                {
                    return null;
                }

                sid = wi.User.ToString();

                wi.Dispose();
            }
            catch
            {
                sid = null;
            }

            return sid;
        }

        /// <summary>
        /// This first tries a context with no arguments. If that fails, it retries with the name
        /// and distinguished name of the default DirectorySearcher root. If getSearchRoot also
        /// fails, both values are null and the retry uses the no-argument constructor again.
        /// </summary>
        private static PrincipalContext createContext()
        {
            PrincipalContext context = null;

            string server = null;

            context = createContext(null, null, out server);
            if (context != null)
            {
                return context;
            }

            string containerName = null;
            string containerPath = null;
            
            getSearchRoot(out containerName, out containerPath);

            return createContext(containerName, containerPath, out server);
        }

        /// <summary>
        /// The overload is chosen from whichever arguments are non-null. A path given without a
        /// name is ignored and leads to the no-argument constructor.
        /// </summary>
        private static PrincipalContext createContext(
            string a_containerName,
            string a_containerPath,
            out string a_connectedServer
            )
        {
            int ires = 0;
            PrincipalContext p_context = null;

            a_connectedServer = null;

            string connectedServer = null;

            try
            {
                if ((a_containerName != null ) && (a_containerPath != null))
                {
                    p_context = new PrincipalContext(ContextType.Domain, a_containerName, a_containerPath);
                    // ConnectedServer is read inside the try block. An exception from it is
                    // therefore handled like a failed construction, and the context is disposed
                    // and set to null.
                    connectedServer = p_context.ConnectedServer;
                }
                else if (a_containerName != null)
                {
                    p_context = new PrincipalContext(ContextType.Domain, a_containerName);
                    connectedServer = p_context.ConnectedServer;
                }
                else
                {
                    p_context = new PrincipalContext(ContextType.Domain);
                    connectedServer = p_context.ConnectedServer;
                }

                a_connectedServer = connectedServer;
            }
            catch (Exception)
            {
                ires = -1;
            }

            // ires becomes nonzero only in the catch block, so a context is returned only when
            // construction and the ConnectedServer read both succeeded.
            if ((ires != 0) && (p_context != null))
            {
                p_context.Dispose();
                p_context = null;
            }

            return p_context;

        }

        /// <summary>
        /// Reads distinguishedName and name from the searcher's SearchRoot entry. Any exception,
        /// such as a missing property, leaves both outputs at whatever was already assigned. If it
        /// happens on the first read, both stay null.
        /// </summary>
        private static void getSearchRoot(
            out string a_containerName,
            out string a_containerPath
            )
        {
            a_containerName = null;
            a_containerPath = null;

            try
            {
                DirectorySearcher s = new DirectorySearcher();
                a_containerPath = s.SearchRoot.Properties["distinguishedName"][0].ToString();
                a_containerName = s.SearchRoot.Properties["name"][0].ToString();
            }
            catch
            {
            }
        }

        protected static int extractMailAddress(System.DirectoryServices.DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return extractProp(a_dirEntry, MailAddress, out a_propValue);
        }

        protected static int extractMailboxDN(System.DirectoryServices.DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return extractProp(a_dirEntry, ExchangeMailboxDN, out a_propValue);
        }

        /// <summary>
        /// Returns the same status as extractProp and sets the output only on success. Formatting
        /// with "{0}" yields the found string unchanged.
        /// </summary>
        protected static int extractExchangeDN(System.DirectoryServices.DirectoryEntry a_dirEntry, out string a_propValue)
        {
            int ires = 0;

            string localExchangeDN = null;

            a_propValue = null;

            ires = extractProp(a_dirEntry, ExchangeServerDN, out localExchangeDN);

            if (ires == 0)
            {
                a_propValue = string.Format("{0}", localExchangeDN);
            }
            
            return ires;
        }

        /// <summary>
        /// Returns 0 and the first value only when the property exists, has at least one value, and
        /// that value is a string. Otherwise it returns -1 with a null output. This covers a null
        /// entry or name, a missing or empty property, and a non-string first value such as a byte
        /// array.
        /// </summary>
        protected static int extractProp(System.DirectoryServices.DirectoryEntry a_dirEntry, string a_propName, out string a_propValue)
        {
            int ires = -1;

            a_propValue = null;

            if (a_dirEntry == null)
            {
                return ires;
            }

            if (a_propName == null)
            {
                return ires;
            }

            PropertyCollection pc = null;
            PropertyValueCollection propVals = null;

            pc = a_dirEntry.Properties;

            if (pc == null)
            {
                return ires;
            }

            if (!pc.Contains(a_propName))
            {
                return ires;
            }

            propVals = pc[a_propName];

            if (propVals == null)
            {
                return ires;
            }

            if (propVals.Count < 1)
            {
                return ires;
            }

            // The "as" cast turns a non-string value into null instead of throwing, so the check
            // that follows catches it.
            a_propValue = propVals[0] as string;

            if (a_propValue == null)
            {
                return ires;
            }

            ires = 0;

            return ires;
        }
    }
}
