/*
 * Evaluates an LDAP search filter against one virtual directory entry to decide whether that entry
 * matches. `BasicFilter.Create` walks the filter and calls back into this class. Each leaf test
 * pushes a bool onto a shared stack, and each AND, OR or NOT group first pushes a null marker.
 * Closing a group pops operands down to its marker and pushes the combined value, so when the walk
 * ends the top of the stack holds the verdict. Only the attributes vdir, distinguishedName and
 * objectClass are known; every other attribute evaluates to false.
 */
using CALBEREL.Atlas.VDir.Filter;
using Novell.Directory.Ldap.Asn1;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.VDir
{
    class VirtualDirectoryFilterParser : IFilterGenerator
    {
        /// <summary>
        /// A null entry marks an open group, and a non-null entry is an evaluated operand or group
        /// result.
        /// </summary>
        private Stack<bool?> m_ops = new Stack<bool?>();
        private VirtualDirectory m_vdir;
        /// <summary>
        /// Private, so each evaluation goes through `AddInfrastructureResult` with a fresh, empty
        /// stack.
        /// </summary>
        private VirtualDirectoryFilterParser(VirtualDirectory a_vdir)
        {
            m_vdir = a_vdir;
        }

        #region Evaluation

        public bool OpenAnd()
        {
            m_ops.Push(null);
            return true;
        }

        public bool AddAnd()
        { return true; }

        /// <summary>
        /// Pops and consumes the marker and ANDs the operands above it. Marker, true, false gives
        /// false, and an empty group gives true. If the stack runs out before a marker, `Pop`
        /// throws and true is pushed instead.
        /// </summary>
        public bool CloseAnd()
        {
            try
            {
                bool? result = true;
                bool? operand = m_ops.Pop();
                while (operand != null)
                {
                    result = result.GetValueOrDefault() && operand.GetValueOrDefault();
                    operand = m_ops.Pop();
                }
                m_ops.Push(result);
            }
            catch
            {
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
        { return true; }

        /// <summary>
        /// ORs the operands above the marker. Marker, false, true gives true, and an empty group
        /// gives false. On stack underflow it pushes true.
        /// </summary>
        public bool CloseOr()
        {
            try
            {
                bool? result = false;
                bool? operand = m_ops.Pop();
                while (operand != null)
                {
                    result = operand.GetValueOrDefault() ? true : result.GetValueOrDefault();
                    operand = m_ops.Pop();
                }
                m_ops.Push(result);
            }
            catch
            {
                m_ops.Push(true);
            }
            return true;
        }

        public bool OpenNot()
        {
            m_ops.Push(null);
            return true;
        }

        /// <summary>
        /// Each popped operand overwrites the result, so the value kept is the negation of the
        /// operand nearest the marker. Marker then x gives !x, and an empty NOT gives true.
        /// </summary>
        public bool CloseNot()
        { 
            try
            {
                bool? result = true;
                bool? operand = m_ops.Pop();
                while (operand != null)
                {
                    result = !operand.GetValueOrDefault();
                    operand = m_ops.Pop();
                }
                m_ops.Push(result);
            }
            catch
            {
                m_ops.Push(true);
            }
            return true;
        }

        /// <summary>
        /// Case-insensitive, culture-aware comparison, so "VDIR" equals "vdir".
        /// </summary>
        private static bool CalculateEqual(string a_resultValue, string a_filterValue)
        { return String.Compare(a_resultValue, a_filterValue, true) == 0; }

        /// <summary>
        /// Attribute names are matched case-insensitively. For objectClass the entry is compared
        /// with the fixed class name "vdir".
        /// </summary>
        public bool AddEqual(String AttrName, String AttrValue)
        {
            if (String.Compare(AttrName, @"vdir", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_vdir.Name, AttrValue));
            }
            else if (String.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateEqual(((Asn1OctetString)m_vdir.DN).stringValue(), AttrValue));
            }
            else if (String.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateEqual(@"vdir", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        /// <summary>
        /// Uses the same culture-aware, case-insensitive ordering, so "beta" &gt;= "Alpha" is true.
        /// </summary>
        private static bool CalculateGreaterOrEqual(string a_resultValue, string a_filterValue)
        { return String.Compare(a_resultValue, a_filterValue, true) >= 0; }

        public bool AddGreaterOrEqual(String AttrName, String AttrValue)
        {
            if (String.Compare(AttrName, @"vdir", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(m_vdir.Name, AttrValue));
            }
            else if (String.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(((Asn1OctetString)m_vdir.DN).stringValue(), AttrValue));
            }
            else if (String.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(@"vdir", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        private static bool CalculateLessOrEqual(String a_resultValue, String a_filterValue)
        { return String.Compare(a_resultValue, a_filterValue, true) <= 0; }

        public bool AddLessOrEqual(String AttrName, String AttrValue)
        {
            if (String.Compare(AttrName, @"vdir", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(m_vdir.Name, AttrValue));
            }
            else if (String.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(((Asn1OctetString)m_vdir.DN).stringValue(), AttrValue));
            }
            else if (String.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(@"vdir", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        /// <summary>
        /// Presence is true for the three known attributes without looking at any value.
        /// </summary>
        public bool AddPresent(String AttrName)
        {
            if (String.Compare(AttrName, @"vdir", true) == 0)
            {
                m_ops.Push(true);
            }
            else if (String.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(true);
            }
            else if (String.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(true);
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        /// <summary>
        /// Approximate matching is plain case-insensitive equality.
        /// </summary>
        private static bool CalculateApproximate(String a_resultValue, String a_filterValue)
        { return CalculateEqual(a_resultValue, a_filterValue); }

        public bool AddApproximate(String AttrName, String AttrValue)
        {
            if (String.Compare(AttrName, @"vdir", true) == 0)
            {
                m_ops.Push(CalculateApproximate(m_vdir.Name, AttrValue));
            }
            else if (String.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateApproximate(((Asn1OctetString)m_vdir.DN).stringValue(), AttrValue));
            }
            else if (String.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateApproximate(@"vdir", AttrValue));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        /// <summary>
        /// Builds a case-insensitive regex from the escaped pieces: initial "ab", middle ["cd"],
        /// final "ef" gives ^ab.*cd.*ef$. A final piece alone gives .*ef$, and all-empty pieces
        /// give an empty pattern that matches anything. Any exception, for example from a null
        /// value or a null middle list, yields false.
        /// </summary>
        private static bool CalculateSubstring(string a_resultValue, String a_initial, ArrayList a_middle, String a_final)
        {
            try
            {
                StringBuilder regexBuilder = new StringBuilder();
                if (a_initial != null && a_initial.Length != 0)
                {
                    regexBuilder.AppendFormat(@"^{0}.*", Regex.Escape(a_initial));
                }
                foreach (string i in a_middle)
                {
                    if (i != null && i.Length != 0)
                    {
                        if (regexBuilder.Length == 0)
                            regexBuilder.Append(@".*");
                        regexBuilder.AppendFormat(@"{0}.*", Regex.Escape(i));
                    }
                }
                if (a_final != null && a_final.Length != 0)
                {
                    if (regexBuilder.Length == 0)
                        regexBuilder.Append(@".*");
                    regexBuilder.AppendFormat(@"{0}$", Regex.Escape(a_final));
                }
                Regex regex = new Regex(regexBuilder.ToString(), RegexOptions.IgnoreCase);
                return regex.IsMatch(a_resultValue);
            }
            catch
            {
                return false;
            }
        }

        public bool AddSubstring(String AttrName, String Initial,
            ArrayList Middle, String Final)
        {
            if (String.Compare(AttrName, @"vdir", true) == 0)
            {
                m_ops.Push(CalculateSubstring(m_vdir.Name, Initial, Middle, Final));
            }
            else if (String.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(CalculateSubstring(((Asn1OctetString)m_vdir.DN).stringValue(), Initial, Middle, Final));
            }
            else if (String.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(CalculateSubstring(@"vdir", Initial, Middle, Final));
            }
            else
            {
                m_ops.Push(false);
            }
            return true;
        }

        /// <summary>
        /// Extensible matches are never supported and always evaluate to false.
        /// </summary>
        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        { m_ops.Push(false); return true; }

        /// <summary>
        /// An empty stack means no match. A null on top, meaning a group was never closed, counts
        /// as a match.
        /// </summary>
        private bool Result()
        {
            if (m_ops.Count == 0)
                return false;
            bool? result = m_ops.Peek();
            if (!result.HasValue)
                return true;
            return result.Value;
        }

        /// <summary>
        /// Runs the filter walk on a new parser for this entry; the return value of
        /// `BasicFilter.Create` is not used, and only the stack state decides the result.
        /// </summary>
        internal static bool AddInfrastructureResult(VirtualDirectory a_vdir, LDAP.Rfc2251.RfcSearchRequest a_request)
        {
            VirtualDirectoryFilterParser parser = new VirtualDirectoryFilterParser(a_vdir);
            BasicFilter.Create(a_request.filter, parser);
            return parser.Result();
        }

        #endregion
    }
}
