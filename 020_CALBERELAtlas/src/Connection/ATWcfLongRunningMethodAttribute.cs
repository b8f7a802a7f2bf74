using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
    /// <summary>
    /// Setting this attribute on a WCF service contract method (attribute makes sense only at service contract declaration) and passing alt this service contract declaration
    /// to ConnectorWcfBase.CreateClientProxy method means that the particular method will not be influenced by incorrect setting of the operation timeout (as a part of
    /// ATConnectionConfiguration with a default value of 30 minutes) and will wait for the particular release of the connection result in this way forever (or till an
    /// exception independent from operation timeout setting is thrown).
    ///
    /// This mechanism does not work among release versions up to v9.3.1. If necessary, this mechanism must be implemented within the client, too.
    /// </summary>
    public class ATWcfLongRunningMethodAttribute : Attribute, IOperationBehavior
    {
        #region Implement the 'IOperationBehavior'

        public void AddBindingParameters(OperationDescription operationDescription, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription operationDescription, ClientOperation clientOperation)
        {
        }

        /// <summary>
        /// Changes only the service side: when the invoker type can be found the dispatcher's
        /// invoker is wrapped; otherwise the default one stays.
        /// </summary>
        public void ApplyDispatchBehavior(OperationDescription operationDescription, DispatchOperation dispatchOperation)
        {
            IOperationInvoker invoker = GetLongRunningInvoker(dispatchOperation.Invoker);
            if (invoker != null)
            {
                dispatchOperation.Invoker = invoker;
            }
        }

        public void Validate(OperationDescription operationDescription)
        {
        }

        #endregion Implement the 'IOperationBehavior'

        private static Type s_atWcfLongRunningMethodInvokerType = null;
        private static bool s_typeSearched = false;
        private static object s_typeLock = new object();

        /// <summary>
        /// The invoker type is found by name among loaded assemblies, so this assembly needs no
        /// compile-time reference to it.
        /// </summary>
        private static IOperationInvoker GetLongRunningInvoker(IOperationInvoker a_originalInvoker)
        {
            try
            {
                // Get type first time (search in loaded assemblies, in locked code block to prevent parallel searching)
                lock (s_typeLock)
                {
                    // The search runs once; a miss is cached too, so an assembly loaded later is
                    // not found.
                    if (!s_typeSearched)
                    {
                        foreach (var l_asm in AppDomain.CurrentDomain.GetAssemblies())
                        {
                            s_atWcfLongRunningMethodInvokerType = l_asm.GetType("CALBEREL.Atlas.Connection.WcfExtensions.ATWcfLongRunningMethodInvoker");
                            if (s_atWcfLongRunningMethodInvokerType != null)
                            {
                                break;
                            }
                        }

                        s_typeSearched = true;
                    }

                    if (s_atWcfLongRunningMethodInvokerType == null)
                    {
                        return null;
                    }
                }

                // Any construction failure returns null, so the original invoker stays.
                return Activator.CreateInstance(s_atWcfLongRunningMethodInvokerType, new object[] { a_originalInvoker }) as IOperationInvoker;
            }
            catch { return null; }
        }
    }
}
