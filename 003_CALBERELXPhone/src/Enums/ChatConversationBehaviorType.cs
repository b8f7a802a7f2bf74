namespace CALBEREL.XPhone.Enums;

/// <summary>
/// HideToastAfterShortTime is 0 and is therefore the default behavior.
/// </summary>
public enum ChatConversationBehaviorType : byte
{
    //im Skype-Stil, Toaster wird angezeigt und nach kurzer Zeit geschlossen (nicht für Sprachnachrichten)
    HideToastAfterShortTime,

    //im Outlook-Stil, Toaster wird angezeigt und erst durch Nutzeraktion geschlossen
    DontHideToastAutomatically,

    /// <summary>
    /// Value 2. This is the only member without a toast.
    /// </summary>
    NoToastAndBringToFront
}
