/*
 * Declares the administration of client-process directories and their adapters by id. It covers
 * listing directory and adapter ids, creating, saving, removing, activating and deactivating
 * adapters, updating an adapter's index and reading its state. Adapter changes are reported
 * through OnAdapterChanged with the adapter's state info.
 */
using System;
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir
{
    /// <summary>
    /// Configuration of the VDir running in the client process (local address books).
    /// </summary>
    public interface IVDClientProcessConfig
    {
        event EventHandler<AdapterStateInfo> OnAdapterChanged;

        ATGuidCollection GetVDirGuids();

        ATGuidCollection GetAdapterGuids(ATGuid vdirId);

        IVDAdapterAdmin GetAdapter(ATGuid vdirId, ATGuid adapterId);

        AdapterStateInfo GetAdapterStateInfo(ATGuid vdirId, ATGuid adapterId);

        ATGuid CreateAdapter(ATGuid vdGuid, string type);

        void SaveAdapter(ATGuid vdirId, ATGuid adapterId);

        void RemoveAdapter(ATGuid vdirId, ATGuid adapterId);

        void ActivateAdapter(ATGuid vdirId, ATGuid adapterId);

        void DeactivateAdapter(ATGuid vdirId, ATGuid adapterId);

        void UpdateAdapterIndex(ATGuid vdirId, ATGuid adapterId);
    }
}
