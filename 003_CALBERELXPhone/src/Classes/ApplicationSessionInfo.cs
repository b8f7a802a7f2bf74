/*
 * Classifies the current Windows session from the SESSIONNAME environment variable and decides
 * whether extra animation may be rendered. The type is computed on the first read of SessionType
 * and then kept in a nullable field for the rest of the process. A registry setting read at that
 * same moment can replace the detected type with RemoteDesktopSpecial.
 * CanRenderAdditionalAnimation is true only for Local, Console and RemoteDesktopSpecial, so every
 * other RDP or unknown session gets false.
 */
using System;
using Microsoft.Win32;

using CALBEREL.XPhone.Enums;

namespace CALBEREL.XPhone.Classes
{
	public static class ApplicationSessionInfo
	{
		/// <summary>
		/// Null until SessionType is first read; after that the value never changes, so a later
		/// registry edit has no effect until restart.
		/// </summary>
		private static AppSession? _sessionType;

		public static bool CanRenderAdditionalAnimation
		{
			get
			{
				switch (SessionType)
				{
					case AppSession.Local:
					case AppSession.Console:
					case AppSession.RemoteDesktopSpecial:
						return true;
					default:
						return false;
				}
			}
		}

		public static AppSession SessionType
		{
			get
			{
				if (!_sessionType.HasValue)
				{
					_sessionType = GetSessionType();
				}
				return _sessionType.Value;
			}
		}

		/// <summary>
		/// The 32-bit registry view path is tried first, and the native path only when that gives
		/// nothing or an empty string. The result is false only for a value equal to "False" in any
		/// case; "false" gives false, but "0", "no", or a missing value give true.
		/// </summary>
		private static bool GetAllowsTransparency()
		{
			string AllowsTransparencyValue = string.Empty;
			object registryValue = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50\XPhone", "AllowsTransparency");
			if (registryValue != null)
			{
				AllowsTransparencyValue = registryValue.ToString();
			}

			if (string.IsNullOrEmpty(AllowsTransparencyValue))
			{
				registryValue = RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50\XPhone", "AllowsTransparency");
				if (registryValue != null)
				{
					AllowsTransparencyValue = registryValue.ToString();
				}
			}

			if (!string.IsNullOrEmpty(AllowsTransparencyValue))
			{
				// false.ToString() is "False", so the comparison is a case-insensitive match
				// against that word.
				return (string.Compare(AllowsTransparencyValue, false.ToString(), StringComparison.InvariantCultureIgnoreCase) != 0);
			}

			return true;
		}

		private static AppSession GetSessionType()
		{
			AppSession type;
			var sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
			if (string.IsNullOrEmpty(sessionName))
			{
				type = AppSession.Local;
			}
			else if (sessionName.IndexOf("CONSOLE", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				type = AppSession.Console;
			}
			else if (sessionName.IndexOf("RDP", StringComparison.InvariantCultureIgnoreCase) == 0)
			{
				// Only the last character is checked: "RDP-Tcp#0" and "RDP-Tcp#10" both give
				// RemoteDesktop0, while "RDP-Tcp#12" gives RemoteDesktop1.
				type = sessionName[sessionName.Length - 1] == '0'
						? AppSession.RemoteDesktop0
						: AppSession.RemoteDesktop1;
			}
			else
			{
				type = AppSession.Unknown;
			}

			//Override session type if AllowTransparency is disabled
			if (!ApplicationSessionInfo.GetAllowsTransparency()) {
				// The override wins over every detected type, Local and Console included.
				type = AppSession.RemoteDesktopSpecial;
			}

			return type;
		}
	}
}
