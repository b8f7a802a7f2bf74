/*
 * Tags which stored contact kind a record came from, with Unknown as zero.
 */
namespace CALBEREL.Atlas.Journal
{
    public enum JournalContactDbSourceEnum
    {
        Unknown = 0,
        EfJournalContact = 1,
        EfUserContact = 2
    }
}
