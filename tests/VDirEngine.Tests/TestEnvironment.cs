using System;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchClient;

namespace VDirEngine.Tests
{
    /// <summary>
    /// What the client process provides around the engine: its local data folder (in a temp
    /// folder), the number service callbacks of its telephony, and the client-mode module (004).
    /// </summary>
    internal static class TestEnvironment
    {
        private static string s_localData;

        /// <summary>
        /// The local application data folder of the process (Lucene index, stored adapter
        /// configurations) goes to a fresh temp folder.
        /// </summary>
        public static string UseTempLocalData()
        {
            s_localData = Path.Combine(Path.GetTempPath(), "VDirEngineTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(s_localData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", s_localData);
            Environment.SetEnvironmentVariable("LOCALAPPDATA", s_localData);
            return Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        }

        /// <summary>
        /// Hash code of a number: its last nine digits (so "+49 89 123456" and "089 123456" agree).
        /// </summary>
        public static string HashCode(string a_number)
        {
            var digits = new System.Text.StringBuilder();
            foreach (char c in a_number ?? string.Empty)
            {
                if (char.IsDigit(c)) digits.Append(c);
            }
            string all = digits.ToString();
            return all.Length > 9 ? all.Substring(all.Length - 9) : all;
        }

        public static VDClientConfig CreateClientConfig()
        {
            return new VDClientConfig(
                VDCProvider.VDirClient,
                VDCConfig.VDirLocalDefaultId,
                "Res:Lokale Kontakte",
                HashCode,
                n => Tuple.Create(n, n, n),
                (n, f) => n,
                (n, b) => n,
                () => "49",
                false);
        }

        /// <summary>
        /// The engine's mode services come from the client-mode module VDirEngineModuleModeClient
        /// (004: COMMANDER endpoint, endpoint and adapter services), except its adapter factory,
        /// whose Outlook adapters are replaced by the test's TESTLOCAL adapter.
        /// </summary>
        public static void UseTestModeClientModule()
        {
            SetModeService("_adapterFactory", new TestModeClientAdapterFactory());
            SetModeService("_adapterServices", null);
            SetModeService("_endpointFactory", null);
            SetModeService("_endpointServices", null);
        }

        private static void SetModeService(string a_field, object a_value)
        {
            typeof(VDirModeServices).GetField(a_field, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, a_value);
        }
    }
}
