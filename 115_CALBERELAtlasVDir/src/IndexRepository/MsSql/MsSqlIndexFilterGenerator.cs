namespace CALBEREL.Atlas.VDir.IndexRepository.MsSql
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.SqlClient;
    using System.Linq;
    using System.Text;

    using CALBEREL.Atlas.VDir.Extensions;
    using CALBEREL.Atlas.VDir.Filter;
    using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

    /// <summary>
    /// Builds a SQL WHERE clause from an RFC filter tree using a stack: Open* pushes a null marker,
    /// leaf methods push either a StringBuilder fragment or a bool, and Close* pops back to the
    /// marker and pushes one combined result.
    /// </summary>
    public class MsSqlIndexFilterGenerator : IFilterGenerator
    {
        VDIndexRepositoryMsSqlBase m_repository = null;
        Stack<object> m_ops = new Stack<object>();
        List<SqlParameter> m_parameters = new List<SqlParameter>();
        bool m_createFuzzyFilter = false;

        private const string EQUAL = " = ";
        private const string GREATER_OR_EQUAL = " >= ";
        private const string LESS_OR_EQUAL = " <= ";
        private const string LIKE = " LIKE ";
        private const string NOT_NULL = " != '' ";
        private const string ESCAPE_SYMBOL = "!";
        private const string ESCAPE_SEQUENCE_FOR_WHERE = " ESCAPE '!'";

        private bool m_isAddEscapeToWhere = false;

        private readonly List<string> m_likeWildcards;
        private readonly List<char> m_likeWildcardsCz;

        private FuzzyFilterGeneratorBase m_fuzzyFilterGenerator = null;

        public MsSqlIndexFilterGenerator(VDIndexRepositoryMsSqlBase a_repository, bool a_createFuzzyFilter = false)
        {
            m_repository = a_repository;
            m_createFuzzyFilter = a_createFuzzyFilter;
            IsPhoneNumberSearch = false;

            m_likeWildcards = new List<string>()
            {
                "%",
                "_",
                "[",
                "]",
                "^",
            };

            m_likeWildcardsCz = new List<char>();

            m_likeWildcards.ForEach(wc =>
            {
                m_likeWildcardsCz.Add(wc.ToCharArray()[0]);
            });

            m_isAddEscapeToWhere = false;
        }

        /// <summary>
        /// Resets the state per call. An unrestricted filter (true, or an empty stack) returns an
        /// empty string, and a known-false filter returns "1=0", so callers must handle an empty
        /// clause.
        /// </summary>
        public string Create(RfcFilter a_rfcFilter)
        {
            IsPhoneNumberSearch = false;

            m_ops.Clear();
            m_parameters.Clear();

            BasicFilter.Create(a_rfcFilter, this);
            string ret = string.Empty;
            object filter = Result();
            if (filter is bool)
            {
                // Add code for an invalid query
                bool filterValue = (bool)filter;
                if (!filterValue)
                {
                    // This WHERE condition will never evaluated to true
                    ret = "1=0";
                }
            }
            else
            {
                // Only reached for a StringBuilder; a null would make the result null instead of
                // empty.
                ret = (filter as StringBuilder)?.ToString();
            }

            return ret;
        }

        private object Result()
        {
            if (m_ops.Count == 0)
            {
                return true;
            }
            return m_ops.Peek();
        }

        public List<SqlParameter> Parameters
        {
            get { return m_parameters; }
        }

        public void Push(StringBuilder a_sb)
        {
            m_ops.Push(a_sb);
        }

        public bool IsPhoneNumberSearch { get; private set; }

        private FuzzyFilterGeneratorBase FuzzyFilterGenerator
        {
            get
            {
                return m_fuzzyFilterGenerator ?? (m_fuzzyFilterGenerator = FuzzyFilterGeneratorBase.Create(m_repository.VirtualDirectory));
            }
        }

        #region IFilterGenerator Members
        public bool OpenAnd()
        {
            m_ops.Push(null);
            return true;
        }

        public bool AddAnd()
        {
            return true;
        }

        /// <summary>
        /// Pops everything down to the null marker. A false operand makes the whole AND false and
        /// drains the rest of the group. A true operand is dropped, so AND(true, x) reduces to x,
        /// and an AND with only true operands pushes true.
        /// </summary>
        public bool CloseAnd()
        {
            try
            {
                // Resulting object ('BasicFilter' or 'List(BasicFilter)')
                object ret = false;

                // The filter list of this 'AND' filter subject.
                List<StringBuilder> filterList = new List<StringBuilder>();

                // Get the next object on the filter stack (to get the object before 'OpenAnd()' is called).

                // METHOD (1):
                // Alternatively classes implementing 'IFilter' (like 'LDAPFilter') can be used and
                //   a check like "obj is IFilter" can be used to check whether there is a filter on the stack.
                // The classes 'StringBuilder' or 'bool' can be omitted in that case.
                object obj = m_ops.Pop();

                while (obj != null)
                {
                    if (obj is StringBuilder)
                    {
                        // Add the LDAPFilter that was on the stack to the resulting filter list:
                        filterList.Add(obj as StringBuilder);
                    }

                    if ((obj is bool))
                    {
                        // We are trying to add a known expression that will never evaluate to true.
                        // Do not add this expression to the list but immediately break the processing of the expression.
                        // Clear the already set filters in the list
                        if ((bool)obj == false)
                        {
                            filterList.Clear();

                            // Read the remaining filters on the current evaluation stack until we come across a nil filter.
                            // (the stack has to be cleared this way for the next BasicFilter that is being parsed)
                            ret = false;
                            // The remaining entries must be popped down to the marker so the stack
                            // stays aligned for the enclosing group; the break then skips the pop
                            // at the bottom of the loop.
                            while (obj != null)
                            {
                                obj = m_ops.Pop();
                            }

                            break;
                        }

                        ret = true;
                    }

                    // Get the next object before the 'nil' object (the object before 'OpenAnd()' was called).
                    obj = m_ops.Pop();
                }

                // Create the 'AND' filter if the filter list has 2 or more filters    
                if (filterList.Count > 1)
                {
                    // Create an new BasicFilter
                    ret = new StringBuilder();

                    bool firstFilter = true;

                    ((StringBuilder)ret).Append("(");
                    // Add all filters in the list.
                    foreach (StringBuilder filter in filterList)
                    {

                        if (!firstFilter)
                        {
                            ((StringBuilder)ret).Append(" AND ");
                        }

                        ((StringBuilder)ret).Append(filter.ToString());
                        firstFilter = false;
                    }
                    ((StringBuilder)ret).Append(")");
                }
                else if (filterList.Count == 1)
                {
                    // There is only one filter in the filter list => this is a correct search filter.
                    ret = filterList[0];
                }

                m_ops.Push(ret);
            }
            catch (Exception )
            {
                // Any failure while combining collapses the group to true, meaning no restriction,
                // rather than aborting the whole query.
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

        /// <summary>
        /// The mirror of CloseAnd: a true operand makes the OR true and drains the group, false
        /// operands are dropped, and an OR of only false operands pushes false.
        /// </summary>
        public bool CloseOr()
        {
            try
            {
                // Get the next object of the filter stack (the first object before 'OpenOr()' was called).

                // METHOD (1):
                // Alternatively classes implementing 'IFilter' (like 'RfcFilter') can be used and
                //   a check like "obj is IFilter" can be used to check whether there is a filter on the stack.
                // The classes 'StringBuilder' or 'bool' can be omitted in that case.
                object ret = false;

                // The filter list of this 'OR' filter subject.
                List<StringBuilder> filterList = new List<StringBuilder>();

                // Get the next object on the filter stack (to get the object before 'OpenOr()' is called).
                object obj = m_ops.Pop();

                while (obj != null)
                {
                    if (obj is StringBuilder)
                    {
                        // Add the LDAPFilter that was on the stack to the resulting filter list:
                        filterList.Add(obj as StringBuilder);
                    }

                    if (obj is bool && (bool)obj)
                    {
                        // We are trying to add a known expression that will never evaluate to false.
                        // Do not add this expression to the list but immediately break the processing of the expression.
                        filterList.Clear();
                        ret = true;

                        // Read the remaining filters on the current evaluation stack until we come across a nil filter.
                        // (the stack has to be cleared this way for the next BasicFilter that is being parsed)
                        while (obj != null)
                        {
                            obj = m_ops.Pop();
                        }

                        break;
                    }

                    // Get the next object before the 'nil' object (the object before 'OpenOr()' was called).
                    obj = m_ops.Pop();
                }

                // Create the 'OR' filter if the filter list has 2 or more filters    
                if (filterList.Count > 1)
                {
                    // Create an new BasicFilter
                    ret = new StringBuilder();

                    bool firstFilter = true;

                    ((StringBuilder)ret).Append("(");
                    // Add all filters in the list.
                    foreach (StringBuilder filter in filterList)
                    {

                        if (!firstFilter)
                        {
                            ((StringBuilder)ret).Append(" OR ");
                        }

                        ((StringBuilder)ret).Append(filter.ToString());
                        firstFilter = false;
                    }
                    ((StringBuilder)ret).Append(")");
                }
                else if (filterList.Count == 1)
                {
                    // There is only one filter in the filter list => this is a correct search filter.
                    ret = filterList[0];
                }

                m_ops.Push(ret);
            }
            catch (Exception )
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
        /// Negates a known bool directly. Otherwise wraps the collected fragments in NOT(...).
        /// Fragments are concatenated with no separator, so only one operand per NOT is expected.
        /// </summary>
        public bool CloseNot()
        {
            try
            {
                // Resulting object ('StringBuilder' or 'bool')
                object ret = false;

                // The filter list of the subexpression
                List<StringBuilder> filterList = new List<StringBuilder>();

                // Get the next object on the filter stack (to get the object before 'OpenNot()' is called).
                object obj = m_ops.Pop();

                while (obj != null)
                {
                    if (obj is StringBuilder)
                    {
                        // Add the LDAPFilter that was on the stack to the resulting filter list:
                        filterList.Add(obj as StringBuilder);
                    }

                    if (obj is bool)
                    {
                        // Negate the known boolean expression.
                        ret = !((bool)obj);
                    }

                    // Get the next object before the 'nil' object (the object before 'OpenNot()' was called).
                    obj = m_ops.Pop();
                }

                // Enclose the prev filters in '(' and ')' if the filter list has one or more filters
                if (filterList.Count >= 1)
                {
                    // Create an new LDAPFilter
                    ret = new StringBuilder();

                    ((StringBuilder)ret).Append("NOT(");
                    // Add all filters in the list.
                    foreach (StringBuilder filter in filterList)
                    {
                        ((StringBuilder)ret).Append(filter.ToString());
                    }
                    ((StringBuilder)ret).Append(")");
                }

                m_ops.Push(ret);
            }
            catch (Exception )
            {
                m_ops.Push(true);
            }

            return true;
        }

        public bool AddEqual(string a_attrName, string a_attrValue)
        {
            return AddColumnExpression(a_attrName, a_attrValue, EQUAL);
        }

        public bool AddGreaterOrEqual(string a_attrName, string a_attrValue)
        {
            return AddColumnExpression(a_attrName, a_attrValue, GREATER_OR_EQUAL);
        }

        public bool AddLessOrEqual(string a_attrName, string a_attrValue)
        {
            return AddColumnExpression(a_attrName, a_attrValue, LESS_OR_EQUAL);
        }

        public bool AddPresent(string a_attrName)
        {
            // objectClass is present on every entry, so it is treated as always true instead of
            // being turned into a column test.
            if (String.Compare(a_attrName, "objectClass", true) == 0)
            {
                // beginnt immer mit: RfcFilter(Present{z.1254_objectClass}) und Sichts auf
                // die VD bzw von ATLAS aus findet immer mit Searchfilter LDAP
                // "(&(objectClass=contact)(objectClass=top)))" statt
                // wir muessen objectClass hier nicht behandeln
                m_ops.Push(true);
            }
            else if (!IsColumnName(a_attrName))
            {
                m_ops.Push(false);
            }
            else
            {
                StringBuilder c = new StringBuilder();
                c.Append(" ");
                c.Append(a_attrName);
                c.Append(NOT_NULL);
                m_ops.Push(c);
            }
            return true;
        }

        public bool AddApproximate(string a_attrName, string a_attrValue)
        {
            // Behandle approximate wie "equal"
            return AddColumnExpression(a_attrName, a_attrValue, EQUAL);
        }

        public bool AddSubstring(string a_attrName, string a_initial, ArrayList a_middle, string a_final)
        {
            string likeValue = CreateValueForLike(a_initial, a_middle, a_final);
            return AddColumnExpression(a_attrName, likeValue, LIKE);
        }

        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            // An empty attribute name is allowed here because the phone, full-text and address
            // rules fall back to mapped columns.
            if (!string.IsNullOrWhiteSpace(a_attrName) && !IsColumnName(a_attrName))
            {
                m_ops.Push(false);
                return true;
            }

            switch (a_matchingRuleId)
            {
                case "1.3.6.1.4.1.453.33.333":
                    AddPhoneNumberSearch(a_attrName, a_attrValue);
                    break;

                case "1.3.6.1.4.1.453.33.334":
                    AddFullTextSearch(a_attrName, a_attrValue);
                    break;

                case "1.3.6.1.4.1.453.33.338":
                    AddSIPSearch(a_attrValue);
                    break;

                case "1.3.6.1.4.1.453.33.337":
                    AddXMPPSearch(a_attrValue);
                    break;

                case "1.3.6.1.4.1.453.33.339":
                    AddEmailSearch(a_attrValue);
                    break;

                case "1.3.6.1.4.1.453.33.340":
                    AddImSearch(a_attrValue);
                    break;

                // This rule pushes nothing, so the enclosing group simply has one operand fewer.
                case "1.3.6.1.4.1.453.33.335":
                    break;

                // Unknown rules with a named attribute are treated as equality. The name is not
                // re-checked by AddColumnExpression because the check above already rejected
                // invalid names.
                default:
                    if (string.IsNullOrWhiteSpace(a_attrName))
                    {
                        m_ops.Push(false);
                    }
                    else
                    {
                        AddExpression(a_attrName, a_attrValue, EQUAL);
                    }
                    break;
            }

            return true;
        }

        #endregion

        #region Add extended filters
        /// <summary>
        /// Sets IsPhoneNumberSearch and searches against stored hash values rather than the raw
        /// number. An explicit attribute maps to its "_Cno2Hashcode" column; otherwise every mapped
        /// hash column is ORed.
        /// </summary>
        private void AddPhoneNumberSearch(string a_attrName, string a_searchText)
        {
            IsPhoneNumberSearch = true;

            // Es wird immer direkt vom Hashcode aus gesucht
            a_searchText = VDTelephonyServices.Cno2HashcodeReverted(m_repository.DialParamGuid, a_searchText);

            if (!string.IsNullOrEmpty(a_attrName))
            {
                // Suffix für Hashwert hinzufügen
                a_attrName += "_Cno2Hashcode";
                if (m_createFuzzyFilter)
                {
                    AddFuzzyExpression(a_attrName, a_searchText);
                }
                else
                {
                    AddExpression(a_attrName, a_searchText, "=");
                }
            }
            else
            {
                List<string> attrNames = m_repository.MappedCno2HashColumnNames;
                if (attrNames.Count > 1)
                {
                    OpenOr();
                    foreach (string attrName in attrNames)
                    {
                        if (m_createFuzzyFilter)
                        {
                            AddFuzzyExpression(attrName, a_searchText);
                        }
                        else
                        {
                            AddExpression(attrName, a_searchText, "=");
                        }
                        // AddOr and AddAnd only return true, so these calls mark structure and do
                        // not change the stack.
                        AddOr();
                    }
                    CloseOr();
                }
                else if (attrNames.Count == 1)
                {
                    if (m_createFuzzyFilter)
                    {
                        AddFuzzyExpression(attrNames.First(), a_searchText);
                    }
                    else
                    {
                        AddExpression(attrNames.First(), a_searchText, "=");
                    }
                }
                else
                {
                    // Wenn es keine Tabellenspalte mit Hashcodes gibt, dann liefern wir leeren Suchbaum zurueck.
                    m_ops.Push(false);
                }
            }
        }

        /// <summary>
        /// Splits the text on spaces and commas into words and ANDs them together. A leading '-'
        /// excludes a word via NOT. Uses CONTAINS when the full-text index is active and LIKE
        /// otherwise.
        /// </summary>
        private void AddFullTextSearch(string a_attrName, string a_attrValue)
        {
            List<string> attrNames = null;
            if (!string.IsNullOrEmpty(a_attrName))
            {
                attrNames = new List<string>() { a_attrName };
            }
            else
            {
                attrNames = m_repository.MappedSearchableColumnNames;
                // This removes the entry from the repository's own list, not from a copy, unless
                // that property returns a new list each time.
                attrNames.Remove("internalXmppAddress");
            }

            // Suchtext auf Kommas oder Leerzeichen überprüfen
            char[] delimiterChars = { ' ', ',' };
            // A null value throws here, and the exception propagates to the caller because no try
            // block surrounds it.
            string[] searchTextSpacePart = a_attrValue.Trim().Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
            if (searchTextSpacePart.Length > 1)
            {
                OpenAnd();
            }

            bool useContainsSearch = false;
            if (m_repository.UseMsSqlFulltextEngine && m_repository.SearchTableHasActiveFulltextIndex)
            {
                useContainsSearch = true;
            }
            foreach (string s in searchTextSpacePart)
            {
                // Prefix '-': exclude this search word
                bool exclude = s.StartsWith("-");
                // A lone "-" leaves an empty word; the processing methods then push nothing, so
                // CloseNot yields false.
                string searchText = exclude ? s.Substring(1) : s;
                if (exclude)
                {
                    OpenNot();
                }

                // Searching complete words with wildcards is much faster than comparable LIKE statements
                if (useContainsSearch)
                {
                    ProcessSearchTextPartWithContains(searchText, attrNames);
                }
                else
                {
                    ProcessSearchTextPartWithLike(searchText, attrNames);
                }

                if (exclude)
                {
                    CloseNot();
                }
            }
            if (searchTextSpacePart.Length > 1)
            {
                CloseAnd();
            }
        }

        private void AddSIPSearch(string a_attrValue)
        {
            // Returning without pushing leaves the enclosing group one operand short; with no
            // enclosing group, Create returns an empty clause.
            if (string.IsNullOrEmpty(a_attrValue))
            {
                return;
            }

            // Suchwert vorbereiten
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, new string[] { "sip:" });

            // Attribute ermitteln
            List<string> attrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.338");
            if (attrNames.Count > 1)
            {
                OpenOr();
                foreach (string attrName in attrNames)
                {
                    AddEqual(attrName, a_attrValue);
                    AddOr();
                }
                CloseOr();
            }
            else if (attrNames.Count == 1)
            {
                AddEqual(attrNames.First(), a_attrValue);
            }
            else
            {
                // Wenn es kein Ziel-Attribut gibt, dann liefern wir leeren Suchbaum zurueck
                m_ops.Push(false);
            }
        }

        private void AddXMPPSearch(string a_attrValue)
        {
            if (string.IsNullOrEmpty(a_attrValue))
            {
                return;
            }

            // Suchwert vorbereiten
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, new string[] { "xmpp:" });

            // Attribute ermitteln
            List<string> attrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.337");
            if (attrNames.Count > 1)
            {
                OpenOr();
                foreach (string attrName in attrNames)
                {
                    AddEqual(attrName, a_attrValue);
                    AddOr();
                }
                CloseOr();
            }
            else if (attrNames.Count == 1)
            {
                AddEqual(attrNames.First(), a_attrValue);
            }
            else
            {
                // Wenn es kein Ziel-Attribut gibt, dann liefern wir leeren Suchbaum zurueck
                m_ops.Push(false);
            }
        }

        private void AddEmailSearch(string a_attrValue)
        {
            if (string.IsNullOrEmpty(a_attrValue))
            {
                return;
            }

            // Suchwert vorbereiten
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, new string[] { "mailto:" });

            // Attribute ermitteln
            List<string> attrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.339");
            if (attrNames.Count > 1)
            {
                OpenOr();
                foreach (string attrName in attrNames)
                {
                    AddEqual(attrName, a_attrValue);
                    AddOr();
                }
                CloseOr();
            }
            else if (attrNames.Count == 1)
            {
                AddEqual(attrNames.First(), a_attrValue);
            }
            else
            {
                // Wenn es kein Ziel-Attribut gibt, dann liefern wir leeren Suchbaum zurueck
                m_ops.Push(false);
            }
        }

        /// <summary>
        /// Matches addresses in priority order: xmppAddress first, then SIP, other XMPP, then
        /// e-mail columns. A lower tier matches only when every higher-tier column is empty, so
        /// each contact matches through its preferred address.
        /// </summary>
        private void AddImSearch(string a_attrValue)
        {
            //Hilfsfunktionen fuer verbesserte Suche:
            if (string.IsNullOrEmpty(a_attrValue))
            {
                return;
            }
            
            // Suchwert vorbereiten
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, new string[] 
            { 
                "sip:", 
                "xmpp:", 
                "mailto:", 
                "sips:" 
            });

            List<string> attrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.340");
            List<string> sipAttrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.338").Where(a_n => attrNames.Contains(a_n)).ToList();
            List<string> emailAttrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.339").Where(a_n => attrNames.Contains(a_n)).ToList();
            List<string> attrNamesXmppHigh = new List<string>() { "xmppAddress" };
            List<string> xmppAttrNames = m_repository.Schema.GetAttributeNames("1.3.6.1.4.1.453.33.337").Where(a_n => attrNames.Contains(a_n) && (attrNamesXmppHigh.Contains(a_n) == false)).ToList();

            // attrNamesXmppHigh always contributes 1, so the sum is never 0 and the OR is always
            // opened when any other tier has a column.
            int allAttrNamesSum = attrNamesXmppHigh.Count() + sipAttrNames.Count() + xmppAttrNames.Count() + emailAttrNames.Count();

            if (allAttrNamesSum == 0)
            {
                m_ops.Push(false);
                return;
            }

            if (allAttrNamesSum > 1)
            {
                OpenOr(); 
            }
            
            //Weitere Behandlung vom IM Matching Rule:
            //wir führen hier die Sortierung der Suchattribute nach den Prioritäten ein:
            List<string> previousAttrs = new List<string>();
            if (attrNamesXmppHigh.Any())
            {
                AddImSearchPrioPart(a_attrValue, attrNamesXmppHigh, previousAttrs, allAttrNamesSum > 1);
                previousAttrs.AddRange(attrNamesXmppHigh);
            }
            if (sipAttrNames.Any())
            {
                AddImSearchPrioPart(a_attrValue, sipAttrNames, previousAttrs, allAttrNamesSum > 1);
                previousAttrs.AddRange(sipAttrNames);
            }
            if (xmppAttrNames.Any())
            {
                AddImSearchPrioPart(a_attrValue, xmppAttrNames, previousAttrs, allAttrNamesSum > 1);
                previousAttrs.AddRange(xmppAttrNames);
            }
            if (emailAttrNames.Any())
            {
                AddImSearchPrioPart(a_attrValue, emailAttrNames, previousAttrs, allAttrNamesSum > 1);
            }

            if (allAttrNamesSum > 1)
            {
                CloseOr();
            }
        }

        /// <summary>
        /// Emits (any of the equal columns = value) AND (each previously tried column = ''). The
        /// first tier has no predecessors and emits bare equalities into the surrounding OR.
        /// </summary>
        private void AddImSearchPrioPart(string a_searchValue, List<string> a_attrsOneMustBeEqualToValue, List<string> a_attrsAllMustBeEmpty, bool a_addOr)
        {
            if (a_attrsAllMustBeEmpty != null && a_attrsAllMustBeEmpty.Any())
            {
                OpenAnd();

                if (a_attrsOneMustBeEqualToValue.Count > 1)
                {
                    OpenOr();
                    foreach (var eqAttr in a_attrsOneMustBeEqualToValue)
                    {
                        AddEqual(eqAttr, a_searchValue);
                        AddOr();
                    }
                    CloseOr();
                }
                else
                {
                    AddEqual(a_attrsOneMustBeEqualToValue.First(), a_searchValue);
                }

                AddAnd();

                foreach (var prevAttr in a_attrsAllMustBeEmpty)
                {
                    AddEqual(prevAttr, "");
                    AddAnd();
                }

                CloseAnd();

                if (a_addOr)
                {
                    AddOr();
                }
            }
            else
            {
                foreach (var eqAttr in a_attrsOneMustBeEqualToValue)
                {
                    AddEqual(eqAttr, a_searchValue);
                    if (a_addOr)
                    {
                        AddOr();
                    }
                }
            }
        }

        /// <summary>
        /// Lowercases the value and strips only the first matching prefix, e.g. "SIP:Bob@x" becomes
        /// "bob@x". "sips:" is listed after "sip:", but "sip:" can never be a prefix of "sips:..."
        /// text.
        /// </summary>
        private static string ToLowerAndRemovePrefix(string a_attrValue, string[] a_prefix)
        {
            a_attrValue = a_attrValue.ToLower();

            foreach (string p in a_prefix)
            {
                if (a_attrValue.StartsWith(p))
                {
                    a_attrValue = a_attrValue.Substring(p.Length);
                    break;
                }
            }

            return a_attrValue;
        }
        #endregion

        #region search like part
        /// <summary>
        /// Matches the word at the start of the column or after a space (value% or % value%).
        /// Columns with a CONTAINS index flag use a plain %value% instead.
        /// </summary>
        private bool ProcessSearchTextPartWithLike(string a_searchTextPart, List<string> a_attrNames)
        {
            bool andPushed = false;

            if (string.IsNullOrEmpty(a_searchTextPart) || a_attrNames == null || a_attrNames.Count == 0)
            {
                return true;
            }

            string value1 = a_searchTextPart;
            ArrayList values1 = new ArrayList();
            values1.Add(value1);

            ArrayList values2 = new ArrayList();
            values2.Add(" " + value1);

            var indexedCsMsSqlRepo = m_repository;

            var containsIndexColumns = indexedCsMsSqlRepo.Schema.GetAttributeNames(AttributeFlags.Index);

            foreach (string attrName1 in a_attrNames)
            {
                bool useContains = containsIndexColumns.Contains(attrName1);

                if (!andPushed)
                {
                    // A single contains-flagged column produces one expression, so no OR group is
                    // needed.
                    if (a_attrNames.Count > 1 || !useContains)
                    {
                        andPushed = true;
                        OpenOr();
                    }
                }
                string likeValue = CreateValueForLike(useContains ? null : value1, useContains ? values1 : null, null);
                AddExpression(attrName1, likeValue, LIKE);

                if (!useContains)
                {
                    AddOr();

                    string likeValue2 = CreateValueForLike(null, values2, null);
                    AddExpression(attrName1, likeValue2, LIKE);
                }

                if (a_attrNames.Count > 1)
                {
                    AddOr();
                }
            }

            if (andPushed)
            {
                CloseOr();
            }

            return true;
        }

        /// <summary>
        /// Numeric words are also matched reversed against the hash columns, consistent with the
        /// reverted hash used by the phone search.
        /// </summary>
        private bool ProcessSearchTextPartWithContains(string a_searchTextPart, List<string> a_attrNames)
        {
            if (string.IsNullOrEmpty(a_searchTextPart) || a_attrNames == null || a_attrNames.Count == 0)
            {
                return true;
            }

            bool andPushed = false;
            if (a_searchTextPart.IsNumeric())
            {
                andPushed = true;
                OpenOr();
            }

            AddContainsExpression(a_attrNames, a_searchTextPart);

            if (a_searchTextPart.IsNumeric())
            {
                List<string> attrNamesHashcodes = m_repository.MappedCno2HashColumnNames;
                if (attrNamesHashcodes.Count > 0)
                {
                    AddOr();
                    AddContainsExpression(attrNamesHashcodes, a_searchTextPart.Reverse());
                }
            }

            if (andPushed)
            {
                CloseOr();
            }

            return true;
        }
        #endregion

        #region internal helpers
        /// <summary>
        /// Attribute names are concatenated into the SQL, so only letters, digits and underscores
        /// are accepted; values always go through parameters.
        /// </summary>
        private static bool IsColumnName(string a_attrName)
        {
            return !string.IsNullOrEmpty(a_attrName) && a_attrName.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        private bool AddColumnExpression(string a_attrName, string a_attrValue, string a_operator)
        {
            if (!IsColumnName(a_attrName))
            {
                m_ops.Push(false);
                return true;
            }
            return AddExpression(a_attrName, a_attrValue, a_operator);
        }

        internal bool AddExpression(string a_attrName, string a_attrValue, string a_operator)
        {
            StringBuilder filterString = new StringBuilder();
            filterString.Append(" ");
            filterString.Append(a_attrName);
            filterString.Append(a_operator);
            if (a_attrValue == null)
            {
                a_attrValue = string.Empty;
            }
            SqlParameter param = new SqlParameter();
            param.ParameterName = string.Format("@{0}", CreateParamName(a_attrName));
            param.Value = a_attrValue;
            filterString.Append(param.ParameterName);
            if (LIKE.Equals(a_operator) && m_isAddEscapeToWhere)
            {
                filterString.Append(ESCAPE_SEQUENCE_FOR_WHERE);
            }
            m_parameters.Add(param);
            m_ops.Push(filterString);
            return true;
        }

        /// <summary>
        /// Builds a LIKE pattern: initial%, %middle%..., %final. For example initial "ab", middle
        /// ["c"] and final "d" give "ab%c%d". User wildcards are escaped first.
        /// </summary>
        private string CreateValueForLike(string a_initial, ArrayList a_middle, string a_final)
        {
            StringBuilder expr = new StringBuilder();

            if (!string.IsNullOrEmpty(a_initial))
            {
                a_initial = EscapeWildcardsIfExists(a_initial);
                expr.Append(a_initial);
                expr.Append("%");
            }

            if (a_middle != null && a_middle.Count > 0)
            {
                if (expr.Length == 0)
                    expr.Append("%");

                string middle;
                foreach (string val in a_middle)
                {
                    if (!string.IsNullOrEmpty(val))
                    {
                        middle = EscapeWildcardsIfExists(val);
                        expr.Append(middle);
                        expr.Append("%");
                    }
                }
            }

            if (!string.IsNullOrEmpty(a_final))
            {
                if (expr.Length == 0)
                    expr.Append("%");

                a_final = EscapeWildcardsIfExists(a_final);
                expr.Append(a_final);
            }

            return expr.ToString();
        }

        private string EscapeWildcardsIfExists(string a_searchValue)
        {
            if (ContainsWildcards(a_searchValue))
            {
                return EscapeWildcards(a_searchValue);
            }
            return a_searchValue;
        }

        private bool ContainsWildcards(string a_searchValue)
        {
            return a_searchValue.Any(c => m_likeWildcardsCz.Contains(c));
        }

        /// <summary>
        /// Once any value is escaped, the flag stays set for later LIKE expressions too, including
        /// those in later Create calls. Escaping an unescaped value with ESCAPE '!' leaves the
        /// match unchanged.
        /// </summary>
        private string EscapeWildcards(string a_searchValue)
        {
            m_likeWildcards.ForEach(wildCard =>
            {
                a_searchValue = a_searchValue.Replace(wildCard, ESCAPE_SYMBOL + wildCard);
            });

            m_isAddEscapeToWhere = true;

            return a_searchValue;
        }

        /// <summary>
        /// Picks a unique parameter name per attribute: the first use of "displayname" gives
        /// displayname_1, and a later use after displayname_1 exists gives displayname_2. The
        /// highest matching existing index wins because later parameters overwrite temp.
        /// </summary>
        internal string CreateParamName(string a_name)
        {
            string temp = string.Empty;
            for (int i = 0; i < Parameters.Count; i++)
            {
                //Parametername z.B @displayname_2 wird auseingandergenommen => displayname_2
                //Wenn displayname_2 == name dann ParameterName merken
                if (Parameters[i].ParameterName.Substring((1), Parameters[i].ParameterName.LastIndexOf("_") - 1) == a_name)
                {
                    temp = Parameters[i].ParameterName;
                }
            }
            int z = 1;
            if (String.IsNullOrEmpty(temp))
            {
                return a_name + "_" + z;
            }
            string x = temp.Substring(temp.LastIndexOf("_") + 1);
            if (!String.IsNullOrEmpty(x))
            {
                z = Int32.Parse(x);
                z++;
            }
            return a_name + "_" + z;
        }

        private void AddFuzzyExpression(string a_attrName, string a_attrValue)
        {
            int count = m_ops.Count;
            FuzzyFilterGenerator.AddFuzzyExpression(a_attrName, a_attrValue, this);
            // A generator that adds no expression (value too short or empty, invalid
            // configuration) leaves a never-matching operand, as an unknown attribute does.
            if (m_ops.Count == count)
            {
                m_ops.Push(false);
            }
        }

        private void AddContainsExpression(List<string> a_attrNames, string a_attrValue)
        {
            if (a_attrNames == null || a_attrNames.Count == 0 || string.IsNullOrEmpty(a_attrValue))
            {
                return;
            }

            var containsFilterString = new StringBuilder();
            containsFilterString.Append(" CONTAINS ( ( ");
            {
                bool firstAttr = true;
                foreach (string attrName in a_attrNames)
                {
                    if (!string.IsNullOrWhiteSpace(attrName))
                    {
                        if (firstAttr)
                        {
                            firstAttr = false;
                        }
                        else
                        {
                            containsFilterString.Append(",");
                        }
                        containsFilterString.Append(attrName);
                    }
                }
            }
            var param = new SqlParameter();
            param.SqlDbType = SqlDbType.NVarChar;
            param.ParameterName = "@" + CreateParamName("p");
            // The value is wrapped as a quoted prefix term, e.g. "smi*", so CONTAINS matches words
            // starting with it.
            param.Value = "\"" + a_attrValue + "*\"";
            m_parameters.Add(param);
            containsFilterString.AppendFormat(" ), {0} )", param.ParameterName);

            m_ops.Push(containsFilterString);
        }
        #endregion
    }
}
