/*
 * Shows the fax options form modally for a settings object and raises Out_ModifiedSettings with
 * the same settings and mail item unless the user cancels.
 */
using Microsoft.Office.Interop.Outlook;
using System;

namespace AddInOutlookApp.UM.MailItems.Fax.Settings
{
    internal class ShowFaxOptionsDlg
    {
        public event Action<UMClientSettings.FAXSettingsDelivery, MailItem> Out_ModifiedSettings;

        private void Fire_Out_ModifiedSettings(UMClientSettings.FAXSettingsDelivery a_settings, MailItem a_olMailItem)
        {
            if (Out_ModifiedSettings != null)
                Out_ModifiedSettings(a_settings, a_olMailItem);
        }

        public void In_Execute(UMClientSettings.FAXSettingsDelivery a_settings, MailItem a_olMailItem)
        {
            using (frmFaxOptions l_faxOptionsDlg = new frmFaxOptions(a_settings))
            {
                l_faxOptionsDlg.ShowDialog();

                // Closing the form with its close box also gives Cancel, so only OK or another
                // result fires the event.
                if (l_faxOptionsDlg.DialogResult == System.Windows.Forms.DialogResult.Cancel)
                    return;

                Fire_Out_ModifiedSettings(a_settings, a_olMailItem);
            }
        }
    }
}
