using System;
using System.Text;
using System.Xml;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters.Soap;
using System.Runtime.Serialization;
using System.IO;
using System.Diagnostics;
using CALBEREL.Atlas.Cryptography;

namespace CALBEREL.Atlas.Serialisation
{
    //----------------------------------------------------------------------
    /// <summary>
    /// Dienstfunktionen für die Serialiserung zur Verfügung. Statische Klasse.
    /// </summary>
    //----------------------------------------------------------------------
    public class ATSerialisationServices
    {
        private ATSerialisationServices()
        {
        }
        /// <summary>
        /// Dient zur Serialisierung von Objekten im XML-Format
        /// </summary>
        /// <param name="a_obj">zu serialisierendes Objekt</param>
        /// <param name="a_ctx">Streaming Context</param>
        /// <returns>serialisierten Daten in einem Byte-Array</returns>
        public static byte[] ToSoapByteArray(object a_obj, StreamingContext a_ctx)
        {
            // ------------------- D E K L A R A T I O N S - P A R T -------------------
            // ------------------------- C O D E - P A R T -----------------------------
            MemoryStream l_sourceStream = null;
            try
            {
                l_sourceStream = new MemoryStream();
                SoapFormatter l_formatter = new SoapFormatter();
                l_formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                l_formatter.Context = a_ctx;
                l_formatter.Serialize(l_sourceStream, a_obj);
                if(l_sourceStream.Length <= 0)
                    return null;
                l_sourceStream.Close();
                byte[] l_byteArray = l_sourceStream.ToArray();
                return l_byteArray;
            }
            catch (Exception l_ex)
            {
                throw l_ex;
            }
            finally
            {
                if(null != l_sourceStream)
                    l_sourceStream.Close();
            }
        }

        /// <summary>
        /// Dient zur Serialisierung von Objekten im XML-Format
        /// </summary>
        /// <param name="a_obj">zu serialisierendes Objekt</param>
        /// <param name="a_ctx">Streaming Context</param>
        /// <returns>serialisierten Daten als String</returns>
        public static string ToSoapString(object a_obj, StreamingContext a_ctx)
        {
            // ------------------- D E K L A R A T I O N S - P A R T -------------------
            // ------------------------- C O D E - P A R T -----------------------------
            MemoryStream l_sourceStream = null;
            try
            {
                l_sourceStream = new MemoryStream();
                SoapFormatter l_formatter = new SoapFormatter();
                l_formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                l_formatter.Context = a_ctx;
                l_formatter.Serialize(l_sourceStream, a_obj);
                if(l_sourceStream.Length <= 0)
                    return "";
                l_sourceStream.Close();
                byte[] l_byteArray = l_sourceStream.ToArray();
                UTF8Encoding l_utf8 = new UTF8Encoding();
                string l_soapString = l_utf8.GetString(l_byteArray);
                
                return l_soapString;
            }
            catch (Exception l_ex)
            {
                throw l_ex;
            }
            finally
            {
                if(null != l_sourceStream)
                    l_sourceStream.Close();
            }
        }

        /// <summary>
        /// Dient zur Deserialisierung von Objekten im XML-Format
        /// </summary>
        /// <param name="a_soapString">serialisierten Objektdaten</param>
        /// <param name="a_ctx">Streaming Context für das Objekt</param>
        /// <returns>serialisiertes objekt</returns>
        public static object FromSoapString(string a_soapString, StreamingContext a_ctx)
        {
            // ------------------- D E K L A R A T I O N S - P A R T -------------------
            // ------------------------- C O D E - P A R T -----------------------------
            MemoryStream l_sourceStream = null;
            try
            {
                UTF8Encoding l_utf8 = new UTF8Encoding();
                byte[] l_byteArray = l_utf8.GetBytes(a_soapString);
                l_sourceStream = new MemoryStream(l_byteArray);
                SoapFormatter l_formatter = new SoapFormatter();
                l_formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                l_formatter.Context = a_ctx;
                l_formatter.Binder = new ATVersionSetterBinder();
                object l_serializedObject = l_formatter.Deserialize(l_sourceStream);
                return l_serializedObject;
            }
            catch (Exception l_ex)
            {
                throw l_ex;
            }
            finally
            {
                if(null != l_sourceStream)
                    l_sourceStream.Close();
            }
        }

        /// <summary>
        /// Param: 
        /// a_obj: Object to serialize
        /// Returns: binary serialized data in a base64 format.
        /// </summary>
        public static string ToBinaryString(object a_obj, StreamingContext a_ctx = default(StreamingContext))
        {
            // ------------------- D E K L A R A T I O N S - P A R T -------------------
            // ------------------------- C O D E - P A R T -----------------------------
            MemoryStream l_sourceStream = null;
            try
            {
                l_sourceStream = new MemoryStream();
                BinaryFormatter l_formatter = new BinaryFormatter();
                l_formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                l_formatter.Context = a_ctx;
                l_formatter.Serialize(l_sourceStream, a_obj);
                if(l_sourceStream.Length <= 0)
                    return "";
                l_sourceStream.Close();
                byte[] l_byteArray = l_sourceStream.ToArray();
                byte[] l_base64ByteArray;
                ATCryptographyBaseServices.ToBase64(l_byteArray, out l_base64ByteArray);

                System.Text.ASCIIEncoding l_ascii = new System.Text.ASCIIEncoding();
                string l_binaryString = l_ascii.GetString(l_base64ByteArray);

                return l_binaryString;
            }
            catch (Exception l_ex)
            {
                throw l_ex;
            }
            finally
            {
                if(null != l_sourceStream)
                    l_sourceStream.Close();
            }
        }

        /// <summary>
        /// Param: 
        /// a_soapBytes: serialized data in a soap format.
        /// Returns: Deserialized object.
        /// </summary>
        public static object FromSoapByteArray(byte[] a_soapBytes, StreamingContext a_ctx)
        {
            // ------------------- D E K L A R A T I O N S - P A R T -------------------
            // ------------------------- C O D E - P A R T -----------------------------
            MemoryStream l_sourceStream = null;
            try
            {
                l_sourceStream = new MemoryStream(a_soapBytes);
                SoapFormatter l_formatter = new SoapFormatter();
                l_formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                l_formatter.Context = a_ctx;
                l_formatter.Binder = new ATVersionSetterBinder();
                object l_serializedObject = l_formatter.Deserialize(l_sourceStream);
                return l_serializedObject;
            }
            catch (Exception l_ex)
            {
                throw l_ex;
            }
            finally
            {
                if(null != l_sourceStream)
                    l_sourceStream.Close();
            }
        }

        /// <summary>
        /// Param: 
        /// a_binaryString: binary serialized data in a base64  format.
        /// a_binder: binds the types the data may hold; ATVersionSetterBinder when null.
        /// Returns: Deserialized object.
        /// </summary>
        public static object FromBinaryString(string a_binaryString, StreamingContext a_ctx = default(StreamingContext), SerializationBinder a_binder = null)
        {
            // ------------------- D E K L A R A T I O N S - P A R T -------------------
            // ------------------------- C O D E - P A R T -----------------------------
            MemoryStream l_sourceStream = null;
            try
            {
                System.Text.ASCIIEncoding l_ascii = new System.Text.ASCIIEncoding();
                byte[]  l_byteArray = l_ascii.GetBytes(a_binaryString);
                byte[]  l_base64ByteArray;
                ATCryptographyBaseServices.FromBase64(l_byteArray, out l_base64ByteArray);

                l_sourceStream = new MemoryStream(l_base64ByteArray);
                BinaryFormatter l_formatter = new BinaryFormatter();
                l_formatter.AssemblyFormat = System.Runtime.Serialization.Formatters.FormatterAssemblyStyle.Simple;
                l_formatter.Context = a_ctx;
                l_formatter.Binder = a_binder ?? new ATVersionSetterBinder();
                object l_serializedObject = l_formatter.Deserialize(l_sourceStream);

                return l_serializedObject;
            }
            catch (Exception l_ex)
            {
                throw l_ex;
            }
            finally
            {
                if(null != l_sourceStream)
                    l_sourceStream.Close();
            }
        }

        /// <summary>
        /// Checks object to serialize, deserialize and serialize again.
        /// Exceptions are written in the logfile
        /// Only implemented for the debugversion.
        /// </summary>
        [Conditional("DEBUG")]
        public static void CheckSerializationAndDeserialization(object a_objectToCheck)
        {
            try
            {
                byte[] l_byteArray = ToByteArray(a_objectToCheck);
                FromByteArray<object>(l_byteArray, true);
            }
            catch (Exception l_ex)
            {
                AtlasCltLog.Connection.ERROR(l_ex);
            }
        }

        /// <summary>
        /// Deserializes an object which was serialized with BinaryFormatter to a
        /// byte-array.
        /// Keep in mind that you should use the same SerializationBinder as used in the
        /// class ATExtendedSerializationBinder.
        /// </summary>
        public static T FromByteArray<T>(byte[] a_byteArray, bool a_throwException = false)
        {
            T l_deserializedObject = default(T);
            try
            {
                if ((null != a_byteArray)
                    && (0 < a_byteArray.Length))
                {
                    using (MemoryStream l_serializationStream = new MemoryStream(a_byteArray))
                    {
                        BinaryFormatter l_binaryFormatter = new BinaryFormatter();
                        l_binaryFormatter.Binder = new ATVersionSetterBinder();
                        l_deserializedObject = (T)l_binaryFormatter.Deserialize(l_serializationStream);
                    }
                }
            }
            catch (Exception)
            {
                if (a_throwException)
                    throw;
            }
            return l_deserializedObject;
        }

        /// <summary>
        /// Serializes a given object to a byte array using a BinaryFormatter
        /// </summary>
        public static byte[] ToByteArray(object a_object)
        {
            if ((null == a_object))
                return null;

            byte[] l_byteArray;
            using (MemoryStream l_serializationStream = new MemoryStream())
            {
                BinaryFormatter l_binaryFormatter = new BinaryFormatter();
                l_binaryFormatter.Serialize(l_serializationStream, a_object);
                l_binaryFormatter.Binder = new ATVersionSetterBinder();
                l_byteArray = l_serializationStream.ToArray();
            }
            return l_byteArray;
        }

        /// <summary>
        /// Serializes a data contract to Xml
        /// </summary>
        public static string SerializeDataContractAsXml(object a_dataContract)
        {
            using (MemoryStream l_memoryStream = new MemoryStream())
            {
                DataContractSerializer l_dataContractSerializer = new DataContractSerializer(a_dataContract.GetType());
                l_dataContractSerializer.WriteObject(l_memoryStream, a_dataContract);
                return DataContractSerializationEncoding.GetString(l_memoryStream.ToArray());
            }
        }

        /// <summary>
        /// Deserializes a data contract from Xml
        /// </summary>
        public static object DeserializeDataContractFromXml(string a_xml, Type a_targetType)
        {
            using (MemoryStream l_memoryStream = new MemoryStream(DataContractSerializationEncoding.GetBytes(a_xml)))
            {
                XmlDictionaryReader l_reader = XmlDictionaryReader.CreateTextReader(l_memoryStream, DataContractSerializationEncoding, XmlDictionaryReaderQuotas.Max, null);
                DataContractSerializer l_dataContractSerializer = new DataContractSerializer(a_targetType);
                return l_dataContractSerializer.ReadObject(l_reader);
            }
        }

        private static readonly Encoding DataContractSerializationEncoding = Encoding.UTF8;
    }
}
