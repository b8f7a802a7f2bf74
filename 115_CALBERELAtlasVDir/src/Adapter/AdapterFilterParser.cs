/*
 * Decides whether one adapter matches the filter of an LDAP search request by testing the filter
 * against five adapter properties. AddInfrastructureResult creates a parser for the adapter,
 * passes it to BasicFilter.Create with the request's filter, and then reads the answer from
 * Result. The leaf callbacks, such as AddEqual and AddSubstring, each push one bool onto the
 * shared stack m_ops. Each Open call pushes a null marker, and the matching Close call folds every
 * value above that marker into a single bool that replaces them. The callbacks must therefore
 * arrive in nested open, operands, close order, so that one final value is left on the stack.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Filter;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.VDir.Adapter
{
    /// <summary>
    /// Auswertung von Search-Requests für die Attribute der VDAdapterBase-Instanz.
    /// </summary>
    internal class AdapterFilterParser : IFilterGenerator
    {
        /// <summary>
        /// Adapter whose name, virtual directory name, DN and classification are compared against
        /// the filter values.
        /// </summary>
        VDAdapterBase m_adapter;

        /// <summary>
        /// Evaluation stack: null marks the start of an open AND, OR or NOT group, and true or
        /// false is an evaluated operand or a closed group. Result reads only the top value.
        /// </summary>
        Stack<bool?> m_ops = new Stack<bool?>();

        /// <summary>
        /// Private, because instances are created only by AddInfrastructureResult, one per request,
        /// so the stack always starts empty.
        /// </summary>
        private AdapterFilterParser(VDAdapterBase a_adapter)
        {
            m_adapter = a_adapter;
        }

        #region IFilterGenerator Member

        /// <summary>
        /// Pushes the marker that CloseAnd pops back to, so every value pushed after it belongs to
        /// this AND.
        /// </summary>
        public bool OpenAnd()
        {
            m_ops.Push(null);
            return true;
        }

        /// <summary>
        /// Pushes nothing, because each operand has already pushed its own value.
        /// </summary>
        public bool AddAnd()
        {
            return true;
        }

        public bool CloseAnd()
        {
            try
            {
                // Folds every value above the marker with AND, starting from true, so an empty AND
                // yields true. Example for (&(adapter=A)(vdir=B)) where only the name matches: the
                // stack holds null, true, false. Popping false gives false, popping true keeps
                // false, popping null stops the loop, and false is pushed in place of all three.
                bool? res = true;
                bool? op = m_ops.Pop();

                while (op != null)
                {
                    res = res.Value && op.Value;
                    op = m_ops.Pop();
                }
                m_ops.Push(res);
            }
            catch (Exception)
            {
                // Pop throws on an empty stack, which happens when no marker was found; the group
                // then counts as true.
                m_ops.Push(true);
            }
            return true;
        }

        public bool OpenOr()
        {
            m_ops.Push(null);
            return true;
        }

        public bool AddOr()
        {
            return true;
        }

        public bool CloseOr()
        {
            try
            {
                // Starts from false, so an empty OR yields false, and any true operand above the
                // marker makes the result true.
                bool? res = false;
                bool? op = m_ops.Pop();
                while (op != null)
                {
                    res = (op.Value || res.Value);
                    op = m_ops.Pop();
                }
                m_ops.Push(res);
            }
            catch (Exception)
            {
                // Same fallback as CloseAnd: a stack without a marker yields true.
                m_ops.Push(true);
            }
            return true;
        }

        public bool OpenNot()
        {
            m_ops.Push(null);
            return true;
        }

        public bool CloseNot()
        {
            try
            {
                // A NOT holds one operand. The loop assigns rather than combines, so the pushed
                // value is the negation of the last value popped, the one lying directly on the
                // marker. With no operand the result is true.
                bool? res = true;
                bool? op = m_ops.Pop();
                while (op != null)
                {
                    res = !op.Value;
                    op = m_ops.Pop();
                }
                m_ops.Push(res);
            }
            catch (Exception)
            {
                m_ops.Push(true);
            }
            return true;
        }

        private static bool CalculateEqual(string a_resultValue, string a_filterValue)
        {
            // Case-insensitive comparison using the current culture; the approximate match uses it
            // as well.
            return string.Compare(a_resultValue, a_filterValue, true) == 0;

        }

        public bool AddEqual(string AttrName, string AttrValue)
        {
            // Attribute names are matched case-insensitively. Unknown names push false, so a
            // filter such as (cn=x) never matches an adapter.
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_adapter.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_adapter.VirtualDirectory.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_adapter.DN.stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                // objectClass is the constant "adapter" for every adapter, so
                // (objectClass=adapter) matches any adapter and (objectClass=user) matches none.
                m_ops.Push(CalculateEqual("adapter", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        private static bool CalculateGreaterOrEqual(string a_resultValue, string a_filterValue)
        {
            // Culture-aware, case-insensitive ordering. For the name "Beta" and the filter value
            // "alpha" the compare result is positive, so >= holds.
            return string.Compare(a_resultValue, a_filterValue, true) >= 0;

        }
        public bool AddGreaterOrEqual(string AttrName, string AttrValue)
        {
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(m_adapter.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(m_adapter.VirtualDirectory.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(m_adapter.DN.stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual("adapter", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        private static bool CalculateLessOrEqual(string a_resultValue, string a_filterValue)
        {
            // Mirror of CalculateGreaterOrEqual; equal strings satisfy both.
            return string.Compare(a_resultValue, a_filterValue, true) <= 0;
        }
        public bool AddLessOrEqual(string AttrName, string AttrValue)
        {
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(m_adapter.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(m_adapter.VirtualDirectory.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(m_adapter.DN.stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual("adapter", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        public bool AddPresent(string AttrName)
        {
            // Each of the five known attributes exists on every adapter, so presence is true
            // whatever its value; any other name gives false.
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(true);
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(true);
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(true);
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(true);
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(true);
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        private static bool CalculateApproximate(string a_resultValue, string a_filterValue)
        {
            // No fuzzy comparison is done: an approximate match (~=) behaves exactly like
            // equality.
            return CalculateEqual(a_resultValue, a_filterValue);
        }

        public bool AddApproximate(string AttrName, string AttrValue)
        {
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(CalculateApproximate(m_adapter.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(CalculateApproximate(m_adapter.VirtualDirectory.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateApproximate(m_adapter.DN.stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateApproximate(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateApproximate("adapter", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        private static bool CalculateSubstring(string a_resultValue, string a_initial, ArrayList a_middle, string a_final)
        {
            try
            {
                // Builds a pattern from the pieces, escaping each one so that filter text is
                // matched literally. Example: initial "ad", middle ["ap"] and final "er" give
                // ^ad.*ap.*er$, which matches "adapter".
                StringBuilder regExpr = new StringBuilder();
                if (a_initial != null && a_initial.Length > 0)
                {
                    regExpr.AppendFormat("^{0}.*", Regex.Escape(a_initial));
                }
                foreach (string entry in a_middle)
                {
                    if (entry != null && entry.Length > 0)
                    {
                        // Without an initial part the match may start anywhere, so the pattern
                        // opens with .* instead of ^.
                        if (regExpr.Length == 0)
                        {
                            regExpr.Append(".*");
                        }
                        regExpr.AppendFormat("{0}.*", Regex.Escape(entry));
                    }
                }
                if (a_final != null && a_final.Length > 0)
                {
                    if (regExpr.Length == 0)
                    {
                        regExpr.Append(".*");
                    }
                    regExpr.AppendFormat("{0}$", Regex.Escape(a_final));
                }

                // If every piece is null or empty, the pattern is empty and matches any value.
                Regex expr = new Regex(regExpr.ToString(), RegexOptions.IgnoreCase);
                return expr.IsMatch(a_resultValue);
            }
            catch
            {
                // A null value to test, a null middle list or a non-string middle entry throws
                // here and counts as no match.
                return false;
            }
        }
        public bool AddSubstring(string AttrName, string Initial, ArrayList Middle, string Final)
        {
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(CalculateSubstring(m_adapter.Name, Initial, Middle, Final));
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(CalculateSubstring(m_adapter.VirtualDirectory.Name, Initial, Middle, Final));
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateSubstring(m_adapter.DN.stringValue(), Initial, Middle, Final));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateSubstring(m_adapter.Classification, Initial, Middle, Final));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateSubstring("adapter", Initial, Middle, Final));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        /// <summary>
        /// Only this one matching rule ID is accepted, and it matches unconditionally; the
        /// attribute name, the value and the DN flag are not consulted. Every other extensible
        /// match pushes false.
        /// </summary>
        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            // AD extension to search in deleted objects
            if (a_matchingRuleId == "1.3.6.1.4.1.453.33.335")
            {
                m_ops.Push(true);
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        #endregion

        private bool Result()
        {
            // An empty stack means the callbacks pushed nothing, and the adapter then counts as
            // matching.
            if (m_ops.Count == 0)
            {
                return true;
            }

            bool? val = m_ops.Peek();
            // A null on top is a group that was opened but never closed, which also counts as a
            // match.
            if (val == null)
            {
                return true;
            }
            return val.Value;
        }

        /// <summary>
        /// Returns true when the adapter satisfies the request's filter, read from the top of the
        /// parser's stack.
        /// </summary>
        static internal bool AddInfrastructureResult(VDAdapterBase a_adapter, RfcSearchRequest a_request)
        {
            AdapterFilterParser parser = new AdapterFilterParser(a_adapter);
            BasicFilter.Create(a_request.filter, parser);

            return parser.Result();
        }
    }
}
