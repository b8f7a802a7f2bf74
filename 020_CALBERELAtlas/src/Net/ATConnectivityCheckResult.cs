/*
 * Immutable record of one connectivity check: whether it succeeded, which kind of check ran, how
 * the outcome is classified, and a message that defaults to empty.
 */
namespace CALBEREL.Atlas.Net
{
  public class ATConnectivityCheckResult
  {
    public ATConnectivityCheckResult(bool a_success, ATConnectivityCheckType a_checkType, ATConnectivityResultType a_ResultType, string a_message = "")
    {
      Success = a_success;
      CheckedConnectivityType = a_checkType;
      Message = a_message;
      ResultType = a_ResultType;
    }

    public bool Success { get; }
    public ATConnectivityCheckType CheckedConnectivityType { get; }
    public string Message { get; }
    public ATConnectivityResultType ResultType
    {
      get;
    }
  }
}
