/*
 * Reads the InstallDir value from HKLM, trying the Wow6432Node key first and then the native key.
 * Returns an empty string when neither key yields a non-empty value.
 */
using Microsoft.Win32;

namespace CALBEREL.XPhone.Classes
{
	public class GetXphoneInstallDir
	{
		public static string Execute()
		{
			var xphoneInstallPath50 = "";
			if ((RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "InstallDir") != null))
			{
				xphoneInstallPath50 =
					RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\Wow6432Node\CALBEREL\Xphone50", "InstallDir")
						.ToString();
			}
			// The native key is read only when the Wow6432Node key gave nothing.
			if (string.IsNullOrEmpty(xphoneInstallPath50) && (RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallDir") != null))
			{
				xphoneInstallPath50 =
					RegistryAccess.GetRegistryValue(RegistryHive.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallDir")
						.ToString();
			}

			if (!string.IsNullOrEmpty(xphoneInstallPath50))
			{
				return xphoneInstallPath50;
			}
			return "";
		}
	}
}
