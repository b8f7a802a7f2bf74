/*
 * Keeps an Outlook add-in loading by editing current-user registry values, with all work done in
 * the constructor. For the default ProgId only, it first checks that the add-in is registered
 * under HKLM. It then reads the Office version and bitness from HKLM, sets LoadBehavior under the
 * HKCU add-in key and finds the HKCU Resiliency key for that version. Unless the add-in is already
 * marked 1 in DoNotDisableAddinList, it deletes the DisabledItems subtree and then writes that
 * mark. OLVersion must be set before GetResiliencyPath runs, because that path is built from it.
 */
using System;
using Microsoft.Win32;
using CALBEREL.AddIn.Outlook.Common;

namespace Outlook.ForceAddInLoad.App
{
    public class SetAddInInfos
    {
        private const string LogPrefix = "Outlook.ForceAddInLoad.App -";

        public SetAddInInfos(string a_addinProgId)
        {
            // An empty ProgId selects the default add-in, and only that default is checked for an
            // HKLM registration before anything is changed.
            AddInProgId = a_addinProgId.Equals(string.Empty) ? "AddinOutlookApp.AddinModule" : a_addinProgId;

            // if that ForceAddInLoadAddin for Outlook is not installed do nothing
            if (AddInProgId.Equals("AddinOutlookApp.AddinModule") && !IsOutlookAddinInstalled())
            {
                return;
            }

            // to find the ccd registry subtree we need the office version from the machine registry;
            GetOutlookVersionAndBitness();

            // do things with "LoadBehavior" item in "HKCU.../Outlook/Addins/AddinOutlookApp.AddinModule" key;
            TrySetLoadBehavior(GetHCUMAddInsPath());

            // do things with "Resiliency" subtree "HKCU.../<version>/Outlook/Resiliency" key
            var resiliencyPath = GetResiliencyPath();
            // With no Resiliency key for the detected version there is nothing to clear or mark,
            // so the method stops here.
            if (string.IsNullOrEmpty(resiliencyPath))
            {
                return;
            }

            // When DoNotDisableAddinList already holds 1 for the ProgId, the DisabledItems subtree
            // is left untouched.
            if (AddInIsForcedToLoad(resiliencyPath))
            {
                return;
            }

            // DisabledItems is cleared before the add-in is marked in the list, and both steps
            // work under the same resiliency path.
            ClearDisabledItems(resiliencyPath);
            AddAddInToDoNotDisableAddinList(resiliencyPath);
        }

        /// <summary>
        /// These events are not raised here. Attaching a handler to either one only switches on the
        /// matching Fire_ helper, which then writes to Log.
        /// </summary>
        public static event Action<string> Out_Log_Error;
        public static event Action<string> Out_Log_Debug;

        /// <summary>
        /// Stays null when no Outlook version is found, because the bitness lookup is then skipped.
        /// </summary>
        internal OutlookBitnesses? OLBitness { get; private set; }

        internal string OLVersion { get; private set; }

        internal string AddInProgId { get; private set; }

        private void GetOutlookVersionAndBitness()
        {
            // try to get Outlook Version from either 32 bit or 64 bit Registry
            var foundOutlookVersion = OutlookVersion.Try_Get(
                a_x => OLVersion = a_x,
                a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x)),
                a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x)));
            
            // Without a version the Bitness key path cannot be built, so both OLVersion and
            // OLBitness keep their defaults.
            if (foundOutlookVersion == false)
            {
                Log.Write.INFO("Failed to get Outlook Version from Registry");
                return;
            }

            // get Bitness directly, not with x32 or x64 knowledge
            var bitness = string.Empty;
            RegistryAccess.Try_GetValue<string>(
                Registry.LocalMachine,
                string.Concat(@"SOFTWARE\Microsoft\Office\", OLVersion, @"\Outlook"),
                "Bitness",
                a_x => bitness = a_x,
                a_errMsg => Fire_Out_Log_Error(string.Concat(LogPrefix, " ", a_errMsg)));
            // When the native view gives no value, the same key is read again under the
            // WOW6432Node view.
            if (string.IsNullOrEmpty(bitness))
            {
                RegistryAccess.Try_GetValue<string>(Registry.LocalMachine, string.Concat(@"SOFTWARE\Wow6432Node\Microsoft\Office\", OLVersion, @"\Outlook"), "Bitness", a_x => bitness = a_x, a_errMsg => Fire_Out_Log_Error(string.Concat(LogPrefix, " ", a_errMsg)));
            }
            // A missing or unreadable Bitness value leaves the string empty, which maps to x64;
            // only "x86", in any case, gives x86.
            OLBitness = bitness.ToLower() == "x86" ? OutlookBitnesses.x86 : OutlookBitnesses.x64;

            Log.Write.INFO(string.Format("OutlookVersion = {0}, Bitness = {1}", OLVersion, OLBitness));
        }

        /// <summary>
        /// Looks for the add-in's registration under HKLM, trying the WOW6432Node view before the
        /// native one.
        /// </summary>
        private bool IsOutlookAddinInstalled()
        {
            var x64 = string.Concat(@"SOFTWARE\WOW6432Node\Microsoft\Office\Outlook\Addins\", AddInProgId);
            var x32 = string.Concat(@"SOFTWARE\Microsoft\Office\Outlook\Addins\", AddInProgId);
            
            var exists = false;
            // The test passes only when the helper returns true and its callback has set exists to
            // true. Because & evaluates the call first, exists is read after the callback has run.
            if (RegistryAccess.Try_SubKey_Exists(Registry.LocalMachine, x64,
                 a_x => exists = a_x,
                 a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x))) & exists)
            {
                return true;
            }

            if (RegistryAccess.Try_SubKey_Exists(Registry.LocalMachine, x32,
                 a_x => exists = a_x,
                 a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x))) & exists)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the first HKCU add-in key that exists, trying the WOW6432Node view first, or an
        /// empty string. TrySetLoadBehavior does nothing with an empty string.
        /// </summary>
        private string GetHCUMAddInsPath()
        {
            var x64 = string.Concat(@"SOFTWARE\WOW6432Node\Microsoft\Office\Outlook\Addins\", AddInProgId);
            var x32 = string.Concat(@"SOFTWARE\Microsoft\Office\Outlook\Addins\", AddInProgId);
            
            var exists = false;
            if (RegistryAccess.Try_SubKey_Exists(Registry.CurrentUser, x64,
                 a_x => exists = a_x,
                 a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x))) & exists)
            {
                Log.Write.INFO(string.Concat("HKLMAddInsPath = ", x64));
                return x64;
            }

            if (RegistryAccess.Try_SubKey_Exists(Registry.CurrentUser, x32,
                 a_x => exists = a_x,
                 a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x))) & exists)
            {
                Log.Write.INFO(string.Concat("HCUMAddInsPath = ", x32));
                return x32;
            }

            return string.Empty;
        }

        private bool AddInIsForcedToLoad(string a_resiliencyPath)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(string.Concat(a_resiliencyPath, @"\DoNotDisableAddinList")))
                {
                    // A missing key gives null and a missing value gives -1, so both return false.
                    // A value stored as a non-DWORD type makes the cast throw, which is logged and
                    // also yields false.
                    return (int?)key?.GetValue(AddInProgId, -1) == 1;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }

            return false;
        }

        private void TrySetLoadBehavior(string a_HCUMAddInPath)
        {
            if (string.IsNullOrEmpty(a_HCUMAddInPath))
            {
                return;
            }

            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(a_HCUMAddInPath, true))
                {
                    // An absent value reads as -1. If the key cannot be opened, the result is
                    // null.
                    var loadBehavior = (int?)key?.GetValue("LoadBehavior", -1);

                    Log.Write.INFO(string.Concat("LoadBehavior = ", loadBehavior.ToString()));

                    // An absent LoadBehavior value is never created; only an existing value is
                    // corrected.
                    if (loadBehavior == -1)
                    {
                        return;
                    }
                    
                    // For example, 2 is rewritten as 3, while 3 is left alone. A null result also
                    // enters this branch, but key?.SetValue then does nothing.
                    if (loadBehavior != 3)
                    {
                        key?.SetValue("LoadBehavior", 0x00000003, RegistryValueKind.DWord);
                        Log.Write.INFO("LoadBehavior set to 3");
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        /// <summary>
        /// get the resiliency path either from 32 bit or 64 bit version from HKCU
        /// </summary>
        /// <returns>the resiliency path if any</returns>
        private string GetResiliencyPath()
        {
            // The WOW6432Node view is tried before the native path, and both are built from
            // OLVersion.
            var x64 = string.Concat(@"SOFTWARE\WOW6432Node\Microsoft\Office\", OLVersion, @"\Outlook\Resiliency");
            var x32 = string.Concat(@"Software\Microsoft\Office\", OLVersion, @"\Outlook\Resiliency");
            
            var exists = false;
            if (RegistryAccess.Try_SubKey_Exists(Registry.CurrentUser, x64,
                 a_x => exists = a_x,
                 a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x))) & exists)
            {
                Log.Write.INFO(string.Concat("ResiliencyPath = ", x64));
                return x64;
            }

            if (RegistryAccess.Try_SubKey_Exists(Registry.CurrentUser, x32,
                    a_x => exists = a_x,
                    a_x => Fire_Out_Log_Debug(string.Concat(LogPrefix, " ", a_x))) & exists)
            {
                Log.Write.INFO(string.Concat("ResiliencyPath = ", x32));
                return x32;
            }

            // An empty result means no resiliency subkeys are read or written.
            return string.Empty;
        }

        private void ClearDisabledItems(string a_resiliencyPath)
        {
            try
            {
                var k = string.Concat(a_resiliencyPath, @"\DisabledItems");
                // DeleteSubKeyTree throws when the subkey is missing, so its existence is checked
                // first.
                if (!RegistryTreeExists(k))
                {
                    Log.Write.INFO(string.Concat(k, " does not exist"));
                    return;
                }

                using (var key = Registry.CurrentUser.OpenSubKey(a_resiliencyPath, true))
                {
                    key?.DeleteSubKeyTree("DisabledItems");

                    Log.Write.INFO("Deleted " + a_resiliencyPath + @"\DisabledItems");
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        private void AddAddInToDoNotDisableAddinList(string a_resiliencyPath)
        {
            var doNotDisableAddinListKey = string.Concat(a_resiliencyPath, @"\DoNotDisableAddinList");
            try
            {
                if (!RegistryTreeExists(doNotDisableAddinListKey))
                {
                    // The new key is disposed at once and then reopened writable below, so one
                    // code path handles both the new and the existing key.
                    Registry.CurrentUser.CreateSubKey(doNotDisableAddinListKey)?.Dispose();
                }

                using (var key = Registry.CurrentUser.OpenSubKey(doNotDisableAddinListKey, true))
                {
                    var value = (int?)key?.GetValue(AddInProgId, -1);
                    Log.Write.INFO("DoNotDisableAddinList Item " + AddInProgId + " has value " + value);

                    // Any value other than 1 is overwritten with DWORD 1, for example -1 for a
                    // missing value or 0.
                    if (value != 1 && key != null)
                    {
                        key.SetValue(AddInProgId, 0x00000001, RegistryValueKind.DWord);
                        Log.Write.INFO("DoNotDisableAddinList Item " + AddInProgId + " set to 1");
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write.ERROR(ex);
            }
        }

        private bool RegistryTreeExists(string a_tree)
        {
            try
            {
                // Any exception while opening, such as denied access, counts as the key not
                // existing.
                using (var key = Registry.CurrentUser.OpenSubKey(a_tree))
                {
                    if (key != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception)
            {
            }

            return false;
        }

        /// <summary>
        /// Writes a message only when a handler is attached to Out_Log_Debug, and then logs it as
        /// INFO rather than invoking the event.
        /// </summary>
        private static void Fire_Out_Log_Debug(string a_msg)
        {
            if (Out_Log_Debug != null)
            {
                Log.Write.INFO(a_msg);
            }
        }

        /// <summary>
        /// Writes a message only when a handler is attached to Out_Log_Error, and then logs it as
        /// ERROR.
        /// </summary>
        private static void Fire_Out_Log_Error(string a_msg)
        {
            if (Out_Log_Error != null)
            {
                Log.Write.ERROR(a_msg);
            }
        }
    }
}
