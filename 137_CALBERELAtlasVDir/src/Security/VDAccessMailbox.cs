using System;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

using CALBEREL.Atlas.VDir.Exceptions;


namespace CALBEREL.Atlas.VDir.Security
{
    /// <summary>
    /// This is the security managers class for the access to a mailbox.
    /// </summary>
    [Serializable]
    public class VDAccessMailbox
    {
        #region Word ATTENTION!!
        //
        // The values used in this code are the names of the properties as correspond in
        // the LDAP name. Be carefull with any change.
        //

        /// <summary>
        /// Name of the property with the DN for the server
        /// Fr: The Microsoft Exchange Server 2003 Upgrade Wizard (UpgradeWizard.exe) writes both the Exchange Server 
        /// 2003 format and the Exchange 2000 Server/Exchange 5.5 Server format into the Active Directory directory 
        /// service. Exchange Server 2003 tools and applications read the Exchange Server 2003 format.
        /// </summary>
        public const string ExchangeServerDN = "msExchHomeServerName";

        /// <summary>
        /// Name of the property with the Legacy DN for the user
        /// The mailbox property
        /// </summary>
        public const string ExchangeMailboxDN = "legacyExchangeDN";

        /// <summary>
        /// Name of the property containing the email address
        /// User property
        /// </summary>
        public const string MailAddress = "mail";        

        #endregion Word ATTENTION!!


        #region Member Variables

        /// <summary>
        /// Windows user identifier
        /// </summary>
        private string m_sid;

        /// <summary>
        /// User email address
        /// </summary>
        private string m_mail;

        /// <summary>
        /// The exchange server name
        /// </summary>
        private string m_serverName;

        /// <summary>
        /// The ExchangeDN value; if exchang server is mising then can not look for the user's mailbox.
        /// </summary>
        private string m_exchangeDN;

        /// <summary>
        /// The user mailbox
        /// </summary>
        private string m_mailboxDN;

        #endregion Member Variables



        #region public Properties

        /// <summary>
        /// The user SID; its send to athe client to check the ACE
        /// </summary>
        public string Sid
        {
            // Can be null when the instance was built by Create with a null SID; IsValid then
            // reports false.
            get { return this.m_sid; }
        }

        /// <summary>
        /// The user email address
        /// </summary>
        public string EmailAddress
        {
            get { return this.m_mail; }
        }

        /// <summary>
        /// The property ExchangeDN; if exchang server is mising then can not look for the user's mailbox.
        /// </summary>
        public string ExchangeDN
        {
            get { return this.m_exchangeDN; }
        }

        /// <summary>
        /// The user mailbox
        /// </summary>
        public string MailboxDN
        {
            get { return this.m_mailboxDN; }
        }

        /// <summary>
        /// Exchange server name; in lowercase if requested
        /// </summary>
        /// <param name="a_lowerCase"></param>
        /// <returns></returns>
        public string GetServerName(bool a_lowerCase)
        {
            // A missing server name stays null rather than becoming an empty string, so callers
            // can tell "not found" from "found".
            if (this.m_serverName == null)
                return null;

            else if (a_lowerCase)
                return this.m_serverName.ToLower();

            return this.m_serverName;
        }

        /// <summary>
        /// Check if is a valid mailbox for extracting the events
        /// </summary>
        /// <returns><c>true</c> if is valid</returns>
        public bool IsValid()
        {
            // All three values are required before the mailbox can be used; the mail address and
            // server name are optional and are not checked.
            if (this.m_sid == null)
                return false;
            else if (this.m_exchangeDN == null)
                return false;
            else if (this.m_mailboxDN == null)
                return false;

            return true;
        }

        /// <summary>
        /// Get the SID for the user
        /// </summary>
        /// <returns><c>null</c> if fail; the SID in other case.</returns>
        public SecurityIdentifier GetSecurityIdentifier()
        {
            // Returns null for a null or malformed SID string instead of throwing.
            return getSid(this.m_sid);
        }

        #endregion public Properties



        #region Public Static Methods


        /// <summary>
        /// Create an instance of the VDAccessMailbox class for the user
        /// </summary>
        /// <param name="a_sid">The user SID</param>
        /// <returns><c>null</c> if fail; the instance otherwise</returns>
        public static VDAccessMailbox Retrieve(SecurityIdentifier a_sid)
        {
            // validations
            if (null == a_sid)
                return null;

            // The SID is passed on in its string form, for example "S-1-5-21-...", which
            // FindByIdentity accepts as an identity value.
            return Retrieve(a_sid.ToString());
        }

        /// <summary>
        /// Create an instance of the VDAccessMailbox class for the user
        /// </summary>
        /// <param name="a_sid">The string represents the SID for the user</param>
        /// <returns></returns>
        public static VDAccessMailbox Retrieve(string a_sid)
        {
            // The status code from getMailboxData is dropped; callers only see null on any
            // failure.
            VDAccessMailbox mb = null;

            // return success?
            getMailboxData(a_sid, out mb);

            return mb;
        }


        /// <summary>
        /// Return the security manager object for the current user
        /// </summary>
        /// <returns><c>null</c> if fail</returns>
        public static VDAccessMailbox RetrieveCurrent()
        {
            // local variables
            VDAccessMailbox mb = null;
            string sid = null;

            // get user SID
            sid = getCurrentProcessUserSid();
            // A failure to read the process identity ends here before any directory lookup is
            // made.
            if (sid == null)
                return null;

            // get the security manager
            getMailboxData(sid, out mb);            

            return mb;
        }



        #endregion Public Static Methods

        #region Protected Methods

        /// <summary>
        /// Make an instance of this class
        /// </summary>
        protected VDAccessMailbox()
        {
        }

        /// <summary>
        /// Access to the instance
        /// </summary>
        /// <param name="a_sid">The user SID</param>
        /// <param name="a_mailboxDN">The property MailboxDN</param>
        /// <param name="a_exchangeDN">The property ExchangeDN</param>
        /// <param name="a_serverName">The exchange server name</param>
        /// <param name="a_mail">The user's email address</param>
        /// <returns></returns>
        public static VDAccessMailbox Create(string a_sid, string a_mailboxDN, string a_exchangeDN, string a_serverName, string a_mail)
        {
            // No validation is done here, so an instance built this way can be invalid; check
            // IsValid before use.
            return (new VDAccessMailbox { m_serverName = a_serverName, m_exchangeDN = a_exchangeDN, m_mailboxDN = a_mailboxDN, m_sid = a_sid, m_mail = a_mail });
        }

        /// <summary>
        /// Return the SecurityIdentifier for a_sid (a SID string for the user)
        /// </summary>
        /// <param name="a_sid">The string represents the SID for the user</param>
        /// <returns><c>null</c> if fail</returns>
        protected static SecurityIdentifier getSid(string a_sid)
        {
            if (a_sid == null)
                return null;

            SecurityIdentifier sid = null;
            try
            {
                // The constructor throws on a malformed SID string; that case is turned into a
                // null result.
                sid = new SecurityIdentifier(a_sid);
            }
            catch 
            {
                sid = null;
            }
            return sid;
        }

        /// <summary>
        /// Get the mailbox user data, using the current user domain
        /// </summary>
        /// <param name="a_user">the user name</param>
        /// <param name="a_md">Will contain the mailbox user data</param>
        /// <returns><c>0</c> if succedes</returns>
        protected static int getMailboxData(string a_user, out VDAccessMailbox a_md)
        {
            // Looks up the user in the domain context. A local machine context would not carry the
            // mailbox attributes.
            return getMailboxData(ContextType.Domain, a_user, out a_md);
        }

        /// <summary>
        /// Get the mailbox user data
        /// </summary>
        /// <param name="a_contextType">The domain to be users</param>
        /// <param name="a_user">the user name</param>
        /// <param name="a_md">Will contain the mailbox user data</param>
        /// <returns><c>0</c> if succedes</returns>
        protected static int getMailboxData(ContextType a_contextType, string a_user, out VDAccessMailbox a_md)
        {
            // local variables
            int res = -1;            
            // The out value is set first so that every early return leaves it null.
            a_md = null;

            if (a_user == null)
                return -1;

            string exchangeDN = null;
            string mailboxDN = null;
            string email = null;
            string serverName = null;

            PrincipalContext principalContext = null;
            Principal wUser = null;
            DirectoryEntry dirEntry = null;
            try
            {                
                // (a) get the PrincipalContext for the user
                principalContext = VDAccessPrincipalContext.Create(a_contextType);

                // FindByIdentity throws when more than one principal matches; the catch below
                // turns that into the -10001 result.
                if (principalContext != null)
                    wUser = UserPrincipal.FindByIdentity(principalContext, a_user);

                // (b) get the win user
                if (wUser != null)
                    {
                    // (c) get the DirectoryEntry
                    dirEntry = wUser.GetUnderlyingObject() as DirectoryEntry;
                    // Check if the DirEntry is resolved; get the mailbox object only if the user mailbox is resolved
                    if (dirEntry != null)
                        {
                        // (d) get the user's mailbox
                        res = extractMailboxDN(dirEntry, out mailboxDN);
                        // The legacy mailbox DN is the only attribute that decides success. Server
                        // name, Exchange DN and mail can be missing and stay null in the result.
                        if (res == 0)
                            {
                            // (e) extract the property values
                            extractServerName(dirEntry, out serverName);
                            extractExchangeDN(dirEntry, out exchangeDN);
                            extractMailAddress(dirEntry, out email);

                            // (f) Build the VDAccessMailbox
                            a_md = new VDAccessMailbox();
                            // The SID is taken from the principal that was found, not from the
                            // input, so the stored value is always in SID string form even when
                            // the lookup used a name.
                            a_md.m_sid = wUser.Sid.ToString();
                            a_md.m_mailboxDN = mailboxDN;
                            a_md.m_exchangeDN = exchangeDN;
                            a_md.m_serverName = serverName;
                            a_md.m_mail = email;
                            }
                        }
                    }
                }

            catch (Exception)
                {
                // Any exception returns -10001. a_md keeps whatever was assigned before the
                // exception, which is normally null.
                res = -10001;
                }

            // release the resources
            if (principalContext != null)
                principalContext.Dispose();
            if (wUser != null)
                wUser.Dispose();
            if (dirEntry != null)
                dirEntry.Dispose();

            // code
            return res;
        }

        /// <summary>
        /// Extract the ExchangeMailboxDN property
        /// </summary>
        /// <param name="a_dirEntry">The Microsoft DirectoryEntry object with the active directory data</param>
        /// <param name="a_propValue">Will contain the property name</param>
        /// <returns><c>0</c> if succedes; negative is fail</returns>
        protected static int extractMailboxDN(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return extractProp(a_dirEntry, ExchangeMailboxDN, out a_propValue);
        }

        /// <summary>
        /// Extract the ExchangeDN value
        /// </summary>
        /// <param name="a_dirEntry">The Microsoft DirectoryEntry object with the active directory data</param>
        /// <param name="a_propValue">Will contain the property name</param>
        /// <returns><c>0</c> if succedes; negative is fail</returns>
        protected static int extractExchangeDN(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            // local variables
            int res;
            // For example, a home server value of "/o=Org/.../cn=Servers/cn=MBX1" gives
            // "/o=Org/.../cn=Servers/cn=MBX1/CN=Microsoft Private MDB".
            string serverDN = null;

            // code            
            a_propValue = null;

            // prop Server DN
            res = extractProp(a_dirEntry, ExchangeServerDN, out serverDN);

            // get the ExchangeDN value            
            if (res == 0)
                a_propValue = string.Format("{0}/CN=Microsoft Private MDB", serverDN);

            // When the home server attribute is missing, the out value stays null and the negative
            // code is returned.
            return res;
        }

        /// <summary>
        /// Extract the Exchange server name
        /// </summary>
        /// <param name="a_dirEntry">The Microsoft DirectoryEntry object with the active directory data</param>
        /// <param name="a_propValue">Will contain the property name</param>
        /// <returns><c>0</c> if succedes; negative is fail</returns>
        protected static int extractServerName(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            // local variables
            int res;
            // The same home server attribute is read as in extractExchangeDN; only the last cn
            // segment is kept.
            string serverDN = null;

            // code
            a_propValue = null;

            // prop Server DN
            res = extractProp(a_dirEntry, ExchangeServerDN, out serverDN);

            // extract the server name
            if (res == 0)
                 a_propValue = extractServerName(serverDN);

            // Can return 0 with a null name when the attribute has no "/cn=" segment or ends right
            // after one.
            return res;
        }

        /// <summary>
        /// Extract the user email address
        /// </summary>
        /// <param name="a_dirEntry">The Microsoft DirectoryEntry object with the active directory data</param>
        /// <param name="a_propValue">Will contain the property name</param>
        /// <returns><c>0</c> if succedes; negative is fail</returns>
        protected static int extractMailAddress(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return extractProp(a_dirEntry, MailAddress, out a_propValue);
        }

        /// <summary>
        /// Extract a property from the DirectoryEntry object
        /// </summary>
        /// <param name="a_dirEntry">The Microsoft DirectoryEntry object with the active directory data</param>
        /// <param name="a_propName">The property name; see the names Names of the principal account's properties</param>
        /// <param name="a_propValue">Will contain the property name</param>
        /// <returns><c>0</c> if succedes; negative is fail</returns>
        protected static int extractProp(DirectoryEntry a_dirEntry, string a_propName, out string a_propValue)
        {
            //% local variables & initialization
            int res = -1;            
            a_propValue = null;
            //
            //% validations
            if (a_dirEntry == null)
                return res;
            if (a_propName == null)
                return res;
            //
            //% local variables
            PropertyCollection props = null;
            PropertyValueCollection PVC = null;
            //
            //% DirectoryEntry 
            props = a_dirEntry.Properties;

            //% validations
            if (props == null)
                return res;
            // Contains is checked before the indexer, because the indexer adds an empty collection
            // for unknown names instead of failing.
            if (!props.Contains(a_propName))
                return res;

            //% PropertyValueCollection
            PVC = props[a_propName];

            //% validations
            if (PVC == null)
                return res;
            // A multi-valued attribute gives only its first value; an empty attribute counts as a
            // failure.
            if (PVC.Count < 1)
                return res;

            //% get the data
            a_propValue = PVC[0] as string;

            //% validations
            if (a_propValue == null)
                return res;

            //% code
            res = 0;
            return res;
        }


        #endregion Protected Methods

        #region Private Methods

        /// <summary>
        /// Find the user's server in thr exchangeDN value
        /// </summary>
        /// <remarks>
        /// Format
        /// "/O=organization/OU=Exchange Administrative Group (FYDIBOHF23SPDLT)/cn=Servers/cn=servername"
        /// </remarks>
        /// <param name="a_exchangeDN">The property value ExchangeDN from the active directory</param>
        /// <returns><c>null</c> if fail</returns>
        private static string extractServerName(string a_exchangeDN)
        {
            // validations
            if (a_exchangeDN == null)
                return null;

            // local variables
            int pos = a_exchangeDN.LastIndexOf("/cn=", StringComparison.OrdinalIgnoreCase);
            // The match ignores case, so both "/cn=" and "/CN=" segments are found. The last one
            // wins.
            if (pos < 0)
                return null;

            // A value that ends with "/cn=" has no name after it, so null is returned rather than
            // an empty string.
            if (pos + 4 >= a_exchangeDN.Length)
                return null;

            // For example, "/O=org/OU=grp/cn=Servers/cn=MBX01" gives "MBX01".
            return a_exchangeDN.Substring(pos + 4);
        }        

        /// <summary>
        /// Return the current windows user SID string
        /// </summary>
        /// <returns><c>null</c> if fail; the SID string otherwise</returns>
        private static string getCurrentProcessUserSid()
        {
            string sid = null;
            WindowsIdentity current = null;

            try
            {
                // get the current principal
                current = WindowsIdentity.GetCurrent();
                // User can be null, for example for some anonymous tokens; the resulting exception
                // is caught and gives null.
                sid = current.User.ToString();
            }
            catch 
            {
                sid = null;
            }

            // release the resources
            if (current != null)
                current.Dispose();

            return sid;
        }

        #endregion Private Methods
    }
}
