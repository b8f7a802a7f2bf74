using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using CALBEREL.Atlas.Log;
using Microsoft.Win32;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Definition of the MAPI profile settings.
    /// </summary>
    public class ATExtendedMapiProfileSettings : ATExtendedMapiXmlSupport
    {
        #region Constants

        /// <summary>
        /// MapiType value for connection to Exchange server.
        /// </summary>
        public const int MapiTypeExchange = 0;

        /// <summary>
        /// MapiType value for connection to Exchange through Outlook Mapi.
        /// </summary>
        public const int MapiTypeOutlook = 1;

        // Nodes

        public const string FormatProfileNode = "//configuration/Exchange/mapi/profile/{0}";

        public const string ExchangeServerVersionNode = "target/ServerVersion";
        public const string TargetMapiTypeNode = "target/MapiType";

        public const string DefaultProfileNode = "default/Profile";
        public const string DefaultMailboxNode = "default/Mailbox";
        public const string DefaultUnresolvedServerNode = "default/UnresolvedServer";
        public const string DefaultConnectFlagsNode = "default/ConnectFlags";

        public const string ProfileServerVersionNode = "profile/ServerVersion";
        public const string ProfileAuthPackageNode = "profile/AuthPackage";
        public const string RohProxyServerNode = "roh/Server";
        public const string RohProxyPrincipalNode = "roh/Principal";
        public const string RohProxyFlagsNode = "roh/Flags";
        public const string RohProxyAuthSchemeNode = "roh/AuthScheme";

        #endregion

        #region Member variables

        private int m_nExchangeServerVersion;
        private int m_nMapiType;

        private string m_sProfileName;
        private string m_sMailboxName;
        private string m_sUnresolvedServer;
        private int m_nConnectFlags;

        private int m_nServerVersion;
        private ATExtendedMapiProfileDWord m_profileAuthPackage;
        private string m_sRohProxyServer;
        private string m_sRohProxyPrincipalName;
        private int m_nRohProxyFlags;
        private int m_nRohProxyAuthScheme;

        private AutodiscoverResponse.ProtocolXml m_exchangeProtocol;
        private ATAutodiscoverProtocol m_proxyProtocol;
        private ATAutodiscoverProtocol m_httpProtocol;
        private List<ATAutodiscoverProtocol> m_httpProtocols;

        private byte[] m_btpw;
        private string m_email;

        private ATRpcHttpProxyMap m_RpcHttpProxyMap;

        private string m_sHttpProtocolSelectRequest;
        private string m_sHttpProtocolSelected;

        #endregion

        #region Methods

        /// <summary>
        /// Создание копии данного объекта.
        /// Copy constructor.
        /// </summary>
        /// <returns>Копия данного объекта.</returns>
        public ATExtendedMapiProfileSettings Clone()
        {
            ATExtendedMapiProfileSettings dst = new ATExtendedMapiProfileSettings();
            dst.m_nExchangeServerVersion = this.m_nExchangeServerVersion;
            dst.m_nMapiType = this.m_nMapiType;

            dst.m_sProfileName = this.m_sProfileName;
            dst.m_sMailboxName = this.m_sMailboxName;
            dst.m_sUnresolvedServer = this.m_sUnresolvedServer;
            dst.m_nConnectFlags = this.m_nConnectFlags;

            dst.m_nServerVersion = this.m_nServerVersion;
            // The authentication package object is shared by reference; SetProfileAuthPackage(int)
            // replaces it with a new object, but modifying its fields in place affects both
            // copies.
            dst.m_profileAuthPackage = this.m_profileAuthPackage;
            dst.m_nRohProxyAuthScheme = this.m_nRohProxyAuthScheme;
            dst.m_nRohProxyFlags = this.m_nRohProxyFlags;
            dst.m_sRohProxyPrincipalName = this.m_sRohProxyPrincipalName;
            dst.m_sRohProxyServer = this.m_sRohProxyServer;

            // The password array is shared by reference, not copied, so changing its bytes through
            // either object affects both.
            dst.m_btpw = this.m_btpw;
            dst.m_email = this.m_email;

            if (this.m_proxyProtocol != null)
            {
                dst.m_proxyProtocol = this.m_proxyProtocol.Clone();
            }

            if (this.m_httpProtocol != null)
            {
                dst.m_httpProtocol = this.m_httpProtocol.Clone();
            }

            // m_exchangeProtocol, m_sHttpProtocolSelectRequest and m_sHttpProtocolSelected are not
            // carried over to the copy.
            dst.HttpProtocols = cloneProtocols(this.m_httpProtocols);

            if (this.m_RpcHttpProxyMap != null)
            {
                dst.m_RpcHttpProxyMap = this.m_RpcHttpProxyMap.Clone();
            }

            return dst;
        }

        /// <summary>
        /// Dump this class into an xml-document.
        /// </summary>
        /// <returns>Xml-document in which all properties of this class are recorded.</returns>
        public string ToXml()
        {
            // Values are appended without XML escaping, so a name containing "<" or "&" yields
            // malformed output. Null strings are written as empty elements.
            StringBuilder sb = new StringBuilder();

            // The document is written with an "Exchange" element and a nested
            // profile/profile element, and puts ServerVersion and MapiType under profile/target.
            sb.Append("<configuration>");
            // exchange.mapi.target
            sb.Append("<Exchange>");
            sb.Append("<mapi>");

            sb.Append("<profile>");

            sb.Append("<target>");

            sb.Append("<ServerVersion>");
            sb.Append(this.m_nExchangeServerVersion.ToString("d"));
            sb.Append("</ServerVersion>");

            sb.Append("<MapiType>");
            sb.Append(this.m_nMapiType.ToString("d"));
            sb.Append("</MapiType>");

            sb.Append("</target>");

            // exchange.mapi.profile.default
            sb.Append("<default>");

            sb.Append("<Profile>");
            append(sb, this.m_sProfileName);
            sb.Append("</Profile>");

            sb.Append("<Mailbox>");
            append(sb, this.m_sMailboxName);
            sb.Append("</Mailbox>");

            sb.Append("<UnresolvedServer>");
            append(sb, this.m_sUnresolvedServer);
            sb.Append("</UnresolvedServer>");

            sb.Append("<ConnectFlags>");
            sb.Append(this.m_nConnectFlags.ToString("d"));
            sb.Append("</ConnectFlags>");

            sb.Append("</default>");

            // profilepalcement.exchange.mapi.profile.profiles
            sb.Append("<profile>");

            sb.Append("<ServerVersion>");
            sb.Append(this.m_nServerVersion.ToString("d"));
            sb.Append("</ServerVersion>");

            sb.Append("<AuthPackage>");
            append(sb, this.m_profileAuthPackage);
            sb.Append("</AuthPackage>");

            sb.Append("</profile>");

            // profilepalcement.exchange.mapi.profile.roh
            sb.Append("<roh>");

            sb.Append("<Principal>");
            append(sb, this.m_sRohProxyPrincipalName);
            sb.Append("</Principal>");

            sb.Append("<Server>");
            append(sb, this.m_sRohProxyServer);
            sb.Append("</Server>");

            sb.Append("<Flags>");
            sb.Append(this.m_nRohProxyFlags.ToString("d"));
            sb.Append("</Flags>");

            sb.Append("<AuthScheme>");
            sb.Append(this.m_nRohProxyAuthScheme.ToString("d"));
            sb.Append("</AuthScheme>");

            sb.Append("</roh>");

            sb.Append("</profile>");


            sb.Append("</mapi>");
            sb.Append("</Exchange>");
            sb.Append("</configuration>");

            return sb.ToString();
        }

        /// <summary>
        /// Dump this class into a log-document.
        /// </summary>
        /// <returns>log-document in which all properties of this class are recorded.</returns>
        public string ToLogXml()
        {
            // The same structure as ToXml, with line breaks so each element sits on its own line
            // in the log; the password and email are not included.
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<configuration>");
            // exchange.mapi.target
            sb.AppendLine("<exchange>");
            sb.AppendLine("<mapi>");

            sb.Append("<ServerVersion>");
            sb.Append(this.m_nExchangeServerVersion.ToString("d"));
            sb.AppendLine("</ServerVersion>");

            sb.Append("<MapiType>");
            sb.Append(this.m_nMapiType.ToString("d"));
            sb.AppendLine("</MapiType>");

            sb.AppendLine("<profile>");

            // exchange.mapi.profile.default
            sb.AppendLine("<default>");

            sb.Append("<Profile>");
            append(sb, this.m_sProfileName);
            sb.AppendLine("</Profile>");

            sb.Append("<Mailbox>");
            append(sb, this.m_sMailboxName);
            sb.AppendLine("</Mailbox>");

            sb.Append("<UnresolvedServer>");
            append(sb, this.m_sUnresolvedServer);
            sb.AppendLine("</UnresolvedServer>");

            sb.Append("<ConnectFlags>");
            sb.Append(this.m_nConnectFlags.ToString("d"));
            sb.AppendLine("</ConnectFlags>");

            sb.AppendLine("</default>");

            // profilepalcement.exchange.mapi.profile.profiles
            sb.AppendLine("<profile>");

            sb.Append("<ServerVersion>");
            sb.Append(this.m_nServerVersion.ToString("d"));
            sb.AppendLine("</ServerVersion>");

            sb.Append("<AuthPackage>");
            append(sb, this.m_profileAuthPackage);
            sb.AppendLine("</AuthPackage>");

            sb.AppendLine("</profile>");

            // profilepalcement.exchange.mapi.profile.roh
            sb.AppendLine("<roh>");

            sb.Append("<Principal>");
            append(sb, this.m_sRohProxyPrincipalName);
            sb.AppendLine("</Principal>");

            sb.Append("<Server>");
            append(sb, this.m_sRohProxyServer);
            sb.AppendLine("</Server>");

            sb.Append("<Flags>");
            sb.Append(this.m_nRohProxyFlags.ToString("d"));
            sb.AppendLine("</Flags>");

            sb.Append("<AuthScheme>");
            sb.Append(this.m_nRohProxyAuthScheme.ToString("d"));
            sb.AppendLine("</AuthScheme>");

            sb.AppendLine("</roh>");

            sb.AppendLine("</profile>");


            sb.AppendLine("</mapi>");
            sb.AppendLine("</exchange>");
            sb.AppendLine("</configuration>");

            return sb.ToString();
        }

        /// <summary>
        /// Select the http authentication package that the server demands as authentication package.
        /// Load the server-url accordingly.
        /// </summary>
        /// <param name="sAuthPackage">Server authentication package.</param>
        /// <returns>True if selection and loading of the server-url has succeeded, false otherwise.</returns>
        public bool SelectHttpProtocol(string sAuthPackage)
        {
            bool bResult = selectHttpProtocol(sAuthPackage);

            return bResult;
        }

        /// <summary>
        /// Load the xml-document into this class.
        /// Loading the xml-document in this way implies attempts to locate the specified
        /// xml-file in the usual spots like config_home and application directory.
        /// </summary>
        /// <param name="sXmlFile">Configuration file.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool LoadXml(string sXmlFile)
        {
            if (sXmlFile == null)
            {
                return false;
            }

            string sFullPath = ATExtendedMapiXmlSupport.getConfigfilePath(sXmlFile);

            if (sFullPath == null)
            {
                return false;
            }

            return this.Load(sFullPath);
        }

        /// <summary>
        /// Load the xml-document into this class.
        /// The specified file must be our configuration file.
        /// </summary>
        /// <param name="sFullPath">Configuration file.</param>
        /// <returns>True if successful, false otherwise.</returns>
        public bool Load(string sFullPath)
        {
            bool bRes = false;

            if (sFullPath == null)
            {
                return false;
            }

            try
            {
                int nValue;
                XPathNavigator navi;
                string sNodePath;

                // open the configurations xml-file and get the navigator.
                XPathDocument doc = new XPathDocument(sFullPath);
                XPathNavigator xnav = doc.CreateNavigator();

                // 
                // Exchange servers older than version 15 misbehave if a connection is established using some tweaked version 
                // of Mapi/Outlook.
                // It is required to supply the correct exchange server version BEFORE any mapi connect attempts occur.
                // Otherwise the installed mapi resources will determine the data down to (at least) version 14.
                // 

                // Exchange server verion can be supplied in two ways:
                // 1. Copy state that arrived from 'clients.xml'
                // 2. Copy state that arrived from a previously used configuration folder.

                // * Supply the minimum server version for MAT-DTO as supported by CALBEREL component 'AccessMapi.dll'

                // 1.1 [exchange.mapi.target.serverversion]
                sNodePath = string.Format(FormatConfigNode, ServerVersionNode);
                // The element's MajorVersion attribute wins; the element's own text is read only
                // when the attribute yields a value below 1, e.g. attribute absent and text "15"
                // gives 15.
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getAttribute(navi, MajorVersionAttribute, out nValue);
                if (nValue < 1)
                {
                    ATExtendedMapiXmlSupport.getValue(navi, out nValue);
                }

                // The profile-level target version is consulted only when the config-level node
                // gave nothing usable (below 1), so the config-level value takes precedence
                // whenever both are set.
                if (nValue < 1)
                {
                    // * Supply the version of (or compatibility with) the targeted Exchange server.
                    // 1.2 [exchange.mapi.profile.serverversion]
                    sNodePath = string.Format(FormatProfileNode, ExchangeServerVersionNode);
                    navi = xnav.SelectSingleNode(sNodePath);
                    ATExtendedMapiXmlSupport.getAttribute(navi, MajorVersionAttribute, out nValue);
                    if (nValue < 1)
                    {
                        ATExtendedMapiXmlSupport.getValue(navi, out nValue);
                    }
                }

                // This may still be below 1 when neither node holds a version; IsValid then
                // rejects the settings.
                this.m_nExchangeServerVersion = nValue;


                // [exchange.mapi.profile.mapitype]
                sNodePath = string.Format(FormatProfileNode, TargetMapiTypeNode);
                navi = xnav.SelectSingleNode(sNodePath);
                // MapiType decides which loader runs below; an absent or unparsable node leaves
                // whatever getValue writes for a missing node, and any value other than
                // MapiTypeOutlook takes the Exchange path.
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_nMapiType);


                bRes = true;
            }
            catch (Exception)
            {
                bRes = false;
            }

            // The type-specific loaders run only after the version and MapiType have been read,
            // because the branch below depends on m_nMapiType.
            if (bRes != true)
            {
                return bRes;
            }

            // Only the exact value MapiTypeOutlook selects the Outlook loader; every other value,
            // including unknown ones, goes to the Exchange loader.
            if (ATExtendedMapiProfileSettings.MapiTypeOutlook == this.m_nMapiType)
            {
                bRes = this.loadOutlook(sFullPath);
            }
            else
            {
                bRes = this.loadExchange(sFullPath);
            }
            
            return bRes;
        }

        /// <summary>
        /// Load the xml-document into this class.
        /// The specified file must be our configuration file.
        /// </summary>
        /// <param name="sFullPath">Configuration file.</param>
        /// <returns>True if successful, false otherwise.</returns>
        private bool loadExchange(string sFullPath)
        {
            if (sFullPath == null)
            {
                return false;
            }

            bool bRes = false;

            try
            {
                bool success;
                int nValue;
                XPathNavigator navi;
                string sNodePath;

                // open the configurations xml-file and get the navigator.
                XPathDocument doc = new XPathDocument(sFullPath);
                XPathNavigator xnav = doc.CreateNavigator();

                // Mapi.Profile

                // [exchange.mapi.profile.default.profile]
                sNodePath = string.Format(FormatProfileNode, DefaultProfileNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_sProfileName);
                // Profile, mailbox and unresolved server are mandatory: a missing one ends the
                // load with false, but fields already read in this call keep their new values.
                if (this.m_sProfileName == null)
                {
                    return false;
                }


                // [exchange.mapi.profile.default.mailbox]
                sNodePath = string.Format(FormatProfileNode, DefaultMailboxNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_sMailboxName);
                if (this.m_sMailboxName == null)
                {
                    return false;
                }


                // [exchange.mapi.profile.default.mailboxURL]
                sNodePath = string.Format(FormatProfileNode, DefaultUnresolvedServerNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_sUnresolvedServer);
                if (this.m_sUnresolvedServer == null)
                {
                    return false;
                }


                // [exchange.mapi.profile.default.connectflags]
                sNodePath = string.Format(FormatProfileNode, DefaultConnectFlagsNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_nConnectFlags);


                // [exchange.mapi.profile.profile.serverversion]
                sNodePath = string.Format(FormatProfileNode, ProfileServerVersionNode);
                navi = xnav.SelectSingleNode(sNodePath);
                // The result of reading the optional nodes is gathered in success but never
                // affects the return value; a missing optional node still yields true.
                success = ATExtendedMapiXmlSupport.getValue(navi, out this.m_nServerVersion);


                // [exchange.mapi.profile.profile.authpackage]
                sNodePath = string.Format(FormatProfileNode, ProfileAuthPackageNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success = ATExtendedMapiXmlSupport.getValue(navi, out this.m_profileAuthPackage);



                // [exchange.mapi.profile.roh.server]
                sNodePath = string.Format(FormatProfileNode, RohProxyServerNode);
                navi = xnav.SelectSingleNode(sNodePath);
                // The Exchange loader reads no roh/Principal node, so m_sRohProxyPrincipalName
                // keeps its previous value on this path.
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_sRohProxyServer);

                // [exchange.mapi.profile.roh.flags]
                sNodePath = string.Format(FormatProfileNode, RohProxyFlagsNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_nRohProxyFlags);

                // [exchange.mapi.profile.roh.authscheme]
                sNodePath = string.Format(FormatProfileNode, RohProxyAuthSchemeNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_nRohProxyAuthScheme);

                // Reaching here means the three mandatory strings were present; optional values
                // may still be unset.
                bRes = true;
            }
            catch (Exception)
            {
                // Any failure opening or parsing the file, including a missing file, is reported
                // only as false; fields set before the exception keep their values.
                bRes = false;
            }

            return bRes;
        }

        /// <summary>
        /// Load the xml-document into this class.
        /// The specified file must be our configuration file.
        /// </summary>
        /// <param name="sFullPath">Configuration file.</param>
        /// <returns>True if successful, false otherwise.</returns>
        private bool loadOutlook(string sFullPath)
        {
            if (sFullPath == null)
            {
                return false;
            }

            bool bRes = false;

            try
            {
                bool success;
                XPathNavigator navi;
                string sNodePath;

                // open the configurations xml-file and get the navigator.
                XPathDocument doc = new XPathDocument(sFullPath);
                XPathNavigator xnav = doc.CreateNavigator();

                // Mapi.Profile

                // [exchange.mapi.profile.default.profile]
                sNodePath = string.Format(FormatProfileNode, DefaultProfileNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_sProfileName);
                // As in the Exchange loader, the three default strings are mandatory and an early
                // return leaves partially updated fields behind.
                if (this.m_sProfileName == null)
                {
                    return false;
                }

                // [exchange.mapi.profile.default.mailbox]
                sNodePath = string.Format(FormatProfileNode, DefaultMailboxNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_sMailboxName);
                if (this.m_sMailboxName == null)
                {
                    return false;
                }


                // [exchange.mapi.profile.default.mailboxURL]
                sNodePath = string.Format(FormatProfileNode, DefaultUnresolvedServerNode);
                navi = xnav.SelectSingleNode(sNodePath);
                ATExtendedMapiXmlSupport.getValue(navi, out this.m_sUnresolvedServer);
                if (this.m_sUnresolvedServer == null)
                {
                    return false;
                }


                // [exchange.mapi.profile.profile.serverversion]
                sNodePath = string.Format(FormatProfileNode, ProfileServerVersionNode);
                navi = xnav.SelectSingleNode(sNodePath);
                // Unlike the Exchange loader, ConnectFlags is not read on the Outlook path and
                // keeps its previous value.
                success = ATExtendedMapiXmlSupport.getValue(navi, out this.m_nServerVersion);


                // [exchange.mapi.profile.profile.authpackage]
                sNodePath = string.Format(FormatProfileNode, ProfileAuthPackageNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success = ATExtendedMapiXmlSupport.getValue(navi, out this.m_profileAuthPackage);

                // [exchange.mapi.profile.roh.server]
                sNodePath = string.Format(FormatProfileNode, RohProxyServerNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_sRohProxyServer);

                // [exchange.mapi.profile.roh.principal]
                sNodePath = string.Format(FormatProfileNode, RohProxyPrincipalNode);
                navi = xnav.SelectSingleNode(sNodePath);
                // The Outlook path also loads the proxy principal name, which the Exchange path
                // skips.
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_sRohProxyPrincipalName);

                // [exchange.mapi.profile.roh.flags]
                sNodePath = string.Format(FormatProfileNode, RohProxyFlagsNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_nRohProxyFlags);

                // [exchange.mapi.profile.roh.authscheme]
                sNodePath = string.Format(FormatProfileNode, RohProxyAuthSchemeNode);
                navi = xnav.SelectSingleNode(sNodePath);
                success &= ATExtendedMapiXmlSupport.getValue(navi, out this.m_nRohProxyAuthScheme);

                // As with the Exchange loader, the accumulated success of the optional reads is
                // ignored.
                bRes = true;
            }
            catch (Exception)
            {
                bRes = false;
            }

            return bRes;
        }

        /// <summary>
        /// Validity check of the configuration values.
        /// </summary>
        /// <returns>True if the configuration values are valid, false otherwise.</returns>
        public bool IsValid()
        {
            // A server version below 1 means neither version node in Load supplied a usable value.
            if (this.m_nExchangeServerVersion < 1)
            {
                return false;
            }

            // The profile name is not checked here, although both loaders treat it as mandatory.
            if (this.m_sUnresolvedServer == null)
            {
                return false;
            }

            if (this.m_sMailboxName == null)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check whether the user should have been forced to RpcOverHttp mode.
        /// </summary>
        /// <returns>True if roh-only mode required, false otherwise.</returns>
        public bool IsRoHRequired()
        {
            return this.ServerSupportsRoHOnly();
        }

        /// <summary>
        /// Check whether the Exchange server we're talking to is a server that
        /// only supports the RpcOverHttp protocol.
        /// </summary>
        /// <returns>True if roh-only server, false otherwise.</returns>
        public bool ServerSupportsRoHOnly()
        {
            if (ATExchangeVersion.ServerSupportsRoHOnly(this.m_nExchangeServerVersion) == true)
            {
                return true;
            }

            return false;
        }

        #endregion // -- Methods --

        #region Properties

        /// <summary>
        /// Get/Set function for m_nExchangeServerVersion.
        /// </summary>
        public int ExchangeServerVersion
        {
            get
            {
                return this.m_nExchangeServerVersion;
            }
            set
            {
                this.m_nExchangeServerVersion = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_nMapiType.
        /// </summary>
        public int MapiType
        {
            get
            {
                return this.m_nMapiType;
            }
            set
            {
                this.m_nMapiType = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_sProfileName.
        /// </summary>
        public string ProfileName
        {
            get
            {
                return this.m_sProfileName;
            }
            set
            {
                this.m_sProfileName = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_sMailboxName.
        /// </summary>
        public string MailboxName
        {
            get
            {
                return this.m_sMailboxName;
            }
            set
            {
                this.m_sMailboxName = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_sUnresolvedServer.
        /// </summary>
        public string UnresolvedServer
        {
            get
            {
                return this.m_sUnresolvedServer;
            }
            set
            {
                this.m_sUnresolvedServer = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_nConnectFlags.
        /// </summary>
        public int ConnectFlags
        {
            get
            {
                return this.m_nConnectFlags;
            }
            set
            {
                this.m_nConnectFlags = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyServer.
        /// </summary>
        public string RohProxyServer
        {
            get
            {
                return this.m_sRohProxyServer;
            }
            set
            {
                this.m_sRohProxyServer = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyPrincipalName.
        /// </summary>
        public string RohProxyPrincipalName
        {
            get
            {
                return this.m_sRohProxyPrincipalName;
            }
            set
            {
                this.m_sRohProxyPrincipalName = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyFlags.
        /// </summary>
        public int RohProxyFlags
        {
            get
            {
                return this.m_nRohProxyFlags;
            }
            set
            {
                this.m_nRohProxyFlags = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyAuthScheme.
        /// </summary>
        public int RohProxyAuthScheme
        {
            get
            {
                return this.m_nRohProxyAuthScheme;
            }
            set
            {
                this.m_nRohProxyAuthScheme = value;
            }
        }

        /// <summary>
        /// Get/Set function for the settings-parameter server version.
        /// </summary>
        public int ProfileServerVersion
        {
            get
            {
                return this.m_nServerVersion;
            }
            set
            {
                this.m_nServerVersion = value;
            }
        }

        /// <summary>
        /// Get function for the settings-parameter authentication package.
        /// The access mapi dll reroutes the request to the specified package.
        /// </summary>
        /// <param name="a_authPackage">Out parameter which receives the current authentication package.</param>
        /// <returns>True if the method returns a_authPackage, false if there is none yet.</returns>
        public bool GetProfileAuthPackage(out ATExtendedMapiProfileDWord a_authPackage)
        {
            a_authPackage = this.m_profileAuthPackage;
            if (this.m_profileAuthPackage != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set function for the settings-parameter authentication package.
        /// The access mapi dll reroutes the request to the specified package.
        /// </summary>
        /// <param name="a_authPackage">New authentication package.</param>
        public void SetProfileAuthPackage(ATExtendedMapiProfileDWord a_authPackage)
        {
            this.m_profileAuthPackage = a_authPackage;
        }

        /// <summary>
        /// Set function for the settings-parameter authentication package.
        /// The access mapi dll reroutes the request to the specified package.
        /// </summary>
        /// <param name="a_auth">New authentication package.</param>
        public void SetProfileAuthPackage(int a_auth)
        {
            this.m_profileAuthPackage = new ATExtendedMapiProfileDWord();
            this.m_profileAuthPackage.Valid = true;
            this.m_profileAuthPackage.Value = a_auth;
        }

        /// <summary>
        /// Transfer exchange server protocol.
        /// </summary>
        /// <param name="a_type">Protocol type.</param>
        /// <param name="a_protocol">Protocol.</param>
        public void SetProtocol(ATAutodiscoverProtocolType a_type, AutodiscoverResponse.ProtocolXml a_protocol)
        {
            switch (a_type)
            {
                case ATAutodiscoverProtocolType.EXCH:
                    this.m_exchangeProtocol = a_protocol;
                    break;

                case ATAutodiscoverProtocolType.EXPR:
                case ATAutodiscoverProtocolType.EXHTTP:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Transfer proxy or http protocol.
        /// </summary>
        /// <param name="a_type">Protocol type.</param>
        /// <param name="a_protocol">Protocol.</param>
        public void SetProtocol(ATAutodiscoverProtocolType a_type, ATAutodiscoverProtocol a_protocol)
        {
            switch (a_type)
            {
                case ATAutodiscoverProtocolType.EXHTTP:
                    this.m_httpProtocol = a_protocol;
                    break;

                case ATAutodiscoverProtocolType.EXPR:
                    this.m_proxyProtocol = a_protocol;
                    break;

                case ATAutodiscoverProtocolType.EXCH:
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Transfer any protocol.
        /// </summary>
        /// <param name="a_protocol">Protocol.</param>
        public void SetProtocol(ATAutodiscoverProtocol a_protocol)
        {
            if (a_protocol == null)
            {
                return;
            }

            SetProtocol(a_protocol.ProtocolType, a_protocol);
        }

        /// <summary>
        /// Get proxy or http protocol.
        /// </summary>
        /// <param name="a_type">Protocol type.</param>
        /// <returns>Protocol, or null if none.</returns>
        public ATAutodiscoverProtocol GetProtocol(ATAutodiscoverProtocolType a_type)
        {
            ATAutodiscoverProtocol protocol = null;

            switch (a_type)
            {
                case ATAutodiscoverProtocolType.EXHTTP:
                    protocol = this.m_httpProtocol;
                    break;

                case ATAutodiscoverProtocolType.EXPR:
                    protocol = this.m_proxyProtocol;
                    break;

                default:
                    break;
            }

            return protocol;
        }

        /// <summary>
        /// Get/Set function for server-provided RpcProxy protocols.
        /// </summary>
        public List<ATAutodiscoverProtocol> HttpProtocols
        {
            get
            {
                return this.m_httpProtocols;
            }
            set
            {
                this.m_httpProtocols = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_btpw.
        /// </summary>
        public byte[] AuthPW
        {
            get
            {
                return this.m_btpw;
            }
            set
            {
                this.m_btpw = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_email.
        /// </summary>
        public string AuthEmail
        {
            get
            {
                return this.m_email;
            }
            set
            {
                this.m_email = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RpcHttpProxyMap.
        /// </summary>
        public ATRpcHttpProxyMap RpcHttpProxyMap
        {
            get
            {
                return this.m_RpcHttpProxyMap;
            }
            set
            {
                this.m_RpcHttpProxyMap = value;
            }
        }

        #endregion // -- Properties --

        /// <summary>
        /// Select the http authentication package that the server demands as authentication package.
        /// Load the server-url accordingly.
        /// </summary>
        /// <param name="sAuthPackage">Server authentication package.</param>
        /// <returns>True if selection and loading of the server-url has succeeded, false otherwise.</returns>
        private bool selectHttpProtocol(string sAuthPackage)
        {
            // A null or empty request clears the previous selection but leaves the stored request
            // untouched.
            if (string.IsNullOrEmpty(sAuthPackage) == true)
            {
                this.m_sHttpProtocolSelected = null;
                return false;
            }

            // With no protocol list yet, the request is kept in m_sHttpProtocolSelectRequest and
            // the selection cleared, so the caller gets false.
            if (this.m_httpProtocols == null)
            {
                this.m_sHttpProtocolSelectRequest = sAuthPackage;
                this.m_sHttpProtocolSelected = null;
                return false;
            }

            if (this.m_httpProtocols.Count < 1)
            {
                this.m_sHttpProtocolSelectRequest = sAuthPackage;
                this.m_sHttpProtocolSelected = null;
                return false;
            }


            bool bResult = false;

            // The request is stored before matching, so it is kept even when no protocol matches.
            this.m_sHttpProtocolSelectRequest = sAuthPackage;
            string sSelection;

            // loop over all contained RpcProxy protocols.
            // select the first protocol that matches the request, prepare it, and return.
            foreach (ATAutodiscoverProtocol protocol in this.m_httpProtocols)
            {
                if (protocol == null)
                {
                    // skip the broken protocol
                    continue;
                }

                sSelection = protocol.RohProxyAuthSchemeName;
                if (string.IsNullOrEmpty(sSelection) == true)
                {
                    // skip the broken protocol
                    continue;
                }

                // Matching ignores case; "Ntlm" matches a protocol named "NTLM".
                if (string.Compare(sSelection, sAuthPackage, true) != 0)
                {
                    // skip as of no match
                    continue;
                }

                // The result of loadProtocol is ignored: a matching protocol without a proxy
                // server still counts as selected, although the proxy fields are then not updated.
                loadProtocol(protocol);
                // The selection is stored lower-cased, e.g. "NTLM" is kept as "ntlm", whatever
                // case the request used.
                this.m_sHttpProtocolSelected = sSelection.ToLower();
                bResult = true;
                // Only the first match in list order is applied; later protocols with the same
                // scheme name are never considered.
                break;
            }


            return bResult;
        }

        /// <summary>
        /// Prepare this object to use the given protocol.
        /// </summary>
        /// <param name="protocol">Http/RpcProxy protocol</param>
        /// <returns>True if protocol has been applied, false otherwise.</returns>
        private bool loadProtocol(ATAutodiscoverProtocol protocol)
        {
            if (protocol == null)
            {
                return false;
            }

            string sValue;
            int nValue;

            // A fresh map is built each time, so earlier map settings never carry over into the
            // new selection.
            ATRpcHttpProxyMap map = new ATRpcHttpProxyMap();


            sValue = protocol.RohProxyServer;
            // A protocol without a proxy server changes nothing on this object, neither the fields
            // nor the map.
            if (sValue == null)
            {
                // not loaded.
                return false;
            }

            // Clone Protocol to this object.
            this.RohProxyServer = sValue;
            map.RpcProxyServer = sValue;


            nValue = protocol.RohProxyAuthScheme;
            this.RohProxyAuthScheme = nValue;


            sValue = protocol.RohProxyAuthSchemeName;
            map.RpcHttpAuthenticationMethod = sValue;


            nValue = protocol.RohProxyFlags;
            this.RohProxyFlags = nValue;


            map.UseSSL = protocol.UseSSL;


            // The map is replaced only after all fields are copied, so a partly filled map is
            // never published.
            this.RpcHttpProxyMap = map;

            return true;
        }

        /// <summary>
        /// Clone list of http-protocols.
        /// </summary>
        /// <param name="src">List of ATAutodiscoverProtocol objects.</param>
        /// <returns>new list of cloned ATAutodiscoverProtocol objects.</returns>
        private List<ATAutodiscoverProtocol> cloneProtocols(List<ATAutodiscoverProtocol> src)
        {
            if (src == null)
            {
                return null;
            }

            List<ATAutodiscoverProtocol> res = new List<ATAutodiscoverProtocol>();

            // An empty source yields a new empty list rather than null, so the copy keeps the
            // distinction between "no list" and "empty list".
            if (src.Count < 1)
            {
                return res;
            }

            foreach (ATAutodiscoverProtocol protocol in src)
            {
                // Null entries are dropped, so the copy can be shorter than the source.
                if (protocol == null)
                {
                    continue;
                }

                res.Add(protocol.Clone());
            }

            return res;
        }

        /// <summary>
        /// Append value to string builder.
        /// </summary>
        /// <param name="sb">StringBuilder.</param>
        /// <param name="sval">Value string.</param>
        private void append(StringBuilder sb, string sval)
        {
            if (sb == null)
            {
                return;
            }

            if (sval == null)
            {
                return;
            }

            sb.Append(sval);
        }

        /// <summary>
        /// Append value to string builder.
        /// </summary>
        /// <param name="sb">StringBuilder.</param>
        /// <param name="dw">Value.</param>
        private void append(StringBuilder sb, ATExtendedMapiProfileDWord dw)
        {
            if (sb == null)
            {
                return;
            }

            // A missing authentication package is written as "0", so ToXml and ToLogXml always
            // emit a number in AuthPackage.
            if (dw == null)
            {
                sb.Append("0");
                return;
            }

            sb.Append(dw.Value.ToString("d"));
        }
    }

    /// <summary>
    /// User settings for the use of RpcOverHttp (UseRohRpc).
    /// </summary>
    public class ATExtendedMapiProfileUserSettings : ATExtendedMapiXmlSupport
    {
        #region Member variables

        private readonly object m_lock = new object();

        private int m_loadAttempts;

        private RpcRohConfigFlag m_rpcConfigFlag;

        #endregion

        #region Static properties

        private static readonly object s_lock = new object();

        private static ATExtendedMapiProfileUserSettings s_settings = null;

        #endregion

        #region Constants

        private const string FlagOff = "off";

        private const string FlagOn = "on";

        private const int MaxLoadAttempts = 1;

        #endregion

        #region Construction

        /// <summary>
        /// CTOR IAW "Singleton by Dependency Injection" pattern
        /// </summary>
        protected ATExtendedMapiProfileUserSettings() { }

        public static ATExtendedMapiProfileUserSettings Get(IATLoggingEx a_logger, string a_file)
        {
            ATExtendedMapiProfileUserSettings instance = null;
            // Fast path without taking the lock: once the singleton is published, later calls
            // return it directly.
            Exchange(ref instance, s_settings);
            if (instance != null) return instance;
            lock (s_lock)
            {
                // The field is checked again under the lock, so two threads that both missed the
                // fast path create and load only one instance.
                Exchange(ref instance, s_settings);
                if (instance == null)
                {
                    instance = new ATExtendedMapiProfileUserSettings();
                    // Loading happens before publication, so other threads never see an instance
                    // whose flag is not yet set.
                    instance.LoadSettings(a_logger, a_file);
                    Exchange(ref s_settings, instance);
                }
            }
            return instance;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Get/Set ROH flag.
        /// </summary>
        public RpcRohConfigFlag UseRpcRohFlag
        {
            get
            {
                lock (m_lock)
                {
                    return m_rpcConfigFlag;
                }
            }
            set
            {
                lock (m_lock)
                {
                    m_rpcConfigFlag = value;
                }
            }
        }

        #endregion

        #region Methods

        protected void LoadSettings(IATLoggingEx a_logger, string a_xmlFile)
        {
            lock (m_lock)
            {
                // With MaxLoadAttempts at 1, the file is read at most once per instance, even if
                // the first attempt failed.
                if (m_loadAttempts < MaxLoadAttempts)
                {
                    m_loadAttempts++;
                    bool loaded = loadByFile(a_logger, a_xmlFile);
                    if (loaded == false)
                    {
                        // A failed load always ends at Auto here, which also replaces the
                        // Uninitialized value set by loadByFile when an exception occurs.
                        m_rpcConfigFlag = RpcRohConfigFlag.Auto;
                    }
                }
            }
        }

        /// <summary>
        /// Load settings from configfile.
        /// </summary>
        /// <param name="a_xmlFile">File that contains settings.</param>
        /// <returns>True if successful.</returns>
        private bool loadByFile(IATLoggingEx a_logger, string a_xmlFile)
        {
            // The flag starts at Auto, so every early return leaves Auto in place.
            m_rpcConfigFlag = RpcRohConfigFlag.Auto;

            if (a_xmlFile == null)
            {
                return false;
            }

            // Check whether the specified file is present in the
            // default configuration directory.
            string path = combinePath(getConfigfileDirectory(a_xmlFile), a_xmlFile);

            // Check result is as expected.
            if (path == null)
            {
                return false;
            }

            // File is found. Now load it.
            try
            {
                XPathNavigator navi;
                string sNodePath, sValue;

                // open the configurations xml-file and get the navigator.
                XPathDocument doc = new XPathDocument(path);
                XPathNavigator xnav = doc.CreateNavigator();

                // set to config-node
                sNodePath = ConfigNode;
                navi = xnav.SelectSingleNode(sNodePath);

                // A file without the config node counts as not loaded.
                if (navi == null)
                {
                    return false;
                }

                // load rpc/roh flag
                sNodePath = string.Format(FormatConfigNode, RoHFlagsUseRoHNode);
                navi = xnav.SelectSingleNode(sNodePath);
                getValue(navi, out sValue);
                // A missing node, empty text or any value other than "on" or "off" (case ignored)
                // yields Auto.
                m_rpcConfigFlag = parseConfigFlag(sValue);

                return true;
            }
            catch (Exception ex)
            {
                m_rpcConfigFlag = RpcRohConfigFlag.Uninitialized;
                logError(a_logger, ex);
            }
            return false;
        }

        private RpcRohConfigFlag parseConfigFlag(string sFlag)
        {
            RpcRohConfigFlag flag = RpcRohConfigFlag.Auto;
            if (string.IsNullOrEmpty(sFlag) == true)
            {
                return flag;
            }
            if (string.Compare(sFlag, FlagOff, true) == 0)
            {
                flag = RpcRohConfigFlag.Off;
            }
            else if (string.Compare(sFlag, FlagOn, true) == 0)
            {
                flag = RpcRohConfigFlag.On;
            }
            return flag;
        }

        private static void Exchange(ref ATExtendedMapiProfileUserSettings target, ATExtendedMapiProfileUserSettings source)
        {
            // The exchange assigns by reference to the caller's variable; the previous value is
            // discarded.
            System.Threading.Interlocked.Exchange<ATExtendedMapiProfileUserSettings>(ref target, source);
        }

        #endregion
    }

    /// <summary>
    /// Definition of the Autodiscover Server-provided RpcProxy/Http protocol.
    /// </summary>
    public class ATAutodiscoverProtocol
    {
        #region Member variables

        private ATAutodiscoverProtocolType m_type;
        private string m_sRohProxyServer;
        private string m_sRohProxyPrincipalName;
        private int m_nRohProxyFlags;
        private int m_nRohProxyAuthScheme;
        private string m_sRohProxyAuthScheme;
        private bool m_useSSL;

        #endregion

        #region Constructors

        /// <summary>
        /// CTOR.
        /// </summary>
        /// <param name="a_type">Autodiscover Protocol type.</param>
        public ATAutodiscoverProtocol(ATAutodiscoverProtocolType a_type)
        {
            this.m_type = a_type;
        }

        /// <summary>
        /// CTOR.
        /// </summary>
        public ATAutodiscoverProtocol()
            : this(ATAutodiscoverProtocolType.Other)
        {
        }

        #endregion // -- Constructors --

        #region Methods

        /// <summary>
        /// Clear markers for availability of Exchange-, Proxy-, and RpcHttp-protocolls.
        /// </summary>
        public void Clear()
        {
            // m_sRohProxyAuthScheme, the scheme name, is not reset and survives Clear.
            this.m_type = ATAutodiscoverProtocolType.Other;

            this.m_sRohProxyPrincipalName = null;
            this.m_sRohProxyServer = null;
            this.m_nRohProxyFlags = 0;
            this.m_nRohProxyAuthScheme = 0;

            this.m_useSSL = false;
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <returns>Copy of this class.</returns>
        public ATAutodiscoverProtocol Clone()
        {
            ATAutodiscoverProtocol dst = new ATAutodiscoverProtocol();
            dst.m_type = this.m_type;

            dst.m_sRohProxyServer = this.m_sRohProxyServer;
            dst.m_sRohProxyPrincipalName = this.m_sRohProxyPrincipalName;
            dst.m_sRohProxyAuthScheme = this.m_sRohProxyAuthScheme;
            dst.m_nRohProxyFlags = this.m_nRohProxyFlags;
            dst.m_nRohProxyAuthScheme = this.m_nRohProxyAuthScheme;
            dst.m_useSSL = this.m_useSSL;

            return dst;
        }

        #endregion // -- Methods --

        #region Properties

        /// <summary>
        /// Get/Set function for m_type.
        /// </summary>
        public ATAutodiscoverProtocolType ProtocolType
        {
            get
            {
                return this.m_type;
            }
            set
            {
                this.m_type = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyServer.
        /// </summary>
        public string RohProxyServer
        {
            get
            {
                return this.m_sRohProxyServer;
            }
            set
            {
                this.m_sRohProxyServer = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyPrincipalName.
        /// </summary>
        public string RohProxyPrincipalName
        {
            get
            {
                return this.m_sRohProxyPrincipalName;
            }
            set
            {
                this.m_sRohProxyPrincipalName = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyFlags.
        /// </summary>
        public int RohProxyFlags
        {
            get
            {
                return this.m_nRohProxyFlags;
            }
            set
            {
                this.m_nRohProxyFlags = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_RohProxyAuthScheme.
        /// </summary>
        public int RohProxyAuthScheme
        {
            get
            {
                return this.m_nRohProxyAuthScheme;
            }
            set
            {
                this.m_nRohProxyAuthScheme = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_sRohProxyAuthScheme.
        /// </summary>
        public string RohProxyAuthSchemeName
        {
            get
            {
                return this.m_sRohProxyAuthScheme;
            }
            set
            {
                this.m_sRohProxyAuthScheme = value;
            }
        }

        /// <summary>
        /// Get/Set function for m_useSSL.
        /// </summary>
        public bool UseSSL
        {
            get
            {
                return this.m_useSSL;
            }
            set
            {
                this.m_useSSL = value;
            }
        }

        #endregion // -- Properties --

        /// <summary>
        /// Dump this class into a log-document.
        /// </summary>
        /// <returns>log-document in which all properties of this class are recorded.</returns>
        public string ToLogXml()
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendLine("<protocol>");

            string stag = String.Format("<type>{0}</type>", this.m_type.ToString());
            sb.AppendLine(stag);

            stag = String.Format("<UseSSL>{0}</UseSSL>", this.m_useSSL.ToString());
            sb.AppendLine(stag);

            // Null strings are logged as empty elements; values are not XML-escaped.
            stag = String.Format("<RpcProxyServer>{0}</RpcProxyServer>", this.m_sRohProxyServer == null ? "" : this.m_sRohProxyServer);
            sb.AppendLine(stag);

            stag = String.Format("<RpcProxyServerAuthPackage>{0}</RpcProxyServerAuthPackage>", this.m_sRohProxyAuthScheme == null ? "" : this.m_sRohProxyAuthScheme);
            sb.AppendLine(stag);

            sb.AppendLine("</protocol>");

            return sb.ToString();
        }
    }
}
