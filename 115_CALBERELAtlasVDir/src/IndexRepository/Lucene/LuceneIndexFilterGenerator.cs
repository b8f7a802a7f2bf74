/*
 * Translates an LDAP filter into a Lucene query. It does this as the callback target of
 * BasicFilter.Create, keeping partial queries on a stack. Leaf callbacks map an attribute to an
 * index column through the repository and push a query, or push an empty BooleanQuery when no
 * column exists, so each operand still takes a stack slot. Open calls push an empty BooleanQuery,
 * and each Add call pops the latest operand into the BooleanQuery beneath it, so a composite is
 * complete before its Close call. Extensible matches choose special searches by matching-rule id,
 * and Result pops the finished query and can AND in a fixed term. The stack and the
 * IsPhoneNumberSearch flag belong to the instance, so one instance must not run Create
 * concurrently.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Extensions;
using CALBEREL.Atlas.VDir.Filter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.QueryParsers.Classic;
using Lucene.Net.Search;
using Lucene.Net.Search.Spans;
using Lucene.Net.Util;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Query = global::Lucene.Net.Search.Query;
	internal class LuceneIndexFilterGenerator : IFilterGenerator
	{
        /// <summary>
        /// Supplies the DialParamGuid used to convert phone-number values before they are searched.
        /// </summary>
        private readonly VDAdapterBase m_adapter;
		/// <summary>
		/// Operand stack shared by every callback, by the fuzzy generator (which receives this
		/// instance) and by Result; each Add call reduces the top two entries to one.
		/// </summary>
		private Stack<Query> m_ops = new Stack<Query>();
        /// <summary>
        /// Maps attribute names to index columns per search kind and supplies the column lists, the
        /// analyzer and the virtual directory used below.
        /// </summary>
        private VDIndexRepositoryLuceneBase m_repository;
	    /// <summary>
	    /// Holds the entryID column looked up in the constructor; values for that column skip
	    /// lower-casing.
	    /// </summary>
	    private readonly string m_columnEntryId = "";
        /// <summary>
        /// Set by phone-number extensible matches and reset at the start of each Create, so callers
        /// read it after Create to learn whether the last filter contained one.
        /// </summary>
        public bool IsPhoneNumberSearch { get; private set; }

	    /// <summary>
	    /// When true, phone-number searches go through the fuzzy generator instead of exact term
	    /// queries.
	    /// </summary>
	    private readonly bool m_createFuzzyFilter;
        /// <summary>
        /// Optional term that Result ANDs onto every result; it stays null unless both constructor
        /// arguments are non-empty.
        /// </summary>
        private readonly Query addionalQuery;
        /// <summary>
        /// Created on first use by FuzzyFilterGenerator and reused for the life of this instance.
        /// </summary>
        private LuceneFuzzyFilterGeneratorBase m_fuzzyFilterGenerator = null;

        /// <summary>
        /// Delegates with fuzzy filtering off and no additional term.
        /// </summary>
        public LuceneIndexFilterGenerator(VDAdapterBase a_adapter, VDIndexRepositoryLuceneBase a_repository)
            : this(a_adapter, a_repository, false, null, null)
        {
        }

        /// <summary>
        /// Will generate a Wildcardquery for every equality search against a non searchable column in lucene.
        /// You will get false positives (limit domain etc.).
        /// Please use local sifting after retrieving results;
        /// </summary>
        /// <param name="a_createFuzzyFilter">use fuzzy filter to sift results with the fuzzy domain logic</param>
        /// <param name="a_additionalField">And Jointable for lucene domain optimization (may not improve performance, because Lucene is superfast even for hundreds of thousand of records)</param>
        /// <param name="a_additionalValue">And Jointable for lucene domain optimization (may not improve performance, because Lucene is superfast even for hundreds of thousand of records)</param>
        public LuceneIndexFilterGenerator(VDAdapterBase a_adapter, VDIndexRepositoryLuceneBase a_repository, bool a_createFuzzyFilter, string a_additionalField, string a_additionalValue)
        {
            m_adapter = a_adapter;

            m_repository = a_repository;
            string lColumnName;
            // Looked up once so ConvertToLowerIfNeeded can compare column names directly; if the
            // repository has no such column, the field keeps its initializer.
            if (m_repository.TryGetIndexColumnForDefaultSearch("entryID", out lColumnName))
            {
                m_columnEntryId = lColumnName;
            }
		    m_createFuzzyFilter = a_createFuzzyFilter;
            if (!string.IsNullOrEmpty(a_additionalField) && !string.IsNullOrEmpty(a_additionalValue))
            {
                // Only the value is lower-cased and the field name is used as given, e.g. field
                // "domain" with value "ABC" yields the term domain:abc.
                addionalQuery = new TermQuery(new Term(a_additionalField, a_additionalValue.ToLowerInvariant()));
            }
		    IsPhoneNumberSearch = false;
		}

        public Query Create(RfcFilter a_rfcFilter)
        {
            // reset state
            IsPhoneNumberSearch = false;
            // BasicFilter walks the filter tree and calls back the Open, Add, Close and leaf
            // methods below, which build the query on m_ops.
            BasicFilter.Create(a_rfcFilter, this);

            // Result returns a bool when the stack is empty, so the as-cast makes Create return
            // null for a filter that pushed no query.
            return Result() as Query;
        }

        /// <summary>
        /// The first fuzzy phone-number search builds the generator from the repository's virtual
        /// directory; later calls reuse that instance.
        /// </summary>
        private LuceneFuzzyFilterGeneratorBase FuzzyFilterGenerator => m_fuzzyFilterGenerator
                                                                        ??
                                                                        (m_fuzzyFilterGenerator =
                                                                            LuceneFuzzyFilterGeneratorBase.Create(
                                                                                m_repository.VirtualDirectory));

        #region IFilterGenerator Members

        public bool OpenAnd()
        {
            // Trace for (&(a=1)(b=2)): OpenAnd pushes BQ, a:1 is pushed, and AddAnd pops it into
            // BQ as MUST. b:2 is pushed and folded the same way, which leaves only BQ on the
            // stack.
            AddBooleanQueryToStack();
            return true;
        }

        public bool AddAnd()
        {
            // Operands are folded in as soon as they arrive, so each AND operand must be followed
            // by one AddAnd before the next operand or the close, as the builders in this class
            // do.
            TakeTopAndAddToBooleanQuery(Occur.MUST);
            return true;
        }

        public bool CloseAnd()
        {
            // Nothing to do here: AddAnd already folded every clause into the BooleanQuery, which
            // stays on the stack as the operand of the enclosing operator.
            return true;
        }

        public bool OpenOr()
        {
            AddBooleanQueryToStack();
            return true;
        }

        public bool AddOr()
        {
            // SHOULD clauses in a BooleanQuery without MUST clauses need at least one match, which
            // gives OR semantics.
            TakeTopAndAddToBooleanQuery(Occur.SHOULD);
            return true;
        }

        public bool CloseOr()
        {
            return true;
        }

        public bool OpenNot()
        {
            // The leaf callback pushes the operand above this BooleanQuery, and CloseNot then
            // turns both into a negation.
            AddBooleanQueryToStack();
            return true;
        }

        public bool CloseNot()
        {
            AddCloseNotQueryToStack();
            return true;
        }

        /// <summary>
        /// Unmapped attributes push an empty BooleanQuery, which matches no documents, so that
        /// branch fails while the surrounding operator still finds its operand.
        /// </summary>
        public bool AddEqual(string a_attrName, string a_attrValue)
        {
            string lColumnName;
            if (m_repository.TryGetIndexColumnForDefaultSearch(a_attrName, out lColumnName))
            {
                AddEqualUsingColumn(lColumnName, a_attrValue);
            }
            else
            {
                m_ops.Push(new BooleanQuery());
            }
            return true;
        }

        internal void AddEqualUsingColumn(string a_column, string a_attrValue)
        {
            // The value is not analyzed, so only documents whose indexed term equals the converted
            // value match; e.g. "Smith" looks for "smith" unless the column is the entryID column.
            TermQuery lQuery = new TermQuery(new Term(a_column, ConvertToLowerIfNeeded(a_column, a_attrValue)));
            m_ops.Push(lQuery);
        }

        private string ConvertToLowerIfNeeded(string a_column, string a_attrValue)
        {
            // Column names are compared with ordinal ==, so only the exact entryID column name
            // keeps the value's case.
            if (a_column == m_columnEntryId)
            {
                return a_attrValue;
            }
            return a_attrValue.ToLowerInvariant();
        }

        public bool AddGreaterOrEqual(string a_attrName, string a_attrValue)
        {
            string lColumnName;
            if (m_repository.TryGetIndexColumnForDefaultSearch(a_attrName, out lColumnName))
            {
                // A null upper bound leaves the range open, and both bounds are inclusive.
                // Ordering is by term text, not by number, so with ">=9" the value "10" falls
                // outside while "9a" falls inside.
                var lQuery = TermRangeQuery.NewStringRange(lColumnName, ConvertToLowerIfNeeded(lColumnName, a_attrValue), null, true, true);
                m_ops.Push(lQuery);
            }
            else
            {
                m_ops.Push(new BooleanQuery());
            }
            return true;
        }

        public bool AddLessOrEqual(string a_attrName, string a_attrValue)
        {
            string lColumnName;
            if (m_repository.TryGetIndexColumnForDefaultSearch(a_attrName, out lColumnName))
            {
                // Mirror of AddGreaterOrEqual with an open lower bound; e.g. "<=b" includes "b"
                // and "abc" but not "ba".
                var lQuery = TermRangeQuery.NewStringRange(lColumnName, null, ConvertToLowerIfNeeded(lColumnName, a_attrValue), true, true);
                m_ops.Push(lQuery);
            }
            else
            {
                m_ops.Push(new BooleanQuery());
            }
            return true;
        }

        public bool AddPresent(string a_attrName)
        {
            // Presence of objectClass, in any case, is treated as true for every document, so
            // "(objectClass=*)" returns the whole index.
            if (string.Compare(a_attrName, "objectClass", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                // match all expression
                var lQuery = new MatchAllDocsQuery();
                m_ops.Push(lQuery);
                return true;
            }

            string lColumnName;
            if (m_repository.TryGetIndexColumnForDefaultSearch(a_attrName, out lColumnName))
            {
                // Uses the mapped column as the field; "?*" needs at
                // least one character, so empty values do not count as present.
                WildcardQuery lQuery = new WildcardQuery(new Term(lColumnName, "?*"));
                m_ops.Push(lQuery);
            }
            else
            {
                m_ops.Push(new BooleanQuery());
            }
            return true;
        }

        public bool AddApproximate(string a_attrName, string a_attrValue)
        {
            string lColumnName;
            if (m_repository.TryGetIndexColumnForDefaultSearch(a_attrName, out lColumnName))
            {
                BooleanQuery lQuery = new BooleanQuery();
                // FuzzyQuery's default settings allow up to two edits, so "smyth" also matches
                // "smith".
                FuzzyQuery lFuzzyQuery = new FuzzyQuery(new Term(lColumnName, ConvertToLowerIfNeeded(lColumnName, a_attrValue)));
                // A lone SHOULD clause must match, so the wrapper behaves like the fuzzy query
                // itself.
                lQuery.Add(lFuzzyQuery, Occur.SHOULD);
                m_ops.Push(lQuery);
            }
            else
            {
                m_ops.Push(new BooleanQuery());
            }
            return true;
        }

        public bool AddSubstring(string a_attrName, string a_initial, ArrayList a_middle, string a_final)
        {
            string lColumnName;
            if (m_repository.TryGetIndexColumnForDefaultSearch(a_attrName, out lColumnName))
            {
                // Example: initial "Sm", middle ["i"] and final "th" give "sm*i*th"; with only a
                // final "th" the pattern is "*th".
                string lLikeValue = CreateValueForLike(lColumnName, a_initial, a_middle, a_final); 

                WildcardQuery lQuery = new WildcardQuery(new Term(lColumnName, lLikeValue));
                m_ops.Push(lQuery);
            }
            else
            {
                m_ops.Push(new BooleanQuery());
            }
            return true;
        }

        

        /// <summary>
        /// Each piece is escaped so query-syntax characters in the value stay literal, and the
        /// pieces are joined by '*'. A '*' always follows the initial part, or leads when there is
        /// none, and null or empty middle entries are skipped. No '*' follows the final part, so
        /// without a final the pattern ends in '*': initial "ab" alone gives "ab*".
        /// </summary>
        private string CreateValueForLike(string a_columnName, string a_initial, ArrayList a_middle, string a_final)
        {
            StringBuilder lValue = new StringBuilder();
            if (!String.IsNullOrEmpty(a_initial))
            {
                lValue.Append(QueryParserBase.Escape(ConvertToLowerIfNeeded(a_columnName, a_initial)));
                lValue.Append("*");
            }
            else
            {
                lValue.Append("*");
            }

            if (a_middle != null && a_middle.Count > 0)
            {
                foreach (string lValueMiddle in a_middle)
                {
                    if (!String.IsNullOrEmpty(lValueMiddle))
                    {
                        lValue.Append(QueryParserBase.Escape(ConvertToLowerIfNeeded(a_columnName, lValueMiddle)));
                        lValue.Append("*");
                    }
                }
            }


            if (!String.IsNullOrEmpty(a_final))
            {
                lValue.Append(QueryParserBase.Escape(ConvertToLowerIfNeeded(a_columnName, a_final)));
            }

            return lValue.ToString();
        }

        public bool AddExtensibleMatch(string a_matchingRuleId, string a_attrName, string a_attrValue, bool a_useDNMatching)
        {
            // Each listed rule id leads to one special builder or pushes a query directly; any
            // other id reaches the default branch.
            switch (a_matchingRuleId)
            {
                case "1.3.6.1.4.1.453.33.333":
                    {
                        // transform attrValue (phone number cno hashcode)
                        AddPhoneNumberSearch(a_attrName, a_attrValue);
                        break;
                    }
                case "1.3.6.1.4.1.453.33.334":
                    {
                        AddFullTextSearch(a_attrName, a_attrValue);
                        break;
                    }
                case "1.3.6.1.4.1.453.33.337":
                    {
                        AddXmppSearch(a_attrValue);
                        break;
                    }
                case "1.3.6.1.4.1.453.33.338":
                    {
                        AddSipSearch(a_attrValue);
                        break;
                    }
                case "1.3.6.1.4.1.453.33.339":
                    {
                        AddEmailSearch(a_attrValue);
                        break;
                    }
                case "1.3.6.1.4.1.453.33.340":
                    {
                        AddImSearch(a_attrValue);
                        break;
                    }
                case "1.3.6.1.4.1.453.33.335":
                    {
                        // This rule ignores name and value and matches every document.
                        var lQuery = new MatchAllDocsQuery();
                        m_ops.Push(lQuery);
                        break;
                    }
                default:
                {
                    if (string.IsNullOrWhiteSpace(a_attrName))
                    {
                        // ignore invalid wildcard search
                        m_ops.Push(new BooleanQuery());
                    }
                    else
                    {
                        // Any other rule id is handled as a plain equality match on the attribute.
                        AddEqual(a_attrName, a_attrValue);
                    }
                    break;
                }
            }
            
            return true;
        }

        private void AddPhoneNumberSearch(string a_attrName, string a_attrValue)
        {
            // The flag is set and the value converted before any column lookup, so both happen
            // even when no phone column is found.
            IsPhoneNumberSearch = true;
            
            // create hashcode for search
            // attr value can either be a phone number which has to be converted or already a hashcode!
            a_attrValue = VDTelephonyServices.Cno2HashcodeReverted(m_adapter.DialParamGuid, a_attrValue);
            
            string lColumnName;
            // A named attribute searches only its own phone column; without a name, every
            // phone-number column is searched.
            if (!string.IsNullOrEmpty(a_attrName))
            {
                if (m_repository.TryGetIndexColumnForPhoneNumberSearch(a_attrName, out lColumnName))
                {
                    if (m_createFuzzyFilter)
                    {
                        AddFuzzyExpressionUsingColumn(lColumnName, a_attrValue);
                    }
                    else
                    {
                        AddEqualUsingColumn(lColumnName, a_attrValue);
                    }
                }
                else
                {
                    m_ops.Push(new BooleanQuery());
                }
            }
            else
            {
                // all phone number search columns
                IReadOnlyList<string> lPhoneNumberSearchColumns = m_repository.AllIndexColumnsForPhoneNumberSearch;
                // Several columns are ORed through the same OpenOr/AddOr protocol the filter
                // callbacks use. A single column is pushed bare, since a one-clause wrapper would
                // add nothing.
                if (lPhoneNumberSearchColumns.Count > 1)
                {
                    OpenOr();
                    foreach (string lColumn in lPhoneNumberSearchColumns)
                    {
                        if (m_createFuzzyFilter)
                        {
                            AddFuzzyExpressionUsingColumn(lColumn, a_attrValue);
                        }
                        else
                        {
                            AddEqualUsingColumn(lColumn, a_attrValue);
                        }
                        AddOr();
                    }
                    CloseOr();
                }
                else if (lPhoneNumberSearchColumns.Count == 1)
                {
                    if (m_createFuzzyFilter)
                    {
                        AddFuzzyExpressionUsingColumn(lPhoneNumberSearchColumns.First(), a_attrValue);
                    }
                    else
                    {
                        AddEqualUsingColumn(lPhoneNumberSearchColumns.First(), a_attrValue);
                    }
                }
                else
                {
                    // ignore expression
                    m_ops.Push(new BooleanQuery());
                }
            }
        }

        private void AddFullTextSearch(string a_attrName, string a_attrValue)
        {
            // Trace: "Smith, -John" over columns A and B splits into "Smith" and "-John". The
            // first becomes a MUST clause for the prefix Smith* on A or B, and the second a
            // MUST_NOT clause for John*.
            List<string> lColumnNames = new List<string>();

            string lColumnFound;
            if (!string.IsNullOrEmpty(a_attrName))
            {
                if (m_repository.TryGetIndexColumnForFullTextSearch(a_attrName, out lColumnFound))
                {
                    lColumnNames.Add(lColumnFound);
                }
            }
            else
            {
                lColumnNames.AddRange(m_repository.AllIndexColumnsForFullTextSearch);
            }

            // Without a column, the branch pushes an empty BooleanQuery and so matches nothing.
            if (lColumnNames.Count == 0)
            {
                m_ops.Push(new BooleanQuery());
                return;
            }

            char[] lWhiteSpace = new char[] { ' ', ',' };
            // Spaces and commas both separate terms, and RemoveEmptyEntries drops the gaps from
            // repeated separators, so "a,,b" gives two terms.
            String[] lSplittedValue = a_attrValue.Trim().Split(lWhiteSpace, StringSplitOptions.RemoveEmptyEntries);

            BooleanQuery lBaseQuery = new BooleanQuery();

            // One analyzer serves every parser built in this call.
            Analyzer lWhitespaceLowercaseAnalyzer = m_repository.CreateAnalyzer();

            foreach (string lCurrentSplittedItem in lSplittedValue)
            {
                bool lIsMustNot = lCurrentSplittedItem.StartsWith("-");
                // A leading minus turns the term into an exclusion; only the first character is
                // stripped, so "--x" excludes "-x".
                string lFinalSearchTerm = lIsMustNot ? lCurrentSplittedItem.Substring(1) : lCurrentSplittedItem;
                // Escaping keeps query syntax in the user's term literal, so only the appended '*'
                // acts as a wildcard.
                lFinalSearchTerm = QueryParserBase.Escape(lFinalSearchTerm);

                // The multi-field parser joins the per-column clauses with SHOULD, so the term may
                // match in any listed column.
                MultiFieldQueryParser lParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, lColumnNames.ToArray(), lWhitespaceLowercaseAnalyzer);
                var lSearchClauseForCurrentTerm = lParser.Parse(lFinalSearchTerm + "*");

                if (lCurrentSplittedItem.IsNumeric()) // check for phone number
                {
                    // fulltext search on phone numbers
                    // eg. +3637 needs to also match +3663737
                    // reversing strings is also not possible, because Field Content gets reversed by something in the TokenStream (which we don't know, and couldn't similate for the QueryParser)
                    // So we have to use wildcard querys OR'ed with the regular querys
                    // But the Fuzzy Filter (next step after Lucene Search) would use the reverse or eighter way each.
                    // But this returns false positives (because of Levenstein distance = 2 with big numbers even)
                    // AND this returns real postives which were not in the domain at the beginning!!! 
                    // But that is more or less a good thing:
                    // User searches for ATLAS.1533 and will ALSO get ATLAS.15336.... This is a plus and doesn't really hurt!!!
                    // So give the Fuzzy filter a reversed string AND a non reversed string to sift.

                    BooleanQuery lInnerQuery = new BooleanQuery();

                    MultiFieldQueryParser lPhoneNumberSearchParser = new MultiFieldQueryParser(LuceneVersion.LUCENE_48, m_repository.AllIndexColumnsForPhoneNumberSearch.ToArray(), lWhitespaceLowercaseAnalyzer);
                    // Example: "1533" yields "1533*" on the full-text columns OR "3351*" on the
                    // phone-number columns. The pair is added below as one clause, so a leading
                    // minus excludes both.
                    var lWildcardSearchClauseForCurrentTermReverse = lPhoneNumberSearchParser.Parse(lFinalSearchTerm.Reverse() + "*");

                    lInnerQuery.Add(lSearchClauseForCurrentTerm, Occur.SHOULD); // contains
                    lInnerQuery.Add(lWildcardSearchClauseForCurrentTermReverse, Occur.SHOULD); // ends with

                    lBaseQuery.Add(lInnerQuery, lIsMustNot ? Occur.MUST_NOT : Occur.MUST);
                }
                else
                {
                    lBaseQuery.Add(lSearchClauseForCurrentTerm, lIsMustNot ? Occur.MUST_NOT : Occur.MUST);
                }

              

            }
            // Each term contributed one MUST or MUST_NOT clause; input with no terms pushes an
            // empty BooleanQuery.
            m_ops.Push(lBaseQuery);
        }


        private void AddXmppSearch(string a_attrValue)
        {
            // An empty value pushes a never-matching query, like the no-column case, so the
            // stack stays balanced.
            if (string.IsNullOrEmpty(a_attrValue))
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
                return;
            }
            // Example: " XMPP:Alice " becomes "alice".
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, "xmpp:");

            IReadOnlyList<string> lXmppSearchColumn = m_repository.AllIndexColumnsForXmppSearch;
            // Several columns are ORed, one column is pushed bare and none pushes an empty
            // BooleanQuery, so every path leaves one query on the stack.
            if (lXmppSearchColumn.Count > 1)
            {
                OpenOr();
                foreach (string lColumn in lXmppSearchColumn)
                {
                    AddEqualUsingColumn(lColumn, a_attrValue);
                    AddOr();
                }
                CloseOr();
            }
            else if (lXmppSearchColumn.Count == 1)
            {
                AddEqualUsingColumn(lXmppSearchColumn.First(), a_attrValue);
            }
            else
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
            }
        }

        private void AddSipSearch(string a_attrValue)
        {
            if (string.IsNullOrEmpty(a_attrValue))
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
                return;
            }
            // Example: "SIP:Bob" becomes "bob"; the column handling matches AddXmppSearch.
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, "sip:");

            IReadOnlyList<string> lSipSearchColumn = m_repository.AllIndexColumnsForSipSearch;
            if (lSipSearchColumn.Count > 1)
            {
                OpenOr();
                foreach (string lColumn in lSipSearchColumn)
                {
                    AddEqualUsingColumn(lColumn, a_attrValue);
                    AddOr();
                }
                CloseOr();
            }
            else if (lSipSearchColumn.Count == 1)
            {
                AddEqualUsingColumn(lSipSearchColumn.First(), a_attrValue);
            }
            else
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
            }
        }

        private void AddEmailSearch(string a_attrValue)
        {
            if (string.IsNullOrEmpty(a_attrValue))
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
                return;
            }
            // The "mailto:" prefix is removed the same way, and the column handling matches
            // AddXmppSearch.
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, "mailto:");

            IReadOnlyList<string> lEmailSearchColumn = m_repository.AllIndexColumnsForEmailSearch;
            if (lEmailSearchColumn.Count > 1)
            {
                OpenOr();
                foreach (string lColumn in lEmailSearchColumn)
                {
                    AddEqualUsingColumn(lColumn, a_attrValue);
                    AddOr();
                }
                CloseOr();
            }
            else if (lEmailSearchColumn.Count == 1)
            {
                AddEqualUsingColumn(lEmailSearchColumn.First(), a_attrValue);
            }
            else
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
            }
        }

        private void AddImSearch(string a_attrValue)
        {
            if (string.IsNullOrEmpty(a_attrValue))
            {
                // ignore expression
                m_ops.Push(new BooleanQuery());
                return;
            }
            // Only the first matching prefix is removed; "sips:" needs its own entry because
            // "sips:x" does not start with "sip:".
            a_attrValue = ToLowerAndRemovePrefix(a_attrValue, new[] { "sip:", "xmpp:", "mailto:", "sips:" });

            IReadOnlyList<string> columnNames = m_repository.AllIndexColumnsForImSearch;
            // Each protocol's column list is narrowed to the IM columns, keeping that protocol's
            // order.
            List<string> lSipSearchColumn = m_repository.AllIndexColumnsForSipSearch.Where(n => columnNames.Contains(n)).ToList();
            List<string> lEmailSearchColumn = m_repository.AllIndexColumnsForEmailSearch.Where(n => columnNames.Contains(n)).ToList();
            List<string> columnNamesXmppHigh = new List<string>();
            string xmppAddressColumn;
            // The xmppAddress column comes from the XMPP mapping without checking the IM list, and
            // it is then removed from the remaining XMPP columns so it is not searched twice.
            if (m_repository.TryGetIndexColumnForXmppSearch("xmppAddress", out xmppAddressColumn))
            {
                columnNamesXmppHigh.Add(xmppAddressColumn);
            }
            List<string> lXmppSearchColumn = m_repository.AllIndexColumnsForXmppSearch.Where(n => columnNames.Contains(n) && !columnNamesXmppHigh.Contains(n)).ToList();
            int count = columnNamesXmppHigh.Count + lSipSearchColumn.Count + lXmppSearchColumn.Count + lEmailSearchColumn.Count;
            if (count == 0)
            {
                m_ops.Push(new BooleanQuery());
                return;
            }
            // With a single column, that one equality query is pushed bare, without an OR wrapper.
            if (count > 1)
            {
                OpenOr();
            }
            // Priority chain: with xmppAddress column X, SIP column S and email column E (count
            // 3), the result is X=v OR (S=v AND X="") OR (E=v AND X="" AND S=""). A lower group
            // therefore matches only when every higher column holds the empty term.
            List<string> columnsAllMustBeEmpty = new List<string>();
            if (columnNamesXmppHigh.Any())
            {
                AddImSearchPrioPart(a_attrValue, columnNamesXmppHigh, columnsAllMustBeEmpty, count > 1);
                columnsAllMustBeEmpty.AddRange(columnNamesXmppHigh);
            }
            if (lSipSearchColumn.Any())
            {
                AddImSearchPrioPart(a_attrValue, lSipSearchColumn, columnsAllMustBeEmpty, count > 1);
                columnsAllMustBeEmpty.AddRange(lSipSearchColumn);
            }
            if (lXmppSearchColumn.Any())
            {
                AddImSearchPrioPart(a_attrValue, lXmppSearchColumn, columnsAllMustBeEmpty, count > 1);
                columnsAllMustBeEmpty.AddRange(lXmppSearchColumn);
            }
            if (lEmailSearchColumn.Any())
            {
                // The email group is last, so its columns are never added to the must-be-empty
                // list.
                AddImSearchPrioPart(a_attrValue, lEmailSearchColumn, columnsAllMustBeEmpty, count > 1);
            }
            if (count > 1)
            {
                CloseOr();
            }
        }

        /// <summary>
        /// Optimizes IM Matching querys by giving a preference to high prio columns
        /// </summary>
        /// <param name="a_searchValue">The search value</param>
        /// <param name="a_columnsOneMustBeEqualToValue">The column which one must match the search value</param>
        /// <param name="a_columnsAllMustBeEmpty">Columnnames which must all be empty</param>
        /// <param name="a_addOr">Add OR clause</param>
        private void AddImSearchPrioPart(string a_searchValue, List<string> a_columnsOneMustBeEqualToValue, List<string> a_columnsAllMustBeEmpty, bool a_addOr)
        {
            // When higher-priority columns exist, this group becomes its own AND clause, so the
            // outer OR receives it as a single operand.
            if (a_columnsAllMustBeEmpty != null && a_columnsAllMustBeEmpty.Any())
            {
                OpenAnd();
                {
                    if (a_columnsOneMustBeEqualToValue.Count > 1)
                    {
                        OpenOr();
                        foreach (string a_columnName in a_columnsOneMustBeEqualToValue)
                        {
                            AddEqualUsingColumn(a_columnName, a_searchValue);
                            AddOr();
                        }
                        CloseOr();
                    }
                    else
                    {
                        AddEqualUsingColumn(a_columnsOneMustBeEqualToValue.First(), a_searchValue);
                    }
                    // The value match, a single query or an OR over the group, is folded in as
                    // MUST, and then each earlier column is required to equal the empty term.
                    AddAnd();
                    foreach (string a_columnName in a_columnsAllMustBeEmpty)
                    {
                        AddEqualUsingColumn(a_columnName, "");
                        AddAnd();
                    }
                }
                CloseAnd();
                // a_addOr is true whenever count > 1, which is exactly when AddImSearch opened an
                // OR.
                if (a_addOr)
                {
                    AddOr();
                }
            }
            else
            {
                // Top group: each column is pushed and ORed straight into the caller's OR. a_addOr
                // is false only when count is 1, and then this loop pushes a single query.
                foreach (string a_columnName in a_columnsOneMustBeEqualToValue)
                {
                    AddEqualUsingColumn(a_columnName, a_searchValue);
                    if (a_addOr)
                    {
                        AddOr();
                    }
                }
            }
        }

        private static string ToLowerAndRemovePrefix(string a_attrValue, params string[] a_prefix)
        {
            // Lower-casing and trimming first lets prefixes match in any case despite leading
            // spaces. The second trim removes spaces after the prefix, so "Mailto: X" gives "x".
            a_attrValue = a_attrValue.ToLowerInvariant().Trim();
            foreach (string lPrefix in a_prefix)
            {
                if (a_attrValue.StartsWith(lPrefix))
                {
                    a_attrValue = a_attrValue.Substring(lPrefix.Length);
                    break;
                }
            }
            return a_attrValue.Trim();
        }

        private void AddCloseNotQueryToStack()
        {
            // implementation is the same as http://lucene.apache.org/core/4_4_0/queryparser/org/apache/lucene/queryparser/xml/FilterBuilder.html
            // Lucene uses filterbuilder to filter after the actual search with filter type not (http://lucene.apache.org/core/4_4_0/queries/org/apache/lucene/queries/FilterClause.html)
            // I'm using a boolean query. No real difference in performance, I assume...
            // Lucene always constructs all queries and only evaluates it when actually used!!!

            Query lFilter = m_ops.Pop();
            if (lFilter != null)
            {
                Query lQuery = lFilter;
                // The entry below is the BooleanQuery pushed by OpenNot.
                if (m_ops.Count > 0)
                {
                    lFilter = m_ops.Pop();
                    if (lFilter is BooleanQuery)
                    {
                        BooleanQuery lFilterBaseQuery = (BooleanQuery)lFilter;
                        // Lucene matches nothing for a BooleanQuery holding only MUST_NOT clauses,
                        // so MatchAllDocs supplies the set to subtract from; (!(a=1)) becomes +*:*
                        // -a:1.
                        lFilterBaseQuery.Add(new MatchAllDocsQuery(), Occur.MUST);
                        lFilterBaseQuery.Add(lQuery, Occur.MUST_NOT);

                        m_ops.Push(lFilterBaseQuery);
                    }
                }
            }
        }
        #endregion

        internal void AddBooleanQueryToStack()
        {
            m_ops.Push(new BooleanQuery());
        }

        private void TakeTopAndAddToBooleanQuery(Occur occur)
        {
            // Reduces the top two entries to one: the operand is popped and added with the given
            // occur to the BooleanQuery under it, which is pushed back.
            Query lFilter = m_ops.Pop();
            if (lFilter != null)
            {
                Query lQuery = lFilter;
                if (m_ops.Count > 0)
                {
                    lFilter = m_ops.Pop();
                    if (lFilter is BooleanQuery)
                    {
                        BooleanQuery lFilterBaseQuery = (BooleanQuery)lFilter;
                        lFilterBaseQuery.Add(lQuery, occur);

                        m_ops.Push(lFilterBaseQuery);
                    }
                }
            }
        }

        private void AddFuzzyExpressionUsingColumn(string a_columnName, string a_attrValue)
        {
            // Comparing the count before and after the call detects whether the fuzzy generator
            // pushed anything.
            int lCount = m_ops.Count;
            FuzzyFilterGenerator.AddFuzzyExpression(a_columnName, a_attrValue, this);
            // A generator that adds no query (value too short or empty, invalid configuration)
            // leaves a never-matching query, so the operator around it finds its operand.
            if (m_ops.Count == lCount)
            {
                AddBooleanQueryToStack();
            }
        }

        internal void AddWildcardUsingColumn(string a_columnName, string a_attrValue)
        {
            // Unlike AddEqualUsingColumn, this builds a WildcardQuery from the unescaped value, so
            // '*' and '?' in it act as wildcards.
            WildcardQuery lQuery = new WildcardQuery(new Term(a_columnName, ConvertToLowerIfNeeded(a_columnName, a_attrValue)));
            m_ops.Push(lQuery);
        }

        private object Result()
        {
            if (m_ops.Count == 0)
            {
                return true;
            }

            Query filter = m_ops.Pop();

            if (addionalQuery != null)
            {
                // The extra term is ANDed through the same stack protocol: filter and term are
                // each pushed and folded in as MUST, and the new BooleanQuery is popped. With
                // "domain"/"ABC", the result is +filter +domain:abc.
                OpenAnd();
                m_ops.Push(filter);
                AddAnd();
                m_ops.Push(addionalQuery);
                AddAnd();
                CloseAnd();

                filter = m_ops.Pop();
            }

            return filter;
        }
    }
}
