// Stand-in for the IceLink core library (media engine, not served): addresses, UDP sockets and STUN messages.
// Connections of the stand-in open no sockets; these are the members the application's patches name.
using System;
using System.Net;
using System.Net.Sockets;

namespace VALMEBEX.IceLink
{
    /// <summary>
    /// Models transport addresses, a UDP socket and STUN messages. MaskFromPrefixLength takes
    /// min(8, remaining prefix) bits per byte, so 20 gives 255.255.240.0. UdpSocket binds an
    /// ephemeral port for one address family. It rejects a send to the other family, judged by a
    /// colon in the address. It logs socket errors listed in UdpSocketErrorFilterCustom and reports
    /// them as success. Message.WriteTo writes type, attribute length, four fixed bytes,
    /// transaction id and attributes.
    /// </summary>
    public class TransportAddress
    {
        public TransportAddress(string ipAddress, int port)
        {
            IPAddress = ipAddress;
            Port = port;
        }

        public string IPAddress { get; private set; }

        public int Port { get; private set; }

        /// <summary>
        /// The subnet mask of a prefix length, e.g. 24 gives 255.255.255.0.
        /// </summary>
        public static string MaskFromPrefixLength(int prefixLength, bool ipv6)
        {
            var bytes = new byte[ipv6 ? 16 : 4];
            for (var i = 0; i < bytes.Length; i++)
            {
                var bits = Math.Max(0, Math.Min(8, prefixLength - 8 * i));
                bytes[i] = (byte)(0xFF00 >> bits);
            }
            return new System.Net.IPAddress(bytes).ToString();
        }
    }

    public abstract class DatagramSocket
    {
        public bool IsClosed { get; protected set; }

        public Error Send(DataBuffer buffer, string ipAddress, int port)
        {
            return DoSend(buffer, ipAddress, port);
        }

        protected abstract Error DoSend(DataBuffer buffer, string ipAddress, int port);
    }

    public class UdpSocket : DatagramSocket
    {
        private static readonly ILog _Log = Log.GetLogger(typeof(UdpSocket));
        private readonly bool _IPv6;

        public UdpSocket(bool ipv6)
        {
            _IPv6 = ipv6;
            Socket = new Socket(ipv6 ? AddressFamily.InterNetworkV6 : AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            Socket.Bind(new IPEndPoint(ipv6 ? System.Net.IPAddress.IPv6Any : System.Net.IPAddress.Any, 0));
        }

        /// <summary>
        /// Socket error codes that a send treats as temporary.
        /// </summary>
        public static int[] UdpSocketErrorFilterCustom { get; set; }

        public Socket Socket { get; private set; }

        public string LocalIPAddress
        {
            get { return ((IPEndPoint)Socket.LocalEndPoint).Address.ToString(); }
        }

        public int LocalPort
        {
            get { return ((IPEndPoint)Socket.LocalEndPoint).Port; }
        }

        private static bool IsIPv6(string ipAddress)
        {
            return ipAddress.Contains(":");
        }

        public void Close()
        {
            IsClosed = true;
            Socket.Close();
        }

        protected override Error DoSend(DataBuffer buffer, string ipAddress, int port)
        {
            if (IsIPv6(ipAddress) != _IPv6)
            {
                return new Error(ErrorCode.DatagramSocketAddressFamilyMismatch, "Address family of " + ipAddress + " does not match the socket.");
            }
            try
            {
                Socket.SendTo(buffer.Data, buffer.Index, buffer.Length, SocketFlags.None, new IPEndPoint(System.Net.IPAddress.Parse(ipAddress), port));
                return null;
            }
            catch (SocketException ex) when (UdpSocketErrorFilterCustom != null && Array.IndexOf(UdpSocketErrorFilterCustom, (int)ex.SocketErrorCode) >= 0)
            {
                _Log.Debug("Temporarily failed to send to " + ipAddress + ":" + port, ex);
                return null;
            }
            catch (Exception ex)
            {
                return new Error(ErrorCode.DatagramSocketSendFailed, ex);
            }
        }
    }
}

namespace VALMEBEX.IceLink.Stun
{
    /// <summary>
    /// A STUN message (RFC 5389): type, transaction id and the encoded attributes.
    /// </summary>
    public class Message
    {
        public Message(int type, byte[] transactionId, byte[] attributes)
        {
            Type = type;
            TransactionId = transactionId;
            Attributes = attributes ?? new byte[0];
        }

        public int Type { get; private set; }

        public byte[] TransactionId { get; private set; }

        public byte[] Attributes { get; private set; }

        public int GetLength()
        {
            return 20 + Attributes.Length;
        }

        /// <summary>
        /// Writes the 20-byte header and the attributes in network byte order.
        /// </summary>
        public void WriteTo(DataBuffer buffer)
        {
            var header = new byte[] { (byte)(Type >> 8), (byte)Type, (byte)(Attributes.Length >> 8), (byte)Attributes.Length, 0x21, 0x12, 0xA4, 0x42 };
            Buffer.BlockCopy(header, 0, buffer.Data, buffer.Index, 8);
            Buffer.BlockCopy(TransactionId, 0, buffer.Data, buffer.Index + 8, 12);
            Buffer.BlockCopy(Attributes, 0, buffer.Data, buffer.Index + 20, Attributes.Length);
        }
    }
}
