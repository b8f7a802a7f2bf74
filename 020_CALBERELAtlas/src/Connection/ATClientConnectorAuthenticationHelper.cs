/*
 * Runs a connection-opening delegate and turns the WCF and general exceptions it throws into the
 * program's own connection exceptions. Before reporting a failure as an authentication or
 * availability error, most handlers first ask ATConnectionDiagnose whether the server or network
 * is reachable, and throw the diagnosis instead if that check fails. Alongside this sit helpers
 * that copy login data into WCF ClientCredentials for the chosen login mode, classify an exception
 * as authentication-related, and lowercase the first character of a message so it can be embedded
 * inside a larger resource text.
 */
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.CredentialStore;
using System;
using System.Security;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using System.Text;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.User;

namespace CALBEREL.Atlas.Connection
{
	/////////////////////////////////////////////////////////////////////////////
	// ATClientConnectorAuthenticationHelper //
	/////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// Helper class for the ATClientConnector implementaiton
	/// </summary>
	internal static class ATClientConnectorAuthenticationHelper
	{
		/// <summary>
		/// Null, empty and whitespace-only input comes back unchanged. Otherwise only the first
		/// character is lowercased, so "Not connected." becomes "not connected." and "A" becomes
		/// "a".
		/// </summary>
		internal static String ToLowerFirst(this String a_value)
		{
	        if (String.IsNullOrWhiteSpace(a_value))
	        {
	            return a_value;
	        }

	        if (a_value.Length.Equals(1))
	        {
	            return new String(Char.ToLower(a_value[0]), 1);
	        }

	        return Char.ToLower(a_value[0]) + a_value.Substring(1);
	    }

		/// <summary>
		/// Exceptions thrown from inside one catch block are not caught by the sibling catch blocks
		/// below it. An ATException raised while converting a WCF error therefore reaches the
		/// caller directly and is not logged a second time.
		/// </summary>
		internal static void CallOpenActionAndConvertExceptions(Action a_action, Uri a_serverAddress)
		{
			DoCallOpenActionAndConvertExceptions(a_action, a_serverAddress);
		}

		private static void DoCallOpenActionAndConvertExceptions(Action a_action, Uri a_serverAddress)
		{
			try
			{
				a_action.Invoke();
			}
			catch (MessageSecurityException ex)
			{
				// The fault's reason text is preferred over the outer message.
				// GetMatchingTranslation picks the translation for the current culture, and it is
				// only called when at least one translation exists.
				AtlasCltLog.Connection.WARNING(ex);

				var fault = ex.InnerException as FaultException;

				var innerExceptionMessage = (fault != null && fault.Reason != null && fault.Reason.Translations != null && fault.Reason.Translations.Count > 0)
                    ? fault.Reason.GetMatchingTranslation().Text
					: ex.Message;

				ATException atEx;

				// A fault that maps to a known ATException wins. Otherwise a failed server check
				// is reported, and only when the server looks fine does the error become an
				// authentication failure.
				if (ATWcfFaultExceptionHelper.TryCreateATExceptionFromFaultException(fault, out atEx))
				{
					throw atEx;
				}

				Exception connectionInfoEx;
				if (!ATConnectionDiagnose.CheckServerInfo(a_serverAddress, out connectionInfoEx))
				{
					throw connectionInfoEx;
				}

				throw new ATClientConnectorAuthenticationFailedException(ResX.Ids_EmptyObj(innerExceptionMessage));
			}
			catch (SecurityNegotiationException ex)
			{
				// Negotiation failures are treated as rejected Windows credentials, but only after
				// the server check passes, so an unreachable server is not reported as a bad
				// password.
				Exception connectionInfoEx;
				if (!ATConnectionDiagnose.CheckServerInfo(a_serverAddress, out connectionInfoEx))
				{
					throw connectionInfoEx;
				}

				AtlasCltLog.Connection.WARNING(ex);

				throw new ATClientConnectorAuthenticationFailedException(ResX.Ids_ConnectionInvalidWindowsCredentialsObj, ex, (Int32)ATHResultCodeSystem.ConnectionAuthenticationFailed);
			}
			catch (FaultException ex)
			{
				AtlasCltLog.Connection.WARNING(ex);

				Exception otherException;
				// A fault code that TryConvertFaultException recognises takes priority over the
				// generic fault-to-exception mapping.
				if (TryConvertFaultException(ex, out otherException))
				{
					throw otherException;
				}

				var fault = ex.InnerException as FaultException;

				var innerExceptionMessage = (fault != null && fault.Reason != null && fault.Reason.Translations != null && fault.Reason.Translations.Count > 0)
					? fault.Reason.GetMatchingTranslation().Text
					: ex.Message;

				ATException atException;

				if (!ATWcfFaultExceptionHelper.TryCreateATExceptionFromFaultException(ex, out atException))
				{
					atException = new ATClientConnectorAuthenticationFailedException(ResX.Ids_EmptyObj(innerExceptionMessage));
				}

				if (atException != null)
				{
					// Whichever exception is chosen carries the HResult of the original fault.
					atException.HResult = new ATHResult(ex.HResult);
					throw atException;
				}

				Exception connectionInfoEx;
				if (!ATConnectionDiagnose.CheckServerInfo(a_serverAddress, out connectionInfoEx))
				{
					throw connectionInfoEx;
				}
			}
			catch (TimeoutException ex)
			{
				Exception connectionInfoEx;
				// Timeouts and missing endpoints check host or network reachability by host name,
				// not the full server info, before they fall back to a server-unavailable error.
				if (!ATConnectionDiagnose.CheckServerOrNetworkConnectivity(a_serverAddress.Host, out connectionInfoEx))
				{
					throw connectionInfoEx;
				}

				AtlasCltLog.Connection.WARNING(ex);

				throw new ATClientConnectorServerUnavailableException(ResX.Ids_ConnectionServerNotAvailableObj, ex, (Int32)ATHResultCodeSystem.ConnectionServerUnavailable);
			}
			catch (EndpointNotFoundException ex)
			{
				Exception connectionInfoEx;
				if (!ATConnectionDiagnose.CheckServerOrNetworkConnectivity(a_serverAddress.Host, out connectionInfoEx))
				{
					throw connectionInfoEx;
				}

				AtlasCltLog.Connection.WARNING(ex);

				throw new ATClientConnectorServerUnavailableException(ResX.Ids_ConnectionServerEndpointNotAvailableObj, ex, (Int32)ATHResultCodeSystem.ConnectionServerUnavailable);
			}
			catch (AggregateException ex)
			{
				AtlasCltLog.Connection.WARNING(ex);
				
				var message = new StringBuilder();
				message.Append(ResX.Ids_ConnectionUnknownErrorObj(message.ToString().TrimEnd('.').ToLowerFirst()));

				// Each inner exception's message is appended, followed by a single space.
				foreach (var innerException in ex.InnerExceptions)
				{
					message.Append(innerException.Message);
					message.Append(" ");
				}

				throw new ATClientConnectorServerUnavailableException(ResX.Ids_ConnectionUnknownErrorObj(message.ToString().TrimEnd('.').ToLowerFirst()), ex);
			}
			catch (ATException ex)
			{
				AtlasCltLog.Connection.WARNING(ex);

				// ATExceptions are already in the program's format. A bare throw keeps their
				// original stack trace.
				throw;
			}
			catch (Exception ex)
			{
				Exception connectionInfoEx;
				if (!ATConnectionDiagnose.CheckServerOrNetworkConnectivity(a_serverAddress.Host, out connectionInfoEx))
				{
					throw connectionInfoEx;
				}

				AtlasCltLog.Connection.WARNING(ex);
				
				// The not-connected resource text is adapted for embedding, for example "Not
				// connected." turns into "not connected", and then wrapped in the unknown-error
				// message.
				var message = ResX.Ids_ConnectionUnknownErrorObj(ResX.Ids_ConnectionNotConnected.TrimEnd('.').ToLowerFirst());

				throw new ATClientConnectorServerUnavailableException(message, ex);
			}			
		}

		/// <summary>
		/// The out value is null whenever false is returned, including when the fault has no Code.
		/// Only the code name "ServerIsStarting" is converted; it becomes a server-unavailable
		/// exception with the ConnectionOnlyLocalCommunicationAllowed code.
		/// </summary>
		private static bool TryConvertFaultException(FaultException a_faultException, out Exception a_exception)
		{
			a_exception = null;

			if (a_faultException.Code == null)
			{
				return false;
			}

			var name = a_faultException.Code.Name;

			if (name == "ServerIsStarting")
			{
				a_exception = new ATClientConnectorServerUnavailableException(ResX.Ids_Connection_OnlyLocalClientsAllowed, (Int32)ATHResultCodeSystem.ConnectionOnlyLocalCommunicationAllowed);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Each value is assigned only when it differs from the current one, so unchanged settings
		/// are never written. WindowsIntegrated mode, and any mode not listed, leaves the
		/// credentials untouched.
		/// </summary>
		internal static void SetCredentials(ClientCredentials a_clientCredentialsToModify, ATClientLoginData a_loginData)
		{
			switch (a_loginData.LoginMode)
			{
				case ATClientLoginMode.Atlas:
					if (a_clientCredentialsToModify.UserName.UserName != a_loginData.UcUsername)
					{
						a_clientCredentialsToModify.UserName.UserName = a_loginData.UcUsername;
					}

					// In Atlas mode the password is taken out of its SecureString into a plain
					// string, because the UserName credential holds a plain password.
					var stringFromSecureString = CredentialStoreHelper.GetStringFromSecureString(a_loginData.Password);
					if (a_clientCredentialsToModify.UserName.Password != stringFromSecureString)
					{
						a_clientCredentialsToModify.UserName.Password = stringFromSecureString;
					}

					break;

				case ATClientLoginMode.WindowsIntegrated:
					break;

				case ATClientLoginMode.WindowsWithUserCredentials:
					if (a_clientCredentialsToModify.Windows.ClientCredential.UserName != a_loginData.WindowsUsername)
					{
						a_clientCredentialsToModify.Windows.ClientCredential.UserName = a_loginData.WindowsUsername;
					}

					if (a_clientCredentialsToModify.Windows.ClientCredential.Domain != a_loginData.WindowsDomain)
					{
						a_clientCredentialsToModify.Windows.ClientCredential.Domain = a_loginData.WindowsDomain;
					}

					// SecureStrings are compared by content through
					// ATCSServices.SecureStringEquals, not by reference.
					if (!ATCSServices.SecureStringEquals(a_clientCredentialsToModify.Windows.ClientCredential.SecurePassword, a_loginData.Password))
                    {
                        a_clientCredentialsToModify.Windows.ClientCredential.SecurePassword = a_loginData.Password;
					}

					// Explicit Windows credentials switch off interactive credential prompting.
					if (a_clientCredentialsToModify.SupportInteractive)
					{
						a_clientCredentialsToModify.SupportInteractive = false;
					}
					break;
			}
		}

		/// <summary>
		/// The checks use 'is', so subclasses of either exception type also count as authentication
		/// errors.
		/// </summary>
		internal static bool IsAuthenticationException(this Exception a_exception)
		{
			if (a_exception is ATClientConnectorAuthenticationFailedException)
			{
				return true;
			}

			if (a_exception is ATUserException)
			{
				return true;
			}

			return false;
		}
	}
}
