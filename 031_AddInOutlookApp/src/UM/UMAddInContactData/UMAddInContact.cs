/*
 * Holds one contact record as a flat set of string properties plus three nested parts: sender,
 * cover page and other fields. The default constructor gives every string property string.Empty
 * and creates a fresh nested object for each part. The copy constructor builds new nested objects
 * through their own copy constructors, so a copy and its source share no mutable part. Only the
 * strings are shared, and strings are immutable. Any property added here must be set in both
 * constructors; otherwise the default constructor leaves it null and copies do not carry it.
 */
namespace AddInOutlookApp.UM.UMAddInContactData
{
    internal class UMAddInContact
    {
        /// <summary>
        /// Starts every field at string.Empty rather than null, so a fresh contact can be
        /// concatenated or compared without null checks; the nested parts are new objects owned by
        /// this contact alone.
        /// </summary>
        public UMAddInContact()
        {
            // Each nested part starts in its own default state, with empty strings and, for
            // OtherFields, empty lists.
            Sender = new UMAddInSender();
            CoverPage = new UMAddInCoverPage();
            OtherFields = new UMAddInOtherFields();

            // The order of these assignments has no effect; each only sets a property
            // independently.
            XPDB_Name = string.Empty;
            XPDB_Vorname = string.Empty;
            XPDB_Anrede = string.Empty;
            XPDB_Titel = string.Empty;
            XPDB_Geburtstag = string.Empty;
            XPDB_Firma = string.Empty;
            XPDB_Abteilung = string.Empty;
            XPDB_Kundennummer = string.Empty;
            XPDB_Position = string.Empty;
            XPDB_Straße = string.Empty;
            XPDB_Plz = string.Empty;
            XPDB_Ort = string.Empty;
            XPDB_Bundesland = string.Empty;
            XPDB_Land = string.Empty;
            XPDB_Straße_Privat = string.Empty;
            XPDB_Plz_Privat = string.Empty;
            XPDB_Ort_Privat = string.Empty;
            XPDB_Bundesland_Privat = string.Empty;
            XPDB_Land_Privat = string.Empty;
            XPDB_Rufnummer_Dienst = string.Empty;
            XPDB_Rufnummer_Privat = string.Empty;
            XPDB_Rufnummer_Mobil = string.Empty;
            XPDB_Rufnummer_Weitere_1 = string.Empty;
            XPDB_Rufnummer_Weitere_2 = string.Empty;
            XPDB_Fax = string.Empty;
            XPDB_Fax_Privat = string.Empty;
            XPDB_Fax_Weitere = string.Empty;
            XPDB_EMail = string.Empty;
            XPDB_EMail_Privat = string.Empty;
            XPDB_EMail_Weitere = string.Empty;
            XPDB_Web_Seite = string.Empty;
            XPDB_ID = string.Empty;
            XPDB_Konto = string.Empty;
            XPDB_Privatkennz = string.Empty;
            XPDB_Benutzerdef_1 = string.Empty;
            XPDB_Benutzerdef_2 = string.Empty;
            XPDB_Benutzerdef_3 = string.Empty;
            XPDB_Benutzerdef_4 = string.Empty;
            XPDB_Letzter_Anruf = string.Empty;
            XPDB_Geplanter_Anruf = string.Empty;
            XPDB_Anrufintervall = string.Empty;
            XPDB_Notiz = string.Empty;
            XPDB_ID1 = string.Empty;
            XPDB_ID2 = string.Empty;
            XPDB_ID3 = string.Empty;
            XPDB_ID4 = string.Empty;
            XPDB_ID5 = string.Empty;
            XPDB_Kategorie = string.Empty;
            XPDB_Firma_2 = string.Empty;
            XPDB_Res1 = string.Empty;
            XPDB_Res2 = string.Empty;
        }

        /// <summary>
        /// a_source must not be null, and its three nested parts are read without checks. Both
        /// constructors always set them, and their setters are private, so any instance built by
        /// this class has them.
        /// </summary>
        public UMAddInContact(UMAddInContact a_source)
        {
            // New nested objects are made from the source's, so later edits to the copy's Sender,
            // CoverPage or OtherFields leave the source unchanged.
            Sender = new UMAddInSender(a_source.Sender);
            CoverPage = new UMAddInCoverPage(a_source.CoverPage);
            OtherFields = new UMAddInOtherFields(a_source.OtherFields);

            // Strings are copied as they stand: a null that a caller assigned through a public
            // setter stays null in the copy.
            XPDB_Name = a_source.XPDB_Name;
            XPDB_Vorname = a_source.XPDB_Vorname;
            XPDB_Anrede = a_source.XPDB_Anrede;
            XPDB_Titel = a_source.XPDB_Titel;
            XPDB_Geburtstag = a_source.XPDB_Geburtstag;
            XPDB_Firma = a_source.XPDB_Firma;
            XPDB_Abteilung = a_source.XPDB_Abteilung;
            XPDB_Kundennummer = a_source.XPDB_Kundennummer;
            XPDB_Position = a_source.XPDB_Position;
            XPDB_Straße = a_source.XPDB_Straße;
            XPDB_Plz = a_source.XPDB_Plz;
            XPDB_Ort = a_source.XPDB_Ort;
            XPDB_Bundesland = a_source.XPDB_Bundesland;
            XPDB_Land = a_source.XPDB_Land;
            XPDB_Straße_Privat = a_source.XPDB_Straße_Privat;
            XPDB_Plz_Privat = a_source.XPDB_Plz_Privat;
            XPDB_Ort_Privat = a_source.XPDB_Ort_Privat;
            XPDB_Bundesland_Privat = a_source.XPDB_Bundesland_Privat;
            XPDB_Land_Privat = a_source.XPDB_Land_Privat;
            XPDB_Rufnummer_Dienst = a_source.XPDB_Rufnummer_Dienst;
            XPDB_Rufnummer_Privat = a_source.XPDB_Rufnummer_Privat;
            XPDB_Rufnummer_Mobil = a_source.XPDB_Rufnummer_Mobil;
            XPDB_Rufnummer_Weitere_1 = a_source.XPDB_Rufnummer_Weitere_1;
            XPDB_Rufnummer_Weitere_2 = a_source.XPDB_Rufnummer_Weitere_2;
            XPDB_Fax = a_source.XPDB_Fax;
            XPDB_Fax_Privat = a_source.XPDB_Fax_Privat;
            XPDB_Fax_Weitere = a_source.XPDB_Fax_Weitere;
            XPDB_EMail = a_source.XPDB_EMail;
            XPDB_EMail_Privat = a_source.XPDB_EMail_Privat;
            XPDB_EMail_Weitere = a_source.XPDB_EMail_Weitere;
            XPDB_Web_Seite = a_source.XPDB_Web_Seite;
            XPDB_ID = a_source.XPDB_ID;
            XPDB_Konto = a_source.XPDB_Konto;
            XPDB_Privatkennz = a_source.XPDB_Privatkennz;
            XPDB_Benutzerdef_1 = a_source.XPDB_Benutzerdef_1;
            XPDB_Benutzerdef_2 = a_source.XPDB_Benutzerdef_2;
            XPDB_Benutzerdef_3 = a_source.XPDB_Benutzerdef_3;
            XPDB_Benutzerdef_4 = a_source.XPDB_Benutzerdef_4;
            XPDB_Letzter_Anruf = a_source.XPDB_Letzter_Anruf;
            XPDB_Geplanter_Anruf = a_source.XPDB_Geplanter_Anruf;
            XPDB_Anrufintervall = a_source.XPDB_Anrufintervall;
            XPDB_Notiz = a_source.XPDB_Notiz;
            XPDB_ID1 = a_source.XPDB_ID1;
            XPDB_ID2 = a_source.XPDB_ID2;
            XPDB_ID3 = a_source.XPDB_ID3;
            XPDB_ID4 = a_source.XPDB_ID4;
            XPDB_ID5 = a_source.XPDB_ID5;
            XPDB_Kategorie = a_source.XPDB_Kategorie;
            XPDB_Firma_2 = a_source.XPDB_Firma_2;
            XPDB_Res1 = a_source.XPDB_Res1;
            XPDB_Res2 = a_source.XPDB_Res2;
        }

        /// <summary>
        /// Only the constructors assign these three parts, so they are never replaced or null after
        /// construction; callers change their contents, not the references.
        /// </summary>
        public UMAddInSender Sender { get; private set; }
        public UMAddInCoverPage CoverPage { get; private set; }
        public UMAddInOtherFields OtherFields { get; private set; }

        /// <summary>
        /// All string properties have public setters, so the empty-string start is only a default;
        /// code reading them later must allow for null if callers assign it.
        /// </summary>
        public string XPDB_Name  { get; set; }
        public string XPDB_Vorname { get; set; }
        public string XPDB_Anrede { get; set; }
        public string XPDB_Titel  { get; set; }
        public string XPDB_Geburtstag { get; set; }
        public string XPDB_Firma  { get; set; }
        public string XPDB_Abteilung { get; set; }
        public string XPDB_Kundennummer { get; set; }
        public string XPDB_Position { get; set; }
        public string XPDB_Straße  { get; set; }
        public string XPDB_Plz  { get; set; }
        public string XPDB_Ort  { get; set; }
        public string XPDB_Bundesland { get; set; }
        public string XPDB_Land  { get; set; }
        public string XPDB_Straße_Privat { get; set; }
        public string XPDB_Plz_Privat { get; set; }
        public string XPDB_Ort_Privat { get; set; }
        public string XPDB_Bundesland_Privat { get; set; }
        public string XPDB_Land_Privat { get; set; }
        public string XPDB_Rufnummer_Dienst { get; set; }
        public string XPDB_Rufnummer_Privat { get; set; }
        public string XPDB_Rufnummer_Mobil { get; set; }
        public string XPDB_Rufnummer_Weitere_1 { get; set; }
        public string XPDB_Rufnummer_Weitere_2 { get; set; }
        public string XPDB_Fax { get; set; }
        public string XPDB_Fax_Privat { get; set; }
        public string XPDB_Fax_Weitere { get; set; }
        public string XPDB_EMail { get; set; }
        public string XPDB_EMail_Privat { get; set; }
        public string XPDB_EMail_Weitere { get; set; }
        public string XPDB_Web_Seite { get; set; }
        public string XPDB_ID { get; set; }
        public string XPDB_Konto { get; set; }
        public string XPDB_Privatkennz { get; set; }
        public string XPDB_Benutzerdef_1 { get; set; }
        public string XPDB_Benutzerdef_2 { get; set; }
        public string XPDB_Benutzerdef_3 { get; set; }
        public string XPDB_Benutzerdef_4 { get; set; }
        public string XPDB_Letzter_Anruf { get; set; }
        public string XPDB_Geplanter_Anruf { get; set; }
        public string XPDB_Anrufintervall { get; set; }
        public string XPDB_Notiz { get; set; }
        public string XPDB_ID1 { get; set; }
        public string XPDB_ID2 { get; set; }
        public string XPDB_ID3 { get; set; }
        public string XPDB_ID4 { get; set; }
        public string XPDB_ID5 { get; set; }
        public string XPDB_Kategorie { get; set; }
        public string XPDB_Firma_2 { get; set; }
        public string XPDB_Res1 { get; set; }
        public string XPDB_Res2 { get; set; }
    }
}
