/*
 * Tests how mail is built for UMS and the message store. MailTemplateLoader reads templates from
 * files next to the test assembly and fills them from a placeholder dictionary into a MailItem.
 * MailSenderHelper then turns that item into a MIME message, which MimeKit parses back so the
 * tests can check the subject, sender, recipients, headers and body encoding. UMSMailMessage.Send
 * runs through a Unity container whose IATClientDataTransferManager hands out a RecordingChannel,
 * so the uploaded bytes can be parsed the same way and an upload failure can be switched on.
 * Another test checks that a case-insensitive replace ends when the replacement contains its own
 * search text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALBEREL.Atlas;
using CALBEREL.Atlas.Connection.DataTransfer;
using CALBEREL.Atlas.MessageStore;
using CALBEREL.Atlas.MessageStore.Extensions;
using CALBEREL.Atlas.MessageStore.MailTemplates;
using CALBEREL.Atlas.UMS;
using MimeKit;
using Unity;
using Xunit;

namespace Ums.Tests
{
    public class MailTests
    {
        [Fact]
        public void Call_notification_template_from_the_template_folder_becomes_a_mime_mail()
        {
            // The test ships MailTemplates/System/CallNotificationMailConfig.{de,en}.xml beside its assembly.
            var loader = new MailTemplateLoader(CallNotificationDefines.TemplateFilenameHTML);
            // Loads the template files; both template tests call it before asking for a template.
            loader.Reload();
            // "EN" selects the English template, whose subject keeps [XPCALL_Name] as plain text.
            Assert.Equal("Call from [XPCALL_Name]", loader.GetTemplate("EN").Subject);

            // "de-DE" is expected to resolve to the German template. The dictionary keys are the
            // placeholders exactly as the template writes them, brackets and braces included.
            MailItem item = loader.GetTemplate("de-DE").CreateMailItem(
                new Dictionary<string, string> { { "[XPCALL_Name]", "Jörg Müller" }, { "{Time}", "10:15" } });
            item.From = "xphone@example.com";
            item.FromDisplayName = "XPhone";
            // A semicolon, a comma and a trailing comma; the assert expects exactly two mailboxes,
            // so both separators work and the empty tail is dropped.
            item.To = "a@example.com; b@example.com,";
            item.AddHeader("X-UC-Test", "1");

            // Serialized as UTF-8 so the umlauts in name and body can be compared after MimeKit
            // reads the bytes back.
            byte[] bytes = MailSenderHelper.CreateMailMessageFromMailItem(item).ToByte(null, Encoding.UTF8);

            MimeMessage mime = MimeMessage.Load(new MemoryStream(bytes));
            Assert.Equal("Anruf von Jörg Müller", mime.Subject);
            Assert.Equal("XPhone", mime.From.Mailboxes.Single().Name);
            // Only the addresses are compared, in the order they were given.
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, mime.To.Mailboxes.Select(m => m.Address));
            Assert.Equal("1", mime.Headers["X-UC-Test"]);
            // A single HTML text part, not multipart, because this item has no attachment;
            // quoted-printable is the expected transfer encoding.
            var body = Assert.IsType<TextPart>(mime.Body);
            Assert.True(body.IsHtml);
            Assert.Equal(ContentEncoding.QuotedPrintable, body.ContentTransferEncoding);
            // Both placeholders, [XPCALL_Name] and {Time}, are expected to be filled in the body.
            Assert.Equal("<html><body><p>Jörg Müller hat um 10:15 angerufen.</p></body></html>", body.Text);
        }

        [Fact]
        public void Template_without_placeholder_values_gives_its_text_unfilled()
        {
            var loader = new MailTemplateLoader(CallNotificationDefines.TemplateFilenameHTML);
            loader.Reload();
            // A null dictionary is expected to leave the placeholders in place rather than throw.
            Assert.Equal("Call from [XPCALL_Name]", loader.GetTemplate("EN").CreateMailItem(null).Subject);
        }

        [Fact]
        public void Placeholder_replaced_by_text_that_contains_it_in_other_case_ends()
        {
            var text = new StringBuilder("Hello NAME, call NAME back");
            // "Name" still matches "name" when case is ignored, so a replace that rescanned its
            // own output would never end. The 10-second wait turns such a hang into a failed
            // assert.
            Task replace = Task.Run(() => text.ReplaceIgnoreCase("name", "Name"));
            Assert.True(replace.Wait(TimeSpan.FromSeconds(10)));
            // Both occurrences are replaced, and the rest of the text is left as it was.
            Assert.Equal("Hello Name, call Name back", text.ToString());
        }

        [Fact]
        public void Ums_mail_with_attachment_is_uploaded_as_multipart_mime()
        {
            // A unique folder per run, deleted in the finally block even when an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), "UmsTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string file = Path.Combine(dir, "fax.pdf");
                // Four known bytes, so the decoded attachment can be compared exactly.
                File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
                var item = new MailItem { From = "xphone@example.com", To = "x@example.com", Subject = "Fax", Body = "Anbei das Fax" };
                item.AddAttachment(file);
                var channel = new RecordingChannel();
                var container = new UnityContainer();
                // Send resolves the transfer manager from this container and is expected to upload
                // through its SharedChannel.
                container.RegisterInstance<IATClientDataTransferManager>(new TransferManager(channel));

                string error;
                // Success is the return value and the failure text comes back through error, which
                // also serves as the assert message.
                Assert.True(UMSMailMessage.Send(container, item, out error), error);

                // The transfer type of the upload URI is expected to be "UMSModule.UploadBytes".
                Assert.Equal("UMSModule.UploadBytes", channel.Uri.TransferType);
                MimeMessage mime = MimeMessage.Load(new MemoryStream(channel.Bytes));
                // With an attachment the body becomes multipart/mixed, holding the plain text part
                // first and the attachment second.
                var mixed = Assert.IsType<Multipart>(mime.Body);
                Assert.Equal("multipart/mixed", mixed.ContentType.MimeType);
                var text = Assert.IsType<TextPart>(mixed[0]);
                Assert.True(text.IsPlain);
                Assert.Equal("Anbei das Fax", text.Text);
                var attachment = Assert.IsType<MimePart>(mixed[1]);
                Assert.True(attachment.IsAttachment);
                Assert.Equal("fax.pdf", attachment.FileName);
                using (var content = new MemoryStream())
                {
                    // DecodeTo undoes the transfer encoding, so the raw bytes can be compared.
                    attachment.Content.DecodeTo(content);
                    Assert.Equal(new byte[] { 1, 2, 3, 4 }, content.ToArray());
                }

                // A failed upload comes back as false with the message.
                channel.Fail = true;
                // With Fail set, the upload task faults with an IOException; Send must return
                // false and put a message in error.
                Assert.False(UMSMailMessage.Send(container, item, out error));
                Assert.NotEmpty(error);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Always returns the one channel it was built with; CreateNewChannel throws, so Send must
        /// use the shared channel.
        /// </summary>
        private class TransferManager : IATClientDataTransferManager
        {
            private readonly IATClientDataTransferAutoChannel m_channel;
            public TransferManager(IATClientDataTransferAutoChannel a_channel) { m_channel = a_channel; }
            public IATClientDataTransferAutoChannel SharedChannel => m_channel;
            public IATClientDataTransferAutoChannel CreateNewChannel() => throw new NotSupportedException();
        }

        /// <summary>Takes the uploaded bytes in place of the server.</summary>
        private class RecordingChannel : IATClientDataTransferAutoChannel
        {
            /// <summary>
            /// Uri and Bytes keep the last successful upload; Fail makes later uploads fault.
            /// </summary>
            public ATDataUri Uri;
            public byte[] Bytes;
            public bool Fail;

            public Task UploadBytesAsync(ATDataUri a_dataUri, byte[] a_source, CancellationToken a_cancellationToken = default(CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null)
            {
                if (Fail)
                    return Task.Run(() => throw new IOException("upload failed"));
                Uri = a_dataUri;
                Bytes = a_source;
                // A successful upload completes at once.
                return Task.FromResult(0);
            }

            /// <summary>
            /// Every other transfer throws NotSupportedException, so the mail upload must go
            /// through UploadBytesAsync alone.
            /// </summary>
            public Task DownloadFileAsync(ATDataUri a_dataUri, string a_destinationFile, CancellationToken a_cancellationToken = default(CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null) => throw new NotSupportedException();
            public Task<byte[]> DownloadBytesAsync(ATDataUri a_dataUri, CancellationToken a_cancellationToken = default(CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null) => throw new NotSupportedException();
            public ATReadWriteMemoryStream DownloadStreamAsync(ATDataUri a_dataUri, CancellationToken a_cancellationToken = default(CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null) => throw new NotSupportedException();
            public Task UploadStreamAsync(ATDataUri a_dataUri, Stream a_stream, CancellationToken a_cancellationToken = default(CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null) => throw new NotSupportedException();
            public Task UploadFileAsync(ATDataUri a_dataUri, string a_sourceFile, CancellationToken a_cancellationToken = default(CancellationToken), IProgress<ATTransferProgressInfo> a_progress = null) => throw new NotSupportedException();
            public void Close() { }
            public void Dispose() { }
        }
    }
}
