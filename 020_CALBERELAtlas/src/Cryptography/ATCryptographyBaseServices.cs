/*
 * Provides AES (Rijndael, CBC, zero padding) encryption and decryption of byte blocks, strings and
 * messages, with 16-byte keys derived by MD5 from passwords, plus Base64 text encoding,
 * MD5-then-encrypt signatures, a 32-bit string hash and string conversion through
 * ATSerialisationServices. Strings are written as length-prefixed UTF-16LE bytes, encrypted block
 * by block with Encrypt, and Base64-encoded into ASCII text; Decrypt2String runs the same path
 * backwards. The message methods come in Stream and byte[] pairs that share one wire format, so
 * either variant of EncryptMsg can be read by either DecryptMsg, and SignMsg output by VerifyMsg.
 * Every cipher instance that transforms data sets CBC, PaddingMode.Zeros and a freshly allocated
 * 16-byte IV, and each decryption or verification depends on that match and on the same ATKey. The
 * only shared state is the lazily cached Base64 signature length in m_signatureBase64Length.
 */
#region USING DIRECTIVES

using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using CALBEREL.Atlas.Serialisation;

#endregion

namespace CALBEREL.Atlas.Cryptography
{
    /// <summary>
    /// Public Services of the ATLAS Cryptography component.
    /// </summary>
    public static class ATCryptographyBaseServices
    {
        /// <summary>
        /// Encrypts the specified contents of a memory stream by AES encryption to a <see cref="string"/> using specific <see cref="ATKey"/>.
        /// </summary>
        /// <param name="a_memoryStream">Memory stream to be encrypted.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <returns>Bse64 encrypted string.</returns>
        public static string Encrypt2String(MemoryStream a_memoryStream, ATKey a_key)
        {
            // ToArray copies the whole contents whatever the current Position is, so the caller
            // need not rewind the stream after writing to it.
            byte[] inBlock = a_memoryStream.ToArray();
            byte[] encryptedBLOCK;
            // The encrypted block is the input length rounded up to a multiple of 16, e.g. 5 bytes
            // in gives 16 bytes out.
            ATCryptographyBaseServices.Encrypt(inBlock, a_key, out encryptedBLOCK);
            byte[] base64;
            ATCryptographyBaseServices.ToBase64(encryptedBLOCK, out base64);

            ASCIIEncoding ae = new ASCIIEncoding();
            // Base64 output consists only of ASCII characters, so decoding it as ASCII yields
            // exactly the Base64 text.
            string encryptedString = ae.GetString(base64);
            return encryptedString;
        }
        /// <summary>
        /// Encrypts the given String by AES encryption to a <see cref="string"/> using specific <see cref="ATKey"/>.
        /// </summary>
        /// <param name="a_value"><see cref="string"/> to be encrypted.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <returns>Bse64 encrypted string.</returns>
        public static string Encrypt2String(string a_value, ATKey a_key)
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                // Write(string) puts a 7-bit encoded byte count in front of the UTF-16LE bytes,
                // e.g. "ab" becomes 04 61 00 62 00, five bytes that Encrypt pads to 16 and Base64
                // turns into 24 characters; the prefix is what lets Decrypt2String drop the zero
                // padding again.
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream, Encoding.GetEncoding(1200)))  // 1200 == UTF-16LE
                {
                    binaryWriter.Write(a_value);

                    // The call sits inside both using blocks so that memoryStream is still open
                    // when Encrypt2String reads it.
                    return ATCryptographyBaseServices.Encrypt2String(memoryStream, a_key);
                }
            }
        }
        /// <summary>
        /// Encrypt new password and current password using current password as cryptographic key.
        /// </summary>
        /// <param name="newPassword">The new password.</param>
        /// <param name="currentPassword">The current password.</param>
        /// <returns>Bse64 encrypted string.</returns>
        public static string EncryptNewPassword(string newPassword, string currentPassword)
        {
            using (MemoryStream messageMemory = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(messageMemory, Encoding.GetEncoding(1200)))  // 1200 == UTF-16LE
                {
                    // The two strings follow each other, each with its own length prefix, so a
                    // reader must call ReadString twice in this order to get both.
                    binaryWriter.Write(newPassword);
                    binaryWriter.Write(currentPassword);

                    // The key comes from currentPassword alone, so only a holder of that password
                    // can decrypt; Decrypt2String with that key performs a single ReadString and
                    // therefore returns only newPassword.
                    return ATCryptographyBaseServices.Encrypt2String(messageMemory, ATCryptographyBaseServices.CreateKey4Digest(currentPassword));
                }
            }
        }
        /// <summary>
        /// Decrypts the given Base64 encrypted String to an unencrypted string using specific <see cref="ATKey"/>.
        /// </summary>
        /// <param name="a_cryptvalue">Base64 encrypted string.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <returns>Unencrypted string.</returns>
        public static string Decrypt2String(string a_cryptvalue, ATKey a_key)
        {
            ASCIIEncoding ae = new ASCIIEncoding();

            byte[] base64 = ae.GetBytes(a_cryptvalue);
            byte[] encryptedBLOCK;
            // Whitespace in the text is skipped; any other non-Base64 character makes the
            // transform throw.
            ATCryptographyBaseServices.FromBase64(base64, out encryptedBLOCK);

            byte[] decryptedBLOCK;
            // The decrypted block still carries the zero bytes that Encrypt added up to the next
            // multiple of 16.
            ATCryptographyBaseServices.Decrypt(encryptedBLOCK, a_key, out decryptedBLOCK);

            using (MemoryStream memoryStream = new MemoryStream(decryptedBLOCK))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream, Encoding.GetEncoding(1200)))  // 1200 == UTF-16LE
                {
                    // ReadString reads the length prefix and then exactly that many bytes, so
                    // trailing zero padding is ignored; with a wrong key the prefix is arbitrary,
                    // and the call can throw or return unreadable text instead of reporting a
                    // mismatch.
                    string decryptedString = binaryReader.ReadString();
                    return decryptedString;
                }
            }
        }
        /// <summary>
        /// Creates a key to be used as key for the cryptographic algorithm AES.
        /// </summary>
        /// <param name="a_password">Is used to calculate the AES key.</param>
        /// <returns>The <see cref="ATKey"/>.</returns>
        public static ATKey CreateKey4Digest(string a_password)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.GetEncoding(1200)))  // 1200 == UTF-16LE
                {
                    // A null password writes nothing, so the key is the MD5 of empty input rather
                    // than an exception.
                    if (a_password != null)
                    {
                        for (int i = 0; i < a_password.Length; i++)
                        {
                            // Write(char) encodes each character as two UTF-16LE bytes with no
                            // length prefix, e.g. "ab" hashes the bytes 61 00 62 00; a lone
                            // surrogate character makes Write(char) throw ArgumentException.
                            writer.Write(a_password[i]);
                        }
                    }
                    // ComputeHash reads from the current position, which is at the end after
                    // writing; without this seek the hash would cover no bytes at all.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (MD5 md5 = new MD5CryptoServiceProvider())
                    {
                        // MD5 yields 16 bytes, which Rijndael accepts as a 128-bit key.
                        return new ATKey(md5.ComputeHash(stream));
                    }
                }
            }
        }
        /// <summary>
        /// Creates an AES key which is a composition of a password and a session key.
        /// </summary>
        /// <param name="a_password">Is used to calculate the AES key.</param>
        /// <param name="a_sessionkey">Is used to calculate the AES key.</param>
        /// <param name="a_key">The <see cref="ATKey"/>.</param>
        public static void CreateKey4Message(string a_password, string a_sessionkey, out ATKey a_key)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.GetEncoding(1200)))  // 1200 == UTF-16LE
                {
                    int i;
                    // Unlike CreateKey4Digest there is no null check, so a null password or
                    // session key throws when its Length is read.
                    for (i = 0; i < a_password.Length; i++)
                    {
                        writer.Write(a_password[i]);
                    }
                    // The session key characters follow the password characters directly, with
                    // nothing between them, and both are hashed as one sequence.
                    for (i = 0; i < a_sessionkey.Length; i++)
                    {
                        writer.Write(a_sessionkey[i]);
                    }
                    // Rewinding is required for the same reason as in CreateKey4Digest:
                    // ComputeHash starts at the current position.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (MD5 md5 = new MD5CryptoServiceProvider())
                    {
                        a_key = new ATKey(md5.ComputeHash(stream));
                    }
                }
            }
        }

        /// <summary>
        /// Determines the size of an encrypted block
        /// The result is never less than the size of the block which has to be encrypted
        /// But in a direct relationship with the block cipher size
        /// (EG encryption in 8 byte block into encrypted blocks of 8 bytes gives blocs of at least 16 bytes).
        /// </summary>
        /// <param name="a_inBlockSize">Size of the block which must be encrypted.</param>
        /// <returns>Size of the encrypted block.</returns>
        internal static int CalculateOutBlockSize(int a_inBlockSize)
        {
            // Rounds up to whole 16-byte blocks: 0 gives 0, 5 gives 16, 16 gives 16 and 17 gives
            // 32.
            return ((a_inBlockSize / 16) + (a_inBlockSize % 16 != 0 ? 1 : 0)) * 16;
        }
        /// <summary>
        /// Encrypts the given block with AES encryption using specific <see cref="ATKey"/>.
        /// </summary>
        /// <param name="a_inBlock">Block to be encrypted.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <param name="a_outBlock">Encrypted block.</param>
        public static void Encrypt(byte[] a_inBlock, ATKey a_key, out byte[] a_outBlock)
        {
            // RijndaelManaged defaults to a 128-bit block, so InputBlockSize is 16, matching the
            // 16 in CalculateOutBlockSize and the IV size.
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Padding = PaddingMode.Zeros;
                rijndaelManaged.Mode = CipherMode.CBC;
                // The IV is allocated fresh with the same contents in every method of this class,
                // which is what lets Decrypt, DecryptMsg and VerifyMsg reproduce or reverse what
                // the encrypting methods produced.
                byte[] myIV = new byte[16];

                using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                {
                    // Example: a 37-byte input gives 2 full blocks and a 5-byte partial block, and
                    // the result buffer is 48 bytes.
                    int fullBlocks = a_inBlock.Length / encryptor.InputBlockSize;           // Number of full blocks
                    int partialBlock = a_inBlock.Length % encryptor.InputBlockSize;         // Size of the last block (may be empty)

                    // TransformBlock do not support partial blocks. So, TransformFinalBlock must be used for the partial block.
                    // Prepare the result buffer.
                    a_outBlock = new byte[ATCryptographyBaseServices.CalculateOutBlockSize(a_inBlock.Length)];

                    int sourceOffset = 0;
                    int destOffset = 0;

                    // Fulll Blocks Encryption.
                    for (int i = 0; i < fullBlocks; i++)
                    {
                        // The encryptor carries the CBC chaining state between calls, so blocks
                        // must be fed in order; destOffset advances by the count the transform
                        // reports.
                        int nDestOffset = encryptor.TransformBlock(a_inBlock, sourceOffset, encryptor.InputBlockSize, a_outBlock, destOffset);

                        sourceOffset += encryptor.InputBlockSize;
                        destOffset += nDestOffset;
                    }

                    // Partial Block Encryption.
                    if (partialBlock != 0)
                    {
                        // The buffer starts zero-filled, so copying the partial bytes into it
                        // gives the same bytes zero padding would; as a full block,
                        // TransformFinalBlock returns exactly 16 bytes, which fit the space left
                        // in a_outBlock. An empty input skips both loops and yields an empty
                        // array.
                        byte[] finalBlock = new byte[encryptor.InputBlockSize];

                        for (int i = 0; i < partialBlock; i++)
                        {
                            finalBlock[i] = a_inBlock[sourceOffset + i];
                        }
                        byte[] doFinal = encryptor.TransformFinalBlock(finalBlock, 0, finalBlock.Length);
                        // The final encrypted block lands in the last 16 bytes of a_outBlock,
                        // right after the full blocks.
                        doFinal.CopyTo(a_outBlock, destOffset);
                    }
                }
            }
        }
        /// <summary>
        /// Decrypts the given block with AES encryption using specific <see cref="ATKey"/>.
        /// </summary>
        /// <param name="a_inBlock">Block to be decrypted.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <param name="a_outBlock">Decrypted block.</param>
        public static void Decrypt(byte[] a_inBlock, ATKey a_key, out byte[] a_outBlock)
        {
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Padding = PaddingMode.Zeros;
                rijndaelManaged.Mode = CipherMode.CBC;
                byte[] myIV = new byte[16];

                // Mirrors Encrypt with a decryptor built from the same key and IV, so CBC chaining
                // is undone block by block in the same order.
                using (ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(a_key.Bytes, myIV))
                {
                    int fullBlocks = a_inBlock.Length / decryptor.InputBlockSize;           // Number of full blocks
                    // Ciphertext produced by Encrypt is always a multiple of 16, so for such input
                    // partialBlock is 0 and only the loop runs.
                    int partialBlock = a_inBlock.Length % decryptor.InputBlockSize;         // Size of the last block (may be empty)

                    // TransformBlock do not support partial blocks. So, TransformFinalBlock must be used for the partial block.
                    // Prepare the result buffer.
                    a_outBlock = new byte[ATCryptographyBaseServices.CalculateOutBlockSize(a_inBlock.Length)];

                    int sourceOffset = 0;
                    int destOffset = 0;

                    // Fulll Blocks Decryption.
                    for (int i = 0; i < fullBlocks; i++)
                    {
                        // destOffset again advances by the count TransformBlock reports rather
                        // than by a fixed block size.
                        int nDestOffset = decryptor.TransformBlock(a_inBlock, sourceOffset, decryptor.InputBlockSize, a_outBlock, destOffset);

                        sourceOffset += decryptor.InputBlockSize;
                        destOffset += nDestOffset;
                    }

                    // Partial Block Decryption.
                    if (partialBlock != 0)
                    {
                        // Input whose length is not a multiple of 16 has its tail zero-filled to a
                        // full block before decrypting.
                        byte[] finalBlock = new byte[decryptor.InputBlockSize];

                        for (int i = 0; i < partialBlock; i++)
                        {
                            finalBlock[i] = a_inBlock[sourceOffset + i];
                        }
                        byte[] doFinal = decryptor.TransformFinalBlock(finalBlock, 0, finalBlock.Length);
                        // The output keeps any zero padding; callers that need the exact length
                        // must carry it separately, as the length prefix in Decrypt2String does.
                        doFinal.CopyTo(a_outBlock, destOffset);
                    }
                }
            }
        }
        /// <summary>
        /// Signs the given block.
        /// </summary>
        /// <param name="a_inBlock">Block to be signed.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <param name="a_signature">Signature.</param>
        public static void Sign(byte[] a_inBlock, ATKey a_key, out ATSignature a_signature)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // The encoding has no effect here, because Write(byte) writes each byte as it is,
                // so the stream holds exactly a_inBlock.
                using (BinaryWriter writer = new BinaryWriter(stream, Encoding.GetEncoding(1200)))  // 1200 == UTF-16LE
                {
                    int i;
                    for (i = 0; i < a_inBlock.Length; i++)
                    {
                        writer.Write(a_inBlock[i]);
                    }
                    // Rewind so ComputeHash covers the bytes just written and not the empty tail.
                    stream.Seek(0, SeekOrigin.Begin);
                    using (MD5 md5 = new MD5CryptoServiceProvider())
                    {
                        byte[] bytes = md5.ComputeHash(stream);
                        byte[] outBlock = null;
                        // The 16-byte hash is exactly one block, so the signature is 16 bytes; for
                        // the same bytes and key these equal the raw bytes that SignMsg encodes in
                        // Base64 before the message.
                        ATCryptographyBaseServices.Encrypt(bytes, a_key, out outBlock);

                        a_signature = new ATSignature(outBlock);
                    }
                }
            }
        }
        /// <summary>
        /// Verifies the given block.
        /// </summary>
        /// <param name="a_inBlock">Block to be verified.</param>
        /// <param name="a_key">The specific <see cref="ATKey"/>.</param>
        /// <param name="a_signature">Signature.</param>
        /// <returns>True if signature is OK, else false.</returns>
        public static bool Verify(byte[] a_inBlock, ATKey a_key, ATSignature a_signature)
        {
            // Verification recomputes the signature with Sign; the result then depends on how
            // ATSignature.Equals compares two signatures.
            ATSignature signature;
            // calculate signature and store it into signature
            ATCryptographyBaseServices.Sign(a_inBlock, a_key, out signature);
            // compare signatures
            return a_signature.Equals(signature);
        }
        /// <summary>
        /// Encodes to Base64.
        /// </summary>
        /// <param name="a_inBlock">Block to be encoded.</param>
        /// <param name="a_outBlock">Encoded block.</param>
        public static void ToBase64(byte[] a_inBlock, out byte[] a_outBlock)
        {
            // ToBase64Transform emits four ASCII bytes for every three input bytes, with '='
            // padding and no line breaks, e.g. 16 bytes become 24.
            using (ToBase64Transform toBase64 = new ToBase64Transform())
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream base64 = new CryptoStream(stream, toBase64, CryptoStreamMode.Write))
                    {
                        base64.Write(a_inBlock, 0, a_inBlock.Length);
                        // The transform holds back an incomplete group of three bytes until the
                        // final block; for 16 input bytes, five groups are written at once and the
                        // last byte appears only after this call.
                        base64.FlushFinalBlock();
                        a_outBlock = stream.ToArray();
                        base64.Close();
                    }
                }
            }
        }
        /// <summary>
        /// Decodes from Base64.
        /// </summary>
        /// <param name="a_inBlock">Block to be decoded.</param>
        /// <param name="a_outBlock">Decoded block.</param>
        public static void FromBase64(byte[] a_inBlock, out byte[] a_outBlock)
        {
            // IgnoreWhiteSpaces lets line breaks or spaces in the Base64 input pass without error.
            using (FromBase64Transform fromBase64 = new FromBase64Transform(FromBase64TransformMode.IgnoreWhiteSpaces))
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    using (CryptoStream base64 = new CryptoStream(stream, fromBase64, CryptoStreamMode.Write))
                    {
                        base64.Write(a_inBlock, 0, a_inBlock.Length);
                        // Flushing converts any buffered characters before the decoded bytes are
                        // copied out.
                        base64.FlushFinalBlock();
                        a_outBlock = stream.ToArray();
                        base64.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Produces Base64 ASCII text of an 8-byte header (plain length and cipher length as
        /// little-endian Int32) followed by the encrypted stream content; DecryptMsg reverses this.
        /// Example: 5 input bytes give header 5 and 16, 24 bytes in all, and 32 Base64 characters.
        /// </summary>
        public static Stream EncryptMsg(ATKey a_key, Stream a_stream)
        {
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Padding = PaddingMode.Zeros;
                rijndaelManaged.Mode = CipherMode.CBC;
                byte[] myIV = new byte[16];
                using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            // Both lengths are known only after encryption, so eight bytes are
                            // reserved now and overwritten later.
                            binaryWriter.Write(0);              // Länge des Streams
                            binaryWriter.Write(0);              // Länge des cryptierten Streams
                            // Flushing before reading Length ensures both placeholder integers are
                            // counted, making SizeOfStreamLength 8.
                            binaryWriter.Flush();

                            int SizeOfStreamLength = (int)memoryStream.Length;

                            using (ToBase64Transform toBase64 = new ToBase64Transform())
                            {
                                // The encrypting CryptoStream appends ciphertext to memoryStream
                                // at position 8, directly after the header.
                                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                                {
                                    using (BinaryReader binaryReader = new BinaryReader(a_stream))
                                    {
                                        // ReadBytes starts at a_stream's current position while
                                        // Write is given the full Length as count, so a_stream
                                        // must be positioned at 0; disposing the BinaryReader also
                                        // closes a_stream.
                                        cryptoStream.Write(binaryReader.ReadBytes((int)a_stream.Length), 0, (int)a_stream.Length);
                                        // FlushFinalBlock encrypts the last partial block with
                                        // zero padding, so the ciphertext length is the input
                                        // length rounded up to 16.
                                        cryptoStream.FlushFinalBlock();

                                        // Length of Stream
                                        binaryWriter.Seek(0, SeekOrigin.Begin);
                                        // BinaryWriter.Seek moves memoryStream itself to 0, so
                                        // these writes overwrite the placeholders and leave the
                                        // ciphertext untouched.
                                        binaryWriter.Write((int)a_stream.Length);

                                        // Length of crypted Stream
                                        binaryWriter.Write((int)memoryStream.Length - SizeOfStreamLength);
                                        // Flush the Writer
                                        binaryWriter.Flush();

                                        // To Base 64
                                        memoryStream.Position = 0;

                                        using (MemoryStream base64Stream = new MemoryStream())
                                        {
                                            using (CryptoStream base64 = new CryptoStream(base64Stream, toBase64, CryptoStreamMode.Write))
                                            {
                                                // GetBuffer can be longer than the data, so the
                                                // count is limited to memoryStream.Length.
                                                base64.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                                                base64.FlushFinalBlock();

                                                // The result wraps the Base64 buffer without
                                                // copying, restricted to the bytes actually written,
                                                // and starts at position 0.
                                                MemoryStream resultStream = new MemoryStream(base64Stream.GetBuffer(), 0, (int)base64Stream.Length);

                                                base64.Close();
                                                // Closing cryptoStream also closes memoryStream, so
                                                // it is done only after the data has been read out
                                                // of it.
                                                cryptoStream.Close();

                                                return resultStream;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Performancev1
        public static void EncryptMsg(ATKey a_key, ref byte[] a_src, ref byte[] a_dst)
        {
            // Same format as the Stream overload, but the input is the whole a_src array and the
            // Base64 bytes are returned in a_dst.
            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
            {
                rijndaelManaged.Padding = PaddingMode.Zeros;
                rijndaelManaged.Mode = CipherMode.CBC;
                byte[] myIV = new byte[16];
                using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                        {
                            binaryWriter.Write(0);              // Länge des Streams
                            binaryWriter.Write(0);              // Länge des cryptierten Streams
                            binaryWriter.Flush();

                            int SizeOfStreamLength = (int)memoryStream.Length;

                            using (ToBase64Transform toBase64 = new ToBase64Transform())
                            {
                                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                                {
                                    cryptoStream.Write(a_src, 0, a_src.Length);
                                    cryptoStream.FlushFinalBlock();

                                    // Length of Stream
                                    binaryWriter.Seek(0, SeekOrigin.Begin);
                                    // Stores the plain length so DecryptMsg can cut off the zero
                                    // padding.
                                    binaryWriter.Write(a_src.Length);

                                    // Length of crypted Stream
                                    binaryWriter.Write((int)memoryStream.Length - SizeOfStreamLength);

                                    // Flush the Writer
                                    binaryWriter.Flush();

                                    // To Base 64
                                    memoryStream.Position = 0;

                                    using (MemoryStream base64Stream = new MemoryStream())
                                    {
                                        using (CryptoStream base64 = new CryptoStream(base64Stream, toBase64, CryptoStreamMode.Write))
                                        {
                                            base64.Write(memoryStream.GetBuffer(), 0, (int)memoryStream.Length);
                                            base64.FlushFinalBlock();
                                            // a_dst receives a new array; a_src is left unchanged
                                            // although it is passed by ref.
                                            a_dst = base64Stream.ToArray();
                                            base64.Close();
                                            cryptoStream.Close();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Reads EncryptMsg output from a_stream's current position to its end and returns a new
        /// stream holding the original bytes, without zero padding.
        /// </summary>
        public static Stream DecryptMsg(ATKey a_key, Stream a_stream)
        {
            using (FromBase64Transform fromBase64 = new FromBase64Transform())
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, fromBase64, CryptoStreamMode.Write))
                    {
                        // Write From Base64
                        byte[] buffer = new byte[1000];
                        // Reads in chunks of up to 1000 bytes until Read returns 0, so the
                        // stream's length need not be known.
                        int rRead = a_stream.Read(buffer, 0, 1000);
                        while (rRead > 0)
                        {
                            cryptoStream.Write(buffer, 0, rRead);
                            rRead = a_stream.Read(buffer, 0, 1000);
                        }
                        // Decodes the last buffered Base64 characters before the header is read.
                        cryptoStream.FlushFinalBlock();

                        using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                        {
                            // Position of the Stream to the beginning
                            memoryStream.Position = 0;

                            // Length of Stream
                            int length = binaryReader.ReadInt32();

                            // Length of CryptedStream
                            int cryptedLength = binaryReader.ReadInt32();

                            // The two ReadInt32 calls consumed exactly 8 bytes, so
                            // memoryStream.Position now marks the first ciphertext byte.
                            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                            {
                                rijndaelManaged.Padding = PaddingMode.Zeros;
                                rijndaelManaged.Mode = CipherMode.CBC;
                                byte[] myIV = new byte[16];
                                using (ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(a_key.Bytes, myIV))
                                {
                                    using (MemoryStream resultStream = new MemoryStream())
                                    {
                                        using (CryptoStream resultCryptoStream = new CryptoStream(resultStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                                        {
                                            // Decrypts only cryptedLength bytes starting after the
                                            // header.
                                            resultCryptoStream.Write(memoryStream.GetBuffer(), (int)memoryStream.Position, cryptedLength);
                                            resultCryptoStream.FlushFinalBlock();

                                            // Keeps just the first length bytes, which drops the
                                            // zero padding: header 5 and 16 decrypts 16 bytes and
                                            // returns 5. The returned stream shares resultStream's
                                            // buffer instead of copying it.
                                            MemoryStream memoryReadStream = new MemoryStream(resultStream.GetBuffer(), 0, length);

                                            // Both closes come after the result has been built,
                                            // since closing a CryptoStream also closes its target
                                            // stream.
                                            cryptoStream.Close();
                                            resultCryptoStream.Close();

                                            return memoryReadStream;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Performance
        public static void DecryptMsg(ATKey a_key, ref byte[] a_src, ref byte[] a_dst)
        {
            // Same format as the Stream overload, decoding the whole a_src array and returning the
            // plain bytes in a_dst.
            using (FromBase64Transform fromBase64 = new FromBase64Transform())
            {
                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, fromBase64, CryptoStreamMode.Write))
                    {
                        // Write From Base64
                        cryptoStream.Write(a_src, 0, a_src.Length);
                        cryptoStream.FlushFinalBlock();

                        using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                        {
                            // Position of the Stream to the beginning
                            memoryStream.Position = 0;

                            // Length of Stream
                            int length = binaryReader.ReadInt32();

                            // Length of CryptedStream
                            int cryptedLength = binaryReader.ReadInt32();

                            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                            {
                                rijndaelManaged.Padding = PaddingMode.Zeros;
                                rijndaelManaged.Mode = CipherMode.CBC;
                                byte[] myIV = new byte[16];
                                using (ICryptoTransform decryptor = rijndaelManaged.CreateDecryptor(a_key.Bytes, myIV))
                                {
                                    using (MemoryStream resultStream = new MemoryStream())
                                    {
                                        using (CryptoStream resultCryptoStream = new CryptoStream(resultStream, decryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                                        {
                                            resultCryptoStream.Write(memoryStream.GetBuffer(), (int)memoryStream.Position, cryptedLength);
                                            resultCryptoStream.FlushFinalBlock();

                                            // The copy takes only the stored plain length, leaving
                                            // the zero padding behind.
                                            a_dst = new byte[length];
                                            Array.Copy(resultStream.GetBuffer(), 0, a_dst, 0, length);

                                            cryptoStream.Close();
                                            resultCryptoStream.Close();
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the Size of the signature as it is stored into the package.
        /// </summary>
        private static int SignatureBase64Length
        {
            get
            {
                // 0 marks the cache as not yet filled; once computed, the value is returned
                // directly.
                if (m_signatureBase64Length != 0)
                {
                    return m_signatureBase64Length;
                }
                // The cipher instance is used only for its BlockSize; the zero bytes of the dummy
                // signature matter only by their count.
                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                {
                    // Create Signature.
                    byte[] signature = new byte[rijndaelManaged.BlockSize / 8];
                    using (ToBase64Transform toBase64 = new ToBase64Transform())
                    {
                        using (MemoryStream base64Stream = new MemoryStream())
                        {
                            using (CryptoStream cryptoStream = new CryptoStream(base64Stream, toBase64, CryptoStreamMode.Write))
                            {
                                // Write Signature.
                                cryptoStream.Write(signature, 0, signature.Length);
                                cryptoStream.FlushFinalBlock();
                                // A 16-byte block encodes to 24 Base64 bytes, which is the size of
                                // the signature prefix written by SignMsg and read by VerifyMsg.
                                m_signatureBase64Length = (int)base64Stream.Length;
                                return m_signatureBase64Length;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Signs the given Stream.
        /// </summary>
        public static Stream SignMsg(ATKey a_key, Stream a_stream)
        {
            // Returns a new stream holding the Base64-encoded encrypted MD5 hash of a_stream,
            // followed by the unencoded message bytes; VerifyMsg checks this layout.
            using (MemoryStream signatureStream = new MemoryStream(SignatureBase64Length))
            {
                byte[] hash = null;
                // a_stream must be seekable: it is rewound so the hash covers the whole content
                // whatever was read before.
                a_stream.Position = 0;

                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    hash = md5.ComputeHash(a_stream);
                }
                using (ToBase64Transform toBase64 = new ToBase64Transform())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(signatureStream, toBase64, CryptoStreamMode.Write))
                    {
                        using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                        {
                            rijndaelManaged.Padding = PaddingMode.Zeros;
                            rijndaelManaged.Mode = CipherMode.CBC;
                            byte[] myIV = new byte[16];
                            using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                            {
                                // Data flows hash → encryptor → Base64 transform →
                                // signatureStream, so the stored signature is already text.
                                using (CryptoStream encryptCryptoStream = new CryptoStream(cryptoStream, encryptor, CryptoStreamMode.Write))
                                {
                                    // Sign.
                                    encryptCryptoStream.Write(hash, 0, hash.Length);
                                    // FlushFinalBlock also flushes the Base64 CryptoStream it
                                    // writes into, so the 16 encrypted bytes arrive in
                                    // signatureStream as 24 characters.
                                    encryptCryptoStream.FlushFinalBlock();

                                    // The capacity is only a hint; the stream grows as needed and
                                    // is returned, so it is not disposed here.
                                    MemoryStream resultStream = new MemoryStream(SignatureBase64Length + (int)a_stream.Length);

                                    // Append signature to stream.
                                    signatureStream.Position = 0;
                                    BinaryReader binaryReader1 = new BinaryReader(signatureStream);
                                    // The signature is copied first, so it always occupies the
                                    // first SignatureBase64Length bytes of the result.
                                    resultStream.Write(binaryReader1.ReadBytes((int)signatureStream.Length), 0, (int)signatureStream.Length);

                                    // Append msg to stream.
                                    a_stream.Position = 0;
                                    // Disposing this reader closes a_stream, so the caller's
                                    // stream cannot be used after SignMsg returns.
                                    using (BinaryReader binaryReader2 = new BinaryReader(a_stream))
                                    {
                                        resultStream.Write(binaryReader2.ReadBytes((int)a_stream.Length), 0, (int)a_stream.Length);
                                    }

                                    encryptCryptoStream.Close();

                                    // The returned stream's position is at its end after the
                                    // writes; a reader must rewind it first.
                                    return resultStream;
                                }
                            }
                        }
                    }
                }
            }
        }

        // Performance
        public static void SignMsg(ATKey a_key, ref byte[] a_src, ref byte[] a_dst)
        {
            // Same layout as the Stream overload, built from a_src and returned in a_dst.
            using (MemoryStream signatureStream = new MemoryStream(SignatureBase64Length))
            {
                byte[] hash = null;

                using (MD5 md5 = new MD5CryptoServiceProvider())
                {
                    hash = md5.ComputeHash(a_src);
                }
                using (ToBase64Transform toBase64 = new ToBase64Transform())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(signatureStream, toBase64, CryptoStreamMode.Write))
                    {
                        using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                        {
                            rijndaelManaged.Padding = PaddingMode.Zeros;
                            rijndaelManaged.Mode = CipherMode.CBC;
                            byte[] myIV = new byte[16];
                            using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                            {
                                using (CryptoStream encryptCryptoStream = new CryptoStream(cryptoStream, encryptor, CryptoStreamMode.Write))
                                {
                                    // Sign.
                                    encryptCryptoStream.Write(hash, 0, hash.Length);
                                    encryptCryptoStream.FlushFinalBlock();

                                    using (MemoryStream resultStream = new MemoryStream(SignatureBase64Length + a_src.Length))
                                    {

                                        // Append signature to stream.
                                        signatureStream.Position = 0;
                                        BinaryReader binaryReader1 = new BinaryReader(signatureStream);
                                        resultStream.Write(binaryReader1.ReadBytes((int)signatureStream.Length), 0, (int)signatureStream.Length);
                                        // Append msg to stream.
                                        resultStream.Write(a_src, 0, a_src.Length);
                                        // a_dst holds the 24 signature bytes followed by a copy of
                                        // a_src.
                                        a_dst = resultStream.ToArray();
                                        encryptCryptoStream.Close();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Verifies the signature of the given Stream.
        /// </summary>
        /// <returns>The stream, if the signature was OK, otherwise <see langword="null"/>.</returns>
        public static Stream VerifyMsg(ATKey a_key, Stream a_stream)
        {
            // Expects SignMsg output from a_stream's current position; returns a new stream with
            // the message bytes after the signature, or null if the signature does not match.
            using (MemoryStream signatureStream = new MemoryStream())
            {
                using (FromBase64Transform fromBase64 = new FromBase64Transform())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(signatureStream, fromBase64, CryptoStreamMode.Write))
                    {
                        // Write Signature.
                        BinaryReader binaryReader = new BinaryReader(a_stream);
                        // ReadBytes takes exactly the signature prefix from the current position;
                        // the reader is not disposed, so a_stream stays open.
                        cryptoStream.Write(binaryReader.ReadBytes(SignatureBase64Length), 0, SignatureBase64Length);

                        MemoryStream messageStream = new MemoryStream();
                        byte[] buffer = new byte[1000];
                        // Everything after the prefix is copied into messageStream, which becomes
                        // the return value on success.
                        int rRead = a_stream.Read(buffer, 0, 1000);
                        while (rRead > 0)
                        {
                            messageStream.Write(buffer, 0, rRead);
                            rRead = a_stream.Read(buffer, 0, 1000);
                        }
                        messageStream.Position = 0;

                        // Calculate the Hash Value for the Rest of the Stream
                        byte[] hash = null;
                        using (MD5 md5 = new MD5CryptoServiceProvider())
                        {
                            // The hash covers only the message part, matching what SignMsg hashed.
                            hash = md5.ComputeHash(messageStream);
                        }

                        using (MemoryStream resultStream = new MemoryStream())
                        {
                            using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                            {
                                rijndaelManaged.Padding = PaddingMode.Zeros;
                                rijndaelManaged.Mode = CipherMode.CBC;
                                byte[] myIV = new byte[16];
                                using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                                {
                                    // The hash is encrypted as in SignMsg but without Base64, so
                                    // it can be compared with the decoded signature; the same key,
                                    // IV and padding make the result reproducible.
                                    using (CryptoStream encryptCryptoStream = new CryptoStream(resultStream, encryptor, CryptoStreamMode.Write))
                                    {
                                        // Compare the hash to the SigStream.
                                        encryptCryptoStream.Write(hash, 0, hash.Length);
                                        encryptCryptoStream.FlushFinalBlock();

                                        // A length mismatch is rejected before comparing bytes.
                                        if (resultStream.Length != signatureStream.Length)
                                        {
                                            return null;
                                        }

                                        resultStream.Position = 0;
                                        signatureStream.Position = 0;
                                        // Compares byte by byte and returns null at the first
                                        // difference.
                                        while (resultStream.Position < resultStream.Length)
                                        {
                                            if (resultStream.ReadByte() != signatureStream.ReadByte())
                                            {
                                                return null;
                                            }
                                        }

                                        encryptCryptoStream.Close();
                                        cryptoStream.Close();

                                        messageStream.Position = 0;
                                        // The message copy is rewound so the caller can read it
                                        // from the start.
                                        return messageStream;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// verifies the Signature.
        /// </summary>
        public static bool VerifyMsg(ATKey a_key, ref byte[] a_src, ref byte[] a_dst)
        {
            // a_dst stays null whenever verification fails.
            a_dst = null;
            using (MemoryStream signatureStream = new MemoryStream())
            {
                using (FromBase64Transform fromBase64 = new FromBase64Transform())
                {
                    // a_src must hold at least SignatureBase64Length bytes, otherwise the Write
                    // below throws.
                    using (CryptoStream cryptoStream = new CryptoStream(signatureStream, fromBase64, CryptoStreamMode.Write))
                    {
                        // Write Signature.
                        cryptoStream.Write(a_src, 0, SignatureBase64Length);
                        using (MemoryStream messageStream = new MemoryStream())
                        {
                            // The message is everything in a_src after the signature prefix.
                            messageStream.Write(a_src, SignatureBase64Length, a_src.Length - SignatureBase64Length);
                            messageStream.Position = 0;

                            // Calculate the Hash Value for the Rest of the Stream
                            byte[] hash = null;
                            using (MD5 md5 = new MD5CryptoServiceProvider())
                            {
                                hash = md5.ComputeHash(messageStream);
                            }
                            
                            using (MemoryStream resultStream = new MemoryStream())
                            {
                                using (RijndaelManaged rijndaelManaged = new RijndaelManaged())
                                {
                                    rijndaelManaged.Padding = PaddingMode.Zeros;
                                    rijndaelManaged.Mode = CipherMode.CBC;
                                    byte[] myIV = new byte[16];
                                    using (ICryptoTransform encryptor = rijndaelManaged.CreateEncryptor(a_key.Bytes, myIV))
                                    {
                                        using (CryptoStream encryptCryptoStream = new CryptoStream(resultStream, encryptor, CryptoStreamMode.Write))
                                        {
                                            // Compare the hash to the SigStream.
                                            encryptCryptoStream.Write(hash, 0, hash.Length);
                                            encryptCryptoStream.FlushFinalBlock();

                                            // A decoded signature of another length cannot match,
                                            // so the check fails here.
                                            if (resultStream.Length != signatureStream.Length)
                                            {
                                                return false;
                                            }
                                            resultStream.Position = 0;
                                            signatureStream.Position = 0;
                                            // Byte-by-byte comparison; the first difference ends
                                            // verification with false.
                                            while (resultStream.Position < resultStream.Length)
                                            {
                                                if (resultStream.ReadByte() != signatureStream.ReadByte())
                                                {
                                                    return false;
                                                }
                                            }

                                            encryptCryptoStream.Close();
                                            cryptoStream.Close();
                                            // Only after a full match does a_dst receive the
                                            // message bytes without the prefix.
                                            a_dst = messageStream.ToArray();
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Hashes the ASCII bytes of a_key into a 32-bit value, mixing them twelve bytes at a time
        /// into three accumulators and then mixing in the remaining bytes and the total length;
        /// initval seeds c, so passing a previous result chains hashes over several strings.
        /// </summary>
        public static UInt32 calc_hash(string a_key, UInt32 initval)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            // ASCIIEncoding replaces each non-ASCII character with '?', so such strings can hash
            // alike; a null a_key throws here.
            byte[] data = new byte[encoding.GetByteCount(a_key)];
            encoding.GetBytes(a_key, 0, a_key.Length, data, 0);

            UInt32 a, b, c, len;

            /* Set up the internal state */
            len = (UInt32)data.Length;
            a = b = 0x9e3779b9; //the golden ratio;an arbitrary value 
            c = initval;        //the previous hash value 
            // pos indexes the next unread byte, while len counts the bytes not yet mixed in.
            int pos = 0;

            /*------------------------------------------- handle most of the key */
            while (len >= 12)
            {
                // Four consecutive bytes are combined little-endian, e.g. 61 62 63 64 adds
                // 0x64636261 to a.
                a += (UInt32)(data[pos + 0] + ((UInt32)data[pos + 1] << 8) + ((UInt32)data[pos + 2] << 16) + ((UInt32)data[pos + 3] << 24));
                b += (UInt32)(data[pos + 4] + ((UInt32)data[pos + 5] << 8) + ((UInt32)data[pos + 6] << 16) + ((UInt32)data[pos + 7] << 24));
                c += (UInt32)(data[pos + 8] + ((UInt32)data[pos + 9] << 8) + ((UInt32)data[pos + 10] << 16) + ((UInt32)data[pos + 11] << 24));
                // Each mixing step relies on unsigned wraparound in C#'s default unchecked
                // context.
                a -= b; a -= c; a ^= (c >> 13);
                b -= c; b -= a; b ^= (a << 8);
                c -= a; c -= b; c ^= (b >> 13);
                a -= b; a -= c; a ^= (c >> 12);
                b -= c; b -= a; b ^= (a << 16);
                c -= a; c -= b; c ^= (b >> 5);
                a -= b; a -= c; a ^= (c >> 3);
                b -= c; b -= a; b ^= (a << 10);
                c -= a; c -= b; c ^= (b >> 15);
                // Advance past the twelve bytes just mixed in.
                pos += 12;
                len -= 12;
            }

            /*------------------------------------- handle the last 11 bytes */
            c += (UInt32)data.Length;
            // The remaining 0 to 11 bytes are added into the same byte positions as in the loop,
            // with c's tail bytes starting one byte higher; e.g. "abc" skips the loop, adds 3 to c
            // and 0x636261 to a.
            if (len >= 11) c += (UInt32)(data[pos + 10] << 24);
            if (len >= 10) c += (UInt32)(data[pos + 9] << 16);
            if (len >= 9) c += (UInt32)(data[pos + 8] << 8);
            /* the first byte of c is reserved for the length */
            if (len >= 8) b += (UInt32)(data[pos + 7] << 24);

            if (len >= 7) b += (UInt32)(data[pos + 6] << 16);
            if (len >= 6) b += (UInt32)(data[pos + 5] << 8);
            if (len >= 5) b += data[pos + 4];

            if (len >= 4) a += (UInt32)(data[pos + 3] << 24);
            if (len >= 3) a += (UInt32)(data[pos + 2] << 16);
            if (len >= 2) a += (UInt32)(data[pos + 1] << 8);
            // A length of 0 after the loop adds nothing here, and only the length and the final
            // mix alter c.
            if (len >= 1) a += data[pos + 0];
            /* case 0: nothing left to add */

            a -= b; a -= c; a ^= (c >> 13);
            b -= c; b -= a; b ^= (a << 8);
            c -= a; c -= b; c ^= (b >> 13);
            a -= b; a -= c; a ^= (c >> 12);
            b -= c; b -= a; b ^= (a << 16);
            c -= a; c -= b; c ^= (b >> 5);
            a -= b; a -= c; a ^= (c >> 3);
            b -= c; b -= a; b ^= (a << 10);
            c -= a; c -= b; c ^= (b >> 15);

            /*-------------------------------------------- report the result */
            return c;
        }



        /// <summary>
        /// Converts a_value with ATSerialisationServices.ToBinaryString; null or empty input gives
        /// String.Empty.
        /// </summary>
        public static string SimpleEncrypt2String(string a_value, bool a_throwException = false)
        {
            try
            {
                if (String.IsNullOrEmpty(a_value))
                {
                    return String.Empty;
                }

                // The conversion itself happens entirely in ATSerialisationServices.
                string result = ATSerialisationServices.ToBinaryString(a_value);

                return result;
            }
            catch
            {
                // The catch takes any exception; without a_throwException the caller gets a_value
                // back unchanged and cannot tell from the result that the conversion failed.
                if (a_throwException)
                {
                    throw;
                }
                return a_value;
            }
        }

        /// <summary>
        /// Reverses SimpleEncrypt2String through ATSerialisationServices.FromBinaryString; null or
        /// empty input gives String.Empty.
        /// </summary>
        public static string SimpleDecrypt2String(string a_cryptValue, bool a_throwException = false)
        {
            try
            {
                if (String.IsNullOrEmpty(a_cryptValue))
                {
                    return String.Empty;
                }

                object sourceObject = ATSerialisationServices.FromBinaryString(a_cryptValue);

                string result = sourceObject as string;
                // A result that is not a string is rejected with ArgumentOutOfRangeException,
                // which the catch below handles like any other failure.
                if(result == null)
                {
                    throw new ArgumentOutOfRangeException("a_cryptValue");
                }

                return result;
            }
            catch
            {
                // Without a_throwException any failure returns a_cryptValue unchanged.
                if (a_throwException)
                {
                    throw;
                }
                return a_cryptValue;
            }
        }
        
        /// <summary>
        /// Cache for SignatureBase64Length; 0 means it has not been computed yet.
        /// </summary>
        private static int m_signatureBase64Length = 0;
    }
}
