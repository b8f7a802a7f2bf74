/*
 * String constants for the contact list client: the satellite assembly and resource names, the log
 * module and its client log category, the module id, and the call center provider name.
 */
#region Using Directives

#endregion

namespace CALBEREL.Atlas.ContactList
{
	public static class ATCLCltDefines
	{
		public const string SystemSatelliteAssemblyBaseName = "ContactListCltExport";
		public const string SystemResourceIdentifier = "ContactListCltExport";
		public const string SystemResourceBaseName = "CALBEREL.Atlas.ContactList.ContactListCltExport";
		public const string LogModule = "ContactList";
		public static class LogCategory
		{
			public const string Client = "ContactList.LogCategory.Client";
		}
		public static class ModuleInfo
		{
			public const string ModuleId = "ContactList";
		}
		public static class ProviderInfo
		{
			public const string CallCenter = "CallCenter";
		}
	}
}
