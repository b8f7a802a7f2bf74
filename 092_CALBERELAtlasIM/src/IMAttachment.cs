/*
 * Describes a file attached to an IM message: a file name or path, message text, MIME type, a
 * fresh GUID, an expiry time, a size and a thumbnail. An attachment can be built from a file on
 * disk, a Stream or a byte array, and CreateAsync picks among these by the runtime type of the
 * source. Every public constructor fills a blank MIME type from the file extension through
 * MimeTypeMap. Each one also makes a 120-pixel thumbnail through IMThumbnailProvider when none is
 * given. The properties are private-set, so Update returns a copy with another MIME type. The
 * static helpers build display text for single attachments, for lists and for message summaries.
 * Unknown data-contract members are kept through ExtensionDataObjectSerializationProxy so they
 * survive binary serialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.IM
{
    [Serializable]
    [DataContract]
    public class IMAttachment : IExtensibleDataObject
    {
        /// <summary>
        /// Each public constructor sets ExpirationDate to DateTime.UtcNow plus this many days.
        /// Copies made by Update keep the original expiry.
        /// </summary>
        public const int DefaultExpirationDays = 30;

        [DataMember]
        public string FilePath { get; private set; }
        [DataMember]
        public string Message { get; private set; }
        [DataMember]
        public string MimeType { get; private set; }
        [DataMember]
        public Guid FileGuid { get; private set; }
        [DataMember]
        public DateTime ExpirationDate { get; private set; }
        [DataMember]
        public long Size { get; private set; }
        [DataMember]
        public byte[] Thumbnail { get; private set; }

        /// <summary>
        /// All the work runs synchronously, and a completed task is returned. Item2 of the result
        /// is the underlying source: the path string, the Stream or the byte array, never the
        /// wrapping tuple. The tuple type must match exactly, so a Tuple&lt;MemoryStream,
        /// string&gt; is rejected with ArgumentOutOfRangeException even though MemoryStream is a
        /// Stream.
        /// </summary>
        public static Task<Tuple<IMAttachment, object>> CreateAsync(object a_source, string a_message = null, string a_mimeType = null, byte[] a_thumbnail = null)
        {
            if(a_source == null)
            {
                throw new System.ArgumentNullException("a_source");
            }

            if (a_source is string)
            {
                var attachment = new IMAttachment((string)a_source, a_message, a_mimeType, a_thumbnail);
                return Task.FromResult(Tuple.Create(attachment, a_source));
            }
            else if (a_source is Tuple<Stream, string>)
            {
                var attachmentInfo = (Tuple<Stream, string>)a_source;
                var attachment = new IMAttachment(attachmentInfo.Item1, attachmentInfo.Item2, a_message, a_mimeType, a_thumbnail);
                return Task.FromResult(Tuple.Create<IMAttachment, object>(attachment, attachmentInfo.Item1));
            }
            else if (a_source is Tuple<byte[], string>)
            {
                var attachmentInfo = (Tuple<byte[], string>)a_source;
                var attachment = new IMAttachment(attachmentInfo.Item1, attachmentInfo.Item2, a_message, a_mimeType, a_thumbnail);
                return Task.FromResult(Tuple.Create<IMAttachment, object>(attachment, attachmentInfo.Item1));
            }
            else 
            {
                throw new System.ArgumentOutOfRangeException("a_source", "Invalid type of source");
            }
        }

        public IMAttachment(string a_filePath, string a_message = null, string a_mimeType = null, byte[] a_thumbnail = null)
        {
            // ArgumentNullException is thrown both for a null or empty path and for a path that
            // does not name an existing file.
            if (string.IsNullOrEmpty(a_filePath) || File.Exists(a_filePath) == false)
            {
                throw new System.ArgumentNullException("a_filePath");
            }

            FileGuid = Guid.NewGuid();
            FilePath = a_filePath.Trim();
            Message = a_message ?? string.Empty;
            MimeType = a_mimeType;
            if (string.IsNullOrWhiteSpace(MimeType))
            {
                // The lookup key is the extension of the trimmed path: for "C:\docs\report.pdf"
                // Path.GetExtension gives ".pdf". "application/octet-stream" is passed as the
                // default value.
                MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(FilePath), true, "application/octet-stream");
            }
            
            ExpirationDate = DateTime.UtcNow.AddDays(DefaultExpirationDays);
            // Size is the file's length on disk at construction time, read through FileInfo.
            Size = this.GetFileSize(a_filePath);
            Thumbnail = a_thumbnail;
            if (Thumbnail == null)
            {
                // The thumbnail is created only when the caller supplied none. 120 is the size
                // passed to the provider.
                Thumbnail = IMThumbnailProvider.CreateThumbnail(a_filePath, MimeType, 120);
            }
        }

        public IMAttachment(Stream a_fileStream, string a_fileNameOrPath, string a_message = null, string a_mimeType = null, byte[] a_thumbnail = null)
        {
            if (a_fileStream == null)
            {
                throw new System.ArgumentNullException("a_fileStream");
            }

            FileGuid = Guid.NewGuid();
            // With no usable name, the path becomes "<guid>.bin". Its extension ".bin" then drives
            // the MIME lookup below.
            if (string.IsNullOrWhiteSpace(a_fileNameOrPath))
            {
                FilePath = string.Format("{0}.bin", FileGuid);
            }
            else
            {
                FilePath = a_fileNameOrPath.Trim();
            }

            Message = a_message ?? string.Empty;
            MimeType = a_mimeType;
            if (string.IsNullOrWhiteSpace(MimeType))
            {
                MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(FilePath), true, "application/octet-stream");
            }
            
            // Stream.Length is read here, so the stream must support seeking. Non-seekable streams
            // throw NotSupportedException.
            Size = a_fileStream.Length;
            ExpirationDate = DateTime.UtcNow.AddDays(DefaultExpirationDays);
            Thumbnail = a_thumbnail;
            if (Thumbnail == null)
            {
                Thumbnail = IMThumbnailProvider.CreateThumbnail(a_fileStream, MimeType, 120);
            }
        }

        public IMAttachment(byte[] a_fileBytes, string a_fileNameOrPath, string a_message = null, string a_mimeType = null, byte[] a_thumbnail = null)
        {
            // An empty array is rejected in the same way as null, both with ArgumentNullException.
            if (a_fileBytes == null || a_fileBytes.Length == 0)
            {
                throw new System.ArgumentNullException("a_fileBytes");
            }

            FileGuid = Guid.NewGuid();
            if (string.IsNullOrWhiteSpace(a_fileNameOrPath))
            {
                FilePath = string.Format("{0}.bin", FileGuid);
            }
            else
            {
                FilePath = a_fileNameOrPath.Trim();
            }

            Message = a_message ?? string.Empty;
            MimeType = a_mimeType;
            if (string.IsNullOrWhiteSpace(MimeType))
            {
                MimeType = MimeTypeMap.GetMimeType(Path.GetExtension(FilePath), true, "application/octet-stream");
            }

            Size = a_fileBytes.Length;
            ExpirationDate = DateTime.UtcNow.AddDays(DefaultExpirationDays);
            Thumbnail = a_thumbnail;
            if (Thumbnail == null)
            {
                Thumbnail = IMThumbnailProvider.CreateThumbnail(a_fileBytes, MimeType, 120);
            }
        }

        /// <summary>
        /// This constructor copies every value verbatim, with no validation, new GUID or new
        /// expiry. Update uses it so that a copy keeps the original identity and timestamps.
        /// </summary>
        private IMAttachment(string a_filePath, string a_message, string a_mimeType, Guid a_fileGuid, DateTime a_expirationDate, long a_size, byte[] a_thumbnail)
        {
            FilePath = a_filePath;
            Message = a_message;
            MimeType = a_mimeType;
            FileGuid = a_fileGuid;
            ExpirationDate = a_expirationDate;
            Size = a_size;
            Thumbnail = a_thumbnail;
        }

        /// <summary>
        /// A blank MIME type is inferred again from FilePath's extension. If the result equals the
        /// current MIME type (ordinal, case-sensitive), the same instance is returned. Otherwise a
        /// copy is returned that differs only in MimeType: "image/PNG" against "image/png" yields a
        /// new instance.
        /// </summary>
        public static IMAttachment Update(IMAttachment a_attachment, string a_mimeType)
        {
            if (a_attachment == null)
            {
                throw new System.ArgumentNullException("a_attachment");
            }

            if (string.IsNullOrWhiteSpace(a_mimeType))
            {
                a_mimeType = MimeTypeMap.GetMimeType(Path.GetExtension(a_attachment.FilePath), true, "application/octet-stream");
            }

            if (string.Equals(a_mimeType, a_attachment.MimeType) == true)
            {
                return a_attachment;
            }

            return new IMAttachment(a_attachment.FilePath, a_attachment.Message, a_mimeType, a_attachment.FileGuid, a_attachment.ExpirationDate, a_attachment.Size, a_attachment.Thumbnail);
        }

        /// <summary>
        /// Returns only the file name part: "C:\tmp\photo.jpg" gives "photo.jpg". When the path is
        /// blank or has no file name, the MIME type is mapped back to an extension, with the MIME
        /// string itself as the default. Any exception falls back to "Attachment_&lt;guid&gt;", and
        /// a null attachment gives an empty string.
        /// </summary>
        public static string CreateInfoMessage(IMAttachment a_attachment)
        {
            if (a_attachment == null)
            {
                return string.Empty;
            }

            try
            {
                var fileName = a_attachment.FilePath;

                if (string.IsNullOrWhiteSpace(fileName) == false)
                {
                    fileName = Path.GetFileName(fileName);
                }

                if (string.IsNullOrWhiteSpace(fileName))
                {
                    return string.Format("Attachment({0})", MimeTypeMap.GetExtension(a_attachment.MimeType, false, a_attachment.MimeType));
                }
                else
                {
                    return fileName;
                }
            }
            catch
            {
            }
            return string.Format("Attachment_{0}", a_attachment.FileGuid);
        }

        public static string CreateInfoMessage(IEnumerable<IMAttachment> a_attachments)
        {
            if (a_attachments == null)
            {
                return string.Empty;
            }

            // count holds the number of non-blank entries appended. It is declared outside the try
            // so that the fallback text can report how many were processed before an exception.
            int count = 0;
            try
            {
                var sb = new StringBuilder();

                foreach( var attachment in a_attachments)
                {
                    if(count > 0)
                    {
                        sb.Append(", ");
                    }

                    var item =  CreateInfoMessage(attachment);
                    if(string.IsNullOrWhiteSpace(item) == false)
                    {
                        sb.Append(item);
                        ++count;
                    }
                }

                if (count > 0)
                {
                    return sb.ToString();
                }
            }
            catch
            { 
            }
            // This line is reached when the list yields no non-blank entries ("Attachments(0)") or
            // when enumeration throws part-way through.
            return string.Format("Attachments({0})", count);
        }

        /// <summary>
        /// With exactly one attachment the text is chosen by MIME type: any "image/" prefix,
        /// ignoring case, or one of three exact types, compared ignoring case. Anything else gets
        /// the generic singular text. Counts above one get the plural text, and zero or negative
        /// counts an empty string.
        /// </summary>
        public static string GetAttachmentsSummary(int a_numberOfAttachments, string a_firstAttachmentMimeType)
        {
            if (a_numberOfAttachments == 1)
            {
                if ((a_firstAttachmentMimeType ?? string.Empty).StartsWith("image/", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return ResX.Ids_IMMessage_AttachmentImage;
                }
                else if (string.Equals(a_firstAttachmentMimeType, "application/geo+json", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return ResX.Ids_IMMessage_AttachmentLocation;
                }
                else if (string.Equals(a_firstAttachmentMimeType, "audio/mpeg3", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return ResX.Ids_IMMessage_AttachmentAudio;
                }
                else if (string.Equals(a_firstAttachmentMimeType, "text/vcard", StringComparison.InvariantCultureIgnoreCase) == true)
                {
                    return ResX.Ids_IMMessage_AttachmentContact;
                }
                else
                {
                    return ResX.Ids_IMMessage_Attachment;
                }
            }
            else if (a_numberOfAttachments > 1)
            {
                return ResX.Ids_IMMessage_Attachments;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Joins the summary and the message with " | ", so "Image" and "hello" give "Image |
        /// hello". If either is null or empty, the other is returned unchanged, which may itself be
        /// null.
        /// </summary>
        public static string GetAttachmentsSummaryAndMessage(string a_attachmentsSummary, string a_message)
        {
            if(string.IsNullOrEmpty(a_attachmentsSummary))
            {
                return a_message;
            }
            else if (string.IsNullOrEmpty(a_message))
            {
                return a_attachmentsSummary;
            }
            else 
            {
                return a_attachmentsSummary + " | " + a_message;
            }
        }

        /// <summary>
        /// The message text passes through IMMessage.GetPrivacyTraceMessage, and only the
        /// thumbnail's byte count is shown. Any formatting exception returns its message instead of
        /// propagating.
        /// </summary>
        public override string ToString()
        {
            try
            {
                int thumbnailSize = 0;
                if (Thumbnail != null)
                {
                    thumbnailSize = Thumbnail.Length;
                }

                return string.Format("IMAttachment (FilePath = {0}, Message = {1}, MimeType = {2}, FileGuid = {3}, ExpirationDate = {4}, Size = {5}, ThumbnailSize = {6})",
                    FilePath, IMMessage.GetPrivacyTraceMessage(Message), MimeType, FileGuid, ExpirationDate, Size, thumbnailSize);
            }
            catch(Exception ex)
            {
                return ex.Message;
            }
        }

        private long GetFileSize(string a_filePath)
        {
            var fileInfo = new System.IO.FileInfo(a_filePath);
            return fileInfo.Length;
        }

        /// <summary>
        /// The field holds the proxy struct rather than the ExtensionDataObject itself, so that
        /// binary serialization of this [Serializable] class goes through the proxy's ISerializable
        /// code. The property converts implicitly in both directions.
        /// </summary>
        private ExtensionDataObjectSerializationProxy m_extensionDataField;

        public ExtensionDataObject ExtensionData
        {
            get { return m_extensionDataField; }
            set { m_extensionDataField = value; }
        }
    }
}
