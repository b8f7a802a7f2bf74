/*
 * Holds a STUN outcome: it adds the detected net type to the shared message fields and sets
 * ErrorsReturned when detection ended with errors returned.
 */
using System;
using System.Net;
using LumiSoft.Net.STUN;
using LumiSoft.Net.STUN.Client;
using LumiSoft.Net.STUN.Message;


namespace CALBEREL.Atlas.StunTurn {
  public sealed class ATStunResult : ATStunTurnMessage {

    public override bool IsStun { get {  return true; } }
    public ATStunNetType NetType { get; }

    #region ctor
    public ATStunResult(ATStunNetType a_netType, IPEndPoint a_publicEP, string a_errorMessage, TimeSpan? a_responseTime)
      : base(a_publicEP, a_errorMessage, a_responseTime) {
      NetType = a_netType;
      if(ATStunNetType.NATDetectionWithErrorsReturned == a_netType) { ErrorsReturned = true; }
    }

    /// <summary>
    /// The message-only form gives an Unknown type with no endpoint and no response time.
    /// </summary>
    public ATStunResult(string a_errorMessage = null)
      : this(ATStunNetType.Unknown, null, a_errorMessage, null) {
    }

    #endregion   
  }

}
