// Stand-in for Redemption (RDO over the MAPI profile; a COM library no registry serves): the COM side of releasing its
// objects. Callers release what they got with Marshal.ReleaseComObject, which only accepts COM objects and throws on the
// stand-in's plain .NET objects; the first session makes a release of a non-COM object answer 0, as the last release of
// a COM object does (COM objects are released as before).
using System.Runtime.InteropServices;
using HarmonyLib;

#if REDEMPTION64
namespace Redemption64CALBEREL
#else
namespace RedemptionCALBEREL
#endif
{
    internal static class ComRelease
    {
        private static Harmony s_harmony;

        internal static void Enable()
        {
            lock (typeof(ComRelease))
            {
                if (s_harmony != null) return;
                s_harmony = new Harmony(typeof(ComRelease).FullName);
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
