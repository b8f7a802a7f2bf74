using System;

namespace CALBEREL.XpSendDotNet
{
  /// <summary>
  /// Basisinterface für die Unterinterfaces ISendFaxStrategy und 
  /// ISendSmsStrategy oder andere Interfaces,
  /// die die UM funktionalität auslagert.
  /// </summary>
  public interface ISendUMStrategy
  {
    /// <summary>
    /// Der eindeutige Schlüssel für die Strategy.
    /// Über diesen Key wird die Strategy aus den Settings
    /// geladen.
    /// </summary>
    string Key { get; }

    /// <summary>
    /// Bestimmt, welche UM-Funktionalität unterstützt wird.
    /// </summary>
    SupportedUMFunctionality UMFunctionality { get; }

    /// <summary>
    /// Informierende Schnittstelle im Falle eines Fehlers.
    /// </summary>
    event Action<string> Out_Log_Error;

    /// <summary>
    /// Informierende Schnittstelle zur Übermittlung von wichtigen Trace-Informationen.
    /// </summary>
    event Action<string> Out_Log_Debug;

    /// <summary>
    /// Initialisiert die Strategie. In diesem Aufruf sollte
    /// alles geschehen, was auch eine einmalige Initialisierung benötigt,
    /// bevor die Strategie verwendet wird.
    /// </summary>
    bool Try_Init();

    /// <summary>
    /// Räumt auf. Hier sollte alles stehen, was nach 
    /// einem Gebrauch der Strategie noch zu tun ist. Das könnte
    /// beispielsweise sowas sein wie ein schließen der 
    /// Verbindung.
    /// </summary>
    void CleanUp();
  }
}
