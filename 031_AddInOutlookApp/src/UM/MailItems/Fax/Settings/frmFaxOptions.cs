/*
 * Builds the fax options dialog entirely in code and binds it to one FAXSettingsDelivery object.
 * The constructor copies the settings into the controls, and only the OK click copies the controls
 * back into that same object, so Cancel or closing the window leaves the settings untouched.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using AddinOutlookApp;
using AddInOutlookApp.UM.UMClientSettings;

namespace AddInOutlookApp.UM.MailItems.Fax.Settings
{
    /// <summary>
    /// Fax options dialog: delivery type, send time and cover page; OK writes them into the given settings.
    /// </summary>
    internal class frmFaxOptions : Form
    {
        private readonly ComboBox m_cmbDeliveryType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly DateTimePicker m_dtpTime2Deliver = new DateTimePicker { Format = DateTimePickerFormat.Custom, CustomFormat = "g", Dock = DockStyle.Top };
        private readonly ComboBox m_cmbCoverPage = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top, DisplayMember = "Name" };

        public frmFaxOptions(FAXSettingsDelivery a_settings)
        {
            m_cmbDeliveryType.Items.AddRange(Enum.GetNames(typeof(FAXSettingsDelivery.DeliveryTypes)));
            m_cmbDeliveryType.SelectedItem = a_settings.DeliveryType;
            // DateTimePicker rejects values below its MinimumDateTime, so an unset time such as
            // DateTime.MinValue is shown as the current time instead.
            m_dtpTime2Deliver.Value = a_settings.Time2Deliver < DateTimePicker.MinimumDateTime ? DateTime.Now : a_settings.Time2Deliver;
            var coverPages = AddinModule.CurrentInstance.UserUMSettings?.FaxCoverPages?.ToArray() ?? new CALBEREL.Component.contracts.GetUMSettings.FAXCoverPage[0];
            m_cmbCoverPage.Items.AddRange(coverPages);
            // When no cover page matches the stored Guid, FirstOrDefault gives null and the list
            // starts with no selection.
            m_cmbCoverPage.SelectedItem = coverPages.FirstOrDefault(x => x.Guid == a_settings.CoverPageGuid);

            var btnOk = new Button { Text = ResX.Frm_Btn_OK, DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            var btnCancel = new Button { Text = ResX.Frm_Btn_Cancel, DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom };
            btnOk.Click += (s, e) =>
            {
                // If no delivery type is selected, the previous value is kept. The cover page Guid
                // below is likewise overwritten only when a cover page is selected.
                a_settings.DeliveryType = (string)m_cmbDeliveryType.SelectedItem ?? a_settings.DeliveryType;
                a_settings.Time2Deliver = m_dtpTime2Deliver.Value;
                if (m_cmbCoverPage.SelectedItem is CALBEREL.Component.contracts.GetUMSettings.FAXCoverPage coverPage)
                    a_settings.CoverPageGuid = coverPage.Guid;
            };
            // Docking is applied from the last control added to the first. The window therefore
            // shows delivery type, time and cover page from the top, with Cancel above OK at the
            // bottom.
            Controls.AddRange(new Control[] { m_cmbCoverPage, m_dtpTime2Deliver, m_cmbDeliveryType, btnCancel, btnOk });
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Height = 200;
        }
    }
}
