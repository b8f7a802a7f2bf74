using System;
using System.IO;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.Connection.Serialization
{
    /// <summary>
    /// Writes objects to and reads them from a stream as XML (XmlSerializer).
    /// </summary>
    public static class ATSerialFactory
    {
        /// <summary>False when the object cannot be written.</summary>
        public static bool XmlSerialize(Stream a_stream, object a_object)
        {
            if (a_stream == null || a_object == null)
                return false;
            try
            {
                new XmlSerializer(a_object.GetType()).Serialize(a_stream, a_object);
                return true;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }

        public static object XmlDeserialize(Stream a_stream, Type a_type)
        {
            return new XmlSerializer(a_type).Deserialize(a_stream);
        }
    }
}
