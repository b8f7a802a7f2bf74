/*
 * Defines fixed option sets for bit depth, end-usage mode and keyframe mode, plus an encoder
 * configuration that wraps a native configuration object. Each option class exposes only static
 * instances, and their integer Value is what gets written to the native side. EncoderConfig
 * forwards plain properties straight to the native object, while option-typed properties also keep
 * the chosen instance so the getter can return it. Encoder reads and stores these settings through
 * DeepCopy and GetNativeConfig.
 */
namespace VALMEBEX.IceLink.Vpx
{
	/// <summary>
	/// The constructors are private, so only the three static instances exist and depths can be
	/// compared by reference. Value carries 8, 10 or 12 to the native config.
	/// </summary>
	public sealed class BitDepth
	{
        public int Value { get; private set; }

        private BitDepth() { }

        private BitDepth(int value)
        {
            Value = value;
        }

        private static readonly BitDepth _Bits8 = new BitDepth(8);
        public static BitDepth Bits8
        {
            get
            {
                return _Bits8;
            }
        }

        private static readonly BitDepth _Bits10 = new BitDepth(10);
        public static BitDepth Bits10
        {
            get
            {
                return _Bits10;
            }
        }

        private static readonly BitDepth _Bits12 = new BitDepth(12);
        public static BitDepth Bits12
        {
            get
            {
                return _Bits12;
            }
        }
    }

    /// <summary>
    /// Only these four instances exist, and their Value, 0 to 3, is the integer EncoderConfig
    /// writes to the native end-usage field.
    /// </summary>
    public sealed class EndUsageMode
    {
        public int Value { get; private set; }

        private EndUsageMode() { }

        private EndUsageMode(int value)
        {
            Value = value;
        }

        private static readonly EndUsageMode _Vbr = new EndUsageMode(0);
        public static EndUsageMode Vbr
        {
            get
            {
                return _Vbr;
            }
        }

        private static readonly EndUsageMode _Cbr = new EndUsageMode(1);
        public static EndUsageMode Cbr
        {
            get
            {
                return _Cbr;
            }
        }

        private static readonly EndUsageMode _CQ = new EndUsageMode(2);
        public static EndUsageMode CQ
        {
            get
            {
                return _CQ;
            }
        }

        private static readonly EndUsageMode _Q = new EndUsageMode(3);
        public static EndUsageMode Q
        {
            get
            {
                return _Q;
            }
        }
    }

    public sealed class KeyframeMode
    {
        public int Value { get; private set; }

        private KeyframeMode() { }

        private KeyframeMode(int value)
        {
            Value = value;
        }

        /// <summary>
        /// Auto carries 1 and Disabled carries 0 to the native keyframe mode field.
        /// </summary>
        private static readonly KeyframeMode _Auto = new KeyframeMode(1);
        public static KeyframeMode Auto
        {
            get
            {
                return _Auto;
            }
        }

        private static readonly KeyframeMode _Disabled = new KeyframeMode(0);
        public static KeyframeMode Disabled
        {
            get
            {
                return _Disabled;
            }
        }

        /// <summary>
        /// This returns the very same instance as Disabled, so the two compare equal by reference
        /// and both write 0.
        /// </summary>
        public static KeyframeMode Fixed
        {
            get
            {
                return Disabled;
            }
        }
    }
    public sealed class EncoderConfig
    {
		/// <summary>
		/// The option is cached alongside the native integer so the getter can hand back the same
		/// instance. The setter reads value.Value, so value must not be null.
		/// </summary>
		private BitDepth _BitDepth;
		public BitDepth BitDepth
		{
			get
			{
				return _BitDepth;
			}
			set
			{
                _BitDepth = value;
                _Config.BitDepth = value.Value;
            }
		}

		/// <summary>
		/// Pass-through properties like this one keep no state of their own; every read and write
		/// goes directly to the native config.
		/// </summary>
		public int InputBitDepth
		{
			get
			{
				return _Config.InputBitDepth;
			}
			set
			{
				_Config.InputBitDepth = value;
			}
		}

		public int LagInFrames
		{
			get
			{
				return _Config.LagInFrames;
			}
			set
			{
				_Config.LagInFrames = value;
			}
		}

		public int Threads
		{
			get
			{
				return _Config.Threads;
			}
			set
			{
				_Config.Threads = value;
			}
		}

		public int DropFrameThreshold
		{
			get
			{
				return _Config.DropFrameThreshold;
			}
			set
			{
				_Config.DropFrameThreshold = value;
			}
		}

		public bool ResizeAllowed
		{
			get
			{
				// The native field holds 1 or 0, and the getter is true only for exactly 1, so any
				// other native value reads as false.
				return _Config.ResizeAllowed == 1;
			}
			set
			{
				_Config.ResizeAllowed = value ? 1 : 0;
			}
		}

		public int ScaledWidth
		{
			get
			{
				return _Config.ScaledWidth;
			}
			set
			{
				_Config.ScaledWidth = value;
			}
		}

		public int ScaledHeight
		{
			get
			{
				return _Config.ScaledHeight;
			}
			set
			{
				_Config.ScaledHeight = value;
			}
		}

		public int ResizeUpThreshold
		{
			get
			{
				return _Config.ResizeUpThreshold;
			}
			set
			{
				_Config.ResizeUpThreshold = value;
			}
		}

		public int ResizeDownThreshold
		{
			get
			{
				return _Config.ResizeDownThreshold;
			}
			set
			{
				_Config.ResizeDownThreshold = value;
			}
		}

		public int MinQuantizer
		{
			get
			{
				return _Config.MinQuantizer;
			}
			set
			{
				_Config.MinQuantizer = value;
			}
		}

		/// <summary>
		/// Encoder.Quality reads and rewrites this value. A change made here reaches the encoder
		/// only once the config is passed to SetCodecConfig.
		/// </summary>
		public int MaxQuantizer
		{
			get
			{
				return _Config.MaxQuantizer;
			}
			set
			{
				_Config.MaxQuantizer = value;
			}
		}

		public int UndershootPercentage
		{
			get
			{
				return _Config.UndershootPercentage;
			}
			set
			{
				_Config.UndershootPercentage = value;
			}
		}

		public int OvershootPercentage
		{
			get
			{
				return _Config.OvershootPercentage;
			}
			set
			{
				_Config.OvershootPercentage = value;
			}
		}

		public int Profile
		{
			get
			{
				return _Config.Profile;
			}
			set
			{
				_Config.Profile = value;
			}
		}
 
		public int ErrorResilient
		{
			get
			{
				return _Config.ErrorResilient;
			}
			set
			{
				_Config.ErrorResilient = value;
			}
		}

		public int TimebaseNumerator
		{
			get
			{
				return _Config.TimebaseNumerator;
			}
			set
			{
				_Config.TimebaseNumerator = value;
			}
		}

		public int TimebaseDenominator
		{
			get
			{
				return _Config.TimebaseDenominator;
			}
			set
			{
				_Config.TimebaseDenominator = value;
			}
		}

		public int Usage
		{
			get
			{
				return _Config.Usage;
			}
			set
			{
				_Config.Usage = value;
			}
		}

		private EndUsageMode _EndUsageMode;
		/// <summary>
		/// This follows the BitDepth pattern: the instance is kept for the getter and its Value is
		/// written to the native end-usage field.
		/// </summary>
		public EndUsageMode EndUsageMode
		{
			get
			{
				return _EndUsageMode;
			}
			set
			{
                _EndUsageMode = value;
                _Config.EndUsage = value.Value;
            }
		}

		public int BufferSize
		{
			get
			{
				return _Config.BufferSize;
			}
			set
			{
				_Config.BufferSize = value;
			}
		}

		public int BufferInitialSize
		{
			get
			{
				return _Config.BufferInitialSize;
			}
			set
			{
				_Config.BufferInitialSize = value;
			}
		}

		public int BufferOptimalSize
		{
			get
			{
				return _Config.BufferOptimalSize;
			}
			set
			{
				_Config.BufferOptimalSize = value;
			}
		}

		public int Cpu
		{
			get
			{
				return _Config.Cpu;
			}
			set
			{
				_Config.Cpu = value;
			}
		}

		private KeyframeMode _KeyframeMode;
		/// <summary>
		/// The instance is kept for the getter and its Value is written natively, so setting Fixed
		/// stores the Disabled instance and 0.
		/// </summary>
		public KeyframeMode KeyframeMode
		{
			get
			{
				return _KeyframeMode;
			}
			set
			{
                _KeyframeMode = value;
                _Config.KeyframeMode = value.Value;
            }
		}

		public int KeyframeMinDistance
		{
			get
			{
				return _Config.KeyframeMinDistance;
			}
			set
			{
				_Config.KeyframeMinDistance = value;
			}
		}

		public int KeyframeMaxDistance
		{
			get
			{
				return _Config.KeyframeMaxDistance;
			}
			set
			{
				_Config.KeyframeMaxDistance = value;
			}
		}

		public int SpatialLayers
		{
			get
			{
				return _Config.SpatialLayers;
			}
			set
			{
				_Config.SpatialLayers = value;
			}
		}

		/// <summary>
		/// No copy is made in this class, so the array goes to and from the native config as the
		/// same reference.
		/// </summary>
		public int[] SpatialEnableAutoAltRef
		{
			get
			{
				return _Config.SpatialEnableAutoAltRef;
			}
			set
			{
				_Config.SpatialEnableAutoAltRef = value;
			}
		}

		public int[] SpatialTargetBitrate
		{
			get
			{
				return _Config.SpatialTargetBitrate;
			}
			set
			{
				_Config.SpatialTargetBitrate = value;
			}
		}

		public int TemporalLayers
		{
			get
			{
				return _Config.TemporalLayers;
			}
			set
			{
				_Config.TemporalLayers = value;
			}
		}

		private TemporalLayerMode _TemporalLayerMode;
		/// <summary>
		/// The instance is kept for the getter and its Value, 0 to 3, is written to the native
		/// temporal layer mode.
		/// </summary>
		public TemporalLayerMode TemporalLayerMode
		{
			get
			{
				return _TemporalLayerMode;
			}
			set
			{
                _TemporalLayerMode = value;
                _Config.TemporalLayerMode = value.Value;
            }
		}

		public int TemporalPeriodicity
		{
			get
			{
				return _Config.TemporalPeriodicity;
			}
			set
			{
				_Config.TemporalPeriodicity = value;
			}
		}

		public int[] TemporalTargetBitrate
		{
			get
			{
				return _Config.TemporalTargetBitrate;
			}
			set
			{
				_Config.TemporalTargetBitrate = value;
			}
		}

		public int[] TemporalRateDecimator
		{
			get
			{
				return _Config.TemporalRateDecimator;
			}
			set
			{
				_Config.TemporalRateDecimator = value;
			}
		}

		public int[] TemporalPattern
		{
			get
			{
				return _Config.TemporalPattern;
			}
			set
			{
				_Config.TemporalPattern = value;
			}
		}

		public int[] LayerTargetBitrate
		{
			get
			{
				return _Config.LayerTargetBitrate;
			}
			set
			{
				_Config.LayerTargetBitrate = value;
			}
		}

		/// <summary>
		/// The field initializer runs before the constructor body, so the default-setting setters
		/// always have a native object to write into.
		/// </summary>
		private NativeEncoderConfig _Config = new NativeEncoderConfig();

		public EncoderConfig()
		{
			// set defaults

			this.BitDepth = VALMEBEX.IceLink.Vpx.BitDepth.Bits8;
			// Each default goes through its setter, so both the cached option and the native
			// integer are set: 8-bit depth, automatic keyframes, CBR and no temporal layering.
			this.KeyframeMode = VALMEBEX.IceLink.Vpx.KeyframeMode.Auto;
			this.EndUsageMode = VALMEBEX.IceLink.Vpx.EndUsageMode.Cbr;
			this.TemporalLayerMode = VALMEBEX.IceLink.Vpx.TemporalLayerMode.NoLayering;
		}

		internal NativeEncoderConfig GetNativeConfig()
		{
			// Returns the live native object, not a copy. Encoder.SetCodecConfig hands it to the
			// native encoder, and any later change made through this wrapper reaches that same
			// object.
			return _Config;
		}

		public EncoderConfig DeepCopy()
		{
			// The object initializer runs after the parameterless constructor, so the
			// constructor's defaults are overwritten. The option fields are assigned directly,
			// skipping the setters, and the native object is replaced by a deep copy that already
			// holds the matching integers. Option instances are shared because their Value is
			// never reassigned after construction.
			return new EncoderConfig
			{
				_BitDepth = _BitDepth,
				_KeyframeMode = _KeyframeMode,
				_EndUsageMode = _EndUsageMode,
				_TemporalLayerMode = _TemporalLayerMode,
				_Config = _Config.DeepCopy()
			};
		}
	}
}
