/*
 * Binds one certificate record to XML: string, integer and date attributes, plus two optional
 * attributes (LastSync and ProviderKey) that each have a presence flag, and an optional LastDevice
 * child that is either a TMXPLogItem or null. The raw properties carry the serialized text and
 * numbers. The AT-prefixed properties convert them to typed values such as ATGuid, DateTime and
 * enums. Where those getters wrap a conversion in try/catch, they swallow its failures and return
 * ATGuid.EmptyGuid() or DateTime.MinValue. Clone deep-copies every mutable member.
 */
using System;
using CALBEREL.Atlas;


using LiquidTechnologies.Runtime.Net35;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	[XmlObjectInfo(XmlObjectBase.XmlElementGroupType.None, XmlObjectBase.XmlElementType.Element, "tMXPCertItem", "", true, false)]
	public class TMXPCertItem: XmlCommonBase
	{
		protected string m_User;
		protected string m_Guid;
		protected string m_TAN;
		protected XmlDateTime m_Created;
		protected XmlDateTime m_TANExpired;
		protected XmlDateTime m_CertExpired;
		protected string m_PBX;
		protected int m_State;
		protected int m_Flags;
		protected int m_CertCryptoVersion;
		/// <summary>
		/// True only when LastSync holds a value; the LastSync getter throws while it is false.
		/// </summary>
		protected bool m_IsValidLastSync;
		protected XmlDateTime m_LastSync;
		/// <summary>
		/// Same presence rule for ProviderKey: reading ProviderKey while this is false throws.
		/// </summary>
		protected bool m_IsValidProviderKey;
		protected string m_ProviderKey;
		/// <summary>
		/// Null means the optional LastDevice element is absent; the setter and Clone both treat
		/// null that way.
		/// </summary>
		protected TMXPLogItem m_LastDevice;

		/// <summary>
		/// tMXPCertItem Constructor
		/// </summary>
		public TMXPCertItem()
		{
			_elementName = "tMXPCertItem";
			
			Init();
		}

		/// <summary>
		/// tMXPCertItem Constructor
		/// </summary>
		public TMXPCertItem(string elementName)
		{
			_elementName = elementName;
			Init();
		}

		protected override void Init()
		{
			Registration.iRegistrationIndicator = 0;
			m_User = "";
			m_Guid = "";
			m_TAN = "";
			m_Created = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
			m_TANExpired = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
			m_CertExpired = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
			m_PBX = "";
			m_State = 0;
			m_Flags = 0;
			m_CertCryptoVersion = 0;
			m_LastSync = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
			m_IsValidLastSync = false;
			m_ProviderKey = "";
			m_IsValidProviderKey = false;
			m_LastDevice = null;
		}

		/// <summary>
		/// Clone method
		/// </summary>
		public override Object Clone()
		{
			TMXPCertItem clone = new TMXPCertItem(_elementName);
			clone.m_User = this.m_User;
			clone.m_Guid = this.m_Guid;
			clone.m_TAN = this.m_TAN;
			clone.m_Created = (XmlDateTime)this.m_Created.Clone();
			clone.m_TANExpired = (XmlDateTime)this.m_TANExpired.Clone();
			clone.m_CertExpired = (XmlDateTime)this.m_CertExpired.Clone();
			clone.m_PBX = this.m_PBX;
			clone.m_State = this.m_State;
			clone.m_Flags = this.m_Flags;
			clone.m_CertCryptoVersion = this.m_CertCryptoVersion;
			clone.m_LastSync = (XmlDateTime)this.m_LastSync.Clone();
			clone.m_IsValidLastSync = this.m_IsValidLastSync;
			clone.m_ProviderKey = this.m_ProviderKey;
			clone.m_IsValidProviderKey = this.m_IsValidProviderKey;
			// A missing LastDevice stays missing in the copy; otherwise the child is cloned so the
			// two records never share one mutable item.
			clone.m_LastDevice = null;
			if (m_LastDevice != null)
				clone.m_LastDevice = (TMXPLogItem)this.m_LastDevice.Clone();
			return clone;
		}

		protected override string TargetNamespace
		{ get { return "";} }

		/// <summary>
		/// Property User
		/// </summary>
		[AttributeInfoPrimitive("User", "", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string User
		{
			get
			{
				return m_User;
			}
			set
			{
				value = WhitespaceUtils.Preserve(value);
				m_User = value;
			}
		}

		/// <summary>
		/// Property Guid
		/// </summary>
		[AttributeInfoPrimitive("Guid", "", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string Guid
		{
			get
			{
				return m_Guid;
			}
			set
			{
				value = WhitespaceUtils.Preserve(value);
				m_Guid = value;
			}
		}

		/// <summary>
		/// Property TAN
		/// </summary>
		[AttributeInfoPrimitive("TAN", "", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string TAN
		{
			get
			{
				return m_TAN;
			}
			set
			{
				value = WhitespaceUtils.Preserve(value);
				m_TAN = value;
			}
		}

		/// <summary>
		/// Property Created
		/// </summary>
		[AttributeInfoPrimitive("Created", "", Conversions.ConversionType.DateTimeTypeBase, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public XmlDateTime Created
		{
			get
			{
				return m_Created;
			}
			set
			{
				// SetDateTime copies the value into the existing field and keeps its date type;
				// the caller's object is not stored.
				m_Created.SetDateTime(value, m_Created.Type);
			}
		}

		/// <summary>
		/// Property TANExpired
		/// </summary>
		[AttributeInfoPrimitive("TANExpired", "", Conversions.ConversionType.DateTimeTypeBase, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public XmlDateTime TANExpired
		{
			get
			{
				return m_TANExpired;
			}
			set
			{
				m_TANExpired.SetDateTime(value, m_TANExpired.Type);
			}
		}

		/// <summary>
		/// Property CertExpired
		/// </summary>
		[AttributeInfoPrimitive("CertExpired", "", Conversions.ConversionType.DateTimeTypeBase, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public XmlDateTime CertExpired
		{
			get
			{
				return m_CertExpired;
			}
			set
			{
				m_CertExpired.SetDateTime(value, m_CertExpired.Type);
			}
		}

		/// <summary>
		/// Property PBX
		/// </summary>
		[AttributeInfoPrimitive("PBX", "", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string PBX
		{
			get
			{
				return m_PBX;
			}
			set
			{
				value = WhitespaceUtils.Preserve(value);
				m_PBX = value;
			}
		}

		/// <summary>
		/// Property State
		/// </summary>
		[AttributeInfoPrimitive("State", "", Conversions.ConversionType.Integer, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public int State
		{
			get
			{
				return m_State;
			}
			set
			{
				m_State = value;
			}
		}

		/// <summary>
		/// Property Flags
		/// </summary>
		[AttributeInfoPrimitive("Flags", "", Conversions.ConversionType.Integer, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public int Flags
		{
			get
			{
				return m_Flags;
			}
			set
			{
				m_Flags = value;
			}
		}

		/// <summary>
		/// Property CertCryptoVersion
		/// </summary>
		[AttributeInfoPrimitive("CertCryptoVersion", "", Conversions.ConversionType.Integer, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public int CertCryptoVersion
		{
			get
			{
				return m_CertCryptoVersion;
			}
			set
			{
				m_CertCryptoVersion = value;
			}
		}

		/// <summary>
		/// Property LastSync
		/// </summary>
		[AttributeInfoPrimitive("LastSync", "", "IsValidLastSync", Conversions.ConversionType.DateTimeTypeBase, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public XmlDateTime LastSync
		{
			get
			{
				if (!m_IsValidLastSync)
					throw new LtInvalidStateException("The Property LastSync is not valid. Set LastSyncValid = true");
				return m_LastSync;
			}
			set
			{
				// The flag is set before the value is stored, so a later read of LastSync
				// succeeds.
				m_IsValidLastSync = true;
				m_LastSync.SetDateTime(value, m_LastSync.Type);
			}
		}

		/// <summary>
		/// Property IsValidLastSync (Property Exists test for property LastSync)
		/// </summary>
		public bool IsValidLastSync
		{
			get
			{
				return m_IsValidLastSync;
			}
			set
			{
				if (value != m_IsValidLastSync)
				{
					// The LastSync setter forces the flag to true, so the requested flag value is
					// written afterwards. For example, turning it off leaves a reset date that the
					// getter will not return.
					LastSync = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
					m_IsValidLastSync = value;
				}
			}
		}

		/// <summary>
		/// Property ProviderKey
		/// </summary>
		[AttributeInfoPrimitive("ProviderKey", "", "IsValidProviderKey", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string ProviderKey
		{
			get
			{
				if (!m_IsValidProviderKey)
					throw new LtInvalidStateException("The Property ProviderKey is not valid. Set ProviderKeyValid = true");
				return m_ProviderKey;
			}
			set
			{
				value = WhitespaceUtils.Preserve(value);
				m_IsValidProviderKey = true;
				m_ProviderKey = value;
			}
		}

		/// <summary>
		/// Property IsValidProviderKey (Property Exists test for property ProviderKey)
		/// </summary>
		public bool IsValidProviderKey
		{
			get
			{
				return m_IsValidProviderKey;
			}
			set
			{
				if (value != m_IsValidProviderKey)
				{
					// ProviderKey = "" turns the flag on, so the next line restores the requested
					// value. Switching a present key off leaves an empty stored key that the
					// getter refuses to return.
					ProviderKey = "";
					m_IsValidProviderKey = value;
				}
			}
		}

		/// <summary>
		/// Property LastDevice
		/// </summary>
		[ElementInfoSeqClsOpt("LastDevice", "", XmlObjectBase.XmlElementType.Element, typeof(TMXPLogItem))]
		public TMXPLogItem LastDevice
		{
			get
			{
				return m_LastDevice;
			}
			set
			{
				// Null clears the optional element, and no rename is attempted.
				if (value == null)
				{
					m_LastDevice = null;
					return;
				}
				// Renames the assigned item so that it is serialized as a LastDevice element,
				// whatever name it was built with. The caller's own object is renamed and kept,
				// not a copy.
				SetElementName(value,"LastDevice");
				m_LastDevice = value;
			}
		}

		/// <summary>
		/// Namespace (empty = the Target Namespace)
		/// </summary>
		public override string Namespace
		{ get { return ""; } }

		public override XmlObjectBase GetBase()
		{
			return this;
		}

		
		public ATGuid ATUser
		{
			get
			{
				// Any exception raised while building an ATGuid from User is swallowed and
				// EmptyGuid is returned, so this getter does not throw from the conversion.
				try
				{
					return new ATGuid(this.User);
				}catch
				{
				}
				return ATGuid.EmptyGuid();
			}
			set
			{
				// Writes the text form back through User, so the Preserve whitespace step also
				// applies here.
				this.User = value.ToString();
			}
		}

		
		public ATGuid ATGuid
		{
			get
			{
				try
				{
					// Guid here names this class's string property, which simple-name lookup finds
					// before System.Guid.
					return new ATGuid(Guid);
				}catch
				{
				}
				// ATGuid.EmptyGuid() still binds to the type's static method, because C# lets a
				// property share its type's name and resolves the call to the type.
				return ATGuid.EmptyGuid();
			}
			set
			{
				Guid = value.ToString();
			}
		}

		
		public DateTime ATCreated
		{
			get
			{
				try
				{
					// Created has no presence flag, so only a failing UTC conversion is caught,
					// and it yields DateTime.MinValue.
					return Created.AsUtcDateTime;
				}catch
				{
				}
				return DateTime.MinValue;
			}
			set
			{
				Created = new XmlDateTime(value);
			}
		}

		
		public DateTime ATTANExpired
		{
			get
			{
				try
				{
					return TANExpired.AsUtcDateTime;
				}catch
				{
				}
				return DateTime.MinValue;
			}
			set
			{
				TANExpired = new XmlDateTime(value);
			}
		}

		
		public DateTime ATCertExpired
		{
			get
			{
				try
				{
					return CertExpired.AsUtcDateTime;
				}catch
				{
				}
				return DateTime.MinValue;
			}
			set
			{
				CertExpired = new XmlDateTime(value);
			}
		}

		
		public DateTime ATLastSync
		{
			get
			{
				// The flag must be checked first, because the LastSync getter throws while the
				// value is absent. Both an absent value and a failed conversion end as
				// DateTime.MinValue.
				if (!IsValidLastSync)
					return DateTime.MinValue;

				try
				{
					return LastSync.AsUtcDateTime;
				}catch
				{
				}
				return DateTime.MinValue;
			}
			set
			{
				// This goes through the LastSync setter, so assigning a DateTime also marks
				// LastSync present.
				LastSync = new XmlDateTime(value);
			}
		}

		
		public ATTMXPCertState ATState
		{
			get
			{
				// The cast does no range check; a stored number that matches no member keeps its
				// value.
				return (ATTMXPCertState) State;
			}
			set
			{
				State = (int)value;
			}
		}

		
		public string ATStateDescription
		{
			get
			{
				// Enum.ToString gives the member's name when State matches one member; other
				// numbers come back in numeric or combined form.
				return ATState.ToString();
			}
		}

		/// <summary>
		/// These are bit flags combined with OR. Mask_Security is 248, the bits from 8 through 128.
		/// It covers Sec_AutoCreated (8) and Sec_IMEIChanged (16), but not UseUserPwd,
		/// UseUserEMail, Locked (4) or RemovedFromCertServer (256). For example, Flags 12 (Locked |
		/// Sec_AutoCreated) &amp; Mask_Security = 8.
		/// </summary>
		[Flags]
		public enum MXPCertFlags {Empty = 0,
						 UseUserPwd = 1,
						 UseUserEMail = 2,
						 Sec_AutoCreated = 8,
						 Sec_IMEIChanged = 16,
						 Locked = 4,
						 RemovedFromCertServer = 256,
						 Mask_Security = 248,
		};
		
		public MXPCertFlags ATFlags
		{
			get
			{
				// The cast keeps every bit, including bits that have no named member.
				return (MXPCertFlags) Flags;
			}
			set
			{
				Flags = (int)value;
			}
		}


		
		
		public ATGuid ATPBX
		{
			get
			{
				try
				{
					// As with ATUser, any exception from parsing PBX gives EmptyGuid.
					return new ATGuid(PBX);
				}catch
				{
				}
				return ATGuid.EmptyGuid();
			}
			set
			{
				PBX = value.ToString();
			}
		}

	}
}
