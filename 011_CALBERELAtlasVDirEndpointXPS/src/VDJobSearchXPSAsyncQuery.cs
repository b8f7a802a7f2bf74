using System.Threading;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using System;
using System.Linq;
using static CALBEREL.Atlas.VDir.VDServices;
using CALBEREL.Atlas.Query;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    /// <summary>
    /// Search job for async queries only
    /// </summary>
    /// <remarks>
    /// Derived from <see cref="VDJobSearchXPSBase"/>.
    /// </remarks>
    public class VDJobSearchXPSAsyncQuery : VDJobSearchXPSBase
    {
        /// <summary>
        /// <c>true</c> means that the query is done and <see cref="VDJobSearchXPSBase.OnExecuteDone"/> was called
        /// </summary>
        private bool _isExecuteDone;
        /// <summary>
        /// A semaphor for this instance
        /// </summary>
        private readonly object _sync;
        /// <summary>
        /// <c> true</c> means fuzzy matches will be filtered from the final results
        /// </summary>
        private readonly bool _isIgnoreFuzzy;
        /// <summary>
        /// A callback used when the search partially found contacts
        /// </summary>
        private readonly VDContactsFoundDelegate _contactsFoundCallback;
        /// <summary>
        /// A callback used when the search is finished
        /// </summary>
        private readonly VDSearchFinishedDelegate _searchFinishedCallback;
        /// <summary>
        /// A <see cref="ATGuid"/> of the current query. 
        /// Used for unique identification of a query when using callbacks
        /// </summary>
        private readonly ATGuid _queryKey;

        /// <summary>
        /// Constructor with a_searchRequest as parameter
        /// </summary>
        /// <param name="a_vdir">The current <see cref="IVDVirtualDirectory"/> instance</param>
        /// <param name="a_searchRequest">The assembled LDAP request</param>
        /// <param name="a_notifyEndpointFinishedEvent">The event that is set when the search is done</param>
        /// <param name="a_endPoint">The current endpoint</param>
        /// <param name="a_ignoreFuzzy"><see cref="VDJobSearchXPSAsyncQuery._isIgnoreFuzzy"/></param>
        /// <param name="a_contactsFoundCallback"><see cref="VDJobSearchXPSAsyncQuery._contactsFoundCallback"/></param>
        /// <param name="a_searchFinishedCallback"><see cref="VDJobSearchXPSAsyncQuery._searchFinishedCallback"/></param>
        /// <param name="a_queryKey"><see cref="VDJobSearchXPSAsyncQuery._queryKey"/></param>
        private VDJobSearchXPSAsyncQuery(IVDVirtualDirectory a_vdir,
                                         RfcSearchRequest a_searchRequest,
                                         ManualResetEvent a_notifyEndpointFinishedEvent,
                                         VDEndpointBase a_endPoint,
                                         bool a_ignoreFuzzy,
                                         VDContactsFoundDelegate a_contactsFoundCallback,
                                         VDSearchFinishedDelegate a_searchFinishedCallback,
                                         ATGuid a_queryKey
            )
            : base(a_vdir, a_searchRequest, a_notifyEndpointFinishedEvent, a_endPoint)
        {
            _isIgnoreFuzzy = a_ignoreFuzzy;
            _sync = new object();

            _contactsFoundCallback = a_contactsFoundCallback;
            _searchFinishedCallback = a_searchFinishedCallback;
            _queryKey = a_queryKey;            
        }

        /// <summary>
        /// Creates a new <see cref="VDJobSearchXPSAsyncQuery"/> instance
        /// </summary>
        /// <param name="a_vdir">The current <see cref="IVDVirtualDirectory"/> instance</param>
        /// <param name="a_endpoint">The current XPS endpoint</param>
        /// <param name="a_columnTranslator">A column translator method for converting column names (for example from SearchOption instances)</param>
        /// <param name="a_query">The <see cref="ATQuery"/> for this search</param>
        /// <param name="a_notifyEndpointFinishedEvent">The event that is set when the search is done</param>
        /// <param name="a_contactsFoundCallback"><see cref="VDJobSearchXPSAsyncQuery._contactsFoundCallback"/></param>
        /// <param name="a_searchFinishedCallback"><see cref="VDJobSearchXPSAsyncQuery._searchFinishedCallback"/></param>
        /// <param name="a_queryKey"><see cref="VDJobSearchXPSAsyncQuery._queryKey"/></param>
        /// <returns>A new <see cref="VDJobSearchXPSAsyncQuery"/> instance</returns>
        public static VDJobSearchXPSAsyncQuery Create(IVDVirtualDirectory a_vdir,
                                                      VDEndpointBase a_endpoint,
                                                      Func<string, string> a_columnTranslator,
                                                      ATQuery a_query,
                                                      ManualResetEvent a_notifyEndpointFinishedEvent,
                                                      VDContactsFoundDelegate a_contactsFoundCallback,
                                                      VDSearchFinishedDelegate a_searchFinishedCallback,
                                                      ATGuid a_queryKey )
        {
            Tuple<RfcSearchRequest, bool> searchData = CreateSearchRequest(a_vdir, a_endpoint, a_columnTranslator, a_query);

            return new VDJobSearchXPSAsyncQuery(a_vdir,
                                                searchData.Item1,
                                                a_notifyEndpointFinishedEvent,
                                                a_endpoint,
                                                searchData.Item2,
                                                a_contactsFoundCallback,
                                                a_searchFinishedCallback,
                                                a_queryKey);
        }

        /// <summary>
        /// Gets a ATLog source for this work item
        /// </summary>
        protected override string LogSource { get { return "VDJobSearchXPSAsyncQuery"; } }

        /// <see cref="VDJobSearchXPSBase.OnExecuteStart()"/>
        protected override void OnExecuteStart()
        {
            LogDebug(() => { return "OnExecuteStart - Requestfilter: " + Request.filter.filterToString(); } );
        }

        /// <see cref="VDJobSearchXPSBase.OnExecuteDone()"/>
        protected override void OnExecuteDone()
        {
            // Called only once because all execute actions can asynchoneously lead to OnExecuteDone
            lock (_sync)
            {
                LogDebug(() => { return "OnExecuteDone - Requestfilter: " + Request.filter.filterToString() + 
                                        " - _isExecuteDone: " + _isExecuteDone + 
                                        " - ResultCount: " + Results.Count; } );
                if (_isExecuteDone)
                {
                    return;
                }
                _isExecuteDone = true;
            }

            // Runs outside the lock so that the finished callback cannot block other threads that
            // wait on the lock.
            m_notifyEndpointFinishedEvent.Set();

            VDCSearchFinishedReason reason = GetFinishedReasonByResultCode();
            _searchFinishedCallback(_queryKey, reason, Results.Count);
        }

        /// <summary>
        /// Gets the corresponding <see cref="VDCSearchFinishedReason"/> for a given ResultCode
        /// </summary>
        /// <returns>A <see cref="VDCSearchFinishedReason"/></returns>
        private VDCSearchFinishedReason GetFinishedReasonByResultCode()
        {
            VDCSearchFinishedReason reason;
            // Any result code not listed, including other errors, is reported as a failed search.
            switch (ResultCode)
            {
                case (int)RfcLdapMessage.ResultCode.SUCCESS:
                    reason = VDCSearchFinishedReason.Succeeded;
                    break;

                case (int)RfcLdapMessage.ResultCode.SIZE_LIMIT_EXCEEDED:
                    reason = VDCSearchFinishedReason.ContactLimitExceeded;
                    break;

                case (int)RfcLdapMessage.ResultCode.TIME_LIMIT_EXCEEDED:
                    reason = VDCSearchFinishedReason.TimeLimitExceeded;
                    break;

                case (int)RfcLdapMessage.ResultCode.ADMIN_LIMIT_EXCEEDED:
                    reason = VDCSearchFinishedReason.AsyncSearchAdminLimitExceeded;
                    break;

                default:
                    reason = VDCSearchFinishedReason.Failed;
                    break;
            }
            return reason;
        }

        /// <see cref="VDJobSearchXPSBase.OnTimeLimitExceeded()"/>
        protected override void OnTimeLimitExceeded()
        {
            // This does not set _isExecuteDone, so a later OnExecuteDone can still report a second
            // finish for the same query key.
            base.OnTimeLimitExceeded();

            LogDebug(() => { return "OnTimeLimitExceeded - Requestfilter: " + Request.filter.filterToString(); } );
            _searchFinishedCallback(_queryKey, VDCSearchFinishedReason.TimeLimitExceeded, Results.Count);
        }

        /// <see cref="VDJobSearchXPSBase.OnNewResult(RfcSearchResultEntry)"/>
        protected override void OnNewResult(RfcSearchResultEntry a_resultEntry)
        {
            lock (_sync)
            {
                // Results arriving after the search is done are dropped, so the counts in the
                // finished callback stay final.
                if (_isExecuteDone)
                {
                    return;
                }

                if (_isIgnoreFuzzy && IsFuzzyContact(a_resultEntry))
                {
                    return;
                }

                try
                {
                    // Every result is converted through the first mapping of the endpoint;
                    // m_transferer is shared between calls, which is why this runs inside the
                    // lock.
                    bool success = Endpoint.Mapping.First().Value.Transfer(m_transferer, a_resultEntry, true, null);

                    if (!success)
                    {
                        return;
                    }
                    UpdateResults(m_transferer.Results);

                    Results.AddRange(m_transferer.Results);

                    // The found-contacts callback runs under the lock, so it must not call back
                    // into this job, or it will wait on that lock.
                    if (m_transferer.Results?.Count > 0)
                    {
                        _contactsFoundCallback(_queryKey, m_transferer.Results);
                    }
                }
                catch (Exception _e)
                {
                    // A failed conversion is logged and that one result is dropped; the search
                    // goes on.
                    Log.Common.ERROR(_e);
                }
            }
        }

        /// <summary>
        /// Method is not used in this derived class, because no infrastructure results has to
        /// been added here
        /// </summary>
        /// <param name="a_request">The LDAP search request info</param>
        /// <param name="a_adapterList">A list of <see cref="VDAdapterBase"/></param>
        /// <returns>Always <c> true</c></returns>
        protected override bool GenerateInfrastructureResults(RfcSearchRequest a_request, System.Collections.Generic.List<Adapter.VDAdapterBase> a_adapterList)
        {
            return true;
        }
    }
}
