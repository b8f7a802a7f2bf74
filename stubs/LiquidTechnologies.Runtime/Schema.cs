// Stand-in for the LiquidTechnologies XML data binding runtime (LiquidTechnologies.Runtime.Net35, not served):
// the attributes with which the generated classes describe their XML, and the value types they use.
// AttributeInfoPrimitive marks a property written as an XML attribute (with the name of its "IsValid" property
// when the attribute is optional); ElementInfoSeqClsCol marks a collection of child elements and
// ElementInfoSeqClsOpt an optional child element. XmlObjectBase reads these by reflection.
using System;
using System.Text.RegularExpressions;
using System.Xml;

namespace LiquidTechnologies.Runtime.Net35
{
    [AttributeUsage(AttributeTargets.Class)]
    public class XmlObjectInfoAttribute : Attribute
    {
        public XmlObjectInfoAttribute(XmlObjectBase.XmlElementGroupType groupType, XmlObjectBase.XmlElementType elementType, string elementName, string targetNamespace, bool isElement, bool isAbstract)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class AttributeInfoPrimitiveAttribute : Attribute
    {
        public AttributeInfoPrimitiveAttribute(string name, string ns, Conversions.ConversionType type, string formatOverride, WhitespaceUtils.WhitespaceRule whitespaceRule, string defaultValue, string pattern, int minLength, int maxLength, string minInclusive, string maxInclusive, string minExclusive, string maxExclusive, int totalDigits)
            : this(name, ns, null, type, formatOverride, whitespaceRule, defaultValue, pattern, minLength, maxLength, minInclusive, maxInclusive, minExclusive, maxExclusive, totalDigits)
        {
        }

        public AttributeInfoPrimitiveAttribute(string name, string ns, string isValidProperty, Conversions.ConversionType type, string formatOverride, WhitespaceUtils.WhitespaceRule whitespaceRule, string defaultValue, string pattern, int minLength, int maxLength, string minInclusive, string maxInclusive, string minExclusive, string maxExclusive, int totalDigits)
        {
            Name = name;
            Namespace = ns ?? "";
            IsValidProperty = isValidProperty;
            WhitespaceRule = whitespaceRule;
        }

        internal string Name { get; }
        internal string Namespace { get; }
        internal string IsValidProperty { get; }
        internal WhitespaceUtils.WhitespaceRule WhitespaceRule { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ElementInfoSeqClsColAttribute : Attribute
    {
        public ElementInfoSeqClsColAttribute(string name, string ns, XmlObjectBase.XmlElementType elementType)
        {
            Name = name;
            Namespace = ns ?? "";
        }

        internal string Name { get; }
        internal string Namespace { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class ElementInfoSeqClsOptAttribute : Attribute
    {
        public ElementInfoSeqClsOptAttribute(string name, string ns, XmlObjectBase.XmlElementType elementType, Type classType)
        {
            Name = name;
            Namespace = ns ?? "";
            ClassType = classType;
        }

        internal string Name { get; }
        internal string Namespace { get; }
        internal Type ClassType { get; }
    }

    /// <summary>
    /// Restrictions of a simple type (length, pattern, ranges); held only.
    /// </summary>
    public class PrimitiveRestrictions
    {
    }

    public static class Conversions
    {
        /// <summary>
        /// The schema data type of a value. Values are written and read by the CLR type of the property.
        /// </summary>
        public enum ConversionType
        {
            String,
            Integer,
            DateTimeTypeBase,
            type_i8,
            type_string = String,
            type_i4 = Integer,
            CONV_INT = Integer,
            type_dateTime = DateTimeTypeBase,
        }

        public static int i4FromString(string value, WhitespaceUtils.WhitespaceRule whitespaceRule)
        {
            return XmlConvert.ToInt32(WhitespaceUtils.Apply(value, whitespaceRule));
        }

        public static long i8FromString(string value, WhitespaceUtils.WhitespaceRule whitespaceRule)
        {
            return XmlConvert.ToInt64(WhitespaceUtils.Apply(value, whitespaceRule));
        }
    }

    public static class WhitespaceUtils
    {
        public enum WhitespaceRule
        {
            Preserve,
            Collapse,
            WS_Collapse = Collapse,
        }

        public static string Preserve(string value)
        {
            return value;
        }

        internal static string Apply(string value, WhitespaceRule rule)
        {
            if (value == null || rule == WhitespaceRule.Preserve)
                return value;
            return Regex.Replace(value, @"[\t\r\n ]+", " ").Trim();
        }
    }

    /// <summary>
    /// An xs:dateTime value. An instance made from a type only holds DateTime.MinValue.
    /// </summary>
    public class XmlDateTime : ICloneable
    {
        public enum DateType
        {
            XmlDateType_DateTime,
            DateTime = XmlDateType_DateTime,
        }

        private System.DateTime m_value;

        public XmlDateTime(DateType type)
        {
            Type = type;
            m_value = System.DateTime.MinValue;
        }

        public XmlDateTime(System.DateTime value)
        {
            Type = DateType.XmlDateType_DateTime;
            m_value = value;
        }

        public DateType Type { get; private set; }

        /// <summary>
        /// The value in UTC; a value without a zone counts as UTC.
        /// </summary>
        public System.DateTime AsUtcDateTime
        {
            get
            {
                switch (m_value.Kind)
                {
                    case DateTimeKind.Local:
                        return m_value.ToUniversalTime();
                    case DateTimeKind.Unspecified:
                        return System.DateTime.SpecifyKind(m_value, DateTimeKind.Utc);
                    default:
                        return m_value;
                }
            }
        }

        public void SetDateTime(XmlDateTime value, DateType type)
        {
            m_value = value.m_value;
            Type = type;
        }

        public object Clone()
        {
            return new XmlDateTime(m_value) { Type = Type };
        }

        public override string ToString()
        {
            return XmlConvert.ToString(m_value, XmlDateTimeSerializationMode.RoundtripKind);
        }

        internal static XmlDateTime Parse(string text)
        {
            return new XmlDateTime(XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind));
        }
    }
}
