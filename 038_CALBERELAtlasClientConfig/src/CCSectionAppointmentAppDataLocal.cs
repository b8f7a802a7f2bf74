using System.Configuration;
using System.Diagnostics;

namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// This section is kept in the local file provider under "AppointmentAppDataLocal", separate
    /// from the roaming group, so its values stay on this machine.
    /// </summary>
    [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("AppointmentAppDataLocal")]
    public class CCSectionAppointmentAppDataLocal : CCSectionBase
    {
        internal CCSectionAppointmentAppDataLocal(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }

        /// <summary>
        /// Gibt eine mit Hilfe von <see cref="GetSnapshot"/> erzeugte CCSectionAppointmentAppDataLocal
        /// zurück. In diese wurden die aktuellen Werte geladen.
        /// Solche Snapshots muss man freigeben
        /// mit <see cref="CCUserSettings.ReleaseSnapshot"/>.
        /// Das geht auch auf der normalen CCSection.
        /// </summary>
        public CCSectionAppointmentAppDataLocal GetSnapshot()
        {
            // This uses the same config-file lock as the roaming section, so snapshots of either
            // section never overlap a file access.
            lock (CCUserSettings.SyncConfigFileAccess) // Snapshot erzeugen und starten
            {
                // A new section starts without a cache. The copied cache below is what gives the
                // snapshot current values.
                CCSectionAppointmentAppDataLocal snapshot =
                    (CCSectionAppointmentAppDataLocal)SettingsBase.Synchronized(
                        new CCSectionAppointmentAppDataLocal(this.SettingsKey, UserSettings));
                // Beim Erzeugen der Section ist noch kein Cache angelegt,
                // deshalb stehen aktuelle Daten noch nicht zur Verfügung.
                snapshot.Cache = new CCCache(this.CacheAccess);

                // The snapshot is writable and must be freed with CCUserSettings.ReleaseSnapshot.
                snapshot.IsReadOnly = false;
                return snapshot;
            } // Snapshot erzeugen und starten
        }

        /// <summary>
        /// Gibt einen Snapshot der Section als Basisklasse zurück.
        /// </summary>
        public override CCSectionBase GetBaseSnapshot()
        {
            return this.GetSnapshot();
        }

        /// <summary>
        /// This is left empty because the section holds no cached lists that would need reloading
        /// when the cache changes.
        /// </summary>
        internal override void OnCacheChanged()
        {
        }

        /// <summary>
        /// Abgleich des Offline Caches, auf dem Client pro UserId
        /// </summary>
        public string OfflineCache
        {
            // The value defaults to an empty string, never null, so callers can test the length
            // without a null check.
            get { return GetString("OfflineCache", string.Empty); }
            set { Set("OfflineCache", value); }
        }

        /// <summary>
        /// aktuelles Trace-Log, Client
        /// </summary>
        public string Log
        {
            // The log is held as a single string setting. Each write replaces the whole stored
            // text.
            get { return GetString("Log", string.Empty); }
            set { Set("Log", value); }
        }
    }

}
