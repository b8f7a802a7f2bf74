/*
 * Runs LDAP search requests against a Lucene index held by a repository and reports each hit as an
 * LDAP search result entry. Execute, which subclasses extend, accepts one request per worker
 * instance, may replace its size limit with a count from a search-modifier extensible-match
 * filter, and resets the index timer. SearchInLuceneIndex builds a query and borrows a searcher
 * from the repository. It turns each hit that carries an entry id into a result entry with a DN
 * and the requested attributes, and raises OnNewResult for it. State changes, including
 * cancellation and failure, are published through OnStateChange.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.Protocols;
using System.IO;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using Lucene.Net.Analysis.Core;
using Lucene.Net.Documents;
using Lucene.Net.Search;
using Lucene.Net.Util;
using Novell.Directory.Ldap.Asn1;
using Novell.Directory.Ldap.Utilclass;
using Term = Lucene.Net.Index.Term;
using VDSearchModifierFilterHelper = CALBEREL.Atlas.VDir.Filter.VDSearchModifierFilterHelper;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    using Query = global::Lucene.Net.Search.Query;
    using Document = global::Lucene.Net.Documents.Document;
    internal class VDIndexSearchWorkerLuceneBase : IVDSearchWorker
    {

        #region | Data Members |

        protected VDAdapterBase m_adapter;
        protected VDIndexRepositoryLuceneBase m_repository;
        private VDSearchWorker_State m_state;

        private readonly object m_stateLock = new object();

        /// <summary>
        /// Name of the index column that holds the entry id, looked up once in the constructor. It
        /// is used to read each hit's id and to decide whether a term value keeps its case.
        /// </summary>
        protected readonly string m_columnEntryId = "";
        protected string m_errorMsg = string.Empty;
        /// <summary>
        /// Accumulates only the time spent inside the Lucene search call. It is reset at the start
        /// of Execute and read in milliseconds through DurationIndex.
        /// </summary>
        protected readonly System.Diagnostics.Stopwatch m_durationIndex = new System.Diagnostics.Stopwatch();

        #endregion

        #region | Constructors |

        /* AS LONG AS inherited classes deviate in their parameter signatures from
		 * this one, DONT mark them ABSTRACT because their usage ends up in a direct 
		 * use of this base class. 
		 */
        protected VDIndexSearchWorkerLuceneBase(VDIndexRepositoryLuceneBase a_repository, VDAdapterBase a_adapter)
        {
            m_repository = a_repository;
            m_adapter = a_adapter;

            // Initialized is the only state in which Execute does any work.
            this.State = VDSearchWorker_State.Initialized;

            // The out argument is the only assignment of the readonly entry id column, so it has
            // to happen here in the constructor.
            m_repository.TryGetIndexColumnForDefaultSearch("entryID", out m_columnEntryId);
        }

        #endregion

        #region | Public Methods | Properties |

        public VDAdapterBase Adapter
        {
            get { return m_adapter; }
        }

        public VDSearchWorker_State State
        {
            get { return m_state; }
            // Only the assignment is locked. The event is raised after the lock is left, with the
            // value captured inside it, so handlers never run while the lock is held.
            protected set
            {
                VDSearchWorker_State newState;
                lock (m_stateLock)
                {
                    m_state = value;
                    newState = m_state;
                }
                if (OnStateChange != null) { OnStateChange(this, newState); }
            }
        }

        public virtual void Execute(List<RfcSearchRequest> a_requests)
        {
            /* Allow only "one shot" per worker instance */
            if (this.State != VDSearchWorker_State.Initialized) { return; }

            // MaxNumberRequestsAggregatable is 1, so only a list of exactly one request gets past
            // this check.
            if (a_requests == null || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable) { return; }

            /* check whether we have a search modifier filter to process first */
            foreach (RfcSearchRequest request in a_requests)
            {
                var iCounter = GetBestPrioSearchModifier(request);
                // Zero or a negative count leaves the request's own size limit unchanged. A
                // positive count replaces it, so a modifier count of 5 turns a requested limit of
                // 100 into 5.
                if (iCounter > 0)
                {
                    request.sizeLimit = iCounter; /* the size limit is handled way earlier than the search modifier */
                }
            }
            // Execute only prepares the request and the timer. Subclasses start the actual search
            // after calling this base version.
            m_durationIndex.Reset();
        }

        public int MaxNumberRequestsAggregatable
        {
            get { return 1; }
        }

        public void CancelOperation()
        {
            // The new state is checked once per hit in SearchInLuceneIndex, which then stops and
            // returns false.
            this.State = VDSearchWorker_State.Canceled;
        }

        public string GetErrorMsg()
        {
            return m_errorMsg;
        }

        /// <summary>
        /// Clears only the error text. The state stays as it is, so a finished worker still cannot
        /// run again.
        /// </summary>
        public void Reset()
        {
            m_errorMsg = string.Empty;
        }

        public double DurationIndex
        {
            get { return m_durationIndex.ElapsedMilliseconds; }
        }

        /// <summary>
        /// Always 0, because this worker reads only the index.
        /// </summary>
        public double DurationDB
        {
            get { return 0; }
        }

        #endregion

        #region | Events |

        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;

        #endregion

        #region | Event Helpers |

        protected void FireOnNewResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry)
        {
            if (OnNewResult != null) { OnNewResult(a_worker, a_resultEntry); }
        }

        #endregion

        /// <summary>
        /// Returns true only when no hit produced a result and the filter generator marked the
        /// search as a phone number search. Every other outcome returns false, including
        /// cancellation and exceptions. A size limit of 0 means no limit.
        /// </summary>
        protected bool SearchInLuceneIndex(
            int a_sizeLimit,
            RfcSearchRequest a_request,
            bool a_createFuzzyFilter,
            string a_additionalField,
            string a_additionalValue,
            IReadOnlyList<string> a_attributesToReturn,
            bool a_setFuzzyMatchFlag = false)
        {
            var resultCounter = 0;
            var filterGenerator = new LuceneIndexFilterGenerator(m_adapter, m_repository, a_createFuzzyFilter, a_additionalField, a_additionalValue);
            try
            {
                // generate lucene filter
                Query query = filterGenerator.Create(a_request.filter);

                // test for specific DN request

                List<RDN> relativeBaseDn = a_request.baseObject.GetRelativeRDNList(m_adapter.DN);

                // When the base DN is exactly one RDN below the adapter DN, the generated filter
                // query is replaced by an exact term lookup on that RDN. For example, a base of
                // entryID=42 under the adapter DN becomes a term query for "42" in the entry id
                // column.
                if (relativeBaseDn.Count == 1)
                {
                    string attrName = relativeBaseDn[0].Type;

                    string columnIndexName;
                    if (m_repository.TryGetIndexColumnForDefaultSearch(attrName, out columnIndexName))
                    {
                        // TermQuery skips analysis, so the value is lowercased here to match the
                        // stored terms. The entry id column is the exception and uses the value
                        // unchanged.
                        var adaptedValue = m_columnEntryId == columnIndexName ? relativeBaseDn[0].Value : relativeBaseDn[0].Value.ToLowerInvariant();
                        query = new TermQuery(new Term(columnIndexName, adaptedValue));
                    }
                    else
                    {
                        // field not indexed => will never find any value
                        query = new BooleanQuery();
                    }
                }

                // Each searcher taken here is handed back in the finally block below, even on
                // cancellation or an exception.
                IndexSearcher indexSearcher = m_repository.AcquireIndexSearcher();
                TopDocs docs;
                try
                {
                    // search the lucene index file
                    m_durationIndex.Start();
                    // Lucene needs a positive top-N, so a size limit of 0 asks for int.MaxValue
                    // hits.
                    docs = indexSearcher.Search(query, a_sizeLimit != 0 ? a_sizeLimit : int.MaxValue);
                    m_durationIndex.Stop();

                    foreach (var document in docs.ScoreDocs)
                    {
                        if (State == VDSearchWorker_State.Canceled) { return false; }
                        // A limit of 10 stops the loop after ten reported entries. Hits skipped
                        // for a missing entry id are not counted.
                        if (resultCounter >= a_sizeLimit && a_sizeLimit != 0) { break; }

                        // get the lucene document out of the index 
                        Document luceneDocument = indexSearcher.Doc(document.Doc);

                        // get the entry id to translate back to vd store format

                        string entryId = luceneDocument.Get(m_columnEntryId);
                        if (!string.IsNullOrEmpty(entryId))
                        {
                            var entry = CreateResultEntry(a_request, a_attributesToReturn, luceneDocument, entryId, a_setFuzzyMatchFlag);

                            // raise the event for attribute returning
                            if (OnNewResult != null) { OnNewResult(this, entry); }

                            resultCounter++;
                        }
                    }
                }
                finally
                {
                    if (indexSearcher != null)
                    {
                        // The searcher goes back to the repository only after its hits are read.
                        m_repository.ReleaseIndexSearcher(indexSearcher);
                    }
                }
            }
            catch(Exception ex)
            {
                // The exception is not rethrown. The method then returns false, unless the phone
                // number case below applies with zero results.
                State = VDSearchWorker_State.Failed;
                m_errorMsg = ex.Message;
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexSearchWorkerLuceneBase.SearchInLuceneIndex", ex);
            }
            finally
            {
                // Stop is called again here because an exception in Search would skip the Stop
                // above. Stopping a watch that is not running has no effect.
                m_durationIndex.Stop();
            }

            if (resultCounter == 0 && filterGenerator.IsPhoneNumberSearch)
            {
                // a phone number search without any hit signals the caller that a further search may follow
                return true;
            }
            return false;
        }

        private RfcSearchResultEntry CreateResultEntry(RfcSearchRequest a_request, IReadOnlyList<string> a_attributesToReturn, Document a_lcnDocument, string a_entryId, bool a_fuzzyMatch)
        {
            /* Create the DN */
            var dn = CreateDn(a_entryId);

            /* Create attribute list */
            var attributeList = CollectResultEntryAttributes(a_request, a_attributesToReturn, a_lcnDocument, a_fuzzyMatch);
            /* Create the result */
            return new RfcSearchResultEntry(dn, attributeList);
        }

        private RfcLdapDN CreateDn(string entryId)
        {
            return new RfcLdapDN(m_adapter.DN, "entryID", entryId, true);
        }

        private RfcPartialAttributeList CollectResultEntryAttributes(
            RfcSearchRequest a_request, 
            IReadOnlyList<string> a_attributesToReturn, 
            Document a_lcnDocument, 
            bool a_fuzzyMatch)
        {
            // The capacity reserves two extra slots for the fuzzyMatch and priority attributes,
            // which every entry carries first.
            var attributeList = new RfcPartialAttributeList((a_attributesToReturn != null ? a_attributesToReturn.Count : 0) + 2);

            var fuzzyMatchAttribute = new RfcPartialAttribute("fuzzyMatch", new string[] { a_fuzzyMatch ? bool.TrueString : bool.FalseString });
            attributeList.add(fuzzyMatchAttribute);

            // Fuzzy hits always report priority "100". Normal hits report the adapter's own
            // priority.
            var priorityAttribute = new RfcPartialAttribute("priority", new string[] { a_fuzzyMatch ? "100" : m_adapter.Priority.ToString() });
            attributeList.add(priorityAttribute);

            // set (plain) attribute values
            if (a_attributesToReturn != null)
            {
                foreach (var attributeName in a_attributesToReturn)
                {
                    // The non-indexed columns are checked first, then the indexed ones. A
                    // requested attribute found in neither is left out of the entry entirely.
                    if (m_repository.TryGetNotIndexedColumn(attributeName, out var columnIndexName) ||
                        m_repository.TryGetIndexColumnForDefaultSearch(attributeName, out columnIndexName))
                    {
                        var attribute = new RfcPartialAttribute { type = attributeName };
                        // For a types-only request, the attribute is added with its name and no
                        // values.
                        if (!a_request.typesOnly)
                        {
                            var value = a_lcnDocument.Get(columnIndexName);
                            // The photo is stored as Base64 text and is returned as bytes. An
                            // empty or undecodable value yields the attribute with no value.
                            if (attributeName == "jpegPhoto")
                            {
                                try
                                {
                                    if (!string.IsNullOrEmpty(value))
                                    {
                                        var buffer = Convert.FromBase64String(value);
                                        attribute.AddValue(buffer);
                                    }
                                }
                                catch
                                {
                                    /* invalid photo data => attribute without value */
                                }
                            }
                            else if (value != null)
                            {
                                attribute.AddValue(value);
                            }
                            else
                            {
                                // A missing stored value still appears, as one empty string, so
                                // the attribute is never valueless outside the photo case.
                                attribute.AddValue(string.Empty);
                            }
                        }

                        attributeList.add(attribute);
                    }
                }
            }

            return attributeList;
        }

        /// <summary>
        /// Returns the entry count requested by the search modifier, or 0 for no limit. Any failure
        /// while reading the filter also gives 0.
        /// </summary>
        private int GetBestPrioSearchModifier(RfcSearchRequest a_request)
        {
            var iCounter = 0; /* per default we return all entries */
            /* check whether we have a search modifier filter to process first */
            try
            {
                if (a_request.filter != null)
                {
                    // Only the first extensible match with this rule id is examined.
                    var extensibleFilter = a_request.filter.GetExtensibleMatch("1.3.6.1.4.1.453.33.335");
                    if (extensibleFilter != null && extensibleFilter.Count > 0)
                    {
                        var strAssert = extensibleFilter[0].AssertionValue;
                        if (!string.IsNullOrEmpty(strAssert))
                        { /* split the string into the single values */
                            var strList = strAssert.Split(new char[] { ',' });
                            foreach (var str in strList)
                            {
                                if (!string.IsNullOrEmpty(str) && str.StartsWith(VDSearchModifierFilterHelper.BEST_PRIO))
                                {
                                    if (str == VDSearchModifierFilterHelper.BEST_PRIO)
                                    { /* return all */
                                        iCounter = 0;
                                    }
                                    else
                                    {
                                        // Items are checked left to right, and the last matching
                                        // one wins. For BEST_PRIO followed by "5", the suffix
                                        // parses to 5. A suffix that does not parse leaves the
                                        // previous value unchanged.
                                        if (int.TryParse(str.Substring(VDSearchModifierFilterHelper.BEST_PRIO.Length, str.Length - VDSearchModifierFilterHelper.BEST_PRIO.Length), out var iNum))
                                        {
                                            iCounter = iNum;
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                iCounter = 0; /* per default we return all entries */
            }
            return iCounter;
        }
    }
}
