using System;
using System.Collections.Generic;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.License;
using System.Configuration;


namespace CALBEREL.Atlas.ClientConfig
{

    /// <summary>
    /// License section. Features are kept as a set rebuilt on every cache change, so HasFeature
    /// does not parse the cache on each call.
    /// </summary>
    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("License")]
    public class CCServerSectionLicense : CCServerSectionBase
    {
        private HashSet<ATFeature> m_Features = new HashSet<ATFeature>();


        #region Construction


        internal CCServerSectionLicense(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }

        /// <summary>
        /// The config file in user scope contains the license data of the main server.
        /// The local instances of the atlas applications cache the license data in the application base section.
        /// Application base section is synchronized with the user scope by the SyncFileTask.
        /// Important: If we use the config file in cache mode like the application base section the performance of this client is very poor.
        /// The cache entries are more and more used as a 
        /// queue of strings similar to the AppConfig file settings.
        /// We see that the cache entries never will be deleted or overwritten and therefore the cache string grows infinitely.
        /// </summary>
        [UserScopedSetting()]
        [SettingsManageability(SettingsManageability.Roaming)]
        public new CCCache Cache
        {
            // In SaveOnlyOnServer mode the cache lives in CacheWeb and the user-scoped config
            // entry is neither read nor written.
            get
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return CacheWeb;
                }

                return (CCCache)this["Cache"];
            }
            set
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    CacheWeb = value;
                    return;
                }

                this["Cache"] = value;
            }
        }

        /// <summary>
        /// If it is set, the client must perform the upgrade like the server.
        /// </summary>
        [UserScopedSetting()]
        [SettingsManageability(SettingsManageability.Roaming)]
        [DefaultSettingValue("True")]
        public bool LocalUpgradeRequired
        {
            get
            {
                // In SaveOnlyOnServer mode this always reports false and ignores writes, so no
                // local upgrade is triggered.
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return false;
                }

                return (bool)this["LocalUpgradeRequired"];
            }
            set
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return;
                }

                this["LocalUpgradeRequired"] = value;
            }
        }

        /// <summary>
        /// Writable copy under the config file lock. The snapshot's Cache setter follows the same
        /// SaveOnlyOnServer rule as this section.
        /// </summary>
        public CCServerSectionLicense GetSnapshot()
        {
            // return synchronized snapshot of section

            lock (CCUserSettings.SyncConfigFileAccess)
            {
                CCServerSectionLicense section = (CCServerSectionLicense)SettingsBase.Synchronized(new CCServerSectionLicense(SettingsKey, UserSettings));
                section.Cache = new CCCache(CacheAccess);
                section.IsReadOnly = false;
                return section;
            }
        }

        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }

        internal override void OnCacheChanged()
        {
            lock (SyncSection)
            {
                CCUserSettings.CltLog.TRACE("Build list features");
                // Duplicate feature entries collapse into one in the set. The old set is replaced,
                // not cleared, so a reference from Features keeps its old contents.
                m_Features = new HashSet<ATFeature>(GetList<ATFeature>("Features"));
            }
        }


        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.License;
        }

        public bool HasFeature(ATFeature aFeature)
        {
            lock (SyncSection)
            {
                return m_Features.Contains(aFeature);
            }
        }

        /// <summary>
        /// Returns the live set without copying it. Callers must not change it and should use
        /// HasFeature for lookups.
        /// </summary>
        public HashSet<ATFeature> Features
        {
            get
            {
                lock (SyncSection)
                {
                    return m_Features;
                }
            }
        }

        #endregion


    }
}
