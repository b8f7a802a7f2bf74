/*
 * Exception type with a message and an optional inner exception; DataProtectionApi throws it for
 * every failed encryption or decryption step.
 */
using System;

namespace CALBEREL.Atlas.CredentialStore
{
    public class DataProtectionApiException : Exception
    {
        public DataProtectionApiException(string a_message) : base(a_message) { }
        public DataProtectionApiException(string a_message, Exception a_innerException) : base(a_message, a_innerException) { }
    }
}
