/*
 * Fills a CoverPage from whichever of the integer keys 400 to 403 the map contains, then raises
 * Out_CoverPage with it, so a handler must be attached before In_Execute is called.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Component.contracts.ControlCTI.ActionDlg;

namespace CALBEREL.ControlCTI.XPhone.ParseCopyDataStruct
{
    class CreateCoverPage
    {
        public event Action<CoverPage> Out_CoverPage;
        public void In_Execute(IDictionary<int, string> a_data)
        {
            CoverPage cvp = new CoverPage();
            a_data.GetValue(400, x => { cvp.XPCP_Betreff = x; });
            a_data.GetValue(403, x => { cvp.XPCP_Datum = x; });
            a_data.GetValue(401, x => { cvp.XPCP_Nachricht = x; });
            a_data.GetValue(402, x => { cvp.XPCP_Seiten = x; });
            Out_CoverPage(cvp);
        }
    }
}
