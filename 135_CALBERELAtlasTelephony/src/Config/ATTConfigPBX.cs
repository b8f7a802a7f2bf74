using CALBEREL.Atlas;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;


namespace CALBEREL.Atlas.Telephony.Config
{
    /// <summary>
    /// This class base contains all know TelContainer type implementations
    /// </summary>
    public class ATTConfigPBX
    {
        /// <summary>
        /// Base class of all TelContainer type implementations.
        /// </summary>
        public abstract class Base<TVarKeyHidden>
        {
            /// <summary>
            /// Return the container we contain.
            /// </summary>
            public ATTPBXObjectSerial Container { get; private set; }

            /// <summary>
            /// Write access to dial param GUID.
            /// </summary>
            public ATGuid DialParamGuid
            {
                get
                {
                    return Container.DialParamGuid;
                }
                set
                {
                    Container.DialParamGuid = value;
                }
            }


            /// <summary>
            /// Read access to GUID.
            /// </summary>
            public ATGuid Guid
            {
                get
                {
                    return Container.Guid;
                }
            }

            /// <summary>
            /// Write access to container name.
            /// </summary>
            public string Name
            {
                get
                {
                    return Container.Name;
                }
                set
                {
                    Container.Name = value;
                }
            }


            /// <summary>
            /// Write access to container description.
            /// </summary>
            public string Description
            {
                get
                {
                    return Container.Description;
                }
                set
                {
                    Container.Description = value;
                }
            }

            /// <summary>
            /// Write access to PBXLog
            /// </summary>
            public ATTPBXLogMode LogMode
            {
                get
                {
                    return Container.LogMode;
                }
                set
                {
                    Container.LogMode = value;
                }
            }

            /// <summary>
            /// Write access to LogPath
            /// </summary>
            public string LogPath
            {
                get
                {
                    return Container.LogPath;
                }
                set
                {
                    Container.LogPath = value;
                }
            }

            /// <summary>
            /// Read access to LineAddressTrk.
            /// </summary>
            public string LineAddressTrk
            {
                get
                {
                    return Container.LineAddressTrk;
                }
            }

            /// <summary>
            /// Write access to enabled flag.
            /// </summary>
            public bool Enabled
            {
                get
                {
                    return Container.Enabled;
                }
                set
                {
                    Container.Enabled = value;
                }
            }

            /// <summary>
            /// Write access to web proxy override enabled flag.</summary>
            public bool IsWebProxyOverrideEnabled { get { return ConvertVarBool(this.VarConfig["WebProxyOverrideEnabled"], false); } }

            /// <summary>
            /// Write access to variable TelContainer specific configuration map.
            /// </summary>
            /// <remarks>This is a linked part of the orignal variable TelContainer specific configuration map, which contain any variables, but not the old defined custom variables.</remarks>
            public ATStringDictionary VarConfig
            {
                get
                {
                    return m_varConfigVisible;
                }
            }


            /// <summary>
            /// Read access to line variable configuration list.
            /// </summary>
            public ATArrayList PBXLineVarConfig
            {
                get
                {
                    return Container.PBXLineVarConfig;
                }
            }

            /// <summary>
            /// Find a line variable configuration.
            /// </summary>
            public ATTVarConfigObjectSerial FindPBXLineVarConfig(ATGuid a_guid)
            {
                return Container.FindPBXLineVarConfig(a_guid);
            }


            /// <summary>
            /// Read access to line create info.
            /// </summary>
            public ATArrayList PBXLineCreateInfo
            {
                get
                {
                    return Container.PBXLineCreateInfo;
                }
            }

            /// <summary>
            /// Attach this class to a configuration container
            /// </summary>
            /// <param name="a_container"></param>
            public void Attach(ATTPBXObjectSerial a_container)
            {
                if (Container != null)
                {
                    Detach();
                }

                if (a_container == null)
                {
                    throw new ArgumentNullException();
                }

                // Attach first detaches from any earlier container, so the old container gets its
                // visible and hidden variables written back before this one is taken over. The
                // null check comes after that step, so a null argument still detaches and then
                // throws.
                Container = a_container;
                /// clear the hidden keys
                m_varConfigHidden.Clear();

                /// copy the first level of variables
                m_varConfigVisible = a_container.VarConfig.Clone();

                /// copy the pre-defined hidden keys
                Type varKeyHiddenType = typeof(TVarKeyHidden);
                // Only public static string constants of TVarKeyHidden are taken as predefined
                // hidden keys. Static fields that are not const, and non-string constants, are
                // ignored. The generic Empty classes have no fields, so for those types nothing is
                // predeclared here.
                IEnumerable<FieldInfo> varKeyHiddenConstants = varKeyHiddenType.GetFields(BindingFlags.Public | BindingFlags.Static)
                                                                               .Where(f => f.IsLiteral && f.FieldType == typeof(string));
                foreach (FieldInfo constFieldInfo in varKeyHiddenConstants)
                {
                    // The constant's value is used as the key, not the field name. This is why the
                    // VarKey constants must equal the strings stored in the configuration.
                    String key = (String)constFieldInfo.GetRawConstantValue();
                    // A declared key that is missing from the container is not added to the hidden
                    // map. Getters then fall back to their defaults until a setter writes the key.
                    if (m_varConfigVisible.ContainsKey(key))
                    {
                        m_varConfigHidden.Add(key, m_varConfigVisible[key]);
                    }
                }

                /// copy the dynamic hidden keys and remove them from the first level of variables
                ArrayList varKeyList = new ArrayList(m_varConfigHidden.Keys);
                foreach (string key in varKeyList)
                {
                    // A key for which m_funcIsHiddenKey returns true is kept only in the hidden
                    // map, and typed properties own it. A key that returns false stays visible and
                    // is dropped from the hidden map, so typed getters then return their defaults
                    // for it.
                    if (m_funcIsHiddenKey(key, m_varConfigVisible[key]))
                    {
                        m_varConfigVisible.Remove(key);
                    }
                    else
                    {
                        m_varConfigHidden.Remove(key);
                    }
                }

                /// update depended default values
                if (m_funcUpdateDefaultValues != null)
                {
                    // Default values are filled in last, after hidden and visible keys are split.
                    // Defaults written through the setters therefore land in the hidden map, and
                    // the hidden-key callbacks can already see the final split.
                    m_funcUpdateDefaultValues();
                }
            }

            /// <summary>
            /// Detach this class from a configuration container.
            /// </summary>
            /// <return>Returns the configuration container</return>
            public ATTPBXObjectSerial Detach()
            {
                if (Container == null)
                {
                    // Detach without a prior Attach throws. A second Detach after the first also
                    // throws, because Container is reset to null at the end.
                    throw new ArgumentNullException();
                }

                ATTPBXObjectSerial ret = Container;

                /// update the original configuration
                ATStringDictionary varConfigOrg = ret.VarConfig;
                // The container's map is rebuilt from scratch. A key removed from both the visible
                // and the hidden map is therefore deleted from the stored configuration.
                varConfigOrg.Clear();
                /// add the first level of configuration variables
                IDictionaryEnumerator customVarEnum = m_varConfigVisible.GetMapEnumerator();

                try
                {
                    while (customVarEnum.MoveNext())
                    {
                        string key = (string)customVarEnum.Key;
                        varConfigOrg[key] = (string)customVarEnum.Value;
                    }
                }
                finally
                {
                    // The enumerator is disposed in finally so it is released even if a cast to
                    // string fails during the copy.
                    ATCSServices.SafeDispose(customVarEnum, null);
                }

                /// add hidden configuration variables, of not overwritten
                customVarEnum = m_varConfigHidden.GetMapEnumerator();

                try
                {
                    while (customVarEnum.MoveNext())
                    {
                        string key = (string)customVarEnum.Key;
                        // Visible values are written first. A hidden value replaces a visible
                        // value with the same key only when m_funcOverwriteWithHiddenKey agrees.
                        // With the default callback the hidden value always wins.
                        if (!varConfigOrg.ContainsKey(key) || m_funcOverwriteWithHiddenKey(key, varConfigOrg[key], (string)customVarEnum.Value)  )
                        {
                            varConfigOrg[key] = (string)customVarEnum.Value;
                        }
                    }
                }
                finally
                {
                    ATCSServices.SafeDispose(customVarEnum, null);
                }

                // Container is cleared only after the write-back has succeeded. If the write-back
                // throws, the wrapper stays attached.
                Container = null;

                /// cleanup
                return ret;
            }

            protected String GetVarString(String a_key, string a_default)
            {
                // The lookup uses the hidden map only. A key kept visible by m_funcIsHiddenKey is
                // never seen here and always yields a_default.
                if (!m_varConfigHidden.ContainsKey(a_key))
                {
                    return a_default;
                }
                return m_varConfigHidden[a_key];
            }

            protected void SetVarString(String a_key, String a_value)
            {
                // Passing null removes the key instead of storing it. An empty string, by
                // contrast, is stored as a real value.
                if (a_value == null)
                {
                    m_varConfigHidden.Remove(a_key);
                    return;
                }
                m_varConfigHidden[a_key] = a_value;
            }

            protected int GetVarInt(String a_key, int a_default)
            {
                try
                {
                    // The default goes through ToString and back through Convert.ToInt32. A
                    // missing key therefore returns a_default, and an unparsable stored value also
                    // falls back to a_default through the catch.
                    return Convert.ToInt32(GetVarString(a_key, a_default.ToString()));
                }

                catch
                {
                }
                return a_default;
            }

            protected void SetVarInt(String a_key, int a_value)
            {
                SetVarString(a_key, a_value.ToString());
            }

            protected bool GetVarBool(String a_key, bool a_default)
            {
                return ConvertVarBool(GetVarString(a_key, null), a_default);
            }

            /// <summary>
            /// A value is first read as "True" or "False", then as an integer where any nonzero
            /// counts as true. For example, "1" gives true, "0" gives false, and "yes" or null
            /// gives a_default.
            /// </summary>
            private static bool ConvertVarBool(string a_value, bool a_default)
            {
                bool b;

                if (Boolean.TryParse(a_value, out b)) {
                    return b;
                }

                int i;

                if (Int32.TryParse(a_value, out i)) {
                    return 0 != i;
                }

                return a_default;
            }

            protected void SetVarBool(String a_key, bool a_value)
            {
                // The value is stored as "True" or "False" through bool.ToString, and
                // ConvertVarBool reads that back.
                SetVarString(a_key, a_value.ToString());
            }

            /// <summary>
            /// While the override flag is on, the five web proxy keys stay visible and editable in
            /// VarConfig. Every other key, and all five keys while the override is off, are hidden.
            /// </summary>
            protected bool IsWebProxyHiddenKey(string a_key, string a_value)
            {
                // IsWebProxyOverrideEnabled reads the visible map, so its result depends on
                // m_varConfigVisible being filled before the hidden keys are split.
                return !(
                    "WebProxyEnabled" == a_key ||
                    "WebProxyHost" == a_key ||
                    "WebProxyPort" == a_key ||
                    "WebProxyUserName" == a_key ||
                    "WebProxyUserPwd" == a_key) ||
                   !IsWebProxyOverrideEnabled;
            }

            /// <summary>
            /// This uses the same rule as IsWebProxyHiddenKey. With the override on, a user's proxy
            /// setting is never replaced by a hidden value on Detach.
            /// </summary>
            protected bool OverwriteWithWebProxyHiddenKey(string a_key, string a_valueCustom, string a_valueHidden)
            {
                return !(
                    "WebProxyEnabled" == a_key ||
                    "WebProxyHost" == a_key ||
                    "WebProxyPort" == a_key ||
                    "WebProxyUserName" == a_key ||
                    "WebProxyUserPwd" == a_key) ||
                   !IsWebProxyOverrideEnabled;
            }

            private ATStringDictionary m_varConfigVisible = null;

            private ATStringDictionary m_varConfigHidden = new ATStringDictionary();
            protected Action m_funcUpdateDefaultValues = null;
            /// <summary>
            /// By default every key is hidden, so VarConfig starts empty unless a subclass callback
            /// keeps some keys visible.
            /// </summary>
            protected Func<string, string, bool> m_funcIsHiddenKey = (key, value) => {
                /// default: handle any key as hidden (default is to not display any variables)
                return true;
            };
            protected Func<string, string, string, bool> m_funcOverwriteWithHiddenKey = (key, valueCustom, valueHidden) => {
                /// default: the custom variables may not overwrite the hidden ones
                return true;
            };
        }

        /// <summary>
        /// base class for all standard TelContainer type implementations
        /// </summary>
        public abstract class Default : Base<Default.Empty>
        {
            /// <summary>
            /// This class is an empty marker type. As TVarKeyHidden it declares no predefined
            /// hidden keys.
            /// </summary>
            public class Empty
            {

            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
                set
                {
                    Container.PBXType = value;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type TR87.
        /// **hidden api**
        /// </summary>
        public sealed class DefaultTR87 : Base<Default.Empty>
        {
            /// <summary>
            /// This nested type hides the outer Default in this class's scope only. The base type
            /// argument still names ATTConfigPBX.Default.Empty.
            /// </summary>
            public class Default
            {
            }

            /// <summary>
            /// ctor that setup the needed configuration for the TR87 PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public DefaultTR87(ATTPBXObjectSerial a_container)
            {
                // Unlike the other wrappers, this constructor sets no PBX type and no defaults.
                Attach(a_container);
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }

                set
                {
                    Container.PBXType = value;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string SIPDefaultProxy
            {
                get
                {
                    return Container.HostIPAddress;
                }

                set
                {
                    Container.HostIPAddress = value;
                }
            }
        }


        /// <summary>
        /// This class implements the TelContainer type HiPath3000.
        /// **hidden api**
        /// </summary>
        public sealed class Hipath3000 : Base<Default.Empty>
        {
            public class Default
            {
                public const int Port = 7001;
            }

            /// <summary>
            /// ctor that setup the needed configuration for the HiPath3k PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public Hipath3000(ATTPBXObjectSerial a_container)
            {
                // Callbacks must be assigned before Attach, because Attach calls
                // m_funcUpdateDefaultValues at its end.
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                // The PBX type is forced after Attach, so it overrides whatever type the container
                // carried.
                Container.PBXType = ATTPBXType.HiPath3000;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                // Zero stands for an unset port, so only zero is replaced with 7001. Any other
                // stored value, including a negative one, is kept.
                if (this.Port == 0)
                {
                    this.Port = Default.Port;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type OpenScape.
        /// **hidden api**
        /// </summary>
        public sealed class OpenScape : Base<Default.Empty>
        {
            public class Default
            {
                public const int Port = 1040;
            }

            /// <summary>
            /// ctor that setup the needed configuration for the OpenScape PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public OpenScape(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.OpenScape;
            }


            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                // Zero stands for an unset port and is replaced with 1040.
                if (this.Port == 0)
                {
                    this.Port = Default.Port;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type OpenScapeOffice.
        /// **hidden api**
        /// </summary>
        public sealed class OpenScapeOffice : Base<Default.Empty>
        {
            public class Default
            {
                public const int Port = 8800;
            }

            /// <summary>
            /// ctor that setup the needed configuration for the OpenScape office PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public OpenScapeOffice(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.OpenScapeOffice;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                // Zero stands for an unset port and is replaced with 8800.
                if (this.Port == 0)
                {
                    this.Port = Default.Port;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type MXP.
        /// **hidden api**
        /// </summary>
        public sealed class MXP : Base<MXP.VarKey>
        {
            public class Default
            {
                public const int LocalPort = 2341;
                public const string LocalIPAddress = "0.0.0.0";
                public const int CryptoVersion = 1;
                public const int CertExpirationDays = 10;
                public const int ProxyPort = 2340;
            }

            public class VarKey
            {
                public const string MXPProxyHost = "MXPProxyHost";
                public const string MXPProxyPort = "MXPProxyPort";
                public const string MXPPublicIP = "MXPPublicIP";
                public const string MXPPublicPort = "MXPPublicPort";
                public const string MXPAsymmetricKey = "MXPAsymmetricKey";
                public const string MXPMinCryptoVersion = "MXPMinCryptoVersion";
                public const string MXPWebLauncherURL = "MXPWebLauncherURL";
                public const string CertWLANConnect = "CertWLANConnect";
                public const string CertWLANPort = "CertWLANPort";
                public const string CertUMTSConnect = "CertUMTSConnect";
                public const string CertUMTSPort = "CertUMTSPort";
                public const string CertProviderInfo = "CertProviderInfo";
                public const string CertCryptoVersion = "CertCryptoVersion";
                public const string CertClientDownload = "CertClientDownload";
                public const string CertExpirationDays = "CertExpirationDays";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the MXP PBX implementation type
            /// </summary>
            /// <param name="a_container"></param>
            public MXP(ATTPBXObjectSerial a_container)
            {
                m_funcIsHiddenKey = this.IsHiddenKey;
                m_funcOverwriteWithHiddenKey = this.OverwriteWithHiddenKey;
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.MXP;
            }


            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (this.Guid.IsEmptyGuid)
                {
                    this.LocalIPAddress = Default.LocalIPAddress;
                }
                // Each port getter already returns its default when the key is missing. The checks
                // here catch a key that was explicitly stored as "0", and the setters then persist
                // the default into the hidden map.
                if (this.LocalPort == 0)
                {
                    this.LocalPort = Default.LocalPort;
                }
                if (this.PublicPort == 0)
                {
                    // The public port defaults to the local port constant 2341, not the proxy port
                    // 2340.
                    this.PublicPort = Default.LocalPort;
                }
                if (this.ProxyPort == 0)
                {
                    this.ProxyPort = Default.ProxyPort;
                }
                // A stored empty string is returned as such by the getter rather than the default,
                // so it is replaced here.
                if (string.IsNullOrEmpty(this.PublicIPAddress))
                {
                    this.PublicIPAddress = Default.LocalIPAddress;
                }
                if (this.MinCryptoVersion == 0)
                {
                    this.MinCryptoVersion = Default.CryptoVersion;
                }
                if (this.CertCryptoVersion == 0)
                {
                    this.CertCryptoVersion = Default.CryptoVersion;
                }
                string hostName = "";
                try
                {
                    // The local host name is the fallback for the WLAN and UMTS connect hosts. If
                    // the lookup fails, the fallback becomes empty and those fields stay empty.
                    hostName = System.Net.Dns.GetHostName();
                }
                catch
                {
                    hostName = "";
                }
                if (string.IsNullOrEmpty(this.CertWLANConnect))
                {
                    this.CertWLANConnect = hostName;
                }
                if (string.IsNullOrEmpty(this.CertUMTSConnect))
                {
                    this.CertUMTSConnect = hostName;
                }
            }

            private bool IsHiddenKey(string a_key, string a_value)
            {
                // An asymmetric key given as a "file:" reference stays visible, so it can be
                // edited as a path. An inline key stays hidden.
                if (VarKey.MXPAsymmetricKey == a_key)
                {
                    if (!string.IsNullOrEmpty(a_value) && a_value.StartsWith("file:"))
                    {
                        return false;
                    }
                }

                return true;
            }

            private bool OverwriteWithHiddenKey(string a_key, string a_valueCustom, string a_valueHidden)
            {
                // On Detach, a visible "file:" reference is kept, not replaced by the hidden key
                // value.
                if (VarKey.MXPAsymmetricKey == a_key)
                {
                    if (!string.IsNullOrEmpty(a_valueCustom) && a_valueCustom.StartsWith("file:"))
                    {
                        return false;
                    }
                }

                return true;
            }

            /// <summary>
            /// Write access to MXP local adapter.
            /// </summary>
            public string LocalIPAddress
            {
                get
                {
                    // The MXP local address is stored in the container's HostIPAddress and not in
                    // a variable.
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to MXP local port.
            /// </summary>
            public int LocalPort
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to MXP proxy adapter.
            /// </summary>
            public string ProxyIPAddress
            {
                get
                {
                    return GetVarString(VarKey.MXPProxyHost, "");
                }
                set
                {
                    SetVarString(VarKey.MXPProxyHost, value);
                }
            }

            /// <summary>
            /// Write access to MXP proxy port.
            /// </summary>
            public int ProxyPort
            {
                get
                {
                    return GetVarInt(VarKey.MXPProxyPort, Default.ProxyPort);
                }
                set
                {
                    SetVarInt(VarKey.MXPProxyPort, value);
                }
            }

            /// <summary>
            /// Write access to MXP local adapter.
            /// </summary>
            public string PublicIPAddress
            {
                get
                {
                    return GetVarString(VarKey.MXPPublicIP, Default.LocalIPAddress);
                }
                set
                {
                    SetVarString(VarKey.MXPPublicIP, value);
                }
            }

            /// <summary>
            /// Write access to MXP local port.
            /// </summary>
            public int PublicPort
            {
                get
                {
                    return GetVarInt(VarKey.MXPPublicPort, Default.LocalPort);
                }
                set
                {
                    SetVarInt(VarKey.MXPPublicPort, value);
                }
            }

            /// <summary>
            /// Write access to MXP asymmetric key.
            /// </summary>
            public string AsymmetricKey
            {
                get
                {
                    return GetVarString(VarKey.MXPAsymmetricKey, "");
                }
                set
                {
                    SetVarString(VarKey.MXPAsymmetricKey, value);
                }
            }

            /// <summary>
            /// Write access to MXP min crypto version.
            /// </summary>
            public int MinCryptoVersion
            {
                get
                {
                    return GetVarInt(VarKey.MXPMinCryptoVersion, 0);
                }
                set
                {
                    SetVarInt(VarKey.MXPMinCryptoVersion, value);
                }
            }

            /// <summary>
            /// Write access to provider WLAN host address.
            /// </summary>
            public string CertWLANConnect
            {
                get
                {
                    return GetVarString(VarKey.CertWLANConnect, "");
                }
                set
                {
                    SetVarString(VarKey.CertWLANConnect, value);
                }
            }

            /// <summary>
            /// Write access to provider WLAN port.
            /// </summary>
            public int CertWLANPort
            {
                get
                {
                    return GetVarInt(VarKey.CertWLANPort, Default.LocalPort);
                }
                set
                {
                    SetVarInt(VarKey.CertWLANPort, value);
                }
            }

            /// <summary>
            /// Write access to provider UMTS host address.
            /// </summary>
            public string CertUMTSConnect
            {
                get
                {
                    return GetVarString(VarKey.CertUMTSConnect, "");
                }
                set
                {
                    SetVarString(VarKey.CertUMTSConnect, value);
                }
            }

            /// <summary>
            /// Write access to provider UMTS port.
            /// </summary>
            public int CertUMTSPort
            {
                get
                {
                    return GetVarInt(VarKey.CertUMTSPort, Default.LocalPort);
                }
                set
                {
                    SetVarInt(VarKey.CertUMTSPort, value);
                }
            }

            /// <summary>
            /// Write access to provider info.
            /// </summary>
            public string CertProviderInfo
            {
                get
                {
                    return GetVarString(VarKey.CertProviderInfo, "");
                }
                set
                {
                    SetVarString(VarKey.CertProviderInfo, value);
                }
            }

            /// <summary>
            /// Write access to crypto version.
            /// </summary>
            public int CertCryptoVersion
            {
                get
                {
                    return GetVarInt(VarKey.CertCryptoVersion, 0);
                }
                set
                {
                    SetVarInt(VarKey.CertCryptoVersion, value);
                }
            }

            /// <summary>
            /// Write access to client download.
            /// </summary>
            public string CertClientDownload
            {
                get
                {
                    return GetVarString(VarKey.CertClientDownload, "");
                }
                set
                {
                    SetVarString(VarKey.CertClientDownload, value);
                }
            }

            /// <summary>
            /// Write access to cert. expiration days.
            /// </summary>
            public int CertExpirationDays
            {
                get
                {
                    return GetVarInt(VarKey.CertExpirationDays, Default.CertExpirationDays);
                }
                set
                {
                    SetVarInt(VarKey.CertExpirationDays, value);
                }
            }

            public string MXPWebLauncherURL
            {
                get
                {
                    return GetVarString(VarKey.MXPWebLauncherURL, "");
                }
                set
                {
                    SetVarString(VarKey.MXPWebLauncherURL, value);
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type Cisco.
        /// **hidden api**
        /// </summary>
        public sealed class Cisco : Base<Cisco.VarKey>
        {
            public class Default
            {
                public const String SIPDefaultPort = "5060";
                public const String SIPPort = "5062";
                public const String SIPLocal = "sip:CTIServer@*:{port};transport=udp,tcp";
                public const String SIPLocalTemplate = "sip:CTIServer@<binding>;transport=udp,tcp";
                public const String SIPProxyTemplate = "sip:{extension}@<binding>";
                /// special domain as place holder
                public const String SIPDomain = "{localhost_ip}";
            }

            public class VarKey
            {
                public const String SIPPort = "SIPPort";
                public const String SIPLocal = "SIPLocal";
                public const String SIPDomain = "SIPDomain";
                public const String AXLHost = "AXLHost";
                public const String AXLUser = "AXLUser";
                public const String AXLPwd = "AXLPwd";
                public const String AXLFlags = "AXLFlags";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the Cisco PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public Cisco(ATTPBXObjectSerial a_container)
            {
                m_funcIsHiddenKey = this.IsHiddenKey;
                m_funcOverwriteWithHiddenKey = this.OverwriteWithHiddenKey;
                Attach(a_container);
                Container.PBXType = ATTPBXType.Cisco;
            }


            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write/read access to custom SIP proxy URI.
            /// </summary>
            public String SIPProxyCustom
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Read access if the SIP proxy uri is customized.
            /// </summary>
            public bool IsSIPProxyCustom
            {
                get
                {
                    // A non-empty proxy value that does not match the
                    // "sip:{extension}@host[:port]" form counts as custom. Host and port then read
                    // as null.
                    return (!String.IsNullOrEmpty(this.SIPProxyCustom)) &&
                           (null == this.SIPProxyURI);
                }
            }

            /// <summary>
            /// Write/read access to SIP proxy host value.
            /// </summary>
            public String SIPProxyHost
            {
                get
                {
                    ATUri uri = this.SIPProxyURI;
                    if (null != uri)
                    {
                        return uri.Host;
                    }
                    return null;
                }
                set
                {
                    // The port is read before the host changes, so an existing port is carried
                    // over into the rebuilt URI.
                    String port = this.SIPProxyPort;
                    if (String.IsNullOrEmpty(value))
                    {
                        this.SIPProxyCustom = "";
                        return;
                    }
                    if (String.IsNullOrEmpty(port))
                    {
                        this.SIPProxyCustom = "sip:{extension}@" + value;
                        return;
                    }

                    this.SIPProxyCustom = "sip:{extension}@" + value + ":" + port;
                }
            }

            /// <summary>
            /// Write/read access to SIP proxy port value.
            /// </summary>
            public String SIPProxyPort
            {
                get
                {
                    ATUri uri = this.SIPProxyURI;
                    if (null != uri)
                    {
                        return uri.PortString;
                    }
                    return null;
                }
                set
                {
                    String host = this.SIPProxyHost;
                    // When the current value has no parsable host, setting the port does nothing.
                    // The assignment to host has no effect, since the method returns at once.
                    if (String.IsNullOrEmpty(host))
                    {
                        host = "{}";
                        return;
                    }
                    if (String.IsNullOrEmpty(value))
                    {
                        this.SIPProxyCustom = "sip:{extension}@" + host;
                        return;
                    }

                    this.SIPProxyCustom = "sip:{extension}@" + host + ":" + value;
                }
            }

            /// <summary>
            /// Read access to internal SIP proxy uri
            /// </summary>
            private ATUri SIPProxyURI
            {
                get
                {
                    ATUri uri = new ATUri(this.SIPProxyCustom);
                    // Only URIs with the {extension} placeholder user and no parameters are
                    // treated as the simple form.
                    if ((uri.IsValid) &&
                        ("{extension}" == uri.UserInfo) &&
                        (0 == uri.Parameter.Length))
                    {
                        return uri;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Write/read access to local custom SIP uri.
            /// </summary>
            public String SIPLocalCustom
            {
                get
                {
                    return GetVarString(VarKey.SIPLocal, Default.SIPLocal);
                }
                set
                {
                    SetVarString(VarKey.SIPLocal, value);
                }
            }

            /// <summary>
            /// Read access if the SIP local uri is customized.
            /// </summary>
            public bool IsSIPLocalCustom
            {
                get
                {
                    return (!String.IsNullOrEmpty(this.SIPLocalCustom)) &&
                           (null == this.SIPLocalURI);
                }
            }

            /// <summary>
            /// Write/read access to local host value.
            /// </summary>
            public String SIPLocalHost
            {
                get
                {
                    ATUri uri = this.SIPLocalURI;
                    if (null != uri)
                    {
                        // The placeholder host {domain} is resolved through the SIPDomain
                        // variable, and the wildcard * is reported as 0.0.0.0.
                        if ("{domain}" == uri.Host)
                        {
                            return GetVarString(VarKey.SIPDomain, "0.0.0.0");
                        }
                        if ("*" == uri.Host)
                        {
                            return "0.0.0.0";
                        }
                        return uri.Host;
                    }
                    return null;
                }
                set
                {
                    if (String.IsNullOrEmpty(value) ||
                        ("*" == value) ||
                        ("0.0.0.0" == value))
                    {
                        this.SIPLocalCustom = null;
                        this.SetVarString(VarKey.SIPDomain, null);
                        // An empty port only writes the 5062 default when no port is stored yet.
                        // An existing port is kept.
                        this.SIPLocalPort = "";
                        return;
                    }

                    // A specific host is stored as the SIPDomain variable behind the {domain}
                    // placeholder, so the URI template itself stays in the simple form.
                    this.SIPLocalCustom = "sip:CTIServer@{domain}:{port};transport=udp,tcp";
                    this.SetVarString(VarKey.SIPDomain, value);
                    this.SIPLocalPort = "";
                }
            }

            /// <summary>
            /// Write/read access to local port value.
            /// </summary>
            public String SIPLocalPort
            {
                get
                {
                    return GetVarString(VarKey.SIPPort, Default.SIPPort);
                }
                set
                {
                    /// custom set the port overload the hidden api
                    if (null == value)
                    {
                        // Null removes the key. The empty-string case below is treated differently
                        // and fills in the default.
                        SetVarString(VarKey.SIPPort, value);
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(value))
                        {
                            if (String.IsNullOrEmpty(GetVarString(VarKey.SIPPort, null)))
                            {
                                /// if PORT was not set in configuration, the var value will be set with the default port
                                SetVarString(VarKey.SIPPort, Default.SIPPort);
                            }
                            /// else do nothing
                        }
                        else {
                            SetVarString(VarKey.SIPPort, value);
                        }
                    }
                }
            }

            /// <summary>
            /// Read access to internal SIP local uri
            /// </summary>
            private ATUri SIPLocalURI
            {
                get
                {
                    ATUri uri = new ATUri(this.SIPLocalCustom);
                    // This URI is the simple form only with user CTIServer, a host of * or
                    // {domain}, the {port} placeholder, and exactly ";transport=udp,tcp" as the
                    // parameter.
                    if (uri.IsValid && ("CTIServer" == uri.UserInfo))
                    {
                        if (
                            ("*" == uri.Host) ||
                            ("{domain}" == uri.Host)
                            )
                        {
                            if (
                                ("{port}" == uri.PortString) &&
                                (";transport=udp,tcp" == uri.Parameter)
                                )
                            {
                                return uri;
                            }
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Write access to AXLHost
            /// </summary>
            public string AXLHost
            {
                get
                {
                    return GetVarString(VarKey.AXLHost, "");
                }
                set
                {
                    SetVarString(VarKey.AXLHost, value);
                }
            }


            /// <summary>
            /// Write access to AXLUser
            /// </summary>
            public string AXLUser
            {
                get
                {
                    return GetVarString(VarKey.AXLUser, "");
                }
                set
                {
                    SetVarString(VarKey.AXLUser, value);
                }
            }


            /// <summary>
            /// Write access to AXLPwd
            /// </summary>
            public string AXLPwd
            {
                get
                {
                    return GetVarString(VarKey.AXLPwd, "");
                }
                set
                {
                    SetVarString(VarKey.AXLPwd, value);
                }
            }


            /// <summary>
            /// Write access to SSL flag
            /// </summary>
            public bool AXLSSL
            {
                get
                {
                    // SSL is bit 0 of AXLFlags. The other bits are kept when this flag is toggled.
                    // For example, flags 6 with SSL set to true becomes 7.
                    return 0 != (GetVarInt(VarKey.AXLFlags, 0) & 0x1);
                }
                set
                {
                    int AXLFlags = GetVarInt(VarKey.AXLFlags, 0);
                    SetVarInt(VarKey.AXLFlags, value ? (AXLFlags | 0x1) : (AXLFlags & ~0x1));
                }
            }

            private bool IsHiddenKey(string a_key, string a_value)
            {
                // While the local SIP URI is in the simple form, the port and domain are hidden
                // and are edited through the typed properties. When it is custom, they stay
                // visible.
                if (VarKey.SIPPort == a_key ||
                    VarKey.SIPDomain == a_key)
                {
                    return !this.IsSIPLocalCustom;
                }

                return true;
            }

            private bool OverwriteWithHiddenKey(string a_key, string a_valueCustom, string a_valueHidden)
            {
                if (VarKey.SIPPort == a_key ||
                    VarKey.SIPDomain == a_key)
                {
                    return !this.IsSIPLocalCustom;
                }

                return true;
            }
        }

        /// <summary>
        /// This class implements the TelContainer type AlcateOXE .
        /// **hidden api**
        /// </summary>
        public sealed class AlcateOXE : Base<AlcateOXE.VarKey>
        {
            public class Default
            {
                public const int TerminalDefaultPort = 23;
                public const int Port = 2555;
            }

            /// <summary>
            /// VarKeys 
            /// </summary>
            public class VarKey
            {
                public const string TerminalHost = "TerminalHost";
                public const string TerminalPort = "TerminalPort";
                public const string TerminalUser = "TerminalUser";
                public const string TerminalPwd = "TerminalPwd";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the AlcateOXE PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public AlcateOXE(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.AlcatelOXE;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to terminal host.
            /// </summary>
            public string TerminalHost
            {
                get
                {
                    return GetVarString(VarKey.TerminalHost, "");
                }
                set
                {
                    SetVarString(VarKey.TerminalHost, value);
                }
            }

            /// <summary>
            /// Write access to terminal port.
            /// </summary>
            public int TerminalPort
            {
                get
                {
                    // The getter defaults to port 23. UpdateDefaultValues replaces a stored 0 with
                    // the same value.
                    return GetVarInt(VarKey.TerminalPort, Default.TerminalDefaultPort);
                }
                set
                {
                    SetVarInt(VarKey.TerminalPort, value);
                }
            }

            /// <summary>
            /// Write access to terminal user.
            /// </summary>
            public string TerminalUser
            {
                get
                {
                    return GetVarString(VarKey.TerminalUser, "");
                }
                set
                {
                    SetVarString(VarKey.TerminalUser, value);
                }
            }

            /// <summary>
            /// Write access to terminal password.
            /// </summary>
            public string TerminalPwd
            {
                get
                {
                    return GetVarString(VarKey.TerminalPwd, "");
                }
                set
                {
                    SetVarString(VarKey.TerminalPwd, value);
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (this.TerminalPort == 0)
                {
                    this.TerminalPort = Default.TerminalDefaultPort;
                }
                if (this.Port == 0)
                {
                    this.Port = Default.Port;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type GaldeviaDMCC .
        /// **hidden api**
        /// </summary>
        public sealed class GaldeviaDMCC : Base<GaldeviaDMCC.VarKey>
        {
            public class Default
            {
                public const int Port = 4721;
            }

            /// <summary>
            /// VarKeys 
            /// </summary>
            public class VarKey
            {
                public const string GaldeviaSwitchName = "GaldeviaSwitchName";
                public const string GaldeviaUser = "GaldeviaUser";
                public const string GaldeviaPwd = "GaldeviaPwd";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the GaldeviaDMCC PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public GaldeviaDMCC(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.GaldeviaDMCC;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to user.
            /// </summary>
            public string GaldeviaUser
            {
                get
                {
                    return GetVarString(VarKey.GaldeviaUser, "");
                }
                set
                {
                    SetVarString(VarKey.GaldeviaUser, value);
                }
            }

            /// <summary>
            /// Write access to password.
            /// </summary>
            public string GaldeviaPwd
            {
                get
                {
                    return GetVarString(VarKey.GaldeviaPwd, "");
                }
                set
                {
                    SetVarString(VarKey.GaldeviaPwd, value);
                }
            }

            /// <summary>
            /// Write access to switch name.
            /// </summary>
            public string GaldeviaSwitchName
            {
                get
                {
                    return GetVarString(VarKey.GaldeviaSwitchName, "");
                }
                set
                {
                    SetVarString(VarKey.GaldeviaSwitchName, value);
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (this.Port == 0)
                {
                    this.Port = Default.Port;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type with simple user/password.</summary>
        /// <remarks>This is a TelContainer implementation template for derived classes.</remarks>
        public sealed class DefaultUserPwd : Base<DefaultUserPwd.VarKey>
        {
            /// <summary>
            /// VarKeys 
            /// </summary>
            public class VarKey
            {
                public const string User = "User";
                public const string Pwd = "Pwd";
                public const string HicomUser = "HicomUser";
                public const string HicomPwd = "HicomPwd";
                public const string BSAuthenticationName = "BSAuthenticationName";
                public const string BSAuthenticationPwd = "BSAuthenticationPwd";
            }

            public class Default
            {
                public class OpenScapeBusiness
                {
                    public const int Port = 8800;
                }
            }

            /// <summary>
            /// ctor that setup the needed configuration for the TelesC5 PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public DefaultUserPwd(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
                set
                {
                    Container.PBXType = value;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to user.
            /// </summary>
            public string User
            {
                get
                {
                    return GetVarString(UserKey, "");
                }
                set
                {
                    SetVarString(UserKey, value);
                }
            }

            /// <summary>
            /// Write access to password.
            /// </summary>
            public string Pwd
            {
                get
                {
                    return GetVarString(PwdKey, "");
                }
                set
                {
                    SetVarString(PwdKey, value);
                }
            }



            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (this.Port == 0)
                {
                    // The default port depends on the PBX type the container already holds, so the
                    // PBX type must be set before Attach for it to count.
                    this.Port = ATTPBXObjectSerial.DefaultPort(this.PBXType);
                }
            }

            private string UserKey
            {
                get
                {
                    // The variable holding the user depends on the current PBX type. Changing
                    // PBXType afterwards makes User and Pwd read different keys, while the old
                    // values stay stored.
                    switch (PBXType)
                    {
                        case ATTPBXType.HiPath3000:
                        case ATTPBXType.OpenScapeOffice:
                        case ATTPBXType.OpenScapeBusiness:
                            return VarKey.HicomUser;
                        case ATTPBXType.BroadWorks:
                        case ATTPBXType.BroadCloud:
                        case ATTPBXType.BroadsoftDLAN:
                            return VarKey.BSAuthenticationName;
                        default:
                            return VarKey.User;
                    }
                }
            }

            private string PwdKey {
                get {
                    switch (PBXType)
                    {
                        case ATTPBXType.HiPath3000:
                        case ATTPBXType.OpenScapeOffice:
                        case ATTPBXType.OpenScapeBusiness:
                            return VarKey.HicomPwd;
                        case ATTPBXType.BroadWorks:
                        case ATTPBXType.BroadCloud:
                        case ATTPBXType.BroadsoftDLAN:
                            return VarKey.BSAuthenticationPwd;
                        default:
                            return VarKey.Pwd;
                    }
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type TelesC5.
        /// **hidden api**
        /// </summary>
        public sealed class TelesC5 : Base<TelesC5.VarKey>
        {
            public class Default
            {
                public const String SIPDefaultPort = "5075";
                public const String SIPPort = "5062";
                public const String SIPLocal = "sip:CTIServer@{domain}:{port};transport=tcp";
                public const String SIPLocalTemplate = "sip:CTIServer@<binding>;transport=tcp";
                /// may contain unnecessary parameters.
                public const String SIPProxyTemplate = "sip:<user>@<domain>:<binding_port>;maddr=<binding_ip>";
            }

            public class VarKey
            {
                public const String SIPPort = "SIPPort";
                public const String SIPLocal = "SIPLocal";
                public const String SIPDomain = "SIPDomain";
                public const String SIPDefaultAuthenticate = "SIPDefaultAuthenticate";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the TelesC5 PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public TelesC5(ATTPBXObjectSerial a_container)
            {
                m_funcIsHiddenKey = this.IsHiddenKey;
                m_funcOverwriteWithHiddenKey = this.OverwriteWithHiddenKey;
                Attach(a_container);
                Container.PBXType = ATTPBXType.TelesC5;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write/read access to custom SIP proxy URI.
            /// </summary>
            public String SIPProxyCustom
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Read access if the SIP proxy uri is customized.
            /// </summary>
            public bool IsSIPProxyCustom
            {
                get
                {
                    return
                        (!String.IsNullOrEmpty(this.SIPProxyCustom)) &&
                        (null == this.SIPProxyURI);
                }
            }

            /// <summary>
            /// Write/read access if SIP proxy should be secure or not.
            /// </summary>
            public bool SIPProxySecure
            {
                get
                {
                    if (String.IsNullOrEmpty(this.SIPProxyCustom))
                    {
                        return false;
                    }
                    // The proxy is treated as secure only when its scheme is exactly "sips:".
                    // Setting the flag on an empty proxy value changes nothing.
                    return this.SIPProxyCustom.StartsWith("sips:");
                }
                set
                {
                    if (String.IsNullOrEmpty(this.SIPProxyCustom))
                    {
                        return;
                    }
                    if (value && this.SIPProxyCustom.StartsWith("sip:"))
                    {
                        // The scheme is swapped in place. For example, "sip:a@b" becomes
                        // "sips:a@b" after skipping the four characters of "sip:".
                        this.SIPProxyCustom = "sips:" + this.SIPProxyCustom.Substring(4);
                    }
                    else if (!value && this.SIPProxyCustom.StartsWith("sips:"))
                    {
                        this.SIPProxyCustom = "sip:" + this.SIPProxyCustom.Substring(5);
                    }
                }
            }

            private string SIPProxyUri {
                get
                {
                    if (!this.SIPProxySecure) {
                        return "sip:";
                    }
                    return "sips:";
                }
            }

            /// <summary>
            /// Write/read access to SIP proxy host value.
            /// </summary>
            public String SIPProxyHost
            {
                get
                {
                    ATUri uri = this.SIPProxyURI;
                    if (null != uri)
                    {
                        // For TelesC5, the proxy host is carried in the maddr parameter, and the
                        // URI host is the authentication domain.
                        return uri.GetParameter("maddr");
                    }
                    return null;
                }
                set
                {
                    // The port is read before the URI is rebuilt, so it is kept. Both user and
                    // domain come from the Digest authentication string.
                    String port = this.SIPProxyPort;
                    if (String.IsNullOrEmpty(value))
                    {
                        this.SIPProxyCustom = "";
                        return;
                    }
                    if (String.IsNullOrEmpty(port))
                    {
                        this.SIPProxyCustom = this.SIPProxyUri + this.SIPAuthenticateUserUser + "@" + this.SIPAuthenticateUserDomain
                                            + ";transport=tcp;maddr=" + value;
                        return;
                    }

                    this.SIPProxyCustom = this.SIPProxyUri + this.SIPAuthenticateUserUser + "@" + this.SIPAuthenticateUserDomain + ":" + port
                                        + ";transport=tcp;maddr=" + value;
                }
            }

            /// <summary>
            /// Write/read access to SIP proxy port value.
            /// </summary>
            public String SIPProxyPort
            {
                get
                {
                    ATUri uri = this.SIPProxyURI;
                    if (null != uri)
                    {
                        return uri.PortString;
                    }
                    return null;
                }
                set
                {
                    String host = this.SIPProxyHost;
                    // When no maddr host can be read, setting the port does nothing.
                    if (String.IsNullOrEmpty(host))
                    {
                        host = "";
                        return;
                    }
                    if (String.IsNullOrEmpty(value))
                    {
                        this.SIPProxyCustom = this.SIPProxyUri + this.SIPAuthenticateUserUser + "@" + this.SIPAuthenticateUserDomain + 
                                              ";transport=tcp;maddr=" + host;
                        return;
                    }

                    this.SIPProxyCustom = this.SIPProxyUri + this.SIPAuthenticateUserUser + "@" + this.SIPAuthenticateUserDomain + ":" + 
                                          value + ";transport=tcp;maddr=" + host;
                }
            }

            /// <summary>
            /// Read access to internal SIP proxy uri
            /// </summary>
            private ATUri SIPProxyURI
            {
                get
                {
                    ATUri uri = new ATUri(this.SIPProxyCustom);
                    // The URI is the simple form only when its host equals the authentication
                    // domain, maddr is present and transport is tcp. Other parameters may be
                    // present. Changing the authentication domain can therefore turn an existing
                    // proxy value into a custom one.
                    if ((uri.IsValid) &&
                        /// can contain other parameters
                        (this.SIPAuthenticateUserDomain == uri.Host) && (null != uri.GetParameter("maddr")) && ("tcp" == uri.GetParameter("transport", "")))
                    {
                        return uri;
                    }
                    return null;
                }
            }

            /// <summary>
            /// Write/read access to local custom SIP uri.
            /// </summary>
            public String SIPLocalCustom
            {
                get
                {
                    return GetVarString(VarKey.SIPLocal, Default.SIPLocal);
                }
                set
                {
                    SetVarString(VarKey.SIPLocal, value);
                }
            }

            /// <summary>
            /// Read access if the SIP local uri is customized.
            /// </summary>
            public bool IsSIPLocalCustom
            {
                get
                {
                    return (!String.IsNullOrEmpty(this.SIPLocalCustom)) &&
                           (null == this.SIPLocalURI);
                }
            }

            /// <summary>
            /// Write/read access to local host value.
            /// </summary>
            public String SIPLocalHost
            {
                get
                {
                    ATUri uri = this.SIPLocalURI;
                    if (null != uri)
                    {
                        if ("{domain}" == uri.Host)
                        {
                            return GetVarString(VarKey.SIPDomain, "0.0.0.0");
                        }
                        if ("*" == uri.Host)
                        {
                            return "0.0.0.0";
                        }
                        return uri.Host;
                    }
                    return null;
                }
                set
                {
                    if (String.IsNullOrEmpty(value) ||
                        ("*" == value) ||
                        ("0.0.0.0" == value))
                    {
                        this.SIPLocalCustom = null;
                        this.SetVarString(VarKey.SIPDomain, null);
                        this.SIPLocalPort = "";
                        return;
                    }

                    this.SIPLocalCustom = "sip:CTIServer@{domain}:{port};transport=tcp";
                    this.SetVarString(VarKey.SIPDomain, value);
                    this.SIPLocalPort = "";
                }
            }

            /// <summary>
            /// Write/read access to local port value.
            /// </summary>
            public String SIPLocalPort
            {
                get
                {
                    return GetVarString(VarKey.SIPPort, Default.SIPPort);
                }
                set
                {
                    /// custom set the port overload the hidden api
                    if (null == value)
                    {
                        SetVarString(VarKey.SIPPort, value);
                    }
                    else
                    {
                        if (String.IsNullOrEmpty(value))
                        {
                            if (String.IsNullOrEmpty(GetVarString(VarKey.SIPPort, null)))
                            {
                                /// if PORT was not set in configuration, the var value will be set with the default port
                                SetVarString(VarKey.SIPPort, Default.SIPPort);
                            }
                            /// else do nothing
                        }
                        else {
                            SetVarString(VarKey.SIPPort, value);
                        }
                    }
                }
            }

            /// <summary>
            /// Read access to internal SIP local uri
            /// </summary>
            private ATUri SIPLocalURI
            {
                get
                {
                    ATUri uri = new ATUri(this.SIPLocalCustom);
                    if (uri.IsValid && ("CTIServer" == uri.UserInfo))
                    {
                        if (
                            ("*" == uri.Host) ||
                            ("{domain}" == uri.Host)
                            )
                        {
                            // The simple form requires exactly ";transport=tcp" as the parameter,
                            // unlike the udp,tcp form used for Cisco.
                            if (
                                ("{port}" == uri.PortString) &&
                                (";transport=tcp" == uri.Parameter)
                                )
                            {
                                return uri;
                            }
                        }
                    }
                    return null;
                }
            }

            /// <summary>
            /// Write/read access to SIP default authenticate.
            /// </summary>
            public string SIPAuthenticateCustom
            {
                get
                {
                    return GetVarString(VarKey.SIPDefaultAuthenticate, "");
                }
                set
                {
                    SetVarString(VarKey.SIPDefaultAuthenticate, value);
                }
            }

            /// <summary>
            /// Read access to check if SIPAuthentication must be modified with user/pwd
            /// </summary>
            public bool IsSIPAuthenticateCustom {
                get {
                    // An empty authentication string is not custom, so the user and password
                    // setters may build a new one.
                    if (String.IsNullOrEmpty(this.SIPAuthenticateCustom)) {
                        return false;
                    }
                    String[] auth_domain_user_pwd;
                    // Any value that does not split into exactly four colon-separated parts, or
                    // whose scheme is not "Digest", is custom. The user and password setters then
                    // leave it unchanged.
                    if (!ParseAuthenticate(out auth_domain_user_pwd)) {
                        return true;
                    }
                    if ("Digest" != auth_domain_user_pwd[0])
                    {
                        return true;
                    }
                    return false;
                }
            }

            /// <summary>
            /// Read access to SIPAuthenticate domain
            /// </summary>
            private string SIPAuthenticateUserDomain
            {
                get
                {
                    String[] auth_domain_user_pwd;
                    if (!ParseAuthenticate(out auth_domain_user_pwd))
                    {
                        return "";
                    }
                    return auth_domain_user_pwd[1];
                }
            }

            /// <summary>
            /// Read access to SIPAuthenticate user
            /// </summary>
            private string SIPAuthenticateUserUser
            {
                get
                {
                    String[] auth_domain_user_pwd;
                    if (!ParseAuthenticate(out auth_domain_user_pwd))
                    {
                        return "";
                    }
                    return auth_domain_user_pwd[2];
                }
            }

            /// <summary>
            /// Write/read access to SIPAuthenticate user.
            /// </summary>
            public string SIPAuthenticateUser
            {
                get
                {
                    String[] auth_domain_user_pwd;
                    if (!ParseAuthenticate(out auth_domain_user_pwd))
                    {
                        return null;
                    }
                    // The result is returned as user@domain. For example, Digest:"d":u:p reads as
                    // "u@d".
                    return auth_domain_user_pwd[2] + "@" + auth_domain_user_pwd[1];
                }
                set
                {
                    // A custom authentication string is never overwritten by this setter.
                    if (IsSIPAuthenticateCustom)
                    {
                        return;
                    }
                    if (value == null)
                    {
                        value = "";
                    }

                    String user = "";
                    String domain = "";
                    // The input is split at the first '@'. An input of "@d" gives an empty user,
                    // and "u@" gives an empty domain. Without an '@', the whole value is the user.
                    int at = value.IndexOf('@');
                    if (at < 0)
                    {
                        user = value;
                    }
                    else
                    {
                        if (0 < at) user = value.Substring(0, at);
                        if (at < (value.Length - 1)) domain = value.Substring(at + 1);
                    }

                    // The password is read before the string is rebuilt, so it is kept. User,
                    // domain and password containing ':' would break the four-part parse.
                    SIPAuthenticateCustom = String.Format("Digest:\"{0}\":{1}:{2}", domain, user, SIPAuthenticatePwd);
                }
            }

            /// <summary>
            /// Write/read access to SIPAuthenticate password.
            /// </summary>
            public string SIPAuthenticatePwd
            {
                get
                {
                    String[] auth_domain_user_pwd;
                    if (!ParseAuthenticate(out auth_domain_user_pwd))
                    {
                        return null;
                    }
                    return auth_domain_user_pwd[3];
                }
                set
                {
                    if (IsSIPAuthenticateCustom)
                    {
                        return;
                    }
                    if (value == null)
                    {
                        value = "";
                    }
                    // Domain and user are read from the current string before it is replaced. When
                    // that string does not parse, both are empty.
                    SIPAuthenticateCustom = String.Format("Digest:\"{0}\":{1}:{2}", SIPAuthenticateUserDomain, SIPAuthenticateUserUser, value);
                }
            }

            /// <summary>
            /// Parse known authenticate scheme.
            /// </summary>
            /// <param name="a_auth_domain_user_pwd"></param>
            /// <returns></returns>
            private bool ParseAuthenticate(out String[] a_auth_domain_user_pwd)
            {
                a_auth_domain_user_pwd = null;
                try
                {
                    /// split in scheme:domain:user:pwd
                    a_auth_domain_user_pwd = this.SIPAuthenticateCustom.Split(':');
                    if (
                        (null == a_auth_domain_user_pwd) ||
                        (4 != a_auth_domain_user_pwd.Length)
                       )
                    {
                        return false;
                    }
                    /// trim the domain
                    a_auth_domain_user_pwd[1] = a_auth_domain_user_pwd[1].Trim('"');
                    return true;
                }
                catch
                {
                }
                return false;
            }

            private bool IsHiddenKey(string a_key, string a_value) {
                switch (a_key) {
                    case VarKey.SIPPort:
                    case VarKey.SIPDomain:
                        return !this.IsSIPLocalCustom;
                    case VarKey.SIPDefaultAuthenticate:
                        return !this.IsSIPAuthenticateCustom;
                    default:
                        return true;
                }
            }

            private bool OverwriteWithHiddenKey(string a_key, string a_valueCustom, string a_valueHidden)
            {
                switch (a_key) {
                    case VarKey.SIPPort:
                    case VarKey.SIPDomain:
                        return !this.IsSIPLocalCustom;
                    case VarKey.SIPDefaultAuthenticate:
                        return !this.IsSIPAuthenticateCustom;
                    default:
                        return true;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type FreeSwitch.
        /// </summary>
        public sealed class FreeSwitch : Base<FreeSwitch.VarKeyHidden>
        {
            public class XccAclEntry
            {
                public System.Net.IPAddress IP { get; private set; }
                public int Bit { get; private set; }

                public XccAclEntry(System.Net.IPAddress a_ip, int a_bit)
                {
                    // Only IPv4 addresses with a prefix length from 0 to 32 are accepted. Anything
                    // else throws ArgumentException.
                    if ((null == a_ip) || (System.Net.Sockets.AddressFamily.InterNetwork != a_ip.AddressFamily))
                    {
                        throw new ArgumentException("Invalid IP", "a_ip");
                    }
                    if ((0 > a_bit) || (32 < a_bit))
                    {
                        throw new ArgumentException("Invalid bit size", "a_bit");
                    }
                    this.IP = a_ip;
                    this.Bit = a_bit;
                }
            }

            public class VarKey
            {
                public const string XccFsLogFile = "XccFsLogFile";
            }

            public class VarKeyHidden
            {
                public const string XccSatelliteGuid = "XccSatelliteGuid";
                public const string XccFsLogFile = VarKey.XccFsLogFile;
                public const string XccRtpStartPort = "Switch-rtp-start-port";
                public const string XccRtpEndPort = "Switch-rtp-end-port";
                public const string ScreensharingRtpStartPort = "Screensharing-rtp-start-port";
                public const string ScreensharingRtpEndPort = "Screensharing-rtp-end-port";
                public const string XccRestrictiveNat = "XccRestrictiveNat";
                public const string XccLocalAclList = "XccLocalACLs";
                public const string XccWanAclList = "XccWanV4ACLs";
                public const string XccWinDumpTraceAdapter = "XccWinDumpTraceInterfaces";
            }


            /// <summary>
            /// A readonly dictionary of default values, seeded from TelProperty records in the configuration XML.
            /// Keys are TelProperty Name fields (with any "TelProp_" prefix stripped).
            /// Must be set before UpdateDefaultValues is called.
            /// </summary>
            private readonly Dictionary<string, string> m_propertyDefaults;

            /// <summary>
            /// ctor that setup the needed configuration for the FreeSwitch PBX implementation type.
            /// </summary>
            /// <param name="a_container">The PBX container object.</param>
            /// <param name="propertyDefaults">
            /// The TelProperty defaults dictionary, keyed by Name (prefix already stripped).
            /// </param>
            public FreeSwitch(ATTPBXObjectSerial a_container, Dictionary<string, string> propertyDefaults)
            {
                // The defaults dictionary is stored before Attach, because the typed getters that
                // use GetDefault* may run while defaults are set during Attach.
                m_propertyDefaults = propertyDefaults ?? throw new ArgumentNullException(nameof(propertyDefaults));
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.FreeSwitch;
            }

            public List<UInt16> NetworkTraceAdapter
            {
                get
                {
                    List<UInt16> adapters = new List<UInt16>();
                    // The value is a '|'-separated list of adapter numbers. For example, "1|3|x"
                    // gives [1, 3], because tokens that are not UInt16 are skipped.
                    string sConfigValue = GetVarString(VarKeyHidden.XccWinDumpTraceAdapter, "");
                    if (null != sConfigValue && sConfigValue.Length > 0)
                    {
                        string[] sConfigTokens = sConfigValue.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                        foreach (var token in sConfigTokens)
                        {
                            UInt16 uAdapter;
                            if (UInt16.TryParse(token, out uAdapter))
                            {
                                adapters.Add(uAdapter);
                            }
                        }
                    }
                    return adapters;
                }
                set
                {
                    // A null or empty list resets the value to the configured default rather than
                    // clearing it. A missing default throws KeyNotFoundException.
                    if (null == value || 0 == value.Count)
                    {
                        SetVarString(VarKeyHidden.XccWinDumpTraceAdapter,
                            GetDefaultString(VarKeyHidden.XccWinDumpTraceAdapter));
                        return;
                    }
                    StringBuilder configValue = new StringBuilder();
                    foreach (var adapter in value)
                    {
                        if (configValue.Length > 0)
                        {
                            configValue.Append("|");
                        }
                        configValue.Append(string.Format("{0}", adapter));
                    }
                    SetVarString(VarKeyHidden.XccWinDumpTraceAdapter, configValue.ToString());
                }
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    // The host is kept twice: as the hidden variable FreeSwitchHost and in the
                    // container field.
                    this.SetVarString("FreeSwitchHost", value);
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to XccFsLogFile
            /// </summary>
            public string XccFsLogFile
            {
                get
                {
                    return GetVarString(VarKey.XccFsLogFile, "");
                }
                set
                {
                    SetVarString(VarKey.XccFsLogFile, value);
                }
            }

            /// <summary>
            /// Write access to satellite ID.
            /// </summary>
            public ATGuid SatelliteID
            {
                get
                {
                    string guidString = this.GetVarString(VarKeyHidden.XccSatelliteGuid,
                        GetDefaultString(VarKeyHidden.XccSatelliteGuid));
                    ATGuid guid = ATGuid.Empty;
                    if (ATGuid.TryParse(guidString, out guid))
                    {
                        return guid;
                    }
                    else
                    {
                        return ATGuid.Empty;
                    }
                }
                set
                {
                    // An empty GUID is stored as an empty string, not removed, so the getter then
                    // returns Empty without consulting the default.
                    String guidString = string.Empty;
                    if (ATGuid.Empty != value)
                    {
                        guidString = value.ToString();
                    }
                    this.SetVarString(VarKeyHidden.XccSatelliteGuid, guidString);
                }
            }

            /// <summary>
            /// Write access to RTP start port
            /// </summary>
            public int FreeswitchRtpStartPort
            {
                get
                {
                    // The default is looked up before GetVarInt runs, even when a stored value
                    // exists. A missing or non-integer default throws, even then.
                    return GetVarInt(VarKeyHidden.XccRtpStartPort,
                        GetDefaultInt(VarKeyHidden.XccRtpStartPort));
                }
                set
                {
                    SetVarInt(VarKeyHidden.XccRtpStartPort, value);
                }
            }

            /// <summary>
            /// Write access to RTP end port
            /// </summary>
            public int FreeswitchRtpEndPort
            {
                get
                {
                    return GetVarInt(VarKeyHidden.XccRtpEndPort,
                        GetDefaultInt(VarKeyHidden.XccRtpEndPort));
                }
                set
                {
                    SetVarInt(VarKeyHidden.XccRtpEndPort, value);
                }
            }

            /// <summary>
            /// Write access to screen sharing RTP start port
            /// </summary>
            public int ScreensharingRtpStartPort
            {
                get
                {
                    return GetVarInt(VarKeyHidden.ScreensharingRtpStartPort,
                        GetDefaultInt(VarKeyHidden.ScreensharingRtpStartPort));
                }
                set
                {
                    SetVarInt(VarKeyHidden.ScreensharingRtpStartPort, value);
                }
            }

            /// <summary>
            /// Write access to screen sharing RTP end port
            /// </summary>
            public int ScreensharingRtpEndPort
            {
                get
                {
                    return GetVarInt(VarKeyHidden.ScreensharingRtpEndPort,
                        GetDefaultInt(VarKeyHidden.ScreensharingRtpEndPort));
                }
                set
                {
                    SetVarInt(VarKeyHidden.ScreensharingRtpEndPort, value);
                }
            }

            /// <summary>
            /// Write access to enable firewall hole punching
            /// </summary>
            public bool EnableHolePunching
            {
                get
                {
                    // The default is resolved eagerly here too, so a missing or non-boolean
                    // default throws on every read.
                    return GetVarBool(VarKeyHidden.XccRestrictiveNat,
                        GetDefaultBool(VarKeyHidden.XccRestrictiveNat));
                }
                set
                {
                    SetVarBool(VarKeyHidden.XccRestrictiveNat, value);
                }
            }

            /// <summary>
            /// Write access to local Acl list
            /// </summary>
            public List<XccAclEntry> XccLocalAclEntries
            {
                get
                {
                    return StringToXccAclEntries(GetVarString(VarKeyHidden.XccLocalAclList,
                        GetDefaultString(VarKeyHidden.XccLocalAclList)));
                }
                set
                {
                    this.SetVarString(VarKeyHidden.XccLocalAclList, XccAclEntriesToString(value));
                }
            }

            /// <summary>
            /// Write access to Wan Acl list
            /// </summary>
            public List<XccAclEntry> XccWanAclEntries
            {
                get
                {
                    return StringToXccAclEntries(GetVarString(VarKeyHidden.XccWanAclList,
                        GetDefaultString(VarKeyHidden.XccWanAclList)));
                }
                set
                {
                    this.SetVarString(VarKeyHidden.XccWanAclList, XccAclEntriesToString(value));
                }
            }

            /// <summary>
            /// Update all depended default values.
            /// Default values for individual variables are resolved lazily via GetDefaultInt/GetDefaultString.
            /// </summary>
            public void UpdateDefaultValues()
            {
            }

            /// <summary>
            /// Looks up an integer default value from the injected property defaults dictionary.
            /// Throws KeyNotFoundException if the key is not present, and FormatException if
            /// the stored value cannot be parsed as an integer.
            /// </summary>
            private int GetDefaultInt(string key)
            {
                string raw;
                // A missing key throws KeyNotFoundException rather than falling back, so the
                // defaults dictionary must contain every key the getters use.
                if (!m_propertyDefaults.TryGetValue(key, out raw))
                    throw new KeyNotFoundException(
                        "No TelProperty default found for '" + key + "'. " +
                        "Ensure GetDefaultConfiguration() includes this key.");

                int result;
                if (!int.TryParse(raw, out result))
                    throw new FormatException(
                        "TelProperty default for '" + key + "' is not a valid integer: '" + raw + "'");
                return result;
            }

            /// <summary>
            /// Looks up a string default value from the injected property defaults dictionary.
            /// Throws KeyNotFoundException if the key is not present.
            /// </summary>
            private string GetDefaultString(string key)
            {
                string raw;
                if (!m_propertyDefaults.TryGetValue(key, out raw))
                    throw new KeyNotFoundException(
                        "No TelProperty default found for '" + key + "'. " +
                        "Ensure GetDefaultConfiguration() includes this key.");
                return raw;
            }

            /// <summary>
            /// Looks up a boolean default value from the injected property defaults dictionary.
            /// Throws KeyNotFoundException if the key is not present, and FormatException if
            /// the stored value cannot be parsed as a boolean.
            /// </summary>
            private bool GetDefaultBool(string key)
            {
                string raw;
                if (!m_propertyDefaults.TryGetValue(key, out raw))
                    throw new KeyNotFoundException(
                        "No TelProperty default found for '" + key + "'. " +
                        "Ensure GetDefaultConfiguration() includes this key.");

                bool result;
                if (!bool.TryParse(raw, out result))
                    throw new FormatException(
                        "TelProperty default for '" + key + "' is not a valid boolean: '" + raw + "'");
                return result;
            }

            private string XccAclEntriesToString(List<XccAclEntry> a_aclList)
            {
                StringBuilder aclString = new StringBuilder();
                if (null == a_aclList || 0 == a_aclList.Count)
                {
                    return aclString.ToString();
                }

                /// write acl list
                try
                {
                    foreach (var acl in a_aclList)
                    {
                        if (AddressFamily.InterNetwork == acl.IP.AddressFamily)
                        {
                            /// write ip
                            string ip = acl.IP.ToString();
                            /// write bit
                            int bit = acl.Bit;
                            if ((0 <= bit) && (32 >= bit))
                            {
                                aclString.Append(string.Format("|{0}/{1}", ip, bit));
                            }
                        }
                    }
                }
                catch
                {
                }
                return aclString.ToString();
            }

            private List<XccAclEntry> StringToXccAclEntries(String a_aclString)
            {
                List<XccAclEntry> aclList = null;
                // This returns null, not an empty list, when the string is non-empty but contains
                // no valid entry. Only a null or empty input gives an empty list.
                if (String.IsNullOrEmpty(a_aclString))
                {
                    aclList = new List<XccAclEntry>();
                }
                /// write acl list
                try
                {
                    // Split also drops the leading empty token that XccAclEntriesToString
                    // produces. A null input throws here and is swallowed, so the empty list is
                    // still returned.
                    string[] aclEntries = a_aclString.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var aclEntry in aclEntries)
                    {
                        string[] aclTokens = aclEntry.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
                        System.Net.IPAddress ip;
                        int bit;
                        // Valid IPv6 addresses pass this check, but the XccAclEntry constructor
                        // then throws, and the catch silently ends parsing of the rest of the
                        // list.
                        if ((2 == aclTokens.Length) &&
                            (System.Net.IPAddress.TryParse(aclTokens[0], out ip) &&
                             int.TryParse(aclTokens[1], out bit)) &&
                            ((0 <= bit) && (32 >= bit)))
                        {
                            XccAclEntry aclEntry1 = new XccAclEntry(ip, bit);
                            if (null == aclList)
                            {
                                aclList = new List<XccAclEntry>();
                            }
                            aclList.Add(aclEntry1);
                        }
                    }
                }
                catch
                {
                }
                return aclList;
            }
        }

        /// <summary>
        /// This class implements the TelContainer type FreeSwitch
        /// </summary>
        public sealed class FreeSwitchGateway : Base<FreeSwitchGateway.VarKeyHidden>
        {
            public class VarKey
            {
                public const string FromHeaderAsClip = "XccFromHeaderAsCLIP";
                public const string QueueNumberAsFromHeaderForCTI = "XccQueueNumberAsFromHeaderForCTI";
                public const string DialInPrefix = "XccGatewayInPrefix";
                public const string AnyDeviceDirectRedirectViaPrefix = "XccUseDirectRedirecting";
                public const string UsePrefixForConference = "ConferenceUsePrefixForDialIn";
                public const string ConferenceDialInNoExt = "ConferenceDialingNumber";
                public const string AnyDeviceGlobalVirtualFollowMeUserNo = "XccGlobalVirtualFollowMeUserNo";
                public const string AnyDeviceDiversionPattern = "XccDiversionPattern";
                public const string UseCanonicalFormatAsPretty = "ConferenceUseCanonicalFormatAsPretty";
                public const string GwListedDirectoryNumbers = "XccGwListedDirectoryNumbers";
                /// Cisco CUCM: Sip localies PING mit 100 TRYING beantworten, 180 Ringning erst spaeter senden
                public const string ForceSip180Ringing = "XccForceSip180Ringing";
                /// DTMF Payloadtype unter der "2833" verschickt werden soll RFC2833
                public const string DtmfPayloadType = "XccDtmfPayloadType";
            }

            public class VarKeyHidden
            {
                public const string FirstRun = "XccGwFirstRun";
                public const string LocalIPAddress = "XccGwLocalIP";
                public const string LocalPort = "XccGwLocalPort";
                public const string GatewayType = "XccGatewayType";
                public const string IsConferencePermitted = "ConferencePermitted";
                public const string ConferenceDialInNo = "ConferenceDialInNumber";
                public const string ConferenceDialInData = "ConferenceDialInData";
                public const string AnyDeviceUseRedirectionId = "XccUseRedirectionIdOnFmc";
                public const string AnyDeviceGlobalFmcExt = "XccGlobalFmcExt";
                public const string AnyDeviceCallerIdType = "XccCallerIdType";
                public const string SipProtocol = "XccSipProtocol";
                public const string XccBypassMedia = "XccBypassMedia";
                public const string ConferenceUseInBandDtmf = "ConferenceUseInBandDtmf";
                public const string VoipCodecsInbound = "GwSetting_inbound-codec-prefs";
                public const string VoipCodecsOutbound = "GwSetting_outbound-codec-prefs";
                public const string XccB2BuaEnabled = "XccB2BuaEnabled";
                public const string XccB2BuaLocalIP = "XccGwB2BuaLocalIP";
                public const string XccB2BuaRemoteIP = "GwB2BuaSetting_sip-ip";
                public const string XccB2BuaRemotePort = "XccGwB2BuaRemotePort";
                public const string XccB2BuaStunEnabled = "GwB2BuaSetting_stun-enabled";
                public const string B2BuaSipProtocol = "XccB2BuaSipProtocol";
                public const string IsCallCenterPermitted = "CallCenterPermitted";
                public const string CallCenterDialInData = "CallCenterDialInData";
                public const string GwTraceWinDumpInterface = "XccGwTraceWinDumpInterface";
                public const string GwTraceWinDumpLoopbackInterface = "XccGwTraceWinDumpLoopbackInterface";
                public const string EnableJitterBuffer = "EnableJitterBuffer";
                public const string EnableConferenceJitterBuffer = "ConferenceEnableJitterBuffer";
                public const string JitterBufferInitialSize = "JitterBufferInitialSize";
                public const string JitterBufferMaxSize = "JitterBufferMaxSize";
            }

            public class Default
            {
                public const int LocalPort = 5060;
                public const string LocalIPAddress = "";
                public const int GatewayPort = 5060;
                public const int IsConferencePermitted = 1;
                public const int IsCallCenterPermitted = 1;
                public const int GwTraceWinDumpInterface = 0;
                public const int GwTraceWinDumpLoopbackInterface = 0;
                public const int UseRedirectionId = 1;
                public const int UseDirectRedirectingViaPrefix = 0;
                public const string DiversionPattern = "^[^<]*<(?:tel|sip):([+]?\\d+)\\D+.*$";
                public const int SipProtocol = 0; // UDP
                public const int AnyDeviceCallerIdType = 1;
                public const int BypassMedia = 0;
                public const string VoipCodecs = "OPUS,G722,PCMU,PCMA";
                public const int B2BuaRemotePort = 4901; // sofia
                public const string B2BuaLocalIP = ""; // all
                public const string B2BuaRemoteIP = ""; // none
                public const int B2BuaSipProtocol = 1; // TCP
                public const int JitterBufferInitialSize = 60; // Min. erlaubter Wert
                public const int JitterBufferMaxSize = 200; // Standard-Default
                public const int JitterBufferAbsoluteMaxSize = 1000; // Absolutes Maximum
            }

            public bool OverwriteConferenceDialInEntries = true;

            /// <summary>
            /// ctor that setup the needed configuration for the FreeSwitch PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public FreeSwitchGateway(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.FreeswitchGateway;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to gateway type (see PrettyGatewayType for the meaning of the values).
            /// </summary>
            public int GatewayType
            {
                get
                {
                    return this.GetVarInt(VarKeyHidden.GatewayType, 0);
                }
                set
                {
                    // Typ änderung soll nicht den first run flag zurücksetzen
                    // wenn die variable vorher nicht existiert, kann davon ausgegangen werden, dass 
                    // die erste konfiguration gemacht wird, wenn ein wert gesetzt wird, so wird das flag
                    // als false markiert, da der typ nicht 0 ist
                    bool isFirstRun = this.GetVarBool(VarKeyHidden.FirstRun, true);
                    // A type change on the first run does not count as a change, so the CLIP flags
                    // are reset only when the type changes on a later run.
                    bool calljustType = (this.GetVarInt(VarKeyHidden.GatewayType, 0) != value) && !isFirstRun;
                    this.SetVarInt(VarKeyHidden.GatewayType, value);

                    // Setting the same type again after the first run has no side effects.
                    if (!isFirstRun && !calljustType)
                    {
                        return;
                    }

                    if (isFirstRun)
                    {
                        this.SetVarBool(VarKeyHidden.FirstRun, false);
                    }
                    if (calljustType)
                    {
                        this.SetVisibleVarBool(VarKey.FromHeaderAsClip, false);
                        this.SetVisibleVarBool(VarKey.QueueNumberAsFromHeaderForCTI, false);
                    }

                    // Unify OpenScape Business gateway
                    ATTSipGwType gwType = (ATTSipGwType)value;
                    // Choosing OpenScape Business turns FromHeaderAsClip on. This runs after the
                    // reset above, so it wins.
                    if (ATTSipGwType.UnifyOpenScapeBusiness == gwType)
                    {
                        this.SetVisibleVarBool(VarKey.FromHeaderAsClip, true);
                    }
                }
            }

            /// <summary>
            /// Write access to gateway name.
            /// </summary>
            public string GatewayName
            {
                get
                {
                    return Container.Name;
                }
                set
                {
                    Container.Name = value;
                }
            }

            /// <summary>
            /// Write access to gateway IP address
            /// </summary>
            public string GatewayIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to gateway port
            /// </summary>
            public int GatewayPort
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to local IP address
            /// </summary>
            public string LocalIPAddress
            {
                get
                {
                    return GetVarString(VarKeyHidden.LocalIPAddress, Default.LocalIPAddress);
                }
                set
                {
                    SetVarString(VarKeyHidden.LocalIPAddress, value);
                }
            }

            /// <summary>
            /// Write access to local port
            /// </summary>
            public int LocalPort
            {
                get
                {
                    return GetVarInt(VarKeyHidden.LocalPort, Default.LocalPort);
                }
                set
                {
                    SetVarInt(VarKeyHidden.LocalPort, value);
                }
            }

            /// <summary>
            /// Write access to SIP protocol.
            /// 0 = UDP
            /// 1 = TCP
            /// </summary>
            public int SipProtocol
            {
                get
                {
                    return GetVarInt(VarKeyHidden.SipProtocol, Default.SipProtocol);
                }
                set
                {
                    // Only 0 (UDP) and 1 (TCP) are stored. Any other value falls back to UDP.
                    SetVarInt(VarKeyHidden.SipProtocol, value < 0 || value > 1 ? 0 : value);
                }
            }

            /// <summary>
            /// Write access to B2BUA enabled flag.
            /// </summary>
            public bool B2BuaEnabled
            {
                get
                {
                    return 0 < this.GetVarInt(VarKeyHidden.XccB2BuaEnabled, 0);
                }
                set
                {
                    SetVarInt(VarKeyHidden.XccB2BuaEnabled, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to B2BUA local IP address
            /// </summary>
            public string B2BuaLocalIp
            {
                get
                {
                    return GetVarString(VarKeyHidden.XccB2BuaLocalIP, "");
                }
                set
                {
                    SetVarString(VarKeyHidden.XccB2BuaLocalIP, value);
                }
            }

            /// <summary>
            /// Write access to IP address
            /// </summary>
            public string B2BuaRemoteIp
            {
                get
                {
                    return GetVarString(VarKeyHidden.XccB2BuaRemoteIP, "");
                }
                set
                {
                    SetVarString(VarKeyHidden.XccB2BuaRemoteIP, value);
                }
            }

            /// <summary>
            /// Write access to B2BUA remote host IP port
            /// </summary>
            public int B2BuaRemotePort
            {
                get
                {
                    return GetVarInt(VarKeyHidden.XccB2BuaRemotePort, Default.B2BuaRemotePort);
                }
                set
                {
                    SetVarInt(VarKeyHidden.XccB2BuaRemotePort, value);
                }
            }

            /// <summary>
            /// Write access to B2BUA local port including possible NAT address substitution
            /// </summary>
            public bool B2BuaStunEnabled
            {
                get
                {
                    // The value is stored as lowercase "true" or "false". Any other text,
                    // including "True", reads as false.
                    return ("true" == GetVarString(VarKeyHidden.XccB2BuaStunEnabled, "false"));
                }
                set
                {
                    SetVarString(VarKeyHidden.XccB2BuaStunEnabled, value ? "true" : "false");
                }
            }

            /// <summary>
            /// Write access to B2BUA protocol.
            /// 0 = UDP
            /// 1 = TCP
            /// </summary>
            public int B2BuaSipProtocol
            {
                get
                {
                    return GetVarInt(VarKeyHidden.B2BuaSipProtocol, Default.B2BuaSipProtocol);
                }
                set
                {
                    // A value out of range falls back to 1 (TCP), unlike SipProtocol, which falls
                    // back to UDP.
                    SetVarInt(VarKeyHidden.B2BuaSipProtocol, value < 0 || value > 1 ? 1 : value);
                }
            }

            /// <summary>
            /// bypass media
            /// </summary>
            public bool BypassMedia
            {
                get
                {
                    return 0 < this.GetVarInt(VarKeyHidden.XccBypassMedia, Default.BypassMedia);
                }
                set
                {
                    SetVarInt(VarKeyHidden.XccBypassMedia, value ? 1 : 0);
                }
            }

            /// <summary>
            /// conference inband DTMF
            /// </summary>
            public bool ConferenceUseInBandDtmf
            {
                get
                {
                    return 0 < this.GetVarInt(VarKeyHidden.ConferenceUseInBandDtmf, 0);
                }
                set
                {
                    SetVarInt(VarKeyHidden.ConferenceUseInBandDtmf, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to use redirecting ID
            /// </summary>
            public bool UseRedirectingId
            {
                get
                {
                    return 0 < GetVarInt(VarKeyHidden.AnyDeviceUseRedirectionId, Default.UseRedirectionId);
                }
                set
                {
                    SetVarInt(VarKeyHidden.AnyDeviceUseRedirectionId, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to global fmc base URI
            /// </summary>
            public string GlobalFmcExt
            {
                get
                {
                    return GetVarString(VarKeyHidden.AnyDeviceGlobalFmcExt, "");
                }
                set
                {
                    SetVarString(VarKeyHidden.AnyDeviceGlobalFmcExt, value);
                }
            }

            /// <summary>
            /// Write access to conference permitted flag.
            /// </summary>
            public bool IsConferencePermitted
            {
                get
                {
                    return GetVarInt(VarKeyHidden.IsConferencePermitted, Default.IsConferencePermitted) > 0;
                }
                set
                {
                    SetVarInt(VarKeyHidden.IsConferencePermitted, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to global dial in number.
            /// </summary>
            public string ConferenceDialInNo
            {
                get
                {
                    return GetVarString(VarKeyHidden.ConferenceDialInNo, "");
                }
                set
                {
                    SetVarString(VarKeyHidden.ConferenceDialInNo, value);
                }
            }

            /// <summary>
            /// Write access to call center permitted flag.
            /// </summary>
            public bool IsCallCenterPermitted
            {
                get
                {
                    return GetVarInt(VarKeyHidden.IsCallCenterPermitted, Default.IsCallCenterPermitted) > 0;
                }
                set
                {
                    SetVarInt(VarKeyHidden.IsCallCenterPermitted, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to gateway trace windump interface.
            /// </summary>
            public Int32 GwTraceWinDumpInterface
            {
                get
                {
                    return GetVarInt(VarKeyHidden.GwTraceWinDumpInterface, Default.GwTraceWinDumpInterface);
                }
                set
                {
                    SetVarInt(VarKeyHidden.GwTraceWinDumpInterface, value < 0 ? 0 : value);
                }
            }

            /// <summary>
            /// Write access to gateway trace windump loopback interface.
            /// </summary>
            public Int32 GwTraceWinDumpLoopbackInterface
            {
                get
                {
                    return GetVarInt(VarKeyHidden.GwTraceWinDumpLoopbackInterface, Default.GwTraceWinDumpLoopbackInterface);
                }
                set
                {
                    SetVarInt(VarKeyHidden.GwTraceWinDumpLoopbackInterface, value < 0 ? 0 : value);
                }
            }

            /// <summary>
            /// Write access to gateway jitter buffer flag.
            /// </summary>
            public bool EnableJitterBuffer
            {
                get
                {
                    return GetVarInt(VarKeyHidden.EnableJitterBuffer, 0) > 0;
                }
                set
                {
                    SetVarInt(VarKeyHidden.EnableJitterBuffer, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to gateway jitter buffer flag for conference.
            /// </summary>
            public bool EnableConferenceJitterBuffer
            {
                get
                {
                    return GetVarInt(VarKeyHidden.EnableConferenceJitterBuffer, 0) > 0;
                }
                set
                {
                    SetVarInt(VarKeyHidden.EnableConferenceJitterBuffer, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to gateway jitter buffer initial size.
            /// </summary>
            public int JitterBufferInitialSize
            {
                get
                {
                    return GetVarInt(VarKeyHidden.JitterBufferInitialSize, Default.JitterBufferInitialSize);
                }
                set
                {
                    // Values from 60 to 1000 are kept. Anything outside becomes 60. For example,
                    // 1500 is stored as 60.
                    SetVarInt(VarKeyHidden.JitterBufferInitialSize, value < 60 || value > 1000 ? 60 : value);
                }
            }

            /// <summary>
            /// Write access to gateway jitter buffer max size.
            /// </summary>
            public int JitterBufferMaxSize
            {
                get
                {
                    return GetVarInt(VarKeyHidden.JitterBufferMaxSize, Default.JitterBufferMaxSize);
                }
                set
                {
                    // Values outside 60 to 1000 become 200, not the nearest bound. There is no
                    // check that the maximum is at least the initial size.
                    SetVarInt(VarKeyHidden.JitterBufferMaxSize, value < 60 || value > 1000 ? 200 : value);
                }
            }

            /// <summary>
            /// Priorized voip codecs.
            /// </summary>
            public SortedDictionary<int, ATTVoipCodec> SortedVoipCodecs
            {
                get
                {
                    var voipCodecs = new SortedDictionary<int, ATTVoipCodec>();
                    string configList = GetVarString(VarKeyHidden.VoipCodecsInbound, Default.VoipCodecs);
                    var codecStrings = configList.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    // The priority is the token position, and unknown tokens still use up a slot.
                    // For example, "OPUS,X,PCMA" gives {0: OPUS, 2: G711_alaw}.
                    int prio = 0;
                    foreach (var codecString in codecStrings)
                    {
                        switch (codecString)
                        {
                            case "OPUS":
                                voipCodecs.Add(prio, ATTVoipCodec.OPUS);
                                break;
                            case "G722":
                                voipCodecs.Add(prio, ATTVoipCodec.G722);
                                break;
                            case "PCMA":
                                voipCodecs.Add(prio, ATTVoipCodec.G711_alaw);
                                break;
                            case "PCMU":
                                voipCodecs.Add(prio, ATTVoipCodec.G711_ulaw);
                                break;
                            default:
                                break;
                        }
                        ++prio;
                    }
                    return voipCodecs;
                }

                set
                {
                    StringBuilder configList = new StringBuilder();
                    if ((null == value) || (0 == value.Count))
                    {
                        // An empty or null selection stores PCMA alone, so the list is never
                        // written empty.
                        value = new SortedDictionary<int, ATTVoipCodec>() { { 0, ATTVoipCodec.G711_alaw } };
                    }
                    string configListString = "";
                    // Entries are written in key order, and the keys themselves are dropped.
                    // Codecs the switch does not list are silently left out.
                    foreach (KeyValuePair<int, ATTVoipCodec> voipCodec in value)
                    {
                        if (0 < configList.Length)
                        {
                            configList.Append(",");
                        }

                        switch (voipCodec.Value)
                        {
                            case ATTVoipCodec.OPUS:
                                configList.Append("OPUS");
                                break;
                            case ATTVoipCodec.G722:
                                configList.Append("G722");
                                break;
                            case ATTVoipCodec.G711_alaw:
                                configList.Append("PCMA");
                                break;
                            case ATTVoipCodec.G711_ulaw:
                                configList.Append("PCMU");
                                break;
                            default:
                                break;
                        }
                    }
                    configListString = configList.ToString();
                    this.SetVarString(VarKeyHidden.VoipCodecsInbound, configListString);
                    // The inbound and outbound lists are always written together. Only the inbound
                    // list is read back.
                    this.SetVarString(VarKeyHidden.VoipCodecsOutbound, configListString);
                }
            }

            public int CallerIdType
            {
                get
                {
                    return this.GetVarInt(VarKeyHidden.AnyDeviceCallerIdType, Default.AnyDeviceCallerIdType);
                }

                set
                {
                    this.SetVarInt(VarKeyHidden.AnyDeviceCallerIdType, value);
                }
            }

            /// <summary>
            /// Write access to dial in prefix.
            /// </summary>
            public string DialInPrefix
            {
                get
                {
                    return this.GetVisibleVarString(VarKey.DialInPrefix, "");
                }
                set
                {
                    this.SetVisibleVarString(VarKey.DialInPrefix, value);
                }
            }

            /// <summary>
            /// Write access to direct redirect via prefix
            /// </summary>
            public string DiversionPattern
            {
                get
                {
                    return this.GetVisibleVarString(VarKey.AnyDeviceDiversionPattern, Default.DiversionPattern);
                }
                set
                {
                    this.SetVisibleVarString(VarKey.AnyDeviceDiversionPattern, value);
                }
            }

            /// <summary>
            /// Write access to direct redirect via prefix
            /// </summary>
            public bool DirectRedirectViaPrefix
            {
                get
                {
                    return 0 < this.GetVisibleVarInt(VarKey.AnyDeviceDirectRedirectViaPrefix,
                        Default.UseDirectRedirectingViaPrefix);
                }
                set
                {
                    this.SetVisibleVarInt(VarKey.AnyDeviceDirectRedirectViaPrefix, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to dial in number without the global ext.
            /// </summary>
            public string ConferenceDialInNoExt
            {
                get
                {
                    return GetVisibleVarString(VarKey.ConferenceDialInNoExt, "");
                }
                set
                {
                    SetVisibleVarString(VarKey.ConferenceDialInNoExt, value);
                }
            }

            /// <summary>
            /// Write access to use cannical format as pretty flag.
            /// </summary>
            public bool UseCanonicalFormatAsPretty
            {
                get
                {
                    return GetVisibleVarInt(VarKey.UseCanonicalFormatAsPretty, 0) > 0;
                }
                set
                {
                    SetVisibleVarInt(VarKey.UseCanonicalFormatAsPretty, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to global virtual follow me user number.
            /// </summary>
            public string GlobalVirtualFollowMeUserNo
            {
                get
                {
                    return GetVisibleVarString(VarKey.AnyDeviceGlobalVirtualFollowMeUserNo, "");
                }
                set
                {
                    SetVisibleVarString(VarKey.AnyDeviceGlobalVirtualFollowMeUserNo, value);
                }
            }

            /// <summary>
            /// Write access to use prefix for conference dial-in flag.
            /// </summary>
            public bool UsePrefixForConference
            {
                get
                {
                    return GetVisibleVarInt(VarKey.UsePrefixForConference, 0) > 0;
                }
                set
                {
                    SetVisibleVarInt(VarKey.UsePrefixForConference, value ? 1 : 0);
                }
            }

            /// <summary>
            /// Write access to any pattern.
            /// </summary>
            public string AnyDeviceRangePattern
            {
                get
                {
                    if (null != Container)
                    {
                        return Container.GetVarConfigString("AnyDeviceRangePattern", "");
                    }
                    return "";
                }
                set
                {
                    if (null != Container)
                    {
                        // This writes into the container and into the visible wrapper map, so the
                        // value survives Detach rebuilding the container map.
                        Container.VarConfig["AnyDeviceRangePattern"] = value;
                        this.VarConfig["AnyDeviceRangePattern"] = value;
                    }
                }
            }

            /// <summary>
            /// Read access to gateway type with display enum.
            /// </summary>
            public ATTSipGwType PrettyGatewayType
            {
                get
                {
                    switch (GatewayType)
                    {
                        // Any unknown or negative type number falls back to the default gateway.
                        default:
                        case 0: /// Unify Gateway
                            return ATTSipGwType.Default;
                        case 1: /// Unify/Siemens _HiPath 3000
                            return ATTSipGwType.UnifyHiPath3000;
                        case 2: /// Unify OpenScape Business
                            return ATTSipGwType.UnifyOpenScapeBusiness;
                        case 3: /// Unify/Siemens OpenScape Voice
                            return ATTSipGwType.UnifyOpenScapeVoice;
                        case 4: /// Unify/Siemens OpenScape 4000
                            return ATTSipGwType.UnifyOpenScape4000;
                        case 5: /// Galdevia Aura Communication Manager
                            return ATTSipGwType.GaldeviaACM;
                        case 6: /// Galdevia IP Office
                            return ATTSipGwType.GaldeviaIpOffice;
                        case 7: /// Alcatel OmniPCX Enterprise
                            return ATTSipGwType.AlcatelOXE;
                        case 8: /// Alcatel OmniPCX Office
                            return ATTSipGwType.AlcatelOXO;
                        case 9: /// Cisco CUCM
                            return ATTSipGwType.CiscoCallManager;
                        case 10: /// Aastra 400
                            return ATTSipGwType.Aastra400;
                        case 11: /// Aastra Mx1 Mx500 Mx-One
                            return ATTSipGwType.AastraMxOne;
                        case 12: /// PelvoVo V11
                            return ATTSipGwType.PelvoVoV11;
                        case 13: /// Any node with free dynamic ranges
                            return ATTSipGwType.AnyNode;
                        case 14: /// Elderix 5000
                            return ATTSipGwType.Elderix5000;
                    }
                }
            }

            /// <summary>
            /// Write access to listed dir. numbers
            /// </summary>
            public List<string> GwListedDirectoryNumbers
            {
                get
                {
                    List<string> GwListedDirectoryNumbers_aList = new List<string>();
                    string GwListedDirectoryNumbers = GetVisibleVarString(VarKey.GwListedDirectoryNumbers, "");
                    if (string.IsNullOrEmpty(GwListedDirectoryNumbers))
                    {
                        return GwListedDirectoryNumbers_aList;
                    }
                    String[] GwListedDirectoryNumbers_List = GwListedDirectoryNumbers.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var item in GwListedDirectoryNumbers_List)
                    {
                        GwListedDirectoryNumbers_aList.Add(item);
                    }
                    return GwListedDirectoryNumbers_aList;
                }
                set
                {
                    string GwListedDirectoryNumbers = "";
                    if (value != null && value.Count != 0)
                    {
                        // Numbers are joined with ';'. A number containing ';' splits into several
                        // numbers when read back.
                        GwListedDirectoryNumbers = value.Aggregate((s1, s2) => s1 + ";" + s2);
                    }
                    SetVisibleVarString(VarKey.GwListedDirectoryNumbers, GwListedDirectoryNumbers);
                }
            }


            /// <summary>
            /// Write access to call center dial in entries.
            /// </summary>
            public List<CallCenterDialInEntry> CallCenterDialInEntries
            {
                get
                {
                    List<CallCenterDialInEntry> entries = new List<CallCenterDialInEntry>();
                    string configString = GetVarString(VarKeyHidden.CallCenterDialInData, "");
                    string[] configList = configString.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                    if (0 == configList.Length)
                    {
                        return entries;
                    }
                    foreach (string configEntry in configList)
                    {
                        try
                        {
                            // Entries that fail to parse are skipped, so a write after a read
                            // drops them.
                            entries.Add(new CallCenterDialInEntry(configEntry));
                        }
                        catch
                        {
                        }
                    }
                    return entries;
                }
                set
                {
                    SetVarString(VarKeyHidden.CallCenterDialInData, CallCenterDialInDataToString(value));
                }
            }

            private string CallCenterDialInDataToString(List<CallCenterDialInEntry> a_data) {
                string ret = string.Empty;

                if (null != a_data && 0 != a_data.Count)
                {
                    /// udate new data
                    try
                    {
                        StringBuilder configList = new StringBuilder();
                        foreach (var data in a_data)
                        {
                            if (0 != configList.Length)
                            {
                                configList.Append("||");
                            }
                            configList.Append(data.ToString());
                        }
                        ret = configList.ToString();
                    }
                    catch
                    {
                    }
                }
                return ret;
            }

            /// <summary>
            /// Write access to conference dial in entries.
            /// </summary>
            public List<ConferenceDialInEntry> ConferenceDialInEntries
            {
                get
                {
                    List<ConferenceDialInEntry> entries = new List<ConferenceDialInEntry>();
                    string configString = GetVarString(VarKeyHidden.ConferenceDialInData, "");
                    // A leading '#' marks the list as not to be overwritten. Reading the list
                    // clears OverwriteConferenceDialInEntries as a side effect, and the marker is
                    // not written back.
                    if (configString.StartsWith("#"))
                    {
                        OverwriteConferenceDialInEntries = false;
                        configString = configString.TrimStart(new char[] { ' ', '#' });
                    }
                    string[] configList = configString.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);
                    if (0 == configList.Length)
                    {
                        return entries;
                    }
                    foreach (string configEntry in configList)
                    {
                        // A malformed entry throws and stops the whole read, unlike the call
                        // center list.
                        entries.Add(new ConferenceDialInEntry(configEntry));
                    }
                    return entries;
                }
                set
                {
                    SetVarString(VarKeyHidden.ConferenceDialInData, ConferenceDialInEntryListToString(value));
                }
            }

            /// <summary>
            /// Read access to conference dial in entries as config string.
            /// </summary>
            public string ConferenceDialInEntryListString
            {
                get
                {
                    return FreeSwitchGateway.ConferenceDialInEntryListToString(ConferenceDialInEntries);
                }
            }

            /// <summary>
            /// Store the conference dial in entries as config string.
            /// </summary>
            /// <param name="a_entries">Conference dial-in entries</param>
            public void ConferenceDialInEntriesSave(List<ConferenceDialInEntry> a_entries)
            {
                String configString = ConferenceDialInEntryListToString(a_entries);
                // An empty or null list is stored as an empty string, not removed.
                SetVarString(VarKeyHidden.ConferenceDialInData, (null == configString) ? "" : configString);
            }

            /// <summary>
            /// Translate a list of dial-in entries to a config string. 
            /// </summary>
            /// <param name="a_list">Dial-in entries</param>
            /// <returns>If a_list is null or empty, the return value is null, otherwise the return value is a non empty string, which represents a list of the dial-in entries.</returns>
            public static String ConferenceDialInEntryListToString(List<ConferenceDialInEntry> a_list)
            {
                if ((null == a_list) || (0 == a_list.Count))
                {
                    // A null or empty list returns null. The ConferenceDialInEntries setter passes
                    // that null to SetVarString, which removes the key.
                    return null;
                }
                string configString = "";
                foreach (var entry in a_list)
                {
                    if (!String.IsNullOrEmpty(configString))
                    {
                        configString += "||";
                    }
                    configString += entry.ToString();
                }
                return configString;
            }

            /// <summary>
            /// Update all depended default values.
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (this.LocalPort == 0)
                {
                    this.LocalPort = Default.LocalPort;
                }
                if (string.IsNullOrEmpty(this.LocalIPAddress))
                {
                    this.LocalIPAddress = Default.LocalIPAddress;
                }
                if (this.GatewayPort == 0)
                {
                    this.GatewayPort = Default.GatewayPort;
                }
            }

            /// <summary>
            /// get a visible string value.
            /// </summary>
            /// <param name="a_key">Name of the variable to read from the configuration map.</param>
            /// <param name="a_default">a_default Value to aload the read variable.</param>
            /// <returns>returns a_default if a_key is not found in the configuration map, otherwise the value of a_key.</returns>
            private String GetVisibleVarString(String a_key, string a_default)
            {
                // These helpers use the visible map, so the value is edited in VarConfig and
                // written back on Detach without the hidden-key override.
                if (!this.VarConfig.ContainsKey(a_key))
                {
                    return a_default;
                }
                return this.VarConfig[a_key];
            }

            /// <summary>
            /// Write a visible value to the configuration.</summary>
            /// <param name="a_key">The variable to write.</param>
            /// <param name="a_value">Value to write to the specified variable.</param>
            /// <remarks>If a_value is null, the variable will be defined as hidden and will be updated with a default value on load. If the default value is empty, the variable will be cleanup on save.</remarks>
            private void SetVisibleVarString(String a_key, String a_value)
            {
                if (a_value == null)
                {
                    this.VarConfig.Remove(a_key);
                    return;
                }
                this.VarConfig[a_key] = a_value;
            }

            /// <summary>
            /// get a visible int value.
            /// </summary>
            /// <param name="a_key">Name of the variable to read from the configuration map.</param>
            /// <param name="a_default">a_default Value to aload the read variable.</param>
            /// <returns>returns a_default if a_key is not found in the configuration map, otherwise the value of a_key.</returns>
            private int GetVisibleVarInt(String a_key, int a_default)
            {
                try
                {
                    return Convert.ToInt32(GetVisibleVarString(a_key, a_default.ToString()));
                }
                catch
                {
                }
                return a_default;
            }

            /// <summary>
            /// Write a visible value to the configuration.</summary>
            /// <param name="a_key">The variable to write.</param>
            /// <param name="a_value">Value to write to the specified variable.</param>
            /// <remarks>If a_value is null, the variable will be defined as hidden and will be updated with a default value on load. If the default value is empty, the variable will be cleanup on save.</remarks>
            private void SetVisibleVarInt(String a_key, int a_value)
            {
                SetVisibleVarString(a_key, a_value.ToString());
            }

            /// <summary>
            /// Write a visible value to the configuration.</summary>
            /// <param name="a_key">The variable to write.</param>
            /// <param name="a_value">Value to write to the specified variable.</param>
            /// <remarks>If a_value is null, the variable will be defined as hidden and will be updated with a default value on load. If the default value is empty, the variable will be cleanup on save.</remarks>
            private void SetVisibleVarBool(String a_key, bool a_value)
            {
                SetVisibleVarString(a_key, a_value.ToString());
            }

            /// <summary>
            /// get a visible bool value.
            /// </summary>
            /// <param name="a_key">Name of the variable to read from the configuration map.</param>
            /// <param name="a_default">a_default Value to aload the read variable.</param>
            /// <returns>returns a_default if a_key is not found in the configuration map, otherwise the value of a_key.</returns>
            private bool GetVisibleVarBool(String a_key, bool a_default)
            {
                try
                {
                    // This tries "True"/"False" first, then an integer where nonzero counts as
                    // true. The second default string is only used when the key is missing.
                    return Convert.ToBoolean(GetVisibleVarString(a_key, a_default.ToString()));
                }
                catch
                {
                }
                try
                {
                    return Convert.ToInt32(GetVisibleVarString(a_key, a_default ? "1" : "0")) != 0;
                }
                catch
                {
                }
                return a_default;
            }

            /// <summary>
            /// Conference dial in entry.
            /// </summary>
            public class ConferenceDialInEntry
            {
                public System.Globalization.CultureInfo Language; //< The number is valid for this language
                public String Intern;                             //< Intern number with area code      <number extension> without plus symbol
                public String Extern;                             //< Extern number with country symbol         <+<country code><number extension> with internal storage format, optional
                public String Pretty;                             //< Pretty printing number with spaces and type symbols, optional

                /// <summary>
                /// ctor to create an empty ConferenceDialInEntry.
                /// </summary>
                public ConferenceDialInEntry()
                    : this(new System.Globalization.CultureInfo("de"), "")
                {
                }

                /// <summary>
                /// ctor to create a ConferenceDialInEntry from a string.
                /// </summary>
                /// <param name="a_configString">
                /// A locale en-US string, which contains at least the locale and the internal dial in number. The number must be translatable with System.Globalization.CultureInfo.
                /// Known examples are:
                /// "de|1230"
                /// "it|1230"
                /// "en|1230"
                /// "fr|1230"
                /// </param>
                public ConferenceDialInEntry(String a_configString)
                {
                    Extern = "";
                    String[] configList;
                    // The entry is split on '|' with empty tokens removed. From 2 to 4 tokens
                    // are accepted.
                    if (!String.IsNullOrEmpty(a_configString) &&
                        ((2 <= (configList = a_configString.Split(new Char[] { '|' }, StringSplitOptions.RemoveEmptyEntries)).Length) &&
                         (4 >= configList.Length)))
                    {
                        System.Globalization.CultureInfo a_lang = new System.Globalization.CultureInfo(configList[0]);
                        // Only German, English, Italian and French are accepted. Other languages
                        // throw. An unknown culture name throws from the CultureInfo constructor.
                        switch (a_lang.TwoLetterISOLanguageName.ToLower())
                        {
                            case "de":
                            case "en":
                            case "it":
                            case "fr":
                                /// language is valid
                                break;
                            default:
                                /// unsupported language
                                throw new ArgumentException("Possible languages: de, en, it, fr.");
                        }

                        Language = a_lang;
                        Intern = configList[1];
                        if ((2 < configList.Length) && !String.IsNullOrEmpty(configList[2]))
                        {
                            Extern = configList[2];
                        }
                        if ((3 < configList.Length) && !String.IsNullOrEmpty(configList[3]))
                        {
                            Pretty = configList[3];
                        }
                    }
                    else
                    {
                        /// wrong string format.
                        throw new ArgumentException("\"a_configString\" must looks like \"de|1230\" or like \"de|1230|+49301234561230|+49(30)123456-1230\" !");
                    }
                }

                /// <summary>
                /// Create a conference dial-in entry.
                /// </summary>
                public ConferenceDialInEntry(System.Globalization.CultureInfo a_lang, String a_intern, string a_extern="", string a_pretty="")
                {
                    Language = a_lang;   /// number language
                    Intern = a_intern;   /// intern format number with area prefix (like for processing referral numbers), without country code.
                    Extern = a_extern;   /// extern format number with country code (like for processing referral numbers), for direct dial-in calls
                    Pretty = a_pretty;   /// nice printing number
                }

                /// <summary>
                /// Create config string from a conference dial-in entry
                /// </summary>
                /// <returns>returns a string of the configuration variable content</returns>
                public override string ToString()
                {
                    String configString = String.Format("{0}|{1}", Language.TwoLetterISOLanguageName, Intern);
                    // Pretty is written only together with Extern. An entry with Pretty but no
                    // Extern loses Pretty when it is serialized.
                    if (!String.IsNullOrEmpty(Extern))
                    {
                        configString += String.Format("|{0}", Extern);
                        if (!String.IsNullOrEmpty(Pretty))
                        {
                            configString += String.Format("|{0}", Pretty);
                        }
                    }
                    return configString;
                }
            }

            public class CallCenterDialInEntry
            {
                public Guid QueueID { get; private set; }
                public Guid ContainerID { get; private set; }
                public string CallingNumber { get; private set; }
                public string Comment { get; private set; }

                public CallCenterDialInEntry(Guid a_queueId, Guid a_containerId, string a_callingNumber, string a_comment)
                {
                    if (String.IsNullOrEmpty(a_callingNumber))
                    {
                        throw new ArgumentException("'a_callingNumber' may not be null or empty!");
                    }
                    this.QueueID = a_queueId;
                    this.ContainerID = a_containerId;
                    this.CallingNumber = a_callingNumber;
                    this.Comment = a_comment ?? string.Empty;
                }

                /// <summary>
                /// Create a dial-in entry from a string.
                /// </summary>
                public CallCenterDialInEntry(string a_entry)
                {
                    if (string.IsNullOrEmpty(a_entry))
                    {
                        throw new ArgumentException("'a_entry' may not be null or empty!");
                    }
                    // Empty tokens are dropped, so an empty comment ("…|num|") still parses, and
                    // an empty calling number shifts the fields.
                    string[] entryTokens = a_entry.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    if (entryTokens.Length < 3)
                    {
                        throw new ArgumentException("'a_entry' wrong Format!");
                    }
                    Guid queueId;
                    if (!System.Guid.TryParse(entryTokens[0], out queueId))
                    {
                        throw new ArgumentException("'a_entry' wrong Format - queue ID!");
                    }
                    Guid containerId;
                    if (!System.Guid.TryParse(entryTokens[1], out containerId))
                    {
                        throw new ArgumentException("'a_entry' wrong Format - container ID!");
                    }
                    this.QueueID = queueId;
                    this.ContainerID = containerId;
                    this.CallingNumber = entryTokens[2];
                    this.Comment = string.Empty;
                    if (entryTokens.Length == 4)
                    {
                        this.Comment = entryTokens[3];
                    }
                }

                private CallCenterDialInEntry()
                { 
                }

                public override string ToString()
                {
                    // The comment is always written, even when it is empty. Text containing '|'
                    // would break parsing when it is read back.
                    return string.Format("{0}|{1}|{2}|{3}",
                        this.QueueID, this.ContainerID, this.CallingNumber, this.Comment);
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type FreeSwitchInernal.
        /// </summary>
        public sealed class FreeSwitchInternal : Base<Default.Empty>
        {
            /// <summary>
            /// ctor that setup the needed configuration for the FreeSwitch PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public FreeSwitchInternal(ATTPBXObjectSerial a_container)
            {
                Attach(a_container);
                Container.PBXType = ATTPBXType.FreeswitchInternal;
            }
        }

        /// <summary>
        /// This class implements the TelContainer type BroadWorks.
        /// </summary>
        public sealed class BroadWorks : Base<BroadWorks.VarKey>
        {
            public class Default
            {
                public const int HttpPort = 80;
                public const int HttpsPort = 443;
                public const int AuthenticationRetryMaxCount = 3;

                public class ConnectionType
                {
                    public const string Https = "https";
                    public const string Http = "http";
                    public const string Tcp = "tcp";
                    public const string Tls = "tls";
                }
            }

            public class VarKey
            {
                public const string BSAuthenticationName = "BSAuthenticationName";
                public const string BSAuthenticationPwd = "BSAuthenticationPwd";
                public const string BSConnectionType = "BSConnectionType";
                public const string BSEnterpriseUserName = "BSEnterpriseUserName";
                /// only used in simulator
                public const string BSCallControlUserAuthentication = "BSCallControlUserAuthentication";
                public const string WebProxyEnabled = "WebProxyEnabled";
                public const string WebProxyHost = "WebProxyHost";
                public const string WebProxyPort = "WebProxyPort";
                public const string WebProxyUserName = "WebProxyUserName";
                public const string WebProxyUserPwd = "WebProxyUserPwd";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the BroadWorks PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public BroadWorks(ATTPBXObjectSerial a_container)
            {
                m_funcIsHiddenKey = this.IsWebProxyHiddenKey;
                m_funcOverwriteWithHiddenKey = this.OverwriteWithWebProxyHiddenKey;
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.BroadWorks;
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to user.
            /// </summary>
            public string User
            {
                get
                {
                    return GetVarString(VarKey.BSAuthenticationName, "");
                }
                set
                {
                    SetVarString(VarKey.BSAuthenticationName, value);
                }
            }

            /// <summary>
            /// Write access to password.
            /// </summary>
            public string Pwd
            {
                get
                {
                    return GetVarString(VarKey.BSAuthenticationPwd, "");
                }
                set
                {
                    SetVarString(VarKey.BSAuthenticationPwd, value);
                }
            }

            /// <summary>
            /// Write access to Broadworks Enterprise UserName
            /// </summary>
            public string EnterpriseUser
            {
                get
                {
                    return GetVarString(VarKey.BSEnterpriseUserName, "");
                }
                set
                {
                    SetVarString(VarKey.BSEnterpriseUserName, value);
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (0 == this.Container.Port)
                {
                    this.Container.Port = Default.HttpsPort;
                }
                // The connection type is always reset to https, and simulator user authentication
                // is always off. Stored values are overwritten on each attach.
                SetVarString(VarKey.BSConnectionType, "https");
                SetVarBool(VarKey.BSCallControlUserAuthentication, false);
            }
        }

        /// <summary>
        /// This class implements the TelContainer type BroadsoftDLAN.
        /// </summary>
        public sealed class BroadsoftDLAN : Base<BroadWorks.VarKey>
        {
            /// <summary>
            /// ctor that setup the needed configuration for the BroadsoftDLAN PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public BroadsoftDLAN(ATTPBXObjectSerial a_container)
            {
                m_funcIsHiddenKey = this.IsWebProxyHiddenKey;
                m_funcOverwriteWithHiddenKey = this.OverwriteWithWebProxyHiddenKey;
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.BroadsoftDLAN;
            }

            /// <summary>
            /// Write access to user.
            /// </summary>
            public string User
            {
                get
                {
                    // A user stored as a SIP URI in the DLAN domain is shown without its domain.
                    // Any other value is returned as stored.
                    string sUser = GetVarString(BroadWorks.VarKey.BSAuthenticationName, "");
                    /// build user uri
                    ATUri userUri = new ATUri(sUser, ATUri.UriKind.Sip);
                    if (userUri.IsValid && ("deutschland-lan.de").Equals(userUri.Host, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return userUri.UserInfo;
                    }
                    return sUser;
                }
                set
                {
                    /// build user uri
                    ATUri userUri = new ATUri(value, ATUri.UriKind.Sip);
                    /// if the user is not valid set it for dlan domain
                    if (!userUri.IsValid ||
                         string.IsNullOrWhiteSpace(userUri.Host) ||
                         string.IsNullOrWhiteSpace(userUri.UserInfo))
                    {
                        // A bare user name gets the DLAN domain appended. For example, "max" is
                        // stored as "max@deutschland-lan.de".
                        userUri = new ATUri(value + "@deutschland-lan.de", ATUri.UriKind.Sip);
                    }
                    /// if it is valid use only uri string, else old user string
                    if (userUri.IsValid)
                    {
                        SetVarString(BroadWorks.VarKey.BSAuthenticationName, userUri.Value);
                        // The enterprise user is always set to the same value as the
                        // authentication name.
                        SetVarString(BroadWorks.VarKey.BSEnterpriseUserName, userUri.Value);
                    }
                    else
                    {
                        SetVarString(BroadWorks.VarKey.BSAuthenticationName, value);
                        SetVarString(BroadWorks.VarKey.BSEnterpriseUserName, value);
                    }
                }
            }

            /// <summary>
            /// Write access to password.
            /// </summary>
            public string Pwd
            {
                get
                {
                    return GetVarString(BroadWorks.VarKey.BSAuthenticationPwd, "");
                }
                set
                {
                    SetVarString(BroadWorks.VarKey.BSAuthenticationPwd, value);
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                Action preAction = delegate {
                    // The host, port and connection settings are fixed on each attach, and stored
                    // values are ignored.
                    Container.HostIPAddress = "client.deutschland-lan.de";
                    Container.Port = BroadWorks.Default.HttpsPort;
                    SetVarString(BroadWorks.VarKey.BSConnectionType, "https");
                    SetVarBool(BroadWorks.VarKey.BSCallControlUserAuthentication, true);
                };
                Action finalAction = delegate {
                    ///  not overwrite the UserInfo that maybe set in configuration
                    this.User = this.User;
                };
                preAction();
                finalAction();
            }
        }

        /// <summary>
        /// This class implements the TelContainer type ElderixVoice5000.
        /// </summary>
        public sealed class ElderixVoice5000 : Base<Default.Empty>
        {
            public class Default
            {
                public const int Port = 3211;
            }

            /// <summary>
            /// ctor that setup the needed configuration for the ElderixVoice5000 PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public ElderixVoice5000(ATTPBXObjectSerial a_container)
            {
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                // This wrapper sets the container type to Aastra_5000, not to a ElderixVoice5000
                // type.
                Container.PBXType = ATTPBXType.Aastra_5000;
            }

            /// <summary>
            /// Write access to PBX type.
            /// </summary>
            public ATTPBXType PBXType
            {
                get
                {
                    return Container.PBXType;
                }
            }

            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string HostIPAddress
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (this.Port == 0)
                {
                    this.Port = Default.Port;
                }
            }
        }

        /// <summary>
        /// This class implements the TelContainer type pelvovo.
        /// </summary>
        public sealed class Pelvovo : Base<Pelvovo.VarKey>
        {
            public class Default
            {
                public const int HttpPort = 80;
                public const int HttpsPort = 443;
                public const int AuthenticationRetryMaxCount = 3;

                public class ConnectionType
                {
                    public const string Https = "https";
                    public const string Http = "http";
                }
            }

            public class VarKey
            {
                public const string INAuthenticationName = "INAuthenticationName";
                public const string INAuthenticationPwd = "INAuthenticationPwd";
                public const string INConnectionType = "INConnectionType";
                public const string WebProxyEnabled = "WebProxyEnabled";
                public const string WebProxyHost = "WebProxyHost";
                public const string WebProxyPort = "WebProxyPort";
                public const string WebProxyUserName = "WebProxyUserName";
                public const string WebProxyUserPwd = "WebProxyUserPwd";
            }

            /// <summary>
            /// ctor that setup the needed configuration for the pelvovo PBX implementation type 
            /// </summary>
            /// <param name="a_container"></param>
            public Pelvovo(ATTPBXObjectSerial a_container)
            {
                m_funcIsHiddenKey = this.IsWebProxyHiddenKey;
                m_funcOverwriteWithHiddenKey = this.OverwriteWithWebProxyHiddenKey;
                m_funcUpdateDefaultValues = this.UpdateDefaultValues;
                Attach(a_container);
                Container.PBXType = ATTPBXType.Pelvovo;
            }
            /// <summary>
            /// Write access to host IP address.
            /// </summary>
            public string Domain
            {
                get
                {
                    return Container.HostIPAddress;
                }
                set
                {
                    Container.HostIPAddress = value;
                }
            }

            /// <summary>
            /// Write access to host port.
            /// </summary>
            public int Port
            {
                get
                {
                    return Container.Port;
                }
                set
                {
                    Container.Port = value;
                }
            }

            /// <summary>
            /// Write access to Connectopm Type
            /// </summary>
            public string ConnectionType
            {
                get
                {
                    // The default connection type and the allowed values come from the BroadWorks
                    // constants, and only https or http is accepted.
                    return GetVarString(VarKey.INConnectionType, BroadWorks.Default.ConnectionType.Https);
                }
                set
                {
                    if (String.IsNullOrEmpty(value))
                    {
                        value = BroadWorks.Default.ConnectionType.Https;
                    }
                    else if ((value != BroadWorks.Default.ConnectionType.Https) &&
                             (value != BroadWorks.Default.ConnectionType.Http))
                    {
                        // A value other than https, http or empty is rejected with
                        // ATTConfigException and nothing is stored.
                        throw new ATTConfigException(ResX.Ids_Ex_config_ValidationValueInvalidObj("INConnectionType", value));
                    }
                    SetVarString(VarKey.INConnectionType, value);
                }
            }

            /// <summary>
            /// Write access to user.
            /// </summary>
            public string User
            {
                get
                {
                    return GetVarString(VarKey.INAuthenticationName, "");
                }
                set
                {
                    SetVarString(VarKey.INAuthenticationName, value);
                }
            }

            /// <summary>
            /// Write access to password.
            /// </summary>
            public string Pwd
            {
                get
                {
                    return GetVarString(VarKey.INAuthenticationPwd, "");
                }
                set
                {
                    SetVarString(VarKey.INAuthenticationPwd, value);
                }
            }

            /// <summary>
            /// Update all depended default values
            /// </summary>
            private void UpdateDefaultValues()
            {
                if (0 == this.Container.Port)
                {
                    this.Container.Port = Default.HttpsPort;
                }
                // Unlike BroadWorks, a stored connection type is kept, and https is filled in only
                // when none is set.
                if (string.IsNullOrEmpty(GetVarString(VarKey.INConnectionType, null)))
                {
                    SetVarString(VarKey.INConnectionType, "https");
                }
            }
        }
    }
}
