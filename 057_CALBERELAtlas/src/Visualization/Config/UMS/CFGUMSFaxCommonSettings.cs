/*
 * Holds the fax settings as data-contract members, each reached through a property: the gateway
 * address and port, the cheap-rate window, redial, spam filtering, the document-format flags and
 * the archiving of incoming and outgoing faxes. The address and port are stored in separate
 * fields, and FaxGatewayBinding joins them into one "address:port" string or splits such a string
 * back into them. AddChangeListener hands the base class a list of names to track. Most of those
 * names are the backing field names held in the constants; FaxGatewayBinding, ExtendedSettings and
 * FaxSpamFilterList are listed by property name instead. The fax format list comes only from the
 * constructor and can only be read from outside.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;

using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Visualization.Config.UMS
{
	[DataContract]
	public class CFGUMSFaxCommonSettings : ATVisualParamObject, IATVisualParamObjectExtendedSettings
	{
		#region ATVisualParamChange            --------------------------------------------------
		/// <summary>
		/// Unlike the constants below it, this one names the FaxGatewayBinding property and not a
		/// field, so changes to the address and port are tracked under this single combined name.
		/// </summary>
		public const string ParamFaxGatewayBinding        = "FaxGatewayBinding";
		/// <summary>
		/// The address and port constants are not passed to AddChangeListener; only
		/// ParamFaxGatewayBinding covers them there.
		/// </summary>
		public const string ParamFaxGatewayIPAddress      = "m_faxGatewayIPAddress";
		public const string ParamFaxGatewayPort           = "m_faxGatewayPort";
		public const string ParamFaxGatewayDomain         = "m_faxGatewayDomain";

		public const string ParamUseSavingRate            = "m_useSavingRate";
		public const string ParamUseSavingRateFrom        = "m_useSavingRateFrom";
		public const string ParamUseSavingRateTo          = "m_useSavingRateTo";

		public const string ParamRedialNumberOfRetries    = "m_redialNumberOfRetries";
		public const string ParamRedialPauseBetween       = "m_redialPauseBetween";

		public const string ParamFaxSpamUseFilter         = "m_faxSpamUseFilter";
		public const string ParamFaxSpamDelete            = "m_faxSpamDelete";
		public const string ParamFaxSpamForwardTo         = "m_faxSpamForwardTo";
		public const string ParamFaxSpamForwardToNumber   = "m_faxSpamForwardToNumber";
		public const string ParamFaxSpamWithoutCSID       = "m_faxSpamWithoutCSID";

		/// <summary>
		/// The three document-format constants are also absent from the AddChangeListener list.
		/// </summary>
		public const string ParamFaxDocumentTIFF          = "m_faxDocumentTIFF";
		public const string ParamFaxDocumentPDF           = "m_faxDocumentPDF";
		public const string ParamFaxDocumentALL           = "m_faxDocumentALL";

		public const string ParamArchivIncomingFax        = "m_archivIncomingFax";
		public const string ParamArchivIncomingArchivDir  = "m_archivIncomingArchivDir";
		public const string ParamArchivIncomingFormat     = "m_archivIncomingFormat";
		
		public const string ParamArchivOutgoingFax        = "m_archivOutgoingFax";
		public const string ParamArchivOutgoingArchivDir  = "m_archivOutgoingArchivDir";
		public const string ParamArchivOutgoingFormat     = "m_archivOutgoingFormat";
		#endregion            -----------------------------------------------------------------

		#region ATVisualParamChange            --------------------------------------------------
		/// <summary>
		/// The anchors make this match only a string made entirely of 1 to 5 digits, such as "4711"
		/// or "99999". The binding setter uses it to recognise a bare port with no address part.
		/// </summary>
		private static readonly Regex regexIPPort = new Regex(@"^\d{1,5}$", RegexOptions.Compiled);
		#endregion            -----------------------------------------------------------------

		#region ctor/dtor                      --------------------------------------------------
		/// <summary>
		/// The field initializer runs before this body, so the empty SortedList it creates is
		/// always replaced by the argument; passing null leaves the field null.
		/// </summary>
		public CFGUMSFaxCommonSettings(SortedList a_faxFormatList)
		{
			m_faxFormatList = a_faxFormatList;
		}
		#endregion             ----------------------------------------------------------------

		#region serialized class members       --------------------------------------------------
		/// <summary>
		/// There is no setter for this list; it can only be changed by mutating the instance that
		/// the getter returns.
		/// </summary>
		[DataMember]
		SortedList m_faxFormatList = new SortedList();
		
		[DataMember]
		string m_faxGatewayIPAddress;

		[DataMember]
		string m_faxGatewayPort;

		[DataMember]
		string m_faxGatewayDomain;

		[DataMember]
		bool m_useSavingRate;

		[DataMember]
		int m_useSavingRateFrom;

		[DataMember]
		int m_useSavingRateTo;

		[DataMember]
		int m_redialNumberOfRetries;

		[DataMember]
		int m_redialPauseBetween;
		
		[DataMember]
		bool m_faxSpamUseFilter;

		[DataMember]
		bool m_faxSpamDelete;
		
		[DataMember]
		bool m_faxSpamForwardTo;

		[DataMember]
		string m_faxSpamForwardToNumber;
		
		[DataMember]
		bool m_faxSpamWithoutCSID;
		
		/// <summary>
		/// There is no initializer, so this stays null until the property is set or the field is
		/// deserialized.
		/// </summary>
		[DataMember]
		ATArrayList m_faxSpamFilterList;
		
		[DataMember]
		bool m_archivIncomingFax;
		
		[DataMember]
		string m_archivIncomingArchivDir;
		
		[DataMember]
		string m_archivIncomingFormat;
		
		[DataMember]
		bool m_archivOutgoingFax;
		
		[DataMember]
		string m_archivOutgoingArchivDir;
		
		[DataMember]
		string m_archivOutgoingFormat;

		[DataMember]
		bool m_faxDocumentTIFF;

		[DataMember]
		bool m_faxDocumentPDF;

		[DataMember]
		bool m_faxDocumentALL;
		#endregion             ----------------------------------------------------------------

		#region public   properties(non-static)--------------------------------------------------
		public SortedList FaxFormatList
		{
			get { return m_faxFormatList; }
		}


		public bool FaxDocumentTIFF
		{
			get { return m_faxDocumentTIFF; }
			set { m_faxDocumentTIFF = value; }
		}

		public bool FaxDocumentPDF
		{
			get { return m_faxDocumentPDF; }
			set { m_faxDocumentPDF = value; }
		}

		public bool FaxDocumentALL
		{
			get { return m_faxDocumentALL; }
			set { m_faxDocumentALL = value; }
		}

		public string FaxGatewayBinding
		{
			get
			{
				if (m_faxGatewayIPAddress       != null && m_faxGatewayIPAddress.Trim()       != String.Empty &&
					m_faxGatewayPort            != null && m_faxGatewayPort.Trim()            != String.Empty)
				{
					return m_faxGatewayIPAddress.Trim() + ":" + m_faxGatewayPort.Trim();
				}
				else if (m_faxGatewayIPAddress  != null && m_faxGatewayIPAddress.Trim()       != String.Empty)
				{
					return m_faxGatewayIPAddress.Trim();
				}
				else if (m_faxGatewayPort       != null && m_faxGatewayPort.Trim()            != String.Empty)
				{
					return m_faxGatewayPort.Trim();
				}
				else
					return String.Empty;
			}
			// The setter does not trim. Null clears both fields. A string of digits only, such as
			// "4711", becomes the port with an empty address. A string without ':' becomes the
			// address with an empty port. Otherwise the text before the first ':' becomes the
			// address and the text up to a second ':' becomes the port, so "host:80:x" gives
			// "host" and "80", and "host:" gives "host" and "".
			set
			{
				if (value == null)
				{
					m_faxGatewayIPAddress = String.Empty;
					m_faxGatewayPort      = String.Empty;
				}
				else if (regexIPPort.IsMatch(value))
				{
					m_faxGatewayIPAddress = String.Empty;
					m_faxGatewayPort      = value;
				}
				else if (value.IndexOf(':').Equals(-1))
				{
					m_faxGatewayIPAddress = value;
					m_faxGatewayPort      = String.Empty;
				}
				else
				{
					m_faxGatewayIPAddress = value.Split(':')[0];
					m_faxGatewayPort      = value.Split(':')[1];
				}
			}
		}

		/// <summary>
		/// Writing here goes straight to the field, with no parsing or trimming; the combined
		/// FaxGatewayBinding getter still trims when it reads the field.
		/// </summary>
		public string FaxGatewayIpAddress
		{
			get { return m_faxGatewayIPAddress; }
			set { m_faxGatewayIPAddress = value;}
		}

		public string FaxGatewayPort
		{
			get { return m_faxGatewayPort; }
			set { m_faxGatewayPort = value;}
		}

		public string FaxGatewayDomain
		{
			get { return m_faxGatewayDomain; }
			set { m_faxGatewayDomain = value; }
		}

		public bool UseSavingRate
		{
			get { return m_useSavingRate; }
			set { m_useSavingRate = value; }
		}

		/// <summary>
		/// The start and end of the cheap-rate window are plain ints with no range check or
		/// ordering between them.
		/// </summary>
		public int UseSavingRateFrom
		{
			get { return m_useSavingRateFrom; }
			set { m_useSavingRateFrom = value; }
		}

		public int UseSavingRateTo
		{
			get { return m_useSavingRateTo; }
			set { m_useSavingRateTo = value; }
		}

		public int RedialNumberOfRetries
		{
			get { return m_redialNumberOfRetries; }
			set { m_redialNumberOfRetries = value; }
		}

		public int RedialPauseBetween
		{
			get { return m_redialPauseBetween; }
			set { m_redialPauseBetween = value; }
		}

		public bool FaxSpamUseFilter
		{
			get { return m_faxSpamUseFilter; }
			set { m_faxSpamUseFilter = value; }
		}

		public bool FaxSpamDelete
		{
			get { return m_faxSpamDelete; }
			set { m_faxSpamDelete = value; }
		}

		public bool FaxSpamForwardTo
		{
			get { return m_faxSpamForwardTo; }
			set { m_faxSpamForwardTo = value; }
		}
	
		public string FaxSpamForwardToNumber
		{
			get { return m_faxSpamForwardToNumber; }
			set { m_faxSpamForwardToNumber = value; }
		}

		public bool FaxSpamWithoutCsid
		{
			get { return m_faxSpamWithoutCSID; }
			set { m_faxSpamWithoutCSID = value; }
		}

		/// <summary>
		/// Replacing the list object is tracked under the name "FaxSpamFilterList" in
		/// AddChangeListener, and not through a Param constant.
		/// </summary>
		public ATArrayList FaxSpamFilterList
		{
			get { return m_faxSpamFilterList; }
			set { m_faxSpamFilterList = value; }
		}

		public bool ArchivIncomingFax
		{
			get { return m_archivIncomingFax; }
			set { m_archivIncomingFax = value; }
		}

		public string ArchivIncomingArchivDir
		{
			get { return m_archivIncomingArchivDir; }
			set { m_archivIncomingArchivDir = value; }
		}

		public string ArchivIncomingFormat
		{
			get { return m_archivIncomingFormat; }
			set { m_archivIncomingFormat = value; }
		}
		
		public bool ArchivOutgoingFax
		{
			get { return m_archivOutgoingFax; }
			set { m_archivOutgoingFax = value; }
		}

		public string ArchivOutgoingArchivDir
		{
			get { return m_archivOutgoingArchivDir; }
			set { m_archivOutgoingArchivDir = value; }
		}

		public string ArchivOutgoingFormat
		{
			get { return m_archivOutgoingFormat; }
			set { m_archivOutgoingFormat = value; }
		}

		/// <summary>
		/// Marked with ATVisualParamChangeFormatterTypes.None and listed by name in
		/// AddChangeListener, so its changes are tracked.
		/// </summary>
		[DataMember, ATVisualParamChangeFormatter(ATVisualParamChangeFormatterTypes.None)]
		public DataSet ExtendedSettings { get; set; }

		// Signal from client that ExtendedSettings should be updated
		[DataMember]
		public bool ExtendedSettingsModified { get; set; }
		#endregion             ----------------------------------------------------------------
		
		#region public   methods(non-static)   --------------------------------------------------
		/// <summary>
		/// The listener is named after the class. Its name array mixes constant field names with
		/// the literal property names "ExtendedSettings" and "FaxSpamFilterList". A property added
		/// to this class is tracked only if its name is added to this array.
		/// </summary>
		public void AddChangeListener()
		{
			base.AddChangeListener(new ATVisualParamChangeListener("CFGUMSFaxCommonSettings",
				new string[] {
					ParamArchivIncomingArchivDir,
					ParamArchivIncomingFax,
					ParamArchivIncomingFormat,
					ParamArchivOutgoingArchivDir,
					ParamArchivOutgoingFax,
					ParamArchivOutgoingFormat,
					ParamFaxGatewayBinding,
					ParamFaxGatewayDomain,
					ParamFaxSpamDelete,
					ParamFaxSpamForwardTo,
					ParamFaxSpamForwardToNumber,
					ParamFaxSpamUseFilter,
					ParamFaxSpamWithoutCSID,
					ParamRedialNumberOfRetries,
					ParamRedialPauseBetween,
					ParamUseSavingRate,
					ParamUseSavingRateFrom,
					ParamUseSavingRateTo,
					
					"ExtendedSettings",
					"FaxSpamFilterList"
				}));
		}

		/// <summary>
		/// Returns the shared resource string Ids_Settings, the same text every settings class in
		/// these files returns, rather than any value taken from this instance.
		/// </summary>
		public override string ToString()
		{
			return CALBEREL.Atlas.Config.ResX.Ids_Settings;
		}
		#endregion             ----------------------------------------------------------------
	}
}
