using System;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Transparent proxy for a contract, which sets the session tag of the connection
	/// context and forwards each call to the inner contract instance.
	/// </summary>
	internal class ATContractServiceProxy<TContract> : RealProxy
	{
		#region Members
		/// <summary>
		/// Session tag set to the connection context before each call.
		/// </summary>
		public readonly String SessionTag;
		/// <summary>
		/// Provides the inner proxy and the exception check.
		/// </summary>
		private readonly IATContractServiceProxySupport m_proxySupport;
		#endregion // Members

		/// <summary>
		/// Ctr.
		/// </summary>
		public ATContractServiceProxy(IATContractServiceProxySupport a_proxySupport, String a_sessionTag = null)
			: base(typeof(TContract))
		{
			m_proxySupport = a_proxySupport;
			SessionTag = a_sessionTag;
		}

		/// <summary>
		/// Sets the session tag and invokes the call on the inner proxy.
		/// </summary>
		public override IMessage Invoke(IMessage a_message)
		{
			// A null tag leaves the current context tag as it is.
			if(SessionTag != null)
			{
				ATConnectionContext.Tag = SessionTag;
			}
			return DoInvoke(a_message);
		}

		/// <summary>
		/// Invokes the call on the inner proxy and checks the resulting exceptions.
		/// </summary>
		private IMessage DoInvoke(IMessage a_message)
		{
			IMethodCallMessage methodCall = a_message as IMethodCallMessage;
			try
			{
				// The inner proxy is resolved per call, so a reconnect or re-registration takes
				// effect without rebuilding this proxy.
				object innerProxy = m_proxySupport.GetInnerProxy();
				object[] args = methodCall.Args;
				MethodInfo method = methodCall.MethodBase as MethodInfo;
				object result = method.Invoke(innerProxy, args);
				// Out and ref arguments are those not counted as in arguments; args is passed back
				// so their updated values reach the caller.
				int outArgCount = methodCall.ArgCount - methodCall.InArgCount;
				ReturnMessage returnMessage = new ReturnMessage(result, args, outArgCount, methodCall.LogicalCallContext, methodCall);
				TryCheckResultException(returnMessage, methodCall);
				// For task-returning methods the fault happens later, so it is checked in a
				// continuation instead of here.
				TryObserveTaskException(returnMessage, methodCall);
				return returnMessage;
			}
			catch(TargetInvocationException ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
				// Reflection wraps the real fault; the inner exception is checked and returned so
				// the caller sees the original type.
				Exception innerEx = ex.InnerException ?? ex;
				CheckException(innerEx, methodCall);
				return new ReturnMessage(innerEx, methodCall);
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
				CheckException(ex, methodCall);
				return new ReturnMessage(ex, methodCall);
			}
		}

		/// <summary>
		/// Checks the exception of the return message, if any.
		/// </summary>
		private void TryCheckResultException(ReturnMessage a_returnMessage, IMethodCallMessage a_methodCall)
		{
			Exception ex = a_returnMessage.Exception;
			if(ex != null)
			{
				CheckException(ex, a_methodCall);
			}
		}

		/// <summary>
		/// Observes a returned task and checks its exceptions when it has finished.
		/// </summary>
		private void TryObserveTaskException(ReturnMessage a_returnMessage, IMethodCallMessage a_methodCall)
		{
			try
			{
				if(a_returnMessage == null)
				{
					return;
				}
				Task task = a_returnMessage.ReturnValue as Task;
				if(task != null)
				{
					// The continuation also observes the task exception, which keeps it from
					// remaining unobserved.
					task.ContinueWith(a_task =>
					{
						try
						{
							AggregateException aggregateEx = a_task.Exception;
							if(aggregateEx != null)
							{
								foreach(Exception innerEx in aggregateEx.InnerExceptions)
								{
									CheckException(innerEx, a_methodCall);
								}
							}
						}
						catch(Exception)
						{
						}
					});
				}
			}
			catch(Exception ex)
			{
				AtlasCltLog.Connection.TRACE(ex);
			}
		}

		/// <summary>
		/// Forwards the exception to the proxy support.
		/// </summary>
		private void CheckException(Exception a_exception, IMethodCallMessage a_methodCall)
		{
			try
			{
				// Exception checks must never replace the result or fault of the original call, so
				// their own errors are dropped.
				m_proxySupport.CheckException(a_exception, a_methodCall);
			}
			catch(Exception)
			{
			}
		}
	}
}
