/*
 * Holds the naming constants for this assembly's string resources and a static method whose call
 * makes the runtime load the assembly.
 */
namespace CALBEREL.Atlas.AIStudio
{
	public static class AIStudioCltDefines
	{
		private static int s_dummy;
		public static int OnlyToLoadThisAssembly( int dummy )
		{
			// Adds each argument to the shared total: calls with 3 and then 4 return 3 and then 7.
			s_dummy = s_dummy + dummy;
			return s_dummy;
		}

		//-----------------------------------------------------------------------
		public static class ResourceInfo
		{
			public const string SystemResourceIdentifier = "AIStudioCltExport";
			public const string SystemSatelliteAssemblyBaseName = "AIStudioCltExport";
			/// <summary>
			/// Equals the manifest name that the generated AIStudioCltExport class gives its
			/// ResourceManager.
			/// </summary>
			public const string SystemResourceBaseName = "CALBEREL.Atlas.AIStudio.AIStudioCltExport";
		}
	}
}
