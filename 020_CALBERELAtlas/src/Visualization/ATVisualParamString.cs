/*
 * Wraps one string value as a serializable visual parameter object whose value is set only in the
 * constructor; ToString returns that value, null included.
 */
using System;
using System.Runtime.Serialization;


namespace CALBEREL.Atlas.Visualization
{
  [DataContract]
  public class ATVisualParamString : ATVisualParamObject
  {
    #region Construction
    public ATVisualParamString(string value)
    {
      Value = value;
    }
    #endregion

    #region Properties
    [DataMember]
    public string Value { get; private set; }
    #endregion

    #region Overrides (Object)
    public override string ToString()
    {
      return this.Value;
    }
    #endregion
  }
}
