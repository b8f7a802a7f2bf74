/*
 * Turns MXP XML text, files, streams or elements into the matching generated object. The string,
 * file and stream overloads load an XmlDocument and pass its root element to FromXmlElement.
 * FromXmlElement picks a class by name, creates it and lets it read its own content. The
 * one-argument overloads use XmlSerializationContext.Default.
 */
using LiquidTechnologies.Runtime.Net35;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	public class ClassFactory : ClassFactoryBase
	{
		public static XmlObjectBase FromXml(string xmlIn)
		{
			return FromXml(xmlIn, XmlSerializationContext.Default);
		}
		public static XmlObjectBase FromXml(string xmlIn, XmlSerializationContext context)
		{
			System.Xml.XmlDocument loadedDoc;
				loadedDoc = new XmlDocument();
				// Without a resolver, the document's external entities and DTDs are not fetched.
				// Whitespace is kept to match the Preserve rule on the string attributes.
				loadedDoc.XmlResolver = null;
				loadedDoc.PreserveWhitespace = true;
				loadedDoc.LoadXml(xmlIn);
				return FromXmlElement(loadedDoc.DocumentElement, context);
			
}


		public static XmlObjectBase FromXmlFile(string FileName)
		{
			return FromXmlFile(FileName, XmlSerializationContext.Default);
		}
		public static XmlObjectBase FromXmlFile(string FileName, XmlSerializationContext context)
		{
			// The file is opened read-only and can be shared by other readers. It is closed once
			// parsing returns or throws.
			using(System.IO.Stream xmlIn = new System.IO.FileStream(FileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
			{
				return FromXmlStream(xmlIn, context);
			}	
		}
		
		public static XmlObjectBase FromXmlStream(Stream stream)
		{
			 return FromXmlStream(stream, XmlSerializationContext.Default);
		}
		public static XmlObjectBase FromXmlStream(Stream stream, XmlSerializationContext context)
		{
			System.Xml.XmlDocument loadedDoc;
			loadedDoc = new XmlDocument();
			loadedDoc.XmlResolver = null;
			loadedDoc.PreserveWhitespace = true;
			loadedDoc.Load(stream);
			return FromXmlElement(loadedDoc.DocumentElement, context);
		}

		public static XmlObjectBase FromXmlElement(XmlElement xmlParent)
		{
			return FromXmlElement(xmlParent, XmlSerializationContext.Default);
		}
		public static XmlObjectBase FromXmlElement(XmlElement xmlParent, XmlSerializationContext context)
		{
			XmlObjectBase pObj = null;
			string elementName;
			string elementNamespaceURI;
						
			// When GetElementType yields a type name for the element, that name and its namespace
			// choose the class; otherwise the element's own local name and namespace do. Example:
			// <tMXPLogItem> without a type name gives TMXPLogItem.
			if (GetElementType(xmlParent) == "")
			{
				elementName = xmlParent.LocalName;
				elementNamespaceURI = xmlParent.NamespaceURI;
			}
			else
			{
				elementName = GetElementType(xmlParent);
				elementNamespaceURI = GetElementTypeNamespaceUri(xmlParent);
			}
			if (elementName == null || elementName == string.Empty)
			{
				throw new LtInvalidParamException("The element to load has no name");
			}

			// Only the five names below are known, and only in the empty namespace. Any other
			// name, or a known name in another namespace, throws LtException before any object is
			// filled.
			if ((elementName == "MXPCertData") && (elementNamespaceURI == "")){
				pObj = (new MXPCertData());
			}
			else if ((elementName == "MXPLogData") && (elementNamespaceURI == "")){
				pObj = (new MXPLogData());
			}
			else if ((elementName == "tMXPCertAction") && (elementNamespaceURI == "")){
				pObj = (new TMXPCertAction());
			}
			else if ((elementName == "tMXPCertItem") && (elementNamespaceURI == "")){
				pObj = (new TMXPCertItem());
			}
			else if ((elementName == "tMXPLogItem") && (elementNamespaceURI == "")){
				pObj = (new TMXPLogItem());
			}
			else{
				throw new LtException(string.Format("Failed load the element {0}:{1}. No appropriate class exists to load the data into. Ensure that the XML document complies with the schema.", xmlParent.Name, xmlParent.NamespaceURI));
			}
			
			pObj.FromXmlElement(xmlParent, context);
			return pObj;
		}

	}
}
