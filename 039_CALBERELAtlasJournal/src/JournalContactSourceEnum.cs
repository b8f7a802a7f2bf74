namespace CALBEREL.Atlas.Journal
{
    /// <summary>
    /// Defines the source of the journal contact.
    /// </summary>
    public enum JournalContactSourceEnum
    {
        /// <summary>
        /// Value 1 is unused; the gap stays so the stored numbers keep their meaning.
        /// </summary>
        None = 0,

        /// <summary>
        /// The contact is a user.
        /// </summary>
        Vdir = 2,

        /// <summary>
        /// The contact comes from a contact list.
        /// </summary>
        ContactList = 3,

        /// <summary>
        /// The contact is local.
        /// </summary>
        Local = 4
    }
}
