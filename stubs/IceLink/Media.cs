// Stand-in for the IceLink core library (media engine, not served): local and remote media. The local media
// builds its source and encoders, the remote media its decoders and sink, through the factory methods the
// application overrides; the formats of the encoders and decoders are what a connection offers and answers.
// Captured frames go to the negotiated encoder; nothing is sent or received (no RTP, no network).
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALMEBEX.IceLink
{
    public enum VoiceState
    {
        Unknown,
        Detected,
        NotDetected
    }

    public abstract class LocalMedia
    {
        private AudioEncoder _ActiveAudioEncoder;

        protected LocalMedia(bool disableAudio, bool disableVideo, AecContext aecContext)
        {
            DisableAudio = disableAudio;
            DisableVideo = disableVideo;
            AecContext = aecContext;
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");

        public bool DisableAudio { get; private set; }

        public bool DisableVideo { get; private set; }

        public AecContext AecContext { get; private set; }

        public bool AecDisabled
        {
            get { return AecContext == null; }
        }

        public AudioSource AudioSource { get; protected set; }

        public VideoSource VideoSource { get; protected set; }

        public AudioEncoder[] AudioEncoders { get; protected set; } = new AudioEncoder[0];

        public VideoEncoder[] VideoEncoders { get; protected set; } = new VideoEncoder[0];

        /// <summary>
        /// While set, captured audio is not encoded.
        /// </summary>
        public bool AudioMuted { get; set; }

        public bool VideoMuted { get; set; }

        /// <summary>
        /// The encoder of the format a connection agreed on.
        /// </summary>
        internal void SetActiveAudioEncoder(AudioFormat format)
        {
            _ActiveAudioEncoder = AudioEncoders.FirstOrDefault(e => Formats.Matches(e.OutputFormat, format));
        }

        protected void ForwardAudio(AudioFrame frame)
        {
            var encoder = _ActiveAudioEncoder;
            if (!AudioMuted && encoder != null)
            {
                encoder.ProcessFrame(frame);
            }
        }

        public Future<LocalMedia> Start()
        {
            var promise = new Promise<LocalMedia>();
            Step(AudioSource?.Start(), () => Step(VideoSource?.Start(), () => promise.Resolve(this), promise), promise);
            return promise;
        }

        public Future<LocalMedia> Stop()
        {
            var promise = new Promise<LocalMedia>();
            Step(AudioSource?.Stop(), () => Step(VideoSource?.Stop(), () => promise.Resolve(this), promise), promise);
            return promise;
        }

        private static void Step(Future<object> step, Action0 next, Promise<LocalMedia> promise)
        {
            if (step == null)
            {
                next();
            }
            else
            {
                step.Then(r => next(), e => promise.Reject(e));
            }
        }

        public Future<SourceInput[]> GetVideoSourceInputs()
        {
            return VideoSource == null ? Promise<SourceInput[]>.ResolveNow(new SourceInput[0]) : VideoSource.GetInputs();
        }

        public Future<object> ChangeVideoSourceInput(SourceInput input)
        {
            if (VideoSource != null)
            {
                VideoSource.Input = input;
            }
            return Promise<object>.ResolveNow(null);
        }

        public virtual void Destroy()
        {
            AudioSource?.Destroy();
            VideoSource?.Destroy();
            foreach (var encoder in AudioEncoders)
            {
                encoder.Destroy();
            }
            foreach (var encoder in VideoEncoders)
            {
                encoder.Destroy();
            }
        }
    }

    /// <summary>
    /// Local media whose pipes come from the factory methods; Initialize builds them.
    /// </summary>
    public abstract class RtcLocalMedia<TView> : LocalMedia
    {
        protected RtcLocalMedia(bool disableAudio, bool disableVideo, AecContext aecContext)
            : base(disableAudio, disableVideo, aecContext)
        {
        }

        public ViewSink<TView> ViewSink { get; private set; }

        public TView View
        {
            get { return ViewSink == null ? default(TView) : ViewSink.View; }
        }

        protected void Initialize()
        {
            if (!DisableAudio)
            {
                AudioSource = CreateAudioSource(Opus.Format.DefaultConfig);
                AudioEncoders = new[] { CreateOpusEncoder(Opus.Format.DefaultConfig), CreatePcmuEncoder(G711.Config), CreatePcmaEncoder(G711.Config) }.Where(e => e != null).ToArray();
                if (AudioSource != null)
                {
                    AudioSource.OnRaiseFrame += ForwardAudio;
                    var recorder = CreateAudioRecorder(AudioSource.OutputFormat);
                    recorder?.AddInput(AudioSource);
                }
            }
            if (!DisableVideo)
            {
                VideoSource = CreateVideoSource();
                ViewSink = CreateViewSink();
                VideoEncoders = new[] { CreateVp8Encoder(), CreateVp9Encoder(), CreateH264Encoder() }.Where(e => e != null).ToArray();
                if (VideoSource != null)
                {
                    ViewSink?.AddInput(VideoSource);
                    CreateVideoRecorder(VideoSource.OutputFormat)?.AddInput(VideoSource);
                    var converter = CreateImageConverter(VideoFormat.I420);
                    converter.AddInput(VideoSource);
                    foreach (var encoder in VideoEncoders)
                    {
                        encoder.AddInput(converter);
                    }
                }
            }
        }

        protected abstract AudioSource CreateAudioSource(AudioConfig config);

        protected abstract AudioEncoder CreateOpusEncoder(AudioConfig config);

        protected virtual AudioEncoder CreatePcmaEncoder(AudioConfig config)
        {
            return new G711.Encoder(AudioFormat.PcmaName, config);
        }

        protected virtual AudioEncoder CreatePcmuEncoder(AudioConfig config)
        {
            return new G711.Encoder(AudioFormat.PcmuName, config);
        }

        protected abstract AudioSink CreateAudioRecorder(AudioFormat inputFormat);

        protected abstract VideoSource CreateVideoSource();

        protected abstract VideoSink CreateVideoRecorder(VideoFormat inputFormat);

        protected abstract ViewSink<TView> CreateViewSink();

        protected abstract VideoPipe CreateImageConverter(VideoFormat outputFormat);

        protected abstract VideoEncoder CreateH264Encoder();

        protected abstract VideoEncoder CreateVp8Encoder();

        protected abstract VideoEncoder CreateVp9Encoder();
    }

    public abstract class RemoteMedia
    {
        protected RemoteMedia(bool disableAudio, bool disableVideo, AecContext aecContext)
        {
            DisableAudio = disableAudio;
            DisableVideo = disableVideo;
            AecContext = aecContext;
        }

        public string Id { get; } = Guid.NewGuid().ToString("N");

        public bool DisableAudio { get; private set; }

        public bool DisableVideo { get; private set; }

        public AecContext AecContext { get; private set; }

        public AudioSink ActiveAudioSink { get; protected set; }

        public AudioDecoder[] AudioDecoders { get; protected set; } = new AudioDecoder[0];

        public VideoDecoder[] VideoDecoders { get; protected set; } = new VideoDecoder[0];

        public bool IsRecordingAudio { get; protected set; }

        public bool IsRecordingVideo { get; protected set; }

        public virtual void Destroy()
        {
            ActiveAudioSink?.Destroy();
            foreach (var decoder in AudioDecoders)
            {
                decoder.Destroy();
            }
            foreach (var decoder in VideoDecoders)
            {
                decoder.Destroy();
            }
        }
    }

    /// <summary>
    /// Remote media whose pipes come from the factory methods; Initialize builds them.
    /// </summary>
    public abstract class RtcRemoteMedia<TView> : RemoteMedia
    {
        protected RtcRemoteMedia(bool disableAudio, bool disableVideo, AecContext aecContext)
            : base(disableAudio, disableVideo, aecContext)
        {
        }

        public ViewSink<TView> ViewSink { get; private set; }

        public TView View
        {
            get { return ViewSink == null ? default(TView) : ViewSink.View; }
        }

        protected void Initialize()
        {
            if (!DisableAudio)
            {
                ActiveAudioSink = CreateAudioSink(Opus.Format.DefaultConfig);
                AudioDecoders = new[] { CreateOpusDecoder(Opus.Format.DefaultConfig), CreatePcmuDecoder(G711.Config), CreatePcmaDecoder(G711.Config) }.Where(d => d != null).ToArray();
                var recorder = CreateAudioRecorder(new Pcm.Format(Opus.Format.DefaultConfig));
                foreach (var decoder in AudioDecoders)
                {
                    ActiveAudioSink?.AddInput(decoder);
                    recorder?.AddInput(decoder);
                }
            }
            if (!DisableVideo)
            {
                ViewSink = CreateViewSink();
                VideoDecoders = new[] { CreateVp8Decoder(), CreateVp9Decoder(), CreateH264Decoder() }.Where(d => d != null).ToArray();
                var converter = CreateImageConverter(VideoFormat.Bgr);
                var recorder = CreateVideoRecorder(VideoFormat.I420);
                foreach (var decoder in VideoDecoders)
                {
                    converter.AddInput(decoder);
                    recorder?.AddInput(decoder);
                }
                ViewSink?.AddInput(converter);
            }
        }

        protected abstract AudioSink CreateAudioSink(AudioConfig config);

        protected abstract AudioDecoder CreateOpusDecoder(AudioConfig config);

        protected virtual AudioDecoder CreatePcmaDecoder(AudioConfig config)
        {
            return new G711.Decoder(AudioFormat.PcmaName, config);
        }

        protected virtual AudioDecoder CreatePcmuDecoder(AudioConfig config)
        {
            return new G711.Decoder(AudioFormat.PcmuName, config);
        }

        protected abstract AudioSink CreateAudioRecorder(AudioFormat inputFormat);

        protected abstract VideoSink CreateVideoRecorder(VideoFormat inputFormat);

        protected abstract ViewSink<TView> CreateViewSink();

        protected abstract VideoPipe CreateImageConverter(VideoFormat outputFormat);

        protected abstract VideoDecoder CreateH264Decoder();

        protected abstract VideoDecoder CreateVp8Decoder();

        protected abstract VideoDecoder CreateVp9Decoder();
    }

    /// <summary>
    /// An acoustic echo canceller: the processor and the sink that mixes the remote audio it cancels.
    /// </summary>
    public abstract class AecContext
    {
        protected AecContext()
        {
            Processor = CreateProcessor();
            OutputMixerSink = CreateOutputMixerSink(Processor.OutputConfig);
        }

        public AecPipe Processor { get; private set; }

        public AudioSink OutputMixerSink { get; private set; }

        protected abstract AecPipe CreateProcessor();

        protected abstract AudioSink CreateOutputMixerSink(AudioConfig config);

        public void Destroy()
        {
            Processor.Destroy();
            OutputMixerSink?.Destroy();
        }
    }

    /// <summary>
    /// An echo cancelling pipe. The stand-in cancels nothing: frames pass through unchanged.
    /// </summary>
    public abstract class AecPipe : AudioPipe
    {
        protected AecPipe(AudioConfig config)
            : base(new Pcm.Format(config), new Pcm.Format(config))
        {
        }

        protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
        {
            RaiseFrame(frame);
        }
    }

    internal static class Formats
    {
        public static bool Matches(AudioFormat format1, AudioFormat format2)
        {
            return format1 != null && format2 != null && string.Equals(format1.Name, format2.Name, StringComparison.OrdinalIgnoreCase)
                && format1.ClockRate == format2.ClockRate && (format1.Parameters ?? string.Empty) == (format2.Parameters ?? string.Empty);
        }
    }

    /// <summary>
    /// G.711 (ITU-T): 8 kHz mono audio companded to 8 bits, A-law (PCMA) or mu-law (PCMU).
    /// </summary>
    internal static class G711
    {
        public static AudioConfig Config
        {
            get { return new AudioConfig(8000, 1); }
        }

        public static byte Encode(short sample, bool alaw)
        {
            int value = alaw ? sample >> 3 : sample >> 2;
            int mask;
            if (alaw)
            {
                mask = value >= 0 ? 0xD5 : 0x55;
                value = value >= 0 ? value : -value - 1;
            }
            else
            {
                mask = value >= 0 ? 0xFF : 0x7F;
                value = Math.Min(Math.Abs(value), 8159) + 0x21;
            }
            var segment = 0;
            while (segment < 8 && value >= (alaw ? 0x20 : 0x40) << segment)
            {
                segment++;
            }
            if (segment == 8)
            {
                return (byte)(0x7F ^ mask);
            }
            var shift = alaw ? (segment < 2 ? 1 : segment) : segment + 1;
            return (byte)(((segment << 4) | ((value >> shift) & 0x0F)) ^ mask);
        }

        public static short Decode(byte value, bool alaw)
        {
            if (alaw)
            {
                value ^= 0x55;
                var segment = (value & 0x70) >> 4;
                var t = ((value & 0x0F) << 4) + (segment == 0 ? 8 : 0x108);
                t = segment > 1 ? t << (segment - 1) : t;
                return (short)((value & 0x80) != 0 ? t : -t);
            }
            value = (byte)~value;
            var u = (((value & 0x0F) << 3) + 0x84) << ((value & 0x70) >> 4);
            return (short)((value & 0x80) != 0 ? 0x84 - u : u - 0x84);
        }

        /// <summary>
        /// Takes 16-bit PCM of any rate and channel count; the first channel is taken at 8 kHz.
        /// </summary>
        public class Encoder : AudioEncoder
        {
            private readonly bool _ALaw;

            public Encoder(string name, AudioConfig config)
                : base(new Pcm.Format(config), new AudioFormat(name, G711.Config))
            {
                _ALaw = name == AudioFormat.PcmaName;
            }

            public override string Label
            {
                get { return OutputFormat.Name + " Encoder"; }
            }

            protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
            {
                var input = inputBuffer.DataBuffer;
                var format = inputBuffer.Format ?? InputFormat;
                var step = 2 * format.ChannelCount * Math.Max(1, format.ClockRate / 8000);
                var output = DataBuffer.Allocate(input.Length / step);
                for (var i = 0; i < output.Length; i++)
                {
                    var index = input.Index + i * step;
                    output.Data[i] = Encode((short)(input.Data[index] | (input.Data[index + 1] << 8)), _ALaw);
                }
                var encoded = frame.Clone();
                encoded.AddBuffer(new AudioBuffer(output, OutputFormat));
                RaiseFrame(encoded);
            }
        }

        public class Decoder : AudioDecoder
        {
            private readonly bool _ALaw;

            public Decoder(string name, AudioConfig config)
                : base(new AudioFormat(name, G711.Config), new Pcm.Format(G711.Config))
            {
                _ALaw = name == AudioFormat.PcmaName;
            }

            public override string Label
            {
                get { return InputFormat.Name + " Decoder"; }
            }

            protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
            {
                var input = inputBuffer.DataBuffer;
                var output = DataBuffer.Allocate(input.Length * 2, true);
                for (var i = 0; i < input.Length; i++)
                {
                    var sample = Decode(input.Data[input.Index + i], _ALaw);
                    output.Data[2 * i] = (byte)sample;
                    output.Data[2 * i + 1] = (byte)(sample >> 8);
                }
                var decoded = frame.Clone();
                decoded.AddBuffer(new AudioBuffer(output, OutputFormat));
                RaiseFrame(decoded);
            }
        }
    }
}

namespace VALMEBEX.IceLink.Dmo
{
    /// <summary>
    /// Capture through the Windows voice capture DMO (with echo cancellation). The stand-in has no DMO:
    /// IsSupported is false and a start fails.
    /// </summary>
    public class VoiceCaptureSource : AudioSource
    {
        public VoiceCaptureSource(bool aec)
            : base(new Pcm.Format(new AudioConfig(16000, 1)))
        {
            Aec = aec;
        }

        public static bool IsSupported()
        {
            return false;
        }

        public bool Aec { get; private set; }

        public bool AutomaticGainControl { get; set; }

        public bool NoiseSuppression { get; set; }

        public bool NoiseFill { get; set; }

        public SinkOutput RenderDevice { get; set; }

        public VoiceState VoiceDetected { get; protected set; }

        public override string Label
        {
            get { return "DMO Voice Capture Source"; }
        }

        public override Future<SourceInput[]> GetInputs()
        {
            return Promise<SourceInput[]>.ResolveNow(new SourceInput[0]);
        }

        protected override Future<object> DoStart()
        {
            return Promise<object>.RejectNow(new NotSupportedException("The voice capture DMO is not available."));
        }

        protected override Future<object> DoStop()
        {
            return Promise<object>.ResolveNow(null);
        }
    }

    /// <summary>
    /// Echo cancellation through the Windows DMO; not available in the stand-in.
    /// </summary>
    public class AecProcessor : AecPipe
    {
        public AecProcessor()
            : base(new AudioConfig(16000, 1))
        {
        }

        public static bool IsSupported()
        {
            return false;
        }

        public override string Label
        {
            get { return "DMO AEC Processor"; }
        }
    }
}

namespace VALMEBEX.IceLink.AudioProcessing
{
    /// <summary>
    /// Software echo cancellation for the given echo tail in milliseconds.
    /// </summary>
    public class AecProcessor : AecPipe
    {
        public AecProcessor(AudioConfig config, int tailLength)
            : base(config)
        {
            TailLength = tailLength;
        }

        /// <summary>
        /// Only kept: the pass-through AecPipe never reads it, so in this stub no echo is cancelled
        /// whatever the tail length, unlike a working echo canceller, which uses the tail to match
        /// delayed echo.
        /// </summary>
        public int TailLength { get; private set; }

        public override string Label
        {
            get { return "AEC Processor"; }
        }
    }
}

namespace VALMEBEX.IceLink.AForge
{
    /// <summary>
    /// A DirectShow camera; the stand-in has no camera, so a start fails.
    /// </summary>
    public class CameraSource : VideoSource
    {
        public CameraSource(VideoConfig config)
            : base(VideoFormat.Bgr)
        {
            Config = config;
        }

        public VideoConfig Config { get; private set; }

        /// <summary>
        /// Set: the camera's controls (the sliders of a video settings view) are read from the device again at the next
        /// start that opens it. The stand-in has no camera, so it stays set.
        /// </summary>
        public bool ResetForSliders { get; set; }

        public override string Label
        {
            get { return "AForge Camera Source"; }
        }

        public override Future<SourceInput[]> GetInputs()
        {
            return Promise<SourceInput[]>.ResolveNow(new SourceInput[0]);
        }

        protected override Future<object> DoStart()
        {
            return Promise<object>.RejectNow(new NotSupportedException("No camera is available."));
        }

        protected override Future<object> DoStop()
        {
            return Promise<object>.ResolveNow(null);
        }
    }
}

namespace VALMEBEX.IceLink
{
    /// <summary>
    /// Writes frames to a file as records of timestamp (8 bytes), length (4 bytes) and data.
    /// </summary>
    public class AudioRecorder
    {
        private System.IO.FileStream _File;

        /// <summary>
        /// The format is neither kept nor written, so a file names no codec, clock rate or channel
        /// count for its records, whereas a Matroska file records these in its track headers.
        /// </summary>
        public AudioRecorder(string path, AudioFormat format)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public bool Opened
        {
            get { return _File != null; }
        }

        public void Open()
        {
            _File = System.IO.File.Create(Path);
        }

        public void Close()
        {
            _File?.Dispose();
            _File = null;
        }

        public void Write(DataBuffer data, long timestamp)
        {
            var file = _File;
            if (file != null && data != null)
            {
                lock (file)
                {
                    file.Write(BitConverter.GetBytes(timestamp), 0, 8);
                    file.Write(BitConverter.GetBytes(data.Length), 0, 4);
                    file.Write(data.Data, data.Index, data.Length);
                }
            }
        }

        public void Write(AudioBuffer buffer, long timestamp)
        {
            Write(buffer?.DataBuffer, timestamp);
        }
    }

    public class VideoRecorder : AudioRecorder
    {
        /// <summary>
        /// The video format is dropped as well, so each record holds a packed frame's bytes with no
        /// width, height or pixel layout beside them.
        /// </summary>
        public VideoRecorder(string path, VideoFormat format)
            : base(path, null)
        {
        }

        public void Write(VideoBuffer buffer, long timestamp)
        {
            Write(buffer?.ToPacked().DataBuffer, timestamp);
        }
    }

}

namespace VALMEBEX.IceLink.Matroska
{
    /// <summary>
    /// A recorder to a Matroska file. The stand-in writes no Matroska container: see IceLink.AudioRecorder.
    /// </summary>
    public class AudioRecorder : IceLink.AudioRecorder
    {
        public AudioRecorder(string path, AudioFormat format)
            : base(path, format)
        {
        }
    }

    public class VideoRecorder : IceLink.VideoRecorder
    {
        public VideoRecorder(string path, VideoFormat format)
            : base(path, format)
        {
        }
    }

    /// <summary>
    /// A sink that records the audio it gets; the file opens with the first frame.
    /// </summary>
    public class AudioSink : IceLink.AudioSink
    {
        private readonly AudioRecorder _Recorder;

        public AudioSink(string path, AudioFormat inputFormat)
            : base(inputFormat)
        {
            _Recorder = new AudioRecorder(path, inputFormat);
        }

        public override string Label
        {
            get { return "Matroska Audio Sink"; }
        }

        protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
        {
            if (!_Recorder.Opened)
            {
                _Recorder.Open();
            }
            _Recorder.Write(inputBuffer, frame.Timestamp);
        }

        protected override void DoDestroy()
        {
            _Recorder.Close();
        }
    }

    public class VideoSink : IceLink.VideoSink
    {
        private readonly VideoRecorder _Recorder;

        public VideoSink(string path, VideoFormat inputFormat)
            : base(inputFormat)
        {
            _Recorder = new VideoRecorder(path, inputFormat);
        }

        public override string Label
        {
            get { return "Matroska Video Sink"; }
        }

        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
            if (!_Recorder.Opened)
            {
                _Recorder.Open();
            }
            _Recorder.Write(inputBuffer, frame.Timestamp);
        }

        protected override void DoDestroy()
        {
            _Recorder.Close();
        }
    }
}
