using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Represents a serverconfig section for the journal. User specific. The directory used is in ApplicationData.
    /// </summary>
    [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("JournalAppDataLocal")]
    public class CCSectionJournalAppDataLocal:
        CCSectionBase
    {
        #region internal CCSectionJournalAppDataLocal(...)
        /// <summary>
        /// Creates per user connection information settings.
        /// </summary>
        internal CCSectionJournalAppDataLocal(string aSettingsKey, CCUserSettings aUserSettings):
            base(aSettingsKey, aUserSettings)
        {
            return;
        }
        #endregion
        #region public new CCSectionJournalAppDataLocal GetSnapshot()
        /// <summary>
        /// Creates an immutable copy of this section.
        /// </summary>
        public new CCSectionJournalAppDataLocal GetSnapshot()
        {
            // The lock keeps the file-backed values from changing while the copy is built, so the
            // snapshot holds one consistent state.
            lock(CCUserSettings.SyncConfigFileAccess)
            {
                // Note: using new(...) directly on Synchronized return causes type loss.
                CCSectionJournalAppDataLocal s_snapshot = (CCSectionJournalAppDataLocal)SettingsBase.Synchronized(
                    new CCSectionJournalAppDataLocal(SettingsKey, UserSettings));

                // The snapshot gets its own cache built from the current values, so later changes
                // to this section do not reach it.
                s_snapshot.Cache = new CCCache(CacheAccess);
                s_snapshot.IsReadOnly = false;

                return s_snapshot;
            }
        }
        #endregion
        #region public override CCSectionBase GetBaseSnapshot()
        /// <summary>
        /// Creates an immutable copy of this section, of the base type. See <see cref="CCSectionBase.GetSnapshot"/>.
        /// </summary>
        public override CCSectionBase GetBaseSnapshot()
        {
            return GetSnapshot();
        }
        #endregion

        #region internal override void OnCacheChanged()
        /// <summary>
        /// This section keeps no values derived from the cache, so there is nothing to rebuild when
        /// the cache changes.
        /// </summary>
        internal override void OnCacheChanged()
        {
            return; // nothing for this type
        }
        #endregion

        #region public string OfflineCache
        /// <summary>
        /// The directory name to be used for the journal offline cache. Relative directories are based on the Data directory (which is Roaming AppData).
        /// </summary>
        public string OfflineCache
        {
            get
            {
                // An unset value gives an empty string, never null, so callers can test it with a
                // length check.
                return GetString("OfflineCache", string.Empty);
            }
            set
            {
                Set("OfflineCache", value);
                return;
            }
        }
        #endregion
    }
}
