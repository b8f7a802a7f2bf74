// Stand-in for the IceLink core library (media engine, not served): the media pipeline. A pipe takes frames
// from its inputs (ProcessFrame), works on the current buffer (DoProcessFrame) and raises frames to its
// outputs; control frames go the other way. No RTP, network or device is behind it.
using System.Linq;

namespace VALMEBEX.IceLink
{
    public interface IMediaOutput<TFormat, TFrame>
    {
        TFormat OutputFormat { get; }

        event Action1<TFrame> OnRaiseFrame;

        void ProcessControlFrames(MediaControlFrame[] controlFrames);
    }

    public interface IAudioOutput : IMediaOutput<AudioFormat, AudioFrame>
    {
        AudioConfig Config { get; }
    }

    public interface IVideoOutput : IMediaOutput<VideoFormat, VideoFrame>
    {
    }

    public abstract class MediaPipe<TFormat, TFrame, TBuffer> : Dynamic
        where TFormat : class
        where TFrame : MediaFrame<TBuffer>
        where TBuffer : class
    {
        protected MediaPipe(TFormat inputFormat, TFormat outputFormat)
        {
            InputFormat = inputFormat;
            OutputFormat = outputFormat;
        }

        public abstract string Label { get; }

        public TFormat InputFormat { get; private set; }

        public TFormat OutputFormat { get; private set; }

        public event Action1<TFrame> OnRaiseFrame;

        public event Action1<MediaControlFrame[]> OnRaiseControlFrames;

        /// <summary>
        /// Current bitrate in kbps.
        /// </summary>
        public int Bitrate { get; set; }

        /// <summary>
        /// Wanted bitrate in kbps.
        /// </summary>
        public int TargetBitrate { get; set; }

        /// <summary>
        /// The bitrate the pipe should produce now.
        /// </summary>
        public int TargetOutputBitrate
        {
            get { return TargetBitrate; }
        }

        public long OutputSynchronizationSource { get; set; }

        /// <summary>
        /// Connects an input: its frames come to this pipe, this pipe's control frames go to it. A pipe made
        /// without an input format takes the first input's.
        /// </summary>
        public void AddInput(IMediaOutput<TFormat, TFrame> input)
        {
            if (InputFormat == null)
            {
                InputFormat = input.OutputFormat;
            }
            input.OnRaiseFrame += ProcessFrame;
            OnRaiseControlFrames += input.ProcessControlFrames;
        }

        public void AddInputs(IMediaOutput<TFormat, TFrame>[] inputs)
        {
            foreach (var input in inputs)
            {
                AddInput(input);
            }
        }

        public virtual void ProcessFrame(TFrame frame)
        {
            DoProcessFrame(frame, frame.LastBuffer);
        }

        protected abstract void DoProcessFrame(TFrame frame, TBuffer inputBuffer);

        /// <summary>
        /// Keeps the bitrate from following the network's estimate.
        /// </summary>
        public bool StaticOutputBitrate { get; set; }

        protected virtual void RaiseFrame(TFrame frame)
        {
            OnRaiseFrame?.Invoke(frame);
        }

        public void ProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            DoProcessControlFrames(controlFrames);
        }

        /// <summary>
        /// Passes the control frames on towards the inputs.
        /// </summary>
        protected virtual void DoProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            RaiseControlFrames(controlFrames);
        }

        protected void RaiseControlFrames(MediaControlFrame[] controlFrames)
        {
            OnRaiseControlFrames?.Invoke(controlFrames);
        }

        /// <summary>
        /// Hands an SDP media description of an offer or answer to the pipe.
        /// </summary>
        public Error ProcessSdpMediaDescription(Sdp.MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
        {
            return DoProcessSdpMediaDescription(mediaDescription, isOffer, isLocalDescription);
        }

        protected virtual Error DoProcessSdpMediaDescription(Sdp.MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
        {
            return null;
        }

        public void Destroy()
        {
            DoDestroy();
        }

        protected virtual void DoDestroy()
        {
        }

        public override string ToString()
        {
            return Label;
        }
    }

    public abstract class AudioPipe : MediaPipe<AudioFormat, AudioFrame, AudioBuffer>, IAudioOutput
    {
        protected AudioPipe(AudioFormat inputFormat, AudioFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        public AudioConfig Config
        {
            get { return InputFormat.Config; }
        }

        public AudioConfig OutputConfig
        {
            get { return OutputFormat.Config; }
        }

        AudioConfig IAudioOutput.Config
        {
            get { return OutputConfig; }
        }
    }

    public abstract class AudioEncoder : AudioPipe
    {
        protected AudioEncoder(AudioFormat inputFormat, AudioFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }
    }

    public abstract class AudioDecoder : AudioPipe
    {
        private long _NextTimestamp = -1;

        protected AudioDecoder(AudioFormat inputFormat, AudioFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        /// <summary>
        /// Switches off the concealment of lost audio with silence done here.
        /// </summary>
        public bool DisablePlc { get; set; }

        /// <summary>
        /// Milliseconds of audio lost before the current frame.
        /// </summary>
        public int MissingDuration { get; protected set; }

        /// <summary>
        /// Loss shows as a gap in the RTP timestamps: the audio between the expected and the received
        /// timestamp is missing.
        /// </summary>
        public override void ProcessFrame(AudioFrame frame)
        {
            if (_NextTimestamp >= 0 && frame.Timestamp > _NextTimestamp)
            {
                MissingDuration += (int)((frame.Timestamp - _NextTimestamp) * 1000 / InputFormat.ClockRate);
            }
            _NextTimestamp = frame.Timestamp + (long)(frame.Duration * InputFormat.ClockRate / 1000);
            if (!DisablePlc && MissingDuration > 0)
            {
                var plcFrame = new AudioFrame(MissingDuration, GeneratePlc(MissingDuration));
                MissingDuration = 0;
                RaiseFrame(plcFrame);
            }
            base.ProcessFrame(frame);
        }

        /// <summary>
        /// Silence of the given milliseconds in the output format.
        /// </summary>
        protected AudioBuffer GeneratePlc(int duration)
        {
            var length = OutputConfig.ClockRate * duration / 1000 * OutputConfig.ChannelCount * 2;
            return new AudioBuffer(DataBuffer.Allocate(length), OutputFormat) { GeneratedByPlc = true };
        }
    }

    public abstract class VideoPipe : MediaPipe<VideoFormat, VideoFrame, VideoBuffer>, IVideoOutput
    {
        protected VideoPipe(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }
    }

    public abstract class VideoEncoder : VideoPipe
    {
        protected VideoEncoder(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        public abstract bool ForceKeyFrame { get; set; }

        /// <summary>
        /// A key frame request from the far side forces the next frame to be a key frame.
        /// </summary>
        protected override void DoProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            if (controlFrames.OfType<KeyFrameRequestControlFrame>().Any())
            {
                ForceKeyFrame = true;
            }
            base.DoProcessControlFrames(controlFrames);
        }
    }

    public abstract class VideoDecoder : VideoPipe
    {
        protected VideoDecoder(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        /// <summary>
        /// While set, decoding waits for the next key frame.
        /// </summary>
        public bool DelayDecode { get; set; }

        protected abstract bool IsKeyFrame(DataBuffer dataBuffer);

        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
            if (DelayDecode && IsKeyFrame(inputBuffer.DataBuffer))
            {
                DelayDecode = false;
            }
        }

        protected void SendKeyFrameRequest(string reason)
        {
            Log.Debug(reason);
            RaiseControlFrames(new MediaControlFrame[] { new KeyFrameRequestControlFrame() });
        }
    }

    /// <summary>
    /// A video pipe that scales by Scale (-1 or 1: not at all).
    /// </summary>
    public abstract class ImageScalePipe : VideoPipe
    {
        protected ImageScalePipe(VideoFormat outputFormat)
            : base(null, outputFormat)
        {
        }

        protected ImageScalePipe(VideoFormat inputFormat, VideoFormat outputFormat)
            : base(inputFormat, outputFormat)
        {
        }

        public double TargetScale { get; set; } = 1.0;

        public double Scale
        {
            get { return TargetScale; }
        }
    }

    public abstract class VideoSink : MediaPipe<VideoFormat, VideoFrame, VideoBuffer>
    {
        /// <summary>
        /// While set, frames are dropped.
        /// </summary>
        public bool Deactivated { get; set; }

        public override void ProcessFrame(VideoFrame frame)
        {
            if (!Deactivated)
            {
                base.ProcessFrame(frame);
            }
        }

        protected VideoSink(VideoFormat inputFormat)
            : base(inputFormat, null)
        {
        }

        protected VideoSink(IVideoOutput input)
            : this(input.OutputFormat)
        {
            AddInput(input);
        }

        protected VideoSink(IVideoOutput[] inputs)
            : this(inputs[0].OutputFormat)
        {
            AddInputs(inputs);
        }
    }

    /// <summary>
    /// A sink that shows the video in a view of the UI toolkit.
    /// </summary>
    public abstract class ViewSink<TView> : VideoSink
    {
        protected ViewSink(VideoFormat inputFormat)
            : base(inputFormat)
        {
        }

        protected ViewSink(IVideoOutput input)
            : base(input)
        {
        }

        protected ViewSink(IVideoOutput[] inputs)
            : base(inputs)
        {
        }

        public abstract TView View { get; }

        public abstract LayoutScale ViewScale { get; set; }

        public abstract bool ViewMirror { get; set; }

        protected abstract void RenderBuffer(VideoBuffer buffer);

        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
            RenderBuffer(inputBuffer);
        }
    }

    public class SourceInput
    {
        public SourceInput(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }
    }

    public abstract class VideoSource : MediaPipe<VideoFormat, VideoFrame, VideoBuffer>, IVideoOutput
    {
        protected VideoSource(VideoFormat outputFormat)
            : base(null, outputFormat)
        {
        }

        /// <summary>
        /// The device or screen to capture; null for the default.
        /// </summary>
        public SourceInput Input { get; set; }

        public abstract Future<SourceInput[]> GetInputs();

        public MediaSourceState State { get; private set; }

        public Future<object> Start()
        {
            return MediaSource.Run(DoStart, s => State = s, MediaSourceState.Starting, MediaSourceState.Started);
        }

        public Future<object> Stop()
        {
            return MediaSource.Run(DoStop, s => State = s, MediaSourceState.Stopping, MediaSourceState.Stopped);
        }

        protected abstract Future<object> DoStart();

        protected abstract Future<object> DoStop();

        /// <summary>
        /// A source has no input.
        /// </summary>
        protected override void DoProcessFrame(VideoFrame frame, VideoBuffer inputBuffer)
        {
        }
    }

    public class ScreenConfig
    {
        public ScreenConfig(Rectangle region, double frameRate)
        {
            Region = region;
            FrameRate = frameRate;
        }

        /// <summary>
        /// The part of the screen to capture; Rectangle.Empty for all of it.
        /// </summary>
        public Rectangle Region { get; private set; }

        public double FrameRate { get; private set; }
    }

    public abstract class ScreenSourceBase : VideoSource
    {
        protected ScreenSourceBase(VideoFormat outputFormat, ScreenConfig targetConfig)
            : base(outputFormat)
        {
            TargetConfig = targetConfig;
            Config = targetConfig;
        }

        /// <summary>
        /// The configuration wanted; Config is the one in use.
        /// </summary>
        public ScreenConfig TargetConfig { get; set; }

        public ScreenConfig Config { get; protected set; }

        public double FrameRate
        {
            get { return Config.FrameRate; }
        }

        public Rectangle Region
        {
            get { return Config.Region; }
        }
    }
}

namespace VALMEBEX.IceLink
{
    public enum MediaSourceState
    {
        New,
        Starting,
        Started,
        Stopping,
        Stopped
    }

    internal static class MediaSource
    {
        /// <summary>
        /// Runs a start or stop and sets the state before, on success and (to Stopped) on failure.
        /// </summary>
        public static Future<object> Run(Function0<Future<object>> run, Action1<MediaSourceState> setState, MediaSourceState pending, MediaSourceState done)
        {
            setState(pending);
            return run().Then(r => setState(done), e => setState(MediaSourceState.Stopped));
        }
    }

    public class SinkOutput
    {
        public SinkOutput(string id, string name)
        {
            Id = id;
            Name = name;
        }

        public string Id { get; private set; }

        public string Name { get; private set; }
    }

    /// <summary>
    /// A capturer of audio; its frames go to the encoders of the local media.
    /// </summary>
    public abstract class AudioSource : MediaPipe<AudioFormat, AudioFrame, AudioBuffer>, IAudioOutput
    {
        protected AudioSource(AudioFormat outputFormat)
            : base(null, outputFormat)
        {
        }

        AudioConfig IAudioOutput.Config
        {
            get { return OutputFormat.Config; }
        }

        public SourceInput Input { get; set; }

        /// <summary>
        /// Gain applied by the source, 1 for none.
        /// </summary>
        public double Volume { get; set; } = 1.0;

        public MediaSourceState State { get; private set; }

        public abstract Future<SourceInput[]> GetInputs();

        /// <summary>
        /// Takes the input for the next start.
        /// </summary>
        public Future<object> ChangeInput(SourceInput input)
        {
            Input = input;
            return Promise<object>.ResolveNow(null);
        }

        public Future<object> Start()
        {
            return MediaSource.Run(DoStart, s => State = s, MediaSourceState.Starting, MediaSourceState.Started);
        }

        public Future<object> Stop()
        {
            return MediaSource.Run(DoStop, s => State = s, MediaSourceState.Stopping, MediaSourceState.Stopped);
        }

        protected abstract Future<object> DoStart();

        protected abstract Future<object> DoStop();

        /// <summary>
        /// Milliseconds of 16-bit audio in the output format.
        /// </summary>
        protected double CalculateDuration(int dataLength)
        {
            return (double)dataLength / (2 * OutputFormat.ChannelCount) * 1000 / OutputFormat.ClockRate;
        }

        protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
        {
        }
    }

    /// <summary>
    /// A renderer of audio.
    /// </summary>
    public abstract class AudioSink : MediaPipe<AudioFormat, AudioFrame, AudioBuffer>
    {
        protected AudioSink(AudioFormat inputFormat)
            : base(inputFormat, null)
        {
        }

        /// <summary>
        /// While set, frames are dropped.
        /// </summary>
        public bool Deactivated { get; set; }

        public SinkOutput Output { get; set; }

        public virtual Future<SinkOutput[]> GetOutputs()
        {
            return Promise<SinkOutput[]>.ResolveNow(new SinkOutput[0]);
        }

        public override void ProcessFrame(AudioFrame frame)
        {
            if (!Deactivated)
            {
                base.ProcessFrame(frame);
            }
        }
    }

    public class VideoConfig
    {
        public VideoConfig(int width, int height, double frameRate)
        {
            Width = width;
            Height = height;
            FrameRate = frameRate;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public double FrameRate { get; private set; }
    }

    /// <summary>
    /// A video source that raises no frames, for a call without a camera.
    /// </summary>
    public class NullVideoSource : VideoSource
    {
        public NullVideoSource(VideoFormat outputFormat, VideoConfig config)
            : base(outputFormat)
        {
            Config = config;
        }

        public VideoConfig Config { get; private set; }

        public override string Label
        {
            get { return "Null Video Source"; }
        }

        public override Future<SourceInput[]> GetInputs()
        {
            return Promise<SourceInput[]>.ResolveNow(new SourceInput[0]);
        }

        protected override Future<object> DoStart()
        {
            return Promise<object>.ResolveNow(null);
        }

        protected override Future<object> DoStop()
        {
            return Promise<object>.ResolveNow(null);
        }
    }
}
