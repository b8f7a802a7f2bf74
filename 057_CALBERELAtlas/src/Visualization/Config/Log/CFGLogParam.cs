/*
 * Holds the log settings of one category: level, handler class, handler parameters, installed
 * handler list and selectable log levels, all serialized through private fields. LogParameter
 * converts the parameter Hashtable to a two-column DataSet and back. LogParameterCollection and
 * GetLogLevelList hand out the live collections. Only the full constructor fills the collections;
 * after the parameterless constructor they stay null, and LogParameter then fails.
 */
using System;
using System.Collections;
using System.Data;
using System.Runtime.Serialization;

using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.Log
{
	/// <summary>
	/// Summary description for CFGLogParam.
	/// </summary>
	[DataContract]
	public class CFGLogParam : ATVisualParamObject
	{
        #region <<Constants>>
 
        /// <summary>
        /// These strings equal the private field names, not the property names, and are the names
        /// passed to the change listener.
        /// </summary>
        public const string ParamHandlerDescription = "m_description";
        public const string ParamLogLevel = "m_logLevel";
        public const string ParamLogHandlerClass = "m_handlerClass";
        public const string ParamLogParameter = "m_logParameter";

        #endregion

        #region <<Constructor>>

        public CFGLogParam()
        {
            // The full constructor gets these defaults too, through its this() chain.
            RefreshResources = true;
            DefaultEventSource = false;
        }

        public CFGLogParam( string a_module, string a_category, string a_description, int a_logLevel,
            string a_handlerClass, Hashtable a_logParameter, ArrayList a_handlerList, Hashtable a_logLevelList) : this()
        {
            m_category = a_category;
            m_description = a_description;
            m_logLevel = a_logLevel;
            m_logParameter = a_logParameter;
            m_handlerClass = a_handlerClass;
            m_installedLogHandler = a_handlerList;
            m_logLevelList = a_logLevelList;
            // Module goes through its auto-property; the other values are stored in fields as
            // given, without copying.
            Module = a_module;
        }

        #endregion

        #region <<Methods>>

        public Hashtable GetLogLevelList()
		{
			// Returns the stored Hashtable itself, so changes made by the caller alter this
			// object.
			return m_logLevelList;
		}

        #endregion

        #region <<Properties>>

        [DataMember]
        private string m_category;

		[DataMember]
		private string m_description;

        [DataMember]
        private int m_logLevel;

        [DataMember]
        private string m_handlerClass;

        [DataMember]
        private Hashtable m_logParameter;

        [DataMember]
        private ArrayList m_installedLogHandler;

        [DataMember]
        private Hashtable m_logLevelList;

		/// <summary>
		/// Gets or sets the Category. 
		/// </summary>
		/// <value>The Category.</value>
		public string Category
		{
			get
			{
				return m_category;
			}
			set
			{
				m_category = value;
			}
		}

		/// <summary>
		/// Gets or sets the Module. 
		/// </summary>
		/// <value>The Module.</value>
		[DataMember]
		public string Module { get; set; }

		public string Description
		{
			get 
			{
				return m_description;
			}
		}

        public int LogLevel
        {
            get
            {
                return m_logLevel;
            }
            set
            {
                m_logLevel = value;
            }
        }

        public string HandlerClass
        {
            get
            {
                return m_handlerClass;
            }
            set
            {
                m_handlerClass = value;
            }
		}

		public DataSet LogParameter
		{
			get
			{
				// Builds a fresh snapshot on each read; edits to the result take effect only when
				// the DataSet is assigned back through the setter.
				DataSet set = new DataSet();
				DataTable table = new DataTable("Parameters");
				table.Columns.Add(new DataColumn("ParameterName", Type.GetType("System.String")));
				table.Columns.Add(new DataColumn("ParameterValue", Type.GetType("System.String")));
				set.Tables.Add(table);
				IDictionaryEnumerator enumerator = m_logParameter.GetEnumerator();
				while (enumerator.MoveNext())
				{
					DataRow row = set.Tables["Parameters"].NewRow();
					row["ParameterName"] = enumerator.Key.ToString();
					row["ParameterValue"] = enumerator.Value.ToString();
					set.Tables["Parameters"].Rows.Add(row);
				}
				return set;
			}
			set
			{
				// The Hashtable is emptied first, then refilled from the first table's
				// ParameterName and ParameterValue columns. For example, rows (Level, 3) and
				// (Mode, on) leave exactly those two entries. A duplicate name makes Add throw
				// ArgumentException after the clear, leaving only the rows read so far.
				m_logParameter.Clear();
				DataSet set = value;
				foreach (DataRow row in set.Tables[0].Rows)
				{
					m_logParameter.Add(row["ParameterName"].ToString(), row["ParameterValue"].ToString());
				}
			}
		}

        public ArrayList LogHandlerList
        {
            get
            {
                return m_installedLogHandler;
            }
        }

        /// <summary>
        /// Gets or sets if the resources should be refreshed.
        /// </summary>       
        /// <value>If the resources should be refreshed.</value>
        [DataMember]
        public bool RefreshResources { get; set; }

        /// <summary>
        /// Default event source.
        /// </summary>   
        /// <value>If the default event source should be used.</value> 
        [DataMember]
        public bool DefaultEventSource { get; set; }

        #endregion

        #region <<Common>>

        /// <summary>
        /// Collection methods for Paramaters.
        /// </summary>
        public Hashtable LogParameterCollection()
        {
            // Returns the live Hashtable, unlike LogParameter, which returns a copy.
            return m_logParameter;
        }

        /// <summary>
        /// Adds a change listener to make size correct.
        /// </summary>
        public void AddChangeListener()
        {
            // Registers the handler class, log level and parameter fields as the watched values;
            // category, description and module are not in the list.
            AddChangeListener(new ATVisualParamChangeListener(
                "CFGLogParam",
                new[] {ParamLogHandlerClass, ParamLogLevel, ParamLogParameter }));
        }

        /// <summary>
        /// get the Category.
        /// </summary>
        public override string ToString()
		{
			return Category;
		}

        #endregion
    }
}
