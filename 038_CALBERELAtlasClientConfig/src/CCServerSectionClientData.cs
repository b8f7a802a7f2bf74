/*
 * A server-saved section of client data: flags, a voicemail number, a data-source id, a list of
 * recent forwardings and three least-recently-used string lists. The lists are serialized into the
 * cache by SetList. OnCacheChanged rebuilds the list fields from the cache under SyncSection, and
 * the getters return those fields. A list setter therefore only writes the cache, and its getter
 * keeps returning the list built at the last OnCacheChanged. Boolean flags fall back to the public
 * defaults when their keys are missing.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Collection;

namespace CALBEREL.Atlas.ClientConfig
{
  [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
  [System.Configuration.SettingsGroupName("ClientData")]
  public class CCServerSectionClientData: CCServerSectionBase
  {
    /// <summary>
    /// These defaults are used by the getters below when a key is missing from the cache.
    /// </summary>
    public static readonly bool CallCenterTelephoneBusyAutoBreakDefault = true;
    public static readonly bool AllowEditLogSettingsDefault = true;
    public static readonly bool EnforceClientLogCommonDefault = false;
    public static readonly bool EnforceClientLogClientServerCommunicationDefault = false;
    public static readonly bool ClientLogsRequestedByServerDefault = false;
    /// <summary>
    /// Maximum counts passed to each least-recently-used list when it is created or rebuilt.
    /// </summary>
    private const int AgentLruMaxCount = 5;
    private const int ForwardingLruMaxCount = 5;
    private const int VmcalledLruMaxCount = 5;
    /// <summary>
    /// Starts empty and is replaced only by OnCacheChanged.
    /// </summary>
    private IReadOnlyList<CCCustomData> m_recentForwarding = new List<CCCustomData>();

    private ATLeastRecentlyUsedList<string> m_agentLru = new ATLeastRecentlyUsedList<string>(AgentLruMaxCount);

    private ATLeastRecentlyUsedList<string> m_forwardingLru = new ATLeastRecentlyUsedList<string>(ForwardingLruMaxCount);

    private ATLeastRecentlyUsedList<string> m_vmcalledLru = new ATLeastRecentlyUsedList<string>(VmcalledLruMaxCount);

    internal CCServerSectionClientData(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
    {
    }

    public CCServerSectionClientData GetSnapshot()
    {
      lock(CCUserSettings.SyncConfigFileAccess)
      {
        // SettingsBase is named in full because this file does not import System.Configuration.
        var snapshot = (CCServerSectionClientData) System.Configuration.SettingsBase.Synchronized(new CCServerSectionClientData(SettingsKey, UserSettings));
        // The snapshot gets a copy of the entries, but its list fields stay empty until
        // OnCacheChanged runs on it.
        snapshot.Cache = new CCCache(CacheAccess);
        snapshot.IsReadOnly = false;
        return snapshot;
      }
    }

    public override CCSectionBase GetBaseSnapshot()
    {
      return GetSnapshot();
    }

    public override CCServerSectionType GetServerSectionType()
    {
      return CCServerSectionType.ClientData;
    }

    internal override void OnCacheChanged()
    {
      lock (SyncSection)
      {
        // Each field is replaced by a new object rather than changed in place, so a list a caller
        // already holds stays as it was.
        m_recentForwarding = GetList<CCCustomData>("RecentForwarding");
        // Each LRU list is rebuilt with its maximum count from the list stored under its key.
        m_agentLru = new ATLeastRecentlyUsedList<string>(AgentLruMaxCount, GetList<string>("AgentLru"));
        m_forwardingLru = new ATLeastRecentlyUsedList<string>(ForwardingLruMaxCount, GetList<string>("ForwardingLru"));
        m_vmcalledLru = new ATLeastRecentlyUsedList<string>(VmcalledLruMaxCount, GetList<string>("VmcalledLru"));
      }
    }

    public IReadOnlyList<CCCustomData> RecentForwarding
    {
      get { return m_recentForwarding; }
      set
      {
        lock (SyncSection)
        {
          // The value is stored in the cache under the same key that OnCacheChanged reads back.
          SetList("RecentForwarding", value);
        }
      }
    }

    public ATLeastRecentlyUsedList<string> AgentLru
    {
      get { return m_agentLru; }
      set
      {
        lock (SyncSection)
        {
          // The LRU list is turned into a plain read-only list before it is stored.
          SetList("AgentLru", value.AsReadOnlyList());
        }
      }
    }

    public ATLeastRecentlyUsedList<string> ForwardingLru
    {
      get { return m_forwardingLru; }
      set
      {
        lock (SyncSection)
        {
          SetList("ForwardingLru", value.AsReadOnlyList());
        }
      }
    }

    public ATLeastRecentlyUsedList<string> VmcalledLru
    {
      get { return m_vmcalledLru; }
      set
      {
        lock (SyncSection)
        {
          SetList("VmcalledLru", value.AsReadOnlyList());
        }
      }
    }

    public string VoicemailConfigurationNumber
    {
      get { return GetString("VoicemailConfigurationNumber", String.Empty); }
      set { Set("VoicemailConfigurationNumber", value); }
    }

    public bool ShouldPinContactCardByOpening
    {
      get { return GetBool("ShouldPinContactCardByOpening", false); }
      set { Set("ShouldPinContactCardByOpening", value); }
    }

    public ATGuid TeamPanelSelectedDataSourceForSearch
    {
      get { return GetGuid("TeamPanelSelectedDataSourceForSearch", ATGuid.Empty); }
      set { Set("TeamPanelSelectedDataSourceForSearch", value); }
    }

    public bool DatevAutomaticSubmitionEnabled
    {
      // Unlike most flags here, this one defaults to true when missing.
      get { return GetBool("DatevAutomaticSubmitionEnabled", true); }
      set { Set("DatevAutomaticSubmitionEnabled", value); }
    }

    public bool ShowJournalSearchBar
    {
      get { return GetBool("ShowJournalSearchBar", true); }
      set { Set("ShowJournalSearchBar", value); }
    }

    public bool ShowAppointmentSearchBar
    {
      get { return GetBool("ShowAppointmentSearchBar", false); }
      set { Set("ShowAppointmentSearchBar", value); }
    }

    public bool CallCenterEnabled
    {
      // No setter is declared here, so this value is only read from the cache and is false when
      // missing.
      get { return GetBool("CallCenterEnabled", false); }
    }

    public bool CallCenterTelephoneBusyAutoBreak
    {
      get
      {
        return GetBool("CallCenterTelephoneBusyAutoBreak", CallCenterTelephoneBusyAutoBreakDefault);
      }
      set
      {
        // These setters refuse to write when the section is read only, throwing before Set is
        // called.
        if(IsReadOnly)
        {
          throw new InvalidOperationException("Section is read only.");
        }
        Set("CallCenterTelephoneBusyAutoBreak", value);
      }
    }

    public bool AllowEditLogSettings
    {
      get
      {
        return GetBool("AllowEditLogSettings", AllowEditLogSettingsDefault);
      }
      set
      {
        if(IsReadOnly)
        {
          throw new System.InvalidOperationException("Section is read only.");
        }
        Set("AllowEditLogSettings", value);
      }
    }

    public bool EnforceClientLogCommon
    {
      get
      {
        return GetBool("EnforceClientLogCommon", EnforceClientLogCommonDefault);
      }
      set
      {
        if(IsReadOnly)
        {
          throw new System.InvalidOperationException("Section is read only.");
        }
        Set("EnforceClientLogCommon", value);
      }
    }

    public bool EnforceClientLogClientServerCommunication
    {
      get
      {
        return GetBool("EnforceClientLogClientServerCommunication", EnforceClientLogClientServerCommunicationDefault);
      }
      set
      {
        if(IsReadOnly)
        {
          throw new System.InvalidOperationException("Section is read only.");
        }
        Set("EnforceClientLogClientServerCommunication", value);
      }
    }

    public bool ClientLogsRequestedByServer
    {
      get
      {
        return GetBool("ClientLogsRequestedByServer", ClientLogsRequestedByServerDefault);
      }
      set
      {
        if(IsReadOnly)
        {
          throw new System.InvalidOperationException("Section is read only.");
        }
        Set("ClientLogsRequestedByServer", value);
      }
    }
  }
}
