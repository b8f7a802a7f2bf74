/*
 * Tests the action executors that the factory loads from the AppLink folder, using small shell
 * scripts that record or print what they get. The GUI shortcut executor turns pipe-separated
 * KEY=value parameters into switches for a program it finds on PATH, and a config file in the
 * folder can override them. The batch executor runs only scripts inside the folder, passes the
 * context JSON as environment variables and returns the script output. The tests change PATH and
 * files in the shared folder, so each of them cleans up what it changed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;
using System.Linq;
using CALBEREL.DashboardLibrary;
using Xunit;

namespace Dashboard.Tests
{
    /// <summary>
    /// Joins the serial Registry collection, so the PATH change and the shared AppLink folder never
    /// overlap with another test.
    /// </summary>
    [Collection("Registry")]
    public class ProgramTests
    {
        [Fact]
        public void SapGuiGetsTheShortcutArgumentsWithTheConfigOverridingThem()
        {
            // The recorder takes the program's name, so the executor's PATH lookup starts it and
            // its arguments land in sapshcut.exe.txt.
            string sapshcut = AppLink.Recorder("sapshcut.exe");
            string path = Environment.GetEnvironmentVariable("PATH");
            string config = Path.Combine(AppLink.Folder, "ActionExecutorShowSapGui.xml");
            // Prepending the recorder's folder puts it ahead of any installed program of the same
            // name.
            Environment.SetEnvironmentVariable("PATH", Path.GetDirectoryName(sapshcut) + Path.PathSeparator + path);
            try
            {
                IDashboardActionExecutor executor = AppLink.Factory().GetActionExecutor("SAP", "ShowSAPGUI");
                // "D E" comes out as -language=DE with the space dropped, MAXGUI=1 becomes a bare
                // -maxgui, and the switch order differs from the input order.
                executor.Execute("SYSTEM=PRD|CLIENT=100|USER=JDOE|LANGUAGE=D E|MAXGUI=1");
                Assert.Equal(new[] { "SYSTEM", "GUI", "LANGUAGE", "CLIENT", "USER", "COMMAND" }, XDocument.Load(config).Root.Elements().Select(e => e.Name.LocalName));
                Assert.Equal(new[] { "-system=PRD", "-language=DE", "-client=100", "-user=JDOE", "-maxgui" }, AppLink.Recorded(sapshcut, 5));

                // The CLIENT element replaces 100 with 200, while the empty USER element keeps the
                // caller's value.
                File.WriteAllText(config, "<ActionExecutorConfig><CLIENT>200</CLIENT><USER /></ActionExecutorConfig>");
                executor.Execute("SYSTEM=PRD|CLIENT=100|USER=JDOE");
                // The recorder appends, so this run's three lines follow the first run's five.
                Assert.Equal(new[] { "-system=PRD", "-client=200", "-user=JDOE" }, AppLink.Recorded(sapshcut, 8).Skip(5));
                Assert.Throws<ArgumentException>(() => executor.Execute(""));
            }
            finally
            {
                // Restoring PATH and deleting the config file leave no state for the next test.
                Environment.SetEnvironmentVariable("PATH", path);
                File.Delete(config);
            }
        }

        [Fact]
        public void BatchRunsOnlyScriptsOfTheAppLinkFolderAndReturnsTheirOutput()
        {
            // Dotted names such as XP.Action.Params can't be read as shell variables, so the
            // scripts use printenv.
            File.WriteAllText(Path.Combine(AppLink.Folder, "contact.bat"), "#!/bin/bash\nprintenv XP.Action.Params\nprintenv XP.Contact.NAME\n");
            File.WriteAllText(Path.Combine(AppLink.Folder, "fail.bat"), "#!/bin/sh\nexit 3\n");
            Process.Start("chmod", "+x " + Path.Combine(AppLink.Folder, "contact.bat") + " " + Path.Combine(AppLink.Folder, "fail.bat")).WaitForExit();
            // Each call gets a new executor, so no state carries over between the runs below.
            Func<IDashboardActionExecutor> executor = () => AppLink.Factory().GetActionExecutor("BATCH", "RUN");

            // The params value reaches the script as XP.Action.Params, and the nested NAME field
            // of XP.Contact as XP.Contact.NAME.
            DashboardActionExecutorResult result = executor().Execute("name=contact.bat|params=-a b", "{'XP.Contact':{'NAME':'Doe'}}", 10000);
            Assert.True(result.State == DashboardActionExecutorResult.StateKind.Ok, result.Response);
            Assert.Equal(new[] { "-a b", "Doe" }, result.Response.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            // A non-zero exit code gives the Error state with the code at the end of the response.
            result = executor().Execute("name=fail.bat", "", 10000);
            Assert.Equal(DashboardActionExecutorResult.StateKind.Error, result.State);
            Assert.EndsWith("ExitCode: 3", result.Response);

            // A relative path that leaves the folder, an absolute path and a missing file all
            // throw rather than run.
            Assert.Throws<ArgumentException>(() => executor().Execute("name=../contact.bat", "", 10000));
            Assert.Throws<ArgumentException>(() => executor().Execute(@"name=C:\Windows\contact.bat"));
            Assert.Throws<ArgumentException>(() => executor().Execute("name=missing.bat"));
        }

        [Fact]
        public void BatchGetsArrayElementsOfTheContextDataAsNumberedVariables()
        {
            File.WriteAllText(Path.Combine(AppLink.Folder, "tags.bat"), "#!/bin/bash\nprintenv XP.Contact.TAGS0\nprintenv XP.Contact.TAGS1\nprintenv XP.Contact.NAME\n");
            Process.Start("chmod", "+x " + Path.Combine(AppLink.Folder, "tags.bat")).WaitForExit();

            // Array elements get their index appended to the name, so TAGS[0] becomes
            // XP.Contact.TAGS0.
            DashboardActionExecutorResult result = AppLink.Factory().GetActionExecutor("BATCH", "RUN").Execute("name=tags.bat", "{\"XP.Contact\":{\"TAGS\":[\"a\",\"b\"],\"NAME\":\"Bob\"}}", 10000);
            Assert.Equal(new[] { "a", "b", "Bob" }, result.Response.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void BatchGetsTopLevelValuesOfTheContextDataAsVariables()
        {
            File.WriteAllText(Path.Combine(AppLink.Folder, "caller.bat"), "#!/bin/bash\nprintenv XP.Caller\nprintenv XP.Line\n");
            Process.Start("chmod", "+x " + Path.Combine(AppLink.Folder, "caller.bat")).WaitForExit();

            // Top-level values keep their own key, and the number 12 arrives as the text "12".
            DashboardActionExecutorResult result = AppLink.Factory().GetActionExecutor("BATCH", "RUN").Execute("name=caller.bat", "{\"XP.Caller\":\"Bob\",\"XP.Line\":12}", 10000);
            Assert.Equal(new[] { "Bob", "12" }, result.Response.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
        }
    }
}
