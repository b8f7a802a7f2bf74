using System;

using Unity;


namespace CALBEREL.Atlas.Connection
{
  /// <summary>
  /// Helper class that will create a temporary IdentityToken.<br/>
  /// The IdentityToken should be used once to create the <see cref="ATClientConnector"/>.<br/>
  /// The Duration of the IdentityToken is limited (see <see cref="DefaultTokenDuration"/>)
  /// </summary>
  public sealed class ATClientConnectionIdentityToken : IDisposable
  {
    /// <summary>
    /// This is only the requested lifetime; the expiry actually cached uses the duration the server
    /// returns.
    /// </summary>
    private static readonly TimeSpan DefaultTokenDuration = TimeSpan.FromMinutes(5);

    private readonly ATContractWrapper<IATServiceBaseContract> m_service;
    /// <summary>
    /// Holds the expiry in UTC and the token text; the whole tuple is swapped at once so readers
    /// never see a mismatched pair.
    /// </summary>
    private Tuple<DateTime, string> m_activeToken;


    /// <summary>
    /// CTOR
    /// </summary>
    /// <param name="a_unity">Unty Container. Must not be null.</param>
    public ATClientConnectionIdentityToken(IUnityContainer a_unity)
    {
      if (a_unity == null)
        throw new ArgumentNullException("a_unity");

      m_service = ATContractWrapper<IATServiceBaseContract, IATServiceBaseCallbackContract>.Create(a_unity, new ATServiceBaseCallbackContractWrapper());
      m_service.OnConnected += m_service_OnConnected;
    }

    private void m_service_OnConnected(object sender, ATEventArg<bool> e)
    {
      // A new connection may reach a different session or server, so a token cached from the old
      // one is not reused.
      m_activeToken = null;  //forget old token
    }

    /// <summary>
    /// true if server version supports IdenityTokens
    /// </summary>
    public bool IsSupported
    {
      get { return m_service.IsConnected && m_service.ClientVersion >= ATClientProtocolVersions.SUPPORT_IDENTITY_TOKEN; }
    }

    public bool HasActiveIdentityToken
    {
      get
      {
        // The field is copied to a local because the connect handler can set it to null between
        // the null check and the expiry check.
        var tmp = m_activeToken;
        return tmp != null && tmp.Item1 > DateTime.UtcNow;
      }
    }

    /// <summary>
    /// Will create a new IdentityToken (if there is no still valid one created before).
    /// </summary>
    /// <param name="a_throw">
    /// true: throw exception if failed<br/>
    /// false: return null in this case, no exception
    /// </param>
    public string GetOrCreateIdentityToken(bool a_throw = true)
    {
      var tmp = m_activeToken;
      if (tmp != null && tmp.Item1 > DateTime.UtcNow)
        return tmp.Item2;

      if (!IsSupported)
      {
        if (a_throw)
          throw new InvalidOperationException("IdentityToken not supported");
        return null;
      }

      try
      {
        var result = m_service.Interface.GetCurrentUserIdentityToken(DefaultTokenDuration);
        if (result == null)
          throw new InvalidOperationException("IdentityToken request failed");

        // The expiry is based on the server-granted duration, so a server that shortens the
        // lifetime shortens the cache as well.
        m_activeToken = Tuple.Create(DateTime.UtcNow + result.Item2, result.Item1);

        return result.Item1;
      }
      catch
      {
        // With a_throw false, every failure, including a null server result, ends up returning
        // null.
        if (a_throw)
          throw;
      }
      return null;
    }

    /// <summary>
    /// Creates an authorization token for the current logged in user.<br/>
    /// That token can be used to check and logg in an user from the UC server without using a password (for this user!)<br/>
    /// The IdentityToken contains encrypted the guid of this user.
    /// </summary>
    /// <param name="a_lifetime">Valid time of the new token</param>
    /// <returns>New token, never null or empty</returns>
    public string CreateAuthorizationToken(TimeSpan a_lifetime)
    {

      if (!m_service.IsConnected) throw new InvalidOperationException("Service not connected");
      if (m_service.ClientVersion < ATClientProtocolVersions.SUPPORT_AUTHORIZATION_TOKEN_FOR_CURRENT_USER) throw new InvalidOperationException("Authorization token not supported on server (wrong server version)");

      var res = m_service.Interface.CreateCurrentUserAuthorizationToken(a_lifetime);
      // An empty string counts as a failure too, which is why the method can promise a non-empty
      // result.
      if (string.IsNullOrEmpty(res)) throw new InvalidOperationException("Authorization token request failed");

      return res;
    }

    /// <summary>
    /// Offering <see cref="IDisposable"/>.
    /// </summary>
    public void Dispose()
    {
      if (m_service != null)
      {
        // The handler is detached before disposing so a late connect event cannot touch this
        // instance.
        m_service.OnConnected -= m_service_OnConnected;
      }

      //CODE GUIDELINE: Change ATSafeDispose method - 23.02.2015
      ATCSServices.SafeDispose(m_service);
    }
  }
}
