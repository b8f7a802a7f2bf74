using AddInOutlookApp.UM.MailItems.Fax.Settings;
using AddInOutlookApp.UM.UMClientSettings;

namespace AddInOutlookApp.UM.MailItems.Fax
{
    /// <summary>
    /// Fax options button: shows the options dialog with the send time and cover page of the fax form region and
    /// writes the chosen ones back.
    /// </summary>
    internal class GetFaxSettingsFromOlForm
    {
        public void In_Execute(MailItemWrapperFax a_wrapper)
        {
            var form = a_wrapper.Form;
            var settings = new FAXSettingsDelivery();
            if (form != null)
                settings.DeliveryType = FaxTransmissionDateTimeConverter.To_FAXSettingsDeliveryTypes(form.Fax_TransmissionDateTime);
            a_wrapper.Try_Get_FaxCoverPageGuid(x => settings.CoverPageGuid = x);

            var dlg = new ShowFaxOptionsDlg();
            dlg.Out_ModifiedSettings += (x, y) =>
            {
                if (form == null)
                    return;
                form.Fax_TransmissionDateTime = FaxTransmissionDateTimeConverter.To_FaxTransmissionDateTime(x.DeliveryType, x.Time2Deliver);
                form.Fax_CoverPageGuid = x.CoverPageGuid.ToString();
            };
            dlg.In_Execute(settings, a_wrapper.Item);
        }
    }
}
