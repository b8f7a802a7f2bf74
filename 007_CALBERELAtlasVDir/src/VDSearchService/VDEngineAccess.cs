/*
 * Thin access layer over the VDEngine singleton that lists commander endpoints and fetches a
 * virtual directory, an endpoint or adapter names by type. In GetEndpoint and
 * GetAdapterNamesByType, engine exceptions become null or an empty list instead of propagating.
 */
using CALBEREL.Atlas.VDir.DirectorySearch;
using CALBEREL.Atlas.VDir.Endpoint;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.Atlas.VDir.VDSearchService {
    public class VDEngineAccess {
        public List<VDSEndpointInfo> SearchEndpoints() {
            var endpoints = new List<VDSEndpointInfo>();
            VDEngine.Instance.GetActiveVDirs().ForEach(vdir => {
                // Lists only endpoints of type COMMANDER in the Active state, across all active
                // virtual directories, each paired with its directory's name and GUID.
                VDEngine.Instance.GetEndpoints(vdir.Guid, ep => ep.GetEndpointType() == "COMMANDER" && ep.State == VDEndpointState.Active).ForEach(ep => {
                    endpoints.Add(new VDSEndpointInfo(ep.Name, ep.Guid, vdir.Name, vdir.Guid));
                });
            });

            return endpoints;
        }

        public IVDVirtualDirectory GetVDir(ATGuid vDirId) {
            // First throws InvalidOperationException when no active directory has this GUID.
            return VDEngine.Instance.GetActiveVDirs().First(vdir => vdir.Guid == vDirId);
        }

        public VDEndpointBase GetEndpoint(VDSEndpointInfo endpointInfo) {
            VDEndpointBase endpoint = null;
            try {
                // The result is null when the engine throws or returns an endpoint that is not a
                // VDEndpointBase.
                endpoint = VDEngine.Instance.GetEndpoint(endpointInfo.VDirId, endpointInfo.Id) as VDEndpointBase;
            } catch (Exception) { }

            return endpoint;
        }

        public List<String> GetAdapterNamesByType(ATGuid a_vdirId, string a_adapterType) {
            var names = new List<String>();
            try {
                names = VDEngine.Instance.GetAdapterNames(a_vdirId, a_adapterType);
            } catch (Exception) { }

            return names;

        }
    }
}
