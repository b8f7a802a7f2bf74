/*
 * Holds one certificate action as two string attributes, Guid and Action, of an element named
 * tMXPCertAction by default; ClassFactory creates it and the XML runtime fills it. Init forces
 * licence registration and empties both fields. Clone copies them into a new instance with the
 * same element name. The ATGuid helper converts the Guid text to and from an ATGuid.
 */
using System;
using LiquidTechnologies.Runtime.Net35;
using System.Xml.Schema;
namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	[XmlObjectInfo(XmlObjectBase.XmlElementGroupType.Sequence, XmlObjectBase.XmlElementType.Element, "tMXPCertAction", "", true, false)]
	public class TMXPCertAction : XmlCommonBase
	{
		protected string m_Guid;
		protected string m_Action;
		public TMXPCertAction ()
		{
			_elementName = "tMXPCertAction";
			Init();
		}
		public TMXPCertAction (string elementName)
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
			m_Action = "";
		}
		public override object Clone ()
		{
			TMXPCertAction tmp = new TMXPCertAction(_elementName);
			tmp.m_Guid = m_Guid;
			tmp.m_Action = m_Action;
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
		[AttributeInfoPrimitive("Action", "", Conversions.ConversionType.type_string, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1) ]
		public string Action
		{
			get { return m_Action; }
			set 
			{
				value = WhitespaceUtils.Preserve(value);
				m_Action = value;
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

		#region 7.0 Helpers

		/// <summary>
		/// Helper function.
		/// </summary>
		public ATGuid ATGuid {
			get {
				// If building an ATGuid from the text throws, the exception is swallowed and
				// EmptyGuid is returned instead.
				try {
					return new ATGuid(this.Guid);
				}
				catch { }
				return ATGuid.EmptyGuid();
			}
			set {
				this.Guid = value.ToString();
			}
		}

		#endregion

		#endregion
	} // End of the TMXPCertAction class
} // End of the CALBEREL.Atlas.Telephony.Config.MXP namespace
