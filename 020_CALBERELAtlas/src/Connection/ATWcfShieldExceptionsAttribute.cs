/*
 * Contract behavior attribute that wires up exception shielding on both sides. It declares an
 * ATWcfFaultContract fault on each operation lacking one and adds the reply inspector on clients.
 * Two flags, both true by default, control the service side. One adds the error handler to the
 * channel dispatcher; the other sets one process-wide ATWcfWorkerThreadPoolSynchronizer as the
 * dispatch synchronization context.
 */
using System;
using System.Linq;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace CALBEREL.Atlas.Connection
{
  public class ATWcfShieldExceptionsAttribute : Attribute, IContractBehavior
  {
    private static readonly Type s_faultType = typeof(ATWcfFaultContract);
    /// <summary>
    /// Static, so every contract with the flag set shares the same synchronizer, whichever
    /// attribute instance applied it.
    /// </summary>
    private static ATWcfWorkerThreadPoolSynchronizer s_synchronizer;
    private static readonly object s_syncLock = new object();

    public ATWcfShieldExceptionsAttribute(Boolean a_addWcfShieldException = true, Boolean a_addATThreadPoolSynchronizer = true)
    {
      AddWcfShieldException = a_addWcfShieldException;
      AddATThreadPoolSynchronizer = a_addATThreadPoolSynchronizer;
    }

    public Boolean AddWcfShieldException { get; set; }

    public Boolean AddATThreadPoolSynchronizer { get; set; }

    public void AddBindingParameters(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint, BindingParameterCollection a_bindingParameters)
    {
      foreach (OperationDescription operation in a_contractDescription.Operations)
      {
        // True when no declared fault has the ATWcfFaultContract detail type, including when the
        // operation declares no faults at all.
        Boolean hasAnError = operation.Faults.All(a_fault => ( a_fault.DetailType != s_faultType ));
        if (hasAnError)
        {
          operation.Faults.Add(new FaultDescription(s_faultType.Name)
          {
            DetailType = s_faultType,
            Name = s_faultType.Name
          });
        }
      }
    }

    public void ApplyClientBehavior(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint, ClientRuntime a_clientRuntime)
    {
      a_clientRuntime.MessageInspectors.Add(new ATWcfShieldExceptionMessageInspector());
    }

    public void ApplyDispatchBehavior(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint, DispatchRuntime a_dispatchRuntime)
    {
      if (AddWcfShieldException)
      {
        a_dispatchRuntime.ChannelDispatcher.ErrorHandlers.Add(new ATWcfShieldExceptionErrorHandler());
      }

      if (AddATThreadPoolSynchronizer)
      {
        a_dispatchRuntime.SynchronizationContext = GetSynchronizer();
      }
    }

    private ATWcfWorkerThreadPoolSynchronizer GetSynchronizer()
    {
      // Returns without locking once the synchronizer exists. The second check inside the lock
      // keeps concurrent first calls from creating two.
      if (s_synchronizer != null)
      {
        return s_synchronizer;
      }

      lock (s_syncLock)
      {
        if (s_synchronizer == null)
        {
          s_synchronizer = new ATWcfWorkerThreadPoolSynchronizer();
        }

        return s_synchronizer;
      }
    }

    public void Validate(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint) {}
  }
}
