/*
 * Creates proxies for adapter and endpoint types. The two private proxy classes below remember the
 * factory and type they were made with. Their CreateConfigProxy overrides ask that factory for a
 * configuration proxy of the same type. The configuration proxies ignore the type: every adapter
 * gets a VDAdapterConfigProxyBaseEx and every endpoint a plain VDEndpointConfigProxyBase.
 */
using CALBEREL.Atlas.VDir.Adapter;
using CALBEREL.Atlas.VDir.Endpoint;

namespace CALBEREL.Atlas.VDir {
    /// <summary>
    /// Client mode: the generic proxies serve every adapter and endpoint type; the proxy of a type
    /// creates its configuration proxy through this factory for the same type.
    /// </summary>
    public partial class VDProxyFactory {
        public VDAdapterProxyBase CreateAdapterProxy(string a_type) {
            return new AdapterProxy(this, a_type);
        }

        /// <summary>
        /// a_type is not read, so every adapter type gets the same configuration proxy class.
        /// </summary>
        public VDAdapterConfigProxyBase CreateAdapterConfigProxy(string a_type) {
            return new VDAdapterConfigProxyBaseEx();
        }

        public VDEndpointProxyBase CreateEndpointProxy(string a_type) {
            return new EndpointProxy(this, a_type);
        }

        public VDEndpointConfigProxyBase CreateEndpointConfigProxy(string a_type) {
            return new VDEndpointConfigProxyBase();
        }

        private sealed class AdapterProxy : VDAdapterProxyBase {
            private readonly IVDProxyFactory m_factory;
            private readonly string m_type;

            /// <summary>
            /// The factory is kept as IVDProxyFactory, so the configuration proxy comes from
            /// whichever factory was passed in, not necessarily this one.
            /// </summary>
            public AdapterProxy(IVDProxyFactory a_factory, string a_type) {
                m_factory = a_factory;
                m_type = a_type;
            }

            /// <summary>
            /// Hands the request back to the factory with the type this proxy was created for.
            /// </summary>
            protected override VDAdapterConfigProxyBase CreateConfigProxy() {
                return m_factory.CreateAdapterConfigProxy(m_type);
            }
        }

        private sealed class EndpointProxy : VDEndpointProxyBase {
            private readonly IVDProxyFactory m_factory;
            private readonly string m_type;

            public EndpointProxy(IVDProxyFactory a_factory, string a_type) {
                m_factory = a_factory;
                m_type = a_type;
            }

            /// <summary>
            /// Same pattern as the adapter proxy, for endpoints.
            /// </summary>
            protected override VDEndpointConfigProxyBase CreateConfigProxy() {
                return m_factory.CreateEndpointConfigProxy(m_type);
            }
        }
    }
}
