/*
 * A search job that gathers the adapters available to a virtual directory rather than search
 * results. Create builds a one-level search request under the directory DN with an objectClass
 * presence filter. The base class reports the adapter list through OnAdapterListFilled, which
 * records each adapter by name and by DN. Result entries are ignored, and both normal completion
 * and a time-limit overrun set the endpoint-finished event.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using System;
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.Query;
using Novell.Directory.Ldap.Asn1;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
    public class VDJobSearchXPS4Adapter : VDJobSearchXPSBase
    {
        /// <summary>
        /// Sorted by adapter name; Item1 holds the display name and Item2 the classification.
        /// </summary>
        public SortedList<string, Tuple<string, string>> AvailableAdapterInfos { get; private set; }

        public Dictionary<string, VDAdapterBase> AvailableAdaptersByDN { get; private set; }

        private VDJobSearchXPS4Adapter(IVDVirtualDirectory a_vdir, RfcSearchRequest a_searchRequest, ManualResetEvent a_notifyEndpointFinishedEvent, VDEndpointBase a_endPoint)
            : base(a_vdir, a_searchRequest, a_notifyEndpointFinishedEvent, a_endPoint)
        {
            AvailableAdapterInfos = new SortedList<string, Tuple<string, string>>();
            AvailableAdaptersByDN = new Dictionary<string, VDAdapterBase>();
        }

        public static VDJobSearchXPS4Adapter Create(IVDVirtualDirectory a_vdir, VDEndpointBase a_endpoint, ManualResetEvent a_notifyEndpointFinishedEvent, ATQuery a_query)
        {
            return new VDJobSearchXPS4Adapter(a_vdir, CreateSearchRequest(a_vdir, a_endpoint, a_query), a_notifyEndpointFinishedEvent, a_endpoint);
        }

        private static RfcSearchRequest CreateSearchRequest(IVDVirtualDirectory a_vdir, VDEndpointBase a_xpsEndpoint, ATQuery a_query)
        {
            // The size limit comes from the endpoint, the principal from CreatePrincipal, and the
            // base DN is the directory's DN.
            return new RfcSearchRequest(
                a_vdir.DN,
                Novell.Directory.Ldap.LdapConnection.SCOPE_ONE,
                Novell.Directory.Ldap.LdapSearchConstraints.DEREF_ALWAYS,
                a_xpsEndpoint.SizeLimit,
                30,
                false,
                new RfcFilter("(" + "objectClass" + "=*)"),
                new string[] { "1.1" },
                CreatePrincipal(a_xpsEndpoint, a_query),
                ATGuid.EmptyGuid());
        }

        protected override void OnExecuteStart()
        {
        }

        protected override bool OnAdapterListFilled(ref List<VDAdapterBase> a_adapterList)
        {
            if (a_adapterList != null && a_adapterList.Count > 0)
            {
                // m_sync is static, so this lock serializes the update across all instances even
                // though each has its own collections.
                lock (m_sync)
                {
                    a_adapterList.ForEach(adapter =>
                    {
                        Tuple<string, string> adapterInfo = new Tuple<string, string>(adapter.DisplayName, adapter.Classification);
                        // Indexer assignment means a repeated name or DN overwrites the earlier
                        // entry instead of throwing.
                        AvailableAdapterInfos[adapter.Name] = adapterInfo;
                        AvailableAdaptersByDN[adapter.DN.stringValue()] = adapter;
                    });
                }
            }

            // not used because no recursive queries should be existing
            return false;
        }

        protected override void OnExecuteDone()
        {
            m_notifyEndpointFinishedEvent.Set();
        }

        protected override void OnTimeLimitExceeded()
        {
            base.OnTimeLimitExceeded();
            // After the base handling, waiters on the event are released exactly as on normal
            // completion.
            OnExecuteDone();
        }

        protected override void OnNewResult(RfcSearchResultEntry a_resultEntry)
        {
        }

        private static object m_sync = new object();
    }
}
