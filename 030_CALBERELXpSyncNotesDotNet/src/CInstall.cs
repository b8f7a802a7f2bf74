/*
 * Starts a Notes session through COM late binding and rewrites two of its environment variables so
 * that new add-in DLL names replace older team DLL names. Update creates the session through
 * StartNotes, which stores it in _notesApp, and then calls UpdateEnvironmentForTeam, which runs
 * UpdateEnvironment once for each variable. UpdateEnvironment reads the variable, rebuilds its
 * comma-separated list and writes the list back through reflection calls on the session.
 * UpdateEnvironment uses _notesApp directly, so StartNotes must have set it first. Failures are
 * logged and reported as false rather than thrown.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncNotesDotNet
{
    /// <summary>
    /// Registered for COM with a fixed GUID and ProgID and no generated class interface, so COM
    /// callers reach it only through IOldCAppInstall.
    /// </summary>
    [Guid("26cbaf58-ff39-4f90-93fe-2b2498b20195")]
    [ProgId("XpSyncNotes.CAppInstall")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    public class CInstall : IOldCAppInstall
    {
        /// <summary>
        /// Session object set by StartNotes and shared by every UpdateEnvironment call; it stays
        /// null until StartNotes succeeds.
        /// </summary>
        private Object _notesApp;

        public bool Update()
        {
            try 
            {
                _notesApp = StartNotes();
                if (_notesApp != null)
                {
                    // The environment update decides the result; a null session or any exception
                    // leads to false instead.
                    return UpdateEnvironmentForTeam();
                }
                else
                {
                    Log.Write.WARNING("Cannot create NotesSession object");
                }
            }
            catch(Exception ex) 
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
            return false;
        }

        public bool UpdateEnvironmentForTeam()
        {
            try
            {
                // The extension manager list is updated first, and if that fails the menu list is
                // left untouched.
                if (false == UpdateEnvironment("EXTMGR_ADDINS", "XPNotesExtMgrAddin.DLL", "XPTeamNotesExtMgrAddin.DLL")) { return false; }
                return UpdateEnvironment("AddInMenus", "XPNotesMenuAddin.DLL", "XPTeamNotesMenuAddin.DLL");
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
                return false;
            }
        }

        public bool UpdateEnvironment(string a_EnvName, string a_DllName, string a_oldDllName)
        {
            try
            {
                Log.Write.INFO(">>>>>>>>>>>>>> Adding '" + a_DllName + "' to environment '" + a_EnvName + "'");
                // Empty names are refused before the session is touched; a null name throws here
                // and is caught below.
                if (a_EnvName.Length == 0) { return false; }
                if (a_DllName.Length == 0) { return false; }

                Log.Write.INFO(">>>>>>>>>>>>>> Removing '" + a_oldDllName);

                // Holds the lowered new DLL name and is used for case-insensitive matching against
                // the current value.
                String oldValue_4_Compare = a_DllName.ToLower();

                String oldValue_2_Replace = a_oldDllName.ToLower();

                Object l_envVarValue = _notesApp.GetType().InvokeMember("GetEnvironmentString", BindingFlags.InvokeMethod, null, _notesApp, new Object[] { a_EnvName, true });

                Log.Write.INFO("Current Value is " + l_envVarValue);

                // A null result converts to an empty string, so a missing variable falls into the
                // add branch.
                String currentValue_4_write2Env = Convert.ToString(l_envVarValue).Trim();

                String newValue_4_write2Env;

                if (String.IsNullOrEmpty(currentValue_4_write2Env))
                {
                    Log.Write.INFO(a_DllName + " not found in notes.ini -> add it");
                    newValue_4_write2Env = a_DllName;
                }
                else
                {
                    // When the whole value already equals the new DLL name, nothing is written.
                    if (currentValue_4_write2Env.ToLower() == oldValue_4_Compare)
                    {
                        Log.Write.INFO(a_DllName + " already found in notes.ini -> do not change notes.ini");
                        return true;
                    }
                    else
                    {
                        // The new DLL always goes first, and the loop appends every other
                        // non-blank entry while dropping copies of the new and old names. For
                        // example, 'XPTeamNotesExtMgrAddin.DLL, Foo.dll' with the extension
                        // manager names becomes 'XPNotesExtMgrAddin.DLL,Foo.dll'.
                        newValue_4_write2Env = a_DllName;
                        foreach (var item in currentValue_4_write2Env.Split(','))
                        {
                            if (String.IsNullOrEmpty(item)) { continue; }
                            var compareValue = item.Trim();
                            if (String.IsNullOrEmpty(compareValue)) { continue; }
                            var compareValueLower = compareValue.ToLower();
                            if (compareValueLower == oldValue_4_Compare)
                            {
                                continue;
                            }
                            else if (compareValueLower == oldValue_2_Replace)
                            {
                                Log.Write.INFO(a_oldDllName + " found in notes.ini -> remove it");
                            }
                            else
                            {
                                Log.Write.INFO(compareValue + " -> add it");
                                newValue_4_write2Env = newValue_4_write2Env + "," + compareValue;
                            }
                        }
                    }
                }

                Log.Write.INFO(">>>>>>>>>>>>>> Write new value '" + newValue_4_write2Env + "' to '" + a_EnvName + "'");
                // Replaces the whole variable with the rebuilt list, whose entries are trimmed and
                // joined by bare commas.
                _notesApp.GetType().InvokeMember("SetEnvironmentVar", BindingFlags.InvokeMethod, null, _notesApp, new Object[] { a_EnvName, newValue_4_write2Env, true });

                return true;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
            return false;
        }

        internal Object StartNotes()
        {
            try
            {
                Log.Write.INFO("CreateInstance Notes.NotesSession");
                // If the ProgID is not registered, t is null and CreateInstance throws; the
                // exception is logged and null is returned.
                Type t = Type.GetTypeFromProgID("Notes.NotesSession");
                _notesApp = Activator.CreateInstance(t);

                if (_notesApp != null)
                {
                    return _notesApp;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Cannot create Notes.NotesSession. Exception: {ex}");
            }
            return null;
        }
    }
}
