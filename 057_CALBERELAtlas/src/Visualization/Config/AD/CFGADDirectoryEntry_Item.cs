namespace CALBEREL.Atlas.Visualization.Config.AD
{
  using System.Runtime.Serialization;

  /// <summary>
  /// Klasse, um eine Objektbeschreibung im AD speichern zu können. Wird verwendet, um die Struktur eines AD-Layer darzustellen
  /// </summary>
  [DataContract]
  public class CFGADDirectoryEntry_Item : IExtensibleDataObject
  {
    /// <summary>
    /// Konstruktor
    /// </summary>
    public CFGADDirectoryEntry_Item()
    {
      // Name and Path start as "". The second constructor stores null as given.
      Name = string.Empty;
      Path = string.Empty;
    }

    /// <summary>
    /// Konstruktor
    /// </summary>
    /// <param name="name">Der Name des Objekts</param>
    /// <param name="path">Der Pfad des Objekts</param>
    public CFGADDirectoryEntry_Item(string name, string path)
    {
      // No normalization here, so null name or path values pass through unchanged.
      this.Name = name;
      this.Path = path;
    }

    /// <summary>
    /// Kompatibilitätsproperty
    /// </summary>
    public ExtensionDataObject ExtensionData { get; set; }

    /// <summary>
    /// Der Name des Objekts
    /// </summary>
    [DataMember]
    public string Name { get; private set; }

    /// <summary>
    /// Der Pfad des Objekts
    /// </summary>
    [DataMember]
    public string Path { get; private set; }
  }
}
