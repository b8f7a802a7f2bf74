using System;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Serializable stores members by value; order matters because the values are implicit.
    /// </summary>
    [Serializable]
    public enum ATMAPIProfileType
    {
        /// <summary>
        /// No valid profile type
        /// </summary>
        Undefined,

        /// <summary>
        /// create a temporary profile in a local profile store
        /// </summary>
        CreateTemporary,

        /// <summary>
        /// create a persistent profile in a local profile store
        /// </summary>
        CreatePersistent,

        /// <summary>
        /// use an existing or pre-defined (NamedProp) profile
        /// </summary>
        UseExisting,

        /// <summary>
        /// use the default mailbox profile
        /// </summary>
        UseDefault,

        /// <summary>
        /// not supported
        /// </summary>
        NotSupported,
    }

    #region Eaz server config data

    [Serializable]
    public enum ATMAPIProfileServerVersion
    {
        // must be single word for ini support
        Unknown,

        /// <summary>
        /// Per the comment above, names must stay single words, since they are written to ini
        /// files.
        /// </summary>
        Exchange2007,

        Exchange2010,

        Exchange2013,
    }

    /// <summary>
    /// Type of Autodiscover protocols. These are the same as provided by 
    /// Exchange in the response body
    /// </summary>
    public enum ATAutodiscoverProtocolType
    {
        /// <summary>
        /// Member names match the protocol names in the Autodiscover response; Other covers unknown
        /// ones.
        /// </summary>
        Other,

        /// <summary>
        /// POP, IMAP, or SMTP
        /// </summary>
        EXCH,

        /// <summary>
        /// WSE (Exchange services)
        /// </summary>
        EXPR,

        /// <summary>
        /// (Exchange Mobile RPC)
        /// </summary>
        EXHTTP,

        /// <summary>
        /// (Exchange web)
        /// </summary>
        WEB,
    }

    /// <summary>
    /// Type of connection used for Outlook configuration.
    /// </summary>
    public enum ATExchangeConnectType
    {
        /// <summary>
        /// Unknown is the default value and means not yet determined.
        /// </summary>
        Unknown,

        /// <summary>
        /// RPC is used for connection.
        /// </summary>
        Default,

        /// <summary>
        /// HTTP is used for connection.
        /// </summary>
        RoH,
    }

    /// <summary>
    /// the type of RPC HTTP support of a configured server
    /// </summary>
    public enum ATExchangeRoHType
    {
        /// <summary>
        /// state is not yet probed
        /// </summary>
        Unknown,

        /// <summary>
        /// no RoH
        /// </summary>
        None,

        /// <summary>
        /// RoH is supported
        /// </summary>
        Supported,

        /// <summary>
        /// RoH  is imperative
        /// </summary>
        Required,
    }


    #endregion
}
