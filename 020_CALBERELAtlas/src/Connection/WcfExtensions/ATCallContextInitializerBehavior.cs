using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  /// <summary>
  /// A call context behavior
  /// </summary>
  /// <seealso cref="IEndpointBehavior" />
  public class ATCallContextInitializerBehavior : IEndpointBehavior
  {
    /// <summary>
    /// One initializer is shared by all operations, so the setter and clearer delegates must handle
    /// concurrent calls.
    /// </summary>
    private readonly ATCallContextInitializer m_initializer;

    /// <summary>
    /// Initializes a new instance of the <see cref="ATCallContextInitializerBehavior" /> class.
    /// </summary>
    /// <param name="a_setter">The context initializer.</param>
    /// <param name="a_clearer">The cleaner for the context.</param>
    public ATCallContextInitializerBehavior(Func<object> a_setter, Action<object> a_clearer)
    {
      this.m_initializer = new ATCallContextInitializer(a_setter, a_clearer);
    }

    #region ApplyClientBehavior

    /// <summary>
    /// Implements a modification or extension of the client across an endpoint.
    /// </summary>
    /// <param name="a_endpoint">The endpoint that is to be customized.</param>
    /// <param name="a_clientRuntime">The client runtime to be customized.</param>
    public void ApplyClientBehavior(ServiceEndpoint a_endpoint, ClientRuntime a_clientRuntime)
    {
      // On the client side only callback operations are dispatched locally, so the context is set
      // for incoming duplex callbacks, not for outgoing calls.
      foreach (DispatchOperation op in a_clientRuntime.CallbackDispatchRuntime.Operations)
      {
        op.CallContextInitializers.Add(this.m_initializer);
      }
    }

    #endregion

    #region ApplyDispatchBehavior

    /// <summary>
    /// Implement to pass data at runtime to bindings to support custom behavior.
    /// </summary>
    /// <param name="a_endpoint">The endpoint to modify.</param>
    /// <param name="a_endpointDispatcher">The endpoint dispatcher to be modified or extended.</param>
    public void ApplyDispatchBehavior(ServiceEndpoint a_endpoint, EndpointDispatcher a_endpointDispatcher)
    {
      // Adds the initializer to every operation on this endpoint; applying the behavior twice adds
      // it twice and runs the setter twice per call.
      foreach (DispatchOperation op in a_endpointDispatcher.DispatchRuntime.Operations)
      {
        op.CallContextInitializers.Add(this.m_initializer);
      }
    }

    #endregion

    #region AddBindingParameters

    /// <summary>
    /// Implement to pass data at runtime to bindings to support custom behavior.
    /// </summary>
    /// <param name="a_endpoint">The endpoint to modify.</param>
    /// <param name="a_bindingParameters">The objects that binding elements require to support the behavior.</param>
    public void AddBindingParameters(ServiceEndpoint a_endpoint, BindingParameterCollection a_bindingParameters)
    {
    }
    #endregion

    #region Validate

    /// <summary>
    /// Implement to confirm that the endpoint meets some intended criteria.
    /// </summary>
    /// <param name="a_endpoint">The endpoint to validate.</param>
    public void Validate(ServiceEndpoint a_endpoint)
    {
    }
    #endregion
  }
}
