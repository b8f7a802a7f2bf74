// Stand-in for LumiSoft.Net's MIME classes (library not served): entities, bodies, header fields and
// encodings as 005 (MailSenderHelper) builds a message with them. Each body wraps the MimeKit entity
// that does the work.
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;
using MimeKit.Utils;

namespace LumiSoft.Net.MIME
{
    public enum MIME_EncodedWordEncoding
    {
        Q
    }

    public static class MIME_TransferEncodings
    {
        public const string QuotedPrintable = "quoted-printable";
    }

    public static class MIME_MediaTypes
    {
        public static class Text
        {
            public const string plain = "text/plain";
            public const string html = "text/html";
        }

        public static class Multipart
        {
            public const string mixed = "multipart/mixed";
        }
    }

    /// <summary>RFC 2047 encoded words.</summary>
    public class MIME_Encoding_EncodedWord
    {
        /// <summary>
        /// Encodes the words of a_text that need it as encoded words in a_charset; plain ASCII
        /// stays as it is. MimeKit chooses Q or B per word by itself.
        /// </summary>
        public static string EncodeS(MIME_EncodedWordEncoding encoding, Encoding charset, bool split, string text)
        {
            return Encoding.ASCII.GetString(Rfc2047.EncodeText(FormatOptions.Default, charset, text ?? string.Empty));
        }
    }

    /// <summary>A header field.</summary>
    public abstract class MIME_h
    {
        public abstract string Name { get; }
        public abstract string Value { get; }
    }

    public class MIME_h_Unstructured : MIME_h
    {
        private readonly string m_name;
        private readonly string m_value;

        public MIME_h_Unstructured(string name, string value)
        {
            m_name = name;
            m_value = value;
        }

        public override string Name { get { return m_name; } }
        public override string Value { get { return m_value; } }
    }

    public class MIME_h_Collection : List<MIME_h>
    {
    }

    public class MIME_h_ContentType
    {
        internal readonly ContentType m_contentType;

        public MIME_h_ContentType(string mediaType)
        {
            m_contentType = ContentType.Parse(mediaType);
        }

        public string Param_Boundary
        {
            get { return m_contentType.Boundary; }
            set { m_contentType.Boundary = value; }
        }
    }

    /// <summary>The body of an entity: the MimeKit entity it stands for.</summary>
    public class MIME_b
    {
        internal MIME_b(MimeEntity a_entity)
        {
            Entity = a_entity;
        }

        internal MimeEntity Entity { get; private set; }
    }

    public class MIME_b_Text : MIME_b
    {
        public MIME_b_Text(string mediaType) : base(new TextPart(ContentType.Parse(mediaType).MediaSubtype))
        {
        }

        public void SetText(string transferEncoding, Encoding charset, string text)
        {
            var part = (TextPart)Entity;
            part.SetText(charset, text);
            // MimeKit takes the transfer encoding from its header.
            part.Headers[HeaderId.ContentTransferEncoding] = transferEncoding;
        }
    }

    public class MIME_b_MultipartMixed : MIME_b
    {
        public MIME_b_MultipartMixed(MIME_h_ContentType contentType)
            : base(new Multipart(contentType.m_contentType.MediaSubtype) { Boundary = contentType.Param_Boundary })
        {
            BodyParts = new MIME_EntityCollection((Multipart)Entity);
        }

        public MIME_EntityCollection BodyParts { get; private set; }
    }

    public class MIME_EntityCollection
    {
        private readonly Multipart m_multipart;

        internal MIME_EntityCollection(Multipart a_multipart)
        {
            m_multipart = a_multipart;
        }

        public void Add(MIME_Entity entity)
        {
            m_multipart.Add(entity.Body.Entity);
        }
    }

    /// <summary>A MIME entity; its header fields live in the MimeKit entity of its body.</summary>
    public class MIME_Entity
    {
        public MIME_b Body { get; set; }
    }

    public class MIME_Message : MIME_Entity
    {
        /// <summary>Creates an attachment entity (base64) holding the content of the file.</summary>
        public static MIME_Entity CreateAttachment(string file)
        {
            var part = new MimePart(MimeTypes.GetMimeType(file))
            {
                Content = new MimeContent(new MemoryStream(File.ReadAllBytes(file))),
                ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                ContentTransferEncoding = ContentEncoding.Base64,
                FileName = Path.GetFileName(file)
            };
            return new MIME_Entity { Body = new MIME_b(part) };
        }
    }
}
