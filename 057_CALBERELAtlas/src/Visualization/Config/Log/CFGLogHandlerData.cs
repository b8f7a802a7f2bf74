/*
 * Describes one log handler by class name and display name, with its parameters held as a
 * Hashtable. The Hashtable is the serialized form and is never exposed directly. Parameters turns
 * it into a two-column DataSet for display or binding.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Log
{
	/// <summary>
	/// Summary description for CFGLogHandlerData.
	/// </summary>
	[DataContract]
	public class CFGLogHandlerData : IExtensibleDataObject
	{
        #region <<Constructor>>

        public CFGLogHandlerData(string a_className, string a_displayName, Hashtable a_parameters)
		{
			m_className = a_className;
			m_displayName = a_displayName;
			m_parameters = a_parameters;
		}

        #endregion

        #region <<Properties>>

        [DataMember]
		private string m_className;

		[DataMember]
		private string m_displayName;

		[DataMember]
		private Hashtable m_parameters;

        public string ClassName
        {
            get
            {
                return m_className;
            }
        }

        public string DisplayName
        {
			get 
			{
				return m_displayName;
			}
        }

        public DataSet Parameters 
		{
			get 
			{
				// A new DataSet is built on every read, so edits to the returned table never reach
				// m_parameters. m_parameters must not be null, and every key and value must be
				// non-null since ToString is called on each.
				DataSet set = new DataSet();
				DataTable table = new DataTable("Parameters");
				table.Columns.Add(new DataColumn("ParameterName", Type.GetType("System.String")));
				table.Columns.Add(new DataColumn("ParameterValue", Type.GetType("System.String")));
				set.Tables.Add(table);
				IDictionaryEnumerator enumerator = m_parameters.GetEnumerator();
				while(enumerator.MoveNext()) 
				{
					DataRow row = set.Tables["Parameters"].NewRow();
					row["ParameterName"] = enumerator.Key.ToString();
					row["ParameterValue"] = enumerator.Value.ToString();
					set.Tables["Parameters"].Rows.Add(row);
				}
				return set;
			}
		}

        #endregion

        #region <<IExtensibleDataObject Members>>

        public ExtensionDataObject ExtensionData { get; set; }

        #endregion

        #region <<Common>>

        public override string ToString()
        {
            // Throws if the display name is null.
            return m_displayName.ToString();
        }

        #endregion
    }
}
