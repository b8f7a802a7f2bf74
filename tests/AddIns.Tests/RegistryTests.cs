/*
 * Checks registry helpers against the current user's hive: RegistryAccess's typed reads and
 * writes, FirstOutlookStart's detection of Outlook's First-Run value, and
 * FormsRegistrationInProgress reading the RegisterForms value. The helpers report through a return
 * value plus value and error callbacks rather than by throwing. Before writing, each test uses
 * FirstMissing to find the first key on its path that does not yet exist, and deletes that subtree
 * in finally.
 */
using System;
using System.Collections.Generic;
using CALBEREL.AddIn.Outlook.Common;
using Microsoft.Win32;
using Xunit;

namespace AddIns.Tests
{
    /// <summary>Tests that write HKCU; on Mono that is the user's emulated registry. Each removes what it wrote.</summary>
    [Collection("Registry")]
    public class RegistryTests
    {
        // The first key on the path that does not exist yet: deleting it removes all the test creates.
        private static string FirstMissing(string a_path)
        {
            // For example, with Software\A\B where Software exists and A does not: i=1 opens
            // Software, and i=2 finds Software\A missing and returns it. A result of null means
            // the whole path already exists.
            var parts = a_path.Split('\\');
            for (var i = 1; i <= parts.Length; i++)
            {
                var path = string.Join("\\", parts, 0, i);
                using (var k = Registry.CurrentUser.OpenSubKey(path))
                    if (k == null) return path;
            }
            return null;
        }

        [Fact]
        public void RegistryAccess_reads_typed_values_and_reports_missing_keys_values_and_wrong_types()
        {
            const string path = @"Software\CALBEREL.Tests\AddIns";
            var created = FirstMissing(path);
            var errors = new List<string>();
            try
            {
                // The helper writes to Sub whether or not the key existed, storing one string
                // value and one int value.
                Assert.True(RegistryAccess.Try_SetValue(Registry.CurrentUser, path + @"\Sub", "Bitness", "x86", errors.Add));
                Assert.True(RegistryAccess.Try_SetValue(Registry.CurrentUser, path + @"\Sub", "Level", 3, errors.Add));
                Assert.Empty(errors);

                string text = null;
                Assert.True(RegistryAccess.Try_GetValue<string>(Registry.CurrentUser, path + @"\Sub", "Bitness", x => text = x, errors.Add));
                Assert.Equal("x86", text);
                // Reading the string as an int fails and reports one error; reading a missing
                // value reports another, which gives the two errors counted below.
                Assert.False(RegistryAccess.Try_GetValue<int>(Registry.CurrentUser, path + @"\Sub", "Bitness", x => { }, errors.Add));
                Assert.False(RegistryAccess.Try_GetValue<string>(Registry.CurrentUser, path + @"\Sub", "Missing", x => { }, errors.Add));
                Assert.Equal(2, errors.Count);

                bool exists = true;
                // A missing key makes Try_Value_Exists return false with exists false. After a
                // value is deleted from an existing key, it returns true with exists false, so the
                // return value says whether the check itself could run.
                Assert.False(RegistryAccess.Try_Value_Exists(Registry.CurrentUser, path + @"\None", "Level", x => exists = x, errors.Add));
                Assert.False(exists);
                Assert.True(RegistryAccess.Try_DeleteValue(Registry.CurrentUser, path + @"\Sub", "Level", errors.Add));
                Assert.True(RegistryAccess.Try_Value_Exists(Registry.CurrentUser, path + @"\Sub", "Level", x => exists = x, errors.Add));
                Assert.False(exists);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(created, false);
            }
        }

        [Fact]
        public void First_outlook_start_is_true_until_outlook_wrote_its_First_Run_value()
        {
            // Version "99" leads to the test key Software\Microsoft\Office\99.0\Outlook\Setup.
            const string key = @"Software\Microsoft\Office\99.0";
            var created = FirstMissing(key);
            bool? firstStart = null;
            try
            {
                // With no First-Run value, firstStart comes back true while the call returns
                // false. The version 99.0.1 reaches the same 99.0 key as 99.0 does below.
                Assert.False(FirstOutlookStart.Try_Execute("99.0.1", x => firstStart = x, _ => { }, _ => { }));
                Assert.True(firstStart);

                // Any First-Run value counts, so a one-byte binary value is enough to end the
                // first start.
                using (var setup = Registry.CurrentUser.CreateSubKey(key + @"\Outlook\Setup"))
                    setup.SetValue("First-Run", new byte[] { 1 });
                Assert.True(FirstOutlookStart.Try_Execute("99.0", x => firstStart = x, _ => { }, _ => { }));
                Assert.False(firstStart);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(created, false);
            }
        }

        [Fact]
        public void Forms_registration_is_in_progress_only_while_RegisterForms_reads_1()
        {
            const string key = @"Software\CALBEREL\XPhone50\Outlook";
            var created = FirstMissing(key);
            object before;
            // An existing RegisterForms value is saved so the finally block can put it back if the
            // key existed before the test.
            using (var k = Registry.CurrentUser.OpenSubKey(key))
                before = k?.GetValue(FormsRegistryValues.RegisterForms.ToString());
            var errors = new List<Exception>();
            try
            {
                // Writing Registration_in_Progress makes the check return true; writing
                // No_Registration_in_Progress makes it return false.
                Assert.True(FormsRegistrySettings.Try_Write(FormsRegistryValues.RegisterForms,
                    FormsRegistryValue_RegisterForms_Values.Registration_in_Progress, errors.Add));
                Assert.True(FormsRegistrationInProgress.In_Execute(_ => { }, errors.Add));

                FormsRegistrySettings.Try_Write(FormsRegistryValues.RegisterForms,
                    FormsRegistryValue_RegisterForms_Values.No_Registration_in_Progress, errors.Add);
                Assert.False(FormsRegistrationInProgress.In_Execute(_ => { }, errors.Add));
                Assert.Empty(errors);
            }
            finally
            {
                // created is null when the whole key already existed. Then only the RegisterForms
                // value is removed or restored, and the key's other values are left alone.
                if (created != null) Registry.CurrentUser.DeleteSubKeyTree(created, false);
                else using (var k = Registry.CurrentUser.CreateSubKey(key))
                {
                    if (before == null) k.DeleteValue(FormsRegistryValues.RegisterForms.ToString(), false);
                    else k.SetValue(FormsRegistryValues.RegisterForms.ToString(), before);
                }
            }
        }
    }
}
