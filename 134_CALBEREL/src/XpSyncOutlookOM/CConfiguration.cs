/*
 * Holds the groupware sync settings for one origin, Outlook or Notes. The AUPClient constructor
 * applies defaults and then calls Load. Load copies the auto-sync switch, the day count, the
 * default pattern and the flag bits from the user configuration, and maps each appointment pattern
 * GUID to its name. It then compares a semicolon-joined snapshot of these settings with the one
 * stored in the current user's registry, sets SettingsChanged when they differ, and stores the new
 * snapshot. GetDefaultConfiguration builds an instance with defaults only and never touches the
 * registry. Errors are logged, not thrown.
 */
using CALBEREL.Atlas.UserPresence;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Text;

namespace CALBEREL.XpSyncOutlookOM
{
    public class CConfiguration
    {
        public const EnOriginName OriginName = EnOriginName.Outlook;

        /// <summary>
        /// Maps pattern GUID strings, in Guid.ToString form, to pattern names; IsValidProfile looks
        /// up its keys here.
        /// </summary>
        private Dictionary<string, string> _profiles;

        private bool _autoSync;

        private int _syncDays;
        private string _defaultProfileGuid;
        private string _defaultProfileName;

        private bool _appointmentsWithProfile;
        private bool _appointmentsWithProfileAsDefault;
        private bool _appointmentsWithoutProfile;
        private bool _appointmentsWithProfileRec;
        private bool _appointmentsWithProfileAsDefaultRec;
        private bool _appointmentsWithoutProfileRec;
        
        private bool _noOwnSubject;
        private bool _noReceivedSubject;
        private bool _withConfidentialSubject;
        private bool _settingsChanged;

        public bool AutoSync => _autoSync;
        private bool _groupwareSyncEnabled;
        public bool GroupwareSyncEnabled => _groupwareSyncEnabled;
        /// <summary>
        /// Stored values below 1 read as 30: a configured 0 or -5 gives 30, while a configured 14
        /// gives 14.
        /// </summary>
        public int SyncDays => _syncDays < 1 ? 30 : _syncDays;
        public string DefaultProfileGuid => _defaultProfileGuid;
        public string DefaultProfileName => _defaultProfileName;

        public bool AppointmentsWithProfile => _appointmentsWithProfile;
        public bool AppointmentsWithProfileAsDefault => _appointmentsWithProfileAsDefault;
        public bool AppointmentsWithoutProfile => _appointmentsWithoutProfile;
        public bool AppointmentsWithProfileRec => _appointmentsWithProfileRec;
        public bool AppointmentsWithProfileAsDefaultRec => _appointmentsWithProfileAsDefaultRec;
        public bool AppointmentsWithoutProfileRec => _appointmentsWithoutProfileRec;

        public bool NoOwnSubject => _noOwnSubject;
        public bool NoReceivedSubject => _noReceivedSubject;
        public bool WithConfidentialSubject => _withConfidentialSubject;
        public bool SettingsChanged { get => _settingsChanged; set => _settingsChanged = value; }

        /// <summary>
        /// Only the AUPClient constructor sets this. Load reads from it, so calling Load on an
        /// instance from GetDefaultConfiguration throws inside Load, and the error is only logged.
        /// </summary>
        private AUPUserConfig _config;
        private EnOriginName _originName;

        public CConfiguration(AUPClient a_AupClient, EnOriginName a_originName = EnOriginName.Outlook)
        {
            try
            {
                _profiles = new Dictionary<string, string>();
                _originName = a_originName;
                // Defaults are applied before reading, so any field Load doesn't reach before an
                // exception keeps its default.
                SetDefaults();
                _config = a_AupClient.UserConfig;
                Load(a_AupClient);
            }
            catch (System.Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
        }

        protected CConfiguration(EnOriginName a_originName)
        {
            try
            {
                _profiles = new Dictionary<string, string>();
                _originName = a_originName;
                SetDefaults();
            }
            catch (System.Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
        }

        public static CConfiguration GetDefaultConfiguration(EnOriginName a_originName = EnOriginName.Outlook)
        {
            return new CConfiguration(a_originName);
        }

        /// <summary>
        /// Must run after _config is set. Each flag field becomes true only when every bit of its
        /// AUPGroupWareFlags value is set in GroupWareFlags.
        /// </summary>
        public void Load(AUPClient aupClient)
        {
            try
            {
                _autoSync = _config.GroupWareAutoEnabled;
                _syncDays = _config.GroupWareSyncDays;
                // Pattern GUIDs are compared as strings, so the default GUID and the dictionary
                // keys both use Guid.ToString's format.
                _defaultProfileGuid = _config.GroupWareDefaultPattern.Guid.ToString();
                _groupwareSyncEnabled = _config.GroupWareLocalSyncType == AUPGroupWareLocalSyncType.SyncWithMapiOrNotes;

                _appointmentsWithProfile = (_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithPatterns)
                    .Equals(AUPGroupWareFlags.SyncOwnAppointmentsWithPatterns);
                _appointmentsWithProfileAsDefault = (_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithPatternsAsDefault)
                    .Equals(AUPGroupWareFlags.SyncOwnAppointmentsWithPatternsAsDefault);
                _appointmentsWithoutProfile = (_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithoutPatterns)
                    .Equals(AUPGroupWareFlags.SyncOwnAppointmentsWithoutPatterns);
                _appointmentsWithProfileRec = (_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithPatterns)
                    .Equals(AUPGroupWareFlags.SyncReceivedAppointmentsWithPatterns);
                _appointmentsWithProfileAsDefaultRec =
                    (_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithPatternsAsDefault).Equals(
                        AUPGroupWareFlags.SyncReceivedAppointmentsWithPatternsAsDefault);
                _appointmentsWithoutProfileRec = (_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithoutPatterns).Equals(
                    AUPGroupWareFlags.SyncReceivedAppointmentsWithoutPatterns);

                _noOwnSubject = (_config.GroupWareFlags & AUPGroupWareFlags.NoOwnSubject).Equals(
                    AUPGroupWareFlags.NoOwnSubject);
                _noReceivedSubject =
                    (_config.GroupWareFlags & AUPGroupWareFlags.NoReceivedSubject).Equals(
                        AUPGroupWareFlags.NoReceivedSubject);
                _withConfidentialSubject = (_config.GroupWareFlags & AUPGroupWareFlags.WithConfidentialSubject).Equals(
                    AUPGroupWareFlags.WithConfidentialSubject);

                foreach (AUPAppointmentPattern pattern in aupClient.AppointmentPatterns)
                {
                    // Add throws for a GUID already in the dictionary, including on a second Load
                    // of the same instance. The catch then ends Load, so the remaining patterns
                    // are not added and CompareSettings is not called.
                    _profiles.Add(pattern.AppointmentPatternGuid.ToString(), pattern.Name);
                    // If no pattern matches, _defaultProfileName stays null, and the text from
                    // BuildSettings then starts with an empty name.
                    if (pattern.AppointmentPatternGuid.ToString().Equals(_defaultProfileGuid))
                    {
                        _defaultProfileName = pattern.Name;
                    }

                    Log.Write.INFO("Adding Pattern to profiles Collection  " + pattern.Name);
                }

                // Runs last so the snapshot reflects every value just loaded.
                CompareSettings();
            }
            catch (System.Exception ex)
            {  
                Log.Write.ERROR($"Exception: {ex}");
            }
        }

        /// <summary>
        /// Joins the default pattern name and the nine flag fields as ';1' or ';0' in a fixed
        /// order. For example, name 'Work' with only AppointmentsWithProfile and
        /// AppointmentsWithoutProfile true gives 'Work;1;0;1;0;0;0;0;0;0'. Reordering or adding
        /// fields changes this text, so the next comparison reports a change.
        /// </summary>
        private string BuildSettings()
        {
            var sb = new StringBuilder();
            sb.Append(_defaultProfileName);
            sb.Append(_appointmentsWithProfile ? ";1" : ";0");
            sb.Append(_appointmentsWithProfileAsDefault ? ";1" : ";0");
            sb.Append(_appointmentsWithoutProfile ? ";1" : ";0");
            sb.Append(_appointmentsWithProfileRec ? ";1" : ";0");
            sb.Append(_appointmentsWithProfileAsDefaultRec ? ";1" : ";0");
            sb.Append(_appointmentsWithoutProfileRec ? ";1" : ";0");
            sb.Append(_noOwnSubject ? ";1" : ";0");
            sb.Append(_noReceivedSubject ? ";1" : ";0");
            sb.Append(_withConfidentialSubject ? ";1" : ";0");
            return sb.ToString();
        }

        /// <summary>
        /// Reads the SyncSettings value written by the previous run under a per-origin HKCU key and
        /// sets _settingsChanged when it differs from BuildSettings. It then writes the new text
        /// back, so the next run compares against this one.
        /// </summary>
        private void CompareSettings()
        {
            try
            {
                string regPath = "";
                if (_originName == EnOriginName.Notes) { regPath = (@"HKEY_CURRENT_USER\Software\CALBEREL\XPhone50\UserPresence\Notes"); }
                if (_originName == EnOriginName.Outlook) { regPath = (@"HKEY_CURRENT_USER\Software\CALBEREL\XPhone50\UserPresence\Outlook"); }
                // Any origin other than Notes or Outlook returns here without touching the
                // registry, leaving _settingsChanged as it was.
                if (regPath == "")
                {
                    Log.Write.WARNING("No OriginName was set!");
                    return;
                };
                // A missing key or value yields null, which never equals the built text, so a
                // first run counts as changed.
                string currentSettings = (string)Registry.GetValue(regPath, "SyncSettings", null);
                string currentConfig = BuildSettings();
                _settingsChanged = !(currentConfig == currentSettings);
                Log.Write.INFO("RegSettings:  " + currentSettings + "   BuildSettings:  " + currentConfig);
                if (_settingsChanged)
                {
                    Log.Write.INFO("Settings have changed since last synchronization, update all appointments! ");
                }
                else
                {
                    Log.Write.INFO("Settings have not changed since last synchronization!  ");
                }
                if (currentConfig != null)
                    Registry.SetValue(regPath, "SyncSettings", currentConfig);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
        }

        /// <summary>
        /// Only the fields below are set. The received-appointment and subject flags keep their
        /// false default, and _defaultProfileName stays null.
        /// </summary>
        private void SetDefaults()
        {
            try
            {
                _autoSync = false;
                _syncDays = 30;

                // This uppercase text never equals a Guid.ToString result, so no pattern name is
                // taken as the default until Load replaces this value.
                _defaultProfileGuid = "DEFAULT-GUID";
                _appointmentsWithProfile = true;
                _appointmentsWithProfileAsDefault = false;
                _appointmentsWithoutProfile = true;
            }
            catch (System.Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
        }

        /// <summary>
        /// A profile counts as valid only when its GUID string is a key with a non-empty name. A
        /// null argument makes TryGetValue throw; the error is logged and the method returns false.
        /// </summary>
        public bool IsValidProfile(string a_Profile)
        {
            try
            {
                _profiles.TryGetValue(a_Profile, out var profileName);
                return !string.IsNullOrEmpty(profileName);
            }
            catch (System.Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }

            return false;
        }
    }
}
