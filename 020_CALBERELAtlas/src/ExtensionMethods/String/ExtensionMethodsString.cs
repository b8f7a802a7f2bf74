using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace CALBEREL.Atlas.ExtensionMethods.String
{
	/// <summary>
	/// Provides several extension methods for strings
	/// </summary>
	public static class ExtensionMethodsString
	{
		/// <summary>
		/// Initializes an instance of the <see cref="ExtensionMethodsString"/> class.
		/// </summary>
		static ExtensionMethodsString()
		{
			// Each pattern needs a start of line or a space before the smiley, and the "$1" in
			// every replacement puts that space back. Multiline lets "^" match after each line
			// break. The emoji values are UTF-16 surrogate pairs, except the single heart
			// character.
			emojis = new Dictionary<string, Regex>
			{
				{ "$1\ud83d\ude0a", new Regex("(^| )(:\\-\\)|:\\)|=\\))"                                                                      , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude04", new Regex("(^| )(:\\-D|:D)"                                                                              , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude02", new Regex("(^| )(:'\\-\\)|:'\\)|:'\\-D|:'D)"                                                              , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude01", new Regex("(^| )(xD|XD)"                                                                                 , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude09", new Regex("(^| )(;\\-\\)|;\\))"                                                                           , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude1b", new Regex("(^| )(:\\-p|:p|:\\-P|:P)"                                                                     , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude10", new Regex("(^| )(:\\-I|:I|:\\||:\\-\\|)"                                                                   , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude1e", new Regex("(^| )(:\\-\\/|:\\/)"                                                                           , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude37", new Regex("(^| )(:\\-\\(\\*\\)|\\+o\\()"                                                                  , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude12", new Regex("(^| )(:\\-\\(|:\\(|=\\()"                                                                      , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude22", new Regex("(^| )(:\\-<|:<|:\\-<<|:<<)"                                                                   , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude2d", new Regex("(^| )(:'\\-\\(|:'\\()"                                                                         , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude21", new Regex("(^| )(:\\-@|:@)"                                                                              , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude15", new Regex("(^| )(:s|:S)"                                                                                 , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude14", new Regex("(^| )(:\\-\\\\|:\\\\|\\*\\-\\))"                                                               , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude36", new Regex("(^| )(:\\-\\+|:\\+|:\\-#|:#)"                                                                  , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude35", new Regex("(^| )(X\\-o|Xo)"                                                                              , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude32", new Regex("(^| )(:\\-o|:o|8\\-0|8o)"                                                                     , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude34", new Regex("(^| )(\\|\\-\\)|\\|\\-O)"                                                                      , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude33", new Regex("(^| )(:\\-\\$|:\\$)"                                                                           , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\ude18", new Regex("(^| )(:\\-\\*|:\\*|:\\-x|:x)"                                                                  , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\u2764"      , new Regex("(^| )(<3|\\(L\\))"                                                                         , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\udc4d", new Regex("(^| )(\\(y\\)|\\(Y\\))"                                                            , RegexOptions.Compiled | RegexOptions.Multiline ) },
				{ "$1\ud83d\udc4e", new Regex("(^| )(\\(n\\)|\\(N\\))"                                                            , RegexOptions.Compiled | RegexOptions.Multiline ) }
			};
		}

		/// <summary>
		/// concates a string-list to a string based on the following pattern: 'prefix' + '[0]' + 'suffix' + ', ' + 'prefix' + '[1]' + 'suffix' + ', ' + 'prefix' + '[2]' + 'suffix' + (...) + ' ' + 'ResX.Ids_And' + ' ' + 'prefix' + '[n]' + 'suffix'
		/// e.g. values = ['1', '2', '3'], prefix = '"', suffix = '"' expecting: "1", "2" und "3"
		/// </summary>
		/// <param name="values">The values.</param>
		/// <param name="prefix">The prefix.</param>
		/// <param name="suffix">The suffix.</param>
		/// <returns></returns>
		public static string Concat(this IEnumerable<string> values, string prefix = null, string suffix = null)
		{
			// Count() walks a lazy sequence once here, and then First, ToArray and Last each
			// enumerate it again. A source that yields different items on each pass gives a mixed
			// result.
			var count = 0;

			if (values != null && !(count = values.Count()).Equals(0))
			{
				// A single item gets no separator and no "and" word, only its prefix and suffix.
				if (count.Equals(1))
				{
					return prefix + values.First() + suffix;
				}

				// Join covers items 0 to count-2, and the last item is joined with the localized
				// "and". For example ["a","b","c"] with quotes around each gives "a", "b" and "c"
				// in the resource's language.
				return prefix + string.Join(suffix + ", " + prefix, values.ToArray(), 0, count - 1) + suffix + " " + ResX.Ids_And + " " + prefix + values.Last() + suffix;
			}

			// A null or empty sequence gives an empty string, never null.
			return string.Empty;
		}

		/// <summary>
		/// Converts the string to an object of the provided type
		/// </summary>
		/// <param name="value">The value.</param>
		/// <param name="type">The type.</param>
		/// <returns></returns>
		public static object Convert(this string value, Type type)
		{
			// Only "1" or a case-insensitive "true" gives true. Null, blank and every other text
			// give false and never throw.
			if (type.Equals(typeof(bool)))
			{
				return !string.IsNullOrWhiteSpace(value) && (value.Equals("1") || value.ToLower().Equals(Boolean.TrueString.ToLower()));
			}

			if (type.IsEnum)
			{
				// The enum parse ignores case. It throws on null or an unknown name, unlike the
				// bool branch.
				return Enum.Parse(type, value, true);
			}

			if (type.IsPrimitive)
			{
				// ChangeType uses the current culture, so decimal separators follow the thread
				// culture. A null value throws for value types.
				return System.Convert.ChangeType(value, type);
			}

			// Non-primitive types such as string, decimal or DateTime are not converted. The raw
			// string comes back.
			return value;
		}

		/// <summary>
		/// Replaces emojis based on regular expressions
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static string ReplaceEmojis(this string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				// The replacements run one after another, in the dictionary's enumeration order. A
				// later pattern sees the output of earlier ones, so rearranging the entries can
				// change the result.
				emojis.ForEach((i) => value = i.Value.Replace(value, i.Key));
			}

			return value;
		}

		/// <summary>
		/// Converts the first letter of the sring into a lower letter
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static string ToLowerFirst(this string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				// Only the first UTF-16 char changes, using the current culture. A leading
				// surrogate pair is left unchanged.
				return value.Substring(0, 1).ToLower() + (value.Length > 1 ? value.Substring(1) : string.Empty);
			}

			return value;
		}

		/// <summary>
		/// Converts the first letter of the sring into an upper letter
		/// </summary>
		/// <param name="value">The value.</param>
		/// <returns></returns>
		public static string ToUpperFirst(this string value)
		{
			if (!string.IsNullOrWhiteSpace(value))
			{
				// Only the first UTF-16 char changes, using the current culture. Null and
				// whitespace-only input come back unchanged.
				return value.Substring(0, 1).ToUpper() + (value.Length > 1 ? value.Substring(1) : string.Empty);
			}

			return value;
		}

		/// <summary>
		/// Returns if the string ends with one of the provided strings
		/// </summary>
		/// <param name="a_string">The string.</param>
		/// <param name="a_values">The values.</param>
		/// <param name="a_comparisonType">Type of the comparison.</param>
		/// <returns></returns>
		public static bool EndsWithAny(this string a_string, IEnumerable<string> a_values, StringComparison a_comparisonType = StringComparison.CurrentCulture)
		{
			if (a_string == null)
			{
				return false;
			}

			if (a_values == null)
			{
				return false;
			}

			// An empty list of values gives false. A null entry inside the list makes EndsWith
			// throw.
			return a_values.Any(x => a_string.EndsWith(x, a_comparisonType));
		}

		/// <summary>
		/// Returns if the string starts with one of the provided strings
		/// </summary>
		/// <param name="a_string">The string.</param>
		/// <param name="a_values">The values.</param>
		/// <param name="a_comparisonType">Type of the comparison.</param>
		/// <returns></returns>
		public static bool StartsWithAny(this string a_string, IEnumerable<string> a_values, StringComparison a_comparisonType = StringComparison.CurrentCulture)
		{
			if (a_string == null)
			{
				return false;
			}

			if (a_values == null)
			{
				return false;
			}

			// An empty string in the values always matches, because every string starts with "".
			return a_values.Any(x => a_string.StartsWith(x, a_comparisonType));
		}


		/// <summary>
		/// The emojis
		/// </summary>
		private static Dictionary<string, Regex> emojis;
	}
}
