namespace CALBEREL.Atlas.ClientConfig
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;

    /// <summary>
    /// A <see cref="TypeConverter"/> for <see cref="CCCustomData"/>.
    /// </summary>
    public class CCCustomDataConverter : TypeConverter
    {
        /// <summary>
        /// Returns whether this converter can convert an object of the given
        /// type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="sourceType"></param>
        /// <returns></returns>
        public override bool CanConvertFrom(
            ITypeDescriptorContext
                context,
            Type
                sourceType)
        {
            // Only string input is handled here; any other source type is left to the base
            // converter.
            if (sourceType == typeof(string))
            {
                return true;
            }

            return base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Converts the given object to the type of this converter, using the
        /// specified context and culture information.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public override object ConvertFrom(
            ITypeDescriptorContext
                context,
            CultureInfo
                culture,
            object
                value)
        {
            if (value is string)
            {
                // The text is encoded as UTF-8 bytes for XmlSerializer, which reads the cache from
                // that stream.
                using (MemoryStream
                    tStream = new MemoryStream(Encoding.UTF8.GetBytes((string)value)))
                {
                    var
                        tXmlSerializer = new XmlSerializer(typeof(CCCache));

                    tStream.Position = 0;//UTF-8

                    // The new instance wraps the deserialized cache. Malformed XML makes
                    // Deserialize throw InvalidOperationException, which is not caught here.
                    return new CCCustomData((CCCache)tXmlSerializer.Deserialize(tStream));
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Converts the object to the type of this converter,
        /// using the specified context and culture information.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="culture"></param>
        /// <param name="value"></param>
        /// <param name="destinationType"></param>
        /// <returns></returns>
        public override object ConvertTo(
            ITypeDescriptorContext
                context,
            CultureInfo
                culture,
            object
                value,
            Type
                destinationType)
        {
            // The value is cast to CCCustomData, so any other object throws InvalidCastException.
            if (destinationType == typeof(string))
            {
                using (MemoryStream
                    tStream = new MemoryStream())
                {
                    var tXmlSerializer = new XmlSerializer(typeof(CCCache));
                    // A namespace list holding only the empty name keeps the xsi and xsd
                    // declarations off the root element.
                    var tNs = new XmlSerializerNamespaces(new[] { System.Xml.XmlQualifiedName.Empty });

                    // Serialize text XML to a MemoryStream
                    tXmlSerializer.Serialize(tStream, ((CCCustomData)value).CacheAccess, tNs);

                    tStream.Position = 0;//UTF-8
                    // ToArray copies the whole buffer regardless of Position, so the result is the
                    // complete XML text.
                    return Encoding.UTF8.GetString(tStream.ToArray());
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
