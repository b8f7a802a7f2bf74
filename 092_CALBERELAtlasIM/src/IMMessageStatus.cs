namespace CALBEREL.Atlas.IM
{
    /// <summary>
    ///     Internally used to handle the status from within the IM messages.
    /// </summary>
    public class IMMessageStatus
    {
        /// <summary>
        /// Setters are internal, so only this assembly fills these in.
        /// </summary>
        public IMMessage Message { get; internal set; }

        public IMMessageState State { get; internal set; }

        public bool Reported { get; internal set; }

        public override string ToString()
        {
            return string.Format("IMMessageStatus({0}, {1}): {2}", State, Reported, Message);
        }
    }
}
