/*
 * Fakes a server contract with a .NET remoting RealProxy: the transparent proxy implements T, and
 * every call made on it arrives at Invoke as a message. Invoke records the method name and the
 * arguments in Calls. It then answers from the handler stored under that method name in Handlers,
 * or else with a default built by Empty. ConnectedWrapper hands such a proxy to the clients as the
 * wrapper's Interface.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading.Tasks;
using CALBEREL.Atlas.Connection;

namespace Sdk.Tests
{
    /// <summary>
    /// Server side of a contract for the tests: records every call and answers from Handlers (by method name),
    /// else with an empty result.
    /// </summary>
    public class ContractFake<T> : RealProxy where T : class
    {
        /// <summary>
        /// Name and argument array of each call, in order of arrival; Invoke locks on this list
        /// while adding, because clients may call from other threads.
        /// </summary>
        public readonly List<Tuple<string, object[]>> Calls = new List<Tuple<string, object[]>>();
        /// <summary>
        /// Keys are plain method names, so all overloads share one handler, and property getters
        /// appear under their accessor name, such as get_SharedChannel. The handler's return value
        /// goes straight back to the caller, so for an async method it must be the task itself.
        /// </summary>
        public readonly Dictionary<string, Func<object[], object>> Handlers = new Dictionary<string, Func<object[], object>>();

        public ContractFake() : base(typeof(T)) { }

        public T Contract => (T)GetTransparentProxy();

        public override IMessage Invoke(IMessage a_msg)
        {
            var call = (IMethodCallMessage)a_msg;
            var method = (MethodInfo)call.MethodBase;
            lock (Calls)
                Calls.Add(Tuple.Create(method.Name, call.Args));
            object ret = Handlers.TryGetValue(method.Name, out var handler) ? handler(call.Args) : Empty(method.ReturnType);
            // No out arguments are returned: the array is null and its count is 0.
            return new ReturnMessage(ret, null, 0, call.LogicalCallContext, call);
        }

        /// <summary>
        /// Default answer: null for void and for reference types, a zeroed value for value types,
        /// and an already completed task for Task. For example, Task&lt;bool&gt; gives a finished
        /// task holding false, and Task&lt;List&lt;int&gt;&gt; gives one holding null.
        /// </summary>
        static object Empty(Type a_type)
        {
            if (a_type == typeof(void))
                return null;
            if (a_type == typeof(Task))
                return Task.FromResult(0);
            if (a_type.IsGenericType && a_type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var result = a_type.GetGenericArguments()[0];
                // FromResult is generic, so it is closed over the result type by reflection, which
                // builds a task of exactly the declared type.
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(result).Invoke(null, new[] { Empty(result) });
            }
            return a_type.IsValueType ? Activator.CreateInstance(a_type) : null;
        }
    }

    /// <summary>Contract wrapper of a connected session that calls the contract fake registered in Unity.</summary>
    public class ConnectedWrapper<TOperation, TCallback> : ATContractWrapper<TOperation, TCallback>
        where TOperation : class where TCallback : class
    {
        readonly TOperation m_contract;

        public ConnectedWrapper(TCallback a_callback, TOperation a_contract)
        {
            Callback = a_callback;
            m_contract = a_contract;
        }

        public TCallback Callback { get; }

        public override TOperation Interface => m_contract;

        /// <summary>
        /// There is nothing to release: the wrapper holds only the fake and opens no channel.
        /// </summary>
        protected override void Release() { }
    }
}
