/*
 * A local address book adapter of type TESTLOCAL, backed by a VDIndexStrategyCS, is fed from the
 * static TestContacts.Data list, together with its query, its configuration and a factory that
 * builds both. SetConfiguration must run before BeginInitialize, GetSearchWorker or any
 * configuration-backed property, because it creates the strategy and stores the serial they read.
 * When the strategy raises OnSchedule, every test contact goes through the "mapi" mapping into
 * AddContact, and ScanFinished follows. A query forwards requests to the strategy's search worker.
 * For each hit it finds the contact whose "Id" equals the hit's first RDN value, maps that contact
 * again and raises the new entries. The factory returns null for any type other than TESTLOCAL.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.LDAP.Rfc2251;
using CALBEREL.Atlas.VDir.Mapping;
using CALBEREL.Atlas.VDir.Security;

namespace VDirEngine.Tests
{
    /// <summary>
    /// The contacts the test gives to the local adapter (source column name to value).
    /// </summary>
    public static class TestContacts
    {
        /// <summary>
        /// Shared by every test in the process and read only when a scan or a query runs, so the
        /// data must be in place before the schedule fires. Queries match on the "Id" value and
        /// take the first contact with it.
        /// </summary>
        public static List<Dictionary<string, string>> Data = new List<Dictionary<string, string>>();

        /// <summary>
        /// The adapter's default mapping "mapi": source columns of the test data to attributes of
        /// the VDir schema.
        /// </summary>
        public static VDMapping CreateMapping()
        {
            // "mapi" is the key that CreateEntries looks up in the adapter's Mapping, and
            // TestLocalAdapterConfig stores this mapping under that key.
            var mapping = new VDMapping { Name = "mapi" };
            // TestLocalQuery looks up a hit's contact by comparing this raw "Id" column with the
            // first RDN value of the index result.
            Add(mapping, "Id", "entryID");
            Add(mapping, "LastName", "sn");
            Add(mapping, "FirstName", "givenName");
            Add(mapping, "Company", "company");
            Add(mapping, "Phone", "telephoneNumber");
            Add(mapping, "Mobile", "mobile");
            Add(mapping, "Mail", "mail");
            // The infrastructure attributes every adapter mapping carries (as 013's default mapping).
            foreach (var column in new IVDColumn[] { new VDConstColumnVDir(), new VDConstColumnAdapter(), new VDConstColumnDistinguishedName() })
            {
                // Each constant column's ID string serves as its destination attribute, with a
                // plain copy strategy and no flags.
                mapping.AddMappingEntry(new VDMappingEntry(column, column.ID.ToString(), new VDCopyTransferStrategySettings(), VDMappingEntryFlags.None));
            }
            return mapping;
        }

        /// <summary>
        /// One copy entry from a source column name, as used in the TestContacts dictionaries, to a
        /// schema attribute.
        /// </summary>
        private static void Add(VDMapping a_mapping, string a_source, string a_attribute)
        {
            a_mapping.AddMappingEntry(new VDMappingEntry(a_source, a_attribute, new VDCopyTransferStrategySettings()));
        }
    }

    /// <summary>
    /// A local address book adapter (type TESTLOCAL) in the way of the client's CLTMAPI adapter: it
    /// keeps its contacts in the Lucene index of a <see cref="VDIndexStrategyCS"/>. When the index
    /// strategy schedules a scan, the adapter transfers the test data through its mapping into
    /// result entries and hands them to the strategy, in place of reading an Outlook folder.
    /// </summary>
    public class TestLocalAdapter : VDAdapterBase
    {
        /// <summary>
        /// One string serves as proxy type, adapter type, the config's AdapterType and the
        /// factory's match key, so all of them stay in step.
        /// </summary>
        public const string Type = "TESTLOCAL";

        /// <summary>
        /// Set by SetConfiguration. Guid, Name, Mapping and the other configuration-backed
        /// properties dereference it.
        /// </summary>
        private VDAdapterSerial m_configuration;
        /// <summary>
        /// Created on the first SetConfiguration only. Later calls reconfigure the same instance,
        /// so OnIndexSchedule stays subscribed once and a scan does not run twice.
        /// </summary>
        private VDIndexStrategyCS m_indexStrategy;

        public TestLocalAdapter(IVDVirtualDirectory a_vd) : base(a_vd)
        {
        }

        public override void SetConfiguration(VDAdapterSerial a_configuration)
        {
            base.SetConfiguration(a_configuration);
            m_configuration = a_configuration;
            if (m_indexStrategy == null)
            {
                m_indexStrategy = new VDIndexStrategyCS();
                m_indexStrategy.OnSchedule += OnIndexSchedule;
            }
            // Each call passes this adapter and a new default VDIndexSchedule.
            m_indexStrategy.SetConfiguration(this, new VDIndexSchedule());
        }

        /// <summary>
        /// Gives tests direct access to the index strategy, beyond the IndexStrategy interface.
        /// </summary>
        public VDIndexStrategyCS Strategy => m_indexStrategy;

        /// <summary>
        /// One full scan: every test contact through the mapping into the index.
        /// </summary>
        private void OnIndexSchedule()
        {
            // A contact whose transfer fails yields an empty list and adds nothing to the index.
            foreach (var contact in TestContacts.Data)
            {
                CreateEntries(contact).ForEach(m_indexStrategy.AddContact);
            }
            // Called once per scan after all contacts, including when the list is empty.
            m_indexStrategy.ScanFinished();
        }

        /// <summary>
        /// A source record through the adapter's mapping into result entries below the adapter.
        /// </summary>
        internal List<RfcSearchResultEntry> CreateEntries(Dictionary<string, string> a_contact)
        {
            // Each dictionary pair becomes a VDValue named by its source column, such as
            // "LastName" = "Meier".
            var record = new VDRecord();
            foreach (var kvp in a_contact)
            {
                record.AddValue(new VDValue(kvp.Key, kvp.Value));
            }

            // The transferer builds result entries below this adapter.
            var transferer = new VDAdapterSearchResultTransferer(new VDDefaultTransferStrategyFactory(), this);
            // The Dictionary indexer throws KeyNotFoundException if the stored configuration has
            // no "mapi" mapping. When the transfer reports false, the result is an empty list.
            if (!Mapping["mapi"].Transfer(transferer, record, true, null))
            {
                return new List<RfcSearchResultEntry>();
            }
            // OfType drops any result that is not an RfcSearchResultEntry.
            return transferer.Result.OfType<RfcSearchResultEntry>().ToList();
        }

        public override string GetProxyType() => Type;
        /// <summary>
        /// These properties read the stored serial, so they reflect the last SetConfiguration.
        /// </summary>
        public override ATGuid Guid => m_configuration.Guid;
        public override string GetAdapterType() => Type;
        public override string Name => m_configuration.Name;
        public override string DisplayName => m_configuration.DisplayName;
        public override VDAccessControlList Acl => m_configuration.Acl;
        public override ATGuid DialParamGuid => m_configuration.DialParamGuid;
        public override bool Autostart => m_configuration.Autostart;
        public override VDAdapterCache Cache => m_configuration.Cache;
        public override string Classification => m_configuration.Classification;
        public override int Priority => m_configuration.Priority;
        public override bool UseFuzzySearch => m_configuration.UseFuzzySearch;
        public override int IconIndex => 0;
        public override Dictionary<string, VDMapping> Mapping => m_configuration.Mapping;
        public override IVDIndexStrategy IndexStrategy => m_indexStrategy;

        /// <summary>
        /// No separate scan workers are running, because the scan is synchronous inside
        /// OnIndexSchedule.
        /// </summary>
        public override List<IVDSearchWorker> GetRunningIndexScanSearchWorkers() => new List<IVDSearchWorker>();

        public override IVDAdapterAdminConfig GetAdapterConfig()
        {
            // SetSerial stores a Clone of the serial, not the adapter's own instance.
            var config = new TestLocalAdapterConfig(VirtualDirectory);
            config.SetSerial(m_configuration);
            return config;
        }

        public override void BeginInitialize()
        {
            base.BeginInitialize();
            // Requires an earlier SetConfiguration, since m_indexStrategy is null until then.
            m_indexStrategy.Initialize();
            // Initialized and ready: the engine activates the adapter afterwards.
            State = VDAdapterState.Deactivated;
        }

        public override void BeginDeinitialize()
        {
            base.BeginDeinitialize();
            // The strategy is deinitialized after the base, mirroring BeginInitialize, and the
            // adapter returns to Unitialized.
            m_indexStrategy.Deinitialize();
            State = VDAdapterState.Unitialized;
        }

        /// <summary>
        /// Every call wraps a fresh index search worker. The wrapper subscribes to that worker's
        /// events in its constructor.
        /// </summary>
        public override IVDSearchWorker GetSearchWorker() => new TestLocalQuery(this, m_indexStrategy.GetSearchWorker());

        public override XElement CreateConfigXml()
        {
            return base.CreateConfigXml();
        }
    }

    /// <summary>
    /// The adapter's query, in the way of CLTMAPIQuery: the index strategy's search worker finds
    /// the entries (the CS index returns their entry ids), and each one is read from the source
    /// (the test data) and transferred through the mapping.
    /// </summary>
    public class TestLocalQuery : IVDSearchWorker
    {
        private readonly TestLocalAdapter m_adapter;
        private readonly IVDSearchWorker m_index;

        public TestLocalQuery(TestLocalAdapter a_adapter, IVDSearchWorker a_index)
        {
            m_adapter = a_adapter;
            m_index = a_index;
            // Results pass through Index_OnNewResult. State changes are re-raised with the query
            // as sender, so listeners see this worker rather than the inner one.
            m_index.OnNewResult += Index_OnNewResult;
            m_index.OnStateChange += (w, state) => OnStateChange?.Invoke(this, state);
        }

        private void Index_OnNewResult(IVDSearchWorker a_worker, RfcSearchResultEntry a_found)
        {
            // The first RDN value of the found entry's name is used as the entry id, so the RDN
            // list must not be empty.
            string entryId = a_found.objectName.GetRDNList()[0].Value;
            // Contacts without an "Id" key never match.
            var contact = TestContacts.Data.FirstOrDefault(c => c.TryGetValue("Id", out string id) && id == entryId);
            if (contact == null)
            {
                // A hit with no matching contact is dropped without raising a result.
                return;
            }
            foreach (var entry in m_adapter.CreateEntries(contact))
            {
                // The found entry's fuzzyMatch and priority values are copied onto each freshly
                // mapped entry. An attribute the hit lacks is skipped.
                foreach (string attribute in new[] { "fuzzyMatch", "priority" })
                {
                    if (a_found.TryGetValue(attribute, out IVDValue value))
                    {
                        entry.AddValue(value);
                    }
                }
                // Raised once per mapped entry, so one hit can give zero or several results.
                OnNewResult?.Invoke(this, entry);
            }
        }

        public VDAdapterBase Adapter => m_adapter;
        public VDSearchWorker_State State => m_index.State;
        public void Execute(List<RfcSearchRequest> a_requests) => m_index.Execute(a_requests);
        public int MaxNumberRequestsAggregatable => m_index.MaxNumberRequestsAggregatable;
        public void CancelOperation() => m_index.CancelOperation();
        public string GetErrorMsg() => m_index.GetErrorMsg();
        public void Reset() => m_index.Reset();
        public double DurationIndex => m_index.DurationIndex;
        /// <summary>
        /// Zero, because reading the source is a lookup in TestContacts.Data rather than a database
        /// query.
        /// </summary>
        public double DurationDB => 0;
        public event VDSearchWorker_NewResultDelegate OnNewResult;
        public event VDSearchWorker_StateDelegate OnStateChange;
    }

    /// <summary>
    /// Configuration of the TESTLOCAL adapter, read from the stored XML like the other adapter
    /// configurations (VDAdapterConfigBase.SetConfiguration).
    /// </summary>
    public class TestLocalAdapterConfig : VDAdapterConfigBase
    {
        /// <summary>
        /// Default serial of a new config: type TESTLOCAL, classification "private". The
        /// constructor adds the mapping.
        /// </summary>
        private VDAdapterSerial m_serial = new VDAdapterSerial { AdapterType = TestLocalAdapter.Type, Classification = "private" };

        public TestLocalAdapterConfig(IVDVirtualDirectory a_vd) : base(a_vd)
        {
            // The default mapping goes under "mapi", the key the adapter's CreateEntries requires.
            m_serial.Mapping["mapi"] = TestContacts.CreateMapping();
        }

        /// <summary>
        /// Replaces the whole serial, including its mappings, with a Clone of the given one.
        /// </summary>
        internal void SetSerial(VDAdapterSerial a_serial) => m_serial = a_serial.Clone();

        public override void BeginInitialize()
        {
            base.BeginInitialize();
            // No source connection is opened, so the config becomes Initialized right after the
            // base call.
            State = VDAdapterConfigState.Initialized;
        }

        public override string GetProxyType() => TestLocalAdapter.Type;
        /// <summary>
        /// Returns a Clone, not m_serial itself.
        /// </summary>
        public override VDAdapterSerial GetConfiguration() => m_serial.Clone();
        public override ATGuid Guid => m_serial.Guid;
        public override string AdapterType => TestLocalAdapter.Type;
        /// <summary>
        /// Setters write straight into m_serial, so a later GetConfiguration includes them.
        /// </summary>
        public override string Name { get => m_serial.Name; set => m_serial.Name = value; }
        public override string DisplayName { get => m_serial.DisplayName; set => m_serial.DisplayName = value; }
        public override string Description { get => m_serial.Description; set => m_serial.Description = value; }
        public override VDAccessControlList Acl { get => m_serial.Acl; set => m_serial.Acl = value; }
        public override ATGuid DialParamGuid { get => m_serial.DialParamGuid; set => m_serial.DialParamGuid = value; }
        public override int Priority { get => m_serial.Priority; set => m_serial.Priority = value; }
        public override bool UseFuzzySearch { get => m_serial.UseFuzzySearch; set => m_serial.UseFuzzySearch = value; }
        public override bool Autostart { get => m_serial.Autostart; set => m_serial.Autostart = value; }
        public override VDAdapterCache Cache { get => m_serial.Cache; set => m_serial.Cache = value; }
        public override string Classification { get => m_serial.Classification; set => m_serial.Classification = value; }
        public override string[] GetMappingKeys() => m_serial.Mapping.Keys.ToArray();
        /// <summary>
        /// An unknown key throws KeyNotFoundException from the Dictionary indexer.
        /// </summary>
        public override VDMapping GetCurrentMapping(string a_mappingKey) => m_serial.Mapping[a_mappingKey];
        public override void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping) => m_serial.Mapping[a_mappingKey] = a_mapping;
        /// <summary>
        /// Accepts any mapping without checks.
        /// </summary>
        public override void VerifyMapping(string a_mappingKey, VDMapping a_mapping) { }
        /// <summary>
        /// A new mapping on every call, whatever the key.
        /// </summary>
        public override VDMapping GetDefaultMapping(string a_mappingKey) => TestContacts.CreateMapping();
        /// <summary>
        /// The config has no readable source: no columns, connection setup returns false and there
        /// is no next record.
        /// </summary>
        public override IVDColumn[] GetSourceColumns(string a_mappingKey, string a_sid) => new IVDColumn[0];
        public override bool InitializeSourceDataConnection(string a_mappingKey) => false;
        public override VDRecord GetNextSourceData(string a_mappingKey, string a_sid) => null;
        public override void SetConfigValue(string a_paramName, string a_paramValue) => m_serial.SetConfigValue(a_paramName, a_paramValue);
    }

    /// <summary>
    /// The adapter factory of the client-mode module (004) for the test: in place of the Outlook
    /// adapters CLTMAPI and CLTMAPICONTACTS, the TESTLOCAL adapter.
    /// </summary>
    public class TestModeClientAdapterFactory : IVDAdapterFactory
    {
        /// <summary>
        /// One description only, of type TESTLOCAL, with texts from VDirCltResX. The logger is not
        /// used.
        /// </summary>
        public ArrayList GetAdapterTypesEx(ATProductCALBEREL a_product, CALBEREL.Atlas.Log.IATLog a_logger) =>
            new ArrayList { new VDAdapterDescription(TestLocalAdapter.Type, VDirCltResX.Ids_VDAdapterDescriptionMAPIPFNameObj, VDirCltResX.Ids_VDAdapterDescriptionMAPIPFDescObj) };
        /// <summary>
        /// Same list, passing a null logger.
        /// </summary>
        public ArrayList GetAdapterTypes(ATProductCALBEREL a_product) => GetAdapterTypesEx(a_product, null);
        public VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vdir) =>
            a_type == TestLocalAdapter.Type ? new TestLocalAdapterConfig(a_vdir) : null;
        /// <summary>
        /// The serial argument is ignored. The config starts from its default serial.
        /// </summary>
        public VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vdir, object a_serial) => CreateAdapterConfig(a_type, a_vdir);
        public VDAdapterBase CreateAdapter(string a_type, IVDVirtualDirectory a_vdir) =>
            a_type == TestLocalAdapter.Type ? new TestLocalAdapter(a_vdir) : null;
    }
}
