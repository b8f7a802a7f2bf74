/*
 * Keeps one user's client configuration as settings sections: local ones that live only in the
 * per-user config file, and server ones fetched over the config-manager contract and cached in
 * that file. Init builds a lower-case key from user and server, then creates, reloads and upgrades
 * every section; in online mode it also builds the server wrapper and an event queue, and Start
 * must follow it. Reconnects and server pushes feed the queue, which merges section flags and
 * calls GetConfigurationFromServer. Arrived pairs are split by prefix into new sections, then
 * compared, saved, swapped in and mirrored to the registry.
 */
using CALBEREL.Atlas.ClientConfig.Wcf;
using CALBEREL.Atlas.Connection;
using CALBEREL.Atlas.Events;
using CALBEREL.Atlas.License;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Template;
using Unity;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Management;
using System.Threading.Tasks;

namespace CALBEREL.Atlas.ClientConfig
{
  /// <summary>
  /// Diese Klasse ist eigentlich ein objektorientierter Ersatz für XPhone50.ini (=CCUSession), sie stellt aber auch
  /// verschiedene Einstellungen zur Verfügung, die früher in der Registry gespeichert wurden (User.app2, Lizenzinfos, Anordnung der Seiten in der UI, Anzeigemodes von Statistiken, etc.)
  ///
  /// Für jeden anderen User (normal oder scoped) existiert ein eigene Instanz von CCUserSettings
  ///
  /// 1) Die Client-Configuration wird komplett vom Server geladen und je nach Server-Sektion differenziert (Workplace / License / MasterData / ClientData / Fax / SMS / Voicemail / UMS / ContactList / ...)
  ///   - Workplace wird bei jedem Connect und bei entsprechender Änderung über das Push vom Server geladen
  ///   - License wird bei jedem Connect und bei entsprechender Änderung über das Push vom Server geladen
  /// 2) Die UI-Configuration (Toolbar, Fensterposition/-größe, etc.) wird lediglich lokal gespeichert (und nie vom Server geladen, auch nicht mehr für Migrations-Cases)
  /// </summary>
  public class CCUserSettings : ATPropertyChangedBase, IDisposable, ICCConfigManagerCallbackContract
  {
    #region Fields (from CONFIG-File)

    #region CONFIG-File: Workplace

    /// <summary>
    /// Workplace-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionWorkplace Workplace
    {
      // The getter and setter go through the base class's AutoGet/AutoSet storage. The setter is
      // private, so only CreateSections (at Init or after a user/server change) and ReplaceSection
      // (after server data arrives) ever swap the instance. Readers holding an old reference keep
      // seeing the old section object after a swap.
      get { return AutoGet<CCServerSectionWorkplace>(); }
      private set { AutoSet(value); }
    }

    /// <summary>
    /// Static descriptor for the Workplace property, created once per type from a lambda over the
    /// property. The Workplace section is the one ServerSettingsArrived always saves and replaces,
    /// even when it equals the current one, and WriteToRegistry reads its four integration types
    /// and its feature list.
    /// </summary>
    public static readonly ATPropertyInfo WorkplaceProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.Workplace, true, false);
    #endregion

    #region CONFIG-File: License

    /// <summary>
    /// License-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionLicense License
    {
      // The License section is saved and replaced on every arrival, as Workplace is, whether its
      // content changed or not. Fetching it or Workplace from the server also triggers the
      // external client-license check.
      get { return AutoGet<CCServerSectionLicense>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo LicenseProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.License, true, false);
    #endregion

    #region CONFIG-File: MasterData

    /// <summary>
    /// MasterData-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionMasterData MasterData
    {
      // WriteToRegistry reads MasterData.Language after each server update, so the section must be
      // replaced before that call, which is the order ServerSettingsArrived keeps.
      get { return AutoGet<CCServerSectionMasterData>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo MasterDataProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.MasterData, true, false);
    #endregion

    #region CONFIG-File: ClientData

    /// <summary>
    /// ClientData-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionClientData ClientData
    {
      get { return AutoGet<CCServerSectionClientData>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo ClientDataProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.ClientData, true, false);
    #endregion

    #region CONFIG-File: Fax

    /// <summary>
    /// Fax-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionFax Fax
    {
      // Server keys with the prefix "fax/" land in this section. The rest of the key, after the
      // prefix, becomes the key in the section's cache.
      get { return AutoGet<CCServerSectionFax>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo FaxProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.Fax, true, false);
    #endregion

    #region CONFIG-File: Sms

    /// <summary>
    /// Sms-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionSms Sms
    {
      get { return AutoGet<CCServerSectionSms>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo SmsProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.Sms, true, false);
    #endregion

    #region CONFIG-File: Voicemail

    /// <summary>
    /// Voicemail-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionVoicemail Voicemail
    {
      get { return AutoGet<CCServerSectionVoicemail>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo VoicemailProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.Voicemail, true, false);
    #endregion

    #region CONFIG-File: Ums

    /// <summary>
    /// Ums-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionUms Ums
    {
      // Filled from server keys starting with "ums/", and only replaced when IsSectionChanged
      // reports a difference from the current instance.
      get { return AutoGet<CCServerSectionUms>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo UmsProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.Ums, true, false);
    #endregion

    #region CONFIG-File: ContactList

    /// <summary>
    /// ContactList-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionContactList ContactList
    {
      // Server keys with the prefix "cl/" go here. This prefix does not clash with
      // "commonServer/", because the slash directly follows "cl".
      get { return AutoGet<CCServerSectionContactList>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo ContactListProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.ContactList, true, false);
    #endregion

    #region CONFIG-File: CommonServer

    /// <summary>
    /// CommonServer-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionCommonServer CommonServer
    {
      // Filled from keys starting with "commonServer/", the only multi-letter prefix that
      // GetNewSectionByKey checks.
      get { return AutoGet<CCServerSectionCommonServer>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo CommonServerProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.CommonServer, true, false);
    #endregion

    #region CONFIG-File: ClientTemplate

    /// <summary>
    /// ClientTemplate-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionClientTemplate ClientTemplate
    {
      // Used beyond plain storage: TrySetCommanderAutoStartValue reads VersionServer and
      // CommanderAutoStart from it, and WriteToRegistry reads the "VMP.CapiController" value from
      // it. A zero VersionServer keeps the auto-start write from happening.
      get { return AutoGet<CCServerSectionClientTemplate>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo ClientTemplateProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.ClientTemplate, true, false);
    #endregion

    #region CONFIG-File: TelephonyTemplate

    /// <summary>
    /// TelephonyTemplate-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionTelephonyTemplate TelephonyTemplate
    {
      get { return AutoGet<CCServerSectionTelephonyTemplate>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo TelephonyTemplateProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.TelephonyTemplate, true, false);
    #endregion

    #region CONFIG-File: IMTemplate

    /// <summary>
    /// IMTemplate-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionIMTemplate IMTemplate
    {
      get { return AutoGet<CCServerSectionIMTemplate>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo IMTemplateProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.IMTemplate, true, false);
    #endregion

    #region CONFIG-File: CollaborationTemplate

    /// <summary>
    /// CollaborationTemplate-Informationen vom Server
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCServerSectionCollaborationTemplate CollaborationTemplate
    {
      get { return AutoGet<CCServerSectionCollaborationTemplate>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo CollaborationTemplateProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.CollaborationTemplate, true, false);
    #endregion

    #region CONFIG-File: AppDataLocal

    /// <summary>
    /// Local section with no server prefix in GetNewSectionByKey, so server data never replaces it.
    /// It is still created, reloaded and upgraded together with the server sections.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCSectionAppDataLocal AppDataLocal
    {
      get { return AutoGet<CCSectionAppDataLocal>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo AppDataLocalProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.AppDataLocal, true, false);
    #endregion

    #region CONFIG-File: AppDataRoaming

    /// <summary>
    /// Holds the ClientId that TrySetLocalClientId fills with a new Guid when the stored one is
    /// empty. The write is committed through a snapshot, not by setting the property directly.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCSectionAppDataRoaming AppDataRoaming
    {
      get { return AutoGet<CCSectionAppDataRoaming>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo AppDataRoamingProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.AppDataRoaming, true, false);
    #endregion

    #region CONFIG-File: AppDataSoftphone

    /// <summary>
    /// Local section created with the same settings key as all others. It is swapped only by a new
    /// Init, a user/server change, or a caller passing one to ReplaceSection.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCSectionAppDataSoftphone AppDataSoftphone
    {
      get { return AutoGet<CCSectionAppDataSoftphone>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo AppDataSoftphoneProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.AppDataSoftphone, true, false);
    #endregion

    /// <summary>
    /// Local section like AppDataLocal. It takes part in reload, upgrade and cache-change
    /// notification in the fixed order used by every bulk method.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCSectionJournalAppDataLocal JournalAppDataLocal
    {
      get { return AutoGet<CCSectionJournalAppDataLocal>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo JournalAppDataLocalProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.JournalAppDataLocal, true, false);

    [ATSupportPropertyChanged(true)]
    public CCSectionIntegrationAppDataLocal IntegrationAppDataLocal
    {
      get { return AutoGet<CCSectionIntegrationAppDataLocal>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo IntegrationAppDataLocalProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.IntegrationAppDataLocal, true, false);

    [ATSupportPropertyChanged(true)]
    public CCSectionContactListAppDataLocal ContactListAppDataLocal
    {
      get { return AutoGet<CCSectionContactListAppDataLocal>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo ContactListAppDataLocalProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.ContactListAppDataLocal, true, false);

    #region CONFIG-File: ReminderAppDataLocal

    /// <summary>
    /// Local section. The bulk methods always touch the local sections first and the server
    /// sections after, and ReminderAppDataLocal is seventh in that order.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public CCSectionReminderAppDataLocal ReminderAppDataLocal
    {
      get { return AutoGet<CCSectionReminderAppDataLocal>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo ReminderAppDataLocalProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.ReminderAppDataLocal, true, false);

    [ATSupportPropertyChanged(true)]
    public CCSectionAppointmentAppDataLocal AppointmentAppDataLocal
    {
      get { return AutoGet<CCSectionAppointmentAppDataLocal>(); }
      private set { AutoSet(value); }
    }

    public static readonly ATPropertyInfo AppointmentAppDataLocalProperty = ATPropertyInfo.Create<CCUserSettings>(c => c.AppointmentAppDataLocal, true, false);

    /// <summary>
    /// Wird benötigt um die 6 Connect-Request die kurz nach Connecting rauskommen zu unterdrücken
    /// </summary>
    private bool _commanderAutoStartValueWasSet; 
    #endregion

    #endregion

    #region Properties
    /// <summary>
    /// Null until Init runs with the Online flag. Dispose unhooks its connect events and disposes
    /// it, and Init disposes any earlier wrapper before creating a new one.
    /// </summary>
    internal ATContractWrapper<ICCConfigManagerContract> ServerAccess { get; set; }
    // Only for whole server configuration:
    private ATEventQueue<CCServerSectionType> EventQueue { get; set; }
    /// <summary>
    /// Held while UserId, ServerId and SettingsKey change together with the section rebuild. It is
    /// also held while Start hooks events and while GetConfigurationFromServer snapshots the key.
    /// </summary>
    internal readonly object SyncUserSettings = new object();
    /// <summary>
    /// Diese INSTANZ greift auf das CONFIG-File von soll zugegriffen werden -> Synchronized ist notwendig, gilt aber für alle Sektionen
    /// </summary>
    internal static readonly object SyncConfigFileAccess = new object();

    /// <summary>
    /// Zeitspanne in der EVENTs in der Queue zusammengefasst werden bevor sie an den Handler gesendet werden.
    /// </summary>
    internal const int m_queueCollectionTimeMin = 3000;

    /// <summary>
    /// Set once per Init and read by nearly every later branch: online or offline, sync or async,
    /// file storage or server-only, registry writes, and the commander-only auto-start.
    /// </summary>
    internal InitFlag Flags { get; set; }
    public string UserId { get; private set; }

    public string ServerId { get; private set; }
    /// <summary>
    /// Built by BuildSettingsKey. It is passed to every section created by CreateSections, and
    /// saved server sections are stamped with the key captured when their request started.
    /// </summary>
    public string SettingsKey { get; private set; }

    /// <summary>
    /// Externe Funktion (CTI-Module) zur Prüfung der Berechtigungen der team-funktionen der Teams-Erweiterung.
    /// </summary>
    public Action ActionCheckClientLicense { get; set; }

    /// <summary>
    /// Externe Funktion (Xphone Client) zur Aktualisierung der workplace UI.
    /// </summary>
    public Action ActionCheckWorkplaceConfig { get; set; }

    /// <summary>
    /// Trace Ausgabe für die Server-Events
    /// </summary>
    internal static readonly IATLog CltLog;
    #endregion

    #region C'tor + Public Methods

    /// <summary>
    /// Parameterloser C'tor
    /// </summary>
    public CCUserSettings()
    {
      // Leaves the instance empty: no sections, no server access and the None flag. Any section
      // property is null until Init has run, so members that dereference them fail before that.
      ActionCheckClientLicense = null;
      ActionCheckWorkplaceConfig = null;

      Flags = InitFlag.None;
      this.ServerAccess = null;
      this.EventQueue = null;
      this.UserId = string.Empty;
      this.ServerId = string.Empty;
      this.SettingsKey = string.Empty;
    }

    /// <summary>
    /// Creates a log shared by every instance, so traces from several users go to the same category
    /// and each line carries the settings key to tell them apart.
    /// </summary>
    static CCUserSettings()
    {
      // Trace
      CltLog = ATLogFactory.GetOrCreateSharedLog("ClientConfig",
                       "ClientConfig.LogCategory.Client",
                       "ClientConfig.LogCategory.Client",
                       ATLogLevelCategory.Application);
    }

    /// <summary>
    /// Standard dispose pattern: the managed path runs once, and the finalizer call is suppressed
    /// because the instance defines no finalizer body of its own here.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Set at the start of Dispose so a second call does nothing. Init clears it again after its
    /// own Dispose call so the instance can be disposed later.
    /// </summary>
    bool m_disposed;
    /// <summary>
    /// Each resource is released in its own try, so a failure with the queue still lets the server
    /// wrapper be released. Handlers are unhooked only on the managed path, and both references are
    /// nulled so ToString and later checks treat them as gone.
    /// </summary>
    protected virtual void Dispose(bool a_disposing)
    {
      if (m_disposed == false)
      {
        m_disposed = true;
        try
        {
          if (this.EventQueue != null)
          {
            if (a_disposing)
            {
              // Unhook before disposing so a dequeue that fires during teardown cannot call back
              // into GetConfigurationFromServer on a half-released instance.
              this.EventQueue.OnDequeueEvents -= this.EventQueue_OnDequeueEvents;
            }
            ATCSServices.SafeDispose(this.EventQueue, a_disposing);
            this.EventQueue = null;
          }
        }
        catch
        {
          // do nothing but prevent exception breaking the Dispose
        }

        try
        {
          if (this.ServerAccess != null)
          {
            if (a_disposing)
            {
              this.ServerAccess.OnConnected -= this.ServerAccess_OnConnected;
              this.ServerAccess.OnDisconnected -= this.ServerAccess_OnDisconnected;
            }
            ATCSServices.SafeDispose(this.ServerAccess, a_disposing);
            this.ServerAccess = null;
          }
        }
        catch
        {
          // do nothing but prevent exception breaking the Dispose
        }
      }
    }


    /// <summary>
    /// Initialisiert das Setting-Objekt anhand von User, Server
    /// </summary>
    /// <param name="aUnityContainer"></param>
    public void Init(IUnityContainer aUnityContainer, CCUserSettings.InitFlag aFlag = InitFlag.Commander)
    {
      // Validation, key building and section setup all sit in one try. Any failure, argument
      // errors included, is logged and rethrown as CCException with the inner exception kept.
      try
      {
        if (aUnityContainer == null)
        {
          throw new ArgumentNullException(nameof(aUnityContainer));
        }
        // InitFlag.None is rejected outright. Other values without Online or Offline pass both
        // checks below and set up sections with no server access.
        if (aFlag == InitFlag.None)
        {
          throw new ArgumentException("InitFlag.None", nameof(aFlag));
        }

        var stopWatch = new Stopwatch();
        stopWatch.Start();

        string userId, serverId;
        // Fails only when the connection-state object cannot be resolved or read. Empty user or
        // server names still pass and give an empty or server-less key.
        if (!this.TryGetUserAndServer(aUnityContainer, out userId, out serverId))
        {
          throw new Exception("Could not get user/serverInfo from unityContainer");
        }

        CltLog.TRACE("Initialize: User {0}, server {1}, flags {2}", userId, serverId, aFlag.ToString());

        // Online needs at least one of Synchronous or Asynchronous. If both are set, Start takes
        // the Synchronous branch, because it tests that flag first.
        if (aFlag.HasFlag(InitFlag.Online))
        {
          if (!aFlag.HasFlag(InitFlag.Asynchronous) && !aFlag.HasFlag(InitFlag.Synchronous))
          {
            throw new ArgumentOutOfRangeException(nameof(aFlag));
          }

          // The config-file path traces only matter when sections are stored locally, so
          // server-only clients skip them. Each lookup has its own catch, so a failure is only
          // logged.
          if (!aFlag.HasFlag(InitFlag.SaveOnlyOnServer))
          {
            // 25.11.2014 - Grund des Hinweises
            // Crash eines Kunden
            // Hinweis, um herauszufinden, welche USER.CONFIG verwandt wird.
            // Bzw. wo der Pfad auf dem angegebenen Rechner ist und ob alle bechtigt sind.

            // Open Local/Roaming User.Config
            try
            {
              var config1 = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoamingAndLocal);
              CltLog.TRACE("Path of 'PerUserRoamingAndLocal' user.config: {0}", config1.FilePath);
            }
            catch (Exception ex)
            {
              CltLog.TRACE("Cannnot get path of 'PerUserRoamingAndLocal' user.config: {0}", ex.Message);
            }

            // Open Roaming User.Config
            try
            {
              var config2 = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.PerUserRoaming);
              CltLog.TRACE("Path of 'PerUserRoaming' user.config: {0}", config2.FilePath);
            }
            catch (Exception ex)
            {
              CltLog.TRACE("Cannnot get path of 'PerUserRoaming' user.config: {0}", ex.Message);
            }

            if (CltLog.IsLogEnabled(ATLogLevel.DebugHigh))
            {
              // The WMI queries run on a pool thread so Init does not wait for them. The result is
              // only traced, and only at the DebugHigh level.
              Task.Run(() =>
              {
                var systemInfo = GetSystemInfoLogText();
                CltLog.TRACE("{0}", systemInfo);
              });
            }
          }
        }
        else if (aFlag.HasFlag(InitFlag.Offline))
        {
          // Offline must stand alone. For example Offline | WriteToRegistry (0x21) throws, while
          // plain Offline (0x01) passes.
          if (aFlag != InitFlag.Offline)
          {
            throw new ArgumentOutOfRangeException(nameof(aFlag));
          }
        }

        // Identity change and section rebuild happen under SyncUserSettings inside
        // SuspendPropertyChanged, the same pairing HandleOnConnected uses when the key changes.
        using (this.SuspendPropertyChanged())
        {
          lock (this.SyncUserSettings)
          {
            this.UserId = userId;
            this.ServerId = serverId;
            this.SettingsKey = BuildSettingsKey(userId, serverId);

            // Releases the queue and server wrapper of an earlier Init on this instance. Clearing
            // m_disposed afterwards re-arms the later Dispose.
            this.Dispose(true);
            m_disposed = false;

            this.Flags = aFlag;
            // Order matters. Sections must exist before they reload from the file, upgrades run on
            // the reloaded values, and the client id is checked last so it reflects the file's
            // ClientId.
            this.CreateSections(this.SettingsKey);
            this.ReloadSectionsFromConfigFile();
            this.LocalUpgradeSections();

            this.TrySetLocalClientId();

            if (this.Flags.HasFlag(InitFlag.Online))
            {
              // Passes this instance as callback target, so server pushes arrive in
              // OnSectionChanged through ICCConfigManagerCallbackContract.
              this.ServerAccess = ATContractWrapper<ICCConfigManagerContract, ICCConfigManagerCallbackContract>.Create(aUnityContainer, this);

              // Starts with the base collection time of 3000 ms. OnSectionChanged raises it per
              // push by the server-given delay.
              this.EventQueue = new ATEventQueue<CCServerSectionType>()
              {
                EventCollectionTime = m_queueCollectionTimeMin
              };
              this.EventQueue.OnDequeueEvents += this.EventQueue_OnDequeueEvents;
            }
          }
        }


        // Trace
        CltLog.TRACE("Initialize succeeded! Key {0}, flags {1}, elapsed {2} ms", this.SettingsKey, aFlag.ToString(), stopWatch.ElapsedMilliseconds);
        stopWatch.Stop();
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);

        // Callers see a single exception type for every Init failure. The original cause stays
        // available as the inner exception.
        throw new CCException(ResX.Ids_CannotReadConfigObj, ex);
      }
    }

    /// <summary>
    /// Startet die WCF-Abfrage der Settings,
    /// des WCF-Handlers für die Client-Settings,
    /// Subscribed auf die Push-Events
    /// </summary>
    public void Start()
    {
      // Requires a prior Init: with Online set, ServerAccess and EventQueue are dereferenced
      // unguarded. Failures are logged and rethrown as CCException, as in Init.
      try
      {
        // Trace
        CltLog.TRACE("Start: Key {0}, flags {1}", this.SettingsKey, this.Flags.ToString());

        lock (this.SyncUserSettings)
        {
          if (this.Flags.HasFlag(InitFlag.Online))
          {
            // Hooked under the lock. Start is not guarded against running twice, so a second call
            // adds the handlers a second time.
            this.ServerAccess.OnConnected += this.ServerAccess_OnConnected;
            this.ServerAccess.OnDisconnected += this.ServerAccess_OnDisconnected;
          }
        }

        // wurde das XProda bereits gestartet
        if (this.Flags.HasFlag(InitFlag.Online) && this.ServerAccess.IsConnected)
        {
          // Passes false because the lines below do the initial load themselves, either directly
          // or through the queue. It only checks whether user or server changed since Init.
          this.HandleOnConnected(false);

          if (this.Flags.HasFlag(InitFlag.Synchronous))
          {
            // Fetches on the caller's thread with aThrowException false, so a failed fetch is
            // logged and Start still reports success.
            this.GetConfigurationFromServer(CCServerSectionType.AllWithCheckClientLicense, false);
          }
          else if (this.Flags.HasFlag(InitFlag.Asynchronous))
          {
            // Hands the full load to the queue, so it runs after the collection time on the
            // queue's dequeue callback rather than inside Start.
            this.EventQueue.Enqueue(CCServerSectionType.AllWithCheckClientLicense);
          }
        }

        // Trace
        CltLog.TRACE("Start succeeded! Key {0}, flags {1}", this.SettingsKey, this.Flags.ToString());
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);

        throw new CCException(ResX.Ids_CannotReadConfigObj, ex);
      }
    }
    #endregion

    #region Methods

    /// <summary>
    /// Erzeugt einen key/string für das der Connect-Informationen
    /// </summary>
    /// <param name="aUnityContainer"></param>
    /// <returns></returns>
    private bool TryGetUserAndServer(IUnityContainer aUnityContainer, out string aUserId, out string aServerId)
    {
      // Overload used by Init, reading from the container's connection state. Returns true
      // whenever that state resolves, even with empty names. Any exception, such as a failed
      // Resolve, is logged and gives false with both outputs empty.
      var retval = false;
      aUserId = string.Empty;
      aServerId = string.Empty;

      try
      {
        var current = aUnityContainer.Resolve<IATClientConnectionStateInfo>();
        if (current != null)
        {
          if (!string.IsNullOrEmpty(current.UserInfo.UcUsername))
          {
            aUserId = current.UserInfo.UcUsername;
          }
          if (!string.IsNullOrEmpty(current.ServerInfo.ServerAddress))
          {
            aServerId = current.ServerInfo.ServerAddress;
          }
          retval = true;
        }
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);

        retval = false;
      }

      return retval;
    }

    /// <summary>
    /// Erzeugt einen Key/String für das der Connect-Informationen
    /// </summary>
    /// <returns></returns>
    private bool TryGetUserAndServer(out string aUserId, out string aServerId)
    {
      // Overload used after a connect, reading from ServerAccess. It returns false without error
      // while ServerAccess or its UserInfo is null, and HandleOnConnected then throws.
      var retval = false;
      aUserId = string.Empty;
      aServerId = string.Empty;

      try
      {
        if (this.ServerAccess != null && this.ServerAccess.UserInfo != null)
        {
          if (!string.IsNullOrEmpty(this.ServerAccess.UserInfo.UcUsername))
          {
            aUserId = this.ServerAccess.UserInfo.UcUsername;
          }
          if (!string.IsNullOrEmpty(this.ServerAccess.ServerInfo.ServerAddress))
          {
            aServerId = this.ServerAccess.ServerInfo.ServerAddress;
          }
          retval = true;
        }
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);

        retval = false;
      }

      return retval;
    }

    /// <summary>
    /// Erzeugt einen key/string für das der Connect-Informationen
    /// </summary>
    private string BuildSettingsKey(string aUserId, string aServerId)
    {
      // Null inputs count as empty. Example: "User1" and "Srv.Example" give "user1[srv.example]",
      // and "User1" with an empty server gives just "user1".
      if (aUserId == null)
      {
        aUserId = String.Empty;
      }
      if (aServerId == null)
      {
        aServerId = String.Empty;
      }

      // Username/UserSettings immer in Kleinbuchstaben
      // ansonsten haengt es z.B. in CCWebApi von zufaellig gepoolten Instanzen ab ob ein Username mit Inhalt gefunden wird,
      // wenn mal gross, mal klein geschrieben wird
      var retval = aUserId.ToLower();

      if (aServerId.Length > 0)
      {
        // auch hier lowercase
        retval = retval + "[" + aServerId.ToLower() + "]";
      }

      return retval;
    }

    /// <summary>
    /// Erzeugt die Sektionen aus dem Key
    /// </summary>
    private void CreateSections(string aSettingsKey)
    {
      // Trace
      CltLog.TRACE("Create sections for {0}", aSettingsKey);

      try
      {
        // Every section is created under the static file lock, since its constructor is handed the
        // key and this owner. SettingsBase.Synchronized marks the section as synchronized and
        // returns it, so the cast back to the concrete type holds.
        lock (SyncConfigFileAccess)
        {
          // local sections
          this.AppDataLocal = (CCSectionAppDataLocal)SettingsBase.Synchronized(new CCSectionAppDataLocal(aSettingsKey, this));
          this.AppDataRoaming = (CCSectionAppDataRoaming)SettingsBase.Synchronized(new CCSectionAppDataRoaming(aSettingsKey, this));
          this.AppDataSoftphone = (CCSectionAppDataSoftphone)SettingsBase.Synchronized(new CCSectionAppDataSoftphone(aSettingsKey, this));
          this.JournalAppDataLocal = (CCSectionJournalAppDataLocal)SettingsBase.Synchronized(new CCSectionJournalAppDataLocal(aSettingsKey, this));
          this.IntegrationAppDataLocal = (CCSectionIntegrationAppDataLocal)SettingsBase.Synchronized(new CCSectionIntegrationAppDataLocal(aSettingsKey, this));
          this.ContactListAppDataLocal = (CCSectionContactListAppDataLocal)SettingsBase.Synchronized(new CCSectionContactListAppDataLocal(aSettingsKey, this));
          this.ReminderAppDataLocal = (CCSectionReminderAppDataLocal)SettingsBase.Synchronized(new CCSectionReminderAppDataLocal(aSettingsKey, this));
          this.AppointmentAppDataLocal = (CCSectionAppointmentAppDataLocal)SettingsBase.Synchronized(new CCSectionAppointmentAppDataLocal(aSettingsKey, this));

          // server sections
          this.Workplace = (CCServerSectionWorkplace)SettingsBase.Synchronized(new CCServerSectionWorkplace(aSettingsKey, this));
          this.License = (CCServerSectionLicense)SettingsBase.Synchronized(new CCServerSectionLicense(aSettingsKey, this));
          this.MasterData = (CCServerSectionMasterData)SettingsBase.Synchronized(new CCServerSectionMasterData(aSettingsKey, this));
          this.ClientData = (CCServerSectionClientData)SettingsBase.Synchronized(new CCServerSectionClientData(aSettingsKey, this));
          this.Fax = (CCServerSectionFax)SettingsBase.Synchronized(new CCServerSectionFax(aSettingsKey, this));
          this.Sms = (CCServerSectionSms)SettingsBase.Synchronized(new CCServerSectionSms(aSettingsKey, this));
          this.Voicemail = (CCServerSectionVoicemail)SettingsBase.Synchronized(new CCServerSectionVoicemail(aSettingsKey, this));
          this.Ums = (CCServerSectionUms)SettingsBase.Synchronized(new CCServerSectionUms(aSettingsKey, this));
          this.ContactList = (CCServerSectionContactList)SettingsBase.Synchronized(new CCServerSectionContactList(aSettingsKey, this));
          this.CommonServer = (CCServerSectionCommonServer)SettingsBase.Synchronized(new CCServerSectionCommonServer(aSettingsKey, this));
          this.ClientTemplate = (CCServerSectionClientTemplate)SettingsBase.Synchronized(new CCServerSectionClientTemplate(aSettingsKey, this));
          this.TelephonyTemplate = (CCServerSectionTelephonyTemplate)SettingsBase.Synchronized(new CCServerSectionTelephonyTemplate(aSettingsKey, this));
          this.IMTemplate = (CCServerSectionIMTemplate)SettingsBase.Synchronized(new CCServerSectionIMTemplate(aSettingsKey, this));
          this.CollaborationTemplate = (CCServerSectionCollaborationTemplate)SettingsBase.Synchronized(new CCServerSectionCollaborationTemplate(aSettingsKey, this));
        }
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR("CreateSections. Exception {0}", ex);

        // Rethrows after logging, so Init or HandleOnConnected fails instead of leaving some
        // section properties pointing at the old key.
        throw;
      }
    }

    /// <summary>
    /// liest die Sektionen neu vom CONFIG-File
    /// </summary>
    private void ReloadSectionsFromConfigFile()
    {
      // Server-only clients never read the file. Sections keep what they were created with, but
      // still raise OnCacheChanged so listeners refresh.
      if (this.Flags.HasFlag(InitFlag.SaveOnlyOnServer))
      {
        this.FireOnCacheChangedAllSections();
        return;
      }

      // Only the file read takes the static lock. Notifications go out after it is released, so
      // handlers that touch other instances' files cannot block on it.
      lock (SyncConfigFileAccess)
      {
        this.ReloadAllSections();
      }
      this.FireOnCacheChangedAllSections();
    }

    /// <summary>
    /// An empty Guid means no id is stored yet. A new one is written through a snapshot committed
    /// asynchronously, so AppDataRoaming may not show it right after this returns. Errors are only
    /// logged.
    /// </summary>
    private void TrySetLocalClientId()
    {
      try
      {
        if (this.AppDataRoaming.ClientId != new Guid())
        {
          return;
        }

        var clientId = Guid.NewGuid();
        // Trace
        CltLog.TRACE("Set local client id for {0} to {1}", this.SettingsKey, clientId);

        var clone = this.AppDataRoaming.GetSnapshot();
        clone.ClientId = clientId;
        clone.CommitChangesAsync(true);
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }


    /// <summary>
    /// Das Nachladen von der REG muß nach einem connect einmalig erfolgen
    /// Danach werden die 6 fehlenden Values im CONFIG-File gesetzt
    /// Wird danach aber der AutoStart verändert, kommen keine 6 connect-msg-request
    /// mehr. Falls Flag CommanderAutoStart true, kann XPhone nicht mehr gestartet
    /// werden. Um dies zu verhindern, wird der nach einem Connect-Event nur einmal
    /// der Wert in der registry geschrieben
    /// </summary>
    public void TrySetCommanderAutoStartValue()
    {
      try
      {
        // Only flag sets that contain all three Commander bits (Online, Asynchronous,
        // WriteToRegistry) get past this check.
        if (!this.Flags.HasFlag(InitFlag.Commander)) // nur bei commander (124488)
          return;

        if (this.ClientTemplate == null) // WebSrv nutzt ehh kein CT, ahh.
          return;

        // Writes once per instance. A zero VersionServer returns without setting the flag, so a
        // call after the server data has arrived can still write.
        if (_commanderAutoStartValueWasSet || this.ClientTemplate.VersionServer == 0)
        {
          return;
        }

        // Trace
        CltLog.TRACE("Set CommanderAutoStart value for {0} to {1}", this.SettingsKey, this.ClientTemplate.CommanderAutoStart);

        // Copies the current CommanderAutoStart onto the section's snapshot, then marks the
        // one-time write as done.
        this.ClientTemplate.GetSnapshot().CommanderAutoStart = this.ClientTemplate.CommanderAutoStart;

        _commanderAutoStartValueWasSet = true;
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// lädt alle Sektionen aus dem COnfig-File
    /// </summary>
    private void ReloadAllSections()
    {
      // Trace
      CltLog.TRACE("Reload all sections from CONFIG-File for {0}", this.SettingsKey);

      // Reloads every section, local first then server, in the fixed order the other bulk methods
      // use. The caller holds SyncConfigFileAccess.
      this.AppDataLocal.ReloadLocal();
      this.AppDataRoaming.ReloadLocal();
      this.AppDataSoftphone.ReloadLocal();
      this.JournalAppDataLocal.ReloadLocal();
      this.IntegrationAppDataLocal.ReloadLocal();
      this.ContactListAppDataLocal.ReloadLocal();
      this.ReminderAppDataLocal.ReloadLocal();
      this.AppointmentAppDataLocal.ReloadLocal();

      this.Workplace.ReloadLocal();
      this.License.ReloadLocal();
      this.MasterData.ReloadLocal();
      this.ClientData.ReloadLocal();
      this.Fax.ReloadLocal();
      this.Sms.ReloadLocal();
      this.Voicemail.ReloadLocal();
      this.Ums.ReloadLocal();
      this.ContactList.ReloadLocal();
      this.CommonServer.ReloadLocal();
      this.ClientTemplate.ReloadLocal();
      this.TelephonyTemplate.ReloadLocal();
      this.IMTemplate.ReloadLocal();
      this.CollaborationTemplate.ReloadLocal();
    }


    /// <summary>
    /// Feuert das CacheChanged MEthode über alle Sections
    /// </summary>
    private void FireOnCacheChangedAllSections()
    {
      // Trace
      CltLog.TRACE("FireOnCacheChangedAllSections all sections for {0}", this.SettingsKey);

      // Raises the cache-changed notification for all 22 sections, in the same order as the
      // reload.
      this.AppDataLocal.OnCacheChanged();
      this.AppDataRoaming.OnCacheChanged();
      this.AppDataSoftphone.OnCacheChanged();
      this.JournalAppDataLocal.OnCacheChanged();
      this.IntegrationAppDataLocal.OnCacheChanged();
      this.ContactListAppDataLocal.OnCacheChanged();
      this.ReminderAppDataLocal.OnCacheChanged();
      this.AppointmentAppDataLocal.OnCacheChanged();

      this.Workplace.OnCacheChanged();
      this.License.OnCacheChanged();
      this.MasterData.OnCacheChanged();
      this.ClientData.OnCacheChanged();
      this.Fax.OnCacheChanged();
      this.Sms.OnCacheChanged();
      this.Voicemail.OnCacheChanged();
      this.Ums.OnCacheChanged();
      this.ContactList.OnCacheChanged();
      this.CommonServer.OnCacheChanged();
      this.ClientTemplate.OnCacheChanged();
      this.TelephonyTemplate.OnCacheChanged();
      this.IMTemplate.OnCacheChanged();
      this.CollaborationTemplate.OnCacheChanged();
    }

    /// <summary>
    /// Ruft den Upgrade dieser Sektion auf, wenn ein Upgrade-Flag gesetzt ist
    /// vorher notwendig um neue Eigenschaften in die XPhone50.ini einzutragen,
    /// die vorher nicht verwendet wurden.
    /// </summary>
    private void LocalUpgradeSections()
    {
      // Server-only clients have no file content to upgrade. Otherwise each section is checked in
      // turn, and hasUpgrade collects whether any of them upgraded.
      if (this.Flags.HasFlag(InitFlag.SaveOnlyOnServer))
      {
        return;
      }

      // Trace
      CltLog.TRACE("Try to upgrade sections from previous version for {0}", this.SettingsKey);

      var hasUpgrade = false;
      this.CheckAndLocalUpgradeSections(this.AppDataLocal, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.AppDataRoaming, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.AppDataSoftphone, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.JournalAppDataLocal, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.IntegrationAppDataLocal, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.ContactListAppDataLocal, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.ReminderAppDataLocal, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.AppointmentAppDataLocal, ref hasUpgrade);

      this.CheckAndLocalUpgradeSections(this.Workplace, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.License, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.MasterData, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.ClientData, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.Fax, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.Sms, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.Voicemail, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.Ums, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.ContactList, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.CommonServer, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.ClientTemplate, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.TelephonyTemplate, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.IMTemplate, ref hasUpgrade);
      this.CheckAndLocalUpgradeSections(this.CollaborationTemplate, ref hasUpgrade);

      // A single notification round covers all upgraded sections, and only if at least one was
      // upgraded.
      if (hasUpgrade)
      {
        this.FireOnCacheChangedAllSections();
      }
    }

    /// <summary>
    /// Prüft einen Client-Section-Key auf CONFIG-File-Upgrade
    /// </summary>
    private void CheckAndLocalUpgradeSections(CCSectionBase aSection, ref bool aUpgrade)
    {
      // A missing LocalUpgradeRequired setting means the stored file has no such entry yet, which
      // counts as needing an upgrade. Any other read error is logged and the section is left
      // alone.
      var doUpgrade = false;
      try
      {
        doUpgrade = aSection.LocalUpgradeRequired;
      }
      catch (SettingsPropertyNotFoundException)
      {
        doUpgrade = true;
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR("CheckAndLocalUpgradeSections. Cannot read flag. Exception {0}", ex);
      }

      if (!doUpgrade)
      {
        return;
      }

      try
      {
        // Trace
        CltLog.TRACE("Upgrade section {0} from CONFIG-File for {1}", aSection.GetType().Name, this.SettingsKey);

        // The flag is set before the save is attempted, so a section whose upgrade or save throws
        // still causes the notification round in LocalUpgradeSections.
        aUpgrade = true;
        // The upgrade, the cleared flag and the save happen under the static lock, so no other
        // instance writes the file between them.
        lock (SyncConfigFileAccess)
        {
          aSection.UpgradeLocal();
          aSection.LocalUpgradeRequired = false;

          aSection.SaveLocal();
        }
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR("CheckAndLocalUpgradeSections. Cannot save section. Exception {0}", ex);
      }
    }

    #region Server-Events
    /// <summary>
    /// Behandelt die Disconnect-Meldung vom Server
    /// </summary>
    private void ServerAccess_OnDisconnected(object sender, ATEventArg<string> e)
    {
      // Trace
      CltLog.TRACE("On server disconnected for {0}", this.SettingsKey);
    }

    /// <summary>
    /// Behandelt die Connected-Meldung vom Server
    /// </summary>
    private void ServerAccess_OnConnected(object sender, ATEventArg<bool> e)
    {
      // Runs on the wrapper's event. Errors, such as user/server info not being available, are
      // logged and never reach the event source.
      try
      {
        // Trace
        CltLog.TRACE("On server connected for {0}", this.SettingsKey);

        var stopWatch = new Stopwatch();
        stopWatch.Start();

        this.HandleOnConnected(true);

        stopWatch.Stop();

        // Trace
        CltLog.TRACE("Succeeded! On server connected for {0}, elapsed {1} ms", this.SettingsKey, stopWatch.ElapsedMilliseconds);
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// Re-reads user and server from ServerAccess. If the derived key changed since Init, all
    /// sections are rebuilt for the new key without disposing the server wrapper or queue, then a
    /// full load is enqueued when asked.
    /// </summary>
    private void HandleOnConnected(bool a_bEnqueue)
    {
      string userId, serverId;
      if (!this.TryGetUserAndServer(out userId, out serverId))
      {
        throw new Exception("Could not get user/serverInfo from ServerAccess");
      }

      var newSettingsKey = BuildSettingsKey(userId, serverId);
      // Example: Init produced "user1[srv-a]" and the connect reports "User1"/"SRV-A". The key is
      // the same, so no rebuild happens because of case alone.
      if (newSettingsKey != this.SettingsKey)
      {
        // Trace
        CltLog.TRACE("On connected for {0}. User / Server changed to {1}", this.SettingsKey, newSettingsKey);

        using (this.SuspendPropertyChanged())
        {
          lock (this.SyncUserSettings)
          {
            this.UserId = userId;
            this.ServerId = serverId;
            this.SettingsKey = newSettingsKey;

            this.CreateSections(this.SettingsKey);
            this.ReloadSectionsFromConfigFile();
            this.LocalUpgradeSections();

            this.TrySetLocalClientId();
          }
        }
      }

      // Start passes false and loads directly. The connect event passes true, so every reconnect
      // triggers a full reload through the queue.
      if (a_bEnqueue && this.Flags.HasFlag(InitFlag.Online) && this.EventQueue != null)
      {
        this.EventQueue.Enqueue(CCServerSectionType.AllWithCheckClientLicense);
      }
    }
    #endregion

    #region OnSectionChanged
    /// <summary>
    /// Event des Servers, nach dem Empfang will auch nach 4s (m_waitBeforeSendingMs)
    /// eine Bestätigung an den Server senden, da in der Zwischenzeit ein möglicher
    /// ReloadClientSettings die Daten schon geholt hat.
    /// ZQueue, stellt sicher, dass die Event in fester Timeherenz reingereicht werden.
    /// Diese sammelt die Events mind. 3s lang und löscht evtl. doppelte events. Bei
    /// Doppelten Events wird der Serverzeitstempel des ersten events mitgesendet.
    /// </summary>
    public void OnSectionChanged(CCServerSectionType aServerSection, int aClientDelay)
    {
      // Server push: the collection time becomes 3000 ms plus the server-given delay, for example
      // 3000 + 2000 = 5000 ms. It stays at that value for later enqueues until the next push sets
      // it again.
      try
      {
        // Trace
        CltLog.TRACE("On sections {0} changed for {1}, delay {2} ms", aServerSection.ToString(), this.SettingsKey, aClientDelay);

        // In offline mode the queue does not exist, so pushes are only traced.
        if (this.EventQueue != null)
        {
          this.EventQueue.EventCollectionTime = m_queueCollectionTimeMin + aClientDelay;
          this.EventQueue.Enqueue(aServerSection);
        }
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }
    #endregion
    #region EventQueue

    /// <summary>
    /// Behandelt die Events in der Queue, die mindestens 3s alt sind.
    /// </summary>
    private void EventQueue_OnDequeueEvents(List<CCServerSectionType> aEventDatas)
    {
      try
      {
        // Merges all collected sections into one flag value. Example: [Fax, Sms, Fax] becomes Fax
        // | Sms, fetched with a single server call.
        if (this.Flags.HasFlag(InitFlag.Online) && aEventDatas != null && aEventDatas.Count > 0)
        {
          var serverSection = aEventDatas.Aggregate(CCServerSectionType.None, (current, s) => current | s);
          this.GetConfigurationFromServer(serverSection, false);
        }
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// fragt die Konfigurationsdaten beim Server an
    /// </summary>
    /// <param name="aServerSection"></param>
    /// <param name="aThrowException"></param>
    private void GetConfigurationFromServer(CCServerSectionType aServerSection, bool aThrowException)
    {
      // Errors are logged and rethrown only when aThrowException is set. Every current call passes
      // false, so failures never reach Start or the queue callback.
      try
      {
        // Trace
        CltLog.TRACE("Get sections {0} from server for {1}", aServerSection.ToString(), this.SettingsKey);

        // When disconnected, the request goes back into the queue to be tried again on a later
        // dequeue rather than failing.
        if (!this.ServerAccess.IsConnected)
        {
          // Trace
          CltLog.TRACE("Server ist not connected, try later with sections {0} from server for {1}", aServerSection.ToString(), this.SettingsKey);
          this.EventQueue.Enqueue(aServerSection);
          return;
        }

        var stopWatch = new Stopwatch();
        stopWatch.Start();

        var sectionSettingsKey = string.Empty;
        lock (this.SyncUserSettings)
        {
          // The key is captured under the lock at request time, so the arriving data is saved
          // under the identity it was requested for even if a reconnect changes SettingsKey
          // meanwhile.
          sectionSettingsKey = this.SettingsKey;
        }

        // wenn workplace geholt wird, auch gleich license holen
        var serverSection = aServerSection == CCServerSectionType.AllWithCheckClientLicense ? CCServerSectionType.All : aServerSection;
        Dictionary<string, string> serverSettings;
        var dataOk = this.ServerAccess.Interface.GetConfiguration(serverSection, out serverSettings);
        if (!dataOk)
        {
          CltLog.ERROR("Cannot get sections from server for {0} -> continue", sectionSettingsKey);
        }

        // server-setttings prüfen
        this.ServerSettingsArrived(sectionSettingsKey, serverSettings);

        // Whatever settings did arrive are applied first. The failure then throws, so the license
        // and workplace checks are skipped.
        if (!dataOk)
        {
          throw new CCException(ResX.Ids_CannotReadConfigObj);
        }

        stopWatch.Stop();

        // The external license check runs after a full load or whenever Workplace or License was
        // requested. The workplace check runs only when the Workplace bit is present.
        if (aServerSection == CCServerSectionType.AllWithCheckClientLicense || aServerSection.HasFlag(CCServerSectionType.Workplace) || aServerSection.HasFlag(CCServerSectionType.License))
          this.DoCheckClientLicense();

        if (aServerSection.HasFlag(CCServerSectionType.Workplace))
          this.CheckWorkplaceConfig();

        // Trace
        CltLog.TRACE("Succeeded! Get sections {0} from server for {1}, elapsed {2} ms", aServerSection.ToString(), sectionSettingsKey, stopWatch.ElapsedMilliseconds);
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);

        if (aThrowException)
        {
          throw;
        }
      }
    }

    /// <summary>
    /// Ausführung der Anweisung zum Prüfen der Client-/Teams-Lizenz
    /// </summary>
    private void DoCheckClientLicense()
    {
      try
      {
        // Trace
        CltLog.TRACE("Check client license for {0}", this.SettingsKey);

        // The delegate is copied once, so a concurrent reset to null between the check and the
        // call cannot throw. Exceptions from the action are logged and swallowed.
        var action = this.ActionCheckClientLicense;

        if (action == null)
        {
          // Trace
          CltLog.WARNING("Cannot check client license for {0}, action is not set", this.SettingsKey);
          return;
        }

        action();
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// Ausführung der Anweisung zum Prüfen der Workplace-Konfiguration
    /// </summary>
    private void CheckWorkplaceConfig()
    {
      try
      {
        // Trace
        CltLog.TRACE("Check workplace config for {0}", this.SettingsKey);

        var action = this.ActionCheckWorkplaceConfig;

        if (action == null)
        {
          // Trace
          CltLog.WARNING("Cannot check workplace config for {0}, action is not set", this.SettingsKey);
          return;
        }

        action();
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// Server-Settings sind an den Client gekommen
    /// </summary>
    private void ServerSettingsArrived(string aSectionSettingsKey, Dictionary<string, string> aSettings)
    {
      // Pipeline: sort server keys into fresh sections by prefix, keep the changed ones, save them
      // under the given key, swap them into the properties, then write the registry.
      if (aSectionSettingsKey == null)
      {
        throw new ArgumentNullException(nameof(aSectionSettingsKey));
      }

      if (aSettings == null)
      {
        return;
      }

      // Trace
      CltLog.TRACE("{0} settings from server arrived for {1}", aSettings.Count, aSectionSettingsKey);

      if (CltLog.IsLogEnabled(ATLogLevel.DebugHigh) || CltLog.IsLogEnabled(ATLogLevel.Debug))
      {
        // Trace
        CltLog.TRACE(string.Format("Setting size={0} bytes", ATLogHelper.GetObjectSize(aSettings)));
      }

      // One fresh section per prefix per batch: GetOrAdd keyed by prefix means all "wp/..." keys
      // fill the same new Workplace instance.
      var hasNewSections = new ConcurrentDictionary<string, CCServerSectionBase>();

      foreach (var key in aSettings.Keys)
      {
        string clientKey;
        // Example: server key "wp/Name" gives client key "Name" in the new Workplace section. A
        // key with no known prefix gives null and is skipped.
        var section = this.GetNewSectionByKey(key, out clientKey, hasNewSections);

        if (section == null)
        {
          // Trace
          CltLog.TRACE("Unknown section for the key {0}", key);
          continue;
        }

        // Wert in den CacheSettings
        section.CacheAccess[clientKey] = aSettings[key];
      }

      // Trace
      CltLog.TRACE("Settings of {0} sections for {1} arrived", hasNewSections.Count, aSectionSettingsKey);

      // With no recognised keys nothing is compared, saved or written.
      if (hasNewSections.Count == 0)
      {
        return;
      }

      // Alle Sektionen mit den neuen Settings aus dem BrokerService
      // nach Änderung prüfen
      var changedSections = new List<CCServerSectionBase>();
      // Workplace and License are always taken. Every other section is taken only when it differs
      // from the current instance.
      foreach (var section in hasNewSections.Values)
      {
        // Sektion muß beim/nach dem ersten laden von XPhone auf jeden Fall gespeichert werden
        if (section.GetType() == typeof(CCServerSectionWorkplace) ||
            section.GetType() == typeof(CCServerSectionLicense))
        {
          CltLog.TRACE("Force saving section {0}", section.GetType().Name);
        }
        else if (!this.IsSectionChanged(section))
        {
          // Trace
          CltLog.TRACE("Section data of {0} not changed", section.GetType().Name);
          continue;
        }

        // The new section raises its cache-changed notification before it is saved or swapped in.
        section.OnCacheChanged();
        changedSections.Add(section);
      }

      // Trace
      CltLog.TRACE("{0} sections for {1} changed", changedSections.Count, aSectionSettingsKey);

      if (changedSections.Count == 0)
      {
        return;
      }

      // Lokale sektion(en) im config-File ersetzen
      // Damit Server-Sektion(en) im XPhone.CONFIG-File (AppSettings.User.config)
      lock (SyncConfigFileAccess)
      {
        // zuerst den SettingsKey an die Sections übergeben
        // unabhängig davon, ob diese benutzt werden
        foreach (var section in changedSections)
        {
          // Sections were created with the placeholder key "!!empty!!". The real key is set here
          // before each save, under the static file lock. For server-only clients SaveLocal still
          // runs here.
          section.SettingsKey = aSectionSettingsKey;
          section.SaveLocal();
        }
      }

      // Eigenschaft ersetzen
      using (this.SuspendPropertyChanged())
      {
        foreach (var section in changedSections)
        {
          // Swapped in inside SuspendPropertyChanged, so the replacement of several sections
          // happens in one block.
          this.ReplaceSection(section);
        }
      }

      // Runs after the swap so it reads the new Workplace, MasterData, Voicemail and
      // ClientTemplate. It does nothing without the WriteToRegistry flag.
      this.WriteToRegistry();
    }

    /// <summary>
    /// Maps a server key to a section by its prefix, testing prefixes in a fixed order and matching
    /// case-sensitively. It strips the prefix into aClientKey and creates the section on first use
    /// in this batch. Null or empty keys and unknown prefixes return null with an empty client key.
    /// </summary>
    private CCServerSectionBase GetNewSectionByKey(string aServerKey, out string aClientKey, ConcurrentDictionary<string, CCServerSectionBase> aNewSections)
    {
      if (aNewSections == null)
      {
        throw new ArgumentNullException(nameof(aNewSections));
      }

      aClientKey = string.Empty;
      if (string.IsNullOrEmpty(aServerKey))
      {
        return null;
      }

      CCServerSectionBase retval = null;
      if (aServerKey.StartsWith("wp/"))
      {
        aClientKey = aServerKey.Substring("wp/".Length);
        // The placeholder key is overwritten in ServerSettingsArrived before the section is saved,
        // so it never reaches the config file through that path.
        retval = aNewSections.GetOrAdd("wp/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionWorkplace("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("lic/"))
      {
        aClientKey = aServerKey.Substring("lic/".Length);
        retval = aNewSections.GetOrAdd("lic/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionLicense("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("md/"))
      {
        aClientKey = aServerKey.Substring("md/".Length);
        retval = aNewSections.GetOrAdd("md/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionMasterData("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("cd/"))
      {
        aClientKey = aServerKey.Substring("cd/".Length);
        retval = aNewSections.GetOrAdd("cd/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionClientData("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("fax/"))
      {
        aClientKey = aServerKey.Substring("fax/".Length);
        retval = aNewSections.GetOrAdd("fax/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionFax("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("sms/"))
      {
        aClientKey = aServerKey.Substring("sms/".Length);
        retval = aNewSections.GetOrAdd("sms/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionSms("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("vm/"))
      {
        aClientKey = aServerKey.Substring("vm/".Length);
        retval = aNewSections.GetOrAdd("vm/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionVoicemail("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("ums/"))
      {
        aClientKey = aServerKey.Substring("ums/".Length);
        retval = aNewSections.GetOrAdd("ums/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionUms("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("cl/"))
      {
        aClientKey = aServerKey.Substring("cl/".Length);
        retval = aNewSections.GetOrAdd("cl/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionContactList("!!empty!!", this)));
      }

      else if (aServerKey.StartsWith("commonServer/"))
      {
        aClientKey = aServerKey.Substring("commonServer/".Length);
        retval = aNewSections.GetOrAdd("commonServer/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionCommonServer("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("ct/"))
      {
        aClientKey = aServerKey.Substring("ct/".Length);
        retval = aNewSections.GetOrAdd("ct/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionClientTemplate("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("tt/"))
      {
        aClientKey = aServerKey.Substring("tt/".Length);
        retval = aNewSections.GetOrAdd("tt/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionTelephonyTemplate("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("im/"))
      {
        aClientKey = aServerKey.Substring("im/".Length);
        retval = aNewSections.GetOrAdd("im/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionIMTemplate("!!empty!!", this)));
      }
      else if (aServerKey.StartsWith("co/"))
      {
        aClientKey = aServerKey.Substring("co/".Length);
        retval = aNewSections.GetOrAdd("co/", x => (CCServerSectionBase)SettingsBase.Synchronized(new CCServerSectionCollaborationTemplate("!!empty!!", this)));
      }

      return retval;
    }
    #endregion

    /// <summary>
    /// eine Sektion wurde von einem anderen Client erneuert (z.B. nachladen vom Server)
    /// </summary>
    internal void ReplaceSection(CCSectionBase aSection)
    {
      // Trace
      CltLog.TRACE("Replace section {0} for {1}", aSection.GetType().Name, this.SettingsKey);

      // Matches the exact runtime type, so a derived section type is not recognised. A section of
      // any unlisted type is ignored without error.
      if (aSection.GetType() == typeof(CCServerSectionWorkplace))
      {
        this.Workplace = (CCServerSectionWorkplace)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionLicense))
      {
        this.License = (CCServerSectionLicense)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionMasterData))
      {
        this.MasterData = (CCServerSectionMasterData)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionClientData))
      {
        this.ClientData = (CCServerSectionClientData)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionFax))
      {
        this.Fax = (CCServerSectionFax)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionSms))
      {
        this.Sms = (CCServerSectionSms)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionVoicemail))
      {
        this.Voicemail = (CCServerSectionVoicemail)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionUms))
      {
        this.Ums = (CCServerSectionUms)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionContactList))
      {
        this.ContactList = (CCServerSectionContactList)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionCommonServer))
      {
        this.CommonServer = (CCServerSectionCommonServer)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionClientTemplate))
      {
        this.ClientTemplate = (CCServerSectionClientTemplate)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionTelephonyTemplate))
      {
        this.TelephonyTemplate = (CCServerSectionTelephonyTemplate)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionIMTemplate))
      {
        this.IMTemplate = (CCServerSectionIMTemplate)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCServerSectionCollaborationTemplate))
      {
        this.CollaborationTemplate = (CCServerSectionCollaborationTemplate)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionAppDataLocal))
      {
        this.AppDataLocal = (CCSectionAppDataLocal)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionAppDataRoaming))
      {
        this.AppDataRoaming = (CCSectionAppDataRoaming)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionAppDataSoftphone))
      {
        this.AppDataSoftphone = (CCSectionAppDataSoftphone)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionJournalAppDataLocal))
      {
        this.JournalAppDataLocal = (CCSectionJournalAppDataLocal)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionIntegrationAppDataLocal))
      {
        this.IntegrationAppDataLocal = (CCSectionIntegrationAppDataLocal)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionContactListAppDataLocal))
      {
        this.ContactListAppDataLocal = (CCSectionContactListAppDataLocal)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionReminderAppDataLocal))
      {
        this.ReminderAppDataLocal = (CCSectionReminderAppDataLocal)aSection;
        return;
      }

      if (aSection.GetType() == typeof(CCSectionAppointmentAppDataLocal))
      {
        this.AppointmentAppDataLocal = (CCSectionAppointmentAppDataLocal)aSection;
        return;
      }
    }

    /// <summary>
    /// Folgende Server-Informationen werden in die Windows-Benutzer-Ini geschrieben
    /// </summary>
    internal void WriteToRegistry()
    {
      // Prüft Client-Initialisierung
      if (!this.Flags.HasFlag(InitFlag.WriteToRegistry))
      {
        return;
      }

      // The language is written first through the public method, which repeats the flag check and
      // skips an empty language.
      this.WriteLanguageToRegistry(this.MasterData.Language);

      // Trace
      CltLog.TRACE("CCUserSettings.WriteToRegistry: Workplace IntegrationTypeFax={0}, IntegrationTypeSms={1}, IntegrationTypeVoicemail={2}, IntegrationTypeTelephony={3}", this.Workplace.IntegrationTypeFax, this.Workplace.IntegrationTypeSms, this.Workplace.IntegrationTypeVoicemail, this.Workplace.IntegrationTypeTelephony);
      // For each media type, None writes "0" to all three values. Otherwise the first value
      // follows the Commander bit and the other two the Groupware bit. Example: Commander only
      // gives "1","0","0", and Commander | Groupware gives "1","1","1".
      try
      {
        // XPhone_Fax, Outlook_Fax, Notes_Fax
        if (this.Workplace.IntegrationTypeFax == ATTemplateIntegrationTypes.None)
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_Fax", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_Fax", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_Fax", "0");
        }
        else
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_Fax", this.Workplace.IntegrationTypeFax.HasFlag(ATTemplateIntegrationTypes.Commander) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_Fax", this.Workplace.IntegrationTypeFax.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_Fax", this.Workplace.IntegrationTypeFax.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
        }

        // XPhone_SMS, Outlook_SMS, Notes_SMS
        if (this.Workplace.IntegrationTypeSms == ATTemplateIntegrationTypes.None)
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_SMS", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_SMS", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_SMS", "0");
        }
        else
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_SMS", this.Workplace.IntegrationTypeSms.HasFlag(ATTemplateIntegrationTypes.Commander) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_SMS", this.Workplace.IntegrationTypeSms.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_SMS", this.Workplace.IntegrationTypeSms.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
        }

        // XPhone_Voice, Outlook_Voice, Notes_Voice
        if (this.Workplace.IntegrationTypeVoicemail == ATTemplateIntegrationTypes.None)
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_Voice", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_Voice", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_Voice", "0");
        }
        else
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_Voice", this.Workplace.IntegrationTypeVoicemail.HasFlag(ATTemplateIntegrationTypes.Commander) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_Voice", this.Workplace.IntegrationTypeVoicemail.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_Voice", this.Workplace.IntegrationTypeVoicemail.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
        }

        // XPhone_CTI, Outlook_CTI, Notes_CTI
        if (this.Workplace.IntegrationTypeTelephony == ATTemplateIntegrationTypes.None)
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_CTI", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_CTI", "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_CTI", "0");
        }
        else
        {
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"XPhone_CTI", this.Workplace.IntegrationTypeTelephony.HasFlag(ATTemplateIntegrationTypes.Commander) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Outlook_CTI", this.Workplace.IntegrationTypeTelephony.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
          ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Notes_CTI", this.Workplace.IntegrationTypeTelephony.HasFlag(ATTemplateIntegrationTypes.Groupware) ? "1" : "0");
        }

        // Features
        var Features = string.Empty;
        // Features are joined with commas, for example ["a","b"] gives "a,b". An empty list writes
        // an empty string.
        Features = string.Join(",", this.Workplace.Features);
        ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Workplace", @"Features", Features);
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }

      // Trace
      CltLog.TRACE("CCUserSettings.WriteToRegistry: VoiceMailPlayer VoiceServerName={0}, VoiceServerPort={1}", this.Voicemail.VmpAddress, this.Voicemail.VmpPort.ToString());
      // Its own try, so a failure writing the workplace values still lets the voicemail player
      // address and port be written.
      try
      {
        ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\VoiceMailPlayer", @"VoiceServerName", this.Voicemail.VmpAddress);
        ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\VoiceMailPlayer", @"VoiceServerPort", this.Voicemail.VmpPort.ToString());
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }

      // CapiController
      try
      {
        // A value of 0, which is also the fallback when the key is absent, removes the registry
        // value instead of writing "0". Any other number is written as its string.
        var value = this.ClientTemplate.Get(@"VMP.CapiController", 0);
        if (value != 0)
            ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\VoiceMailPlayer", @"CapiController", value.ToString());
        else
            ATRegistryHelper.RemoveCurrentUserValue(@"Software\CALBEREL\XPhone50\VoiceMailPlayer", @"CapiController");
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
      }
    }

    /// <summary>
    /// Public so callers can write the language directly. It is gated by the same WriteToRegistry
    /// flag and ignores null or empty input.
    /// </summary>
    public void WriteLanguageToRegistry(string a_lang)
    {
      // Prüft Client-Initialisierung
      if (!this.Flags.HasFlag(InitFlag.WriteToRegistry))
      {
        return;
      }

      if (string.IsNullOrEmpty(a_lang))
      {
        return;
      }

      // Trace
      CltLog.TRACE("CCUserSettings.WriteLanguageToRegistry: {0}", a_lang);
      // Language
      try
      {
        // Save the language in the same way as its saved by the
        // ATUISingleSignOnSettings class. Example: "en-US" --> 1033
        var ci = CultureInfo.CreateSpecificCulture(a_lang);
        // CreateSpecificCulture throws for an unknown name. That is caught here, so the raw string
        // below is still stored.
        ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\XPhone50\Localization\LangID", @"LangID", ci.LCID);
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR("CCUserSettings.WriteLanguageToRegistry: Exception 1: {0}", ex);
      }

      // Language
      try
      {
        // Stores the language name as given, in its own try, independent of the numeric id above.
        ATRegistryHelper.WriteCurrentUser(@"Software\CALBEREL\UCSingleSignOn\", @"Language", a_lang);
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR("CCUserSettings.WriteLanguageToRegistry: Exception 2: {0}", ex);
      }
    }

    /// <summary>
    /// Prüft den aktuellen Section-Wert gegen den neuen vom Server
    /// </summary>
    internal bool IsSectionChanged(CCSectionBase aSection)
    {
      // Compares with the current property via Equals. A type not listed leaves sectionEqual
      // false, so it is reported as changed.
      var sectionEqual = false;
      if (aSection.GetType() == typeof(CCServerSectionWorkplace))
      {
        sectionEqual = this.Workplace.Equals((CCServerSectionWorkplace)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionLicense))
      {
        sectionEqual = this.License.Equals((CCServerSectionLicense)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionMasterData))
      {
        sectionEqual = this.MasterData.Equals((CCServerSectionMasterData)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionClientData))
      {
        sectionEqual = this.ClientData.Equals((CCServerSectionClientData)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionFax))
      {
        sectionEqual = this.Fax.Equals((CCServerSectionFax)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionSms))
      {
        sectionEqual = this.Sms.Equals((CCServerSectionSms)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionVoicemail))
      {
        sectionEqual = this.Voicemail.Equals((CCServerSectionVoicemail)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionUms))
      {
        sectionEqual = this.Ums.Equals((CCServerSectionUms)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionContactList))
      {
        sectionEqual = this.ContactList.Equals((CCServerSectionContactList)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionCommonServer))
      {
        sectionEqual = this.CommonServer.Equals((CCServerSectionCommonServer)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionClientTemplate))
      {
        sectionEqual = this.ClientTemplate.Equals((CCServerSectionClientTemplate)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionTelephonyTemplate))
      {
        sectionEqual = this.TelephonyTemplate.Equals((CCServerSectionTelephonyTemplate)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionIMTemplate))
      {
        sectionEqual = this.IMTemplate.Equals((CCServerSectionIMTemplate)aSection);
      }
      else if (aSection.GetType() == typeof(CCServerSectionCollaborationTemplate))
      {
        sectionEqual = this.CollaborationTemplate.Equals((CCServerSectionCollaborationTemplate)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionAppDataLocal))
      {
        sectionEqual = this.AppDataLocal.Equals((CCSectionAppDataLocal)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionAppDataRoaming))
      {
        sectionEqual = this.AppDataRoaming.Equals((CCSectionAppDataRoaming)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionAppDataSoftphone))
      {
        sectionEqual = this.AppDataSoftphone.Equals((CCSectionAppDataSoftphone)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionJournalAppDataLocal))
      {
        sectionEqual = this.JournalAppDataLocal.Equals((CCSectionJournalAppDataLocal)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionIntegrationAppDataLocal))
      {
        sectionEqual = this.IntegrationAppDataLocal.Equals((CCSectionIntegrationAppDataLocal)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionContactListAppDataLocal))
      {
        sectionEqual = this.ContactListAppDataLocal.Equals((CCSectionContactListAppDataLocal)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionReminderAppDataLocal))
      {
        sectionEqual = this.ReminderAppDataLocal.Equals((CCSectionReminderAppDataLocal)aSection);
      }
      else if (aSection.GetType() == typeof(CCSectionAppointmentAppDataLocal))
      {
        sectionEqual = this.AppointmentAppDataLocal.Equals((CCSectionAppointmentAppDataLocal)aSection);
      }

      return !sectionEqual;
    }

    /// <summary>
    /// Die Funktion dient zur Anforderung von Diagnoseinformationen für einen User auf dem Server.
    /// Diese wird dann in einem Ordner auf dem Server abgelegt. Anschließend kann eine manuelle Weitverbreitung an verschiedene Stellen erfolgen.
    /// </summary>
    public CCProblemReport RequestProblemReport()
    {
      // Throws when disconnected or when the server's version lacks SendDiagnosticData. Every
      // exception is logged and rethrown unchanged.
      try
      {
        // Trace
        CltLog.TRACE("Request problem report on server");

        if (!this.ServerAccess.IsConnected)
        {
          throw ATConnectionException.ServerNotAvailable();
        }

        if (this.ServerAccess.ClientVersion < ATServerCapability.SendDiagnosticData)
        {
          throw new NotImplementedException("Server does not support problem reports.");
        }

        var ret = this.ServerAccess.Interface.RequestProblemReport();

        // Trace
        CltLog.TRACE("Requested problem report on server: {0}", ret.ToString());
        return ret;
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);
        throw;
      }
    }

    /// <summary>
    /// Checks whether the client date and time differs more than 60 seconds from the date and time of the server
    /// </summary>
    /// <returns></returns>
    public bool IsClientDateTimeValid()
    {
      // Both times are UTC. A gap of 59.9 s is valid, while exactly 60 s or more is invalid and
      // logged as a warning. A server without ValidateDateTime support counts as valid, and any
      // exception, including being disconnected, also returns true.
      try
      {
        var clientDate = DateTime.UtcNow;

        // Trace
        CltLog.TRACE($"Validate client date time {clientDate}");

        if (!this.ServerAccess.IsConnected)
        {
          throw ATConnectionException.ServerNotAvailable();
        }

        if (this.ServerAccess.ClientVersion < ATServerCapability.ValidateDateTime)
        {
          CltLog.TRACE("Server does not support validation of date / time");
          return true;
        }

        var serverDate = ServerAccess.Interface.ValidateDateTime(clientDate);
        var timeSpan = clientDate - serverDate;
        
        if (Math.Abs(timeSpan.TotalSeconds) >= 60)
        {
          CltLog.WARNING($"The date or time of your PC differs from the XPhone server. Synchronise them to avoid errors in the application.\nClient UTC: {clientDate}\nServer UTC: {serverDate}\nDifference: {(int)Math.Abs(timeSpan.TotalSeconds)} seconds");
          return false;
        }

        CltLog.TRACE($"Client date / time validated -> OK\nClient UTC: {clientDate}\nServer UTC: {serverDate}\nDifference: {(int)Math.Abs(timeSpan.TotalSeconds)} seconds");
        
        return true;
      }
      catch (Exception ex)
      {
        // Trace
        CltLog.ERROR(ex);

        // analog xp6 -> wenn's im syscom/usage den server-version unterstützt, muss es einfach gehen (Ansonsten ist die Server-Version aber auch nirgendets bekannt.) Monster-Sackgasse-Idee ;-)
        return true;
      }
    }
    #endregion

    public override string ToString()
    {
      // Safe to call before Init or after Dispose, because a null ServerAccess simply reports
      // connected=false.
      return string.Format("CCUserSettings('{0}', connected={1} )", this.SettingsKey, this.ServerAccess != null && this.ServerAccess.IsConnected);
    }

    /// <summary>
    /// Gathers OS, CPU, memory, video and display data through WMI, each query in its own try with
    /// errors appended to errorText. For OS and CPU only the first object is used. Memory capacity
    /// is converted from bytes to GB, for example 8589934592 bytes gives 8 GB.
    /// </summary>
    public static string GetSystemInfoLogText()
    {
      var osText = string.Empty;
      var cpuText = string.Empty;
      var ramText = string.Empty;
      var videoText = string.Empty;
      var displayText = string.Empty;
      var errorText = string.Empty;

      try
      {
        try
        {
          var mo = new ManagementObjectSearcher("select * from Win32_OperatingSystem").Get().Cast<ManagementObject>().FirstOrDefault();
          if (mo != null)
          {
            var caption = (string)mo["Caption"];
            var version = (string)mo["Version"];
            var maxProcessMemorySize = (ulong)mo["MaxProcessMemorySize"];
            var architecture = (string)mo["OSArchitecture"];
            var serialNumber = (string)mo["SerialNumber"];
            var build = (string)mo["BuildNumber"];
            osText = $"{caption}\nArchitecture: {architecture}\nVersion: {version}\nBuild: {build}\nSerialNumber: {serialNumber}\nMaxProcessRAM: {maxProcessMemorySize}\n";
          }
        }
        catch (Exception ex)
        {
          errorText += "OperatingSystem: " + ex.Message + "\n";
        }

        try
        {
          var mo = new ManagementObjectSearcher("select * from Win32_Processor").Get().Cast<ManagementObject>().FirstOrDefault();
          if (mo != null)
          {
            var processorId = (string)mo["ProcessorId"];
            var name = (string)mo["Name"];
            var caption = (string)mo["Caption"];
            var addressWidth = (ushort)mo["AddressWidth"];
            var dataWidth = (ushort)mo["DataWidth"];
            var architecture = (ushort)mo["Architecture"];
            var maxClockSpeed = (uint)mo["MaxClockSpeed"];
            var extClock = uint.MinValue;
            try
            {
              // ExtClock has its own try: if it cannot be read or cast, it stays 0 and the other
              // CPU values are still reported.
              extClock = (uint)mo["ExtClock"];
            }
            catch
            {
            }
            var cores = (uint)mo["NumberOfCores"];
            var threads = (uint)mo["NumberOfLogicalProcessors"];
            cpuText = $"{name}\nDescription: {caption}\nArchitecture: {architecture}\nId: {processorId}\nSpeedMHz: {maxClockSpeed}\nBusSpeedMHz: {extClock}\nCores: {cores}\nThreads: {threads}\nAddressWidth: {addressWidth}\nDataWidth: {dataWidth}\n";
          }
        }
        catch (Exception ex)
        {
          errorText += "Processor: " + ex.Message + "\n";
        }

        try
        {
          var mos = new ManagementObjectSearcher("select * from Win32_PhysicalMemory");
          foreach (var mo in mos.Get())
          {
            var tag = mo["Tag"];
            var capacity = mo["Capacity"];
            ramText += $"Tag: {tag}\nCapacity: {Convert.ToDouble(capacity) / (1024.0 * 1024.0 * 1024.0)} GB\n";
          }
        }
        catch (Exception ex)
        {
          errorText += "PhysicalMemory: " + ex.Message + "\n";
        }

        try
        {
          videoText = GetSystemInfoLogText(new ManagementObjectSearcher("select * from Win32_VideoController"), "VideoController");
        }
        catch (Exception ex)
        {
          errorText += "VideoController: " + ex.Message + "\n";
        }

        try
        {
          displayText = GetSystemInfoLogText(new ManagementObjectSearcher("select * from Win32_DisplayConfiguration"), "DisplayConfiguration");
        }
        catch (Exception ex)
        {
          errorText += "DisplayConfiguration: " + ex.Message + "\n";
        }
      }
      catch (Exception ex)
      {
        errorText += "Exception: " + ex.Message;
      }

      return $"OperatingSystem\n{osText}\nProcessor\n{cpuText}\nPhysicalMemory\n{ramText}\n{videoText}\n{displayText}\nError: {errorText}";
    }

    /// <summary>
    /// Dumps every property with a non-empty value for each WMI object found, prefixed by the
    /// label. A blank line separates the objects.
    /// </summary>
    private static string GetSystemInfoLogText(ManagementObjectSearcher a_mos, string a_prefix)
    {
      var retval = string.Empty;
      foreach (var mo in a_mos.Get())
      {
        var text = a_prefix + "\n";
        foreach (var p in mo.Properties)
        {
          var value = $"{p.Value}";
          if (!string.IsNullOrEmpty(value))
          {
            text += $"{p.Name}={value}\n";
          }
        }
        retval += text + "\n";
      }
      return retval;
    }

    /// <summary>
    /// Bit flags combined with OR: mode bits (Offline, Online), load bits (Synchronous,
    /// Asynchronous), storage and registry bits, and named client profiles that are combinations of
    /// these.
    /// </summary>
    [Flags]
    public enum InitFlag : uint
    {
      /// <summary>
      /// Rejected by Init. It is also the value the constructor sets before Init.
      /// </summary>
      None = 0x00000000,

      /// <summary>
      /// Must be used alone, since Init throws when any other bit is combined with it.
      /// </summary>
      Offline = 0x00000001,
      Online = 0x00000002,

      /// <summary>
      /// Start fetches on the calling thread when Synchronous is set, otherwise it goes through the
      /// event queue with Asynchronous.
      /// </summary>
      Synchronous = 0x00000004,
      Asynchronous = 0x00000008,

      /// <summary>
      /// Skips file reload, local upgrade and the config-file path traces. Sections start from
      /// their created state and get data only from the server.
      /// </summary>
      SaveOnlyOnServer = 0x00000010,
      /// <summary>
      /// Gates WriteToRegistry and WriteLanguageToRegistry. Only Commander among the named profiles
      /// includes it.
      /// </summary>
      WriteToRegistry = 0x00000020,

      /// <summary>
      /// 0x2 | 0x8 | 0x20 = 0x2A. It is the default flag of Init and the only profile that passes
      /// the commander check in TrySetCommanderAutoStartValue.
      /// </summary>
      Commander = Online | Asynchronous | WriteToRegistry,  // o.k.
      /// <summary>
      /// 0x2 | 0x4 | 0x10 = 0x16: online, synchronous, server-only storage and no registry writes.
      /// </summary>
      Web = Online | Synchronous | SaveOnlyOnServer, // o.k.

      /// <summary>
      /// A client without local storage that is told when master data, client template or client
      /// data change outside it (on the server): each is Web plus a bit of its own (0x40, 0x80,
      /// 0x100), so any combination of them initialises like Web.
      /// </summary>
      NotifyMasterDataExternalChange = Web | 0x40,
      /// <summary>
      /// Web | 0x80 = 0x96.
      /// </summary>
      NotifyClientTemplateExternalChange = Web | 0x80,
      NotifyClientDataExternalChange = Web | 0x100,

      /// <summary>
      /// A client that reads the server's settings right after Start and names the sections it
      /// needs: the access info (Workplace, CommonServer), the templates (client, telephony, IM and
      /// collaboration) and the license. Each is Online | Synchronous plus a bit of its own (0x200,
      /// 0x400, 0x800), so any combination of them initialises online and loads while Start runs;
      /// Start loads all sections, which hold these.
      /// </summary>
      AccessInfo = Online | Synchronous | 0x200,
      /// <summary>
      /// Online | Synchronous | 0x400 = 0x406. Like every profile other than Commander, it has no
      /// WriteToRegistry bit.
      /// </summary>
      Template = Online | Synchronous | 0x400,
      License = Online | Synchronous | 0x800,

      /// <summary>
      /// Likewise a client that reads the master data and common server sections (named by other
      /// client versions): Online | Synchronous plus a bit of its own (0x1000, 0x2000).
      /// </summary>
      MasterData = Online | Synchronous | 0x1000,
      /// <summary>
      /// Online | Synchronous | 0x2000 = 0x2006. It keeps local file storage, since
      /// SaveOnlyOnServer is not set.
      /// </summary>
      CommonServer = Online | Synchronous | 0x2000,
    }
  }
}
