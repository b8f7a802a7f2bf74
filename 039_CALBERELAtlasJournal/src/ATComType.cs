/*
 * Lists the kinds of communication channel, with Unknown as zero.
 */
namespace CALBEREL.Atlas.Journal {
    public enum ATComType {
        Unknown = 0,
        Phone = 1,
        VoiceMail = 2,
        Fax = 3,
        Sms = 4,
        Conference = 5,
        Chat = 6,
    }
}
