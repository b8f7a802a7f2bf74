/*
 * Holds the voice-mail and call-routing settings: the player gateway address and port with a
 * combined binding, the PIN options with a minimum PIN length clamped to 2 through 9, the routing
 * list, blind-transfer and call-transfer options, the mailbox prefix and an extended-settings
 * DataSet. The constructor sets the defaults through the properties, so the minimum length passes
 * through the clamp. AddChangeListener registers a mix of field names and property names.
 */
using System;
using System.Data;
using System.Collections;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract]
	public class CFGUMSPACommonSettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		#region ATVisualParamChange            --------------------------------------------------
		/// <summary>
		/// Only the gateway, empty-PIN, this-PIN and PIN constants hold field names; the rest hold
		/// property names, such as "CallTransfer".
		/// </summary>
		public const string ParamVoiceMailPlayerGatewayBinding  = "VoiceMailPlayerGatewayBinding";
		public const string ParamVoiceMailPlayerGatewayIPAddress= "m_voiceMailPlayerGatewayIPAddress";
		public const string ParamVoiceMailPlayerGatewayPort     = "m_voiceMailPlayerGatewayPort";
		public const string ParamVoiceMailUseEmptyPIN           = "m_voiceMailUseEmptyPIN";
		public const string ParamVoiceMailUseThisPIN            = "m_voiceMailUseThisPIN";
		public const string ParamVoiceMailPIN                   = "m_voiceMailPIN";
		public const string ParamVoiceMailPINMinLength          = "VoiceMailPINMinLength";
		public const string ParamBlindTransferForPrefixNumbers  = "BlindTransferForPrefixNumbers";
		public const string ParamCallTransfer                   = "CallTransfer";
		public const string ParamMailboxPrefix                  = "MailboxPrefix";
		#endregion            -----------------------------------------------------------------

		#region ATVisualParamChange            --------------------------------------------------
		/// <summary>
		/// Matches only 1 to 5 digits, such as "4711", and the binding setter uses it to spot a
		/// bare port.
		/// </summary>
		private static readonly Regex regexIPPort = new Regex(@"^\d{1,5}$", RegexOptions.Compiled);
		#endregion            -----------------------------------------------------------------

		#region ctor/dtor                      --------------------------------------------------
		/// <summary>
		/// The default length of 6 is within 2 through 9, so the clamp keeps it as 6.
		/// BlindTransferDestinations and VoiceMailPINMinLengths are set to null, while
		/// CallTransferTypes and RoutingList are not assigned and so are also null.
		/// </summary>
		public CFGUMSPACommonSettings()
		{
			// PBX List
			BlindTransferDestinations       = null;
			BlindTransferForPrefixNumbers   = false;
			CallTransfer                    = 0;
			MailboxPrefix                   = String.Empty;
			VoiceMailPINMinLength           = 6;
			VoiceMailPINMinLengths          = null;
		}
		#endregion             ----------------------------------------------------------------

		#region serialized class members       --------------------------------------------------
		[DataMember]
		string m_voiceMailPlayerGatewayIPAddress;

		[DataMember]
		string m_voiceMailPlayerGatewayPort;
		
		[DataMember]
		bool m_voiceMailUseEmptyPIN;
		
		[DataMember]
		bool m_voiceMailUseThisPIN;
		
		[DataMember]
		string m_voiceMailPIN;

		[DataMember]
		int m_voiceMailPINMinLength;

		[DataMember]
		ATStringCollection m_routingList;
        #endregion             ----------------------------------------------------------------

		#region public   properties(non-static)--------------------------------------------------
		public string VoiceMailPlayerGatewayBinding
		{
			get
			{
				if (m_voiceMailPlayerGatewayIPAddress != null && m_voiceMailPlayerGatewayIPAddress.Trim() != String.Empty &&
					m_voiceMailPlayerGatewayPort != null && m_voiceMailPlayerGatewayPort.Trim() != String.Empty)
				{
					return m_voiceMailPlayerGatewayIPAddress.Trim() + ":" + m_voiceMailPlayerGatewayPort.Trim();
				}
				else if (m_voiceMailPlayerGatewayIPAddress != null && m_voiceMailPlayerGatewayIPAddress.Trim() != String.Empty)
				{
					return m_voiceMailPlayerGatewayIPAddress.Trim();
				}
				else if (m_voiceMailPlayerGatewayPort != null && m_voiceMailPlayerGatewayPort.Trim() != String.Empty)
				{
					return m_voiceMailPlayerGatewayPort.Trim();
				}
				else
					return String.Empty;
			}
			// Null clears both fields, digits only become the port, text without ':' becomes the
			// address, and otherwise the text is split at ':' into address and port. Nothing here
			// is trimmed, and any text after a second ':' is dropped.
			set
			{
				if (value == null)
				{
					m_voiceMailPlayerGatewayIPAddress = String.Empty;
					m_voiceMailPlayerGatewayPort = String.Empty;
				}
				else if (regexIPPort.IsMatch(value))
				{
					m_voiceMailPlayerGatewayIPAddress = String.Empty;
					m_voiceMailPlayerGatewayPort = value;
				}
				else if (value.IndexOf(':').Equals(-1))
				{
					m_voiceMailPlayerGatewayIPAddress = value;
					m_voiceMailPlayerGatewayPort = String.Empty;
				}
				else
				{
					m_voiceMailPlayerGatewayIPAddress = value.Split(':')[0];
					m_voiceMailPlayerGatewayPort = value.Split(':')[1];
				}
			}
		}

		public string VoiceMailPlayerGatewayIpAddress
		{
			get { return m_voiceMailPlayerGatewayIPAddress; }
			set { m_voiceMailPlayerGatewayIPAddress = value; }
		}

		public string VoiceMailPlayerGatewayPort
		{
			get { return m_voiceMailPlayerGatewayPort; }
			set { m_voiceMailPlayerGatewayPort = value; }
		}

		public bool VoiceMailUseEmptyPin
		{
			get { return m_voiceMailUseEmptyPIN; }
			set { m_voiceMailUseEmptyPIN = value; }
		}
		
		public bool VoiceMailUseThisPin
		{
			get { return m_voiceMailUseThisPIN; }
			set { m_voiceMailUseThisPIN = value; }
		}
		
		public string VoiceMailPin
		{
			get { return m_voiceMailPIN; }
			set { m_voiceMailPIN = value; }
		}

		/// <summary>
		/// The setter clamps its input, so 1 or -5 is stored as 2, 12 is stored as 9 and 6 stays 6.
		/// </summary>
		public int VoiceMailPINMinLength
		{
			get { return m_voiceMailPINMinLength; }
			set
			{
				if (value < 2)
				{
					value = 2;
				}

				if (value > 9)
				{
					value = 9;
				}

				m_voiceMailPINMinLength = value;
			}
		}

		/// <summary>
		/// Null until it is set; it is tracked under the property name "RoutingList".
		/// </summary>
		public ATStringCollection RoutingList
		{
			get { return m_routingList; }
			set { m_routingList = value; }
		}

		// PBX List
		[DataMember]
		public ATStringCollection BlindTransferDestinations { get; set; }

		[DataMember]
		public bool BlindTransferForPrefixNumbers { get; set; }
		
		/// <summary>
		/// An int that the constructor sets to 0.
		/// </summary>
		[DataMember]
		public int CallTransfer { get; set; }

		/// <summary>
		/// CallTransferTypes and VoiceMailPINMinLengths are not named in AddChangeListener, and the
		/// constructor leaves both null.
		/// </summary>
		[DataMember]
		public ArrayList CallTransferTypes { get; set; }

		[DataMember]
		public string MailboxPrefix { get; set; }

		[DataMember]
		public ArrayList VoiceMailPINMinLengths { get; set; }

		[DataMember, ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.None)]
		public DataSet ExtendedSettings { get; set; }
		
		// Signal from client that ExtendedSettings should be updated
		[DataMember]
		public bool ExtendedSettingsModified { get; set; }
		#endregion             ----------------------------------------------------------------
		
		#region public   methods(non-static)   --------------------------------------------------
		/// <summary>
		/// The player gateway address and port constants are not in this list; their changes are
		/// tracked through ParamVoiceMailPlayerGatewayBinding. The last three entries are literal
		/// property names.
		/// </summary>
		public void AddChangeListener()
		{
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSPACommonSettings", new string[] {
				ParamBlindTransferForPrefixNumbers,
				ParamCallTransfer,
				ParamMailboxPrefix,
				ParamVoiceMailPIN,
				ParamVoiceMailPINMinLength,
				ParamVoiceMailPlayerGatewayBinding,
				ParamVoiceMailUseEmptyPIN,
				ParamVoiceMailUseThisPIN,
				
				"BlindTransferDestinations",
				"ExtendedSettings",
				"RoutingList"}));
		}

		/// <summary>
		/// Returns the shared resource string Ids_Settings, whatever this instance holds.
		/// </summary>
		public override string ToString()
		{
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
		#endregion             ----------------------------------------------------------------
	}
}
