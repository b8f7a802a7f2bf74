// Stand-in for the Novell LDAP class library (not served): distinguished names in the string form of RFC 2253,
// parsed into relative names (escaped and quoted values, hex pairs) and written back escaped.
using System;
using System.Collections.Generic;
using System.Text;

namespace Novell.Directory.Ldap.Utilclass
{
    public class RDN
    {
        public RDN(string a_type, string a_value)
        {
            Type = a_type;
            Value = a_value;
        }

        public string Type { get; private set; }

        public string Value { get; private set; }

        /// <summary>Type and value compare without case, as directory names usually do.</summary>
        public bool equals(RDN a_other)
        {
            return a_other != null
                && string.Equals(Type, a_other.Type, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Value, a_other.Value, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return Type + "=" + DN.EscapeValue(Value);
        }
    }

    public class DN
    {
        private readonly List<RDN> m_rdns;

        public DN(string a_dn)
        {
            m_rdns = Parse(a_dn ?? string.Empty);
        }

        private DN(List<RDN> a_rdns)
        {
            m_rdns = a_rdns;
        }

        /// <summary>The relative names from the leftmost (the entry itself) to the root.</summary>
        public List<RDN> RDNs
        {
            get { return new List<RDN>(m_rdns); }
        }

        /// <summary>The DN without its leftmost relative name; the root has no parent.</summary>
        public DN Parent
        {
            get { return m_rdns.Count == 0 ? null : new DN(m_rdns.GetRange(1, m_rdns.Count - 1)); }
        }

        public bool equals(DN a_other)
        {
            if (a_other == null || a_other.m_rdns.Count != m_rdns.Count)
            {
                return false;
            }
            for (int i = 0; i < m_rdns.Count; i++)
            {
                if (!m_rdns[i].equals(a_other.m_rdns[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>True when this DN lies below a_ancestor (equal names are not below each other).</summary>
        public bool isDescendantOf(DN a_ancestor)
        {
            int offset = m_rdns.Count - a_ancestor.m_rdns.Count;
            if (offset <= 0)
            {
                return false;
            }
            for (int i = 0; i < a_ancestor.m_rdns.Count; i++)
            {
                if (!m_rdns[offset + i].equals(a_ancestor.m_rdns[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override string ToString()
        {
            return string.Join(",", m_rdns);
        }

        /// <summary>Escapes the characters that RFC 2253 reserves in attribute values.</summary>
        public static string EscapeValue(string a_value)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < a_value.Length; i++)
            {
                char c = a_value[i];
                if (",+\"\\<>;=".IndexOf(c) >= 0 || (c == '#' && i == 0) || (c == ' ' && (i == 0 || i == a_value.Length - 1)))
                {
                    sb.Append('\\');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        private static List<RDN> Parse(string a_dn)
        {
            var rdns = new List<RDN>();
            int pos = 0;
            while (pos < a_dn.Length)
            {
                int eq = a_dn.IndexOf('=', pos);
                if (eq < 0)
                {
                    throw new ArgumentException("Invalid DN: " + a_dn);
                }
                string type = a_dn.Substring(pos, eq - pos).Trim();
                pos = eq + 1;
                var value = new List<byte>();
                bool quoted = false;
                int trailingSpaces = 0;
                while (pos < a_dn.Length && (quoted || (a_dn[pos] != ',' && a_dn[pos] != ';' && a_dn[pos] != '+')))
                {
                    char c = a_dn[pos];
                    if (c == '"')
                    {
                        quoted = !quoted;
                        pos++;
                        continue;
                    }
                    if (c == ' ' && value.Count == 0 && !quoted)
                    {
                        pos++;
                        continue;
                    }
                    if (c == '\\' && pos + 1 < a_dn.Length)
                    {
                        if (pos + 2 < a_dn.Length && Uri.IsHexDigit(a_dn[pos + 1]) && Uri.IsHexDigit(a_dn[pos + 2]))
                        {
                            value.Add(Convert.ToByte(a_dn.Substring(pos + 1, 2), 16));
                            pos += 3;
                        }
                        else
                        {
                            value.AddRange(Encoding.UTF8.GetBytes(a_dn[pos + 1].ToString()));
                            pos += 2;
                        }
                        trailingSpaces = 0;
                        continue;
                    }
                    trailingSpaces = c == ' ' && !quoted ? trailingSpaces + 1 : 0;
                    value.AddRange(Encoding.UTF8.GetBytes(c.ToString()));
                    pos++;
                }
                value.RemoveRange(value.Count - trailingSpaces, trailingSpaces);
                rdns.Add(new RDN(type, Encoding.UTF8.GetString(value.ToArray())));
                // A multi-valued name (a+b) keeps only its first value.
                while (pos < a_dn.Length && a_dn[pos] == '+')
                {
                    int next = a_dn.IndexOfAny(new[] { ',', ';' }, pos);
                    pos = next < 0 ? a_dn.Length : next;
                }
                pos++;
            }
            return rdns;
        }
    }
}
