/*
 * Holds the server-provided workplace settings: the licensed feature set, the integration type for
 * fax, SMS, voicemail and telephony, and the section cache. The cache and the LocalUpgradeRequired
 * flag go either to CacheWeb or to the local settings provider, depending on whether
 * CCUserSettings carries the SaveOnlyOnServer flag. OnCacheChanged rebuilds the private feature
 * set from the Features list under SyncSection, and HasFeature and Features read it under the same
 * lock. GetSnapshot builds a new, writable section for the same key under the shared config-file
 * lock.
 */
namespace CALBEREL.Atlas.ClientConfig
{

    [System.Configuration.SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [System.Configuration.SettingsGroupName("Workplace")]
    public class CCServerSectionWorkplace : CCServerSectionBase
    {
        #region ●●● private fields -------------------------------------------
        /// <summary>
        /// Starts empty, so HasFeature returns false for every feature until OnCacheChanged has
        /// run. OnCacheChanged replaces this set with a new one rather than changing it, so a set
        /// returned earlier by Features keeps its old contents.
        /// </summary>
        private System.Collections.Generic.HashSet<CALBEREL.Atlas.License.ATFeature> m_Features = new System.Collections.Generic.HashSet<CALBEREL.Atlas.License.ATFeature>();
        #endregion ●●● private fields ----------------------------------------

        #region ●●● construction/destruction ---------------------------------
        internal CCServerSectionWorkplace(string aSettingsKey, CCUserSettings aUserSettings)
            : base(aSettingsKey, aUserSettings)
        { }
        #endregion ●●● construction/destruction ------------------------------

        #region ●●● accessors -------------------------------------------------
        /// <summary>
        /// With SaveOnlyOnServer set, the cache goes to CacheWeb and nothing is written to local
        /// settings. Otherwise it is read and written through the settings indexer under the name
        /// Cache, which these attributes mark as a roaming, user-scoped setting.
        /// </summary>
        [System.Configuration.UserScopedSetting()]
        [System.Configuration.SettingsManageability(System.Configuration.SettingsManageability.Roaming)]

        public CCCache Cache
        {
            get
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return CacheWeb;
                }
                else
                {
                    return (CCCache)this["Cache"];
                }
            }
            set
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    CacheWeb = value;
                }
                else
                {
                    this["Cache"] = value;
                }
            }
        }

        /// <summary>
        /// Local storage starts at true through the default value. With SaveOnlyOnServer set, this
        /// property always reads false and writes are silently dropped.
        /// </summary>
        [System.Configuration.UserScopedSetting()]
        [System.Configuration.DefaultSettingValue("True")]
        [System.Configuration.SettingsManageability(System.Configuration.SettingsManageability.Roaming)]
        public bool LocalUpgradeRequired
        {
            get
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return false;
                }
                else
                {
                    return (bool)this["LocalUpgradeRequired"];
                }
            }
            set
            {
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return;
                }
                else
                {
                    this["LocalUpgradeRequired"] = value;
                }
            }
        }

        /// <summary>
        /// Builds the snapshot the same way as the voicemail one: a new section on the same key and
        /// CCUserSettings, marked synchronized, given a new CCCache from CacheAccess and made
        /// writable, all under SyncConfigFileAccess. The snapshot's own feature set stays empty
        /// until OnCacheChanged runs on it.
        /// </summary>
        public CCServerSectionWorkplace GetSnapshot()
        {
            lock (CCUserSettings.SyncConfigFileAccess)
            {
                CCServerSectionWorkplace lWorkplace = (CCServerSectionWorkplace)System.Configuration.SettingsBase.Synchronized(new CCServerSectionWorkplace(SettingsKey, UserSettings));
                // Goes through the Cache property above, so with SaveOnlyOnServer the new cache
                // lands in CacheWeb instead of local settings.
                lWorkplace.Cache = new CCCache(CacheAccess);
                lWorkplace.IsReadOnly = false;
                return lWorkplace;
            }
        }

        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }
        /// <summary>
        /// Rebuilds the feature set from the Features list of the current cache, and duplicate
        /// entries collapse into one. Building and swapping happen under SyncSection, the lock
        /// HasFeature and Features also take, so readers see either the whole old set or the whole
        /// new set.
        /// </summary>
        internal override void OnCacheChanged()
        {
            lock (SyncSection)
            {
                // Refresh feature
                CCUserSettings.CltLog.TRACE("Build list features");
                m_Features = new System.Collections.Generic.HashSet<CALBEREL.Atlas.License.ATFeature>(GetList<CALBEREL.Atlas.License.ATFeature>("Features"));
            }
        }
        public override CCServerSectionType GetServerSectionType()
        {
            return CCServerSectionType.Workplace;
        }
        public bool HasFeature(CALBEREL.Atlas.License.ATFeature aFeature)
        {
            lock (SyncSection)
            {
                return m_Features.Contains(aFeature);
            }
        }
        /// <summary>
        /// Returns the live set object, not a copy; the lock only guards reading the field.
        /// </summary>
        public System.Collections.Generic.HashSet<CALBEREL.Atlas.License.ATFeature> Features
        {
            get
            {
                lock (SyncSection)
                {
                    return m_Features;
                }
            }
        }

        /// <summary>
        /// A missing value reads as None. The same applies to the other integration types
        /// below.
        /// </summary>
        public CALBEREL.Atlas.Template.ATTemplateIntegrationTypes IntegrationTypeFax { get { return (CALBEREL.Atlas.Template.ATTemplateIntegrationTypes)this.GetInt("IntegrationTypeFax", ((int)CALBEREL.Atlas.Template.ATTemplateIntegrationTypes.None)); } }
        public CALBEREL.Atlas.Template.ATTemplateIntegrationTypes IntegrationTypeSms { get { return (CALBEREL.Atlas.Template.ATTemplateIntegrationTypes)this.GetInt("IntegrationTypeSms", ((int)CALBEREL.Atlas.Template.ATTemplateIntegrationTypes.None)); } }
        public CALBEREL.Atlas.Template.ATTemplateIntegrationTypes IntegrationTypeVoicemail { get { return (CALBEREL.Atlas.Template.ATTemplateIntegrationTypes)this.GetInt("IntegrationTypeVoicemail", ((int)CALBEREL.Atlas.Template.ATTemplateIntegrationTypes.None)); } }
        public CALBEREL.Atlas.Template.ATTemplateIntegrationTypes IntegrationTypeTelephony { get { return (CALBEREL.Atlas.Template.ATTemplateIntegrationTypes)this.GetInt("IntegrationTypeTelephony", ((int)CALBEREL.Atlas.Template.ATTemplateIntegrationTypes.None)); } }
        #endregion --- accessors ---

    }
}
