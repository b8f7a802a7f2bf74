/*
 * Resolves client-side WCF callback contract implementations from a Unity container and serves as
 * the base for a callback dispatcher type generated at run time. Create reads the callback
 * contract from the service contract's ServiceContractAttribute. It then obtains a derived type
 * that implements that contract from ATWcfImplementContractGenerator, instantiates it, and hands
 * it the container. GetInstance resolves the object for a contract type from that container, and
 * HandleUnknownMessage logs requests naming an unavailable method. An instance's container can be
 * assigned only once.
 */
using System;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using Unity;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Implement the run-time dispatching of client events.
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple,
                      UseSynchronizationContext = true)]
    public class ATClientBaseCallbackDispatcher : IATDynamicInstanceInvoker
    {
        /// <summary>
        /// Container used by GetInstance; once non-null it cannot be replaced.
        /// </summary>
        IUnityContainer m_unity;

        /// <summary>
        /// Activator.CreateInstance in Create needs this parameterless constructor, so the
        /// container is supplied afterwards through SetUnityContainer.
        /// </summary>
        public ATClientBaseCallbackDispatcher() : this(null)
        {
        }

        public ATClientBaseCallbackDispatcher(IUnityContainer a_unity)
        {
            SetUnityContainer(a_unity);
        }

        public void SetUnityContainer(IUnityContainer a_unity)
        {
            // Only the change from null to a value is permitted: passing null while unset leaves
            // the field null, so a later call can still assign it.
            if (m_unity != null)
            {
                throw new ApplicationException("Changes of Unity containier not allowed");
            }
            m_unity = a_unity;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public object GetInstance(Type a_contractType)
        {
            try
            {
                object result = null;
                if (m_unity != null)
                {
                    bool resolvedThreadSafe;
                    // The contract object factory is tried first for every contract type.
                    result = ATContractObjectFactory.ResolveInstance(a_contractType, null, m_unity, out resolvedThreadSafe);
                    // Only for the base callback contract, a null factory result falls back to
                    // resolving directly from the container.
                    if (typeof(IATServiceBaseCallbackContract).Equals(a_contractType) && result == null)
                    {
                        IATServiceBaseCallbackContract serviceBaseCallbackContract = m_unity.Resolve<IATServiceBaseCallbackContract>();
                        result = serviceBaseCallbackContract;
                    }
                }
                else
                {
                    AtlasCltLog.Connection.TRACE("Unity Container ist nicht verfügbar.");
                }
                // A missing implementation is logged with the connection tag and thread, but null
                // is still returned to the caller.
                if (result == null)
                {
                    AtlasCltLog.Connection.WARNING(String.Format("ClientBaseCallbackDispatcher: Not found: CallbackType {0} for tag {1}, Thread={2}/{3}",
                                                   a_contractType,
                                                   ATConnectionContext.Tag ?? "<null>",
                                                   System.Threading.Thread.CurrentThread.ManagedThreadId,
                                                   AppDomain.CurrentDomain.FriendlyName));
                }
                return result;
            }
            catch (Exception ex)
            {
                AtlasCltLog.Connection.WARNING(ex);
                // Rethrows with the original stack after logging.
                throw;
            }
        }

        [System.Diagnostics.DebuggerNonUserCode]
        public Message HandleUnknownMessage(Message a_requestMessage)
        {
            // The Action header identifies the requested operation; a null message is logged as
            // "unknown", and no reply message is produced.
            string concreteMethodName = a_requestMessage != null ? a_requestMessage.Headers.Action : "unknown";
            string message = String.Format("Method '{0}' is not available!", concreteMethodName);
            AtlasCltLog.Connection.WARNING(message);
            return null;
        }

        internal static ATClientBaseCallbackDispatcher Create(Type a_contractType, IUnityContainer a_unity)
        {
            Type callbackContract = GetCallbackContract(a_contractType);
            // The generated type derives from this class, implements the callback contract, and is
            // given the name of HandleUnknownMessage.
            Type runtimeType = ATWcfImplementContractGenerator.GetOrCreateType("CALBEREL.Atlas.ClientConnection.ClientBaseCallbackDispatcher", typeof(ATClientBaseCallbackDispatcher),
                new Type[] { callbackContract },
                "HandleUnknownMessage");
            // The as cast yields null if the created object is not this type, in which case null
            // is returned without a container.
            ATClientBaseCallbackDispatcher b = Activator.CreateInstance(runtimeType) as ATClientBaseCallbackDispatcher;
            if (b != null)
            {
                b.SetUnityContainer(a_unity);
            }
            return b;
        }

        static Type GetCallbackContract(Type a_contractType)
        {
            var descrConfigAttributes = a_contractType.GetCustomAttributes(typeof(ServiceContractAttribute), false);
            // Only the first ServiceContractAttribute is checked; a missing attribute or one
            // without CallbackContract ends in the exception below.
            if (descrConfigAttributes.Any())
            {
                var serviceContractAttribute = descrConfigAttributes[0] as ServiceContractAttribute;
                if (serviceContractAttribute != null)
                {
                    var callbackContract = serviceContractAttribute.CallbackContract;
                    if (callbackContract != null)
                    {
                        return callbackContract;
                    }
                }
            }

            throw new Exception("No callbackContract implemented.");
        }
    }
}
