/*
 * Operation behavior that, on the service side only, swaps each operation's invoker for an
 * ATDynamicOperationInvoker. The wrapper is built from the current invoker, the operation's
 * declaring contract type and two optional pending-call callbacks. The static helpers attach the
 * behavior to every operation of one contract, or of each endpoint's contract. The client, binding
 * and validation hooks do nothing.
 */
using System;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace CALBEREL.Atlas.Connection
{
  public class ATDynamicOperationInvokerBehavior : Attribute, IOperationBehavior
  {
    private readonly Action m_incrementPendingCall;
    private readonly Action m_decrementPendingCall;

    public ATDynamicOperationInvokerBehavior(Action a_incrementPendingCall = null, Action a_decrementPendingCall = null)
    {
      m_incrementPendingCall = a_incrementPendingCall;
      m_decrementPendingCall = a_decrementPendingCall;
    }

    public void ApplyDispatchBehavior(OperationDescription a_operationDescription, DispatchOperation a_dispatchOperation)
    {
      // The previous invoker is kept inside the wrapper and still does the actual work.
      a_dispatchOperation.Invoker = new ATDynamicOperationInvoker(a_dispatchOperation.Invoker, a_operationDescription.DeclaringContract.ContractType, m_incrementPendingCall, m_decrementPendingCall);
    }

    public void AddBindingParameters(OperationDescription a_operationDescription, BindingParameterCollection a_bindingParameters) {}
    public void ApplyClientBehavior(OperationDescription a_operationDescription, ClientOperation a_clientOperation) {}
    public void Validate(OperationDescription a_operationDescription) {}

    public static void AddToAllOperations(ServiceEndpointCollection a_serviceEndpointCollection, Action a_incrementPendingCall = null, Action a_decrementPendingCall = null)
    {
      foreach (ServiceEndpoint serviceEndpoint in a_serviceEndpointCollection)
      {
        AddToAllOperations(serviceEndpoint.Contract, a_incrementPendingCall, a_decrementPendingCall);
      }
    }

    public static void AddToAllOperations(ContractDescription a_contract, Action a_incrementPendingCall = null, Action a_decrementPendingCall = null)
    {
      OperationDescriptionCollection operations = a_contract.Operations;
      foreach (OperationDescription description in operations)
      {
        // A failure on one operation is ignored, so the remaining operations are still processed.
        try
        {
          // An operation that already has a behavior of this type keeps it. Repeated calls, or
          // several endpoints sharing one contract, never wrap an invoker twice, and the callbacks
          // from the first call stay in force.
          if (!description.Behaviors.Contains(typeof(ATDynamicOperationInvokerBehavior)))
          {
            description.Behaviors.Add(new ATDynamicOperationInvokerBehavior(a_incrementPendingCall, a_decrementPendingCall));
          }
        }
        catch (Exception) {}
      }
    }
  }
}
