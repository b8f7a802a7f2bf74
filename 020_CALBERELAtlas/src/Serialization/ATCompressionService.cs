/*
 * Compresses text or bytes with GZip into a Base64 string and reverses it. The encoded bytes are a
 * four-byte original-length prefix followed by the GZip data, and decompression reads that prefix
 * to size its output buffer.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace CALBEREL.Atlas.Serialization
{
    public static class ATCompressionService
    {
        /// <summary>
        /// Size of the length prefix; it matches the four bytes BitConverter writes for an Int32,
        /// and both directions use it.
        /// </summary>
        public static int ByteLengthOfInt = 4;

        public static string CompressString(string a_text)
        {
            byte[] buffer = System.Text.Encoding.UTF8.GetBytes(a_text);

            return CompressString(buffer);
        }

        public static string CompressString(byte[] a_stringAsBytes)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // leaveOpen is true so the memory stream can still be read after the GZip stream
                // is disposed, which writes out the final compressed block.
                using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Compress, true))
                {
                    gZipStream.Write(a_stringAsBytes, 0, a_stringAsBytes.Length);
                }

                memoryStream.Position = 0;
                byte[] compressedData = new byte[memoryStream.Length];
                memoryStream.Read(compressedData, 0, compressedData.Length);
                byte[] gZipData = new byte[compressedData.Length + ByteLengthOfInt];
                Buffer.BlockCopy(compressedData, 0, gZipData, ByteLengthOfInt, compressedData.Length);
                // The prefix holds the uncompressed length in the machine's byte order, as written
                // by BitConverter.
                Buffer.BlockCopy(BitConverter.GetBytes(a_stringAsBytes.Length), 0, gZipData, 0, ByteLengthOfInt);

                return Convert.ToBase64String(gZipData);
            }
        }

        public static string DecompressString(string a_compressedText)
        {
            byte[] gZipBuffer = DecompressStringAsBytes(a_compressedText);

            return System.Text.Encoding.UTF8.GetString(gZipBuffer);
        }

        public static Byte[] DecompressStringAsBytes(string a_compressedText)
        {
            byte[] gZipBuffer = Convert.FromBase64String(a_compressedText);

            using (MemoryStream memoryStream = new MemoryStream())
            {
                int dataLength = BitConverter.ToInt32(gZipBuffer, 0);
                memoryStream.Write(gZipBuffer, ByteLengthOfInt, gZipBuffer.Length - ByteLengthOfInt);
                byte[] buffer = new byte[dataLength];
                memoryStream.Position = 0;

                using (GZipStream gZipStream = new GZipStream(memoryStream, CompressionMode.Decompress))
                {
                    int totalRead = 0;
                    int bytesRead;
                    // Read may return fewer bytes than asked, so the loop runs until the buffer is
                    // full or the stream ends; unfilled bytes stay zero.
                    while (totalRead < buffer.Length && (bytesRead = gZipStream.Read(buffer, totalRead, buffer.Length - totalRead)) > 0)
                    {
                        totalRead += bytesRead;
                    }
                }
                return buffer;
            }
        }
    }
}
