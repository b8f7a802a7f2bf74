/*
 * Holds an LDAP search filter as a tree of Node objects under m_root, which is null for the empty
 * filter. The tree is built in one of two ways. With the builder calls, m_open is a stack of the
 * groups and substring nodes still open, and Add puts each new node into the top one or makes it
 * the root. With the string constructor, Parse reads one parenthesised element recursively and
 * ParseItem turns a single assertion into a node. filterToString writes the tree back in string
 * form, GetExtensibleMatch searches it, and BasicFilter walks Root. Each builder start call needs
 * its end call before the filter is complete.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CALBEREL.Atlas.VDir.LDAP.Rfc2251
{
    /// <summary>
    /// A search filter (RFC 2251, 4.5.1), built element by element (nested AND/OR/NOT groups are opened and
    /// closed around their parts) or parsed from its string form (RFC 2254). BasicFilter walks the result.
    /// </summary>
    public class RfcFilter
    {
        /// <summary>
        /// The choices of a substring part.
        /// </summary>
        public static class SubstringType
        {
            /// <summary>
            /// The key of a Node.Substrings entry. Readers keep the last Initial, the last Final
            /// and every Any part in order.
            /// </summary>
            public const int Initial = 0;
            public const int Any = 1;
            public const int Final = 2;
        }

        /// <summary>
        /// One filter element: a group (Children), an assertion on Type, substrings or an extensible match.
        /// </summary>
        internal class Node
        {
            /// <summary>
            /// A value of Rfc2251AssertionType; it decides which of the other fields are used.
            /// </summary>
            public int Choice;
            public string Type;
            /// <summary>
            /// The decoded text of the assertion value; it is unused for groups, presence and
            /// substrings.
            /// </summary>
            public string Value;
            /// <summary>
            /// The parts of an AND, OR or NOT group; the parser requires exactly one part for NOT.
            /// </summary>
            public List<Node> Children = new List<Node>();
            public List<KeyValuePair<int, string>> Substrings = new List<KeyValuePair<int, string>>();
            /// <summary>
            /// Set only for extensible matches, whether built or parsed.
            /// </summary>
            public RfcMatchingRuleAssertion Match;
        }

        private Node m_root;
        /// <summary>
        /// The top node receives the next element. The stack is empty once every start call has its
        /// end call.
        /// </summary>
        private Stack<Node> m_open = new Stack<Node>();

        public RfcFilter()
        {
        }

        /// <summary>
        /// Parses a filter string such as "(&amp;(sn=M*)(!(mail=*)))"; the outer parentheses may be left out,
        /// and an empty string gives an empty filter.
        /// </summary>
        public RfcFilter(string a_filter)
        {
            // A null string is taken as empty and leaves m_root null.
            string filter = (a_filter ?? string.Empty).Trim();
            if (filter.Length == 0)
            {
                return;
            }
            if (filter[0] != '(')
            {
                // "sn=M*" becomes "(sn=M*)", so Parse always starts at a parenthesis.
                filter = "(" + filter + ")";
            }
            int pos = 0;
            m_root = Parse(filter, ref pos);
            // Parse stops after the root's closing parenthesis. For "(a=1)(b=2)" that leaves pos
            // at 5 of 10, so this throws.
            if (pos != filter.Length)
            {
                throw new FormatException("Unexpected text after the filter: " + a_filter);
            }
        }

        internal Node Root
        {
            get { return m_root; }
        }

        public static RfcFilter CreateExtensibleMatchFilter(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            RfcFilter filter = new RfcFilter();
            filter.addExtensibleMatch(a_matchingRuleId, a_attrName, a_attrValue, a_useDNMatching);
            return filter;
        }

        public bool IsFilterEmpty()
        {
            return m_root == null;
        }

        /// <summary>
        /// Opens an AND, OR or NOT group (Rfc2251AssertionType); the following elements go into it until
        /// endNestedFilter.
        /// </summary>
        public void startNestedFilter(int a_choice)
        {
            Node group = new Node { Choice = a_choice };
            // The group goes into the current parent before it is pushed, so its own parts are
            // added beneath it.
            Add(group);
            m_open.Push(group);
        }

        public void endNestedFilter(int a_choice)
        {
            // Pop on an empty stack throws InvalidOperationException. On a choice mismatch, the
            // group has already been removed from the stack when this throws.
            Node group = m_open.Pop();
            if (group.Choice != a_choice)
            {
                throw new InvalidOperationException("endNestedFilter(" + a_choice + ") closes a group of choice " + group.Choice);
            }
        }

        /// <summary>
        /// Adds an equality, greater-or-equal, less-or-equal or approximate assertion (Rfc2251AssertionType).
        /// </summary>
        public void addAttributeValueAssertion(int a_choice, string a_attrName, sbyte[] a_value)
        {
            // The value bytes are read as UTF-8 text.
            Add(new Node { Choice = a_choice, Type = a_attrName, Value = Encoding.UTF8.GetString(SupportClass.ToByteArray(a_value)) });
        }

        public void startSubstrings(string a_attrName)
        {
            Node substrings = new Node { Choice = Rfc2251AssertionType.LDAP_FILTER_SUBSTRINGS, Type = a_attrName };
            Add(substrings);
            // Pushed so that addSubstring finds it at the top of m_open.
            m_open.Push(substrings);
        }

        public void addSubstring(int a_substringType, sbyte[] a_value)
        {
            // Peek throws InvalidOperationException when nothing is open.
            m_open.Peek().Substrings.Add(new KeyValuePair<int, string>(a_substringType, Encoding.UTF8.GetString(SupportClass.ToByteArray(a_value))));
        }

        public void endSubstrings()
        {
            // Pops the top node, which after a matching startSubstrings is the substrings node.
            m_open.Pop();
        }

        public void addPresent(string a_attrName)
        {
            Add(new Node { Choice = Rfc2251AssertionType.LDAP_FILTER_PRESENT, Type = a_attrName });
        }

        public void addExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            // Type and Value are kept on the node as well so that AppendString can write them;
            // Match carries the rule and the dn flag.
            Add(new Node
            {
                Choice = Rfc2251AssertionType.LDAP_FILTER_EXT,
                Type = a_attrName,
                Value = a_attrValue,
                Match = new RfcMatchingRuleAssertion(a_matchingRuleId, a_attrName, a_attrValue, a_useDNMatching)
            });
        }

        /// <summary>
        /// Adds the whole of a_filter as one element; an empty filter adds nothing.
        /// </summary>
        public void AppendRfcFilter(RfcFilter a_filter)
        {
            if (a_filter != null && a_filter.m_root != null)
            {
                // The root node of a_filter is added itself, not copied, so both filters share it.
                Add(a_filter.m_root);
            }
        }

        /// <summary>
        /// The extensible matches of the whole filter that use the matching rule a_matchingRuleId.
        /// </summary>
        public List<RfcMatchingRuleAssertion> GetExtensibleMatch(string a_matchingRuleId)
        {
            var matches = new List<RfcMatchingRuleAssertion>();
            // Walks depth first from the root, visiting parents before their children.
            CollectExtensibleMatches(m_root, a_matchingRuleId, matches);
            return matches;
        }

        public string filterToString()
        {
            var sb = new StringBuilder();
            if (m_root != null)
            {
                AppendString(m_root, sb);
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return filterToString();
        }

        private void Add(Node a_node)
        {
            if (m_open.Count > 0)
            {
                m_open.Peek().Children.Add(a_node);
            }
            else if (m_root == null)
            {
                m_root = a_node;
            }
            else
            {
                // A second top-level element, such as two addPresent calls with no group open, has
                // no place to go.
                throw new InvalidOperationException("The filter is complete; further elements need an enclosing group.");
            }
        }

        private static void CollectExtensibleMatches(Node a_node, string a_matchingRuleId, List<RfcMatchingRuleAssertion> a_matches)
        {
            if (a_node == null)
            {
                return;
            }
            // The rule id is compared with ==, so case matters, and a null id matches the matches
            // that have no rule.
            if (a_node.Match != null && a_node.Match.MatchingRule == a_matchingRuleId)
            {
                a_matches.Add(a_node.Match);
            }
            foreach (Node child in a_node.Children)
            {
                CollectExtensibleMatches(child, a_matchingRuleId, a_matches);
            }
        }

        private static void AppendString(Node a_node, StringBuilder a_sb)
        {
            a_sb.Append('(');
            switch (a_node.Choice)
            {
                case Rfc2251AssertionType.LDAP_FILTER_AND:
                case Rfc2251AssertionType.LDAP_FILTER_OR:
                case Rfc2251AssertionType.LDAP_FILTER_NOT:
                    // The index works because AND, OR and NOT are 0, 1 and 2; for example, choice
                    // 1 writes '|'.
                    a_sb.Append("&|!"[a_node.Choice]);
                    foreach (Node child in a_node.Children)
                    {
                        AppendString(child, a_sb);
                    }
                    break;
                case Rfc2251AssertionType.LDAP_FILTER_SUBSTRINGS:
                    a_sb.Append(a_node.Type).Append('=');
                    string initial = string.Empty, final = string.Empty;
                    // Any parts sit between stars: Initial "M", Any "a" and Final "r" write
                    // "M*a*r", while Initial "M" alone writes "M*".
                    var any = new StringBuilder("*");
                    foreach (var part in a_node.Substrings)
                    {
                        if (part.Key == SubstringType.Initial)
                        {
                            initial = Escape(part.Value);
                        }
                        else if (part.Key == SubstringType.Final)
                        {
                            final = Escape(part.Value);
                        }
                        else
                        {
                            any.Append(Escape(part.Value)).Append('*');
                        }
                    }
                    a_sb.Append(initial).Append(any).Append(final);
                    break;
                case Rfc2251AssertionType.LDAP_FILTER_PRESENT:
                    a_sb.Append(a_node.Type).Append("=*");
                    break;
                case Rfc2251AssertionType.LDAP_FILTER_EXT:
                    // Written as attr[:dn][:rule]:=value, for example "(cn:dn:rule:=x)". A null
                    // Type appends nothing and leaves "(:rule:=x)".
                    a_sb.Append(a_node.Type);
                    if (a_node.Match.DnAttributes)
                    {
                        a_sb.Append(":dn");
                    }
                    if (a_node.Match.MatchingRule != null)
                    {
                        a_sb.Append(':').Append(a_node.Match.MatchingRule);
                    }
                    a_sb.Append(":=").Append(Escape(a_node.Value));
                    break;
                default:
                    // Equality, and any choice not listed above, is written with "=".
                    string op = a_node.Choice == Rfc2251AssertionType.LDAP_FILTER_GE ? ">="
                              : a_node.Choice == Rfc2251AssertionType.LDAP_FILTER_LE ? "<="
                              : a_node.Choice == Rfc2251AssertionType.LDAP_FILTER_APPROX ? "~=" : "=";
                    a_sb.Append(a_node.Type).Append(op).Append(Escape(a_node.Value));
                    break;
            }
            a_sb.Append(')');
        }

        /// <summary>
        /// Writes the characters that the string form reserves as backslash and two hex digits.
        /// </summary>
        private static string Escape(string a_value)
        {
            var sb = new StringBuilder();
            foreach (char c in a_value ?? string.Empty)
            {
                // Each of these becomes a backslash and two lowercase hex digits, so '*' is
                // written "\2a" and ')' is written "\29". All other characters, non-ASCII ones
                // too, pass through unchanged.
                if (c == '*' || c == '(' || c == ')' || c == '\\' || c == '\0')
                {
                    sb.Append('\\').Append(((int)c).ToString("x2"));
                }
                else
                {
                    sb.Append(c);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Reads "(...)" at a_pos and leaves a_pos behind the closing parenthesis.
        /// </summary>
        private static Node Parse(string a_filter, ref int a_pos)
        {
            Expect(a_filter, a_pos, '(');
            a_pos++;
            Node node;
            // Past the end, c is taken as ')'. This sends a lone "(" to the item branch, which
            // then throws the missing ')' error.
            char c = a_pos < a_filter.Length ? a_filter[a_pos] : ')';
            if (c == '&' || c == '|' || c == '!')
            {
                node = new Node { Choice = c == '&' ? Rfc2251AssertionType.LDAP_FILTER_AND : c == '|' ? Rfc2251AssertionType.LDAP_FILTER_OR : Rfc2251AssertionType.LDAP_FILTER_NOT };
                a_pos++;
                // Parts must follow each other directly: "(&(a=1) (b=2))" stops at the space and
                // then fails the ')' check below.
                while (a_pos < a_filter.Length && a_filter[a_pos] == '(')
                {
                    node.Children.Add(Parse(a_filter, ref a_pos));
                }
                // AND and OR are accepted with no parts, as in "(&)".
                if (node.Choice == Rfc2251AssertionType.LDAP_FILTER_NOT && node.Children.Count != 1)
                {
                    throw new FormatException("A NOT filter needs exactly one part: " + a_filter);
                }
            }
            else
            {
                // The item ends at the first ')', so a ')' inside a value must be escaped as
                // "\29".
                int end = a_filter.IndexOf(')', a_pos);
                if (end < 0)
                {
                    throw new FormatException("Missing ')' in filter: " + a_filter);
                }
                node = ParseItem(a_filter.Substring(a_pos, end - a_pos));
                // a_pos stops on the ')' so that the shared check below consumes it.
                a_pos = end;
            }
            Expect(a_filter, a_pos, ')');
            a_pos++;
            return node;
        }

        private static Node ParseItem(string a_item)
        {
            int eq = a_item.IndexOf('=');
            if (eq <= 0)
            {
                throw new FormatException("Invalid filter item: " + a_item);
            }
            string rawValue = a_item.Substring(eq + 1);
            // The character before '=' picks the operator. In "age>=5" eq is 4 and op is '>'. In
            // "cn=x" op is 'n', so the item falls through to the plain cases.
            char op = a_item[eq - 1];
            if (op == ':')
            {
                // "cn:dn:rule" splits into ["cn","dn","rule"]. The first part is the attribute,
                // and an empty one gives a null type. "dn" in any case sets the flag, and any
                // other part is the rule, with the last such part winning.
                string[] parts = a_item.Substring(0, eq - 1).Split(':');
                bool dnAttributes = false;
                string rule = null;
                for (int i = 1; i < parts.Length; i++)
                {
                    if (string.Compare(parts[i], "dn", true) == 0)
                    {
                        dnAttributes = true;
                    }
                    else
                    {
                        rule = parts[i];
                    }
                }
                string type = parts[0].Length > 0 ? parts[0] : null;
                string value = Unescape(rawValue);
                return new Node { Choice = Rfc2251AssertionType.LDAP_FILTER_EXT, Type = type, Value = value, Match = new RfcMatchingRuleAssertion(rule, type, value, dnAttributes) };
            }
            if (op == '>' || op == '<' || op == '~')
            {
                int choice = op == '>' ? Rfc2251AssertionType.LDAP_FILTER_GE : op == '<' ? Rfc2251AssertionType.LDAP_FILTER_LE : Rfc2251AssertionType.LDAP_FILTER_APPROX;
                // Only the attribute name is trimmed; the value keeps its spaces.
                return new Node { Choice = choice, Type = a_item.Substring(0, eq - 1).Trim(), Value = Unescape(rawValue) };
            }
            string attrName = a_item.Substring(0, eq).Trim();
            // "*" alone means presence. A value with no '*' is an equality; an escaped star
            // arrives as "\2a" and does not count.
            if (rawValue == "*")
            {
                return new Node { Choice = Rfc2251AssertionType.LDAP_FILTER_PRESENT, Type = attrName };
            }
            if (rawValue.IndexOf('*') < 0)
            {
                return new Node { Choice = Rfc2251AssertionType.LDAP_FILTER_EQUALITY, Type = attrName, Value = Unescape(rawValue) };
            }
            Node substrings = new Node { Choice = Rfc2251AssertionType.LDAP_FILTER_SUBSTRINGS, Type = attrName };
            // "M*a*r" splits into ["M","a","r"]. Empty pieces are dropped, so "*a*" gives only Any
            // "a", and "a**b" gives Initial "a" and Final "b".
            string[] pieces = rawValue.Split('*');
            for (int i = 0; i < pieces.Length; i++)
            {
                if (pieces[i].Length > 0)
                {
                    int type = i == 0 ? SubstringType.Initial : i == pieces.Length - 1 ? SubstringType.Final : SubstringType.Any;
                    substrings.Substrings.Add(new KeyValuePair<int, string>(type, Unescape(pieces[i])));
                }
            }
            return substrings;
        }

        /// <summary>
        /// Turns "\XX" hex pairs back into their UTF-8 bytes; a backslash before another character keeps
        /// that character.
        /// </summary>
        private static string Unescape(string a_value)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < a_value.Length; i++)
            {
                // Escaped bytes are collected before decoding, so a multi-byte UTF-8 character
                // written as several "\XX" pairs comes back as one character.
                if (a_value[i] == '\\' && i + 2 < a_value.Length && Uri.IsHexDigit(a_value[i + 1]) && Uri.IsHexDigit(a_value[i + 2]))
                {
                    bytes.Add(byte.Parse(a_value.Substring(i + 1, 2), NumberStyles.HexNumber));
                    i += 2;
                    continue;
                }
                // A backslash before anything other than two hex digits is dropped and the next
                // character is kept. A backslash at the very end stays as it is.
                if (a_value[i] == '\\' && i + 1 < a_value.Length)
                {
                    i++;
                }
                // Ordinary characters are turned back into UTF-8 bytes so they can be mixed with
                // escaped bytes in one decode.
                bytes.AddRange(Encoding.UTF8.GetBytes(a_value[i].ToString()));
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static void Expect(string a_filter, int a_pos, char a_char)
        {
            if (a_pos >= a_filter.Length || a_filter[a_pos] != a_char)
            {
                throw new FormatException("Expected '" + a_char + "' at " + a_pos + " in filter: " + a_filter);
            }
        }
    }
}
