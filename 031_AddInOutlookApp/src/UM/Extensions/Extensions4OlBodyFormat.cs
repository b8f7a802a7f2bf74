/*
 * Translates an Outlook body format into the matching XsDnBodyFormats value.
 */
using Microsoft.Office.Interop.Outlook;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4OlBodyFormat
    {
        /// <summary>
        /// The four known formats map one to one; any other value falls back to Plain rather than
        /// Unspecified.
        /// </summary>
        public static XsDnBodyFormats ToXsDnBodyFormat(this OlBodyFormat a_olBodyFormat)
        {
            switch (a_olBodyFormat)
            {
                case OlBodyFormat.olFormatHTML:
                    return XsDnBodyFormats.Html;
                case OlBodyFormat.olFormatPlain:
                    return XsDnBodyFormats.Plain;
                case OlBodyFormat.olFormatRichText:
                    return XsDnBodyFormats.RichText;
                case OlBodyFormat.olFormatUnspecified:
                    return XsDnBodyFormats.Unspecified;
                default:
                    return XsDnBodyFormats.Plain;
            }
        }
    }
}
