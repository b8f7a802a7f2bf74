using System;
using System.Linq;
using AddinOutlookApp;
using AddInOutlookApp.UM.Extensions;
using CALBEREL.Atlas;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.UM.MailItems
{
    /// <summary>
    /// Wrapper of an opened fax: the compose form region (adxFrmFax) reads its state, the send attaches the fax
    /// document of the form region.
    /// </summary>
    internal class MailItemWrapperFax : MailItemWrapperBase
    {
        private const string LogPrefix = "MailItemWrapperFax - ";

        public MailItemWrapperFax(Outlook.Inspector a_inspector, Outlook.MailItem a_item, MailItemWrappers a_container)
            : base(a_inspector, a_item, UMType.Fax, a_container)
        {
        }

        internal Fax.adxFrmFax Form => AddinModule.CurrentInstance.adxOlFrmColItem_fax.FormInstances.OfType<Fax.adxFrmFax>().FirstOrDefault(x => ReferenceEquals(x.InspectorObj, Inspector));

        /// <summary>
        /// Without cover page and attachment the send is cancelled; otherwise the fax document of the form region is attached.
        /// </summary>
        protected override void OnItemSend(ref bool a_cancel)
        {
            bool cancel = false;
            new Fax.CheckCoverPageAndAttachment().In_Execute(this, x => cancel = x);
            a_cancel = cancel;
            if (cancel)
                return;
            Form?.Try_SaveFile(x => Item.Add_Attachment(x));
            IsSent = true;
        }

        protected override void OnItemClose_CleanUp()
        {
            Form?.Clean_Up();
        }

        public void Try_Get_FaxCoverPageGuid(Action<ATGuid> out_guid)
        {
            Item.Get_Selected_CoverPage((x, y) => { if (x) out_guid(y); });
        }

        public void Init_Settings_Fax_Control()
        {
            Try_Get_FaxCoverPageGuid(x => { if (Form != null) Form.Fax_CoverPageGuid = x.ToString(); });
        }

        /// <summary>
        /// Shows the first fax document (TIFF/PDF) attached to the item in the form region.
        /// </summary>
        public void Show_Attachment_in_Inspector(Fax.adxFrmFax a_form)
        {
            Item.Iterate_Attachments((olAttachment, index) =>
            {
                if (!olAttachment.Is_Tiff() && !olAttachment.Is_PDF())
                    return true;
                olAttachment.Save_2_TempDirectory(x => a_form.Try_Assing_File_2_Fax_PreviewControl(x));
                return false;
            });
        }

        /// <summary>
        /// A forward keeps the received document as it is (no appending through the printer driver); a reply appends.
        /// </summary>
        public void Process_ReplyAndForward(Action out_disableAppend, Action out_enableAppend)
        {
            if (IsForward)
                out_disableAppend();
            else
                out_enableAppend();
        }

        /// <summary>
        /// Cover page fields from the first resolved recipient and the item.
        /// </summary>
        public void Get_RecipientData(ref string a_company, ref string a_fax, ref string a_firstName, ref string a_salutation,
                                      ref string a_surname, ref string a_body, ref string a_subject)
        {
            var contact = ResolvedAdr2UmAddInContact.Select(x => x.Value).FirstOrDefault();
            if (contact != null)
            {
                a_company = contact.XPDB_Firma ?? string.Empty;
                a_fax = contact.XPDB_Fax ?? string.Empty;
                a_firstName = contact.XPDB_Vorname ?? string.Empty;
                a_salutation = contact.XPDB_Anrede ?? string.Empty;
                a_surname = contact.XPDB_Name ?? string.Empty;
            }
            a_body = Item.Body ?? string.Empty;
            a_subject = Item.Subject ?? string.Empty;
        }
    }
}
