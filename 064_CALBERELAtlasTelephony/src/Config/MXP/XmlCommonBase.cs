/*
 * Adds a compact text form to the generated XML classes. ToPackedString writes the object as UTF-8
 * XML, gzips it and Base64-encodes the bytes. FromPackedString reverses those steps and loads the
 * XML back into the same object. The generic collection classes only forward their constructor
 * arguments to the runtime's collection bases.
 */
using System;
using System.Text;
using LiquidTechnologies.Runtime.Net35;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.IO.Compression;

namespace CALBEREL.Atlas.Telephony.Config.MXP
{
	/// <summary>
	/// Common serialization functionality for .xsd.cs classes.
	/// </summary>
	public abstract class XmlCommonBase : XmlGeneratedClass
	{
		protected XmlCommonBase()
		{
		}


		/// <summary>
		/// Packs an entire xml class and returns it as string.
		/// </summary>
		public string ToPackedString()
		{
			using ( MemoryStream ms = new MemoryStream()) {
				// leaveOpen is true so the MemoryStream survives gs.Close. gs.Close must run
				// before the buffer is read so that the gzip footer is written. GetBuffer with
				// Length avoids a copy and skips unused capacity.
				GZipStream gs = new GZipStream(ms, CompressionMode.Compress, true);
				base.ToXmlStream(gs, true, System.Xml.Formatting.None, System.Text.Encoding.UTF8, EOLType.CRLF);
				gs.Close();
				return Convert.ToBase64String(ms.GetBuffer(), 0, Convert.ToInt32(ms.Length));
			}
		} // ToPackedString()


		/// <summary>
		/// Unpacks a packed string.
		/// </summary>
		public void FromPackedString(string a_data)
		{
			using (MemoryStream ms = new MemoryStream(Convert.FromBase64String(a_data))) {
				GZipStream zipped = new GZipStream(ms, CompressionMode.Decompress);
				StringBuilder sb = new StringBuilder();
				Decoder decoder = Encoding.UTF8.GetDecoder();

				// The Decoder keeps state between reads, so a multi-byte UTF-8 character split
				// across two 4096-byte blocks still decodes. chars is sized by GetMaxCharCount so
				// that one block always fits.
				byte[] buffer = new byte[4096];
				char[] chars = new char[Encoding.UTF8.GetMaxCharCount(buffer.Length)];
				int bytesRead = zipped.Read(buffer, 0, buffer.Length);

				while (bytesRead != 0) {
					int charsDecoded = decoder.GetChars(buffer, 0, bytesRead, chars, 0);
					sb.Append(chars, 0, charsDecoded);
					bytesRead = zipped.Read(buffer, 0, buffer.Length);
				}
				string xmlFromBinary = sb.ToString();
				// Empty decompressed content returns without calling FromXml, leaving the object's
				// current values in place.
				if (string.IsNullOrEmpty(xmlFromBinary)) {
					return;
				}

				base.FromXml(xmlFromBinary);
			}
		} // FromPackedString()
	} // End of the XmlCommonBase class


	public class XmlObjectCollection<T> : XmlCollection<T> where T : XmlObjectBase, new()
	{
		/// <summary>
		/// The constructors are internal, so only code in this assembly can create these
		/// collections.
		/// </summary>
		internal XmlObjectCollection(string elementName, string targetNamespace, int minOccurs, int maxOccurs, bool isPseudoElement)
		: base(elementName, targetNamespace, minOccurs, maxOccurs, isPseudoElement)
		{
		}
	}
	public class XmlAbstractObjectCollection<T> : XmlAbstractCollection<T> where T : XmlObjectInterface
	{
		internal XmlAbstractObjectCollection(string elementName, string targetNamespace, int minOccurs, int maxOccurs, Type classFactoryType, string createObjectMethod)
		: base(elementName, targetNamespace, minOccurs, maxOccurs, classFactoryType, createObjectMethod)
		{
		}
	}
	public class XmlEnumTypeCollection<T> : XmlEnumCollection<T>
	{
		internal XmlEnumTypeCollection(string elementName, string targetNamespace, int minOccurs, int maxOccurs, Type enumClass, string fromStringMethod, string toStringMethod)
		: base(elementName, targetNamespace, minOccurs, maxOccurs, enumClass, fromStringMethod, toStringMethod)
		{
		}
	}
	public class XmlSimpleTypeCollection<T> : XmlTypeCollection<T>
	{
		internal XmlSimpleTypeCollection(string elementName, string targetNamespace, Conversions.ConversionType dataType, int minOccurs, int maxOccurs, string formatOverride, WhitespaceUtils.WhitespaceRule wsRule, PrimitiveRestrictions primValues)
		: base(elementName, targetNamespace, dataType, minOccurs, maxOccurs, formatOverride, wsRule, primValues)
		{
		}
	}

} // End of the CALBEREL.Atlas.Telephony.Config.MXP namespace
