namespace CALBEREL.Atlas.Visualization.Config
{
  using System.Collections;
  using System.Data;
  using System.Runtime.Serialization;

  /// <summary>
  /// Enthält alle Initialisierungsdaten, die für die erweiterte Suche notwendig sind
  /// </summary>
  [DataContract]
  public class CFGExtendedSearchInitData : ATVisualParamObject
  {
    /// <summary>
    /// Der Konstruktor
    /// </summary>
    public CFGExtendedSearchInitData()
    {
    }

    /// <summary>
    /// Enthält einen leeren Dataset, damit die Darstellung bei fehlgeschlagener Suche immer gleich aussieht
    /// </summary>
    [DataMember]
    public DataSet EmptyDataSet { get; set; }

    /// <summary>
    /// Enthält saemtliche konfigurierte Sicherheitseinstellungen für die Voicemail PIN
    /// </summary>
    [DataMember]
    public ArrayList VoicemailPINSecurityValues { get; set; }

    /// <summary>
    /// Die ToStringMethode
    /// </summary>
    public override string ToString()
    {
      // Returns a fixed type name, not the data contents.
      return "CFGExtendedSearchInitData";
    }
  }
}
