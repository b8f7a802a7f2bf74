/*
 * Client message inspector that stamps each outgoing message with a send order number before it is
 * sent. The number comes from ATSendOrderNumberCache for the session and for the sync context that
 * the message's action maps to.
 */
using System;
using System.Globalization;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  public class ATSendOrderNumberMessageInspector : IClientMessageInspector
  {
    #region public instance methods

    #region IClientMessageInspector Members

    public void AfterReceiveReply(ref Message a_reply, object a_correlationState)
    {
    }

    public object BeforeSendRequest(ref Message a_request, IClientChannel a_channel)
    {
      // e.g. http://CALBEREL.Atlas.Connection.Callback/IATConnectionCallback_10_0_6/VisibilityStateSentEventFromServer
      string action = a_request.Headers.Action;

      // The output session id is the counter key, so numbering runs separately for each session.
      string sessionId = a_channel.OutputSession.Id;

      uint orderNr = GetNextOrderNr(sessionId, action);
      // now set the converted ID in the headers
      ATSendOrderNumberMessageModifier.AddValueToMessage(ref a_request,
        orderNr.ToString(CultureInfo.InvariantCulture));

      // No correlation state is needed, since AfterReceiveReply does nothing.
      return null;
    }

    #endregion

    #endregion

    #region private instance methods

    private uint GetNextOrderNr(string a_sessionId, string a_action)
    {
      // Actions with no registered context name get 0 and advance no counter.
      uint orderNr = 0;
      string contextName;
      ATSendOrderActionToSyncContextNameLookup.TryGetSyncContextName(a_action, out contextName);

      if (!string.IsNullOrEmpty(contextName))
        orderNr = ATSendOrderNumberCache.GetAndIncrementNextValue(a_sessionId, contextName);

      return orderNr;
    }

    #endregion
  }
}
