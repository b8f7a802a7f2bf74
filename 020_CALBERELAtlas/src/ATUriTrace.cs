using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas
{
    /// <summary>
    /// Trace form of a list of URIs (with a value each): "[uri, uri]" or "[uri=value, ...]".
    /// With privacy set, each URI or value keeps only its first 3 characters, as IM message traces do.
    /// </summary>
    public sealed class ATUriTrace
    {
        readonly List<ATUri> m_uris;
        readonly List<object> m_values;
        readonly bool m_privacy;
        readonly bool m_valuePrivacy;

        public ATUriTrace(IEnumerable<ATUri> a_uris, bool a_privacy = true)
            : this(a_uris, null, a_privacy, false)
        {
        }

        public ATUriTrace(IEnumerable<ATUri> a_uris, IEnumerable<object> a_values, bool a_privacy, bool a_valuePrivacy)
        {
            m_uris = a_uris?.ToList() ?? new List<ATUri>();
            m_values = a_values?.ToList();
            m_privacy = a_privacy;
            m_valuePrivacy = a_valuePrivacy;
        }

        static string Shorten(object a_value, bool a_privacy)
        {
            string text = a_value?.ToString() ?? "null";
            return (a_privacy && (text.Length > 3)) ? text.Substring(0, 3) + "..." : text;
        }

        public override string ToString()
        {
            return "[" + string.Join(", ", m_uris.Select((u, i) => (m_values == null) || (i >= m_values.Count)
                ? Shorten(u, m_privacy)
                : Shorten(u, m_privacy) + "=" + Shorten(m_values[i], m_valuePrivacy))) + "]";
        }
    }
}
