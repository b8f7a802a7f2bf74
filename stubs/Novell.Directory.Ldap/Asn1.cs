// Stand-in for the Novell LDAP class library (not served): ASN.1 objects with their BER encoding and decoding
// (X.690 definite length form), as far as the VDir parts use them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Novell.Directory.Ldap.Asn1
{
    public class Asn1Identifier
    {
        public const int UNIVERSAL = 0;
        public const int APPLICATION = 1;
        public const int CONTEXT = 2;
        public const int PRIVATE = 3;

        public Asn1Identifier(int a_tagClass, bool a_constructed, int a_tag)
        {
            Asn1Class = a_tagClass;
            Constructed = a_constructed;
            Tag = a_tag;
        }

        public int Asn1Class { get; private set; }
        public bool Constructed { get; private set; }
        public int Tag { get; private set; }
    }

    public abstract class Asn1Object
    {
        private Asn1Identifier m_id;

        protected Asn1Object(Asn1Identifier a_id)
        {
            m_id = a_id;
        }

        public virtual Asn1Identifier getIdentifier()
        {
            return m_id;
        }

        public virtual void setIdentifier(Asn1Identifier a_id)
        {
            m_id = a_id;
        }

        /// <summary>The content octets, without identifier and length.</summary>
        protected internal abstract byte[] getContents();

        public sbyte[] getEncoding(LBEREncoder a_encoder)
        {
            return SupportClass.ToSByteArray(a_encoder.encode(this));
        }
    }

    public class Asn1Boolean : Asn1Object
    {
        private readonly bool m_value;

        public Asn1Boolean(bool a_value) : base(new Asn1Identifier(Asn1Identifier.UNIVERSAL, false, 1))
        {
            m_value = a_value;
        }

        public bool booleanValue()
        {
            return m_value;
        }

        protected internal override byte[] getContents()
        {
            return new byte[] { (byte)(m_value ? 0xFF : 0x00) };
        }

        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    public class Asn1Integer : Asn1Object
    {
        private readonly long m_value;

        public Asn1Integer(long a_value) : this(a_value, 2)
        {
        }

        protected Asn1Integer(long a_value, int a_tag) : base(new Asn1Identifier(Asn1Identifier.UNIVERSAL, false, a_tag))
        {
            m_value = a_value;
        }

        public int intValue()
        {
            return (int)m_value;
        }

        public long longValue()
        {
            return m_value;
        }

        /// <summary>Two's complement in the fewest octets.</summary>
        protected internal override byte[] getContents()
        {
            var bytes = new List<byte>();
            long value = m_value;
            do
            {
                bytes.Insert(0, (byte)value);
                value >>= 8;
            }
            while (!((value == 0 && (bytes[0] & 0x80) == 0) || (value == -1 && (bytes[0] & 0x80) != 0)));
            return bytes.ToArray();
        }

        internal static long FromContents(byte[] a_contents)
        {
            long value = a_contents.Length > 0 && (a_contents[0] & 0x80) != 0 ? -1 : 0;
            foreach (byte b in a_contents)
            {
                value = (value << 8) | b;
            }
            return value;
        }

        public override string ToString()
        {
            return m_value.ToString();
        }
    }

    public class Asn1Enumerated : Asn1Integer
    {
        public Asn1Enumerated(int a_value) : base(a_value, 10)
        {
        }
    }

    public class Asn1OctetString : Asn1Object
    {
        private sbyte[] m_content;

        public Asn1OctetString(sbyte[] a_content) : base(new Asn1Identifier(Asn1Identifier.UNIVERSAL, false, 4))
        {
            m_content = a_content ?? new sbyte[0];
        }

        public Asn1OctetString(string a_content) : this(SupportClass.ToSByteArray(a_content ?? string.Empty))
        {
        }

        public sbyte[] byteValue()
        {
            return m_content;
        }

        public string stringValue()
        {
            return Encoding.UTF8.GetString(SupportClass.ToByteArray(m_content));
        }

        protected internal override byte[] getContents()
        {
            return SupportClass.ToByteArray(m_content);
        }

        public override string ToString()
        {
            return stringValue();
        }
    }

    public abstract class Asn1Structured : Asn1Object
    {
        private readonly List<Asn1Object> m_content = new List<Asn1Object>();

        protected Asn1Structured(Asn1Identifier a_id) : base(a_id)
        {
        }

        /// <summary>Reads a_length content octets of encoded elements.</summary>
        protected void decodeStructured(LBERDecoder a_decoder, Stream a_in, int a_length)
        {
            long end = a_in.Position + a_length;
            while (a_in.Position < end)
            {
                m_content.Add(a_decoder.decode(a_in));
            }
        }

        public void add(Asn1Object a_value)
        {
            m_content.Add(a_value);
        }

        public void set_Renamed(int a_index, Asn1Object a_value)
        {
            m_content[a_index] = a_value;
        }

        public Asn1Object get_Renamed(int a_index)
        {
            return m_content[a_index];
        }

        public int size()
        {
            return m_content.Count;
        }

        public Asn1Object[] toArray()
        {
            return m_content.ToArray();
        }

        protected void clear()
        {
            m_content.Clear();
        }

        protected void removeAt(int a_index)
        {
            m_content.RemoveAt(a_index);
        }

        protected internal override byte[] getContents()
        {
            var stream = new MemoryStream();
            var encoder = new LBEREncoder();
            foreach (Asn1Object element in m_content)
            {
                byte[] bytes = encoder.encode(element);
                stream.Write(bytes, 0, bytes.Length);
            }
            return stream.ToArray();
        }

        public override string ToString()
        {
            return "{ " + string.Join(", ", m_content) + " }";
        }
    }

    public class Asn1Sequence : Asn1Structured
    {
        public Asn1Sequence() : base(new Asn1Identifier(Asn1Identifier.UNIVERSAL, true, 16))
        {
        }

        public Asn1Sequence(int a_size) : this()
        {
        }

        public Asn1Sequence(LBERDecoder a_decoder, Stream a_in, int a_length) : this()
        {
            decodeStructured(a_decoder, a_in, a_length);
        }
    }

    public class Asn1SequenceOf : Asn1Structured
    {
        public Asn1SequenceOf() : base(new Asn1Identifier(Asn1Identifier.UNIVERSAL, true, 16))
        {
        }

        public Asn1SequenceOf(int a_size) : this()
        {
        }

        public Asn1SequenceOf(LBERDecoder a_decoder, Stream a_in, int a_length) : this()
        {
            decodeStructured(a_decoder, a_in, a_length);
        }
    }

    public class Asn1SetOf : Asn1Structured
    {
        public Asn1SetOf() : base(new Asn1Identifier(Asn1Identifier.UNIVERSAL, true, 17))
        {
        }

        public Asn1SetOf(int a_size) : this()
        {
        }

        public Asn1SetOf(LBERDecoder a_decoder, Stream a_in, int a_length) : this()
        {
            decodeStructured(a_decoder, a_in, a_length);
        }
    }

    /// <summary>
    /// A context, application or private tag around a value: explicit keeps the value's own identifier
    /// inside, implicit replaces it.
    /// </summary>
    public class Asn1Tagged : Asn1Object
    {
        private Asn1Object m_value;
        private readonly bool m_explicit;

        public Asn1Tagged(Asn1Identifier a_id, Asn1Object a_value, bool a_explicit) : base(a_id)
        {
            m_value = a_value;
            m_explicit = a_explicit;
        }

        public Asn1Object taggedValue()
        {
            return m_value;
        }

        public bool Explicit
        {
            get { return m_explicit; }
        }

        protected internal override byte[] getContents()
        {
            return m_explicit ? new LBEREncoder().encode(m_value) : m_value.getContents();
        }

        public override string ToString()
        {
            return "[" + getIdentifier().Tag + "] " + m_value;
        }
    }

    public class LBEREncoder
    {
        /// <summary>Identifier octets, length octets and content octets of a_value.</summary>
        public byte[] encode(Asn1Object a_value)
        {
            var stream = new MemoryStream();
            Asn1Identifier id = a_value.getIdentifier();
            bool constructed = id.Constructed || (a_value is Asn1Tagged && (((Asn1Tagged)a_value).Explicit || ((Asn1Tagged)a_value).taggedValue() is Asn1Structured));
            int first = (id.Asn1Class << 6) | (constructed ? 0x20 : 0);
            if (id.Tag < 31)
            {
                stream.WriteByte((byte)(first | id.Tag));
            }
            else
            {
                stream.WriteByte((byte)(first | 0x1F));
                var tagBytes = new List<byte>();
                for (int tag = id.Tag; tag > 0; tag >>= 7)
                {
                    tagBytes.Insert(0, (byte)((tag & 0x7F) | (tagBytes.Count > 0 ? 0x80 : 0)));
                }
                stream.Write(tagBytes.ToArray(), 0, tagBytes.Count);
            }
            byte[] contents = a_value.getContents();
            if (contents.Length < 0x80)
            {
                stream.WriteByte((byte)contents.Length);
            }
            else
            {
                var lengthBytes = new List<byte>();
                for (int length = contents.Length; length > 0; length >>= 8)
                {
                    lengthBytes.Insert(0, (byte)length);
                }
                stream.WriteByte((byte)(0x80 | lengthBytes.Count));
                stream.Write(lengthBytes.ToArray(), 0, lengthBytes.Count);
            }
            stream.Write(contents, 0, contents.Length);
            return stream.ToArray();
        }
    }

    public class LBERDecoder
    {
        public Asn1Object decode(sbyte[] a_value)
        {
            return decode(new MemoryStream(SupportClass.ToByteArray(a_value)));
        }

        /// <summary>
        /// Reads one element. Universal types become their classes; another class becomes an implicit
        /// Asn1Tagged around an octet string (primitive) or a sequence of the inner elements (constructed).
        /// </summary>
        public Asn1Object decode(Stream a_in)
        {
            int first = ReadByte(a_in);
            int tagClass = first >> 6;
            bool constructed = (first & 0x20) != 0;
            int tag = first & 0x1F;
            if (tag == 0x1F)
            {
                tag = 0;
                int b;
                do
                {
                    b = ReadByte(a_in);
                    tag = (tag << 7) | (b & 0x7F);
                }
                while ((b & 0x80) != 0);
            }
            int length = ReadByte(a_in);
            if ((length & 0x80) != 0)
            {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++)
                {
                    length = (length << 8) | ReadByte(a_in);
                }
            }

            if (constructed)
            {
                // Universal tag 17 becomes an Asn1SetOf in this stub, whereas the library's
                // decoder returns an Asn1Set for it.
                Asn1Object structured = tag == 17 && tagClass == Asn1Identifier.UNIVERSAL
                    ? (Asn1Object)new Asn1SetOf(this, a_in, length)
                    : new Asn1Sequence(this, a_in, length);
                // A constructed element of another class becomes an implicit Asn1Tagged around a
                // sequence of its decoded inner elements; the library instead keeps a tagged
                // element's content as one octet string of its raw octets.
                return tagClass == Asn1Identifier.UNIVERSAL ? structured : new Asn1Tagged(new Asn1Identifier(tagClass, true, tag), structured, false);
            }

            byte[] contents = new byte[length];
            if (a_in.Read(contents, 0, length) != length)
            {
                throw new EndOfStreamException("BER decoding: content shorter than its length");
            }
            if (tagClass != Asn1Identifier.UNIVERSAL)
            {
                return new Asn1Tagged(new Asn1Identifier(tagClass, false, tag), new Asn1OctetString(SupportClass.ToSByteArray(contents)), false);
            }
            // Only boolean, integer, enumerated and octet string are read; NULL (tag 5) throws
            // here, unlike the library, which returns an Asn1Null for it.
            switch (tag)
            {
                case 1: return new Asn1Boolean(contents.Length > 0 && contents[0] != 0);
                case 2: return new Asn1Integer(Asn1Integer.FromContents(contents));
                case 10: return new Asn1Enumerated((int)Asn1Integer.FromContents(contents));
                case 4: return new Asn1OctetString(SupportClass.ToSByteArray(contents));
                default: throw new IOException("BER decoding: unsupported universal tag " + tag);
            }
        }

        private static int ReadByte(Stream a_in)
        {
            int b = a_in.ReadByte();
            if (b < 0)
            {
                throw new EndOfStreamException("BER decoding: unexpected end of data");
            }
            return b;
        }
    }
}
