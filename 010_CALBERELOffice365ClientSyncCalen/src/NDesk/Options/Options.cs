/*
 * Declares a key-value option callback delegate and the three value modes an option can take.
 */
using System.Security.Permissions;

namespace NDesk.Options {
  public delegate void OptionAction<in TKey, in TValue>(TKey key, TValue value);

  public enum OptionValueType {
    None,
    Optional,
    Required,
  }
}
