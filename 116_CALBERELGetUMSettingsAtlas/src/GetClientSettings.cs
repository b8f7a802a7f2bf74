using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.Win32;
using CALBEREL.Component.contracts.GetClientSettings;

namespace CALBEREL.GetClientSettings.Atlas
{
	/// <summary>
	/// Reads the client settings the XPhone client (CCUserSettings.WriteToRegistry) keeps for the user:
	/// the language (Localization\LangID) and the workplace flags (Workplace\XPhone_Fax, Outlook_Fax ... = "1").
	/// </summary>
	public class GetClientSettings : IGetClientSettings
	{
		private const string LogPrefix = "CALBEREL.GetClientSettings.Atlas.GetClientSettings";
		private const string LanguagePath = @"Software\CALBEREL\XPhone50\Localization\LangID";
		private const string WorkplacePath = @"Software\CALBEREL\XPhone50\Workplace";

		public event Action<CultureInfo> Out_GetClientLanguage;
		public event Action<IEnumerable<KeyValuePair<WorkplaceInfos, bool>>> Out_GetWorkplaceInformations;
		public event Action<string> Out_Log_Error;
		public event Action<string> Out_Log_Debug;

		/// <summary>
		/// Without a stored LangID the UI culture of the process is reported.
		/// </summary>
		public void In_GetClientLanguage()
		{
			CultureInfo l_culture = CultureInfo.CurrentUICulture;
			try
			{
				using (RegistryKey l_key = Registry.CurrentUser.OpenSubKey(LanguagePath))
				{
					if (l_key?.GetValue("LangID") is int l_langId)
					{
						l_culture = new CultureInfo(l_langId);
					}
				}
			}
			catch (Exception c_e)
			{
				Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, c_e));
			}
			Out_Log_Debug?.Invoke(string.Format("{0} client language: {1}", LogPrefix, l_culture.Name));
			Out_GetClientLanguage?.Invoke(l_culture);
		}

		/// <summary>
		/// Each flag is the value of the same name ("EnableWorkplace" for Workplace) of the user, else of the
		/// machine; only "1" is true.
		/// </summary>
		public void In_GetWorkplaceInformations(IEnumerable<WorkplaceInfos> a_requestedWorkplaceInfos)
		{
			var l_result = new List<KeyValuePair<WorkplaceInfos, bool>>();
			foreach (WorkplaceInfos c_info in a_requestedWorkplaceInfos)
			{
				string l_name = c_info == WorkplaceInfos.Workplace ? "EnableWorkplace" : c_info.ToString();
				string l_value = ReadWorkplaceValue(Registry.CurrentUser, l_name) ?? ReadWorkplaceValue(Registry.LocalMachine, l_name);
				l_result.Add(new KeyValuePair<WorkplaceInfos, bool>(c_info, l_value == "1"));
			}
			Out_GetWorkplaceInformations?.Invoke(l_result);
		}

		private string ReadWorkplaceValue(RegistryKey a_root, string a_name)
		{
			try
			{
				using (RegistryKey l_key = a_root.OpenSubKey(WorkplacePath))
				{
					return l_key?.GetValue(a_name)?.ToString();
				}
			}
			catch (Exception c_e)
			{
				Out_Log_Error?.Invoke(string.Format("{0} Exception: {1}", LogPrefix, c_e));
				return null;
			}
		}
	}
}
