// Stand-in for the IceLink core library (media engine, not served): SDP text in and out (RFC 4566), with the
// rtpmap, fmtp, ptime, mid and candidate attributes understood and every other line kept as it was.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace VALMEBEX.IceLink.Sdp
{
    public enum AttributeType
    {
        Unknown,
        RtpMap,
        FormatParameters,
        PacketTime,
        MediaStreamId,
        Candidate
    }

    /// <summary>
    /// An "a=name[:value]" line.
    /// </summary>
    public class Attribute
    {
        private readonly string _Value;

        public Attribute(string name, string value)
        {
            Name = name;
            _Value = value;
        }

        public string Name { get; private set; }

        public virtual AttributeType AttributeType
        {
            get { return AttributeType.Unknown; }
        }

        protected virtual string Value
        {
            get { return _Value; }
        }

        public override string ToString()
        {
            var value = Value;
            return "a=" + Name + (value == null ? string.Empty : ":" + value);
        }

        public static Attribute Parse(string line)
        {
            var text = line.StartsWith("a=") ? line.Substring(2) : line;
            var colon = text.IndexOf(':');
            var name = colon < 0 ? text : text.Substring(0, colon);
            var value = colon < 0 ? null : text.Substring(colon + 1);
            int number;
            switch (name)
            {
                case "rtpmap":
                    var map = Rtp.MapAttribute.ParseValue(value);
                    if (map != null)
                    {
                        return map;
                    }
                    break;
                case "fmtp":
                    var space = value == null ? -1 : value.IndexOf(' ');
                    if (space > 0 && int.TryParse(value.Substring(0, space), out number))
                    {
                        return new FormatParametersAttribute(number, value.Substring(space + 1));
                    }
                    break;
                case "mid":
                    return new MediaStreamIdAttribute(value);
                case "candidate":
                    var candidate = Ice.CandidateAttribute.ParseValue(value);
                    if (candidate != null)
                    {
                        return candidate;
                    }
                    break;
                case "ptime":
                    if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
                    {
                        return new PacketTimeAttribute(number);
                    }
                    break;
            }
            return new Attribute(name, value);
        }
    }

    /// <summary>
    /// "a=fmtp:&lt;format&gt; &lt;name=value;...&gt;".
    /// </summary>
    public class FormatParametersAttribute : Attribute
    {
        public FormatParametersAttribute(int format, string formatSpecificParameters)
            : base("fmtp", null)
        {
            Format = format;
            FormatSpecificParameters = formatSpecificParameters;
        }

        public override AttributeType AttributeType
        {
            get { return AttributeType.FormatParameters; }
        }

        public int Format { get; private set; }

        public string FormatSpecificParameters { get; set; }

        protected override string Value
        {
            get { return Format.ToString(CultureInfo.InvariantCulture) + " " + FormatSpecificParameters; }
        }

        internal List<KeyValuePair<string, string>> GetParameters()
        {
            return (FormatSpecificParameters ?? string.Empty)
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(p => p.Trim())
                .Where(p => p.Length > 0)
                .Select(p =>
                {
                    var equals = p.IndexOf('=');
                    return equals < 0
                        ? new KeyValuePair<string, string>(p, null)
                        : new KeyValuePair<string, string>(p.Substring(0, equals).Trim(), p.Substring(equals + 1).Trim());
                })
                .ToList();
        }
    }

    /// <summary>
    /// "a=ptime:&lt;milliseconds&gt;".
    /// </summary>
    public class PacketTimeAttribute : Attribute
    {
        public PacketTimeAttribute(int packetTime)
            : base("ptime", null)
        {
            PacketTime = packetTime;
        }

        public override AttributeType AttributeType
        {
            get { return AttributeType.PacketTime; }
        }

        public int PacketTime { get; private set; }

        protected override string Value
        {
            get { return PacketTime.ToString(CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// "a=mid:&lt;identification-tag&gt;" (RFC 5888).
    /// </summary>
    public class MediaStreamIdAttribute : Attribute
    {
        public MediaStreamIdAttribute(string identificationTag)
            : base("mid", null)
        {
            IdentificationTag = identificationTag;
        }

        public override AttributeType AttributeType
        {
            get { return AttributeType.MediaStreamId; }
        }

        public string IdentificationTag { get; private set; }

        protected override string Value
        {
            get { return IdentificationTag; }
        }
    }

    /// <summary>
    /// The "m=&lt;media&gt; &lt;port&gt; &lt;proto&gt; &lt;fmt ...&gt;" line.
    /// </summary>
    public class Media
    {
        public Media(string mediaType, string transportPort, string transportProtocol, string formatDescription)
        {
            MediaType = mediaType;
            TransportPort = transportPort;
            TransportProtocol = transportProtocol;
            FormatDescription = formatDescription;
        }

        public string MediaType { get; set; }

        public string TransportPort { get; set; }

        public string TransportProtocol { get; set; }

        public string FormatDescription { get; set; }

        public static Media Parse(string line)
        {
            var parts = line.Substring(2).Split(new[] { ' ' }, 4);
            return new Media(parts[0], parts.Length > 1 ? parts[1] : null, parts.Length > 2 ? parts[2] : null, parts.Length > 3 ? parts[3] : null);
        }

        public override string ToString()
        {
            return "m=" + string.Join(" ", new[] { MediaType, TransportPort, TransportProtocol, FormatDescription }.Where(p => p != null));
        }
    }

    /// <summary>
    /// An m= section: the media line, its other lines (c=, b=, ...) and its attributes.
    /// </summary>
    public class MediaDescription
    {
        private readonly List<string> _Lines = new List<string>();
        private readonly List<Attribute> _MediaAttributes = new List<Attribute>();

        public MediaDescription(Media media)
        {
            Media = media;
        }

        public Media Media { get; private set; }

        public Attribute[] MediaAttributes
        {
            get { return _MediaAttributes.ToArray(); }
        }

        public void AddMediaAttribute(Attribute attribute)
        {
            _MediaAttributes.Add(attribute);
        }

        public bool RemoveMediaAttribute(Attribute attribute)
        {
            return _MediaAttributes.Remove(attribute);
        }

        public bool IsAudio
        {
            get { return Media.MediaType == "audio"; }
        }

        public bool IsVideo
        {
            get { return Media.MediaType == "video"; }
        }

        public Ice.CandidateAttribute[] GetCandidateAttributes()
        {
            return _MediaAttributes.OfType<Ice.CandidateAttribute>().ToArray();
        }

        public MediaStreamIdAttribute GetMediaStreamIdentifierAttribute()
        {
            return _MediaAttributes.OfType<MediaStreamIdAttribute>().FirstOrDefault();
        }

        internal void AddLine(string line)
        {
            _Lines.Add(line);
        }

        /// <summary>
        /// The rtpmap of the format: name (any case), clock rate and encoding parameters (none counts as equal
        /// to none) must match.
        /// </summary>
        public Rtp.MapAttribute GetRtpMapAttribute(string formatName, int clockRate, string formatParameters)
        {
            return _MediaAttributes.OfType<Rtp.MapAttribute>().FirstOrDefault(m =>
                string.Equals(m.FormatName, formatName, StringComparison.OrdinalIgnoreCase)
                && m.ClockRate == clockRate
                && string.Equals(m.FormatParameters ?? string.Empty, formatParameters ?? string.Empty, StringComparison.OrdinalIgnoreCase));
        }

        public string GetFormatParameterValue(int payloadType, string name)
        {
            var attribute = GetFormatParametersAttribute(payloadType);
            if (attribute == null)
            {
                return null;
            }
            return attribute.GetParameters().Where(p => p.Key == name).Select(p => p.Value).FirstOrDefault();
        }

        /// <summary>
        /// Sets one parameter of the payload type's fmtp line, adding the line if there is none.
        /// </summary>
        public void SetFormatParameterValue(int payloadType, string name, string value)
        {
            var attribute = GetFormatParametersAttribute(payloadType);
            if (attribute == null)
            {
                attribute = new FormatParametersAttribute(payloadType, string.Empty);
                AddMediaAttribute(attribute);
            }
            var parameters = attribute.GetParameters();
            var index = parameters.FindIndex(p => p.Key == name);
            var parameter = new KeyValuePair<string, string>(name, value);
            if (index < 0)
            {
                parameters.Add(parameter);
            }
            else
            {
                parameters[index] = parameter;
            }
            attribute.FormatSpecificParameters = string.Join(";", parameters.Select(p => p.Value == null ? p.Key : p.Key + "=" + p.Value));
        }

        public PacketTimeAttribute GetPacketTimeAttribute()
        {
            return _MediaAttributes.OfType<PacketTimeAttribute>().FirstOrDefault();
        }

        private FormatParametersAttribute GetFormatParametersAttribute(int payloadType)
        {
            return _MediaAttributes.OfType<FormatParametersAttribute>().FirstOrDefault(f => f.Format == payloadType);
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            text.Append(Media).Append("\r\n");
            foreach (var line in _Lines)
            {
                text.Append(line).Append("\r\n");
            }
            foreach (var attribute in _MediaAttributes)
            {
                text.Append(attribute).Append("\r\n");
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// A session description: the session lines, then the media descriptions.
    /// </summary>
    public class Message
    {
        private readonly List<string> _SessionLines = new List<string>();
        private readonly List<MediaDescription> _MediaDescriptions = new List<MediaDescription>();

        internal void AddSessionLine(string line)
        {
            _SessionLines.Add(line);
        }

        internal void AddMediaDescription(MediaDescription mediaDescription)
        {
            _MediaDescriptions.Add(mediaDescription);
        }

        public MediaDescription[] MediaDescriptions
        {
            get { return _MediaDescriptions.ToArray(); }
        }

        public static Message Parse(string text)
        {
            var message = new Message();
            MediaDescription current = null;
            foreach (var rawLine in text.Split('\n'))
            {
                var line = rawLine.TrimEnd('\r');
                if (line.Length == 0)
                {
                    continue;
                }
                if (line.StartsWith("m="))
                {
                    current = new MediaDescription(Media.Parse(line));
                    message._MediaDescriptions.Add(current);
                }
                else if (current == null)
                {
                    message._SessionLines.Add(line);
                }
                else if (line.StartsWith("a="))
                {
                    current.AddMediaAttribute(Attribute.Parse(line));
                }
                else
                {
                    current.AddLine(line);
                }
            }
            return message;
        }

        public override string ToString()
        {
            var text = new StringBuilder();
            foreach (var line in _SessionLines)
            {
                text.Append(line).Append("\r\n");
            }
            foreach (var mediaDescription in _MediaDescriptions)
            {
                text.Append(mediaDescription);
            }
            return text.ToString();
        }
    }
}

namespace VALMEBEX.IceLink.Sdp.Rtp
{
    /// <summary>
    /// "a=rtpmap:&lt;payload type&gt; &lt;name&gt;/&lt;clock rate&gt;[/&lt;parameters&gt;]".
    /// </summary>
    public class MapAttribute : Attribute
    {
        public MapAttribute(int payloadType, string formatName, int clockRate, string formatParameters)
            : base("rtpmap", null)
        {
            PayloadType = payloadType;
            FormatName = formatName;
            ClockRate = clockRate;
            FormatParameters = formatParameters;
        }

        public override AttributeType AttributeType
        {
            get { return AttributeType.RtpMap; }
        }

        public int PayloadType { get; private set; }

        public string FormatName { get; private set; }

        public int ClockRate { get; private set; }

        public string FormatParameters { get; private set; }

        protected override string Value
        {
            get { return PayloadType.ToString(CultureInfo.InvariantCulture) + " " + FormatName + "/" + ClockRate.ToString(CultureInfo.InvariantCulture) + (FormatParameters == null ? string.Empty : "/" + FormatParameters); }
        }

        internal static MapAttribute ParseValue(string value)
        {
            var space = value == null ? -1 : value.IndexOf(' ');
            int payloadType, clockRate;
            if (space < 0 || !int.TryParse(value.Substring(0, space), out payloadType))
            {
                return null;
            }
            var encoding = value.Substring(space + 1).Split(new[] { '/' }, 3);
            if (encoding.Length < 2 || !int.TryParse(encoding[1], out clockRate))
            {
                return null;
            }
            return new MapAttribute(payloadType, encoding[0], clockRate, encoding.Length > 2 ? encoding[2] : null);
        }
    }
}

namespace VALMEBEX.IceLink.Sdp.Ice
{
    /// <summary>
    /// "a=candidate:&lt;foundation&gt; &lt;component&gt; &lt;transport&gt; &lt;priority&gt; &lt;address&gt; &lt;port&gt; typ &lt;type&gt; [...]" (RFC 8839).
    /// </summary>
    public class CandidateAttribute : Attribute
    {
        public CandidateAttribute(string foundation, int componentId, string protocol, long priority, string connectionAddress, int port, string candidateType, string extensions)
            : base("candidate", null)
        {
            Foundation = foundation;
            ComponentId = componentId;
            Protocol = protocol;
            Priority = priority;
            ConnectionAddress = connectionAddress;
            Port = port;
            CandidateType = candidateType;
            Extensions = extensions;
        }

        public override AttributeType AttributeType
        {
            get { return AttributeType.Candidate; }
        }

        public string Foundation { get; private set; }

        public int ComponentId { get; private set; }

        public string Protocol { get; private set; }

        public long Priority { get; set; }

        public string ConnectionAddress { get; private set; }

        public int Port { get; private set; }

        public string CandidateType { get; private set; }

        /// <summary>
        /// What follows the type (raddr, rport, generation, ...), or null.
        /// </summary>
        public string Extensions { get; private set; }

        protected override string Value
        {
            get
            {
                return string.Join(" ", Foundation, ComponentId.ToString(CultureInfo.InvariantCulture), Protocol, Priority.ToString(CultureInfo.InvariantCulture),
                    ConnectionAddress, Port.ToString(CultureInfo.InvariantCulture), "typ", CandidateType) + (Extensions == null ? string.Empty : " " + Extensions);
            }
        }

        internal static CandidateAttribute ParseValue(string value)
        {
            var parts = (value ?? string.Empty).Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
            int componentId, port;
            long priority;
            if (parts.Length < 8 || parts[6] != "typ" || !int.TryParse(parts[1], out componentId) || !long.TryParse(parts[3], out priority) || !int.TryParse(parts[5], out port))
            {
                return null;
            }
            return new CandidateAttribute(parts[0], componentId, parts[2], priority, parts[4], port, parts[7], parts.Length > 8 ? parts[8] : null);
        }
    }
}
