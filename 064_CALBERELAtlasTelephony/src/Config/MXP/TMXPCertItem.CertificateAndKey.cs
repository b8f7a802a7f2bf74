/*
 * Holds one certificate entry as XML attributes: the Guid, Name and Certificate strings, plus an
 * optional PrivateKey whose presence m_IsValidPrivateKey tracks. ClassFactory creates it for
 * tMXPCertItem elements. Init forces licence registration and starts every string empty, with no
 * key. Clone copies all five fields into a new object under the same element name.
 */
using System;
using LiquidTechnologies.Runtime.Net35;
using System.Xml.Schema;
namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	[XmlObjectInfo(XmlObjectBase.XmlElementGroupType.Sequence, XmlObjectBase.XmlElementType.Element, "tMXPCertItem", "", true, false)]
	public class TMXPCertItem : XmlCommonBase
	{
		protected string m_Guid;
		protected string m_Name;
		protected string m_Certificate;
		protected bool m_IsValidPrivateKey;
		protected string m_PrivateKey;
		public TMXPCertItem ()
		{
			_elementName = "tMXPCertItem";
			Init();
		}
		public TMXPCertItem (string elementName)
		{
			_elementName = elementName;
			Init();
		}
		protected override void Init ()
		{
			// Touching the static field makes Registration's initializer run first. ANDing with
			// all bits set leaves the value unchanged.
			Registration.iRegistrationIndicator &= ~(0);
			m_Guid = "";
			m_Name = "";
			m_Certificate = "";
			m_PrivateKey = "";
			m_IsValidPrivateKey = false;
		}
		public override object Clone ()
		{
			TMXPCertItem tmp = new TMXPCertItem(_elementName);
			tmp.m_Guid = m_Guid;
			tmp.m_Name = m_Name;
			tmp.m_Certificate = m_Certificate;
			tmp.m_PrivateKey = m_PrivateKey;
			tmp.m_IsValidPrivateKey = m_IsValidPrivateKey;
			return tmp;
		}
		protected override string TargetNamespace
		{
			get { return ""; }
		}
		#region Public Properties

		[AttributeInfoPrimitive("Guid", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string Guid
		{
			get { return m_Guid; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_Guid = value;
			}
		}
		[AttributeInfoPrimitive("Name", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string Name
		{
			get { return m_Name; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_Name = value;
			}
		}
		[AttributeInfoPrimitive("Certificate", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string Certificate
		{
			get { return m_Certificate; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_Certificate = value;
			}
		}
		[AttributeInfoPrimitive("PrivateKey", "", "IsValidPrivateKey", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string PrivateKey
		{
			get
			{
				// Reading PrivateKey while no key is set throws LtInvalidStateException, so
				// callers check IsValidPrivateKey first.
				if (!m_IsValidPrivateKey)
				{
					throw new LtInvalidStateException("The Property PrivateKey is not valid. Set PrivateKeyValid = true");
				}
				return m_PrivateKey;
			}
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				// Any assignment, including an empty string, marks the key as present.
				m_IsValidPrivateKey = true;
				m_PrivateKey = value;
			}
		}
		public bool IsValidPrivateKey
		{
			get
			{
				return m_IsValidPrivateKey;
			}
			set
			{
				// A real change always empties the key: PrivateKey = "" sets the flag true, then
				// the requested value overwrites the flag. Example: setting true on an item
				// without a key gives an empty but present key. Setting false on an item with a
				// key drops the text, and the getter then throws.
				if (value == m_IsValidPrivateKey)
				{	// No change
					return;
				}
				PrivateKey = "";	// This will update m_IsValidTYpe for us						
				m_IsValidPrivateKey = value;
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
	} // End of the TMXPCertItem class
} // End of the CALBEREL.Atlas.Telephony.Config.MXP namespace
