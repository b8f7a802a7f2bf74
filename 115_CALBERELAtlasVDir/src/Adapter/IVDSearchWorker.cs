using System.Collections.Generic;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Adapter
{
    // Defines the description of a new search result
    public delegate void VDSearchWorker_NewResultDelegate(IVDSearchWorker a_worker, RfcSearchResultEntry a_resultEntry);
  
    // Defines the adapter's state change event
    public delegate void VDSearchWorker_StateDelegate(IVDSearchWorker a_worker, VDSearchWorker_State a_state);

    // The various states of a vdir search worker
    public enum VDSearchWorker_State
    {
        Initialized = 0,	// initialized
        Working = 1,		// working on a request
        Completed = 2,		// request has been processed with no error
        Failed = 3,			// request has been processed, but a fatal error occurred
        Canceled = 4,		// request has been processed, but a cancel message was received
    }

    /// <summary>
    /// A worker runs a batch of search requests, reports each entry through OnNewResult and reports
    /// progress through OnStateChange.
    /// </summary>
    public interface IVDSearchWorker
    {
        VDAdapterBase Adapter { get; }
        VDSearchWorker_State State { get; }
        /// <summary>
        /// Batches larger than MaxNumberRequestsAggregatable are outside this contract, so callers
        /// split requests to that size.
        /// </summary>
        void Execute(List<RfcSearchRequest> a_requests);
        int MaxNumberRequestsAggregatable { get; }
        void CancelOperation();
        string GetErrorMsg();
        /// <summary>
        /// Reset is meant to take a finished worker back to Initialized so it can run again.
        /// </summary>
        void Reset();
        double DurationIndex { get; }
        double DurationDB { get; }
        event VDSearchWorker_NewResultDelegate OnNewResult;
        event VDSearchWorker_StateDelegate OnStateChange;
    }
}
