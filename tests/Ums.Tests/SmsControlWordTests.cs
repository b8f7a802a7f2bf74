/*
 * Tests two Util helpers. ExtractControlWords reads control words from a group file written into a
 * new temp folder, which is deleted afterwards. GetFullName picks the first usable name for the
 * sender.
 */
using System;
using System.IO;
using System.Linq;
using CALBEREL.XpSmsShared.Sms;
using Xunit;

namespace Ums.Tests
{
    public class SmsControlWordTests
    {
        [Fact]
        public void Control_words_are_read_from_lines_and_from_inline_marks_of_a_group_file()
        {
            string dir = Path.Combine(Path.GetTempPath(), "UmsTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string grp = Path.Combine(dir, "Sms.grp");
                // Mode appears twice, once with spaces around the name and value and once in lower
                // case. SendDateTime is empty. SmsText is given inline between @@~~ and ~~, with
                // spaces between its letters and a line break in its value.
                File.WriteAllText(grp,
                    "[Recipient]\r\n323=+49 170 1\r\n Mode = silent \r\nSendDateTime=\r\n" +
                    "Text @@~~S m s T e x t = Hallo\r\nWelt~~ end\r\nmode=normal\r\n");

                var words = Util.ExtractControlWords(grp);

                // Every occurrence is kept, names match in any case; an empty value is dropped.
                Assert.Equal(new[] { "silent", "normal" }, words.FindControlWords((int)Util.ControlWordIds.Mode).Select(w => w.Value));
                Assert.Empty(words.FindControlWords((int)Util.ControlWordIds.SendDateTime));
                // The inline value keeps its line break, and the spaces inside the name do not
                // stop it from matching SmsText.
                Assert.Equal("Hallo\r\nWelt", words.FindControlWords((int)Util.ControlWordIds.SmsText).Single().Value);
                // A file that does not exist yields an empty list, not an exception.
                Assert.Empty(Util.ExtractControlWords(Path.Combine(dir, "missing.grp")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void Sender_full_name_falls_back_to_the_phone_then_to_the_empty_value()
        {
            // The first argument wins when it has text. " " and "" both count as empty, so the
            // phone "0171" is used. With everything null, the last argument "-" is returned.
            Assert.Equal("Ann", Util.GetFullName("Ann", null, "0171", "-"));
            Assert.Equal("0171", Util.GetFullName(" ", "", "0171", "-"));
            Assert.Equal("-", Util.GetFullName(null, null, null, "-"));
        }
    }
}
