/*
 * Adds compressed byte-array forms to MXPCertData and MXPLogData. Each subclass deserializes
 * itself from gzip bytes through ATSerialFactory and serializes itself back to gzip bytes.
 */
using System.Xml.Serialization;
using System.IO;
using System.IO.Compression;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.Serialization;

namespace CALBEREL.Atlas.Telephony.Config.Serialization
{
    public class XmlSerializerMXPCertData : CALBEREL.Atlas.Telephony.Config.MXP.MXPCertData
    {
        public static XmlSerializerMXPCertData FromBase64String(byte[] a_data)
        {
            using (MemoryStream ms = new MemoryStream(a_data)) {
                GZipStream zipped = new GZipStream(ms, CompressionMode.Decompress);
                // Returns whatever ATSerialFactory.XmlDeserialize yields, cast to this subclass;
                // the memory stream is disposed on return.
                return (XmlSerializerMXPCertData)ATSerialFactory.XmlDeserialize(zipped, typeof(XmlSerializerMXPCertData));
            }
        } // FromBase64String()

        public byte[] ToBase64String()
        {
            using (MemoryStream ms = new MemoryStream()) {
                // leaveOpen keeps the MemoryStream usable after zipped.Close. That call writes the
                // gzip footer, so it must come before ToArray.
                GZipStream zipped = new GZipStream(ms, CompressionMode.Compress, true);
                if (!ATSerialFactory.XmlSerialize(zipped, this)) {
                    // When XmlSerialize returns false, this returns null instead of bytes, so
                    // callers must handle null.
                    return null;
                }
                zipped.Close();
                return ms.ToArray();
            }
        } // ToBase64String()
    }



    public class XmlSerializerMXPLogData: CALBEREL.Atlas.Telephony.Config.MXP.MXPLogData
    {
        public static XmlSerializerMXPLogData FromBase64String(byte[] a_data) {
            using (MemoryStream ms = new MemoryStream(a_data)) {
                GZipStream zipped = new GZipStream(ms, CompressionMode.Decompress);
                return (XmlSerializerMXPLogData)ATSerialFactory.XmlDeserialize(zipped, typeof(XmlSerializerMXPLogData));
            }
        } // FromBase64String()

        public byte[] ToBase64String() {
            using (MemoryStream ms = new MemoryStream()) {
                GZipStream zipped = new GZipStream(ms, CompressionMode.Compress, true);
                // This follows the same failure rule as the certificate data: it returns null when
                // serialization reports false.
                if (!ATSerialFactory.XmlSerialize(zipped, this)) {
                    return null;
                }
                zipped.Close();
                return ms.ToArray();
            }
        } // ToBase64String()
    } 
}
