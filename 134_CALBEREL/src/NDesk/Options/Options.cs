/*
 * Declares a two-argument option callback type and whether an option takes a value.
 */
namespace NDesk.Options
{
    public delegate void OptionAction<in TKey, in TValue>(TKey key, TValue value);

    public enum OptionValueType { None, Optional, Required }
}
