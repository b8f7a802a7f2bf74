/*
 * Runs the SMS dialog program in a domain of its own, with the played server and registry flags
 * that send SMS through Outlook, and reads the sent mail afterwards. A second test checks that the
 * view keeps a null transmission time.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace FaxSms.Tests
{
    [Collection("Registry")]
    public class SmsDialogTests
    {
        private const string Headers = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-CALBEREL";

        /// <summary>The text is longer than the server's 160 characters: 122 limits only typing (MaxLength) and counts the parts, so it goes out whole.</summary>
        [Fact]
        public void SilentGroupFileSendsOneSmsPerRecipient()
        {
            string folder = ProgramRunner.TempFolder();
            // The 200 characters exceed the 160 given by the played server's settings.
            string text = new string('x', 200);
            string grp = Path.Combine(folder, "Sms_1.grp");
            File.WriteAllText(grp, "[Recipient]\r\n1=Muster\r\n2=Anna\r\n323=+49 171 1111\r\n"
                                 + "[Recipient-1]\r\n1=Beispiel\r\n2=Bert\r\n323=+49 171 2222\r\n"
                                 + "Mode=silent\r\nSendDateTime=20991231235900\r\nSmsText=" + text + "\r\n");
            // The flags go under the workplace key; disposing the returned object deletes the keys
            // again.
            using (PlayedServer.Registry("Outlook_SMS=1 XPhone_SMS=0"))
            using (var run = new ProgramRunner(PlayedServer.Start, "XpSmsDialog.exe", grp))
            {
                // Silent mode ends the program by itself; Exited waits up to 90 seconds for its
                // thread.
                Assert.True(run.Exited(TimeSpan.FromSeconds(90)), "the silent dialog ends after sending");
                // The lambda captures nothing, so it can run in the program's domain; each mail
                // becomes To, body length, DateUTC header and SenderNumber header joined by "|".
                var sent = run.Call(() => new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Cast<Outlook.MailItem>()
                    .Select(m => string.Join("|", m.To, m.Body.Length, m.PropertyAccessor.GetProperty(Headers + "DateUTC"), m.PropertyAccessor.GetProperty(Headers + "SenderNumber"))).ToArray());
                // Only the UTC date is compared: at UTC-5, 23:59 on 31 December 2099 becomes 04:59
                // the next day, giving "21000101".
                string sendTime = new DateTime(2099, 12, 31, 23, 59, 0).ToUniversalTime().ToString("yyyyMMdd");
                // Addresses are the number without spaces plus the SMS domain from the settings;
                // sorting makes the check independent of mail order.
                Assert.Equal(new[] { "+491711111@sms.example.com;|200|" + sendTime + "|+49 171 9999", "+491712222@sms.example.com;|200|" + sendTime + "|+49 171 9999" }, sent.OrderBy(x => x));
            }
        }

        /// <summary>"Leave in the outbox" holds while the view is not on screen.</summary>
        [Fact]
        public void ViewNotShownKeepsTheSmsInTheOutbox()
        {
            using (var view = new CALBEREL.XpSmsViewDotNet.XpSmsView())
            {
                // On a view never shown, null is kept and read back.
                view.SmsTransmissionDateTime = null;
                Assert.Null(view.SmsTransmissionDateTime);
            }
        }
    }
}
