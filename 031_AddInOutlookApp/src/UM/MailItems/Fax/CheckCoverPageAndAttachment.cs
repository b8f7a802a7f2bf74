/*
 * Decides whether a fax mail item lacks both a cover page and an attachment. The fax format
 * setting picks where the cover page comes from: the wrapper plus an open fax form in client mode,
 * or the item's selected cover page otherwise. The verdict goes to the caller through the cancel
 * callback.
 */
using System;
using System.Windows.Forms;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas;
using Microsoft.Office.Interop.Outlook;
using AddInOutlookApp.UM.Extensions;

namespace AddInOutlookApp.UM.MailItems.Fax
{
    internal class CheckCoverPageAndAttachment
    {
        #region Methods

        public void In_Execute(MailItemWrapperFax a_wrp, Action<bool> a_outCancel)
        {
            bool cvrPageSelected = false;

            ATGuid cvrPageGuid = ATGuid.EmptyGuid();

            bool badFaxSetup = false;

            // Case-sensitive comparison; any other value, null included, takes the Outlook branch.
            if (AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxFormat == "Client")
            {
                // -- fax via xp client

                a_wrp.Try_Get_FaxCoverPageGuid(a_x => { cvrPageGuid = a_x; });

                var fxm = AddinModule.CurrentInstance.UmModule.Get_Form_Inspector_Fax(((_MailItem)a_wrp.Item).EntryID);
                // If no fax form is found for the item, the setup is not flagged.
                if (cvrPageGuid.IsEmptyGuid == true && a_wrp.Item.Has_No_Attachments() == true && fxm != null && fxm.Fax_IsEmpty == true)
                {
                    badFaxSetup = true;
                }
            }
            else
            {
                // -- fax via outlook

                a_wrp.Item.Get_Selected_CoverPage((a_x, a_y) =>
                {
                    cvrPageSelected = a_x;
                    cvrPageGuid = a_y;
                });

                if (Has_No_Attachments(a_wrp.Item) && !cvrPageSelected)
                {
                    badFaxSetup = true;
                }
            }

            if (badFaxSetup)
            {
                System.Windows.Forms.MessageBox.Show(ResX.MsgBox_Info_FaxCoverPage_and_Attachment_required,
                    ResX.MsgBox_Caption_XPhoneUM);
            }


            // Invoked on every path; true only after the message has been shown.
            a_outCancel(badFaxSetup);
        }

        private static bool Has_No_Attachments(MailItem a_olMailItem)
        {
            Attachments attchms = null;
            try
            {
                attchms = ((_MailItem)a_olMailItem).Attachments;  // Cast
                return attchms.Count == 0;
            }
            finally
            {
                // Runs after the count is read, so the COM reference is released on success and on
                // exception.
                ReleaseComObjectSafe.Execute(attchms);
            }
        }
        #endregion
    }
}
