/*
 * Adds the callback type to the contract wrapper and checks it against the callback contract of
 * TOperation. If TOperation declares no callback, TCallback must be object. Otherwise TCallback
 * must be exactly that callback interface, and the interface must carry an ATContractAttribute
 * with IsCallback set. Create resolves the wrapper through Unity and injects the given callback
 * instance.
 */
namespace CALBEREL.Atlas.Connection
{
    using Unity;

    public abstract class ATContractWrapper<TOperation, TCallback> : ATContractWrapper<TOperation>
        where TOperation : class
        where TCallback : class
    {
        /// <summary>
        /// Factory Method.
        /// </summary>
        /// <param name="a_unity"></param>
        /// <param name="a_callback"></param>
        /// <returns></returns>
        public static ATContractWrapper<TOperation, TCallback> Create(global::Unity.IUnityContainer a_unity, TCallback a_callback)
        {
            if (a_unity == null)
            {
                throw new System.ArgumentNullException("a_unity");
            }

            // The DependencyOverride supplies a_callback to any constructor dependency of type
            // TCallback in the resolved implementation.
            return a_unity.Resolve<ATContractWrapper<TOperation, TCallback>>(new global::Unity.Resolution.DependencyOverride<TCallback>(a_callback));
        }

        /// <summary>
        /// The base constructor has already run, so CallbackContract is set here.
        /// </summary>
        public ATContractWrapper()
        {
            if (CallbackContract == null)
            {
                if (typeof(TCallback) != typeof(object))
                {
                    throw new System.ApplicationException(string.Format("Type TCallback {0} is not valid with Operation-Type {1}", typeof(TCallback), OperationContract));
                }
            }
            else
            {
                if (typeof(TCallback) != CallbackContract)
                {
                    throw new System.ApplicationException(string.Format("Type TCallback {0} is not valid with Operation-Type {1}", typeof(TCallback), OperationContract));
                }

                var callbackContract = ATContractAttribute.Lookup(CallbackContract);

                if (callbackContract.IsEmpty)
                {
                    throw new System.ApplicationException(string.Format("Type TCallback {0} needs ATContractSessionAttribute", CallbackContract));
                }
                if (!callbackContract.IsCallback)
                {
                    throw new System.ApplicationException(string.Format("Type TCallback {0} should have IsCallback=true", CallbackContract));
                }

                // True only when the runtime type is exactly ATContractWrapperClientImpl for these
                // type arguments. For contracts without a callback it stays false.
                IsClientType = (GetType() == typeof(ATContractWrapperClientImpl<TOperation, TCallback>));
            }
        }

        public bool IsClientType { get; }
    }
}
