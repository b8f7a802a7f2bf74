/*
 * Keeps the "UserCategories" list in the Notes mail database's calendar profile in step with the
 * appointment patterns of the user-presence server. PollUpdateMasterCategories compares a
 * modification date and a language from the presence and single-sign-on registry keys with copies
 * kept under the Notes key. Only when they differ does it open a presence client and a late-bound
 * Notes COM session. UpdateMasterCategoriesFromDB then drops categories starting with '@', appends
 * '@' plus each pattern name whose status is not flagged Away, and saves the profile. It then
 * copies the date and language into the Notes key, so the next poll finds them equal. Most methods
 * log exceptions instead of throwing, so failures surface as false, null or an early return.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using CALBEREL.Atlas.UserPresence;
using CALBEREL.XpSyncNotesDotNet.CalendarListing;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CALBEREL.XpSyncNotesDotNet
{
    class ModMasterCategories
    {
        /// <summary>
        /// Holds the copies of the last synced date and language: MustUpdateMasterCategories
        /// compares against them, and UpdateMasterCategoriesFromDB writes them through SetRegVal.
        /// </summary>
        const string REGISTRY_ROOT_NOTES="Software\\CALBEREL\\XPhone50\\UserPresence\\Notes";
        /// <summary>
        /// Only read here; its modification date is copied into the Notes key after a sync.
        /// </summary>
        const string REGISTRY_ROOT_USER_PRESENCE="Software\\CALBEREL\\XPhone50\\UserPresence";
        /// <summary>
        /// Source of the language value, read with "de" as the default when it is missing.
        /// </summary>
        const string REGISTRY_ROOT_SINGLE_SIGNON= "Software\\CALBEREL\\UCSingleSignOn";
        const string REGISTRY_VALUE_MODIFICATION_DT="AppointmentPatternsModificationDateUTC";
        const string REGISTRY_VALUE_LAGUAGE="Language";

        readonly string _moduleName = "ModMasterCategories";

        /// <summary>
        /// Set by StartNotes; UpdateMasterCategories calls its members through reflection, so
        /// StartNotes must succeed first.
        /// </summary>
        object _notesApp = null; // Notessession

        protected static string MakeRegRoot(string a_key, string a_root)
        {
            // Appends each backslash-separated part of a_key to a_root, so MakeRegRoot("A\\B",
            // "Root") gives "Root\\A\\B". An empty a_key still adds one backslash, giving
            // "Root\\".
            return a_key.Split('\\').Aggregate(a_root, (current, k) => current + "\\" + k);
        }

        static string GetRegKey(string a_key)
        {
            // Key is last
            string[] _keyParts = a_key.Split('\\');
            // Returns the part after the last backslash, so "A\\B\\C" gives "C"; a path with no
            // backslash is returned whole.
            return _keyParts.GetValue(_keyParts.Length - 1).ToString();
        }
        
        /// <summary>
        /// Registry.GetValue yields null when the key itself is missing and a_defaultValue when
        /// only the value is missing, and both end as a_defaultValue. A non-string value such as a
        /// DWORD fails the cast, which is logged and also returns the default.
        /// </summary>
        static string GetRegVal(string a_path, string a_key, string a_rootKey="HKEY_CURRENT_USER", string a_defaultValue="")
        {
            string _retVal = a_defaultValue;
            try
            {
                _retVal = (string)Registry.GetValue(a_rootKey + "\\" + a_path, a_key, a_defaultValue);
                if(_retVal==null)
                    _retVal=a_defaultValue;
            }
            catch(Exception x)
            {
                Logger.ERROR($"Exception: {x}");
                _retVal=a_defaultValue;
            }
            return _retVal;
        }

        /// <summary>
        /// Always writes a string value below HKEY_CURRENT_USER plus the Notes root;
        /// Registry.SetValue creates the key if it does not exist yet.
        /// </summary>
        static void SetRegVal(string a_key, string a_value)
        {
            Registry.SetValue("HKEY_CURRENT_USER\\" + REGISTRY_ROOT_NOTES, a_key, a_value);
        }

        /// <summary>
        /// Returns true when any one of five checks holds. An exception is logged and _retVal is
        /// returned as it stood.
        /// </summary>
        protected static bool MustUpdateMasterCategories(int a_param)
        {
            bool _retVal = false;
            try
            {
                Logger.INFO("Begin");
                // The presence date defaults to an empty string, the presence language to "de" and
                // Notes values to "-1", so a missing key on either side differs from the other.
                string _date_pres = GetRegVal(REGISTRY_ROOT_USER_PRESENCE, REGISTRY_VALUE_MODIFICATION_DT);
                string _date_notes = GetRegVal(REGISTRY_ROOT_NOTES, REGISTRY_VALUE_MODIFICATION_DT, "HKEY_CURRENT_USER", "-1");

                string _language_pres = GetRegVal(REGISTRY_ROOT_SINGLE_SIGNON, REGISTRY_VALUE_LAGUAGE, "HKEY_CURRENT_USER", "de");
                string _language_notes = GetRegVal(REGISTRY_ROOT_NOTES, REGISTRY_VALUE_LAGUAGE, "HKEY_CURRENT_USER", "-1");

                Logger.INFO($"Found {REGISTRY_VALUE_MODIFICATION_DT} {_date_pres} and {_date_notes}, param={a_param}");
                Logger.INFO($"Found {REGISTRY_VALUE_LAGUAGE} {_language_pres} and {_language_notes}");

                // After a sync, both dates can be empty strings that compare equal, so an empty
                // presence date forces an update only with a_param 1. For example, dates "" and ""
                // with the same language give false for a_param 0 and true for a_param 1.
                if (string.IsNullOrEmpty(_date_pres) && a_param == 1)
                    _retVal = true;

                if (_date_notes == "-1")
                    _retVal = true;

                // Ordinal comparison; no null check is needed because GetRegVal falls back to its
                // non-null defaults.
                if (!_date_pres.Equals(_date_notes))
                    _retVal = true;

                if (_language_notes == "-1")
                    _retVal = true;

                if (!_language_pres.Equals(_language_notes))
                    _retVal = true;

                if (_retVal)
                    Logger.INFO("Request update of master categories detected!");
                else
                    Logger.INFO("Don't update master categories");
            }
            catch(Exception x)
            {
                Logger.ERROR($"Exception: {x}");
            }
            return _retVal;
        }

        /// <summary>
        /// Opens a Notes session, finds and opens the mail database, and hands it to
        /// UpdateMasterCategoriesFromDB; each missing object is logged and ends in false. A true
        /// result only means the database was open, since UpdateMasterCategoriesFromDB reports its
        /// failures only to the log.
        /// </summary>
        public bool UpdateMasterCategories(AUPClient aupClient)
        {
            try
            {
                Logger.INFO(">>>>>>>>>>>>>> Opening Notes Session");
                // StartNotes stores the session in _notesApp, which every late-bound call below
                // goes through.
                if (StartNotes() == null)
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Cannot create NotesSession object, exit");
                    return false;
                }

                Logger.INFO(">>>>>>>>>>>>>> Current User = " + Convert.ToString(_notesApp.GetType().InvokeMember("CommonUserName", System.Reflection.BindingFlags.GetProperty,null,_notesApp,null)));

                Logger.INFO(">>>>>>>>>>>>>> Get Mail Database");
                object l_sessionInfo = _notesApp.GetType().InvokeMember("GetDbDirectory", System.Reflection.BindingFlags.InvokeMethod, null, _notesApp, new object[] { "" });
                if (l_sessionInfo == null)
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Cannot get database directory, exit");
                    return false;
                }
                object l_database = l_sessionInfo.GetType().InvokeMember("GetFirstDatabase", System.Reflection.BindingFlags.InvokeMethod, null, l_sessionInfo, new object[] { 1247 });
                if (l_database == null)
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Cannot get mail database, exit");
                    return false;
                }

                Logger.INFO(">>>>>>>>>>>>>> Open mail database");
                l_database.GetType().InvokeMember("openmail", System.Reflection.BindingFlags.InvokeMethod, null, l_database, new object[] { 1247 });

                Logger.INFO(">>>>>>>>>>>>>> Mail database is " + Convert.ToString(l_database.GetType().InvokeMember("FilePath", System.Reflection.BindingFlags.GetProperty, null, l_database, null)) + " on server " + Convert.ToString(l_database.GetType().InvokeMember("Server", System.Reflection.BindingFlags.GetProperty, null, l_database, null)));

                // The result of openmail is discarded, so whether the database really opened is
                // read back from IsOpen.
                if (!Convert.ToBoolean(l_database.GetType().InvokeMember("IsOpen", System.Reflection.BindingFlags.GetProperty, null, l_database, null)))
                {
                    Logger.WARNING(">>>>>>>>>>>>>> Mail database is not opened, exit");
                    return false;
                }

                UpdateMasterCategoriesFromDB(l_database, aupClient);

                return true;
            }
            catch (Exception x)
            {
                Logger.ERROR(x);
            }
            return false;
        }

        /// <summary>
        /// Connects the presence client and runs the instance method. The finally block closes both
        /// the connection and the instance whether the run succeeded, failed or threw.
        /// </summary>
        public static bool UpdateMasterCategories()
        {
            AUPConnection aupConnect = new AUPConnection();
            ModMasterCategories instance = new ModMasterCategories();
            try
            {
                // A failed connection returns false without touching Notes; the finally block
                // still runs.
                if (!aupConnect.InitClientConnection(null))
                    return false;

                return instance.UpdateMasterCategories(aupConnect.UserPresenceClient);
            }
            catch (Exception x)
            {
                Logger.WARNING(x);
            }
            finally
            {
                aupConnect.CloseSafe();
                instance.CloseSafe();
            }
            return false;
        }

        /// <summary>
        /// Runs the full sync only when the registry check asks for it; a_param is only passed on
        /// to that check, and exceptions are logged, not rethrown.
        /// </summary>
        public static void PollUpdateMasterCategories(int a_param)
        {
            try
            {
                if (MustUpdateMasterCategories(a_param))
                {
                    UpdateMasterCategories();
                }
            }
            catch(Exception x)
            {
                Logger.ERROR(x);
            }
        }

        private static string LoadMasterCategoriesFromNotes(object a_profile)
        {
            try
            {
                Logger.INFO(">>>>>>>>>>>>>> Lade Kategorien aus Notes");
                string _categories = "";
                var result = (Array)a_profile.GetType().InvokeMember("GetItemValue", System.Reflection.BindingFlags.GetProperty, null, a_profile, new object[] { "UserCategories" });
                if (result != null)
                {
                    foreach(var cat in result)
                    {
                        if(cat != null && ! string.IsNullOrWhiteSpace(cat.ToString()))
                            _categories = _categories + cat + ";";
                    }
                }
                
                Logger.INFO(">>>>>>>>>>>>>> Kategorien aus Notes (mit XPhone-Kategorien) erfolgreich geladen: " + _categories);
                return _categories;
            }
            catch (Exception x)
            {
                Logger.ERROR($"Exception: {x}");
            }
            return null;
        }

        private static void WriteMasterCategoriesToNotes(object a_profileDoc, string a_cat)
        {
            try
            {
                Logger.INFO(">>>>>>>>>>>>>> Schreibe Kategorien nach Notes");

                // Splitting "Work;@Busy;" gives "Work", "@Busy" and a trailing empty entry, which
                // LoadMasterCategoriesFromNotes skips on the next read.
                a_profileDoc.GetType().InvokeMember("replaceitemvalue", System.Reflection.BindingFlags.InvokeMethod, null, a_profileDoc, new object[] { "UserCategories", a_cat.Split(';') });
                a_profileDoc.GetType().InvokeMember("Save", System.Reflection.BindingFlags.InvokeMethod, null, a_profileDoc, new object[] { true, true });
                Logger.INFO(">>>>>>>>>>>>>> Kategorien nach Notes erfolgreich geschrieben");
            }
            catch (Exception x)
            {
                Logger.ERROR($"Exception: {x}");
            }
        }

        /// <summary>
        /// Returns early when the status list or patterns are empty or the profile cannot be read.
        /// In those cases the registry is left untouched, so the Notes copies stay as they were and
        /// the next poll decides again.
        /// </summary>
        public static void UpdateMasterCategoriesFromDB(object a_maildb, AUPClient userPresenceClient)
        {
            try
            {
                Logger.INFO(">>>>>>>>>>>>>> Begin UpdateMasterCategoriesFromDB");

                Logger.INFO(">>>>>>>>>>>>>> Check AUPAppointmentStatusCollection");
                AUPAppointmentStatusCollection statusCollection = userPresenceClient.SystemCaps.StatusList;
                if (statusCollection == null || statusCollection.Count == 0)
                {
                    return;
                }

                Logger.INFO(">>>>>>>>>>>>>> Check AUPAppointmentPatternCollection");
                AUPAppointmentPatternCollection patternCollection = userPresenceClient.AppointmentPatterns;
                if (patternCollection == null || patternCollection.Count == 0)
                {
                    return;
                }

                Logger.INFO(">>>>>>>>>>>>>> Get calender profile");
                object l_profileDoc = a_maildb.GetType().InvokeMember("getprofiledocument", System.Reflection.BindingFlags.InvokeMethod, null, a_maildb, new object[] { "CalendarProfile" });
                string _current_master_categories = LoadMasterCategoriesFromNotes(l_profileDoc);
                if (_current_master_categories == null)
                {
                    return;
                }

                // Loesche Xphone-Kategorien
                string _current_master_categories_without_xphone_categories = "";
                // Keeps only entries that do not start with '@', the prefix this method adds to
                // server patterns, so "Work;@Busy;a@b;" becomes "Work;a@b;".
                foreach (String s in _current_master_categories.Split(';'))
                {
                    if (!string.IsNullOrWhiteSpace(s) && s.IndexOf('@') != 0)
                        _current_master_categories_without_xphone_categories = _current_master_categories_without_xphone_categories + s + ";";
                }

                Logger.INFO(">>>>>>>>>>>>>> Kategorien aus Notes ohne XPhone-Kategorien: " + _current_master_categories_without_xphone_categories);

                // The date and language are read again here rather than taken from
                // MustUpdateMasterCategories, and are stored only after the write below.
                var _newDateOfChange = GetRegVal(REGISTRY_ROOT_USER_PRESENCE, REGISTRY_VALUE_MODIFICATION_DT);
                string _language = GetRegVal(REGISTRY_ROOT_SINGLE_SIGNON, REGISTRY_VALUE_LAGUAGE, "HKEY_CURRENT_USER", "de");

                Logger.INFO(">>>>>>>>>>>>>> Lade Kategorien vom XPhone Server für die Benutzersprache " + _language);

                // Hier Server-Kategorien hinzufuegen
                var pattern = LoadPatternFromXPhoneServer(patternCollection, statusCollection).ToList();
                // Sorting fixes the order: patterns "Out" and "Lunch" make the list end with
                // "@Lunch;@Out;".
                pattern.Sort();
                foreach (String s in pattern)
                {
                    string _expt = "@" + s;
                    _current_master_categories_without_xphone_categories = _current_master_categories_without_xphone_categories + _expt + ";";
                }

                Logger.INFO(">>>>>>>>>>>>>> Neue Kategorien: " + _current_master_categories_without_xphone_categories);

                // Empty only when Notes had no user categories and no pattern passed the status
                // filter; then the profile is not written, but the registry is still updated.
                if (_current_master_categories_without_xphone_categories.Length > 0)
                    WriteMasterCategoriesToNotes(l_profileDoc, _current_master_categories_without_xphone_categories);

                // WriteMasterCategoriesToNotes logs its own exceptions, so these values are stored
                // whether or not the profile was saved, and the next poll then sees equal values.
                SetRegVal(REGISTRY_VALUE_MODIFICATION_DT, _newDateOfChange);
                SetRegVal(REGISTRY_VALUE_LAGUAGE, _language);

                Logger.INFO(">>>>>>>>>>>>>> End UpdateMasterCategoriesFromDB, written '" + _newDateOfChange + "' to " + REGISTRY_VALUE_MODIFICATION_DT);
            }
            catch (Exception x)
            {
                Logger.ERROR($"Exception: {x}");
            }
        }

        /// <summary>
        /// Keeps the names of patterns whose StatusGuid is among the non-Away statuses, and the
        /// HashSet drops duplicate names. An exception partway through returns the names collected
        /// so far.
        /// </summary>
        private static HashSet<String> LoadPatternFromXPhoneServer(AUPAppointmentPatternCollection a_patternCollection, AUPAppointmentStatusCollection a_statusCollection)
        {
            HashSet<String> _retVal = new HashSet<String>();

            var _status = LoadStatusList(a_statusCollection);
            try
            {
                Logger.INFO("Lade Pattern-List");
                foreach (AUPAppointmentPattern l_pattern in a_patternCollection)
                {
                    string _patternName = l_pattern.Name;
                    if (_status.Contains(l_pattern.StatusGuid))
                    {
                        _retVal.Add(_patternName);
                        Logger.INFO("Verwende " + _patternName);
                    }
                    else
                    {
                        Logger.INFO("Ignoriere " + _patternName);
                    }
                }
            }
            catch(Exception x)
            {
                Logger.ERROR($"Exception: {x}");
            }
            return _retVal;
        }

        protected static HashSet<ATGuid> LoadStatusList(AUPAppointmentStatusCollection a_statusCollection)
        {
            HashSet<ATGuid> _retVal = new HashSet<ATGuid>();
            try
            {
                Logger.INFO("Lade Status-List");
                foreach (AUPAppointmentStatus _status in a_statusCollection)
                {
                    // A status flagged Away is left out, which excludes every pattern that points
                    // to it.
                    if (Convert.ToInt32(_status.Flags & AUPStatusFlags.Away) == 0)
                    {
                        _retVal.Add(_status.StatusGuid);
                    }
                }

                Logger.INFO("Verwende " + _retVal.Count.ToString());
            }
            catch (Exception x)
            {
                Logger.ERROR($"Exception: {x}");
            }
            return _retVal;
        }

        #region Notes
        /// <summary>
        /// If the ProgID is not registered, GetTypeFromProgID returns null and CreateInstance
        /// throws; that exception is logged and turns into a null result.
        /// </summary>
        internal object StartNotes()
        {
            try
            {
                Logger.INFO("CreateInstance Notes.NotesSession");

                // Create new instance of notes session object
                Type _notesObjectTyp = Type.GetTypeFromProgID("Notes.NotesSession");
                _notesApp = Activator.CreateInstance(_notesObjectTyp);
                if (_notesApp != null)
                {
                    return _notesApp;
                }
            }
            catch (Exception x)
            {
                Logger.ERROR(string.Format("Cannot create Notes.NotesSession. Exception: {2}", _moduleName, System.Reflection.MethodBase.GetCurrentMethod().Name, x));
            }
            return null;
        }

        public void CloseNotes()
        {
            _notesApp.ReleaseSafe();
        }

        #endregion

        #region Utils

        /// <summary>
        /// Each access returns Log.Write, so static and instance methods log through the same
        /// writer.
        /// </summary>
        protected static IATLog Logger => Log.Write;

        #endregion
    }
}
