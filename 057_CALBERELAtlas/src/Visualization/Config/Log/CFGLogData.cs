/*
 * Carries a log level text and a handler class name as a read-only, data-contract serialized pair.
 * The private fields are the serialized members, and the properties only read them.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.Log
{
	/// <summary>
	/// Summary description for CFGLogData. 
	/// </summary>
	[DataContract]
	public class CFGLogData : IExtensibleDataObject
	{
        #region <<Constructor>>

        public CFGLogData(string a_logLevelText, string a_handlerClass)
		{
			m_logLevelText = a_logLevelText;
			m_handlerClass = a_handlerClass;
		}

        #endregion

        #region <<Properties>>

        /// <summary>
        /// Serialized as fields because the properties have no setters.
        /// </summary>
        [DataMember]
		private string m_logLevelText;
		[DataMember]
		private string m_handlerClass;
		
		public string ClassName 
		{
			get 
			{
				return m_handlerClass;
			}
		}

		public string LogLevelText 
		{
			get 
			{
				return m_logLevelText;
			}
		}

		#endregion

		#region <<IExtensibleDataObject Members>>

		public ExtensionDataObject ExtensionData { get; set; } 

		#endregion
	}
}
