namespace CALBEREL.Atlas.Document
{
	using System;
	using System.Xml.Linq;


	/// <summary>
	/// Extension methods for reading values from XML elements.
	/// </summary>
	static public class XDocExtension
	{
		/// <summary>
		/// Returns the value of the named attribute or an empty string.
		/// </summary>
        /// <param name="a_element"></param>
        /// <param name="a_attributeName"></param>
        /// <returns></returns>
		static public string GetAttributeStringValue(this XElement a_element, string a_attributeName)
		{

			// A null element, an empty name or a missing attribute all give an empty string, never
			// null, so callers need no null check.
			string retVal = string.Empty;

			try
			{
				if (a_element == null)
					return retVal;

				if (string.IsNullOrEmpty(a_attributeName))
					return retVal;

				XAttribute xattr = a_element.Attribute(a_attributeName);
				if (xattr != null)
					retVal = xattr.Value;
			}
			catch (Exception)
			{
			}

			return retVal;
		}

	}

}
