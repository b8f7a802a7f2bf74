using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.Remoting.Messaging;
using Unity;

namespace CALBEREL.Atlas.Connection
{
	/// <summary>
	/// Contract wrapper der Server-Connection, an die sich Contract-Clients
	/// anhängen können.
	/// 
	/// [UC10.1] added generic params for 'TCallback' 
	/// </summary>		 
	public class ATContractWrapperClientImpl<TOperation, TCallback> : ATContractWrapper<TOperation, TCallback>, IATContractServiceProxySupport
		where TOperation : class
		where TCallback : class
	{
		#region Members
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private readonly IUnityContainer Unity;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private readonly ATContractServiceProxy<TOperation> ServiceProxy;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private readonly TOperation TransparentProxy;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private IATClientConnectionStateInfo m_iState;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private IATClientConnectionErrorHandler m_errorHandler;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private ATConnectionState m_currentState;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private readonly Object m_currentStateLock = new Object();
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private bool m_firstConnect = true;
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private static Dictionary<Type, Int64> m_sessionID = new Dictionary<Type, Int64>();
		#endregion // Members

		/// <summary>
		/// Ctr. [UC10.1] 
		/// </summary>
		public ATContractWrapperClientImpl(IUnityContainer a_unity)
			: this(a_unity, default(TCallback))
		{

		}

		/// <summary>
		/// Ctr. [UC10.1] 
		/// </summary>
		public ATContractWrapperClientImpl(IUnityContainer a_unity, TCallback a_callback)
		{
			// The transparent proxy is built before any connection exists; it resolves the real
			// contract only when a call is made.
			this.Unity = a_unity;
			this.ServiceProxy = new ATContractServiceProxy<TOperation>(this, SessionTag);
			this.TransparentProxy = (TOperation)ServiceProxy.GetTransparentProxy();
			// The callback is registered under the session tag, so several wrappers of the same
			// callback type do not overwrite each other; Release removes the same name.
			if((CallbackContract != null) && (a_callback != null))
			{
				a_unity.RegisterInstance(CallbackContract, SessionTag, a_callback);
			}
			// Init runs last, so a state event raised while subscribing already finds Unity and
			// the proxy set.
			Init(a_unity);
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private void Init(IUnityContainer a_unity)
		{
			m_iState = a_unity.Resolve<IATClientConnectionStateInfo>();
			m_iState.ConnectionStateChanged += new EventHandler<ATConnectionStateChangedEventArgs>(m_iState_ConnectionStateChanged);
			m_iState.UserLanguageChanged += new EventHandler<IATClientUserLanguageChangedEventArgs>(m_iState_UserLanguageChanged);
			m_errorHandler = a_unity.Resolve<IATClientConnectionErrorHandler>();
			m_currentState = m_iState.ConnectionState;
			// If the state service already reports Connected, the first Connected event raised
			// later is not treated as the first connect.
			m_firstConnect = (m_currentState != ATConnectionState.Connected);
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private void m_iState_ConnectionStateChanged(object sender, ATConnectionStateChangedEventArgs e)
		{
			// Only the state comparison and assignment are locked; the events are raised outside
			// the lock so handlers cannot block other state changes.
			lock(m_currentStateLock)
			{
				// Repeated events with the same state are ignored, so Connected or Disconnected is
				// raised only once per transition.
				if(m_currentState == e.State) // change event without state change?
				{
					return;
				}
				m_currentState = e.State;
			}
			if(e.State == ATConnectionState.NotConnected)
			{
				RaiseDisconnected(e.ErrorMessage);
			}
			else if(e.State == ATConnectionState.Connected)
			{
				// The flag is read and cleared before raising, so only the first Connected
				// transition passes true.
				bool isFirstConnect = m_firstConnect;
				m_firstConnect = false;
				RaiseConnected(isFirstConnect);
			}
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private void m_iState_UserLanguageChanged(object sender, IATClientUserLanguageChangedEventArgs e)
		{
			RaiseUserLanguageChanged(e.UserCulture);
		}
		#region ATContractWrapperClientImpl<TOperation> Members
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		public override bool IsConnected
		{
			get
			{
				// The cached state can lag behind m_iState when no change event has arrived yet;
				// this re-syncs it through the normal handler so RaiseConnected still fires.
				if(m_currentState != ATConnectionState.Connected)
				{
					// den IsConnected Status abgleichen.
					// -> passiert wenn das Event OnClientConnectionStateChanged nicht
					//    aufgerufen wird weil es z.B. nur bei Statusänderung feuert wird
					// -> es wurde noch gar kein Status gemeldet
					if(m_iState?.ConnectionState == ATConnectionState.Connected)
					{
						// Passing through the handler keeps the first-connect flag and the
						// duplicate check consistent with real events.
						m_iState_ConnectionStateChanged(this, new ATConnectionStateChangedEventArgs(m_iState?.ConnectionState ?? ATConnectionState.NotConnected, null, false, false, true));
					}
				}
				return (m_currentState == ATConnectionState.Connected);
			}
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		public override ATClientVersionInfo ClientVersion
		{
			get { return (m_iState?.ClientVersion ?? base.ClientVersion); }
		}
		/// <summary>
		/// The client language.
		/// 
		/// This property is VALID only after establishing a connection.
		/// 
		/// [UC10.1] 
		/// </summary>
		public override CultureInfo UserLanguage
		{
			get { return m_iState?.UserLanguage ?? base.UserLanguage; }
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		public override ATClientUserInfo UserInfo
		{
			get { return m_iState?.UserInfo ?? base.UserInfo; }
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		public override ATServerAddressData ServerInfo
		{
			get { return m_iState?.ServerInfo ?? base.ServerInfo; }
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		protected override Int64 GetNextSessionID(Type a_type)
		{
			// Counters are static and keyed by type, so all wrappers of one contract type share
			// one sequence; the lock guards the shared dictionary.
			Int64 sessionID;
			lock(m_sessionID)
			{
				if(m_sessionID.TryGetValue(a_type, out sessionID))
				{
					sessionID++;
					m_sessionID[a_type] = sessionID;
				}
				else
				{
					// Numbering starts at 1 per type, e.g. the third wrapper of a type gets 3;
					// Release treats 0 as no session.
					sessionID = 1; // first
					m_sessionID[a_type] = sessionID;
				}
			}
			return sessionID;
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		public override Exception InterfaceError(bool a_throw = false)
		{
			// The base error is taken without throwing so a pending or disconnecting state can
			// replace it with a more specific message.
			Exception exResult = base.InterfaceError(false);

			string lastDiconnectReason = m_lastDiconnectReason;
			// Pending and Disconnecting override the base error; other states keep it.
			switch(m_currentState) // check this first, there are two requirements: not connected and client request incorrect but it isn't a dead zone. 
			{
				case ATConnectionState.ConnectionPending:
					if(string.IsNullOrWhiteSpace(lastDiconnectReason))
					{
						lastDiconnectReason = "Connection pending";
					}
					exResult = new ApplicationException(lastDiconnectReason);
					break;
				case ATConnectionState.Disconnecting:
					lastDiconnectReason = "Disconnecting";
					exResult = new ApplicationException(lastDiconnectReason);
					break;
			}
			if((exResult != null) && a_throw)
			{
				throw exResult;
			}
			return exResult;
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		public override TOperation Interface
		{
			get 
			{
				TOperation operation = GetInterfaceInternal(AutoThrowInterfaceError);
				// On failure the transparent proxy is withheld; the error was already raised or
				// thrown inside GetInterfaceInternal.
				if(operation == null)
				{
					Unity.IsRegisteredEx<TOperation>();
					return default;
				}
				// Callers always get the transparent proxy, never the resolved instance, so every
				// call goes through the session tag setup.
				return TransparentProxy;
			}
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		object IATContractServiceProxySupport.GetInnerProxy()
		{
			// Always throws on failure, so a proxied call reports an error instead of invoking on
			// null.
			return GetInterfaceInternal(true);
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		private TOperation GetInterfaceInternal(bool a_autoThrowInterfaceError)
		{
			TOperation operation = default;
			if(IsConnected &&
				Unity.IsRegisteredEx<TOperation>())
			{
				// [UC10.1] do not resolve via instance name (e.g. SessionTag), because first it is assumed to be not necessary (until now)
				//          and second the ATContractServiceProxy.Interface is registered unnamed too. ensure to get a isolated std. 
				//          contract here instead of might receiving a ATContractServiceProxy.
				operation = Unity.Resolve<TOperation>();
			}
			if(operation == null)
			{
				// Any failure, whether not connected or not registered, goes through
				// InterfaceError, which throws only when requested.
				this.InterfaceError(a_autoThrowInterfaceError);
			}
			return operation;
		}
		/// <summary>
		/// [UC10.1] 
		/// </summary>
		protected override void Release()
		{
			// Release swallows all errors so teardown continues even when the container or
			// connection is already gone.
			try
			{
				if(m_iState != null)
				{
					m_iState.ConnectionStateChanged -= m_iState_ConnectionStateChanged;
					m_iState.UserLanguageChanged -= m_iState_UserLanguageChanged;
				}
				if (CallbackContract != null)
				{
					Unity.RemoveInstance(CallbackContract, SessionTag, true);
				}
				if(Unity.IsRegisteredEx<IATServiceBaseContract>())
				{
					IATServiceBaseContract clientProxy = Unity.Resolve<IATServiceBaseContract>();
					if(clientProxy != null)
					{
						// The server session is released only while connected and after a session
						// was numbered and the instance is still valid.
						if(IsConnected && (SessionID != 0) && Unity.IsValidInstance<TOperation>())
						{
							// The tag must be set before the call so the server maps the release
							// to this session.
							ATConnectionContext.Tag = this.SessionTag;
							clientProxy.ReleaseSessionInstance(OperationContract.AssemblyQualifiedName);
						}
					}
				}
			}
			catch
			{
			}
		}
		#endregion // ATContractWrapperClientImpl<TContract> Members

		/// <summary>
		/// Check exception - raise error if server session restarded.
		/// </summary>
		public void CheckException(Exception a_exception, IMethodCallMessage a_methodCall)
		{
			try
			{
				if(m_errorHandler != null)
				{
					m_errorHandler.CheckException(a_exception, a_methodCall);
				}
			}
			catch(Exception)
			{
			}
		}

	}
}
