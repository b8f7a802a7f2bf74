/*
 * Per-instance, per-member call counters for spotting reentrance, keyed by hash code, type and
 * caller name; being Conditional("XXDEBUG"), calls are dropped unless callers compile with that
 * symbol.
 */
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;

namespace CALBEREL.XPhone.Model.Extensions
{
    internal static class XPDebugExtensions
    {
        static readonly ConcurrentDictionary<string, int> m_reentrance = new ConcurrentDictionary<string, int>();

        [System.Diagnostics.Conditional("XXDEBUG")]
        public static void EnterReentranceCheck(object a_instance, [CallerMemberName] string a_memberName = "")
        {
            if (a_instance == null) return;
            var key = $"{a_instance.GetHashCode()}|{a_instance.GetType()}|{a_memberName}";
            m_reentrance.AddOrUpdate(key, 1, (k, c) => c + 1);
        }

        [System.Diagnostics.Conditional("XXDEBUG")]
        public static void LeaveReentranceCheck(object a_instance, [CallerMemberName] string a_memberName = "")
        {
            if (a_instance == null) return;
            var key = $"{a_instance.GetHashCode()}|{a_instance.GetType()}|{a_memberName}";
            // Leaving never drops a count below zero, and a key never entered is stored as 0.
            m_reentrance.AddOrUpdate(key, 0, (k, c) => c <= 0 ? 0 : c - 1);
        }
    }
}
