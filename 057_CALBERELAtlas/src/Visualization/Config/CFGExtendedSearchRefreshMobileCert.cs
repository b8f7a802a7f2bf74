namespace CALBEREL.Atlas.Visualization.Config
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Urpsrünglich: Startet die manuelle Zertifikaterneuerung
  /// <para> Kann aus dem Atlas-Client gestartet werden </para>
  /// Neu: Lässt den MXP-Service für mobile Geräte prüfen, ob Zertifikate für ungültig erklärt wurden
  /// </summary>
  [DataContract]
  public class CFGExtendedSearchRefreshMobileCert : ATVisualParamObject
  {

    /// <summary>
    /// Die MobilePBX, für die das Zertifikat der Devices erneuert werden soll
    /// </summary>
    [DataMember]
    public ATGuid MobilePBX { get; set; }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="a_mobilePBX">Die gewählte MobilePBX</param>
    public CFGExtendedSearchRefreshMobileCert(ATGuid a_mobilePBX)
    {
      // The value is stored as given, with no null or empty check. There is no parameterless
      // constructor.
      MobilePBX = a_mobilePBX;
    }

    /// <summary>
    /// Die ToStringMethode
    /// </summary>
    public override string ToString()
    {
      // Returns a fixed type name, not the selected PBX.
      return "CFGExtendedSearchRefreshMobileCert";
    }
  }
}
