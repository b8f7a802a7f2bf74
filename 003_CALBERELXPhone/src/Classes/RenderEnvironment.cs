using System;
using System.Management;

namespace CALBEREL.XPhone.Classes
{
	/// <summary>
	/// Detects whether the application is running in a reduced-rendering environment
	/// (VM, Citrix, or Remote Desktop session).
	/// Detection is performed once and cached for the lifetime of the process.
	/// </summary>
	public static class RenderEnvironment
	{
		/// <summary>
		/// Null until first read. Detection then runs once and is cached for the process.
		/// </summary>
		private static bool? s_isReducedRendering;

		public static bool IsReducedRendering
		{
			get
			{
				if (!s_isReducedRendering.HasValue)
				{
					s_isReducedRendering = Detect();
				}
				return s_isReducedRendering.Value;
			}
		}

		private static bool Detect()
		{
			// The cheap environment checks run first, so the WMI query runs only when both fail.
			return IsCitrixSession() || IsRemoteDesktopSession() || IsVirtualMachine();
		}

		private static bool IsCitrixSession()
		{
			// SESSIONNAME starts with "ICA" in Citrix sessions.
			var sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
			return !string.IsNullOrEmpty(sessionName) &&
				   sessionName.StartsWith("ICA", StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsRemoteDesktopSession()
		{
			// SESSIONNAME starts with "RDP" in Remote Desktop sessions.
			var sessionName = Environment.GetEnvironmentVariable("SESSIONNAME");
			return !string.IsNullOrEmpty(sessionName) &&
				   sessionName.StartsWith("RDP", StringComparison.OrdinalIgnoreCase);
		}

		private static bool IsVirtualMachine()
		{
			try
			{
				using (var searcher = new ManagementObjectSearcher(
					"SELECT Manufacturer, Model FROM Win32_ComputerSystem"))
				{
					foreach (var obj in searcher.Get())
					{
						var manufacturer = (obj["Manufacturer"]?.ToString() ?? "").ToLowerInvariant();
						var model = (obj["Model"]?.ToString() ?? "").ToLowerInvariant();

						// Values are lowercased above, so these checks ignore case. A Microsoft
						// manufacturer counts only when the model also contains "virtual".
						if (manufacturer.Contains("vmware") ||
							(manufacturer.Contains("microsoft corporation") && model.Contains("virtual")) ||
							manufacturer.Contains("innotek") ||
							model.Contains("virtualbox") ||
							model.Contains("virtual machine"))
						{
							return true;
						}
					}
				}
			}
			catch
			{
				// If detection fails, assume bare metal
			}
			return false;
		}
	}
}
