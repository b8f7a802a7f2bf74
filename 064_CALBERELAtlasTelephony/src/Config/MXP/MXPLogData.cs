/*
 * Holds a log document for XML binding: an optional LogStart timestamp attribute and a repeated LI
 * list of TMXPLogItem children. Init sets up the empty default state that both constructors share.
 * LogStart stays absent until it is set, and m_IsValidLogStart tracks whether it is present.
 * ATLogStart gives callers a plain DateTime that is DateTime.MinValue, rather than an exception,
 * when the timestamp is absent.
 */
using System;
using LiquidTechnologies.Runtime.Net35;
using CALBEREL.Atlas;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	[XmlObjectInfo(XmlObjectBase.XmlElementGroupType.None, XmlObjectBase.XmlElementType.Element, "MXPLogData", "", true, false)]
	public class MXPLogData: XmlCommonBase
	{
		/// <summary>
		/// True only when LogStart holds a value to write; the LogStart getter throws while it is
		/// false.
		/// </summary>
		protected bool m_IsValidLogStart;
		protected XmlDateTime m_LogStart;
		protected XmlObjectCollection<TMXPLogItem> m_LI;

		/// <summary>
		/// MXPLogData Constructor
		/// </summary>
		public MXPLogData()
		{
			_elementName = "MXPLogData";
			
			Init();
		}

		/// <summary>
		/// MXPLogData Constructor
		/// </summary>
		public MXPLogData(string elementName)
		{
			_elementName = elementName;
			Init();
		}

		protected override void Init()
		{
			Registration.iRegistrationIndicator = 0;
			m_LogStart = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
			m_IsValidLogStart = false;
			m_LI = new XmlObjectCollection<TMXPLogItem>("LI","", 0, -1,false);
		}

		/// <summary>
		/// Clone method
		/// </summary>
		public override Object Clone()
		{
			// The clone keeps this instance's element name, and it gets its own copy of the date
			// and of every list item, so it shares no mutable object with the source.
			MXPLogData clone = new MXPLogData(_elementName);
			clone.m_LogStart = (XmlDateTime)this.m_LogStart.Clone();
			clone.m_IsValidLogStart = this.m_IsValidLogStart;
			foreach (TMXPLogItem obj in m_LI)
				clone.m_LI.Add((TMXPLogItem) obj.Clone());
			return clone;
		}

		protected override string TargetNamespace
		{ get { return "";} }

		/// <summary>
		/// Property LogStart
		/// </summary>
		[AttributeInfoPrimitive("LogStart", "", "IsValidLogStart", Conversions.ConversionType.DateTimeTypeBase, null, WhitespaceUtils.WhitespaceRule.Collapse, null, "", -1, -1, "", "", "", "", -1)]
		public XmlDateTime LogStart
		{
			get
			{
				if (!m_IsValidLogStart)
					throw new LtInvalidStateException("The Property LogStart is not valid. Set LogStartValid = true");
				return m_LogStart;
			}
			set
			{
				m_IsValidLogStart = true;
				m_LogStart.SetDateTime(value, m_LogStart.Type);
			}
		}

		/// <summary>
		/// Property IsValidLogStart (Property Exists test for property LogStart)
		/// </summary>
		public bool IsValidLogStart
		{
			get
			{
				return m_IsValidLogStart;
			}
			set
			{
				if (value != m_IsValidLogStart)
				{
					// Assigning through the LogStart setter resets the date but also forces the
					// flag to true, so the next line must run afterwards to leave the flag at the
					// requested value.
					LogStart = new XmlDateTime(XmlDateTime.DateType.XmlDateType_DateTime);
					m_IsValidLogStart = value;
				}
			}
		}

		/// <summary>
		/// Property LogItems
		/// </summary>
		[ElementInfoSeqClsCol("LI", "", XmlObjectBase.XmlElementType.Element)]
		public XmlObjectCollection<TMXPLogItem> LogItems
		{
			get
			{
				return m_LI;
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

		
		public DateTime ATLogStart
		{
			get
			{
				// Checking the flag first avoids the LtInvalidStateException that the LogStart
				// getter throws while the value is absent.
				if (!IsValidLogStart)
					return DateTime.MinValue;
				return LogStart.AsUtcDateTime;
			}
			set
			{
				LogStart = new XmlDateTime(value);
			}
		}

	}
}
