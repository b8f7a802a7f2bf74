using CALBEREL.Atlas.Resource;

[assembly: ATResource("UMSClt", "UMSCltExport", "CALBEREL.Atlas.UMS.UMSClt")]

namespace CALBEREL.Atlas.UMS
{
	/// <summary>
	/// Access to the strings of the resource table "UMSClt" (UMSClt.resx) as ATResourceStrings,
	/// resolved later in the reader's language.
	/// </summary>
	internal sealed class ResX
	{
		public static ATResourceString Ids_ExceptionDatabaseObj => new ATResourceString("UMSClt", "ids_ExceptionDatabase");

		public static ATResourceString Ids_ExceptionFilesystemObj => new ATResourceString("UMSClt", "ids_ExceptionFilesystem");
	}
}
