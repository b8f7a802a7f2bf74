/*
 * Holds one MXP log record as XML attributes: line, user, start and end times, device and version
 * strings, byte counters, and optional network, end reason and certificate GUID. Each optional
 * attribute pairs a value field with an m_IsValid flag; its getter throws LtInvalidStateException
 * while the flag is false, and its setter raises the flag. ClassFactory creates this class for
 * tMXPLogItem elements, and the XML runtime fills it through the attribute-tagged properties. The
 * AT helpers wrap the raw strings and XmlDateTime values as ATGuid, DateTime and TimeSpan,
 * returning empty or minimum values instead of throwing.
 */
using System;
using LiquidTechnologies.Runtime.Net35;
using System.Xml.Schema;
namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	[XmlObjectInfo(XmlObjectBase.XmlElementGroupType.Sequence, XmlObjectBase.XmlElementType.Element, "tMXPLogItem", "", true, false)]
	public class TMXPLogItem : XmlCommonBase
	{
		protected string m_Line;
		protected string m_User;
		protected XmlDateTime m_Start;
		/// <summary>
		/// Stays false until End is assigned. While it is false, End's getter throws, ATEnd reports
		/// MinValue and ATSessionTime reports zero.
		/// </summary>
		protected bool m_IsValidEnd;
		protected XmlDateTime m_End;
		protected int m_CertCryptoVer;
		protected string m_IMEI;
		protected bool m_IsValidSIM;
		protected string m_SIM;
		protected string m_ModelType;
		protected string m_MXPVer;
		protected string m_OSVer;
		/// <summary>
		/// Sent and Received are attributes with a default of "0". Their flags therefore start true
		/// in Init, and IsValidSent and IsValidReceived refuse to be set false.
		/// </summary>
		protected bool m_IsValidSent;
		protected long m_Sent;
		protected bool m_IsValidReceived;
		protected long m_Received;
		protected bool m_IsValidNetwork;
		protected string m_Network;
		protected bool m_IsValidEndReason;
		protected string m_EndReason;
		protected bool m_IsValidCertGuid;
		protected string m_CertGuid;
		/// <summary>
		/// This constructor uses the schema element name tMXPLogItem. The other constructor lets
		/// the record be written under a different element name, which Clone preserves.
		/// </summary>
		public TMXPLogItem ()
		{
			_elementName = "tMXPLogItem";
			Init();
		}
		public TMXPLogItem (string elementName)
		{
			_elementName = elementName;
			Init();
		}
		protected override void Init ()
		{
			// Unlike the other MXP classes, this stores 0 instead of leaving the value as it is.
			// Touching the static field still forces Registration's static initializer to run
			// first.
			Registration.iRegistrationIndicator = 0;
			m_Line = "";
			m_User = "";
			// Both times start as empty XmlDateTime objects of DateTime type. The property setters
			// write into these objects, so their type stays DateTime.
			m_Start = new XmlDateTime(XmlDateTime.DateType.DateTime) ;
			m_End = new XmlDateTime(XmlDateTime.DateType.DateTime) ;
			m_IsValidEnd = false;
			m_CertCryptoVer = 0;
			m_IMEI = "";
			m_SIM = "";
			m_IsValidSIM = false;
			m_ModelType = "";
			m_MXPVer = "";
			m_OSVer = "";
			// The default "0" is parsed with whitespace collapse, giving 0. The flag is set true
			// to mirror the "0" default in the Sent attribute's metadata.
			m_Sent = Conversions.i8FromString("0", WhitespaceUtils.WhitespaceRule.Collapse) ;
			m_IsValidSent = true;
			m_Received = Conversions.i8FromString("0", WhitespaceUtils.WhitespaceRule.Collapse) ;
			m_IsValidReceived = true;
			m_Network = "";
			m_IsValidNetwork = false;
			m_EndReason = "";
			m_IsValidEndReason = false;
			m_CertGuid = "";
			m_IsValidCertGuid = false;
		}
		public override object Clone ()
		{
			TMXPLogItem tmp = new TMXPLogItem(_elementName);
			tmp.m_Line = m_Line;
			tmp.m_User = m_User;
			// The XmlDateTime fields are cloned rather than shared. The setters mutate these
			// objects in place, so a shared object would change both records.
			tmp.m_Start = (XmlDateTime)m_Start.Clone();
			tmp.m_End = (XmlDateTime)m_End.Clone();
			tmp.m_IsValidEnd = m_IsValidEnd;
			tmp.m_CertCryptoVer = m_CertCryptoVer;
			tmp.m_IMEI = m_IMEI;
			tmp.m_SIM = m_SIM;
			tmp.m_IsValidSIM = m_IsValidSIM;
			tmp.m_ModelType = m_ModelType;
			tmp.m_MXPVer = m_MXPVer;
			tmp.m_OSVer = m_OSVer;
			tmp.m_Sent = m_Sent;
			tmp.m_IsValidSent = m_IsValidSent;
			tmp.m_Received = m_Received;
			tmp.m_IsValidReceived = m_IsValidReceived;
			tmp.m_Network = m_Network;
			tmp.m_IsValidNetwork = m_IsValidNetwork;
			tmp.m_EndReason = m_EndReason;
			tmp.m_IsValidEndReason = m_IsValidEndReason;
			tmp.m_CertGuid = m_CertGuid;
			tmp.m_IsValidCertGuid = m_IsValidCertGuid;
			return tmp;
		}
		protected override string TargetNamespace
		{
			get { return ""; }
		}
		#region Public Properties

		[AttributeInfoPrimitive("Line", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string Line
		{
			get { return m_Line; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_Line = value;
			}
		}
		[AttributeInfoPrimitive("User", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string User
		{
			get { return m_User; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_User = value;
			}
		}
		[AttributeInfoPrimitive("Start", "", Conversions.ConversionType.type_dateTime, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1) ]
		public XmlDateTime Start
		{
			get { return m_Start; }
			// Writes the assigned value into the existing m_Start with its current type, rather
			// than keeping the caller's object.
			set { m_Start.SetDateTime(value, m_Start.Type); }
		}
		[AttributeInfoPrimitive("End", "", "IsValidEnd", Conversions.ConversionType.type_dateTime, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1) ]
		public XmlDateTime End
		{
			get
			{
				if (!m_IsValidEnd)
				{
					throw new LtInvalidStateException("The Property End is not valid. Set EndValid = true");
				}
				return m_End;
			}
			set 
			{
				m_IsValidEnd = true;
				m_End.SetDateTime(value, m_End.Type);
			}
		}
		public bool IsValidEnd
		{
			get
			{
				return m_IsValidEnd;
			}
			set
			{
				if (value == m_IsValidEnd)
				{	// No change
					return;
				}
				// A real change resets the value: assigning End a fresh XmlDateTime sets the flag
				// true, then the flag takes the requested value. Example: IsValidEnd = false on a
				// valid End leaves m_End empty and the flag false. IsValidEnd = true on an invalid
				// End yields an empty but valid End.
				End = new XmlDateTime(XmlDateTime.DateType.DateTime); // This will update m_IsValidType for us						
				m_IsValidEnd = value;
			}
		}
		[AttributeInfoPrimitive("CertCryptoVer", "", Conversions.ConversionType.type_i4, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1) ]
		public int CertCryptoVer
		{
			get { return m_CertCryptoVer; }
			set { m_CertCryptoVer = value; }
		}
		[AttributeInfoPrimitive("IMEI", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string IMEI
		{
			get { return m_IMEI; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_IMEI = value;
			}
		}
		[AttributeInfoPrimitive("SIM", "", "IsValidSIM", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string SIM
		{
			get
			{
				if (!m_IsValidSIM)
				{
					throw new LtInvalidStateException("The Property SIM is not valid. Set SIMValid = true");
				}
				return m_SIM;
			}
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_IsValidSIM = true;
				m_SIM = value;
			}
		}
		public bool IsValidSIM
		{
			get
			{
				return m_IsValidSIM;
			}
			set
			{
				if (value == m_IsValidSIM)
				{	// No change
					return;
				}
				// This follows the same reset pattern as IsValidEnd: SIM is emptied, then the flag
				// is set to the requested value, so enabling it yields an empty SIM.
				SIM = "";	// This will update m_IsValidTYpe for us						
				m_IsValidSIM = value;
			}
		}
		[AttributeInfoPrimitive("ModelType", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string ModelType
		{
			get { return m_ModelType; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_ModelType = value;
			}
		}
		[AttributeInfoPrimitive("MXPVer", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string MXPVer
		{
			get { return m_MXPVer; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_MXPVer = value;
			}
		}
		[AttributeInfoPrimitive("OSVer", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string OSVer
		{
			get { return m_OSVer; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_OSVer = value;
			}
		}
		[AttributeInfoPrimitive("Sent", "", "IsValidSent", Conversions.ConversionType.type_i8, null, WhitespaceUtils.WhitespaceRule.Collapse, "0", "", -1, -1, "", "", "", "", -1) ]
		public long Sent
		{
			get
			{
				if (!m_IsValidSent)
				{
					throw new LtInvalidStateException("The Property Sent is not valid. Set SentValid = true");
				}
				return m_Sent;
			}
			set 
			{
				m_IsValidSent = true;
				m_Sent = value;
			}
		}
		public bool IsValidSent
		{
			get
			{
				return m_IsValidSent;
			}
			set
			{
				// Only false is rejected. Setting true does nothing, because nothing in this class
				// clears the flag.
				if(value == false)
				{
					throw new LtInvalidStateException("The Property Sent has a a default value, and is an attribute, because of this it can not be removed from the schema");
				}
				// No Behaviour neccesary
			}
		}
		[AttributeInfoPrimitive("Received", "", "IsValidReceived", Conversions.ConversionType.type_i8, null, WhitespaceUtils.WhitespaceRule.Collapse, "0", "", -1, -1, "", "", "", "", -1) ]
		public long Received
		{
			get
			{
				if (!m_IsValidReceived)
				{
					throw new LtInvalidStateException("The Property Received is not valid. Set ReceivedValid = true");
				}
				return m_Received;
			}
			set 
			{
				m_IsValidReceived = true;
				m_Received = value;
			}
		}
		public bool IsValidReceived
		{
			get
			{
				return m_IsValidReceived;
			}
			set
			{
				if(value == false)
				{
					// Received follows the same rule as Sent: its flag starts true, and only false
					// is rejected.
					throw new LtInvalidStateException("The Property Received has a a default value, and is an attribute, because of this it can not be removed from the schema");
				}
				// No Behaviour neccesary
			}
		}
		[AttributeInfoPrimitive("Network", "", "IsValidNetwork", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string Network
		{
			get
			{
				if (!m_IsValidNetwork)
				{
					throw new LtInvalidStateException("The Property Network is not valid. Set NetworkValid = true");
				}
				return m_Network;
			}
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_IsValidNetwork = true;
				m_Network = value;
			}
		}
		public bool IsValidNetwork
		{
			get
			{
				return m_IsValidNetwork;
			}
			set
			{
				if (value == m_IsValidNetwork)
				{	// No change
					return;
				}
				// As with IsValidSIM, toggling empties Network before the flag is stored.
				Network = "";	// This will update m_IsValidTYpe for us						
				m_IsValidNetwork = value;
			}
		}
		[AttributeInfoPrimitive("EndReason", "", "IsValidEndReason", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string EndReason
		{
			get
			{
				if (!m_IsValidEndReason)
				{
					throw new LtInvalidStateException("The Property EndReason is not valid. Set EndReasonValid = true");
				}
				return m_EndReason;
			}
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_IsValidEndReason = true;
				m_EndReason = value;
			}
		}
		public bool IsValidEndReason
		{
			get
			{
				return m_IsValidEndReason;
			}
			set
			{
				if (value == m_IsValidEndReason)
				{	// No change
					return;
				}
				// EndReason follows the same toggle rule, resetting to an empty string.
				EndReason = "";	// This will update m_IsValidTYpe for us						
				m_IsValidEndReason = value;
			}
		}
		[AttributeInfoPrimitive("CertGuid", "", "IsValidCertGuid", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string CertGuid
		{
			get
			{
				if (!m_IsValidCertGuid)
				{
					throw new LtInvalidStateException("The Property CertGuid is not valid. Set CertGuidValid = true");
				}
				return m_CertGuid;
			}
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_IsValidCertGuid = true;
				m_CertGuid = value;
			}
		}
		public bool IsValidCertGuid
		{
			get
			{
				return m_IsValidCertGuid;
			}
			set
			{
				if (value == m_IsValidCertGuid)
				{	// No change
					return;
				}
				// CertGuid follows the same toggle rule; clearing it makes ATCertGuid return
				// EmptyGuid.
				CertGuid = "";	// This will update m_IsValidTYpe for us						
				m_IsValidCertGuid = value;
			}
		}
		#endregion
		#region Public Members
		public override string Namespace
		{
			get
			{
				return "";
			}
		}
		public override LiquidTechnologies.Runtime.Net35.XmlObjectBase GetBase()
		{
			return this;
		}
		#endregion
		#region 7.0 Helpers

		/// <summary>
		/// Helper function.
		/// </summary>
		public ATGuid ATLine {
			get {
				try {
					// A Line that the ATGuid constructor rejects is swallowed and reported as
					// EmptyGuid.
					return new ATGuid(this.Line);
				}
				catch { }
				return ATGuid.EmptyGuid();
			}
			set {
				// The ATGuid's ToString text becomes the Line value, passed through the Preserve
				// whitespace rule.
				this.Line = value.ToString();
			}
		}

		/// <summary>
		/// Helper function.
		/// </summary>
		public ATGuid ATUser {
			get {
				try {
					return new ATGuid(this.User);
				}
				catch { }
				return ATGuid.EmptyGuid();
			}
			set {
				this.User = value.ToString();
			}
		}

		/// <summary>
		/// Helper function.
		/// </summary>
		public DateTime ATStart {
			get
			{
				// A null Start and a failing AsUtcDateTime conversion both yield
				// DateTime.MinValue.
				if (this.Start == null)
				{
					return DateTime.MinValue;
				}
				try
				{
					return this.Start.AsUtcDateTime;
				}
				catch
				{
					return DateTime.MinValue;
				}
			}
			set 
			{
				// Wraps the DateTime in a new XmlDateTime, which the Start setter writes into
				// m_Start.
				this.Start = new XmlDateTime(value);
			}
		}

		/// <summary>
		/// Helper function.
		/// </summary>
		public DateTime ATEnd {
			get {
				// Checking IsValidEnd first avoids End's throwing getter, so an absent end reads
				// as DateTime.MinValue.
				if (!this.IsValidEnd) {
					return DateTime.MinValue;
				}
				try {
					return this.End.AsUtcDateTime;
				}
				catch { }
				return DateTime.MinValue;
			}
			set {
				// MinValue stands for no end. It clears IsValidEnd, which also resets End, so a
				// later get returns MinValue again.
				if (value == DateTime.MinValue) {
					this.IsValidEnd = false;
					return;
				}
				this.End = new XmlDateTime(value);
			}
		}
		/// <summary>
		/// Returns the difference between ATEnd and ATStart.
		/// </summary>
		public TimeSpan ATSessionTime {
			get {
				// Example: an ATStart of 10:00:00 and an ATEnd of 10:05:30 give 00:05:30. Without
				// a valid End, the result is TimeSpan.Zero.
				if (!this.IsValidEnd) {
					return TimeSpan.Zero;
				}
				try {
					return ATEnd - ATStart;
				}
				catch { }
				return TimeSpan.Zero;
			}
		}
		/// <summary>
		/// Helper function.
		/// </summary>
		public ATGuid ATCertGuid {
			get {
				try {
					// When IsValidCertGuid is false, the CertGuid getter throws
					// LtInvalidStateException, and this catch turns that into EmptyGuid. Setting
					// ATCertGuid makes CertGuid valid.
					return new ATGuid(this.CertGuid);
				}
				catch { }
				return ATGuid.EmptyGuid();
			}
			set {
				this.CertGuid = value.ToString();
			}
		}

		#endregion
	} // End of the TMXPLogItem class
} // End of the CALBEREL.Atlas.Telephony.Config.MXP namespace
