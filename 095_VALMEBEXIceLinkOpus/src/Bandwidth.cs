namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// Special codes for the maximum bandwidth settings. (optional)
    /// </summary>
    public sealed class Bandwidth
    {
        /// <summary>
        /// (default) Auto/default setting.
        /// </summary>
        public static Bandwidth Auto
        {
            get
            {
                return _Auto;
            }
        }
        /// <summary>
        /// Auto reuses OpusAuto.Value (-1000). It is a separate object from Signal.Auto, so compare
        /// these across types by Value, not by reference.
        /// </summary>
        private static readonly Bandwidth _Auto = new Bandwidth(OpusAuto.Value);

        /// <summary>
        /// 4 kHz bandpass.
        /// </summary>
        public static Bandwidth NarrowBand
        {
            get
            {
                return _NarrowBand;
            }
        }
        /// <summary>
        /// Codes 1101 to 1105 rise with the bandpass width, from 4 kHz up to 20 kHz.
        /// </summary>
        private static readonly Bandwidth _NarrowBand = new Bandwidth(1101);

        /// <summary>
        /// 6 kHz bandpass.
        /// </summary>
        public static Bandwidth MediumBand
        {
            get
            {
                return _MediumBand;
            }
        }
        private static readonly Bandwidth _MediumBand = new Bandwidth(1102);

        /// <summary>
        /// 8 kHz bandpass.
        /// </summary>
        public static Bandwidth WideBand
        {
            get
            {
                return _WideBand;
            }
        }
        private static readonly Bandwidth _WideBand = new Bandwidth(1103);

        /// <summary>
        /// 12 kHz bandpass.
        /// </summary>
        public static Bandwidth SuperWideBand
        {
            get
            {
                return _SuperWideBand;
            }
        }
        private static readonly Bandwidth _SuperWideBand = new Bandwidth(1104);

        /// <summary>
        /// 20 kHz bandpass.
        /// </summary>
        public static Bandwidth FullBand
        {
            get
            {
                return _FullBand;
            }
        }
        private static readonly Bandwidth _FullBand = new Bandwidth(1105);

        /// <summary>
        /// Value of the special code.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// Private, so the statics are the only instances.
        /// </summary>
        private Bandwidth()
        {
        }

        private Bandwidth(int value)
        {
            Value = value;
        }
    }
}
