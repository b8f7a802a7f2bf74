using HeyRed.Mime;

namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// Mime type of a file extension and back (the lookup table of the MimeTypesMap package).
    /// </summary>
    public static class MimeTypeMap
    {
        /// <param name="a_extension">File extension, with leading dot when a_withDot is set.</param>
        /// <param name="a_default">Result when the extension is unknown.</param>
        public static string GetMimeType(string a_extension, bool a_withDot = true, string a_default = "application/octet-stream")
        {
            if (string.IsNullOrWhiteSpace(a_extension))
                return a_default;
            string mimeType = MimeTypesMap.GetMimeType(a_withDot ? "file" + a_extension : "file." + a_extension);
            return string.IsNullOrEmpty(mimeType) ? a_default : mimeType;
        }

        /// <param name="a_withDot">Return the extension with leading dot.</param>
        /// <param name="a_default">Result when the mime type is unknown.</param>
        public static string GetExtension(string a_mimeType, bool a_withDot = true, string a_default = null)
        {
            string extension = string.IsNullOrWhiteSpace(a_mimeType) ? null : MimeTypesMap.GetExtension(a_mimeType);
            if (string.IsNullOrEmpty(extension))
                return a_default;
            return a_withDot ? "." + extension : extension;
        }
    }
}
