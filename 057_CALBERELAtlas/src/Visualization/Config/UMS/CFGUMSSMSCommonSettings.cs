/*
 * Holds the SMS gateway settings: address, port, domain and a discard-after count, plus an
 * extended DataSet. SmsGatewayBinding merges address and port into one "address:port" string and
 * splits such a string back into the two fields, while the separate properties expose each field
 * raw. AddChangeListener registers these parameter names with the base class.
 */
using System.Runtime.Serialization;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Text.RegularExpressions;
using System;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract(Namespace=ATConstants.TargetNameSpaceConfig)]
	public class CFGUMSSMSCommonSettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		/// <summary>
		/// Except for the binding, these names equal the backing field names.
		/// </summary>
		public const string ParamSMSGatewayBinding = "SmsGatewayBinding";
		public const string ParamSMSGatewayIPAddress = "m_smsGatewayIPAddress";
		public const string ParamSMSGatewayPort = "m_smsGatewayPort";
		public const string ParamSMSGatewayDomain = "m_smsGatewayDomain";
		public const string ParamSMSDiscardAfter = "m_smsDiscardAfter";

		private static readonly Regex regexIPPort = new Regex("^\\d{1,5}$", RegexOptions.Compiled);

		[DataMember]
		private string m_smsGatewayIPAddress;

		[DataMember]
		private string m_smsGatewayPort;

		[DataMember]
		private string m_smsGatewayDomain;

		[DataMember]
		private int m_smsDiscardAfter;



		/// <summary>
		/// No field is set here, so the strings start as null and the discard count starts at 0.
		/// The binding getter copes with null.
		/// </summary>
		public CFGUMSSMSCommonSettings()
			: base()
		{
		}



		public string SmsGatewayBinding
		{
			get
			{
				if ((m_smsGatewayIPAddress != null && m_smsGatewayIPAddress.Trim() != "") && (m_smsGatewayPort != null && m_smsGatewayPort.Trim() != ""))
					return m_smsGatewayIPAddress.Trim() + ":" + m_smsGatewayPort.Trim(); // IPAddress:Port.
				else
				{
					if (m_smsGatewayIPAddress != null && m_smsGatewayIPAddress.Trim() != "")
						return m_smsGatewayIPAddress.Trim();	// IPAddress.
					else
					{
						if (m_smsGatewayPort != null && m_smsGatewayPort.Trim() != "")
							return m_smsGatewayPort.Trim();		// Port.
						else
							return string.Empty;			// Empty string.
					}
				}
			}
			set
			{
				// Null clears both the address and the port.
				if (value == null)
				{
					m_smsGatewayIPAddress = string.Empty;
					m_smsGatewayPort = string.Empty;
				}
				else
					if (regexIPPort.IsMatch(value))	// Port.
					{
						m_smsGatewayIPAddress = string.Empty;
						m_smsGatewayPort = value;
					}
					else
						if (value.IndexOf(':').Equals(-1))	// IPAddress.
						{
							m_smsGatewayIPAddress = value;
							m_smsGatewayPort = string.Empty;
						}
						else								// IPAddress:Port.
						{
							// Splits on the colon. Parts are not trimmed here, and anything after
							// a second colon is dropped: "host:1:2" stores "host" and "1".
							m_smsGatewayIPAddress = value.Split(Char.Parse(":"))[0];
							m_smsGatewayPort = value.Split(Char.Parse(":"))[1];
						}
			}
		}

		public string SmsGatewayIpAddress
		{
			get
			{
				return m_smsGatewayIPAddress;
			}
			set
			{
				m_smsGatewayIPAddress = value;
			}
		}

		public string SmsGatewayPort
		{
			get
			{
				return m_smsGatewayPort;
			}
			set
			{
				m_smsGatewayPort = value;
			}
		}

		public string SmsGatewayDomain
		{
			get
			{
				return m_smsGatewayDomain;
			}
			set
			{
				m_smsGatewayDomain = value;
			}
		}

		public int SmsDiscardAfter
		{
			get
			{
				return m_smsDiscardAfter;
			}
			set
			{
				m_smsDiscardAfter = value;
			}
		}

		[DataMember]
		[ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.DataSet)]
		public DataSet ExtendedSettings
		{
			get;
			set;
		}

		[DataMember]
		public bool ExtendedSettingsModified
		{
			get;
			set;
		}



		public void AddChangeListener()
		{
			// The address and port fields are listed only through the combined binding name.
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSSMSCommonSettings", new string[] { ParamSMSDiscardAfter, ParamSMSGatewayBinding, ParamSMSGatewayDomain, "ExtendedSettings" }));
		}

		public override string ToString()
		{
			return ResX.Ids_Settings;
		}
	}
}
