/*
 * A settings section under the group ContactListAppDataLocal with an offline cache, a log string
 * and the last selected team panel tab. GetSnapshot takes the config-file lock, creates a new
 * section with the same key and owner, and gives it a copy of the cache that can be written.
 */
using System;
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
  [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
  [SettingsGroupName("ContactListAppDataLocal")]
  public class CCSectionContactListAppDataLocal: CCSectionBase
  {
    internal CCSectionContactListAppDataLocal(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
    {
    }

    public CCSectionContactListAppDataLocal GetSnapshot()
    {
      lock(CCUserSettings.SyncConfigFileAccess)
      {
        var snapshot = (CCSectionContactListAppDataLocal) Synchronized(new CCSectionContactListAppDataLocal(SettingsKey, UserSettings));
        // The copied cache decouples the snapshot, so its edits leave this section's entries
        // unchanged.
        snapshot.Cache = new CCCache(CacheAccess);
        snapshot.IsReadOnly = false;
        return snapshot;
      }
    }

    public override CCSectionBase GetBaseSnapshot()
    {
      return GetSnapshot();
    }

    internal override void OnCacheChanged()
    {
    }

    public string OfflineCache
    {
      get { return GetString("OfflineCache", String.Empty); }
      set { Set("OfflineCache", value); }
    }

    public string Log
    {
      get { return GetString("Log", String.Empty); }
      set { Set("Log", value); }
    }

    public System.Guid LastSelectedTeamPanelTab
    {
      // GetGuid yields an ATGuid, ATGuid.Empty when the key is missing, and its Guid is returned.
      get { return GetGuid("LastSelectedTeamPanelTab", ATGuid.Empty).Guid; }
      set { Set<System.Guid>("LastSelectedTeamPanelTab", value); }
    }

  }
}
