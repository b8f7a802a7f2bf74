/*
 * Decides which send strategy key to use. A key passed by the consumer is only checked against the
 * three known names; a missing key is replaced by one detected on the machine. Detection first
 * raises Out_GetWorkplaceInfos for the four XPhone and Outlook fax/SMS entries, then reads the
 * answer that In_GetWorkplaceInfos stored. It tries Commander, then Outlook, then Notes, combining
 * those flags with the default mail client and the XPhone50 feature values in the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Component.contracts.GetClientSettings;
using Microsoft.Win32;

namespace CALBEREL.XpSendDotNet
{
  internal class GetSendStrategyKey
  {
    #region - - - - - - Members - - - - - -

    /// <summary>
    /// Pairs of workplace entry and enabled flag; only pairs whose flag is true count for Commander
    /// and Outlook. Stays null until In_GetWorkplaceInfos is called.
    /// </summary>
    private IEnumerable<KeyValuePair<WorkplaceInfos, bool>> _workplaceInfos;
    
    // - - - - - - Logging - - - - - -
    private const string LogPrefix = "XpSendDotNet.App.GetSendStrategyKey - ";
    /// <summary>
    /// The events are invoked without null checks, so Out_Log_Debug and Out_GetWorkplaceInfos need
    /// subscribers before Try_Execute runs, and Out_Log_Error needs one before a caught exception
    /// is logged.
    /// </summary>
    public event Action<string> Out_Log_Error;
    public event Action<string> Out_Log_Debug;

    public event Action<IEnumerable<WorkplaceInfos>> Out_GetWorkplaceInfos;
    #endregion

    #region - - - - - -  Implementation - - - - - - 

    /// <summary>
    /// Returns true and calls Out_StrategyKey once a key is settled, or returns false without
    /// calling it for an unknown key. A missing key always counts as success, even when detection
    /// finds nothing and the callback receives an empty string.
    /// </summary>
    public bool Try_Execute(string a_keyFromConsumer, SupportedUMFunctionality a_requestedUMFunctionality, Action<string> Out_StrategyKey)
    {
      if (string.IsNullOrEmpty(a_keyFromConsumer))
      {
        var defaultSendStrategyKey = GetDefinedKey(a_requestedUMFunctionality);
        Out_Log_Debug.Invoke($"{LogPrefix} called without a key. Get the default key '{defaultSendStrategyKey}'");
        Out_StrategyKey.Invoke(defaultSendStrategyKey);
        return true;
      }

      if (!string.IsNullOrEmpty(a_keyFromConsumer) && Key_Does_Not_Exists(a_keyFromConsumer))
      {
        Out_Log_Debug($"{LogPrefix} the Key '{a_keyFromConsumer}' does not exists");
        return false;
      }

      Out_Log_Debug($"{LogPrefix} the Key '{a_keyFromConsumer}' is valid");
      Out_StrategyKey.Invoke(a_keyFromConsumer);
      return true;
    }

    public void In_GetWorkplaceInfos(IEnumerable<KeyValuePair<WorkplaceInfos, bool>> a_workplaceInfos)
    {
      _workplaceInfos = a_workplaceInfos;
    }

    #endregion

    #region - - - - - - Helper - - - - - - 

    private string GetDefinedKey(SupportedUMFunctionality a_requestedUMFunctionality)
    {
      // The request is raised first because the Where calls below read _workplaceInfos, which must
      // have been set through In_GetWorkplaceInfos by the time this call returns.
      Out_GetWorkplaceInfos.Invoke(new List<WorkplaceInfos>
      {
        WorkplaceInfos.XPhone_Fax,
        WorkplaceInfos.XPhone_SMS,
        WorkplaceInfos.Outlook_Fax,
        WorkplaceInfos.Outlook_SMS
      });

      // Order sets priority: with SendSms requested, XPhone_SMS enabled and FeatureSms "1" under
      // XPhone, Commander wins even if Outlook is the default mail client.
      if (Use_Commander(a_requestedUMFunctionality)) return "Commander";
      if (Use_Outlook(a_requestedUMFunctionality)) return "DirectRemoting_respectively_Mapi";
      if (Use_Notes(a_requestedUMFunctionality)) return "Notes";

      return string.Empty;
    }

    /// <summary>
    /// Any request without the SendSms bit falls through to the fax check, so SendSms|SendFax is
    /// judged on SMS here but on fax in Use_Outlook.
    /// </summary>
    private bool Use_Commander(SupportedUMFunctionality a_requestedFunctionality)
    {
      if ((a_requestedFunctionality & SupportedUMFunctionality.SendSms) == SupportedUMFunctionality.SendSms)
      {
        if (_workplaceInfos.Where(x => x.Key == WorkplaceInfos.XPhone_SMS && x.Value).Count() == 0) return false;
        return Is_Ums_Feature_In_Registry_Defined(RegConsts.Applications.XPhone, RegConsts.Features.Sms);
      }

      if (_workplaceInfos.Where(x => x.Key == WorkplaceInfos.XPhone_Fax && x.Value).Count() == 0) return false;
      return Is_Ums_Feature_In_Registry_Defined(RegConsts.Applications.XPhone, RegConsts.Features.Fax);
    }

    private bool Use_Outlook(SupportedUMFunctionality a_requestedFunctionality)
    {
      try
      {
        bool tryGetDefaultMailClientResult = true;
        string mailClient = string.Empty;
        // HKCU is tried first; HKLM is read only when HKCU has no Mail key or no default value,
        // and then its result alone decides.
        if (!Try_GetDefaultMailClient(Registry.CurrentUser, x => mailClient = x))
          tryGetDefaultMailClientResult = Try_GetDefaultMailClient(Registry.LocalMachine, x => mailClient = x);

        if (!tryGetDefaultMailClientResult)
          return false;

        // Exact, case-sensitive match against the registry text, e.g. "Microsoft Outlook".
        if (mailClient != RegConsts.MailClients.Outlook)
          return false;

        if ((a_requestedFunctionality & SupportedUMFunctionality.SendFax) == SupportedUMFunctionality.SendFax)
        {
          if (_workplaceInfos.Where(x => x.Key == WorkplaceInfos.Outlook_Fax && x.Value).Count() == 0) return false;
          return Is_Ums_Feature_In_Registry_Defined(RegConsts.Applications.Outlook, RegConsts.Features.Fax);
        }

        if (_workplaceInfos.Where(x => x.Key == WorkplaceInfos.Outlook_SMS && x.Value).Count() == 0) return false;
        return Is_Ums_Feature_In_Registry_Defined(RegConsts.Applications.Outlook, RegConsts.Features.Sms);
      }
      catch (Exception e)
      {
        // Exceptions from the registry reads, including those Is_Ums_Feature_In_Registry_Defined
        // lets through, end here and make the method return false.
        Out_Log_Error($"{LogPrefix} Use_Outlook Exception: {e}");
      }

      return false;
    }
    
    /// <summary>
    /// Unlike the other two checks, it consults no workplace flags and catches nothing, so registry
    /// exceptions reach the caller of Try_Execute.
    /// </summary>
    private bool Use_Notes(SupportedUMFunctionality a_requestedFunctionality)
    {
      bool tryGetDefaultMailClientResult = true;
      string mailClient = string.Empty;
      if (!Try_GetDefaultMailClient(Registry.CurrentUser, x => mailClient = x))
        tryGetDefaultMailClientResult = Try_GetDefaultMailClient(Registry.LocalMachine, x => mailClient = x);

      if (!tryGetDefaultMailClientResult)
        return false;

      if (mailClient != RegConsts.MailClients.Notes && mailClient != RegConsts.MailClients.Notes9 && mailClient != RegConsts.MailClients.NotesHCL)
        return false;

      if ((a_requestedFunctionality & SupportedUMFunctionality.SendFax) == SupportedUMFunctionality.SendFax)
        return Is_Ums_Feature_In_Registry_Defined(RegConsts.Applications.Notes, RegConsts.Features.Fax);

      return Is_Ums_Feature_In_Registry_Defined(RegConsts.Applications.Notes, RegConsts.Features.Sms);
    }

    /// <summary>
    /// Reads the unnamed default value of Software\Clients\Mail under the given hive; a missing key
    /// or value gives false and leaves the callback uncalled, so mailClient stays empty.
    /// </summary>
    private bool Try_GetDefaultMailClient(RegistryKey a_key, Action<string> out_mailClient)
    {
      RegistryKey clientsKey = null;
      bool tryGetResult = false;
      try
      {
        clientsKey = a_key.OpenSubKey("Software\\Clients\\Mail");
        if (clientsKey == null) return false;

        var valOfDefaultEntry = clientsKey.GetValue(null);
        if (valOfDefaultEntry != null)
        {
          out_mailClient(valOfDefaultEntry.ToString());
          tryGetResult = true;
        }
      }
      catch (Exception e)
      {
        Out_Log_Error($"{LogPrefix}Try_GetDefaultMailClient Exception: {e}");
      }
      finally
      {
        if (clientsKey != null)
          clientsKey.Close();
      }

      return tryGetResult;
    }

    /// <summary>
    /// Looks for the application key under the native path first and, if it is absent, under
    /// Wow6432Node. The feature counts as on only when the value's text is exactly "1", so a DWORD
    /// 1 passes while "01" or "true" do not.
    /// </summary>
    private bool Is_Ums_Feature_In_Registry_Defined(string a_application, string a_regValName)
    {
      var keyNamex64 = string.Format("Software\\CALBEREL\\XPhone50\\{0}", a_application);
      var keyNamex86 = string.Format("Software\\Wow6432Node\\CALBEREL\\XPhone50\\{0}", a_application);
      
      var regKeyWithoutWow64bitVariant = "Software\\CALBEREL\\XPhone50\\{0}";
      var regKeyOfCommander = keyNamex64;

      RegistryKey regSubKey = null;
      bool isFeatureActivated = false;
      try
      {
        regSubKey = Registry.LocalMachine.OpenSubKey(string.Format(regKeyWithoutWow64bitVariant, a_application));
        if (regSubKey == null)
        {
          Out_Log_Debug($"{LogPrefix}Is_Ums_Feature_In_Registry_Defined Key: 'HKLM\\{regKeyOfCommander}\\{a_application}' does not exists.");
          
          // maybe 64-bit-OS is used, and the UMS-App is running as a 32Bit-App.
          regKeyWithoutWow64bitVariant = "Software\\Wow6432Node\\CALBEREL\\XPhone50\\{0}";
          regKeyOfCommander = keyNamex86;

          Out_Log_Debug($"{LogPrefix}Is_Ums_Feature_In_Registry_Defined: maybe 64-Bit-OS - try to read from 'HKLM\\Software\\Wow6432Node\\CALBEREL\\XPhone50\\{a_application}'");
          regSubKey = Registry.LocalMachine.OpenSubKey(string.Format(regKeyWithoutWow64bitVariant, a_application));
          if (regSubKey == null)
          {
            Out_Log_Debug($"{LogPrefix}Is_Ums_Feature_In_Registry_Defined subkey not found.");
            return false;
          }
        }
        
        Out_Log_Debug($"{LogPrefix}Is_Ums_Feature_In_Registry_Defined: Subkey 'HKLM\\{regKeyOfCommander}' found - try to read entry '{a_regValName}'");
        // A missing value returns false, the same as a disabled feature.
        var valOfRequestedRegEntry = regSubKey.GetValue(a_regValName);
        if (valOfRequestedRegEntry == null)
        {
          Out_Log_Debug($"{LogPrefix}Is_Ums_Feature_In_Registry_Defined: entry '{a_regValName}' not found");
          return false;
        }
        
        Out_Log_Debug($"{LogPrefix}Is_Ums_Feature_In_Registry_Defined: entry '{a_regValName}' has value '{valOfRequestedRegEntry}'");
        isFeatureActivated = valOfRequestedRegEntry.ToString() == "1";
      }
      finally
      {
        if (regSubKey != null)
          regSubKey.Close();  
      }

      return isFeatureActivated;
    }

    /// <summary>
    /// Exact, case-sensitive comparison with the three keys GetSendStrategy.Execute handles, so
    /// "commander" counts as unknown.
    /// </summary>
    private static bool Key_Does_Not_Exists(string a_keyFromConsumer) =>
      a_keyFromConsumer != "DirectRemoting_respectively_Mapi" &&
      a_keyFromConsumer != "Commander" &&
      a_keyFromConsumer != "Notes";
    
    /// <summary>
    /// Registry key names, value names and the mail client names compared with the default mail
    /// client value.
    /// </summary>
    private static class RegConsts
    {
      public static class Applications
      {
        public const string Outlook = "Outlook";
        public const string XPhone = "XPhone";
        public const string Notes = "Notes";
      }

      public static class Features
      {
        public const string Sms = "FeatureSms";
        public const string Fax = "FeatureFax";
      }

      public static class MailClients
      {
        public const string Outlook = "Microsoft Outlook";
        public const string Notes = "Lotus Notes";
        public const string Notes9 = "IBM Notes";
        public const string NotesHCL = "HCL Notes";
      }
    }

    #endregion
  }
}
