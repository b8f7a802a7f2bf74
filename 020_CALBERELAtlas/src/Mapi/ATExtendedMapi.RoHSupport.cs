/*
 * Builds the Exchange profile settings for an RPC-over-HTTP connection, trying an Autodiscover
 * lookup for an e-mail address first and an XML configuration file second. LoadSettings calls
 * LoadByAutodiscover, which runs Autodiscover.Discover and hands the response to
 * loadProfileSettings. That method takes the EXCH protocol entry for the mailbox server, and the
 * EXHTTP entry or, failing that, the EXPR entry for the proxy settings. Authentication names are
 * turned into numbers through two lookup tables that are built on first use under s_lock.
 * Exceptions are caught, logged through the base-class helpers and reported to the caller as a
 * null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Mapi
{
    public class ATExtendedMapiRoHSupport : ATExtendedMapiXmlSupport
    {
        /// <summary>
        /// Guards the lazy creation of both lookup tables, so two threads asking at once build each
        /// table only once.
        /// </summary>
        protected static readonly object s_lock = new object();

        /// <summary>
        /// Chooses which name-to-number table GetMapping returns; any other value gives no table,
        /// and tryParse then falls back to its default.
        /// </summary>
        public enum Mapping
        {
            ProfileAuthPackage = 1,
            RohAuthScheme = 2
        }

        /// <summary>
        /// Both tables stay null until first requested and, once built, are never reset in this
        /// class.
        /// </summary>
        protected static Dictionary<string, int> s_mapProfileAuthPackage = null;
        protected static Dictionary<string, int> s_mapRohAuthScheme = null;

        /// <summary>
        /// Autodiscover wins whenever it yields settings, and the XML file is only tried when it
        /// returns null. For a bare name such as mapi.xml, the directory comes from the
        /// executable's location, so the file read is that directory plus mapi.xml. If either
        /// helper fails, combinePath gets null and returns null, and so does this method.
        /// </summary>
        public static ATExtendedMapiProfileSettings LoadSettings(IATLoggingEx logger, string a_emailAddress, string a_xmlFile)
        {
            ATExtendedMapiProfileSettings settings = null;
            if (null != a_emailAddress)
            {
                settings = LoadByAutodiscover(logger, a_emailAddress);
            }
            if (null != settings)
            {
                return settings;
            }
            if (a_xmlFile != null)
            {
                string sConfigDir = getConfigfileDirectory(a_xmlFile);
                string sXmlFile = combinePath(sConfigDir, a_xmlFile);
                if (sXmlFile == null)
                {
                    return null;
                }
                settings = LoadByXml(logger, sXmlFile);
            }
            return settings;
        }

        protected static ATExtendedMapiProfileSettings LoadByAutodiscover(IATLoggingEx logger, string a_emailAddress)
        {
            // Ten hops is the budget handed to Discover when the caller gives none.
            int nMaxHops = 10;
            return LoadByAutodiscover(logger, a_emailAddress, nMaxHops);
        }

        /// <summary>
        /// Returns null on a null address, on any exception from Discover or parsing, or when the
        /// response lacks the required pieces; exceptions are logged, not rethrown.
        /// </summary>
        protected static ATExtendedMapiProfileSettings LoadByAutodiscover(IATLoggingEx logger, string a_emailAddress, int a_maxHops)
        {
            if (a_emailAddress == null)
            {
                return null;
            }
            bool success;
            int nHops_remaining = a_maxHops;
            ATExtendedMapiProfileSettings settings = null;
            AutodiscoverResponse.AutodiscoverResponseXml responseXml;
            // A trace writer is created only when debug logging is on, so Discover gets null and
            // collects no trace otherwise.
            System.IO.TextWriter tw = null;

            if (logger != null)
            {
                if (logger.IsDebugEnabled)
                {
                     tw = new StringWriter();
                }
            }
            try
            {
                // The hop count is passed by reference; the count left after the call is not read
                // here.
                responseXml = Autodiscover.Discover(a_emailAddress, null, ref nHops_remaining, false, tw);
            }
            catch (System.Exception ex)
            {
                responseXml = null;
                logError(logger, ex);
            }
            // The whole collected trace is written as one debug entry, even when Discover threw.
            if (tw != null)
            {
                writeLog(logger, tw);
            }
            if (null == responseXml)
            {
                return null;
            }
            try
            {
                success = loadProfileSettings(responseXml, out settings);
            }
            catch (System.Exception ex)
            {
                success = false;
                logError(logger, ex);
            }
            if ((false == success) || (null == settings))
            {
                return null;
            }
            // If the response carried no SMTP address, the address that was asked about becomes
            // the mailbox name.
            if (settings.MailboxName == null)
            {
                settings.MailboxName = a_emailAddress;
            }
            return settings;
        }

        /// <summary>
        /// A file that fails to load, or an exception while loading, both give null; the partly
        /// filled settings object is dropped.
        /// </summary>
        protected static ATExtendedMapiProfileSettings LoadByXml(IATLoggingEx logger, string a_xmlPath)
        {
            ATExtendedMapiProfileSettings settings = new ATExtendedMapiProfileSettings();
            bool success;
            try
            {
                success = settings.Load(a_xmlPath);
            }
            catch (System.Exception ex)
            {
                success = false;
                logError(logger, ex);
            }
            return (true == success ? settings : null);
        }

        /// <summary>
        /// Succeeds only when the response has OutlookData with Account and User, an EXCH entry
        /// with a Server, and an EXHTTP or EXPR entry that loadProtocol accepts. On every failure
        /// path a_settings stays null, because it is set only on the last step. The proxy values
        /// are written both to the settings and to a separate RPC/HTTP proxy map, which is attached
        /// at the end.
        /// </summary>
        private static bool loadProfileSettings(AutodiscoverResponse.AutodiscoverResponseXml a_response, out ATExtendedMapiProfileSettings a_settings)
        {
            a_settings = null;
            if (a_response == null)
            {
                return false;
            }

            int nValue;
            string sValue;
            bool flag;

            ATExtendedMapiProfileSettings settings = new ATExtendedMapiProfileSettings();
            ATRpcHttpProxyMap rpcHttpProxyMap = new ATRpcHttpProxyMap();

            if (null == a_response.OutlookData)
            {
                return false;
            }
            if (null == a_response.OutlookData.Account)
            {
                return false;
            }
            if (null == a_response.OutlookData.User)
            {
                return false;
            }
            sValue = a_response.OutlookData.User.AutoDiscoverSMTPAddress;
            settings.MailboxName = sValue;
            //
            AutodiscoverResponse.ProtocolXml exch = getProtocol(a_response, "EXCH");
            if (null == exch)
            {
                return false;
            }
            settings.SetProtocol(ATAutodiscoverProtocolType.EXCH, exch);

            sValue = exch.Server;
            if (null == sValue)
            {
                return false;
            }
            settings.UnresolvedServer = sValue;
            rpcHttpProxyMap.UnresolvedServer = sValue;
            // A missing auth package is treated as Ntlm. It becomes 10 through the table, and any
            // name not in the table becomes 9; for example "Kerberos" gives 9. The raw name, not
            // the number, goes into the proxy map.
            sValue = exch.AuthPackage;
            if (sValue == null)
            {
                sValue = "Ntlm";
            }
            nValue = tryParse(Mapping.ProfileAuthPackage, sValue, 9);
            settings.SetProfileAuthPackage(nValue);
            rpcHttpProxyMap.RpcAuthenticationMethod = sValue;
            nValue = 0x8004;
            settings.ConnectFlags = nValue;
            // The version is read as hex bit fields; an absent or unparsable value gives -1, so
            // ExchangeServerVersion is left as it was and set only for major 15 or above.
            sValue = exch.ServerVersion;
            tryParseVersion(sValue, out int server_major, out int server_minor);
            if (server_major >= 15)
            {
                settings.ExchangeServerVersion = 15;
            }
            //
            AutodiscoverResponse.ProtocolXml expr = getProtocol(a_response, "EXPR");
            // An EXPR entry that loadProtocol rejects, for example one without Server, is skipped
            // rather than failing the whole load.
            if (null != expr)
            {
                ATAutodiscoverProtocol protocol_expr = new ATAutodiscoverProtocol(ATAutodiscoverProtocolType.EXPR);
                flag = loadProtocol(protocol_expr, expr);
                if (true == flag)
                {
                    settings.SetProtocol(protocol_expr);
                }
            }
            //
            AutodiscoverResponse.ProtocolXml exhttp = getProtocol(a_response, "EXHTTP");
            if (null != exhttp)
            {
                ATAutodiscoverProtocol protocol = new ATAutodiscoverProtocol(ATAutodiscoverProtocolType.EXHTTP);
                flag = loadProtocol(protocol, exhttp);
                if (true == flag)
                {
                    settings.SetProtocol(protocol);
                }
            }
            // Holds every EXHTTP entry that loads, in response order; it is null when the response
            // has none.
            settings.HttpProtocols = loadProtocols(a_response, ATAutodiscoverProtocolType.EXHTTP, "EXHTTP");
            // EXHTTP takes priority over EXPR. Only the first matching entry of each type feeds
            // the single proxy settings below.
            ATAutodiscoverProtocol pkg = settings.GetProtocol(ATAutodiscoverProtocolType.EXHTTP);
            if (null == pkg)
            {
                pkg = settings.GetProtocol(ATAutodiscoverProtocolType.EXPR);
                if (null == pkg)
                {
                    return false;
                }
            }
            // loadProtocol already refused entries without Server, so this check only guards a
            // protocol stored by other means.
            sValue = pkg.RohProxyServer;
            if (null == sValue)
            {
                return false;
            }
            settings.RohProxyServer = sValue;
            rpcHttpProxyMap.RpcProxyServer = sValue;
            nValue = pkg.RohProxyAuthScheme;
            settings.RohProxyAuthScheme = nValue;
            sValue = pkg.RohProxyAuthSchemeName;
            rpcHttpProxyMap.RpcHttpAuthenticationMethod = sValue;
            nValue = pkg.RohProxyFlags;
            settings.RohProxyFlags = nValue;
            rpcHttpProxyMap.UseSSL = pkg.UseSSL;
            settings.RpcHttpProxyMap = rpcHttpProxyMap;
            a_settings = settings;
            return true;
        }

        /// <summary>
        /// Returns the first entry whose Type matches a_type ignoring case. Entries that are null
        /// or have no Type are skipped.
        /// </summary>
        private static AutodiscoverResponse.ProtocolXml getProtocol(AutodiscoverResponse.AutodiscoverResponseXml response, string a_type)
        {
            AutodiscoverResponse.ProtocolXml[] proto_items;
            AutodiscoverResponse.ProtocolXml protocol = null;
            try
            {
                // A missing OutlookData or Account makes this chain throw, which the catch turns
                // into a null result.
                proto_items = response.OutlookData.Account.Protocol;
            }
            catch
            {
                proto_items = null;
            }
            if (proto_items == null)
            {
                return null;
            }
            try
            {
                foreach (AutodiscoverResponse.ProtocolXml protoItem in proto_items)
                {
                    if ((protoItem != null) && (protoItem.Type != null))
                    {
                        if (0 == string.Compare(protoItem.Type, a_type, true))
                        {
                            protocol = protoItem;
                            break;
                        }
                    }
                }
            }
            catch
            {
                protocol = null;
            }
            return protocol;
        }

        /// <summary>
        /// Unlike getProtocol, this keeps every match. It returns null when the Protocol array is
        /// missing, and an empty list when nothing matches.
        /// </summary>
        private static List<AutodiscoverResponse.ProtocolXml> getProtocols(AutodiscoverResponse.AutodiscoverResponseXml response, string a_type)
        {
            AutodiscoverResponse.ProtocolXml[] proto_items;
            List<AutodiscoverResponse.ProtocolXml> protocols = new List<AutodiscoverResponse.ProtocolXml>();
            try
            {
                proto_items = response.OutlookData.Account.Protocol;
            }
            catch
            {
                proto_items = null;
            }
            if (proto_items == null)
            {
                return null;
            }
            try
            {
                foreach (AutodiscoverResponse.ProtocolXml protoItem in proto_items)
                {
                    if ((protoItem != null) && (protoItem.Type != null))
                    {
                        if (0 == string.Compare(protoItem.Type, a_type, true))
                        {
                            protocols.Add(protoItem);
                        }
                    }
                }
            }
            catch
            {
                protocols = null;
            }
            return protocols;
        }

        /// <summary>
        /// Both a missing array and zero matches end up as null here. Entries that loadProtocol
        /// rejects are dropped silently, so the list can be empty even when matches existed.
        /// </summary>
        private static List<ATAutodiscoverProtocol> loadProtocols(AutodiscoverResponse.AutodiscoverResponseXml response, ATAutodiscoverProtocolType protocolType, string a_type)
        {
            List<ATAutodiscoverProtocol> protocols = new List<ATAutodiscoverProtocol>();
            List<AutodiscoverResponse.ProtocolXml> xmlprotos = getProtocols(response, a_type);
            if (xmlprotos == null)
            {
                return null;
            }
            if (xmlprotos.Count < 1)
            {
                return null;
            }
            foreach (AutodiscoverResponse.ProtocolXml xmlproto in xmlprotos)
            {
                ATAutodiscoverProtocol protocol = new ATAutodiscoverProtocol(protocolType);
                if (loadProtocol(protocol, xmlproto))
                {
                    protocols.Add(protocol);
                }
            }
            return protocols;
        }

        /// <summary>
        /// Fills a_protocol from one protocol element. Fails on null input, an Other type or a
        /// missing Server.
        /// </summary>
        private static bool loadProtocol(ATAutodiscoverProtocol a_protocol, AutodiscoverResponse.ProtocolXml a_xml)
        {
            if (null == a_protocol)
            {
                return false;
            }
            if (null == a_xml)
            {
                return false;
            }
            if (ATAutodiscoverProtocolType.Other == a_protocol.ProtocolType)
            {
                return false;
            }
            string sValue;
            int nValue;

            bool useSSL = false;
            sValue = a_xml.Server;
            if (sValue == null)
            {
                return false;
            }
            a_protocol.RohProxyServer = sValue;
            sValue = a_xml.AuthPackage;
            if (sValue == null)
            {
                sValue = "Ntlm";
            }
            // Scheme names are mapped through the RoH table, for example Basic to 1 and WinNT to
            // 2. An unknown name gives 16, and the original text is kept alongside.
            nValue = tryParse(Mapping.RohAuthScheme, sValue, 16);
            a_protocol.RohProxyAuthScheme = nValue;
            a_protocol.RohProxyAuthSchemeName = sValue;
            sValue = a_xml.SSL;
            // An SSL value of "on" in any case gives flags 19 (17 | 2) and UseSSL true; anything
            // else, including null, gives 17 and false.
            nValue = getRohProxyFlags(sValue, out useSSL);
            a_protocol.RohProxyFlags = nValue;
            a_protocol.UseSSL = useSSL;
            return true;
        }

        protected static int tryParse(Mapping a_type, string a_val, int nDefault)
        {
            return tryParse(a_type, a_val, nDefault, true);
        }

        /// <summary>
        /// Table keys are stored lowercased, so the lowercasing default is what lets "NTLM" match
        /// "ntlm". With CompareLowerCase false, only input that is already lowercase can match.
        /// </summary>
        protected static int tryParse(Mapping a_type, string a_val, int nDefault, bool CompareLowerCase)
        {
            Dictionary<string, int> kvMapping = GetMapping(a_type);
            return tryParse(kvMapping, a_val, nDefault, CompareLowerCase);
        }

        /// <summary>
        /// The default is returned for a null table, null input or an unknown key; no exception is
        /// raised for a miss.
        /// </summary>
        protected static int tryParse(Dictionary<string, int> kvMapping, string a_val, int nDefault, bool CompareLowerCase)
        {
            int nValue = nDefault;
            if (null == kvMapping)
            {
                return nValue;
            }
            if (null == a_val)
            {
                return nValue;
            }
            string sKey;
            if (CompareLowerCase)
            {
                sKey = a_val.ToLower();
            }
            else
            {
                sKey = a_val;
            }
            if (kvMapping.ContainsKey(sKey))
            {
                nValue = kvMapping[sKey];
            }
            return nValue;
        }

        /// <summary>
        /// Returns null for null arrays, an empty key array, arrays of different lengths or any
        /// null key, so callers get either a full table or none. Keys are lowercased, and when two
        /// keys collide after that, the first value wins; for example Ntlm and NTLM keep Ntlm's
        /// value.
        /// </summary>
        protected static Dictionary<string, int> createValueMapping(string[] keys, int[] values)
        {
            if (null == keys)
            {
                return null;
            }
            if (null == values)
            {
                return null;
            }
            int i, n = keys.Count<string>();
            if (n < 1)
            {
                return null;
            }
            if (n != values.Count<int>())
            {
                return null;
            }
            Dictionary<string, int> map = new Dictionary<string, int>();
            for (i = 0; i < n; i++)
            {
                string sKey = keys[i];
                if (null == sKey)
                {
                    return null;
                }
                sKey = sKey.ToLower();
                if (false == map.ContainsKey(sKey))
                {
                    int nValue = values[i];
                    map.Add(sKey, nValue);
                }
            }
            if (map.Count < 1)
            {
                return null;
            }
            return map;
        }

        /// <summary>
        /// Parses the text as hex, then takes bits 22–27 as major and bits 16–21 as minor. For
        /// example, "3C10000" gives 15 and 1. Non-hex text, or a value too large for uint, gives -1
        /// for both and false.
        /// </summary>
        private static bool tryParseVersion(string a_version, out int nMajor, out int nMinor)
        {
            nMajor = -1;
            nMinor = -1;
            if (null == a_version)
            {
                return false;
            }
            bool flag = false;
            try
            {
                uint nVersion = uint.Parse(a_version, System.Globalization.NumberStyles.HexNumber);
                uint major = (nVersion >> 22) & 0x3f;
                uint minor = (nVersion >> 16) & 0x3f;
                nMajor = (int)major;
                nMinor = (int)minor;
                flag = true;
            }
            catch
            {
                nMajor = -1;
                nMinor = -1;
                flag = false;
            }
            return flag;
        }

        private static int getRohProxyFlags(string a_ssl, out bool useSSL)
        {
            useSSL = false;
            int nRpcHttpFlags = 17;
            if (null != a_ssl)
            {
                if (0 == string.Compare(a_ssl, "on", true))
                {
                    nRpcHttpFlags |= 2;
                    useSSL = true;
                }
            }
            return nRpcHttpFlags;
        }

        /// <summary>
        /// Both branches hand back a shared static dictionary, so callers must only read it.
        /// </summary>
        protected static Dictionary<string, int> GetMapping(Mapping a_which)
        {
            Dictionary<string, int> mapping = null;
            switch (a_which)
            {
                case Mapping.ProfileAuthPackage:
                    mapping = getProfileAuthPackage();
                    break;
                case Mapping.RohAuthScheme:
                    mapping = getRohAuthScheme();
                    break;
            }
            return mapping;
        }

        /// <summary>
        /// Anonymous, Ntlm, Negotiate and WinNT map to the values listed in the same order. Ntlm
        /// and WinNT share a value.
        /// </summary>
        private static Dictionary<string, int> getProfileAuthPackage()
        {
            lock (s_lock)
            {
                if (s_mapProfileAuthPackage == null)
                {
                    string[] keys = {
                    "Anonymous",
                    "Ntlm",
                    "Negotiate",
                    "WinNT"
                };
                    int[] values = {
                    0,
                    10,
                    9,
                    10
                };
                    s_mapProfileAuthPackage = createValueMapping(keys, values);
                }
            }
            // The field is read after leaving the lock; this relies on it being written once and
            // never cleared.
            return s_mapProfileAuthPackage;
        }

        /// <summary>
        /// Same lazy pattern as the profile table, but with the RoH scheme names and their values,
        /// in order.
        /// </summary>
        private static Dictionary<string, int> getRohAuthScheme()
        {
            lock (s_lock)
            {
                if (s_mapRohAuthScheme == null)
                {
                    string[] keys = {
                    "Basic",
                    "Ntlm",
                    "Negotiate",
                    "WinNT"
                };
                    int[] values = {
                    1,
                    2,
                    16,
                    2
                };
                    s_mapRohAuthScheme = createValueMapping(keys, values);
                }
            }
            return s_mapRohAuthScheme;
        }

        /// <summary>
        /// Runs the response-to-settings step on a response the caller already has, without calling
        /// Discover. It returns null on failure and, unlike LoadByAutodiscover, does not fill in a
        /// missing MailboxName.
        /// </summary>
        public class Test : ATExtendedMapiRoHSupport
        {
            public static ATExtendedMapiProfileSettings LoadSettings(IATLoggingEx logger, AutodiscoverResponse.AutodiscoverResponseXml responseXml)
            {
                ATExtendedMapiProfileSettings settings = null;
                if (null == responseXml)
                {
                    return null;
                }
                bool success;
                try
                {
                    success = loadProfileSettings(responseXml, out settings);
                }
                catch (System.Exception ex)
                {
                    success = false;
                    logError(logger, ex);
                }
                return settings;
            }
        }
    }
}
