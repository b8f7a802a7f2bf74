/*
 * Holds the ISDN gateway settings as data-contract members: the NT and PBX line flags, the
 * number-format settings (country code, area code, dial-out prefix and the lengths of extension,
 * DDI and full number), the main numbers and, for each channel kind, a count and a matching "all
 * channels" flag. It also carries a major and a minor configuration version string and an
 * extended-settings DataSet. AddChangeListener registers most of the field-name constants plus the
 * property names "ExtendedSettings" and "MainNumbers". ParamISDNNT, ParamISDNPBX and the two
 * version strings are not registered.
 */
using System.Data;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract]
	public class CFGUMSISDNGatewaySettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		#region ATVisualParamChange            --------------------------------------------------
		/// <summary>
		/// Each constant equals the name of its backing field, such as "m_isdnNT", and not the
		/// property name.
		/// </summary>
		public const string ParamISDNNT                         = "m_isdnNT";
		public const string ParamISDNPBX                        = "m_isdnPBX";
		
		public const string ParamCountryCode                    = "m_countryCode";
		public const string ParamAreaCode                       = "m_areaCode";
		public const string ParamDialoutPrefix                  = "m_dialoutPrefix";
		public const string ParamLengthOfFaxExtension           = "m_lengthOfFaxExtension";
		public const string ParamLengthOfDDINumber              = "m_lengthOfDDINumber";
		public const string ParamTotalLengthOfNumber            = "m_totalLengthOfNumber";
		public const string ParamRemoveDialoutPrefixIncoming    = "m_removeDialoutPrefixIncoming";
		public const string ParamRemoveDialoutPrefixOutgoing    = "m_removeDialoutPrefixOutgoing";

		public const string ParamNumberOfServiceChannels        = "m_numberOfServiceChannels";
		public const string ParamNumberOfFaxReceiveChannels     = "m_numberOfFaxReceiveChannels";
		public const string ParamNumberOfFaxSendChannels        = "m_numberOfFaxSendChannels";
		public const string ParamNumberOfVoicemailChannels      = "m_numberOfVoicemailChannels";
		public const string ParamNumberOfVoicemailPlayerChannels= "m_numberOfVoicemailPlayerChannels";

		public const string ParamAllChannelsForServices         = "m_allChannelsForServices";
		public const string ParamAllFaxReceiveChannels          = "m_allFaxReceiveChannels";
		public const string ParamAllFaxSendChannels             = "m_allFaxSendChannels";
		public const string ParamAllVoicemailChannels           = "m_allVoicemailChannels";
		public const string ParamAllVoicemailPlayerChannels     = "m_allVoicemailPlayerChannels";
		#endregion            -----------------------------------------------------------------

		#region ctor/dtor                      --------------------------------------------------
		public CFGUMSISDNGatewaySettings()
		{
		}
		#endregion             ----------------------------------------------------------------

		#region serialized class members       --------------------------------------------------
		/// <summary>
		/// The two version strings start as "" rather than null, unlike the other string fields,
		/// which stay null until they are set.
		/// </summary>
		[DataMember]
		string m_majorConfigVersion = "";

		[DataMember]
		string m_minorConfigVersion = "";

		/// <summary>
		/// The NT and PBX flags are independent bools, and nothing here stops both from being true.
		/// </summary>
		[DataMember]
		bool m_isdnNT;
		
		[DataMember]
		bool m_isdnPBX;
		
		[DataMember]
		string m_countryCode;
		
		[DataMember]
		string m_areaCode;

		[DataMember]
		string m_dialoutPrefix;
		
		/// <summary>
		/// The three length settings are plain ints that default to 0, with no validation and no
		/// check that they add up to TotalLengthOfNumber.
		/// </summary>
		[DataMember]
		int m_lengthOfFaxExtension;
		
		[DataMember]
		int m_lengthOfDDINumber;
		
		[DataMember]
		int m_totalLengthOfNumber;
		
		/// <summary>
		/// Null until it is set. It is tracked under its property name "MainNumbers" in
		/// AddChangeListener.
		/// </summary>
		[DataMember]
		ATStringCollection m_mainNumbers;
		
		[DataMember]
		bool m_removeDialoutPrefixIncoming;
		
		[DataMember]
		bool m_removeDialoutPrefixOutgoing;
		
		/// <summary>
		/// Each channel count is stored apart from the matching "all" flag below it; setting one
		/// never changes the other.
		/// </summary>
		[DataMember]
		int m_numberOfServiceChannels;
		
		[DataMember]
		int m_numberOfFaxReceiveChannels;
		
		[DataMember]
		int m_numberOfFaxSendChannels;
		
		[DataMember]
		int m_numberOfVoicemailChannels;
		
		[DataMember]
		int m_numberOfVoicemailPlayerChannels;
		
		/// <summary>
		/// These flags sit alongside the counts above, and nothing in this class derives one from
		/// the other.
		/// </summary>
		[DataMember]
		bool m_allChannelsForServices;
		
		[DataMember]
		bool m_allFaxReceiveChannels;
		
		[DataMember]
		bool m_allFaxSendChannels;
		
		[DataMember]
		bool m_allVoicemailChannels;
		
		[DataMember]
		bool m_allVoicemailPlayerChannels;
		#endregion             ----------------------------------------------------------------

		#region public   properties(non-static)--------------------------------------------------
		/// <summary>
		/// The version strings only get and set their fields, and they are not included in the
		/// change-listener names.
		/// </summary>
		public string MajorConfigVersion
		{
			get { return m_majorConfigVersion; }
			set { m_majorConfigVersion = value; }
		}

		public string MinorConfigVersion
		{
			get { return m_minorConfigVersion; }
			set { m_minorConfigVersion = value; }
		}

		public bool IsdnNT
		{
			get { return m_isdnNT; }
			set { m_isdnNT = value; }
		}

		public bool IsdnPBX
		{
			get { return m_isdnPBX; }
			set { m_isdnPBX = value; }
		}

		public string CountryCode
		{
			get { return m_countryCode; }
			set { m_countryCode = value; }
		}

		public string AreaCode
		{
			get { return m_areaCode; }
			set { m_areaCode = value; }
		}

		public string DialoutPrefix
		{
			get { return m_dialoutPrefix; }
			set { m_dialoutPrefix = value; }
		}

		public int LengthOfFaxExtension
		{
			get { return m_lengthOfFaxExtension; }
			set { m_lengthOfFaxExtension = value; }
		}
	
		public int LengthOfDDINumber
		{
			get { return m_lengthOfDDINumber; }
			set { m_lengthOfDDINumber = value; }
		}

		public int TotalLengthOfNumber
		{
			get { return m_totalLengthOfNumber; }
			set { m_totalLengthOfNumber = value; }
		}
		
		public ATStringCollection MainNumbers
		{
			get { return m_mainNumbers; }
			set { m_mainNumbers = value; }
		}

		public bool RemoveDialoutPrefixIncoming
		{
			get { return m_removeDialoutPrefixIncoming; }
			set { m_removeDialoutPrefixIncoming = value; }
		}

		public bool RemoveDialoutPrefixOutgoing
		{
			get { return m_removeDialoutPrefixOutgoing; }
			set { m_removeDialoutPrefixOutgoing = value; }
		}

		public int NumberOfServiceChannels
		{
			get { return m_numberOfServiceChannels; }
			set { m_numberOfServiceChannels = value; }
		}

		public int NumberOfFaxReceiveChannels
		{
			get { return m_numberOfFaxReceiveChannels; }
			set { m_numberOfFaxReceiveChannels = value; }
		}

		public int NumberOfFaxSendChannels
		{
			get { return m_numberOfFaxSendChannels; }
			set { m_numberOfFaxSendChannels = value; }
		}

		public int NumberOfVoicemailChannels
		{
			get { return m_numberOfVoicemailChannels; }
			set { m_numberOfVoicemailChannels = value; }
		}
		
		public int NumberOfVoicemailPlayerChannels
		{
			get { return m_numberOfVoicemailPlayerChannels; }
			set { m_numberOfVoicemailPlayerChannels = value; }
		}
		
		public bool AllChannelsForServices
		{
			get { return m_allChannelsForServices; }
			set { m_allChannelsForServices = value; }
		}

		public bool AllFaxReceiveChannels
		{
			get { return m_allFaxReceiveChannels; }
			set { m_allFaxReceiveChannels = value; }
		}

		public bool AllFaxSendChannels
		{
			get { return m_allFaxSendChannels; }
			set { m_allFaxSendChannels = value; }
		}

		public bool AllVoicemailChannels
		{
			get { return m_allVoicemailChannels; }
			set { m_allVoicemailChannels = value; }
		}

		public bool AllVoicemailPlayerChannels
		{
			get { return m_allVoicemailPlayerChannels; }
			set { m_allVoicemailPlayerChannels = value; }
		}

		/// <summary>
		/// The formatter type None is applied to this DataSet, and the set is tracked by the
		/// literal name "ExtendedSettings".
		/// </summary>
		[DataMember, ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.None)]
		public DataSet ExtendedSettings { get; set; }
		
		// Signal from client that ExtendedSettings should be updated
		[DataMember]
		public bool ExtendedSettingsModified { get; set; }
		#endregion             ----------------------------------------------------------------
		
		#region public   methods(non-static)   --------------------------------------------------
		/// <summary>
		/// Registers the channel, number-format and dial-out prefix names in alphabetical order,
		/// followed by the two property names. A new setting is tracked only if its name is added
		/// to this array.
		/// </summary>
		public void AddChangeListener()
		{
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSISDNGatewaySettings", new string[] {
				ParamAllChannelsForServices,
				ParamAllFaxReceiveChannels,
				ParamAllFaxSendChannels,
				ParamAllVoicemailChannels,
				ParamAllVoicemailPlayerChannels,
				ParamAreaCode,
				ParamCountryCode,
				ParamDialoutPrefix,
				ParamLengthOfDDINumber,
				ParamLengthOfFaxExtension,
				ParamNumberOfFaxReceiveChannels,
				ParamNumberOfFaxSendChannels,
				ParamNumberOfServiceChannels,
				ParamNumberOfVoicemailChannels,
				ParamNumberOfVoicemailPlayerChannels,
				ParamRemoveDialoutPrefixIncoming,
				ParamRemoveDialoutPrefixOutgoing,
				ParamTotalLengthOfNumber,
				
				"ExtendedSettings",
				"MainNumbers"}));
		}

		/// <summary>
		/// Returns the shared resource string Ids_Settings, not anything taken from this instance.
		/// </summary>
		public override string ToString()
		{
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
		#endregion             ----------------------------------------------------------------
	}
}
