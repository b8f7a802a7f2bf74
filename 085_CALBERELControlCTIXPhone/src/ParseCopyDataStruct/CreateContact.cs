/*
 * Builds a Contact record from one of two inputs. The VDCContact overload copies directory fields
 * into a new Contact and returns it without raising any event. The dictionary overload fills
 * properties key by key through the GetValue extension, then publishes the result through
 * Out_Contact instead of returning it. The dictionary path can also set properties, such as the
 * private address fields, that the VDCContact path never touches.
 */
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;

using CALBEREL.Component.contracts.ControlCTI.ActionDlg;

namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    class CreateContact
    {
       /// <summary>
       /// Only the dictionary overload raises this event, once per call. It is invoked directly, so
       /// a handler must be attached first or that call throws a NullReferenceException.
       /// </summary>
       public event Action<Contact> Out_Contact;
        /// <summary>
        /// A null source member short-circuits the rest of its ?. chain, and ?? then stores an
        /// empty string, so absent directory fields become empty text rather than null.
        /// </summary>
        public Contact In_Execute(VDCContact a_vdcContact)
		{
			// Only the fax and mobile numbers have "tel:" removed, so "tel:0123" becomes "0123";
			// the other phone numbers and the second fax keep it. Replace is case-sensitive and
			// removes every occurrence, not only a leading one.
			Contact loContact = new Contact()
			{
				XPDB_Abteilung = a_vdcContact.Department?.GetValueOrDefault() ?? "", // Department
				XPDB_Anrede = a_vdcContact.Salutation?.GetValueOrDefault() ?? "", // Salutation
				XPDB_EMail = a_vdcContact.EMail1?.GetValueOrDefault().ToString() ?? "", // EMail1
				XPDB_EMail_Privat = a_vdcContact.EMail2?.GetValueOrDefault().ToString() ?? "", // EMail2
				XPDB_EMail_Weitere = a_vdcContact.EMail3?.GetValueOrDefault().ToString() ?? "", // EMail3
				XPDB_Fax = a_vdcContact.CnoFax?.GetValueOrDefault().ToString().Replace("tel:", "") ?? "", // FaxNumber
				XPDB_Fax_Privat = a_vdcContact.CnoFax2?.GetValueOrDefault().ToString() ?? "", // FaxNumber2
				XPDB_Firma = a_vdcContact.Company?.GetValueOrDefault() ?? "", // Company
				XPDB_Geburtstag = a_vdcContact.Birthday?.GetValueOrDefault().ToString() ?? "", // Birthday
				XPDB_Land = a_vdcContact.Country?.GetValueOrDefault() ?? "", // Country
				XPDB_Name = a_vdcContact.Name?.GetValueOrDefault() ?? "", // Name
				XPDB_Notiz = a_vdcContact.Note?.GetValueOrDefault() ?? "", // Note
				XPDB_Ort = a_vdcContact.City?.GetValueOrDefault() ?? "", // City
				XPDB_Plz = a_vdcContact.PostalCode?.GetValueOrDefault() ?? "", // PostalCode
				XPDB_Position = a_vdcContact.Position?.GetValueOrDefault() ?? "", // Position
				XPDB_Rufnummer_Dienst = a_vdcContact.CnoCompany?.GetValueOrDefault().ToString() ?? "", // TelCompany
				XPDB_Rufnummer_Mobil = a_vdcContact.CnoMobile?.GetValueOrDefault().ToString().Replace("tel:", "") ?? "", // TelMobile
				XPDB_Rufnummer_Privat = a_vdcContact.CnoPrivate?.GetValueOrDefault().ToString() ?? "", // TelPrivate
				XPDB_Rufnummer_Weitere_1 = a_vdcContact.CnoOther?.GetValueOrDefault().ToString() ?? "", // TelOther
				XPDB_Rufnummer_Weitere_2 = a_vdcContact.CnoOther2?.GetValueOrDefault().ToString() ?? "", // TelOther2
				XPDB_Straße = a_vdcContact.Street?.GetValueOrDefault() ?? "", // Street
				XPDB_Titel = a_vdcContact.Title?.GetValueOrDefault() ?? "", // Title
				XPDB_Vorname = a_vdcContact.FirstName?.GetValueOrDefault() ?? "", // FirstName
				XPDB_Web_Seite = a_vdcContact.Web?.GetValueOrDefault() ?? "", // Web
			};
			return loContact;
        }


        /// <summary>
        /// A code missing from the map leaves its property as a new Contact has it, and keys not
        /// listed below are ignored. Values are assigned as given, with no "tel:" stripping and no
        /// null-to-empty substitution.
        /// </summary>
        public void In_Execute(IDictionary<int, string> a_data)
			{
			Contact cnt = new Contact();
			// Codes 1 through 50 each appear once and each sets a different property, so the order
			// of these calls does not change the result.
			a_data.GetValue(7, x => { cnt.XPDB_Abteilung = x; });
			a_data.GetValue(3, x => { cnt.XPDB_Anrede = x; });
			a_data.GetValue(40, x => { cnt.XPDB_Anrufintervall = x; });
			a_data.GetValue(34, x => { cnt.XPDB_Benutzerdef_1 = x; });
			a_data.GetValue(35, x => { cnt.XPDB_Benutzerdef_2 = x; });
			a_data.GetValue(36, x => { cnt.XPDB_Benutzerdef_3 = x; });
			a_data.GetValue(37, x => { cnt.XPDB_Benutzerdef_4 = x; });
			a_data.GetValue(13, x => { cnt.XPDB_Bundesland = x; });
			a_data.GetValue(18, x => { cnt.XPDB_Bundesland_Privat = x; });
			a_data.GetValue(27, x => { cnt.XPDB_EMail = x; });
			a_data.GetValue(28, x => { cnt.XPDB_EMail_Privat = x; });
			a_data.GetValue(29, x => { cnt.XPDB_EMail_Weitere = x; });
			a_data.GetValue(25, x => { cnt.XPDB_Fax = x; });
			a_data.GetValue(26, x => { cnt.XPDB_Fax_Privat = x; });
			a_data.GetValue(6, x => { cnt.XPDB_Firma = x; });
			a_data.GetValue(48, x => { cnt.XPDB_Firma_2 = x; });
			a_data.GetValue(5, x => { cnt.XPDB_Geburtstag = x; });
			a_data.GetValue(39, x => { cnt.XPDB_Geplanter_Anruf = x; });
			a_data.GetValue(31, x => { cnt.XPDB_ID = x; });
			a_data.GetValue(42, x => { cnt.XPDB_ID1 = x; });
			a_data.GetValue(43, x => { cnt.XPDB_ID2 = x; });
			a_data.GetValue(44, x => { cnt.XPDB_ID3 = x; });
			a_data.GetValue(45, x => { cnt.XPDB_ID4 = x; });
			a_data.GetValue(46, x => { cnt.XPDB_ID5 = x; });
			a_data.GetValue(47, x => { cnt.XPDB_Kategorie = x; });
			a_data.GetValue(32, x => { cnt.XPDB_Konto = x; });
			a_data.GetValue(8, x => { cnt.XPDB_Kundennummer = x; });
			a_data.GetValue(14, x => { cnt.XPDB_Land = x; });
			a_data.GetValue(19, x => { cnt.XPDB_Land_Privat = x; });
			a_data.GetValue(38, x => { cnt.XPDB_Letzter_Anruf = x; });
			a_data.GetValue(1, x => { cnt.XPDB_Name = x; });
			a_data.GetValue(41, x => { cnt.XPDB_Notiz = x; });
			a_data.GetValue(12, x => { cnt.XPDB_Ort = x; });
			a_data.GetValue(17, x => { cnt.XPDB_Ort_Privat = x; });
			a_data.GetValue(11, x => { cnt.XPDB_Plz = x; });
			a_data.GetValue(16, x => { cnt.XPDB_Plz_Privat = x; });
			a_data.GetValue(9, x => { cnt.XPDB_Position = x; });
			a_data.GetValue(33, x => { cnt.XPDB_Privatkennz = x; });
			a_data.GetValue(49, x => { cnt.XPDB_Res1 = x; });
			a_data.GetValue(50, x => { cnt.XPDB_Res2 = x; });
			a_data.GetValue(20, x => { cnt.XPDB_Rufnummer_Dienst = x; });
			a_data.GetValue(22, x => { cnt.XPDB_Rufnummer_Mobil = x; });
			a_data.GetValue(21, x => { cnt.XPDB_Rufnummer_Privat = x; });
			a_data.GetValue(23, x => { cnt.XPDB_Rufnummer_Weitere_1 = x; });
			a_data.GetValue(24, x => { cnt.XPDB_Rufnummer_Weitere_2 = x; });
			a_data.GetValue(10, x => { cnt.XPDB_Straße = x; });
			a_data.GetValue(15, x => { cnt.XPDB_Straße_Privat = x; });
			a_data.GetValue(4, x => { cnt.XPDB_Titel = x; });
			a_data.GetValue(2, x => { cnt.XPDB_Vorname = x; });
			a_data.GetValue(30, x => { cnt.XPDB_Web_Seite = x; });
			Out_Contact(cnt);
		}


	}
}
