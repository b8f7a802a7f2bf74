namespace CALBEREL.XPhone.Enums;

/// <summary>
/// Values are 0, 1 and 2. ShowToastAndBringAcceptedConversationToFront is 0 and is the default.
/// </summary>
public enum SpeechConversationBehaviorType : byte
{
    //im Outlook-Stil, Toaster wird angezeigt (nimmt Nutzer Platz weg) und Benachrichtigung in ein separates Gespächsfenster verschoben
    ShowToastAndBringAcceptedConversationToFront,

    //im Skype-Stil, Toaster wird angezeigt (nimmt Nutzer Platz weg) und Benachrichtigung in ein separates Gespächsfenster im Hintergrund verschoben
    ShowToastAndKeepAcceptedConversationInBackground,

    //Sprachnachrichten werden vollständig im Gespräch (internes Fenster) angezeigt und öffnet ein neues Gespräch
    ShowConversationInsteadOfToast
}
