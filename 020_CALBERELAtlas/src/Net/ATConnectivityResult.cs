namespace CALBEREL.Atlas.Net
{
    /// <summary>
    /// Selects the output format for connectivity results.
    /// </summary>
    public enum ATConnectivityStringFormat
    { 
        Default,      // format to console output
        Web           // format to html output
    }

    /// <summary>
    /// The results are ranked: when checks fail, the first type that applies is reported.
    /// </summary>
    public enum ATConnectivityResultType
    {
        Success,               // at least one check is succeeded
        ProxyAuthFailure,      // at least one failure not proxy authentication check is failed
        CertificateFailure,    // at least one failure and not proxy authentication and certificate validation check is failed
        NoResponse,            // at least one failure and not proxy authentication, certificate validation and request send check is failed
        OtherFailure           // all other failures
    }

    /// <summary>
    /// Conclusion is the summary entry that follows the individual checks.
    /// </summary>
    public enum ATConnectivityCheckType
    {
        Ping,  
        PingV4,
        PingV6,
        HttpGet,
        Conclusion
    }
}
