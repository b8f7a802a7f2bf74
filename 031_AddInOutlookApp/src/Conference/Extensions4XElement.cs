using System.Xml.Linq;

namespace AddInOutlookApp.Common.Extensions
{
    internal static class Extensions4XElement
    {
        /// <summary>
        /// True when the element exists and holds text; a missing or empty element is skipped by the callers.
        /// </summary>
        public static bool HasValue(this XElement a_element)
        {
            return !string.IsNullOrEmpty(a_element?.Value);
        }
    }
}
