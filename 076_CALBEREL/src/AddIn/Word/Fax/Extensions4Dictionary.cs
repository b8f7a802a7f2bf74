using System.Collections.Generic;

namespace CALBEREL.AddIn.Word.Fax
{
  /// <summary>
  /// Lookup of recipient data by its fixed key.
  /// </summary>
  internal static class Extensions4Dictionary
  {
    /// <summary>
    /// The value stored under a_key; null when the key is missing.
    /// </summary>
    public static TVal GetValue<TKey, TVal>(this IDictionary<TKey, TVal> a_dict, TKey a_key)
    {
      TVal val;
      return a_dict.TryGetValue(a_key, out val) ? val : default(TVal);
    }
  }
}
