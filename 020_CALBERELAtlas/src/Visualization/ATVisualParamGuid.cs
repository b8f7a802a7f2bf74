/*
 * Wraps a single ATGuid as a serializable visual parameter object, and ToString returns the text
 * form of that guid.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  [DataContract]
  public class ATVisualParamGuid : ATVisualParamObject
  {
    #region Construction
    public ATVisualParamGuid(ATGuid guid)
    {
      this.Guid = guid;
    }
    #endregion
    #region Properties
    [DataMember]
    public ATGuid Guid { get; set; }
    #endregion
    #region Methods
    public override string ToString()
    {
      return this.Guid.ToString();
    }
    #endregion
  }
}
