/*
 * Declares the engine's operations over its virtual directories, each named by an ATGuid. Every
 * adapter and endpoint call takes the directory's guid first, so an adapter or endpoint is
 * addressed by the pair of directory guid and its own guid. Adapter configurations come from a
 * type name or from XML text, and endpoint configurations from a type name. Adapters and endpoints
 * themselves are created from their serialized forms.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// The VDir engine of a process (server or client): its virtual directories with their adapters
    /// and endpoints. The proxies fetch the current adapter/endpoint objects from it.
    /// </summary>
    public interface IVDEngine
    {
        void AddVDir(VDDirectorySerial a_vdSerial);

        void BeginConfiguration(ATProductCALBEREL a_product, VDLicensedMode a_runningMode, int a_maxAdapterCount);

        void Activate();

        void BeginShutdown();

        IVDAdapterConfig CreateAdapterConfig(ATGuid a_vdGuid, string a_type);

        IVDAdapter GetAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        ATGuidCollection GetAdapterGuids(ATGuid a_vdGuid);

        void RemoveAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        void ActivateAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        void DeactivateAdapter(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        /// <summary>
        /// Builds the adapter configuration from XML text rather than from a type name as
        /// CreateAdapterConfig does.
        /// </summary>
        IVDAdapterConfig ImportAdapterConfig(ATGuid a_vdGuid, string a_configXml);

        void UpdateAdapterIndex(ATGuid a_vdGuid, ATGuid a_adapterGuid);

        IVDEndpoint GetEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);

        bool IsShutdown { get; }

        IVDAdapter CreateAdapter(ATGuid a_vdGuid, VDAdapterSerial a_adapterSerial);

        IVDEndpointConfig CreateEndpointConfig(ATGuid a_vdGuid, string a_type);

        IVDEndpoint CreateEndpoint(ATGuid a_vdGuid, VDEndpointSerial a_endpointSerial);

        void ActivateEndpoint(ATGuid a_vdGuid, ATGuid a_endpointGuid);
    }
}
