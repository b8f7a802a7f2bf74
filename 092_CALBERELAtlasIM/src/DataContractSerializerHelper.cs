/*
 * Turns objects into XML strings and back using DataContractSerializer. Both methods take an
 * optional serializer and otherwise build one for typeof(T), so a caller can pass a preconfigured
 * one (for example with known types) to read and write in the same way.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml;

namespace CALBEREL.Atlas.IM
{
    public static class DataContractSerializerHelper
    {
        public static string GetXml<T>(T a_obj, DataContractSerializer a_serializer = null)
        {
            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter))
                {
                    (a_serializer ?? new DataContractSerializer(typeof(T))).WriteObject(xmlWriter, a_obj);
                }
                
                // The string is read only after the XmlWriter's using block has closed, because
                // disposing the writer flushes any XML still buffered in it into the StringWriter.
                return stringWriter.ToString();
            }
        }

        public static T LoadFromXML<T>(string a_xml, DataContractSerializer a_serializer = null)
        {
            // A null input becomes an empty string so a StringReader can be built. Any XML format
            // error surfaces from ReadObject, and the result is cast to T.
            using (var stringReader = new StringReader(a_xml ?? ""))
            using (var xmlReader = XmlReader.Create(stringReader))
            {
                return (T)(a_serializer ?? new DataContractSerializer(typeof(T))).ReadObject(xmlReader);
            }
        }
    }
}
