using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Constant column with "dbInstance" as constant value.
	/// </summary>
	[Serializable]
	public class VDConstColumnDbInstance : VDConstColumn
	{
		/// <summary>
		/// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
		/// </summary>
		public new const string ColumnType = "VDConstColumnDbInstance";

		public VDConstColumnDbInstance()
			: base("dbInstance", "dbInstance", false)
		{
		}

        /// <summary>
        /// Returns the hiding constant. Code that reads VDConstColumn.ColumnType statically still
        /// gets the base value.
        /// </summary>
        public override string GetColumnType => ColumnType;
	}
}
