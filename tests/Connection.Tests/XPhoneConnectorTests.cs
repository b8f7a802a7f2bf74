/*
 * Tests the XPhone connector's factory methods. A custom-login connector builds a net.tcp endpoint
 * from the host and port, and it reports a missing server through its open result. The default
 * parameters target IXPhoneContract on port 2230. WCF can build descriptions of the XPhone
 * contract and callback contracts.
 */
using System.Net;
using System.Net.Sockets;
using System.ServiceModel.Description;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using Xunit;

namespace Connection.Tests
{
    public class XPhoneConnectorTests
    {
        /// <summary>
        /// Binds to port 0 so the OS picks a free loopback port, reads the port back and stops the
        /// listener. Nothing listens there afterwards, which gives the first test its missing
        /// server.
        /// </summary>
        static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void CreateWithCustomLogin_BuildsEndpointForHostAndPort_AndReportsMissingServer()
        {
            int port = FreePort();
            // The using block disposes the connector even when an assertion throws.
            using (var connector = XPhoneConnector.CreateWithCustomLogin("127.0.0.1", "user", "secret", false, false, a_serverPort: port))
            {
                Assert.Equal($"net.tcp://127.0.0.1:{port}/", connector.ConnectionStateInfo.ServerInfo.ServerAddress);

                // No server: the open ends NotConnected with the connector's own error, not an exception.
                OpenConnectionResult result = connector.Open();
                Assert.Equal(ATConnectionState.NotConnected, result.State);
                // InternalException carries the connector's own server-unavailable exception type,
                // so the failure can be told apart by its type.
                Assert.IsType<ATClientConnectorServerUnavailableException>(result.InternalException);
                // After the failed open, the connector's own State must agree with the returned
                // result.
                Assert.Equal(ATConnectionState.NotConnected, connector.State);
            }
        }

        [Fact]
        public void CustomLoginParam_TargetsXPhoneContract_WithDefaultPort()
        {
            ATClientConnectorWithCustomLoginParam param = XPhoneConnector.CreateCustomLoginParam();
            Assert.Equal(typeof(IXPhoneContract), param.ContractType);
            param.ServerHost = "127.0.0.1";
            // No port was set on the parameter, so 2230 comes from its default. The URI has the
            // same net.tcp form and trailing slash as the connector's address.
            Assert.Equal("net.tcp://127.0.0.1:2230/", param.CreateServerUri().ToString());
        }

        [Fact]
        public void XPhoneContracts_FormValidWcfContracts()
        {
            // The channel factory builds this description: the modules' contracts must join without clashes.
            ContractDescription contract = ContractDescription.GetContract(typeof(IXPhoneContract));
            Assert.Equal(typeof(IXPhoneCallbackContract), contract.CallbackContractType);
            // At least one operation is declared directly on IXPhoneContract, not only on the
            // module contracts it joins.
            Assert.Contains(contract.Operations, a_op => a_op.DeclaringContract.ContractType == typeof(IXPhoneContract));
            // The expected name puts the module contract's interface name before the operation, as
            // in IATCMeetingClientContract.Start.
            Assert.Contains(contract.Operations, a_op => a_op.Name == "IATCMeetingClientContract.Start");
            // The second callback contract is described on its own and must have operations.
            Assert.NotEmpty(ContractDescription.GetContract(typeof(IXPhoneCallbackContract2)).Operations);
        }
    }
}
