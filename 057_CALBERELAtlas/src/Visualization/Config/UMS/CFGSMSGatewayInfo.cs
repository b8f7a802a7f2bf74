/*
 * Carries a gateway's connection text, usage text and type as a serializable, read-only record;
 * all three values are set once by the constructor and only read afterwards.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// CFGSMSGatewayTyp.
	/// klein-C, da dieser Name schon in UMS benutzt wird
	/// </summary>
	[DataContract]
	public class CFGSMSGatewayInfo : IExtensibleDataObject
	{
		[DataContract]
		public enum enGatewayType{
			[EnumMember] HTTP,
			[EnumMember] GSM, //sowohl für Modem als auch TAP
			[EnumMember] UCP,
			[EnumMember] TAP,
			[EnumMember] UNKNOWNED
		}

		#region attrib
		[DataMember]
		private string m_connection;
		[DataMember]
		private string m_usage;
		[DataMember]
		private  enGatewayType m_gatewayType;
		#endregion
		#region c'tors

		/// <summary>
		/// No argument is checked, so null strings are stored as given.
		/// </summary>
		public CFGSMSGatewayInfo(string a_connection, string a_usage, enGatewayType a_gatewayType)
		{
			this.m_connection = a_connection;
			this.m_usage = a_usage;
			this.m_gatewayType = a_gatewayType;
		}
		#endregion
		#region Public

		/// <summary>
		/// DataContractSerializer keeps data members it does not recognise here, so they are
		/// written back when the object is serialized again.
		/// </summary>
		public ExtensionDataObject ExtensionData
		{
			get;
			set;
		}

		public string Connection
		{
			get
			{
				return this.m_connection;
			}
		}

		public enGatewayType GatewayType
		{
			get
			{
				return this.m_gatewayType;
			}
		}

		public string Usage
		{
			get
			{
				return this.m_usage;
			}
		}
		#endregion
	}
}
