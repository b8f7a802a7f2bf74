/*
 * Supplies the VDir service and factory implementations for the mode in which VDir runs inside the
 * Connect client. The endpoint factory offers and builds only the Commander endpoint type, and the
 * adapter factory builds only the CLTMAPI and CLTMAPICONTACTS adapters and their configs. For any
 * other type name, each factory method logs an error and returns null instead of throwing, so
 * callers must check the result. The remaining service members either fail outright or do nothing
 * in this mode, and one supplies a fixed default.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Adapter.MAPI;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Endpoint.Commander;

namespace CALBEREL.Atlas.VDir
{
    public class VDM365PermissionServices : IVDM365PermissionServices
    {
        public ATOperationResult<VDM365AppPermissions> GetM365AppPermissions(VDM365AppConfig a_appConfig)
        {
            // Returns a failed result on every call instead of throwing, so callers can report the
            // message through the normal result path.
            return ATOperationResult<VDM365AppPermissions>.CreateFailed("Not available if VDir is used in the Connect client.");
        }
    }
}

namespace CALBEREL.Atlas.VDir.Endpoint
{
    public class VDEndpointFactory : IVDEndpointFactory
    {
        #region Public methods
        public ArrayList GetEndpointTypes(ATProductCALBEREL a_product)
        {
            var endpoints = new ArrayList();

            // The product argument is ignored. Each description whose Type is exactly "COMMANDER"
            // is added, so the list holds only Commander descriptions, or is empty if the shared
            // list has none.
            VDEndpointTypes.GetEndpointTypes().Cast<VDEndpointDescription>()
                .Where(description => description.Type == "COMMANDER")
                .ForEach(description => endpoints.Add(description));

            return endpoints;
        }

        public VDEndpointConfigBase CreateEndpointConfig(string a_type, IVDVirtualDirectory a_vd)
        {
            // The comparison is ordinal and case-sensitive, so "commander" does not match and
            // falls through to the logged null return.
            if (a_type == "COMMANDER")
            {
                return new VDEndpointConfigCommander(a_vd);
            }

            CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("VDirEngineModuleClient - CALBEREL.Atlas.VDir.Endpoint.EndpointFactory.CreateEndpointConfig", new ATFormatString(ResXEngine.Ids_VDUnknownObjectType(a_type)));
            return null;
        }

        public VDEndpointBase CreateEndpoint(string a_type, IVDVirtualDirectory a_vd)
        {
            if (a_type == "COMMANDER")
            {
                return new VDEndpointCommander(a_vd);
            }

            CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("VDirEngineModuleClient - CALBEREL.Atlas.VDir.Endpoint.EndpointFactory.CreateEndpoint", new ATFormatString(ResXEngine.Ids_VDUnknownObjectType(a_type)));
            return null;
        }
        #endregion
    }

    public class VDEndpointServices : IVDEndpointServices
    {
        #region Public methods
        public bool HasEndpoint(IReadOnlyDictionary<ATGuid, VDEndpointBase> a_endPointIdToEndpoint, string a_epName, out VDEndpointBase a_endPoint)
        {
            // The out value is set first so that it is null on every false return.
            a_endPoint = null;

            if (a_endPointIdToEndpoint == null)
            {
                return false;
            }

            // The name match uses string equality, so it is case-sensitive, and a null name
            // matches only endpoints whose Name is null.
            var selectedEps = from kvp in a_endPointIdToEndpoint
                              where kvp.Value.Name == a_epName
                              select kvp;

            if (!selectedEps.Any())
            {
                return false;
            }

            // When several endpoints share the name, the first one in the dictionary's enumeration
            // order is returned.
            a_endPoint = selectedEps.First().Value;

            return true;
        }
        #endregion

        #region IVDEndpointServices Members

        public void LoadAdditionalInterfaces()
        {
        }

        public int GetCountToWaitFromCommanderEndpoint(VDEndpointBase a_endPoint)
        {
            if (a_endPoint is VDEndpointCommander commanderEndpoint)
            {
                return commanderEndpoint.CountToWaitBeforeInterimResultIsSend;
            }

            // This default applies to any endpoint that is not a Commander endpoint, including a
            // null argument, because the type pattern does not match null.
            return 10;
        }

        public string EndpointWebClientAuthenticationType
        {
            get
            {
                // Every read of this property throws, so it must not be read in this mode.
                throw new InvalidOperationException("Der Endpoint steht nur in der Betriebsart 'VDir als externer Prozess' zur Verfügung");
            }
        }

        public string CommanderMappingKey
        {
            get
            {
                // The key is a fixed string that does not depend on any endpoint.
                return "Commander";
            }
        }
        #endregion
    }
}

namespace CALBEREL.Atlas.VDir.Adapter
{
    public class VDAdapterFactory : IVDAdapterFactory
    {
        #region Public methods
        public ArrayList GetAdapterTypesEx(ATProductCALBEREL a_product, CALBEREL.Atlas.Log.IATLog a_logger)
        {
            // Both arguments are ignored. Only CLTMAPI is listed, although the create methods
            // below also accept CLTMAPICONTACTS.
            return new ArrayList
            {
                new VDAdapterDescription("CLTMAPI", CALBEREL.Atlas.VDir.VDirCltResX.Ids_VDAdapterDescriptionMAPIPFNameObj, CALBEREL.Atlas.VDir.VDirCltResX.Ids_VDAdapterDescriptionMAPIPFDescObj)
            };
        }

        public ArrayList GetAdapterTypes(ATProductCALBEREL a_product)
        {
            // Delegates with a null logger, which the Ex variant does not use.
            return this.GetAdapterTypesEx(a_product, null);
        }

        public VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vd)
        {
            if (a_type == "CLTMAPI")
            {
                return new VDAdapterConfigCLTMAPI(a_vd);
            }

            if (a_type == "CLTMAPICONTACTS")
            {
                return new VDAdapterConfigCLTMAPIContacts(a_vd);
            }

            CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("VDirEngineModuleClient - CALBEREL.Atlas.VDir.Adapter.AdapterFactory.CreateAdapterConfig", new ATFormatString(ResXEngine.Ids_VDUnknownObjectType(a_type)));
            return null;
        }

        /// <summary>
        /// The client-mode configs are created with their default configuration only (their
        /// constructors taking a serial are internal to the adapter parts).
        /// </summary>
        public VDAdapterConfigBase CreateAdapterConfig(string a_type, IVDVirtualDirectory a_vd, object a_serial)
        {
            // The serial object is discarded, so a stored configuration is never restored here. An
            // unknown type still logs an error and yields null through the two-argument overload.
            return CreateAdapterConfig(a_type, a_vd);
        }

        public VDAdapterBase CreateAdapter(string a_type, IVDVirtualDirectory a_vd)
        {
            if (a_type == "CLTMAPI")
            {
                return new VDAdapterCLTMAPI(a_vd);
            }

            if (a_type == "CLTMAPICONTACTS")
            {
                return new VDAdapterCLTMAPIContacts(a_vd);
            }

            CALBEREL.Atlas.VDir.Log.Common.LOG_ERROR("VDirEngineModuleClient - CALBEREL.Atlas.VDir.Adapter.AdapterFactory.CreateAdapter", new ATFormatString(ResXEngine.Ids_VDUnknownObjectType(a_type)));
            return null;
        }
        #endregion
    }

    public class VDAdapterServices : IVDAdapterServices
    {
        #region Public methods
        /// <summary>
        /// Does nothing, so callers continue as though no MAPI adapter profiles existed to delete.
        /// </summary>
        public void DeleteMapiAdapterProfiles()
        {
        }

        /// <summary>
        /// Performs no checks and never throws, so callers treat the MAPI requirements as met.
        /// </summary>
        public void CheckMapiRequirements()
        {
        }
        #endregion
    }
}
