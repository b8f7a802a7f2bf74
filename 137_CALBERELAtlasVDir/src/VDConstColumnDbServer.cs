using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Constant column with "dbServer" as constant value.
	/// </summary>
	[Serializable]
	public class VDConstColumnDbServer : VDConstColumn
	{
		/// <summary>
		/// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
		/// </summary>
		public new const string ColumnType = "VDConstColumnDbServer";

		public VDConstColumnDbServer()
			: base("dbServer", "dbServer", false)
		{
		}

		/// <summary>
		/// Must return this class's constant. Without the override, callers holding a VDConstColumn
		/// would get the base type string.
		/// </summary>
		public override string GetColumnType => ColumnType;
	}
}
