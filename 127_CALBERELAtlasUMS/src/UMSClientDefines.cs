namespace CALBEREL.Atlas.UMS.UMSClientDefines
{
    /// <summary>
    /// Encryption of the IMAP connection to the mail server
    /// </summary>
    public enum IMAPEncryptionModes
    {
        imapEncryptionModeDisabled
    }

    public static class FaxCoverPageDefines
    {
        /// <summary>
        /// Guid that stands for "no cover page"
        /// </summary>
        public static readonly ATGuid NoFaxCoverPageGuid = ATGuid.EmptyGuid();
    }
}
