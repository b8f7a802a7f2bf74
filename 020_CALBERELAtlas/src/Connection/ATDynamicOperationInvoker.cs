/*
 * Wraps a WCF dispatch invoker so every call runs on the object that a dynamic instance returns
 * for the contract, while optional callbacks count calls in flight. Synchronous calls increment
 * before the call and decrement after it. Asynchronous calls increment in the begin step and
 * decrement in the end step, or at once when the begin step throws. The connection context tag
 * current at begin is stored per IAsyncResult in a private cache and set back on
 * ATConnectionContext before the end step runs.
 */
using System;
using System.Diagnostics;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
  internal class ATDynamicOperationInvoker : IOperationInvoker
  {
    private readonly IOperationInvoker m_originalInvoker;
    private readonly Type m_contract;
    /// <summary>
    /// Owned by this invoker alone, so tags of different operations never mix; all concurrent
    /// begin/end pairs of this operation share it.
    /// </summary>
    private readonly ATDynamicOperationInvokerCache m_cache;
    private readonly Action m_incrementPendingCall;
    private readonly Action m_decrementPendingCall;

    public ATDynamicOperationInvoker(IOperationInvoker a_originalInvoker, Type a_contract, Action a_incrementPendingCall = null, Action a_decrementPendingCall = null)
    {
      m_originalInvoker = a_originalInvoker;
      m_contract = a_contract;
      m_cache = new ATDynamicOperationInvokerCache();
      m_incrementPendingCall = a_incrementPendingCall;
      m_decrementPendingCall = a_decrementPendingCall;
    }

    public Object[] AllocateInputs()
    {
      return m_originalInvoker.AllocateInputs();
    }

    public bool IsSynchronous
    {
      get { return m_originalInvoker.IsSynchronous; }
    }

    [DebuggerNonUserCode]
    public Object Invoke(Object a_instance, Object[] a_inputs, out Object[] a_outputs)
    {
      try
      {
        // Failures in the counting callbacks are swallowed so they never change the call's
        // outcome. The decrement in finally still runs even if the increment threw.
        if (m_incrementPendingCall != null)
        {
          try
          {
            m_incrementPendingCall();
          }
          catch {}
        }
        
        Object instance = GetInstanceForInvoke(a_instance);
        return m_originalInvoker.Invoke(instance, a_inputs, out a_outputs);
      }
      finally
      {
        if (m_decrementPendingCall != null)
        {
          try
          {
            m_decrementPendingCall();
          }
          catch {}
        }
      }
    }

    [DebuggerNonUserCode]
    public IAsyncResult InvokeBegin(Object a_instance, Object[] a_inputs, AsyncCallback a_callback, Object a_state)
    {
      try
      {
        // Captured before the call starts, while the caller's context is still current.
        String tag = ATConnectionContext.Tag;
        if (m_incrementPendingCall != null)
        {
          try
          {
            m_incrementPendingCall();
          }
          catch {}
        }

        Object instance = GetInstanceForInvoke(a_instance);
        IAsyncResult asyncResult = m_originalInvoker.InvokeBegin(instance, a_inputs, a_callback, a_state);
        // Stored only after InvokeBegin succeeds; the matching decrement is left to InvokeEnd.
        m_cache.Add(asyncResult, tag);
        return asyncResult;
      }
      catch
      {
        // A begin step that throws never reaches InvokeEnd, so the count is undone here before the
        // exception is rethrown.
        if (m_decrementPendingCall != null)
        {
          try
          {
            m_decrementPendingCall();
          }
          catch {}
        }
        throw;
      }
    }

    [DebuggerNonUserCode]
    public Object InvokeEnd(Object a_instance, out Object[] a_outputs, IAsyncResult a_result)
    {
      try
      {
        // An IAsyncResult that was never stored gives a null tag, which is still written to
        // ATConnectionContext.Tag.
        String tag = m_cache.RemoveAndGetTag(a_result);
        ATConnectionContext.Tag = tag;
        Object instance = GetInstanceForInvoke(a_instance);
        return m_originalInvoker.InvokeEnd(instance, out a_outputs, a_result);
      }
      finally
      {
        if (m_decrementPendingCall != null)
        {
          try
          {
            m_decrementPendingCall();
          }
          catch {}
        }
      }
    }

    private Object GetInstanceForInvoke(Object a_instance)
    {
      Object instance = a_instance;
      if (a_instance is IATDynamicInstanceInvoker)
      {
        instance = (a_instance as IATDynamicInstanceInvoker).GetInstance(m_contract);
      }
      return instance;
    }
  }
}
