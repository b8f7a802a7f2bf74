/*
 * Acts on the receiving side to set the connection tag from an incoming header for the duration of
 * a request, then restores the previous tag before the reply leaves. The instance ID header
 * travels through WCF's correlation state and is echoed back in the reply.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
	public class ATConnectionContextDispatchMessageInspector : IDispatchMessageInspector
	{
		#region IDispatchMessageInspector Members

		public object AfterReceiveRequest(ref Message a_request, IClientChannel a_channel, InstanceContext a_instanceContext)
		{
			string oldCustomID = ATConnectionContext.Tag;
			string clientTag = ATConnectionContextMessageModifier.GetValueFromMessage(ref a_request, ATConnectionContextMessageModifier.HeaderName_CALBERELCustomID);
			string instanceID = ATConnectionContextMessageModifier.GetValueFromMessage(ref a_request, ATConnectionContextMessageModifier.HeaderName_CALBERELInstanceID);

			// A missing header sets the tag to null for this request.
			ATConnectionContext.Tag = clientTag;

			return new Tuple<string, string>(oldCustomID, instanceID);
		}


		public void BeforeSendReply(ref Message a_reply, object a_correlationState)
		{
			var correlationState = a_correlationState as Tuple<string, string>;
			if (correlationState != null)
			{
				ATConnectionContext.Tag = correlationState.Item1;
				// Requests that had no instance ID header get no such header on the reply.
				if (correlationState.Item2 != null)
				{
					ATConnectionContextMessageModifier.AddValueToMessage(ref a_reply, ATConnectionContextMessageModifier.HeaderName_CALBERELInstanceID, correlationState.Item2);
				}
			}
		}
		#endregion
	}
}
