/*
 * Client message inspector that carries the connection context's tag and the call-context
 * container ID in every outgoing WCF request. It also puts the tag back into ATConnectionContext
 * once the reply arrives. BeforeSendRequest returns the tag as WCF correlation state, and WCF
 * hands that same object to AfterReceiveReply for the matching reply.
 */
using CALBEREL.Atlas.Log;
using Unity;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
    // ------------------------------------------------------------------------
    public class ATConnectionContextMessageInspector : IClientMessageInspector
    {
        #region IClientMessageInspector Members

        // --------------------------------------------------------------------
        public void AfterReceiveReply(ref Message a_reply, object a_correlationState)
        {
            // A null tag fails the type test, so a null tag is never written back and whatever
            // value Tag holds at reply time stays.
            if (a_correlationState is string)
            {
                // Restores the tag that was current when the request left, undoing any change made
                // to Tag while the call was running.
                ATConnectionContext.Tag = (string)a_correlationState;
            }
        }

        // --------------------------------------------------------------------
        public object BeforeSendRequest(ref Message a_request, IClientChannel a_channel)
        {
            string __tag = ATConnectionContext.Tag;

            // ID vom Container im Call-Context ermiteln
            IUnityContainer __container = ATUnityExtensions.GetFromCallContext();
            string __containerId = __container == null ? "<none>" : __container.GetUniqueID().ToString();

            // Werte in Message schreiben
            ATConnectionContextMessageModifier.AddValueToMessage(ref a_request, "CALBERELCustomID", __tag);
            ATConnectionContextMessageModifier.AddValueToMessage(ref a_request, "CALBERELInstanceID", __containerId);

            // The returned tag is the correlation state WCF passes to AfterReceiveReply for this
            // request.
            return __tag;
        }

        #endregion
    }
}
