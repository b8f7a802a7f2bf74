/*
 * Client endpoint behavior that attaches the connection context inspectors. One goes on outgoing
 * requests and one on the callback dispatch runtime, so server-to-client callbacks get the same
 * header and tag handling as calls received by a service. Only ApplyClientBehavior does any work.
 */
using System;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
	public class ATConnectionContextEndpointBehavior : IEndpointBehavior
	{
		#region IEndpointBehavior Members

		public void Validate(ServiceEndpoint a_endpoint)
		{
			//NOP
		}

		public void AddBindingParameters(ServiceEndpoint a_endpoint, BindingParameterCollection a_bindingParameters)
		{
			//NOP
		}

		public void ApplyDispatchBehavior(ServiceEndpoint a_endpoint, EndpointDispatcher a_endpointDispatcher)
		{
			//NOP
		}

		public void ApplyClientBehavior(ServiceEndpoint a_endpoint, ClientRuntime a_clientRuntime)
		{
			// The inspectors are shared static instances, so the Contains checks keep them from
			// being added twice when the behavior is applied to the same runtime again.
			if (!a_clientRuntime.MessageInspectors.Contains(s_messageInspector))
			{
				a_clientRuntime.MessageInspectors.Add(s_messageInspector);
			}

			if (!a_clientRuntime.CallbackDispatchRuntime.MessageInspectors.Contains(s_dispatchMessageInspector))
			{
				a_clientRuntime.CallbackDispatchRuntime.MessageInspectors.Add(s_dispatchMessageInspector);
			}
		}

		#endregion

		private static readonly ATConnectionContextMessageInspector s_messageInspector = new ATConnectionContextMessageInspector();
		private static readonly ATConnectionContextDispatchMessageInspector s_dispatchMessageInspector = new ATConnectionContextDispatchMessageInspector();
	}
}
