/*
 * Holds one section of a mail body: a title, text and key/value rows.
 */
using System.Collections.Generic;

namespace CALBEREL.XPhone.Classes
{
	/// <summary>
	/// This represents a body section of an XPhone e-mail
	/// </summary>
	public class OutlookMailBodySection
	{
		public string Title { get; set; }

		public string Text { get; set; }

		public List<KeyValuePair<string, string>> AdditionalContentKeyValueTable { get; set; }

		public OutlookMailBodySection(string a_title, string a_text, List<KeyValuePair<string, string>> a_additionalContentKeyValueTable = null)
		{
			Title = a_title;
			Text = a_text;
			// A null table becomes an empty list, so the property starts non-null.
			AdditionalContentKeyValueTable = a_additionalContentKeyValueTable ??
			                                 new List<KeyValuePair<string, string>>();
		}
	}
}
