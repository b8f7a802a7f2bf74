/*
 * Reads AvoidAutoShutDown on every access from the user's registry hive, then the machine's, with
 * false as the default.
 */
using CALBEREL.Atlas.Connection;

namespace CALBEREL.Atlas.Connection.SingleSignOn
{
    internal static class SsoConfiguration
    {
        public static bool AvoidAutoShutDown => ATRegistryHelper.ReadFirstCurrentUserThenLocalMachine("Software\\CALBEREL\\UCSingleSignOn\\", "AvoidAutoShutDown", false, ATClientConnectionDefines.RegistryView);
    }
}
