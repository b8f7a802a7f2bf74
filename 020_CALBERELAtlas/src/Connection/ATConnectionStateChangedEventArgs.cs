/*
 * Event arguments for a connection state change, plus a connect-result subtype and a wrapper whose
 * IsCanceled flag can be set. Clone builds a new argument object with the same values, and the
 * exception is passed along by reference.
 */
using System;

namespace CALBEREL.Atlas.Connection {
	public class ATConnectionStateChangedEventArgs : EventArgs {

		public ATConnectionStateChangedEventArgs (ATConnectionState a_state, Exception a_exception = null, bool a_autoReconnectLater = false, bool a_userCanceled = false, bool a_isOnlineMode = true) {
			State = a_state;
			InternalException = a_exception;
			AutoReconnectLater = a_autoReconnectLater;
			UserCanceled = a_userCanceled;
			IsOnlineMode = a_isOnlineMode;
		}

		public ATConnectionState State { get; internal set; }

		public Exception InternalException { get; set; }

		/// <summary>
		/// Returns an empty string rather than null when there is no exception, and ToString prints
		/// that case as "-".
		/// </summary>
		public string ErrorMessage { get {
				if (InternalException == null)
					return string.Empty;
				return InternalException.Message;
			}
		}

		internal bool ClosedByFault { get; set; }

		public bool AutoReconnectLater { get; internal set; }

		public bool UserCanceled { get; internal set; }

		public bool IsOnlineMode { get; internal set; }


		public override string ToString () {
			return string.Format ("Connection State: {0} AutoReconnectLater: {1} UserCanceled: {2} ErrorMessage: {3}.",
				State, AutoReconnectLater, UserCanceled, string.IsNullOrEmpty (ErrorMessage)?"-":ErrorMessage);
		}

		public ATConnectionStateChangedEventArgs Clone () {
			// ClosedByFault has no constructor parameter and IsOnlineMode is not passed, so the
			// initializer copies both. Without it the clone would report false and true.
			return new ATConnectionStateChangedEventArgs (State, InternalException, AutoReconnectLater, UserCanceled){ ClosedByFault = ClosedByFault, IsOnlineMode = IsOnlineMode };
		}
	}
	public class OpenConnectionResult : ATConnectionStateChangedEventArgs {
		public OpenConnectionResult (ATConnectionState a_state, Exception a_internalException = null, bool a_autoReconnectLater = false, bool a_userCanceled = false) : base(a_state,a_internalException,a_autoReconnectLater, a_userCanceled) {
		}
		/// <summary>
		/// Hides rather than overrides the base Clone. A call through an
		/// ATConnectionStateChangedEventArgs reference therefore runs the base version and returns
		/// the base type.
		/// </summary>
		public new OpenConnectionResult Clone () { 
			return new OpenConnectionResult (State, InternalException, AutoReconnectLater, UserCanceled);
		}
	}


	public class ATBeforeConnectedEventArgs : EventArgs {

		public ATConnectionStateChangedEventArgs BaseArgs { get; set; }
		public bool IsCanceled { get; set; }
	}
}
