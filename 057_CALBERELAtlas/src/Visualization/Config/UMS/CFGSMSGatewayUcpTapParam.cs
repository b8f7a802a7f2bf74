using System.Runtime.Serialization;
using System.Collections;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Config; // for translation;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	/// <summary>
	/// Parametrierung eines SMS Gateways vom Typ ISDN-Modem
	/// </summary>
	[DataContract]
	public class CFGSMSGatewayUcpTapParam
		: CFGSMSGatewayParam
	{
		#region enums etc.

		/// <summary>
		/// Like the HTTP class, these hold field names that AddChangeListener hands on as editable
		/// fields, so keep them matched to the fields.
		/// </summary>
		public const string ParamGatewayTyp							= "m_gatewayTyp";
		public const string ParamGatewayConnectOver					= "m_gatewayConnectOver";
		public const string ParamCentralCallNumber					= "m_centralCallNumber";
		public const string ParamCAPIProtocol						= "m_capiProtocol";
		public const string ParamModemName							= "m_modemName";
		public const string ParamSMSCentralServer					= "m_smsCentralServer";
		public const string ParamSMSCentralPort						= "m_smsCentralPort";
		public const string ParamSMSServiceConnectPort				= "m_smsServiceConnectPort";
		public const string ParamSMSCentralAuthentification			= "m_smsCentralAuthentification";
		public const string ParamSMSCentralUserAccount				= "m_smsCentralUserAccount";
		public const string ParamSMSCentralPasswort					= "m_smsCentralPasswort";
		public const string ParamCharacterSet						= "m_characterSet";
		

		#endregion //enums etc.

		#region member
		
		//VisualParam
		[DataMember]private int											m_gatewayTyp;
		/// <summary>
		/// Holds a key or ID whose choices come from GatewayConnectOverList.
		/// </summary>
		[DataMember]private int											m_gatewayConnectOver;
		[DataMember]private string										m_centralCallNumber;
		[DataMember]private string										m_capiProtocol;
		[DataMember]private string										m_modemName;
		[DataMember]private string										m_smsCentralServer;
		[DataMember]private int										    m_smsCentralPort;
		[DataMember]private int											m_smsServiceConnectPort;
		[DataMember]private bool										m_smsCentralAuthentification;
		[DataMember]private string										m_smsCentralUserAccount;
		[DataMember]private string										m_smsCentralPasswort;
		[DataMember]private string										m_characterSet;

		//HelperParams
		[DataMember]private ATStringCollection							m_availableModemNames = new ATStringCollection();
		/// <summary>
		/// The helper lists carry the choices an editor offers; they travel with the object but are
		/// not among the editable fields.
		/// </summary>
		[DataMember]private ATStringCollection							m_characterSetList  = new ATStringCollection();
		[DataMember]private Hashtable									m_gatewayTypeList = new Hashtable();
		[DataMember]private Hashtable									m_gatewayConnectOverList = new Hashtable();
		[DataMember]private ATStringCollection							m_gatewayCAPIProtcolList  = new ATStringCollection();
	
		#endregion //member
		#region c'tors

		/// <summary>
		/// Konstruktor
		/// </summary>
		public CFGSMSGatewayUcpTapParam(ATGuid a_guid, ATStringCollection a_availableModemNames, ATStringCollection a_characterSetList, Hashtable a_gatewayTypeList, Hashtable a_gatewayConnectOverList, ATStringCollection a_gatewayCAPIProtcolList, System.DateTime a_modifyTimeStamp)
			:base(a_guid, a_modifyTimeStamp)
		{
			// The collections are stored by reference, not copied, so later changes by the caller
			// show here; a null argument replaces the empty default.
			m_availableModemNames = a_availableModemNames;
			m_characterSetList = a_characterSetList;
			// Reading Count throws on a null character set list, so that argument must not be
			// null.
			int i = a_characterSetList.Count;
			m_gatewayTypeList = a_gatewayTypeList;
			m_gatewayCAPIProtcolList = a_gatewayCAPIProtcolList;
			m_gatewayConnectOverList = a_gatewayConnectOverList;
		}

		#endregion //c'tors


		#region public interface
		/// <summary>
		/// TypeOF Gateway
		/// </summary>
		public int GatewayTyp{
			get{
				return  this.m_gatewayTyp;
			}
			set{
				m_gatewayTyp = value;
			}
		}
		/// <summary>
		/// ID des Verbindungstyps ISDN oder CTI/Lan
		/// </summary>
		public int GatewayConnectOver{
			get{
				return m_gatewayConnectOver;
			}
			set{
				m_gatewayConnectOver = value;
			}
		}
		/// <summary>
		/// Rufnummer die angerufen werden muß, um an den SMS-Server zu gelangen
        /// </summary>
		public string CentralCallNumber{
			get{
				return this.m_centralCallNumber;
			}
			set{
				m_centralCallNumber = value;
			}
		}
		/// <summary>
		/// Name des Protokols für den Aufbau der Verbindung
		/// </summary>
		public string CapiProtocol{
			get{
				return this.m_capiProtocol;
			}
			set{
				this.m_capiProtocol = value;
			}
		}
		/// <summary>
		/// Name des Geräts für den Aufbau der Verbindung
		/// </summary>
		public string ModemName{
			get{
				return this.m_modemName;
			}
			set{
				m_modemName = value;
			}
		}
		/// <summary>
		/// Adresse des SMSCentral-Servers, über den  SMS gesendet werden sollen
		/// </summary>
		public string SmsCentralServer{
			get{
				return m_smsCentralServer;
			}
			set{
				m_smsCentralServer = value;
			}
		}
		/// <summary>
		/// Port des SMSCentral-Servers, über den  SMS gesendet werden sollen
		/// </summary>
		public int SmsCentralPort{
			get{
				return m_smsCentralPort;
			}
			set{
				m_smsCentralPort = value;
			}
		}
		/// <summary>
		/// Port des SMSCentral-Servers, über den  SMS gesendet werden sollen
		/// </summary>
		public int SmsServiceConnectPort{
			get{
				return m_smsServiceConnectPort;
			}
			set{
				m_smsServiceConnectPort = value;
			}
		}
		/// <summary>
		///ob über das Modem authentifiert werden soll
		/// </summary>
		public bool SmsCentralAuthentification{
			get{
				return m_smsCentralAuthentification;
			}
			set{
				m_smsCentralAuthentification = value;
			}
		}
		/// <summary>
		/// Kundenkonto beim SMSCentral für Authentifizierung  (optional)
		/// </summary>
		public string SmsCentralUserAccount{
			get{
				return m_smsCentralUserAccount;
			}
			set{
				m_smsCentralUserAccount = value;
			}
		}
		/// <summary>
		/// Passwort für Kundenkonto beim SMSCentral  (optional)
		/// </summary>
		public string SmsCentralPasswort{
			get{
				return m_smsCentralPasswort;
			}
			set{
				m_smsCentralPasswort = value;
			}
		}
		/// <summary>
		/// Name des Standardzeichensatzes
		/// </summary>
		public string CharacterSet{
			get{
				return m_characterSet;
			}
			set{
				m_characterSet = value;
			}
		}

		/// <summary>
		/// The choice lists have getters only; they can be set only through the constructor or by
		/// deserialization.
		/// </summary>
		public ATStringCollection CharacterSetList{
			get{
				return m_characterSetList;
			}
		
		}
		public ATStringCollection AvailableModemNames{
			get{
				return m_availableModemNames;
			}
		}

		public Hashtable GatewayTypeList{
			get{
				return this.m_gatewayTypeList;
			}
		}

		public ATStringCollection GatewayCAPIProtcolList{
			get{
				return this.m_gatewayCAPIProtcolList;
			}
		}
		public Hashtable GatewayConnectOverList{
			get{
				return this.m_gatewayConnectOverList;
			}
		}
		#endregion //public interface

		/// <summary>
		/// Hinzufügen der Listener für diese Parameterklasse
		/// </summary>
		new public void AddChangeListener()
		{
			// ParamCharacterSet is editable, while the choice lists behind it are not listed and
			// so are not tracked.
			base.AddChangeListener(new ATVisualParamChangeListener("CFGSMSGatewayUcpTapParam",
				new string[] {ParamCAPIProtocol, ParamCentralCallNumber, ParamCharacterSet,
                ParamGatewayConnectOver, ParamGatewayName, ParamGatewayTyp, ParamModemName,
                ParamSMSCentralAuthentification, ParamSMSCentralPasswort, ParamSMSCentralPort,
                ParamSMSCentralServer, ParamSMSCentralUserAccount, ParamSMSServiceConnectPort,
                "ExtendedSettings"
				}));
		}
	}
}
