namespace CALBEREL.XPGraphAPILibrary.Subscriptions
{
    public class GraphSubscriptionSettings
    {
        public const string DefaultListenerIp = "0.0.0.0";
        // Singleton
        public static GraphSubscriptionSettings Instance
        {
            get { return getInstance(); }
        }

        // Implemented Properties

        public string ListenerIP
        {
            get
            {
                // Each accessor takes m_sync, so a reader on another thread sees the latest value
                // written.
                lock (m_sync)
                {
                    return m_listenerIP;
                }
            }
            set
            {
                lock (m_sync)
                {
                    m_listenerIP = value;
                }
            }
        }

        public int ListenerPort
        {
            get
            {
                lock (m_sync)
                {
                    return m_listenerPort;
                }
            }
            set
            {
                lock (m_sync)
                {
                    m_listenerPort = value;
                }
            }
        }

        public bool IsWebhookActive
        {
            get
            {
                // Read-only from outside; only code in this class can set m_isWebhookActive.
                lock (m_sync)
                {
                    return m_isWebhookActive;
                }
            }
        }

        /// <summary>
        /// Clone this object and return it
        /// </summary>
        /// <returns></returns>
        public GraphSubscriptionSettings Clone()
        {
            lock (m_sync)
            {
                // The lock covers the whole copy, so IP, port and webhook flag come from the same
                // moment; the clone has its own m_sync and is separate from Instance.
                return getClone();
            }
        }

        // Implemented

        protected GraphSubscriptionSettings()
        {
        }

        private GraphSubscriptionSettings getClone()
        {
            return new GraphSubscriptionSettings
            {
                m_listenerIP = m_listenerIP,
                m_listenerPort = m_listenerPort,
                m_isWebhookActive = m_isWebhookActive
            };
        }

        private static GraphSubscriptionSettings getInstance()
        {
            // Fast path without the lock once the instance exists; the check is repeated inside
            // the lock so two threads racing on first use create only one instance.
            GraphSubscriptionSettings current = s_instance;
            if (current != null)
                return current;

            lock (s_sync)
            {
                if (s_instance != null)
                    return s_instance;

                s_instance = new GraphSubscriptionSettings();
                return s_instance;
            }
        }

        // Implemented Fields.

        private static readonly object s_sync = new object();

        private readonly object m_sync = new object();
        private string m_listenerIP = DefaultListenerIp;
        private int m_listenerPort;
        private bool m_isWebhookActive;

        // Implemented Variable(s)

        private static GraphSubscriptionSettings s_instance;
    }
}
