using System;
using System.Collections.Specialized;

namespace CALBEREL.Atlas.DirectoryConnector
{
	/// <summary>
	/// 
	/// </summary>
	[Serializable]
	public class DCPreflightResults
	{
		private ConnectorState m_connectorState;
		/// <summary>
		/// -1 means no recalculation has taken place yet.
		/// </summary>
		private int m_percentageReady = -1; // -1 => Es erfolgte keine Neuberechnung
		private String m_stateMessage = "";
		private ATGuid m_configGuid = ATGuid.EmptyGuid();
		private StringCollection m_results = new StringCollection();

		/// <summary>
		/// 
		/// </summary>
		private DCPreflightResults()
		{
		}

		/// <summary>
		/// 
		/// </summary>
		public Int32 PercentageReady
		{
			get { return m_percentageReady; }
			set { m_percentageReady = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_configGuid"></param>
		public DCPreflightResults( ATGuid a_configGuid)
		{
			m_configGuid = a_configGuid;
		}

		/// <summary>
		/// 
		/// </summary>
		public ATGuid ConfigGuid
		{
			get { return m_configGuid; }
		}

		/// <summary>
		/// 
		/// </summary>
		public Int32 Count
		{
			get { return m_results.Count; }
		}

		/// <summary>
		/// 
		/// </summary>
		public StringCollection List
		{
			get { return m_results; }
		}

		/// <summary>
		/// 
		/// </summary>
		public ConnectorState ConnectorStatus
		{
			get { return m_connectorState; }
			set { m_connectorState = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		public String StateMessage
		{
			get { return m_stateMessage; }
			set { m_stateMessage = value; }
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_type"></param>
		/// <param name="a_name"></param>
		/// <param name="a_OE"></param>
		/// <param name="a_phoneNo"></param>
		public void Add(DCResource.DCResourceType a_type, String a_name, String a_OE, String a_phoneNo)
		{
			// Each entry holds four semicolon-separated fields. A ';' inside a value shifts the
			// fields that follow it.
			String format = "{0};{1};{2};{3}";
			// The enum is written by its name, for example "Person;…".
			m_results.Add(String.Format(format, a_type, a_name, a_OE, a_phoneNo));
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="a_type"></param>
		/// <param name="a_name"></param>
		/// <param name="a_OE"></param>
		/// <param name="a_phoneNo"></param>
		public void Add(String a_type, String a_name, String a_OE, String a_phoneNo)
		{
			String format = "{0};{1};{2};{3}";
			m_results.Add(String.Format(format, a_type, a_name, a_OE, a_phoneNo));
		}
	}// of class DCPreflightResults
}
