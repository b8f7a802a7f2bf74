/*
 * Lets a callback object produce a copy typed as IVDAdapterEngineProcessCallback.
 */
using CALBEREL.Atlas.VDir.ExternalProcess.Shared;

namespace CALBEREL.Atlas.VDir.ExternalProcess.Server
{
    public interface IVDSingleProcessAdapterEngineProcessCallbackCloneable
    {
        IVDAdapterEngineProcessCallback Clone();
    }
}
