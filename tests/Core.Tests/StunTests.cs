using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas.StunTurn;
using LumiSoft.Net.STUN.Message;
using Xunit;

namespace Core.Tests
{
    public class StunTests
    {
        [Fact]
        public void Message_is_encoded_with_header_and_padded_attributes_and_parsed_back()
        {
            var request = new STUN_Message { Type = STUN_MessageType.BindingRequest, ChangeIP = true, ChangePort = true, UserName = "abcde" };
            byte[] data = request.ToByteData();

            // Header: type, body length, magic cookie, then the 96 bit transaction id.
            Assert.Equal(new byte[] { 0x00, 0x01, 0x00, 20, 0x21, 0x12, 0xA4, 0x42 }, data.Take(8).ToArray());
            Assert.Equal(40, data.Length);
            // CHANGE-REQUEST with both flags, then USERNAME padded from 5 to 8 bytes.
            Assert.Equal(new byte[] { 0x00, 0x03, 0x00, 0x04, 0, 0, 0, 0x06, 0x00, 0x06, 0x00, 0x05 }, data.Skip(20).Take(12).ToArray());

            var parsed = new STUN_Message();
            parsed.Parse(data);
            Assert.Equal(request.TransactionID, parsed.TransactionID);
            Assert.True(parsed.ChangeIP && parsed.ChangePort);
            Assert.Equal("abcde", parsed.UserName);
        }

        [Fact]
        public void Xor_mapped_address_and_error_code_of_a_response_are_decoded()
        {
            var data = new byte[20 + 12 + 16];
            data[0] = 0x01; data[1] = 0x11;          // binding error response
            data[3] = 28;
            new byte[] { 0x21, 0x12, 0xA4, 0x42 }.CopyTo(data, 4);
            // XOR-MAPPED-ADDRESS 192.0.2.1:32853 (port ^ 0x2112, address ^ magic cookie)
            new byte[] { 0x00, 0x20, 0x00, 0x08, 0x00, 0x01, 0xA1, 0x47, 0xE1, 0x12, 0xA6, 0x43 }.CopyTo(data, 20);
            // ERROR-CODE 420 "Bad!"
            new byte[] { 0x00, 0x09, 0x00, 0x08, 0, 0, 4, 20, (byte)'B', (byte)'a', (byte)'d', (byte)'!' }.CopyTo(data, 32);

            var message = new STUN_Message();
            message.Parse(data);
            Assert.Equal(STUN_MessageType.BindingErrorResponse, message.Type);
            Assert.Equal(new IPEndPoint(IPAddress.Parse("192.0.2.1"), 32853), message.MappedAddress);
            Assert.Equal(420, message.ErrorCode.Code);
            Assert.Equal("Bad!", message.ErrorCode.ReasonText);
            Assert.Throws<ArgumentException>(() => message.Parse(data.Take(30).ToArray()));
        }

        [Fact]
        public void Query_classifies_the_nat_from_the_servers_answers()
        {
            // Stand-in STUN server on loopback: it answers plain binding requests from two ports (the second
            // one is its "changed address") and never answers a change request.
            using (var primary = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var other = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            using (var stop = new CancellationTokenSource(TimeSpan.FromSeconds(20)))
            {
                var changed = (IPEndPoint)other.Client.LocalEndPoint;
                var servers = new[] { Serve(primary, changed, stop.Token), Serve(other, changed, stop.Token) };

                var result = (ATStunResult)ATStunServices.QueryAsync("127.0.0.1", ((IPEndPoint)primary.Client.LocalEndPoint).Port).Result;
                stop.Cancel();

                // Test I answered (the socket is bound to any address, so the mapped address differs: NAT),
                // test II unanswered, test I at the changed address gives the same mapping, test III unanswered.
                Assert.Equal(ATStunNetType.PortRestrictedCone, result.NetType);
                Assert.Equal(IPAddress.Loopback, result.PublicEndpoint.Address);
            }

            // Nothing answers on the port: UDP counts as blocked. The silent socket holds the port, so the
            // query's own socket can't be given it and read back its own request.
            using (var silent = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0)))
            {
                var blocked = (ATStunResult)ATStunServices.QueryAsync("127.0.0.1", ((IPEndPoint)silent.Client.LocalEndPoint).Port).Result;
                Assert.Equal(ATStunNetType.UdpBlocked, blocked.NetType);
                Assert.Null(blocked.PublicEndpoint);
            }
        }

        private static Task Serve(UdpClient a_server, IPEndPoint a_changedAddress, CancellationToken a_stop)
        {
            return Task.Run(() =>
            {
                a_server.Client.ReceiveTimeout = 200;
                while (!a_stop.IsCancellationRequested)
                {
                    IPEndPoint from = null;
                    byte[] data;
                    try { data = a_server.Receive(ref from); }
                    catch (SocketException) { continue; }

                    var message = new STUN_Message();
                    message.Parse(data);
                    if (message.ChangeIP || message.ChangePort)
                        continue;
                    message.Type = STUN_MessageType.BindingResponse;
                    message.MappedAddress = from;
                    message.ChangedAddress = a_changedAddress;
                    var response = message.ToByteData();
                    a_server.Send(response, response.Length, from);
                }
            });
        }
    }
}
