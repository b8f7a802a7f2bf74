/*
 * Holds one snapshot of the groupware sync settings for a single origin. The public constructor
 * first fills defaults, then copies values and flag bits from the client's user config into plain
 * fields, and collects the client's appointment patterns into a GUID-to-name map. Loading ends by
 * joining the relevant settings into a semicolon-separated string and comparing it with the string
 * stored under the origin's registry key. That comparison sets SettingsChanged, and the new string
 * is then written back for the next comparison. The protected constructor, reached through
 * GetDefaultConfiguration, only sets defaults and touches neither the config nor the registry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.Atlas.XPhoneConnector;
using CALBEREL.Atlas.Log;
using Microsoft.Win32;

namespace CALBEREL.XpSyncNotesDotNet
{
    public class CConfiguration
    {
        public const EnOriginName OriginName = EnOriginName.Notes;

        /// <summary>
        /// Keys are pattern GUIDs in Guid.ToString form and values are pattern names; Load fills it
        /// and IsValidProfile reads it.
        /// </summary>
        private Dictionary<string, string> _profiles;

        private bool _autoSync;
        private int _syncDays;//Zeitraum, für den rückwirkend synchroniert werden soll
        private string _defaultProfileGuid;//GUID des Default-Profiles
        private string _defaultProfileName;//Name des Default-Profiles
        private bool _appointmentsWithProfile;
        private bool _appointmentsWithProfileAsDefault;
        private bool _appointmentsWithoutProfile;
        private bool _appointmentsWithProfileRec;
        private bool _appointmentsWithProfileAsDefaultRec;
        private bool _appointmentsWithoutProfileRec;

        private bool _noOwnSubject;
        private bool _noReceivedSubject;
        private bool _withConfidentialSubject;

        /// <summary>
        /// CompareSettings sets this to true when the rebuilt settings string differs from the one
        /// last stored in the registry, and callers can reset it through the setter.
        /// </summary>
        private bool _settingsChanged;
        private bool _groupwareSyncEnabled;

        public bool AutoSync
        {
            get
            {
                return _autoSync;
            }
        }

        public bool GroupwareSyncEnabled
        {
            get { return _groupwareSyncEnabled; }
        }
        
        public int SyncDays
        {
            get
            {
                // Stored values below 1 are replaced: 0 or -5 give 30, while 45 is returned as is.
                if (_syncDays < 1)
                {
                    return DEFAULT_SYNCDAYS;
                }
                return _syncDays;
            }
        }

        public string DefaultProfileGuid
        {
            get
            {
                return _defaultProfileGuid;
            }
        }

        public string DefaultProfileName
        {
            get
            {
                return _defaultProfileName;
            }
        }

        public bool AppointmentsWithProfile
        {
            get
            {
                return _appointmentsWithProfile;
            }
        }

        public bool AppointmentsWithProfileAsDefault
        {
            get
            {
                return _appointmentsWithProfileAsDefault;
            }
        }

        public bool AppointmentsWithoutProfile
        {
            get
            {
                return _appointmentsWithoutProfile;
            }
        }

        public bool AppointmentsWithProfileRec
        {
            get
            {
                return _appointmentsWithProfileRec;
            }
        }

        public bool AppointmentsWithProfileAsDefaultRec
        {
            get
            {
                return _appointmentsWithProfileAsDefaultRec;
            }
        }

        public bool AppointmentsWithoutProfileRec
        {
            get
            {
                return _appointmentsWithoutProfileRec;
            }
        }

        public bool NoOwnSubject
        {
            get
            {
                return _noOwnSubject;
            }
        }

        public bool NoReceivedSubject
        {
            get
            {
                return _noReceivedSubject;
            }
        }

        public bool WithConfidentialSubject
        {
            get
            {
                return _withConfidentialSubject;
            }
        }

        public bool SettingsChanged
        {
            get
            {
                return _settingsChanged;
            }
            set
            {
                _settingsChanged = value;
            }
        }

        private AUPUserConfig _config;
        private EnOriginName _originName;

        /// <summary>
        /// SetDefaults runs before Load, which overwrites every field SetDefaults sets, so the
        /// defaults survive only if Load throws partway; exceptions are logged and leave a partly
        /// filled object.
        /// </summary>
        public CConfiguration(AUPClient a_AupClient, EnOriginName a_originName = EnOriginName.Notes)
        {
            try
            {
                _profiles = new Dictionary<string, string>();
                _originName = a_originName;

                SetDefaults();
                // Load takes its settings from _config rather than from its argument, so this
                // assignment must come first.
                _config = a_AupClient.UserConfig;
                Load(a_AupClient);
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }


        protected CConfiguration(EnOriginName a_originName)
        {
            try
            {
                // With no Load, _profiles stays empty and IsValidProfile returns false for every
                // input.
                _profiles = new Dictionary<string, string>();
                _originName = a_originName;
                SetDefaults();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public static CConfiguration GetDefaultConfiguration(EnOriginName a_originName = EnOriginName.Notes)
        {
            return new CConfiguration(a_originName);
        }

        public void Load(AUPClient aupClient)
        {
            try
            {
                _autoSync = _config.GroupWareAutoEnabled;
                _syncDays = _config.GroupWareSyncDays;
                _defaultProfileGuid = _config.GroupWareDefaultPattern.Guid.ToString();
                // True only for this one local sync type; every other type leaves groupware sync
                // disabled.
                _groupwareSyncEnabled = _config.GroupWareLocalSyncType == AUPGroupWareLocalSyncType.SyncWithMapiOrNotes;
                // Each test is true only when all bits of the named flag are set in
                // GroupWareFlags.
                _appointmentsWithProfile = (_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithPatterns) == AUPGroupWareFlags.SyncOwnAppointmentsWithPatterns;
                _appointmentsWithProfileAsDefault = (_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithPatternsAsDefault) == AUPGroupWareFlags.SyncOwnAppointmentsWithPatternsAsDefault;
                _appointmentsWithoutProfile = (_config.GroupWareFlags & AUPGroupWareFlags.SyncOwnAppointmentsWithoutPatterns) == AUPGroupWareFlags.SyncOwnAppointmentsWithoutPatterns;
                _appointmentsWithProfileRec = (_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithPatterns) == AUPGroupWareFlags.SyncReceivedAppointmentsWithPatterns;
                _appointmentsWithProfileAsDefaultRec = (_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithPatternsAsDefault) == AUPGroupWareFlags.SyncReceivedAppointmentsWithPatternsAsDefault;
                _appointmentsWithoutProfileRec = (_config.GroupWareFlags & AUPGroupWareFlags.SyncReceivedAppointmentsWithoutPatterns) == AUPGroupWareFlags.SyncReceivedAppointmentsWithoutPatterns;
                _noOwnSubject = (_config.GroupWareFlags & AUPGroupWareFlags.NoOwnSubject) == AUPGroupWareFlags.NoOwnSubject;
                _noReceivedSubject = (_config.GroupWareFlags & AUPGroupWareFlags.NoReceivedSubject) == AUPGroupWareFlags.NoReceivedSubject;
                _withConfidentialSubject = (_config.GroupWareFlags & AUPGroupWareFlags.WithConfidentialSubject) == AUPGroupWareFlags.WithConfidentialSubject;

                // Patterns come from the aupClient argument while the flags above come from
                // _config; a duplicate GUID makes Add throw, and the catch below then skips
                // CompareSettings.
                foreach (AUPAppointmentPattern pattern in aupClient.AppointmentPatterns)
                {
                    _profiles.Add(pattern.AppointmentPatternGuid.ToString(), pattern.Name);

                    // Both sides come from Guid.ToString, so they compare in the same format; if
                    // no pattern matches, _defaultProfileName stays null.
                    if (pattern.AppointmentPatternGuid.ToString().Equals(_defaultProfileGuid))
                    {
                        _defaultProfileName = pattern.Name;
                    }
                    Log.Write.INFO("Adding Pattern to profiles Collection  " + pattern.Name);
                }

                CompareSettings();
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        /// <summary>
        /// Produces the default profile name followed by nine ";1" or ";0" fields in fixed order,
        /// for example "Office;1;0;1;0;0;0;0;0;1"; a null name gives a string that starts with the
        /// semicolon, and AutoSync, SyncDays and the GUID are not included.
        /// </summary>
        private string BuildSettings()
        {
            var settings = new StringBuilder();
            settings.Append(_defaultProfileName);
            settings.Append(_appointmentsWithProfile ? ";1" : ";0");
            settings.Append(_appointmentsWithProfileAsDefault ? ";1" : ";0");
            settings.Append(_appointmentsWithoutProfile ? ";1" : ";0");
            settings.Append(_appointmentsWithProfileRec ? ";1" : ";0");
            settings.Append(_appointmentsWithProfileAsDefaultRec ? ";1" : ";0");
            settings.Append(_appointmentsWithoutProfileRec ? ";1" : ";0");
            settings.Append(_noOwnSubject ? ";1" : ";0");
            settings.Append(_noReceivedSubject ? ";1" : ";0");
            settings.Append(_withConfidentialSubject ? ";1" : ";0");

            return settings.ToString();
        }

        private void CompareSettings()
        {
            try
            {
                var originPath = "";

                // Each origin keeps its own stored settings string under the current user's hive;
                // any other origin leaves the path empty.
                if (_originName == EnOriginName.Notes)
                {
                    originPath = @"HKEY_CURRENT_USER\Software\CALBEREL\XPhone50\UserPresence\Notes";
                }

                if (_originName == EnOriginName.Outlook)
                {
                    originPath = @"HKEY_CURRENT_USER\Software\CALBEREL\XPhone50\UserPresence\Outlook";
                }

                if (originPath == "")
                {
                    Log.Write.WARNING("No OriginName was set!");
                    // Returning here skips both the comparison and the write, so _settingsChanged
                    // keeps its previous value.
                    return;
                }

                // A missing key or value yields null here, so on a first run null differs from the
                // built string and the settings count as changed; a non-string value makes the
                // cast throw, and the catch then skips the write.
                var regSettings = (string)Registry.GetValue(originPath, "SyncSettings", null);
                var buildSettings = BuildSettings();
                _settingsChanged = buildSettings != regSettings;

                Log.Write.INFO("RegSettings:  " + regSettings + "   BuildSettings:  " + buildSettings);

                if (_settingsChanged)
                {
                    Log.Write.INFO("Settings have changed since last synchronization, update all appointments! ");
                }
                else
                {
                    Log.Write.INFO("Settings have not changed since last synchronization!  ");
                }

                if (buildSettings != null)
                {
                    // Storing the current string makes the next Load compare against these
                    // settings, so a change is reported once and not again.
                    Registry.SetValue(originPath, "SyncSettings", buildSettings);
                }
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        private const bool DEFAULT_AUTOSYNC = false;
        private const int DEFAULT_SYNCDAYS = 30;
        private const string DEFAULT_PROFILE_GUID = "DEFAULT-GUID";
        private const bool DEFAULT_APPOINTMENTSWITHPROFILE = true;
        private const bool DEFAULT_APPOINTMENTSWITHPROFILEASDEFAULT = false;
        private const bool DEFAULT_APPOINTMENTSWITHOUTPROFILE = true;


        /// <summary>
        /// Only these six fields get defaults; the subject flags, the pattern flags for received
        /// appointments and _defaultProfileName stay at false or null until Load sets them.
        /// </summary>
        private void SetDefaults()
        {
            try
            {
                _autoSync = DEFAULT_AUTOSYNC;
                _syncDays = DEFAULT_SYNCDAYS;
                _defaultProfileGuid = DEFAULT_PROFILE_GUID;
                _appointmentsWithProfile = DEFAULT_APPOINTMENTSWITHPROFILE;
                _appointmentsWithProfileAsDefault = DEFAULT_APPOINTMENTSWITHPROFILEASDEFAULT;
                _appointmentsWithoutProfile = DEFAULT_APPOINTMENTSWITHOUTPROFILE;
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }
        }

        public bool IsValidProfile(string a_Profile)
        {
            try
            {
                string profileName;
                // The lookup is by GUID string, not by name; a missing key and a key mapped to an
                // empty name both return false, and a null argument makes TryGetValue throw, which
                // ends in false.
                _profiles.TryGetValue(a_Profile, out profileName);

                if (string.IsNullOrEmpty(profileName))
                {
                    return false;
                }

                return true;
            }
            catch (Exception exc)
            {
                Log.Write.ERROR(string.Format("Exception: {0}", exc));
            }

            return false;
        }
    }
}
