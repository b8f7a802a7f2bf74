using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UMS
{
    /// <summary>
    /// Kind of mailbox access of a voicemail user
    /// </summary>
    [DataContractAttribute]
    public enum UMSMailAccessTypeEnum
    {
        /// <summary>
        /// The values are fixed explicitly because the enum is a data contract and its numbers must
        /// match on both sides.
        /// </summary>
        [EnumMember]
        NO_ACCESS = 0,

        /// <summary>
        /// Mailbox access over IMAP.
        /// </summary>
        [EnumMember]
        IMAP = 1,

        /// <summary>
        /// Mailbox access over MAPI.
        /// </summary>
        [EnumMember]
        MAPI = 2,

        /// <summary>
        /// The integrated member names are kept exactly as they stand, because renaming an
        /// EnumMember changes what goes over the wire.
        /// </summary>
        [EnumMember]
        INTEGRIERT = 3,

        /// <summary>
        /// Like INTEGRIERT, limited to voice messages by its name.
        /// </summary>
        [EnumMember]
        INTEGRIERT_ONLY_VOICE = 4,
    }

    /// <summary>
    /// Kind of account used for the mailbox
    /// </summary>
    [DataContractAttribute]
    public enum UMSMailBoxAccountTypeEnum
    {
        /// <summary>
        /// The values are fixed explicitly; renaming or renumbering a member breaks serialized
        /// data.
        /// </summary>
        [EnumMember]
        WIN_ACCOUNT = 0,

        /// <summary>
        /// A separate account name is used instead of the Windows account.
        /// </summary>
        [EnumMember]
        OTHER_ACCOUNT_NAME = 1,
    }
}
