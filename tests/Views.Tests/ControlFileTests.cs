/*
 * Fax and SMS control files are written and then read back by the tools' parsers. Each test
 * instance points XDG_DATA_HOME at its own temp folder and, in Dispose, restores the old value and
 * deletes that folder. The first test sends a two-recipient fax file to ControlCTIXPhone and reads
 * the parsed recipients from an event. The second writes a received-fax file and reads its control
 * words through the fax util.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CALBEREL.Atlas.VDir.Contacts;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.ControlCTI.XPhone;
using CALBEREL.XPhone.Classes;
using CALBEREL.XpUmsShared.ControlWords;
using Xunit;
using FaxUtil = CALBEREL.XpFaxShared.CoverPage.Util;

namespace Views.Tests
{
    /// <summary>
    /// The ".grp" control files that the client writes for the fax and SMS tools, read back by the tools' own parsers.
    /// </summary>
    public class ControlFileTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance per test, so each test gets a fresh folder.
        /// </summary>
        private readonly string m_dataHome = Path.Combine(Path.GetTempPath(), "ViewsTests_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// May be null. Setting null again in Dispose removes the variable.
        /// </summary>
        private readonly string m_oldDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

        public ControlFileTests()
        {
            // Mono puts LocalApplicationData under XDG_DATA_HOME: the files land in this test's own folder.
            Directory.CreateDirectory(m_dataHome);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_dataHome);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", m_oldDataHome);
            // Recursive, so written control files and the attachment go with it.
            Directory.Delete(m_dataHome, true);
        }

        [Fact]
        public void Fax_to_two_recipients_is_read_back_by_the_fax_tools_contact_parser()
        {
            // First recipient carries contact fields. The second has only a number, and the test
            // expects its parsed name to be empty.
            var contact = new VDCContact(VDCAdapter.Temporary, new Dictionary<string, object> { { "givenName", "Anna" }, { "sn", "Meier" }, { "company", "ACME" } });
            var file = UMFaxSmsControlFile.CreateFileToSend(UMFaxSmsControlFile.UmType.Fax, new List<UmMessageData>
            {
                new UmMessageData { Recipient = contact, Number = "+49 711 4711" },
                new UmMessageData { Number = "0711 12" }
            });
            Assert.True(file.Success);
            Assert.StartsWith(m_dataHome, file.Data);
            Assert.EndsWith(".grp", file.Data);

            // As the fax dialog does with a .grp given on its command line.
            List<ActionDlgSearchResult> recipients = null;
            var controlCti = new ControlCTIXPhone();
            // The parser reports through this event. If the event never fires, recipients stays
            // null and the assertions fail.
            controlCti.Out_Parse_Contacts_String += a_results => recipients = a_results.ToList();
            // Read with Encoding.Default.
            controlCti.In_Parse_Contacts_String(File.ReadAllText(file.Data, Encoding.Default));

            // Recipients come back in the order they were written, each number in its fax field.
            Assert.Equal(new[] { "+49 711 4711", "0711 12" }, recipients.Select(a_r => a_r.OtherFields.XPSEL_Fax));
            Assert.Equal("Anna", recipients[0].Contact.XPDB_Vorname);
            Assert.Equal("Meier", recipients[0].Contact.XPDB_Name);
            Assert.Equal("ACME", recipients[0].Contact.XPDB_Firma);
            Assert.True(string.IsNullOrEmpty(recipients[1].Contact.XPDB_Name));

            // A recipient without number writes no file.
            Assert.False(UMFaxSmsControlFile.CreateFileToSend(UMFaxSmsControlFile.UmType.Sms, new List<UmMessageData> { new UmMessageData { Number = " " } }).Success);
        }

        [Fact]
        public void Received_fax_is_handed_to_the_viewer_through_its_control_words()
        {
            // The attachment must exist for the file to be written; the test deletes it later to
            // check refusal.
            string attachment = Path.Combine(m_dataHome, "fax.tif");
            File.WriteAllText(attachment, "tiff");
            var fax = new ReceivedFaxData
            {
                AttachmentName = attachment, Subject = "Order", Body = "Please see page 2", ReceivedDateTime = "01.02.2024 10:00",
                NumberOfPages = "2", SenderId = "ACME Fax", Number = "+49 711 4711"
            };

            var file = UMFaxSmsControlFile.CreateFileToShowReceivedFax(fax);
            Assert.True(file.Success);

            // As the fax viewer reads it (035's parser, 124's word ids).
            ControlWords words = FaxUtil.ExtractControlWords(file.Data);
            // Single throws if a word is missing or repeated, so each checked word must appear
            // exactly once.
            string Word(ControlWord.ControlWordId a_id) => words.FindControlWords((int)a_id).Single().Value;
            Assert.Equal(attachment, Word(ControlWord.ControlWordId.AttachmentName));
            Assert.Equal("Order", Word(ControlWord.ControlWordId.MessageSubject));
            Assert.Equal("Please see page 2", Word(ControlWord.ControlWordId.MessageBody));
            Assert.Equal("2", Word(ControlWord.ControlWordId.SenderFaxPage));
            Assert.Equal("ACME Fax", Word(ControlWord.ControlWordId.SenderName));
            Assert.Equal("+49 711 4711", Word(ControlWord.ControlWordId.SenderFaxNumber));

            // A missing attachment is refused.
            File.Delete(attachment);
            // Same data with the attachment deleted, so only the missing file differs.
            Assert.False(UMFaxSmsControlFile.CreateFileToShowReceivedFax(fax).Success);
        }
    }
}
