/*
 * Groups constants for MAPI use: a log category, a default authentication method name, the RoH
 * version threshold, and numeric codes for RPC and HTTP authentication, connection flags and proxy
 * flags. All are compile-time constants with no behaviour.
 */
using System;

namespace CALBEREL.Atlas.Mapi
{
    /// <summary>
    /// Combination of numerous constants and defines used in conjunction with mapi.
    /// </summary>
    public class ATExtendedMapiDefines
    {
        public const String LogCategory = "EXTMAPI";
        public const String DefaultAuthMethod = "Ntlm";

        /// <summary>
        /// Mirrors ATExchangeVersion.EXCHANGE2013, so the threshold of 15 has a single source.
        /// </summary>
        public const Int32 EXCHANGE2013 = ATExchangeVersion.EXCHANGE2013;

        public const Int32 CONFIG_SERVICE = 1;

        /// <summary>
        /// The HTTP authentication schemes are powers of two and can be combined with bitwise OR.
        /// </summary>
        public const Int32 RPC_C_HTTP_AUTHN_SCHEME_BASIC = 1;
        public const Int32 RPC_C_HTTP_AUTHN_SCHEME_NTLM = 2;
        public const Int32 RPC_C_HTTP_AUTHN_SCHEME_PASSPORT = 4;
        public const Int32 RPC_C_HTTP_AUTHN_SCHEME_DIGEST = 8;
        public const Int32 RPC_C_HTTP_AUTHN_SCHEME_NEGOTIATE = 16;

        /// <summary>
        /// These are single identifiers, not flags, so they are not combined.
        /// </summary>
        public const Int32 RPC_C_AUTHN_NONE = 0;
        public const Int32 RPC_C_AUTHN_GSS_NEGOTIATE = 9;
        public const Int32 RPC_C_AUTHN_WINNT = 10;
        public const Int32 RPC_C_AUTHN_GSS_SCHANNEL = 14;
        public const Int32 RPC_C_AUTHN_GSS_KERBEROS = 16;

        /// <summary>
        /// The CONNECT_ and PRXF_ values are powers of two, meant to be ORed together.
        /// </summary>
        public const Int32 CONNECT_USE_ADMIN_PRIVILEGE = 1;
        public const Int32 CONNECT_NO_RPC_ENCRYPTION = 2;
        public const Int32 CONNECT_USE_SEPARATE_CONNECTION = 4;
        public const Int32 CONNECT_NO_UNDER_COVER_CONNECTION = 8;
        public const Int32 CONNECT_ANONYMOUS_ACCESS = 0x10;
        public const Int32 CONNECT_NO_NOTIFICATIONS = 0x20;
        public const Int32 CONNECT_IGNORE_NO_PF = 0x8000;

        public const Int32 EDK_PROFILEUISTATE_ENCRYPTNETWORK = 0x4000;

        public const Int32 PRXF_ENABLED = 0x01;
        public const Int32 PRXF_SSL = 0x02;
        public const Int32 PRXF_IGNORE_SEC_WARNING = 0x10;
        public const Int32 PRXF_AUTH = 0x04;
    }
}
