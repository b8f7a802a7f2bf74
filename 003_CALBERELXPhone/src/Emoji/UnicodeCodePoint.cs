/*
 * Converts a hexadecimal code point string into its UTF-16 text; the two static fields hold U+FE0F
 * and U+200D built this way.
 */
using System.Globalization;


namespace CALBEREL.XPhone.Emoji
{
	internal class UnicodeCodePoint
	{
		public static readonly string ColorfulEmojiModifier = ToUnicodeSymbol("FE0F");
		public static readonly string EmptyConnector = ToUnicodeSymbol("200D");


		public static string ToUnicodeSymbol(string a_value)
		{
			var value = int.Parse(a_value, NumberStyles.HexNumber);
			return char.ConvertFromUtf32(value);
		}
	}
}
