/*
 * Encodes PCM frames to Opus through a lazily built native encoder that is recreated whenever the
 * incoming frame duration changes. Settings live in a private EncoderConfig copy and reach the
 * native encoder through SetCodecConfig. The remote SDP's in-band FEC flag decides FEC each time
 * the native encoder is built, and report control frames for this encoder's stream feed a smoothed
 * loss figure that can switch FEC on mid-stream. Bitrate follows the base's target output bitrate,
 * checked on every frame. ApplicationType supplies the fixed codes for the codec application
 * setting.
 */
namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// The Opus encoder encodes PCM data.
    /// </summary>
    /// <example>
    /// <code source="..\..\Audio\ExampleCode\ExampleCode.cs" region="Audio_Packet_Loss_Correction" lang="CS" />
    /// </example>
    public class Encoder : AudioEncoder
    {
        /// <summary>
        /// Created on the first frame and recreated when the frame duration changes; while null,
        /// SetCodecConfig only stores settings.
        /// </summary>
        private Native _Encoder = null;
        /// <summary>
        /// The public getter hands out deep copies of this, so changes take effect only through
        /// SetCodecConfig.
        /// </summary>
        private EncoderConfig _CodecConfig;
        /// <summary>
        /// Set from the remote SDP's useinbandfec parameter; it decides FEC on each rebuild and
        /// gates FEC activation from reports.
        /// </summary>
        private bool _RemoteSupportsFec;
        private long _ReportsReceived;
        /// <summary>
        /// Exponentially smoothed change in reported loss, starting at 0.
        /// </summary>
        private double _SmoothedFractionLoss;
        private double _LastPercentLoss;

        /// <summary>
        /// -1 forces a build on the first frame, since no real frame duration equals it.
        /// </summary>
        private double _PacketTime = -1f;
        /// <summary>
        /// Weight kept from the old smoothed value; each report contributes the remaining 0.25.
        /// </summary>
        private double _PercentLossAlpha = 0.75;
        private double _PercentLossVariance = -1f;

        /// <summary>
        /// Complete encoder configuration.
        /// </summary>
        public EncoderConfig CodecConfig
        {
            get
            {
                return _CodecConfig.DeepCopy();
            }
        }

        /// <summary>
        /// Label.
        /// </summary>
        public override string Label => "Opus Encoder";

        /// <summary>
        /// Create an encoder.
        /// </summary>
        public Encoder() : this(Format.DefaultConfig)
        {
        }

        /// <summary>
        /// Create an encoder.
        /// </summary>
        /// <param name="config">Audio configuration.</param>
        public Encoder(AudioConfig config) : base(new Pcm.Format(config), new Format(config))
        {
            _CodecConfig = new EncoderConfig();
            this.TargetBitrate = 32;
        }

        /// <summary>
        /// Create an Opus encoder and attach it to an audio output.
        /// </summary>
        public Encoder(IAudioOutput input) : this(input.Config)
        {
            AddInput(input);
        }

        /// <summary>
        /// Quality (0-1).
        /// </summary>
        public double Quality
        {
            get
            {
                return _CodecConfig.Complexity / 10d;
            }
            set
            {
                var codecConfig = CodecConfig;
                // Values outside 0-1 are clamped, then truncated to complexity 0-10: 0.57 stores
                // 5, which reads back as 0.5, and 1.4 stores 10.
                var newValue = value < 0d ? 0d : value > 1d ? 1d : value;
                codecConfig.Complexity = (int)(newValue * 10);
                // SetCodecConfig stores the config, and applies it when a native encoder exists.
                SetCodecConfig(codecConfig);
            }
        }

        /// <summary>
        /// Loss percent to trigger forward error correction.
        /// </summary>
        public int PercentLossToTriggerFEC
        {
            get
            {
                // Getter and setter use the same PacketLossPercent field that report handling
                // overwrites with the smoothed loss on its working copy.
                return _CodecConfig.PacketLossPercent;
            }
            set
            {
                var codecConfig = CodecConfig;
                codecConfig.PacketLossPercent = value;
                SetCodecConfig(codecConfig);
            }
        }

        /// <summary>
        /// Disable forward error correction.
        /// </summary>
        public bool DisableFec
        {
            get; set;
        }

        /// <summary>
        /// Set codec configuration.
        /// </summary>
        public int SetCodecConfig(EncoderConfig config)
        {
            // Without a native encoder the config is only stored and 0 is returned; with one, a
            // non-zero native result leaves the stored config unchanged. A deep copy is stored so
            // later edits to the argument have no effect.
            int result = 0;
            if (_Encoder != null)
            {
                result = _Encoder.SetEncoderConfig(config.GetNativeConfig());
            }
            if (result == 0)
            {
                _CodecConfig = config.DeepCopy();
            }
            return result;
        }

        protected override Error DoProcessSdpMediaDescription(Sdp.MediaDescription mediaDescription, bool isOffer, bool isLocalDescription)
        {
            Error error = base.DoProcessSdpMediaDescription(mediaDescription, isOffer, isLocalDescription);
            if (error != null)
            {
                return error;
            }
            // Only the remote description matters; if no rtpmap matches the output format, the
            // previous FEC flag is kept.
            if (!isLocalDescription)
            {
                var rtpMap = mediaDescription.GetRtpMapAttribute(OutputFormat.Name, OutputFormat.ClockRate, OutputFormat.Parameters);
                if (rtpMap != null)
                {
                    _RemoteSupportsFec = mediaDescription.GetFormatParameterValue(rtpMap.PayloadType, "useinbandfec") == "1";
                }
            }
            return null;
        }

        /// <summary>
        /// Process a frame.
        /// </summary>
        protected override void DoProcessFrame(AudioFrame frame, AudioBuffer inputBuffer)
        {
            AudioBuffer outputBuffer = Encode(inputBuffer, OutputFormat, frame.Duration, _RemoteSupportsFec);
            // A null encode raises nothing; otherwise the payload joins the incoming frame, which
            // is raised before the payload is freed.
            if (outputBuffer == null)
            {
                return;
            }
            frame.AddBuffer(outputBuffer);
            RaiseFrame(frame);
            outputBuffer.DataBuffer.Free();
        }

        private AudioBuffer Encode(AudioBuffer buffer, AudioFormat outputFormat, double bufferDuration, bool enableFec)
        {
            // Example: frames of 20 ms then 40 ms destroy the 20 ms encoder and build one for 40
            // ms; equal durations reuse it.
            if (_Encoder == null || bufferDuration != _PacketTime)
            {
                if (_Encoder != null)
                {
                    _Encoder.Destroy();
                }

                _PacketTime = bufferDuration;

                if (_Encoder == null)
                {
                    Log.Debug("Creating new Opus native encoder.");
                }
                else
                {
                    Log.Debug("Recreating Opus native encoder.");
                }

                _Encoder = new Native(true, Config.ClockRate, Config.ChannelCount, _PacketTime);

                // SetCodecConfig now applies the stored settings to the new native encoder,
                // because _Encoder is already set.
                var codecConfig = CodecConfig;
                // On each rebuild, FEC follows the remote's SDP flag, replacing the stored
                // setting, unless DisableFec is set: then the stored setting stays.
                if (!DisableFec)
                {
                    codecConfig.ForwardErrorCorrection = enableFec;
                }
                SetCodecConfig(codecConfig);

                // The new native encoder starts at the current base bitrate; the target check
                // below then moves it if needed.
                _Encoder.Bitrate = Bitrate;
            }

            int currBitrate = Bitrate;
            int targetBitrate = TargetOutputBitrate;
            // Example: Bitrate 32 and target 24 set both native and base to 24, so the next frame
            // sees no change. A non-positive target leaves the bitrate alone, and no log line is
            // written while the current bitrate is not positive.
            if (targetBitrate > 0 && targetBitrate != currBitrate)
            {
                if (currBitrate > 0)
                {
                    Log.Debug($"Changing {Label} bitrate from {currBitrate}kbps to {targetBitrate}kbps.");
                }
                _Encoder.Bitrate = targetBitrate;
                this.Bitrate = targetBitrate;
            }

            var outputBuffer = _Encoder.Encode(buffer, outputFormat);
            if (outputBuffer == null)
            {
                return null;
            }
            // The byte order flag is copied from the output format onto the encoded buffer.
            outputBuffer.DataBuffer.LittleEndian = outputFormat.LittleEndian;
            return outputBuffer;
        }

        /// <summary>
        /// Destroy.
        /// </summary>
        protected override void DoDestroy()
        {
            if (_Encoder != null)
            {
                _Encoder.Destroy();
                // Nulling the field makes a later Encode build a new native encoder.
                _Encoder = null;
            }
        }

        protected override void DoProcessControlFrames(MediaControlFrame[] controlFrames)
        {
            // Reports arriving before the first frame skip loss tracking but still reach the base.
            if (_Encoder != null)
            {
                var codecConfig = CodecConfig;
                var changed = false;
                foreach (var controlFrame in controlFrames)
                {
                    if (controlFrame is ReportControlFrame)
                    {
                        _ReportsReceived++;

                        var reportFrame = (ReportControlFrame)controlFrame;
                        foreach (var report in reportFrame.ReportBlocks)
                        {
                            // Only blocks about this encoder's own stream count. Example, taking
                            // values as fractions as the ×100 does: last 0 and new 0.08 give
                            // change 0.08, smoothed 0.75*0 + 0.25*0.08 = 0.02, PacketLossPercent
                            // 2.
                            if (report.SynchronizationSource == OutputSynchronizationSource)
                            {
                                _PercentLossVariance = MathAssistant.Abs(report.PercentLost - _LastPercentLoss);
                                _LastPercentLoss = report.PercentLost;
                                _SmoothedFractionLoss = (_PercentLossAlpha * _SmoothedFractionLoss) + ((1d - _PercentLossAlpha) * _PercentLossVariance);
                                codecConfig.PacketLossPercent = (int)(_SmoothedFractionLoss * 100);
                                if (!DisableFec)
                                {
                                    // FEC is switched on only when it is off, the remote accepts
                                    // it, and the smoothed figure times 100 reaches the threshold;
                                    // this path never switches it off.
                                    if (!codecConfig.ForwardErrorCorrection && _RemoteSupportsFec && (_SmoothedFractionLoss * 100) >= PercentLossToTriggerFEC)
                                    {
                                        Log.Debug($"Activating FEC for {Label}.");
                                        codecConfig.ForwardErrorCorrection = true;
                                        changed = true;
                                    }
                                }
                            }
                        }
                    }
                }
                // The working copy, with its new PacketLossPercent, is stored only when FEC was
                // switched on.
                if (changed)
                {
                    SetCodecConfig(codecConfig);
                }
            }
            // The base always receives the control frames, whether or not a native encoder exists.
            base.DoProcessControlFrames(controlFrames);
        }
    }

    /// <summary>
    /// Special codes for the codec application. (required)
    /// </summary>
    public sealed class ApplicationType
    {
        /// <summary>
        /// Optimize encoder/settings for voice signals.
        /// </summary>
        public static ApplicationType Voip
        {
            get
            {
                return _Voip;
            }
        }
        private static readonly ApplicationType _Voip = new ApplicationType(2048);

        /// <summary>
        /// Optimize encoder/settings for non-voice signals, like music.
        /// </summary>
        public static ApplicationType Audio
        {
            get
            {
                return _Audio;
            }
        }
        private static readonly ApplicationType _Audio = new ApplicationType(2049);

        /// <summary>
        /// Non-voice signals with lowest latency possible.
        /// </summary>
        public static ApplicationType RestrictedLowDelay
        {
            get
            {
                return _RestrictedLowDelay;
            }
        }
        private static readonly ApplicationType _RestrictedLowDelay = new ApplicationType(2051);

        /// <summary>
        /// Value of the special code.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// Private constructors limit instances to the three static codes, so they can be compared
        /// by reference; EncoderConfig passes Value to the native config.
        /// </summary>
        private ApplicationType()
        {
        }

        private ApplicationType(int value)
        {
            Value = value;
        }
    }
}
