using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Visualization
{
  /// <summary>
  /// Error result sent back to the client. The code defaults to 0 when none is given.
  /// </summary>
  [DataContract]
  public class ATVisualParamObjectError : ATVisualParamObject
  {
    public ATVisualParamObjectError(string a_message)
    {
      Message = a_message;
      ErrorCode = 0;
    }

    public ATVisualParamObjectError(string a_message, int a_errorCode)
    {
      Message = a_message;
      ErrorCode = a_errorCode;
    }
    /// <summary>
    /// Returns the name of the param object, is mostly used for logging purpose
    /// </summary>
    /// <returns></returns>
    public override string ToString()
    {
      // A fixed type name is returned because this object has no name of its own to log.
      return "ATVisualParamObjectError";
    }
    #region Members
    [DataMember]
    public int ErrorCode { get; private set; }
    [DataMember]
    public string Message { get; private set; }
    #endregion
  }
}
