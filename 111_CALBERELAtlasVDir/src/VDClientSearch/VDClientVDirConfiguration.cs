/*
 * Sets up one shared engine configuration that several clients attach to and detach from, counted
 * by reference. The first TryInit builds the configuration proxy with a single local VDir, creates
 * every adapter stored in the adapter config files, optionally creates or repairs the default
 * contacts adapter, subscribes to adapter-change notifications and finally brings up one endpoint
 * from an embedded XML configuration. Later callers only receive the existing proxy. Each adapter
 * and the endpoint is parsed from XML, registered with the engine, activated and then polled until
 * it reports Active or Error or a timeout passes. ReleaseClient undoes one attach, and the last
 * release shuts the engine down. TryInit, ReleaseClient and Shutdown take the same lock, so they
 * run one at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.VDClientSearch
{
    /// <summary>
    /// Singleton reached through Instance. Callers pair each TryInit that returned true with one
    /// ReleaseClient. A TryInit that returns false has already withdrawn its own count, so it must
    /// not be released.
    /// </summary>
    internal class VDClientVDirConfiguration
    {
        /// <summary>
        /// Created eagerly by the static field initializer, so the object exists before the first
        /// access to Instance and there is no lazy-creation race.
        /// </summary>
        private static readonly VDClientVDirConfiguration _instance = new VDClientVDirConfiguration();
        /// <summary>
        /// Proxy to the engine and its VDir. It is replaced by a new object on every full
        /// initialization and is passed to clients through VDClientConfig.VDirAdminConfig. Shutdown
        /// does not clear the field; it only sets the proxy's VdEngine and VDir to null. After the
        /// last ReleaseClient the field still refers to the old proxy until the next first TryInit
        /// replaces it.
        /// </summary>
        private VDClientConfigProxy m_vdConfig;
        /// <summary>
        /// Number of attached clients. TryInit increments it before deciding anything. The value 1
        /// therefore means the current caller is the first and must initialize, while 2 or more
        /// means an earlier caller already did. The field is static and the lock belongs to the
        /// instance, but with the single instance both act as one guard.
        /// </summary>
        private static int s_clientCounter = 0;
        /// <summary>
        /// Raised again, with the proxy's sender and arguments, each time the proxy reports an
        /// adapter change. This only happens between the subscription in Init and the
        /// unsubscription in Shutdown.
        /// </summary>
        public event EventHandler<EventArgs> OnAdaptersChanged;
        /// <summary>
        /// Guards the counter and the proxy. Monitor locks are re-entrant for the same thread. That
        /// lets TryInit call IsInitalized and Shutdown, and lets ReleaseClient call
        /// IsNoClientAttached and Shutdown, while already holding the lock.
        /// </summary>
        private readonly object m_sync = new object();

        /// <summary>
        /// Private, so Instance stays the only object of this class.
        /// </summary>
        private VDClientVDirConfiguration()
        {
        }

        public static VDClientVDirConfiguration Instance
        {
            get { return _instance; }
        }

        /// <summary>
        /// Attaches a caller and makes sure the engine is set up, returning true when it is usable.
        /// For the second and later callers it only hands over the existing proxy. For the first
        /// caller it runs the full Init. On failure it shuts down whatever was partly built and
        /// withdraws its own count, so a later TryInit starts again from a counter of 1 and retries
        /// the whole setup.
        /// </summary>
        public bool TryInit(VDClientConfig a_config)
        {
            lock (m_sync)
            {
                // Counting first is what IsInitalized relies on. Example: with no clients the
                // counter goes from 0 to 1, IsInitalized sees 1 and reports false, and Init runs.
                // A second caller then moves it from 1 to 2 and takes the shortcut below.
                Interlocked.Increment(ref s_clientCounter);

                if (IsInitalized())
                {
                    // An admin config the caller already set is left alone. Only a missing one is
                    // filled with the shared proxy.
                    if (a_config.VDirAdminConfig == null)
                    {
                        a_config.VDirAdminConfig = m_vdConfig;
                    }

                    Log.Common.TRACE("VDir already initialized");

                    // A failed first attempt withdraws its count before the lock is released. So a
                    // counter above 1 here means an earlier TryInit succeeded and the count has
                    // not dropped back to 0 since then.
                    return true;
                }

                if (Init(a_config))
                {
                    Log.Common.INFO("Init VDir succeeded");
                    return true;
                }

                Log.Common.ERROR("Failed to init VDir");
                // Shutdown copes with a proxy that was never created or whose engine is already
                // null, so it can follow a failure at any stage of Init. If the event subscription
                // was already made, Shutdown removes it.
                Shutdown();
                // Undoes the increment at the top, returning the counter to its previous value,
                // normally 0.
                Interlocked.Decrement(ref s_clientCounter);
                return false;
            }
        }

        /// <summary>
        /// True once more than one client is counted. This is only meaningful inside TryInit after
        /// the caller's own increment. A lone attached client gives 1 and reads as not initialized.
        /// </summary>
        private bool IsInitalized()
        {
            lock (m_sync)
            {
                return s_clientCounter > 1;
            }
        }
        /// <summary>
        /// Result of looking for the default contacts adapter among the stored adapter configs. A
        /// fresh instance means none was found: ConfigurationExists is false and Name and the
        /// display name are empty. Init fills it from the one matching stored config.
        /// </summary>
        class DefaultOutlookAdapterState
        {
            /// <summary>
            /// Fixed adapter id that marks the default contacts adapter. Stored configs carrying it
            /// are kept out of the general creation pass. A newly created default adapter is always
            /// registered and written to file under this id.
            /// </summary>
            internal static readonly ATGuid OlDefaultContactAdapterId = ATGuid.Parse("{E7074100-5CF5-4682-B412-441979794AEC}");
            /// <summary>
            /// Private because it only feeds IsExistingConfigOldAndInvalid. It stays empty until
            /// Init reads it from the XML.
            /// </summary>
            private string m_displayName;

            public bool ConfigurationExists { get; private set; }
            public string Name { get; private set; }
            public ATGuid AdapterId { get; private set; }
            public string AdapterXmlConfig { get; private set; }

            /// <summary>
            /// Uses empty strings instead of null. Name is passed on unchanged to
            /// TryCreateAdapterDefaultOutlookContacts when the stored config is outdated.
            /// </summary>
            public DefaultOutlookAdapterState()
            {
                Name = string.Empty;
                m_displayName = string.Empty;
            }

            /// <summary>
            /// A stored config whose XML yields a null or empty display name is treated as
            /// outdated, and Init rebuilds it. The property is also true on an instance where Init
            /// was never called, which is why Init checks ConfigurationExists first.
            /// </summary>
            public bool IsExistingConfigOldAndInvalid
            {
                get { return string.IsNullOrEmpty(m_displayName); }
            }

            /// <summary>
            /// Records the id and the raw XML, and gets both names from one call to
            /// ConfigFileServices.GetNameAndDisplayName. The first tuple item becomes Name and the
            /// second becomes the display name.
            /// </summary>
            public void Init(ATGuid a_adapterId, string a_adapterXmlConfig)
            {
                ConfigurationExists = true;
                AdapterId = a_adapterId;

                var configTuple = ConfigFileServices.GetNameAndDisplayName(a_adapterXmlConfig);
                Name = configTuple.Item1;
                m_displayName = configTuple.Item2;
                AdapterXmlConfig = a_adapterXmlConfig;
            }

            /// <summary>
            /// Compares by ATGuid equality against the fixed id. Used both to exclude the default
            /// adapter from the general pass and to find it.
            /// </summary>
            public static bool IsDefaultOlContactsAdapter(ATGuid a_adapterId)
            {
                return OlDefaultContactAdapterId == a_adapterId;
            }
        }

        #region Init VDir

        /// <summary>
        /// Full first-time setup, run only under TryInit's lock. The order matters. The VDir must
        /// exist before adapters are imported into it. The stored configs are read once and shared
        /// by the general pass and the default-adapter lookup. The endpoint comes last. Failures of
        /// single adapters are only logged and do not make Init fail. The result is false only when
        /// the VDir cannot be created or the endpoint does not become active.
        /// </summary>
        private bool Init(VDClientConfig a_config)
        {
            if (!TryInitVDir(a_config))
            {
                return false;
            }

            // Each entry pairs an adapter id (Item1) with its stored XML (Item2).
            var allAdapterConfigsIdToXmlConfig = ConfigFileServices.ReadAdapterConfigs();
            CreateAdaptersFromFileWithTheExceptionOfDefaultOlAdapter(allAdapterConfigsIdToXmlConfig);
            // The default contacts adapter is handled only when the caller's config asks for it.
            // Otherwise a stored default config is neither created nor changed.
            if (a_config.IsConnectToOutlookDefaultContactsFolder)
            {
                var defaultOutlookAdapterState = GetDefaultOutlookAdapterState(allAdapterConfigsIdToXmlConfig);
                if (defaultOutlookAdapterState.ConfigurationExists)
                {
                    // An outdated stored config is discarded together with its index directory,
                    // and a fresh default config is generated. The old Name is passed as the
                    // display-name argument. Example: a stored config with a Name but no display
                    // name is replaced by a newly generated one built with that Name.
                    if (defaultOutlookAdapterState.IsExistingConfigOldAndInvalid)
                    {
                        ConfigFileServices.RemoveAdapterConfig(defaultOutlookAdapterState.AdapterId);
                        ConfigFileServices.RemoveLuceneIndexDirectory(defaultOutlookAdapterState.AdapterId);

                        var created = TryCreateAdapterDefaultOutlookContacts(defaultOutlookAdapterState.Name);
                        LogCreateAdapterDefaultOutlookContacts(created);
                    }
                    else
                    {
                        // A current stored config is reused, first passed through
                        // ModifyAdapterStateToCheckIndex as all other stored adapters are. The
                        // bool result is ignored here, so a failure shows only in
                        // TryCreateAdapter's own log, not through
                        // LogCreateAdapterDefaultOutlookContacts.
                        var modifiedConfig = ConfigFileServices.ModifyAdapterStateToCheckIndex(defaultOutlookAdapterState.AdapterXmlConfig);
                        TryCreateAdapter(modifiedConfig, DefaultOutlookAdapterState.OlDefaultContactAdapterId);
                    }
                }
                else
                {
                    // No stored config was found. A new one is generated with the empty default
                    // display name and written to file, so later starts find it.
                    var created = TryCreateAdapterDefaultOutlookContacts();
                    LogCreateAdapterDefaultOutlookContacts(created);
                }
            }

            // Subscribed only after all adapters have been created, and before the endpoint step.
            // If the endpoint then fails, TryInit's Shutdown removes this subscription again. Each
            // Init subscribes to its own new proxy.
            m_vdConfig.OnAdaptersChanged += _vdConfig_OnAdaptersChanged;

            // The endpoint result becomes Init's result.
            return TryCreateEndpointCommander();
        }
        /// <summary>
        /// Logs failure at ASSERT level and success at INFO level.
        /// </summary>
        private void LogCreateAdapterDefaultOutlookContacts(bool a_succeeded)
        {
            if (a_succeeded)
            {
                Log.Common.INFO("SUCCEEDED to create Adapter for default Outlook contacts");
            }
            else
            {
                Log.Common.ASSERT("FAILED to create Adapter for default Outlook contacts");
            }
        }
        /// <summary>
        /// Creates a new proxy every time, adds a VDir named LOCAL and initializes
        /// VDTelephonyServices with the caller's config. Only then does it expose the proxy through
        /// VDirAdminConfig. m_vdConfig is assigned before the steps that can throw. After a failure
        /// it may therefore hold a half-set-up proxy, which TryInit's Shutdown then works on. Any
        /// exception is logged and turned into false.
        /// </summary>
        private bool TryInitVDir(VDClientConfig a_config)
        {
            try
            {
                m_vdConfig = new VDClientConfigProxy();
                m_vdConfig.AddVDir("LOCAL");

                VDTelephonyServices.Init(a_config);

                // Handed to the first caller only after the VDir and telephony setup succeeded.
                // Later callers get the same object in TryInit.
                a_config.VDirAdminConfig = m_vdConfig;
                Log.Common.INFO("VDirEngine und VDConfig created and initialized successfully");
                return true;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
                return false;
            }
        }

        #region Adapters

        /// <summary>
        /// General creation pass over the stored configs, skipping the default contacts id, which
        /// Init handles separately. Each config is first rewritten by
        /// ModifyAdapterStateToCheckIndex. The rewritten XML is the one created and the one whose
        /// display name is logged. A failed adapter is logged at ASSERT level and the loop goes on
        /// with the next one. An empty sequence creates nothing.
        /// </summary>
        private void CreateAdaptersFromFileWithTheExceptionOfDefaultOlAdapter(IEnumerable<Tuple<ATGuid, string>> a_adapterIdsToXmlConfigs)
        {
            foreach (var adapterIdToXmlConfig in a_adapterIdsToXmlConfigs)
            {
                if (!DefaultOutlookAdapterState.IsDefaultOlContactsAdapter(adapterIdToXmlConfig.Item1))
                {
                    var modifiedConfig = ConfigFileServices.ModifyAdapterStateToCheckIndex(adapterIdToXmlConfig.Item2);
                    if (TryCreateAdapter(modifiedConfig, adapterIdToXmlConfig.Item1))
                    {
                        Log.Common.INFO("SUCCEEDED to create Adapter from XML file: '{0}' - '{1}'", ConfigFileServices.GetDisplayName(modifiedConfig), adapterIdToXmlConfig.Item1);
                    }
                    else
                    {
                        Log.Common.ASSERT("FAILED to create Adapter from XML file: '{0}' - '{1}'", ConfigFileServices.GetDisplayName(modifiedConfig), adapterIdToXmlConfig.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Linear search that stops at the first entry with the default id. If the id appeared
        /// twice, later entries would be ignored. Returns an uninitialized state when nothing
        /// matches.
        /// </summary>
        private DefaultOutlookAdapterState GetDefaultOutlookAdapterState(IEnumerable<Tuple<ATGuid, string>> a_adapterIdsToXmlConfigs)
        {
            var defaultOutlookAdapterState = new DefaultOutlookAdapterState();
            foreach (var adapterIdToXmlConfig in a_adapterIdsToXmlConfigs)
            {
                if (DefaultOutlookAdapterState.IsDefaultOlContactsAdapter(adapterIdToXmlConfig.Item1))
                {
                    defaultOutlookAdapterState.Init(adapterIdToXmlConfig.Item1, adapterIdToXmlConfig.Item2);
                    break;
                }
            }
            return defaultOutlookAdapterState;
        }

        /// <summary>
        /// Builds the default contacts config XML and creates the adapter from it. It then writes
        /// the config to file under the fixed id whether or not creation succeeded, so the next
        /// start finds a stored config. The written copy has ModifyAdapterStateToCheckIndex
        /// applied, the same step Init applies to configs read back from file. The adapter created
        /// now uses the unmodified XML.
        /// </summary>
        private bool TryCreateAdapterDefaultOutlookContacts(string a_displayName = "")
        {
            var adapterConfigXml = ConfigFileServices.GetAdapterDefaultOutlookContacts(a_displayName);
            var created = TryCreateAdapter(adapterConfigXml, DefaultOutlookAdapterState.OlDefaultContactAdapterId);

            adapterConfigXml = ConfigFileServices.ModifyAdapterStateToCheckIndex(adapterConfigXml);
            ConfigFileServices.WriteAdapterConfig(adapterConfigXml, DefaultOutlookAdapterState.OlDefaultContactAdapterId);

            // Logged at ASSERT level for both outcomes. Init logs the result a second time through
            // LogCreateAdapterDefaultOutlookContacts.
            Log.Common.ASSERT("Adapter for Outlook default contact '{0}' folder creation succeeded: '{1}'", DefaultOutlookAdapterState.OlDefaultContactAdapterId, created);

            return created;
        }

        /// <summary>
        /// Creates one adapter from an XML config and waits for it. It sets autostart from the
        /// deactivated-id list, imports the XML into an adapter config object through the VDir and
        /// sets the default mapping as current. It then takes the serial form, overwrites its Guid
        /// with the given id, sets an application id on its first mapping, activates it and polls
        /// its state. Any exception, including XML parse errors, is logged and reported as false.
        /// </summary>
        private bool TryCreateAdapter(string a_xmlConfig, ATGuid a_adapterId)
        {
            // Null or empty XML ends here without touching the engine.
            if (string.IsNullOrEmpty(a_xmlConfig))
            {
                return false;
            }

            try
            {
                // An adapter whose id is on the deactivated list is still created, but with
                // autostart off. Example: a listed id gives autostartAdapter false, an unlisted
                // one gives true.
                var autostartAdapter = !ConfigFileServices.GetDeactivatedAdapterIds().Contains(a_adapterId);
                a_xmlConfig = ConfigFileServices.SetAdapterAutostartOption(a_xmlConfig, autostartAdapter);

                // GetConfig strips the outer Configuration element and hands its inner XML to the
                // VDir's adapter importer.
                var adapterConfig = GetConfig(a_xmlConfig, xmlAdapterConfig => m_vdConfig.VDir.ImportAdapterConfig(xmlAdapterConfig));
                // Done on the imported object before its serial form is taken below.
                EnsureTheMostCurrentMappingIsUsed(adapterConfig);

                var adapterSerial = GetAdapterSerialConfig(adapterConfig);
                // The id is forced to the given value. This keeps the running adapter's id the
                // same as the one used for the deactivated-list check and the wait below, and, for
                // the default adapter, the one written to file.
                adapterSerial.Guid = a_adapterId;
                // Takes the first entry of the serial's Mapping collection. An empty collection
                // makes First throw, and the catch turns that into false.
                VDMappingDashboardHelper.SetApplicationId(adapterSerial.Mapping.First().Value, "MSOUTLOOK", true);
                m_vdConfig.ActivateAdapter(adapterSerial);

                // Polls by the forced id. WaitOnComponentsStateChange sets the timing.
                var adapterIsActive = WaitUntilAdapterIsActive(adapterSerial.Guid);
                if (!adapterIsActive)
                {
                    Log.Common.ERROR("Failed to create Adapter '{0}' - '{1}' - Autostart: '{2}' Id: '{3}'",
                                        adapterConfig.Name, adapterConfig.DisplayName, autostartAdapter, adapterConfig.Guid);
                    return false;
                }
                Log.Common.TRACE("Succeeded to create Adapter '{0}' - '{1}' - Autostart: '{2}' Id: '{3}'",
                                 adapterConfig.Name, adapterConfig.DisplayName, autostartAdapter, adapterConfig.Guid);
                return true;
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
                return false;
            }
        }

        /// <summary>
        /// Looks up the adapter's default mapping for the key 'mapi' and passes it to
        /// SetCurrentMapping under that mapping's own name.
        /// </summary>
        private static void EnsureTheMostCurrentMappingIsUsed(VDAdapterConfigBase a_adapterConfig)
        {
            var defaultMapping = a_adapterConfig.GetDefaultMapping("mapi");
            a_adapterConfig.SetCurrentMapping(defaultMapping.Name, defaultMapping);
        }

        /// <summary>
        /// Shared by adapters and the endpoint. It parses the whole string, selects the root
        /// element named Configuration and passes only its inner XML to the given factory. It
        /// returns null when there is no Configuration root or the factory returns null. LoadXml
        /// throws XmlException on malformed text, so the embedded endpoint constant must stay
        /// well-formed XML.
        /// </summary>
        private T GetConfig<T>(string a_xmlValue, Func<string, T> a_createConfig) where T : class
        {
            var prefilledXmlConfig = new XmlDocument();
            prefilledXmlConfig.LoadXml(a_xmlValue);
            // The path is absolute. The Configuration element must be the document root; a nested
            // one is not found.
            var configXmlNode = prefilledXmlConfig.SelectSingleNode("/Configuration");
            if (configXmlNode != null)
            {
                var adapterExportConfig = a_createConfig(configXmlNode.InnerXml);
                if (adapterExportConfig != null)
                {
                    return adapterExportConfig;
                }
            }
            return null;
        }

        /// <summary>
        /// Asks the engine to create an adapter config of the imported adapter's type in this VDir,
        /// discarding the return value. It then takes the serial configuration from the imported
        /// object, not from the engine's result.
        /// </summary>
        private VDAdapterSerial GetAdapterSerialConfig(VDAdapterConfigBase a_vdAdapterConfig)
        {
            m_vdConfig.VdEngine.CreateAdapterConfig(m_vdConfig.VDir.Guid, a_vdAdapterConfig.AdapterType);

            return a_vdAdapterConfig.GetConfiguration();
        }

        /// <summary>
        /// Each poll fetches the adapter again from the engine by VDir guid and adapter id and
        /// compares its State. Active ends the wait with true and Error ends it with false.
        /// </summary>
        private bool WaitUntilAdapterIsActive(ATGuid adapterId)
        {
            Func<bool> isSuccess = () => m_vdConfig.VdEngine.GetAdapter(m_vdConfig.VDir.Guid, adapterId).State == VDAdapterState.Active;
            Func<bool> isFailed = () => m_vdConfig.VdEngine.GetAdapter(m_vdConfig.VDir.Guid, adapterId).State == VDAdapterState.Error;
            return WaitOnComponentsStateChange(isSuccess, isFailed);
        }

        /// <summary>
        /// Polls until success, failure or timeout, checking success before failure. Trace: the
        /// counter goes from 0 to 20 with one 300 ms sleep per pass, and the pass after the
        /// twentieth sleep returns false. The wait therefore gives up after about 6 seconds and 21
        /// success checks. A null a_isFailed waits only for success or timeout. The calling thread
        /// is blocked, and under TryInit it holds m_sync the whole time.
        /// </summary>
        private bool WaitOnComponentsStateChange(Func<bool> isSuccess, Func<bool> a_isFailed = null)
        {
            var counter = 0;
            while (true)
            {
                if (isSuccess())
                {
                    return true;
                }

                if (a_isFailed != null && a_isFailed())
                {
                    return false;
                }

                // Checked after both conditions, so a component that becomes ready during the last
                // sleep is still seen.
                if (counter >= 20)
                {
                    return false;
                }
                ++counter;

                Thread.Sleep(300);
            }
        }

        #endregion

        #region Endpoints
        /// <summary>
        /// Endpoint configuration imported by TryCreateEndpointCommander. A Configuration root
        /// wraps an Endpoint of type COMMANDER with Autostart true and a SizeLimit of 300. It
        /// contains a Mapping whose MappingEntry elements pair source schema attributes with
        /// destination columns of the same ID, using an image transfer strategy for jpegPhoto. A
        /// SpecialConfig holds interim-result settings of 5 and 300. Only the inner XML of the root
        /// is imported, and any edit must keep the string well-formed.
        /// </summary>
        private const string CommanderEndpointXmlConfig =
            "<?xml version=\"1.0\" encoding=\"utf-8\"?><Configuration><Endpoint type=\"COMMANDER\"><Name>XPhone address book</Name><Description></Description><Autostart>true</Autostart><SizeLimit>300</SizeLimit><DialParameter>17de03fa-9f75-42e1-b891-296ff700d94e</DialParameter><PhoneNumberFormat>Unknown</PhoneNumberFormat><Mapping name=\"Commander\" Version=\"2\">" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>facsimileTelephoneNumber2</DisplayName><ID>facsimileTelephoneNumber2</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer Fax 2</DisplayName><ID>facsimileTelephoneNumber2</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>mobile</DisplayName><ID>mobile</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer Handy</DisplayName><ID>mobile</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>url</DisplayName><ID>url</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Webseite</DisplayName><ID>url</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>personalTitle</DisplayName><ID>personalTitle</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Position</DisplayName><ID>personalTitle</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>givenName</DisplayName><ID>givenName</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Vorname</DisplayName><ID>givenName</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>telephoneNumber3</DisplayName><ID>telephoneNumber3</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer 3</DisplayName><ID>telephoneNumber3</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>title</DisplayName><ID>title</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Titel</DisplayName><ID>title</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>postalCode</DisplayName><ID>postalCode</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Postleitzahl</DisplayName><ID>postalCode</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>custom1</DisplayName><ID>custom1</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Sonstiges 1</DisplayName><ID>custom1</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>co</DisplayName><ID>co</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Land</DisplayName><ID>co</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>docref</DisplayName><ID>docref</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Dokument Referenz</DisplayName><ID>docref</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>custom3</DisplayName><ID>custom3</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Sonstiges 3</DisplayName><ID>custom3</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>recordInfo</DisplayName><ID>recordInfo</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>RecordInfo</DisplayName><ID>recordInfo</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>custom2</DisplayName><ID>custom2</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Sonstiges 2</DisplayName><ID>custom2</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>privateAddressCountry</DisplayName><ID>privateAddressCountry</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Privatanschrift Land</DisplayName><ID>privateAddressCountry</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>adapterClassification</DisplayName><ID>adapterClassification</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Klassifikation Datenquelle</DisplayName><ID>adapterClassification</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>telephoneNumber2</DisplayName><ID>telephoneNumber2</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer 2</DisplayName><ID>telephoneNumber2</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>l</DisplayName><ID>l</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Ort</DisplayName><ID>l</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>privateAddressCity</DisplayName><ID>privateAddressCity</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Privatanschrift Ort</DisplayName><ID>privateAddressCity</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>adapter</DisplayName><ID>adapter</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Datenquelle</DisplayName><ID>adapter</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>custom4</DisplayName><ID>custom4</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Sonstiges 4</DisplayName><ID>custom4</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>st</DisplayName><ID>st</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Bundesland</DisplayName><ID>st</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>aggregatedMatch</DisplayName><ID>aggregatedMatch</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Trefferverbund</DisplayName><ID>aggregatedMatch</ID><Indexed>HideInAdapterMappingIfNotMapped</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>privateAddressStreet</DisplayName><ID>privateAddressStreet</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Privatanschrift Straße</DisplayName><ID>privateAddressStreet</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>notice</DisplayName><ID>notice</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Bemerkung</DisplayName><ID>notice</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>businessCategory</DisplayName><ID>businessCategory</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Kategorie</DisplayName><ID>businessCategory</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>intuserguid</DisplayName><ID>intuserguid</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Interne BenutzerID</DisplayName><ID>intuserguid</ID><Indexed>HideInAdapterMappingIfNotMapped</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>entryID</DisplayName><ID>entryID</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>EntryID</DisplayName><ID>entryID</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>homePhone</DisplayName><ID>homePhone</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer privat</DisplayName><ID>homePhone</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>vdir</DisplayName><ID>vdir</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>VDir</DisplayName><ID>vdir</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>hasPhoto</DisplayName><ID>hasPhoto</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Bildformat</DisplayName><ID>hasPhoto</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>streetAddress</DisplayName><ID>streetAddress</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Straße</DisplayName><ID>streetAddress</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>priority</DisplayName><ID>priority</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Priorität</DisplayName><ID>priority</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>customerID</DisplayName><ID>customerID</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Kundennummer</DisplayName><ID>customerID</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>dataSource</DisplayName><ID>dataSource</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Externe Datenquelle</DisplayName><ID>dataSource</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>jpegPhoto</DisplayName><ID>jpegPhoto</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Bild</DisplayName><ID>jpegPhoto</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDImageTransferStrategy\"><Version>0</Version><TargetMaxSize>120</TargetMaxSize><ResizeImage>false</ResizeImage></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>privateAddressState</DisplayName><ID>privateAddressState</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Privatanschrift Bundesland</DisplayName><ID>privateAddressState</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>salutation</DisplayName><ID>salutation</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Anrede</DisplayName><ID>salutation</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>editInfo</DisplayName><ID>editInfo</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>EditInfo</DisplayName><ID>editInfo</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>iconIndex</DisplayName><ID>iconIndex</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Symbolnr.</DisplayName><ID>iconIndex</ID><Indexed>HideInAdapterMappingIfNotMapped</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>distinguishedName</DisplayName><ID>distinguishedName</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>distinguishedName</DisplayName><ID>distinguishedName</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>birthdate</DisplayName><ID>birthdate</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Geburtstag</DisplayName><ID>birthdate</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>xmppAddress</DisplayName><ID>xmppAddress</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>XMPP Adresse</DisplayName><ID>xmppAddress</ID><Indexed>Index, XMPPSearch</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>privateAddressPostalCode</DisplayName><ID>privateAddressPostalCode</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Privatanschrift Postleitzahl</DisplayName><ID>privateAddressPostalCode</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>company2</DisplayName><ID>company2</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Firma 2</DisplayName><ID>company2</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>mail3</DisplayName><ID>mail3</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>E-Mail-Adresse 3</DisplayName><ID>mail3</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>mail2</DisplayName><ID>mail2</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>E-Mail-Adresse 2</DisplayName><ID>mail2</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>mail</DisplayName><ID>mail</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>E-Mail-Adresse</DisplayName><ID>mail</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>telephoneNumber</DisplayName><ID>telephoneNumber</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer</DisplayName><ID>telephoneNumber</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>company</DisplayName><ID>company</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Firma</DisplayName><ID>company</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>department</DisplayName><ID>department</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Abteilung</DisplayName><ID>department</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>facsimileTelephoneNumber</DisplayName><ID>facsimileTelephoneNumber</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Rufnummer Fax</DisplayName><ID>facsimileTelephoneNumber</ID><Indexed>PhoneNumberSearch, Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>fuzzyMatch</DisplayName><ID>fuzzyMatch</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Näherungstreffer</DisplayName><ID>fuzzyMatch</ID><Indexed>HideInAdapterMappingIfNotMapped</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>sn</DisplayName><ID>sn</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Name</DisplayName><ID>sn</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>None</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>jpegPhotoSource</DisplayName><ID>jpegPhotoSource</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>Quelle des Bildes</DisplayName><ID>jpegPhotoSource</ID><Indexed>Unspecified</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>Hidden, ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbApplication</DisplayName><ID>dbApplication</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbApplication</DisplayName><ID>dbApplication</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbAppVersion</DisplayName><ID>dbAppVersion</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbAppVersion</DisplayName><ID>dbAppVersion</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbDataBase</DisplayName><ID>dbDataBase</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbDataBase</DisplayName><ID>dbDataBase</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbEntityType</DisplayName><ID>dbEntityType</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbEntityType</DisplayName><ID>dbEntityType</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbInstance</DisplayName><ID>dbInstance</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbInstance</DisplayName><ID>dbInstance</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbNativeId</DisplayName><ID>dbNativeId</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbNativeId</DisplayName><ID>dbNativeId</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbParentId</DisplayName><ID>dbParentId</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbParentId</DisplayName><ID>dbParentId</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "<MappingEntry><Destination><Column type=\"VDColumn\"><Version>1</Version><DisplayName>DbServer</DisplayName><ID>dbServer</ID><Indexed>false</Indexed></Column></Destination><Source><Column type=\"VDConfigSchemaAttribute\"><Version>1</Version><DisplayName>DbServer</DisplayName><ID>dbServer</ID><Indexed>Index</Indexed></Column></Source><TransferStrategySettings type=\"VDCopyTransferStrategy\"><Version>0</Version></TransferStrategySettings><Flags>ReadonlySource, ReadonlyTransferStrategy, Required</Flags></MappingEntry>" +
            "</Mapping><SpecialConfig><Version>1.1</Version><NameInternal>Commander</NameInternal><CountToWaitBeforeInterimResultIsSend>5</CountToWaitBeforeInterimResultIsSend><MsecToWaitBeforeInterimResultIsSend>300</MsecToWaitBeforeInterimResultIsSend></SpecialConfig></Endpoint></Configuration>";

        /// <summary>
        /// Builds the single endpoint from the embedded XML: import it, take the serial form,
        /// create and activate it in the engine, then wait with the same polling used for adapters.
        /// Returns false when the import yields null or the endpoint does not become active in
        /// time, and both outcomes are logged. It is called last in Init, so its result decides
        /// whether the whole initialization succeeds.
        /// </summary>
        private bool TryCreateEndpointCommander()
        {
            // Imports through the VDir's endpoint importer rather than the adapter importer. The
            // same Configuration root handling applies.
            VDEndpointConfigBase commanderEndpointConfigBase = GetConfig(CommanderEndpointXmlConfig, innerXml => m_vdConfig.VDir.ImportEndpointConfig(innerXml));

            if (commanderEndpointConfigBase == null)
            {
                Log.Common.ERROR("Failed to create VDir-Endpoint-Config object 'CommanderEndpoint'");
                return false;
            }

            // Registers the endpoint type in the VDir and takes the serial form before the
            // endpoint is created in the engine.
            VDEndpointSerial endpointConfigSerial = GetEndpointConfigSerial(commanderEndpointConfigBase);

            ActivateEndpoint(endpointConfigSerial);

            bool endpointIsActive = WaitUntilEndpointIsActive(endpointConfigSerial);

            if (endpointIsActive)
            {
                Log.Common.INFO("Endpoint 'Commander' created successfully");
                return endpointIsActive;
            }

            Log.Common.ERROR("Failed to created Endpoint 'CommanderEndpoint'");
            return endpointIsActive;
        }

        /// <summary>
        /// Same pattern as GetAdapterSerialConfig: the engine call's result is discarded and the
        /// serial form comes from the imported object.
        /// </summary>
        private VDEndpointSerial GetEndpointConfigSerial(VDEndpointConfigBase a_endpointConfigBase)
        {
            m_vdConfig.VdEngine.CreateEndpointConfig(m_vdConfig.VDir.Guid, a_endpointConfigBase.EndpointType);
            return a_endpointConfigBase.GetConfiguration();
        }

        /// <summary>
        /// Makes three engine calls in order. It creates the endpoint from the serial config,
        /// fetches it by its Guid and discards the result, then activates it by the same Guid. The
        /// Guid is whatever the imported configuration produced; unlike adapter ids, it is not
        /// overwritten here.
        /// </summary>
        private void ActivateEndpoint(VDEndpointSerial a_endpointSerial)
        {
            m_vdConfig.VdEngine.CreateEndpoint(m_vdConfig.VDir.Guid, a_endpointSerial);
            m_vdConfig.VdEngine.GetEndpoint(m_vdConfig.VDir.Guid, a_endpointSerial.Guid);
            m_vdConfig.VdEngine.ActivateEndpoint(m_vdConfig.VDir.Guid, a_endpointSerial.Guid);
        }

        /// <summary>
        /// Matches WaitUntilAdapterIsActive for endpoint states. The endpoint is fetched again on
        /// each poll; Active gives true, Error gives false, and otherwise the shared timeout
        /// applies.
        /// </summary>
        private bool WaitUntilEndpointIsActive(VDEndpointSerial a_endpointSerial)
        {
            Func<bool> isSuccess = () => m_vdConfig.VdEngine.GetEndpoint(m_vdConfig.VDir.Guid, a_endpointSerial.Guid).State == VDEndpointState.Active;
            Func<bool> isFailed = () => m_vdConfig.VdEngine.GetEndpoint(m_vdConfig.VDir.Guid, a_endpointSerial.Guid).State == VDEndpointState.Error;
            return WaitOnComponentsStateChange(isSuccess, isFailed);
        }
        #endregion
        #endregion

        /// <summary>
        /// Forwards the proxy's adapter-change event to this class's own subscribers with the
        /// original sender and arguments. The handler is read into a local once, so a subscriber
        /// removing itself between the null test and the call cannot cause a null invocation.
        /// Exceptions from subscribers are logged and do not reach the proxy that raised the event.
        /// With no subscribers the change is only logged.
        /// </summary>
        private void _vdConfig_OnAdaptersChanged(object a_sender, EventArgs a_e)
        {
            try
            {
                var handler = OnAdaptersChanged;
                if (handler != null)
                {
                    handler(a_sender, a_e);
                }
                else
                {
                    Log.Common.INFO("VDClientVDirConfiguration can not notify IVDProvider about AdapterChange. Observer is missing.");
                }
            }
            catch (Exception e)
            {
                Log.Common.ERROR(e);
            }
        }

        #region Shutdown
        /// <summary>
        /// Detaches one client. A call with the counter already at 0 does nothing, so extra
        /// releases cannot push it below 0. Otherwise the counter drops by one, and only the
        /// release that reaches 0 shuts the engine down. Example: from a counter of 2, one release
        /// gives 1 and logs that one client remains; the next gives 0 and calls Shutdown.
        /// </summary>
        public void ReleaseClient()
        {
            lock (m_sync)
            {
                // Runs under the lock already held; IsNoClientAttached re-enters it.
                if (IsNoClientAttached)
                {
                    return;
                }

                // Interlocked returns the new value, and that value decides the branch below.
                var clientsCount = Interlocked.Decrement(ref s_clientCounter);
                if (AreStillClientsAttached(clientsCount))
                {
                    Log.Common.INFO("Client detached. Still '{0}' Clients attached. Do not shutdown VDir", clientsCount);
                    return;
                }
                Shutdown();
            }
        }

        /// <summary>
        /// Public check taken under the same lock. It is true only for a counter of exactly 0.
        /// </summary>
        public bool IsNoClientAttached
        {
            get
            {
                lock (m_sync)
                {
                    return s_clientCounter == 0;
                }
            }
        }
        /// <summary>
        /// Applied to the already decremented value, so 0 means the caller was the last client.
        /// </summary>
        private static bool AreStillClientsAttached(int a_clientsCount)
        {
            return a_clientsCount > 0;
        }
        /// <summary>
        /// Stops the engine and clears the proxy's engine and VDir while holding m_sync. It returns
        /// early, with only an ASSERT log, when no proxy exists or the engine is already null; the
        /// second case covers a repeated Shutdown. The event subscription is removed before the
        /// engine check, so it is dropped even when the engine is gone. Exceptions during shutdown
        /// are logged, and the references are still cleared unless one of the early returns was
        /// taken.
        /// </summary>
        private void Shutdown()
        {

            lock (m_sync)
            {
                try
                {
                    // Can be null when TryInit fails before any proxy was ever created.
                    if (m_vdConfig == null)
                    {
                        Log.Common.ASSERT("VDConfigProxy not initialized.");
                        return;
                    }

                    m_vdConfig.OnAdaptersChanged -= _vdConfig_OnAdaptersChanged;

                    if (m_vdConfig.VdEngine == null)
                    {
                        Log.Common.ASSERT("VDirEngine already shut down.");
                        return;
                    }

                    // Starts the shutdown. The loop below then waits for the engine to report
                    // IsShutdown.
                    m_vdConfig.Shutdown();

                    // Polls IsShutdown every 100 ms. Trace: each pass sleeps first, breaks once
                    // counter exceeds 20, then increments. That allows at most 22 sleeps, about
                    // 2.2 seconds, before moving on.
                    var counter = 0;
                    while (!m_vdConfig.VdEngine.IsShutdown)
                    {
                        Thread.Sleep(100);
                        if (counter > 20)
                        {
                            break;
                        }
                        ++counter;
                    }

                    Log.Common.TRACE("VDirEngine shutdown succeeded.");
                }
                catch (Exception e)
                {
                    Log.Common.ERROR(e);
                }

                // Clearing the engine makes a later Shutdown return at the engine-null check. The
                // proxy object itself stays in m_vdConfig until the next first TryInit replaces
                // it.
                m_vdConfig.VdEngine = null;
                m_vdConfig.VDir = null;
            }
        }

        #endregion
    }
}
