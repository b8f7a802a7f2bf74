using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Constant column with "dbParentId" as constant value.
	/// </summary>
	[Serializable]
	public class VDConstColumnDbParentId : VDConstColumn
	{
		/// <summary>
		/// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
		/// </summary>
		public new const string ColumnType = "VDConstColumnDbParentId";

		public VDConstColumnDbParentId()
			: base("dbParentId", "dbParentId", false)
		{
		}

        /// <summary>
        /// Must return this class's constant. Without the override, callers holding a VDConstColumn
        /// would get the base type string.
        /// </summary>
        public override string GetColumnType => ColumnType;
	}
}
