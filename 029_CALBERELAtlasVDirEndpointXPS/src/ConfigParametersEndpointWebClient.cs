namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    using System;

    /// <summary>
    /// Config parameters for webclient endpoint.
    /// </summary>
    public static class ConfigParametersEndpointWebClient
    {
        /// <summary>
        /// Parameter for http endpoint URL - type string.
        /// </summary>
        public const string Url = "URL";

        /// <summary>
        /// Parameter for https endpoint URL - type string.
        /// </summary>
        public const string UrlSSL = "UrlSSL";

        /// <summary>
        /// Parameter for http endpoint URL for smartphones - type string.
        /// </summary>
        public const string URLSmartphone = "URLSmartphone";

        /// <summary>
        /// Parameter for https endpoint URL for smartphones - type string.
        /// </summary>
        public const string UrlSSLSmartphone = "UrlSSLSmartphone";

        /// <summary>
        /// Parameter for authentication type to use (as set in DWS) - type string.
        /// </summary>
        public const string AuthenticationType = "AuthenticationType";

        /// <summary>
        /// Parameter for SSL usage - type bool.
        /// </summary>
        public const string UseSSL = "UseSSL";

        /// <summary>
        /// Parameter for HTTP usage - type bool.
        /// </summary>
        public const string UseHTTP = "UseHTTP";

        /// <summary>
        /// Parameter containing specialized UI config - type string.
        /// </summary>
        public const string SpecializedUIConfig = "SpecializedUIConfig";

        /// <summary>
        /// Parameter for size limit - type Int64.
        /// </summary>
        public const string SizeLimit = "SizeLimit";
    }
}
