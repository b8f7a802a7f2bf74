/*
 * Hooks the virtual-directory engine into the host's module lifecycle. Init registers the search
 * and resource-explorer contracts in both the server and client object configurations, and
 * registers extra known types before base init runs. Start brings up performance counters,
 * telephony and endpoint interfaces; stop tears these down and waits for a running engine to
 * finish shutting down. While the module is started, its named singletons can be fetched by name.
 */
using System;
using CALBEREL.Atlas;
using CALBEREL.Atlas.ComponentLibrary;
using CALBEREL.Atlas.DeviceAbstraction.CommonDataTypes;
using CALBEREL.Atlas.Loader;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Network;
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using CALBEREL.Atlas.VDir.DirectorySearchService;
using CALBEREL.Atlas.VDir.Endpoint;
using CALBEREL.Atlas.VDir.Security;
using CALBEREL.Atlas.VDir.Trace;
using CALBEREL.Atlas.VDir.VDSearchService;
using CALBEREL.Atlas.Visualization.VDir;
using CALBEREL.Atlas.Visualization.Wcf;
using CALBEREL.Atlas.Visualization.Wcf.Contracts.VDir;
using CALBEREL.Atlas.VTel;
using CALBEREL.ProtoConverters;
using CALBEREL.VDirSrvExport;
using Microsoft.Practices.Unity;
using Novell.Directory.Ldap;
using System.ServiceModel;

namespace CALBEREL.Atlas.VDir
{
    public class VDirEngineModuleInfo : ATModuleInfo
    {
        public VDirEngineModuleInfo()
        {
        }

        public override string ModuleId
        {
            get { return @"VDirEngine"; }
        }

        public override string ModuleName
        {
            get { return @ResXEngine.Ids_ModuleDisplayName; }
        }

        /// <summary>
        /// Base start runs first. A failure in any step is logged and swallowed, so the module
        /// still counts as started but the later steps are skipped.
        /// </summary>
        protected override void StartInternal()
        {
            base.StartInternal();

            try
            {
                // Initialize performance counters
                VDPerformanceCounterServices.Instance.Init();

                // Initialize telephony service
                VDTelephonyServices.Init(null);

                // Load additional interfaces for endpoint services
                var vdEndpointServices = VDirModeServices.GetEndpointServices();
                if (vdEndpointServices != null)
                    vdEndpointServices.LoadAdditionalInterfaces();
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirEngineModuleInfo.StartInternal", ex);
            }
        }

        /// <summary>
        /// The engine is only asked to shut down if it is in the started state. `base.StopInternal`
        /// runs even when teardown throws.
        /// </summary>
        protected override void StopInternal()
        {
            try
            {
                VDTelephonyServices.Deinit();
                VDPerformanceCounterServices.Instance.Deinit();

                if (VDEngine.Instance.State == VDEngineState.VDirEngine_StartedState)
                {
                    VDEngine.Instance.BeginShutdown();
                    // Polls once a second with no upper bound, so stop blocks until the engine
                    // reports shutdown.
                    while (VDEngine.Instance.IsShutdown == false)
                    {
                        System.Threading.Thread.Sleep(1000);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Common.LOG_ERROR("CALBEREL.Atlas.VDir.VDirEngineModuleInfo.StopInternal", ex);
            }

            base.StopInternal();
        }

        /// <summary>
        /// Returns null whenever the module is not started or the name is unknown. Both endpoint
        /// names map to the same mediator singleton.
        /// </summary>
        protected override object GetObjectInternal(string a_objectName)
        {
            if (State != ATModuleState.Started)
                return null;

            switch (a_objectName)
            {
                case "VDEngine":
                    return VDEngine.Instance;
                case "VDEndpointXPS":
                case "VDEndpointMobility":
                    return VDEndpointXPSMediator.Instance;
                case "ObjectResourceExplorerVDir":
                    return VDResourceExplorer.Instance;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each contract is registered on both the server and the client side; the service contract
        /// maps to its implementation type, and the resource explorer is registered as its existing
        /// singleton instance.
        /// </summary>
        protected override ATModuleInitResult InitInternal()
        {
            ATObjectFactory.Instance.ServerObjectConfiguration.RegisterType<IVDSearchServiceContract, VDSearchServiceContractImpl>();
            ATObjectFactory.Instance.ClientObjectConfiguration.RegisterType<IVDSearchServiceContract, VDSearchServiceContractImpl>();
            ATObjectFactory.Instance.ServerObjectConfiguration.RegisterInstance<IVDResourceExplorerContract>(VDResourceExplorer.Instance);
            ATObjectFactory.Instance.ClientObjectConfiguration.RegisterInstance<IVDResourceExplorerContract>(VDResourceExplorer.Instance);

            ATVisualKnownTypesProvider.RegisterKnownType(typeof(VDWebClientAuthenticationType));
            ATVisualKnownTypesProvider.RegisterKnownType(typeof(VDWindowsAccountDetails.CredentialConditions));
            ATVisualKnownTypesProvider.RegisterKnownType(typeof(System.Collections.Generic.List<System.Collections.DictionaryEntry>));
            ATVisualKnownTypesProvider.RegisterKnownType(typeof(System.Data.DataSet));
            ATVisualKnownTypesProvider.RegisterKnownType(typeof(System.Collections.DictionaryEntry));

            return base.InitInternal();
        }
    }
}
