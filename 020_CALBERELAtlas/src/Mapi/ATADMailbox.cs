/*
 * Loads Exchange mailbox attributes of an Active Directory user into the protected fields of an
 * instance, which only derived types can construct. The LoadMailboxData overloads reach a
 * DirectoryEntry in one of three ways: by looking the user up by identity, by taking an entry
 * directly, or by opening one from a search result. They then run the same Extract helpers, each
 * reading the first value of one attribute and reporting 0 or a negative code. legacyExchangeDN
 * gates the load: without it no field is written. Other attributes are optional, and the server
 * name and exchange DN are both derived from msExchHomeServerName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Mapi
{
    [Serializable]
    public class ATADMailbox
    {
        /// <summary>
        /// Directory attribute names passed to the Extract helpers; the home server attribute is
        /// read three times per load, once each for the raw value, the server name and the exchange
        /// DN.
        /// </summary>
        public const string ExchangeServerDN = "msExchHomeServerName";
        public const string ExchangeMailboxDN = "legacyExchangeDN";
        public const string MailAddress = "mail";
        public const string ExchangeVersion = "msExchVersion";
        public const string ObjectSid = "objectSid";

        public const long Exchange2013VersionNumber = 88218628259840;
        public const long Exchange2010VersionNumber = 44220983382016;
        public const long Exchange2007VersionNumber = 4535486012416;

        protected const string FormatServerDN = "/cn=Configuration/cn=Servers/cn={0}/cn=Microsoft Private MDB";
        /// <summary>
        /// Length guard in ExtractServerName: strings shorter than the short prefix plus this are
        /// rejected, and a name found after the long prefix must be longer than this.
        /// </summary>
        protected const int MinServerNameLen = 2;

        /// <summary>
        /// Prefixes are searched from their last occurrence, ignoring case; the long one is tried
        /// first and the short one is the fallback.
        /// </summary>
        protected const string StartServerNameShort = "/cn=";
        protected const string StartServerNameLong = "cn=Servers/cn=";
        protected const long LegacyExchangeVersionLimit = 88218628259840;

        /// <summary>
        /// Filled only by LoadMailboxData after legacyExchangeDN is found; a field whose attribute
        /// is absent stays null, or 0 for the version.
        /// </summary>
        protected string m_sid;
        protected string m_mail;
        protected string m_exchHomeServerName;
        protected string m_mailboxDN;
        protected long m_exchangeVersionNumber;
        /// <summary>
        /// Trailing server name cut from the home server DN by ExtractServerName(string).
        /// </summary>
        protected string m_serverName;
        /// <summary>
        /// Home server DN with the private MDB suffix appended.
        /// </summary>
        protected string m_exchangeDN;

        protected ATADMailbox()
        {
        }

        /// <summary>
        /// Returns null for null input or for any string the SecurityIdentifier constructor
        /// rejects, instead of letting the exception escape.
        /// </summary>
        protected static SecurityIdentifier getSid(string a_sid)
        {
            if (a_sid == null)
            {
                return null;
            }
            SecurityIdentifier sid = null;
            try
            {
                sid = new SecurityIdentifier(a_sid);
            }
            catch
            {
                sid = null;
            }
            return(sid);
        }

        /// <summary>
        /// Looks the user up in the current domain, treating a_user as a SID string; return codes
        /// are those of the five-argument overload.
        /// </summary>
        protected static int LoadMailboxData(string a_user, ATADMailbox a_adm, IATLog a_log)
        {
            ContextType contextType = ContextType.Domain;
            int r = LoadMailboxData(contextType, IdentityType.Sid, a_user, a_adm, a_log);
            return (r);
        }

        /// <summary>
        /// Resolves the user through AccountManagement, then reads the attributes from the
        /// underlying DirectoryEntry. Returns -1 for null arguments, an unknown user or a missing
        /// legacyExchangeDN, -10001 after logging any exception, and 0 on success.
        /// </summary>
        protected static int LoadMailboxData(ContextType a_contextType, IdentityType idType, string a_user, ATADMailbox instance, IATLog a_log)
        {
            int r = -1;
            if (a_user == null)
            {
                return(-1);
            }
            if (instance == null)
            {
                return(-1);
            }
            IATLog log = ATLogVerifier.Verify(a_log);

            string exchHomeServerName = null;
            string exchDN = null;
            string mailboxDN = null;
            string mail = null;
            string serverName = null;
            long exchObj = 0;

            PrincipalContext principal = null;
            UserPrincipal userPrincipal = null;
            DirectoryEntry dirEntry = null;
            try
            {
                principal = new PrincipalContext(a_contextType);
                // A null result means no match, which leaves r at -1 and the instance untouched.
                userPrincipal = UserPrincipal.FindByIdentity(principal, idType, a_user);
                if (userPrincipal != null)
                {
                    dirEntry = userPrincipal.GetUnderlyingObject() as DirectoryEntry;
                    if (dirEntry != null)
                    {
                        // Only this result decides r; the remaining extractions can fail silently,
                        // leaving their outputs null or 0, so partial data still counts as
                        // success.
                        r = ExtractMailboxDN(dirEntry, out mailboxDN);
                        if (r == 0)
                        {
                            ExtractExchangeHomeServer(dirEntry, out exchHomeServerName);
                            ExtractServerName(dirEntry, out serverName);
                            ExtractExchangeDN(dirEntry, out exchDN);
                            ExtractMailAddress(dirEntry, out mail);
                            ExtractExchangeVersion(dirEntry, out exchObj);
                            // Here the SID comes from the principal, while the DirectoryEntry
                            // overload reads the objectSid attribute instead.
                            instance.m_sid = userPrincipal.Sid.ToString();
                            instance.m_exchHomeServerName = exchHomeServerName;
                            instance.m_mailboxDN = mailboxDN;
                            instance.m_exchangeDN = exchDN;
                            instance.m_serverName = serverName;
                            instance.m_mail = mail;
                            instance.m_exchangeVersionNumber = exchObj;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                r = -10001;
                log.ERROR(ex);
            }

            // Cleanup sits after the try/catch, so it runs both on success and after any caught
            // exception.
            if (principal != null)
            {
                principal.Dispose();
            }

            if (userPrincipal != null)
            {
                userPrincipal.Dispose();
            }

            if (dirEntry != null)
            {
                dirEntry.Dispose();
            }
            return (r);
        }


        /// <summary>
        /// Reads from an entry the caller owns and does not dispose it. Return codes match the
        /// principal overload, with a null entry taking the place of the unknown-user case.
        /// </summary>
        protected static int LoadMailboxData(DirectoryEntry dirEntry, ATADMailbox instance, IATLog a_log)
        {
            int r = -1;
            if (dirEntry == null)
            {
                return(-1);
            }
            if (instance == null)
            {
                return(-1);
            }
            IATLog log = ATLogVerifier.Verify(a_log);
            
            string exchHomeServerName = null;
            string exchDN = null;
            string mailboxDN = null;
            string mail = null;
            string serverName = null;
            string objSid = null;
            long exchObj = 0;
            try
            {
                r = ExtractMailboxDN(dirEntry, out mailboxDN);
                if (r == 0)
                {
                    ExtractExchangeHomeServer(dirEntry, out exchHomeServerName);
                    ExtractServerName(dirEntry, out serverName);
                    ExtractExchangeDN(dirEntry, out exchDN);
                    ExtractMailAddress(dirEntry, out mail);
                    ExtractExchangeVersion(dirEntry, out exchObj);
                    // objectSid is binary, so it goes through the converting extractProp; its
                    // result is ignored and a failure leaves m_sid null.
                    ExtractObjectSid(dirEntry, out objSid);
                    instance.m_sid = objSid;
                    instance.m_exchHomeServerName = exchHomeServerName;
                    instance.m_mailboxDN = mailboxDN;
                    instance.m_exchangeDN = exchDN;
                    instance.m_serverName = serverName;
                    instance.m_mail = mail;
                    instance.m_exchangeVersionNumber = exchObj;
                }
            }
            catch (Exception ex)
            {
                r = -10001;
                log.ERROR(ex);
            }
            return (r);
        }



        /// <summary>
        /// Opens the entry behind a search hit and delegates to the DirectoryEntry overload, which
        /// also rejects a null instance with -1. It then disposes the entry it opened.
        /// </summary>
        protected static int LoadMailboxData(SearchResult searchResult, ATADMailbox instance, IATLog a_log)
        {
            if (searchResult == null)
            {
                return(-1);
            }
            IATLog log = ATLogVerifier.Verify(a_log);

            int r = -1;
            DirectoryEntry dirEntry = null;
            try
            {
                dirEntry = searchResult.GetDirectoryEntry();
                r = LoadMailboxData(dirEntry, instance, log);
            }
            catch (Exception ex)
            {
                r = -10001;
                log.ERROR(ex);
            }
            // Disposal errors are swallowed so they cannot replace the load's result code.
            try
            {
                if (dirEntry != null)
                {
                    dirEntry.Dispose();
                }
            }
            catch
            {
            }
            return(r);
        }

        /// <summary>
        /// Its 0 or -1 result gates the whole load in every LoadMailboxData overload.
        /// </summary>
        protected static int ExtractMailboxDN(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return(ExtractProp(a_dirEntry, ExchangeMailboxDN, out  a_propValue));
        }

        protected static int ExtractExchangeHomeServer(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            a_propValue = null;
            int r = ExtractProp(a_dirEntry, ExchangeServerDN, out a_propValue);
            return(r);
        }

        /// <summary>
        /// Appends /CN=Microsoft Private MDB to the home server value, so a value ending cn=MBX01
        /// yields ...cn=MBX01/CN=Microsoft Private MDB. Returns -1 with a null output when the home
        /// server attribute is absent.
        /// </summary>
        protected static int ExtractExchangeDN(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            int r;
            string ehsDN = null;
            a_propValue = null;
            r = ExtractProp(a_dirEntry, ExchangeServerDN, out  ehsDN);
            if (r == 0)
            {
                a_propValue = string.Format("{0}/CN=Microsoft Private MDB", ehsDN);
            }
            return (r);
        }

        protected static int ExtractMailAddress(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            return (ExtractProp(a_dirEntry, MailAddress, out  a_propValue));
        }

        /// <summary>
        /// msExchVersion arrives as a COM large integer, so it is read through the reflection-based
        /// conversion rather than ExtractProp.
        /// </summary>
        protected static int ExtractExchangeVersion(DirectoryEntry a_dirEntry, out long a_number)
        {
            int r = extractIADsLargeIntegerProp(a_dirEntry, ExchangeVersion, out a_number);
            return (r);
        }

        /// <summary>
        /// Reuses the home server attribute; r reports only whether the attribute was read, so 0
        /// can come with a null name when parsing finds nothing.
        /// </summary>
        protected static int ExtractServerName(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            int r;
            string exchHomeServerDN = null;
            a_propValue = null;
            r = ExtractProp(a_dirEntry, ExchangeServerDN, out exchHomeServerDN);
            if (r == 0)
            {
                a_propValue = ExtractServerName(exchHomeServerDN);
            }
            return (r);
        }

        protected static int ExtractObjectSid(DirectoryEntry a_dirEntry, out string a_propValue)
        {
            a_propValue = null;
            string strSid = null;
            // The converter turns the raw SID bytes into string form. A value that is not a byte[]
            // makes it return without setting strSid, so r is still 0 and the output stays null.
            int r = extractProp(a_dirEntry, ObjectSid, (objVal) =>
            {
                byte[] byteVal = objVal as byte[];
                if (byteVal == null)
                {
                    return;
                }
                SecurityIdentifier sid = new SecurityIdentifier(byteVal, 0);
                strSid = sid.ToString();
                return;
            });
            if(r == 0)
            {
                a_propValue = strSid;   
            }
            return (r);
        }

        /// <summary>
        /// Returns 0 only when the first value is a non-null string. Any missing step, or a value
        /// of another type such as a byte array, gives -1 with a null output, and further values of
        /// a multi-valued attribute are ignored.
        /// </summary>
        protected static int ExtractProp(DirectoryEntry a_dirEntry, string a_propName, out string a_propValue)
        {
            int r = -1;
            a_propValue = null;
            if (a_dirEntry == null)
            {
                return(r);
            }
            if (a_propName == null)
            {
                return(r);
            }
            PropertyCollection props = null;
            PropertyValueCollection vals = null;
            props = a_dirEntry.Properties;
            if (props == null)
            {
                return(r);
            }
            if (!props.Contains(a_propName))
            {
                return(r);
            }
            vals = props[a_propName];
            if (vals == null)
            {
                return(r);
            }
            if (vals.Count < 1)
            {
                return(r);
            }
            a_propValue = vals[0] as string;
            if (a_propValue == null)
            {
                return(r);
            }
            r = 0;
            return(r);
        }

        /// <summary>
        /// Same lookup as ExtractProp, but the raw first value goes to a_convertFunc. Returns -1
        /// when the attribute or converter is missing, -2 when the converter throws, and 0
        /// otherwise, whether or not the converter produced anything.
        /// </summary>
        protected static int extractProp(DirectoryEntry a_dirEntry, string a_propName, Action<object> a_convertFunc)
        {
            int r = -1;
            if(a_convertFunc == null)
            {
                return (-1);
            }
            if (a_dirEntry == null)
            {
                return (r);
            }
            if (a_propName == null)
            {
                return (r);
            }
            PropertyCollection props = null;
            PropertyValueCollection vals = null;
            props = a_dirEntry.Properties;
            if (props == null)
            {
                return (r);
            }
            if (!props.Contains(a_propName))
            {
                return (r);
            }
            vals = props[a_propName];
            if (vals == null)
            {
                return (r);
            }
            if (vals.Count < 1)
            {
                return (r);
            }
            try
            {
                a_convertFunc(vals[0]);
                return 0;
            }
            catch { }
            return -2;
        }

        /// <summary>
        /// Writes each attribute name present on the entry to the console, one per line; returns 0,
        /// or -1 when no names are available.
        /// </summary>
        protected static int ListProps(DirectoryEntry a_dirEntry)
        {
            int r = -1;
            PropertyCollection props = a_dirEntry.Properties;
            if (props == null)
            {
                return(r);
            }
            ICollection names = props.PropertyNames;
            if (names == null)
            {
                return(r);
            }
            string aName;
            foreach (object oneName in names)
            {
                aName = oneName.ToString();
                if (aName != null)
                {
                    Console.WriteLine(aName);
                }
            }
            return(0);
        }

        /// <summary>
        /// Example: /o=Org/ou=Admin/cn=Configuration/cn=Servers/cn=MBX01 passes the length check (6
        /// or more characters), the last cn=Servers/cn= is found, and the 5-character tail MBX01 is
        /// returned.
        /// </summary>
        protected static string ExtractServerName(string a_exchangeDN)
        {
            if (string.IsNullOrWhiteSpace(a_exchangeDN))
            {
                return (null);
            }
            string serverName = null;
            int lenDN = a_exchangeDN.Length;
            if (lenDN < StartServerNameShort.Length + MinServerNameLen)
            {
                return (null);
            }
            int startIndex;
            int startChar = StartServerNameLong.Length;
            int index = a_exchangeDN.LastIndexOf(StartServerNameLong, StringComparison.OrdinalIgnoreCase);
            // A match at position 0 is not accepted here, and neither is a tail of two characters
            // or fewer; both fall through to the short prefix below.
            if (index > 0)
            {
                startIndex = index + startChar;
                if (startIndex < lenDN)
                {
                    serverName = a_exchangeDN.Substring(startIndex);
                    if (serverName.Length > MinServerNameLen)
                    {
                        return (serverName);
                    }
                }
            }
            
            // The fallback takes everything after the last /cn= with no length minimum, so
            // /o=Org/cn=AB returns AB; without any /cn= the result is null.
            startChar = StartServerNameShort.Length;
            int index2 = a_exchangeDN.LastIndexOf(StartServerNameShort, StringComparison.OrdinalIgnoreCase);
            if(index2 < 0)
            {
                return null;
            }
            startIndex = index2 + startChar;
            if (startIndex < lenDN)
            {
                serverName = a_exchangeDN.Substring(startIndex);
                return (serverName);
            }
            return (null);
        }

        /// <summary>
        /// Returns the parsed value, or 0 when the text is null or not a valid long.
        /// </summary>
        private static long parseExchangeVersion(string a_exchangeVersion)
        {
            if (a_exchangeVersion == null)
            {
                return (0);
            }
            long r = 0;
            try
            {
                if (long.TryParse(a_exchangeVersion, out r))
                {
                    return (r);
                }
            }
            catch { }
            return (0);
        }

        /// <summary>
        /// Returns the SID string of the account the process runs as, or null if it cannot be
        /// obtained; the identity is disposed in either case.
        /// </summary>
        protected static string GetCurrentProcessUserSid()
        {
            string sid = null;
            WindowsIdentity self = null;
            try
            {
                self = WindowsIdentity.GetCurrent();
                SecurityIdentifier sidPrincipal = self.User;
                sid = sidPrincipal.ToString();
            }
            catch
            {
                sid = null;
            }
            if(self != null)
            {
                self.Dispose();
            }
            return(sid);
        }

        /// <summary>
        /// Returns 0 with the converted number on success, or -1 with 0 for a missing attribute, a
        /// null value or a failed conversion.
        /// </summary>
        protected static int extractIADsLargeIntegerProp(DirectoryEntry a_dirEntry, string a_propName, out long a_number)
        {
            int r = -1;
            a_number = 0;
            if (a_dirEntry == null)
            {
                return (r);
            }
            if (a_propName == null)
            {
                return (r);
            }
            PropertyCollection props = null;
            PropertyValueCollection vals = null;
            props = a_dirEntry.Properties;
            if (props == null)
            {
                return (r);
            }
            if (!props.Contains(a_propName))
            {
                return (r);
            }
            vals = props[a_propName];
            if (vals == null)
            {
                return (r);
            }
            if (vals.Count < 1)
            {
                return (r);
            }
            object val = vals[0];
            if (val == null)
            {
                return(r);
            }
            try
            {
                a_number = ConvertIADsLargeIntegerToInt64(val);
                r = 0;
            }
            catch
            {
            }
            return (r);
        }


        // IADsLargeInteger in .Net i.e. a COM object has to be converted
        public static long ConvertIADsLargeIntegerToInt64(object adsLargeInteger)
        {
                // Convert IADsLargeInteger in .Net i.e. a COM object to an Int64
                int highPart = (int)adsLargeInteger.GetType().InvokeMember("HighPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null);
                int lowPart = (int)adsLargeInteger.GetType().InvokeMember("LowPart", System.Reflection.BindingFlags.GetProperty, null, adsLargeInteger, null);
                // The low part is cast to uint so a negative int is not sign-extended over the
                // high bits. Example: HighPart 1 and LowPart -1 give 4294967296 | 4294967295 =
                // 8589934591.
                long adsAsInt64 = ((long)highPart << 32) | ((uint)lowPart);
                return adsAsInt64;
        }

    }
}
