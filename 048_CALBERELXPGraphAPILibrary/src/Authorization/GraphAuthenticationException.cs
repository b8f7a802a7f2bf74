/*
 * Exception raised when getting a Graph admin token fails. Beside the message it carries a
 * GraphAdminTokenManagerErrorType, which callers can read to tell failure kinds apart; each of its
 * three constructors mirrors a standard Exception constructor and sets ErrorType.
 */
using System;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    [Serializable]
    public class GraphAuthenticationException : Exception
    {
        public readonly GraphAdminTokenManagerErrorType ErrorType;

        public GraphAuthenticationException(GraphAdminTokenManagerErrorType a_errorType)
            : base()
        {
            this.ErrorType = a_errorType;
        }

        public GraphAuthenticationException(GraphAdminTokenManagerErrorType a_errorType, string message)
            : base(message)
        {
            this.ErrorType = a_errorType;
        }

        public GraphAuthenticationException(GraphAdminTokenManagerErrorType a_errorType, string message, System.Exception innerException)
            : base(message, innerException)
        {
            this.ErrorType = a_errorType;
        }
    }
}
