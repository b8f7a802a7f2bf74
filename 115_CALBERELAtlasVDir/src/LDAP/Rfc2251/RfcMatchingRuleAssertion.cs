/*
 * Holds the parts of one extensible-match filter item exactly as given. Nothing is parsed or
 * checked, and each part is fixed at construction because the setters are private.
 */
namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// MatchingRuleAssertion of an extensible match: (type:dn:matchingRule:=value), type and rule optional.
    /// </summary>
    public class RfcMatchingRuleAssertion
    {
        public RfcMatchingRuleAssertion(string a_matchingRule, string a_type, string a_assertionValue, bool a_dnAttributes)
        {
            MatchingRule = a_matchingRule;
            Type = a_type;
            AssertionValue = a_assertionValue;
            DnAttributes = a_dnAttributes;
        }

        public string MatchingRule { get; private set; }

        public string Type { get; private set; }

        public string AssertionValue { get; private set; }

        /// <summary>
        /// True puts :dn in the item, so attribute values taken from the entry's DN can match as
        /// well.
        /// </summary>
        public bool DnAttributes { get; private set; }
    }
}
