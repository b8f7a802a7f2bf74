using System;
using System.IO;
using System.Linq;
using CALBEREL.XpFaxShared.CoverPage;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace FaxSms.Tests
{
    [Collection("Registry")]
    public class FaxDialogTests
    {
        private const string Dialog = "XpFaxDialog.exe";
        private const string Headers = "http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-CALBEREL";

        /// <summary>A group file for two fax recipients with the attachment, subject, cover page, send time and mode.</summary>
        private static string GroupFile(string a_folder, string a_mode)
        {
            string grp = Path.Combine(a_folder, "Fax_1.grp");
            string tiff = FaxViewerTests.TwoPageTiff(a_folder);
            // the words the fax printer took from the printed text, beside its document: read again when the document is appended
            File.WriteAllText(Path.ChangeExtension(tiff, ".txt"), "CoverPage=6f1c2b7e-0d1f-4a3e-9a55-1c0ffee00001\r\n");
            File.WriteAllText(grp, "[Recipient]\r\n1=Muster\r\n2=Anna\r\n300=+49 711 1111\r\n"
                                 + "[Recipient-1]\r\n1=Beispiel\r\n2=Bert\r\n300=+49 711 2222\r\n"
                                 + "[XpFax]\r\nAttachmentName=" + tiff + "\r\nXPINF_Subject=Angebot\r\n"
                                 + "CoverPage=6f1c2b7e-0d1f-4a3e-9a55-1c0ffee00001\r\nSendDateTime=20991231235900\r\nMode=" + a_mode + "\r\n");
            return grp;
        }

        /// <summary>Cover pages under a configuration folder of the test (Mono's ApplicationData follows XDG_CONFIG_HOME).</summary>
        private static void CoverPage(string a_folder)
        {
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(a_folder, "config"));
            Directory.CreateDirectory(Util.CoverPagesPath);
            File.WriteAllText(Path.Combine(Util.CoverPagesPath, "Standard.cvr"), "Fax for <<RecipientFirstname>> <<RecipientSurname>>");
            CoverPageInfo.WriteToXmlFile(new CoverPageInfo("6f1c2b7e-0d1f-4a3e-9a55-1c0ffee00001", "Standard", null, "Standard.cvr"), Path.Combine(Util.CoverPagesPath, "Standard.xml"));
        }

        private static int Pages(Outlook.Attachment a_attachment)
        {
            string fileName = Path.GetTempFileName();
            a_attachment.SaveAsFile(fileName);
            using (var image = System.Drawing.Image.FromFile(fileName))
                return image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Page);
        }

        [Fact]
        public void SilentGroupFileSendsOneFaxPerRecipientThroughOutlook()
        {
            string folder = ProgramRunner.TempFolder();
            CoverPage(folder);
            using (PlayedServer.Registry("Outlook_Fax=1 XPhone_Fax=0"))
            using (var run = new ProgramRunner(PlayedServer.Start, Dialog, GroupFile(folder, "silent")))
            {
                Assert.True(run.Exited(TimeSpan.FromSeconds(90)), "the silent dialog ends after sending");
                var sent = run.Call(() => new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Cast<Outlook.MailItem>()
                    .Select(m => string.Join("|", m.Subject, m.To, m.Attachments.Count, Pages(m.Attachments[1]), m.PropertyAccessor.GetProperty(Headers + "DateUTC"))).ToArray());
                string date = new DateTime(2099, 12, 31, 23, 59, 0).ToUniversalTime().ToString("yyyyMMdd");
                // the fax document: the cover page and the two pages of the TIFF
                Assert.Equal(new[] { "Angebot|+497111111@fax.example.com;|1|3|" + date, "Angebot|+497112222@fax.example.com;|1|3|" + date }, sent.OrderBy(x => x));
            }
        }

        /// <summary>A recipient without fax number is kept but marked invalid, an empty one is dropped, and "silent" gives way to the form.</summary>
        [Fact]
        public void RecipientWithoutFaxNumberIsRefusedAndTheFormShown()
        {
            string folder = ProgramRunner.TempFolder();
            string grp = Path.Combine(folder, "Fax_2.grp");
            File.WriteAllText(grp, "[Recipient]\r\n1=Muster\r\n2=Anna\r\n300=\r\n[Recipient-1]\r\n300=\r\n"
                                 + "[XpFax]\r\nAttachmentName=" + FaxViewerTests.TwoPageTiff(folder) + "\r\nMode=silent\r\n");
            using (PlayedServer.Registry("Outlook_Fax=1 XPhone_Fax=1"))
            using (var run = new ProgramRunner(PlayedServer.Start, Dialog, grp))
            {
                // (the entry comes once from the group file and once more from its appended fax-printer file: entries without number are not de-duplicated)
                var shown = run.WaitFor(f => string.Join(",", FaxViewerTests.All(f).OfType<CALBEREL.XpGUI.Recipients>().Single().RecipientInfos
                                                   .Select(r => r.Data.GetType().GetProperty("DisplayText").GetValue(r.Data) + "=" + r.Valid).Distinct())
                                                 + " send=" + FaxViewerTests.All(f).OfType<System.Windows.Forms.Button>().Single(b => b.Name == "buttonSend").Enabled,
                                        t => t != null && t.Contains("="));
                Assert.Equal("Anna Muster=False send=False", shown);
                Assert.False(run.Exited(TimeSpan.FromSeconds(2)));
                Assert.Equal(0, run.Call(() => new Outlook.Application().Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Count));
            }
        }
    }
}
