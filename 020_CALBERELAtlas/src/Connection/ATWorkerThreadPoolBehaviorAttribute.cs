/*
 * A class-level WCF contract behavior. On the service side it makes the dispatcher run operations
 * through one shared ATWcfWorkerThreadPoolSynchronizer. The client, binding-parameter and
 * validation hooks do nothing.
 */
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;

namespace CALBEREL.Atlas.Connection {

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public class ATWorkerThreadPoolBehaviorAttribute : System.Attribute, IContractBehavior {

        private static readonly ATWcfWorkerThreadPoolSynchronizer s_synchronizer = new ATWcfWorkerThreadPoolSynchronizer();

        void IContractBehavior.AddBindingParameters(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint, System.ServiceModel.Channels.BindingParameterCollection a_bindingParameters) {
            // nothing to do here
        }

        void IContractBehavior.ApplyClientBehavior(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint, ClientRuntime a_clientRuntime) {
            // nothing to do here
        }

        void IContractBehavior.ApplyDispatchBehavior(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint, DispatchRuntime a_dispatchRuntime) {
            // WCF posts incoming calls to this context, so they run on the synchronizer's pool
            // threads. The instance is static, so every endpoint using this attribute shares one
            // pool.
            a_dispatchRuntime.SynchronizationContext = s_synchronizer;
        }

        void IContractBehavior.Validate(ContractDescription a_contractDescription, ServiceEndpoint a_endpoint) {
            // nothing to do here
        }
    }
}
