/*
 * A settings section under the group ReminderAppDataLocal with an offline cache and a log string,
 * both empty when missing. GetSnapshot copies the cache under the config-file lock into a new
 * section that can be written.
 */
using System;
using CALBEREL.Atlas.Connection;
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
  [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
  [SettingsGroupName("ReminderAppDataLocal")]
  public class CCSectionReminderAppDataLocal: CCSectionBase
  {
    internal CCSectionReminderAppDataLocal( string aSettingsKey, CCUserSettings aUserSettings ) : base(aSettingsKey, aUserSettings)
    {
    }
    public CCSectionReminderAppDataLocal GetSnapshot()
    {
      lock(CCUserSettings.SyncConfigFileAccess)
      {
        var snapshot = (CCSectionReminderAppDataLocal) Synchronized(new CCSectionReminderAppDataLocal(SettingsKey, UserSettings));
        // The snapshot works on its own copy of the entries, not on this section's cache.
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

    /// <summary>
    /// An empty string is the default when the key is missing.
    /// </summary>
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
  }
}
