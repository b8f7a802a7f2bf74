using System;
using System.Linq;
using System.Security;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.CredentialStore
{
    /// <summary>
    /// Provides a secure version of the system credential store to secure username/password pairs.
    /// </summary>
    /// <remarks>
    /// <para>The encryption is performed using the Data Protection API (DPAPI) - see <see cref="DataProtectionApi" /> class used. </para>
    /// <para>The system credential store is stored in the Windows Credentials file - see <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa374788.aspx"/> and uses the Credential Manager - see <see href="https://msdn.microsoft.com/en-us/library/windows/desktop/aa374788.aspx"/>.</para>
    /// </remarks>
    public class CredentialStoreProtected
    {
        /// <summary>
        /// Used as the credential store target name; each application key holds one credential
        /// entry.
        /// </summary>
        readonly string m_applicationKey;
        /// <summary>
        /// Must be the same bytes at Save and Load, or decryption fails.
        /// </summary>
        readonly byte[] m_entropy;
        /// <summary>
        /// Create an object to record credentials in the windows credential manager using strong keys
        /// </summary>
        /// <param name="a_applicationKey">A unique key for this application (caters for multiple entries of the user's credential store for different applications)</param>
        /// <param name="a_entropy">An array of bytes to be used as additional input to DPAPI</param>
        public CredentialStoreProtected(string a_applicationKey, byte[] a_entropy)
        {
            m_applicationKey = a_applicationKey;
            m_entropy = a_entropy;
        }

        /// <summary>
        /// Save username/password pair to protected credential store
        /// </summary>
        public void Save(string a_username, SecureString a_password, CredentialStoreApi.CredPersist a_credPersist)
        {
            // to better ensure the password is not moved around in memory when using secure strings, we allow for it to be passed directly to encription API here
            byte[] passwordBytes = DataProtectionApi.Encrypt(DataProtectionApi.KeyType.UserKey, a_password, m_entropy, string.Empty);

            // Ciphertext is binary, so it is Base64-encoded to be stored as the credential's
            // password text.
            string passwordBase64 = ConvertBytesToString(passwordBytes);    // store as Base64 string

            // The key type is always UserKey, so only the same Windows user can load the password
            // back.
            CredentialStoreApi.Write(m_applicationKey, a_username, passwordBase64, a_credPersist);
        }

        /// <summary>
        /// Load decrypted password only
        /// </summary>
        public void Load(out SecureString a_password)
        {
            string username;
            // The username is read and discarded.
            this.Load(out username, out a_password);   // ignore username
        }

        /// <summary>
        /// Load username and decrypted password
        /// </summary>
        public void Load(out string a_username, out SecureString a_password)
        {
            SecureString passwordSecure;    // the encrypted password as Base64 string
            // The store returns the Base64 ciphertext wrapped in a SecureString, not the plain
            // password.
            CredentialStoreApi.Read(m_applicationKey, out a_username, out passwordSecure);

            string passwordString = CredentialStoreHelper.GetStringFromSecureString(passwordSecure);
            // Throws FormatException if the stored text is not valid Base64, e.g. when the entry
            // was written by something other than Save.
            byte[] passwordBytes = ConvertStringToBytes(passwordString);

            string description;
            // The description is discarded; Save always writes an empty one.
            a_password = DataProtectionApi.Decrypt(passwordBytes, m_entropy, out description);
        }

        /// <summary>
        /// Deletes the credential from the store in the users profile (it cannot be deleted from roaming profile or group policy)
        /// </summary>
        public void Delete()
        {
            // The entry is removed by application key only, whatever username it holds.
            CredentialStoreApi.Delete(m_applicationKey);
        }

        #region Helper Functions
        /// <summary>
        /// Encodes as a Base64 string the protected data bytes
        /// </summary>
        static string ConvertBytesToString(byte[] a_bytes)
        {
            return System.Convert.ToBase64String(a_bytes);
        }

        /// <summary>
        /// Converts a Base64 string to the protected data bytes
        /// </summary>
        static byte[] ConvertStringToBytes(string a_string)
        {
            return System.Convert.FromBase64String(a_string);
        }

        #endregion
    }
}
