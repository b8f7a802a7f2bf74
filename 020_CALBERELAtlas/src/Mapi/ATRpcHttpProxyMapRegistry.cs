using Microsoft.Win32;

using System;
using System.Linq;
using System.IO;
using System.Threading;

namespace CALBEREL.Atlas.Mapi
{
    // Check if WinHttp RPC Proxy is configured
    public class ATRpcHttpProxyMapRegistry : ATRpcHttpProxyMapDefines
    {
        // Atlas 10 - before the single and only call to Mapi logon the Proxy must be correctly configured
        // afterwards use cached value

        public const string RegistryWriteError = "ATRpcHttpProxyMapRegistry registry set value failed";
        /// <summary>
        /// The string doubles as the cached result, so callers can tell failure only by comparing
        /// against these constants.
        /// </summary>
        public const string RegistryLoadError = "ATRpcHttpProxyMapRegistry registry get RpcHttpProxyMap_Atlas value failed";

        private static readonly object s_lock = new object();

        #region cache rpcproxymap value

        /// <summary>
        /// Written once under s_lock and then only read, which lets getConfig return it without
        /// taking the lock.
        /// </summary>
        private static ATRpcHttpProxyMapConfig s_config;
        private static ATRpcHttpProxyMap s_map;
        /// <summary>
        /// Holds either a proxy map string or an error text, and a non-null value ends every later
        /// call early, so a failure is cached for the rest of the process too.
        /// </summary>
        private static string s_proxyMapValue;

        // return true if in process scenario the Proxy settings are available
        // an app may decide to present notes to the user to check the exchange settings and relogon
        public static bool IsValid()
        {
            lock (s_lock)
            {
                if (s_map != null) return true;
            }
            return false;
        }

        // check process user: determine process user account and mailbox address via GetCurrentProcessUser
        // service user return may be empty
        // get exchange autodiscover settings from Exchange and read proxymap settings
        // return empty string or error message on fail
        // note:
        // lock out writer thread first, then check cached value again
        public static string GetProxyMap(TextWriter ostr, ATExchangeConnectConfiguration a_ecc)
        {
            string svalue = null;
            // This first check runs without the lock, so repeat calls skip the registry and
            // autodiscover entirely.
            exchange(ref svalue, s_proxyMapValue);
            if (svalue != null)
                return svalue;

            string serr = null;

            // read autoconfiguration
            bool writeToRegistry = true;

            ATRpcHttpProxyMapConfig config = getConfig(ostr);

            if (!config.WriteAtlasRegistry)
                writeToRegistry = false;

            // 1st option is to use read value from atlas registry
            // expected during processing client apps
            lock (s_lock)
            {
                // Checked again under the lock because another thread may have stored a result
                // after the unlocked check.
                exchange(ref svalue, s_proxyMapValue);
                if (svalue != null)
                    return svalue;
                // service scenarios possible
                if (!writeToRegistry)
                {
                    // When registry writing is off, the stored value is used as is, and a load
                    // failure caches RegistryLoadError as the process-wide answer.
                    loadAtlas(ostr, out svalue);
                    exchange(ref s_proxyMapValue, svalue);
                    return svalue;
                }
            }

            // 2nd option is to use exchange connect config
            // constructed externally
            ATExchangeConnectConfiguration config2 = null;
            string serr2;
            // An outside configuration is used only if it passes the same checks; a null output
            // writer keeps that trial check silent.
            if (a_ecc != null && isValid(null, a_ecc, "", out serr2))
                config2 = a_ecc;
            if (config2 == null)
                // try Exchange autodiscover as fail-safe in case of User Profile App
                config2 = getConnectConfiguration(out serr);

            lock (s_lock)
            {
                // A third check is needed because the lock was released during the autodiscover
                // call.
                exchange(ref svalue, s_proxyMapValue);
                if (svalue != null)
                    return svalue;

                if (!isValid(ostr, config2, serr, out svalue))
                {
                    // serr stays null when a valid outside configuration was picked, so a fallback
                    // message is needed here.
                    if (serr == null)
                        serr = ProcessUserInvalidAutodiscover;
                    svalue = serr;
                    exchange(ref s_proxyMapValue, svalue);
                    return svalue;
                }

                // valid ecc settings available
                // - update map registry
                // - update program wide cache

                ATRpcHttpProxyMap map = config2.ProfileSettings.RpcHttpProxyMap;
                // s_map is set only after a successful registry write; on failure
                // RegistryWriteError is still cached, and IsValid then stays false.
                if (writeAtlas(ostr, map, out svalue))
                    s_map = map;
                exchange(ref s_proxyMapValue, svalue);
            }

            return svalue;
        }

        // note we can not depend on Unity
        private static ATRpcHttpProxyMapConfig getConfig(TextWriter ostr)
        {
            // cache readonly registry values
            ATRpcHttpProxyMapConfig configx = s_config;
            // The lock is taken only while the configuration is still missing.
            if (configx != null)
                return configx;

            lock (s_lock)
            {
                if (s_config != null)
                {
                    return s_config;
                }

                RegGetConfig(ostr, out s_config);

                // A missing or unparsable registry value falls back to a default configuration, so
                // getConfig never returns null.
                if (s_config == null)
                {
                    writeLine(ostr, "reg write failed, creating default proxymap config");
                    s_config = new ATRpcHttpProxyMapConfig();
                }
                configx = s_config;
            }

            return configx;
        }

        private static bool loadAtlas(TextWriter ostr, out string a_value)
        {
            a_value = null;
            string sval;
            bool ok = RegGetProxyMap(ostr, out sval);
            if (!ok)
            {
                a_value = RegistryLoadError;
                writeLine(ostr, a_value);
                return false;
            }
            // An empty stored value counts as a failure, the same as a read error.
            if (string.IsNullOrEmpty(sval))
            {
                a_value = RegistryLoadError;
                writeLine(ostr, a_value);
                return false;
            }

            a_value = sval;
            return true;
        }

        private static bool writeAtlas(TextWriter ostr, ATRpcHttpProxyMap proxyMap, out string a_value)
        {
            a_value = null;
            var map = proxyMap;
            bool ok = RegSetValue(ostr, map);
            if (!ok)
            {
                a_value = RegistryWriteError;
                return false;
            }

            // use the string value to check if the settings were properly stored
            a_value = map.ToProfileString();
            return true;
        }

        private static bool isValid(TextWriter ostr, ATExchangeConnectConfiguration ecc, string lastError, out string sval)
        {
            sval = null;

            if (ecc == null)
            {
                // A null lastError is replaced by a generic message, while an empty string passes
                // through unchanged.
                sval = lastError != null ? lastError : ProcessUserNoAutodiscover;
                writeLine(ostr, sval);
                return false;
            }
            if (!ecc.IsValid(true))
            {
                sval = lastError != null ? lastError : ProcessUserInvalidAutodiscover;
                writeLine(ostr, sval);
                return false;
            }


            string svalue;


            // exchange service is reachable
            ATRpcHttpProxyMap map = ecc.ProfileSettings.RpcHttpProxyMap;
            if (map == null)
            {
                sval = ProcessUserInvalidProxyMap;
                writeLine(ostr, sval);
                return false;
            }
            svalue = map.ToProfileString();
            if (string.IsNullOrEmpty(svalue))
            {
                sval = ProcessUserInvalidProxyMap;
                writeLine(ostr, sval);
                return false;
            }

            sval = svalue;
            return true;
        }

        private static ATExchangeConnectConfiguration getConnectConfiguration(out string serr)
        {
            string sMailbox = getMailbox(out serr);

            // if no mailbox yet return 
            if (sMailbox == null)
            {
                return null;
            }

            // get exchange autodiscover settings from Exchange
            string sval;
            var ecc = ATExchangeConnectConfiguration.Load(null, sMailbox, null);
            if (ecc == null)
            {
                serr = ProcessUserNoAutodiscover;
                return null;
            }

            if (!ecc.IsValid(true))
            {
                serr = ProcessUserInvalidAutodiscover;
                return null;
            }

            var settings = ecc.ProfileSettings;

            // exchange service is reachable
            ATRpcHttpProxyMap map = settings.RpcHttpProxyMap;
            if (map == null)
            {
                serr = ProcessUserInvalidProxyMap;
                return null;
            }
            sval = map.ToProfileString();
            // Only null is rejected here, while isValid also rejects an empty string, so an empty
            // profile string passes this step and fails later.
            if (sval == null)
            {
                serr = ProcessUserInvalidProxyMap;
                return null;
            }

            return ecc;
        }

        // error messages, if called before initializes user
        private static string getMailbox(out string serr)
        {
            serr = null;

            string sMailbox = null;

            var user = ATExchangeAccount.GetCurrentProcessUser();
            if (user == null)
            {
                serr = ProcessUserUndetermined;
                return null;
            }

            // if still a system user return
            bool bSystem = user.IsSystemUser();
            if (bSystem)
            {
                serr = ProcessUserSystem;
                return null;
            }

            sMailbox = user.Mailbox;

            if (string.IsNullOrEmpty(sMailbox))
            {
                serr = ProcessUserNoMailbox;
                return null;
            }

            // read the mailbox from process user
            return sMailbox;
        }
        #endregion cache rpcproxymap value


        // Atlas 10 - access value by name

        #region write access

        public static bool RegSetValue(TextWriter ostr, ATRpcHttpProxyMap proxyMap, string a_regKey)
        {
            bool ok = false;
            if (proxyMap == null)
                return false;
            if (a_regKey == null)
                return false;
            // An invalid map is never written, so bad values cannot overwrite a stored one.
            if (!proxyMap.IsValid())
                return false;

            string sregkey = a_regKey;
            string sregvalue = RegValueName;
            string svalue = proxyMap.ToProfileString();

            try
            {
                // Registry.SetValue creates the key if it is missing; any error is turned into a
                // false return.
                Registry.SetValue(sregkey, sregvalue, svalue, RegistryValueKind.String);
                ok = true;
            }
            catch (Exception e)
            {
                if (ostr != null)
                    ostr.WriteLine(e.Message);
                ok = false;
            }
            return ok;
        }

        public static bool RegSetValue(TextWriter ostr, ATRpcHttpProxyMap proxyMap)
        {
            bool ok = RegSetValue(ostr, proxyMap, RegKey);
            return ok;
        }

        #endregion write access

        #region read access

        public static bool RegGetValue(TextWriter ostr, string a_regValue, out string a_value)
        {
            a_value = null;
            bool ok = false;
            if (a_regValue == null)
                return false;

            string sval = null;
            try
            {
                // A missing value yields the default empty string and still counts as a successful
                // read, so callers must check the content.
                sval = Registry.GetValue(RegKey, a_regValue, (object)"") as string;
                a_value = sval;
                ok = true;
            }
            catch (Exception e)
            {
                writeLine(ostr, e.Message);
                ok = false;
            }
            return ok;
        }

        public static bool RegGetProxyMap(TextWriter ostr, out string a_value)
        {
            a_value = null;
            bool ok;
            string sval;
            ok = RegGetValue(ostr, RegValueName, out sval);
            if (!ok)
                return false;

            // A read that succeeds still fails here unless the text passes the format check.
            ok = checkRegValue(sval);
            if (ok)
                a_value = sval;
            return ok;
        }

        internal static bool RegGetConfig(TextWriter ostr, out ATRpcHttpProxyMapConfig a_config)
        {
            a_config = null;
            bool ok;
            string sval;
            ok = RegGetValue(ostr, RegConfigValueName,out sval);
            if (!ok)
                return false;


            var cfg = ATRpcHttpProxyMapConfig.LoadConfig(sval);
            if (cfg != null)
            {
                a_config = cfg;
                return true;
            }

            return false;
        }

        #endregion read access

        #region application

        public static bool RegExistsProxyMap(TextWriter ostr)
        {
            string sval;
            if (RegGetProxyMap(ostr, out sval))
                return true;
            return false;
        }

        #endregion application



        // validate initial value
        private static bool checkRegValue(string a_value)
        {
            if (string.IsNullOrEmpty(a_value))
                return false;

            // too short
            if (a_value.Length < 20)
                return false;

            // no value
            if (!a_value.Contains('='))
                return false;
            // no value
            if (!a_value.Contains(':'))
                return false;
            // no separator
            if (!a_value.Contains(','))
                return false;

            // key is first
            int i = a_value.IndexOf("=http", StringComparison.OrdinalIgnoreCase);
            // An index below 2 means there are fewer than two key characters before "=http", or no
            // such text at all, which gives -1.
            if (i < 2)
                return false;

            // base check ok, but cound be not neccessarily valid value
            return true;
        }

        private static void write(TextWriter ostr, string smsg)
        {
            if (ostr == null)
                return;

            if (smsg == null)
                return;

            ostr.Write(smsg);
        }

        private static void writeLine(TextWriter ostr, string smsg)
        {
            if (ostr == null)
                return;

            if (smsg == null)
                return;

            ostr.WriteLine(smsg);
        }
        private static void exchange(ref string a_target, string a_source)
        {
            // Interlocked.Exchange works only on the variable passed by ref, so the field write is
            // atomic but this does not protect the read of the source value.
            System.Threading.Interlocked.Exchange(ref a_target, a_source);
        }

        private static void exchange(ref ATRpcHttpProxyMapConfig a_target, ATRpcHttpProxyMapConfig a_source)
        {
            System.Threading.Interlocked.Exchange(ref a_target, a_source);
        }

        private static bool isUserSystem()
        {
            //
            // Must check to see if we are running under the SYSTEM account to find out if we should automatically configure the proxy
            //

            System.Security.Principal.WindowsIdentity currentUserIdent = null;
            try { currentUserIdent = System.Security.Principal.WindowsIdentity.GetCurrent(); }
            catch { };
            if (currentUserIdent == null)
                return false;

            bool bSys = currentUserIdent.IsSystem;
            currentUserIdent.Dispose();
            return bSys;
        }
    }
}
