using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  /// <summary>
  /// Warning result. WarningCode is always 0, since only the message can be set.
  /// </summary>
  [DataContract]
  public class ATVisualParamObjectWarning : ATVisualParamObject
  {
    #region Construction
    public ATVisualParamObjectWarning(string a_message)
    {
      Message = a_message;
      WarningCode = 0;
    }
    #endregion
    #region Members
    [DataMember]
    public string Message { get; private set; }
    [DataMember]
    public int WarningCode { get; private set; }
    #endregion
    #region Methods
    /// <summary>
    /// Returns the name of the param object, is mostly used for logging purpose
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      return "ATVisualParamObjectWarning";
    }
    #endregion
  }
}
