namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// Special codes for the type of input signal. (optional)
    /// </summary>
    public sealed class Signal
    {
        /// <summary>
        /// (default) Signal type is auto.
        /// </summary>
        public static Signal Auto
        {
            get
            {
                return _Auto;
            }
        }
        /// <summary>
        /// Auto reuses OpusAuto.Value, so its code is -1000 rather than one from the 3000 run
        /// below.
        /// </summary>
        private static readonly Signal _Auto = new Signal(OpusAuto.Value);

        /// <summary>
        /// Bias thresholds towards choosing LPC or Hybrid modes.
        /// </summary>
        public static Signal Voice
        {
            get
            {
                return _Voice;
            }
        }
        private static readonly Signal _Voice = new Signal(3001);

        /// <summary>
        /// Bias thresholds towards choosing MDCT modes.
        /// </summary>
        public static Signal Music
        {
            get
            {
                return _Music;
            }
        }
        private static readonly Signal _Music = new Signal(3002);

        /// <summary>
        /// Value of the special code.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// Private, so the three statics are the only instances; Value stays zero if this
        /// constructor is used.
        /// </summary>
        private Signal()
        {
        }

        private Signal(int value)
        {
            Value = value;
        }
    }
}
