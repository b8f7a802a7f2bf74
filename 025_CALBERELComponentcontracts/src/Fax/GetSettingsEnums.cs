/*
 * Holds the option enums for the fax settings dialog and the field keys for a sender. Each enum
 * counts from zero in declaration order, so an unset field reads as its first member: Cancel, Low,
 * AsSoonAsPossible or OnClient.
 */
namespace CALBEREL.Component.contracts.Fax
{
    public enum eGetSettingsDialogResult
    {
        Cancel,
        Apply,
        ApplyAndSendFax,  // Senden startet nach dem Fenster!
    }

    public enum eFaxPriority
    {
        Low,    
        Middle,
        High  
    }

    public enum eSendTimeOption
    {
        AsSoonAsPossible,
        SaveMoney,
        AtSpecificTime,
        SendManual
    }

    public enum eFaxRendering
    {
        OnClient,
        OnServer
    }

    public static class SenderDefines
    {
        /// <summary>
        /// Each key equals its own name.
        /// </summary>
        public const string Name = "Name";
        public const string Firstname = "Firstname";
        public const string Company = "Company";
        public const string Department = "Department";
        public const string Title = "Title";
        public const string Fax = "Fax";
        public const string Telephone = "Telephone";
        public const string Position = "Position";
        public const string Mail = "Mail";
    }
}
