/*
 * Runs the Main methods of the register, unregister and clear-cache forms programs in-process,
 * against Outlook objects and a per-test registry and folder. Each test instance makes a temporary
 * directory, points XDG_DATA_HOME at it and tracks the forms settings key. Dispose undoes all
 * three. Published forms are read back as the sorted DescriptionClassTag values of the hidden
 * items in the root folder's forms registry folder. ComRelease and ExitedProcessName each install
 * a Harmony patch at most once per process, guarded by a lock and a null check on their Harmony
 * field.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using HarmonyLib;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using Xunit;
using Ol = Microsoft.Office.Interop.Outlook;

namespace AddIns.Tests
{
    /// <summary>
    /// The forms programs (Register.App, Unregister.App, ClearCache.App) on the Outlook and Redemption stand-ins: the
    /// test plays COM's part (activation by ProgID, releasing the stand-ins) and the installation's registry values.
    /// </summary>
    [Collection("Registry")]
    public sealed class OutlookFormsTests : IDisposable
    {
        private const string FormsSettings = @"Software\CALBEREL\XPhone50\Outlook";
        private readonly TestRegistry m_registry = new TestRegistry();
        private readonly string m_dir = Path.Combine(Path.GetTempPath(), "addins-forms-" + Guid.NewGuid().ToString("N"));
        private readonly string m_oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public OutlookFormsTests()
        {
            // GC.KeepAlive on the type object forces the RDOSession type to be resolved, so its
            // assembly is loaded before any program under test runs.
            GC.KeepAlive(typeof(Redemption64CALBEREL.RDOSession));
            // The ProcessName patch must be active before any program checks whether Outlook is
            // running.
            ExitedProcessName.Enable();
            // xUnit creates a new instance for every test, so Application state is reset before
            // each test.
            Ol.Application.Reset();
            Directory.CreateDirectory(m_dir);
            // LocalApplicationData (forms cache, XPhoneUM temp folder) lies in the test's folder.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_dir);
            // The key is tracked before anything writes to it, so Dispose restores the user's
            // forms settings even when only the programs under test wrote them.
            m_registry.Track(Registry.CurrentUser, FormsSettings);
        }

        public void Dispose()
        {
            // Teardown undoes the setup: first the environment variable, then the registry, then
            // the folder together with everything the programs wrote under it.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_oldDataHome);
            m_registry.Dispose();
            Directory.Delete(m_dir, true);
        }

        private void OutlookInstalled()
        {
            m_registry.Set(Registry.LocalMachine, @"SOFTWARE\Microsoft\Office\Common", "LastAccessInstall", "16");
        }

        /// <summary>
        /// PublishedForms treats a null result here as meaning no forms are published.
        /// </summary>
        private static MAPIFolder FormsRegistry() => new Ol.Application().Session.DefaultStore.GetRootFolder().Folders[FormDescription.RegistryFolderName];

        /// <summary>
        /// Sorting makes the comparison independent of the order in which forms were published.
        /// </summary>
        private static string[] PublishedForms() =>
            FormsRegistry()?.HiddenItems.Cast<MailItem>().Select(x => (string)x.PropertyAccessor.GetProperty(FormDescription.DescriptionClassTag)).OrderBy(x => x).ToArray() ?? new string[0];

        [Fact]
        public void Register_App_publishes_every_oft_of_the_forms_folder_and_records_the_installed_versions()
        {
            OutlookInstalled();
            // The install path points at the test folder, and the OutlookForms folder holding the
            // .oft files is created beneath it.
            m_registry.Set(Registry.LocalMachine, @"Software\CALBEREL\Xphone50", "InstallPath", m_dir);
            // Machine-wide form versions are written for Fax, SMS and Voice. The later
            // FormVersionSMS assertion shows the value copied into the user key.
            foreach (var kind in new[] { "Fax", "SMS", "Voice" })
                m_registry.Set(Registry.LocalMachine, @"SOFTWARE\Wow6432Node\CALBEREL\XPhone50\Outlook", "FormVersion" + kind, "2.0");
            var forms = Directory.CreateDirectory(Path.Combine(m_dir, "OutlookForms")).FullName;
            // Each .oft file is written as key=value text lines. Its MessageClass is what
            // PublishedForms is expected to return.
            foreach (var kind in new[] { "Fax", "Sms", "Voice" })
                File.WriteAllLines(Path.Combine(forms, kind + ".oft"), new[] { "MessageClass=IPM.Note.CALBEREL." + kind, "FormName=" + kind, "CategorySub=CALBEREL." + kind });
            // A file that is not .oft but contains a MessageClass line must be ignored:
            // IPM.Note.Other never appears among the published forms.
            File.WriteAllText(Path.Combine(forms, "readme.txt"), "MessageClass=IPM.Note.Other");

            // Main runs in-process, so every registry and folder effect lands inside this test's
            // tracked key and temporary folder.
            CALBEREL.Outlook.Forms.Register.App.Program.Main(new[] { "-s" });

            Assert.Equal(new[] { "IPM.Note.CALBEREL.Fax", "IPM.Note.CALBEREL.Sms", "IPM.Note.CALBEREL.Voice" }, PublishedForms());
            Assert.Equal("Installed", TestRegistry.Get(Registry.CurrentUser, FormsSettings, "InstallForms"));
            Assert.Equal("2.0", TestRegistry.Get(Registry.CurrentUser, FormsSettings, "FormVersionSMS"));
        }

        [Fact]
        public void Unregister_App_removes_the_CALBEREL_forms_and_resets_the_user_settings_but_the_temp_directory_setting()
        {
            OutlookInstalled();
            // Two forms are published first; one has a class that Unregister must leave in place.
            foreach (var messageClass in new[] { "IPM.Note.CALBEREL.Fax", "IPM.Note.Other" })
            {
                var form = new MailItem().FormDescription;
                form.MessageClass = messageClass;
                form.PublishForm(OlFormRegistry.olPersonalRegistry);
            }
            m_registry.Set(Registry.CurrentUser, FormsSettings, "FormVersionFax", "2.0");
            m_registry.Set(Registry.CurrentUser, FormsSettings, "ValTempDir2Use", @"D:\XPhoneUM");
            // The folder exists before the run, so the later assertion shows that Unregister
            // deleted it.
            var tempDir = Directory.CreateDirectory(m_dir + @"\XPhoneUM").FullName;

            CALBEREL.Outlook.Forms.Unregister.App.Program.Main(new string[0]);

            Assert.Equal(new[] { "IPM.Note.Other" }, PublishedForms());
            // A reset version reads back as an empty string, not as a missing value.
            Assert.Equal("", TestRegistry.Get(Registry.CurrentUser, FormsSettings, "FormVersionFax"));
            Assert.Equal(@"D:\XPhoneUM", TestRegistry.Get(Registry.CurrentUser, FormsSettings, "ValTempDir2Use"));
            Assert.False(Directory.Exists(tempDir));
        }

        [Fact]
        public void ClearCache_App_deletes_the_forms_cache_only_with_Outlook_installed_and_an_unknown_switch_runs_nothing()
        {
            var cache = Directory.CreateDirectory(m_dir + @"\Microsoft\Forms").FullName;
            File.WriteAllText(Path.Combine(cache, "FRMCACHE.DAT"), "");

            // Without the LastAccessInstall value, Outlook does not count as installed, and the
            // cache is left alone.
            CALBEREL.Outlook.Forms.ClearCache.App.Program.Main(new string[0]);
            Assert.True(Directory.Exists(cache));

            OutlookInstalled();
            // Core.Main.In_Execute is called directly with the unknown switch -x and null as its
            // second argument. Even with Outlook installed, nothing runs and the cache stays.
            new CALBEREL.Outlook.Forms.Core.Main().In_Execute(new[] { "-x" }, null);
            Assert.True(Directory.Exists(cache));

            // This is the same call as the first one, but Outlook now counts as installed, so the
            // cache folder is deleted.
            CALBEREL.Outlook.Forms.ClearCache.App.Program.Main(new string[0]);
            Assert.False(Directory.Exists(cache));
        }
    }

    /// <summary>
    /// Plays COM's part in releasing beside TestSupport.ComActivation: the stand-ins are plain objects, which
    /// Marshal.ReleaseComObject refuses; a COM object just drops a reference there.
    /// </summary>
    internal static class ComRelease
    {
        /// <summary>
        /// There is one Harmony instance per process; a non-null value means the patch is already
        /// in place.
        /// </summary>
        private static Harmony s_harmony;

        public static void Enable()
        {
            // Locking on the type object means that concurrent Enable calls patch only once.
            lock (typeof(ComRelease))
            {
                if (s_harmony != null) return;
                s_harmony = new Harmony("tests.comrelease");
                // Release runs as a prefix before every Marshal.ReleaseComObject call in the
                // process.
                s_harmony.Patch(typeof(Marshal).GetMethod(nameof(Marshal.ReleaseComObject)), prefix: new HarmonyMethod(typeof(ComRelease), nameof(Release)));
            }
        }

        private static bool Release(object o, ref int __result)
        {
            // Returning true lets the real method run for null and for real COM objects. Any other
            // object skips it with a result of 0, the reference count of a fully released object.
            if (o == null || Marshal.IsComObject(o)) return true;
            __result = 0;
            return false;
        }
    }

    /// <summary>
    /// Windows reads a process's name from the snapshot of Process.GetProcesses; Mono reads it afterwards and throws
    /// for a process of a side-by-side test run that ended in between. The forms programs' Outlook check
    /// (RegisterForms.Is_Ol_Running) then gets the name of such a process as empty, as on Windows it never fails.
    /// </summary>
    internal static class ExitedProcessName
    {
        private static Harmony s_harmony;

        public static void Enable()
        {
            lock (typeof(ExitedProcessName))
            {
                if (s_harmony != null) return;
                s_harmony = new Harmony("tests.exitedprocessname");
                // A Harmony finalizer runs after the getter whether or not it threw, and can
                // replace the exception with a result.
                s_harmony.Patch(typeof(System.Diagnostics.Process).GetProperty("ProcessName").GetGetMethod(), finalizer: new HarmonyMethod(typeof(ExitedProcessName), nameof(Exited)));
            }
        }

        private static System.Exception Exited(System.Exception __exception, ref string __result)
        {
            // Only InvalidOperationException is turned into an empty name. Any other exception is
            // returned and so rethrown. When nothing was thrown, the exception is null, null is
            // returned and the getter's result is kept.
            if (!(__exception is InvalidOperationException)) return __exception;
            __result = string.Empty;
            return null;
        }
    }
}
