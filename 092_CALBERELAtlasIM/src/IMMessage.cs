using CALBEREL.Atlas.Resource;
using CALBEREL.Common;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml;



namespace CALBEREL.Atlas.IM
{
    /// <summary>
    /// A single IM message
    /// </summary>
    [DataContract]
    public class IMMessage : IExtensibleDataObject
    {
        #region private fields
        /// <summary>
        /// Resource messages are stored as the identifier, the short key and any parameters joined
        /// by this separator. A parameter whose text contains "||" is therefore split into several
        /// parameters when parsed.
        /// </summary>
        private const string ResourceSeperator = "||";
        private static readonly string[] SplitResourceSeperator = new[] { ResourceSeperator };
        /// <summary>
        /// Binary messages are stored as the type name, one '|' and the serialized XML. Only the
        /// first '|' is treated as the separator, so the XML part may contain further '|'
        /// characters.
        /// </summary>
        private const char BinarySeperator = '|';

        /// <summary>
        /// Create maps a new type name to an old one, and Parse maps an old one to a new one. This
        /// lets a renamed type still be exchanged under its previous name.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> m_binaryTypeConverterCreate = new ConcurrentDictionary<string, string>();
        private static readonly ConcurrentDictionary<string, string> m_binaryTypeConverterParse = new ConcurrentDictionary<string, string>();

        /// <summary>
        /// Type lookups that succeeded are cached by full name. Failed lookups are not cached and
        /// are searched for again on every call.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Type> m_typeCache = new ConcurrentDictionary<string, Type>();

        private ATUri m_sender;
        private object m_binaryMessageCache;
        #endregion

        #region constructors
        /// <summary>
        /// Constructor
        /// </summary>
        private IMMessage(long a_messageId, ATUri a_sender, string a_message, DateTime a_timeStamp, IMMessageFlags a_flags, IMAttachment[] a_attachments = null)
        {
            MessageId = a_messageId;
            Sender = a_sender;
            RawMessage = a_message;
            TimeStamp = a_timeStamp;
            Flags = a_flags;
            Attachments = a_attachments;
        }

        /// <summary>
        /// Local time zone is used as Timestamp
        /// </summary>
        internal static IMMessage CreateWithLocalTimeStamp(TimeZoneInfo a_localTimeZone, long a_messageId, ATUri a_sender, string a_message, IMMessageFlags a_flags = IMMessageFlags.Empty, IMAttachment[] a_attachments = null)
        {
            // The time stamp comes from IMClient.GetTimeNow for the given zone rather than from
            // DateTime.UtcNow.
            return new IMMessage(a_messageId, a_sender, a_message, IMClient.GetTimeNow(a_localTimeZone), a_flags, a_attachments);
        }

        /// <summary>
        /// Use the current UTC time as Timestamp
        /// </summary>
        public static IMMessage Create(long a_messageId, ATUri a_sender, string a_message, IMMessageFlags a_flags = IMMessageFlags.Empty, IMAttachment[] a_attachments = null)
        {
            return new IMMessage(a_messageId, a_sender, a_message, DateTime.UtcNow, a_flags, a_attachments);
        }

        /// <summary>
        /// Use the given time stamp as Timestamp
        /// </summary>
        public static IMMessage Create(long a_messageId, ATUri a_sender, string a_message, DateTime a_timeStamp, IMMessageFlags a_flags = IMMessageFlags.Empty, IMAttachment[] a_attachments = null)
        {
            return new IMMessage(a_messageId, a_sender, a_message, a_timeStamp, a_flags, a_attachments);
        }

        /// <summary>
        /// Create IMMessage for a <see cref="WellKnownIMMessage"/>
        /// </summary>
        /// <returns><c>IMMessage</c> object for the message type or null, if the type is not found</returns>
        public static IMMessage CreateWellKnown(WellKnownIMMessage a_wellKnownMessage)
        {
            switch (a_wellKnownMessage)
            {
                case WellKnownIMMessage.ChatStarted:
                    // ChatStarted has id 0 and an empty body. ServerShutdown has id -1, so under
                    // CompareById it sorts before every message with a non-negative id.
                    return new IMMessage(0, ATUri.Empty, string.Empty, DateTime.UtcNow, IMMessageFlags.SystemMessage);
                case WellKnownIMMessage.ServerShutdown:
                    return new IMMessage(-1, ATUri.Empty, CreateResourceMessage(ResX.Ids_MsgServerShutdownObj), DateTime.UtcNow, IMMessageFlags.SystemMessage | IMMessageFlags.ResourceFormat);
            }

            return null;
        }

        /// <summary>
        /// Local time zone is used as Timestamp
        /// </summary>
        internal static IMMessage CreateWithLocalTimeStamp(TimeZoneInfo a_localTimeZone, long a_messageId, ATUri a_sender, ATResourceString a_message, IMMessageFlags a_flags = IMMessageFlags.Empty)
        {
            // ResourceFormat and BinaryFormat are mutually exclusive here: BinaryFormat is cleared
            // so that GetMessage does not read a resource string as binary.
            return new IMMessage(a_messageId, a_sender, CreateResourceMessage(a_message), IMClient.GetTimeNow(a_localTimeZone), (a_flags & ~(IMMessageFlags.BinaryFormat)) | IMMessageFlags.ResourceFormat);
        }

        /// <summary>
        /// Use the current UTC time as Timestamp
        /// </summary>
        public static IMMessage Create(long a_messageId, ATUri a_sender, ATResourceString a_message, IMMessageFlags a_flags = IMMessageFlags.Empty)
        {
            return new IMMessage(a_messageId, a_sender, CreateResourceMessage(a_message), DateTime.UtcNow, (a_flags & ~(IMMessageFlags.BinaryFormat)) | IMMessageFlags.ResourceFormat);
        }

        /// <summary>
        /// Create a <see cref="ATResourceString"/> message
        /// </summary>
        public static string CreateResourceMessage(ATResourceString a_message)
        {
            if (a_message == null)
                throw new ArgumentNullException(nameof(a_message));
            // Both parts are required because ParseResourceMessage needs at least two segments to
            // recognise a resource message.
            if (string.IsNullOrEmpty(a_message.ShortKey) || string.IsNullOrEmpty(a_message.Identifier))
                throw new ArgumentException("ATResourceString is invalid. Use ResX generated ATResourceString!", nameof(a_message));

            var sb = new StringBuilder();

            sb.Append(a_message.Identifier);
            sb.Append(ResourceSeperator);
            sb.Append(a_message.ShortKey);

            if (a_message.Params != null)
            {
                foreach (var p in a_message.Params)
                {
                    // A parameter whose ToString throws is skipped, but its separator has already
                    // been appended. The result is an empty segment, so later parameters keep
                    // their positions.
                    try
                    {
                        sb.Append(ResourceSeperator);
                        sb.Append(p.ToString());
                    }
                    catch
                    {

                    }
                }
            }

            // For example, identifier "Ids", key "K1" and parameters 5 and "x" give
            // "Ids||K1||5||x".
            return sb.ToString();
        }

        /// <summary>
        /// Create a message from the <paramref name="a_message"/> string with CultureInfo <paramref name="a_language"/>.
        /// </summary>
        /// <param name="a_message">The string to create a message.</param>
        /// <param name="a_language">The culture info. If <c>null</c> the current language is used.</param>
        /// <returns>The message if <paramref name="a_message"/> is a resource message created with <see cref="CreateResourceMessage(CALBEREL.Atlas.Resource.ATResourceString)"/>,
        /// otherwise returns <paramref name="a_message"/>.</returns>
        public static string ParseResourceMessage(string a_message, CultureInfo a_language = null)
        {
            if (a_message == null)
                return string.Empty;

            try
            {
                // Plain text without "||" yields a single segment and is returned unchanged. Plain
                // text that happens to contain "||" is still treated as a resource reference.
                var split = a_message.Split(SplitResourceSeperator, StringSplitOptions.None);

                // all resource messages must have at least two parameters (identifier, message)
                if (split.Length < 2)
                    return a_message;

                ATResourceString resourceString;
                if (split.Length == 2)
                {
                    resourceString = new ATResourceString(split[0], split[1]);
                }
                else
                {
                    string id = split[0];
                    string key = split[1];
                    // Parameters come back as strings, whatever their type was when the message
                    // was created.
                    object[] parameters = split.Where((v, i) => i > 1).ToArray();
                    resourceString = new ATResourceString(id, key, parameters);
                }

                // With a culture, the text is localized for that culture. Otherwise Value is used,
                // which reflects the current language.
                if (a_language != null)
                    return resourceString.GetLocalValue(a_language, false);

                return resourceString.Value;
            }
            catch
            {
                // noop
            }

            // If the resource cannot be resolved, the raw stored string is returned.
            return a_message;
        }

        /// <summary>
        /// Local time zone is used as Timestamp
        /// Create an <see cref="IExtensibleDataObject"/> message (Binary-XML encoded)
        /// </summary>
        internal static IMMessage CreateWithLocalTimeStamp(TimeZoneInfo a_localTimeZone, long a_messageId, ATUri a_sender, IExtensibleDataObject a_object, IMMessageFlags a_flags = IMMessageFlags.Empty)
        {
            // This sets BinaryFormat and clears ResourceFormat, the mirror image of the resource
            // overloads.
            return new IMMessage(a_messageId, a_sender, CreateBinaryMessage(a_object), IMClient.GetTimeNow(a_localTimeZone), (a_flags & ~(IMMessageFlags.ResourceFormat)) | IMMessageFlags.BinaryFormat);
        }
        /// <summary>
        /// Use the current UTC time as Timestamp.
        /// Create an <see cref="IExtensibleDataObject"/> message (Binary-XML encoded)
        /// </summary>
        public static IMMessage Create(long a_messageId, ATUri a_sender, IExtensibleDataObject a_object, IMMessageFlags a_flags = IMMessageFlags.Empty)
        {
            return new IMMessage(a_messageId, a_sender, CreateBinaryMessage(a_object), DateTime.UtcNow, (a_flags & ~(IMMessageFlags.ResourceFormat)) | IMMessageFlags.BinaryFormat);
        }

        /// <summary>
        /// Both names must be non-blank. TryAdd keeps the first mapping registered, so later
        /// duplicates for the same name are ignored.
        /// </summary>
        public static void AddBinaryTypeConverter(string a_oldType, string a_newType)
        {
            if (string.IsNullOrWhiteSpace(a_oldType) || string.IsNullOrWhiteSpace(a_newType))
                throw new ArgumentOutOfRangeException();

            // Outgoing messages are written under the old name so that peers that only know the
            // old type can still read them.
            m_binaryTypeConverterCreate.TryAdd(a_newType, a_oldType);
            m_binaryTypeConverterParse.TryAdd(a_oldType, a_newType);
        }

        /// <summary>
        /// Create a message from an <see cref="IExtensibleDataObject"/> object.
        /// </summary>
        /// <param name="a_object">The <see cref="IExtensibleDataObject"/> object to create a binary message.</param>
        /// <returns>The binary encoded string.</returns>
        public static string CreateBinaryMessage(IExtensibleDataObject a_object)
        {
            if (a_object == null)
                throw new ArgumentNullException(nameof(a_object));

            using (var mem = new MemoryStream())
            {
                // The serializer is built for the runtime type, so derived types are written with
                // their own contract.
                var ds = new DataContractSerializer(a_object.GetType());

                ds.WriteObject(mem, a_object);

                var sb = new StringBuilder();
                var typeName = a_object.GetType().FullName;

                if (m_binaryTypeConverterCreate.TryGetValue(typeName, out var convert))
                {
                    typeName = convert;
                }
                sb.Append(typeName);
                sb.Append(BinarySeperator);
                // The serialized bytes are decoded as UTF-8 so that they can be carried inside a
                // string message.
                sb.Append(Encoding.UTF8.GetString(mem.ToArray()));

                return sb.ToString();
            }
        }

        /// <summary>
        /// Create a message from a binary-XML string
        /// </summary>
        /// <remarks>
        /// Deserializing message strings created with <see cref="CreateBinaryMessage"/>
        /// It is assumed, that the assembly containing the message type is already loaded.
        /// </remarks>
        /// <param name="a_message">The binary encoded message string</param>
        /// <returns>The <see cref="IExtensibleDataObject"/> object.</returns>
        public static IExtensibleDataObject ParseBinaryMessage(string a_message)
        {
            if (string.IsNullOrEmpty(a_message))
                return null;

            MemoryStream mem = null;
            StreamWriter sw = null;
            try
            {
                // Type names contain no '|', so the first '|' always ends the name.
                var index = a_message.IndexOf(BinarySeperator);
                if (index < 0)
                    return null;

                var typeName = a_message.Substring(0, index);
                if (m_binaryTypeConverterParse.TryGetValue(typeName, out var convert))
                {
                    typeName = convert;
                }
                var type = FindTypeEx(typeName);
                // Only concrete IExtensibleDataObject types are deserialized. Anything else yields
                // null instead of an exception.
                if (!typeof(IExtensibleDataObject).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
                    return null;

                var xml = a_message.Substring(index + 1);

                mem = new MemoryStream();
                // StreamWriter writes UTF-8 by default, which matches the encoding
                // CreateBinaryMessage used when it turned the bytes into text.
                sw = new StreamWriter(mem);
                sw.Write(xml);
                sw.Flush();
                mem.Position = 0;

                // These are default reader quotas, so very large payloads can fail to read and
                // then return null.
                XmlDictionaryReaderQuotas quotas = new XmlDictionaryReaderQuotas(); 
                XmlDictionaryReader reader = XmlDictionaryReader.CreateTextReader(mem, quotas); 

                return (IExtensibleDataObject)new DataContractSerializer(type).ReadObject(reader, true);
            }
            catch (Exception)
            {
                // noop
            }
            finally
            {
                // Disposing the writer also disposes the underlying stream. The stream is disposed
                // directly only when the writer was never created.
                if (sw != null)
                    sw.Dispose();
                else
                    mem?.Dispose();
            }

            // Any failure, including an unknown type, gives null instead of an exception.
            return null;
        }

        private static Type FindTypeEx(string a_typefullName)
        {
            if (string.IsNullOrEmpty(a_typefullName))
                throw new ArgumentNullException(nameof(a_typefullName));

            if (m_typeCache.TryGetValue(a_typefullName, out var t))
                return t;

            // first try to get the type
            t = Type.GetType(a_typefullName);
            if (t == null)
            {
                // didn't find it,so find it in loaded assemblies
                t = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(a_typefullName)).FirstOrDefault(type => type != null);
            }

            // we have found it, save it to cache for faster access later
            if (t != null)
                m_typeCache.TryAdd(a_typefullName, t);

            if (t == null)
            {
                // still didn't find it
                throw new InvalidOperationException(string.Format("Type {0} not available", a_typefullName));
            }

            return t;
        }

        internal void SetMessageId(long a_id)
        {
            MessageId = a_id;
        }
        internal void TimeStampToLocalTime(TimeZoneInfo a_localTimeZone)
        {
            // Converting only non-Local times keeps repeated calls from shifting the time stamp
            // twice. Unspecified times are treated as UTC.
            if (TimeStamp.Kind != DateTimeKind.Local)
            {
                if (a_localTimeZone == null)
                    a_localTimeZone = TimeZoneInfo.Local;

                TimeStamp = ATCSServices.ConvertTimeFromUtc(TimeStamp, a_localTimeZone);
            }
        }
        #endregion

        #region properties
        /// <summary>
        /// Get the internal message id
        /// Message ids are increasing number sequences and can be used
        /// to impose an ordering on the received message
        /// </summary>
        [DataMember]
        public long MessageId { get; private set; }

        /// <summary>
        /// Get the sender of the message
        /// </summary>
        [DataMember]
        public ATUri Sender
        {
            get { return m_sender;}
            private set
            {
                // Always store as XmppUser types
                m_sender = ATUri.IsUriNullOrEmpty(value) ? ATUri.Empty : value.ToXMPPUser();
            }
        }

        /// <summary>
        /// Get the message flags
        /// </summary>
        [DataMember]
        public IMMessageFlags Flags { get; private set; }

        /// <summary>
        /// Get the message string
        /// </summary>
        [DataMember]
        public string RawMessage { get; private set; }

        /// <summary>
        /// Get the message text
        /// </summary>
        public string Message
        {
            get
            {
                try
                {
                    // When attachments are present, the first attachment's text takes the place of
                    // the message body.
                    if(IsAttachmentMessage)
                    {
                        return FirstAttachmentMessage;
                    }
                    else
                    {
                        // No culture is passed here, so resource messages are resolved in the
                        // current language.
                        var message = GetMessage();

                        return message == null ? string.Empty : message.ToString();
                    }
                }
                catch
                {
                    //noop
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Get the timestamp of the message
        /// </summary>
        [DataMember]
        public DateTime TimeStamp {get; private set;}


        /// <summary>
        /// The attachments or null if none
        /// </summary>
        [DataMember]
        public IMAttachment[] Attachments { get; private set; }

        public string AttachmentsSummary => GetAttachmentsSummary();
        public string AttachmentsSummaryAndMessage => GetAttachmentsSummaryAndMessage();

        /// <summary>
        /// Get whether the message is a system message
        /// </summary>
        public bool IsSystemMessage
        {
            get { return Flags.HasFlag(IMMessageFlags.SystemMessage); }
        }
        /// <summary>
        /// Get whether the message has attachments or not
        /// </summary>
        public bool IsAttachmentMessage
        {
            get {
                return Attachments != null && Attachments.Length > 0;
            }
        }

        /// <summary>
        /// Gets the first attachment's message if this is an attachment message
        /// </summary>
        public string FirstAttachmentMessage
        {
            get
            {
                if(IsAttachmentMessage)
                {
                    if(Attachments[0] is IMAttachment attach)
                    {
                        return attach.Message ?? string.Empty;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the first attachment's MIMEType if this is an attachment message
        /// </summary>
        public string FirstAttachmentMimeType
        {
            get
            {
                if (IsAttachmentMessage)
                {
                    if (Attachments[0] is IMAttachment attach)
                    {
                        return attach.MimeType ?? string.Empty;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the attachment count if this is an attachment message
        /// </summary>
        public int NumberOfAttachments
        {
            get
            {
                if(IsAttachmentMessage)
                {
                    return Attachments.Length;
                }
                return 0;
            }
        }


        /// <summary>
        /// Gets the message representation.
        /// </summary>
        /// <param name="a_language">The CultureInfo used to parse a resource string (<see cref="ATResourceString"/>). If null the resource string is not parsed.</param>
        /// <param name="a_initAndValidate">
        /// Used to initialize the message representation.
        /// Only <see cref="Flags"/> and <see cref="RawMessage"/> are stored in this object.
        /// If the converted raw message differs from the actual represented object, then the converter function
        /// <paramref name="a_initAndValidate"/> is used to init the remaining object fields.
        /// Additionally only the first method invocation will be added to the cache. Therefore subsequent calls
        /// can return different results depending on the validation/convert function <paramref name="a_initAndValidate"/>.
        /// </param>
        /// <returns>The parsed message.</returns>
        /// <remarks>If the message cannot be parsed the raw message is returned.</remarks>
        public object GetMessage(CultureInfo a_language = null, Func<object, object> a_initAndValidate = null)
        {
            // ResourceFormat is checked before BinaryFormat, and both return without touching the
            // other.
            if (Flags.HasFlag(IMMessageFlags.ResourceFormat))
            {
                return ParseResourceMessage(RawMessage, a_language);
            }

            if (Flags.HasFlag(IMMessageFlags.BinaryFormat))
            {
                // first try the cache, it might be a message to parse already
                if (m_binaryMessageCache != null)
                    return m_binaryMessageCache;

                // no cache, so parse the message
                object obj = ParseBinaryMessage(RawMessage);
                if (obj != null && a_initAndValidate != null)
                {
                    obj = a_initAndValidate(obj);

                    // only add to cache if requested: the cache might deliver a differentvresult
                    if (obj != null)
                        Interlocked.CompareExchange(ref m_binaryMessageCache, obj, null);

                    // we must return the cache item in any case: there might be another parsed object in
                    // the cache, than is determined by the return value of a_initAndValidate
                    return m_binaryMessageCache;
                }

                // Without a validator, the parsed object is returned without being cached.
                return obj;
            }

            return RawMessage;
        }

        public string PrivacyTraceMessage => GetPrivacyTraceMessage(Message, Flags);

        public static string GetPrivacyTraceMessage(string a_message, IMMessageFlags a_flags = IMMessageFlags.Empty, IMChannels? a_channel = null)
        {
            try
            {
                // only for normal chat messages, not for system messages, binary messages, resource messages
                if (a_channel.GetValueOrDefault(IMChannels.Chat) != IMChannels.Chat || string.IsNullOrEmpty(a_message) || a_message.Length <= 3 || (a_flags & (IMMessageFlags.SystemMessage | IMMessageFlags.ResourceFormat | IMMessageFlags.BinaryFormat)) != IMMessageFlags.Empty)
                    return a_message;

                // For example, "Hello" becomes "Hel...". Characters outside the pattern are
                // removed from the kept prefix before the ellipsis is added.
                return ReplaceInvalidCharacters(a_message.Substring(0, 3)) + "...";
            }
            catch
            {
            }
            // If shortening throws, null is returned rather than the original text.
            return null;
        }

        private string GetAttachmentsSummary()
        {
            try
            {
                if (IsAttachmentMessage)
                {
                    // The summary is built from the attachment count and the first attachment's
                    // MIME type only.
                    return IMAttachment.GetAttachmentsSummary(NumberOfAttachments, FirstAttachmentMimeType);
                }
            }
            catch
            {
            }

            return string.Empty;
        }
        private string GetAttachmentsSummaryAndMessage()
        {
            return IMAttachment.GetAttachmentsSummaryAndMessage(AttachmentsSummary, Message);
        }
        #endregion

        #region privates
        private static string ReplaceInvalidCharacters(string a_text)
        {
            return Regex.Replace(a_text, "[^\\x09\\x0A\\x0D\\x20-\\xD7FF\\xE000-\\xFFFD\\x10000-x10FFFF]", string.Empty, RegexOptions.Compiled);
        }
        #endregion

        #region overrides
        /// <summary>
        /// Object's <see cref="System.Object.ToString"/> override
        /// </summary>
        /// <returns>Object as string form</returns>
        public override string ToString()
        {
            return $"{PrivacyTraceMessage}, IMMessage ({MessageId}, {Sender}, {TimeStamp}, ({Flags}), {(Attachments != null ? string.Join("\r\n", Attachments.Select(a=>a.ToString())) : "No attachments")})";
        }
        #endregion
        #region implementation of IextensibleDataObject
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData { get; set; }
        #endregion

        #region Comparers
        /// <summary>
        /// Equality is by MessageId only. The second argument is passed as null.
        /// </summary>
        public static readonly IEqualityComparer<IMMessage> CompareEqualityById = new LambdaEqualityComparer2<IMMessage>(
            (a, b) => ReferenceEquals(a, b) || a.MessageId == b.MessageId, null);

        public static readonly IComparer<IMMessage> CompareById = new Comparer();

        private class Comparer : IComparer<IMMessage>
        {
            public int Compare(IMMessage x, IMMessage y)
            {
                if (ReferenceEquals(x, y))
                    return 0;

                // Null sorts before any message.
                if (x == null)
                    return -1;

                if (y == null)
                    return 1;

                if (x.MessageId == y.MessageId)
                    return 0;

                // The subtraction can overflow for ids far apart, for example long.MinValue
                // against 1, which reverses the sign of the result.
                return x.MessageId - y.MessageId < 0 ? -1 : 1;
            }
        }
        #endregion

    }
}
