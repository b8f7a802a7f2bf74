/*
 * Handler shape that matches ProcessStateChanged: the new adapter state and the last error
 * message.
 */
using CALBEREL.Atlas.VDir.Adapter;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public delegate void
            Adapter_ProcessStateChangedDelegate(VDAdapterState a_newState, string a_lastErrorMessage);
}
