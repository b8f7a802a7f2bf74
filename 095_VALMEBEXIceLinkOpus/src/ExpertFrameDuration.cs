namespace VALMEBEX.IceLink.Opus
{
    /// <summary>
    /// Special codes for the CELT frame duration settables. (optional)
    /// </summary>
    public sealed class ExpertFrameDuration
    {
        /// <summary>
        /// Custom/directed argument option.
        /// </summary>
        public static ExpertFrameDuration Argument
        {
            get
            {
                return _Argument;
            }
        }
        /// <summary>
        /// Instances are created only in these static fields, so each option is one shared object.
        /// Reference equality between two instances therefore matches equality of their codes.
        /// </summary>
        private static readonly ExpertFrameDuration _Argument = new ExpertFrameDuration(5000);

        /// <summary>
        /// Fired every 2.5 ms frame.
        /// </summary>
        public static ExpertFrameDuration Size2_5ms
        {
            get
            {
                return _Size2_5ms;
            }
        }
        /// <summary>
        /// Codes run 5001 to 5006 for the fixed durations, in ascending order of duration.
        /// </summary>
        private static readonly ExpertFrameDuration _Size2_5ms = new ExpertFrameDuration(5001);

        /// <summary>
        /// Fired every 5 ms frame.
        /// </summary>
        public static ExpertFrameDuration Size5ms
        {
            get
            {
                return _Size5ms;
            }
        }
        private static readonly ExpertFrameDuration _Size5ms = new ExpertFrameDuration(5002);

        /// <summary>
        /// Fired every 10 ms frame.
        /// </summary>
        public static ExpertFrameDuration Size10ms
        {
            get
            {
                return _Size10ms;
            }
        }
        private static readonly ExpertFrameDuration _Size10ms = new ExpertFrameDuration(5003);

        /// <summary>
        /// Fired every 20 ms frame.
        /// </summary>
        public static ExpertFrameDuration Size20ms
        {
            get
            {
                return _Size20ms;
            }
        }
        private static readonly ExpertFrameDuration _Size20ms = new ExpertFrameDuration(5004);

        /// <summary>
        /// Fired every 40 ms frame.
        /// </summary>
        public static ExpertFrameDuration Size40ms
        {
            get
            {
                return _Size40ms;
            }
        }
        private static readonly ExpertFrameDuration _Size40ms = new ExpertFrameDuration(5005);

        /// <summary>
        /// Fired every 60 ms frame.
        /// </summary>
        public static ExpertFrameDuration Size60ms
        {
            get
            {
                return _Size60ms;
            }
        }
        private static readonly ExpertFrameDuration _Size60ms = new ExpertFrameDuration(5006);

        /// <summary>
        /// Variable duration.
        /// </summary>
        public static ExpertFrameDuration Variable
        {
            get
            {
                return _Variable;
            }
        }
        /// <summary>
        /// Variable uses 5010, not the next code after 5006, so don't derive codes from a position
        /// in this list.
        /// </summary>
        private static readonly ExpertFrameDuration _Variable = new ExpertFrameDuration(5010);

        /// <summary>
        /// Value of the special code.
        /// </summary>
        public int Value { get; private set; }

        /// <summary>
        /// This constructor is private and leaves Value at zero. Keeping it private stops outside
        /// code from creating instances beyond the statics.
        /// </summary>
        private ExpertFrameDuration()
        {
        }

        /// <summary>
        /// Value is fixed here, and the private setter is reached from nowhere else.
        /// </summary>
        private ExpertFrameDuration(int value)
        {
            Value = value;
        }
    }
}
