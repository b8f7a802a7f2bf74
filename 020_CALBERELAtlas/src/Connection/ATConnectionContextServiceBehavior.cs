/*
 * Attribute for a service class that installs the connection context inspectors on every endpoint
 * of the host. The dispatch inspector handles incoming calls, and the client inspector sits on the
 * callback client runtime for duplex callbacks. It mirrors ATConnectionContextEndpointBehavior
 * with the roles swapped, and only ApplyDispatchBehavior does work.
 */
using System;
using System.Collections.ObjectModel;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
	[AttributeUsage(AttributeTargets.Class)]
	public class ATConnectionContextServiceBehavior : Attribute, IServiceBehavior
	{
		/// <summary>
		/// One instance of each inspector is shared by all services and endpoints, and the Contains
		/// checks below rely on that identity to avoid duplicate registration.
		/// </summary>
		private static readonly ATConnectionContextDispatchMessageInspector s_dispatchMessageInspector = new ATConnectionContextDispatchMessageInspector();
		private static readonly ATConnectionContextMessageInspector s_messageInspector = new ATConnectionContextMessageInspector();

		public void Validate(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase)
		{
			//NOP
		}

		public void AddBindingParameters(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase, Collection<ServiceEndpoint> a_endpoints, BindingParameterCollection a_bindingParameters)
		{
			//NOP
		}

		public void ApplyDispatchBehavior(ServiceDescription a_serviceDescription, ServiceHostBase a_serviceHostBase)
		{
			// This covers every channel dispatcher and endpoint the host has when it applies its
			// behaviors.
			foreach (ChannelDispatcher channelDispatcher in a_serviceHostBase.ChannelDispatchers)
			{
				foreach (EndpointDispatcher endpointDispatcher in channelDispatcher.Endpoints)
				{
					if (!endpointDispatcher.DispatchRuntime.MessageInspectors.Contains(s_dispatchMessageInspector))
					{
						endpointDispatcher.DispatchRuntime.MessageInspectors.Add(s_dispatchMessageInspector);
					}

					if (!endpointDispatcher.DispatchRuntime.CallbackClientRuntime.MessageInspectors.Contains(s_messageInspector))
					{
						endpointDispatcher.DispatchRuntime.CallbackClientRuntime.MessageInspectors.Add(s_messageInspector);
					}
				}
			}
		}
	}
}
