/*
 * Turns a Hashtable of product ids and names into a one-table DataSet carried as a serialized
 * parameter object. The table is built once here and ProductList only reads it, so later changes
 * to the source Hashtable are not reflected.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.License
{
	/// <summary>
	/// Summary description for CFGLicenseProductListParam.
	/// </summary>
	[DataContract]
	public class CFGLicenseProductListParam: ATVisualParamObject
	{
		public CFGLicenseProductListParam(Hashtable a_productList)
		{
			m_productList = new DataSet();
			DataTable table = new DataTable("ProductList");
			table.Columns.Add(new DataColumn("Guid"));
			table.Columns.Add(new DataColumn("Name"));
			m_productList.Tables.Add(table);
			// Every key must be an ATGuid, because foreach casts each key. Rows follow the
			// Hashtable's unsorted enumeration order, and every value must be non-null for
			// ToString.
			foreach (ATGuid guid in a_productList.Keys)
			{
				DataRow row = m_productList.Tables["ProductList"].NewRow();
				row["Guid"] = guid.ToString();
				row["Name"] = a_productList[guid].ToString();
				m_productList.Tables["ProductList"].Rows.Add(row);
			}
		}

        #region <<Properties>>
		
		[DataMember]
		private DataSet m_productList;

		public DataSet ProductList
		{
			get
			{
				return m_productList;
			}
        }

        #endregion

        #region <<Common>>

        public override string ToString()
        {
            return "CFGLicenseProductListParam";
        }

        #endregion
    }
}
