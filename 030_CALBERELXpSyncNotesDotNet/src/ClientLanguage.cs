/*
 * Picks a UI culture by trying four sources of a Windows language ID in a fixed order and mapping
 * the first one found to a neutral CultureInfo. The order is a user-wide registry value, then a
 * registry value keyed by the current process name, then a COM language service, then the current
 * culture's LCID. Each Try_ method logs its attempt, catches its own exceptions and reports
 * success through its return value, with the ID in its out parameter. Only German, English, French
 * and Italian IDs map to their own culture, and any other ID yields English.
 */
using CALBEREL.Atlas;
using CALBEREL.Atlas.Log;
using Microsoft.Win32;
using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CALBEREL.XpSyncNotesDotNet
{
    public class ClientLanguage
    {
        /// <summary>
        /// Windows locale IDs. ES and PT are declared but have no case in LangID_2_CultureInfo, so
        /// they map to English.
        /// </summary>
        enum LangIDs
        {
            DE = 1031,
            EN = 1033,
            ES = 1034,
            FR = 1036,
            IT = 1040,
            PT = 1046,
        }

        /// <summary>
        /// Returns null only if all four sources fail. The first source that reports success wins
        /// even when its ID is unknown, because that ID then maps to English instead of falling
        /// through to the next source.
        /// </summary>
        public CultureInfo Get()
        {
            CultureInfo cultureInfo = null;
            int lang_ID;

            if (Try_Get_LangID_From_HKCU_Software_CALBEREL_Localization_LangID(out lang_ID))
            {
                cultureInfo = LangID_2_CultureInfo(lang_ID);
            }
            else if (Try_Get_LangID_From_HKCU_Software_CALBEREL_Localization_LangID_Application_CurProzessName(out lang_ID))
            {
                cultureInfo = LangID_2_CultureInfo(lang_ID);
            }
            else if (Try_GetLangIDFrom_XpLogonUM(out lang_ID))
            {
                cultureInfo = LangID_2_CultureInfo(lang_ID);
            }
            else if (Try_Get_LangID_From_Default_UserLanguage(out lang_ID))
            {
                cultureInfo = LangID_2_CultureInfo(lang_ID);
            }

            return cultureInfo;
        }

        private bool Try_Get_LangID_From_HKCU_Software_CALBEREL_Localization_LangID_Application_CurProzessName(out int a_langID)
        {
            // ProcessName has no extension, so for notepad.exe the key path ends in
            // Application\notepad.
            string l_path2SubKey = @"Software\CALBEREL\Localization\LangID\Application\" + System.Diagnostics.Process.GetCurrentProcess().ProcessName;
            Log.Write.INFO("Try to read langId from 'HKCU\\" + l_path2SubKey);

            return Try_Read_From_Registry(l_path2SubKey, out a_langID);
        }

        /// <summary>
        /// Asks a COM language service for the current user's language through late binding and
        /// releases the runtime callable wrapper afterwards.
        /// </summary>
        private bool Try_GetLangIDFrom_XpLogonUM(out int a_langID)
        {
            a_langID = 0;
            Object l_langService = null;
            bool result = false;
            try
            {
                Log.Write.INFO("Try to get langId from 'XpLogonUM");

                // A null type means the ProgID is not registered, which is treated as not found
                // rather than as an error.
                Type un = Type.GetTypeFromProgID("AtlasLogonUM.ATLanguageServices");
                if (null == un)
                {
                    Log.Write.INFO("GetTypeFromProgID returned null.");
                    return false;
                }
                l_langService = Activator.CreateInstance(un);
                if (l_langService == null)
                {
                    Log.Write.INFO("CreateInstance returned null.");
                    return false;
                }

                // GetLangIDFrom_XpLogonUM
                a_langID = (int)un.InvokeMember("GetCurrentUserLanguage", BindingFlags.InvokeMethod, null, l_langService, new Object[] { });

                // Reached only when the late-bound call returned a value that casts to int;
                // otherwise the cast throws, the catch logs it, and result stays false with
                // a_langID at 0.
                result = true;
                Log.Write.INFO("XpLogonUM' returned the langID: " + a_langID.ToString());
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }
            finally
            {
                if (l_langService != null)
                {
                    // Release ONLY if this object is a dynamically allocated RCW, otherwise you can mess with object lifetime (specifically when it created via InvokeMember).
                    // http://msdn.microsoft.com/en-us/library/system.runtime.interopservices.marshal.releasecomobject.aspx

                    // Marshal.ReleaseComObject decrements the reference count of the RCW by one.
                    if (Marshal.IsComObject(l_langService))
                    {
                        System.Runtime.InteropServices.Marshal.ReleaseComObject(l_langService);
                    }
                    l_langService = null;
                }
            }

            return result;
        }

        /// <summary>
        /// Checked first by Get, so a value here overrides both the per-process key and the
        /// language service.
        /// </summary>
        private bool Try_Get_LangID_From_HKCU_Software_CALBEREL_Localization_LangID(out int a_langID)
        {
            string l_path2SubKey = @"Software\CALBEREL\Localization\LangID";
            Log.Write.INFO("Try to read langId from 'HKCU\\" + l_path2SubKey);

            return Try_Read_From_Registry(l_path2SubKey, out a_langID);
        }

        private bool Try_Get_LangID_From_Default_UserLanguage(out int a_langID)
        {
            a_langID = 0;
            bool result = false;

            try
            {
                Log.Write.INFO("Try to get langId from 'GetUserDefaultLangID (kernel32.dll)");

                // Uses the LCID of the current thread culture; for example, de-DE gives 1031,
                // which maps to 'de'.
                a_langID = CultureInfo.CurrentCulture.LCID;

                Log.Write.INFO("GetUserDefaultLangID (kernel32.dll)' returned the langID: " + a_langID.ToString());

                result = true;
            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");
            }

            return result;
        }

        /// <summary>
        /// Shared by both registry lookups. Returns true only when the key opens and its LangID
        /// value parses; otherwise a_langID stays 0.
        /// </summary>
        private bool Try_Read_From_Registry(string a_path2SubKey, out int a_langID)
        {
            bool result = false;
            a_langID = 0;

            RegistryKey selectedKey = null;

            try
            {
                // Opens the key read-only under HKCU; a missing key yields null instead of an
                // exception.
                selectedKey = Registry.CurrentUser.OpenSubKey(a_path2SubKey);

                if (selectedKey == null)
                {
                    Log.Write.INFO("RegistryKey 'HKCU\\" + a_path2SubKey + " not found.");
                    return false;
                }

                // The LangID value must exist and parse as a decimal integer such as 1031. A
                // missing value gives a null reference and non-numeric text fails to parse; both
                // are caught and reported as false.
                a_langID = int.Parse(selectedKey.GetValue("LangID").ToString());

                result = true;

                Log.Write.INFO("Read langID: " + a_langID.ToString() + " from 'HKCU\\" + a_path2SubKey);

            }
            catch (Exception ex)
            {
                Log.Write.ERROR($"Exception: {ex}");

                result = false;
            }
            finally
            {
                // Closes the key on both success and exception paths; on the not-found return it
                // is null and skipped.
                if (selectedKey != null) { selectedKey.Close(); }
            }

            return result;
        }

        private CultureInfo LangID_2_CultureInfo(int a_langID)
        {
            CultureInfo cultureInfo = null;

            // Matches only the listed IDs; for example, 1036 yields 'fr', while 1034 or any
            // unlisted ID falls to the default 'en'.
            switch (a_langID)
            {
                case (int)LangIDs.DE:
                    cultureInfo = new CultureInfo("de");
                    break;
                case (int)LangIDs.EN:
                    cultureInfo = new CultureInfo("en");
                    break;
                case (int)LangIDs.FR:
                    cultureInfo = new CultureInfo("fr");
                    break;
                case (int)LangIDs.IT:
                    cultureInfo = new CultureInfo("it");
                    break;
                default:
                    cultureInfo = new CultureInfo("en");
                    break;
            }
            Log.Write.INFO("LangID_2_CultureInfo created from LangID: " + a_langID.ToString() + " cultureInfo:" + cultureInfo);

            return cultureInfo;
        }
    }
}
