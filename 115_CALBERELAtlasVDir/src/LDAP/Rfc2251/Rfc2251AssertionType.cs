namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// The choices of the Filter type (RFC 2251, 4.5.1), numbered as their context tags.
    /// </summary>
    public static class Rfc2251AssertionType
    {
        public const int LDAP_FILTER_AND = 0;
        public const int LDAP_FILTER_OR = 1;
        public const int LDAP_FILTER_NOT = 2;
        public const int LDAP_FILTER_EQUALITY = 3;
        public const int LDAP_FILTER_SUBSTRINGS = 4;
        public const int LDAP_FILTER_GE = 5;
        public const int LDAP_FILTER_LE = 6;
        public const int LDAP_FILTER_PRESENT = 7;
        public const int LDAP_FILTER_APPROX = 8;
        public const int LDAP_FILTER_EXT = 9;
    }
}
