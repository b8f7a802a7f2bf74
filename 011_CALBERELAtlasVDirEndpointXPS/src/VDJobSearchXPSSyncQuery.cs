/*
 * Search job whose results are gathered for one caller and announced through a ManualResetEvent.
 * Create builds the request with the base helpers. Entries are mapped into Results until
 * OnExecuteDone sets the event. A lock on _sync keeps completion and result handling apart, so no
 * entry is added once done is recorded and the event is set at most once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
	public class VDJobSearchXPSSyncQuery : VDJobSearchXPSBase
	{
		bool _isExecuteDone;
		readonly object _sync;
		readonly bool _isIgnoreFuzzy;

		/// <summary>
		/// Private, so instances come only from Create, which derives the request and the
		/// ignoreFuzzy flag from the query.
		/// </summary>
		VDJobSearchXPSSyncQuery(IVDVirtualDirectory a_vdir, RfcSearchRequest a_searchRequest, ManualResetEvent a_notifyEndpointFinishedEvent, VDEndpointBase a_endPoint, bool a_ignoreFuzzy) : base(a_vdir, a_searchRequest, a_notifyEndpointFinishedEvent, a_endPoint)
		{
			_isIgnoreFuzzy = a_ignoreFuzzy;
			_sync = new Object();
		}

		public static VDJobSearchXPSSyncQuery Create(IVDVirtualDirectory a_vdir, VDEndpointBase a_endpoint, Func<string, string> a_columnTranslator, Query.ATQuery a_query, ManualResetEvent a_notifyEndpointFinishedEvent)
		{
			var tmp = CreateSearchRequest(a_vdir, a_endpoint, a_columnTranslator, a_query);
			return new VDJobSearchXPSSyncQuery(a_vdir, tmp.Item1, a_notifyEndpointFinishedEvent, a_endpoint, tmp.Item2);
		}

		protected override string LogSource { get { return "VDJobSearchXPSSyncQuery"; } }

		protected override void OnExecuteStart()
		{
			LogDebug(() => $"OnExecuteStart - Requestfilter: {this.Request.filter.filterToString()}");
		}

		protected override void OnExecuteDone()
		{
			lock (_sync)
			{
				LogDebug(() => $"OnExecuteDone - Requestfilter: {this.Request.filter.filterToString()} - _isExecuteDone: {_isExecuteDone} - ResultCount: {Results.Count}");
				// A repeated OnExecuteDone returns here without setting the event again.
				if (_isExecuteDone)
				{
					return;
				}
				_isExecuteDone = true;
			}
			// Set outside the lock; the done flag is already recorded, so a late entry is ignored.
			m_notifyEndpointFinishedEvent.Set();
		}

		protected override void OnTimeLimitExceeded()
		{
			base.OnTimeLimitExceeded();
			LogDebug(() => $"OnTimeLimitExceeded - Requestfilter: {this.Request.filter.filterToString()}");
		}

		protected override void OnNewResult(RfcSearchResultEntry a_resultEntry)
		{
			lock (_sync)
			{
				if (_isExecuteDone)
				{
					return;
				}
				// With ignoreFuzzy, entries whose fuzzyMatch is true are dropped before mapping.
				if (_isIgnoreFuzzy && IsFuzzyContact(a_resultEntry))
				{
					return;
				}
				base.OnNewResult(a_resultEntry);
			}
		}

		protected override bool GenerateInfrastructureResults(RfcSearchRequest a_request, List<Adapter.VDAdapterBase> a_adapterList)
		{
			// Returns true and adds no infrastructure results.
			return true;
		}
	}
}
