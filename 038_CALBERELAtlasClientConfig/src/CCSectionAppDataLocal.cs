/*
 * A settings section stored under the group AppDataLocal by the local file settings provider, with
 * a desktop wallpaper path. GetSnapshot makes a writable copy of the current cache under the
 * config-file lock.
 */
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
  [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
  [SettingsGroupName("AppDataLocal")]
  public class CCSectionAppDataLocal: CCSectionBase
  {
    internal CCSectionAppDataLocal(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
    {
    }

    public CCSectionAppDataLocal GetSnapshot()
    {
      lock(CCUserSettings.SyncConfigFileAccess)
      {
        var snapshot = (CCSectionAppDataLocal) Synchronized(new CCSectionAppDataLocal(SettingsKey, UserSettings));
        // The snapshot gets its own copy of the entries, so changes to it leave this section's
        // cache as it is.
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
    /// This section has no fields derived from the cache, so there is nothing to rebuild.
    /// </summary>
    internal override void OnCacheChanged()
    {
      lock (SyncSection)
      {
      }
    }

    public string DesktopWallPaper
    {
      // A missing key yields an empty string.
      get { return GetString("DesktopWallPaper", ""); }
      set { Set("DesktopWallPaper", value); }
    }
  }
}
