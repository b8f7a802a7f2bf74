/*
 * Checks how the Commander client records its running instance in the current user's registry and
 * how other processes read that record. InstanceForCommander records the current process,
 * SetRunning raises its running state, and disposing clears it. Instance reads the record to find
 * the recorded process and its path. AutoStart, or a CommanderApiChannel with a timeout, may start
 * the recorded executable. Record writes the same three values a client writes, and FirstMissing
 * finds which part of the key path a test creates so the finally blocks delete only that.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using CALBEREL.XPhone.Commander.Api;
using Microsoft.Win32;
using Xunit;

namespace Commander.Tests
{
    /// <summary>
    /// The client records itself under HKCU\Software\CALBEREL\XPhone50\Instance (on Mono the user's emulated
    /// registry). Each test removes the keys it created.
    /// </summary>
    [Collection("Registry")]
    public class CommanderInstanceTests
    {
        const string InstanceKey = @"Software\CALBEREL\XPhone50\Instance";

        /// <summary>
        /// Tries the path one segment longer each time and returns the shortest prefix with no key.
        /// For example, if Software\CALBEREL exists but XPhone50 does not, it returns
        /// Software\CALBEREL\XPhone50. It returns null when the whole path already exists, and then
        /// nothing is deleted afterwards.
        /// </summary>
        static string FirstMissing(string a_path)
        {
            var parts = a_path.Split('\\');
            for (var i = 1; i <= parts.Length; i++)
            {
                var path = string.Join("\\", parts, 0, i);
                using (var k = Registry.CurrentUser.OpenSubKey(path))
                    if (k == null) return path;
            }
            return null;
        }

        /// <summary>
        /// The DWord kind makes GetValue return int, which the assertions compare with int values.
        /// </summary>
        static void Record(int a_processId, int a_upAndRunning, string a_path)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(InstanceKey))
            {
                key.SetValue("ProcessId", a_processId, RegistryValueKind.DWord);
                key.SetValue("UpAndRunning", a_upAndRunning, RegistryValueKind.DWord);
                key.SetValue("LastInstancePath", a_path, RegistryValueKind.String);
            }
        }

        [Fact]
        public async Task Client_records_itself_and_other_processes_find_the_running_instance()
        {
            // Taken before anything runs, because InstanceForCommander creates the key.
            var created = FirstMissing(InstanceKey);
            Process client = null;
            try
            {
                var self = Process.GetCurrentProcess();
                using (var commander = CommanderInstance.InstanceForCommander)
                {
                    Assert.True(commander.IsFirstInstance);
                    using (var key = Registry.CurrentUser.OpenSubKey(InstanceKey))
                    {
                        Assert.Equal(self.Id, key.GetValue("ProcessId"));
                        Assert.Equal(1, key.GetValue("UpAndRunning"));
                        Assert.Equal(self.MainModule.FileName, key.GetValue("LastInstancePath"));
                    }
                    // SetRunning moves UpAndRunning from 1 to 2, and AutoStart is then expected to
                    // succeed even with a zero timeout.
                    commander.SetRunning();
                    Assert.Equal(2, commander.UpAndRunning);
                    Assert.True(await commander.AutoStart(TimeSpan.Zero));
                }
                // After dispose the key is still there, but ProcessId and UpAndRunning are both
                // reset to 0.
                using (var key = Registry.CurrentUser.OpenSubKey(InstanceKey))
                    Assert.Equal(new object[] { 0, 0 }, new[] { key.GetValue("ProcessId"), key.GetValue("UpAndRunning") });

                // Seen from an add-in: a client process (here a child of the test) has recorded itself and is ready.
                client = Process.Start(new ProcessStartInfo("sleep", "60") { UseShellExecute = false });
                Record(client.Id, 2, self.MainModule.FileName);
                using (var instance = CommanderInstance.Instance)
                {
                    Assert.False(instance.IsFirstInstance);
                    Assert.Equal(client.Id, instance.FirstInstance.Id);
                    Assert.True(instance.IsStarted);
                    Assert.True(instance.IsInstalled);
                    Assert.True(await instance.AutoStart(TimeSpan.FromSeconds(5)));
                    // After the recorded process exits, IsStarted turns false although the
                    // registry still names it, and InstanceForCommander is expected to throw
                    // ArgumentOutOfRangeException.
                    client.Kill();
                    client.WaitForExit();
                    Assert.False(instance.IsStarted);
                    Assert.Throws<ArgumentOutOfRangeException>(() => CommanderInstance.InstanceForCommander);
                }
            }
            finally
            {
                // Kills the child if an assertion failed before it was killed, then removes only
                // the keys the test created.
                if (client != null && !client.HasExited) client.Kill();
                if (created != null) Registry.CurrentUser.DeleteSubKeyTree(created, false);
            }
        }

        [Fact]
        public async Task Channel_with_auto_start_launches_the_recorded_client_and_one_without_does_not()
        {
            var created = FirstMissing(InstanceKey);
            // A directory with a fresh GUID in its name keeps runs from sharing the script and the
            // marker.
            var dir = Path.Combine(Path.GetTempPath(), "Commander.Tests." + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var marker = Path.Combine(dir, "started");
                var client = Path.Combine(dir, "CALBEREL.XPhone.Commander");
                // The recorded executable is a shell script that only writes the marker file, so
                // the marker's presence shows whether something launched it; chmod makes it
                // executable.
                File.WriteAllText(client, "#!/bin/sh\necho started > '" + marker + "'\n");
                Process.Start("chmod", "+x \"" + client + "\"").WaitForExit();
                // Process id 0 and state 0 record a client that is installed at this path but not
                // running.
                Record(0, 0, client);
                using (var instance = CommanderInstance.Instance)
                {
                    Assert.False(instance.IsStarted);
                    using (var channel = new CommanderApiChannel())
                        await Assert.ThrowsAnyAsync<Exception>(() => channel.MakeCallAsync("0815"));
                    Assert.False(File.Exists(marker));

                    // The recorded client is started, never becomes ready within the timeout, and the call then fails.
                    using (var channel = new CommanderApiChannel(TimeSpan.FromSeconds(1)))
                        await Assert.ThrowsAnyAsync<Exception>(() => channel.GetClientStateAsync());
                    // The marker shows the channel with a 1-second timeout launched the recorded
                    // path before its call failed.
                    Assert.True(File.Exists(marker));
                }
            }
            finally
            {
                Directory.Delete(dir, true);
                if (created != null) Registry.CurrentUser.DeleteSubKeyTree(created, false);
            }
        }
    }
}
