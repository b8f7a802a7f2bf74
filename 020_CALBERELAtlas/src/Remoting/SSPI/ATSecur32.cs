/*
 * Declares the secur32.dll SSPI entry points together with the status, buffer-type and attribute
 * constants and the handle and package structures they exchange. The structures use sequential
 * layout so their fields marshal in native order. Handles are passed by ref. Message descriptions
 * are passed as the unmanaged pointer that ATSSPISecurityBufferDescription.Pin returns. Each uint
 * result is checked against SEC_E_OK or with IsError.
 */
using System;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Remoting.SSPI
{
    /// <summary>
    /// Declarations of the SSPI functions, constants and structures of secur32.dll that the SSPI
    /// classes call.
    /// </summary>
    public static class ATSecur32
    {
        /// <summary>
        /// These are success and the informational codes asking the caller to send another token,
        /// to complete the token with CompleteAuthToken, or both. None of them has the top bit set,
        /// so IsError treats all four as non-errors.
        /// </summary>
        public const uint SEC_E_OK = 0;
        public const uint SEC_I_CONTINUE_NEEDED = 0x00090312;
        public const uint SEC_I_COMPLETE_NEEDED = 0x00090313;
        public const uint SEC_I_COMPLETE_AND_CONTINUE = 0x00090314;

        /// <summary>
        /// SecBuffer types go into each buffer's type field. SSPI can change that type on return,
        /// and ATSSPISecurityBuffer.Unpin reads it back.
        /// </summary>
        public const uint SECBUFFER_DATA = 1;
        public const uint SECBUFFER_TOKEN = 2;
        public const uint SECBUFFER_PADDING = 9;
        public const uint SECBUFFER_STREAM = 10;

        /// <summary>
        /// Attribute selectors for QueryContextAttributes. The buffer passed with each must hold
        /// the matching structure, SecPkgContext_Sizes or SecPkgContext_PackageInfo.
        /// </summary>
        public const uint SECPKG_ATTR_SIZES = 0;
        public const uint SECPKG_ATTR_PACKAGE_INFO = 10;

        /// <summary>
        /// SSPI status codes with the severity bit set are errors; the informational codes are not.
        /// </summary>
        public static bool IsError(uint a_status)
        {
            // Example: 0x80000001 masked with 0x80000000 is nonzero, so it is an error.
            // SEC_I_CONTINUE_NEEDED, 0x00090312, masks to 0 and is not.
            return (a_status & 0x80000000) != 0;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SecHandle
        {
            public IntPtr dwLower;
            public IntPtr dwUpper;

            /// <summary>
            /// A handle counts as unset only when both halves are -1, the pattern Invalidate
            /// writes. A handle with dwLower -1 and dwUpper 0 is still Valid.
            /// </summary>
            public bool Valid => dwLower != new IntPtr(-1) || dwUpper != new IntPtr(-1);

            public void Invalidate()
            {
                dwLower = new IntPtr(-1);
                dwUpper = new IntPtr(-1);
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CredHandle
        {
            /// <summary>
            /// Wrapping SecHandle makes credential and context handles distinct types for the ref
            /// parameters while keeping the same two-pointer layout.
            /// </summary>
            public SecHandle Handle;

            public bool Valid => Handle.Valid;

            public void Invalidate()
            {
                Handle.Invalidate();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CtxtHandle
        {
            public SecHandle Handle;

            public bool Valid => Handle.Valid;

            public void Invalidate()
            {
                Handle.Invalidate();
            }
        }

        /// <summary>
        /// A 64-bit SSPI time value split into its low and high 32 bits, low part first as in the
        /// native layout.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct TimeStamp
        {
            public uint LowPart;
            public int HighPart;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SecPkgInfo
        {
            public uint fCapabilities;
            public ushort wVersion;
            public ushort wRPCID;
            public uint cbMaxToken;
            /// <summary>
            /// Name and Comment are native pointers to wide strings and are converted to managed
            /// strings when the structure is marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Name;
            [MarshalAs(UnmanagedType.LPWStr)]
            public string Comment;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SecPkgContext_Sizes
        {
            public uint cbMaxToken;
            public uint cbMaxSignature;
            public uint cbBlockSize;
            public uint cbSecurityTrailer;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SecPkgContext_PackageInfo
        {
            /// <summary>
            /// Points to a SecPkgInfo that SSPI allocates and FreeContextBuffer releases.
            /// </summary>
            public IntPtr PackageInfo;
        }

        /// <summary>
        /// a_packageInfo receives a pointer to an SSPI-allocated SecPkgInfo for the named package,
        /// which FreeContextBuffer releases.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Unicode)]
        public static extern uint QuerySecurityPackageInfo(string a_packageName, ref IntPtr a_packageInfo);

        [DllImport("secur32.dll")]
        public static extern uint FreeContextBuffer(IntPtr a_buffer);

        [DllImport("secur32.dll")]
        public static extern uint FreeCredentialsHandle(ref CredHandle a_credential);

        [DllImport("secur32.dll")]
        public static extern uint DeleteSecurityContext(ref CtxtHandle a_context);

        [DllImport("secur32.dll")]
        public static extern uint CompleteAuthToken(ref CtxtHandle a_context, IntPtr a_token);

        [DllImport("secur32.dll")]
        public static extern uint QueryContextAttributes(ref CtxtHandle a_context, uint a_attribute, IntPtr a_buffer);

        /// <summary>
        /// a_message is the SecBufferDesc pointer from ATSSPISecurityBufferDescription.Pin. SSPI
        /// writes lengths and types into its buffers, so Unpin has to copy them back before the
        /// buffers are read.
        /// </summary>
        [DllImport("secur32.dll")]
        public static extern uint MakeSignature(ref CtxtHandle a_context, uint a_qop, IntPtr a_message, uint a_sequenceNumber);

        [DllImport("secur32.dll")]
        public static extern uint VerifySignature(ref CtxtHandle a_context, IntPtr a_message, uint a_sequenceNumber, ref uint a_qop);

        [DllImport("secur32.dll")]
        public static extern uint EncryptMessage(ref CtxtHandle a_context, uint a_qop, IntPtr a_message, uint a_sequenceNumber);

        /// <summary>
        /// Decrypts the data buffers in place and reports the protection quality through a_qop.
        /// </summary>
        [DllImport("secur32.dll")]
        public static extern uint DecryptMessage(ref CtxtHandle a_context, IntPtr a_message, uint a_sequenceNumber, ref uint a_qop);
    }
}
