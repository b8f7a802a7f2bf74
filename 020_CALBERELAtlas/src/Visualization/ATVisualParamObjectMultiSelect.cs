/*
 * Carries a set of selected visual objects keyed by guid strings, and exposes those keys as an
 * array.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  [DataContract]
  public class ATVisualParamObjectMultiSelect : ATVisualParamObject
  {
    #region Constructors
    public ATVisualParamObjectMultiSelect(Dictionary<string, ATVisualObjectInfo> objects)
    {
      this.Objects = objects;
    }
    #endregion
    #region Members
    [DataMember]
    public Dictionary<string, ATVisualObjectInfo> Objects { get; set; }
    public string[] ObjectGuids
    {
      get
      {
        if (this.Objects != null)
        {
          // The keys are copied into a new array, so changing the array leaves Objects untouched.
          return this.Objects.Keys.Cast<string>().ToArray();
        }
        else
        {
          // A null Objects dictionary yields an empty array rather than null, so callers can
          // iterate without a check.
          return new string[0];
        }
      }
    }
    /// <summary>
    /// Returns the name of the param object, is mostly used for logging purpose
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "ATVisualParamObjectMultiSelect";
    }
    #endregion
  }
}
