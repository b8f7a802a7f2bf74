using System.Data;

namespace CALBEREL.Atlas.ExtensionMethods.Data
{
	/// <summary>
	/// Provides several extension methods for data rows
	/// </summary>
	public static class ExtensionMethodsDataRow
	{
		/// <summary>
		/// returns, if a data row has been changed or is existing 
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns></returns>
		public static bool Undeleted(this DataRow row)
		{
			// Added, Unchanged and Modified rows count as present. Deleted and Detached rows are
			// excluded, and so is a null row.
			return row != null && !row.RowState.Equals(DataRowState.Deleted) && !row.RowState.Equals(DataRowState.Detached);
		}
	}
}
