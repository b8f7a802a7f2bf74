/*
 * Enable installs Harmony prefixes once, under a lock on RunningObjects. It patches every public
 * static Type.GetTypeFromProgID overload and Marshal.GetActiveObject. A prefix that returns false
 * makes Harmony skip the original method, so the value the prefix writes to __result becomes the
 * call's result. Tests call Enable before the code under test activates anything, and put the
 * instances it should find into RunningObjects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using HarmonyLib;

namespace TestSupport
{
    /// <summary>
    /// Plays the part of Windows COM activation in tests, which Mono lacks ("Unmanaged activation is not supported"):
    /// a ProgID resolves to the loaded class that carries the same [ProgId], as Mono's own VB CreateObject does, and
    /// Marshal.GetActiveObject answers with the instance a test registered as running.
    /// </summary>
    public static class ComActivation
    {
        /// <summary>
        /// Keys are ProgIDs compared ignoring case. ActiveObject reads them under a lock on this
        /// dictionary.
        /// </summary>
        public static readonly Dictionary<string, object> RunningObjects = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private static Harmony s_harmony;

        public static void Enable()
        {
            lock (RunningObjects)
            {
                // Repeat calls do nothing, and the patches stay in place for the rest of the
                // process.
                if (s_harmony != null) return;
                s_harmony = new Harmony("tests.comactivation");
                foreach (var method in typeof(Type).GetMethods(BindingFlags.Static | BindingFlags.Public).Where(m => m.Name == nameof(Type.GetTypeFromProgID)))
                    s_harmony.Patch(method, prefix: new HarmonyMethod(typeof(ComActivation), nameof(TypeFromProgId)));
                s_harmony.Patch(typeof(Marshal).GetMethod(nameof(Marshal.GetActiveObject)),
                    prefix: new HarmonyMethod(typeof(ComActivation), nameof(ActiveObject)));
            }
        }

        public static Type FindProgId(string a_progId)
        {
            // Dynamic assemblies are skipped. The first class in load order whose ProgId matches,
            // ignoring case, wins.
            return AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(SafeTypes)
                .FirstOrDefault(t => t.IsClass && string.Equals(t.GetCustomAttribute<ProgIdAttribute>()?.Value, a_progId, StringComparison.OrdinalIgnoreCase));
        }

        private static IEnumerable<Type> SafeTypes(Assembly a_assembly)
        {
            try { return a_assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private static bool TypeFromProgId(object[] __args, ref Type __result)
        {
            // __args holds the patched overload's arguments in order, and the ProgID comes first.
            var progId = (string)__args[0];
            __result = FindProgId(progId);
            // The throw-on-error flag is the first bool argument. Overloads without one count as
            // false and return null for an unknown ProgID. A server name argument is ignored.
            if (__result == null && __args.OfType<bool>().FirstOrDefault()) throw new COMException("Class not registered: " + progId, unchecked((int)0x80040154));
            return false;
        }

        private static bool ActiveObject(string __0, ref object __result)
        {
            lock (RunningObjects)
            {
                // __0 is the ProgID. A name nobody registered throws COMException instead of
                // returning null.
                if (!RunningObjects.TryGetValue(__0, out __result))
                    throw new COMException("Operation unavailable", unchecked((int)0x800401E3));
            }
            return false;
        }
    }
}
