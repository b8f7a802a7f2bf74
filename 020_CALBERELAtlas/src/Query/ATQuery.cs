/*
 * Holds one directory search request: an optional filter tree of IATQueryElement nodes, a sort
 * order, requested attributes, caller identity, size and time limits, search modifiers, a client
 * id and a base DN, where null means the root. The base DN has no setter and is built only by the
 * SetBaseDN2 methods, which fall back to null on empty or unmatched input. ToString runs the
 * private Filter2StringVisitor over the filter tree to get readable text. Clone builds a fresh
 * query and copies the filter and sort trees through the Clone method of each node.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace CALBEREL.Atlas.Query
{
    [Serializable]
    public class ATQuery : IATQueryElement
    {
        #region c'tors
        /// <summary>
        /// Starts arrays and strings as empty rather than null, the user GUID as ATGuid.EmptyGuid()
        /// and both limits at zero; Filter and BaseDN stay null until set.
        /// </summary>
        public ATQuery ()
        {
            Attributes      = new string[0];
            m_userSID       = string.Empty;
            UserGuid        = ATGuid.EmptyGuid();
            SizeLimit       = 0;
            TimeLimit       = 0;
            SearchModifiers = new string[0];
            ClientId        = string.Empty;
        }
        #endregion

        #region Sorting
        /// <summary>
        /// Null assignments are ignored, and the field starts as an empty collection, so the getter
        /// never returns null and GetSortingElements can call through it without a check.
        /// </summary>
        public ATQueryOrderElementCollection Sorting
        {
            get { return m_orderBy; }
            set
            {
                if (value != null)
                    m_orderBy = value;
            }
        }

        public StringCollection GetSortingElements()
        {
            return Sorting.GetSortingElements();
        }
        #endregion

        #region Filter
        /// <summary>
        /// May be null; ToString then shows the filter as &lt;null&gt;, and Clone leaves the copy's
        /// filter null.
        /// </summary>
        public IATQueryElement Filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }
        #endregion

        #region Attributes
        public string[] Attributes { get; set; }
        #endregion

        #region UserSID
        /// <summary>
        /// Null and empty input are both stored as string.Empty, so the getter never returns null.
        /// </summary>
        public string UserSID
        {
            get { return m_userSID; }
            set { m_userSID = (!string.IsNullOrEmpty(value)) ? value : string.Empty; }
        }

        public ATGuid UserGuid { get; set; }
        #endregion

        #region BaseDN methods
        /// <summary>
        /// Null stands for the root; with no setter, the value changes only through the SetBaseDN2
        /// methods below or through Clone.
        /// </summary>
        public string BaseDN
        {
            get { return m_baseDN; }
        }

        public void SetBaseDN2Root()
        {
            m_baseDN = null;
        }

        /// <summary>
        /// Wraps the name as one component, e.g. A gives adapter=A; a null or empty name resets to
        /// the root.
        /// </summary>
        public void SetBaseDN2Adapter(string a_adapterName)
        {
            m_baseDN = String.IsNullOrEmpty(a_adapterName) ? null : String.Format("adapter={0}", a_adapterName);
        }

        /// <summary>
        /// Trims an adapter DN down to its adapter part by cutting at the first ,vdir=, e.g.
        /// adapter=A,vdir=V gives adapter=A.
        /// </summary>
        public void SetBaseDN2AdapterDN(string a_adapterDN)
        {
            int posAdapter;
            int posVdir;

            if( string.IsNullOrEmpty(a_adapterDN) )
            {
                m_baseDN = null;
                return;
            }

            posAdapter  = a_adapterDN.IndexOf("adapter=");
            posVdir     = a_adapterDN.IndexOf(",vdir=");

            // The DN must start exactly with adapter= and contain ,vdir= after position 0; any
            // other shape, e.g. x,adapter=A,vdir=V where adapter= sits at index 2, resets to the
            // root instead of throwing.
            if( posAdapter != 0 || posVdir <= 0 )
            {
                m_baseDN = null;
                return;
            }

            m_baseDN = a_adapterDN.Substring(0, posVdir);
        }

        /// <summary>
        /// Keeps everything before the first ,vdir=, so both the entry part and the adapter part
        /// survive, e.g. entryID=7,adapter=A,vdir=V gives entryID=7,adapter=A.
        /// </summary>
        public void SetBaseDN2ContactDN(string a_contactDN)
        {
            int posEntryId;
            int posAdapter;
            int posVdir;

            if( string.IsNullOrEmpty(a_contactDN) )
            {
                m_baseDN = null;
                return;
            }

            posEntryId  = a_contactDN.IndexOf("entryID=");
            posAdapter  = a_contactDN.IndexOf("adapter=");
            posVdir     = a_contactDN.IndexOf(",vdir=");

            // Requires entryID= at the very start and both adapter= and ,vdir= later in the
            // string; if any test fails, the base resets to the root.
            if( posEntryId != 0 || posAdapter <= 0 || posVdir <= 0 )
            {
                m_baseDN = null;
                return;
            }

            m_baseDN = a_contactDN.Substring(0, posVdir);
        }

        /// <summary>
        /// Builds a class= component from the categories; the collection must not be null, because
        /// Count is read before anything else.
        /// </summary>
        public void SetBaseDN2Category(StringCollection a_categories)
        {
            bool    bFirst = true;

            // No categories resets to the root, and so does a single empty category; with two or
            // more categories, empty entries are kept as they are.
            if( a_categories.Count == 0 )
            {
                m_baseDN = null;
            }
            else if( a_categories.Count == 1 )
            {
                m_baseDN = String.IsNullOrEmpty(a_categories[0]) ? null : String.Format("class={0}", a_categories[0]);
            }
            else
            {
                // Joins several categories into one value, e.g. a, b, c gives class=a\, b\, c;
                // under DN escaping, the backslash keeps each comma from starting a new component.
                m_baseDN = "class=";
                foreach( string category in a_categories )
                {
                    if (bFirst)
                    {
                        m_baseDN += category;
                        bFirst = false;
                    }
                    else
                    {
                        m_baseDN = m_baseDN + "\\, " + category;
                    }
                }
            }
        }
        #endregion

        #region SizeLimit
        public int SizeLimit { get; set; }
        #endregion

        #region TimeLimit
        public int TimeLimit { get; set; }
        #endregion

        #region SearchModifiers
        public string[] SearchModifiers { get; set; }
        #endregion

        #region Client Id
        /// <summary>
        /// Null is stored as string.Empty; the constructor assigns through this setter, so the
        /// backing field does not stay null.
        /// </summary>
        public string ClientId
        {
            get { return m_clientId; }
            set { m_clientId = value ?? string.Empty; }
        }
        #endregion

        #region IATQueryElement implementation
        /// <summary>
        /// Builds a one-line diagnostic summary of every setting; null arrays print as the word
        /// null, and the filter text comes from GetFilterAsString, so a failing visit still yields
        /// a string.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        public override String ToString()
        {
            return string.Format("ATQuery (Filter = [{0}], SearchModifiers = [{1}], BaseDn = {2}, TimeLimit = {3}, SizeLimit = {4}, ClientId = {5},  UserGuid = {6}, UserSid = {7}, Attributes = [{8}], Sorting = [{9}] )",
                                GetFilterAsString(),
                                (SearchModifiers != null) ? String.Join(",", SearchModifiers) : "null",
                                BaseDN,
                                TimeLimit,
                                SizeLimit,
                                ClientId,
                                UserGuid,
                                UserSID,
                                (Attributes != null) ? String.Join(",", Attributes) : "null",
                                (Sorting != null) ? String.Join(",", new object[] {GetSortingElements()}) : "null");
        }

        /// <summary>
        /// Runs a new Filter2StringVisitor from the query root; any exception thrown while visiting
        /// is swallowed and replaced by a fixed marker text, so ToString does not fail because of
        /// the filter.
        /// </summary>
        private String GetFilterAsString()
        {
            try
            {
                var visitor = new Filter2StringVisitor();
                ReceiveVisitor(visitor);
                return visitor.Filter;
            }
            catch
            {
                return "<execption in Filter2String>";
            }
        }

        /// <summary>
        /// Entry point of the visitor pattern for the whole query: the visitor receives the query
        /// itself and decides whether to go down into Filter, as Filter2StringVisitor does.
        /// </summary>
        public void ReceiveVisitor(IATQueryVisitor a_visitor)
        {
            a_visitor.VisitATQuery(this);
        }

        /// <summary>
        /// Starts from a default-constructed query, so any property that is null here keeps the
        /// constructor default in the copy; the filter, sort order and attribute array are copied
        /// through their own Clone methods.
        /// </summary>
        public object Clone()
        {
            var q = new ATQuery();

            if (Filter != null)
                q.Filter = (IATQueryElement) Filter.Clone();

            if (Sorting != null)
                q.Sorting = (ATQueryOrderElementCollection) Sorting.Clone();

            if (Attributes != null)
                q.Attributes = (string[]) Attributes.Clone();

            q.UserSID = UserSID;
            q.UserGuid = UserGuid;
            // BaseDN has no setter, so the field is copied directly.
            q.m_baseDN = m_baseDN;
            q.SizeLimit = SizeLimit;
            q.TimeLimit = TimeLimit;

            if (SearchModifiers != null)
                q.SearchModifiers = SearchModifiers;

            q.ClientId = ClientId;

            return q;
        }
        #endregion

        #region Filter2StringVisitor implementation
        /// <summary>
        /// reverse engineering visitor for the Filter objects. Resulting string will not be
        /// compatible with LDAP but is just for diagnostic purposes
        /// </summary>
        private class Filter2StringVisitor : IATQueryVisitor
        {
            public string Filter
            {
                get { return m_filterBuilder.ToString(); }
            }

            /// <summary>
            /// Writes &lt;null&gt; for a missing filter; otherwise it hands itself to the filter
            /// root, which calls back into the matching Visit method.
            /// </summary>
            public void VisitATQuery(ATQuery a_query)
            {
                if (a_query.Filter == null)
                {
                    m_filterBuilder.Append("<null>");
                    return;
                }

                a_query.Filter.ReceiveVisitor(this);
            }

            /// <summary>
            /// Renders an AND node: no operands give a marker, one operand is written bare, and two
            /// or more are joined inside one pair of parentheses.
            /// </summary>
            public void VisitATQueryElementAnd(ATQueryElementAnd a_and)
            {
                if (a_and.Operands.Count == 0)
                {
                    m_filterBuilder.Append("<empty and>");
                    return;
                }

                // We don't always add the AND statement, because THAT DOES NOT WORK with
                // all providers (i.e. Exchange)
                if (a_and.Operands.Count == 1)
                {
                    a_and.Operands[0].ReceiveVisitor(this);
                    return;
                }

                // Example: the operands Equal(cn, x) and Present(mail) render as ((cn==x) AND (is
                // mail present)).
                m_filterBuilder.Append("(");
                for (int i = 0; i < a_and.Operands.Count; i++)
                {
                    if (i != 0)
                        m_filterBuilder.Append(" AND ");

                    a_and.Operands[i].ReceiveVisitor(this);
                }

                m_filterBuilder.Append(")");
            }

            public void VisitATQueryElementEmailAddress(ATQueryElementEmailAddress a_emailAddress)
            {
                m_filterBuilder.AppendFormat("({0} _email_ {1})", a_emailAddress.Attribute ?? "null",
                                             a_emailAddress.EmailAddress);
            }

            public void VisitATQueryElementEqual(ATQueryElementEqual a_equal)
            {
                m_filterBuilder.AppendFormat("({0}=={1})", a_equal.Attribute ?? "null", a_equal.Value);
            }

            public void VisitATQueryElementFullTextSearch(ATQueryElementFullTextSearch a_fullTextSearch)
            {
                m_filterBuilder.AppendFormat("({0} _fulltext_ {1})", a_fullTextSearch.Attribute ?? "null", a_fullTextSearch.Value);
            }

            public void VisitATQueryElementGreater(ATQueryElementGreater a_greaterOrEqual)
            {
                m_filterBuilder.AppendFormat("({0}>{1})", a_greaterOrEqual.Attribute ?? "null", a_greaterOrEqual.Value);
            }

            public void VisitATQueryElementGreaterOrEqual(ATQueryElementGreaterOrEqual a_greaterOrEqual)
            {
                m_filterBuilder.AppendFormat("({0}>={1})", a_greaterOrEqual.Attribute ?? "null", a_greaterOrEqual.Value);
            }

            public void VisitATQueryElementHasDocumentReference(ATQueryElementHasDocumentReference a_docRef)
            {
                m_filterBuilder.AppendFormat("({0} _docRef_ {1})", a_docRef.Attribute ?? "null", a_docRef.Value);
            }

            public void VisitATQueryElementHasOwnDocumentReference(ATQueryElementHasOwnDocumentReference a_docRef)
            {
                m_filterBuilder.AppendFormat("({0} _ownDocRef_ {1})", a_docRef.Attribute ?? "null", a_docRef.Value);
            }

            public void VisitATQueryElementLess(ATQueryElementLess a_lessOrEqual)
            {
                m_filterBuilder.AppendFormat("({0}<{1})", a_lessOrEqual.Attribute ?? "null", a_lessOrEqual.Value);
            }

            public void VisitATQueryElementLessOrEqual(ATQueryElementLessOrEqual a_lessOrEqual)
            {
                m_filterBuilder.AppendFormat("({0}<={1})", a_lessOrEqual.Attribute ?? "null", a_lessOrEqual.Value);
            }

            /// <summary>
            /// Wraps the operand's text, e.g. NOT((cn==x)), because each leaf already brings its
            /// own parentheses.
            /// </summary>
            public void VisitATQueryElementNot(ATQueryElementNot a_not)
            {
                m_filterBuilder.Append("NOT(");
                a_not.Operand.ReceiveVisitor(this);
                m_filterBuilder.Append(")");
            }

            /// <summary>
            /// Follows the AND layout with OR as the separator, e.g. ((cn==x) OR (sn==y)).
            /// </summary>
            public void VisitATQueryElementOr(ATQueryElementOr a_or)
            {
                if (a_or.Operands.Count == 0)
                {
                    m_filterBuilder.Append("<empty and>");
                    return;
                }

                // We don't always add the OR statement, because THAT DOES NOT WORK with
                // all providers (i.e. Exchange)
                if (a_or.Operands.Count == 1)
                {
                    a_or.Operands[0].ReceiveVisitor(this);
                    return;
                }

                m_filterBuilder.Append("(");
                for (int i = 0; i < a_or.Operands.Count; i++)
                {
                    if (i != 0)
                        m_filterBuilder.Append(" OR ");

                    a_or.Operands[i].ReceiveVisitor(this);
                }

                m_filterBuilder.Append(")");
            }

            public void VisitATQueryElementPhoneNumber(ATQueryElementPhoneNumber a_phoneNumber)
            {
                m_filterBuilder.AppendFormat("({0} _phonenumber_ {1})", a_phoneNumber.Attribute ?? "null",
                                             a_phoneNumber.PhoneNumber);
            }

            public void VisitATQueryElementPresent(ATQueryElementPresent a_present)
            {
                m_filterBuilder.AppendFormat("(is {0} present)", a_present.Attribute ?? "null");
            }

            public void VisitATQueryElementSipAddress(ATQueryElementSipAddress a_sipAddress)
            {
                m_filterBuilder.AppendFormat("({0} _sip_ {1})", a_sipAddress.Attribute ?? "null", a_sipAddress.SipAddress);
            }

            /// <summary>
            /// Writes the attribute, a tilde and then the pattern with * between the parts; null
            /// parts are left out, but the * after Initial is always written. Initial ab, Middle
            /// {c}, Final d gives (cn~ab*c*d), and Final d alone gives (cn~*d).
            /// </summary>
            public void VisitATQueryElementSubstring(ATQueryElementSubstring a_substring)
            {
                m_filterBuilder.AppendFormat("({0}~", a_substring.Attribute ?? "null");

                if (a_substring.Initial != null)
                    m_filterBuilder.Append(a_substring.Initial);
                m_filterBuilder.Append("*");

                if (a_substring.Middle != null)
                {
                    foreach (string element in a_substring.Middle)
                    {
                        m_filterBuilder.Append(element);
                        m_filterBuilder.Append("*");
                    }
                }

                if (a_substring.Final != null)
                    m_filterBuilder.Append(a_substring.Final);

                m_filterBuilder.Append(")");
            }

            public void VisitATQueryElementUnequal(ATQueryElementUnequal a_unequal)
            {
                m_filterBuilder.AppendFormat("({0}!={1})", a_unequal.Attribute ?? "null", a_unequal.Value);
            }

            public void VisitATQueryElementXmppAddress(ATQueryElementXmppAddress a_xmppAddress)
            {
                m_filterBuilder.AppendFormat("({0} _xmpp_ {1})", a_xmppAddress.Attribute ?? "null", a_xmppAddress.XmppAddress);
            }

            public void VisitATQueryElementImAddress(ATQueryElementImAddress a_imAddress)
            {
                m_filterBuilder.AppendFormat("({0} _im_ {1})", a_imAddress.Attribute ?? "null", a_imAddress.ImAddress);
            }
            
            /// <summary>
            /// Order elements have no text form in this visitor; reaching one throws, and
            /// GetFilterAsString turns that into its marker text.
            /// </summary>
            public void VisitATQueryOrderElement(ATQueryOrderElement a_query)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Collects the text of one visit; an instance serves a single visit, because the text
            /// is never cleared.
            /// </summary>
            private StringBuilder m_filterBuilder = new StringBuilder(100);
        }
        #endregion

        #region Private member
        private IATQueryElement                 m_filter;
        /// <summary>
        /// Starts as an empty collection, and the Sorting setter rejects null, so this field stays
        /// non-null.
        /// </summary>
        private ATQueryOrderElementCollection   m_orderBy = new ATQueryOrderElementCollection();
        private string                          m_baseDN;
        private string                          m_userSID = string.Empty;
        private string                          m_clientId;
        #endregion
    }
}
