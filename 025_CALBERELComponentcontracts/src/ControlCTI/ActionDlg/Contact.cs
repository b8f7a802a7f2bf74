/*
 * Holds one contact's fields as flat strings for the contact part of an ActionDlgSearchResult. The
 * constructor sets each of the 50 properties to an empty string, so a freshly created contact has
 * no null field. Copying comes from Clonable.Clone, which creates a new Contact through this
 * constructor and then overwrites every public property with the source's value by reflection.
 */
using System;

namespace CALBEREL.Component.contracts.ControlCTI.ActionDlg
{
    /// <summary>
    /// The formatter-based serializers accept this type because the base Clonable is marked
    /// [Serializable] as well and every property is a string.
    /// </summary>
    [Serializable]
    public class Contact : Clonable
    {
          /// <summary>
          /// A new property needs its empty-string start added here, or it begins as null; Clone
          /// copies it either way, because it reads every public property.
          /// </summary>
          public Contact()
          {
              this.XPDB_Name = string.Empty;
              this.XPDB_Vorname = string.Empty;
              this.XPDB_Anrede = string.Empty;
              this.XPDB_Titel = string.Empty;
              this.XPDB_Geburtstag = string.Empty;
              this.XPDB_Firma = string.Empty;
              this.XPDB_Abteilung = string.Empty;
              this.XPDB_Kundennummer = string.Empty;
              this.XPDB_Position = string.Empty;
              this.XPDB_Straße = string.Empty;
              this.XPDB_Plz = string.Empty;
              this.XPDB_Ort = string.Empty;
              this.XPDB_Bundesland = string.Empty;
              this.XPDB_Land = string.Empty;
              this.XPDB_Straße_Privat = string.Empty;
              this.XPDB_Plz_Privat = string.Empty;
              this.XPDB_Ort_Privat = string.Empty;
              this.XPDB_Bundesland_Privat = string.Empty;
              this.XPDB_Land_Privat = string.Empty;
              this.XPDB_Rufnummer_Dienst = string.Empty;
              this.XPDB_Rufnummer_Privat = string.Empty;
              this.XPDB_Rufnummer_Mobil = string.Empty;
              this.XPDB_Rufnummer_Weitere_1 = string.Empty;
              this.XPDB_Rufnummer_Weitere_2 = string.Empty;
              this.XPDB_Fax = string.Empty;
              this.XPDB_Fax_Privat = string.Empty;
              this.XPDB_EMail = string.Empty;
              this.XPDB_EMail_Privat = string.Empty;
              this.XPDB_EMail_Weitere = string.Empty;
              this.XPDB_Web_Seite = string.Empty;
              this.XPDB_ID = string.Empty;
              this.XPDB_Konto = string.Empty;
              this.XPDB_Privatkennz = string.Empty;
              this.XPDB_Benutzerdef_1 = string.Empty;
              this.XPDB_Benutzerdef_2 = string.Empty;
              this.XPDB_Benutzerdef_3 = string.Empty;
              this.XPDB_Benutzerdef_4 = string.Empty;
              this.XPDB_Letzter_Anruf = string.Empty;
              this.XPDB_Geplanter_Anruf = string.Empty;
              this.XPDB_Anrufintervall = string.Empty;
              this.XPDB_Notiz = string.Empty;
              this.XPDB_ID1 = string.Empty;
              this.XPDB_ID2 = string.Empty;
              this.XPDB_ID3 = string.Empty;
              this.XPDB_ID4 = string.Empty;
              this.XPDB_ID5 = string.Empty;
              this.XPDB_Kategorie = string.Empty;
              this.XPDB_Firma_2 = string.Empty;
              this.XPDB_Res1 = string.Empty;
              this.XPDB_Res2 = string.Empty;
          }

          /// <summary>
          /// Clone finds properties by reflection rather than by a fixed list, so adding or
          /// renaming a property needs no change to the copy logic.
          /// </summary>
          public string XPDB_Name { get; set; }

          public string XPDB_Vorname { get; set; }

          public string XPDB_Anrede { get; set; }

          public string XPDB_Titel { get; set; }

          /// <summary>
          /// Like every property here this is a plain string; nothing in Contact parses or
          /// validates its content or format.
          /// </summary>
          public string XPDB_Geburtstag { get; set; }

          public string XPDB_Firma { get; set; }

          public string XPDB_Abteilung { get; set; }

          public string XPDB_Kundennummer { get; set; }

          public string XPDB_Position { get; set; }

          public string XPDB_Straße { get; set; }

          public string XPDB_Plz { get; set; }

          public string XPDB_Ort { get; set; }

          public string XPDB_Bundesland { get; set; }

          public string XPDB_Land { get; set; }

          /// <summary>
          /// The _Privat properties from here to XPDB_Land_Privat repeat the five fields
          /// XPDB_Straße to XPDB_Land as a second, separate set.
          /// </summary>
          public string XPDB_Straße_Privat { get; set; }

          public string XPDB_Plz_Privat { get; set; }

          public string XPDB_Ort_Privat { get; set; }

          public string XPDB_Bundesland_Privat { get; set; }

          public string XPDB_Land_Privat { get; set; }

          public string XPDB_Rufnummer_Dienst { get; set; }

          public string XPDB_Rufnummer_Privat { get; set; }

          public string XPDB_Rufnummer_Mobil { get; set; }

          /// <summary>
          /// Two numbered slots, _1 and _2, follow XPDB_Rufnummer_Dienst, _Privat and _Mobil; each
          /// is an independent string.
          /// </summary>
          public string XPDB_Rufnummer_Weitere_1 { get; set; }

          public string XPDB_Rufnummer_Weitere_2 { get; set; }

          public string XPDB_Fax { get; set; }

          public string XPDB_Fax_Privat { get; set; }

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

          /// <summary>
          /// XPDB_ID1 to XPDB_ID5 are five separate strings beside XPDB_ID; nothing here links them
          /// or checks them against one another.
          /// </summary>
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
