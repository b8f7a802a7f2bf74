// Stand-in for the LiquidTechnologies XML data binding runtime (LiquidTechnologies.Runtime.Net35, not served):
// the collection bases of the generated classes. XmlCollection<T> holds child element objects and reads them
// from XML; the other three are only derived from by 064 and hold their items.
using System;
using System.Collections.Generic;
using System.Xml;

namespace LiquidTechnologies.Runtime.Net35
{
    internal interface IXmlObjectCollection
    {
        void AddFromXml(XmlElement element, XmlSerializationContext context);
    }

    public class XmlCollection<T> : List<T>, IXmlObjectCollection where T : XmlObjectBase, new()
    {
        protected XmlCollection(string elementName, string targetNamespace, int minOccurs, int maxOccurs, bool isPseudoElement)
        {
        }

        void IXmlObjectCollection.AddFromXml(XmlElement element, XmlSerializationContext context)
        {
            var item = new T();
            item.FromXmlElement(element, context);
            XmlObjectBase.SetElementName(item, element.LocalName);
            Add(item);
        }
    }

    public class XmlAbstractCollection<T> : List<T> where T : XmlObjectInterface
    {
        protected XmlAbstractCollection(string elementName, string targetNamespace, int minOccurs, int maxOccurs, Type classFactoryType, string createObjectMethod)
        {
        }
    }

    public class XmlEnumCollection<T> : List<T>
    {
        protected XmlEnumCollection(string elementName, string targetNamespace, int minOccurs, int maxOccurs, Type enumClass, string fromStringMethod, string toStringMethod)
        {
        }
    }

    public class XmlTypeCollection<T> : List<T>
    {
        protected XmlTypeCollection(string elementName, string targetNamespace, Conversions.ConversionType dataType, int minOccurs, int maxOccurs, string formatOverride, WhitespaceUtils.WhitespaceRule whitespaceRule, PrimitiveRestrictions primitiveValues)
        {
        }
    }
}
