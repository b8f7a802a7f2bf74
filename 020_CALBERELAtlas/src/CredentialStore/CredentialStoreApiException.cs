/*
 * Exception that carries a message and, optionally, an inner exception; both constructors pass
 * their arguments straight to the base Exception.
 */
using System;

namespace CALBEREL.Atlas.CredentialStore
{
    public class CredentialStoreApiException : Exception
    {
        public CredentialStoreApiException(string a_message)
            : base(a_message)
        { }

        public CredentialStoreApiException(string a_message, Exception a_innerException)
            : base(a_message, a_innerException)
        { }
    }
}
