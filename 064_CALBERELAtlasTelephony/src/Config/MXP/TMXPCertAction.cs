/*
 * Binds one action record to XML: a required Time attribute, a required Action attribute and an
 * optional Result attribute. Init supplies the empty default state for both constructors, and
 * Clone copies it field by field with a fresh copy of the date. Setting Result marks it present,
 * and reading it while absent throws LtInvalidStateException. IsValidResult switches that presence
 * on or off.
 */
using System;
using LiquidTechnologies.Runtime.Net35;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	[XmlObjectInfo(XmlObjectBase.XmlElementGroupType.None, XmlObjectBase.XmlElementType.Element, "tMXPCertAction", "", true, false)]
	public class TMXPCertAction: XmlCommonBase
	{
		protected XmlDateTime m_Time;
		protected string m_Action;
		/// <summary>
		/// False until Result is assigned; the serializer attribute on Result names IsValidResult
		/// as its presence test.
		/// </summary>
		protected bool m_IsValidResult;
		protected string m_Result;

		/// <summary>
		/// tMXPCertAction Constructor
		/// </summary>
		public TMXPCertAction()
		{
			_elementName = "tMXPCertAction";
			
			Init();
		}

		/// <summary>
		/// tMXPCertAction Constructor
		/// </summary>
		public TMXPCertAction(string elementName)
		{
			_elementName = elementName;
			Init();
		}

		protected override void Init()
		{
			Registration.iRegistrationIndicator = 0;
			m_Time = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
			m_Action = "";
			m_Result = "";
			m_IsValidResult = false;
		}

		/// <summary>
		/// Clone method
		/// </summary>
		public override Object Clone()
		{
			// Strings are immutable, so sharing them is enough; only the mutable date object needs
			// its own copy.
			TMXPCertAction clone = new TMXPCertAction(_elementName);
			clone.m_Time = (XmlDateTime)this.m_Time.Clone();
			clone.m_Action = this.m_Action;
			clone.m_Result = this.m_Result;
			clone.m_IsValidResult = this.m_IsValidResult;
			return clone;
		}

		protected override string TargetNamespace
		{ get { return "";} }

		/// <summary>
		/// Property Time
		/// </summary>
		[AttributeInfoPrimitive("Time", "", Conversions.ConversionType.DateTimeTypeBase, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public XmlDateTime Time
		{
			get
			{
				return m_Time;
			}
			set
			{
				// Copies the incoming value into the existing object and keeps its date type,
				// rather than storing the caller's instance.
				m_Time.SetDateTime(value, m_Time.Type);
			}
		}

		/// <summary>
		/// Property Action
		/// </summary>
		[AttributeInfoPrimitive("Action", "", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string Action
		{
			get
			{
				return m_Action;
			}
			set
			{
				// Applies the Preserve whitespace rule that the attribute on this property
				// declares.
				value = WhitespaceUtils.Preserve(value);
				m_Action = value;
			}
		}

		/// <summary>
		/// Property Result
		/// </summary>
		[AttributeInfoPrimitive("Result", "", "IsValidResult", Conversions.ConversionType.String, null, WhitespaceUtils.WhitespaceRule.Preserve, null, "", -1, -1, "", "", "", "", -1)]
		public string Result
		{
			get
			{
				if (!m_IsValidResult)
					throw new LtInvalidStateException("The Property Result is not valid. Set ResultValid = true");
				return m_Result;
			}
			set
			{
				value = WhitespaceUtils.Preserve(value);
				m_IsValidResult = true;
				m_Result = value;
			}
		}

		/// <summary>
		/// Property IsValidResult (Property Exists test for property Result)
		/// </summary>
		public bool IsValidResult
		{
			get
			{
				return m_IsValidResult;
			}
			set
			{
				if (value != m_IsValidResult)
				{
					// Assigning Result sets the flag to true as a side effect, so the flag is
					// written after it to hold the requested value. Turning the flag on therefore
					// yields an empty result, and turning it off leaves an empty stored string
					// that the getter refuses to return.
					Result = "";
					m_IsValidResult = value;
				}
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

		
		public DateTime ATTime
		{
			get
			{
				// There is no presence check because Time has no validity flag and is always
				// written.
				return Time.AsUtcDateTime;
			}
			set
			{
				Time = new XmlDateTime(value);
			}
		}

	}
}
