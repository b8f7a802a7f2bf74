using System;

namespace CALBEREL.Atlas.VDir
{
	/// <summary>
	/// Constant column with "jpegPhotoSource" as constant value.
	/// </summary>
	[Serializable]
	public class VDConstColumnJpgPhotoSource : VDConstColumn
	{
		/// <summary>
		/// Arbitrary identifier for this column type. It can be compared in derived classes implementing <see cref="IEquatable{T}.Equals(T)"/>.
		/// </summary>
		public new const string ColumnType = "VDConstColumnJpgPhotoSource";

		/// <summary>
		/// The value is jpegPhotoSource while ColumnType uses JpgPhotoSource. Mixing the two
		/// spellings breaks comparisons.
		/// </summary>
		public VDConstColumnJpgPhotoSource()
			: base("jpegPhotoSource", "jpegPhotoSource", false)
		{
		}

		public override string GetColumnType => ColumnType;
	}
}
