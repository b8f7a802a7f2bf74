using System.Data;
using System.Runtime.Serialization;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Elementare Parameter für ein SMS-Gateway
	/// Basisklasse für weitere Parametrierung (HTTP und ISDN)
	/// </summary>
	[DataContract]
	public abstract class CFGSMSGatewayParam 
		: ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		#region enums etc.

		/// <summary>
		/// Shared by both gateway subclasses, each of which lists it among its editable fields.
		/// </summary>
		public const string ParamGatewayName						= "m_gatewayname";


		#endregion //enums etc.

		#region c'tors/d'tor
		/// <summary>
		/// Konstruktor
		/// </summary>
		public CFGSMSGatewayParam(ATGuid a_guid, System.DateTime a_modifyTimeStamp)
		{
			// The constructor does not convert the kind of the timestamp; only deserialization
			// marks it as UTC.
			m_modifyTimeStamp = a_modifyTimeStamp;
			m_guid = a_guid;
		}

		#endregion //c'tors/d'tor
		#region member

		/// <summary>
		/// Starts as an empty string, so ToString returns empty text rather than null for an
		/// unnamed gateway.
		/// </summary>
		[DataMember]protected string 									m_gatewayname = "";
		[DataMember]private System.DateTime								m_modifyTimeStamp;
		[DataMember]private ATGuid m_guid;
		#endregion //member
		#region public interface

		/// <summary>
		/// Sprechender Name des Gateways
		/// </summary>
		public string Gatewayname
		{
			set
			{
				m_gatewayname = value;
			}
			get
			{
				return m_gatewayname;
			}
		}

		public ATGuid Guid
		{
			get
			{
				return m_guid;
			}
		}

		/// <summary>
		/// Timestamp
		/// </summary>
		public System.DateTime ModifyTimeStamp
		{
			get
			{
				return m_modifyTimeStamp;
			}
		}

		#endregion //public interface

		/// <summary>
		/// Callback for Deserialization
		/// Kennzeichnet das Attribut 'm_modifyTimeStamp' als UTC
		/// </summary>
		[System.Runtime.Serialization.OnDeserialized]
		private void OnDeserializedMethod( System.Runtime.Serialization.StreamingContext context )
		{
			// Deserialization can yield an unspecified kind; this relabels the value as UTC
			// without shifting its ticks.
			m_modifyTimeStamp = System.DateTime.SpecifyKind( m_modifyTimeStamp, System.DateTimeKind.Utc );
		}

		/// <summary>
		/// ToString
		/// </summary>
		override public string ToString()
		{
			// The gateway name is what lists and combo boxes show for this object.
			return Gatewayname;
		}

		#region IATVisualParamObjectExtendedSettings Members

		/// <summary>
		/// Liste mit Zusatzeinstellungen
		/// </summary>
		[ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.ExtendedSettings)]
		[DataMember]
		public DataSet ExtendedSettings {get; set;}

		/// <summary>
		/// Wurden ExtendedSettings geändert?
		/// </summary>
		[DataMember]
		public bool ExtendedSettingsModified {get;set;}

		#endregion
	}
}
