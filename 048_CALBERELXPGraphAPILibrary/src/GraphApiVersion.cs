namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// Selects which path segment is used after the Graph base URL.
    /// </summary>
    public enum GraphApiVersion
    {
        /// <summary>
        /// The productional service API.
        /// </summary>
        V1_0 = 0,
        /// <summary>
        /// Contains support for preview-only features.
        /// </summary>
        Beta = 1,
    }
}
