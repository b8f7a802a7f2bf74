/*
 * Turns an LDAP filter into a SQL condition string for a database view by serving as the
 * IFilterGenerator callback of BasicFilter.Create. Operands live on a stack: a StringBuilder is a
 * SQL fragment, a bool is a constant true or false condition, and null marks a frame pushed by
 * OpenAnd, OpenOr or OpenNot. Each Close call pops its frame down to the marker, folds constants
 * by boolean rules, joins the fragments and pushes one operand in place of the frame. Attribute
 * names are translated to destination columns through the endpoint mapping, and names with no
 * mapping become false. Create clears the stack before each walk, so one instance handles one
 * filter at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Filter
{
    public class DenormalizedEntryFilterGenerator: IFilterGenerator
    {
        private const string EQUAL = " = ";
        private const string GREATER_OR_EQUAL = " >= ";
        private const string LESS_OR_EQUAL = " <= ";
        private const string LIKE = " LIKE ";
        /// <summary>
        /// Example: a presence test on "sn" mapped to "LastName" becomes " LastName  &lt;&gt;  ''",
        /// because AddExpression formats the null value as an empty literal.
        /// </summary>
        private const string NOT_NULL = " <> "; //an empty string is stored as DbNull, hence the comparison is always valid

        /// <summary>
        /// Supplies the mapping for name translation, the phone format and dial parameters, and the
        /// directory configuration used for fuzzy phone filters.
        /// </summary>
        private VDEndpointBase m_endpoint;

        /// <summary>
        /// When true, phone-number extensible matches become IN lists built by AddFuzzyExpression
        /// instead of equality tests.
        /// </summary>
        private bool m_createFuzzyFilter;

        /// <summary>
        /// This Ctor creates a filter for database queries. It assumes that the specified endpoint accesses a database view with unique column names. This view is distinguised from 
        /// the denormalized entry table by the presence of the "Destination" table in the mapping.
        /// </summary>
        /// <param name="a_endpoint"></param>
        public DenormalizedEntryFilterGenerator(VDEndpointBase a_endpoint)
            : this(a_endpoint, false)
        {
        }

        /// <summary>
        /// Operand stack shared by all callbacks of one walk; null entries are frame markers and
        /// never survive a matched Close.
        /// </summary>
        private Stack<object> m_ops = new Stack<object>();

        /// <summary>
        /// This Ctor creates a filter for database queries. It assumes that the specified endpoint accesses a database view with unique column names. This view is distinguised from 
        /// the denormalized entry table by the presence of the "Destination" table in the mapping.
        /// </summary>
        /// <param name="a_endpoint">the database search endpoint; this endpoint must expose a view with unique column names
        /// and the mapping must be a Source->Destination mapping. The Source-Destination mappings are distinguished from 
        /// the 'normal' denormalized entry mappings by the existence of a "Destination" child table.</param>
        /// <param name="a_createFuzzyFilter"><c>true</c> to create the filter for a fuzzy search.</param>
        /// 
        public DenormalizedEntryFilterGenerator(VDEndpointBase a_endpoint, bool a_createFuzzyFilter)
        {
            m_endpoint = a_endpoint;
            m_createFuzzyFilter = a_createFuzzyFilter;
        }

        /// <summary>
        /// Creates the database search filter.
        /// </summary>
        /// <param name="a_rfcFilter">the LDAP filter to transform</param>
        /// <returns>the filter expression that can be inserted into an sql clause e.g. as a WHERE criteria (<code>SELECT * FROM &lt;table> WHERE &lt;the filter expression></code>)</returns>
        public string Create(RfcFilter a_rfcFilter)
        {
            // Clearing prevents operands left from an earlier walk, for example one that stopped
            // midway, from leaking into this result.
            m_ops.Clear();
            BasicFilter.Create(a_rfcFilter, this);

            string l_filterExpression = string.Empty;
            // After a balanced walk the top of the stack holds the folded result of the whole
            // filter.
            object l_result = Result();

            // A true constant leaves the expression empty, meaning no restriction; false becomes
            // "1=0", which matches no row.
            if (l_result is bool)
            {
                //filter special item and/or constant
                if (!(bool)l_result)
                {
                    l_filterExpression = "1=0";
                }
            }
            else
            {
                l_filterExpression = (l_result as StringBuilder).ToString();
            }

            return l_filterExpression;
        }

        /// <summary>
        /// The resulting filter object.
        /// Either a <c>bool</c> or a <see cref="StringBuilder"/>.
        /// </summary>
        private object Result()
        {
            // Nothing pushed at all, for example a filter made only of search modifiers, counts as
            // no restriction.
            if (m_ops.Count == 0)
            {
                return true;
            }
            return m_ops.Peek();
        }

        /// <summary>
        /// Beginning of an AND block
        /// </summary>
        /// <returns>true</returns>
        public bool OpenAnd()
        {
            //push a stack frame
            m_ops.Push(null);

            return true;
        }

        /// <summary>
        /// Adds an item to the previously opened AND block.
        /// Has no other effect.
        /// </summary>
        /// <returns>true</returns>
        public bool AddAnd()
        {
            return true;
        }

        /// <summary>
        /// Ends a previously opened AND block.
        /// </summary>
        /// <returns>true</returns>
        public bool CloseAnd()
        {
            // Pops are last-in first-out, so fragments are joined in reverse push order: A then B
            // pushed gives "(B AND A)", which has the same meaning.
            try
            {
                // Starting at false means an empty frame folds to false; a frame holding only true
                // constants folds to true.
                object l_folded = false;
                List<StringBuilder> l_ands = new List<StringBuilder>();

                object l_operand = m_ops.Pop();
                while (l_operand != null)
                {
                    if (l_operand is StringBuilder)
                    {
                        l_ands.Add(l_operand as StringBuilder);
                    }
                    // "special" items and/or constant
                    if (l_operand is bool)
                    {
                        if (!(bool)l_operand)
                        {
                            //AND/FALSE: stop folding and exit the stack frame
                            l_ands.Clear();
                            l_folded = false;
                            // The rest of the frame, including its null marker, is discarded so
                            // that no stale operands remain under the pushed result.
                            while (l_operand != null)
                            {
                                l_operand = m_ops.Pop();
                            }
                            break;
                        }
                        else
                        {
                            //AND/TRUE: just skip
                            l_folded = true;
                        }
                    }
                    // Popping the null marker ends the loop, so the frame is consumed exactly up
                    // to its own Open.
                    l_operand = m_ops.Pop();
                }

                // fold the AND items
                if (l_ands.Count > 1)
                {
                    StringBuilder l_and = new StringBuilder();
                    bool l_first = true;
                    l_and.Append("(");
                    foreach (StringBuilder l_sb in l_ands)
                    {
                        if (!l_first)
                        {
                            l_and.Append(" AND ");
                        }
                        l_and.Append(l_sb.ToString());
                        l_first = false;
                    }
                    l_and.Append(")");
                    l_folded = l_and;
                }
                else if (l_ands.Count == 1)
                {
                    // A single fragment is pushed as is, without extra parentheses.
                    l_folded = l_ands[0];
                }
                m_ops.Push(l_folded);
            }
            catch
            {
                // If popping fails, for example a Close on an empty stack, a true constant is
                // pushed so the walk can go on.
                m_ops.Push(true);
            }
            return true;
        }

        /// <summary>
        /// Beginning of an OR block
        /// </summary>
        /// <returns>true</returns>
        public bool OpenOr()
        {
            //push a stack frame
            m_ops.Push(null);

            return true;
        }


        /// <summary>
        /// Adds an item to the previously opened OR block.
        /// Has no other effect.
        /// </summary>
        /// <returns>true</returns>
        public bool AddOr()
        {
            return true;
        }

        public bool CloseOr()
        {
            // Only a true constant ends the OR early; false constants are skipped because OR with
            // false changes nothing. [false, A] folds to A, [A, true] folds to true, and an empty
            // or all-false frame folds to false.
            try
            {
                Object l_folded = false;
                List<StringBuilder> l_ors = new List<StringBuilder>();

                Object l_operand = m_ops.Pop();
                while (l_operand != null)
                {
                    if (l_operand is StringBuilder)
                    {
                        l_ors.Add(l_operand as StringBuilder);
                    }
                    // "special" constant (TRUE)
                    if (l_operand is bool && (bool)l_operand)
                    {
                        //OR/TRUE: stop folding and exit the stack frame
                        l_ors.Clear();
                        l_folded = true;
                        while (l_operand != null)
                        {
                            l_operand = m_ops.Pop();
                        }
                        break;
                    }
                    l_operand = m_ops.Pop();
                }

                // fold the OR items
                if (l_ors.Count > 1)
                {
                    StringBuilder l_or = new StringBuilder();
                    bool l_first = true;
                    l_or.Append("(");
                    foreach (StringBuilder l_sb in l_ors)
                    {
                        if (!l_first)
                        {
                            l_or.Append(" OR ");
                        }
                        l_or.Append(l_sb.ToString());
                        l_first = false;
                    }
                    l_or.Append(")");
                    l_folded = l_or;
                }
                else if (l_ors.Count == 1)
                {
                    l_folded = l_ors[0];
                }
                // Pushes the folded fragment or constant in place of the removed frame.
                m_ops.Push(l_folded);
            }
            catch
            {
                m_ops.Push(true);
            }
            return true;
        }

        public bool OpenNot()
        {
            //push a stack frame            
            m_ops.Push(null);

            return true;
        }

        /// <summary>
        /// A constant operand is negated; any fragment takes precedence and is wrapped in NOT(...),
        /// so " x = '1'" becomes "NOT( x = '1')". An empty frame folds to false.
        /// </summary>
        public bool CloseNot()
        {
            try
            {
                Object l_folded = false;
                List<StringBuilder> l_nots = new List<StringBuilder>();

                object l_operand = m_ops.Pop();
                while (l_operand != null)
                {
                    if (l_operand is StringBuilder)
                    {
                        l_nots.Add(l_operand as StringBuilder);
                    }
                    //"special" item and/or constant
                    if (l_operand is bool)
                    {
                        l_folded = !(bool)l_operand;
                    }
                    l_operand = m_ops.Pop();
                }

                // fold the NOT items
                if (l_nots.Count >= 1)
                {
                    StringBuilder l_not = new StringBuilder();
                    l_not.Append("NOT(");
                    foreach (StringBuilder l_sb in l_nots)
                    {
                        l_not.Append(l_sb.ToString());
                    }
                    l_not.Append(")");
                    l_folded = l_not;
                }
                m_ops.Push(l_folded);
            }
            catch
            {
                m_ops.Push(true);
            }
            return true;
        }

        public bool AddEqual(string a_attrName, string a_attrValue)
        {
            return AddExpression(a_attrName, a_attrValue, EQUAL);
        }

        public bool AddGreaterOrEqual(string a_attrName, string a_attrValue)
        {
            return AddExpression(a_attrName, a_attrValue, GREATER_OR_EQUAL);
        }

        public bool AddLessOrEqual(string a_attrName, string a_attrValue)
        {
            return AddExpression(a_attrName, a_attrValue, LESS_OR_EQUAL);
        }

        /// <summary>
        /// Presence of objectClass holds for every entry, so it is a constant true; any other
        /// attribute becomes a test against the empty string.
        /// </summary>
        public bool AddPresent(string a_attrName)
        {
            if (string.Compare(a_attrName, "objectClass", true) == 0)
            {
                m_ops.Push(true);
            }
            else
            {
                return AddExpression(a_attrName, null, NOT_NULL);
            }
            return true;
        }

        /// <summary>
        /// Approximate matching has no SQL counterpart here, so it is handled as equality.
        /// </summary>
        public bool AddApproximate(string a_attrName, string a_attrValue)
        {
            //??? => treat it as equal
            return AddExpression(a_attrName, a_attrValue, EQUAL);
        }

        /// <summary>
        /// Example: initial "ab", middle ["c"], final "d" gives the pattern "ab%c%d".
        /// </summary>
        public bool AddSubstring(string a_attrName, string a_initial, ArrayList a_middle, string a_final)
        {
            //create search term for LIKE
            string l_searchValue = CreateValueForLike(a_initial, a_middle, a_final);

            return AddExpression(a_attrName, l_searchValue, LIKE);
        }

        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            switch (a_matchingRuleId)
            {
                case "1.3.6.1.4.1.453.33.333":
                    AddPhoneNumberSearch(a_attrName, a_attrValue);
                    break;

                case "1.3.6.1.4.1.453.33.334":
                    AddFullTextSearch(a_attrName, a_attrValue);
                    break;

                // Nothing is pushed, so a modifier leaves the surrounding frame unchanged, and a
                // filter consisting only of a modifier yields an empty expression.
                case "1.3.6.1.4.1.453.33.335":
                    //do nothing, as the search modifiers refer to the entire result, not to any specific attributes
                    break;

                // Unknown rule ids fall back to equality on the named attribute; the DN flag is
                // ignored.
                default:
                    AddExpression(a_attrName, a_attrValue, EQUAL);
                    break;
            }
            return true;
        }

        #region PhoneNumberSearch

        private void AddPhoneNumberSearch(string a_attrName, string a_attrValue)
        {
            // The value is converted through Cno2Any using the endpoint's PhoneNumberFormat and
            // DialParamGuid before it is compared.
            a_attrValue = VDTelephonyServices.Cno2Any(m_endpoint.PhoneNumberFormat, m_endpoint.DialParamGuid, a_attrValue);

            if (!String.IsNullOrEmpty(a_attrName))
            {
                if (m_createFuzzyFilter)
                {
                    // AddFuzzyExpression uses its name argument as the column directly, so the
                    // name is mapped here first; an unmapped name becomes false.
                    string l_destinationAttrName = GetDestinationAttributeName(a_attrName);
                    if (String.IsNullOrEmpty(l_destinationAttrName))
                    {
                        m_ops.Push(false);
                    }
                    else
                    {
                        AddFuzzyExpression(l_destinationAttrName, a_attrValue);
                    }
                }                
                else
                {
                    // AddExpression maps the source name itself, so the unmapped name is passed
                    // here.
                    AddExpression(a_attrName, a_attrValue, "=");
                }
                return;
            }
            // Without an attribute name, phone and fax source columns are collected from all
            // mappings; the inner break takes at most one new column from each mapping entry's
            // source list.
            List<string> l_attrNames = new List<string>();
            foreach (VDMapping l_mapping in m_endpoint.Mapping.Values)
            {
                using (IVDMappingEnumerator l_mappingEnumerator = l_mapping.GetEnumerator())
                {
                    while (l_mappingEnumerator.MoveNext())
                    {
                        VDMappingEntry l_mappingEntry = l_mappingEnumerator.Current;
                        foreach (IVDColumn l_sourceColumn in l_mappingEntry.Source)
                        {
                            VDConfigSchemaAttribute l_schemaAttribute = l_sourceColumn as VDConfigSchemaAttribute;
                            if (l_schemaAttribute != null)
                            {
                                if (l_schemaAttribute.AttributeType == AttributeType.Phone ||
                                    l_schemaAttribute.AttributeType == AttributeType.Fax)
                                {
                                    if (!l_attrNames.Contains(l_sourceColumn.ID.ToString()))
                                    {
                                        l_attrNames.Add(l_sourceColumn.ID.ToString());
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // An OR frame is opened only for several columns. One column pushes its expression
            // directly, and no columns push nothing, so the search then adds no condition to an
            // enclosing AND.
            if (l_attrNames.Count > 1)
            {
                OpenOr();
            }
            foreach (string l_attrn in l_attrNames)
            {
                if (!String.IsNullOrEmpty(l_attrn))
                {
                    if (m_createFuzzyFilter)
                    {
                        // An unmapped column gives an empty destination name, which
                        // AddFuzzyExpression turns into false, a value that OR folding ignores.
                        AddFuzzyExpression(GetDestinationAttributeName(l_attrn), a_attrValue);
                    }
                    else
                    {
                        AddExpression(l_attrn, a_attrValue, "=");
                    }

                    if (l_attrNames.Count > 1)
                    {
                        AddOr();
                    }
                }
            }
            if (l_attrNames.Count > 1)
            {
                CloseOr();
            }
        }

        #endregion

        #region FullTextSearch

        /// <summary>
        /// Each search word must match (AND) at least one column (OR) through LIKE '%word%'.
        /// Example: "foo,bar" over c1 and c2 gives ((c1 LIKE '%foo%' OR c2 LIKE '%foo%') AND (the
        /// same for bar)), with fragments joined in reverse order.
        /// </summary>
        private void AddFullTextSearch(string a_attrName, string a_attrValue)
        {
            List<string> l_attrNames = new List<string>();
            char[] l_delimiter = new char[] { ' ', ',' };

            if (!string.IsNullOrEmpty(a_attrName))
            {
                l_attrNames.Add(a_attrName);
            }
            else
            {
                //search in all attributes
                foreach (VDMapping l_mapping in m_endpoint.Mapping.Values)
                {
                    using(IVDMappingEnumerator l_mappingEnumerator = l_mapping.GetEnumerator())
                    {
                        while (l_mappingEnumerator.MoveNext())
                        {
                            foreach (IVDColumn l_column in l_mappingEnumerator.Current.Source)
                            {
                                if (!l_attrNames.Contains(l_column.ID.ToString()))
                                {
                                    l_attrNames.Add(l_column.ID.ToString());
                                }
                            }
                        }
                    }
                }
            }
            // Splitting on spaces and commas with empty entries removed means "a,, b" gives two
            // words.
            string[] l_searchTextParts = a_attrValue.Trim().Split(l_delimiter, StringSplitOptions.RemoveEmptyEntries);

            if (l_searchTextParts.Length > 1)
            {
                OpenAnd();
            }
            foreach (string l_searchTextPart in l_searchTextParts)
            {
                // Words starting with "-" are dropped, not turned into exclusions; if every word
                // is dropped after an AND was opened, the empty frame folds to false.
                if (!l_searchTextPart.StartsWith("-"))
                {
                    ProcessSearchTextPartWithLike(l_searchTextPart, l_attrNames);
                }
            }
            if (l_searchTextParts.Length > 1)
            {
                CloseAnd();
            }
        }

        /// <summary>
        /// An empty word or an empty column list pushes nothing and still returns true.
        /// </summary>
        private bool ProcessSearchTextPartWithLike(string a_searchTextPart, List<string> a_attrNames)
        {
            bool l_addOrs = false;
            if (string.IsNullOrEmpty(a_searchTextPart) || a_attrNames == null || a_attrNames.Count == 0)
            {
                return true;
            }

            string l_searchText = a_searchTextPart;

            ArrayList l_searchExpressions = new ArrayList();
            l_searchExpressions.Add(l_searchText);

            foreach (string l_attrName in a_attrNames)
            {
                if (!l_addOrs && a_attrNames.Count > 1)
                {
                    l_addOrs = true;
                    OpenOr();
                }

                // CreateValueForLike(null, ["foo"], null) yields "%foo%", a contains-match.
                string l_searchTerm = CreateValueForLike(null, l_searchExpressions, null);

                AddExpression(l_attrName, l_searchTerm, LIKE);
                if (a_attrNames.Count > 1)
                {
                    AddOr();
                }
            }
            if (l_addOrs)
            {
                CloseOr();
            }
            return true;
        }

        #endregion

        /// <summary>
        /// The pseudo-attributes push true so they never restrict the query. Other names are mapped
        /// to destination columns, and unmapped ones push false. Example: "sn" mapped to "LastName"
        /// with value "O'Neil" and EQUAL gives " LastName  =  'O''Neil'".
        /// </summary>
        private bool AddExpression(string a_attrName, string a_attrValue, string a_operator)
        {
            if (String.Compare(a_attrName, "adapter", true) == 0)
            {
                m_ops.Push(true);
                return true;
            }
            if (String.Compare(a_attrName, "vdir", true) == 0)
            {
                m_ops.Push(true);
                return true;
            }
            if (String.Compare(a_attrName, "distinguishedName", true) == 0)
            {
                m_ops.Push(true);
                return true;
            }
            if (String.Compare(a_attrName, "adapterClassification", true) == 0)
            {
                m_ops.Push(true);
                return true;
            }
            if (String.Compare(a_attrName, "objectClass", true) == 0)
            {
                m_ops.Push(true);
                return true;
            }
            // The mapping lookup is an exact, case-sensitive match, unlike the pseudo-name checks
            // above.
            a_attrName = GetDestinationAttributeName(a_attrName);
            if (String.IsNullOrEmpty(a_attrName))
            {
                m_ops.Push(false);
                return true;
            }
            StringBuilder l_sb = new StringBuilder();

            l_sb.AppendFormat(" {0} {1} '{2}'", a_attrName, a_operator, EscapeSqlValue(a_attrValue));
            m_ops.Push(l_sb);

            return true;
        }

        /// <summary>
        /// Escapes a value for use inside a single-quoted SQL string literal.
        /// </summary>
        private static string EscapeSqlValue(string a_value)
        {
            // A null value stays null, and AppendFormat renders it as an empty string inside the
            // quotes.
            if (a_value == null)
            {
                return null;
            }
            return a_value.Replace("'", "''");
        }

        /// <summary>
        /// Creates a terminal or pattern string according to SQL rules. Creates an empty string if all parameters are null or empty.
        /// </summary>
        /// <param name="a_initial">the start signal</param>
        /// <param name="a_middle">an array of 0..n pattern strings in this parameter, will be each surrounded with wildcard (%) characters</param>
        /// <param name="a_final">the end terminal</param>
        /// <returns>the merged search term</returns>
        private string CreateValueForLike(string a_initial, ArrayList a_middle, string a_final)
        {
            // Empty middle entries are skipped. A final value alone, "x", gives "%x"; an initial
            // value alone, "ab", gives "ab%".
            StringBuilder l_searchValue = new StringBuilder();
            if (!string.IsNullOrEmpty(a_initial))
            {
                l_searchValue.Append(a_initial);
                l_searchValue.Append("%");
            }
            if (a_middle != null && a_middle.Count > 0)
            {
                if (l_searchValue.Length == 0)
                {
                    l_searchValue.Append("%");
                }

                foreach (string l_middleValue in a_middle)
                {
                    if (!string.IsNullOrEmpty(l_middleValue))
                    {
                        l_searchValue.Append(l_middleValue);
                        l_searchValue.Append("%");
                    }
                }
            }
            if (!string.IsNullOrEmpty(a_final))
            {
                if (l_searchValue.Length == 0)
                {
                    l_searchValue.Append("%");
                }

                l_searchValue.Append(a_final);
            }

            return l_searchValue.ToString();
        }

        /// <summary>
        /// Builds "col in (...)" from candidates that keep the value minus its last N characters
        /// and append a switchboard entry, for each N from FNSExtNrMin to FNSExtNrMax. Example:
        /// value "5551234", min 2, max 3, switchboard "0" gives '555120' and '55510'.
        /// </summary>
        private void AddFuzzyExpression(string a_attrName, string a_attrValue)
        {
            if (String.IsNullOrEmpty(a_attrName) || String.IsNullOrEmpty(a_attrValue))
            {
                m_ops.Push(false);
                return;
            }

            VDDirectorySerial l_virtualDirectory = m_endpoint.VirtualDirectory.GetConfiguration();
            // No configuration, a minimum that would leave no digit, or an inverted range produces
            // a false constant instead of an empty IN list.
            if (l_virtualDirectory == null || l_virtualDirectory.FNSExtNrMin >= a_attrValue.Length || l_virtualDirectory.FNSExtNrMin > l_virtualDirectory.FNSExtNrMax)
            {
                m_ops.Push(false);
                return;
            }

            string[] l_switchBoardArray = l_virtualDirectory.FNSExtSwitchBoard.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (l_switchBoardArray.Length == 0)
            {
                m_ops.Push(false);
                return;
            }

            StringBuilder l_filterPart = new StringBuilder();
            l_filterPart.Append(" ");
            l_filterPart.Append(a_attrName);
            l_filterPart.Append(" in (");

            bool l_first = true;

            foreach (string l_switchBoardEntry in l_switchBoardArray)
            {
                for (int l_index = l_virtualDirectory.FNSExtNrMin; l_index <= l_virtualDirectory.FNSExtNrMax; l_index++)
                {
                    // Stops before stripping the whole value, so every candidate keeps at least
                    // one original character.
                    if (l_index >= a_attrValue.Length)
                    {
                        break;
                    }
                    string l_adaptivePhoneNumber = a_attrValue.Substring(0, a_attrValue.Length - l_index) + l_switchBoardEntry;
                    if (!string.IsNullOrEmpty(l_adaptivePhoneNumber))
                    {
                        if (l_first)
                        {
                            l_first = false;
                        }
                        else
                        {
                            l_filterPart.Append(",");
                        }
                        l_filterPart.AppendFormat("'{0}'", EscapeSqlValue(l_adaptivePhoneNumber));
                    }
                }
            }

            l_filterPart.Append(")");

            m_ops.Push(l_filterPart);
        }

        /// <summary>
        /// Returns the destination ID of the first mapping entry, in enumeration order, that has a
        /// source column whose ID text equals the name exactly; returns an empty string when none
        /// matches, which callers treat as no column.
        /// </summary>
        private string GetDestinationAttributeName(string a_sourceAttributeName)
        {
            foreach (VDMapping l_mapping in m_endpoint.Mapping.Values)
            {
                using (IVDMappingEnumerator l_mappingEnumerator = l_mapping.GetEnumerator())
                {
                    while (l_mappingEnumerator.MoveNext())
                    {
                        VDMappingEntry l_mappingEntry = l_mappingEnumerator.Current;
                        foreach (IVDColumn l_sourceColumn in l_mappingEntry.Source)
                        {
                            if (l_sourceColumn.ID.ToString() == a_sourceAttributeName)
                            {
                                return l_mappingEntry.Destination.ID.ToString();
                            }
                        }
                    }
                }
            }

            return String.Empty;
        }

    }
}
