/*
 * Holds one SMS routing entry for editing: its object guid, receiver number, chosen gateway as a
 * guid string and a DataSet of selectable gateways. CFGSMSRoutingParm builds it from a routing row
 * and reads it back in SetRoutingEntryParm, where an empty ObjectGuid means a new row.
 */
using System.Data;
using System.Runtime.Serialization;
using CALBEREL.Atlas;
namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Summary description for SMSRoutingEntry.
	/// </summary>

	[DataContract]
	public class CFGSMSRoutingEntryParm : ATVisualParamObject
	{
		public const string ParamSMSGateway						="m_smsGateway";
		public const string ParamReceiverNumber						="m_smsReceiverNumber";

		#region member
		[DataMember]
		private string m_smsGateway;
		[DataMember]
		private string m_smsReceiverNumber;
		[DataMember]
		private ATGuid m_objectGuid;
		[DataMember]
		private DataSet m_gatewayList = new DataSet();
		#endregion //member
		#region c'tors/d'tor
		public CFGSMSRoutingEntryParm(ATGuid a_objectGuid,  string a_smsReceiverNumber, ATGuid a_gatewayGuid, DataSet a_gatewayList)
		{
			m_objectGuid = a_objectGuid;
			// The gateway is kept as its guid string, which SetRoutingEntryParm matches against
			// the Guid column of the gateway list.
			m_smsGateway = a_gatewayGuid.ToString();
			m_smsReceiverNumber = a_smsReceiverNumber;
			m_gatewayList = a_gatewayList;
		}

		#endregion //c'tors/d'tor

		#region public interface
		/// <summary>
		/// SMS über dieses Gateway senden
		/// </summary>
		public string SmsGateway
		{
			get{
				return	m_smsGateway;
			}
			set{
				m_smsGateway = value;
			}
		}

		public ATGuid ObjectGuid
		{
			get{
				return	m_objectGuid;
			}
			set
			{
				m_objectGuid = value;
			}
		}
		/// <summary>
		/// Rufnummer des Empfänger
		/// </summary>
		public string SmsReceiverNumber
		{
			get{
				return	m_smsReceiverNumber;
			}
			set{
				m_smsReceiverNumber = value;
			}
		}

		public DataSet GatewayList{
			get{
				return m_gatewayList;
			}
		}
		#endregion //public interface
		/// <summary>
		/// ToString
		/// </summary>
		override public string ToString()
		{
			// Returns the gateway guid string, not a gateway name.
			return  SmsGateway;
		}

	}

}
