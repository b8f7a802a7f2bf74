/*
 * Provides the abstract base for client-side wrappers around a service contract interface
 * TOperation. The constructor reads TOperation's ATContractAttribute, rejects callback or
 * unattributed types, and derives the session ID and tag; subclasses supply the interface, the
 * connection state and Release. Connect and disconnect notifications go through RaiseConnected and
 * RaiseDisconnected, which keep the last disconnect reason that InterfaceError reports and
 * complete the ClientVersionChecked task. Dispose calls Release at most once.
 */
namespace CALBEREL.Atlas.Connection
{
	using CALBEREL.Atlas.CredentialStore;
	using CALBEREL.Atlas.Resource;
	using CALBEREL.Atlas.User;
	using Unity;
	using System;
	using System.Globalization;

    /////////////////////////////////////////////////////////////////////////
    // ATContractWrapper //
    /////////////////////////////////////////////////////////////////////////

    public abstract class ATContractWrapper<TOperation> : IDisposable
        where TOperation : class
    {
		/// <summary>
		/// Factory Method.
		/// </summary>
		/// <param name="a_unity"></param>
		/// <returns></returns>
		public static ATContractWrapper<TOperation> Create(IUnityContainer a_unity)
		{
			if (a_unity == null)
			{
				throw new ArgumentNullException("a_unity");
			}

			// Resolves the wrapper with object as the callback type, which the two-parameter
			// constructor accepts only for contracts without a callback.
			return (ATContractWrapper<TOperation>)a_unity.Resolve<ATContractWrapper<TOperation, object>>();
		}

        protected readonly Type OperationContract;
        protected readonly Type CallbackContract;

        /// <summary>
        /// Get SessionID
        /// </summary>
        public readonly Int64 SessionID;

        /// <summary>
        /// Get SessionTag
        /// </summary>
        public readonly String SessionTag;

        /// <summary>
        /// Set by RaiseDisconnected and cleared by RaiseConnected; InterfaceError reads it.
        /// </summary>
        protected string m_lastDiconnectReason;

        public ATContractWrapper()
        {
            // Init values
            OperationContract = typeof(TOperation);

            var operationContract = ATContractAttribute.Lookup(OperationContract);

            if (operationContract.IsEmpty)
            {
                throw new ApplicationException(string.Format("Type TOperation {0} needs ATContractSessionAttribute", OperationContract));
            }

            if (operationContract.IsCallback)
            {
                throw new ApplicationException(string.Format("Type TOperation {0} could not have IsCallback=true", OperationContract));
            }

            CallbackContract = operationContract.CallbackContract;

            // GetNextSessionID is virtual and called from this constructor, so an override runs
            // before any derived constructor body has run.
            if (operationContract.IsSessionEnabled)
            {
                SessionID = GetNextSessionID(OperationContract);
            }
            else
            {
                SessionID = 0;
            }

            // An ID of 0 means no per-session suffix. For example, prefix "A.IFoo" with ID 5 gives
            // the tag "A.IFoo5", and with ID 0 it gives "A.IFoo".
            if (SessionID == 0)
            {
                SessionTag = operationContract.SessionPrefix;
            }
            else
            {
                SessionTag = $"{operationContract.SessionPrefix}{SessionID}";
            }

	        AutoThrowInterfaceError = true;
        }

        /// <summary>
        /// Returns the Interface to Operations of Server or null
        /// </summary>
        public abstract TOperation Interface { get; }

        /// <summary>
        /// True if Session connected
        /// </summary>
        public virtual Boolean IsConnected
        {
            // The base treats the wrapper as connected until it is disposed; subclasses override
            // this to reflect the real link.
            get
            {
                if (_disposed)
                {
                    return false;
                }

                return true;
            }
        }

		/// <summary>
		/// Automatically throw exception when calling operation for disconnected sesssions
		/// </summary>
		public Boolean AutoThrowInterfaceError { get; set; }

		/// <summary>
		/// Return cause of exception thrown when accesing interface
		/// or null if no error
		/// </summary>
		/// <param name="a_throw"></param>
		/// <returns></returns>
		public virtual Exception InterfaceError(Boolean a_throw = false)
        {
            // Returns null while connected. After disposal it gives an ObjectDisposedException.
            // Otherwise it gives an ApplicationException carrying the last disconnect reason, or
            // "No connection" when that reason is blank. With a_throw set, the exception is thrown
            // instead of returned.
            Exception ecp = null;

            if (!IsConnected)
            {
                if (_disposed)
                {
                    ecp = new ObjectDisposedException(ToString());
                }
                else
                {
                    string reason = m_lastDiconnectReason;
                    if (string.IsNullOrWhiteSpace(reason))
                    {
                        reason = "No connection";
                    }
                    ecp = new ApplicationException(reason);
                }
            }

            if (ecp != null && a_throw)
            {
                throw ecp;
            }

            return ecp;
        }

        /// <summary>
        /// Version of Client passed to Server in Header of every operation call
        /// if not set plugin like SecurityController should throw exceptions
        /// </summary>
        public virtual ATClientVersionInfo ClientVersion
        {
            get
            {
                return ATClientVersionInfo.Unknown;
            }
        }

        /// <summary>
        /// Completes at most once; TrySetResult ignores later calls.
        /// </summary>
        private readonly System.Threading.Tasks.TaskCompletionSource<bool> m_clientVersionChecked = new System.Threading.Tasks.TaskCompletionSource<bool>();

        /// <summary>
        /// Completes once the client version of the connection is known (checked when connecting).
        /// </summary>
        public System.Threading.Tasks.Task ClientVersionChecked
        {
            get
            {
                // A subclass that already knows its version completes the task on first read,
                // without waiting for RaiseConnected.
                if (ClientVersion != ATClientVersionInfo.Unknown)
                {
                    m_clientVersionChecked.TrySetResult(true);
                }
                return m_clientVersionChecked.Task;
            }
        }

        protected virtual void RaiseDisconnected(string a_reason)
        {
            // The reason is stored before handlers run, so a handler that calls InterfaceError
            // sees it.
            m_lastDiconnectReason = a_reason;
            ATCSServices.SaveInvoke(OnDisconnected, this, new ATEventArg<string>(a_reason));
        }

        /// <summary>
        /// Raised when connection disconnected
        /// </summary>
        public event EventHandler<ATEventArg<string>> OnDisconnected;

        protected virtual void RaiseConnected(Boolean a_firstConnect)
        {
            // Connecting clears the old reason and releases anyone awaiting ClientVersionChecked.
            m_lastDiconnectReason = null;
            m_clientVersionChecked.TrySetResult(true);
            ATCSServices.SaveInvoke(OnConnected, this, new ATEventArg<Boolean>(a_firstConnect));
        }

        /// <summary>
        /// Raised when connection connected
        /// </summary>
        public event EventHandler<ATEventArg<bool>> OnConnected;

        /// <summary>
        /// Culture Info of User in Server
        /// </summary>
        public virtual CultureInfo UserLanguage => ATResourceServices.CurrentResourceCultureInfo;

        /// <summary>
        /// ATClientUserInfo-Value or null
        /// </summary>
        public virtual ATClientUserInfo UserInfo
        {
            get
            {
                // Placeholder user: empty GUID, empty strings, the current resource culture and
                // false; subclasses override it with real data.
                return new ATClientUserInfo( ATGuid.EmptyGuid(), "", "", UserLanguage, false);
            }
        }

        /// <summary>
        /// ATClientServerInfoData-Value or null
        /// </summary>
        public virtual ATServerAddressData ServerInfo
        {
            get
            {
                return new ATServerAddressData();
            }
        }

        protected virtual void RaiseUserLanguageChanged(CultureInfo a_language)
        {
            // Exceptions from handlers are swallowed so that a failing subscriber cannot break the
            // language change.
            try
            {
                OnUserLanguageChanged?.Invoke(this, new ATEventArg<CultureInfo>(a_language));
            }
            catch
            {
                // nothing
            }
        }

        private event EventHandler<ATEventArg<CultureInfo>> OnUserLanguageChanged;

        /// <summary>
        /// Returns the next SessionID
        /// </summary>
        protected virtual Int64 GetNextSessionID(Type a_type)
        {
            // The base returns 0, so unless a subclass overrides this, SessionTag is the bare
            // prefix.
            return 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // The flag is set before Release, so a nested or repeated Dispose does not call
            // Release again. Release runs whatever the value of disposing.
            if (!_disposed)
            {
                _disposed = true;
                Release();
            }
        }

        private Boolean _disposed;

        protected abstract void Release();
        #endregion
    }
}
