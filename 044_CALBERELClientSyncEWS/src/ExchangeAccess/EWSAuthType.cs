/*
 * Lists three ways an EWS connection can authenticate.
 */
namespace CALBEREL.ClientSync.EWS.ExchangeAccess
{
  public enum EWSAuthType
  {
    DefaultCredentials,
    NetworkCredentials,
    O365
  };
}
