/*
 * Wraps a Windows SSPI security context through the ATSecur32 interop calls. The context holds a
 * credential, a context handle and two token buffer descriptions, each sized to the package's
 * MaxToken. Static helpers classify the status codes returned during the handshake. Signing,
 * verifying, encrypting and decrypting pass m_context straight to SSPI, so they need it to hold an
 * established context; the constructor leaves it invalid. The Block and Stream variants add
 * framing: a signature is Base64-encoded and placed after a 32-bit length prefix, ahead of the
 * data, while encrypted output is Base64-encoded as a whole. Dispose deletes the handle and frees
 * the buffers.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using CALBEREL.Atlas.Cryptography;
using CALBEREL.Atlas.Runtime.InteropServices;

namespace CALBEREL.Atlas.Remoting.SSPI
{
    /// <summary>ATSSPISecurityContext</summary>
    public class ATSSPISecurityContext : IDisposable
    {
        #region definitions

        /// <summary>
        /// Both token buffers are sized from this credential's package MaxToken. Dispose never
        /// touches the credential, so whoever supplied it still owns it.
        /// </summary>
        protected ATSSPICredentialsHandle m_credential = null;

        /// <summary>
        /// Starts invalid; Dispose calls DeleteSecurityContext only while the handle is Valid.
        /// </summary>
        protected ATSecur32.CtxtHandle m_context;

        protected ATSecur32.TimeStamp m_expiry;

        /// <summary>
        /// Has a single buffer at slot 0. That buffer backs Data and CopyData and is what
        /// CompleteAuthToken passes to SSPI.
        /// </summary>
        protected ATSSPISecurityBufferDescription m_outBuf = null;

        /// <summary>
        /// Created and disposed here but otherwise untouched by this class; it is protected, so
        /// derived classes can reach it.
        /// </summary>
        protected ATSSPISecurityBufferDescription m_inBuf = null;

        /// <summary>
        /// Makes Dispose(bool) release the handle and buffers at most once. The server subclass
        /// keeps a separate flag of its own.
        /// </summary>
        private bool m_disposed;

        #endregion

        #region construct / destruct

        /// <param name="a_credential"></param>
        public ATSSPISecurityContext(ATSSPICredentialsHandle a_credential)
        {

            m_credential = a_credential;
            // Marking the handle invalid means Dispose skips DeleteSecurityContext unless a
            // context is established later.
            m_context.Invalidate();

            // Sizing the buffer to the package's maximum token length lets it hold the largest
            // token the package reports.
            ATSSPISecurityBuffer outBuf =
                new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_TOKEN, m_credential.Package.MaxToken);
            m_outBuf = new ATSSPISecurityBufferDescription();
            m_outBuf.AddBuffer(outBuf);

            // create new input buffer for received data.
            ATSSPISecurityBuffer inBuf =
                new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_TOKEN, m_credential.Package.MaxToken);
            m_inBuf = new ATSSPISecurityBufferDescription();
            m_inBuf.AddBuffer(inBuf);
        }


        /// <summary>
        ///  Destructor
        /// </summary>
        ~ATSSPISecurityContext()
        {
            // Passes false, so only the native context handle is deleted; the managed buffer
            // objects may already have been finalized at this point.
            Dispose(false);
        }

        #endregion

        #region properties

        public byte[] Data
        {
            get
            {
                // Reads slot 0 of the output description, the only buffer added to it.
                return m_outBuf[0].Buffer;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// The destination is passed by ref, which allows Copy to replace the array.
        /// </summary>
        public void CopyData(ref byte[] a_dest, int a_desOffset)
        {
            m_outBuf[0].Copy(ref a_dest, a_desOffset);
        }

        /// <summary>
        /// SEC_E_OK and the three SEC_I continue and complete statuses count as success. Every
        /// other value, including unknown ones, counts as failure.
        /// </summary>
        public static bool Failed(uint a_error)
        {
            if (a_error == ATSecur32.SEC_E_OK)
            {
                return false;
            }
            if (a_error == ATSecur32.SEC_I_CONTINUE_NEEDED)
            {
                return false;
            }
            if (a_error == ATSecur32.SEC_I_COMPLETE_AND_CONTINUE)
            {
                return false;
            }
            if (a_error == ATSecur32.SEC_I_COMPLETE_NEEDED)
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// Only SEC_E_OK counts; a continue status means the handshake still has rounds left.
        /// </summary>
        public static bool Authenticated(uint a_error)
        {
            if (a_error == ATSecur32.SEC_E_OK)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// True for the two statuses that require CompleteAuthToken before the token is used.
        /// </summary>
        public static bool CompletionNeeded(uint a_error)
        {
            if (a_error == ATSecur32.SEC_I_COMPLETE_AND_CONTINUE)
            {
                return true;
            }
            if (a_error == ATSecur32.SEC_I_COMPLETE_NEEDED)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// SEC_I_COMPLETE_AND_CONTINUE is true both here and in CompletionNeeded, so a caller must
        /// handle both steps for it.
        /// </summary>
        public static bool ContinueNeeded(uint a_error)
        {
            if (a_error == ATSecur32.SEC_I_CONTINUE_NEEDED)
            {
                return true;
            }
            if (a_error == ATSecur32.SEC_I_COMPLETE_AND_CONTINUE)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Pins the output description for the native call, and the finally block unpins it even
        /// when the error check throws. A returned status is therefore never an error.
        /// </summary>
        public uint CompleteAuthToken()
        {
            uint error;
            try
            {
                error =
                    ATSecur32.CompleteAuthToken
                        (ref m_context, m_outBuf.Pin());

                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }
            }
            finally
            {
                m_outBuf.Unpin();
            }
            return error;
        }

        /// <summary>
        /// Writes a 4-byte little-endian length of the Base64 signature, then the Base64 signature
        /// bytes, then the original data. For example, 10 data bytes with a 24-byte Base64
        /// signature give a_dst of 4 + 24 + 10 = 38 bytes. VerifyMessageBlock reads this layout
        /// back.
        /// </summary>
        public void SignMessageBlock(ref byte[] a_src, ref byte[] a_dst)
        {
            byte[] sign = null;
            byte[] arrSrcHeader = null;
            MemoryStream ms = null;
            BinaryWriter bw = null;
            this.SignMessage(ref a_src, out sign);
            ATCryptographyBaseServices.ToBase64(sign, out arrSrcHeader);

            // The capacity is only a starting size; the stream grows if the estimate is short.
            ms = new MemoryStream(sizeof(int) + arrSrcHeader.Length + a_src.Length);
            bw = new BinaryWriter(ms);

            bw.Write(arrSrcHeader.Length);
            bw.Write(arrSrcHeader);
            bw.Write(a_src);
            a_dst = ms.ToArray();
        }


        /// <summary>
        /// Builds the same layout as SignMessageBlock from a stream. The input is rewound twice,
        /// once to read the data for signing and again to copy it after the header. The returned
        /// stream is positioned at its end after the writes.
        /// </summary>
        public Stream SignMessage(Stream a_stream)
        {
            byte[] indata = null;
            byte[] esign = null;
            byte[] arrSrcHeader = null;
            MemoryStream ms = null;
            BinaryWriter bw = null;
            a_stream.Position = 0;
            indata = new byte[a_stream.Length];
            a_stream.Read(indata, 0, indata.Length);
            SignMessage(ref indata, out esign);
            ATCryptographyBaseServices.ToBase64(esign, out arrSrcHeader);

            a_stream.Position = 0;
            ms = new MemoryStream(sizeof(int) + arrSrcHeader.Length + (int)a_stream.Length);
            bw = new BinaryWriter(ms);

            bw.Write(arrSrcHeader.Length);
            bw.Write(arrSrcHeader);
            bw.Write(new BinaryReader(a_stream).ReadBytes((int)a_stream.Length));
            return ms;
        }


        /// <summary>
        /// Reads the length prefix and signature, Base64-decodes the signature, then copies the
        /// rest in 1000-byte chunks, so a_dst ends up holding the data without the header. Always
        /// returns true when it returns; a failed verification surfaces as an ATSSPIException
        /// thrown by VerifyMessage.
        /// </summary>
        public bool VerifyMessageBlock(ref byte[] a_src, ref byte[] a_dst)
        {
            MemoryStream ms = new MemoryStream(a_src);
            BinaryReader reader = new BinaryReader(ms);
            int iLen = reader.ReadInt32();
            byte[] sign = reader.ReadBytes(iLen);
            byte[] esign = null;
            ATCryptographyBaseServices.FromBase64(sign, out esign);

            MemoryStream outstream = new MemoryStream();
            byte[] buffer = new byte[1000];

            int bytesRead = ms.Read(buffer, 0, 1000);
            while (bytesRead > 0)
            {
                outstream.Write(buffer, 0, bytesRead);
                bytesRead = ms.Read(buffer, 0, 1000);
            }
            a_dst = outstream.ToArray();
            this.VerifyMessage(ref a_dst, ref esign);
            return true;
        }


        /// <summary>
        /// The stream form of VerifyMessageBlock. It reads from the stream's current position, not
        /// from 0, and returns the payload rewound to position 0.
        /// </summary>
        public Stream VerifyMessage(Stream a_stream)
        {
            BinaryReader reader = new BinaryReader(a_stream);
            int iLen = reader.ReadInt32();
            byte[] sign = reader.ReadBytes(iLen);
            byte[] esign = null;
            ATCryptographyBaseServices.FromBase64(sign, out esign);

            MemoryStream outstream = new MemoryStream();
            byte[] buffer = new byte[1000];

            int bytesRead = a_stream.Read(buffer, 0, 1000);
            while (bytesRead > 0)
            {
                outstream.Write(buffer, 0, bytesRead);
                bytesRead = a_stream.Read(buffer, 0, 1000);
            }
            byte[] arrVMessage = outstream.ToArray();
            this.VerifyMessage(ref arrVMessage, ref esign);
            outstream.Position = 0;
            return outstream;
        }

        /// <summary>
        /// Encrypts the data, then Base64-encodes the whole ciphertext; FlushFinalBlock writes the
        /// last padded group. For example, 10 ciphertext bytes become 16 Base64 bytes, which is the
        /// form DecryptMessageBlock expects.
        /// </summary>
        public void EncryptMessageBlock(ref byte[] a_src, ref byte[] a_dst)
        {
            byte[] esrc = null;
            this.EncryptMessage(ref a_src, out esrc);
            ToBase64Transform base64trans = new ToBase64Transform();
            MemoryStream ms = new MemoryStream();
            CryptoStream cstream = new CryptoStream(ms, base64trans, CryptoStreamMode.Write);

            cstream.Write(esrc, 0, esrc.Length);
            cstream.FlushFinalBlock();
            a_dst = ms.ToArray();

        }


        /// <summary>
        /// Reads the whole input from position 0 and returns the Base64 ciphertext rewound to
        /// position 0.
        /// </summary>
        public Stream EncryptMessage(Stream a_stream)
        {
            byte[] indata = null;
            byte[] esrc = null;
            a_stream.Position = 0;
            indata = new byte[a_stream.Length];
            a_stream.Read(indata, 0, indata.Length);
            this.EncryptMessage(ref indata, out esrc);
            ToBase64Transform base64trans = new ToBase64Transform();
            MemoryStream ms = new MemoryStream();
            CryptoStream cstream = new CryptoStream(ms, base64trans, CryptoStreamMode.Write);

            cstream.Write(esrc, 0, esrc.Length);
            cstream.FlushFinalBlock();
            ms.Position = 0;
            return ms;
        }

        /// <summary>
        /// Reverses EncryptMessageBlock: FromBase64Transform, which by default ignores whitespace,
        /// decodes the text before the SSPI decrypt.
        /// </summary>
        public void DecryptMessageBlock(ref byte[] a_src, ref byte[] a_dst)
        {
            FromBase64Transform base64trans = new FromBase64Transform();
            MemoryStream ms = new MemoryStream();
            CryptoStream cstream = new CryptoStream(ms, base64trans, CryptoStreamMode.Write);
            cstream.Write(a_src, 0, a_src.Length);
            cstream.FlushFinalBlock();
            byte[] base64Decoded = ms.ToArray();
            this.DecryptMessage(ref base64Decoded, out a_dst);
        }


        /// <summary>
        /// Feeds the input in 1000-byte chunks from its current position into the decoding stream.
        /// FlushFinalBlock must run before ToArray, or the last Base64 group is missing.
        /// </summary>
        public Stream DecryptMessage(Stream a_stream)
        {
            FromBase64Transform base64trans = new FromBase64Transform();
            MemoryStream ms = new MemoryStream();
            CryptoStream cstream = new CryptoStream(ms, base64trans, CryptoStreamMode.Write);
            byte[] inBuffer = new byte[1000];
            int bytesRead = a_stream.Read(inBuffer, 0, 1000);
            while (bytesRead > 0)
            {
                cstream.Write(inBuffer, 0, bytesRead);
                bytesRead = a_stream.Read(inBuffer, 0, 1000);
            }
            cstream.FlushFinalBlock();
            byte[] base64Decoded = ms.ToArray();
            byte[] decrypted = null;
            this.DecryptMessage(ref base64Decoded, out decrypted);
            MemoryStream o_ms = new MemoryStream(decrypted);
            o_ms.Position = 0;
            return o_ms;
        }



        /// <summary>
        /// Queries cbMaxSignature, places the input in a DATA buffer and an empty TOKEN buffer of
        /// that size, then calls MakeSignature. Any SSPI error throws ATSSPIException, and the
        /// finally block disposes every buffer created so far.
        /// </summary>
        public uint SignMessage(ref byte[] a_inData, out byte[] a_signature)
        {
            a_signature = null;
            uint error = 0;
            ATSSPISecurityBuffer sigBuf = null;
            ATSSPISecurityBuffer dataBuf = null;
            ATSSPISecurityBufferDescription pkgSecBuf = null;

            try
            {
                // determine the security trailer size
                ATSecur32.SecPkgContext_Sizes size;

                error = this.Sizes(out size);
                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }

                // create the buffers for data
                sigBuf = new ATSSPISecurityBuffer(ATSecur32.SECBUFFER_TOKEN, size.cbMaxSignature);
                dataBuf = new ATSSPISecurityBuffer(ATSecur32.SECBUFFER_DATA, (uint)a_inData.Length);
                dataBuf.Buffer = a_inData;

                pkgSecBuf = new ATSSPISecurityBufferDescription();
                pkgSecBuf.AddBuffer(dataBuf);
                pkgSecBuf.AddBuffer(sigBuf);

                error = ATSecur32.MakeSignature(ref m_context, 0, pkgSecBuf.Pin(), 0);
                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }
                pkgSecBuf.Unpin();

                // Index 1 is the TOKEN buffer added second, which now holds the signature.
                pkgSecBuf[1].Copy(ref a_signature, 0);
            }
            finally
            {
                if (sigBuf != null) sigBuf.Dispose();
                if (dataBuf != null) dataBuf.Dispose();
                if (pkgSecBuf != null) pkgSecBuf.Dispose();
            }
            return error;
        }


        /// <summary>
        /// Hands both arrays to VerifySignature. Any error status throws, so a normal return means
        /// the signature matched the data.
        /// </summary>
        public uint VerifyMessage(ref byte[] a_inData, ref byte[] a_signature)
        {
            uint error = 0;
            ATSSPISecurityBuffer sigBuf = null;
            ATSSPISecurityBuffer dataBuf = null;
            ATSSPISecurityBufferDescription pkgSecBuf = null;
            try
            {
                // create the buffers for data
                sigBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_TOKEN, (uint)a_signature.Length);
                sigBuf.Buffer = a_signature;
                dataBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_DATA, (uint)a_inData.Length);
                dataBuf.Buffer = a_inData;

                pkgSecBuf = new ATSSPISecurityBufferDescription();
                pkgSecBuf.AddBuffer(dataBuf);
                pkgSecBuf.AddBuffer(sigBuf);

                // Receives the quality of protection from SSPI; the value is not read afterward.
                uint pfQOP = 0;

                error = ATSecur32.VerifySignature
                    (ref m_context, pkgSecBuf.Pin(), 0, ref pfQOP);

                pkgSecBuf.Unpin();

                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }
            }
            finally
            {
                if (sigBuf != null) sigBuf.Dispose();
                if (dataBuf != null) dataBuf.Dispose();
                if (pkgSecBuf != null) pkgSecBuf.Dispose();
            }

            return error;
        }


        /// <summary>
        /// Passes the whole message as a STREAM buffer plus an empty DATA buffer. On success, SSPI
        /// points the DATA buffer at the decrypted payload, which is then copied out of index 1.
        /// The input is expected in the header, ciphertext, padding layout that EncryptMessage
        /// produces.
        /// </summary>
        public uint DecryptMessage(ref byte[] a_inData, out byte[] a_outData)
        {
            a_outData = null;
            uint error = 0;
            ATSSPISecurityBuffer ecnryptedDataBuf = null;
            ATSSPISecurityBuffer outDataBuf = null;
            ATSSPISecurityBufferDescription pkgSecBuf = null;
            try
            {
                // determine the security trailer size
                ATSecur32.SecPkgContext_Sizes size;
                error = this.Sizes(out size);
                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }

                // create the buffers for data
                ecnryptedDataBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_STREAM, (uint)a_inData.Length);

                ecnryptedDataBuf.Buffer = a_inData;
                outDataBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_DATA, 0);

                pkgSecBuf = new ATSSPISecurityBufferDescription();
                pkgSecBuf.AddBuffer(ecnryptedDataBuf);
                pkgSecBuf.AddBuffer(outDataBuf);

                uint pfQOP = 0;

                error = ATSecur32.DecryptMessage
                    (ref m_context, pkgSecBuf.Pin(), 0, ref pfQOP);

                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }

                pkgSecBuf.Unpin();

                pkgSecBuf[1].Copy(ref a_outData, 0);
            }
            finally
            {
                if (ecnryptedDataBuf != null) ecnryptedDataBuf.Dispose();
                if (outDataBuf != null) outDataBuf.Dispose();
                if (pkgSecBuf != null) pkgSecBuf.Dispose();
            }

            return error;

        }

        /// <summary>
        /// Builds three buffers and calls EncryptMessage: a TOKEN buffer of cbSecurityTrailer
        /// bytes, a DATA buffer holding the input, and a PADDING buffer of cbBlockSize bytes. The
        /// output concatenates the three in that order.
        /// </summary>
        public uint EncryptMessage(ref byte[] a_inData, out byte[] a_outData)
        {
            uint error = 0;
            a_outData = null;
            ATSSPISecurityBuffer headerBuf = null;
            ATSSPISecurityBuffer inputBuf = null;
            ATSSPISecurityBuffer trailerBuf = null;
            ATSSPISecurityBufferDescription pkgSecBuf = null;
            try
            {
                // determine the security trailer size
                ATSecur32.SecPkgContext_Sizes size;
                error = this.Sizes(out size);
                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }

                // create the buffers for data
                headerBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_TOKEN, size.cbSecurityTrailer);

                // create the buffers for data
                inputBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_DATA, (uint)a_inData.Length);
                inputBuf.Buffer = a_inData;

                trailerBuf = new ATSSPISecurityBuffer
                    (ATSecur32.SECBUFFER_PADDING, size.cbBlockSize);

                pkgSecBuf = new ATSSPISecurityBufferDescription();
                pkgSecBuf.AddBuffer(headerBuf);
                pkgSecBuf.AddBuffer(inputBuf);
                pkgSecBuf.AddBuffer(trailerBuf);


                error = ATSecur32.EncryptMessage
                    (ref m_context, 0, pkgSecBuf.Pin(), 0);

                if (ATSecur32.IsError(error))
                {
                    throw new ATSSPIException(error);
                }

                pkgSecBuf.Unpin();

                // Offsets come from the buffer lengths after the call. For example, a 60-byte
                // token, 10 data bytes and 0 padding bytes place the pieces at offsets 70, 60 and
                // 0.
                pkgSecBuf[2].Copy(ref a_outData, (int)(pkgSecBuf[0].Length + pkgSecBuf[1].Length));
                pkgSecBuf[1].Copy(ref a_outData, (int)(pkgSecBuf[0].Length));
                pkgSecBuf[0].Copy(ref a_outData, 0);
            }
            finally
            {
                if (headerBuf != null) headerBuf.Dispose();
                if (inputBuf != null) inputBuf.Dispose();
                if (trailerBuf != null) trailerBuf.Dispose();
                if (pkgSecBuf != null) pkgSecBuf.Dispose();
            }

            return error;

        }


        /// <summary>
        /// Allocates unmanaged memory for SecPkgContext_Sizes, lets QueryContextAttributes fill it,
        /// and copies it into a managed struct before freeing the memory in finally. The struct is
        /// read even on an error status, so callers check the returned status before using it.
        /// </summary>
        private uint Sizes(out ATSecur32.SecPkgContext_Sizes a_sizes)
        {
            IntPtr pointer = Marshal.AllocHGlobal
                (Marshal.SizeOf(typeof(ATSecur32.SecPkgContext_Sizes)));
            try
            {
                uint error = ATSecur32.QueryContextAttributes
                    (ref m_context, ATSecur32.SECPKG_ATTR_SIZES, pointer);

                a_sizes = (ATSecur32.SecPkgContext_Sizes)
                    Marshal.PtrToStructure
                    (pointer, typeof(ATSecur32.SecPkgContext_Sizes));
                return error;
            }
            finally
            {
                Marshal.FreeHGlobal(pointer);
            }
        }




        /// <summary>
        /// Two blocks are involved. The HGlobal holding the context attribute is freed in finally,
        /// and the SSPI-owned package info is released with FreeContextBuffer once it has been
        /// copied.
        /// </summary>
        public string PackageName
        {
            get
            {
                IntPtr pointer = Marshal.AllocHGlobal
                    (Marshal.SizeOf(typeof(ATSecur32.SecPkgContext_PackageInfo)));
                try
                {
                    uint error = ATSecur32.QueryContextAttributes
                        (ref m_context, ATSecur32.SECPKG_ATTR_PACKAGE_INFO, pointer);
                    if (ATSecur32.IsError(error))
                    {
                        throw new ATSSPIException(error);
                    }
                    ATSecur32.SecPkgContext_PackageInfo info = (ATSecur32.SecPkgContext_PackageInfo)
                        Marshal.PtrToStructure(pointer, typeof(ATSecur32.SecPkgContext_PackageInfo));
                    ATSecur32.SecPkgInfo pkgInfo = (ATSecur32.SecPkgInfo)
                        Marshal.PtrToStructure(info.PackageInfo, typeof(ATSecur32.SecPkgInfo));
                    ATSecur32.FreeContextBuffer(info.PackageInfo);

                    return pkgInfo.Name;
                }
                finally
                {
                    Marshal.FreeHGlobal(pointer);
                }
            }
        }

        /// <summary>
        /// Virtual so the server context can run its own cleanup before calling this.
        /// </summary>
        public virtual void Dispose()
        {
            Dispose(true);
        }


        /// <summary>
        /// Deletes the native context on both paths. Slot 0 and then each buffer description are
        /// disposed only when called from Dispose, not from the finalizer.
        /// </summary>
        private void Dispose(bool a_indispose)
        {
            //already disposed
            if (m_disposed)
            {
                return;
            }

            // The handle is invalidated after deletion, so a later call cannot delete it a second
            // time.
            if (m_context.Valid)
            {
                uint error =
                    ATSecur32.DeleteSecurityContext(ref m_context);
                m_context.Invalidate();
            }
            if (a_indispose)
            {
                if (m_outBuf != null)
                {
                    m_outBuf[0].Dispose();
                    m_outBuf.Dispose();
                    m_outBuf = null;
                }

                if (m_inBuf != null)
                {
                    m_inBuf[0].Dispose();
                    m_inBuf.Dispose();
                    m_inBuf = null;
                }
            }
            m_disposed = true;
        }

        #endregion

    }
}
