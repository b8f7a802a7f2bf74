// Part of the STUN client whose other files (STUN_NetType, STUN_MessageType) 020 includes; written from its callers.
using System;
using System.Net;
using System.Text;

namespace LumiSoft.Net.STUN.Message
{
    /// <summary>
    /// STUN message (RFC 3489 / RFC 5389): 20 byte header (type, length, magic cookie, transaction id)
    /// followed by TLV attributes, each padded to 4 bytes.
    /// </summary>
    public class STUN_Message
    {
        /// <summary>
        /// This is the fixed value from RFC 5389, written at bytes 4 to 7 of the header. It is also
        /// the XOR key for XOR-MAPPED-ADDRESS.
        /// </summary>
        private const int MagicCookie = 0x2112A442;

        /// <summary>
        /// Types from 0x8000 upward are comprehension-optional in RFC 5389. Types not listed here
        /// are skipped by Parse.
        /// </summary>
        private enum AttributeType
        {
            MappedAddress = 0x0001,
            ResponseAddress = 0x0002,
            ChangeRequest = 0x0003,
            SourceAddress = 0x0004,
            ChangedAddress = 0x0005,
            Username = 0x0006,
            ErrorCode = 0x0009,
            XorMappedAddress = 0x0020,
            Software = 0x8022,
            OtherAddress = 0x802C,
        }

        public STUN_Message()
        {
            // Each new message gets 12 random bytes. DoTransaction matches a response to its
            // request by these bytes.
            TransactionID = new byte[12];
            new Random().NextBytes(TransactionID);
        }

        public STUN_MessageType Type { get; set; }

        /// <summary>96 bit transaction id (after the magic cookie).</summary>
        public byte[] TransactionID { get; private set; }

        public IPEndPoint MappedAddress { get; set; }

        public IPEndPoint ResponseAddress { get; set; }

        public IPEndPoint SourceAddress { get; set; }

        public IPEndPoint ChangedAddress { get; set; }

        public string UserName { get; set; }

        /// <summary>SOFTWARE attribute (SERVER in RFC 3489).</summary>
        public string ServerName { get; set; }

        public STUN_t_ErrorCode ErrorCode { get; set; }

        /// <summary>CHANGE-REQUEST: the server answers from its other IP address.</summary>
        public bool ChangeIP { get; set; }

        /// <summary>CHANGE-REQUEST: the server answers from its other port.</summary>
        public bool ChangePort { get; set; }

        public byte[] ToByteData()
        {
            var body = new System.IO.MemoryStream();
            if (ChangeIP || ChangePort)
                WriteAttribute(body, AttributeType.ChangeRequest, new byte[] { 0, 0, 0, (byte)((ChangeIP ? 4 : 0) | (ChangePort ? 2 : 0)) });
            if (ResponseAddress != null)
                WriteAttribute(body, AttributeType.ResponseAddress, EncodeAddress(ResponseAddress));
            if (MappedAddress != null)
                WriteAttribute(body, AttributeType.MappedAddress, EncodeAddress(MappedAddress));
            if (SourceAddress != null)
                WriteAttribute(body, AttributeType.SourceAddress, EncodeAddress(SourceAddress));
            if (ChangedAddress != null)
                WriteAttribute(body, AttributeType.ChangedAddress, EncodeAddress(ChangedAddress));
            if (UserName != null)
                WriteAttribute(body, AttributeType.Username, Encoding.UTF8.GetBytes(UserName));
            if (ErrorCode != null)
            {
                var reason = Encoding.UTF8.GetBytes(ErrorCode.ReasonText ?? "");
                var value = new byte[4 + reason.Length];
                // The code is split into class and number, for example 420 becomes 4 in byte 2 and
                // 20 in byte 3.
                value[2] = (byte)(ErrorCode.Code / 100);
                value[3] = (byte)(ErrorCode.Code % 100);
                Array.Copy(reason, 0, value, 4, reason.Length);
                WriteAttribute(body, AttributeType.ErrorCode, value);
            }
            if (ServerName != null)
                WriteAttribute(body, AttributeType.Software, Encoding.UTF8.GetBytes(ServerName));

            // The header is always 20 bytes. Its length field counts only the attributes, which
            // are already padded.
            var data = new byte[20 + body.Length];
            WriteUInt16(data, 0, (int)Type);
            WriteUInt16(data, 2, (int)body.Length);
            WriteUInt32(data, 4, MagicCookie);
            Array.Copy(TransactionID, 0, data, 8, 12);
            body.ToArray().CopyTo(data, 20);
            return data;
        }

        public void Parse(byte[] data)
        {
            // Both this check and the length check throw ArgumentException, which DoTransaction
            // catches to skip datagrams it cannot parse.
            if (data == null || data.Length < 20)
                throw new ArgumentException("Invalid STUN message: less than 20 bytes.");
            Type = (STUN_MessageType)ReadUInt16(data, 0);
            int length = ReadUInt16(data, 2);
            if (20 + length > data.Length)
                throw new ArgumentException("Invalid STUN message: length exceeds the data.");
            // The received id replaces the random one before any attribute is read. XorAddress
            // needs it to decode IPv6 XOR-MAPPED-ADDRESS.
            TransactionID = new byte[12];
            Array.Copy(data, 8, TransactionID, 0, 12);

            int offset = 20;
            // Stops at the declared length, so any trailing bytes in the datagram are ignored. It
            // also stops when fewer than 4 bytes remain for an attribute header.
            while (offset + 4 <= 20 + length)
            {
                var type = (AttributeType)ReadUInt16(data, offset);
                int valueLength = ReadUInt16(data, offset + 2);
                int valueOffset = offset + 4;
                // The bound is the whole buffer, not the declared length, so an attribute may run
                // past the length field as long as the array holds it.
                if (valueOffset + valueLength > data.Length)
                    throw new ArgumentException("Invalid STUN message: attribute exceeds the data.");
                switch (type)
                {
                    case AttributeType.MappedAddress:
                        // A plain MAPPED-ADDRESS is used only when none is set yet.
                        // XOR-MAPPED-ADDRESS always overwrites, so the XOR form wins whatever the
                        // order.
                        if (MappedAddress == null) MappedAddress = DecodeAddress(data, valueOffset, false);
                        break;
                    case AttributeType.XorMappedAddress:
                        MappedAddress = DecodeAddress(data, valueOffset, true);
                        break;
                    case AttributeType.ResponseAddress: ResponseAddress = DecodeAddress(data, valueOffset, false); break;
                    case AttributeType.SourceAddress: SourceAddress = DecodeAddress(data, valueOffset, false); break;
                    case AttributeType.ChangedAddress: ChangedAddress = DecodeAddress(data, valueOffset, false); break;
                    case AttributeType.OtherAddress:
                        // OTHER-ADDRESS fills in only when CHANGED-ADDRESS is absent, while a
                        // later CHANGED-ADDRESS still overwrites it.
                        if (ChangedAddress == null) ChangedAddress = DecodeAddress(data, valueOffset, false);
                        break;
                    case AttributeType.Username: UserName = Encoding.UTF8.GetString(data, valueOffset, valueLength); break;
                    case AttributeType.Software: ServerName = Encoding.UTF8.GetString(data, valueOffset, valueLength); break;
                    case AttributeType.ChangeRequest:
                        ChangeIP = (data[valueOffset + 3] & 4) != 0;
                        ChangePort = (data[valueOffset + 3] & 2) != 0;
                        break;
                    case AttributeType.ErrorCode:
                        // The class is masked to its low 3 bits and multiplied by 100. Bytes 4 and
                        // 20 give 420, and the reason text follows the first 4 bytes.
                        ErrorCode = new STUN_t_ErrorCode((data[valueOffset + 2] & 0x7) * 100 + data[valueOffset + 3],
                            Encoding.UTF8.GetString(data, valueOffset + 4, valueLength - 4));
                        break;
                }
                // Values are padded to a multiple of 4, so a 5-byte value advances the offset by 4
                // + 8.
                offset = valueOffset + ((valueLength + 3) & ~3);
            }
        }

        private static byte[] EncodeAddress(IPEndPoint a_endPoint)
        {
            var address = a_endPoint.Address.GetAddressBytes();
            var value = new byte[4 + address.Length];
            // Byte 0 stays zero. The family byte is 1 for a 4-byte IPv4 address and 2 otherwise.
            value[1] = (byte)(address.Length == 4 ? 1 : 2);
            WriteUInt16(value, 2, a_endPoint.Port);
            Array.Copy(address, 0, value, 4, address.Length);
            return value;
        }

        private IPEndPoint DecodeAddress(byte[] a_data, int a_offset, bool a_xor)
        {
            // The port is XORed with the top 16 bits of the cookie, 0x2112.
            int port = ReadUInt16(a_data, a_offset + 2) ^ (a_xor ? MagicCookie >> 16 : 0);
            // Family 2 reads 16 bytes; any other family value reads 4.
            var address = new byte[a_data[a_offset + 1] == 2 ? 16 : 4];
            Array.Copy(a_data, a_offset + 4, address, 0, address.Length);
            if (a_xor)
                XorAddress(address);
            return new IPEndPoint(new IPAddress(address), port);
        }

        /// <summary>XOR with the magic cookie, and for IPv6 also with the transaction id.</summary>
        private void XorAddress(byte[] a_address)
        {
            // The key is the cookie followed by the transaction id. IPv4 uses only its first 4
            // bytes, the cookie, while IPv6 uses all 16.
            var key = new byte[16];
            WriteUInt32(key, 0, MagicCookie);
            Array.Copy(TransactionID, 0, key, 4, 12);
            for (int i = 0; i < a_address.Length; i++)
                a_address[i] ^= key[i];
        }

        private static void WriteAttribute(System.IO.Stream a_stream, AttributeType a_type, byte[] a_value)
        {
            var header = new byte[4];
            WriteUInt16(header, 0, (int)a_type);
            WriteUInt16(header, 2, a_value.Length);
            a_stream.Write(header, 0, 4);
            a_stream.Write(a_value, 0, a_value.Length);
            // Pads with zeros to the next multiple of 4. A 5-byte value gets 3 bytes, and an
            // 8-byte value gets (4 - 0) % 4 = 0.
            a_stream.Write(new byte[3], 0, (4 - a_value.Length % 4) % 4);
        }

        private static int ReadUInt16(byte[] a_data, int a_offset)
        {
            // Network byte order: the high byte comes first.
            return (a_data[a_offset] << 8) | a_data[a_offset + 1];
        }

        private static void WriteUInt16(byte[] a_data, int a_offset, int a_value)
        {
            a_data[a_offset] = (byte)(a_value >> 8);
            a_data[a_offset + 1] = (byte)a_value;
        }

        private static void WriteUInt32(byte[] a_data, int a_offset, int a_value)
        {
            // Writes the high 16 bits first, then the low 16 bits, which gives a big-endian 32-bit
            // value.
            WriteUInt16(a_data, a_offset, a_value >> 16);
            WriteUInt16(a_data, a_offset + 2, a_value);
        }
    }
}
