// Part of the STUN client whose other files (STUN_NetType, STUN_MessageType) 020 includes; written from its callers.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using LumiSoft.Net.STUN.Message;

namespace LumiSoft.Net.STUN.Client
{
    /// <summary>
    /// STUN client: determines the NAT type with the tests of RFC 3489 (chapter 10.1).
    /// Test ids given to the callback: 1 = test I, 2 = test II (change IP and port), 12 = test I to the
    /// server's changed address, 3 = test III (change port). The callback gets each test's response
    /// (null: none) and returns false to stop the query, which then ends as NATDetectionWithErrorsReturned.
    /// </summary>
    public class STUN_Client
    {
        private static readonly int[] s_receiveTimeouts = { 100, 200, 400, 800 };

        public static STUN_Result Query(string host, int port, IPEndPoint localEP, Func<int, STUN_Message, bool> testCallback)
        {
            using (var socket = new Socket(localEP.AddressFamily, SocketType.Dgram, ProtocolType.Udp))
            {
                socket.Bind(localEP);
                return Query(host, port, socket, testCallback);
            }
        }

        public static STUN_Result Query(string host, int port, Socket socket, Func<int, STUN_Message, bool> testCallback)
        {
            var server = new IPEndPoint(Dns.GetHostAddresses(host).First(a_address => a_address.AddressFamily == socket.AddressFamily), port);
            var errors = new STUN_Result(STUN_NetType.NATDetectionWithErrorsReturned, null);

            // Test I
            var test1 = DoTransaction(new STUN_Message { Type = STUN_MessageType.BindingRequest }, socket, server);
            if (!Continue(testCallback, 1, test1)) return errors;
            if (test1 == null) return new STUN_Result(STUN_NetType.UdpBlocked, null);
            if (test1.Type != STUN_MessageType.BindingResponse || test1.MappedAddress == null) return errors;

            // Test II
            var test2 = DoTransaction(new STUN_Message { Type = STUN_MessageType.BindingRequest, ChangeIP = true, ChangePort = true }, socket, server);
            if (!Continue(testCallback, 2, test2)) return errors;

            if (test1.MappedAddress.Equals(socket.LocalEndPoint))
                return new STUN_Result(test2 != null ? STUN_NetType.OpenInternet : STUN_NetType.SymmetricUdpFirewall, test1.MappedAddress);
            if (test2 != null)
                return new STUN_Result(STUN_NetType.FullCone, test1.MappedAddress);

            // Test I to the changed address
            if (test1.ChangedAddress == null) return errors;
            var test12 = DoTransaction(new STUN_Message { Type = STUN_MessageType.BindingRequest }, socket, test1.ChangedAddress);
            if (!Continue(testCallback, 12, test12) || test12 == null || test12.MappedAddress == null) return errors;
            if (!test12.MappedAddress.Equals(test1.MappedAddress))
                return new STUN_Result(STUN_NetType.Symmetric, test1.MappedAddress);

            // Test III
            var test3 = DoTransaction(new STUN_Message { Type = STUN_MessageType.BindingRequest, ChangePort = true }, socket, test1.ChangedAddress);
            if (!Continue(testCallback, 3, test3)) return errors;
            return new STUN_Result(test3 != null ? STUN_NetType.RestrictedCone : STUN_NetType.PortRestrictedCone, test1.MappedAddress);
        }

        private static bool Continue(Func<int, STUN_Message, bool> a_callback, int a_testId, STUN_Message a_response)
        {
            return a_callback == null || a_callback(a_testId, a_response);
        }

        /// <summary>
        /// Sends the request (repeated with growing wait times) and returns the response with the same
        /// transaction id, or null when none arrives.
        /// </summary>
        private static STUN_Message DoTransaction(STUN_Message a_request, Socket a_socket, IPEndPoint a_remoteEP)
        {
            var requestData = a_request.ToByteData();
            var buffer = new byte[2048];
            foreach (var timeout in s_receiveTimeouts)
            {
                a_socket.SendTo(requestData, a_remoteEP);
                var deadline = DateTime.UtcNow.AddMilliseconds(timeout);
                TimeSpan left;
                while ((left = deadline - DateTime.UtcNow) > TimeSpan.Zero)
                {
                    if (!a_socket.Poll((int)left.TotalMilliseconds * 1000, SelectMode.SelectRead))
                        break;
                    EndPoint from = new IPEndPoint(a_remoteEP.AddressFamily == AddressFamily.InterNetwork ? IPAddress.Any : IPAddress.IPv6Any, 0);
                    int count;
                    try
                    {
                        count = a_socket.ReceiveFrom(buffer, ref from);
                    }
                    catch (SocketException)
                    {
                        continue; // e.g. ICMP port unreachable
                    }
                    try
                    {
                        var response = new STUN_Message();
                        response.Parse(buffer.Take(count).ToArray());
                        if (response.TransactionID.SequenceEqual(a_request.TransactionID))
                            return response;
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            return null;
        }
    }
}
