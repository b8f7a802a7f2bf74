/*
 * Declares a two-argument option callback and how an option takes values.
 */
namespace NDesk.Options
{
	public delegate void OptionAction<in TKey, in TValue>(TKey key, TValue value);

	public enum OptionValueType {
		None,
		Optional,
		Required,
	}
}
