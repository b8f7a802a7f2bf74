using System;
using System.Net;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.Atlas.StunTurn
{
    /// <summary>
    /// Add the information for a request to TURN(Traversal Using Relays around NAT) server
    /// The result contains the ice server information and the response result 
    /// </summary>
    public class ATTurnResult : ATStunTurnMessage
    {
        /// <summary>
        /// Contructor 
        /// </summary>
        /// <param name="a_server">ice server object.</param>
        /// <param name="a_turnResponse">response message from the server</param>
        /// <param name="a_errorMessage">error message or successful message</param>
        /// <param name="a_responseTime">response time</param>
        public ATTurnResult(ATIceServer a_server, string a_turnResponse, string a_errorMessage, TimeSpan? a_responseTime)
            : base(default(IPEndPoint), a_errorMessage, a_responseTime)
        {
            // This constructor leaves IceServerList null; the list constructor leaves IceServer
            // null.
            IceServer = a_server;
            TurnResponse = a_turnResponse;
        }

        public ATTurnResult(List<ATIceServer> a_serverList, string a_turnResponse, string a_errorMessage, TimeSpan? a_responseTime)
            : base(default(IPEndPoint), a_errorMessage, a_responseTime)
        {
            IceServerList = a_serverList;
            TurnResponse = a_turnResponse;
        }

        /// <summary>
        /// Error-only result: server, response text and response time all default, so Success
        /// depends only on a_errorMessage.
        /// </summary>
        public ATTurnResult(string a_errorMessage = null)
           : this(default(ATIceServer), default(string), a_errorMessage, default(TimeSpan?))
        { }
        #region Public Methods

        public override bool IsTurn { get { return true; } }
        /// <summary>
        /// Only IceServer is shown; IceServerList is not part of this text even when set.
        /// </summary>
        public override string ToDisplayString(bool a_addClassname)
        {
            var sb = new StringBuilder();
            if (a_addClassname)
                addDisplay(sb, "Class(ATTurnResult)", false);

            sb.Append(base.ToDisplayString(false));
            if (IceServer != null)
            {
                addDisplay(sb, "IceServer", true);
                addDisplay(sb, IceServer.ToDisplayString(), false);
            }
            addDisplay(sb, nameof(TurnResponse), TurnResponse);

            return sb.ToString();
        }

        /// <summary>
        /// With a single server null, this reports "No server list returned." even when
        /// IceServerList holds entries.
        /// </summary>
        public string GetIceServerResultString()
        {
            var sb = new StringBuilder();
            if (IceServer != null)
            {
                addDisplay(sb, nameof(IceServer), true);
                addDisplay(sb, IceServer.ToDisplayString(), false);
            }
            else addDisplay(sb, nameof(IceServer), "No server list returned.");

            return sb.ToString();
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the response message from the server.
        /// </summary>
        public string TurnResponse { get; }

        public ATIceServer IceServer { get; }

        public List<ATIceServer> IceServerList { get; }

        #endregion
    }
}
