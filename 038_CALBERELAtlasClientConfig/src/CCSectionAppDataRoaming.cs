using CALBEREL.Atlas.User;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;

namespace CALBEREL.Atlas.ClientConfig
{
    /// <summary>
    /// Stored through the local file provider under the "AppDataRoaming" group. Server-only mode
    /// bypasses this storage for the cache and the upgrade flag.
    /// </summary>
    [SettingsProvider("System.Configuration.LocalFileSettingsProvider")]
    [SettingsGroupName("AppDataRoaming")]
    public class CCSectionAppDataRoaming : CCSectionBase
    {
        /// <summary>
        /// The device list and info-when-available lists are cached here and only refreshed in
        /// OnCacheChanged. Their getters return these fields, so they can lag behind the store
        /// until the next cache change. Each starts as an empty list, never null.
        /// </summary>
        private IReadOnlyList<CCCustomData> m_deviceList = new List<CCCustomData>();
        private IReadOnlyList<CCCustomData> m_customizedTeamPositionGroups = new List<CCCustomData>();
        private IReadOnlyList<CCCustomData> m_infoWhenAvailable = new List<CCCustomData>();

        internal CCSectionAppDataRoaming(string aSettingsKey, CCUserSettings aUserSettings) : base(aSettingsKey, aUserSettings)
        {
        }

        [UserScopedSetting]
        [SettingsManageability(SettingsManageability.Roaming)]
        public CCCache Cache
        {
            get
            {
                // In server-only mode the cache comes from CacheWeb, so no values are read from or
                // written to the roaming user file. The getter and setter must test the same flag,
                // or a value written to one store would be read back from the other.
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
                // This must mirror the getter's flag check, so a cache assigned in server-only
                // mode is not written to the roaming file.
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

        [UserScopedSetting]
        [SettingsManageability(SettingsManageability.Roaming)]
        [DefaultSettingValue("True")]
        public bool LocalUpgradeRequired
        {
            // In server-only mode this always reads false, whatever the stored value or the "True"
            // default. Callers therefore never run a local upgrade.
            get
            {
                // Werden die Einstellungen nur auf dem Server gespeichert, ist kein lokales Upgrade nötig.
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
                // In server-only mode writes are dropped silently, so the stored flag keeps its
                // old value.
                if (UserSettings.Flags.HasFlag(CCUserSettings.InitFlag.SaveOnlyOnServer))
                {
                    return;
                }
                this["LocalUpgradeRequired"] = value;
            }
        }

        /// <summary>
        /// Gibt eine mit Hilfe von <see cref="GetSnapshot"/> erzeugte CCSectionAppDataRoaming
        /// zurück. In diese wurden die aktuellen Werte geladen.
        /// Solche Snapshots muss man freigeben
        /// mit <see cref="CCUserSettings.ReleaseSnapshot"/>.
        /// Das geht auch auf der normalen CCSection.
        /// </summary>
        public CCSectionAppDataRoaming GetSnapshot()
        {
            // The snapshot is built under the shared config-file lock, so no other section can
            // load or save the file while the copy is taken.
            lock (CCUserSettings.SyncConfigFileAccess) // Snapshot erzeugen und starten
            {
                // Synchronized wraps the new section so that its setting accessors are
                // thread-safe. A new section has no cache of its own; without the copied cache
                // below it would read only defaults.
                CCSectionAppDataRoaming snapshot = (CCSectionAppDataRoaming)SettingsBase.Synchronized(new CCSectionAppDataRoaming(this.SettingsKey, UserSettings));
                // Beim Erzeugen der Section ist noch kein Cache angelegt,
                // deshalb stehen aktuelle Daten noch nicht zur Verfügung.
                snapshot.Cache = new CCCache(this.CacheAccess);

                // The copy is writable, so changes go to the snapshot's own cache. It must be
                // released through CCUserSettings.ReleaseSnapshot.
                snapshot.IsReadOnly = false;
                return snapshot;
            } // Snapshot erzeugen und starten

        }

        /// <summary>
        /// Gibt einen Snapshot der Section als Basisklasse zurück.
        /// </summary>
        public override CCSectionBase GetBaseSnapshot()
        {
            // This returns the typed snapshot, so the same release rule applies.
            return this.GetSnapshot();
        }
        internal override void OnCacheChanged()
        {
            // The three lists are reloaded together under SyncSection, so a setter holding the
            // same lock cannot interleave with a half-finished refresh.
            lock (SyncSection)
            {
                m_deviceList = this.GetList<CCCustomData>("DeviceList");
                m_infoWhenAvailable = this.GetList<CCCustomData>("InfoWhenAvailable");
                m_customizedTeamPositionGroups = this.GetList<CCCustomData>("CustomizedTeamPositionGroups");
            }
        }

        #region Properties

        /// <summary>
        /// gibt den letzten wirksamen Endpoint zurück. 0 falls bisher noch nie ein Phone verwendet wurde.
        /// </summary>
        public int ActiveDevice
        {
            // 0 means no phone has been used yet, so 0 must not be used as a real endpoint value.
            get { return GetInt("ActiveDevice", 0); }
            set { Set("ActiveDevice", value); }
        }

        /// <summary>
        /// gibt die Liste der gemerkten Telefone zurück
        /// </summary>
        public IReadOnlyList<CCCustomData> DeviceList
        {
            get
            {
                return m_deviceList;
            }

            set
            {
                lock (SyncSection)
                {
                    // This writes to the store only. m_deviceList, which the getter returns,
                    // changes only when OnCacheChanged runs afterwards.
                    SetList("DeviceList", value);
                }
            }
        }

        /// <summary>
        /// gibt die Liste der gemerkten frei zusammenstellbaren Gruppen zurück
        /// </summary>
        public IReadOnlyList<CCCustomData> CustomizedTeamPositionGroups
        {
            get
            {
                // Unlike the other two lists, this one is re-read from the cache on every get,
                // without taking SyncSection, and the field is overwritten as a side effect.
                m_customizedTeamPositionGroups = this.GetList<CCCustomData>("CustomizedTeamPositionGroups");
                return m_customizedTeamPositionGroups;
            }

            set
            {
                lock (SyncSection)
                {
                    SetList("CustomizedTeamPositionGroups", value);
                }
            }
        }

        /// <summary>
        /// gibt die letzte eingegebene Rufnummer zurück.
        /// </summary>
        public string DialParam
        {
            // Returns null, not an empty string, when nothing has been dialed yet.
            get { return GetString("DialParam", null); }
            set { Set("DialParam", value); }
        }

        /// <summary>
        /// Einstellung der Kontaktkarte: Fenstergröße Breite
        /// </summary>
        public int ContactCardWindowSizeWidth
        {
            get { return GetInt("ContactCardWindowSizeWidth", 0); }
            set { Set("ContactCardWindowSizeWidth", value); }
        }

        /// <summary>
        /// Einstellung der Kontaktkarte: Fenstergröße Höhe
        /// </summary>
        public int ContactCardWindowSizeHeight
        {
            get { return GetInt("ContactCardWindowSizeHeight", 0); }
            set { Set("ContactCardWindowSizeHeight", value); }
        }

        /// <summary>
        /// Einstellung des Warteschlangenfensters: Fenstergröße Breite
        /// </summary>
        public int QueueWindowSizeWidth
        {
            get { return GetInt("QueueWindowSizeWidth", 0); }
            set { Set("QueueWindowSizeWidth", value); }
        }

        /// <summary>
        /// Einstellung des Warteschlangenfensters: Fenstergröße Höhe
        /// </summary>
        public int QueueWindowSizeHeight
        {
            get { return GetInt("QueueWindowSizeHeight", 0); }
            set { Set("QueueWindowSizeHeight", value); }
        }

        /// <summary>
        /// Einstellung des Teampanels: Fensterposition X-Achse
        /// </summary>
        public double TeamPanelWindowX
        {
            get { return Get<double>("TeamPanelWindowX", 0); }
            set { Set("TeamPanelWindowX", value); }
        }

        /// <summary>
        /// Einstellung des Teampanels: Fensterposition Y-Achse
        /// </summary>
        public double TeamPanelWindowY
        {
            get { return Get<double>("TeamPanelWindowY", 0); }
            set { Set("TeamPanelWindowY", value); }
        }

        /// <summary>
        /// Einstellung des Teampanels: Fensterhöhe
        /// </summary>
        public double TeamPanelWindowHeight
        {
            // Defaults are a height of 310 and a docked width of 245 on either side. These apply
            // until the user resizes the panel.
            get { return Get<double>("TeamPanelWindowHeight", 310); }
            set { Set("TeamPanelWindowHeight", value); }
        }
        /// <summary>
        /// Einstellung des Teampanels: Fensterbreite links angedockt
        /// </summary>
        public double TeamPanelWidthDockLeft
        {
            get { return Get<double>("TeamPanelWidthDockLeft", 245); }
            set { Set("TeamPanelWidthDockLeft", value); }
        }
        /// <summary>
        /// Einstellung des Teampanels: Fensterbreite rechts angedockt
        /// </summary>
        public double TeamPanelWidthDockRight
        {
            get { return Get<double>("TeamPanelWidthDockRight", 245); }
            set { Set("TeamPanelWidthDockRight", value); }
        }

        /// <summary>
        /// Einstellung des Teampanels: letzte Position des Teampanels (Top/Left/Right)
        /// </summary>
        public string TeamPanelLastDockingPosition
        {
            // Expected values are "Top", "Left" or "Right". It is stored as free text, so other
            // strings are not rejected here.
            get { return Get<string>("TeamPanelLastDockingPosition", "Top"); }
            set { Set("TeamPanelLastDockingPosition", value); }
        }
        /// <summary>
        /// Einstellung des Teampanels: Position der Lasche X-Achse
        /// </summary>
        public double TeamPanelLascheX
        {
            get { return Get<double>("TeamPanelLascheX", 0); }
            set { Set("TeamPanelLascheX", value); }
        }

        /// <summary>
        /// Einstellung des Teampanels: Position der Lasche Y-Achse
        /// </summary>
        public double TeamPanelLascheY
        {
            get { return Get<double>("TeamPanelLascheY", 0); }
            set { Set("TeamPanelLascheY", value); }
        }

        /// <summary>
        /// Einstellung des Teampanels: wurde auf diesem Rechner bereits gestartet
        /// </summary>
        public bool TeamPanelWasStartedOnThisMachine
        {
            get { return GetBool("TeamPanelWasStartedOnThisMachine", false); }
            set { Set("TeamPanelWasStartedOnThisMachine", value); }
        }

        /// <summary>
        /// Einstellung des Teamlisten-Panel: Startmodus des Teampanels zusammen mit dem Client auf diesem Rechner
        /// </summary>
        public ATUserTeamPanelStartMode StartTeamPanelWithXPhoneClient
        {
            // It is stored under the key "StartTeamPanelWithXPhoneClient". Renaming the key would
            // drop existing user values back to StartByRequest.
            get { return Get<ATUserTeamPanelStartMode>("StartTeamPanelWithXPhoneClient", ATUserTeamPanelStartMode.StartByRequest); }
            set { Set("StartTeamPanelWithXPhoneClient", value); }
        }


        /// <summary>
        /// Einstellung des Teampanels: angeheftet
        /// </summary>
        public bool TeamPanelIsPinned
        {
            get { return GetBool("TeamPanelIsPinned", false); }
            set { Set("TeamPanelIsPinned", value); }
        }

        /// <summary>
        /// Einstellung des Clients: Fensterposition X-Achse
        /// </summary>
        public double WindowX
        {
            // A fresh profile opens the main window at (100, 100) with a size of 380 x 580.
            get { return Get<double>("WindowX", 100); }
            set { Set("WindowX", value); }
        }

        /// <summary>
        /// Einstellung des Clients: Fensterposition Y-Achse
        /// </summary>
        public double WindowY
        {
            get { return Get<double>("WindowY", 100); }
            set { Set("WindowY", value); }
        }

        /// <summary>
        /// Einstellung des Clients: Fensterbreite
        /// </summary>
        public double WindowWidth
        {
            get { return Get<double>("WindowWidth", 380); }
            set { Set("WindowWidth", value); }
        }

        /// <summary>
        /// Einstellung des Clients: Fensterhöhe
        /// </summary>
        public double WindowHeight
        {
            get { return Get<double>("WindowHeight", 580); }
            set { Set("WindowHeight", value); }
        }

        /// <summary>
        /// Einstellung des Clients: Popoutbreite
        /// </summary>
        public double PopoutWindowWidth
        {
            get { return Get<double>("PopoutWindowWidth", 325); }
            set { Set("PopoutWindowWidth", value); }
        }

        /// <summary>
        /// Einstellung des Clients: Popouthöhe
        /// </summary>
        public double PopoutWindowHeight
        {
            get { return Get<double>("PopoutWindowHeight", 370); }
            set { Set("PopoutWindowHeight", value); }
        }
        /// <summary>
        /// Einstellung des Clients: Breite der Navigation im Hauptfenster (Collapsed oder nicht)
        /// </summary>
        public bool WindowCollapsedNavigation
        {
            get { return GetBool("WindowCollapsedNavigation", false); }
            set { Set("WindowCollapsedNavigation", value); }
        }

        /// <summary>
        /// gibt an, ob der Client schon einmal im Hintergrund-Modus gestartet wurde.
        /// </summary>
        public bool AlreadyMinimizedToTray
        {
            get { return GetBool("AlreadyMinimizedToTray", false); }
            set { Set("AlreadyMinimizedToTray", value); }
        }

        /// <summary>
        /// gibt die ermittelte ClientId zurück. Beim allerersten mal noch leer
        /// </summary>
        public Guid ClientId
        {
            // Guid.Empty marks a client that has not yet been assigned an id. Callers must test
            // for it before using the value.
            get { return Get<Guid>("ClientId", Guid.Empty); }
            set { Set("ClientId", value); }
        }

        /// <summary>
        /// enthalt ACDStatus von gesetztem Busylight Presence
        /// </summary>
        public int BusylightPresence
        {
            get { return GetInt("BusylightPresence", 0); }
            set { Set("BusylightPresence", value); }
        }

        /// <summary>
        /// enthalt ATUserBusylightSignalTune von gesetztem Busylight SignalTune
        /// </summary>
        public int BusylightSignalTune
        {
            get { return GetInt("BusylightSignalTune", 0); }
            set { Set("BusylightSignalTune", value); }
        }

        /// <summary>
        /// enthält ATUserBusylightVolume von gesetztem Busylight BusylightVolume
        /// </summary>
        public int BusylightVolume
        {
            get { return GetInt("BusylightVolume", 0); }
            set { Set("BusylightVolume", value); }
        }

        /// <summary>
        /// Sichtbarkeit der Merkmale bei Federation
        /// </summary>
        public bool IsFederarionInfoVisible
        {
            // The key keeps the spelling "IsFederarionInfoVisible". Correcting it would reset
            // stored values to the default of true.
            get { return Get<bool>("IsFederarionInfoVisible", true); }
            set { Set("IsFederarionInfoVisible", value); }
        }

        /// <summary>
        /// gibt die Liste der Benachrichtigungen bei Verfügbarkeit zurück
        /// </summary>
        public IReadOnlyList<CCCustomData> InfoWhenAvailable
        {
            get
            {
                return m_infoWhenAvailable;
            }

            set
            {
                lock (SyncSection)
                {
                    // As with DeviceList, the getter keeps returning the old list until
                    // OnCacheChanged reloads it.
                    SetList("InfoWhenAvailable", value);
                }
            }
        }

        /// <summary>
        /// Beim letzten Schließen ausgewählte Einstellungen oder Roster
        /// </summary>
        public int SelectedConfigurationTab
        {
            // 0 selects settings and 1 selects roster. Other numbers are not checked here.
            get { return GetInt("SelectedConfigurationTab", 0); } // 0 EINSTELLUNGEN, 1 ROSTER
            set { Set("SelectedConfigurationTab", value); }
        }

        /// <summary>
        /// Zeigt an, ob der Client beim Starten in den Hintergrund minimiert ist
        /// </summary>
        public bool HideClientOnStartup
        {
            get { return GetBool("HideClientOnStartup", false); }
            set { Set("HideClientOnStartup", value); }
        }

        /// <summary>
        /// Rechtschreibprüfung: vorhanden
        /// </summary>
        public bool SpellcheckEnabled
        {
            get { return GetBool("SpellcheckEnabled", true); }
            set { Set("SpellcheckEnabled", value); }
        }

        /// <summary>
        /// Emoji: Die gesetzte Emoji Farbe 
        /// </summary>
        public string SelectedSkinColor
        {
            get { return GetString("SelectedSkinColor", "default"); }
            set { Set("SelectedSkinColor", value); }
        }

        /// <summary>
        /// aktueller Index der ausgewählten Emoji-Gruppe
        /// </summary>
        public int SelectedEmojiGroupIndex
        {
            // The stored key is "SelectedEmojiGroup", not the property name. Renaming the key
            // would reset every user to group 1.
            get { return GetInt("SelectedEmojiGroup", 1); }
            set { Set("SelectedEmojiGroup", value); }
        }

        /// <summary>
        /// Entries must not contain '|'. An entry that did would come back as two entries on the
        /// next read.
        /// </summary>
        private const char LastUsedEmojisSeparator = '|';

        /// <summary>
        /// Die zuletzt verwendeten Emojis im Messagebereich
        /// </summary>
        public string[] LastUsedEmojis
        {
            get
            {
                var SettingValue = GetString("LastUsedEmojis", "");
                // An empty or missing setting yields an array with one empty string, not an empty
                // array. For example, "" becomes [""], and "a|b" becomes ["a", "b"].
                return SettingValue.Split(LastUsedEmojisSeparator);
            }
            set
            {
                // Null is stored as an empty string, so a later read returns [""] rather than
                // null.
                Set("LastUsedEmojis", string.Join($"{LastUsedEmojisSeparator}", value ?? new string[] { }));
            }
        }

        /// <summary>
        /// TeamList: Liste der MyHotlines erweitert für Multiline
        /// </summary>
        public bool TeamListMyHotlinesExpanded
        {
            get { return GetBool("TeamListMyHotlinesExpanded", false); }
            set { Set("TeamListMyHotlinesExpanded", value); }
        }

        #endregion
    }
}
