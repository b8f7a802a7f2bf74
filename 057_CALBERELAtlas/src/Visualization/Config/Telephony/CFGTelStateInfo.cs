/*
 * Base for line and PBX state info: holds a serialized description text and, through
 * IExtensibleDataObject, unknown contract members for round trips. The protected parameterless
 * constructor leaves the description null; the public one sets it once, as it has no setter.
 */
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.Visualization.Config.Telephony
{
	[DataContract]
	public class CFGTelStateInfo : IExtensibleDataObject
	{
		#region private members data
		[DataMember]
		protected string m_stateDescription;
		#endregion

		#region public members

		public ExtensionDataObject ExtensionData { get; set; }

		public string StateDescription
		{
			get
			{
				return m_stateDescription;
			}
		}
		#endregion public members

		#region public methods
		protected CFGTelStateInfo() { }

		public CFGTelStateInfo(string a_description)
		{
			m_stateDescription = a_description;
		}
		#endregion
	}
}
