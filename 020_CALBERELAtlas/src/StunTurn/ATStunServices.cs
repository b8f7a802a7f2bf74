/*
 * Public entry points for STUN queries that validate or default their inputs before handing off to
 * ATStunClient.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.StunTurn {
  public static class ATStunServices {
    /// <summary>
    /// Secure STUN URIs are checked first and answered with a completed error result, with no
    /// network call. A valid plain STUN URI is queried by its host and port, and anything else
    /// returns "Invalid/Missing StunServer".
    /// </summary>
    public static Task<ATStunTurnMessage> QueryAsync(ATUri a_stunServer, IATLog a_logger = null) {
      if (ATUri.IsUriValidAndNotEmpty(a_stunServer, ATUri.UriKind.Stun_Secure, true)) { return Task.FromResult<ATStunTurnMessage>(new ATStunResult($"Secure StunServer not supported")); }
      else if (ATUri.IsUriValidAndNotEmpty(a_stunServer, ATUri.UriKind.Stun, true)) { return QueryAsync(a_stunServer.Host, a_stunServer.Port, a_logger); }
      return Task.FromResult<ATStunTurnMessage>(new ATStunResult($"Invalid/Missing StunServer"));
    }

    public static Task<ATStunTurnMessage> QueryAsync(string a_stunServerHost, int a_stunServerPort = 3478, IATLog a_logger = null) {
      // A port of 0 falls back to 3478; the socket overload below applies no such default.
      if (0 == a_stunServerPort) { a_stunServerPort = 3478; }
      return ATStunClient.QueryAsync(a_stunServerHost, a_stunServerPort, a_logger);
    }

    public static Task<ATStunTurnMessage> QueryAsync(string a_stunServerHost, int a_stunServerPort, Socket a_socket, IATLog a_logger = null) {
      return ATStunClient.QueryAsync(a_stunServerHost, a_stunServerPort, a_socket, a_logger);

    }

  }
}
