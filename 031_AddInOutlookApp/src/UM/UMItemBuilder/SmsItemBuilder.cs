/*
 * Builds an SMS item from Outlook contacts, giving each contact exactly one To recipient with a
 * phone number. Valid accepts a contact when any of five telephone fields has a value, and
 * Count_Of_Recipients fixes one recipient per contact. Assign_Values_Specific picks the number by
 * a fixed priority. The file also holds NumberType, the fax field kinds used by Number and the fax
 * selection dialog.
 */
using System;
using System.Collections.Generic;
using CALBEREL.Component.contracts.XpSendDotNet;

namespace AddInOutlookApp.UM.UMItemBuilder
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    internal class SmsItemBuilder : UmItemBuilderBase<SmsItem>
    {
        #region LogPrefix

        protected override string LogPrefix { get { return "SmsItemBuilder - "; } }

        #endregion

        #region Overrides of UmItemBuilderBase<SmsItem>

        protected override bool Valid(Outlook.ContactItem a_olContactItem)
        {
            // Accepts business, home, mobile, callback or car numbers; fax fields play no part
            // here.
            return !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.BusinessTelephoneNumber)) ||
                   !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.HomeTelephoneNumber)) ||
                   !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.MobileTelephoneNumber)) ||
                   !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.CallbackTelephoneNumber)) ||
                   !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.CarTelephoneNumber));
        }

        protected override int Count_Of_Recipients(Outlook.ContactItem a_olContactItem)
        {
            return 1;
        }

        protected override void Assign_Values_Specific(Outlook.ContactItem a_olContactItem,
            XsDnRecipient a_recipient)
        {
            // RecipientType is set even when no field yields a number, and in that case Number is
            // not assigned here.
            Get_PhoneNumber(a_olContactItem, x => { a_recipient.Number = x; });
            a_recipient.RecipientType = XsDnRecipientType.To;
        }

        private void Get_PhoneNumber(Outlook.ContactItem a_olContactItem, Action<string> out_Number)
        {
            // Priority is mobile, business, home, callback, car; for example, a contact with
            // business and mobile numbers gets the mobile one. A field is passed over when
            // Try_Get_Prepared_PhoneNumber returns false for it.
            if (Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.MobileTelephoneNumber, out_Number))
            {
                return;
            }

            if (Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.BusinessTelephoneNumber, out_Number))
            {
                return;
            }

            if (Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.HomeTelephoneNumber, out_Number))
            {
                return;
            }

            if (Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.CallbackTelephoneNumber, out_Number))
            {
                return;
            }

            Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.CarTelephoneNumber, out_Number);
        }

        protected override void Assign_Recipients(List<XsDnRecipient> a_recipients)
        {
            m_item.Recipients.AddRange(a_recipients);
        }

        protected override string Domain
        {
            get { return AddinOutlookApp.AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain; }
        }

        #endregion
    }

    #region Number

    /// <summary>
    /// Number.ToString prints the member name, as in "Business - 0123", and the dialog uses that
    /// text to match checked lines back to their numbers.
    /// </summary>
    internal enum NumberType
    {
        Business,
        Home,
        Other
    }

    #endregion
}
