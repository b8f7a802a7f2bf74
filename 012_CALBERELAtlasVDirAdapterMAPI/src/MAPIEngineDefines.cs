/*
 * Holds constant names for this MAPI engine: its resource and satellite assembly names, the
 * CLTMAPI log category and the external process executable.
 */
namespace CALBEREL.Atlas.VDir.Adapter.MAPI
{
  internal static class MAPIEngineDefines
  {
    public const string ResourceIdentifier = "VDirClientAdapterMAPIEngine";
    public const string SatelliteAssemblyBaseName = "VDirClientAdapterMAPIEngine";

    public const string ResourceBaseName = "CALBEREL.Atlas.VDir.Adapter.MAPI.VDirClientAdapterMAPIEngine";

    public const string LogCategory = "CLTMAPI";

    public const string ExternalProcessFile = "VDirClientAdapterMAPIProcess.exe";
  }
}
