/*
 * Creates the internal launcher by reflection and reads its private process field. It checks that
 * the helper executable was written to disk from resources and is running. It then checks that
 * disposing the launcher ends the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using CALBEREL.Atlas.Telephony.Softphone;
using Xunit;

namespace Headsets.Tests
{
    [Collection("Headsets")]
    public class TeamsFakeLauncherTests
    {
        [Fact]
        public void Launcher_writes_the_helper_from_its_resources_starts_it_and_ends_it()
        {
            var type = typeof(ATTHIDPhone).Assembly.GetType("CALBEREL.Atlas.Telephony.Softphone.TeamsFakeLauncher", true);
            // Passing true lets Activator use a non-public parameterless constructor; constructing
            // the launcher already starts the process.
            var launcher = (IDisposable)Activator.CreateInstance(type, true);
            var process = (Process)type.GetField("m_teamsProcess", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(launcher);
            var path = process.StartInfo.FileName;
            Assert.Equal("Teams.exe", Path.GetFileName(path));
            // The file version ties the file on disk to the helper that the launcher writes.
            Assert.Equal("9.0.240.1276", FileVersionInfo.GetVersionInfo(path).FileVersion);
            Assert.True(process.Id > 0);

            launcher.Dispose();
            // Dispose ends the process rather than only letting it go.
            Assert.True(process.HasExited);
        }
    }
}
