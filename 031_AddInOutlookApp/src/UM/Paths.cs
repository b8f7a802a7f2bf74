using System.IO;

namespace AddInOutlookApp.UM
{
    /// <summary>
    /// Folders the add-in works in.
    /// </summary>
    internal static class Paths
    {
        /// <summary>
        /// Temp folder for saved attachments and fax files; ends with a directory separator.
        /// </summary>
        public static string WorkTempDirectory()
        {
            return Path.Combine(Path.GetTempPath(), "AddinOutlookApp") + Path.DirectorySeparatorChar;
        }
    }
}
