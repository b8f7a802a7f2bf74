/*
 * Translates a filter tree of RfcFilter nodes into calls on an IFilterGenerator, one recursive
 * step per node. Each generator call returns a bool, and the walk stops and returns false as soon
 * as one of them returns false, so a generator can refuse a construct. True means every element
 * was handed over. Each assertion maps to one Add call that takes the attribute Type and the Value
 * of its node.
 */
using System.Collections;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Filter
{
    /// <summary>
    /// Walks an RfcFilter and hands each element to a filter generator: a group as Open, then every part
    /// followed by its Add call, then Close (NOT: Open, part, Close). An empty filter makes no call.
    /// </summary>
    public static class BasicFilter
    {
        /// <summary>
        /// A null filter, or one without a root, returns true without touching the generator.
        /// </summary>
        public static bool Create(RfcFilter a_filter, IFilterGenerator a_generator)
        {
            return a_filter == null || a_filter.Root == null || Create(a_filter.Root, a_generator);
        }

        private static bool Create(RfcFilter.Node a_node, IFilterGenerator a_generator)
        {
            switch (a_node.Choice)
            {
                case Rfc2251AssertionType.LDAP_FILTER_AND:
                    if (!a_generator.OpenAnd())
                    {
                        return false;
                    }
                    // For an AND of parts A and B the calls are OpenAnd, A, AddAnd, B, AddAnd,
                    // CloseAnd. An AND without parts gives just OpenAnd and CloseAnd.
                    foreach (RfcFilter.Node child in a_node.Children)
                    {
                        if (!Create(child, a_generator) || !a_generator.AddAnd())
                        {
                            return false;
                        }
                    }
                    return a_generator.CloseAnd();

                case Rfc2251AssertionType.LDAP_FILTER_OR:
                    if (!a_generator.OpenOr())
                    {
                        return false;
                    }
                    foreach (RfcFilter.Node child in a_node.Children)
                    {
                        if (!Create(child, a_generator) || !a_generator.AddOr())
                        {
                            return false;
                        }
                    }
                    return a_generator.CloseOr();

                case Rfc2251AssertionType.LDAP_FILTER_NOT:
                    // Only the first child is walked. Because && stops at the first false,
                    // CloseNot is not called after a failed part.
                    return a_generator.OpenNot() && Create(a_node.Children[0], a_generator) && a_generator.CloseNot();

                case Rfc2251AssertionType.LDAP_FILTER_EQUALITY:
                    return a_generator.AddEqual(a_node.Type, a_node.Value);

                case Rfc2251AssertionType.LDAP_FILTER_GE:
                    return a_generator.AddGreaterOrEqual(a_node.Type, a_node.Value);

                case Rfc2251AssertionType.LDAP_FILTER_LE:
                    return a_generator.AddLessOrEqual(a_node.Type, a_node.Value);

                case Rfc2251AssertionType.LDAP_FILTER_APPROX:
                    return a_generator.AddApproximate(a_node.Type, a_node.Value);

                case Rfc2251AssertionType.LDAP_FILTER_PRESENT:
                    return a_generator.AddPresent(a_node.Type);

                case Rfc2251AssertionType.LDAP_FILTER_SUBSTRINGS:
                    string initial = null, final = null;
                    ArrayList middle = new ArrayList();
                    // Parts keep their order: "sn=a*b*c" gives initial "a", middle ["b"] and final
                    // "c". A missing initial or final stays null, and a repeated one keeps the
                    // last value.
                    foreach (var part in a_node.Substrings)
                    {
                        if (part.Key == RfcFilter.SubstringType.Initial)
                        {
                            initial = part.Value;
                        }
                        else if (part.Key == RfcFilter.SubstringType.Final)
                        {
                            final = part.Value;
                        }
                        else
                        {
                            middle.Add(part.Value);
                        }
                    }
                    return a_generator.AddSubstring(a_node.Type, initial, middle, final);

                // Reached for LDAP_FILTER_EXT and for any other choice not listed above; the rule
                // and the dn flag come from the node's Match.
                default:
                    return a_generator.AddExtensibleMatch(a_node.Match.MatchingRule, a_node.Type, a_node.Value, a_node.Match.DnAttributes);
            }
        }
    }
}
