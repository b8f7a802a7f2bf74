using System;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Short constant Value-helper for internal ExchangeVersion representation.
    /// </summary>
    public class ATExchangeVersion
    {
        /// <summary>
        /// well-known Exchange version
        /// </summary>
        public const int EXCHANGE2013 = 15;

        /// <summary>
        /// well-known Exchange version
        /// </summary>
        public const int EXCHANGE2010 = 14;
        /// <summary>
        /// well-known Exchange version
        /// </summary>
        public const int EXCHANGE2007 = 8;

        /// <summary>
        /// A fixed server name, not a version number like the constants above.
        /// </summary>
        public const String RoHServerName = "Autodiscover";

        /// <summary>
        /// Determines if specific Exchange version connects ONLY with RoH.
        /// </summary>
        /// <param name="nMajorVersion"></param>
        /// <returns></returns>
        public static bool ServerSupportsRoHOnly(int nMajorVersion)
        {
            // 15 and above means RoH only; this has the same rule as IsRoHRequired(int).
            if (nMajorVersion >= EXCHANGE2013)
            {
                return true;
            }

            return false;
        }
        /// <summary>
        /// Determines if specific Exchange version connects ONLY with RoH.
        /// </summary>
        /// <param name="nMajorVersion"></param>
        /// <returns></returns>
        public static bool IsRoHRequired(int nMajorVersion)
        {
            if (nMajorVersion >= EXCHANGE2013)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines if it is possible to access this Exchange version using RPC-over-HTTP.
        /// </summary>
        /// <param name="nMajorVersion"></param>
        /// <returns></returns>
        public static bool IsRoHSupported(int nMajorVersion)
        {
            // Every version from 8 upward counts as supported, including ones with no constant
            // here.
            if (nMajorVersion < EXCHANGE2007)
            {
                return false;
            }

            return true;
        }

        public static bool IsRoHRequired(ATExchangeRoHType a_rohType)
        {
            if (ATExchangeRoHType.Required == a_rohType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Required counts as supported too, so Required is contained in Supported.
        /// </summary>
        public static bool IsRoHSupported(ATExchangeRoHType a_rohType)
        {
            if (ATExchangeRoHType.Required == a_rohType)
            {
                return true;
            }
            if (ATExchangeRoHType.Supported == a_rohType)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True only for the RoH connect type; Default and Unknown give false.
        /// </summary>
        public static bool IsRoHRequested(ATExchangeConnectType a_connectType)
        {
            if (ATExchangeConnectType.RoH == a_connectType)
            {
                return true;
            }

            return false;
        }
    }
}
