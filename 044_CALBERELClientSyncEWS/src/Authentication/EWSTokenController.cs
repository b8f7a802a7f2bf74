/*
 * Obtains Microsoft identity platform tokens for Exchange Web Services through one MSAL public
 * client and turns them into an ExchangeService aimed at the Office 365 EWS endpoint. Connect and
 * TryGetAuthResult share one order of attempts. With no cached account they try integrated Windows
 * authentication; otherwise they try a silent refresh for UserAccount. If that step fails, both
 * fall back to an interactive prompt. Each successful attempt stores its result in m_authResult,
 * which CreateExchangeService, GetServiceClient and the expiry check read. The client's user token
 * cache is attached to EWSTokenCache serialization at construction, before any acquire call runs.
 */
using CALBEREL.Atlas.Log;
using Microsoft.Exchange.WebServices.Data;
using Microsoft.Identity.Client;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


namespace CALBEREL.ClientSync.EWS.Authentication
{

  public class EWSTokenController : IEWSTokenAccess
  {
    #region Construction

    public const int DefaultRedirectUrlPort = 1234;
    /// <summary>
    /// Redirect URI given to the MSAL builder; the constructor always uses this value and takes
    /// none from the caller.
    /// </summary>
    public const string DefaultEWSRedirectUri = "https://login.microsoftonline.com/common/oauth2/nativeclient";
    private const bool logAdditionalPersonalData = true;


    /// <summary>
    /// Shorthand that passes false for a_useBrowser.
    /// </summary>
    public EWSTokenController(string a_tenantId, string a_appId, string a_userAccount)
      : this(a_tenantId, a_appId, a_userAccount, false)
    {
    }


    /// <summary>
    /// Stores the identity settings and builds the MSAL public client once; every token call on
    /// this instance goes through that client and its user token cache.
    /// </summary>
    public EWSTokenController(string a_tenantId, string a_appId, string a_userAccount, bool a_useBrowser)
    {
      m_tenantId = a_tenantId;
      m_appId = a_appId;
      m_redirectUri = DefaultEWSRedirectUri;
      // Scopes requested by every acquire call: Graph User.Read plus delegated EWS access to
      // Exchange Online, the same list that EWSTokenUserData holds.
      m_ewsScopes = new[] { "User.Read", "https://outlook.office365.com/EWS.AccessAsUser.All" };
      UserAccount = a_userAccount;
      m_useBrowser = a_useBrowser;

      // WithLogging routes MSAL's own log lines to MsalLogging, and its third argument switches on
      // logging of personal data.
      IPublicClientApplication app = PublicClientApplicationBuilder
        .CreateWithApplicationOptions(new PublicClientApplicationOptions()
        {
          ClientId = m_appId,
          TenantId = m_tenantId,
          RedirectUri = m_redirectUri
        })
        .WithLogging(MsalLogging, null, true, null)
        .Build();

      m_clientApp = app;
      // Must follow Build because the cache belongs to the built client; from here on, account
      // lookups and silent refreshes go through EWSTokenCache serialization.
      EWSTokenCache.EnableSerialization(m_clientApp.UserTokenCache);
    }
    #endregion

    #region IDisposable implementation

    /// <summary>
    /// Only drops the references to the token, client and service; nothing is removed from the
    /// token cache and no account is signed out.
    /// </summary>
    public void Dispose()
    {
      try
      {
        m_authResult = null;
        m_clientApp = null;
        m_exchangeService = null;
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
    }
    #endregion

    #region Data Acces

    public string TenantId
    {
      get { return m_tenantId; }
    }

    public string AppId
    {
      get { return m_appId; }
    }

    public string RedirectUri
    {
      get { return m_redirectUri; }
    }

    public bool UseTokenCache
    {
      get { return m_useBrowser; }
    }
    #endregion


    #region IEWSTokenAccess implementation

    /// <summary>
    /// Refreshes the token for a cached account without UI. MsalUiRequiredException, which MSAL
    /// throws when the user must interact, returns false without a log entry, and other failures
    /// are logged and also return false; m_authResult changes only on success.
    /// </summary>
    public async Task<bool> AcquireTokenSilentAsync(IAccount a_account)
    {
      try
      {
        m_authResult = await m_clientApp.AcquireTokenSilent(m_ewsScopes, a_account).ExecuteAsync();

      }
      catch (MsalUiRequiredException)
      {
        return false;
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
        return false;
      }
      return true;
    }


    /// <summary>
    /// Interface entry point that runs the interactive flow with no result filter.
    /// </summary>
    public async Task<bool> AcquireTokenInteractiveAsync()
    {
      return await AcquireTokenInteractiveAsync(null);
    }


    /// <summary>
    /// Opens MSAL's interactive sign-in. A given a_fnOnTokenInteractive decides whether the result
    /// counts: true stores it and returns true, false discards it and returns false. Without a
    /// filter the result is stored and true is returned if it is not null. Any exception is logged
    /// and gives false.
    /// </summary>
    protected async Task<bool> AcquireTokenInteractiveAsync(Func<AuthenticationResult, bool> a_fnOnTokenInteractive)
    {
      try
      {
        var result = await m_clientApp.AcquireTokenInteractive(m_ewsScopes).ExecuteAsync();
        //allow callers to pass special behavior modifiers
        if (a_fnOnTokenInteractive != null)
        {
          bool modTokenAcquired = a_fnOnTokenInteractive(result);
          if (modTokenAcquired)
          {
            m_authResult = result;
          }
          return modTokenAcquired;
        }
        else
        {
          m_authResult = result;
          if (result != null)
            return true;
        }
      }
      catch (MsalException ex)
      {
        Logger.ERROR(ex);
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
      return false;
    }

    /// <summary>
    /// Tries integrated Windows authentication for the current Windows user; MSAL errors are logged
    /// as warnings, other exceptions as errors, both return false and leave m_authResult unchanged.
    /// </summary>
    public async Task<bool> AcquireTokenByIntegratedWindowsAuthAsync()
    {
      try
      {
        m_authResult = await m_clientApp.AcquireTokenByIntegratedWindowsAuth(m_ewsScopes).ExecuteAsync();
      }
      catch (MsalException ex)
      {
        Logger.WARNING(ex);
        return false;
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
        return false;
      }
      return true;
    }


    public async Task<bool> Connect()
    {
      return await Connect(null);
    }

    /// <summary>
    /// Chooses the non-interactive step by whether the cache holds any account at all, then prompts
    /// interactively with the optional filter if that step fails. A thrown exception is logged and
    /// gives false.
    /// </summary>
    public async Task<bool> Connect(Func<AuthenticationResult, bool> a_fnOnTokenInteractive)
    {
      try
      {
        // Any cached account, even one for another user, selects the silent branch; if none
        // matches UserAccount, no silent attempt is made and control goes straight to the
        // interactive prompt.
        if (!(GetAccountsAsync().Result).Any())
        {
          Logger.INFO("Trying to acquire token with integrated windows auth.");
          var acquireTokenTask = AcquireTokenByIntegratedWindowsAuthAsync();
          if (acquireTokenTask.Result == true)
          {
            Logger.INFO("AcquireTokenByIntegratedWindowsAuthAsync was successfull.");
            return true;
          }
        }
        else
        {
          var account = TryGetAccountFromUserTokenCache(UserAccount).Result;
          if (account != null)
          {
            Logger.INFO("Trying to acquire token silently.");
            var acquireTokenSilentTask = AcquireTokenSilentAsync(account);
            if (acquireTokenSilentTask.Result == true)
            {
              Logger.INFO("Trying to acquire token silently was successfull.");
              return true;
            }
          }
        }
        Logger.INFO("Trying to acquire token interactively.");
        if (await AcquireTokenInteractiveAsync(a_fnOnTokenInteractive))
        {
          Logger.INFO("Acquiring token interactively was successfull.");
          return true;
        }
        Logger.INFO("Acquiring token interactively failed.");
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
      return false;
    }


    /// <summary>
    /// Runs the same order of attempts as Connect, but without a filter on the interactive step,
    /// and logs a final failure as a warning. CreateExchangeService and GetServiceClient judge the
    /// outcome by m_authResult, not by this return value.
    /// </summary>
    protected bool TryGetAuthResult()
    {
      try
      {
        if (!(GetAccountsAsync().Result).Any())
        {
          Logger.INFO("Trying to acquire token with integrated windows auth.");
          var acquireTokenTask = AcquireTokenByIntegratedWindowsAuthAsync();
          if (acquireTokenTask.Result == true)
          {
            Logger.INFO("AcquireTokenByIntegratedWindowsAuth was successfull.");
            return true;
          }
        }
        else
        {
          var account = TryGetAccountFromUserTokenCache(UserAccount).Result;
          if (account != null)
          {
            Logger.INFO("Trying to acquire token silently.");
            var acquireTokenSilentTask = AcquireTokenSilentAsync(account);
            if (acquireTokenSilentTask.Result == true)
            {
              Logger.INFO("Trying to acquire token silently was successfull.");
              return true;
            }
          }
        }
        Logger.INFO("Trying to acquire token interactively.");
        var aquireTokenInteractivelyTask = AcquireTokenInteractiveAsync();
        if (aquireTokenInteractivelyTask.Result == true)
        {
          Logger.INFO("AcquireTokenInteractive was successfull.");
          return true;
        }
        Logger.WARNING("AcquireTokenInteractive failed.");
        return false;
      }
      catch (Exception ex)
      {
        Logger.ERROR(ex);
      }
      return false;
    }


    /// <summary>
    /// Runs the full TryGetAuthResult sequence only when no token is stored yet and returns null if
    /// there is still none; a stored token is used even if it has expired.
    /// </summary>
    protected ExchangeService CreateExchangeService()
    {

      if (m_authResult == null)
      {
        TryGetAuthResult();
        if (m_authResult == null)
        {
          return null;
        }
      }

      return CreateExchangeService(m_authResult, Logger);
    }

    /// <summary>
    /// Sets up an EWS client for Exchange Online that sends the access token as OAuth bearer
    /// credentials; a null authResult throws inside the try, is logged and gives null.
    /// </summary>
    protected static ExchangeService CreateExchangeService(AuthenticationResult authResult, IATLog a_log)
    {
      a_log = ATLogVerifier.Verify(a_log);
      try
      {
        ExchangeService exchService = new ExchangeService(ExchangeVersion.Exchange2016);

        exchService.Url = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
        exchService.Credentials = new OAuthCredentials(authResult.AccessToken);

        return exchService;
      }
      catch (Exception ex)
      {
        a_log.ERROR(ex);
      }

      return null;
    }

    /// <summary>
    /// Callback passed to MSAL in the constructor; each message gets a level label and a
    /// person-related tag whatever containsPii says, and is written through Logger.
    /// </summary>
    protected static void MsalLogging(LogLevel level, string message, bool containsPii)
    {
      string logMessage = "person-related: " + message;

      switch (level)
      {
        case LogLevel.Error:
          Logger.ERROR("Error: " + logMessage);
          break;
        case LogLevel.Warning:
          Logger.INFO("Warning: " + logMessage);
          break;
        case LogLevel.Verbose:
          Logger.ERROR("Verbose: " + logMessage);
          break;
        case LogLevel.Info:
          Logger.INFO("Info: " + logMessage);
          break;
        default:
          Logger.INFO(logMessage);
          break;
      }
    }
    #endregion

    #region Internals

    /// <summary>
    /// Static so that both the static members and the instance members write to the same log
    /// channel.
    /// </summary>
    protected static IATLog Logger
    {
      get { return Log.EWSLibrary; }
    }


    protected bool IsAuthTokenExpired()
    {
      return IsAuthTokenExpired(m_authResult);
    }


    /// <summary>
    /// Counts a token as expired five minutes before its real ExpiresOn: one that ends at 12:00 UTC
    /// is reported expired from 11:55:00 on. A null result always counts as expired, which makes
    /// GetServiceClient fetch a token.
    /// </summary>
    public static bool IsAuthTokenExpired(AuthenticationResult authResult)
    {
      //default to true if we don't even have auth results
      if (authResult == null)
        return true;

      //expiry buffer is supposed to keep another application instance from accidentally
      //using a token that expires while its processing time is in flight...
      TimeSpan expireBuffer = new TimeSpan(0, 5, 0);
      DateTimeOffset tokenExpiration = authResult.ExpiresOn.Subtract(expireBuffer);

      DateTimeOffset currentTime = DateTimeOffset.UtcNow;

      // Strict comparison, so at exactly the buffered moment the token is already reported
      // expired.
      if(currentTime < tokenExpiration)
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Returns the cached ExchangeService, creating it on first use from m_authResult. When the
    /// token is missing or within five minutes of expiry, it runs TryGetAuthResult and puts fresh
    /// OAuthCredentials into the same service object. Any exception, for example m_authResult still
    /// being null after the retry, is logged as a warning and gives null.
    /// </summary>
    public ExchangeService GetServiceClient()
    {
      try
      {
        if (m_exchangeService == null)
        {
          m_exchangeService = CreateExchangeService(m_authResult, Logger);
        }

        if (this.IsAuthTokenExpired())
        {
          Logger.INFO(string.Format("{0}  AuthTokenExpired. Trying to aquire new token silently...", DateTime.Now));
          TryGetAuthResult();
          // Covers the case where the first creation returned null because no token was stored
          // yet.
          if (m_exchangeService == null)
          {
            m_exchangeService = CreateExchangeService(m_authResult, Logger);
          }
          // Only the credentials are replaced, so callers holding this service object keep working
          // with the new token.
          m_exchangeService.Credentials = new OAuthCredentials(m_authResult.AccessToken);
        }

        return m_exchangeService;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return null;
    }


    /// <summary>
    /// Finds a cached account whose username equals a_email, ignoring case. It returns null for a
    /// null or empty address or when nothing matches, and the first match when several do.
    /// </summary>
    public async Task<IAccount> TryGetAccountFromUserTokenCache(string a_email)
    {
      IAccount cachedAccount = null;
      if (!string.IsNullOrEmpty(a_email))
      {
        var cachedAccounts = (await m_clientApp.GetAccountsAsync()).Where(x => string.Equals(x.Username, a_email, StringComparison.InvariantCultureIgnoreCase));
        if (cachedAccounts.Any())
        {
          cachedAccount = cachedAccounts.First();
        }
      }
      return cachedAccount;
    }


    /// <summary>
    /// An empty result makes Connect and TryGetAuthResult choose integrated Windows authentication.
    /// </summary>
    public async Task<IEnumerable<IAccount>> GetAccountsAsync()
    {
      return await m_clientApp.GetAccountsAsync();
    }


    /// <summary>
    /// Removes the account and its tokens from the client's cache; failures are logged as warnings
    /// and return false.
    /// </summary>
    public async Task<bool> RemoveAsync(IAccount a_account)
    {
      try
      {
        await m_clientApp.RemoveAsync(a_account);
        return true;
      }
      catch (Exception ex)
      {
        Logger.WARNING(ex);
      }
      return false;
    }


    /// <summary>
    /// Gives derived classes the last stored result, which may be null or expired.
    /// </summary>
    protected AuthenticationResult GetAuthResult()
    {
      return m_authResult;
    }

    #endregion

    #region Members

    protected readonly string m_appId;
    protected readonly string m_tenantId;
    protected readonly string m_redirectUri;
    protected readonly string[] m_ewsScopes;

    protected readonly string UserAccount;
    protected readonly bool m_useBrowser;


    /// <summary>
    /// Last accepted token result, written only by the acquire methods.
    /// </summary>
    protected AuthenticationResult m_authResult;
    private IPublicClientApplication m_clientApp;

    /// <summary>
    /// Created lazily by GetServiceClient and then reused; its credentials are swapped when the
    /// token is refreshed.
    /// </summary>
    protected ExchangeService m_exchangeService;


    #endregion

  }

}
