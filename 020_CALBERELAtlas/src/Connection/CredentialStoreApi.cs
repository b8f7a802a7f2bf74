using System;
using System.Security;
using CALBEREL.Atlas.CredentialStore;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.ComponentModel;
using Microsoft.Win32.SafeHandles;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Class for storing username and password in Native Windows Credential Store
    /// </summary>
    /// <example>
    /// Documentation of the used API function can be found at <see href="http://msdn.microsoft.com/en-us/library/aa374804(VS.85).aspx"/>.
    /// </example>
    public static class CredentialStoreApi
    {
        /// <summary>
        /// Persistence type
        /// </summary>
        public enum CredType : uint
        {
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_GENERIC
            /// </summary>
            Generic = 1,
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_DOMAIN_PASSWORD
            /// </summary>
            DomainPassword = 2,
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_DOMAIN_CERTIFICATE 
            /// </summary>
            DomainCertificate = 3,
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_DOMAIN_VISIBLE_PASSWORD
            /// </summary>
            DomainVisiblePassword = 4,
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_GENERIC_CERTIFICATE
            /// </summary>
            GenericCertificate = 5,
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_DOMAIN_EXTENDED
            /// </summary>
            DomainExtended = 6,
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_MAXIMUM
            /// </summary>
            Maximum = 7,     // Maximum supported cred type
            /// <summary>
            /// Flag is passed to CredWrite to indicate that it should CRED_TYPE_MAXIMUM_EX
            /// </summary>
            MaximumEx = Maximum + 1000,  // Allow new applications to run on old OSes
        }

        /// <summary>
        /// Role of the Credential Persistence
        /// </summary>
        public enum CredPersist : uint
        {
            /// <summary>
            /// Credential store is lost at restart - used for passwords
            /// </summary>
            Session = 1,
            /// <summary>
            /// Credential store is kept in local machine - used for passwords too
            /// </summary>
            LocalMachine = 2,
            /// <summary>
            /// Credential store is kept in a specific network area - for X509 certificates
            /// </summary>
            Enterprise = 3
        }

        #region Native Methods

        /// <summary>
        /// Native method calling CredRead api to read in the credentials from native windows credential store
        /// </summary>
        /// <param name="a_target">Name of the credential, used as a key to identify it if stored in the credential store</param>
        /// <param name="a_type">Type of the credential</param>
        /// <param name="a_reservedFlag">Reserved flag</param>
        /// <param name="a_credentialPtr"> Pointer to a structure containing the credential</param>
        /// <returns>True if successful, False if fails</returns>
        [DllImport("Advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredRead(string a_target, CredType a_type, int a_reservedFlag, out IntPtr a_credentialPtr);

        /// <summary>
        /// Native method calling CredWrite api to store the credentials in Native windows credential store
        /// </summary>
        /// <param name="a_userCredential"> A NATIVE CREDENTIAL structure that contains the credential to be written</param>
        /// <param name="a_flags">Flags that control the function's operation. The following flags are defined.</param>
        /// <returns>TRUE if successful, False if fails</returns>        
        [DllImport("Advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        static extern bool CredWrite([In] ref NativeCredential a_userCredential, [In] UInt32 a_flags);

        /// <summary>
        /// Native method to release the memory allocated for the credential during CredRead
        /// </summary>
        /// <param name="a_cred">Pointer to the credential</param>
        [DllImport("Advapi32.dll", EntryPoint = "CredFree", SetLastError = true)]
        static extern bool CredFree([In] IntPtr a_cred);

        /// <summary>
        /// Native method to delete the stored credentials
        /// </summary>
        /// <param name="a_target">Name of the credentials, used as a key to identify it if stored in the credential store</param>
        /// <param name="a_type">Type of the credential</param>
        /// <param name="a_flags">This parameter is reserved for future use and must be zero.</param>
        /// <returns></returns>
        [DllImport("Advapi32.dll", EntryPoint = "CredDeleteW", CharSet = CharSet.Unicode)]
        static extern bool CredDelete(string a_target, CredType a_type, int a_flags);

        #endregion

        #region non-public Class
        /// <summary>
        /// Structure that contains the user name, stored credential, and other attributes about a credential.
        /// CREDENTIAL is the external form of this structure.
        /// Layout of this structure must correspond to one in the Credmanapi.h file (defined for CredentialW)
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NativeCredential : IDisposable
        {
            /// <summary>
            /// Field order and types must match the native CREDENTIALW layout field for field. The
            /// struct is passed to CredWrite by reference and read back with PtrToStructure, so
            /// reordering or inserting a field shifts every later offset.
            /// </summary>
            public UInt32 Flags;
#pragma warning disable 169
            
            // ReSharper disable FieldCanBeMadeReadOnly.Local, ConvertToConstant.Local
            public CredType Type;
            public IntPtr TargetName;
            public IntPtr Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public UInt32 CredentialBlobSize;
            // Do not store the credentialBlob as a byte[] since we need to store a pointer based on the credentialBlobSize above 
            public IntPtr CredentialBlob;
            public uint Persist;
            public UInt32 AttributeCount;
            public IntPtr Attributes;
            public IntPtr TargetAlias;
            public IntPtr UserName;

            /// <summary>
            /// Builds a generic credential whose strings and password live in unmanaged COM task
            /// memory. The password is written without a terminating null, so its size comes from
            /// the character count alone.
            /// </summary>
            internal static NativeCredential Create(string a_targetKey, string a_username, SecureString a_password, CredPersist a_credPersist = CredPersist.LocalMachine)
            {
                // A null password is stored as an empty one, giving a blob size of zero.
                if (a_password == null)
                    a_password = new SecureString();

                // CredentialBlobSize is in bytes, not characters: "Secret123" has 9 characters,
                // and at 2 bytes per UTF-16 character that gives 18.
                NativeCredential nativeCredential = new NativeCredential
                {
                    AttributeCount = 0,
                    Attributes = IntPtr.Zero,
                    Comment = IntPtr.Zero,
                    TargetAlias = IntPtr.Zero,
                    Type = CredType.Generic,
                    Persist = (UInt32)a_credPersist,
                    TargetName = Marshal.StringToCoTaskMemUni(a_targetKey),
                    CredentialBlob = Marshal.SecureStringToCoTaskMemUnicode(a_password),
                    CredentialBlobSize = (UInt32)(a_password.Length * Marshal.SystemDefaultCharSize),
                    UserName = Marshal.StringToCoTaskMemUni(a_username),
                };
                return nativeCredential;
            }

            /// <summary>
            /// Only the password blob is released here, and it is overwritten with zeros before
            /// being freed so the plain text does not stay in memory. Exceptions are swallowed
            /// because this runs from a finally block in Write, where a throw would replace the
            /// CredWrite error.
            /// </summary>
            public void Dispose()
            {
                try
                {
                    if (CredentialBlob != IntPtr.Zero)
                    {
                        Marshal.ZeroFreeCoTaskMemUnicode(CredentialBlob);
                    }
                }
                catch (Exception)
                {
                    // SKIP
                }
            }

            // ReSharper restore FieldCanBeMadeReadOnly.Local, ConvertToConstant.Local
#pragma warning restore 169
        }
        #endregion


        #region Private Nested Type
        /// <summary>
        /// Class containing the Windows Credentials
        /// </summary>
        private sealed class CriticalCredentialHandle : CriticalHandleZeroOrMinusOneIsInvalid
        {
            /// <summary>
            /// Takes ownership of the pointer returned by CredRead. That memory belongs to the
            /// credential API and has to be released with CredFree, which ReleaseHandle does.
            /// </summary>
            internal CriticalCredentialHandle(IntPtr a_preexistingHandle)
            {
                SetHandle(a_preexistingHandle);
            }

            /// <summary>
            /// Copies the user name and password out of the native buffer, then frees the buffer in
            /// every case, including when the handle is invalid or reading fails. Needs the project
            /// to allow unsafe code.
            /// </summary>
            internal unsafe void GetCredential(out string a_username, out SecureString a_password)
            {
                try
                {
                    if (IsInvalid)
                        throw new CredentialStoreApiException("Invalid CriticalHandle!");

                    NativeCredential credential = (NativeCredential)Marshal.PtrToStructure(handle, typeof(NativeCredential));

                    // The SecureString constructor copies the characters, so the result stays
                    // valid after CredFree. The count is bytes divided by character size, for
                    // example 18 / 2 = 9.
                    a_password = new SecureString((char*)credential.CredentialBlob,
                        (int)credential.CredentialBlobSize / Marshal.SystemDefaultCharSize);
                    // Must be read before the finally block frees the buffer that UserName points
                    // into.
                    a_username = Marshal.PtrToStringUni(credential.UserName);
                }
                finally
                {
                    ReleaseHandle();
                }
            }

            protected override bool ReleaseHandle()
            {
                if (!IsInvalid)
                {
                    CredFree(handle);
                    // Marks the handle closed, so the Dispose from the using block in Read does
                    // not call CredFree a second time.
                    SetHandleAsInvalid();
                    return true;
                }

                return false;
            }
        }
        #endregion


        /// <summary>
        /// Write the username and password for a specified target/alias to the windows credential store.
        /// 
        /// Example:
        /// String Secret = "Secret123";
        /// SecureString SecureSecret = new SecureString();
        /// foreach (char c in Secret)
        /// {
        ///     SecureSecret.AppendChar(c);
        /// }
        /// CredentialStoreApi.Write("TestTargetKey", "TestUser", SecureSecret, CredPersist.LocalMachine);
        /// </summary>
        /// <param name="a_targetKey">Target Alias for the credential object, used to identify the credentials stored</param>
        /// <param name="a_username">Username</param>
        /// <param name="a_password">Password</param>
        /// <param name="a_credentialPersistance">Defines how credentials are stored, for passwords should be LocalMachine</param>
        public static void Write(string a_targetKey, string a_username, string a_password, CredPersist a_credentialPersistance)
        {
            // Copies the plain string into a SecureString and passes it on. a_password must not be
            // null here, because enumerating it throws before anything is written.
            var sPassword = new SecureString();

            string Secret = a_password;
            foreach (char c in Secret)
            {
                sPassword.AppendChar(c);
            }
            Write(a_targetKey, a_username, sPassword, a_credentialPersistance);
        }

        /// <summary>
        /// Write the username and SecureString password for a specified target/alias to the Windows Credential Store.
        /// 
        /// Example:
        /// String Secret = "Secret123";
        /// SecureString SecureSecret = new SecureString();
        /// foreach (char c in Secret)
        /// {
        ///     SecureSecret.AppendChar(c);
        /// }
        /// CredentialStoreApi.Write("TestTargetKey", "TestUser", SecureSecret, CredPersist.LocalMachine);
        /// </summary>
        /// <param name="a_targetKey">Target Alias for the credential object, used to identify the credentials stored</param>
        /// <param name="a_username">Username</param>
        /// <param name="a_password">Password</param>
        /// <param name="a_credentialPersistance">Defines how credentials are stored, for passwords should be LocalMachine</param>
        public static void Write(string a_targetKey, string a_username, SecureString a_password, CredPersist a_credentialPersistance)
        {
            // Writes or replaces the generic credential stored under a_targetKey, with flags 0.
            // The unmanaged password copy is wiped and freed whether or not the write succeeds.
            NativeCredential nativeCredential = NativeCredential.Create(a_targetKey, a_username,
                a_password, a_credentialPersistance);
            try
            {
                bool result = CredWrite(ref nativeCredential, 0);
                if (!result)
                {
                    // Read straight after the call so no other interop call can overwrite the
                    // error code. SetLastError = true on the import makes it available.
                    int LastError = Marshal.GetLastWin32Error();
                    var message = string.Format("CredWrite failed with the error code {0}.", LastError);
                    throw new CredentialStoreApiException(message, new Win32Exception(LastError));
                }
            }
            finally
            {
                nativeCredential.Dispose();
            }
            return;
        }

        /// <summary>
        /// Check whether Credentials are stored for the target alias in the native windows credential store
        /// </summary>
        /// <param name="a_targetKey">Target Alias for the credential object, used to identify the credentials stored</param>
        /// <returns>True if credentials are already stored</returns>
        public static bool Exists(string a_targetKey)
        {
            // Returns false for any read failure, not only for a missing credential. The values
            // read are discarded.
            var exists = false;
            try
            {
                string username;
                SecureString password;

                // Call the native ReadCred and populate the variables with the values stored in Windows' Credential Store
                Read(a_targetKey, out username, out password);
                exists = true;
            }
            catch
            {
                exists = false;
            }
            return exists;
        }

        /// <summary>
        /// Read the username and password for a specified target/alias from the native windows credential store.
        /// </summary>
        /// <param name="a_targetKey">Target Alias for the credential object, used to identify the credentials stored</param>
        /// <param name="a_username">Username</param>
        /// <param name="a_password">Password</param>
        public static void Read(string a_targetKey, out string a_username, out SecureString a_password)
        {
            // Only the generic credential type is looked up, matching what Write stores. Entries
            // of other types under the same key are not found.
            IntPtr credPtr;

            // Call the native ReadCred and populate the variables with the values stored in Windows Credential Store
            bool success = CredRead(a_targetKey, CredType.Generic, 0, out credPtr);

            if (success)
            {
                using (CriticalCredentialHandle cretHandle = new CriticalCredentialHandle(credPtr))
                {
                    cretHandle.GetCredential(out a_username, out a_password);
                }
            }
            else
            {
                // A missing credential also ends up here. Exists turns this exception into false.
                int lastError = Marshal.GetLastWin32Error();
                var message = string.Format("ReadCred failed with the error code {0}.", lastError);
                throw new CredentialStoreApiException(message, new Win32Exception(lastError));
            }

        }

        /// <summary>
        /// Delete the credential stored at targetKey target/alias from the native windows credential store.
        /// </summary>
        /// <param name="a_targetKey">Target Alias for the credential object, used to identify the credentials stored</param>
        /// <returns>false if the call into the native windows credential store failed with an exception</returns>
        public static bool Delete(string a_targetKey)
        {
            // The result of CredDelete is not inspected, so this returns true even when nothing
            // was stored under the key. False comes only from an exception thrown by the call
            // itself.
            bool success;
            try
            {
                CredDelete(a_targetKey, CredType.Generic, 0);
                success = true;
            }
            catch
            {
                success = false;
            }
            return success;
        }
    }
}
