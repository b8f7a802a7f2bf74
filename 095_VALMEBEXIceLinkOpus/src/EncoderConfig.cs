namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// Complete encoder configuration.
    /// </summary>
    public sealed class EncoderConfig
    {
        private ApplicationType _Application;
        private Signal _Signal;
        private ExpertFrameDuration _ExpertFrameDuration;
        private Bandwidth _MaxBandwidth;
        private Bandwidth _Bandwidth;
        /// <summary>
        /// Holds the native settings. Each wrapper-property setter writes its code here as well as
        /// storing the object.
        /// </summary>
        private NativeEncoderConfig _Config = new NativeEncoderConfig();

        /// <summary>
        /// The (automatic/()automatic) special code.
        /// </summary>
        public static int Auto
        {
            get
            {
                return OpusAuto.Value;
            }
        }

        /// <summary>
        /// Create a new encoder configuration with default values set.
        /// </summary>
        public EncoderConfig()
        {
            // These defaults go straight to the backing fields and bypass the setters. Their codes
            // are not copied into _Config; it keeps its own initial values until a setter runs.
            _Application = ApplicationType.Voip;
            _Signal = VALMEBEX.IceLink.Opus.Signal.Voice;
            _ExpertFrameDuration = VALMEBEX.IceLink.Opus.ExpertFrameDuration.Argument;
            _MaxBandwidth = VALMEBEX.IceLink.Opus.Bandwidth.FullBand;
            _Bandwidth = VALMEBEX.IceLink.Opus.Bandwidth.FullBand;
        }

        /// <summary>
        /// Applications.
        /// </summary>
        public ApplicationType Application
        {
            get
            {
                return _Application;
            }
            set
            {
                _Application = value;
                // The object and its code are stored together so the getter and the native config
                // agree. A null value throws here, after the field has already been assigned.
                _Config.Application = value.Value;
            }
        }

        /// <summary>
        /// Forces the encoder to handle a specific number of channels.
        /// </summary>
        public int ForceChannels
        {
            get
            {
                return _Config.ForceChannels;
            }
            set
            {
                _Config.ForceChannels = value;
            }
        }

        /// <summary>
        /// Maximum bandpass.
        /// </summary>
        public Bandwidth MaxBandwidth
        {
            get
            {
                return _MaxBandwidth;
            }
            set
            {
                _MaxBandwidth = value;
                _Config.MaxBandwidth = value.Value;
            }
        }

        /// <summary>
        /// Bandpass.
        /// </summary>
        public Bandwidth Bandwidth
        {
            get
            {
                return _Bandwidth;
            }
            set
            {
                _Bandwidth = value;
                _Config.Bandwidth = value.Value;
            }
        }

        /// <summary>
        /// Enables/Disables discontinuous transmission.
        /// </summary>
        public int Dtx
        {
            get
            {
                return _Config.Dtx;
            }
            set
            {
                _Config.Dtx = value;
            }
        }

        /// <summary>
        /// Sets encoder complexity.
        /// </summary>
        public int Complexity
        {
            get
            {
                return _Config.Complexity;
            }
            set
            {
                _Config.Complexity = value;
            }
        }

        /// <summary>
        /// <see cref="VALMEBEX.IceLink.Opus.EncoderConfig"/>True if activate; otherwise, <see cref="false"/>. Enables the FEC inband.
        /// </summary>
        public bool ForwardErrorCorrection
        {
            get
            {
                return _Config.ForwardErrorCorrection == 1;
            }
            set
            {
                // The native side uses 1 and 0 for booleans. The getter treats any value other
                // than 1 as false.
                _Config.ForwardErrorCorrection = value
                    ? 1
                    : 0;
            }
        }

        /// <summary>
        /// Percent to trigger forward error correction.
        /// </summary>
        public int PacketLossPercent
        {
            get
            {
                return _Config.PacketLossPercent;
            }
            set
            {
                _Config.PacketLossPercent = value;
            }
        }

        /// <summary>
        /// <see cref="VALMEBEX.IceLink.Opus.EncoderConfig"/>True if variable; otherwise, <see cref="false"/>. Sets encoder bitrate management to off.
        /// </summary>
        public bool IsVbr
        {
            get
            {
                return _Config.IsVbr == 1;
            }
            set
            {
                _Config.IsVbr = value
                    ? 1
                    : 0;
            }
        }

        /// <summary>
        /// <see cref="VALMEBEX.IceLink.Opus.EncoderConfig"/>True if use; otherwise, <see cref="false"/>.
        /// </summary>
        public bool UseConstrainedVBR
        {
            get
            {
                return _Config.UseConstrainedVBR == 1;
            }
            set
            {
                _Config.UseConstrainedVBR = value
                    ? 1
                    : 0;
            }
        }

        /// <summary>
        /// Optimize for voice or music.
        /// </summary>
        public Signal Signal
        {
            get
            {
                return _Signal;
            }
            set
            {
                _Signal = value;
                _Config.Signal = value.Value;
            }
        }

        /// <summary>
        /// Special code for the CELT frame duration.
        /// </summary>
        public ExpertFrameDuration ExpertFrameDuration
        {
            get
            {
                return _ExpertFrameDuration;
            }
            set
            {
                _ExpertFrameDuration = value;
                _Config.ExpertFrameDuration = value.Value;
            }
        }

        /// <summary>
        /// <see cref="VALMEBEX.IceLink.Opus.EncoderConfig"/>True if disable; otherwise, <see cref="false"/>.
        /// </summary>
        public bool IsPredictionDisabled
        {
            get
            {
                return _Config.IsPredictionDisabled == 1;
            }
            set
            {
                _Config.IsPredictionDisabled = value
                    ? 1
                    : 0;
            }
        }

        /// <summary>
        /// Returns the live instance, not a copy, so changes made through it also change this
        /// config.
        /// </summary>
        internal NativeEncoderConfig GetNativeConfig()
        {
            return _Config;
        }

        /// <summary>
        /// Create a deep assignment copy.
        /// </summary>
        public EncoderConfig DeepCopy()
        {
            // The wrapper objects are shared statics, so copying references is enough; only the
            // native config is duplicated. The initializer runs after the default constructor and
            // overwrites its defaults.
            return new EncoderConfig
            {
                _Application = _Application,
                _Signal = _Signal,
                _ExpertFrameDuration = _ExpertFrameDuration,
                _MaxBandwidth = _MaxBandwidth,
                _Bandwidth = _Bandwidth,
                _Config = _Config.DeepCopy()
            };
        }
    }
}
