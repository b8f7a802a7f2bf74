/*
 * Holds the synchronization status of one adapter within one VDir; the two ids are fixed at
 * construction, and the nullable properties stay null until AddState or AddIndexInfo fills them,
 * so null means the information was not supplied.
 */
using CALBEREL.Atlas.VDir.Adapter;
using System;


namespace CALBEREL.Atlas.VDir
{
    public class AdapterStateInfo
    {
        public ATGuid AdapterId { get; private set; }

        public ATGuid VDirId { get; private set; }


        /// <summary>
        /// Status wird nur abgefragt, wenn Synchronisation wirklich stattfindet
        /// </summary>
        public VDAdapterState? State { get; private set; }


        /// <summary>
        /// Information ist nur verfügbar wenn diese beim Aufruf übergeben wird
        /// </summary>
        public bool? IsIndexRunning { get; private set; }


        public DateTime? LastIndexUpdate { get; private set; }


        public bool? WasLastScanSuccessful { get; private set; }

        public AdapterStateInfo(ATGuid vdirId, ATGuid adapterId)
        {
            this.VDirId = vdirId;
            this.AdapterId = adapterId;
        }


        /// <summary>
        /// Overwrites all three index values together, so a call without the optional arguments
        /// resets LastIndexUpdate and WasLastScanSuccessful to null even if an earlier call had set
        /// them.
        /// </summary>
        public void AddIndexInfo(bool isIndexRunning, DateTime? lastIndexUpdate = default(DateTime?), bool? wasLastScanSuccessful = default(bool?))
        {
            IsIndexRunning = isIndexRunning;
            LastIndexUpdate = lastIndexUpdate;
            WasLastScanSuccessful = wasLastScanSuccessful;
        }

        public void AddState(VDAdapterState state)
        {
            State = state;
        }

    }
}
