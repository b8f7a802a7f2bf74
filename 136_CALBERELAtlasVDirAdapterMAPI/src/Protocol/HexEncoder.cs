/*
 * Converts between byte arrays and uppercase hexadecimal text, two characters per byte. The public
 * Encode/ToHex and Decode/FromHex calls wrap the private converters and turn any exception into
 * null, so callers only ever get a value, an empty array or null.
 */
using System;
using System.Linq;
using System.Text;

namespace CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol
{
    class HexEncoder
    {
        /// <summary>
        /// An empty or odd-length string yields an empty array, not null. Each character pair
        /// becomes one byte. Characters above 'Z' are read as 'a'-'f', those above '9' as 'A'-'F',
        /// and the rest as digits. For example, "1F" gives 0x10 from the '1' shifted four bits,
        /// ORed with 15 from the 'F', so 31.
        /// </summary>
        static byte[] hexToBinary(string str)
        {
            if (str.Length == 0 || str.Length % 2 != 0)
                return new byte[0];
            byte[] buffer = new byte[str.Length / 2];

            char c;
            for (var i = 0; i < buffer.Length; i++)
            {
                var j = i * 2;
                c = str[j];
                buffer[i] = (byte)(((c > '9') ? ((c > 'Z') ? (c - 'a' + 10) : (c - 'A' + 10)) : (c - '0')) << 4);
                c = str[j + 1];
                buffer[i] |= (byte)((c > '9') ? ((c > 'Z') ? (c - 'a' + 10) : (c - 'A' + 10)) : (c - '0'));
            }
            return buffer;
        }
        /// <summary>
        /// Each byte is written high nibble first, each nibble indexing the table, so 0x3C becomes
        /// "3C". An empty array yields null. A null array throws inside Count, and Encode catches
        /// that.
        /// </summary>
        static string binaryToHex(byte[] pBuffer)
        {
            char[] ABCDEF = { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'A', 'B', 'C', 'D', 'E', 'F' };
            int nLength = pBuffer.Count<byte>();
            if (pBuffer == null) return null;
            if (nLength < 1) return null;
            StringBuilder rv = new StringBuilder();
            for (int i = 0; i < nLength; i++)
            {
                byte bytLo, bytHi, bytX;

                bytX = pBuffer[i];
                bytHi = (byte)((bytX & 0xf0) >> 4);
                rv.Append(ABCDEF[bytHi]);
                bytLo = (byte)(bytX & 0x0f);
                rv.Append(ABCDEF[bytLo]);
            }
            return rv.ToString();
        }
        /// <summary>
        /// Returns null for a null or empty array and for any exception.
        /// </summary>
        public static string Encode(byte[] data)
        {
            string rv = null;
            try
            {
                rv = binaryToHex(data);
            }catch(Exception) { rv = null; }
            return rv;
        }
        public static string ToHex(byte[] data) { return Encode(data); }
        public static byte[] Decode(string sHex)
        {
            try
            {
                return hexToBinary(sHex);
            }catch(Exception) { return null; }
        }
        /// <summary>
        /// Returns null for null input before decoding. Odd-length or empty text still gives an
        /// empty array.
        /// </summary>
        public static byte[] FromHex(string shex)
        {
            if (shex == null)
                return null;
            return Decode(shex);
        }

    }
}
