namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// Special codes for the codec and settings.
    /// </summary>
    internal static class OpusAuto
    {
        /// <summary>
        /// The (automatic/()automatic) special code.
        /// </summary>
        public static int Value
        {
            get
            {
                return _Value; // codec default
            }
        }
        /// <summary>
        /// This shared code means the codec picks the setting. Signal.Auto, Bandwidth.Auto and
        /// EncoderConfig.Auto all read it.
        /// </summary>
        private static readonly int _Value = -1000;
    }
}
