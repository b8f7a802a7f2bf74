/*
 * Fills a Sender from whichever of the integer keys 500 to 508 the map contains, leaving absent
 * ones at their defaults, and raises Out_Sender with it. Nothing is returned, so a handler must be
 * attached first.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;


namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    class CreateSender
    {
        public event Action<Sender> Out_Sender;
        public void In_Execute(IDictionary<int, string> a_data)
			{
			Sender snd = new Sender();
			a_data.GetValue(503, x => { snd.XPABS_Abteilung = x; });
			a_data.GetValue(508, x => { snd.XPABS_Email = x; });
			a_data.GetValue(505, x => { snd.XPABS_Fax = x; });
			a_data.GetValue(502, x => { snd.XPABS_Firma = x; });
			a_data.GetValue(500, x => { snd.XPABS_FirstName = x; });
			a_data.GetValue(501, x => { snd.XPABS_Name = x; });
			a_data.GetValue(507, x => { snd.XPABS_Position = x; });
			a_data.GetValue(506, x => { snd.XPABS_Tel = x; });
			a_data.GetValue(504, x => { snd.XPABS_Titel = x; });
			Out_Sender(snd);
		}
	}
}
