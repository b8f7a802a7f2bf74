using System;
using System.Runtime.InteropServices;

namespace CALBEREL.Atlas.Runtime.InteropServices
{
    /// <summary>
    /// Deklarationen der SID-Funktionen und -Strukturen von advapi32.dll, die ATSID aufruft.
    /// </summary>
    public static class ATAdvapi32
    {
        public enum SID_NAME_USE
        {
            SidTypeUser = 1,
            SidTypeGroup,
            SidTypeDomain,
            SidTypeAlias,
            SidTypeWellKnownGroup,
            SidTypeDeletedAccount,
            SidTypeInvalid,
            SidTypeUnknown,
            SidTypeComputer,
            SidTypeLabel
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SID_IDENTIFIER_AUTHORITY
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
            public byte[] Value;
        }

        /// <summary>
        /// Kopf einer SID; die SubAuthorities folgen und werden über GetSidSubAuthority gelesen.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SID
        {
            public byte Revision;
            public byte SubAuthorityCount;
            public SID_IDENTIFIER_AUTHORITY IdentifierAuthority;
        }

        [DllImport("advapi32.dll")]
        public static extern bool IsValidSid(IntPtr a_sid);

        [DllImport("advapi32.dll")]
        public static extern uint GetLengthSid(IntPtr a_sid);

        [DllImport("advapi32.dll")]
        public static extern IntPtr GetSidSubAuthority(IntPtr a_sid, uint a_subAuthority);

        /// <summary>
        /// Name und Domäne werden in die übergebenen (vorbelegten) Strings geschrieben.
        /// </summary>
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool LookupAccountSid(string a_systemName, IntPtr a_sid, string a_name, ref uint a_nameLength, string a_domainName, ref uint a_domainLength, ref SID_NAME_USE a_use);
    }
}
