/*
 * Holds endpoint names as constants that are compiled into each referencing assembly, so a changed
 * value needs those assemblies rebuilt.
 */
namespace CALBEREL.Atlas.VDir
{
    public static class VDConstEPNames
    {
        public const string COMMANDER = "Commander";
        public const string MOBILITY = "Mobility";
        public const string XPS = "XPS";
    }
}
