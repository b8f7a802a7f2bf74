/*
 * Checks how command-line arguments become client requests, whether given directly or forwarded
 * from a second instance. Each test instance collects HandleCommandLineArgsMessage messages from
 * the default messenger and gets a temporary folder set as XDG_DATA_HOME. That folder holds shell
 * scripts for the fax and SMS tools, and the registry's InstallDir points to it. Dispose undoes
 * all of this. The "Registry" collection keeps these tests from running alongside others in that
 * collection while the shared key is changed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Threading;
using CALBEREL.XPhone.Commander;
using CALBEREL.XPhone.Enums;
using CALBEREL.XPhone.ViewControllerMessages;
using GalaSoft.MvvmLight.Messaging;
using Microsoft.Win32;
using Xunit;

namespace MainClient.Tests
{
    /// <summary>
    /// The links and switches the client is started with, and those a second instance forwards to the first.
    /// </summary>
    [Collection("Registry")]
    public class CommandLineTests : IDisposable
    {
        private const string InstallKey = @"Software\CALBEREL\Xphone50";
        /// <summary>
        /// Messages are kept in arrival order, which the asserts compare against.
        /// </summary>
        private readonly List<HandleCommandLineArgsMessage> m_messages = new List<HandleCommandLineArgsMessage>();
        /// <summary>
        /// The GUID gives each test instance its own folder.
        /// </summary>
        private readonly string m_home = Path.Combine(Path.GetTempPath(), "MainClientTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Saved so Dispose can restore it.
        /// </summary>
        private readonly string m_oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public CommandLineTests()
        {
            Messenger.Default.Register<HandleCommandLineArgsMessage>(this, m_messages.Add);
            // The control files land under this test's own folder (Mono: LocalApplicationData = XDG_DATA_HOME).
            Directory.CreateDirectory(m_home);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_home);
            // The installation's fax and SMS tools: scripts that note the arguments they are started with.
            foreach (string tool in new[] { "XpFaxDialog.exe", "XpSmsDialog.exe" })
            {
                string path = Path.Combine(m_home, tool);
                // Each script writes all its arguments to a file named after itself with ".args"
                // added.
                File.WriteAllText(path, "#!/bin/sh\necho \"$@\" > \"$0.args\"\n");
                // Waiting here means the script is executable before any test can start it.
                Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            }
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(InstallKey))
            {
                // Points the client at the folder holding the scripts, so these are what it
                // launches.
                key.SetValue("InstallDir", m_home);
            }
        }

        public void Dispose()
        {
            // Removes every registration made for this instance, including those a test adds
            // itself.
            Messenger.Default.Unregister(this);
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(InstallKey, true))
            {
                // The key may be missing, and DeleteValue with false does not throw when the value
                // is absent.
                key?.DeleteValue("InstallDir", false);
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_oldDataHome);
            Directory.Delete(m_home, true);
        }

        [Fact]
        public void Links_and_switches_become_the_clients_requests_and_a_malformed_voice_link_is_rejected()
        {
            // Eight calls but five expected messages: the malformed voice link, the lowercase
            // "/statusnew" and the empty argument list produce none.
            CommandLineArgsEvaluator.Evaluate(new[] { "tel:+49 711 4711" });
            CommandLineArgsEvaluator.Evaluate(new[] { "callto:0711", "12" });
            CommandLineArgsEvaluator.Evaluate(new[] { "/statusNew" });
            CommandLineArgsEvaluator.Evaluate(new[] { "/reminderNew" });
            CommandLineArgsEvaluator.Evaluate(new[] { "/meetingNew" });
            CommandLineArgsEvaluator.Evaluate(new[] { "voice:?source=&target" });
            CommandLineArgsEvaluator.Evaluate(new[] { "/statusnew" });
            CommandLineArgsEvaluator.Evaluate(new string[0]);

            Assert.Equal(new[] { HandleCommandLineArgsMessage.Type.MakeCall, HandleCommandLineArgsMessage.Type.MakeCall, HandleCommandLineArgsMessage.Type.StatusNew,
                                 HandleCommandLineArgsMessage.Type.ReminderNew, HandleCommandLineArgsMessage.Type.MeetingNew }, m_messages.Select(a_m => a_m.ArgsType).ToArray());
            // Separate arguments are joined with a space and callto: becomes tel:, so
            // "callto:0711" and "12" give "tel:0711 12".
            Assert.Equal(new[] { "tel:+49 711 4711", "tel:0711 12" }, m_messages.Take(2).Select(a_m => a_m.AllArgs));
            Assert.Equal("tel:", m_messages[0].TelhandlerPrefix);
        }

        [Fact]
        public void The_main_window_turns_status_and_reminder_requests_into_the_status_dropdown_and_the_reminder_dialog()
        {
            var requests = new List<MessengerToken>();
            Messenger.Default.Register<bool>(this, MessengerToken.OpenPresenceStatusDropDown, a_b => requests.Add(MessengerToken.OpenPresenceStatusDropDown));
            Messenger.Default.Register<bool>(this, MessengerToken.CreateReminderDialog, a_b => requests.Add(MessengerToken.CreateReminderDialog));

            // The handler as PrincipalViewModel creates it; after Dispose the requests are no longer taken.
            Type helperType = typeof(CALBEREL.XPhone.ViewModel.MasterViewModel).Assembly.GetType("CALBEREL.XPhone.ViewModel.Classes.CommandLineHelper", true);
            using ((IDisposable)Activator.CreateInstance(helperType, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] { null }, null))
            {
                CommandLineArgsEvaluator.Evaluate(new[] { "/statusNew" });
                CommandLineArgsEvaluator.Evaluate(new[] { "/reminderNew" });
            }
            // Sent after the helper is disposed, so it must not add a third request.
            CommandLineArgsEvaluator.Evaluate(new[] { "/statusNew" });

            Assert.Equal(new List<MessengerToken> { MessengerToken.OpenPresenceStatusDropDown, MessengerToken.CreateReminderDialog }, requests);
        }

        [Fact]
        public void Fax_and_sms_links_open_the_send_dialogs_with_the_number()
        {
            // The fax suffix is written in mixed case and the SMS suffix in lowercase, and both
            // must be recognised.
            CommandLineArgsEvaluator.Evaluate(new[] { "tel:0711 35@XPhoneFax" });
            CommandLineArgsEvaluator.Evaluate(new[] { "tel:0171 99@xphonesms" });

            // Fax and SMS links start the tools instead of sending a message.
            Assert.Empty(m_messages);
            Assert.Contains("0711 35", ReadControlFileOf("XpFaxDialog.exe"));
            Assert.Contains("0171 99", ReadControlFileOf("XpSmsDialog.exe"));
        }

        [Fact]
        public void A_tel_link_forwarded_by_a_second_instance_reaches_the_same_handler()
        {
            // The first instance's listener, joined as the App joins it (ArgsRecieved -> command-line handling).
            var listener = (MessageHelper)FormatterServices.GetUninitializedObject(typeof(MessageHelper));
            listener.ArgsRecieved += CommandLineArgsEvaluator.Evaluate;

            // The WM_COPYDATA payload as the second instance's SendCommandLineArgs builds it.
            string line = string.Join(" ", new[] { "tel:0711", "4711" });
            // cbData counts one extra character for the terminator. dwData carries the value the
            // sender uses.
            var cds = new MessageHelper.COPYDATASTRUCTFORSTRING { dwData = (IntPtr)100, lpData = line, cbData = line.Length + 1 };
            // The structure goes into unmanaged memory, as it would arrive with a window message.
            IntPtr ptrCds = Marshal.AllocCoTaskMem(Marshal.SizeOf(cds));
            try
            {
                // false because the fresh block holds no earlier structure to free.
                Marshal.StructureToPtr(cds, ptrCds, false);
                bool handled = false;
                // 0x004A is WM_COPYDATA. The hook must mark it handled and return 1.
                IntPtr result = listener.MessageHook(IntPtr.Zero, 0x004A, IntPtr.Zero, ptrCds, ref handled);

                Assert.True(handled);
                Assert.Equal(new IntPtr(1), result);
            }
            finally
            {
                // Freed in finally so a failed assertion does not leak the block.
                Marshal.FreeCoTaskMem(ptrCds);
            }

            // Exactly one message must come out of the forwarded line.
            var message = Assert.Single(m_messages);
            Assert.Equal(HandleCommandLineArgsMessage.Type.MakeCall, message.ArgsType);
            Assert.Equal("tel:0711 4711", message.AllArgs);
        }

        /// <summary>Waits for the tool to note its arguments and returns the control file it was handed.</summary>
        private string ReadControlFileOf(string a_tool)
        {
            string argsFile = Path.Combine(m_home, a_tool + ".args");
            // The tool runs as a separate process, so this polls up to 100 times at 100 ms, about
            // ten seconds, for its file.
            for (int i = 0; i < 100 && !File.Exists(argsFile); i++)
            {
                Thread.Sleep(100);
            }
            // The file holds the control file's path; Trim drops the newline echo adds.
            string controlFile = File.ReadAllText(argsFile).Trim();
            Assert.EndsWith(".grp", controlFile);
            return File.ReadAllText(controlFile);
        }
    }
}
