/*
 * Turns one action-dialog search result into a sequence holding a single add-in contact.
 * Map2UMAddInContact creates an empty contact and fills it in two stages: Map_Contact copies the
 * contact fields, and Map_OtherFields fills the contact's OtherFields object. Each stage runs only
 * when its source part is non-null. Most values are copied unchanged, but number fields have their
 * spaces removed and null turned into an empty string. The result's PreferredNumber, when present,
 * takes the place of the source fax and SMS selection numbers.
 */
using System.Collections.Generic;

using AddInOutlookApp.UM.UMAddInContactData;

using CALBEREL.Component.contracts.ControlCTI.ActionDlg;

namespace AddInOutlookApp.UM.Extensions
{
    internal static class Extensions4ActionDlgSearchResult
    {
        /// <summary>
        /// The list always holds exactly one contact, even when Contact and OtherFields are both
        /// null; that contact then keeps whatever the constructor set. A null a_searchResult throws
        /// a NullReferenceException when its Contact property is read.
        /// </summary>
        public static IEnumerable<UMAddInContact> Map2UMAddInContact(this ActionDlgSearchResult a_searchResult)
        {
            List<UMAddInContact> umAddInContactList = new List<UMAddInContact>();

            UMAddInContact umAddInContact = new UMAddInContact();

            if (a_searchResult.Contact != null)
            {
                Map_Contact(umAddInContact, a_searchResult.Contact);
            }
            if (a_searchResult.OtherFields != null)
            {
                // Map_OtherFields writes into umAddInContact.OtherFields, so that object must
                // already exist after construction. PreferredNumber is read only on this path, so
                // it is ignored when OtherFields is null.
                Map_OtherFields(umAddInContact.OtherFields, a_searchResult.OtherFields, a_searchResult.PreferredNumber);
            }

            umAddInContactList.Add(umAddInContact);

            return umAddInContactList;
        }

        private static void Map_Contact(UMAddInContact a_umAddInContact, Contact a_actionDlgContact)
        {
            // Text fields are assigned directly, so a null source value stays null on the add-in
            // contact.
            a_umAddInContact.XPDB_Abteilung = a_actionDlgContact.XPDB_Abteilung;
            a_umAddInContact.XPDB_Anrede = a_actionDlgContact.XPDB_Anrede;
            a_umAddInContact.XPDB_Anrufintervall = a_actionDlgContact.XPDB_Anrufintervall;
            a_umAddInContact.XPDB_Benutzerdef_1 = a_actionDlgContact.XPDB_Benutzerdef_1;
            a_umAddInContact.XPDB_Benutzerdef_2 = a_actionDlgContact.XPDB_Benutzerdef_2;
            a_umAddInContact.XPDB_Benutzerdef_3 = a_actionDlgContact.XPDB_Benutzerdef_3;
            a_umAddInContact.XPDB_Benutzerdef_4 = a_actionDlgContact.XPDB_Benutzerdef_4;
            a_umAddInContact.XPDB_Bundesland = a_actionDlgContact.XPDB_Bundesland;
            a_umAddInContact.XPDB_Bundesland_Privat = a_actionDlgContact.XPDB_Bundesland_Privat;
            a_umAddInContact.XPDB_EMail = a_actionDlgContact.XPDB_EMail;
            a_umAddInContact.XPDB_EMail_Privat = a_actionDlgContact.XPDB_EMail_Privat;
            a_umAddInContact.XPDB_EMail_Weitere = a_actionDlgContact.XPDB_EMail_Weitere;
            // Only number fields are normalised. Replace removes plain space characters only, not
            // tabs or other whitespace, so "0711 123 45" becomes "071112345". A null source
            // becomes string.Empty, not null.
            a_umAddInContact.XPDB_Fax = a_actionDlgContact.XPDB_Fax?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Fax_Privat = a_actionDlgContact.XPDB_Fax_Privat?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Firma = a_actionDlgContact.XPDB_Firma;
            a_umAddInContact.XPDB_Firma_2 = a_actionDlgContact.XPDB_Firma_2;
            a_umAddInContact.XPDB_Geburtstag = a_actionDlgContact.XPDB_Geburtstag;
            a_umAddInContact.XPDB_Geplanter_Anruf = a_actionDlgContact.XPDB_Geplanter_Anruf;
            a_umAddInContact.XPDB_ID = a_actionDlgContact.XPDB_ID;
            a_umAddInContact.XPDB_ID1 = a_actionDlgContact.XPDB_ID1;
            a_umAddInContact.XPDB_ID2 = a_actionDlgContact.XPDB_ID2;
            a_umAddInContact.XPDB_ID3 = a_actionDlgContact.XPDB_ID3;
            a_umAddInContact.XPDB_ID4 = a_actionDlgContact.XPDB_ID4;
            a_umAddInContact.XPDB_ID5 = a_actionDlgContact.XPDB_ID5;
            a_umAddInContact.XPDB_Kategorie = a_actionDlgContact.XPDB_Kategorie;
            a_umAddInContact.XPDB_Konto = a_actionDlgContact.XPDB_Konto;
            a_umAddInContact.XPDB_Kundennummer = a_actionDlgContact.XPDB_Kundennummer;
            a_umAddInContact.XPDB_Land = a_actionDlgContact.XPDB_Land;
            a_umAddInContact.XPDB_Land_Privat = a_actionDlgContact.XPDB_Land_Privat;
            a_umAddInContact.XPDB_Letzter_Anruf = a_actionDlgContact.XPDB_Letzter_Anruf;
            a_umAddInContact.XPDB_Name = a_actionDlgContact.XPDB_Name;
            a_umAddInContact.XPDB_Notiz = a_actionDlgContact.XPDB_Notiz;
            a_umAddInContact.XPDB_Ort = a_actionDlgContact.XPDB_Ort;
            a_umAddInContact.XPDB_Ort_Privat = a_actionDlgContact.XPDB_Ort_Privat;
            a_umAddInContact.XPDB_Plz = a_actionDlgContact.XPDB_Plz;
            a_umAddInContact.XPDB_Plz_Privat = a_actionDlgContact.XPDB_Plz_Privat;
            a_umAddInContact.XPDB_Position = a_actionDlgContact.XPDB_Position;
            a_umAddInContact.XPDB_Privatkennz = a_actionDlgContact.XPDB_Privatkennz;
            a_umAddInContact.XPDB_Res1 = a_actionDlgContact.XPDB_Res1;
            a_umAddInContact.XPDB_Res2 = a_actionDlgContact.XPDB_Res2;
            // The five phone-number fields follow the same rule as the fax fields: spaces are
            // stripped and null becomes an empty string.
            a_umAddInContact.XPDB_Rufnummer_Dienst = a_actionDlgContact.XPDB_Rufnummer_Dienst?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Rufnummer_Mobil = a_actionDlgContact.XPDB_Rufnummer_Mobil?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Rufnummer_Privat = a_actionDlgContact.XPDB_Rufnummer_Privat?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Rufnummer_Weitere_1 = a_actionDlgContact.XPDB_Rufnummer_Weitere_1?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Rufnummer_Weitere_2 = a_actionDlgContact.XPDB_Rufnummer_Weitere_2?.Replace(" ", "") ?? string.Empty;
            a_umAddInContact.XPDB_Straße = a_actionDlgContact.XPDB_Straße;
            a_umAddInContact.XPDB_Straße_Privat = a_actionDlgContact.XPDB_Straße_Privat;
            a_umAddInContact.XPDB_Titel = a_actionDlgContact.XPDB_Titel;
            a_umAddInContact.XPDB_Vorname = a_actionDlgContact.XPDB_Vorname;
            a_umAddInContact.XPDB_Web_Seite = a_actionDlgContact.XPDB_Web_Seite;
        }

        /// <summary>
        /// Despite its name, a_umAddInContact is the contact's OtherFields object, not the contact
        /// itself.
        /// </summary>
        private static void Map_OtherFields(UMAddInOtherFields a_umAddInContact, OtherFields a_otherFields, string a_preferredNumber)
        {
            a_umAddInContact.XP_BookID = a_otherFields.XP_BookID;
            a_umAddInContact.XPAUTO_Grußformel = a_otherFields.XPAUTO_Grußformel;
            a_umAddInContact.XPAUTO_Name = a_otherFields.XPAUTO_Name;
            a_umAddInContact.XPAUTO_NameAnschrift1 = a_otherFields.XPAUTO_NameAnschrift1;
            a_umAddInContact.XPAUTO_NameAnschrift2 = a_otherFields.XPAUTO_NameAnschrift2;
            a_umAddInContact.XPAUTO_NameAnschrift3 = a_otherFields.XPAUTO_NameAnschrift3;
            a_umAddInContact.XPAUTO_NameAnschrift4 = a_otherFields.XPAUTO_NameAnschrift4;
            a_umAddInContact.XPAUTO_NameAnschrift5 = a_otherFields.XPAUTO_NameAnschrift5;
            a_umAddInContact.XPAUTO_NameAnschrift6 = a_otherFields.XPAUTO_NameAnschrift6;
            a_umAddInContact.XPAUTO_NameAnschrift7 = a_otherFields.XPAUTO_NameAnschrift7;
            a_umAddInContact.XPAUTO_NameAnschrift8 = a_otherFields.XPAUTO_NameAnschrift8;
            a_umAddInContact.XPSEL_Adreßart = a_otherFields.XPSEL_Adreßart;
            // A non-empty preferred number wins over the source fax and SMS values. For example,
            // with "0171 555 12" both lists receive "017155512", and XPSEL_Fax and XPSEL_SMS are
            // not read. Either way, each list gets exactly one entry appended. Existing entries
            // are kept because nothing clears the lists, and both lists must be non-null.
            if (!string.IsNullOrEmpty(a_preferredNumber))
            {
                a_umAddInContact.XPSEL_FAXNrs.Add(a_preferredNumber.Replace(" ", ""));
                a_umAddInContact.XPSEL_SMSNrs.Add(a_preferredNumber.Replace(" ", ""));
            }
            else
            {
                // When there is no preferred number, each list takes its own source value with
                // spaces removed. A null source adds an empty string rather than skipping the
                // entry, so the counts of both lists stay in step.
                a_umAddInContact.XPSEL_FAXNrs.Add(a_otherFields.XPSEL_Fax?.Replace(" ", "") ?? string.Empty);
                a_umAddInContact.XPSEL_SMSNrs.Add(a_otherFields.XPSEL_SMS?.Replace(" ", "") ?? string.Empty);
            }
            // XPSEL_Manual is copied whichever branch ran above, so the choice of numbers does not
            // affect it.
            a_umAddInContact.XPSEL_Manual = a_otherFields.XPSEL_Manual;
        }
    }
}
