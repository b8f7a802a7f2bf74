using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.Extensions
{
    public static class Extensions4VDSearchWorker_State
    {
        /// <summary>
        /// Scan is finished, when both indexes are updated completly.
        /// Canceled is an invalid state, because the index cannot be worked it.
        /// </summary>
        /// <returns>True if worker_state = Completed</returns>
        public static bool IsScanFinished(this VDSearchWorker_State a_state)
        {
            // Only Completed counts; Failed, Canceled and any running state return false.
            return (a_state == VDSearchWorker_State.Completed);
        }
        
        /// <summary>
        /// Scan is finished, when both indexes are updated completly.
        /// Canceled is an invalid state, because the index cannot be worked it.
        /// </summary>
        /// <returns>True if worker_state = Failed or Canceled</returns>
        public static bool IsScanFailed(this VDSearchWorker_State a_state)
        {
            // Canceled counts as failed because the index it leaves cannot be used.
            return (a_state == VDSearchWorker_State.Failed || a_state == VDSearchWorker_State.Canceled);
        }
    }
}
