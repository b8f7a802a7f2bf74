namespace CALBEREL.Atlas.Satellite
{
    public class SatelliteManagementCltDefines
    {
        private static int s_dummy;

        /// <summary>
        ///     Sets a dummy value to prevent the compiler from optimizing the assembly's existence away.
        /// </summary>
        public static int OnlyToLoadThisAssembly(int a_dummy)
        {
            // Adding to a static field gives a call with a real effect. Referencing it forces this
            // assembly to load.
            s_dummy += a_dummy;
            return s_dummy;
        }

        /// <summary>
        /// Defines information about the resource.
        /// </summary>
        public static class ResourceInfo
        {
            /// <summary>
            /// The system resource identifier.
            /// </summary>
            public const string SystemResourceIdentifier = "SatelliteManagementCltExport";

            public const string SystemSatelliteAssemblyBaseName = "SatelliteManagementCltExport";

            /// <summary>
            /// Unlike the two names above, this one carries the full root namespace.
            /// </summary>
            public const string SystemResourceBaseName = "CALBEREL.Atlas.Satellite.SatelliteManagementCltExport";
        }
    }
}
