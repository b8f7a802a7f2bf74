using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Serialization;

namespace CALBEREL.Atlas.License
{
    /// <summary>A collection of strongly-typed <see cref="ATLicenseProduct" /> elements.</summary>
    [CollectionDataContract]
    [KnownType(typeof(ATLicenseProduct))]
    public class ATLicenseProductList : List<ATLicenseProduct>
    {
        /// <summary>Initializes a new instance of the <see cref="ATLicenseProductList" /> class that is empty.</summary>
        public ATLicenseProductList()
        {
        }


        /// <summary>Initializes a new instance of the <see cref="ATLicenseProductList" /> class that contains elements copied from the specified collection.</summary>
        /// <param name="collection">The collection whose elements are copied to the new list.</param>
        public ATLicenseProductList(IEnumerable<ATLicenseProduct> collection)
            : base(collection)
        {
        }


        /// <summary>Initializes a new instance of the <see cref="ATLicenseProductList" /> class that is empty and has the specified initial capacity.</summary>
        /// <param name="capacity">The number of elements that the new list can initially store.</param>
        public ATLicenseProductList(int capacity)
            : base(capacity)
        {
        }


        /// <summary>Deserializes the object from an XML string.</summary>
        public static ATLicenseProductList FromXml(string xml)
        {
            // Malformed XML, or a root that does not match this type, makes Deserialize throw
            // InvalidOperationException instead of returning null.
            XmlSerializer awsSerializer = new XmlSerializer(typeof(ATLicenseProductList));
            using (MemoryStream stream = new MemoryStream((Encoding.UTF8.GetBytes(xml))))
            {
                return awsSerializer.Deserialize(stream) as ATLicenseProductList;
            }
        }


        /// <summary>Serializes the object to an XML string.</summary>
        public override string ToString()
        {
            // Produces the XML that FromXml accepts; a new serializer is built on each call.
            XmlSerializer awsSerializer = new XmlSerializer(typeof(ATLicenseProductList));
            using (MemoryStream stream = new MemoryStream())
            {
                awsSerializer.Serialize(stream, this);
                // XmlSerializer writes only the list items for a List subclass, so members added
                // to this class are not serialized.
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
