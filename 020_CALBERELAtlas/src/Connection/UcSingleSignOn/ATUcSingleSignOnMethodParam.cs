/*
 * Carries, as a serializable data contract, the identifier of a method to run on single sign-on
 * clients; MethodIds holds the known identifier constants.
 */
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.Connection.UcSingleSignOn
{
  [DataContract]
  public class ATUcSingleSignOnMethodParam
  {
    #region public enum
    public static class MethodIds
    {
      public const string FlushLog = "FlushLog";
    }
    #endregion
    #region Constructor
    public ATUcSingleSignOnMethodParam()
    {
    }

    public ATUcSingleSignOnMethodParam(string a_methodId)
    {
      MethodId = a_methodId;
    }

    #endregion

    #region public properties

    [DataMember]
    public string MethodId { get; set; }

    #endregion

    #region public instance methods

    public override string ToString()
    {
      // A null MethodId prints as "<null>", so ToString works on a parameter whose identifier was
      // never set.
      string methdoId = MethodId ?? "<null>";
      return "MethodId:" + methdoId;
    }

    /// <summary>
    /// Copies only MethodId, the sole data member.
    /// </summary>
    public ATUcSingleSignOnMethodParam Clone()
    {
      return new ATUcSingleSignOnMethodParam()
      {
        MethodId = this.MethodId
      };
    }

    #endregion
  }
}
