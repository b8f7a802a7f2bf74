using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{

  /// <summary>
  /// Client endpoint behavior that runs all incoming callbacks of the proxy through one ordered
  /// synchronizer.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class)]
  public class ATClientSynchronizerBehaviorAttribute : Attribute, IEndpointBehavior
  {
    #region private readonly fields

    /// <summary>
    /// One synchronizer per attribute instance, so every proxy using this instance shares one
    /// callback queue.
    /// </summary>
    private readonly ATClientConnectionSynchronizer m_synchronizer;

    #endregion

    #region initialisation thrn destruction

    public ATClientSynchronizerBehaviorAttribute()
    {
      m_synchronizer = new ATClientConnectionSynchronizer();
    }

    #endregion

    #region public instance methods

    #region IEndpointBehavior Members

    public void Validate(ServiceEndpoint a_endpoint)
    {
      // Do nothing (see MSDN:
      //    Instances of the IEndpointBehavior interface participate in the 
      //    loading of an EndpointDispatcher object in a ChannelDispatcher.)
    }

    public void AddBindingParameters(ServiceEndpoint a_endpoint, BindingParameterCollection a_bindingParameters)
    {
      // Do nothing (see MSDN:
      //    Objects implementing the IEndpointBehavior interface can affect 
      //    binding parameters by using the AddBindingParameters method.)
    }

    public void ApplyDispatchBehavior(ServiceEndpoint a_endpoint, EndpointDispatcher a_endpointDispatcher)
    {
      // Do nothing (see MSDN:
      //    Instances of the IEndpointBehavior interface participate in the 
      //    loading of an EndpointDispatcher object in a ChannelDispatcher.)
    }

    /// <summary>
    /// Only the client side is changed; callbacks are then dispatched through the synchronizer's
    /// queue instead of the thread pool.
    /// </summary>
    public void ApplyClientBehavior(ServiceEndpoint a_endpoint, ClientRuntime a_clientRuntime)
    {
      a_clientRuntime.CallbackDispatchRuntime.SynchronizationContext = m_synchronizer;
    }

    #endregion

    #endregion

  }
}
