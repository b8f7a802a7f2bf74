using System;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Exception that indicates that the graph token manager is uncinitialized, when performing operations on it.
    /// </summary>
    [Serializable]
    public class AppPoolNotInitializedException : Exception
    {
        /// <summary>
        /// Thrown by GraphAdminTokenManager when an operation needs the manager to be initialized
        /// and it is not.
        /// </summary>
        public AppPoolNotInitializedException() { }

        public AppPoolNotInitializedException(string message) : base(message) { }

        public AppPoolNotInitializedException(string message, Exception innerException) : base(message, innerException) { }
    }

    /// <summary>
    /// Exception that indicates missing parameters for obtainig the app access token.
    /// </summary>
    [Serializable]
    public class MissingAppCredentialsException : Exception
    {
        /// <summary>
        /// Thrown inside GetValidToken when no app credentials are available for the domain.
        /// </summary>
        public MissingAppCredentialsException() { }

        public MissingAppCredentialsException(string message) : base(message) { }

        public MissingAppCredentialsException(string message, Exception innerException) : base(message, innerException) { }
    }


}
