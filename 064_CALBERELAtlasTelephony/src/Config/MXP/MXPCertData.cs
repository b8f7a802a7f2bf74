namespace CALBEREL.Atlas.Telephony.Config.MXP {
	using System;
	using LiquidTechnologies.Runtime.Net35;
	
	/// <summary>
	/// XML element "MXPCertData" in no namespace. It holds the FilterFlags attribute plus the CI
	/// (certificate item) and CA (certificate action) child collections.
	/// </summary>
	[XmlObjectInfo( XmlObjectBase.XmlElementGroupType.XmlElementGroupTypeNone, XmlObjectBase.XmlElementType.XmlElementTypeLocal, "MXPCertData", "", true, false)]
	public class MXPCertData : XmlCommonBase {
		protected bool m_IsValidFilterFlags;
		protected int m_FilterFlags;
		protected XmlObjectCollection<TMXPCertItem> m_CI;
		protected XmlObjectCollection<TMXPCertAction> m_CA;
		
		/// <summary>
		/// Constructor
		/// </summary>
		public MXPCertData() {
			this._elementName = "MXPCertData";
			this.Init();
		}
		
		/// <summary>
		/// Constructor that accepts an element name
		/// </summary>
		public MXPCertData(string elementName) {
			this._elementName = elementName;
			this.Init();
		}
		
		/// <summary>
		/// Initialise the class
		/// </summary>
		protected override void Init() {
			Registration.iRegistrationIndicator = 0;
			// FilterFlags starts from the schema default "0", and its valid flag starts true
			// because the attribute has a default.
			this.m_FilterFlags = Conversions.i4FromString("0", WhitespaceUtils.WhitespaceRule.WS_Collapse);
			this.m_IsValidFilterFlags = true;
			// Both collections start empty.
			this.m_CI = new XmlObjectCollection<TMXPCertItem>("CI", "", 0, -1, false);
			this.m_CA = new XmlObjectCollection<TMXPCertAction>("CA", "", 0, -1, false);
		}
		
		/// <summary>
		/// Clones this object and its subtree
		/// </summary>
		public override System.Object Clone() {
			// This is a deep copy: every CI and CA child is cloned individually, so the copy
			// shares no child objects with the source. The element name is carried over.
			MXPCertData objClone = new MXPCertData(_elementName);
			objClone.m_FilterFlags = m_FilterFlags;
			objClone.m_IsValidFilterFlags = m_IsValidFilterFlags;
			foreach (TMXPCertItem c in this.m_CI) {
				objClone.m_CI.Add(((TMXPCertItem)(c.Clone())));
			}
			foreach (TMXPCertAction c in this.m_CA) {
				objClone.m_CA.Add(((TMXPCertAction)(c.Clone())));
			}
			return objClone;
		}
		
		/// <summary>
		/// Returns the target namespace
		/// </summary>
		protected override string TargetNamespace {
			get {
				return "";
			}
		}
		
		/// <summary>
		/// MXPCertData / FilterFlags
		/// </summary>
		[AttributeInfoPrimitive("FilterFlags", "", "IsValidFilterFlags", Conversions.ConversionType.CONV_INT, null, WhitespaceUtils.WhitespaceRule.WS_Collapse, "0", "", -1, -1, "", "", "", "", -1)]
		public int FilterFlags {
			get {
				if ((this.m_IsValidFilterFlags != true)) {
					throw new LtInvalidStateException("The Property FilterFlags is not valid. Set FilterFlagsValid = true");
				}
				return this.m_FilterFlags;
			}
			set {
				this.m_IsValidFilterFlags = true;
				this.m_FilterFlags = value;
			}
		}
		
		/// <summary>
		/// MXPCertData / FilterFlags
		/// </summary>
		public bool IsValidFilterFlags {
			get {
				return this.m_IsValidFilterFlags;
			}
			// Only true is accepted, and it changes nothing. False throws, because an attribute
			// with a default cannot be removed.
			set {
				if ((value != true)) {
					throw new LtInvalidStateException("The Property FilterFlags has a a default value, and is an attribute, because of this it can not be removed from the schema");
				}
			}
		}
		
		/// <summary>
		/// MXPCertData / CI
		/// </summary>
		[ElementInfoSeqClsCol("CI", "", XmlObjectBase.XmlElementType.XmlElementTypeLocal)]
		public XmlObjectCollection<TMXPCertItem> CertItems {
			get {
				return this.m_CI;
			}
		}
		
		/// <summary>
		/// MXPCertData / CA
		/// </summary>
		[ElementInfoSeqClsCol("CA", "", XmlObjectBase.XmlElementType.XmlElementTypeLocal)]
		public XmlObjectCollection<TMXPCertAction> CertActions {
			get {
				return this.m_CA;
			}
		}
		
		/// <summary>
		/// Returns the Namespace for the XML (to express as an xmlns).  Arrange for this
		/// method to return an empty string to obtain no xmlns at all.
		/// </summary>
		public override string Namespace {
			get {
				return "";
			}
		}
		
		/// <summary>
		/// Access the base class
		/// </summary>
		public override XmlObjectBase GetBase() {
			return this;
		}

		/// <summary>
		/// Values are single bits, so they combine. For example, BlackListDisabled |
		/// LockAutoCreated is stored in FilterFlags as 5.
		/// </summary>
		[System.Flags]
		public enum MXPCertFilterFlags
		{
			Empty = 0,
			BlackListDisabled = 1,
			WhileListDisabled = 2,
			LockAutoCreated = 4,
			BlockEmptyCertGuid = 8,
			AutoCertDelete_IMEI_Disabled = 16
		}

		/// <summary>
		/// A typed view over FilterFlags. An int-to-enum cast does not validate, so bits with no
		/// named member survive a round trip.
		/// </summary>
		public MXPCertFilterFlags ATFilterFlags
		{
			get { return (MXPCertFilterFlags)FilterFlags; }
			set { FilterFlags = (int)value; }
		}
	}
}
