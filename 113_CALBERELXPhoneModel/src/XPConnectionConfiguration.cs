/*
 * Wraps a service contract resolved through a Unity container and exposes a few calls on it. Each
 * call checks first that the service is connected. Every method logs exceptions to the
 * configuration log before deciding whether to rethrow. Where there is an a_throw flag, false
 * turns both a disconnected service and a failed call into a null result. Dispose or the finalizer
 * disposes the wrapper once.
 */
using System;
using Unity;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.TPL;
using CALBEREL.Atlas.User;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// Wrapper around configuration service calls for parent/root class
	/// </summary>
	public class XPConnectionConfiguration : IDisposable
	{
		#region Member Variables
		private readonly ATContractWrapper<IATServiceBaseContract> m_service;
		private bool m_disposed;
		#endregion

		#region XPConnectionConfiguration()
		/// <summary>Constructor</summary>
		public XPConnectionConfiguration(IUnityContainer a_unityContainer)
		{
			// The callback contract wrapper is constructed with null.
			m_service = ATContractWrapper<IATServiceBaseContract, IATServiceBaseCallbackContract>.Create(a_unityContainer,
				new ATServiceBaseCallbackContractWrapper(null));
		}
		#endregion

		#region [public] {method} GetUserPasswordComplexity
		/// <summary>
		/// Calls ATProxyService.GetUserPasswordComplexity()
		/// </summary>
		public ATUserPasswordComplexity GetUserPasswordComplexity()
		{
			try
			{
				// The unavailable exception thrown here is caught below, logged, and rethrown to
				// the caller.
				if (!m_service.IsConnected) throw new ATClientConnectorServerUnavailableException();

				return m_service.Interface.GetUserPasswordComplexity();
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
		}
		#endregion //GetUserPasswordComplexity

		#region [public] {method} SetPasswordAsync
		/// <summary>
		/// Calls ATProxyService.SetPasswordAsync(a_newPassword)
		/// </summary>
		/// <param name="a_newPassword">the new password to set</param>
		public System.Threading.Tasks.Task SetPasswordAsync(string a_newPassword)
		{
			try
			{
				if (!m_service.IsConnected) throw new ATClientConnectorServerUnavailableException();

				// The task is returned without awaiting, so this catch sees only exceptions thrown
				// synchronously by the call; a fault inside the task reaches whoever awaits it.
				return m_service.Interface.SetPasswordAsync(a_newPassword);
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				throw;
			}
		}
		#endregion //SetPasswordAsync

		#region [public] <async> {method} GetCurrentUserLoginInfoAsync
		/// <summary>
		/// (async) Calls ATProxyService.GetCurrentUserLoginInfo()
		/// </summary>
		public async System.Threading.Tasks.Task<ATUserLoginInfo> GetCurrentUserLoginInfoAsync(bool a_throw = true)
		{
			try
			{
				if (!m_service.IsConnected)
				{
					// This method signals a missing connection with
					// ATConnectionException.ServerNotAvailable, unlike the other methods here.
					if (a_throw) throw ATConnectionException.ServerNotAvailable();
					return null;
				}

				return await m_service.Interface.GetCurrentUserLoginInfo().ContinueWithThreadPool(false);
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				// With a_throw false the exception is only logged, and control falls through to
				// return null.
				if (a_throw) throw;
			}
			return null;
		}
		#endregion

		#region [public] {method} GetServerInfoForClient
		/// <summary>
		/// Calls ATProxyService.GetServerInfoForClient()
		/// </summary>
		public ATServerInfoForClient GetServerInfoForClient(bool a_throw = true)
		{
			try
			{
				if (!m_service.IsConnected)
				{
					if (a_throw) throw new ATClientConnectorServerUnavailableException();
					return null;
				}

				return m_service.Interface.GetServerInfoForClient();
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				if (a_throw) throw;
			}
			return null;
		}
		#endregion //GetServerInfoForClient

		#region [public] {method} GetServerInfoForClientEx
		/// <summary>
		/// New version of the GetServerInfoForClient() method
		/// </summary>
		public ATServerInfoForClientEx GetServerInfoForClientEx(bool a_throw = true)
		{
			try
			{
				if (!m_service.IsConnected)
				{
					if (a_throw) throw new ATClientConnectorServerUnavailableException();
					return null;
				}


				// The as-cast gives null when the server returns only the base info type, so null
				// can mean either that case or a disconnected service with a_throw false.
				return m_service.Interface.GetServerInfoForClient() as ATServerInfoForClientEx;
			}
			catch (Exception ex)
			{
				XPLog.Configuration.ERROR(ex);
				if (a_throw) throw;
			}
			return null;
		}
		#endregion //GetServerInfoForClientEx

		#region {method} DisposeXxx
		///<summary>Dispose</summary>
		~XPConnectionConfiguration()
		{
			// Runs only if Dispose was not called, because Dispose suppresses finalization.
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool a_disposing)
		{
			// The flag makes repeated Dispose calls, or a finalizer after a missed Dispose,
			// dispose the wrapper only once.
			if (m_disposed)
				return;
			m_disposed = true;
			// a_disposing is passed through, so the wrapper knows whether it is being disposed
			// explicitly or from the finalizer.
			m_service.SafeDispose(a_disposing);
		}
		#endregion
	} // ENDOF class XPConnectionConfiguration
} // ENDOF namespace CALBEREL.XPhone.Model
