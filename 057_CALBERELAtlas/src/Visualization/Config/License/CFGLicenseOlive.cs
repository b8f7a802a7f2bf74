/*
 * Wraps a single hardware identifier string in a serializable parameter object; the value can only
 * be set at construction.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;

namespace CALBEREL.Atlas.Visualization.Config.License
{
  [DataContract]
  public class CFGLicenseOlive : ATVisualParamObject
  {
    #region constructors
    public CFGLicenseOlive(string hardwareId)
    {
      HardwareId = hardwareId;
    }
    #endregion

    #region properties
    /// <summary>
    /// Eindeutiges System gebundes Schlüsselmaterial.
    /// </summary>
    [DataMember]
    public string HardwareId
    {
      get
      {
        return hardwareId;
      }
      private set
      {
        // Null, empty or whitespace-only input is stored as an empty string rather than kept as
        // given. Because the DataMember sits on the property, deserialization also goes through
        // this setter.
        if (string.IsNullOrWhiteSpace(value))
        {
          hardwareId = string.Empty;
          return;
        }

        hardwareId = value;
      }
    }
    private string hardwareId;
    #endregion

    #region methods
    public override string ToString()
    {
      return "CFGLicenseOlive";
    }
    #endregion
  }
}
