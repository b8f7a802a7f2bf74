/*
 * Defines the base exception for problems when talking to the servers, and gives it an ATHResult
 * code on every constructor path except the parameterless and serialization ones. When no code is
 * supplied, the virtual GetDefaultErrorCode provides one, so subclasses can change the default.
 * Static factories build the common authentication and server-unavailable subclasses, returned as
 * ATException.
 */
namespace CALBEREL.Atlas.Connection
{
	using CALBEREL.Atlas.Resource;
	using System;
	using System.Runtime.Serialization;

	/////////////////////////////////////////////////////////////////////////////
	// ATConnectionException //
	/////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Exception for all issues regarding communication with the server(s) (Business, Database)
	/// </summary>
	[Serializable]
	public class ATConnectionException : ATException
	{
		/// <summary>
		/// Leaves HResult as the base exception sets it, because SetHResult is not called here.
		/// </summary>
		public ATConnectionException() { }
		public ATConnectionException(Int32 a_hresult)
		{
			SetHResult(a_hresult);
		}
		public ATConnectionException(ATResourceString a_message, Int32? a_hresult = null)
			: base(a_message)
		{
			SetHResult(a_hresult);
		}
		public ATConnectionException(ATResourceString a_message, Exception a_innerException, Int32? a_hresult = null)
			: base(a_message, a_innerException)
		{
			SetHResult(a_hresult);
		}

		/// <summary>
		/// SetType records the runtime type, so a subclass is deserialized as that subclass.
		/// </summary>
		protected ATConnectionException(SerializationInfo a_info, StreamingContext a_context) : base(a_info, a_context) { a_info.SetType(GetType()); }

		/// <summary>
		/// A plain string is wrapped in a resource string through Ids_EmptyObj, so it can use the
		/// resource-based base constructor.
		/// </summary>
		public ATConnectionException(String a_message, Int32? a_hresult = null) : base(ResX.Ids_EmptyObj(a_message)) { SetHResult(a_hresult); }

		private void SetHResult(Int32? a_hresult = null)
		{
			// A null code falls back to GetDefaultErrorCode, which runs on the most-derived
			// override even during construction.
			if (!a_hresult.HasValue)
			{
				HResult = new ATHResult(GetDefaultErrorCode());
			}
			else
			{
				HResult = new ATHResult(a_hresult.Value);
			}
		}

		protected virtual Int32 GetDefaultErrorCode()
		{
			return 1536;
		}

		public static ATException CreateLoginFailed()
		{
			return new ATClientConnectorAuthenticationFailedException(ResX.Ids_ConnectionLoginFailedObj);
		}

		public static ATException CreateUserLockedFailed()
		{
			return new ATClientConnectorAuthenticationFailedException(ResX.Ids_ConnectionUserLockedObj);
		}

		public static ATException ServerNotAvailable()
		{
			return new ATClientConnectorServerUnavailableException(ResX.Ids_ConnectionServerEndpointNotAvailable);
		}
	}
}
