namespace CALBEREL.Atlas.Visualization.Config
{
  using System.Collections;
  using System.Runtime.Serialization;

  /// <summary>
  /// Enthält eine Liste der möglichen MobilePBX - Server 
  /// </summary>
  [DataContract]
  public class CFGExtendedSearchMobilePBXList : ATVisualParamObject
  {

    /// <summary>
    /// The constructor leaves both tables null. Callers must check them before use.
    /// </summary>
    public CFGExtendedSearchMobilePBXList()
    {
    }


    /// <summary>
    /// Die Liste der MobilePBX
    /// </summary>
    [DataMember]
    public Hashtable MobilePBXTable { get; set; }

    /// <summary>
    /// Die Liste der Cert-Status
    /// </summary>
    [DataMember]
    public Hashtable CertStateTable { get; set; }

    /// <summary>
    /// Die ToStringMethode
    /// </summary>
    public override string ToString()
    {
      // Returns a fixed type name, not the table contents.
      return "CFGExtendedSearchMobilePBXList";
    }
  }
}
