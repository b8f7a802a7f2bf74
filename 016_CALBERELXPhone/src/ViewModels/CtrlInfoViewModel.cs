using Unity;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.XPhone.Classes;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Model.Extensions;
using CALBEREL.XPhone.Properties;
using CALBEREL.XPhone.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace CALBEREL.XPhone.ViewModels
{
  /// <summary>
  /// ViewModel für die Model InfoCtrl
  /// </summary>
  internal sealed class CtrlInfoViewModel : ViewModelBase
  {
    #region ** Felder

    private string m_copyright;
    private string m_fileVersion;
    private string m_version;

    private ICommand m_showAdditionalInfoCommand;
    private ICommand m_cancelCommand;
    #endregion

    /// <summary>
    /// Konstruktor
    /// </summary>
    public CtrlInfoViewModel()
    {
      // Registers a handler for boolean messages on the Configuration token; it stays active until
      // Cleanup unregisters it. A false message, or a missing model instance, skips the state
      // check and goes straight to re-sending this instance.
      Messenger.Default.Register<bool>(this, MessengerToken.Configuration, a_o =>
      {
        try
        {
          // A message is refused only when it is true and the model is neither online and running
          // nor pending approval; the thrown connection exception is caught below, so the send
          // that follows is skipped.
          if (a_o && XPConfigModel.Instance != null && XPConfigModel.Instance.State != XPClientState.OnlineAndRunning && XPConfigModel.Instance.State != XPClientState.PendingApproval)
          {
            // Im dem Fall, wo Model nicht in Verbundenem oder Ausstehenden Zustand ist
            // Anhalten und Server-Status-Frage stellen
            XPConfigLog.Main.WARNING("Model state is {0} - throwing ServerNotAvailable exception.", new object[] { XPConfigModel.Instance.State });
            throw ATConnectionException.ServerNotAvailable();
          }
          // Update Ausführen
          Messenger.Default.Send(this, MessengerToken.Configuration);
        }
        catch (ATConnectionException connectionException)
        {
          XPConfigLog.Main.ERROR(connectionException);
          // Connection failures are reported with a fixed no-connection text instead of the
          // exception's own message, and the Configuration token is set as Source.
          Messenger.Default.Send<Exception>(new Exception(Resource.Configuration_NoServerConnection) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
        }
        catch (Exception ex)
        {
          XPConfigLog.Main.ERROR(ex);
          // Any other failure is reported with the detailed message built from the exception, also
          // tagged with the Configuration token as Source.
          Messenger.Default.Send<Exception>(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
        }
      });
    }

    #region ** Properties

    /// <summary>
    /// Gets the version of assembly.
    /// </summary>
    public string Version
    {
      get { return m_version; }
      private set
      {
        m_version = value;
        RaisePropertyChanged(() => Version);
      }
    }

    /// <summary>
    /// Gets the file version of assembly.
    /// </summary>
    public string FileVersion
    {
      get { return m_fileVersion; }
      private set
      {
        m_fileVersion = value;
        RaisePropertyChanged(() => FileVersion);
      }
    }

    /// <summary>
    /// Gets the copyright of assembly.
    /// </summary>
    public string Copyright
    {
      get { return m_copyright; }
      private set
      {
        m_copyright = value;
        RaisePropertyChanged(() => Copyright);
      }
    }

    /// <summary>
    /// Gets the client version.
    /// </summary>
    public int ClientVersion
    {
      // Stays 0 when no connection-state component can be resolved, which keeps the
      // additional-info command hidden.
      get { return m_clientVersion; }
      private set
      {
        if (m_clientVersion == value)
        {
          return;
        }

        m_clientVersion = value;
        RaisePropertyChanged(() => ClientVersion);
      }
    }

    /// <summary>
    /// True only when Initialize found a client version above 7; the same value decides whether
    /// server and license details are loaded at all.
    /// </summary>
    public bool IsAdditionalInfoCommandVisible
    {
      get { return m_isAdditionalInformationCommandVisible; }
      private set
      {
        if (m_isAdditionalInformationCommandVisible == value)
        {
          return;
        }

        m_isAdditionalInformationCommandVisible = value;
        RaisePropertyChanged(() => IsAdditionalInfoCommandVisible);
      }
    }

    /// <summary>
    /// Gets or sets client product version.
    /// </summary>
    public string ClientProductVersion
    {
      get { return m_clientProductVersion; }
      private set
      {
        if (m_clientProductVersion == value)
        {
          return;
        }

        m_clientProductVersion = value;
        RaisePropertyChanged(() => ClientProductVersion);
      }
    }

    /// <summary>
    /// Gets or sets the server product version.
    /// </summary>
    public string ServerProductVersion
    {
      get { return m_serverProductVersion; }
      private set
      {
        if (m_serverProductVersion == value)
        {
          return;
        }

        m_serverProductVersion = value;
        RaisePropertyChanged(() => ServerProductVersion);
      }
    }

    /// <summary>
    /// Gets or sets hardware id.
    /// </summary>
    public string HardwareId
    {
      get { return m_hardwareId; }
      private set
      {
        if (m_hardwareId == value)
        {
          return;
        }

        m_hardwareId = value;
        RaisePropertyChanged(() => HardwareId);
      }
    }

    /// <summary>
    /// Gets or sets client system Id.
    /// </summary>
    public string SystemId
    {
      get { return m_systemId; }
      private set
      {
        if (m_systemId == value)
        {
          return;
        }

        m_systemId = value;
        RaisePropertyChanged(() => SystemId);
      }
    }

    /// <summary>
    /// UP2DATE StartValue
    /// </summary>
    public string Up2Date
    {
      get
      {
        return m_up2Date;
      }
      private set
      {
        if (m_up2Date == value)
        {
          return;
        }
        m_up2Date = value;
        RaisePropertyChanged(() => Up2Date);
      }
    }

    public string Servername
    {
      get
      {
        return m_servername;
      }
      private set
      {
        if (m_servername == value)
        {
          return;
        }

        m_servername = value;
        RaisePropertyChanged(() => Servername);
      }
    }

    /// <summary>
    /// Gets information on the audio hardware
    /// </summary>
    public string AudioDeviceInfo
    {
      get
      {
        // Each read runs the audio query on a thread-pool task and blocks the caller until it
        // finishes; the value is not cached, so every binding refresh repeats the query.
        return Task.Run(() => SystemInformationHelper.GetAudioDeviceInfo(XPConfigLog.Main)).Result;
      }
    }

    /// <summary>
    /// Sortierte LizenzFeatures von Beiden Servern
    /// </summary>
    public Dictionary<string, List<ATFeature>> SortedUserLicenses
    {
      // Maps a product name to the features licensed under it, with the plugin-extension feature
      // left out; built by Initialize.
      get
      {
        return m_sortedUserLicenses;
      }
      private set
      {
        if (m_sortedUserLicenses == value)
        {
          return;
        }
        m_sortedUserLicenses = value;
        RaisePropertyChanged(() => SortedUserLicenses);
      }
    }
    #endregion

    #region ** public methods

    /// <summary>
    /// Initializes the model.
    /// </summary>
    public void Initialize()
    {
      // The flag is set only at the end of a successful run, so a call that failed part way redoes
      // everything next time, while calls after a success do nothing.
      if (m_isInitialized)
      {
        return;
      }

      try
      {
        XPConfigLog.Main?.TRACE("CtrlInfoViewModel initialized");

        // Reads the version resource of the assembly that contains this class.
        var versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);

        // A product version that System.Version cannot parse throws here and ends Initialize
        // through the catch below, leaving the flag unset.
        Version = ParseProductVersion(versionInfo.ProductVersion);
        FileVersion = versionInfo.FileVersion;
        Copyright = $"© {versionInfo.CompanyName}";

        // A null model instance gives null here, which leaves ClientVersion at its earlier value.
        var a_componentInfo = XPConfigModel.Instance?.Unity.Resolve<IATClientConnectionStateInfo>();

        if (a_componentInfo != null)
        {
          ClientVersion = (int)a_componentInfo.ClientVersion;
        }
        IsAdditionalInfoCommandVisible = ClientVersion > 7;

        if (IsAdditionalInfoCommandVisible && XPConfigModel.Instance != null)
        {
          var a_configurationOptions = XPConfigModel.Instance.GetComponent<XPComponentConfiguration>();

          if (a_configurationOptions != null)
          {
            // The connection configuration is disposed as soon as the server info has been read.
            using (var a_connectionConfiguration = a_configurationOptions.GetConnectionConfiguration())
            {
              var a_serverInfo = a_connectionConfiguration.GetServerInfoForClient(true);
              ServerProductVersion = a_serverInfo.ServerProductVersion;
              Servername = a_serverInfo.Servername;
              HardwareId = a_serverInfo.HardwareId;
              SystemId = a_serverInfo.SystemId;
              var a_productcodes = new Dictionary<int, string>();
              // The first license entry with product code 44, if any; its features are merged with
              // those of code 0 below.
              var pluspack = a_serverInfo.UserLicenses.Values.FirstOrDefault(a => a.Code == 44);

              // Collects one name per product code; when several entries share a code, the first
              // one seen supplies the name. UserLicenses maps each feature to its product code
              // entry.
              foreach (ATProductCode a_productcode in a_serverInfo.UserLicenses.Values)
              {
                if (a_productcodes.ContainsKey(a_productcode.Code))
                {
                  continue;
                }

                a_productcodes.Add(a_productcode.Code, a_productcode.Name);
              }

              var a_featurenames = new Dictionary<string, List<ATFeature>>();

              foreach (var a_produktcode in a_productcodes)
              {
                // A product name that is already a key is skipped, so two codes with the same name
                // yield a single entry.
                if (!a_featurenames.ContainsKey(a_produktcode.Value))
                {
                  // Code 0's features go under the code-44 entry's name together with the code-44
                  // features. Both loops walk UserLicenses.Values in the same order, so the
                  // code-44 entry in the code list carries that same name; when code 0 is reached
                  // first, the later code-44 entry is skipped by the check above. Example:
                  // features A and B under code 0 and C under code 44 named P give P mapped to A,
                  // B and C.
                  if (pluspack != null && a_produktcode.Key == 0)
                  {
                    // adds the features for the plus pack to the products selected in the user license (e.g. softphone)
                    a_featurenames.Add(pluspack.Name,
                      a_serverInfo.UserLicenses
                        .Where(a_x => a_x.Value.Code.Equals(a_produktcode.Key) || a_x.Value.Code.Equals(pluspack.Code)).Select(a_t => a_t.Key)
                        .Where(a_feature => !a_feature.Equals(ATFeature.PluginExtension)).ToList());
                  }
                  else if (!a_featurenames.ContainsKey(a_produktcode.Value))
                  {
                    // Every other product gets the features whose entry has its code, again
                    // without the plugin-extension feature.
                    a_featurenames.Add(a_produktcode.Value,
                      a_serverInfo.UserLicenses
                      .Where(a_x => a_x.Value.Code.Equals(a_produktcode.Key))
                      .Select(a_t => a_t.Key)
                      .Where(a_feature => !a_feature.Equals(ATFeature.PluginExtension)).ToList());
                  }
                }
              }
              // A new dictionary is built on each run, so the reference check in the setter always
              // lets the change notification through.
              SortedUserLicenses = a_featurenames;

              // Other enum values leave Up2Date as it was; a missing expiry date is formatted as
              // an empty string.
              switch (a_serverInfo.Up2DateValidity)
              {
                case Up2DateOptions.Available:
                  Up2Date = string.Format(Resource.ConfigurationInfo_InfoUp2DateAvailable, a_serverInfo.Up2DateValidUntil.HasValue ? a_serverInfo.Up2DateValidUntil.Value.ToShortDateString() : "");
                  break;
                case Up2DateOptions.Expired:
                  Up2Date = string.Format(Resource.ConfigurationInfo_InfoUp2DateExpired, a_serverInfo.Up2DateValidUntil.HasValue ? a_serverInfo.Up2DateValidUntil.Value.ToShortDateString() : "");
                  break;
                case Up2DateOptions.NotAvailable:
                  Up2Date = string.Format(Resource.ConfigurationInfo_InfoUp2DateNotAvailable);
                  break;
              }
            }
          }
        }

        // Set for every client version, from the shortened Version and a fixed service-release
        // text.
        ClientProductVersion = Version + " " + Resource.ConfigurationInfo_ServiceRelease;
        m_isInitialized = true;
      }
      catch (Exception ex)
      {
        // Any failure, including one from the server query, is logged and published on the
        // ErrorMessage token instead of reaching the caller.
        XPConfigLog.Main.ERROR(ex);
        Messenger.Default.Send<Exception>(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)) { Source = MessengerToken.Configuration.ToString() }, MessengerToken.ErrorMessage);
      }
    }
    #endregion

    #region ** commands

    /// <summary>
    /// Gets the show additional info command.
    /// </summary>
    public ICommand ShowAdditionalInfoCommand
    {
      // Created on first read and then reused; the command parameter must be the hosting window.
      get { return m_showAdditionalInfoCommand ?? (m_showAdditionalInfoCommand = new RelayCommand<Window>(ShowAdditionalInfo)); }
    }

    /// <summary>
    /// Gets the cancel command.
    /// </summary>
    public ICommand CancelCommand
    {
      get { return m_cancelCommand ?? (m_cancelCommand = new RelayCommand<Window>(Cancel)); }
    }

    /// <summary>
    /// Zeigt zusätzliche Informationen
    /// </summary>
    /// <param name="a_window">aufrufendes Window</param>
    private void ShowAdditionalInfo(Window a_window)
    {
      try
      {
        // The dialog shares this instance as DataContext, so it shows the values filled in by
        // Initialize, and receives the model instance in Tag.
        var a_dlg = new ConfigurationInfoAdditonalSystemInformation { DataContext = this, Owner = a_window, Tag = XPConfigModel.Instance };
        a_dlg.ShowDialog();
      }
      catch (Exception ex)
      {
        XPConfigLog.Main.ERROR(ex);
        // Unlike the other error reports, this one sets no Source.
        Messenger.Default.Send<Exception>(new Exception(ex.GetDetailedMessage(XPConfigLog.Main)), MessengerToken.ErrorMessage);
      }
    }

    /// <summary>
    /// Converts the ProductVersion to the Model.
    /// </summary>
    /// <param name="a_productVersion">The product Version in a assembly.</param>
    /// <returns></returns>
    private string ParseProductVersion(string a_productVersion)
    {
      Version a_version = new Version(a_productVersion);

      if (a_version.Build == 0 && a_version.Revision == 0)
      {
        return string.Format("{0}.{1}", a_version.Major, a_version.Minor);
      }
      else if (a_version.Build != 0 && a_version.Revision == 0)
      {
        return string.Format("{0}.{1}.{2}", a_version.Major, a_version.Minor, a_version.Build);
      }

      return a_version.ToString();
    }

    /// <summary>
    /// Schließt die Information ab.
    /// </summary>
    private void Cancel(Window a_window)
    {
      // Closes whichever window was passed as command parameter; the view model keeps its state.
      a_window.Close();
    }
    #region ** Felder
    /// <summary>
    /// Backing fields for the properties above; m_isInitialized is the guard checked by Initialize.
    /// </summary>
    private string m_up2Date;
    private int m_clientVersion;
    private bool m_isAdditionalInformationCommandVisible;

    private string m_clientProductVersion;
    private string m_serverProductVersion;
    private string m_hardwareId;
    private string m_systemId;
    private string m_servername;
    private Dictionary<string, List<ATFeature>> m_sortedUserLicenses;
    private bool m_isInitialized;
    #endregion
    #endregion
    /// <summary>
    /// Removes the boolean Configuration handler registered in the constructor before the base
    /// cleanup, so this instance stops answering those messages.
    /// </summary>
    public override void Cleanup()
    {
      Messenger.Default.Unregister<bool>(this, MessengerToken.Configuration);
      base.Cleanup();
      XPConfigLog.Main?.TRACE("CtrlInfoViewModel cleaned up");
    }
  }
}
