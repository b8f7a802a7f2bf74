/*
 * Orders visual objects for sorting according to a list of column sort settings. When both objects
 * carry IATVisualResourceExtDatas data, that data's own Compare decides, given the sort settings
 * and both IDs. Otherwise each column's value is read from a fixed property or by reflection on
 * the object data, and the values are joined with ";" into one key string per object. The two keys
 * are then compared as text. Any exception counts the pair as equal, returning 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
namespace CALBEREL.Atlas.Visualization
{
	/// <summary>
	/// Comparer to sort IATVisualObjects by their data attributes
	/// </summary>
	public class ATCompareVisualObjectsByAttributes : IComparer<IATVisualObject>
	{
		/// <summary>Column name 'description'</summary>
		/// <value>A constant value.</value>
		public const string Column_DESCRIPTION = "m_description";
		/// <summary>Column name 'name'</summary>
		/// <value>A constant value.</value>
		public const string Column_NAME = "m_name";
		/// <summary>Column name 'id'</summary>
		/// <value>A constant value.</value>
		public const string Column_ID = "m_id";
		/// <summary>Column name 'objectType'</summary>
		/// <value>A constant value.</value>
		public const string Column_OBJECTTYPE = "m_objectType";
		/// <summary>Column name 'parentid'</summary>
		/// <value>A constant value.</value>
		public const string Column_PARENTID = "m_parentid";
		/// <summary>
		/// Enumerated in order: earlier columns are written first into each key, so they decide the
		/// comparison before later ones.
		/// </summary>
		private ATVisualPagingColumnSortingInfos sortingInfos;
		/// <summary>
		/// Create new element
		/// </summary>
		/// <param name="sortingInfos">column sorting infos</param>
		public ATCompareVisualObjectsByAttributes(ATVisualPagingColumnSortingInfos sortingInfos)
		{
			this.sortingInfos = sortingInfos;
		}

		/// <summary>
		/// Compare function
		/// </summary>
		/// <param name="x">X Object</param>
		/// <param name="y">Y Object</param>
		/// <returns>compare score</returns>
		public int Compare(IATVisualObject x, IATVisualObject y)
		{
			try
			{
				int? res = null;

				IATVisualResourceExtDatas objX = null;
				IATVisualResourceExtDatas objY = null;

				// The assignments in this condition run left to right. A null object never reaches
				// the delegate, and the string path then throws on reading it, which ends in 0.
				if (x != null && (objX = x.ObjectData as IATVisualResourceExtDatas) != null &&
				  y != null && (objY = y.ObjectData as IATVisualResourceExtDatas) != null)
				{
					res = objX.Compare(objY, this.sortingInfos, x.ID, y.ID);
				}
				else
				{
					// For example, the columns Name then ID give a key such as "Alpha;7;".
					StringBuilder sbXObject = new StringBuilder();
					StringBuilder sbYObject = new StringBuilder();

					foreach (ATVisualPagingColumnSortingInfo item in this.sortingInfos)
					{
						object xProp = null;
						object yProp = null;

						// A column matches either the field-style constant or the plain property
						// name, ignoring case.
						if (item.ColumnName.Equals(Column_DESCRIPTION, StringComparison.InvariantCultureIgnoreCase) ||
						  item.ColumnName.Equals("Description", StringComparison.InvariantCultureIgnoreCase))
						{
							xProp = x.Description;
							yProp = y.Description;
						}
						else if (item.ColumnName.Equals(Column_NAME, StringComparison.InvariantCultureIgnoreCase) ||
						  item.ColumnName.Equals("Name", StringComparison.InvariantCultureIgnoreCase))
						{
							xProp = x.Name;
							yProp = y.Name;
						}
						else if (item.ColumnName.Equals(Column_ID, StringComparison.InvariantCultureIgnoreCase) ||
						  item.ColumnName.Equals("ID", StringComparison.InvariantCultureIgnoreCase))
						{
							xProp = x.ID;
							yProp = y.ID;
						}
						else if (item.ColumnName.Equals(Column_OBJECTTYPE, StringComparison.InvariantCultureIgnoreCase) ||
						  item.ColumnName.Equals("ObjectType", StringComparison.InvariantCultureIgnoreCase))
						{
							xProp = x.ObjectType;
							yProp = y.ObjectType;
						}
						else if (item.ColumnName.Equals(Column_PARENTID, StringComparison.InvariantCultureIgnoreCase) ||
						  item.ColumnName.Equals("ParentID", StringComparison.InvariantCultureIgnoreCase))
						{
							xProp = x.ParentID;
							yProp = y.ParentID;
						}
						else
						{
							// Any other column is looked up as a public instance property of each
							// data object's type, ignoring case. If either type lacks it, both
							// values stay null and add an empty field.
							var xDataProp = x.ObjectData.GetType().GetProperty(item.ColumnName, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty);
							if (xDataProp != null)
							{
								var yDataProp = y.ObjectData.GetType().GetProperty(item.ColumnName, System.Reflection.BindingFlags.IgnoreCase | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.GetProperty);

								if (yDataProp != null)
								{
									xProp = xDataProp.GetValue(x.ObjectData, null);
									yProp = yDataProp.GetValue(y.ObjectData, null);
								}
							}
						}

						if (item.OrderDirection == ATVisualPagingColumnSortingInfo.EnumOrderDirection.Ascending)
						{
							// Append(object) writes the value's ToString, so numbers compare as
							// text: "10" sorts before "9".
							sbXObject.Append(xProp);
							sbXObject.Append(";");

							sbYObject.Append(yProp);
							sbYObject.Append(";");
						}
						else
						{
							// For a descending column the values are swapped between the keys. For
							// example, Name "A" vs "B" builds "B;" vs "A;", so x sorts after y.
							sbXObject.Append(yProp);
							sbXObject.Append(";");

							sbYObject.Append(xProp);
							sbYObject.Append(";");
						}
					}

					// string.CompareTo compares using the current culture.
					res = sbXObject.ToString().CompareTo(sbYObject.ToString());
				}

				if (res != null) return res.Value;
			}
			catch
			{ }
			// Reached only after an exception, since res is always set otherwise.
			return 0;
		}
	}
}
