using CALBEREL.Atlas;
using System.Dynamic;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography.X509Certificates;
using CALBEREL.XPGraphAPILibrary.Graph;

namespace CALBEREL.XPGraphAPILibrary.Authorization
{
    /// <summary>
    /// The numeric values are part of the type's contract, so add new error kinds after the
    /// existing ones.
    /// </summary>
    public enum GraphAdminTokenManagerErrorType
    {
        /// <summary>
        /// Authentication failed. The specified application id and/or tenant id is invalid.
        /// </summary>
        InvalidClient = 0,

        /// <summary>
        /// The specified Azure application has no service principle in the given tenant or is disabled.
        /// </summary>
        UnauthorizedClient = 1,

        /// <summary>
        /// The specified application id and/or tenant id has invalid format.
        /// </summary>
        InvalidRequest = 2,

        /// <summary>
        /// Any unspecific error occured.
        /// </summary>
        UnspecifiedError = 3,
    }
}
