using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.XPS;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections.Generic;


namespace CALBEREL.Atlas.VDir.Endpoint.Commander
{
    /// <summary>
    /// Runtime endpoint of proxy type COMMANDER; every setting is read from m_configuration, which
    /// is only filled by SetConfiguration.
    /// </summary>
    public class VDEndpointCommander : VDEndpointBase, IVDEndpointAdminXPS
    {
        /// <summary>
        /// Null until SetConfiguration succeeds, so every property that reads it throws a
        /// NullReferenceException when accessed before then.
        /// </summary>
        private Configuration m_configuration;

        public VDEndpointCommander( IVDVirtualDirectory a_vdir )
            : base( a_vdir )
        {
        }

        /// <summary>Returns the COMMANDER endpoint's internal endpoint name. (Autoset)</summary>
        public string NameInternal
        {
            get { return m_configuration.NameInternal; }
        }
  
        /// <summary>
        /// Returns the number of results to wait before "interim" results are sent back to the
        /// Commander Connector.
        /// </summary>
        public int CountToWaitBeforeInterimResultIsSend 
        {
            get { return m_configuration.CountToWaitBeforeInterimResultIsSend; }
        }

        /// <summary>
        /// Returns the msec to wait before "interim" results are sent to the
        /// Commander Connector if undersigned by 'CountToWaitBeforeInterimResultIsSend'
        /// but results are handled.
        /// </summary>
        public int MsecToWaitBeforeInterimResultIsSend
        {
            get { return m_configuration.MsecToWaitBeforeInterimResultIsSend; }
        }

        #region IVDEndpoint IMPLEMENTATION
        /// <summary>Returns the generic base proxy type.</summary>
        public override string GetProxyType()
        {
            return "COMMANDER";
        }

        /// <summary>Returns the endpoint's unique ATGuid id.</summary>
        public override ATGuid Guid
        {
            get { return m_configuration.Guid; }
        }

        /// <summary>Return's the concrete endpoint type.</summary>
        public override string GetEndpointType()
        {
            return "COMMANDER";
        }

        /// <summary>Returns the endpoint's name.</summary>
        public override string Name
        {
            get { return m_configuration.Name; }
        }

        /// <summary>Returns the identifier (vmdSID) mapping for 
        /// dialparameter source (sid) and endpoint destinations (did).</summary>
        public override Dictionary<string, VDMapping> Mapping
        {
            get { return ((VDEndpointConfiguration<Configuration>)m_configuration).Mapping; }
        }

        /// <summary>Returns the dial endpoint's respective dial parameter.</summary>
        public override ATGuid DialParamGuid
        {
            get { return m_configuration.DialParamGuid; }
        }

        /// <summary>
        /// Returns the rules for PhoneNumberFormatting.
        /// </summary>
        public override VDPhoneNumberFormat PhoneNumberFormat
        {
            get { return m_configuration.PhoneNumberFormat; }
        }

        /// <summary>Returns the autostart option.</summary>
        public override bool Autostart
        {
            get { return m_configuration.Autostart; }
        }

        /// <summary>Returns the result size limitation.</summary>
        public override int SizeLimit
        {
            get { return m_configuration.SizeLimit; }
        }

        /// <summary>
        /// Returns the endpoints administration instance with the specific configuration of the endpoint.
        /// </summary>
        public override IVDEndpointAdminConfig GetEndpointConfig()
        {
            // Hands the admin object a serialized snapshot, so edits made through it do not change
            // this endpoint until a configuration is applied again.
            VDEndpointConfigCommander endpointConfig = new VDEndpointConfigCommander(base.VirtualDirectory, m_configuration.Serialize(), base.Schema);
            endpointConfig.BeginInitialize();
            return endpointConfig;
        }

        /// <summary>
        /// Sets the endpoint's configuration contents overwritten by base.
        /// </summary>
        public override void SetConfiguration(VDEndpointSerial a_configuration)
        {
            // Any failure while loading or repairing the configuration is swallowed and only
            // leaves the endpoint in the Failed state; callers must check State rather than expect
            // an exception.
            try
            {
                base.SetConfiguration(a_configuration);

                // If deserialization throws, m_configuration keeps its previous value (or stays
                // null) while the state turns Failed.
                m_configuration = VDEndpointConfiguration<Configuration>.Deserialize(a_configuration);
                // Mapping is corrected against the schema before the name and column type repairs
                // below run, so those repairs see the corrected mapping.
                m_configuration.CorrectMapping(Schema);

                // Whatever format was stored, this endpoint always runs with CommTerminal after
                // loading.
                this.CheckPhoneNumberFormat();

                if (Extensions4VDMapping.IsMappingNameMissing(m_configuration.Mapping))
                {
                    // The mapping is replaced by a copy that carries mapping names rather than
                    // being changed in place.
                    m_configuration.Mapping = Extensions4VDMapping.CreateDeepCopyWithMappingName(m_configuration.Mapping);
                }
                if (Extensions4VDMapping.IsObsoleteSourceColumnType(m_configuration.Mapping))
                {
                    // Upgrades obsolete source column types in place, using the current schema.
                    Extensions4VDMapping.ChangeSourceColumnType2VDConfigSchema(m_configuration.Mapping, Schema);
                }
            }
            catch (Exception)
            {
                this.State = VDEndpointState.Config_Error;
            }
        }

        /// <summary>Check the correct usage of phone number format.</summary>
        private void CheckPhoneNumberFormat()
        {
            // The format is forced here on every load, which overrides any value set through the
            // admin configuration.
            if (m_configuration.PhoneNumberFormat != VDPhoneNumberFormat.CommTerminal)
            {
                //set to commterminal
                m_configuration.PhoneNumberFormat 
                    = VDPhoneNumberFormat.CommTerminal;
            }
        }

        public override void BeginInitialize()
        {
            base.BeginInitialize();
            // State is set after the base call, so the endpoint's own state wins over anything the
            // base assigned: the base has moved it to Initializing, and the Commander endpoint has
            // nothing more to prepare, so it ends Initialized (the engine's activation then makes
            // it Active; setting Initializing again is refused by the base and left it waiting).
            State = VDEndpointState.Initialized;
        }

        /// <summary>Initiates the concrete endpoint's deinitialization.</summary>
        public override void BeginDeinitialize()
        {
            base.BeginDeinitialize();
            State = VDEndpointState.Deinitializing;
        }

        public override void CleanUp()
        {
        }
        #endregion IVDEndpoint IMPLEMENTATION

        /// <summary>
        /// Returns the current endpoint's configuration as xml element.
        /// </summary>
        public override System.Xml.Linq.XElement CreateConfigXml()
        {
            System.Xml.Linq.XElement config = base.CreateConfigXml();
            // The endpoint's own settings are nested inside the element the base class built.
            config.Add(m_configuration.CreateConfigXml());

            return config;
        }//CreateConfigXml();
    }//endclass VDEndpointCommander
}
