using System.Runtime.InteropServices;
using HarmonyLib;

namespace GroupwareSync.Tests
{
    /// <summary>
    /// Plays the part of the COM runtime for the host stand-ins: the code releases the Outlook/Redemption/Notes objects it
    /// got with Marshal.ReleaseComObject, which on a plain .NET object (a stand-in) throws; here releasing a stand-in
    /// leaves no reference behind (0), as the last release of a COM object does.
    /// </summary>
    internal static class ComRelease
    {
        private static Harmony s_harmony;

        internal static void Enable()
        {
            lock (typeof(ComRelease))
            {
                if (s_harmony != null) return;
                s_harmony = new Harmony("groupwaresync.tests.comrelease");
                s_harmony.Patch(typeof(Marshal).GetMethod(nameof(Marshal.ReleaseComObject)), prefix: new HarmonyMethod(typeof(ComRelease), nameof(Release)));
                s_harmony.Patch(typeof(Marshal).GetMethod(nameof(Marshal.FinalReleaseComObject)), prefix: new HarmonyMethod(typeof(ComRelease), nameof(Release)));
            }
        }

        private static bool Release(object o, ref int __result)
        {
            if (o == null || Marshal.IsComObject(o)) return true;
            __result = 0;
            return false;
        }
    }
}
