using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.XPS;
using CALBEREL.Atlas.VDir.Mapping;
using System;
using System.Collections;
using System.Xml.Linq;

namespace CALBEREL.Atlas.VDir.Endpoint.Commander
{
    /// <summary>
    /// Editable configuration used by administration; it works on its own deserialized copy and
    /// knows a single mapping key.
    /// </summary>
    public class VDEndpointConfigCommander : VDEndpointConfigBase, IVDEndpointAdminConfigXPS
    {
        private readonly Configuration _configuration;
        private readonly VDConfigSchema _configSchema; 
    
        /// <summary>
        /// New endpoints start from a default Configuration built from the directory schema and
        /// round-tripped through serialization.
        /// </summary>
        public VDEndpointConfigCommander(IVDVirtualDirectory a_vdir)
            : this(a_vdir, new Configuration(a_vdir.Schema).Serialize(), a_vdir.Schema)
        {

        }//VDEndpointConfigCommander();

        public VDEndpointConfigCommander(IVDVirtualDirectory a_vdir, VDEndpointSerial a_config, VDConfigSchema a_configSchema)
            : base(a_vdir)
        {
            //Set the endpoint configuration
            _configuration = VDEndpointConfiguration<Configuration>.Deserialize(a_config);
            // Mapping is corrected right after deserialization so that callers of
            // GetCurrentMapping see it in the repaired form.
            _configuration.CorrectMapping(a_configSchema);
            // Kept so that default mappings can be built later against the same schema.
            _configSchema = a_configSchema;
        }//VDEndpointConfigCommander(IVDVirtualDirectory, VDEndpointSerial, VDConfigSchema);

        #region IVDEndpointAdminConfig IMPLEMENTATION
        /// <summary>Returns the symbolic keys for the endpoints mapping.</summary>
        /// <returns>The mapping keys.</returns>
        public override string[] GetMappingKeys()
        {
            // Only one mapping key exists; the key argument of the mapping methods below is not
            // used.
            return new string[] { "Commander" };
        }

        /// <summary>
        /// Gets the current endpoint mapping.
        /// </summary>
        public override VDMapping GetCurrentMapping(string a_mappingKey)
        {
            // Returns the live mapping object, so changes made to it by the caller apply to this
            // configuration directly.
            return _configuration.Mapping;
        } //GetCurrentMapping();

        /// <summary>
        /// Sets the endpoints mapping.
        /// </summary>
        public override void SetCurrentMapping(string a_mappingKey, VDMapping a_mapping)
        {
            // Verification runs first, so a mapping that fails verification is never stored.
            VerifyMapping(a_mappingKey, a_mapping);
            _configuration.Mapping = a_mapping;
        } //SetCurrentMapping();

        /// <summary>
        /// Verify the mapping.
        /// </summary>
        public override void VerifyMapping(string a_mappingKey, VDMapping a_mapping)
        {
            VDCommanderMapping.VerifyMapping(a_mapping);
        }//VerifyMapping();

        /// <summary>
        /// Create the default mapping.
        /// </summary>
        public override VDMapping GetDefaultMapping(string a_mappingKey)
        {
            return VDCommanderMapping.CreateDefaultMapping(_configSchema);
        }//GetDefaultMapping();

        /// <summary>
        /// Destination columns come from SourceColumn whatever the key or sid passed in.
        /// </summary>
        public override IVDColumn[] GetDestinationColumns(string a_mappingKey, string a_sid)
        {
            return SourceColumn.GetDestinationColumns();
        }
        #endregion IVDEndpointAdminConfig IMPLEMENTATION

        #region IVDEndpointXPSAdmin IMPLEMENTATION
        /// <summary>Returns/sets the endpoint's config parameters.</summary>
        public Hashtable ConfigParameters
        {
            // Always an empty table; this endpoint keeps no free-form parameters, and anything
            // assigned is dropped.
            get { return new Hashtable(); }
            set { /*does nothing*/ }
        }

        /// <summary>Checks if the config parameters are correct.</summary>
        public void CheckConfig()
        {
            CheckParameters();
        } //CheckConfig();

        /// <summary>
        /// Checks the parameter configuration.
        /// </summary>
        private void CheckParameters()
        {
            // Only the name is checked; a null or empty name is rejected with an invalid parameter
            // exception.
            if (string.IsNullOrEmpty(_configuration.Name))
            {
                throw new VDEndpointXPSInvalidConfigParameterException(
                    ResXCltExport.Ids_Ex_InvalidConfigParameterObj("Name"));
            }
        } //CheckParameters();

        /// <summary>Returns the generic base proxy type.</summary>
        public override string GetProxyType()
        {
            return "COMMANDER";
        } //GetProxyType();

        /// <summary>Returns the endpoint configuration in proxy specific serialisation.</summary>
        public override VDEndpointSerial GetConfiguration()
        {
            return _configuration.Serialize();
        } //GetConfiguration();
        #endregion IVDEndpointXPSAdmin IMPLEMENTATION

        #region IVDEndpointXPSConfigAdmin IMPLEMENTATION
        /// <summary>Returns the endpoint's unique ATGuid id.</summary>
        public override ATGuid Guid
        {
            get { return _configuration.Guid; }
        }

        /// <summary>Returns the endpoint type.</summary>
        public override string EndpointType
        {
            get { return _configuration.EndpointType; }
        }

        /// <summary>Returns/sets the endpoint's name.</summary>
        public override string Name
        {
            get { return _configuration.Name; }
            set { _configuration.Name = value; }
        }

        /// <summary>Returns/sets the endpoint's description.</summary>
        public override string Description
        {
            get { return _configuration.Description; }
            set { _configuration.Description = value; }
        }

        /// <summary>Returns/sets the dial endpoint's respective dial parameter.</summary>
        public override ATGuid DialParamGuid
        {
            get { return _configuration.DialParamGuid; }
            set { _configuration.DialParamGuid = value; }
        }

        /// <summary>
        /// Returns/sets the rules for PhoneNumberFormatting.
        /// </summary>
        public override VDPhoneNumberFormat PhoneNumberFormat
        {
            get { return _configuration.PhoneNumberFormat; }
            // Any value can be stored here, but the runtime endpoint replaces it with CommTerminal
            // when it loads the configuration.
            set { _configuration.PhoneNumberFormat = value; }
        }

        /// <summary>Returns/sets the autostart option.</summary>
        public override bool Autostart
        {
            get { return _configuration.Autostart; }
            set { _configuration.Autostart = value; }
        }

        /// <summary>Returns/sets the result size limitation.</summary>
        public override int SizeLimit
        {
            get { return _configuration.SizeLimit; }
            set { _configuration.SizeLimit = value; }
        }

        /// <summary>
        /// Pre-initializes the endpoints activities.
        /// </summary>
        public override void BeginInitialize()
        {
            base.BeginInitialize();
            // State is set after the base call so that this class decides the final state: the
            // base has moved it to Initializing, and the Commander config has nothing more to
            // prepare, so it ends Initialized (setting Initializing again is refused by the base).
            State = VDEndpointConfigState.Initialized;
        }

        /// <summary>Pre-deinitializes the endpoints activities.</summary>
        public override void BeginDeinitialize()
        {
            base.BeginDeinitialize();
            State = VDEndpointConfigState.Deinitializing;
        }

        public override void SetConfiguration(XElement a_configXml)
        {
            // The base applies its shared settings first, and then the endpoint-specific settings
            // are read from the same XML.
            base.SetConfiguration(a_configXml);
            _configuration.SetConfiguration(a_configXml);
        }

        /// <summary>
        /// Sets the configuration from where the mapping will be initialized.
        /// </summary>
        public override void SetConfigValue(string a_paramName, string a_paramValue)
        {
            // Passes straight through; how unknown parameter names or bad values are handled
            // depends on Configuration.SetConfigValue.
            _configuration.SetConfigValue(a_paramName, a_paramValue);
        }
        #endregion IVDEndpointXPSConfigAdmin IMPLEMENTATION
    }//endclass VDEndpointConfigCommander
}
