using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using CALBEREL.Dashboard.Actions;
using CALBEREL.DashboardLibrary;
using Xunit;

namespace Dashboard.Tests
{
    /// <summary>
    /// The tests share the process' current directory, PATH and registry, so they run one after the other;
    /// the AppLink folder goes when they are done.
    /// </summary>
    [CollectionDefinition("Registry")]
    public class AppLinkCollection : ICollectionFixture<AppLinkCollection>, IDisposable
    {
        public void Dispose()
        {
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(AppLink.Root, true);
        }
    }

    /// <summary>
    /// The AppLink folder with the plug-ins installed, as the dashboard hosts find it. Mono has no
    /// %CommonProgramFiles(x86)%, so the folder is CALBEREL/AppLink under the current directory,
    /// which is set to a temp folder once for the test run (a plug-in assembly is loaded once).
    /// </summary>
    internal static class AppLink
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "Dashboard.Tests." + Guid.NewGuid().ToString("N"));
        public static readonly string Folder = Path.Combine(Root, "CALBEREL", "AppLink");

        static AppLink()
        {
            Directory.CreateDirectory(Folder);
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "DashboardAction*.dll"))
                File.Copy(dll, Path.Combine(Folder, Path.GetFileName(dll)));
            Environment.CurrentDirectory = Root;
        }

        /// <summary>
        /// The factory as the dashboard hosts create it.
        /// </summary>
        public static ActionFactory Factory()
        {
            return new ActionFactory();
        }

        /// <summary>
        /// Writes a program that records its arguments, one a line, into &lt;path&gt;.txt.
        /// </summary>
        public static string Recorder(string a_name)
        {
            string dir = Path.Combine(Root, "bin");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, a_name);
            File.Delete(path + ".txt");
            File.WriteAllText(path, "#!/bin/sh\nprintf '%s\\n' \"$@\" >> \"$0.txt\"\n");
            Process.Start("chmod", "+x " + path).WaitForExit();
            return path;
        }

        /// <summary>
        /// The recorded lines, once the started program has written them (it runs on its own).
        /// </summary>
        public static string[] Recorded(string a_recorder, int a_lines = 1)
        {
            for (int i = 0; i < 100; i++, System.Threading.Thread.Sleep(100))
            {
                if (File.Exists(a_recorder + ".txt") && File.ReadAllLines(a_recorder + ".txt").Length >= a_lines)
                    break;
            }
            return File.Exists(a_recorder + ".txt") ? File.ReadAllLines(a_recorder + ".txt") : new string[0];
        }

        /// <summary>
        /// A config file in the plug-in folder naming the recorder as the program that opens urls.
        /// </summary>
        public static string ConfigWithBrowser(string a_fileName, string a_options = "")
        {
            string browser = Recorder("browser");
            File.WriteAllText(Path.Combine(Folder, a_fileName), "<ActionExecutor><browser>" + browser + "</browser>" + a_options + "</ActionExecutor>");
            return browser;
        }
    }

    internal class Contact : DashboardContactWrapper
    {
        private readonly Dictionary<string, string> m_fields = new Dictionary<string, string>();

        protected override string GetString(string a_callerMember = "") => m_fields.TryGetValue(a_callerMember, out var v) ? v : null;

        protected override void SetString(string a_value = "", string a_callerMember = "") => m_fields[a_callerMember] = a_value;
    }
}
