using System;
using System.Linq;
using System.Security;
using System.Runtime.InteropServices;
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.CredentialStore
{
    /// <summary>
    /// Static helper functions for the CredentialStoreProtected class. This also allows writing the code to use SecureString without requiring use of the class.
    /// </summary>
    /// <remarks>
    /// <para><b>Security considerations for plaintext data:</b></para>
    /// <para>SecureString is used whenever possible to help minimize the exposure of sensitive data in the plaintext string.</para>
    /// </remarks>
    public static class CredentialStoreHelper
    {
        #region Functions
        /// <summary>
        /// Get the text value from a secure string. Be sure to clean up the string after you have used it.
        /// </summary>
        public static string GetStringFromSecureString(SecureString a_protectedString)
        {
            // The BSTR is an unmanaged plaintext copy; the finally block zeroes and frees it even
            // if conversion throws.
            IntPtr unmanagedString = Marshal.SecureStringToBSTR(a_protectedString);

            try
            {
                // The result is an ordinary managed string that cannot be wiped, so callers should
                // keep its lifetime short.
                return Marshal.PtrToStringBSTR(unmanagedString);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(unmanagedString); //Note: Do not call ZeroFreeBSTR method before converting the unmanaged string to a managed string because ZeroFreeBSTR destroys the memory in the string.
            }
        }

        /// <summary>
        /// Returns a SecureString version of an existing plaintext string
        /// </summary>
        public static SecureString CreateSecureStringFromString(string a_stringToProtect)
        {
            // Null is treated as empty, so the result is never null.
            if (a_stringToProtect == null)
            {
                a_stringToProtect = string.Empty;   //empty string
            }

            SecureString ss = new SecureString();   // always use secure string to store passwords in memory
            foreach (char c in a_stringToProtect)
            {
                // Characters are added one at a time so the secure string is built without any
                // other intermediate copy.
                ss.AppendChar(c);
            }
            return ss;
        }
        #endregion
    }
}
