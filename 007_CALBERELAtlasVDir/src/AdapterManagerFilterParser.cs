using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir
{
    //--AdapterManager filters
    //----access specific adapter
    //      (&(objectClass=AtlasAdapter)(distinguishedName=<adapterdn>))
    //----access adapters with specific classification ==> needed for adapter browser
    //      (&(objectClass=AtlasAdapter)(adapterClassification=<yourclassidication>))
    //----access all adapters in a specific vdir
    //      (&(objectClass=AtlasAdapter)(vdir=<vdirname>))
    //----access all adapters
    //      (objectClass=AtlasAdapter)

    //There are three filters our client sends and which have to be translated to withheld the result for the connected vdir
    // (&(objectClass=AtlasAdapter)(distinguishedName=<adapterdn>))
    // (&(objectClass=AtlasAdapter)(adapterClassification=<yourclassidication>))
    // (&(objectClass=AtlasAdapter)(vdir=<vdirname>))

    // in this special case it is more efficient to have a specific filter parser which decides on object filter attributes if this parser is necessary at all
    // the used filter grammar is a slightly modified version of datacell filter
    // more details can be found in datacel filter grammar documentation

    /// <summary>
    /// filter generator to make a boolean decision whether or not an adapter ist needed or not
    /// </summary>
    internal class AdapterManagerFilterParser : IFilterGenerator
    {

        #region Private members

        /// <summary>
        /// Adapter whose name, virtual directory name, DN and classification are compared against
        /// the filter values.
        /// </summary>
        private VDAdapterBase m_adapter;
        /// <summary>
        /// Operand stack holding three-valued results, where null marks the start of an open AND,
        /// OR or NOT group.
        /// </summary>
        private Stack<RESULT?> m_ops = new Stack<RESULT?>();

        // can only be created indirectly by the NeededForSearch method
        private AdapterManagerFilterParser(VDAdapterBase a_adapter) { m_adapter = a_adapter; }

        #endregion


        #region IFilterGenerator Members

        /// <summary>
        /// Pushes the group marker that CloseAnd pops back down to.
        /// </summary>
        public bool OpenAnd()
        {
            m_ops.Push(null);
            return true;
        }

        // nothing to do here
        public bool AddAnd()
        {
            return true;
        }

        /// <summary>
        /// Three-valued AND over everything above the last marker: FALSE wins, then UNKNKOWN, then
        /// TRUE. An empty group yields TRUE. Example: TRUE, UNKNKOWN gives UNKNKOWN, and UNKNKOWN,
        /// FALSE gives FALSE.
        /// </summary>
        public bool CloseAnd()
        {
            try
            {
                // Start from TRUE, the neutral value of AND.
                RESULT? result = RESULT.TRUE;
                while (true)
                {
                    // Pop throws on an empty stack, which is caught below.
                    RESULT? pop = m_ops.Pop();
                    if (pop == null)
                    {
                        break;
                    }

                    switch (pop.Value)
                    {
                        case RESULT.TRUE:
                            switch (result.Value)
                            {
                                case RESULT.TRUE:
                                    result = RESULT.TRUE;
                                    continue;
                                case RESULT.FALSE:
                                    result = RESULT.FALSE;
                                    continue;
                                case RESULT.UNKNKOWN:
                                    result = RESULT.UNKNKOWN;
                                    continue;
                            }
                            continue;
                        case RESULT.FALSE:
                            switch (result.Value)
                            {
                                case RESULT.TRUE:
                                    result = RESULT.FALSE;
                                    continue;
                                case RESULT.FALSE:
                                    result = RESULT.FALSE;
                                    continue;
                                case RESULT.UNKNKOWN:
                                    result = RESULT.FALSE;
                                    continue;
                            }
                            continue;
                        default:
                            {
                                if (pop.Value != RESULT.UNKNKOWN)
                                {
                                    continue;
                                }

                                break;
                            }
                    }

                    // Reached only for an UNKNKOWN operand: it lowers TRUE to UNKNKOWN but cannot
                    // lift FALSE.
                    switch (result.Value)
                    {
                        case RESULT.TRUE:
                            result = RESULT.UNKNKOWN;
                            continue;
                        case RESULT.FALSE:
                            result = RESULT.FALSE;
                            continue;
                        case RESULT.UNKNKOWN:
                            result = RESULT.UNKNKOWN;
                            continue;
                    }
                    continue;
                }

                m_ops.Push(result);
                return true;
            }
            catch
            {
                // An unbalanced stack is reported as TRUE, so the adapter counts as needed instead
                // of being skipped.
                m_ops.Push(RESULT.TRUE);
            }

            return true;
        }

        // add open bracket to stack
        public bool OpenOr()
        {
            m_ops.Push(null);
            return true;
        }

        // nothing to do here
        public bool AddOr()
        {
            return true;
        }

        /// <summary>
        /// Three-valued OR over everything above the last marker: TRUE wins, then UNKNKOWN, then
        /// FALSE. An empty group yields FALSE. Example: FALSE, UNKNKOWN gives UNKNKOWN.
        /// </summary>
        public bool CloseOr()
        {
            try
            {
                // Start from FALSE, the neutral value of OR.
                RESULT? result = RESULT.FALSE;
                while (true)
                {
                    RESULT? pop = m_ops.Pop();
                    if (pop == null)
                    {
                        break;
                    }

                    switch (pop.Value)
                    {
                        case RESULT.TRUE:
                            switch (result.Value)
                            {
                                case RESULT.TRUE:
                                    result = RESULT.TRUE;
                                    continue;
                                case RESULT.FALSE:
                                    result = RESULT.TRUE;
                                    continue;
                                case RESULT.UNKNKOWN:
                                    result = RESULT.TRUE;
                                    continue;
                            }
                            continue;
                        case RESULT.FALSE:
                            switch (result.Value)
                            {
                                case RESULT.TRUE:
                                    result = RESULT.TRUE;
                                    continue;
                                case RESULT.FALSE:
                                    result = RESULT.FALSE;
                                    continue;
                                case RESULT.UNKNKOWN:
                                    result = RESULT.UNKNKOWN;
                                    continue;
                            }
                            continue;
                        default:
                            {
                                if (pop.Value != RESULT.UNKNKOWN)
                                {
                                    continue;
                                }

                                break;
                            }
                    }

                    // Reached only for an UNKNKOWN operand: it raises FALSE to UNKNKOWN but cannot
                    // lower TRUE.
                    switch (result.Value)
                    {
                        case RESULT.TRUE:
                            result = RESULT.TRUE;
                            continue;
                        case RESULT.FALSE:
                            result = RESULT.UNKNKOWN;
                            continue;
                        case RESULT.UNKNKOWN:
                            result = RESULT.UNKNKOWN;
                            continue;
                    }
                    continue;
                }

                m_ops.Push(result);
                return true;
            }
            catch
            {
                // As in CloseAnd, a stack error is reported as TRUE so the adapter is kept.
                m_ops.Push(RESULT.TRUE);
            }

            return true;
        }

        // add not bracket to stack
        public bool OpenNot()
        {
            m_ops.Push(null);
            return true;
        }

        // calculated NOT of expression and write single result back on stack
		public bool CloseNot()
		{
			try
			{
				RESULT? result = RESULT.FALSE;
				while (true)
				{
					RESULT? pop = m_ops.Pop();
					if (pop == null)
					{
						break;
					}

					switch (pop.Value)
					{
						case RESULT.TRUE:
							result = RESULT.FALSE;
							continue;
						case RESULT.FALSE:
							result = RESULT.TRUE;
							continue;
						case RESULT.UNKNKOWN:
							result = RESULT.UNKNKOWN;
							continue;
						default:
							continue;
					}
				}
				m_ops.Push(result);
				return true;
			}
			catch
			{
				m_ops.Push(RESULT.TRUE);
			}
            return true;
		}

        /// <summary>
        /// simple wrapper to improve readability
        /// </summary>
        /// <param name="a_resultValue"></param>
        /// <param name="a_filterValue"></param>
        /// <returns></returns>
        private static RESULT CalculateEqual(string a_resultValue, string a_filterValue)
        {
            // Case-insensitive comparison that uses the current culture.
            if (String.Compare(a_resultValue, a_filterValue, true) != 0)
            {
                return RESULT.FALSE;
            }

            return RESULT.TRUE;
        }


        public bool AddEqual(string AttrName, string AttrValue)
        {
            // if it is the objectclass, it is not decideable (yet)
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                // Each known attribute pushes exactly one result, so the Close methods always find
                // one operand per term.
                m_ops.Push(CalculateEqual(m_adapter.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_adapter.VirtualDirectory.Name, AttrValue));
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                // for XPS DNs are just strings, VDS specific procession is needed
                m_ops.Push(CalculateEqual(((Novell.Directory.Ldap.Asn1.Asn1OctetString)m_adapter.DN).stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateEqual(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                // at this stage it makes no sense for us to do more lookups, we want to postpone this lookups,
                // because initially we want to know if this adapter is really needed
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else
            {
                // even adapters can have custom attributes, therefore do not err if unknown attributes can not be matched
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        /// <summary>
        /// simple wrapper to improve readability
        /// </summary>
        /// <param name="a_resultValue"></param>
        /// <param name="a_filterValue"></param>
        /// <returns></returns>
        private static RESULT CalculateGreaterOrEqual(string a_resultValue, string a_filterValue)
        {
            // Culture-aware case-insensitive ordering. A null adapter value sorts below any filter
            // value, so it yields FALSE here.
            if (String.Compare(a_resultValue, a_filterValue, true) < 0)
            {
                return RESULT.FALSE;
            }

            return RESULT.TRUE;
        }

        public bool AddGreaterOrEqual(string AttrName, string AttrValue)
        {
            // see above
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
                // for XPS DNs are just strings, VDS specific procession is needed
                m_ops.Push(CalculateGreaterOrEqual(((Novell.Directory.Ldap.Asn1.Asn1OctetString)m_adapter.DN).stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateGreaterOrEqual(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        /// <summary>
        /// simple wrapper to improve readability
        /// </summary>
        /// <param name="a_resultValue"></param>
        /// <param name="a_filterValue"></param>
        /// <returns></returns>
        private static RESULT CalculateLessOrEqual(string a_resultValue, string a_filterValue)
        {
            // Same ordering as CalculateGreaterOrEqual, with the direction reversed.
            if (String.Compare(a_resultValue, a_filterValue, true) > 0)
            {
                return RESULT.FALSE;
            }

            return RESULT.TRUE;
        }

        public bool AddLessOrEqual(string AttrName, string AttrValue)
        {
            // see above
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
                // for XPS DNs are just strings, VDS specific procession is needed
                m_ops.Push(CalculateLessOrEqual(((Novell.Directory.Ldap.Asn1.Asn1OctetString)m_adapter.DN).stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateLessOrEqual(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        /// <summary>
        /// Presence of a known adapter attribute is assumed to be TRUE. Unknown attributes stay
        /// UNKNKOWN.
        /// </summary>
        public bool AddPresent(string AttrName)
        {
            // really dont know how we would process such a call
            // tell the caller that we need the adapter
            if (string.Compare(AttrName, "adapter", true) == 0)
            {
                m_ops.Push(RESULT.TRUE);
            }
            else if (string.Compare(AttrName, "vdir", true) == 0)
            {
                m_ops.Push(RESULT.TRUE);
            }
            else if (string.Compare(AttrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(RESULT.TRUE);
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(RESULT.TRUE);
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(RESULT.TRUE);
            }
            else
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        /// <summary>
        /// simple wrapper to improve readability
        /// </summary>
        /// <param name="a_resultValue"></param>
        /// <param name="a_filterValue"></param>
        /// <returns></returns>
        private static RESULT CalculateApproximate(string a_resultValue, string a_filterValue)
        {
            // Approximate match is treated as an exact, case-insensitive match.
            return CalculateEqual(a_resultValue, a_filterValue);
        }

        public bool AddApproximate(string AttrName, string AttrValue)
        {
            // for easy readability use the equal method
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
                // for XPS DNs are just strings, VDS specific procession is needed
                m_ops.Push(CalculateApproximate(((Novell.Directory.Ldap.Asn1.Asn1OctetString)m_adapter.DN).stringValue(), AttrValue));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateApproximate(m_adapter.Classification, AttrValue));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        /// <summary>
        /// Builds an anchored pattern from the substring parts. For example, initial "ab", middle
        /// ["c"] and final "d" give "^ab.*c.*d$". If every part is empty, the pattern is empty and
        /// matches anything, giving TRUE.
        /// </summary>
        private static RESULT CalculateSubstring(string a_resultValue, string a_initial, ArrayList a_middle, string a_final)
        {
            try
            {
                // for calculating substring matches it is best to create a regular expression
                // representing the search query
                StringBuilder regExBuilder = new StringBuilder();
                if (a_initial != null && a_initial.Length > 0)
                {
                    // Escaping makes filter characters such as '*' or '(' match literally.
                    regExBuilder.AppendFormat(@"^{0}.*", Regex.Escape(a_initial));
                }

                foreach (string middle in a_middle)
                {
                    if (middle != null && middle.Length > 0)
                    {
                        // if initial was empty add some wildcard (not all regular expression constructs are supported
                        // by microsoft)
                        if (regExBuilder.Length == 0)
                        {
                            // Without an initial part, the leading ".*" lets the middle match
                            // anywhere. For example, middle "x" alone gives ".*x.*".
                            regExBuilder.Append(".*");
                        }

                        regExBuilder.AppendFormat(@"{0}.*", Regex.Escape(middle));
                    }
                }

                if (a_final != null && a_final.Length > 0)
                {
                    // if initial and all middles ele was empty add some wildcard (not all regular expression constructs are supported
                    // by microsoft)
                    if (regExBuilder.Length == 0)
                    {
                        regExBuilder.Append(".*");
                    }

                    regExBuilder.AppendFormat(@"{0}$", Regex.Escape(a_final));
                }

                // Github Copilot claimed that you should always precompile regexes via RegexOptions.Compiled for performance optimizations. But when using a couple of thousand regexes parsed, we had a huge performance drop. Using the non-compiled variant gives you the max perfomance
                Regex regEx = new Regex(regExBuilder.ToString(), RegexOptions.IgnoreCase);
                // Any exception, such as a null adapter value passed to IsMatch, ends in FALSE.
                return regEx.IsMatch(a_resultValue) ? RESULT.TRUE : RESULT.FALSE;
            }
            catch
            {
                return RESULT.FALSE;
            }
        }
        public bool AddSubstring(string AttrName, string Initial, ArrayList Middle, string Final)
        {
            // for replacing the substrin search, a regular expression ist the best you can get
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
                // for XPS DNs are just strings, VDS specific procession is needed
                m_ops.Push(CalculateSubstring(((Novell.Directory.Ldap.Asn1.Asn1OctetString)m_adapter.DN).stringValue(),
                    Initial, Middle, Final));
            }
            else if (string.Compare(AttrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(CalculateSubstring(m_adapter.Classification, Initial, Middle, Final));
            }
            else if (string.Compare(AttrName, "objectClass", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            // extensible-match = extensible-match-keyword ":=" assertion-value
            // extensible-match-keyword = EXT-KEYW-filter["." EXT-MATCHINGRULEID][":dn"]

            // The extensible-match-keyword element shall consist of two components
            // connected by a “.”, the type to be matched, and the optional matching rule identifier.
            // A precise definition of EXT-FILTER-type and EXT-MATCHINGRULEID is application-context specific.

            // The assertion-value element specifies the value to be compared in accordance with the
            // matching rule identified by the extensible-match-keyword.

            // If the ":dn" element is present between the extensible-match-keyword and the ":=",
            // then the element be used in the determining the matching/ relationship of the AssertionValue against each Entry.

            // extensible matches are not interpreted; known adapter attributes are treated as unknown
            if (string.Compare(a_attrName, "adapter", true) == 0)
            {
                // Extensible matches on known adapter attributes are never evaluated, so they
                // stay unknown.
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else if (string.Compare(a_attrName, "vdir", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else if (string.Compare(a_attrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else if (string.Compare(a_attrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else if (string.Compare(a_attrName, "objectClass", true) == 0)
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }
            else
            {
                m_ops.Push(RESULT.UNKNKOWN);
            }

            return true;
        }

        #endregion


        #region Private methods for result calculation

        /// <summary>
        /// take last element on stack, and decice if adapter is needed or not
        /// </summary>
        /// <returns></returns>
        private bool Result()
        {
            // An empty stack means no term was pushed, so the adapter is not needed.
            if (m_ops.Count == 0)
            {
                // nothinhg specified
                return false;
            }

            RESULT? result = m_ops.Peek();
            if (result == null)
            {
                // A leftover marker means a group was never closed, and the adapter is kept.
                return true;
            }

            // Only a definite FALSE excludes the adapter. Both TRUE and UNKNKOWN keep it.
            return (result == RESULT.FALSE) ? false : true;

        }

        #endregion


        #region Internal helper class

        private enum RESULT
        {
            FALSE = 0,
            TRUE = 1,
            UNKNKOWN = 2
        }

        #endregion


        #region Public static methods

        ///
        /// the external access method
        ///
        internal static bool NeededForSearch(VDAdapterBase a_adapter, RfcSearchRequest a_request)
        {
            // A new parser per call, because the operand stack holds the state of a single
            // evaluation.
            AdapterManagerFilterParser parser = new AdapterManagerFilterParser(a_adapter);

            // the filter generator will create callbacks for a known filter generator within the filter parser
            BasicFilter.Create(a_request.filter, parser);
            // BasicFilter.Create drives the Add, Open and Close callbacks, leaving the final
            // result on top of the stack.
            return parser.Result();
        }

        #endregion
    }
}
