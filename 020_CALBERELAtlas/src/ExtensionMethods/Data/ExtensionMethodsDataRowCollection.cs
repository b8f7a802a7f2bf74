using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace CALBEREL.Atlas.ExtensionMethods.Data
{
	/// <summary>
	/// Provides several extension methods for data row collections
	/// </summary>
	public static class ExtensionMethodsDataRowCollection
	{
		/// <summary>
		/// returns only data rows, which have been changed or are existing 
		/// </summary>
		/// <param name="rows">The rows.</param>
		/// <returns></returns>
		public static IEnumerable<DataRow> Undeleted(this DataRowCollection rows)
		{
			// The filter runs lazily, so a row's state is read when the caller enumerates, not
			// when this is called. Enumerating while rows are removed from the collection throws.
			return rows.Cast<DataRow>().Where(r => !r.RowState.Equals(DataRowState.Deleted) && !r.RowState.Equals(DataRowState.Detached));
		}

		/// <summary>
		/// returns only data rows, which have been changed or are existing 
		/// </summary>
		/// <param name="rows">The rows.</param>
		/// <returns></returns>
		public static IEnumerable<DataRow> Undeleted(this DataRow[] rows)
		{
			// A null array throws, unlike the single-row overload, which handles null. A null
			// element throws when it is reached.
			return rows.Cast<DataRow>().Where(r => !r.RowState.Equals(DataRowState.Deleted) && !r.RowState.Equals(DataRowState.Detached));
		}
	}
}
