namespace CALBEREL.XpSendDotNet
{
  /// <summary>
  /// Beschreibt, in welchem Modus gesendet werden soll.
  /// </summary>
  public enum SendModes
  {
    /// <summary>
    /// Das Senden erfolgt ohne GUI
    /// </summary>
    Silent,

    /// <summary>
    /// Das Senden erfolgt mit GUI (Bestätigungsdialog)
    /// </summary>
    Interactive
  }
}
