/*
 * Runs LDAP search requests against a Lucene index on a thread-pool thread, with one search worker
 * each for the CS, CSR and CSPA repositories, plus the CSR repository that hands out its worker.
 * Each worker's Execute checks the request list, may validate or prepare further, sets State to
 * Working and queues SearchInIndex with the first request. SearchInIndex runs a normal index
 * search and, when that call returns true and the adapter enables fuzzy search, a second fuzzy
 * search. It then sets State to Completed, or to Failed with m_errorMsg on an exception, and stops
 * m_durationIndex. The CSR worker accepts only certain base/scope pairs, and the CSPA worker
 * limits its search to one user's IndexId.
 */
using System;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.Resource;
using Lucene.Net.Analysis.Reverse;
using Lucene.Net.Analysis.Synonym;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Spans;
using Lucene.Net.Store;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    #region VDIndexSearchWorkerLuceneCS
    /// <summary>
    /// Search worker for CS search using Lucene.Net
    /// </summary>
    internal class VDIndexSearchWorkerLuceneCS : VDIndexSearchWorkerLuceneBase
    {
        public VDIndexSearchWorkerLuceneCS(
            VDIndexRepositoryLuceneCSBase a_repository,
            VDAdapterBase a_adapter) : base(a_repository, a_adapter)
        {
        }

        public override void Execute(System.Collections.Generic.List<LDAP.Rfc2251.RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests);

            // A null, empty or too-long list returns here after base.Execute, without setting
            // State and without queueing a search; only the first request of an accepted list is
            // searched.
            if (a_requests == null || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
                return;
            State = VDSearchWorker_State.Working;

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SearchInIndex), a_requests[0]);
        }

        private void SearchInIndex(object a_obj)
        {
            // Clears the authentication call context on the pool thread before the search runs on
            // it.
            CALBEREL.Atlas.Security.AuthenticationCallContext.DeleteContext();

            LDAP.Rfc2251.RfcSearchRequest request = a_obj as LDAP.Rfc2251.RfcSearchRequest;
            // Anything that is not an RfcSearchRequest ends the worker as Completed, with no
            // search and no result.
            if (request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }
            try
            {
                int maxHits = 0;
                if (request.sizeLimit != 0)
                {
                    // A sizeLimit of 0 leaves maxHits at 0. Otherwise one more hit than the limit
                    // is requested, e.g. sizeLimit 50 gives 51. A limit at Int32.MaxValue is kept
                    // as is so that the +1 cannot overflow.
                    maxHits = (request.sizeLimit >= Int32.MaxValue) ? Int32.MaxValue : (request.sizeLimit + 1);
                }

                // Perform a normal index search with the given query
                if (request.filter != null &&
                    SearchInLuceneIndex(maxHits, request, false, null, null, null, false) &&
                    // Try a second fuzzy search with extended results, if enabled
                    m_adapter.UseFuzzySearch)
                {
                    // Reached only when the filter is non-null, the first search returned true and
                    // fuzzy search is enabled. A null filter skips both searches and still
                    // completes.
                    SearchInLuceneIndex(maxHits, request, true, null, null, null, true);
                }
                State = VDSearchWorker_State.Completed;
            }
            catch (System.Exception ex)
            {
                State = VDSearchWorker_State.Failed;
                // The message is kept in m_errorMsg and the full exception text goes to the log.
                m_errorMsg = ex.Message;
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexSearchWorkerLuceneCS.SearchInIndex",
                    new ATFormatString("Failed Command: {0}. Exception: {1}", "<lucene>", ex.ToString()));
            }
            finally
            {
                // Stops the index timer after success and after failure, but not on the early
                // return for a non-request argument above.
                m_durationIndex.Stop();
            }
        }
    }
    #endregion

    #region VDIndexRepositoryLuceneCSR
    /// <summary>
    /// Index repositiory for Lucene.Net index of installation directory
    /// </summary>
    /// <remarks>
    /// Contains data info the index and implements a further search method
    /// </remarks>
    internal class VDIndexRepositoryLuceneCSR : VDIndexRepositoryLuceneCS
    {
        public override IVDSearchWorker GetSearchWorker(IVDIndexStrategy a_indexStrategy)
        {
            // The strategy argument is not used; the worker gets this repository and its adapter.
            return new VDIndexSearchWorkerLuceneCSR(this, m_adapter);
        }

        protected override void PrepareMappedAttribute(VDConfigSchemaAttribute attribute)
        {
            base.PrepareMappedAttribute(attribute);

            // add all attributes to the non-indexed dictionary since we declare all attribute values as stored, so we also should request all from the index
            // This allows returning all results for a given filter and also returns non-indexed attributes
            if (!attribute.IsIndexed)
            {
                // Only attributes that are not indexed are added here, each mapped to its own
                // name.
                m_columnsForNotIndexedAttributes.Add(attribute.AttributeName, attribute.AttributeName);
            }
        }
    }
    #endregion


    #region VDIndexSearchWorkerLuceneCSR
    #region VDIndexSearchWorkerLuceneCSR
    /// <summary>
    /// Search worker for CSR search using Lucene.Net
    /// </summary>
    internal class VDIndexSearchWorkerLuceneCSR : VDIndexSearchWorkerLuceneBase
    {
        public VDIndexSearchWorkerLuceneCSR(
            VDIndexRepositoryLuceneCSBase a_repository,
            VDAdapterBase a_adapter) : base(a_repository, a_adapter)
        {
        }

        public override void Execute(System.Collections.Generic.List<LDAP.Rfc2251.RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests);

            // The same list check as the CS worker: rejected lists return without a State change.
            if (a_requests == null || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
                return;

            LDAP.Rfc2251.RfcSearchRequest request = a_requests[0];
            // Test for valid query:
            // Base = concrete user entry AND scope = base
            //              OR
            // Base = root entry AND scope = subtree
            System.Collections.Generic.List<Novell.Directory.Ldap.Utilclass.RDN> baseObjectRDNs = request.baseObject.GetRelativeRDNList(m_adapter.DN);
            bool queryIsValid = false;
            if (baseObjectRDNs.Count <= 1)
            {
                switch (request.scope)
                {
                    case Novell.Directory.Ldap.LdapConnection.SCOPE_BASE:
                        // Base scope needs exactly one relative RDN, e.g. "cn=x" directly under
                        // the adapter DN. With zero RDNs, base scope is rejected.
                        if (baseObjectRDNs.Count == 1)
                        {
                            queryIsValid = true;
                        }
                        break;
                    case Novell.Directory.Ldap.LdapConnection.SCOPE_ONE:
                        // Special case: as in the ContactServer base class the one level scope is used in queries with an empty backend DN
                        if (request.getRequestDN() == m_adapter.DN)
                        {
                            queryIsValid = true;
                        }
                        break;
                    case Novell.Directory.Ldap.LdapConnection.SCOPE_SUB:
                        // Subtree scope is accepted with zero or one relative RDN.
                        queryIsValid = true;
                        break;
                    default: break;
                }
            }
            if (!queryIsValid)
            {
                // An invalid base/scope pair completes at once, with no search queued and no
                // results.
                State = VDSearchWorker_State.Completed;
                return;
            }

            State = VDSearchWorker_State.Working;

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SearchInIndex), request);
        }

        private void SearchInIndex(object a_obj)
        {
            CALBEREL.Atlas.Security.AuthenticationCallContext.DeleteContext();

            LDAP.Rfc2251.RfcSearchRequest request = a_obj as LDAP.Rfc2251.RfcSearchRequest;
            if (request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }
            try
            {
                // Collected before the searches so that the fuzzy pass can request every mapped
                // destination attribute.
                System.Collections.Generic.List<string> allMappedAttributes = GetAllMappedAttributes();

                int maxHits = 0;
                if (request.sizeLimit != 0)
                {
                    maxHits = (request.sizeLimit >= Int32.MaxValue) ? Int32.MaxValue : (request.sizeLimit + 1);
                }

                // Perform a normal index search with the given query
                if (request.filter != null &&
                    SearchInLuceneIndex(maxHits, request, false, null, null, m_repository.AllAttributeNamesWithColumns, false) &&
                    // Try a second fuzzy search with extended results, if enabled
                    m_adapter.UseFuzzySearch)
                {
                    SearchInLuceneIndex(maxHits, request, true, null, null, allMappedAttributes, true);
                }
                State = VDSearchWorker_State.Completed;
            }
            catch (System.Exception ex)
            {
                State = VDSearchWorker_State.Failed;
                m_errorMsg = ex.Message;
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexSearchWorkerLuceneCSR.SearchInIndex",
                    new ATFormatString("Failed Command: {0}. Exception: {1}", "<lucene>", ex.ToString()));
            }
            finally
            {
                m_durationIndex.Stop();
            }
        }

        /// <summary>
        /// Walks every mapping and gathers each entry's Destination ID as a string. The HashSet
        /// keeps only one copy of a name mapped more than once, so the list order is not defined.
        /// </summary>
        private System.Collections.Generic.List<string> GetAllMappedAttributes()
        {
            var uniqueAttributeNames = new System.Collections.Generic.HashSet<string>();

            foreach (var mapping in m_adapter.Mapping.Values)
            {
                IVDMappingEnumerator enumerator = mapping.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        string attributName = enumerator.Current.Destination.ID.ToString();
                        uniqueAttributeNames.Add(attributName);
                    }
                }
                finally
                {
                    (enumerator as System.IDisposable)?.Dispose();
                }
            }

            return new System.Collections.Generic.List<string>(uniqueAttributeNames);
        }
    }
    #endregion
    #endregion

    #region VDIndexSearchWorkerLuceneCSPA
    #region VDIndexSearchWorkerLuceneCSPA
    /// <summary>
    /// Serch worker implementation for using the Lucene index 
    /// </summary>
    internal class VDIndexSearchWorkerLuceneCSPA : VDIndexSearchWorkerLuceneBase
    {
        /// <summary>
        /// Set in Execute before the search is queued, and read on the pool thread as the filter
        /// value.
        /// </summary>
        private int m_indexId;
        private VDIndexStrategyCSPA m_strategy;

        public VDIndexSearchWorkerLuceneCSPA(VDIndexStrategyCSPA a_indexStrategy,
            VDIndexRepositoryLuceneCSPA a_repository,
            VDAdapterBase a_adapter) : base(a_repository, a_adapter)
        {
            m_strategy = a_indexStrategy;
        }

        public override void Execute(System.Collections.Generic.List<LDAP.Rfc2251.RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests);

            if (a_requests == null || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable)
                return;

            // A null user info marks the worker Failed, and nothing is queued.
            VDIndexUserInfoCSPA userInfo = m_strategy.CreateOrUpdateUserInfoFromPrincipal(a_requests[0].Principal);
            if (userInfo == null)
            {
                State = VDSearchWorker_State.Failed;
                return;
            }
            // Enqueue a scan job as soon as possible to have a more responsiveness
            // for the user. Remember the requried scan job type in the scan job. 
            if (!userInfo.HasIndex)
            {
                // A user without an index gets a scan event queued, but the search below still
                // runs against the index as it stands now.
                m_strategy.EnqueueEvents(new System.Collections.Generic.List<VDIndexUserInfoCSPA>() { userInfo }, true);
            }

            m_indexId = userInfo.IndexId;
            State = VDSearchWorker_State.Working;

            System.Threading.ThreadPool.QueueUserWorkItem(new System.Threading.WaitCallback(SearchInIndex), a_requests[0]);
        }

        private void SearchInIndex(object a_obj)
        {
            CALBEREL.Atlas.Security.AuthenticationCallContext.DeleteContext();

            LDAP.Rfc2251.RfcSearchRequest request = a_obj as LDAP.Rfc2251.RfcSearchRequest;
            if (request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }
            try
            {
                int maxHits = 0;
                if (request.sizeLimit != 0)
                {
                    maxHits = (request.sizeLimit >= Int32.MaxValue) ? Int32.MaxValue : (request.sizeLimit + 1);
                }

                // Passes the field name "IndexId" and the user's id as text, e.g. m_indexId 3
                // gives "3", to both searches. The CSPA repository adds this field to every
                // contact document it writes.
                string filterSearch = "IndexId";
                string filterEntryId = m_indexId.ToString();

                // Perform a normal index search with the given query
                if (request.filter != null &&
                    SearchInLuceneIndex(maxHits, request, false, filterSearch, filterEntryId, null, false) &&
                    // Try a second fuzzy search with extended results, if enabled
                    m_adapter.UseFuzzySearch)
                {
                    SearchInLuceneIndex(maxHits, request, true, filterSearch, filterEntryId, null, true);
                }
                State = VDSearchWorker_State.Completed;
            }
            catch (System.Exception ex)
            {
                State = VDSearchWorker_State.Failed;
                m_errorMsg = ex.Message;

                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexSearchWorkerLuceneCSPA.SearchInIndex",
                    new ATFormatString("Failed Command: {0}. Exception: {1}", "<lucene>", ex.ToString()));
            }
            finally
            {
                m_durationIndex.Stop();
            }
        }
    }
    #endregion
    #endregion
}
