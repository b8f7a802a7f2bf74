/*
 * Round-trips two kinds of Exchange connection configuration. One is an RPC-over-HTTP proxy map
 * kept as a registry value of the current user. The other is extended MAPI profile settings saved
 * as XML in a temp file. Each test removes what it wrote in a finally block, so a failing
 * assertion leaves no registry value or file behind.
 */
using System;
using System.IO;
using CALBEREL.Atlas.Mapi;
using Microsoft.Win32;
using Xunit;

namespace Core.Tests
{
    public class MapiTests
    {
        [Fact]
        public void Rpc_proxy_map_from_autodiscover_is_stored_and_read_back_only_when_complete()
        {
            var map = new ATRpcHttpProxyMap { UnresolvedServer = "exch01.example.test", RpcProxyServer = "mail.example.test", RpcHttpAuthenticationMethod = "Ntlm", RpcAuthenticationMethod = "Ntlm", UseSSL = true };
            try
            {
                // Every registry call here passes null as its first argument. The stored value is
                // read back as a single string.
                Assert.True(ATRpcHttpProxyMapRegistry.RegSetValue(null, map));
                Assert.True(ATRpcHttpProxyMapRegistry.RegGetProxyMap(null, out string stored));
                // The stored string is the unresolved server, '=', the proxy with an https scheme
                // because UseSSL is true, and then the two authentication methods, all
                // comma-separated.
                Assert.Equal("exch01.example.test=https://mail.example.test,Ntlm,Ntlm", stored);

                // An incomplete map is neither written nor does it replace the stored one.
                var incomplete = map.Clone();
                incomplete.RpcProxyServer = null;
                Assert.False(ATRpcHttpProxyMapRegistry.RegSetValue(null, incomplete));
                // The value written earlier still exists after the rejected write.
                Assert.True(ATRpcHttpProxyMapRegistry.RegExistsProxyMap(null));
            }
            finally
            {
                // Deletes the value directly through the registry API. The false argument stops
                // DeleteValue from throwing when the value is absent, and key? covers a missing
                // key.
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\ClientConnectionConfig", true))
                    key?.DeleteValue(ATRpcHttpProxyMapDefines.RegValueName, false);
            }
            // This check sits after the finally block, so it confirms that the cleanup itself
            // removed the value.
            Assert.False(ATRpcHttpProxyMapRegistry.RegExistsProxyMap(null));
        }

        [Fact]
        public void Profile_settings_written_as_xml_are_loaded_back()
        {
            var settings = new ATExtendedMapiProfileSettings { ExchangeServerVersion = 15, MapiType = ATExtendedMapiProfileSettings.MapiTypeExchange, ProfileName = "XPhone", MailboxName = "smith", UnresolvedServer = "exch01.example.test", ConnectFlags = 4 };
            // A GUID in the file name keeps repeated or parallel runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), "mapi-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                File.WriteAllText(file, settings.ToXml());
                var loaded = new ATExtendedMapiProfileSettings();
                // Load reports success as a bool. The fields asserted below must come through
                // ToXml and Load unchanged.
                Assert.True(loaded.Load(file));
                Assert.Equal(15, loaded.ExchangeServerVersion);
                Assert.Equal("XPhone", loaded.ProfileName);
                Assert.Equal("smith", loaded.MailboxName);
                Assert.Equal("exch01.example.test", loaded.UnresolvedServer);
                Assert.Equal(4, loaded.ConnectFlags);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
