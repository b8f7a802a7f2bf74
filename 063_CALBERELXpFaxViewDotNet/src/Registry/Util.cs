/*
 * Reads and writes values under the current user's registry hive, logging each exception and
 * swallowing it. GetValue returns the default when the key is missing, or when the read or the
 * cast to T throws. SetValue first creates any missing key path, then reopens the key writable to
 * store the value.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using CALBEREL.XpUmsShared.Log;

namespace CALBEREL.XpFaxViewDotNet.Registry
{
	public class Util
	{
		static Logging logging = new Logging();
		public static T GetValue<T>(string regKey, string name, T defaultValue)
		{
			try
			{
				using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey))
				{
					if (key != null)
					{
						return (T)key.GetValue(name, defaultValue);
					}
				}
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
			}
			return defaultValue;
		}

		public static void SetValue(string regKey, string name, object value, RegistryValueKind valueKind)
		{
			try
			{
				using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey, true))
				{
					if (key == null)
					{
						string[] regKeys = regKey.Split(new char[] { '\\' });
						// For example, regKey "A\B\C" calls CreateSubKey on "A", then "A\B", then
						// "A\B\C". CreateSubKey opens a level that already exists.
						for (int i = 1; i <= regKeys.Length; i++)
						{
							Microsoft.Win32.Registry.CurrentUser.CreateSubKey(string.Join("\\", regKeys, 0, i)).Close();
						}
					}
				}
				using (RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regKey, true))
				{
					if (key != null)
					{
						key.SetValue(name, value, valueKind);
					}
				}
			}
			catch (Exception ex)
			{
				logging.LogError(ex.Message);
			}
		}


	}
}
