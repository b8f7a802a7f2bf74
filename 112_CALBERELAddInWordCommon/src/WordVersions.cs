/*
 * Fixed version strings from 14.0 to 20.0, in the same major-dot-zero form used in the Office
 * registry key paths.
 */
namespace CALBEREL.AddIn.Word.Common
{
	/// <summary>
	/// Defines some version-numbers / wordversions.
	/// </summary>
	public static class WordVersions
	{
		public const string V2010 = "14.0";
		public const string V2013 = "15.0";
		public const string V2016 = "16.0";
		public const string V17 = "17.0";
		public const string V18 = "18.0";
		public const string V19 = "19.0";
		public const string V20 = "20.0";
	}
}
