/*
 * Gathers client, server, operating system, Office and audio device details into labelled text
 * pairs for support cases. CreateSystemInformationList calls the other public helpers and
 * assembles their results in a fixed order, and each helper can also be called on its own. Server
 * details come from the connection configuration and the client version from the executing
 * assembly's file. The OS product name comes from the local machine registry, and the audio device
 * from a temporary softphone client that is created and disposed within one call. No state is kept
 * between calls.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Model;
using Microsoft.Win32;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CALBEREL.Atlas.Telephony.Softphone;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace CALBEREL.XPhone.Classes
{
  /// <summary>
  /// Used to gather information about the GarveNix client for support cases.
  /// </summary>
  public static class SystemInformationHelper
  {
    /// <summary>
    /// Creates a list of product infos which may be checked by GarveNix interface users.
    /// E.g. they might check the audio device configuration.
    /// </summary>
    /// <returns><see cref="List{T}"/> pairs of product infos.</returns>
    public static async Task<List<KeyValuePair<string, string>>> CreateSystemInformationList(IATLog a_log, XPComponentConfiguration a_configuration)
    {
      // Each tuple returned here becomes one Office entry below; with no tuples there is simply no
      // Office entry.
      var officeInfos = OutlookVersion.GetOutlookVersionAndBitnessInfos();
      // The audio lookup is awaited before anything else is read and takes at least one second
      // because of the fixed delay inside GetAudioDeviceInfo.
      var strAudioDeviceInfo = await GetAudioDeviceInfo(a_log);
      var (strServerProductVersion, strHardwareId, strUp2Date) = GetFormattedServerInfoForClient(a_configuration);
      var strClientVersion = GetClientVersion();
      var osInfosString = GetOsInformationString();

      // Assemble list of product infos.
      var systemInformationList = new List<KeyValuePair<string, string>>
      {
        new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_ClientVersion, strClientVersion),
        new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_ServerVersion, strServerProductVersion),
        new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_HardwareId, strHardwareId),
        new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_Up2Date, strUp2Date),
        new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_OperatingSystem, osInfosString)
      };

      // Add outlook version to list.
      foreach (var strOfficeVersion in officeInfos.Select(infoTuple => "Office " + infoTuple.Item1 + " " + infoTuple.Item2))
      {
        // All Office entries share one label key; a list of pairs keeps each of them, where a
        // dictionary would reject the repeated key.
        systemInformationList.Add(new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_OfficeVersion, strOfficeVersion));
      }

      // The audio entry is always last and holds an empty string when no device is selected.
      systemInformationList.Add(new KeyValuePair<string, string>(Properties.Resource.OutlookMail_SystemInfo_AudioDevice, strAudioDeviceInfo));
      return systemInformationList;
    }

    /// <summary>
    /// Returns three empty strings when no configuration is given; otherwise the values are read
    /// from the server info, and the connection configuration is disposed when the using block
    /// ends.
    /// </summary>
    public static (string SystemProductVersion, string SystemId, string Up2DateData) GetFormattedServerInfoForClient(XPComponentConfiguration a_configuration)
    {
      string strServerProductVersion = "";
      string strHardwareId = "";
      string strUp2Date = "";

      if (a_configuration != null)
      {
        using (XPConnectionConfiguration lcConnectionConfiguration = a_configuration.GetConnectionConfiguration())
        {
          ATServerInfoForClient serverInfos = lcConnectionConfiguration.GetServerInfoForClient(true);

          // Add product infos for server to list.
          strServerProductVersion = serverInfos.ServerProductVersion;
          strHardwareId = serverInfos.SystemId;
          strUp2Date = Up2DateToString(serverInfos);
        }
      }

      return (strServerProductVersion, strHardwareId, strUp2Date);
    }

    /// <summary>
    /// Formats Up2Date information into a string.
    /// </summary>
    /// <param name="a_serverInfos">Holder object with infos from the SERVERINFO_FOR_CLIENT SP.</param>
    /// <returns>String with Up2Date information.</returns>
    public static string Up2DateToString(ATServerInfoForClient a_serverInfos)
    {
      string result = "";
      try
      {
        // Available and Expired both fill their resource format with the short date of
        // Up2DateValidUntil, or with an empty string when no date is set; NotAvailable uses a
        // fixed resource text.
        switch (a_serverInfos.Up2DateValidity)
        {
          case Up2DateOptions.Available:
            result = string.Format(Properties.Resource.OutlookMail_SystemInfo_Up2DateAvailable, a_serverInfos.Up2DateValidUntil.HasValue ? a_serverInfos.Up2DateValidUntil.Value.ToShortDateString() : "");
            break;
          case Up2DateOptions.Expired:
            result = string.Format(Properties.Resource.OutlookMail_SystemInfo_Up2DateExpired, a_serverInfos.Up2DateValidUntil.HasValue ? a_serverInfos.Up2DateValidUntil.Value.ToShortDateString() : "");
            break;
          case Up2DateOptions.NotAvailable:
            result = Properties.Resource.OutlookMail_SystemInfo_Up2DateNotAvailable;
            break;
          default:
            // An unknown validity value throws here only to reach the catch below, which logs it,
            // so the method returns an empty string instead of failing.
            throw new System.ArgumentOutOfRangeException(nameof(a_serverInfos.Up2DateValidity));
        }
      }
      catch (System.Exception ex)
      {
        Log.Common.ERROR(ex);
      }

      return result;
    }

    public static string GetClientVersion()
    {
      string clientVersionString;
      var clientVersion = new System.Version(FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion);

      // Build "full"clientVersion
      clientVersionString = clientVersion.ToString();
      if (clientVersion.Build == 0 && clientVersion.Revision == 0)
      {
        clientVersionString = $"{clientVersion.Major}.{clientVersion.Minor}";
      }
      if (clientVersion.Build != 0 && clientVersion.Revision == 0)
      {
        clientVersionString = $"{clientVersion.Major}.{clientVersion.Minor}.{clientVersion.Build}";
      }

      // Add service release indicator.
      clientVersionString += " " + Properties.Resource.ConfigurationInfo_ServiceRelease;
      return clientVersionString;
    }

    public static async Task<string> GetAudioDeviceInfo(IATLog a_logger)
    {
      string audioDeviceInfo = string.Empty;

      var config = ATTSoftphoneClientConfig.ReadConfigFromRegistry();

      // The client exists only to enumerate devices; on both return paths it is released together
      // with the model.
      var testClient = ATTSoftphoneClientConfig.CreateClient(a_logger, null, "Softphone", false);

      // Initialize the model for the softphone config.
      var softphoneConfig = new ATTSoftphoneClientConfigModel(
        testClient,
        true,
        SynchronizationContext.Current,
        a_logger);

      // The model's initial device selection is handed to the client before InitAsync, so the
      // client starts with that configuration.
      testClient.AudioDeviceConfig = softphoneConfig.InitialDevices;
      await testClient.InitAsync(config, false);

      // Wait until enumeration has been finished.
      await Task.Delay(1000);

      // Returning here skips the disposals below, so the model and client are released first.
      if (softphoneConfig.SelectedDevice == null)
      {
        ATCSServices.SafeDispose(softphoneConfig);
        ATCSServices.SafeDispose(softphoneConfig.Softphone);
        return audioDeviceInfo;
      }

      string audioDeviceInfoString;
      if (!softphoneConfig.SelectedDevice.IsCustom)
      {
        audioDeviceInfoString = softphoneConfig.SelectedDevice.DisplayName ?? "";
      }
      else
      {
        // A custom device has separate render and capture devices, so both display names are
        // joined in the form "Speaker: A , Microphone: B", with the labels taken from resources.
        audioDeviceInfoString = Properties.Resource.ConfigurationAudio_Speaker + ": " + softphoneConfig.SelectedCustomRenderDevice.DisplayName + " , " + Properties.Resource.ConfigurationAudio_Microphone + ": " + softphoneConfig.SelectedCustomCaptureDevice.DisplayName;
      }

      audioDeviceInfo = audioDeviceInfoString;

      // The model is disposed first, then the softphone it exposes.
      ATCSServices.SafeDispose(softphoneConfig);
      ATCSServices.SafeDispose(softphoneConfig.Softphone);

      return audioDeviceInfo;
    }

    /// <summary>
    /// Joins Environment.OSVersion, the registry product name in parentheses (empty if unavailable)
    /// and "- x64" or "- x86" from the bitness check, separated by spaces.
    /// </summary>
    public static string GetOsInformationString() => $"{System.Environment.OSVersion} {GetOsProductName()} {(ATSystemInfo.Is64BitOperatingSystem ? "- x64" : "- x86")}";

    public static string GetOsProductName()
    {
      var exists = false;
      var productName = string.Empty;

      try
      {
        // The value is read only when the lookup call succeeds and its callback has reported the
        // key as present; the error callbacks do nothing, so failures leave productName empty.
        if (RegistryAccess.Try_SubKey_Exists(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", a_x => exists = a_x, _ => { }) && exists)
        {
          // A found value is wrapped in parentheses, for example "(Windows 10 Pro)", before being
          // returned.
          RegistryAccess.Try_GetValue<string>(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Microsoft\Windows NT\CurrentVersion", "ProductName", a_x => productName = $"({a_x})", x => { });
        }
      }
      catch (System.Exception ex)
      {
        Log.Common.ERROR(ex);
      }
      return productName;
    }
  }
}
