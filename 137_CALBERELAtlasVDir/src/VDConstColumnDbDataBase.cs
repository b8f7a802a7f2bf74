using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Constant column with "dbDataBase" as constant value.
	/// </summary>
	[Serializable]
	public class VDConstColumnDbDataBase : VDConstColumn
	{
		/// <summary>
		/// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
		/// </summary>
		public new const string ColumnType = "VDConstColumnDbDataBase";

		/// <summary>
		/// Both name arguments are the fixed text dbDataBase. The third argument is false, as for
		/// every constant column shown here.
		/// </summary>
		public VDConstColumnDbDataBase()
			: base("dbDataBase", "dbDataBase", false)
		{
		}

        public override string GetColumnType => ColumnType;
	}
}
