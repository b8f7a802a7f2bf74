// Stand-in for the IceLink core library (media engine, not served): a peer connection. Offers and answers are
// written from the formats of the streams' local and remote media and parsed back with the SDP classes; the
// answer keeps the formats both sides have, in the offerer's order. Remote candidates are kept as data; no
// candidates are gathered and no ICE checks, DTLS or RTP take place. Once the offer and the answer are applied
// the connection goes to Connecting and then, from the thread pool, to Connected; without an answer it fails
// after Timeout. Close goes through Closing to Closed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json;
using VALMEBEX.IceLink.Sdp.Ice;

namespace VALMEBEX.IceLink
{
    /// <summary>
    /// Negotiates formats from each stream's GetFormats, which keeps the local encoders' output
    /// formats that the remote decoders also take, or uses whichever side exists, and matches
    /// streams to m= sections by position. SetRemoteDescription takes the first format of the
    /// section that the stream supports and rejects the description when an audio stream gets none,
    /// while a video stream is simply left without a format. WriteSdp numbers offered formats 0 or
    /// 8 for PCMU or PCMA at 8000 Hz and 96 upward for the rest, so PCMU, then another format, then
    /// PCMA get 0, 96 and 8; a section with no format gets port 0. CheckConnect leaves New only
    /// when signalling is Stable and both descriptions are set, and its pooled work item starts the
    /// streams before Connected. SetState ignores repeats and any change after Closed, and after
    /// Failed it allows only Closing; exceptions from event handlers are logged, not thrown.
    /// </summary>
    public enum StreamDirection
    {
        Unset,
        SendReceive,
        SendOnly,
        ReceiveOnly,
        Inactive
    }

    public enum ConnectionState
    {
        New,
        Initializing,
        Connecting,
        Connected,
        Failing,
        Failed,
        Closing,
        Closed
    }

    public enum SignallingState
    {
        New,
        HaveLocalOffer,
        HaveRemoteOffer,
        Stable,
        Closed
    }

    public enum IceGatheringState
    {
        New,
        Gathering,
        Complete,
        Failed,
        Closed
    }

    public enum IceRole
    {
        Controlling,
        Controlled
    }

    public enum TrickleIcePolicy
    {
        NotSupported,
        HalfTrickle,
        FullTrickle
    }

    public enum SessionDescriptionType
    {
        Offer,
        Answer
    }

    public class SessionDescription
    {
        public SessionDescriptionType Type { get; set; }

        public Sdp.Message SdpMessage { get; set; }

        public override string ToString()
        {
            return SdpMessage?.ToString();
        }
    }

    public class Candidate
    {
        public Sdp.Ice.CandidateAttribute SdpCandidateAttribute { get; set; }

        /// <summary>
        /// Index of the m= section the candidate belongs to.
        /// </summary>
        public int SdpMediaIndex { get; set; }
    }

    /// <summary>
    /// A stream of a connection: its direction and, once negotiated, its format and payload type.
    /// </summary>
    public abstract class MediaStream
    {
        protected MediaStream(string mediaType)
        {
            MediaType = mediaType;
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");

        internal string MediaType { get; private set; }

        public StreamDirection LocalDirection { get; set; } = StreamDirection.SendReceive;

        public StreamDirection RemoteDirection { get; internal set; }

        /// <summary>
        /// The local direction as the remote one allows it; the local one until an answer is applied.
        /// </summary>
        public StreamDirection Direction
        {
            get
            {
                if (RemoteDirection == StreamDirection.Unset)
                {
                    return LocalDirection;
                }
                return ToDirection(Sends(LocalDirection) && Receives(RemoteDirection), Receives(LocalDirection) && Sends(RemoteDirection));
            }
        }

        /// <summary>
        /// The local direction for the next offer or answer.
        /// </summary>
        public Error ChangeDirection(StreamDirection direction)
        {
            if (direction == StreamDirection.Unset)
            {
                return new Error(ErrorCode.Unknown, "A stream direction must be set.");
            }
            LocalDirection = direction;
            return null;
        }

        internal static bool Sends(StreamDirection direction)
        {
            return direction == StreamDirection.SendReceive || direction == StreamDirection.SendOnly;
        }

        internal static bool Receives(StreamDirection direction)
        {
            return direction == StreamDirection.SendReceive || direction == StreamDirection.ReceiveOnly;
        }

        internal static StreamDirection ToDirection(bool send, bool receive)
        {
            return send ? (receive ? StreamDirection.SendReceive : StreamDirection.SendOnly) : (receive ? StreamDirection.ReceiveOnly : StreamDirection.Inactive);
        }

        /// <summary>
        /// Name, clock rate and encoding parameters of what the stream can send and receive.
        /// </summary>
        internal abstract Tuple<string, int, string>[] GetFormats();

        /// <summary>
        /// The agreed format, or null.
        /// </summary>
        public Tuple<string, int, string> Format { get; internal set; }

        internal virtual void Start()
        {
        }
    }

    public class AudioStream : MediaStream
    {
        public AudioStream(LocalMedia localMedia, RemoteMedia remoteMedia)
            : base("audio")
        {
            LocalMedia = localMedia;
            RemoteMedia = remoteMedia;
        }

        public LocalMedia LocalMedia { get; private set; }

        public RemoteMedia RemoteMedia { get; private set; }

        /// <summary>
        /// Raised for each encoded frame that goes out.
        /// </summary>
        public event Action1<AudioFrame> OnRaiseFrame;

        /// <summary>
        /// Raised for each frame that comes in; no frames come in without RTP.
        /// </summary>
        public event Action1<AudioFrame> OnReceiveFrame;

        /// <summary>
        /// Raised for each frame that comes in once it is decoded; no frames come in without RTP.
        /// </summary>
        public event Action1<AudioFrame> OnProcessedFrame;

        /// <summary>
        /// Clock rate and channels of the agreed format.
        /// </summary>
        public AudioConfig Config
        {
            get { return Format == null ? null : new AudioConfig(Format.Item2, Format.Item3 == null ? 1 : int.Parse(Format.Item3, CultureInfo.InvariantCulture)); }
        }

        /// <summary>
        /// The jitter of each receiver in RTP clock units; none without RTP.
        /// </summary>
        public int[] GetCurrentReceiverJitter()
        {
            return new int[0];
        }

        internal override Tuple<string, int, string>[] GetFormats()
        {
            var sent = LocalMedia?.AudioEncoders.Select(e => Tuple.Create(e.OutputFormat.Name, e.OutputFormat.ClockRate, e.OutputFormat.Parameters)).ToArray();
            var received = RemoteMedia?.AudioDecoders.Select(d => Tuple.Create(d.InputFormat.Name, d.InputFormat.ClockRate, d.InputFormat.Parameters)).ToArray();
            return sent == null ? received : received == null ? sent : sent.Where(received.Contains).ToArray();
        }

        /// <summary>
        /// Captured audio goes to the encoder of the agreed format.
        /// </summary>
        internal override void Start()
        {
            if (LocalMedia != null && Format != null)
            {
                LocalMedia.SetActiveAudioEncoder(new AudioFormat(Format.Item1, Config));
                foreach (var encoder in LocalMedia.AudioEncoders.Where(e => e.OutputFormat.Name == Format.Item1))
                {
                    encoder.OnRaiseFrame += f => OnRaiseFrame?.Invoke(f);
                }
            }
        }
    }

    public class VideoStream : MediaStream
    {
        public VideoStream(LocalMedia localMedia, RemoteMedia remoteMedia)
            : base("video")
        {
            LocalMedia = localMedia;
            RemoteMedia = remoteMedia;
        }

        public LocalMedia LocalMedia { get; private set; }

        public RemoteMedia RemoteMedia { get; private set; }

        internal override Tuple<string, int, string>[] GetFormats()
        {
            var sent = LocalMedia?.VideoEncoders.Select(e => Tuple.Create(e.OutputFormat.Name, e.OutputFormat.ClockRate, (string)null)).ToArray();
            var received = RemoteMedia?.VideoDecoders.Select(d => Tuple.Create(d.InputFormat.Name, d.InputFormat.ClockRate, (string)null)).ToArray();
            return sent == null ? received : received == null ? sent : sent.Where(received.Contains).ToArray();
        }
    }

    public class Connection
    {
        private static readonly Random _Random = new Random();
        private readonly object _Lock = new object();
        private readonly MediaStream[] _Streams;
        private readonly List<Candidate> _RemoteCandidates = new List<Candidate>();
        private readonly string _SessionId;
        private readonly string _IceUfrag;
        private readonly string _IcePassword;
        private long _IceTieBreaker;
        private int _SessionVersion;
        private Timer _Timer;

        public Connection(AudioStream audioStream)
            : this(new MediaStream[] { audioStream })
        {
        }

        public Connection(AudioStream audioStream, VideoStream videoStream)
            : this(new MediaStream[] { audioStream, videoStream })
        {
        }

        public Connection(MediaStream[] streams)
        {
            _Streams = streams.Where(s => s != null).ToArray();
            lock (_Random)
            {
                _SessionId = _Random.Next(1, int.MaxValue).ToString(CultureInfo.InvariantCulture);
                _IceUfrag = RandomText(8);
                _IcePassword = RandomText(24);
                _IceTieBreaker = ((long)_Random.Next() << 32) | (uint)_Random.Next();
            }
        }

        private static string RandomText(int length)
        {
            const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
            return new string(Enumerable.Range(0, length).Select(i => chars[_Random.Next(chars.Length)]).ToArray());
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");

        public AudioStream[] AudioStreams
        {
            get { return _Streams.OfType<AudioStream>().ToArray(); }
        }

        public VideoStream[] VideoStreams
        {
            get { return _Streams.OfType<VideoStream>().ToArray(); }
        }

        public AudioStream AudioStream
        {
            get { return AudioStreams.FirstOrDefault(); }
        }

        public IceServer[] IceServers { get; set; }

        /// <summary>
        /// The first ICE server, or null when there is none.
        /// </summary>
        public IceServer IceServer
        {
            get { return IceServers?.FirstOrDefault(); }
        }

        public TrickleIcePolicy TrickleIcePolicy { get; set; }

        /// <summary>
        /// Milliseconds from the first description to Connected before the connection fails.
        /// </summary>
        public int Timeout { get; set; } = 120000;

        public IceRole IceRole { get; private set; }

        public ConnectionState State { get; private set; }

        public SignallingState SignallingState { get; private set; }

        public IceGatheringState GatheringState { get; private set; }

        public SessionDescription LocalDescription { get; private set; }

        public SessionDescription RemoteDescription { get; private set; }

        public Candidate[] RemoteCandidates
        {
            get { lock (_Lock) return _RemoteCandidates.ToArray(); }
        }

        public event Action1<Connection> OnStateChange;

        public event Action1<Connection> OnSignallingStateChange;

        public event Action1<Connection> OnGatheringStateChange;

        public event Action2<Connection, Candidate> OnLocalCandidate;

        public event Action2<Connection, Candidate> OnRemoteCandidate;

        public event Action2<Connection, SessionDescription> OnLocalDescription;

        public Future<SessionDescription> CreateOffer()
        {
            return Promise<SessionDescription>.ResolveNow(new SessionDescription { Type = SessionDescriptionType.Offer, SdpMessage = WriteSdp(null) });
        }

        public Future<SessionDescription> CreateAnswer()
        {
            var remote = RemoteDescription;
            if (remote == null || remote.Type != SessionDescriptionType.Offer)
            {
                return Promise<SessionDescription>.RejectNow(new InvalidOperationException("An answer needs a remote offer."));
            }
            return Promise<SessionDescription>.ResolveNow(new SessionDescription { Type = SessionDescriptionType.Answer, SdpMessage = WriteSdp(remote.SdpMessage) });
        }

        public Future<SessionDescription> SetLocalDescription(SessionDescription description)
        {
            if (State == ConnectionState.Closed || State == ConnectionState.Failed)
            {
                return Promise<SessionDescription>.RejectNow(new InvalidOperationException("The connection is " + State + "."));
            }
            LocalDescription = description;
            if (description.Type == SessionDescriptionType.Offer)
            {
                IceRole = IceRole.Controlling;
                SetSignallingState(SignallingState.HaveLocalOffer);
            }
            else
            {
                SetSignallingState(SignallingState.Stable);
            }
            Raise(OnLocalDescription, description);
            if (GatheringState == IceGatheringState.New)
            {
                SetGatheringState(IceGatheringState.Gathering);
                SetGatheringState(IceGatheringState.Complete);
                StartTimer();
            }
            CheckConnect();
            return Promise<SessionDescription>.ResolveNow(description);
        }

        public Future<SessionDescription> SetRemoteDescription(SessionDescription description)
        {
            if (State == ConnectionState.Closed || State == ConnectionState.Failed)
            {
                return Promise<SessionDescription>.RejectNow(new InvalidOperationException("The connection is " + State + "."));
            }
            var mediaDescriptions = description.SdpMessage.MediaDescriptions;
            for (var i = 0; i < _Streams.Length; i++)
            {
                var mediaDescription = i < mediaDescriptions.Length ? mediaDescriptions[i] : null;
                var format = mediaDescription == null ? null : ReadFormats(mediaDescription).Select(f => f.Item2).FirstOrDefault(_Streams[i].GetFormats().Contains);
                if (format == null && _Streams[i] is AudioStream)
                {
                    return Promise<SessionDescription>.RejectNow(new Exception(new Error(ErrorCode.SdpNoCommonFormat, "The remote description has no audio format in common with the local media.").GetDescription()));
                }
                _Streams[i].Format = format;
                _Streams[i].RemoteDirection = mediaDescription == null ? StreamDirection.Inactive : ReadDirection(mediaDescription);
            }
            RemoteDescription = description;
            if (description.Type == SessionDescriptionType.Offer)
            {
                IceRole = IceRole.Controlled;
                SetSignallingState(SignallingState.HaveRemoteOffer);
            }
            else
            {
                SetSignallingState(SignallingState.Stable);
            }
            for (var i = 0; i < mediaDescriptions.Length; i++)
            {
                foreach (var attribute in mediaDescriptions[i].GetCandidateAttributes())
                {
                    AddRemoteCandidate(new Candidate { SdpCandidateAttribute = attribute, SdpMediaIndex = i });
                }
            }
            CheckConnect();
            return Promise<SessionDescription>.ResolveNow(description);
        }

        public Future<Candidate> AddRemoteCandidate(Candidate candidate)
        {
            lock (_Lock)
            {
                _RemoteCandidates.Add(candidate);
            }
            Raise(OnRemoteCandidate, candidate);
            return Promise<Candidate>.ResolveNow(candidate);
        }

        public bool Close()
        {
            lock (_Lock)
            {
                if (State == ConnectionState.Closing || State == ConnectionState.Closed)
                {
                    return false;
                }
                _Timer?.Dispose();
            }
            SetState(ConnectionState.Closing);
            SetSignallingState(SignallingState.Closed);
            SetGatheringState(IceGatheringState.Closed);
            SetState(ConnectionState.Closed);
            return true;
        }

        public Future<ConnectionStats> GetStats()
        {
            var now = DateTime.UtcNow;
            var transport = new TransportStats
            {
                LocalCandidates = new CandidateStats[0],
                RemoteCandidates = RemoteCandidates.Select(c => CandidateStats.FromAttribute(c.SdpCandidateAttribute)).ToArray()
            };
            return Promise<ConnectionStats>.ResolveNow(new ConnectionStats
            {
                Id = Id,
                Timestamp = now,
                MediaStreams = _Streams.Select(s => new MediaStreamStats { Id = s.Id, Timestamp = now, Transport = transport }).ToArray()
            });
        }

        private void CheckConnect()
        {
            lock (_Lock)
            {
                if (State != ConnectionState.New || SignallingState != SignallingState.Stable || LocalDescription == null || RemoteDescription == null)
                {
                    return;
                }
                State = ConnectionState.Connecting;
            }
            Raise(OnStateChange);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                lock (_Lock)
                {
                    if (State != ConnectionState.Connecting)
                    {
                        return;
                    }
                    _Timer?.Dispose();
                }
                foreach (var stream in _Streams)
                {
                    stream.Start();
                }
                SetState(ConnectionState.Connected);
            });
        }

        private void StartTimer()
        {
            _Timer = new Timer(_ =>
            {
                lock (_Lock)
                {
                    if (State != ConnectionState.New && State != ConnectionState.Connecting)
                    {
                        return;
                    }
                }
                Log.Debug("Connection " + Id + " timed out after " + Timeout + "ms.");
                SetState(ConnectionState.Failing);
                SetState(ConnectionState.Failed);
            }, null, Timeout, System.Threading.Timeout.Infinite);
        }

        private void SetState(ConnectionState state)
        {
            lock (_Lock)
            {
                if (State == state || State == ConnectionState.Closed || (State == ConnectionState.Failed && state != ConnectionState.Closing))
                {
                    return;
                }
                State = state;
            }
            Raise(OnStateChange);
        }

        private void SetSignallingState(SignallingState state)
        {
            SignallingState = state;
            Raise(OnSignallingStateChange);
        }

        private void SetGatheringState(IceGatheringState state)
        {
            GatheringState = state;
            Raise(OnGatheringStateChange);
        }

        private void Raise(Action1<Connection> handler)
        {
            try
            {
                handler?.Invoke(this);
            }
            catch (Exception ex)
            {
                Log.Error("Connection event handler failed.", ex);
            }
        }

        private void Raise<T>(Action2<Connection, T> handler, T value)
        {
            try
            {
                handler?.Invoke(this, value);
            }
            catch (Exception ex)
            {
                Log.Error("Connection event handler failed.", ex);
            }
        }

        /// <summary>
        /// Payload type and format of each rtpmap (or static payload type 0 or 8) of the m= line, in its order.
        /// </summary>
        private static IEnumerable<Tuple<int, Tuple<string, int, string>>> ReadFormats(Sdp.MediaDescription mediaDescription)
        {
            var maps = mediaDescription.MediaAttributes.OfType<Sdp.Rtp.MapAttribute>().ToList();
            foreach (var text in (mediaDescription.Media.FormatDescription ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int payloadType;
                if (!int.TryParse(text, out payloadType))
                {
                    continue;
                }
                var map = maps.FirstOrDefault(m => m.PayloadType == payloadType);
                if (map != null)
                {
                    yield return Tuple.Create(payloadType, Tuple.Create(map.FormatName, map.ClockRate, map.FormatParameters));
                }
                else if (payloadType == 0 || payloadType == 8)
                {
                    yield return Tuple.Create(payloadType, Tuple.Create(payloadType == 0 ? AudioFormat.PcmuName : AudioFormat.PcmaName, 8000, (string)null));
                }
            }
        }

        private static StreamDirection ReadDirection(Sdp.MediaDescription mediaDescription)
        {
            var names = mediaDescription.MediaAttributes.Select(a => a.Name).ToList();
            return names.Contains("inactive") ? StreamDirection.Inactive
                : names.Contains("sendonly") ? StreamDirection.SendOnly
                : names.Contains("recvonly") ? StreamDirection.ReceiveOnly
                : StreamDirection.SendReceive;
        }

        /// <summary>
        /// An offer (no remote offer given) or the answer to the remote offer.
        /// </summary>
        private Sdp.Message WriteSdp(Sdp.Message remoteOffer)
        {
            var message = new Sdp.Message();
            message.AddSessionLine("v=0");
            message.AddSessionLine("o=- " + _SessionId + " " + Interlocked.Increment(ref _SessionVersion).ToString(CultureInfo.InvariantCulture) + " IN IP4 127.0.0.1");
            message.AddSessionLine("s=-");
            message.AddSessionLine("t=0 0");
            for (var i = 0; i < _Streams.Length; i++)
            {
                var stream = _Streams[i];
                var remote = remoteOffer == null ? null : remoteOffer.MediaDescriptions.ElementAtOrDefault(i);
                var local = stream.GetFormats();
                var formats = remote == null
                    ? AssignPayloadTypes(local)
                    : ReadFormats(remote).Where(f => local.Contains(f.Item2)).ToList();
                var direction = remote == null ? stream.LocalDirection
                    : MediaStream.ToDirection(MediaStream.Sends(stream.LocalDirection) && MediaStream.Receives(ReadDirection(remote)), MediaStream.Receives(stream.LocalDirection) && MediaStream.Sends(ReadDirection(remote)));
                var port = formats.Count == 0 ? "0" : "9";
                var protocol = remote == null ? "UDP/TLS/RTP/SAVPF" : remote.Media.TransportProtocol;
                var mediaDescription = new Sdp.MediaDescription(new Sdp.Media(stream.MediaType, port, protocol, string.Join(" ", formats.Select(f => f.Item1.ToString(CultureInfo.InvariantCulture)))));
                mediaDescription.AddLine("c=IN IP4 0.0.0.0");
                mediaDescription.AddMediaAttribute(new Sdp.MediaStreamIdAttribute((remote?.GetMediaStreamIdentifierAttribute()?.IdentificationTag) ?? i.ToString(CultureInfo.InvariantCulture)));
                mediaDescription.AddMediaAttribute(new Sdp.Attribute("ice-ufrag", _IceUfrag));
                mediaDescription.AddMediaAttribute(new Sdp.Attribute("ice-pwd", _IcePassword));
                mediaDescription.AddMediaAttribute(new Sdp.Attribute("rtcp-mux", null));
                mediaDescription.AddMediaAttribute(new Sdp.Attribute(DirectionName(direction), null));
                foreach (var format in formats)
                {
                    mediaDescription.AddMediaAttribute(new Sdp.Rtp.MapAttribute(format.Item1, format.Item2.Item1, format.Item2.Item2, format.Item2.Item3));
                }
                message.AddMediaDescription(mediaDescription);
            }
            return message;
        }

        private static List<Tuple<int, Tuple<string, int, string>>> AssignPayloadTypes(Tuple<string, int, string>[] formats)
        {
            var dynamicPayloadType = 96;
            return formats.Select(f => Tuple.Create(
                f.Item1 == AudioFormat.PcmuName && f.Item2 == 8000 ? 0 : f.Item1 == AudioFormat.PcmaName && f.Item2 == 8000 ? 8 : dynamicPayloadType++, f)).ToList();
        }

        private static string DirectionName(StreamDirection direction)
        {
            switch (direction)
            {
                case StreamDirection.SendOnly:
                    return "sendonly";
                case StreamDirection.ReceiveOnly:
                    return "recvonly";
                case StreamDirection.Inactive:
                    return "inactive";
                default:
                    return "sendrecv";
            }
        }
    }

    public class ConnectionStats
    {
        public string Id { get; set; }

        public DateTime Timestamp { get; set; }

        public MediaStreamStats[] MediaStreams { get; set; }

        public MediaStreamStats MediaStream
        {
            get { return MediaStreams?.FirstOrDefault(); }
        }

        public bool IsHost { get; set; }

        public bool IsReflexive { get; set; }

        public bool IsRelayed { get; set; }
    }

    /// <summary>
    /// Statistics of a stream; Sender and Receiver stay null as no RTP flows.
    /// </summary>
    public class MediaStreamStats
    {
        public string Id { get; set; }

        public DateTime Timestamp { get; set; }

        public MediaSenderStats Sender { get; set; }

        public MediaReceiverStats Receiver { get; set; }

        public TransportStats Transport { get; set; }
    }

    public class CodecStats
    {
        public string Name { get; set; }

        public int ClockRate { get; set; }
    }

    public class MediaSenderStats
    {
        public string Id { get; set; }

        public DateTime Timestamp { get; set; }

        public CodecStats Codec { get; set; }

        public long BytesSent { get; set; }

        public long PacketsSent { get; set; }

        public int RoundTripTime { get; set; }
    }

    public class MediaReceiverStats
    {
        public string Id { get; set; }

        public DateTime Timestamp { get; set; }

        public CodecStats Codec { get; set; }

        public long BytesReceived { get; set; }

        public long PacketsReceived { get; set; }

        public long PacketsLost { get; set; }

        public long PacketsDiscarded { get; set; }

        public int Jitter { get; set; }
    }

    public class TransportStats
    {
        public CandidateStats[] LocalCandidates { get; set; }

        public CandidateStats[] RemoteCandidates { get; set; }

        public CandidatePairStats ActiveCandidatePair { get; set; }
    }

    public class CandidatePairStats
    {
        public string LocalCandidateId { get; set; }

        public string RemoteCandidateId { get; set; }
    }

    public class CandidateStats
    {
        public string Id { get; set; }

        public string IPAddress { get; set; }

        public int Port { get; set; }

        public string Protocol { get; set; }

        public string CandidateType { get; set; }

        public long Priority { get; set; }

        internal static CandidateStats FromAttribute(CandidateAttribute attribute)
        {
            return new CandidateStats
            {
                Id = attribute.Foundation + "/" + attribute.ComponentId.ToString(CultureInfo.InvariantCulture),
                IPAddress = attribute.ConnectionAddress,
                Port = attribute.Port,
                Protocol = attribute.Protocol,
                CandidateType = attribute.CandidateType,
                Priority = attribute.Priority
            };
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(this);
        }

        public static CandidateStats FromJson(string json)
        {
            return string.IsNullOrEmpty(json) ? null : JsonConvert.DeserializeObject<CandidateStats>(json);
        }
    }
}
