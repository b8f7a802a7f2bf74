/*
 * Enums for message importance, recipient kind and body format.
 */
namespace CALBEREL.Component.contracts.XpSendDotNet
{
    public enum XsDnImportance
    {
        /// <summary>
        /// Declared first, so it is the enum's default value, not Normal.
        /// </summary>
        High,

        Low,

        Normal
    }

    public enum XsDnRecipientType
    {
        Undefined,

        To,

        Cc
    }

    public enum XsDnBodyFormats
    {
        Unspecified,

        Plain,

        Html,

        RichText
    }
}
