/*
 * Contract for Office 365 token access for EWS: finding and removing cached accounts, silent or
 * interactive acquisition, and Connect, which combines them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Identity.Client;


namespace CALBEREL.ClientSync.EWS.Authentication
{
  public interface IEWSTokenAccess : IDisposable
  {
    Task<bool> AcquireTokenSilentAsync(IAccount a_account);

    Task<bool> AcquireTokenInteractiveAsync();

    Task<IAccount> TryGetAccountFromUserTokenCache(string a_email);

    Task<IEnumerable<IAccount>> GetAccountsAsync();

    Task<bool> RemoveAsync(IAccount a_account);

    Task<bool> Connect();
  }
}
