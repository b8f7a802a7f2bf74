/*
 * Handles searches for a delta-query replication repository by deciding from the base DN and scope
 * whether a lookup applies, then running it on a thread-pool thread. The search asks for every
 * attribute the adapter maps. If a plain search reports a phone number search with no hits and the
 * adapter allows fuzzy search, a second, fuzzy search runs and its entries are flagged as fuzzy
 * matches. The worker ends in Completed or Failed, or stays Canceled when cancelled during a
 * search.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.Security;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using Novell.Directory.Ldap;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace CALBEREL.Atlas.VDir.IndexRepository.Lucene
{
    internal class VDIndexSearchWorkerLuceneDeltaQueryUserIndependentReplication : VDIndexSearchWorkerLuceneBase
    {
        #region | Constructors |

        public VDIndexSearchWorkerLuceneDeltaQueryUserIndependentReplication(VDIndexRepositoryLuceneDeltaQueryUserIndependentReplication a_repository, VDAdapterBase a_adapter)
            : base(a_repository, a_adapter)
        {
        }

#endregion

        #region | Public Methods | Properties |

        public override void Execute(List<RfcSearchRequest> a_requests)
        {
            base.Execute(a_requests);

            // The base call returns silently on a bad list, so the same check is repeated here to
            // stop before indexing the list.
            if (a_requests == null || a_requests.Count == 0 || a_requests.Count > MaxNumberRequestsAggregatable) { return; }

            RfcSearchRequest request = a_requests[0];

            /* For the time being we assume that all attributes of all DNs of the same
             * adapter parent are requested ! */
            var requestedDN = request.baseObject.GetRelativeRDNList(m_adapter.DN);

            /* request has to point to parent of adapter */
            bool bLookupAllowed = false;
            // A base DN more than one RDN below the adapter DN is never searched. Base scope needs
            // exactly one RDN. One-level scope needs the request DN to equal the adapter DN.
            // Subtree scope accepts either depth.
            if (requestedDN.Count <= 1)
            {
                switch (request.scope)
                {
                    case LdapConnection.SCOPE_BASE:
                        if (requestedDN.Count == 1)
                        {
                            /* This special requests seems to be used for URI resolving only */
                            bLookupAllowed = true;
                        }
                        break;
                    case LdapConnection.SCOPE_ONE:
                        if (request.getRequestDN() == m_adapter.DN)
                        {
                            bLookupAllowed = true;
                        }
                        break;
                    case LdapConnection.SCOPE_SUB:
                        bLookupAllowed = true;
                        break;
                    default:
                        break;
                }
            }

            if (!bLookupAllowed)
            {
                // A request that cannot apply finishes at once with no results, and Working is
                // never set.
                State = VDSearchWorker_State.Completed;
                return;
            }

            // Working is set before queuing, so observers see the new state before the background
            // search starts.
            State = VDSearchWorker_State.Working;
            System.Threading.ThreadPool.QueueUserWorkItem(SearchInIndex, request);
        }

        private void SearchInIndex(object a_obj)
        {
            // Clears any authentication call context left on the pool thread before this search
            // runs.
            AuthenticationCallContext.DeleteContext();

            var request = a_obj as RfcSearchRequest;
            if (request == null)
            {
                State = VDSearchWorker_State.Completed;
                return;
            }

            System.Data.IDataReader reader = null;
            SqlCommand selectCommand = null;
            try
            {
                var allMappedAttributes = GetAllMappedAttributes();
                var sizeLimit = 0;
                if (request.sizeLimit != 0)
                {
                    // Asks for one hit more than requested, so a limit of 10 becomes 11. A limit
                    // already at int.MaxValue stays there, because adding 1 would overflow.
                    sizeLimit = request.sizeLimit >= int.MaxValue ? int.MaxValue : request.sizeLimit + 1;
                }
                // Without a filter, no search runs and the worker simply completes.
                if (request.filter != null)
                {
                    var requestHandled = SearchInLuceneIndex(sizeLimit, request, false, null, null, allMappedAttributes);
                    // The fuzzy pass passes true for both the fuzzy filter and the fuzzyMatch
                    // flag, so its entries report fuzzyMatch True and priority 100.
                    if (requestHandled && m_adapter.UseFuzzySearch)
                    { /* only if we didn't find a result with the standard approach */
                        SearchInLuceneIndex(sizeLimit, request, true, null, null, allMappedAttributes, true);
                    }
                }

                State = VDSearchWorker_State.Completed;
                return;
            }
            catch (Exception ex)
            {
                State = VDSearchWorker_State.Failed;
                m_errorMsg = ex.Message;
                var strCommand = selectCommand != null ? selectCommand.CommandText : "empty";
                Log.Common.LOG_ERROR(
                    "CALBEREL.Atlas.VDir.IndexRepository.Lucene.VDIndexSearchWorkerLuceneDeltaQueryUserIndependentReplication.SearchInIndex",
                    new ATFormatString("Failed Command: {0}. Exception: {1}", strCommand, ex.ToString()));
                return;
            }
            finally
            {
                if (reader != null && !reader.IsClosed)
                    reader.Close();

                m_durationIndex.Stop();
            }
        }

        /// <summary>
        /// Collects the destination id of every mapping entry across all of the adapter's mappings.
        /// The set removes duplicates, and the resulting order is not defined.
        /// </summary>
        private List<string> GetAllMappedAttributes()
        {
            var ids = new HashSet<string>();
            foreach (var mapping in m_adapter.Mapping.Values)
            {
                using (var iter = mapping.GetEnumerator())
                {
                    while (iter.MoveNext())
                    {
                        var curId = iter.Current.Destination.ID.ToString();
                        ids.Add(curId);
                    }
                }
            }
            return new List<string>(ids);
        }
        #endregion
    }
}
