namespace CALBEREL.GUI.Windows.EMail {
    /// <summary>
    /// Represents an e-mail client instance.
    /// </summary>
    public class EMailClient {
        /// <summary>
        /// Initializes a new instance of the "EMailClient" class.
        /// </summary>
        /// <param name="instance">The e-mail application instance.</param>
        /// <param name="instanceCreated">If the e-mail application instace has already been created previously.</param>
        /// <param name="type">The e-mail client type.</param>
        public EMailClient(object instance, bool instanceCreated, EMailClientTypes type) {
            // InstanceCreated is true when the application was created here rather than attached
            // to while running. Dispose releases Instance only when it is true, and for Notes it
            // is always true.
            Instance = instance;
            InstanceCreated = instanceCreated;
            Type = type;
        }

        /// <summary>
        /// Gets the e-mail application instance.
        /// </summary>
        public object Instance {
            get;
            private set;
        }

        /// <summary>
        /// Gets if the e-mail application instace has already been created previously.
        /// </summary>
        public bool InstanceCreated {
            get;
            private set;
        }

        /// <summary>
        /// Gets the e-mail client type.
        /// </summary>
        public EMailClientTypes Type {
            get;
            private set;
        }
    }
}
