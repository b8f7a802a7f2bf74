/*
 * Runs one VDir search and collects the adapters found as IVDCAdapter objects in Results, built by
 * AdapterInfoBuilder with the provider from the adapter list that the base job fills. Individual
 * result entries are ignored, so only the filled adapter list counts. When execution ends,
 * FinishedNotification is set, which tells callers when Results can be read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir.VDSearchService
{
    /// <summary>
    /// This SearchJob stores the returned VDC adapters in a list of IVDCAdapter objects.
    /// </summary>
    public class SearchJobAdapter : VDJobSearch
    {
        /// <summary>
        /// Handed to AdapterInfoBuilder each time an adapter list is filled.
        /// </summary>
        private readonly VDCProvider _provider;
        private const string LogSource = "SearchJobAdapter";

        /// <summary>
        /// Gets the flag of the finished job execution.
        /// </summary>
        public ManualResetEvent FinishedNotification { get; protected set; }

        /// <summary>
        /// Holds the search results of AdapterList.
        /// </summary>
        public List<IVDCAdapter> Results { get; private set; }

        public SearchJobAdapter(
            IVDVirtualDirectory a_vdir, 
            RfcSearchRequest a_request, 
            VDCProvider a_provider) 
                : base(a_vdir, a_request)
        {
            _provider = a_provider;
            // Created unsignaled so waiters block until OnExecuteDone sets it. Nothing here resets
            // it, so it stays set once a run has finished.
            FinishedNotification = new ManualResetEvent(false);
            Results = new List<IVDCAdapter>();
        }

        private SearchJobAdapter(
            IVDVirtualDirectory a_vdir,
            RfcSearchRequest a_request,
            VDEndpointBase a_endpoint)
                : base(a_vdir,
                        a_request,
                        a_endpoint)
        {
        }

        protected override bool OnAdapterListFilled(ref List<VDAdapterBase> a_adapterList)
        {
            LogDebugHigh(() => "OnAdapterListFilled - ENTER");

            // AddRange appends, so if the list is filled more than once the results accumulate
            // rather than replace earlier ones.
            Results.AddRange(AdapterInfoBuilder.Build(a_adapterList, _provider));

            LogDebugHigh(() => "OnAdapterListFilled - ENTER");

            // The base class decides the return value; collecting results doesn't change it.
            return base.OnAdapterListFilled(ref a_adapterList);
        }

        protected override void OnExecuteStart()
        {
            LogDebugHigh(() => "OnExecuteStart");
        }

        protected override void OnExecuteDone()
        {
            LogDebugHigh(() => "OnExecuteDone - ResultCode: " + ResultCode);

            // Set only after the ResultCode is logged; readers waiting here can then read Results
            // and ResultCode.
            FinishedNotification.Set();

        }

        protected override void OnNewResult(RfcSearchResultEntry a_resultEntry)
        {
            // This job mustn't handle partial results.
        }

        /// <summary>
        /// Takes a delegate so the message string is built only when DebugHigh logging is enabled.
        /// </summary>
        private void LogDebugHigh(Func<string> a_message)
        {
            if (Log.Common.IsLogEnabled(ATLogLevel.DebugHigh))
            {
                Log.Common.LOG_DEBUGHIGH(LogSource, a_message());
            }
        }
    }
}
