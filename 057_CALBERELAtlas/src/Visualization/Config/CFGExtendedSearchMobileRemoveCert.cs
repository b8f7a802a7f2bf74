namespace CALBEREL.Atlas.Visualization.Config
{
  using System.Runtime.Serialization;
  using CALBEREL.Atlas;

  /// <summary>
  /// Entfernt für die angegebenen Konten die aktuellen Zertifikate
  /// </summary>
  [DataContract]
  public class CFGExtendedSearchMobileRemoveCert : ATVisualParamObject
  {

    /// <summary>
    /// Entfernt für die angegebenen Konten die aktuellen Zertifikate
    /// </summary>
    /// <remarks>
    /// Einer der Konstruktoren benutzen
    /// </remarks>
    [DataMember]
    public ATGuidCollection Guids { get; set; }

    /// <summary>
    /// Konstruktor mit ATGuidCollection
    /// </summary>
    /// <param name="a_guids">Die Liste mit den Guids der zu bereinigenden Konten</param>
    public CFGExtendedSearchMobileRemoveCert(ATGuidCollection a_guids)
    {
      // A null collection is replaced by an empty one, so Guids is never null after construction.
      // An empty list then means no accounts to clean up.
      if (a_guids == null)
      {
        Guids = new ATGuidCollection();
      }
      else
      {
        // The caller's collection is stored as it is, so later changes the caller makes to it are
        // visible here.
        Guids = a_guids;
      }
    }

    /// <summary>
    /// Konstruktor mit Single-Guid
    /// </summary>
    /// <param name="a_guid">Die einzelne Guid des zu bereinigenden Kontos</param>
    public CFGExtendedSearchMobileRemoveCert(ATGuid a_guid)
    {
      // The guid is added without a null check. A null argument gives a one-element collection.
      Guids = new ATGuidCollection();
      Guids.Add(a_guid);
    }

    /// <summary>
    /// Default-Konstruktor
    /// </summary>
    public CFGExtendedSearchMobileRemoveCert()
    {
      // An empty collection, so callers can call Add without a null check.
      Guids = new ATGuidCollection();
    }

    /// <summary>
    /// Die ToStringMethode
    /// </summary>
    public override string ToString()
    {
      // Returns a fixed type name, not the guid list.
      return "CFGExtendedSearchMobileRemoveCert";
    }
  }
}
