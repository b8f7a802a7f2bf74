/*
 * Builds OtherFields from one of two sources. The VDCContact overload sets only the fax and SMS
 * targets, stripping "tel:" from the contact's fax and mobile numbers and using an empty string
 * when a member is null; it returns the result without raising Out_Fields. The dictionary overload
 * copies whichever of keys 300 to 311, 323, 325 and 605 are present, then raises Out_Fields, which
 * must have a subscriber.
 */
using CALBEREL.Atlas.VDir.Contacts;
using System;
using System.Collections.Generic;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;

namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    class CreateOtherFields
    { 
         public event Action<OtherFields> Out_Fields;
        public OtherFields In_Execute(VDCContact a_vdcContact)
			{
			OtherFields loFields = new OtherFields()
			{
				XPSEL_Fax = a_vdcContact.CnoFax?.GetValueOrDefault().ToString().Replace("tel:", "") ?? "", // Fax
				XPSEL_SMS = a_vdcContact.CnoMobile?.GetValueOrDefault().ToString().Replace("tel:", "") ?? "", // Mobile
			};
			return loFields;
		}


			/// <summary>
			/// Unlike the contact overload, values taken from the map keep any "tel:" text and may
			/// stay null.
			/// </summary>
			public void In_Execute(IDictionary<int, string> a_data)
			{
			OtherFields flds = new OtherFields();
			a_data.GetValue(325, x => { flds.XP_BookID = x; });
			a_data.GetValue(303, x => { flds.XPAUTO_Grußformel = x; });
			a_data.GetValue(302, x => { flds.XPAUTO_Name = x; });
			a_data.GetValue(304, x => { flds.XPAUTO_NameAnschrift1 = x; });
			a_data.GetValue(305, x => { flds.XPAUTO_NameAnschrift2 = x; });
			a_data.GetValue(306, x => { flds.XPAUTO_NameAnschrift3 = x; });
			a_data.GetValue(307, x => { flds.XPAUTO_NameAnschrift4 = x; });
			a_data.GetValue(308, x => { flds.XPAUTO_NameAnschrift5 = x; });
			a_data.GetValue(309, x => { flds.XPAUTO_NameAnschrift6 = x; });
			a_data.GetValue(310, x => { flds.XPAUTO_NameAnschrift7 = x; });
			a_data.GetValue(311, x => { flds.XPAUTO_NameAnschrift8 = x; });
			a_data.GetValue(301, x => { flds.XPSEL_Adreßart = x; });
			a_data.GetValue(300, x => { flds.XPSEL_Fax = x; });
			a_data.GetValue(605, x => { flds.XPSEL_Manual = x; });
			a_data.GetValue(323, x => { flds.XPSEL_SMS = x; });
			Out_Fields(flds);
		}
	}
}
