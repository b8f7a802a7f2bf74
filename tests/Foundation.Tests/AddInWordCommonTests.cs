/*
 * Works on the real registry. The Word version comes from the newest install root that has a Path
 * value, and the RegistryAccess Try_ methods return a bool and send failures as text to a message
 * callback.
 */
using System;
using System.Collections.Generic;
using CALBEREL.AddIn.Word.Common;
using Microsoft.Win32;
using Xunit;

namespace Foundation.Tests
{
    public class AddInWordCommonTests
    {
        const string Office = @"SOFTWARE\Microsoft\Office\";

        [Fact]
        public void Word_version_is_the_newest_install_root_that_holds_a_path()
        {
            // Keys are removed afterwards from the first level that did not exist before.
            var created = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft") == null ? @"SOFTWARE\Microsoft"
                : Registry.LocalMachine.OpenSubKey(Office) == null ? Office.TrimEnd('\\') : null;
            try
            {
                // 15.0 is the root expected to map to V2013.
                using (var key = Registry.LocalMachine.CreateSubKey(Office + @"15.0\Word\InstallRoot"))
                    key.SetValue("Path", @"C:\Office15\");
                // 16.0 has the key but no Path value, so it does not count.
                Registry.LocalMachine.CreateSubKey(Office + @"16.0\Word\InstallRoot").Close();

                string found = null;
                var errors = new List<string>();
                // The first callback gets the version, the second is ignored and the third
                // collects error messages.
                Assert.True(WordVersion.Try_Get(x => found = x, _ => { }, errors.Add));
                Assert.Equal(WordVersions.V2013, found);
                Assert.Empty(errors);
            }
            finally
            {
                if (created != null)
                    Registry.LocalMachine.DeleteSubKeyTree(created, false);
            }
        }

        [Fact]
        public void Registry_access_reports_failures_through_the_message_callback()
        {
            var path = @"Software\FoundationTests-" + Guid.NewGuid().ToString("N");
            var errors = new List<string>();
            try
            {
                // Stores the integer 5.
                Assert.True(RegistryAccess.Try_SetValue(Registry.CurrentUser, path, "Count", 5, errors.Add));
                string text = null;
                // Reading the integer as a string fails: false is returned and an
                // InvalidCastException message goes to errors.
                Assert.False(RegistryAccess.Try_GetValue<string>(Registry.CurrentUser, path, "Count", x => text = x, errors.Add));
                Assert.Contains("InvalidCastException", errors[0]);
                // Deleting a value that is absent still returns true.
                Assert.True(RegistryAccess.Try_DeleteValue(Registry.CurrentUser, path, "Absent", errors.Add));

                bool? exists = null;
                // The key does not exist, so the call returns false and reports exists as false.
                Assert.False(RegistryAccess.Try_Value_Exists(Registry.CurrentUser, path + @"\none", "Count", x => exists = x, errors.Add));
                Assert.False(exists);
                // The cast failure and one message from the later calls make two.
                Assert.Equal(2, errors.Count);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(path, false);
            }
        }
    }
}
