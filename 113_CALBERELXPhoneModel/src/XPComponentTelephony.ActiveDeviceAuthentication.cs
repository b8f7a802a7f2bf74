/*
 * Works out which device authentication entry, if any, applies to the active device's line, and
 * publishes it with its resource strings through ActiveDeviceAuthentication. The checks run in
 * order: the line has the authentication flag, the user service supports the feature, and the line
 * supports a code or a device name. Any failed check resets the property to default. The account
 * id is read from the line's feature data and matched against m_deviceAuthentication. When the OTP
 * workflow is shown, a pending resume action runs once.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.CallCenter.API;
using CALBEREL.Atlas.ContactList;
using CALBEREL.Atlas.Journal;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Telephony;
using CALBEREL.Atlas.TPL;
using Unity;
using System;
using System.Collections.Concurrent;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using System.Security;
using System.Security.Principal;

namespace CALBEREL.XPhone.Model
{
	/// <summary>
	/// The telephony component
	/// </summary>
	public partial class XPComponentTelephony : XPComponent
	{
		/// <summary>
		/// Origin of authentication information
		/// </summary>
		private enum Origin
		{
			/// <summary>
			/// User entered the information
			/// </summary>
			User,

			/// <summary>
			/// The information was extracted from the configuration
			/// </summary>
			Configuration,

			/// <summary>
			/// The information was fetched from the server
			/// </summary>
			Server
		}

		// ####################################################################
		// ## Active device authentication informations
		// ####################################################################
		private async void UpdateActiveDeviceAuthentication()
		{
			// Because the method is async void, a caller could never observe an exception, so
			// every failure is caught and logged below.
			try
			{
				var line = ActiveDevice?.Line as IATTLine;
				if (line == null || !line.LineFlags.HasFlag(enumLineFlags.FLAG_AUTHENTICATION))
				{
					ActiveDeviceAuthentication = default;
					return;
				}

				if (!m_userService.IsFeatureAuthenticationSupported)
				{
					XPLog.Telephony.TRACE(() => $@"Authentication not supported by ATTUserService");
					ActiveDeviceAuthentication = default;
					return;
				}

				if (!m_userService.IsStarted)
				{
					await m_userService.StartAsync().ContinueWithThreadPool(false);
				}

				string authData = null;
				line.GetFeatureData(
					enumFeatures.FEATURE_MXP_SERVICE,
					out authData);

				// A line can carry FLAG_AUTHENTICATION yet support neither a code nor a device
				// name; such a line gets no authentication entry.
				if (!line.LineFlags.HasFlag(enumLineFlags.LineSupportsAuthenticationCode) &&
					!line.LineFlags.HasFlag(enumLineFlags.LineSupportsAuthenticationDeviceName))
				{
					XPLog.Telephony.TRACE(() => $@"Authentication not necessary");
					ActiveDeviceAuthentication = default;
					return;
				}

				var bsUserId = ATTCltRoot.GetOptionString(authData, "BSUserId") ?? string.Empty;

				// Only the first entry whose Account equals the line's BSUserId is used; any later
				// duplicates are ignored.
				var authentication = m_deviceAuthentication.FirstOrDefault(x => x.Authentication.Account == bsUserId);
				if (authentication == null)
				{
					XPLog.Telephony.TRACE(() => $@"Authentication for user '{bsUserId}' not found in ATTUserService");
					ActiveDeviceAuthentication = default;
					return;
				}

				ActiveDeviceAuthentication = (
					authentication,
					ResX.Ids_CtiLineAuthentication,
					ResX.Ids_CtiLineAuthenticationDetails(authentication.Authentication.AccountDisplayName));

				if (authentication.ShowOTPWorkflow)
				{
					ParameterlessActionCommand cmd = authentication.ResumeActionUserAuthentication;
					if (cmd != null)
					{
						// The command is cleared before it is awaited, so a later update cannot
						// run the same resume action a second time.
						authentication.ResumeActionUserAuthentication = null;
						XPLog.Telephony.TRACE("RetryDeviceRegistration ...");
						await cmd();
						XPLog.Telephony.TRACE("RetryDeviceRegistration done.");
					}
				}
			}
			catch (Exception ex)
			{
				XPLog.Telephony.ERROR(ex);
			}
		}
	}
}
