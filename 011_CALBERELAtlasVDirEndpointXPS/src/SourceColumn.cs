/*
 * Builds the destination column list by wrapping each name from
 * VDirCltDefines.AppLinkColumns.GetArrayAll() in a VDColumn, returned as an array in the same
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Atlas.VDir.Mapping;

namespace CALBEREL.Atlas.VDir.Endpoint.XPS
{
	public static class SourceColumn
	{
		public static IVDColumn[] GetDestinationColumns()
		{
			var columns = new List<string>();
			columns.AddRange(VDirCltDefines.AppLinkColumns.GetArrayAll());
			var listColumn = new List<IVDColumn>();
			foreach (var column in columns)
			{
				listColumn.Add(new VDColumn(column));
			}
			return listColumn.ToArray();
		}
	}
}
