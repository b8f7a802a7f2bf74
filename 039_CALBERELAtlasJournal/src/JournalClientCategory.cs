/*
 * Client category values: Unknown is zero, and Telephony and Chat follow as one and two.
 */
namespace CALBEREL.Atlas.Journal
{
    public enum JournalClientCategory
    {
        Unknown = 0,
        Telephony,
        Chat,
    }
}
