/*
 * Callbacks that provide the init data and a custom argument string for a config process and
 * respond when its channel is initialized.
 */
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public interface IServerSingleProcessConfigAdapterCallback
    {
        VDAdapterAdminConfigProcessInitData CreateInitData();
        string CreateCustomArguments();

        bool OnInitializeChannel(object a_arg);
    }
}
