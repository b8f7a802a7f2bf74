using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Constant column with "jpegPhoto" as constant value.
	/// </summary>
	[Serializable]
	public class VDConstColumnJpgPhoto : VDConstColumn
	{
		/// <summary>
		/// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
		/// </summary>
		public new const string ColumnType = "VDConstColumnJpgPhoto";

		/// <summary>
		/// The column value is spelled jpegPhoto while ColumnType keeps the Jpg spelling. Compare
		/// each against its own string.
		/// </summary>
		public VDConstColumnJpgPhoto()
			: base("jpegPhoto", "jpegPhoto", false)
		{
		}

		public override string GetColumnType => ColumnType;
	}
}
