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
                Assert.True(ATRpcHttpProxyMapRegistry.RegSetValue(null, map));
                Assert.True(ATRpcHttpProxyMapRegistry.RegGetProxyMap(null, out string stored));
                Assert.Equal("exch01.example.test=https://mail.example.test,Ntlm,Ntlm", stored);

                // An incomplete map is neither written nor does it replace the stored one.
                var incomplete = map.Clone();
                incomplete.RpcProxyServer = null;
                Assert.False(ATRpcHttpProxyMapRegistry.RegSetValue(null, incomplete));
                Assert.True(ATRpcHttpProxyMapRegistry.RegExistsProxyMap(null));
            }
            finally
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\CALBEREL\ClientConnectionConfig", true))
                    key?.DeleteValue(ATRpcHttpProxyMapDefines.RegValueName, false);
            }
            Assert.False(ATRpcHttpProxyMapRegistry.RegExistsProxyMap(null));
        }
    }
}
