// Stand-in for the LiquidTechnologies XML data binding runtime (LiquidTechnologies.Runtime.Net35, not served):
// the base classes of the generated classes. An object is one XML element named by _elementName: the properties
// marked AttributeInfoPrimitive are its attributes (an optional one is left out while its "IsValid" property is
// false), those marked ElementInfoSeqCls* its child elements, in declaration order. Writing and reading go through
// System.Xml; reading first resets the object with Init(). XmlSerializer and DataContractSerializer write and read
// these objects through the same code (IXmlSerializable). Register and NoBanner are kept and have no effect.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace LiquidTechnologies.Runtime.Net35
{
    public interface XmlObjectInterface
    {
    }

    public enum EOLType
    {
        CRLF,
        LF,
    }

    public enum SchemaType
    {
        XSD,
    }

    public class XmlSerializationContext
    {
        public static XmlSerializationContext Default { get; } = new XmlSerializationContext();

        public SchemaType SchemaType { get; set; }
    }

    public class LtException : Exception
    {
        public LtException(string message) : base(message)
        {
        }
    }

    public class LtInvalidParamException : LtException
    {
        public LtInvalidParamException(string message) : base(message)
        {
        }
    }

    public class LtInvalidStateException : LtException
    {
        public LtInvalidStateException(string message) : base(message)
        {
        }
    }

    public abstract class XmlObjectBase : XmlObjectInterface, ICloneable, IXmlSerializable
    {
        public enum XmlElementGroupType
        {
            None,
            Sequence,
            XmlElementGroupTypeNone = None,
        }

        public enum XmlElementType
        {
            Element,
            XmlElementTypeLocal = Element,
        }

        private class Member
        {
            public PropertyInfo Property;
            public PropertyInfo IsValid;
            public string Name;
            public string Namespace;
            public WhitespaceUtils.WhitespaceRule WhitespaceRule;
            public bool IsAttribute;
            public Type ClassType;
        }

        private static readonly ConcurrentDictionary<Type, Member[]> s_members = new ConcurrentDictionary<Type, Member[]>();

        protected string _elementName;

        public static bool NoBanner { get; set; }

        /// <summary>
        /// Takes the runtime's registration data; the stand-in keeps nothing and checks nothing.
        /// </summary>
        public static void Register(string licensee, string schemaName, string key)
        {
        }

        protected abstract void Init();

        public abstract object Clone();

        protected abstract string TargetNamespace { get; }

        public abstract string Namespace { get; }

        public abstract XmlObjectBase GetBase();

        protected internal static void SetElementName(XmlObjectBase obj, string elementName)
        {
            obj._elementName = elementName;
        }

        public void ToXmlStream(Stream stream, bool includeDocHeader, Formatting formatting, Encoding encoding, EOLType eolType)
        {
            var settings = new XmlWriterSettings
            {
                // No byte order mark, so the text decodes back without one.
                Encoding = encoding is UTF8Encoding ? new UTF8Encoding(false) : encoding,
                OmitXmlDeclaration = !includeDocHeader,
                Indent = formatting == Formatting.Indented,
                NewLineChars = eolType == EOLType.LF ? "\n" : "\r\n",
                CloseOutput = false,
            };
            using (var writer = XmlWriter.Create(stream, settings))
            {
                WriteElement(writer, _elementName);
            }
        }

        public void FromXml(string xmlIn)
        {
            var doc = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            doc.LoadXml(xmlIn);
            FromXmlElement(doc.DocumentElement, XmlSerializationContext.Default);
        }

        public void FromXmlElement(XmlElement xmlParent, XmlSerializationContext context)
        {
            Init();
            foreach (var member in GetMembers(GetType()))
            {
                if (member.IsAttribute)
                {
                    var attribute = xmlParent.GetAttributeNode(member.Name, member.Namespace);
                    if (attribute != null)
                        member.Property.SetValue(this, FromText(attribute.Value, member.Property.PropertyType, member.WhitespaceRule));
                    continue;
                }

                var children = xmlParent.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == member.Name && e.NamespaceURI == member.Namespace);
                if (member.ClassType == null)
                {
                    var collection = (IXmlObjectCollection)member.Property.GetValue(this);
                    foreach (var child in children)
                        collection.AddFromXml(child, context);
                }
                else
                {
                    var child = children.FirstOrDefault();
                    if (child != null)
                    {
                        var obj = (XmlObjectBase)Activator.CreateInstance(member.ClassType);
                        obj.FromXmlElement(child, context);
                        member.Property.SetValue(this, obj);
                    }
                }
            }
        }

        internal void WriteElement(XmlWriter writer, string elementName)
        {
            writer.WriteStartElement(elementName, Namespace ?? "");
            WriteContent(writer);
            writer.WriteEndElement();
        }

        private void WriteContent(XmlWriter writer)
        {
            var members = GetMembers(GetType());
            foreach (var member in members.Where(m => m.IsAttribute))
            {
                if (member.IsValid != null && !(bool)member.IsValid.GetValue(this))
                    continue;
                var value = member.Property.GetValue(this);
                if (value != null)
                    writer.WriteAttributeString(member.Name, member.Namespace, ToText(value));
            }

            foreach (var member in members.Where(m => !m.IsAttribute))
            {
                var value = member.Property.GetValue(this);
                if (value is XmlObjectBase obj)
                    obj.WriteElement(writer, member.Name);
                else if (value is IEnumerable items)
                    foreach (XmlObjectBase item in items)
                        item.WriteElement(writer, member.Name);
            }
        }

        private static string ToText(object value)
        {
            switch (value)
            {
                case string s:
                    return s;
                case bool b:
                    return XmlConvert.ToString(b);
                default:
                    return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        private static object FromText(string text, Type type, WhitespaceUtils.WhitespaceRule rule)
        {
            text = WhitespaceUtils.Apply(text, rule);
            if (type == typeof(string))
                return text;
            if (type == typeof(XmlDateTime))
                return XmlDateTime.Parse(text);
            if (type == typeof(bool))
                return XmlConvert.ToBoolean(text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The described properties of a type, base class first, each class in declaration order.
        /// </summary>
        private static Member[] GetMembers(Type type)
        {
            return s_members.GetOrAdd(type, t =>
            {
                var types = new List<Type>();
                for (var x = t; x != null && x != typeof(object); x = x.BaseType)
                    types.Insert(0, x);

                var members = new List<Member>();
                foreach (var declaring in types)
                {
                    foreach (var property in declaring.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).OrderBy(p => p.MetadataToken))
                    {
                        var attributeInfo = property.GetCustomAttribute<AttributeInfoPrimitiveAttribute>();
                        var collectionInfo = property.GetCustomAttribute<ElementInfoSeqClsColAttribute>();
                        var optionalInfo = property.GetCustomAttribute<ElementInfoSeqClsOptAttribute>();
                        if (attributeInfo != null)
                        {
                            members.Add(new Member
                            {
                                Property = property,
                                IsValid = attributeInfo.IsValidProperty == null ? null : declaring.GetProperty(attributeInfo.IsValidProperty),
                                Name = attributeInfo.Name,
                                Namespace = attributeInfo.Namespace,
                                WhitespaceRule = attributeInfo.WhitespaceRule,
                                IsAttribute = true,
                            });
                        }
                        else if (collectionInfo != null)
                        {
                            members.Add(new Member { Property = property, Name = collectionInfo.Name, Namespace = collectionInfo.Namespace });
                        }
                        else if (optionalInfo != null)
                        {
                            members.Add(new Member { Property = property, Name = optionalInfo.Name, Namespace = optionalInfo.Namespace, ClassType = optionalInfo.ClassType });
                        }
                    }
                }
                return members.ToArray();
            });
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            var doc = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            FromXmlElement((XmlElement)doc.ReadNode(reader), XmlSerializationContext.Default);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            WriteContent(writer);
        }
    }

    public abstract class XmlGeneratedClass : XmlObjectBase
    {
    }

    public abstract class ClassFactoryBase
    {
        /// <summary>
        /// The local name of the element's xsi:type, or "" when it has none.
        /// </summary>
        protected static string GetElementType(XmlElement element)
        {
            var type = element.GetAttribute("type", XmlSchema.InstanceNamespace);
            int colon = type.IndexOf(':');
            return colon < 0 ? type : type.Substring(colon + 1);
        }

        /// <summary>
        /// The namespace URI of the element's xsi:type.
        /// </summary>
        protected static string GetElementTypeNamespaceUri(XmlElement element)
        {
            var type = element.GetAttribute("type", XmlSchema.InstanceNamespace);
            int colon = type.IndexOf(':');
            return element.GetNamespaceOfPrefix(colon < 0 ? "" : type.Substring(0, colon));
        }
    }
}
