/*
 * Declares a callback that receives an option key and its value.
 */
namespace NDesk.Options
{
	public delegate void OptionAction<in TKey, in TValue>(TKey key, TValue value);
}
