/*
 * Serializable parameter object holding a public on/off flag and a day count, with ToString
 * returning the fixed class name.
 */
using System.Runtime.Serialization;

using CALBEREL.Atlas;


namespace CALBEREL.Atlas.Visualization.Config.License
{
  [DataContract]
  public class CFGLicenseAutoSyncParm : ATVisualParamObject
  {
    #region constructors
    /// <summary>
    /// Starts disabled with a day count of 30.
    /// </summary>
    public CFGLicenseAutoSyncParm()
    {
      IsEnabled = false;

      DaysBeforeExpiry = 30;
    }
    #endregion

    #region properties
    [DataMember]
    public bool IsEnabled { get; set; }

    [DataMember]
    public int DaysBeforeExpiry { get; set; }
    #endregion

    #region methods
    public override string ToString()
    {
      return "CFGLicenseAutoSyncParm";
    }
    #endregion
  }
}
