/*
 * Exposes one softphone setting through a CCSectionBase section. GetSnapshot builds a fresh
 * synchronized section over the same settings key and user settings while holding the shared
 * config file lock. The obsolete property reads and writes the single key from
 * CCKeys.SoftphoneAppDataLocal.
 */
using System;
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
    [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("AppDataSoftphone")]
    public class CCSectionAppDataSoftphone : CCSectionBase
    {
        internal CCSectionAppDataSoftphone(String aSettingsKey, CCUserSettings aUserSettings)
          : base(aSettingsKey, aUserSettings)
        {
        }

        #region GetSnapshot

        public CCSectionAppDataSoftphone GetSnapshot()
        {
            lock (CCUserSettings.SyncConfigFileAccess)
            {
                // The snapshot is a new instance wrapped by Synchronized. It gets its own CCCache
                // built from CacheAccess and is marked writable by setting IsReadOnly to false.
                CCSectionAppDataSoftphone data_snapshot = (CCSectionAppDataSoftphone)CCSectionAppDataSoftphone.Synchronized(new CCSectionAppDataSoftphone(SettingsKey, UserSettings));
                data_snapshot.Cache = new CCCache(CacheAccess);
                data_snapshot.IsReadOnly = false;

                return data_snapshot;
            }
        }

        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }

        #endregion GetSnapshot

        #region OnCacheChanged
        internal override void OnCacheChanged()
        {
            // We will enter this function from an arbitrary thread! Lock all access to CCSectionAppDataSoftphone.
            lock (SyncSection) { }

        }
        #endregion OnCacheChanged

        [Obsolete]
        public bool AutoSelectedSoftphoneDeviceChange
        {
            get { return GetBool(CCKeys.SoftphoneAppDataLocal.AutoSelectedSoftphoneDeviceChange, false); }
            set { Set(CCKeys.SoftphoneAppDataLocal.AutoSelectedSoftphoneDeviceChange, value); }
        }
    }
}
