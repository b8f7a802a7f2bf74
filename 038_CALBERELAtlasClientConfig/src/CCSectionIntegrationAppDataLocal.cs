/*
 * A settings section under the group IntegrationAppDataLocal holding an offline cache and a Teams
 * user name and connection token. Each string defaults to empty when its key is missing, and
 * GetSnapshot returns a writable copy of the cache.
 */
using System;
using CALBEREL.Atlas.ClientConfig;
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
  [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
  [SettingsGroupName("IntegrationAppDataLocal")]
  public class CCSectionIntegrationAppDataLocal: CCSectionBase
  {
    internal CCSectionIntegrationAppDataLocal( string aSettingsKey, CCUserSettings aUserSettings ) : base(aSettingsKey, aUserSettings)
    {
    }
    public CCSectionIntegrationAppDataLocal GetSnapshot()
    {
      lock(CCUserSettings.SyncConfigFileAccess)
      {
        // Holding SyncConfigFileAccess while copying keeps the copy from interleaving with other
        // code that takes the same lock around config-file access.
        var snapshot = (CCSectionIntegrationAppDataLocal) Synchronized(new CCSectionIntegrationAppDataLocal(SettingsKey, UserSettings));
        snapshot.Cache = new CCCache(CacheAccess);
        snapshot.IsReadOnly = false;
        return snapshot;
      }
    }

    public override CCSectionBase GetBaseSnapshot()
    {
      return GetSnapshot();
    }

    /// <summary>
    /// No fields are derived from the cache, so a cache change needs no work here.
    /// </summary>
    internal override void OnCacheChanged()
    {
    }

    public string OfflineCache
    {
      get { return GetString("OfflineCache", String.Empty); }
      set { Set("OfflineCache", value); }
    }

    public string TeamsUserName
    {
      get { return GetString("TeamsUserName", String.Empty); }
      set { Set("TeamsUserName", value); }
    }

    public string TeamsConnectionToken
    {
      // The token is kept as a plain cache entry, like the other strings of this section.
      get { return GetString("TeamsConnectionToken", String.Empty); }
      set { Set("TeamsConnectionToken", value); }
    }
  }
}
