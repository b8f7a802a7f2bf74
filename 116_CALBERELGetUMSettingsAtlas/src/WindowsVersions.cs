/*
 * Public string constants naming Windows versions, usable as compile-time values.
 */
namespace CALBEREL.GetUMSettings.Atlas
{
    public static class WindowsVersions
    {
        public const string Windows10 = "Windows10;";
        public const string UnknownVersion = "";
    }
}
