/*
 * Reads the logged-in user's group-ware sync settings and appointment patterns from the user
 * presence client, and records whether they differ from those saved on the last run. The
 * constructor sets defaults and then calls Load. Load copies the config values, decodes the flag
 * bits, fills the guid-to-name map of patterns and calls CompareSettings last. CompareSettings
 * builds a settings string, compares it with the one stored under the current user's registry key
 * and then overwrites it, so a change is reported by the next Load only. The lookup methods answer
 * from the filled map.
 */
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace CALBEREL.XpSyncOutlookDotNet
{
    class CConfiguration
    {
        private string _moduleName = "CConfiguration";

        /// <summary>
        /// Maps pattern guid strings, as produced by Guid.ToString, to pattern names; Load fills it
        /// and nothing clears it.
        /// </summary>
        private Dictionary<string, string> _profiles;
        private bool _autoSync;
        private int _syncDays;
        private string _defaultProfileGuid;
        /// <summary>
        /// Stays null when no loaded pattern's guid equals the default guid, and it then adds
        /// nothing to the settings string.
        /// </summary>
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
        /// <summary>
        /// Taken once from ModSync.UserPresenceClient in the constructor; Load rereads values from
        /// this same object.
        /// </summary>
        private AUPUserConfig _config;

        public bool AutoSync { get { return _autoSync; } }
        public int SyncDays { get { return _syncDays; } }
        public string DefaultProfileGuid { get { return _defaultProfileGuid; } }
        public string DefaultProfileName { get { return _defaultProfileName; } }
        public bool AppointmentsWithProfile { get { return _appointmentsWithProfile; } }
        public bool AppointmentsWithProfileAsDefault { get { return _appointmentsWithProfileAsDefault; } }
        public bool AppointmentsWithoutProfile { get { return _appointmentsWithoutProfile; } }

        public bool AppointmentsWithProfileRec { get { return _appointmentsWithProfileRec; } }
        public bool AppointmentsWithProfileAsDefaultRec { get { return _appointmentsWithProfileAsDefaultRec; } }
        public bool AppointmentsWithoutProfileRec { get { return _appointmentsWithoutProfileRec; } }


        public bool NoOwnSubject { get { return _noOwnSubject; } }
        public bool NoReceivedSubject { get { return _noReceivedSubject; } }
        public bool WithConfidentialSubject { get { return _withConfidentialSubject; } }

        /// <summary>
        /// Recomputed by CompareSettings on each Load; the setter lets callers overwrite it between
        /// loads.
        /// </summary>
        public bool SettingsChanged { get { return _settingsChanged; } set { _settingsChanged = value; } }


        public CConfiguration()
        {
            try
            {
                _profiles = new Dictionary<string, string>();
                _config = ModSync.UserPresenceClient.UserConfig;
                // Defaults are set first so that the fields keep these values if Load throws part
                // way through.
                SetDefaults();
                Load();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
        }


        public void Load()
        {
            try
            {
                _autoSync = _config.GroupWareAutoEnabled;
                _syncDays = _config.GroupWareSyncDays;
                _defaultProfileGuid = _config.GroupWareDefaultPattern.Guid.ToString();

                // Each flag is true only when its own bit is set; for example, GroupWareFlags
                // holding only SyncOwnAppointmentsWithPatterns give true here and false for the
                // other eight.
                _appointmentsWithProfile = ((_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithPatterns) ==
                                    AUPGroupWareFlags.SyncOwnAppointmentsWithPatterns);
                _appointmentsWithProfileAsDefault = ((_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithPatternsAsDefault) ==
                                    AUPGroupWareFlags.SyncOwnAppointmentsWithPatternsAsDefault);
                _appointmentsWithoutProfile = ((_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithoutPatterns) ==
                                    AUPGroupWareFlags.SyncOwnAppointmentsWithoutPatterns);
                _appointmentsWithProfileRec = ((_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithPatterns) ==
                                    AUPGroupWareFlags.SyncReceivedAppointmentsWithPatterns);
                _appointmentsWithProfileAsDefaultRec = ((_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithPatternsAsDefault) ==
                                    AUPGroupWareFlags.SyncReceivedAppointmentsWithPatternsAsDefault);
                _appointmentsWithoutProfileRec = ((_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithoutPatterns) ==
                                    AUPGroupWareFlags.SyncReceivedAppointmentsWithoutPatterns);
                _noOwnSubject = ((_config.GroupWareFlags & AUPGroupWareFlags.NoOwnSubject) ==
                                    AUPGroupWareFlags.NoOwnSubject);
                _noReceivedSubject = ((_config.GroupWareFlags & AUPGroupWareFlags.NoReceivedSubject) ==
                                    AUPGroupWareFlags.NoReceivedSubject);
                _withConfidentialSubject = ((_config.GroupWareFlags & AUPGroupWareFlags.WithConfidentialSubject) ==
                                    AUPGroupWareFlags.WithConfidentialSubject);

                foreach (AUPAppointmentPattern pattern in ModSync.UserPresenceClient.AppointmentPatterns)
                {
                    // Add throws on a repeated guid, including one added by an earlier Load on
                    // this instance; the catch then logs it, and CompareSettings is skipped for
                    // that call.
                    _profiles.Add(pattern.AppointmentPatternGuid.ToString(), pattern.Name);

                    if (pattern.AppointmentPatternGuid.ToString().Equals(_defaultProfileGuid))
                    {
                        _defaultProfileName = pattern.Name;
                    }
                    Log.Write.INFO($"{_moduleName}.{MethodInfo.GetCurrentMethod().Name} adding Pattern to profiles Collection  " + pattern.Name);
                }
                // Runs last because the settings string uses the default profile name found in the
                // loop.
                CompareSettings();
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
        }

        /*
         * Generates a settings string to check changed settings when synchronizing appointments
         */
        private string BuildSettings()
        {
            // The result is the default profile name followed by nine ';'-separated 0/1 flags;
            // e.g. name Office with only own appointments with and without patterns set gives
            // "Office;1;0;1;0;0;0;0;0;0".
            var settingsBuilder = new StringBuilder();
            settingsBuilder.Append(_defaultProfileName);
            settingsBuilder.Append(((_appointmentsWithProfile) ? ";1" : ";0"));
            settingsBuilder.Append(((_appointmentsWithProfileAsDefault) ? ";1" : ";0"));
            settingsBuilder.Append(((_appointmentsWithoutProfile) ? ";1" : ";0"));
            settingsBuilder.Append(((_appointmentsWithProfileRec) ? ";1" : ";0"));
            settingsBuilder.Append(((_appointmentsWithProfileAsDefaultRec) ? ";1" : ";0"));
            settingsBuilder.Append(((_appointmentsWithoutProfileRec) ? ";1" : ";0"));
            settingsBuilder.Append(((_noOwnSubject) ? ";1" : ";0"));
            settingsBuilder.Append(((_noReceivedSubject) ? ";1" : ";0"));
            settingsBuilder.Append(((_withConfidentialSubject) ? ";1" : ";0"));

            return settingsBuilder.ToString();
        }

        /*
         * Checks if the logged in user has changed the synchronization settings since last syncronization and sets the
         * "SettingsChanged" flag
         */
        private void CompareSettings()
        {
            try
            {
                // GetValue yields null when the key or value is missing, which never equals the
                // built string, so a first run counts as changed.
                String regSettings = (string)Registry.GetValue("HKEY_CURRENT_USER\\Software\\CALBEREL\\XPhone50\\UserPresence\\Outlook", "SyncSettings", null);

                String currentSettings = BuildSettings();

                // Strings compare by value, so any differing flag or a renamed default profile
                // marks the settings as changed.
                _settingsChanged = (currentSettings != regSettings);


                Log.Write.INFO($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} RegSettings:  " + regSettings + "   BuildSettings:  " + currentSettings);


                if (_settingsChanged)
                {
                    Log.Write.INFO($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} Settings have changed since last synchronization, update all appointments!  ");
                }
                else
                {
                    Log.Write.INFO($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} Settings have not changed since last synchronization!  ");
                }

                if (currentSettings == null) return;

                // Storing after the comparison makes the next Load compare against this run's
                // settings.
                Registry.SetValue("HKEY_CURRENT_USER\\Software\\CALBEREL\\XPhone50\\UserPresence\\Outlook", "SyncSettings", (string)currentSettings);
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
        }

        /*
         *  Set default values
         */
        private void SetDefaults()
        {
            try
            {
                _settingsChanged = false;
                _autoSync = false;
                // SetDefaults sets only these fields; the received-appointment and subject flags
                // keep the bool default false until Load reads them.
                _syncDays = 30;
                _defaultProfileGuid = "DEFAULT-GUID";
                _appointmentsWithProfile = true;
                _appointmentsWithProfileAsDefault = false;
                _appointmentsWithoutProfile = true;

            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
        }

        /*
         *  Checks if the given profile guid is a valid guid for the logged in user
         */
        internal bool IsValidProfile(string a_Profile)
        {
            try
            {
                string profileName;
                // Keys match case-sensitively against Guid.ToString output, which is lowercase; a
                // missing key leaves profileName null and gives false, and a null argument throws
                // and also ends in false.
                _profiles.TryGetValue(a_Profile, out profileName);

                if (string.IsNullOrEmpty(profileName))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
            return false;
        }

        /*
         *  Returns the profile guid for a given profile name or an empty string if the profile is no valid patter for the logged in user
         */
        internal string GetProfileGuid(String a_Profile)
        {
            try
            {
                string profileName = "";
                // Searches by name, so with duplicate names the first guid in the map's
                // enumeration order wins; names compare case-sensitively.
                if (_profiles.Where(x => x.Value.Equals(a_Profile)).Select(x => x.Key).Any())
                {
                    profileName = _profiles.Where(x => x.Value.Equals(a_Profile)).Select(x => x.Key).First();
                }
                if (string.IsNullOrEmpty(profileName))
                {
                    return ""; // No Profile
                }
                return profileName;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"{ _moduleName}.{MethodInfo.GetCurrentMethod().Name} {ex}");
            }
            // Returning null rather than the empty string shows that the lookup threw.
            return null;
        }

    }
}
