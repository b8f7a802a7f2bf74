using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using CALBEREL.Atlas;
using CALBEREL.Atlas.VDir;
using CALBEREL.Atlas.VDir.Adapter.MAPI.Protocol;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Atlas.VDir.DirectorySearchClient;
using HarmonyLib;
using Microsoft.Win32;

namespace MapiAdapters.Tests
{
    /// <summary>
    /// Plays the host's part around the client MAPI adapters: Outlook is registered (HKCR, test keys), COM activation
    /// by CLSID (which Mono lacks) creates the loaded class carrying that [Guid] (the MAPI server stand-in) and releases
    /// it as a COM object, the
    /// client runs under a user account, the client's local data folder is a temp folder and the number services come from a plain client config.
    /// </summary>
    internal static class MapiHost
    {
        private const string OutlookClsid = "{0006F03A-0000-0000-C000-000000000046}";
        private static Harmony s_harmony;

        public static string Enable()
        {
            if (s_harmony == null)
            {
                s_harmony = new Harmony("tests.mapiadapters");
                s_harmony.Patch(typeof(ComObjectCreator).GetMethod(nameof(ComObjectCreator.CreateInstance)),
                    prefix: new HarmonyMethod(typeof(MapiHost), nameof(CreateInstance)));
                s_harmony.Patch(typeof(System.Security.Principal.WindowsIdentity).GetProperty(nameof(System.Security.Principal.WindowsIdentity.IsSystem)).GetGetMethod(),
                    prefix: new HarmonyMethod(typeof(MapiHost), nameof(UserAccount)));
                s_harmony.Patch(typeof(Marshal).GetMethod(nameof(Marshal.ReleaseComObject)), prefix: new HarmonyMethod(typeof(MapiHost), nameof(Release)));
                s_harmony.Patch(typeof(Marshal).GetMethod(nameof(Marshal.FinalReleaseComObject)), prefix: new HarmonyMethod(typeof(MapiHost), nameof(Release)));
            }
            using (var key = Registry.ClassesRoot.CreateSubKey(@"Outlook.Application\CLSID")) key.SetValue("", OutlookClsid);
            using (var key = Registry.ClassesRoot.CreateSubKey(@"CLSID\" + OutlookClsid + @"\LocalServer32")) key.SetValue("", "/usr/bin/true");

            string localData = Path.Combine(Path.GetTempPath(), "MapiAdaptersTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(localData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", localData);
            VDTelephonyServices.Init(new VDClientConfig(VDCProvider.VDirClient, VDCConfig.VDirLocalDefaultId, "Res:Lokale Kontakte",
                HashCode, n => Tuple.Create(n, n, n), (n, f) => n, (n, b) => n, () => "49", false));
            return localData;
        }

        public static void Disable()
        {
            Registry.ClassesRoot.DeleteSubKeyTree("Outlook.Application", false);
            Registry.ClassesRoot.DeleteSubKeyTree(@"CLSID\" + OutlookClsid, false);
        }

        /// <summary>Hash code of a number: its last nine digits.</summary>
        internal static string HashCode(string a_number)
        {
            string digits = new string((a_number ?? string.Empty).Where(char.IsDigit).ToArray());
            return digits.Length > 9 ? digits.Substring(digits.Length - 9) : digits;
        }

        /// <summary>The client runs under a user account (tests run as root, which Mono reports as the system account).</summary>
        private static bool UserAccount(ref bool __result)
        {
            __result = false;
            return false;
        }

        /// <summary>Releasing the stand-in (a plain object, on which Marshal throws) leaves no reference, as the last release of a COM object.</summary>
        private static bool Release(object o, ref int __result)
        {
            if (o == null || Marshal.IsComObject(o)) return true;
            __result = 0;
            return false;
        }

        private static bool CreateInstance(Guid rclsid, out object comObject, ref uint __result)
        {
            Type type = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .FirstOrDefault(t => t.IsClass && t.GetCustomAttribute<GuidAttribute>() != null && new Guid(t.GetCustomAttribute<GuidAttribute>().Value) == rclsid);
            comObject = type == null ? null : Activator.CreateInstance(type);
            __result = type == null ? 0x80040154 : 0u;
            return false;
        }
    }
}
