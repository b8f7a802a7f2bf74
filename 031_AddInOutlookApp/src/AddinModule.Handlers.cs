/*
 * Handles Outlook events and ribbon actions for the add-in module. Conference appointments added
 * to the calendar are marked and saved, send events are passed on to subscribers, and Outlook's
 * quit shuts down the Commander. The UM buttons are routed to the UM module. The settings dialog
 * needs a connected server; it creates a WPF synchronization context on demand and builds the
 * XPhone model once, reusing it on later calls. Ribbon menu ids decide whether address lookups
 * come from an inspector or from the explorer.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Threading;
using AddinExpress.MSO;
using AddInOutlookApp;
using AddInOutlookApp.Conference;
using AddInOutlookApp.UM;
using AddInOutlookApp.UM.MailItems;
using AddinOutlookApp.CTI;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Connection.UcSingleSignOn;
using CALBEREL.Atlas.TPL;
using CALBEREL.GetUMSettings.Atlas;
using CALBEREL.XPhone.Commander.Api;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.Model;
using CALBEREL.XPhone.Views;

namespace AddinOutlookApp {

  public partial class AddinModule : ADXAddinModule {

    #region Calendar

    private void OlCalendarItems_ItemAdd(object a_item)
    {
      var appointment = a_item as Microsoft.Office.Interop.Outlook.AppointmentItem;
      if (appointment != null)
      {
        // Only plain appointments and ones the user organizes pass. Received meeting requests have
        // other response states (accepted, tentative, declined, not responded) and are left
        // untouched.
        if (appointment.ResponseStatus == Microsoft.Office.Interop.Outlook.OlResponseStatus.olResponseNone
            || appointment.ResponseStatus == Microsoft.Office.Interop.Outlook.OlResponseStatus.olResponseOrganized)
        {
          if (ConferenceHelper.IsConference(appointment))
          {
            ConferenceHelper.SetConferenceValidAndActive(appointment);
            ConferenceHelper.TrySetOriginalEntryId(appointment);
            // Save writes back whatever the two helper calls changed on the item.
            appointment.Save();
          }
        }
      }
    }

    #endregion

    #region Commander Runner



    private void adxOutlookEvents_ItemSend(object a_item, AddinExpress.MSO.ADXOlItemSendEventArgs a_e)
    {
      // Subscribers get the same event args object, so anything they set on it reaches Add-in
      // Express. If there are no subscribers, nothing happens.
      Out_ItemSend?.Invoke(a_item,a_e);
    }
    /// <summary>
    /// This is an async void handler, so an escaping exception would be unobserved. QuitCommander
    /// catches and logs everything itself.
    /// </summary>
    private async void adxOutlookEvents_Quit(object a_sender, EventArgs a_e)
    {
      await QuitCommander().ConfigureAwait(false);
    }

    private void adxOutlookEvents_ExplorerActivate(object sender, object explorer)
    {
      // Only raises a flag; nothing else happens when an explorer activates.
      _explorerActivated = true;
    }

    private async Task QuitCommander()
    {
      try
      {
        // A shutdown request is sent only while the Commander is running; otherwise quitting is a
        // no-op.
        if (CommanderInstance.Instance.IsStarted)
        {
          m_getDependency.GetLogger().INFO(LogPrefix + " - Closing Commander with Outlook");
          await new CommanderApiChannel().UIAutomationAsync(CommanderUIElements.ShutdownServer, null).ContinueWithThreadPool(false);
        }
      }
      catch (Exception ex)
      {
        m_getDependency.GetLogger().ERROR(LogPrefix + "." + MethodBase.GetCurrentMethod().Name + " " + ex);
      }
    }
    private async Task StartCommander()
    {
      try
      {
        if (CommanderInstance.Instance.IsStarted == false)
        {
          m_getDependency.GetLogger().INFO(LogPrefix + " - Starting Commander with Outlook");
          // The channel is built with the auto-start delay from GetAutoStart and asks the
          // Commander to bring its main window forward. Errors are logged, not rethrown.
          await new CommanderApiChannel(GetAutoStart()).UIAutomationAsync(CommanderUIElements.ActivateMainWindow, null)
            .ContinueWithThreadPool(false);
        }
      }
      catch (Exception e)
      {
        m_getDependency.GetLogger().ERROR(LogPrefix + "." + MethodBase.GetCurrentMethod().Name + " " + e);
      }
    }
    /// <summary>
    /// The delay is the constant 30 seconds, so the positive check passes and 30 seconds is
    /// returned. A zero or negative delay would return null instead.
    /// </summary>
    private static TimeSpan? GetAutoStart()
    {
      TimeSpan delay = TimeSpan.FromSeconds(30);
      if (delay > TimeSpan.Zero)
      {
        return delay;
      }
      return null;
    }

    #endregion

    #region  Addin-Menues

    public void CreateXphoneMeeting()
    {
      // The button silently does nothing unless the conference module exists, is initialized and
      // is authenticated.
      if (CurrentInstance.m_conferenceModule != null && CurrentInstance.m_isConferenceModuleInitialized && AddinModule.CurrentInstance.m_conferenceModule.IsAuthenticated())
      {
        CurrentInstance.m_conferenceModule.CalendarExplorerNewConferenceBlankBtn_Click(null, null, true);
      }
    }
    #endregion

    #region  UM

    public void SMS_ToButtonClicked()
    {
      // The UMType argument is the only difference between the SMS and fax handlers.
      UmModule.ShowContextMenu2SelectContactSource.In_Execute(UMType.Sms);
    }
    public void FAX_ToButtonClicked()
    {
      UmModule.ShowContextMenu2SelectContactSource.In_Execute(UMType.Fax);
    }
    public void FAX_OptionButtonClicked()
    {
      Microsoft.Office.Interop.Outlook.Inspector ins = null;
      try
      {
        ins = OutlookApp.ActiveInspector();
        MailItemWrapperFax wrp = null;
        // The callback captures the wrapper. Fax settings are read only when the active inspector
        // holds a fax mail item.
        bool isFaxMail = UmModule.Try_GetMailItemWrapper<MailItemWrapperFax>(ins, x => wrp = x); if (isFaxMail) UmModule.GetFaxSettingsFromOlForm.In_Execute(wrp);
      }
      finally
      {
        // Runs even if reading the settings throws, so the inspector's COM reference is always
        // released.
        ReleaseComObjectSafe.Execute(ins);
      }
    }

    #endregion

    #region hndlrs

    private void RibbonDialogBoxLauncherShowSettings_OnAction(object a_sender, IRibbonControl a_control, bool a_pressed)
    {
      ShowSettings();
    }

    internal void ShowSettings()
    {
      try
      {
        // With no connector or a connector that is not connected, the user sees an error box, the
        // same text is logged, and nothing else runs.
        if (ClientConnection.ClientConnector == null || ClientConnection.ClientConnector.State != ATConnectionState.Connected)
        {
          MessageBox.Show($"{AddInOutlookApp.ResX.Err_User_NoServerConnection} {AddInOutlookApp.ResX.Err_Technical_NoServerConnection1}", "", MessageBoxButtons.OK, MessageBoxIcon.Error);
          m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {AddInOutlookApp.ResX.Err_User_NoServerConnection} {AddInOutlookApp.ResX.Err_Technical_NoServerConnection1}");
          return;
        }

        // The code treats a synchronization context as required for the model work. If the calling
        // thread has none, a WPF dispatcher context is installed first.
        if (!ExistsSyncContect())
        {
          CreateWpfSyncContext();
        }


        UseXPhoneModelSynced(async () =>
        {


          // The model is created and started only on the first call; later calls reuse the stored
          // instance.
          if (m_xphoneModel == null)
          {
            m_getDependency.GetLogger().INFO("ActionToUseModel creates the Model. ManagedThreadId: '{0}' - Exists SynchronizationContext: '{1}'",
              new object[] { Thread.CurrentThread.ManagedThreadId, ExistsSyncContect() });

            m_xphoneModel = new XPhoneClient(ClientConnection.ClientConnector.Unity, XPComponentType.Sync2OutlookApp, XPComponentFlags.NotifyErrors | XPComponentFlags.AllowDroppedCalls, null);
            await m_xphoneModel.StartAsync();

            m_getDependency.GetLogger().INFO("ActionToUseModel Model created. ManagedThreadId: '{0}' - Exists SynchronizationContext: '{1}'",
              new object[] { Thread.CurrentThread.ManagedThreadId, ExistsSyncContect() });
          }

          m_getDependency.GetLogger().INFO("Create ConfigurationDlg object in the context from ManagedThreadId: '{0}' - Exists SynchronizationContext: '{1}'",
            new object[] { Thread.CurrentThread.ManagedThreadId, ExistsSyncContect() });

          var configuration = new ConfigurationDialog(m_xphoneModel) { Logger = m_getDependency.GetLogger() };

          m_getDependency.GetLogger().INFO("Create ConfigurationDlg object created successfully. ManagedThreadId: '{0}' - Exists SynchronizationContext: '{1}'",
            new object[] { Thread.CurrentThread.ManagedThreadId, ExistsSyncContect() });

          // Dispatcher.Invoke runs the modal dialog on the dialog's own dispatcher thread and
          // blocks until it returns.
          configuration.Dispatcher.Invoke(new Action(() =>
          {
            m_getDependency.GetLogger().INFO("Show ConfigurationDlg in the context from ManagedThreadId: '{0}' - Exists SynchronizationContext: '{1}'",
              new object[] { Thread.CurrentThread.ManagedThreadId, ExistsSyncContect() });

            // The add-in's pages (application, e-mail, general, phone) and the headset (audio) page.
            configuration.ShowDialog(ConfigurationOption.Outlook | ConfigurationOption.Audio, IntPtr.Zero);
          }));

          // Checked after the dialog closes. A model that failed to start only produces a warning
          // and stays in the field. Because it is not null, later calls will not recreate it.
          if (m_xphoneModel.IsStarted==false)
          {
            m_getDependency.GetLogger().WARNING("Model was not started");
          }
        });
      }
      catch (Exception ex)
      {
        m_getDependency.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
      }
    }
    private bool ExistsSyncContect()
    {
      return SynchronizationContext.Current != null;
    }

    private void CreateWpfSyncContext()
    {
      m_getDependency.GetLogger().INFO("Required SynchronizationContext from UI-Thread is missing. Create and use a WPF DispatcherSynchronizationContext. ManagedThreadId: '{0}'", new object[] { Thread.CurrentThread.ManagedThreadId });

      // The context applies to the current thread only and remains set. Later calls on this thread
      // see ExistsSyncContect return true and skip creating it.
      SynchronizationContext.SetSynchronizationContext(new DispatcherSynchronizationContext());

      m_getDependency.GetLogger().INFO("WPF DispatcherSynchronizationContext created manually. ManagedThreadId: '{0}' - Exists SynchronizationContext: '{1}'",
        new object[] { Thread.CurrentThread.ManagedThreadId, ExistsSyncContect() });
    }
    #endregion

    #region Implementations



    /// <summary>
    /// Logs the parameter and returns a result made from it. If anything throws, the error is
    /// logged and null is returned.
    /// </summary>
    private ATUcSingleSignOnMethodResult FlushLog(ATUcSingleSignOnMethodParam a_atUcSingleSignOnMethodParam)
    {
      try
      {
        m_getDependency.GetLogger().INFO($"UcSsoLogin: FlushLog: {a_atUcSingleSignOnMethodParam}");
        return ATUcSingleSignOnMethodResult.Create(a_atUcSingleSignOnMethodParam);
      }
      catch (Exception e)
      {
        m_getDependency.GetLogger().ERROR(LogPrefix + "." + MethodBase.GetCurrentMethod().Name + " " + e);
      }

      return null;
    }

    /// <summary>
    /// The UI counts as initialized once the control-id map has been assigned.
    /// </summary>
    private bool UiInitialized { get { return _controlIDs_2_ctrls != null; } }

    /// <summary>
    /// Each call replaces all five builders. They share the module's components, and the
    /// search-button and phone-number builders also take the image list.
    /// </summary>
    internal void BuildCtiMenues()
    {
      _build_MenueItem_With_SearchBtn = new CTI.MenueItemBuilder.BuildMenueItemWithSearchButton(components, m_imageList);
      _build_Menue_Seperator = new CTI.MenueItemBuilder.BuildMenueSeperator(components);
      _build_MenueItem_NoData = new CTI.MenueItemBuilder.BuildMenueItemNoData(components);
      _build_MenueItem_With_Name = new CTI.MenueItemBuilder.BuildMenueItemWithName(components);
      _build_MenueItems_With_PhoneNumbers = new CTI.MenueItemBuilder.BuildMenueItemsWithPhoneNumbers(components, m_imageList);
    }

    #endregion

    #region  CTI Hlpr
    internal GetAddressEntriesRequestSource Get_Rbn_Menue_Source(object a_sender)
    {
      // Explorer is the default. A sender whose id matches one of the eight inspector dial menus,
      // for example the compose menu, switches the result to Inspector. A sender that is not an
      // ADXRibbonMenu makes the cast throw.
      var contextSource = GetAddressEntriesRequestSource.Explorer;
      if    ( ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_appointment.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_compose.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_contact.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_journal.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_meeting_read.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_meeting_send.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_read.Id
           || ((ADXRibbonMenu)a_sender).Id == adxRbnMenu_insp_dial_task.Id
           )
      {
        contextSource = GetAddressEntriesRequestSource.Inspector;
      }
      m_getDependency.GetLogger().INFO($"{LogPrefix}.GetSource returns: '{contextSource}'");
      return contextSource;
    }

    #endregion
  }
}
