using System.Collections.Generic;

namespace CALBEREL.XPGraphAPILibrary
{
    /// <summary>
    /// foreach (var (key, value) in dictionary): .NET Framework's KeyValuePair has no Deconstruct of its own.
    /// </summary>
    internal static class KeyValuePairExtensions
    {
        public static void Deconstruct<TKey, TValue>(this KeyValuePair<TKey, TValue> a_pair, out TKey a_key, out TValue a_value)
        {
            a_key   = a_pair.Key;
            a_value = a_pair.Value;
        }
    }
}
