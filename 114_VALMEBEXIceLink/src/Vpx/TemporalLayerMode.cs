/*
 * Defines the fixed set of temporal layering modes whose integer Value EncoderConfig writes into
 * the native config. The constructors are private, so only the four static instances exist and
 * Value never changes once set.
 */
namespace VALMEBEX.IceLink.Vpx
{
    public sealed class TemporalLayerMode
    {
        public int Value { get; private set; }

        private TemporalLayerMode() { }

        private TemporalLayerMode(int value)
        {
            Value = value;
        }

        /// <summary>
        /// NoLayering, with value 0, is the EncoderConfig default; Bypass, Mode0101 and Mode0212
        /// carry 1, 2 and 3.
        /// </summary>
        private static readonly TemporalLayerMode _NoLayering = new TemporalLayerMode(0);
        public static TemporalLayerMode NoLayering
        {
            get
            {
                return _NoLayering;
            }
        }

        private static readonly TemporalLayerMode _Bypass = new TemporalLayerMode(1);
        public static TemporalLayerMode Bypass
        {
            get
            {
                return _Bypass;
            }
        }

        private static readonly TemporalLayerMode _Mode0101 = new TemporalLayerMode(2);
        public static TemporalLayerMode Mode0101
        {
            get
            {
                return _Mode0101;
            }
        }

        private static readonly TemporalLayerMode _Mode0212 = new TemporalLayerMode(3);
        public static TemporalLayerMode Mode0212
        {
            get
            {
                return _Mode0212;
            }
        }
    }
}
