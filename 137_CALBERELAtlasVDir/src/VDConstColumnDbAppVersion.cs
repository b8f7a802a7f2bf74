/*
 * Constant column built with "dbAppVersion" for both base arguments and false; GetColumnType is
 * overridden to report this class's ColumnType.
 */
using System;

namespace CALBEREL.Atlas.VDir
{
	[Serializable]
	public class VDConstColumnDbAppVersion : VDConstColumn
	{
		public new const string ColumnType = "VDConstColumnDbAppVersion";

		public VDConstColumnDbAppVersion()
			: base("dbAppVersion", "dbAppVersion", false)
		{
		}

		public override string GetColumnType => ColumnType;
	}
}
