using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection.WcfExtensions
{
  /// <summary>
  /// Class to initialize a context (e.g. culture)
  /// </summary>
  /// <seealso cref="ICallContextInitializer" />
  public class ATCallContextInitializer : ICallContextInitializer
  {
    /// <summary>
    /// Either delegate may be null; the matching call then does nothing.
    /// </summary>
    private Func<object> m_funcSet;
    private Action<object> m_funcClear;
    private static readonly object s_dummy = new object();

    /// <summary>
    /// Initializes a new instance of the <see cref="ATCallContextInitializer" /> class.
    /// </summary>
    /// <param name="a_setter">The context initializer.</param>
    /// <param name="a_clearer">The cleaner for the context.</param>
    public ATCallContextInitializer(Func<object> a_setter, Action<object> a_clearer)
    {
      this.m_funcSet = a_setter;
      this.m_funcClear = a_clearer;
    }

    /// <summary>
    /// Called before the service is invoked.
    /// </summary>
    /// <param name="a_instanceContext">Contains the instance context for this request.</param>
    /// <param name="a_channel">Contains the incoming channel for this request. This parameter may be null in a duplex or client scenario.
    /// The channel is useful within WCF extensions, but user code should never have to access is as it is likely to be deprecated later.</param>
    /// <param name="a_message">Contains the incoming message for this request. This parameter may be null in a duplex or client scenario.</param>
    /// <returns>This object is then passed to the AfterInvoke method when the service returns.</returns>
    public object BeforeInvoke(InstanceContext a_instanceContext, IClientChannel a_channel, Message a_message)
    {
      if (this.m_funcSet == null)
      {
        // With no setter a shared placeholder is returned, and it is also what the clearer
        // receives if only a clearer was supplied.
        return s_dummy;
      }

      // Whatever the setter returns is handed back to the clearer after the call, so it can carry
      // the state to restore, such as the previous culture.
      return this.m_funcSet();
    }

    /// <summary>
    /// Called after the service has returned.
    /// </summary>
    /// <param name="a_correlationState">Data originally passed by BeforeInvoke. This rarely-used parameter must be of the same type as the return value from the BeforeInvoke method defined by the IDispatchMessageInspector interface.</param>
    public void AfterInvoke(object a_correlationState)
    {
      if (this.m_funcClear == null)
      {
        return;
      }

      // Runs after the operation returns, so the clearer must undo everything the setter changed
      // for this call.
      this.m_funcClear(a_correlationState);
    }
  }
}
