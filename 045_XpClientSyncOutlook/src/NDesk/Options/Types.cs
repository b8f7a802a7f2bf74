/*
 * Declares a two-argument option callback delegate and the three option-value modes.
 */
namespace NDesk.Options
{
	public delegate void OptionAction<in TKey, in TValue>(TKey key, TValue value);

	public enum OptionValueType
	{
		None,
		Optional,
		Required,
	}
}
