/*
 * Serializable outcome of one client method call, pairing the method identifier with a success
 * flag and an optional error message.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
  [DataContract]
  public class ATUcSingleSignOnMethodResult
  {
    #region public properties

    [DataMember]
    public string MethodId { get; set; }

    [DataMember]
    public bool Result { get; set; }

    [DataMember]
    public string ErrorMessage { get; set; }

    #endregion

    #region public instance methods

    public override string ToString()
    {
      string methdoId = MethodId ?? "<null>";
      return "MethodId: " + methdoId +
             "  Result: " + Result.ToString();
    }

    #endregion

    /// <summary>
    /// Starts from success: the result echoes a_param's MethodId with Result true and leaves
    /// ErrorMessage null. a_param must not be null.
    /// </summary>
    public static ATUcSingleSignOnMethodResult Create(ATUcSingleSignOnMethodParam a_param)
    {
      var returnValue = new ATUcSingleSignOnMethodResult()
      {
        MethodId = a_param.MethodId,
        Result = true
      };
      return returnValue;
    }
  }
}
