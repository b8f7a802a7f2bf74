using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Description;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;

using CALBEREL.Atlas;
using CALBEREL.Atlas.Model;
using CALBEREL.Atlas.Resource;
using CALBEREL.Atlas.UserPresence;

#nullable enable annotations

namespace CALBEREL.XPhone.Model
{
  //======================================================================
  /// <summary>
  /// Client for online presence and teamstatus.
  /// </summary>
  public partial class XPUserPresence : ATPropertyChangedBase, IDisposable
  {
    /// <summary>
    /// Reference to XPClient.Presence.
    /// </summary>
    internal readonly XPComponentPresence Component;

    /// <summary>
    /// Client proxy.
    /// </summary>
    internal readonly AUPClient PresenceClient;
    
    /// <summary>
    /// Extension.
    /// </summary>
    private AUPClientExtension? m_extension;

    /// <summary>
    /// List of appointment patterns for IAUPProvider.Patterns.
    /// </summary>
    private readonly ATObservableCollection<AUPAppointmentPattern> m_patterns;

    /// <summary>
    /// List of appointments for IAUPProvider.Appointments.
    /// </summary>
    private readonly ATObservableCollection<AUPAppointment> m_appointments;

    /// <summary>
    /// User presence configuration.
    /// </summary>
    private AUPUserConfig? m_config;

    /// <summary>
    /// Possible status values.
    /// </summary>
    private IReadOnlyList<AUPAppointmentStatus>? m_statusList;

    /// <summary>
    /// Templates for call forwarding.
    /// </summary>
    private IReadOnlyList<Tuple<AUPNumberTemplate, XPCallNumber>>? m_forwardingTemplates;

    /// <summary>
    /// Is dispose.
    /// </summary>
    private Boolean m_disposed;

    #region Con-/Destructors
    /// <summary>
    /// Initializes a new instance of the XPUserPresence class.
    /// </summary>
    /// <exception cref="XPException">Non-fatal error.</exception>
    internal XPUserPresence(XPComponentPresence a_component, ATUri a_user, Boolean a_simpleClient)
    {
      if (a_component == null)
        throw new XPException(new ArgumentNullException(nameof(a_component)));
      this.Component = a_component;

      if (!ATUri.IsUriNullOrEmpty(a_user))
      {
        // Item1 false means the URI could not be converted to a user.
        var checkUri = this.Component.Root.Main.ConvertUserUri(a_user);
        if (!checkUri.Item1)
          throw new XPException(new ArgumentNullException("a_user"));
        this.User = checkUri.Item2;
      }
      else
      {
        // Without a user URI the client is created for the empty user.
        this.User = ATUri.Empty;
      }

      if (a_simpleClient == true)
      {
        // Simple client create PresenceClient without events and contact sync
        // - less traffic caused by UC Agent
        this.PresenceClient = a_component.CreateSimpleClient(this.User.ToUserGuid());
      }
      else
      {
        this.PresenceClient = new AUPClient(this.Component.Root.Unity, this.User.ToUserGuid());
      }
      this.m_patterns = new ATObservableCollection<AUPAppointmentPattern>(true);
      this.m_appointments = new ATObservableCollection<AUPAppointment>(true);
    }

    /// <summary>
    /// Initializes a new instance of the XPUserPresence class.
    /// </summary>
    /// <exception cref="XPException">Non-fatal error.</exception>
    internal XPUserPresence(XPComponentPresence a_component, AUPClient a_client, ATObservableCollection<AUPAppointmentPattern> a_patterns,
      ATObservableCollection<AUPAppointment> a_appointments)
    {
      // The collections are taken over as they are. The caller's instances are shared and are
      // cleared on Dispose.
      if (a_component == null)
        throw new XPException(new ArgumentNullException(nameof(a_component)));
      if (a_client == null)
        throw new XPException(new ArgumentNullException(nameof(a_client)));

      this.Component = a_component;
      this.User = ATUri.Empty;
      this.PresenceClient = a_client;
      this.m_patterns = a_patterns;
      this.m_appointments = a_appointments;
    }
    #endregion Con-/Destructors


    #region Properties
    /// <summary>
    /// Current logged in user. Indicates the owner of this presence
    /// information.
    /// </summary>
    public ATUri User { get; private set; }
    

    /// <summary>
    /// Determines whether the user is connected to the presence server.
    /// This is an indirect way to determine whether the presence server is
    /// available because the user could log out.
    /// </summary>
    public Boolean IsOnline
    {
      get { return this.PresenceClient.IsConnected; }
    }

    /// <summary>
    /// A list of all available patterns as they are offered by this provider.
    /// As the list gets updated during execution (e.g. when the user's
    /// department changes) the NotifyPropertyChanged event for 'Patterns' is
    /// fired at each update.
    /// <para>
    /// The Patterns property will return an empty list as long as the
    /// PatternsAreLoaded property is false.
    /// </para>
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public IReadOnlyList<IAUPAppointmentPattern> Patterns
    {
      get
      {
        // An empty list triggers a load on read, without a change notification. The list stays
        // empty while offline or without PresenceRead, so each read queries again until patterns
        // arrive.
        if (this.m_patterns.Count == 0)
          this.UpdatePatterns(false);

        return this.m_patterns;
      }
    }

    /// <summary>
    /// A list of the user's appointments.
    /// When the list gets updated the NotifyPropertyChanged event for
    /// 'Appointments' is fired.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public IReadOnlyList<IAUPAppointment> Appointments
    {
      get
      {
        // Loads on first read like Patterns. Without ReadForeignAppoints the list stays empty and
        // every read tries again.
        if (this.m_appointments.Count == 0)
          this.UpdateAppointments(false);

        return this.m_appointments;
      }
    }

    /// <summary>
    /// Status values.
    /// </summary>
    [ATSupportPropertyChanged(true)]
    public IReadOnlyList<AUPAppointmentStatus> StatusList
    {
      get
      {
        // GetStatusList returns null while offline. A new empty list is then returned each time
        // and is not cached.
        var list = this.GetStatusList();
        if (list == null)
          list = new List<AUPAppointmentStatus>();
         return list;
      }
    }

    /// <summary>
    /// Current user can set presence.
    /// </summary>
    public Boolean CanSetPresence
    {
      // Setting presence needs ManageForeignAppoints as well as a connection.
      get { return this.IsOnline && this.UserCaps.AccessRights.HasFlag(AUPAccessRights.WriteAppointment); }
    }

    /// <summary>
    /// Current user can set team status.
    /// </summary>
    public Boolean CanSetCompanyStatusText
    {
      get { return this.IsOnline && this.UserCaps.AccessRights.HasFlag(AUPAccessRights.SetTeamStatusText); }
    }

    /// <summary>
    /// Current user can groupware sync.
    /// </summary>
    public Boolean CanGroupWareSync
    {
      get { return this.IsOnline && this.UserCaps.AccessRights.HasFlag(AUPAccessRights.ContactListSync); }
    }

    /// <summary>
    /// Call forwarding supported appointments.
    /// </summary>
    public IReadOnlyList<AUPCallForwardingAction> CallForwardingCaps
    {
      get
      {
        // While offline the shared empty list is returned and UserCaps is not queried.
        if (!this.IsOnline)
          return CallForwardingCapsEmpty;

        return this.UserCaps.CallForwardingCaps;
      }
    }

    /// <summary>
    /// Supported agent state actions.
    /// </summary>
    public IReadOnlyList<AUPAgentStateAction> AgentStateCaps
    {
      get
      {
        if (!this.IsOnline)
          return AgentStateCapsEmpty;

        return this.UserCaps.AgentStateCaps;
      }
    }

    /// <summary>
    /// Agent provider.
    /// </summary>
    public AUPAgentProvider AgentProvider
    {
      // Offline this comes from AUPUserCaps.Empty and is not checked against IsOnline, unlike the
      // caps lists.
      get { return this.UserCaps.AgentProvider; }
    }

    /// <summary>
    /// Agent flags, see <see cref="AUPAgentFlags"/>.
    /// </summary>
    public AUPAgentFlags AgentFlags
    {
      get { return this.UserCaps.AgentFlags; }
    }

    /// <summary>
    /// Templates for call forwarding, -&gt; direct, mobile, business, otherBusiness, home, otherHome, assistant, telephonist.
    /// </summary>
    /// <returns>Usable templates.</returns>
    public IReadOnlyList<Tuple<AUPNumberTemplate, XPCallNumber>>? CallForwardingTemplates
    {
      get
      {
        try
        {
          // Templates are cached only after a successful build. A missing configuration component
          // returns null without caching, and an exception falls through to the shared empty list,
          // so both are retried on the next read.
          if (this.m_forwardingTemplates == null)
          {
            var configComponent = this.Component.Root.GetComponent<XPComponentConfiguration>();
            if (configComponent == null)
              return null;

            var list = configComponent.Self.CallNumbers.Select(x =>
            {
              // Only call numbers whose type maps to a template other than None are kept. The null
              // tuples produced for the others are filtered out next.
              var numberTemplate = Extensions.XPPresenceExtensions.ToAUPNumberTemplate(x.Type);
              if (numberTemplate != AUPNumberTemplate.Off)
                return Tuple.Create(numberTemplate, x);
              return null;
            }).Where(x => x != null).ToList();
            
            m_forwardingTemplates = list;
            return list;
          }
        }
        catch
        {
          // ignore
        }

        if (this.m_forwardingTemplates == null)
          return CallForwardingTemplatesEmpty;

        return this.m_forwardingTemplates;
      }
    }
    #endregion Properties


    #region Methods
    #region Other methods
    /// <summary>
    /// Gets the next appointment info.
    /// </summary>
    /// <returns>the next appointment info text</returns>
    public String GetNextAppointmentInfo()
    {
      String info = String.Empty;

      try
      {
        // The info text is formatted for the current resource culture. A null appointment or a
        // blank InfoDisplay yields an empty string.
        var appointment = this.PresenceClient.GetNextAppointmentInfo(ATResourceServices.CurrentResourceCultureInfo);
        if (appointment != null)
        {
          info = appointment.InfoDisplay;
          if (!String.IsNullOrEmpty(info))
            info = ResX.Ids_ContactTeamInfo_NextAppointment(info);
          else
            info = String.Empty;
        }
      }
      catch (Exception ex)
      {
        // Failures are only traced, and the caller gets an empty string.
        XPLog.Presence.TRACE(ex);
      }

      return info;
    }

    /// <summary>
    /// Gets the next appointment info.
    /// </summary>
    /// <returns>The next appointment info text.</returns>
    public Task<String> GetNextAppointmentInfoAsync()
    {
      // Runs on the thread pool so that the server call does not block the calling thread.
      return Task.Run(() => this.GetNextAppointmentInfo());
    }


    /// <summary>
    /// Refresh Appointments list.
    /// </summary>
    public Task RefreshAppointmentsAsync()
    {
      return Task.Run(() => this.UpdateAppointments());
    }
    /// <summary>
    /// Set presence async.
    /// </summary>
    /// <param name="a_pattern"></param>
    /// <param name="a_period"></param>
    /// <returns></returns>
    /// <exception cref="XPException">Non-fatal error.</exception>
    public Task SetPresenceAsync(IAUPAppointmentPattern a_pattern, AUPPeriod a_period)
    {
      // A null period becomes unspecified here. The synchronous SetPresence rejects null.
      if (a_period == null)
        a_period = AUPPeriod.NewPeriodUnspecified;

      return Task.Run(() => this.SetPresence(a_pattern, a_period));
    }

    /// <summary>
    /// Set presence async.
    /// </summary>
    /// <param name="a_pattern"></param>
    /// <param name="a_duration"></param>
    /// <returns></returns>
    /// <exception cref="XPException">Non-fatal error.</exception>
    public Task SetPresenceAsync(IAUPAppointmentPattern a_pattern, AUPStatusDurations a_duration)
    {
      return Task.Run(() => this.SetPresence(a_pattern, AUPPeriod.NewPeriod(a_duration, null)));
    }
    /// <summary>
    /// Set presence async.
    /// </summary>
    /// <param name="a_pattern"></param>
    /// <param name="a_localEndTime"></param>
    /// <returns></returns>
    /// <exception cref="XPException">Non-fatal error.</exception>
    public Task SetPresenceAsync(IAUPAppointmentPattern a_pattern, DateTime a_localEndTime)
    {
      return Task.Run(() => this.SetPresence(a_pattern, AUPPeriod.NewPeriod(a_localEndTime, null)));
    }
    /// <summary>
    /// Set status from XPhone.
    /// </summary>
    /// <param name="a_status"></param>
    /// <param name="a_duration"></param>
    /// <param name="a_localEndTime"></param>
    /// <param name="a_forwarding"></param>
    /// <param name="a_agentState"></param>
    /// <param name="a_statusText"></param>
    /// <returns></returns>
    /// <exception cref="XPException">Non-fatal error.</exception>
    public Task SetPresenceAsync(AUPAppointmentStatus a_status,
      AUPStatusDurations? a_duration = null, DateTime? a_localEndTime = null, String? a_statusText = null,
      AUPCallForwarding? a_forwarding = null, AUPAgentState? a_agentState = null)
    {
      // These checks throw synchronously, with plain argument exceptions instead of XPException,
      // before any task is started.
      if (a_status == null)
        throw new ArgumentNullException(nameof(a_status));

      // Only one end condition is allowed. With neither given, the period is unspecified.
      if (a_duration != null && a_localEndTime != null)
        throw new ArgumentException("Either a_duration or a_localEndTime should be null");

      var appointment = new AUPAppointment();

      appointment.StatusGuid = a_status.StatusGuid;
      if (a_duration != null)
        appointment.ValidityPeriod = AUPPeriod.NewPeriod(a_duration.Value);
      else if (a_localEndTime != null)
        appointment.ValidityPeriod = AUPPeriod.NewPeriod(a_localEndTime.Value);
      else
        appointment.ValidityPeriod = AUPPeriod.NewPeriodUnspecified;

      // Blank text is not attached. SetPresence then fills in the status name instead.
      if (!String.IsNullOrWhiteSpace(a_statusText))
        appointment.SetData(new AUPTeamStatusText() { Enabled = true, Value = a_statusText });

      // Forwarding and agent state are attached only when enabled. Passing a disabled object has
      // the same effect as passing null.
      if (a_forwarding is not null && a_forwarding.Enabled)
        appointment.SetData(a_forwarding);

      if (a_agentState is not null && a_agentState.Enabled)
        appointment.SetData(a_agentState);

      // OriginName stays null when there is no Self contact.
      appointment.OriginName = this.Component.Root.Self?.DisplayName;
      return Task.Run(() => this.SetPresence(appointment));
    }

    /// <summary>
    /// Set status from XPhone.
    /// </summary>
    /// <param name="a_status"></param>
    /// <returns></returns>
    /// <exception cref="XPException">Non-fatal error.</exception>
    public Task SetPresenceAsync(AUPAppointment a_status)
    {
      return Task.Run(() => this.SetPresence(a_status));
    }

    /// <summary>
    /// Set company/team status.
    /// </summary>
    /// <returns></returns>
    public Task SetCompanyStatusTextAsync(String? a_newText)
    {
      // Null or blank text is still sent, as an empty enabled value.
      if (String.IsNullOrWhiteSpace(a_newText))
        a_newText = String.Empty;

      return Task.Run(() =>
      {
        this.PresenceClient.SetCurrentAppointmentData(new AUPCompanyStatusText() { Enabled = true, Value = a_newText });
      });
    }

    /// <summary>
    /// Start groupware sync if user rights allow this. Returns count of synced contacts or something less than zero if unsuccessful, 0 is returned if groupware sync is not needed.
    /// </summary>
    public Task<Int32> StartGroupWareSyncAsync(Boolean? a_showUI = null)
    {
      // Also returns 0 while offline, since CanGroupWareSync requires IsOnline.
      if (!this.CanGroupWareSync)
        return Task.FromResult(0);

      String? configuredClient = null;
      // Mail clients other than Outlook and Notes pass null as the configured client.
      switch (this.Component.Root.Main.DefaultMailClient)
      {
        case XPComponentMain.MailClient.Outlook:
          configuredClient = "Outlook";
          break;

        case XPComponentMain.MailClient.Notes:
          configuredClient = "Notes";
          break;
      }

      // The sync factory is resolved by its assembly-qualified name at run time, so this assembly
      // has no compile-time reference to it. Exceptions thrown inside the invoked method arrive
      // wrapped in TargetInvocationException.
      var syncFactory = Type.GetType("CALBEREL.Atlas.XPhoneConnector.CALBERELXpSyncFactory, XpSyncInterface");
      var startMethod = syncFactory.GetMethod("StartGroupWareSyncAsync", new Type[] { typeof(String), typeof(Boolean?) });
      return startMethod.Invoke(null, new Object?[] { configuredClient, a_showUI }) as Task<Int32>;
    }
    #endregion Other methods


    #region Internal methods
    /// <summary>
    /// Gets User Caps.
    /// </summary>
    internal AUPUserCaps UserCaps
    {
      get
      {
        try
        {
          // Offline or on error this returns AUPUserCaps.Empty. All rights checks built on it,
          // such as CanSetPresence and CanGroupWareSync, then read as not granted.
          if (this.PresenceClient.IsConnected)
            return this.PresenceClient.UserCaps;
        }
        catch (Exception ex)
        {
          XPLog.Presence.ERROR(ex);
        }

        return AUPUserCaps.Empty;
      }
    }

    /// <summary>
    /// Get user config.
    /// </summary>
    internal AUPUserConfig? GetConfig()
    {
      try
      {
        // A CompareExchange with null for both value and comparand is an atomic read of the cached
        // config. It never changes the field.
        var config = Interlocked.CompareExchange(ref this.m_config, null, null);
        if (config == null && this.PresenceClient.IsConnected)
        {
          config = this.PresenceClient.UserConfig;
          // Only the thread whose config actually got stored attaches the extension, so the
          // extension is added once even when two threads load the config at the same time.
          // Returning the field instead of the local gives every caller that stored instance.
          if (Interlocked.CompareExchange(ref this.m_config, config, null) == null)
          {
            config.Extensions.Add(this.PresenceClientExtension);
          }
        }
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
        throw;
      }

      return this.m_config;
    }

    /// <summary>
    /// Gets status values.
    /// </summary>
    /// <returns></returns>
    internal IReadOnlyList<AUPAppointmentStatus>? GetStatusList()
    {
      try
      {
        // Atomic read of the cached list. Loading and publishing work the same way as in
        // GetConfig, but no extension is attached here.
        var statusList = Interlocked.CompareExchange(ref this.m_statusList, null, null);
        if (statusList == null && this.PresenceClient.IsConnected)
        {
          // Statuses flagged Endless are left out, so they are never offered through StatusList.
          statusList = this.PresenceClient.UserCaps.StatusList.Cast<AUPAppointmentStatus>().Where(x => !x.Flags.HasFlag(AUPStatusFlags.Endless)).ToList();
          Interlocked.CompareExchange(ref this.m_statusList, statusList, null);
        }
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
        throw;
      }

      return this.m_statusList;
    }


    /// <summary>
    /// Update patterns
    /// </summary>
    internal void UpdatePatterns(Boolean a_raisePropertyChanged = true)
    {
      try
      {
        AUPAppointmentPatternCollection? patterns = null;
        if (this.PresenceClient.IsConnected && this.UserCaps.AccessRights.HasFlag(AUPAccessRights.ReadAppointmentPattern))
          patterns = this.PresenceClient.AppointmentPatterns;

        if (patterns != null)
        {
          var patternsIn = patterns.Cast<AUPAppointmentPattern>();
          patternsIn.ForEach(p => p.Extensions.Add(this.PresenceClientExtension));
          // New items get the extension before they are swapped in, so observers never see an item
          // without it. Swap returns the previous items, which are then detached so they no longer
          // point at this client.
          var patternsOut = this.m_patterns.Swap(patternsIn);
          patternsOut.ForEach(p => p.Extensions.Clear());

          if (a_raisePropertyChanged)
          {
            this.RaisePropertyChanged<IReadOnlyList<IAUPAppointmentPattern>>(PatternsProperty, patternsOut, this.m_patterns);
          }
        }
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
      }
    }
    /// <summary>
    /// Update appointments
    /// </summary>
    internal void UpdateAppointments(Boolean a_raisePropertyChanged = true)
    {
      try
      {
        AUPAppointmentCollection? appointments = null;
        if (this.PresenceClient.IsConnected && this.UserCaps.AccessRights.HasFlag(AUPAccessRights.ReadAppointment))
          appointments = this.PresenceClient.Appointments;

        if (appointments != null)
        {
          var appointmentsIn = appointments.Cast<AUPAppointment>();
          // Same order as in UpdatePatterns: attach to the new items, swap them in, then clear
          // extensions on the items that were removed.
          appointmentsIn.ForEach(p => p.Extensions.Add(this.PresenceClientExtension));
          var appointmentsOut = this.m_appointments.Swap(appointmentsIn);
          appointmentsOut.ForEach(p => p.Extensions.Clear());

          if (a_raisePropertyChanged)
          {
            this.RaisePropertyChanged<IReadOnlyList<IAUPAppointment>>(AppointmentsProperty, appointmentsOut, this.m_appointments);
          }
        }
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
      }
    }


    /// <summary>
    /// Resets the component.
    /// </summary>
    internal void Reset(Boolean a_raisePropertyChanged = true)
    {
      try
      {
        // Takes the cached config out of the field so the next GetConfig loads it again. Its
        // extensions are cleared so the detached config no longer refers to this client.
        var config = Interlocked.CompareExchange(ref this.m_config, null, this.m_config);
        if (config != null)
        {
          config.Extensions.Clear();
        }

        // Dropping the cached list makes the next StatusList read fetch it again from the server.
        // The change notification lets bindings re-read it.
        var statusList = Interlocked.CompareExchange(ref this.m_statusList, null, this.m_statusList);
        if (statusList != null)
        {
          statusList.ForEach(s => s.Extensions.Clear());

          if (a_raisePropertyChanged)
          {
            this.RaisePropertyChanged<IReadOnlyList<AUPAppointmentStatus>>(StatusListProperty);
          }
        }
        
      }
      catch
      {
        // ignore
      }
    }
    /// <summary>
    /// Set presence.
    /// </summary>
    /// <param name="a_pattern"></param>
    /// <param name="a_period"></param>
    /// <param name="a_deleteCurrent"></param>
    internal void SetPresence(IAUPAppointmentPattern a_pattern, AUPPeriod a_period, Boolean a_deleteCurrent = true)
    {
      try
      {
        if (a_pattern == null)
          throw new XPException(new ArgumentNullException(nameof(a_pattern)));

        if (a_period == null)
          throw new XPException(new ArgumentNullException(nameof(a_period)));

        var flags = AUPAddAppointmentFlags.Default;
        // Deleting the current appointment removes both private and public ones before the new one
        // is added.
        if (a_deleteCurrent)
          flags |= AUPAddAppointmentFlags.DeleteCurrentInternal | AUPAddAppointmentFlags.DeleteCurrentExternal;

        XPLog.Presence.INFO("Adding appointment for user {0}: {1}, {2}, flags={3}", this.User, a_pattern, a_period, flags);

        // The pattern must be an AUPAppointmentPattern. Any other implementation fails the cast,
        // and the exception is logged and rethrown.
        this.PresenceClient.AddAppointment((AUPAppointmentPattern)a_pattern, a_period, flags);
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
        throw;
      }
    }
    /// <summary>
    /// Set presence.
    /// </summary>
    /// <param name="a_status"></param>
    /// <param name="a_period"></param>
    /// <param name="a_deleteCurrent"></param>
    internal void SetPresence(AUPAppointmentStatus a_status, AUPPeriod a_period, Boolean a_deleteCurrent = true)
    {
      try
      {
        if (a_status == null)
          throw new XPException(new ArgumentNullException(nameof(a_status)));

        if (a_period == null)
          throw new XPException(new ArgumentNullException(nameof(a_period)));

        var flags = AUPAddAppointmentFlags.Default;
        if (a_deleteCurrent)
          flags |= AUPAddAppointmentFlags.DeleteCurrentInternal | AUPAddAppointmentFlags.DeleteCurrentExternal;

        XPLog.Presence.INFO("Adding appointment for user {0}: {1}, {2}, flags={3}", this.User, a_status, a_period, flags);

        this.PresenceClient.AddAppointment(a_status, a_period, flags);
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
        throw;
      }
    }
    /// <summary>
    /// Set status and (if available) status text.
    /// </summary>
    internal void SetPresence(AUPAppointment a_appointment, Boolean a_deleteCurrent = true, Boolean a_updateCurrent = false)
    {
      try
      {
        if (a_appointment == null)
          throw new XPException(new ArgumentNullException(nameof(a_appointment)));

        if (a_appointment.StatusGuid.IsEmptyGuid)
          throw new XPException(new ArgumentException("a_appointment.StatusGuid"));

        // When the appointment carries no enabled, non-blank team status text, the status name is
        // used. The team status therefore always carries text.
        var existingAppData = a_appointment.TeamStatusText;
        if (existingAppData == null || existingAppData.Enabled == false || string.IsNullOrWhiteSpace(existingAppData.Value))
        {
          a_appointment.SetData(new AUPTeamStatusText() { Enabled = true, Value = this.PresenceClient.FindStatusName(a_appointment) });
        }

        var flags = AUPAddAppointmentFlags.Default;
        if (a_deleteCurrent)
          flags |= AUPAddAppointmentFlags.DeleteCurrentInternal | AUPAddAppointmentFlags.DeleteCurrentExternal;

        // UpdateAppointment takes no flags, so a_deleteCurrent only affects the add path. Here the
        // flags appear only in the log line.
        if (a_updateCurrent == true)
        {
          XPLog.Presence.INFO("Updating appointment for user {0}: {1}, flags={2}", this.User, a_appointment, flags);

          this.PresenceClient.UpdateAppointment(a_appointment);
        }
        else
        {
          XPLog.Presence.INFO("Adding appointment for user {0}: {1}, flags={2}", this.User, a_appointment, flags);

          this.PresenceClient.AddAppointment(a_appointment, flags);
        }
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
        throw;
      }
    }

    /// <summary>
    /// Updates multiple appointments based on the given guids of previous status.
    /// </summary>
    internal void UpdateAppointments(List<ATGuid> a_delete, AUPAppointment a_newAppointment)
    {
      try
      {
        if (a_delete == null)
          throw new XPException(new ArgumentNullException(nameof(a_delete)));
        if (a_newAppointment == null)
          throw new XPException(new ArgumentNullException(nameof(a_newAppointment)));

        // Fills the team status text from the status name, same rule as SetPresence.
        var existingAppData = a_newAppointment.TeamStatusText;
        if (existingAppData == null || existingAppData.Enabled == false || string.IsNullOrWhiteSpace(existingAppData.Value))
        {
          a_newAppointment.SetData(new AUPTeamStatusText() { Enabled = true, Value = this.PresenceClient.FindStatusName(a_newAppointment) });
        }

        // Current appointments are removed before the listed ones are replaced. The new
        // appointment is therefore not deleted along with them.
        this.PresenceClient.DeleteCurrentAppointments(AUPAddAppointmentFlags.DeleteCurrentInternal | AUPAddAppointmentFlags.DeleteCurrentExternal);

        var appointments = new List<AUPAppointment>() { a_newAppointment };
        this.PresenceClient.UpdateAppointments(a_delete, appointments);
      }
      catch (Exception ex)
      {
        XPLog.Presence.ERROR(ex);
        throw;
      }
    }

    /// <summary>
    /// Prevent first access from totally blocking the XP-Client-UI-Thread
    /// </summary>
    internal Task InitAsync()
    {
      // The caps are loaded in the background so that the first UserCaps access does not block the
      // UI thread.
      return this.PresenceClient.InitCapsAsync(false);
    }
    #endregion Internal methods
    #endregion Methods


    #region Internal properties
    /// <summary>
    /// Get PresenceClientExtension.
    /// </summary>
    internal AUPClientExtension PresenceClientExtension
    {
      get
      {
        if (this.m_extension == null)
        {
          var ext = new AUPClientExtension(this.PresenceClient);
          // Two threads may each build an extension here, but only the one that gets stored
          // receives CachedPatterns. The getter returns the field, so callers always get the
          // stored instance and the other one is dropped.
          if (Interlocked.CompareExchange(ref this.m_extension, ext, null) == null)
          {
            ext.CachedPatterns = new ATReadOnlyObservableCollection<IAUPAppointmentPattern>(this.m_patterns); // Cache patterns
          }
        }
        return this.m_extension;
      }
    }
    #endregion Internal properties


    #region Dispose pattern
    /// <summary>
    /// Destructor. Clean up unmanaged resources.
    /// </summary>
    ~XPUserPresence()
    {
      this.Dispose(false);
    }

    /// <summary>
    /// Cleans up all resources that are being used.
    /// </summary>
    public void Dispose()
    {
      this.Dispose(true);
      GC.SuppressFinalize(this);
    }


    /// <summary>
    /// Cleans up all resources that are being used. MUST only be called by
    /// Dispose(). The standard way of implementing the dispose pattern with
    /// a Finalizer.
    /// </summary>
    /// <param name="a_disposing">
    /// Indicates whether the method was called by the Dispose method
    /// (true) or by the Finalizer (false).
    /// </param>
    protected virtual void Dispose(Boolean a_disposing)
    {
      // The flag is set first, so repeated or finalizer calls do nothing after the first run.
      if (!this.m_disposed)
      {
        this.m_disposed = true;

        // No change notification is raised during disposal.
        this.Reset(false);

        try
        {
          // Clearing CachedPatterns drops the extension's reference to the pattern collection.
          var ext = this.m_extension;
          if (ext != null)
          {
            ext.CachedPatterns = null;
          }
        }
        catch
        {
          // ignore
        }

        try
        {
          // Swap with null empties the collection and returns the old items, which are then
          // detached. Each step has its own try, so one failure does not skip the later ones.
          this.m_patterns.Swap(null).ForEach(p => p.Extensions.Clear());
        }
        catch
        {
          // ignore
        }

        try
        {
          this.m_appointments.Swap(null).ForEach(p => p.Extensions.Clear());
        }
        catch
        {
          // ignore
        }

        // The client is disposed last, after all items have been detached from its extension.
        ATCSServices.SafeDispose(this.PresenceClient, a_disposing);
      }
    }
    #endregion Dispose pattern


    #region Constants
    /// <summary>Property definition.</summary>
    public static readonly ATPropertyInfo PatternsProperty = ATPropertyInfo.Create<XPUserPresence>(x => x.Patterns);
    /// <summary>Property definition.</summary>
    public static readonly ATPropertyInfo AppointmentsProperty = ATPropertyInfo.Create<XPUserPresence>(x => x.Appointments);
    /// <summary>Property definition.</summary>
    public static readonly ATPropertyInfo StatusListProperty = ATPropertyInfo.Create<XPUserPresence>(x => x.StatusList);


    /// <summary>
    /// No call forwarding caps.
    /// </summary>
    internal static readonly IReadOnlyList<AUPCallForwardingAction> CallForwardingCapsEmpty = new List<AUPCallForwardingAction>().AsReadOnly();
    /// <summary>
    /// No agent state caps.
    /// </summary>
    internal static readonly IReadOnlyList<AUPAgentStateAction> AgentStateCapsEmpty = new List<AUPAgentStateAction>().AsReadOnly();
    /// <summary>
    /// No forwarding templates.
    /// </summary>
    internal static readonly IReadOnlyList<Tuple<AUPNumberTemplate, XPCallNumber>> CallForwardingTemplatesEmpty = new List<Tuple<AUPNumberTemplate, XPCallNumber>>();
    #endregion Constants
  }
}
