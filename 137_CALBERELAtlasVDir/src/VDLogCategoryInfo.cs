using System;
using CALBEREL.Atlas.Log;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Provides some information about the log categories.
	/// </summary>
	[Serializable]
	public class VDLogCategoryInfo
	{
		/// <summary>
		/// Accesses the Name of the log category.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Accesses the description of the log category.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Accesses the log category key. 
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Accesses the log level of the log category.
		/// </summary>
		public ATLogLevel LogLevel { get; set; }
	}
}
