/*
 * Round trip of the contacts string through the CTI object, whose In_ methods answer only through
 * Out_ events. Parsing two sections yields two recipients, and building writes them back as
 * sections that parse to the same recipients and sender.
 */
using System.Collections.Generic;
using System.Linq;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;
using CALBEREL.ControlCTI.XPhone;
using Xunit;

namespace FaxSms.Tests
{
    public class ContactsStringTests
    {
        [Fact]
        public void ParsesAndBuildsContactsStringWithSenderAndCoverPage()
        {
            var cti = new ControlCTIXPhone();
            List<ActionDlgSearchResult> parsed = null;
            string built = null;
            // Both handlers go on before the In_ calls, because results come back only through
            // these events.
            cti.Out_Parse_Contacts_String += x => parsed = x.ToList();
            cti.Out_Create_Contacts_String += x => built = x;

            // The first number sits under 300 and the second under 323; 400 and 401 carry the
            // cover page subject and message, and 500 and 501 the sender's first and last name.
            cti.In_Parse_Contacts_String("[Recipient]\r\n1=Muster\r\n2=Anna\r\n300=+49 711 1111\r\n400=Angebot\r\n401=Bitte prüfen\r\n500=John\r\n501=Doe\r\n"
                                       + "[Recipient-1]\r\n1=Beispiel\r\n2=Bert\r\n323=+49 171 2222\r\n500=John\r\n501=Doe\r\n");

            Assert.Equal(2, parsed.Count);
            // Each recipient fills only one of the fax or SMS fields, so joining both gives the
            // single number.
            Assert.Equal(new[] { "Anna Muster +49 711 1111", "Bert Beispiel +49 171 2222" },
                         parsed.Select(r => r.Contact.XPDB_Vorname + " " + r.Contact.XPDB_Name + " " + r.OtherFields.XPSEL_Fax + r.OtherFields.XPSEL_SMS));
            Assert.Equal("Angebot|Bitte prüfen", parsed[0].CoverPage.XPCP_Betreff + "|" + parsed[0].CoverPage.XPCP_Nachricht);
            Assert.Equal("John Doe", parsed[1].Sender.XPABS_FirstName + " " + parsed[1].Sender.XPABS_Name);

            cti.In_Create_Contacts_String(parsed);
            var lines = built.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { "[Recipient]", "[Recipient-1]" }, lines.Where(l => l.StartsWith("[")));
            Assert.Contains("300=+49 711 1111", lines);
            Assert.Contains("323=+49 171 2222", lines);
            // The sender is written into each section, hence two lines.
            Assert.Equal(2, lines.Count(l => l == "500=John"));

            // the built string parses back to the same recipients and sender
            cti.In_Parse_Contacts_String(built);
            // The Out_ handler replaced parsed with the second parse's result.
            Assert.Equal(new[] { "Muster", "Beispiel" }, parsed.Select(r => r.Contact.XPDB_Name));
            Assert.All(parsed, r => Assert.Equal("Doe", r.Sender.XPABS_Name));
        }
    }
}
