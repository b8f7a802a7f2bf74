/*
 * Runs a STUN NAT-type query on a worker task and turns the LumiSoft result into an
 * ATStunTurnMessage. The QueryAsync overloads differ only in where the UDP endpoint comes from: a
 * socket created and closed here, a caller's socket, or a local endpoint. Each one calls
 * STUN_Client.Query with a callback that records test 1's response, then patches the result
 * through ChangeStunResultIfErrorsReturned. It then logs a Debug trace and maps the result through
 * Convert with the elapsed time. Exceptions are logged as warnings and returned as messages
 * carrying the exception text, not thrown.
 */
using CALBEREL.Atlas.Log;
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using LumiSoft.Net.STUN;
using LumiSoft.Net.STUN.Client;
using LumiSoft.Net.STUN.Message;


using LumiSoftStunClient= LumiSoft.Net.STUN.Client.STUN_Client;
using LumiSoftStunResult= LumiSoft.Net.STUN.Client.STUN_Result;

namespace CALBEREL.Atlas.StunTurn {
  internal static class ATStunClient {


    /// <summary>
    /// The socket is created and bound to any local IPv4 address on an OS-chosen port (0) before
    /// the task starts. A failure at this stage is caught below and returned as an already
    /// completed task holding an ATStunResult.
    /// </summary>
    public static Task<ATStunTurnMessage> QueryAsync(string host, int port, IATLog a_logger = null) {
      var logger = ATLogVerifier.Verify(a_logger);
      try {
        var udpSocket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
        try { udpSocket.Bind(new IPEndPoint(IPAddress.Any, 0)); }
        catch { udpSocket.Close(); throw; }
        return Task.Run(() => {
          try {
            STUN_Message responseTest1 = null;
            var stopwatch = Stopwatch.StartNew();
            // The callback stores test 1's response for the later fix-up. It returns false only
            // when the test id is 12 and no response arrived; in every other case it returns true.
            var lumiStunResult = LumiSoftStunClient.Query(host, port, udpSocket, (testId, responseMessage) => {
              if(1== testId) {
                responseTest1 = responseMessage;
              }
              // Run all three test, regardless of response message
              if(null!=responseMessage) { return true;  }

              if (12 == testId && null == responseMessage) {
                return false;
              }
              return true;
            });
            lumiStunResult = ChangeStunResultIfErrorsReturned(lumiStunResult, responseTest1);
            #region Logging
            logger.TRACE(()=>
              {
                return $"{toString(host, port)}" + Environment.NewLine
                    +$"ResponseTest1({toString(responseTest1)})" + Environment.NewLine
                    +$"StunResult({toString(lumiStunResult)})"
                  ;
              },
              ATLogEventType.Auto, ATLogLevel.Debug);
            #endregion

            // The elapsed time covers all tests, the fix-up and the trace call, not just network
            // round trips.
            return Convert(lumiStunResult, stopwatch.Elapsed);

          } catch (Exception exc) {
            logger.WARNING(exc);
            // Failures inside the task still close the socket in finally and yield a base
            // ATStunTurnMessage with the exception text, whereas setup failures above yield an
            // ATStunResult.
            return new ATStunTurnMessage(exc.Message);
          } finally {
            udpSocket.Close();
          }
        });
      }
      catch (Exception exc) {
        logger.WARNING(exc);
        return Task.FromResult<ATStunTurnMessage>(new ATStunResult(exc.Message));
      }
    }

    /// <summary>
    /// The caller's socket is used as is and is not closed here, so the caller keeps ownership of
    /// it.
    /// </summary>
    public static Task<ATStunTurnMessage> QueryAsync(string host, int port, Socket socket, IATLog a_logger = null) {
      var logger = ATLogVerifier.Verify(a_logger);
      return Task.Run(() => {
        try {
          STUN_Message responseTest1 = null;
          var stopwatch = Stopwatch.StartNew();
          var lumiStunResult = LumiSoftStunClient.Query(host, port, socket, (testId, responseMessage) => {
            if(1== testId) {
              responseTest1 = responseMessage;
            }
            // Run all three test, regardless of response message
            if (null != responseMessage) {
              return true;
            }

            if (12 == testId && null == responseMessage) {
              return false;
            }
            return true;
          });
          lumiStunResult = ChangeStunResultIfErrorsReturned(lumiStunResult, responseTest1);

          #region Logging
          logger.TRACE(() => 
            {
              return $"{toString(host, port)}" + Environment.NewLine
                  +$"ResponseTest1({toString(responseTest1)})" + Environment.NewLine
                  +$"StunResult({toString(lumiStunResult)})"
                ;
            },
            ATLogEventType.Auto, ATLogLevel.Debug);
          #endregion

          return Convert(lumiStunResult, stopwatch.Elapsed);

        } catch (Exception exc) {
          logger.WARNING(exc);
          return new ATStunResult(exc.Message);
        }
      });
    }

    /// <summary>
    /// The local endpoint is handed straight to STUN_Client.Query; otherwise the flow matches the
    /// other overloads.
    /// </summary>
    public static Task<ATStunTurnMessage> QueryAsync(string host, int port, IPEndPoint localEP, IATLog a_logger = null) {
      var logger = ATLogVerifier.Verify(a_logger);
      return Task.Run(() => {
        try {
          STUN_Message responseTest1 = null;
          var stopwatch = Stopwatch.StartNew();
          var lumiStunResult = LumiSoftStunClient.Query(host, port, localEP, (testId, responseMessage) => {
            if(1== testId) {
              responseTest1 = responseMessage;
            }
            // Run all three test, regardless of response message
            if (null != responseMessage) {
              return true;
            }

            if (12 == testId && null == responseMessage) {
              return false;
            }
            return true;
          });
          lumiStunResult = ChangeStunResultIfErrorsReturned(lumiStunResult, responseTest1);

          #region Logging
          logger.TRACE(()=>
            {
              return $"{toString(host, port)}" + Environment.NewLine
                  +$"ResponseTest1({toString(responseTest1)})"+ Environment.NewLine
                  +$"StunResult({toString(lumiStunResult)})"
                ;
            },
            ATLogEventType.Auto, ATLogLevel.Debug);
          #endregion

          return Convert(lumiStunResult, stopwatch.Elapsed);

        } catch (Exception exc) {
          logger.WARNING(exc);
          return new ATStunTurnMessage(exc.Message);
        }
      });
    }

    /// <summary>
    /// The input is returned unchanged when test 1 got no response, when the result is null, or
    /// when the net type is not NATDetectionWithErrorsReturned. Only in that one case is a new
    /// result built, using test 1's mapped address as the public endpoint.
    /// </summary>
    static STUN_Result ChangeStunResultIfErrorsReturned(STUN_Result a_result, STUN_Message a_test1Response) {

      if(null==a_test1Response) { return a_result; }

      if(null==a_result) { return a_result; }

      if (STUN_NetType.NATDetectionWithErrorsReturned == a_result.NetType) {
        // STUN_Client.Query() does not resolve the public address on the error message
        var stunResult = new STUN_Result(
          STUN_NetType.NATDetectionWithErrorsReturned,
          a_test1Response.MappedAddress
        );
        return stunResult;
      }


      return a_result;
    }

    /// <summary>
    /// A null result becomes an Unknown ATStunResult with "Unknown error". A missing public
    /// endpoint is checked first, so a UdpBlocked result without an address reports "Unable to
    /// resolve public endpoint."; the UDP message appears only when an address exists.
    /// </summary>
    static ATStunTurnMessage Convert(STUN_Result a_lumiStunResult, TimeSpan? a_responseTime) {
      if(a_lumiStunResult==null) {
        return new ATStunResult("Unknown error");
      }
      string info = null;
      var netType = a_lumiStunResult.NetType;
      var atNetType = Convert(netType);
      var addr = a_lumiStunResult.PublicEndPoint; 
      if(null == addr) { info = ("Unable to resolve public endpoint."); }
      else if (ATStunNetType.UdpBlocked == atNetType) { info = ("Udp is blocked on stun server."); }

      return new ATStunResult(atNetType, addr, info, a_responseTime);
    }

    /// <summary>
    /// Each LumiSoft net type maps to the ATStunNetType of the same name; any other value becomes
    /// Unknown.
    /// </summary>
    static ATStunNetType Convert(STUN_NetType a_lumiNetType) {
      switch(a_lumiNetType) {
        case STUN_NetType.FullCone: return ATStunNetType.FullCone;
        case STUN_NetType.OpenInternet: return ATStunNetType.OpenInternet;
        case STUN_NetType.PortRestrictedCone: return ATStunNetType.PortRestrictedCone;
        case STUN_NetType.RestrictedCone: return ATStunNetType.RestrictedCone;
        case STUN_NetType.Symmetric: return ATStunNetType.Symmetric;
        case STUN_NetType.SymmetricUdpFirewall: return ATStunNetType.SymmetricUdpFirewall;
        case STUN_NetType.UdpBlocked: return ATStunNetType.UdpBlocked;
        case STUN_NetType.NATDetectionWithErrorsReturned: return ATStunNetType.NATDetectionWithErrorsReturned;
        default: return ATStunNetType.Unknown;
      }
    }

    /// <summary>
    /// The local endpoint line appears only when one is passed, and the QueryAsync overloads never
    /// pass one.
    /// </summary>
    static string toString(string a_host, int a_port, IPEndPoint a_ep=null) {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      sb.AppendLine("<StunQuery>");
      addLine(sb, "Host", a_host);
      addLine(sb, "Port", a_port.ToString());
      if(null!=a_ep) {
        addLine(sb, "LocalEP", a_ep);
      }

      sb.AppendLine("<StunQuery>");
      return sb.ToString();
    }

    static string toString(LumiSoftStunResult a_result) {

      if(a_result==null) { return "STUN_Result == null"; }

      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      sb.AppendLine("<STUN_Result>");
      addLine(sb, "NetType", a_result.NetType.ToString());
      addLine(sb, "PublicEndPoint", a_result.PublicEndPoint);

      sb.AppendLine("<STUN_Result>");
      return sb.ToString();
    }

    /// <summary>
    /// Address fields go through the IPEndPoint overload of addLine, so a missing address shows as
    /// "null" and a failing ToString shows as an empty value.
    /// </summary>
    static string toString(STUN_Message a_message) {

      if(a_message==null) { return "STUN_Message == null"; }

      System.Text.StringBuilder sb = new System.Text.StringBuilder();

      sb.AppendLine("<STUN_Message>");
      addLine(sb, "UserName", a_message.UserName);
      addLine(sb, "ServerName", a_message.ServerName);
      addLine(sb, "Type", a_message.Type.ToString());
      addLine(sb, "ErrorCode", toString(a_message.ErrorCode));
      addLine(sb, "SourceAddress", a_message.SourceAddress);
      addLine(sb, "ResponseAddress", a_message.ResponseAddress);
      addLine(sb, "ChangedAddress", a_message.ChangedAddress);
      addLine(sb, "MappedAddress", a_message.MappedAddress);
      sb.AppendLine("<STUN_Message>");
      return sb.ToString();
    }

    static string toString(STUN_t_ErrorCode a_errorCode) {
      if (null == a_errorCode) { return ""; }

      var reason = a_errorCode.ReasonText==null ? "null" :a_errorCode.ReasonText;
      return $"Code({a_errorCode.Code}) Reason({reason})";
    }

    static bool addLine(System.Text.StringBuilder sb, string a_key, IPEndPoint a_ep) {
      string value = "null";
      try {
        if(null != a_ep) {
          value= a_ep.ToString();
        }
      }
      catch{
        value = "";
      }

      return addLine(sb, a_key, value);
    }

    /// <summary>
    /// Null or empty keys are skipped and return false. A null value becomes empty, and asterisks,
    /// spaces and null characters are trimmed from both ends, so "  *abc* " is written as
    /// "Key(abc)".
    /// </summary>
    static bool addLine(System.Text.StringBuilder sb, string a_key, string a_value) {
      if (null == sb) { return false; }

      if (String.IsNullOrEmpty(a_key)) { return false; }

      char[] cTemp = new char[] { '*', ' ', '\0'};
      string val = a_value == null ? "" : a_value.Trim(cTemp);

      sb.AppendLine($"{a_key}({val})");
      return true;
    }

  }
}
