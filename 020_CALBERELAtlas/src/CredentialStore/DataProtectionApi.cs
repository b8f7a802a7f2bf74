using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security;

namespace CALBEREL.Atlas.CredentialStore
{
    /// <summary>
    /// C# encapsulation of the Win32 Crpytography API with a few changes to make it a bit more .Net friendly. 
    /// <para>This class uses the Data Protection API (DPAPI).</para>
    /// </summary>
    public static class DataProtectionApi
    {
        #region Constants
        // the flag CRYPTPROTECT_UI_FORBIDDEN is specified in all calls to DPAPI to avoid any dialog boxes from being launched by the DPAPI encryption functions
        const int CryptprotectUiForbidden = 0x1;

        // the flag CRYPTPROTECT_LOCAL_MACHINE is specified when the key type uses local machine entropy
        const int CryptprotectLocalMachine = 0x4;
        #endregion

        #region Unmanaged Code
        /// <summary>
        /// The function performs encryption on the data in a DataBlob structure. Typically, encrypted data is returned in a DataBlob.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool CryptProtectData(ref DataBlob pPlainText, string szDescription, ref DataBlob pEntropy, IntPtr pReserved, ref CryptprotectPromptstruct pPrompt, int dwFlags, ref DataBlob pCipherText);

        /// <summary>
        /// Decrypts data in a DataBlob structure. Typically, encrypted data is retrieved from a DataBlob.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool CryptUnprotectData(ref DataBlob pCipherText, ref string pszDescription, ref DataBlob pEntropy, IntPtr pReserved, ref CryptprotectPromptstruct pPrompt, int dwFlags, ref DataBlob pPlainText);
        #endregion

        #region Data Structures
        /// <summary>
        /// A type of entropy to use to encrypt or decrypt data
        /// </summary>
        public enum KeyType
        {
            /// <summary>
            /// Strong user entropy is produced using the user's CryptProtect context.
            /// </summary>
            UserKey = 0,

            /// <summary>
            /// Strong machine entropy is produced, which enables any user on the machine to access the data.
            /// </summary>
            MachineKey = 1
        }

        /// <summary>
        /// Internal structure used by DPAPI
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct DataBlob
        {
            /// <summary>
            /// Byte count of the buffer at pbData, not a character count; for strings it is length
            /// times the system character size.
            /// </summary>
            public int cbData;
            public IntPtr pbData;
        }

        /// <summary>
        /// Internal structure used by DPAPI
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal struct CryptprotectPromptstruct
        {
            /// <summary>
            /// Set to the struct's marshaled size by CreatePromptStructure so the native side can
            /// read the structure's version.
            /// </summary>
            public int cbSize;
            public int dwPromptFlags;
            public IntPtr hwndApp;
            public string szPrompt;
        }

        #endregion
        #region Function
        /// <summary>
        /// Encrypts an array of bytes using the Windows Data Protection API (DPAPI) 
        /// </summary>
        /// <param name="a_keyType">Use a ParameterType of KeyType.UserKey to uniquely associate the encrypted data with the current user's logon of the local computer (i.e. another user cannot decrypt the data) or use KeyType.MachineKey to uhave any account of the local computer can decrypt the data</param>
        /// <param name="a_plainText">The source data to encrypt</param>
        /// <param name="a_entropyBytes">An additional input to DPAPI that has been uniquely generated for the target application. Multiple applications in the target environment will need a different key to ensure it cannot decrypt another application's secrets.</param>
        /// <param name="a_description">An optional string that adds a description to the encrypted value. The description is also encrypted by DPAPI.</param>
        public static byte[] Encrypt(KeyType a_keyType, System.Security.SecureString a_plainText, byte[] a_entropyBytes, string a_description)
        {
            // A null password is encrypted as an empty secure string rather than rejected.
            if (a_plainText == null)
            {
                a_plainText = new System.Security.SecureString();   //empty string
            }

            // Null entropy becomes a zero-length blob, so the caller still gets ciphertext;
            // Decrypt must then be given null or empty entropy too.
            if (a_entropyBytes == null)
            {
                a_entropyBytes = new byte[0];   // no entropy
            }

            // All blobs start zeroed so the finally block frees only the pointers that were
            // actually allocated.
            DataBlob plainTextBlob = new DataBlob();
            DataBlob cipherTextBlob = new DataBlob();
            DataBlob entropyBlob = new DataBlob();

            CryptprotectPromptstruct prompt = CreatePromptStructure();

            try
            {
                try
                {
                    // The plaintext blob is a BSTR copy of the secure string, which is why the
                    // finally block frees it with ZeroFreeBSTR rather than FreeHGlobal.
                    InitBlob(a_plainText, ref plainTextBlob);
                }
                catch (Exception ex)
                {
                    throw new DataProtectionApiException("Cannot initialize plaintext BLOB.", ex);
                }

                try
                {
                    InitBlob(a_entropyBytes, ref entropyBlob);
                }
                catch (Exception ex)
                {
                    throw new DataProtectionApiException("Cannot initialize entropy BLOB.", ex);
                }

                // UI is always forbidden so the call can never show a dialog; machine key adds the
                // local-machine flag so any account on the computer can decrypt.
                int dwFlags = CryptprotectUiForbidden;
                if (a_keyType == KeyType.MachineKey)
                {
                    dwFlags |= CryptprotectLocalMachine;
                }

                // The description is passed in clear but is stored inside the protected output and
                // comes back from Decrypt.
                bool success = CryptProtectData(ref plainTextBlob, a_description, ref entropyBlob, IntPtr.Zero, ref prompt, dwFlags, ref cipherTextBlob);

                if (!success)
                {
                    // Read immediately after the call because SetLastError is true and any further
                    // interop call could overwrite the code.
                    int errCode = Marshal.GetLastWin32Error();
                    throw new DataProtectionApiException("CryptProtectData failed.", new Win32Exception(errCode));
                }

                // copy the DATA_BLOB to a .NET byte array so we can release natively allocated memory
                byte[] cipherBytes = new byte[cipherTextBlob.cbData];
                // The ciphertext is copied into managed memory before the finally block releases
                // the native buffer.
                Marshal.Copy(cipherTextBlob.pbData, cipherBytes, 0, cipherTextBlob.cbData); // copy unmanagged memory to managed memory
                return cipherBytes;
            }
            catch (Exception ex)
            {
                // Every failure, including the inner DataProtectionApiException, is wrapped once
                // more, so callers see this message with the specific cause as the inner
                // exception.
                throw new DataProtectionApiException("DPAPI was unable to encrypt data.", ex);
            }
            finally
            {  // release natively allocated memory
                if (plainTextBlob.pbData != IntPtr.Zero)
                {
                    // ZeroFreeBSTR overwrites the plaintext with zeros before freeing it, so the
                    // password does not linger in unmanaged memory.
                    Marshal.ZeroFreeBSTR(plainTextBlob.pbData);
                }

                if (cipherTextBlob.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(cipherTextBlob.pbData);
                }

                if (entropyBlob.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(entropyBlob.pbData);
                }
            }

        }

        /// <summary>
        /// Decrypts an array of bytes using the Windows Data Protection API (DPAPI)
        /// </summary>
        /// <param name="a_cipherTextBytes">The encrypted source data to decrypt</param>
        /// <param name="a_entropyBytes">The additional input originally given to DPAPI when encrypting the data</param>
        /// <param name="a_description">Returns the description specified to DPAPI when encrypting the data. If no description was specified then an empty string is returned.</param>
        public static SecureString Decrypt(byte[] a_cipherTextBytes, byte[] a_entropyBytes, out string a_description)
        {
            // Zeroed blobs let the finally block skip pointers that were never allocated when an
            // early step throws.
            DataBlob plainTextBlob = new DataBlob();
            DataBlob cipherTextBlob = new DataBlob();
            DataBlob entropyBlob = new DataBlob();

            CryptprotectPromptstruct prompt = CreatePromptStructure();
            // Set first so the out parameter has a value even if decryption throws.
            a_description = string.Empty;

            try
            {
                try
                {
                    // A null ciphertext is turned into an empty blob by InitBlob, so the failure
                    // surfaces from CryptUnprotectData rather than here.
                    InitBlob(a_cipherTextBytes, ref cipherTextBlob);
                }
                catch (Exception ex)
                {
                    throw new DataProtectionApiException("Cannot initialize ciphertext BLOB.", ex);
                }

                try
                {
                    InitBlob(a_entropyBytes, ref entropyBlob);
                }
                catch (Exception ex)
                {
                    throw new DataProtectionApiException("Cannot initialize entropy BLOB.", ex);
                }

                int dwFlags = CryptprotectUiForbidden;

                // No local-machine flag is needed here; the ciphertext itself records which key
                // type protected it.
                bool success = CryptUnprotectData(ref cipherTextBlob, ref a_description, ref entropyBlob, IntPtr.Zero, ref prompt, dwFlags, ref plainTextBlob);

                if (!success)
                {
                    int errCode = Marshal.GetLastWin32Error();
                    throw new DataProtectionApiException("CryptUnprotectData failed.", new Win32Exception(errCode));
                }


                // The character count is the byte count divided by the system character size, e.g.
                // 16 bytes at 2 bytes per char gives 8 chars.
                unsafe
                {   // need an unsafe context to use pointer arithmethic and to create SecureString from unmanaged data
                    // create SecureString on the plain text without loading the protected data into managed memory
                    SecureString plainTextPassword = new SecureString((char*)plainTextBlob.pbData, plainTextBlob.cbData / Marshal.SystemDefaultCharSize);
                    return plainTextPassword;
                }
            }
            catch (Exception ex)
            {
                // Wraps all failures, including a wrong user, a wrong entropy or corrupt data,
                // under one message with the cause kept inside.
                throw new DataProtectionApiException("DPAPI was unable to decrypt data.", ex);
            }
            finally
            {
                // release natively-allocated memory 
                if (plainTextBlob.pbData != IntPtr.Zero)
                {
                    // The plaintext buffer is freed without being zeroed first; it is released
                    // only after the SecureString has copied it.
                    Marshal.FreeHGlobal(plainTextBlob.pbData);
                }

                if (cipherTextBlob.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(cipherTextBlob.pbData);
                }

                if (entropyBlob.pbData != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(entropyBlob.pbData);
                }
            }
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Creates the prompt structure needed when calling DPAPI functions - this structure is ignored because the DPAPI functions should not produce prompts (but the structure must be non-null)
        /// </summary>
        private static CryptprotectPromptstruct CreatePromptStructure()
        {
            // DPAPI requires a non-null prompt structure even though the UI-forbidden flag stops
            // it being used.
            CryptprotectPromptstruct prompt = new CryptprotectPromptstruct();
            prompt.cbSize = Marshal.SizeOf(typeof(CryptprotectPromptstruct));
            prompt.dwPromptFlags = 0;
            prompt.hwndApp = IntPtr.Zero;
            prompt.szPrompt = null;
            return prompt;
        }

        /// <summary>
        /// Initializes a data structure to safely move data from .NET secure string to DPAPI.
        /// </summary>
        private static void InitBlob(SecureString a_secureString, ref DataBlob a_blob)
        {
            // The BSTR pointer is handed straight to DPAPI; the caller must release it with
            // ZeroFreeBSTR.
            a_blob.pbData = Marshal.SecureStringToBSTR(a_secureString);   // reads the secure string and copies it to unmanaged memory - this memory is completely under the control of this class which takes care of destroying when CryptProtectData() has completed
            // Length is in characters, so it is converted to bytes, e.g. 5 chars at 2 bytes each
            // give 10 bytes.
            a_blob.cbData = a_secureString.Length * Marshal.SystemDefaultCharSize;
        }

        /// <summary>
        /// Initailizes a data structure to move a byte array into DPAPI. An alternative is a data input without initializing bytes (0-length DataBlob).
        /// </summary>
        private static void InitBlob(byte[] a_data, ref DataBlob a_blob)
        {
            // Null input becomes a zero-length buffer so DPAPI always gets a valid blob.
            if (a_data == null)
            {
                a_data = new byte[0];   //empty
            }
            // Even for zero length an allocation is made, so the finally blocks always have a
            // pointer to free.
            a_blob.pbData = Marshal.AllocHGlobal(a_data.Length);
            if (a_blob.pbData == IntPtr.Zero) { throw new DataProtectionApiException("Unable to allocate data buffer for BLOB structure."); }

            a_blob.cbData = a_data.Length;
            Marshal.Copy(a_data, 0, a_blob.pbData, a_data.Length);
        }
        #endregion
    }
}
