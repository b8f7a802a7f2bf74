/*
 * A WCF operation behavior, applied as an attribute on contract operations. On the dispatch side
 * it replaces each operation's invoker with an ATDynamicCallbackOperationInvoker, which wraps the
 * original invoker and receives the contract type plus the SyncContextName and ExecutionQueueName
 * set on the attribute. Validation rejects operations that are not one-way unless VerifyOneWay is
 * set to false.
 */
using System;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection
{
    public class ATDynamicCallbackInvokerOperationBehavior : System.Attribute, IOperationBehavior
    {
        public string SyncContextName { get; set; }
        public string ExecutionQueueName { get; set; }

        /// <summary>
        /// Defaults to true, so an attribute that does not set VerifyOneWay to false accepts only
        /// one-way operations.
        /// </summary>
        private bool m_verifyOneWay = true;
        public bool VerifyOneWay { get { return m_verifyOneWay; } set { m_verifyOneWay = value; } }

        public void ApplyDispatchBehavior(OperationDescription a_operationDescription, DispatchOperation a_dispatchOperation)
        {
            // The previous invoker is handed to the wrapper rather than discarded.
            a_dispatchOperation.Invoker = new ATDynamicCallbackOperationInvoker(a_dispatchOperation.Invoker, a_operationDescription.DeclaringContract.ContractType, SyncContextName, ExecutionQueueName);
        }

        /// <summary>
        /// Adds no binding parameters, and ApplyClientBehavior below makes no client-side change;
        /// only dispatch is affected.
        /// </summary>
        public void AddBindingParameters(OperationDescription a_operationDescription, BindingParameterCollection a_bindingParameters)
        {
        }

        public void ApplyClientBehavior(OperationDescription a_operationDescription, ClientOperation a_clientOperation)
        {
        }

        /// <summary>
        /// WCF calls Validate while the description is built, before the host opens, so a
        /// request-reply operation fails at startup with an ATConnectionException naming the
        /// method.
        /// </summary>
        public void Validate(OperationDescription a_operationDescription)
        {
            if (!a_operationDescription.IsOneWay && VerifyOneWay)
                throw new ATConnectionException("Als Callback Methoden sind nur OneWay Methoden erlaubt: Fehler gefunden bei Methode:" + a_operationDescription.Name);
        }
    }
}
