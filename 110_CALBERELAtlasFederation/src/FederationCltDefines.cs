/*
 * Holds the resource names used to locate this assembly's exported resources, plus a static method
 * whose shown effect is adding its argument to a shared static total.
 */
namespace CALBEREL.Atlas.Federation
{
    public class FederationCltDefines
    {
        //----------------------------
        // ResourceInfo
        //----------------------------

        public static class ResourceInfo
        {
            public const string SystemResourceIdentifier = "FederationCltExport";
            public const string SystemSatelliteAssemblyBaseName = "FederationCltExport";
            public const string SystemResourceBaseName = "CALBEREL.Atlas.Federation.FederationCltExport";
        }

        private static int s_dummy = 0;
        /// <summary>
        /// Adds a_dummy to s_dummy and returns the new total, so calls with 2 and then 3 return 2
        /// and then 5.
        /// </summary>
        public static int OnlyToLoadThisAssembly(int a_dummy)
        {
            s_dummy += a_dummy;
            return s_dummy;
        }
    }
}
