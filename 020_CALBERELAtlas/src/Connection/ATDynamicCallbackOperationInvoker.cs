/*
 * Runs callback operations through an inner WCF invoker, but on the object that a dynamic instance
 * returns for the callback contract. Synchronous calls are not run in place: each is queued as a
 * deferred action with a sync context name, an execution queue name and an order number read from
 * the incoming message headers. Begin and end calls run directly on the resolved target. When no
 * target is found, they fall back to an empty, already completed result.
 */
using System;
using System.Diagnostics;
using System.ServiceModel.Dispatcher;
using System.ServiceModel;
using System.Threading;

namespace CALBEREL.Atlas.Connection
{
  internal class ATDynamicCallbackOperationInvoker : IOperationInvoker
  {
    private readonly IOperationInvoker m_originalInvoker;
    private readonly Type m_contract;
    private readonly string m_syncContextName;
    private readonly string m_executionQueueName;

    public ATDynamicCallbackOperationInvoker(IOperationInvoker a_originalInvoker, Type a_contract, string a_syncContextName, string a_executionQueueName)
    {
      m_syncContextName = a_syncContextName;
      m_executionQueueName = a_executionQueueName;

      // Keeps the passed type when it has no ServiceContractAttribute or when reflection throws.
      // With the attribute present, its CallbackContract is used instead, even if that is null.
      Type contract = a_contract;
      try
      {
        object[] attributes = a_contract.GetCustomAttributes(typeof(ServiceContractAttribute), false);
        if (attributes != null && attributes.Length > 0 && attributes[0] is ServiceContractAttribute)
        {
          ServiceContractAttribute attribute = attributes[0] as ServiceContractAttribute;
          contract = attribute.CallbackContract;
        }
      }
      catch (Exception) {}

      m_originalInvoker = a_originalInvoker;
      m_contract = contract;
    }

    public object[] AllocateInputs()
    {
      return m_originalInvoker.AllocateInputs();
    }

    public bool IsSynchronous
    {
      get { return m_originalInvoker.IsSynchronous; }
    }

    [DebuggerNonUserCode]
    public object Invoke(object a_instance, object[] a_inputs, out object[] a_outputs)
    {
      // The caller gets null and an empty output array at once. The real call runs later inside
      // the scheduled action, and its return value and outputs are dropped.
      a_outputs = new object[0];
      // The target is resolved inside the action, so it is looked up when the scheduler runs the
      // action. A null target skips the call.
      Action deferredInvoke = () =>
      {
        object instance = GetInstanceForInvoke(a_instance);
        if (instance != null)
        {
          object[] outputs;
          m_originalInvoker.Invoke(instance, a_inputs, out outputs);
        }
      };
      // Read before scheduling, while OperationContext.Current still refers to this incoming
      // message.
      uint orderNr = GetOrderNr();
      WcfExtensions.ATClientTaskSchedulerCache.Instance.Run(deferredInvoke, m_syncContextName, m_executionQueueName, orderNr);
      return null;
    }

    [DebuggerNonUserCode]
    public IAsyncResult InvokeBegin(object a_instance, object[] a_inputs, AsyncCallback a_callback, object a_state)
    {
      object instance = GetInstanceForInvoke(a_instance);
      if (instance != null)
      {
        return m_originalInvoker.InvokeBegin(instance, a_inputs, a_callback, a_state);
      }
      AtlasCltLog.Connection.TRACE("Could not found instance for contract: {0}", m_contract.FullName);
      // Already completed, so a caller waiting on it is not left blocked; the callback is invoked
      // synchronously before this method returns.
      IAsyncResult result = new EmptyAsyncResult();
      if (a_callback != null)
      {
        a_callback(result);
      }
      return result;
    }

    [DebuggerNonUserCode]
    public object InvokeEnd(object a_instance, out object[] a_outputs, IAsyncResult a_result)
    {
      object instance = GetInstanceForInvoke(a_instance);
      if (instance != null)
      {
        return m_originalInvoker.InvokeEnd(instance, out a_outputs, a_result);
      }
      a_outputs = new object[0];
      AtlasCltLog.Connection.TRACE("Could not found instance for contract: {0}", m_contract.FullName);
      return null;
    }

    private uint GetOrderNr()
    {
      try
      {
        // Any exception here is traced and yields 0, for example from a null
        // OperationContext.Current or from a value that UInt32.Parse rejects. A header value of 42
        // gives 42, while -1 or text gives 0.
        String orderNr = WcfExtensions.ATSendOrderNumberMessageModifier.GetValueFromMessageHeaders(OperationContext.Current.IncomingMessageHeaders);
        return UInt32.Parse(orderNr);
      }
      catch (Exception e)
      {
        AtlasCltLog.Connection.TRACE(e);
      }
      return 0;
    }

    [DebuggerNonUserCode]
    private object GetInstanceForInvoke(object a_instance)
    {
      // Instances that do not implement IATDynamicInstanceInvoker are used as they are; those that
      // do are asked for the object serving m_contract, and callers treat a null answer as no
      // target.
      object instance = a_instance;
      if (a_instance is IATDynamicInstanceInvoker)
      {
        instance = (a_instance as IATDynamicInstanceInvoker).GetInstance(m_contract);
      }
      return instance;
    }

    /// <summary>
    /// IsCompleted and CompletedSynchronously are true and the wait handle starts signalled.
    /// AsyncState is null rather than the caller's state.
    /// </summary>
    private class EmptyAsyncResult : IAsyncResult
    {
      public bool IsCompleted { get; private set; }
      public System.Threading.WaitHandle AsyncWaitHandle { get; private set; }
      public object AsyncState { get; private set; }
      public bool CompletedSynchronously { get; private set; }

      public EmptyAsyncResult()
      {
        IsCompleted = true;
        AsyncWaitHandle = new ManualResetEvent(true);
        AsyncState = null;
        CompletedSynchronously = true;
      }
    }
  }
}
