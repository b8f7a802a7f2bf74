/*
 * Turns a list of action-dialog search results into one text block, with a bracketed section
 * header per recipient followed by one key=value line per field. In_Execute walks the list and
 * hands each entry to Create_Recipient. Create_Recipient writes the header, then the contact,
 * other-field and sender values through a callback that appends lines to a shared StringBuilder.
 * The finished text is raised through Out_Contacts, and any exception is raised through
 * Out_Log_Error instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CALBEREL.ControlCTI.XPhone
{
    internal class CreateContactsString
    {
        private const string LogPrefix = "ControlCTI.XPhone.CreateContactsString - ";
        /// <summary>
        /// Counts the records written so far in the current call. It is reset at the start of
        /// In_Execute and read by Create_Header to number the sections.
        /// </summary>
        private int _recCounter;
        /// <summary>
        /// Each field becomes "key=value". A null value formats as an empty string, so a missing
        /// name gives "1=".
        /// </summary>
        private const string FormatString = "{0}={1}";

        public event Action<string>       Out_Log_Error;
        public event Action<string> Out_Contacts;

        public void In_Execute(IEnumerable<Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult> a_contacts)
        {
            try
            {
                _recCounter = 0;
                var cntString = new StringBuilder();
                // ToList forces the sequence once. A null list makes this throw, and the catch
                // below logs it.
                a_contacts.ToList().ForEach(cnt =>
                    {
                        this.Create_Recipient(cnt, (string str) => 
                            {
                                cntString.AppendLine(str);
                            });

                        // The counter rises after the record is written, so the next record's
                        // header sees the new count.
                        _recCounter++;
                    });

                // An empty list still raises Out_Contacts, with an empty string.
                Out_Contacts(cntString.ToString());
            }
            catch(Exception e)
            {
                // On failure only the error log is raised, and no partial text is delivered.
                Out_Log_Error(string.Format("{0} Exception: {1}", LogPrefix, e));
            }
        }

        private void Create_Recipient(Component.contracts.ControlCTI.ActionDlg.ActionDlgSearchResult a_cnt, Action<string> out_line)
        {
            // The order of blocks is fixed, giving 75 lines per recipient: 1 header, 50 contact
            // fields, 15 other fields and 9 sender fields.
            Create_Header(out_line);
            Create_Contact(a_cnt.Contact, out_line);
            Create_OtherFields(a_cnt.OtherFields, out_line);
            Create_Sender(a_cnt.Sender, out_line);
        }

        private void Create_Header(Action<string> out_header)
        {
            // The first recipient gets "[Recipient]", and later ones get "[Recipient-1]",
            // "[Recipient-2]" and so on, because _recCounter is 0, then 1, then 2.
            var str = _recCounter == 0 ? "[Recipient]" : string.Format("[Recipient-{0}]", _recCounter);
            out_header(str);
        }

        private static void  Create_Contact(Component.contracts.ControlCTI.ActionDlg.Contact a_cnt, Action<string> out_line)
        {
            // The numeric keys are fixed per field and written in this line order, not sorted by
            // key. Moving a line changes the output order but not the pairing of key and value.
            out_line(string.Format(FormatString, 7, a_cnt.XPDB_Abteilung));
            out_line(string.Format(FormatString, 3, a_cnt.XPDB_Anrede));
            out_line(string.Format(FormatString, 40, a_cnt.XPDB_Anrufintervall));
            out_line(string.Format(FormatString, 34, a_cnt.XPDB_Benutzerdef_1));
            out_line(string.Format(FormatString, 35, a_cnt.XPDB_Benutzerdef_2));
            out_line(string.Format(FormatString, 36, a_cnt.XPDB_Benutzerdef_3));
            out_line(string.Format(FormatString, 37, a_cnt.XPDB_Benutzerdef_4));
            out_line(string.Format(FormatString, 13, a_cnt.XPDB_Bundesland));
            out_line(string.Format(FormatString, 18, a_cnt.XPDB_Bundesland_Privat));
            out_line(string.Format(FormatString, 27, a_cnt.XPDB_EMail));
            out_line(string.Format(FormatString, 28, a_cnt.XPDB_EMail_Privat));
            out_line(string.Format(FormatString, 29, a_cnt.XPDB_EMail_Weitere));
            out_line(string.Format(FormatString, 25, a_cnt.XPDB_Fax));
            out_line(string.Format(FormatString, 26, a_cnt.XPDB_Fax_Privat));
            out_line(string.Format(FormatString, 6, a_cnt.XPDB_Firma));
            out_line(string.Format(FormatString, 48, a_cnt.XPDB_Firma_2));
            out_line(string.Format(FormatString, 5, a_cnt.XPDB_Geburtstag));
            out_line(string.Format(FormatString, 39, a_cnt.XPDB_Geplanter_Anruf));
            out_line(string.Format(FormatString, 31, a_cnt.XPDB_ID));
            out_line(string.Format(FormatString, 42, a_cnt.XPDB_ID1));
            out_line(string.Format(FormatString, 43, a_cnt.XPDB_ID2));
            out_line(string.Format(FormatString, 44, a_cnt.XPDB_ID3));
            out_line(string.Format(FormatString, 45, a_cnt.XPDB_ID4));
            out_line(string.Format(FormatString, 46, a_cnt.XPDB_ID5));
            out_line(string.Format(FormatString, 47, a_cnt.XPDB_Kategorie));
            out_line(string.Format(FormatString, 32, a_cnt.XPDB_Konto));
            out_line(string.Format(FormatString, 8, a_cnt.XPDB_Kundennummer));
            out_line(string.Format(FormatString, 14, a_cnt.XPDB_Land));
            out_line(string.Format(FormatString, 19, a_cnt.XPDB_Land_Privat));
            out_line(string.Format(FormatString, 38, a_cnt.XPDB_Letzter_Anruf));
            out_line(string.Format(FormatString, 1, a_cnt.XPDB_Name));
            out_line(string.Format(FormatString, 41, a_cnt.XPDB_Notiz));
            out_line(string.Format(FormatString, 12, a_cnt.XPDB_Ort));
            out_line(string.Format(FormatString, 17, a_cnt.XPDB_Ort_Privat));
            out_line(string.Format(FormatString, 11, a_cnt.XPDB_Plz));
            out_line(string.Format(FormatString, 16, a_cnt.XPDB_Plz_Privat));
            out_line(string.Format(FormatString, 9, a_cnt.XPDB_Position));
            out_line(string.Format(FormatString, 33, a_cnt.XPDB_Privatkennz));
            out_line(string.Format(FormatString, 49, a_cnt.XPDB_Res1));
            out_line(string.Format(FormatString, 50, a_cnt.XPDB_Res2));
            out_line(string.Format(FormatString, 20, a_cnt.XPDB_Rufnummer_Dienst));
            out_line(string.Format(FormatString, 22, a_cnt.XPDB_Rufnummer_Mobil));
            out_line(string.Format(FormatString, 21, a_cnt.XPDB_Rufnummer_Privat));
            out_line(string.Format(FormatString, 23, a_cnt.XPDB_Rufnummer_Weitere_1));
            out_line(string.Format(FormatString, 24, a_cnt.XPDB_Rufnummer_Weitere_2));
            out_line(string.Format(FormatString, 10, a_cnt.XPDB_Straße));
            out_line(string.Format(FormatString, 15, a_cnt.XPDB_Straße_Privat));
            out_line(string.Format(FormatString, 4, a_cnt.XPDB_Titel));
            out_line(string.Format(FormatString, 2, a_cnt.XPDB_Vorname));
            out_line(string.Format(FormatString, 30, a_cnt.XPDB_Web_Seite));
        }

        private static void Create_OtherFields(Component.contracts.ControlCTI.ActionDlg.OtherFields a_cnt, Action<string> out_line)
        {
            // Keys in this block run from 300 to 325, plus 605. They are kept apart from the
            // contact keys 1 to 50 and the sender keys.
            out_line(string.Format(FormatString, 325, a_cnt.XP_BookID));
            out_line(string.Format(FormatString, 303, a_cnt.XPAUTO_Grußformel));
            out_line(string.Format(FormatString, 302, a_cnt.XPAUTO_Name));
            out_line(string.Format(FormatString, 304, a_cnt.XPAUTO_NameAnschrift1));
            out_line(string.Format(FormatString, 305, a_cnt.XPAUTO_NameAnschrift2));
            out_line(string.Format(FormatString, 306, a_cnt.XPAUTO_NameAnschrift3));
            out_line(string.Format(FormatString, 307, a_cnt.XPAUTO_NameAnschrift4));
            out_line(string.Format(FormatString, 308, a_cnt.XPAUTO_NameAnschrift5));
            out_line(string.Format(FormatString, 309, a_cnt.XPAUTO_NameAnschrift6));
            out_line(string.Format(FormatString, 310, a_cnt.XPAUTO_NameAnschrift7));
            out_line(string.Format(FormatString, 311, a_cnt.XPAUTO_NameAnschrift8));
            out_line(string.Format(FormatString, 301, a_cnt.XPSEL_Adreßart));
            out_line(string.Format(FormatString, 300, a_cnt.XPSEL_Fax));
            out_line(string.Format(FormatString, 605, a_cnt.XPSEL_Manual));
            out_line(string.Format(FormatString, 323, a_cnt.XPSEL_SMS));
        }

        private static void Create_Sender(Component.contracts.ControlCTI.ActionDlg.Sender a_cnt, Action<string> out_line)
        {
            // Sender fields use keys 500 to 508.
            out_line(string.Format(FormatString, 503, a_cnt.XPABS_Abteilung));
            out_line(string.Format(FormatString, 508, a_cnt.XPABS_Email));
            out_line(string.Format(FormatString, 505, a_cnt.XPABS_Fax));
            out_line(string.Format(FormatString, 502, a_cnt.XPABS_Firma));
            out_line(string.Format(FormatString, 500, a_cnt.XPABS_FirstName));
            out_line(string.Format(FormatString, 501, a_cnt.XPABS_Name));
            out_line(string.Format(FormatString, 507, a_cnt.XPABS_Position));
            out_line(string.Format(FormatString, 506, a_cnt.XPABS_Tel));
            out_line(string.Format(FormatString, 504, a_cnt.XPABS_Titel));
        }
    }
}
