/*
 * Carries a contingent configuration DataSet, an enabled flag and a product map keyed by int.
 * Products is fixed at construction. After building the object, a caller invokes AddChangeListener
 * so the base class gets a listener for the properties named by the two constants.
 */
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Config;


namespace CALBEREL.Atlas.Visualization.Config.License
{
  [DataContract]
  public class CFGLicenseContingentsParam : ATVisualParamObject
  {
    #region constants
    public const string ParamContingentConfiguration = "ContingentConfiguration";
    public const string ParamIsEnabled = "IsEnabled";
    #endregion

    #region constructors
    public CFGLicenseContingentsParam(DataSet contingentConfiguration, Dictionary<int, string> products)
    {
      ContingentConfiguration = contingentConfiguration;
      IsEnabled = false;
      Products = products;
    }
    #endregion

    #region properties
    [DataMember]
    public DataSet ContingentConfiguration { get; set; }

    [DataMember]
    public bool IsEnabled { get; set; }

    [DataMember]
    public Dictionary<int, string> Products { get; private set; }
    #endregion

    #region methods
    public void AddChangeListener()
    {
      // Only ContingentConfiguration and IsEnabled are registered; Products is not in the list.
      base.AddChangeListener(new ATVisualParamChangeListener("CFGLicenseContingentsParam", new[] {ParamContingentConfiguration, ParamIsEnabled })); 
    }

    public override string ToString()
    {
      return ResX.Ids_Settings;
    }
    #endregion
  }
}
