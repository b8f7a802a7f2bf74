/*
 * Finds server addresses for a mail address by querying DNS SRV records for its domain. The
 * internal service name is tried first, and the external one only if that yields nothing. Each
 * result becomes a net.tcp URI built from the SRV target and port. FindServerByDnsOrGetFromCache
 * keeps results per domain, under a lock, for the lifetime of the instance, and it caches empty
 * results as well.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection.Discovery;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.Connection {

    public class ATServerDiscoveryServiceByDns {

        private const string DnsSearchHostBaseTemplate1 = "_c4bucserverinternal._tcp.{0}";
        private const string DnsSearchHostBaseTemplate2 = "_c4bucserverexternal._tcp.{0}";

        private readonly object m_sync = new object();
        private readonly Dictionary<string, IEnumerable<Uri>> m_cache = new Dictionary<string, IEnumerable<Uri>>();

        /// <summary>
        /// Wraps each cached or freshly found URI in a result item whose source is Dns.
        /// </summary>
        public ATServerDiscoveryResultItem[] FindServerByDns(string a_mailAddress) {
            var result = new List<ATServerDiscoveryResultItem>();
            result.AddRange(FindServerByDnsOrGetFromCache(a_mailAddress).Select(a_server =>
                new ATServerDiscoveryResultItem {
                    OriginalAddress = a_server,
                    Source = ATServerDiscoverySource.Dns
                }));
            return result.ToArray();
        }

        public IEnumerable<Uri> FindServerByDnsOrGetFromCache(string a_mailAddress) {
			var domain = ATMailAddressHelper.GetNormalizedDomainFromMail(a_mailAddress);
            // A mail address without a usable domain returns an empty array, and nothing is cached
            // for it.
            if(string.IsNullOrWhiteSpace(domain))
                return new Uri[0];
            lock(m_sync) {
                if(m_cache.ContainsKey(domain))
                    return m_cache[domain];
            }
			// The lookup runs outside the lock, so two callers asking for the same uncached domain
			// may both query DNS; the later result overwrites the earlier one.
			var urisFound = FindAndGetUris(domain);
			var uris = urisFound as Uri[] ?? urisFound.ToArray();
			lock (m_sync){
				m_cache[domain] = uris;
            }
            return uris;
        }

        /// <summary>
        /// Runs the uncached lookup as a thread-pool task and bypasses the per-instance cache.
        /// </summary>
        public static Task<IEnumerable<Uri>> FindAndGetUrisAsync(string a_domain) {                                 		
            return Task.Run(() => FindAndGetUris(a_domain));
        }

        public static IEnumerable<Uri> FindAndGetUris(string a_domain) {                                 		
			var uris = new List<Uri>();
			FindDnsUrisAndAddToList(DnsSearchHostBaseTemplate1, a_domain, uris);
			if(uris.Count == 0)
				FindDnsUrisAndAddToList(DnsSearchHostBaseTemplate2, a_domain, uris);
            return uris;
        }

        private static void FindDnsUrisAndAddToList(string a_hostbase, string a_domain, List<Uri> a_uris)
        {
            // Any exception is logged and swallowed. A failed query just adds no URIs, which lets
            // FindAndGetUris go on to the external name.
            try
            {
				var searchHostBase = string.Format (a_hostbase, a_domain, a_uris);
				FindDnsUrisAndAddToList(searchHostBase, a_uris);
            } catch (Exception x) {
                AtlasCltLog.Connection.TRACE(x, null, ATLogEventType.Auto, ATLogLevel.Debug);
            }
        }

        private static void FindDnsUrisAndAddToList(string a_hostname, List<Uri> a_uris) {
            AtlasCltLog.Connection.TRACE("FindDnsUrisAndAddToList: " + a_hostname, null, ATLogEventType.Auto, ATLogLevel.Debug);
            var dnsLookup = new ATDnsLookup();

            var result = dnsLookup.Lookup(a_hostname, ATDnsLookup.DNSTypes.DNS_TYPE_SRV, (uint)0);
            // Only the first SRV record in the returned order is used; priority and weight are
            // logged but do not affect the choice.
            foreach (var o in result) {
                var wrapper = (ATDnsLookup.DNS_WRAPPER)o;
                if (wrapper.dnsType == ATDnsLookup.DNSTypes.DNS_TYPE_SRV) {
                    var srv = (ATDnsLookup.DNS_SRV_DATA)wrapper.dnsData;
                    AtlasCltLog.Connection.TRACE("SRV:  {0} {1} {2} {3}", new object[] { srv.pNameNext, srv.wPort, srv.wPriority, srv.wWeight }, ATLogEventType.Auto, ATLogLevel.Debug);
                    Uri uri = CreateUri("net.tcp", srv.pNameNext, srv.wPort);
                    // A target that UriBuilder rejects makes CreateUri return null and is skipped.
                    if(uri != null)
                        a_uris.Add(uri);
                    break;
                }
            }
        }

        private static Uri CreateUri(string a_scheme, string a_host, int a_port) {
            try {
                var uriBuilder = new UriBuilder(a_scheme, a_host, a_port);
                return uriBuilder.Uri;
            } catch (Exception x) {
                AtlasCltLog.Connection.TRACE(x, null, ATLogEventType.Auto, ATLogLevel.Debug);
                return null;
            }
        }
    }
}
