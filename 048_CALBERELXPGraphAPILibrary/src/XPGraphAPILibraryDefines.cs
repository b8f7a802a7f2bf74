/*
 * Holds the constant names the library uses for its resources and logging; ResX passes
 * ResourceIdentifier on every lookup.
 */
namespace CALBEREL.XPGraphAPILibrary
{
    internal class XPGraphAPILibraryDefines
    {
        public const string ResourceIdentifier = "CALBEREL.XPGraphAPILibrary";
        public const string SatelliteAssemblyBaseName = "CALBEREL.XPGraphAPILibrary";
        public const string ResourceBaseName = "CALBEREL.XPGraphAPILibrary.XPGraphAPILibrary";

        public const string LogCategory = "XPGraphAPILibrary";
    }
}
