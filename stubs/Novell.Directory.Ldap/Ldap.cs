// Stand-in for the Novell LDAP class library (not served): the search scope, alias dereferencing and result
// code values of RFC 2251 that the VDir parts use.
namespace Novell.Directory.Ldap
{
    public class LdapConnection
    {
        public const int SCOPE_BASE = 0;
        public const int SCOPE_ONE = 1;
        public const int SCOPE_SUB = 2;
    }

    public class LdapSearchConstraints
    {
        public const int DEREF_NEVER = 0;
        public const int DEREF_SEARCHING = 1;
        public const int DEREF_FINDING = 2;
        public const int DEREF_ALWAYS = 3;
    }

    public class LdapException : System.Exception
    {
        public const int SUCCESS = 0;
        public const int OPERATIONS_ERROR = 1;
        public const int TIME_LIMIT_EXCEEDED = 3;
        public const int SIZE_LIMIT_EXCEEDED = 4;
        public const int ADMIN_LIMIT_EXCEEDED = 11;
        public const int USER_CANCELLED = 88;

        /// <summary>Names a result code; codes without a name give their number.</summary>
        public static string resultCodeToString(int a_code)
        {
            switch (a_code)
            {
                case SUCCESS: return "Success";
                case OPERATIONS_ERROR: return "Operations Error";
                case TIME_LIMIT_EXCEEDED: return "Time Limit Exceeded";
                case SIZE_LIMIT_EXCEEDED: return "Size Limit Exceeded";
                case ADMIN_LIMIT_EXCEEDED: return "Admin Limit Exceeded";
                case USER_CANCELLED: return "User Cancelled";
                default: return a_code.ToString();
            }
        }
    }
}
