namespace CALBEREL.Atlas.Journal
{
    /// <summary>
    /// Describes the partner which caused the JournalEntry.
    /// </summary>
    public enum ATPartnerOriginEnum
    {
        /// <summary>
        /// A Teilnehmer is unknown in this context or the message is an outbound. In the last case the ManualStates are analized.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// A Teilnehmer is inside the AIC the other is internal
        /// </summary>
        Internal = 1,

        /// <summary>
        /// A Teilnehmer is inside the AIC, the other one is (possibly) external
        /// </summary>
        External = 2,
    }
}
