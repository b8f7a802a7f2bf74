/*
 * Runs a whole-subtree search under the virtual directory's DN for every entry with any
 * objectClass, and turns the hits into VDRecord values for a waiting caller. Create builds the
 * request, including a principal made from an optional SID and endpoint, and the caller then hands
 * the job to the directory. While the search runs, OnNewResult collects raw entries under a lock.
 * OnExecuteDone then converts them into Results and only afterwards sets the caller's event, so a
 * thread that wakes on that event sees the finished list.
 */
using System.Collections.Generic;
using System.Threading;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Security;


namespace CALBEREL.Atlas.VDir.Endpoint
{
    class PreviewDataJob : VDJobSearch
    {
        /// <summary>
        /// Filled only in OnExecuteDone, and before the finished event is set, so readers should
        /// wait on that event first.
        /// </summary>
        public List<VDRecord> Results { get; private set; }

        /// <summary>
        /// Guards m_resultsRfc, because OnNewResult may be called from several threads.
        /// </summary>
        private object m_sync = new object();

        /// <summary>
        /// Supplied and owned by the caller; this job only sets it, once, at the end of execution.
        /// </summary>
        private ManualResetEvent m_jobFinishedEvent;
        private List<RfcSearchResultEntry> m_resultsRfc;
        /// <summary>
        /// Shared by all jobs and built lazily from the default schema; if that build yields no
        /// IDs, the list stays empty and is rebuilt on the next call.
        /// </summary>
        private static List<string> s_attributes;

        /// <summary>
        /// Private, so instances come only from Create, which builds the search request.
        /// </summary>
        private PreviewDataJob(ManualResetEvent a_jobFinishedEvent, IVDVirtualDirectory a_vdir, RfcSearchRequest a_request)
            : base(a_vdir, a_request)
        {
            m_jobFinishedEvent = a_jobFinishedEvent;
            m_resultsRfc = new List<RfcSearchResultEntry>();
            Results = new List<VDRecord>();
        }

        /// <summary>
        /// An empty SID or a null endpoint just leaves that identity out of the principal.
        /// </summary>
        public static PreviewDataJob Create(ManualResetEvent a_jobFinishedEvent, IVDVirtualDirectory a_vdir, VDEndpointBase a_endpoint, string a_sid)
        {
            return new PreviewDataJob(a_jobFinishedEvent, a_vdir, CreateSearchRequest(a_vdir, a_endpoint, a_sid));
        }

        private static RfcSearchRequest CreateSearchRequest(IVDVirtualDirectory a_vdir, VDEndpointBase a_endpoint, string a_sid)
        {
            return new RfcSearchRequest(a_vdir.DN,
                                        2, // = Scope: WholeSubtree
                                        3, // = alias dereferencing; 3: default --> alias objects are dereferenced
                                        100, // = size limit; 100 should be enough
                                        300, // = timelimit
                                        false, // = attributesonly
                                        new RfcFilter("(objectClass=*)"), // = filter
                                        GetAttributes(), // = attributes
                                        CreateVDPrincipal(a_sid, a_endpoint),
                                        ATGuid.EmptyGuid());
        }

        /// <summary>
        /// Returns a fresh array on each call, so callers cannot alter the cached list; schema
        /// attributes with a null ID are skipped.
        /// </summary>
        private static string[] GetAttributes()
        {
            if (s_attributes != null && s_attributes.Count > 0) { return s_attributes.ToArray(); }

            s_attributes = new List<string>();

            foreach (VDConfigSchemaAttribute attribute in VDConfigSchema.DefaultSchema.Attributes) {
                if (attribute.ID != null) {
                    s_attributes.Add(attribute.ID.ToString());
                }
            }

            return s_attributes.ToArray();
        }

        private static VDPrincipal CreateVDPrincipal(string a_sid, VDEndpointBase a_endpoint)
        {
            VDPrincipal principal = new VDPrincipal();

            AddWindowsUserIdentity(principal, a_sid);
            AddEndpointIdentity(principal, a_endpoint);

            return principal;
        }

        private static void AddWindowsUserIdentity(VDPrincipal a_principal, string a_sid)
        {
            if (string.IsNullOrEmpty(a_sid)) { return; }
            // A SID string that is not well formed makes the SecurityIdentifier constructor throw,
            // and that exception propagates out of Create.
            VDWindowsUserIdentity sIdentity = new VDWindowsUserIdentity(new System.Security.Principal.SecurityIdentifier(a_sid));
            a_principal.AddIdentity(sIdentity);
        }

        private static void AddEndpointIdentity(VDPrincipal a_principal, VDEndpointBase a_endpoint)
        {
            if (a_endpoint == null) { return; }
            VDEndpointIdentity endpointIdentity = new VDEndpointIdentity(a_endpoint);
            a_principal.AddIdentity(endpointIdentity);
        }

        protected override void OnExecuteStart()
        {
        }

        protected override void OnExecuteDone()
        {
            // Conversion must come before Set; the other order would let the waiting thread read a
            // partly filled Results.
            ConverRfcsToVDRecords();
            m_jobFinishedEvent.Set();
        }

        protected internal override void OnNewResult(RfcSearchResultEntry a_resultEntry)
        {
            lock (m_sync)
            {
                m_resultsRfc.Add(a_resultEntry);
            }
        }

        /// <summary>
        /// Adds no infrastructure entries and reports true to the base search.
        /// </summary>
        protected override bool GenerateInfrastructureResults(CALBEREL.Atlas.VDir.LDAP.Rfc2251.RfcSearchRequest a_request, System.Collections.Generic.List<VDAdapterBase> a_adapterList)
        {
            return true;
        }

        /// <summary>
        /// Produces one record per collected entry, in arrival order.
        /// </summary>
        private void ConverRfcsToVDRecords()
        {
            foreach (RfcSearchResultEntry result in m_resultsRfc)
            {
                Results.Add(ConvertRfc2VDRecord(result));
            }
        }

        /// <summary>
        /// Keeps only the first value of each attribute. Attributes that are null, have no values,
        /// or are unknown to the default schema are dropped. For example, a string attribute with
        /// values "a" and "b" becomes a single VDValue holding "a".
        /// </summary>
        private VDRecord ConvertRfc2VDRecord(RfcSearchResultEntry a_rfcResult)
        {
            VDRecord record = new VDRecord();

            RfcPartialAttributeList attributeList = a_rfcResult.attributes;
            for (int i = 0; i < attributeList.size(); i++)
            {
                RfcPartialAttribute attribute = attributeList.toArray()[i];

                if (attribute == null || attribute.ValueCount == 0) { continue; }

                object value = null;
                VDConfigSchemaAttribute attrSchema = VDConfigSchema.DefaultSchema.GetAttribute(attribute.type);
                if (attrSchema != null)
                {
                    // Image attributes (the schema's only byte-valued kind) keep their raw
                    // bytes; every other type is read as a string.
                    if (attrSchema.AttributeType != AttributeType.Image)
                    {
                        value = attribute.GetStringValue(0);
                    }
                    else
                    {
                        value = attribute.GetByteValue(0);
                    }
                }

                // The value stays null when the schema has no entry for the type, so such
                // attributes never reach the record.
                if (value != null)
                {
                    record.AddValue(new VDValue(attribute.type, value));
                }
            }

            return record;
        }
    }
}
