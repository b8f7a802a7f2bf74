/*
 * Builds a fax item from Outlook contacts. Each contact becomes one or more recipients that carry
 * a fax number or, if it has none, an SMTP e-mail address. Valid decides whether a contact takes
 * part. When the contact has more than one fax number, Valid asks the user in frmSelectNumber
 * which to use, adds the picks to m_preparedNumbers and queues their count in m_selectedCounts.
 * Count_Of_Recipients and Assign_Values_Specific later read both stores back by position. So after
 * Before_Iterate_OlContact_Items clears the state, these overrides must reach the contacts in the
 * same order.
 */
using System.Linq;
using CALBEREL.Component.contracts.XpSendDotNet;
using System;
using System.Collections.Generic;
using CALBEREL.Component.contracts;

namespace AddInOutlookApp.UM.UMItemBuilder
{
    using Outlook = Microsoft.Office.Interop.Outlook;

    internal class FaxItemBuilder : UmItemBuilderBase<FaxItem>
    {
        #region Fields
        /// <summary>
        /// Numbers chosen in the dialog, in contact order. m_counter is the next index that
        /// Assign_Values_Specific consumes. m_selectedCounts holds how many numbers each such
        /// contact checked. All are reset before each run.
        /// </summary>
        private readonly List<Number> m_preparedNumbers;
        private readonly Queue<int> m_selectedCounts;
        private int m_counter;
        #endregion

        #region LogPrefix

        /// <summary>
        /// Text that identifies this builder in its log output.
        /// </summary>
        protected override string LogPrefix { get { return "FaxItemBuilder - "; } }

        #endregion

        #region Constructor

        public FaxItemBuilder()
        {
          m_preparedNumbers = new List<Number>();
          m_selectedCounts = new Queue<int>();
          m_counter = 0;
        }

        #endregion

        #region Overrides of UmItemBuilderBase<FaxItem>

        protected override void Before_Iterate_OlContact_Items()
        {
            // Resets the state so that indices and queued counts from an earlier run can't mix
            // with this run's dialogs, because Assign_Values_Specific reads m_preparedNumbers from
            // index zero.
            m_counter = 0;
            m_preparedNumbers.Clear();
            m_selectedCounts.Clear();
        }

        /// <summary>
        /// Valid when any fax number or SMTP e-mail address is present. With several fax numbers the
        /// dialog is shown, and cancelling makes the contact invalid.
        /// </summary>
        protected override bool Valid(Outlook.ContactItem a_olContactItem)
        {
            // One non-empty fax field is enough. The e-mail check gets an empty callback because
            // only its true or false result matters here: whether slot 1, 2 or 3 holds an SMTP
            // address.
            bool valid = !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.BusinessFaxNumber)) ||
            !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.OtherFaxNumber)) ||
            !String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.HomeFaxNumber)) ||
            Try_Get_EMail(a_olContactItem, eMail => { });
            // A contact with neither a fax number nor an SMTP address is rejected before any
            // dialog is shown.
            if (!valid)
            {
                return valid;
            }

            // Only contacts with two or three fax numbers open the dialog. With exactly one,
            // nothing is queued, and the later overrides read that number directly.
            if (Has_Multiple_FaxNumbers(a_olContactItem) && !Try_Get_FaxNumbers_2_Use(a_olContactItem))
            {
                valid = false;
            }
            return valid;
        }

        private bool Has_Multiple_FaxNumbers(Outlook.ContactItem a_olContactItem)
        {
            return Count_Of_FaxNumbers(a_olContactItem) > 1;
        }

        private int Count_Of_FaxNumbers(Outlook.ContactItem a_olContactItem)
        {
            var counter = 0;
            // Each of the three fax fields adds one, so the result is 0 to 3; for example,
            // business and home set gives 2.
            counter += (!String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.BusinessFaxNumber))) ? 1 : 0;
            counter += (!String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.OtherFaxNumber))) ? 1 : 0;
            counter += (!String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.HomeFaxNumber))) ? 1 : 0;
            return counter;
        }

        private bool Try_Get_FaxNumbers_2_Use(Outlook.ContactItem a_olContactItem)
        {
            List<Number> numbers = new List<Number>();
            // Get_Available_FaxNumbers returns its list through the callback, which replaces this
            // empty one.
            Get_Available_FaxNumbers(a_olContactItem, x => { numbers = x; });
            
            // The dialog works on this same list and sets Selected on the chosen entries, which is
            // read back below.
            frmSelectNumber frm = new frmSelectNumber(Get_Name(a_olContactItem), numbers);
            if (System.Windows.Forms.DialogResult.Cancel == frm.ShowDialog())
            {
                // Cancelling marks the whole build as not succeeded, as well as rejecting this
                // contact.
                BuildSucceeded = false;
                return false;
            }

            // Keeps list order (business, other, home). For example, checking other and home
            // appends those two numbers and queues 2.
            List<Number> selected = numbers.Where(nmb => nmb.Selected).ToList();
            m_preparedNumbers.AddRange(selected);
            // Queues one count per dialog shown; Count_Of_Recipients dequeues it for the same
            // contact.
            m_selectedCounts.Enqueue(selected.Count);
            return true;
        }

        private void Get_Available_FaxNumbers(Outlook.ContactItem a_olContactItem, Action<List<Number>> out_Numbers)
        {
            List<Number> numbers = new List<Number>();
            // The order of these checks sets the order of the dialog's lines and of
            // m_preparedNumbers.
            if (!String.IsNullOrEmpty(a_olContactItem.BusinessFaxNumber))
            {
                numbers.Add(new Number(a_olContactItem.BusinessFaxNumber, NumberType.Business));
            }

            if (!String.IsNullOrEmpty(a_olContactItem.OtherFaxNumber))
            {
                numbers.Add(new Number(a_olContactItem.OtherFaxNumber, NumberType.Other));
            }

            if (!String.IsNullOrEmpty(a_olContactItem.HomeFaxNumber))
            {
                numbers.Add(new Number(a_olContactItem.HomeFaxNumber, NumberType.Home));
            }
            out_Numbers(numbers);
        }

        private static string Get_Name(Outlook.ContactItem a_olContactItem)
        {
            // Gives "First Last" only when both names are set; otherwise it gives LastName alone,
            // even when only FirstName is filled.
            return (!String.IsNullOrEmpty(a_olContactItem.FirstName) && !String.IsNullOrEmpty(a_olContactItem.LastName))
                   ? a_olContactItem.FirstName + " " + a_olContactItem.LastName
                   : a_olContactItem.LastName;
        }

        /// <summary>
        /// A contact without any fax number still counts as one recipient, reached by e-mail. With
        /// several fax numbers this returns how many the user checked.
        /// </summary>
        protected override int Count_Of_Recipients(Outlook.ContactItem a_olContactItem)
        {
            // Such a contact passed Valid only through its SMTP address.
            if (Has_Not_Any_FaxNumber(a_olContactItem))
            {
                return 1;
            }
            // Dequeue needs Valid to have shown the dialog for this contact earlier, with contacts
            // counted in that same order; on an empty queue Dequeue throws
            // InvalidOperationException. With a single fax number, Count_Of_FaxNumbers gives 1.
            return Has_Multiple_FaxNumbers(a_olContactItem) ? m_selectedCounts.Dequeue() : Count_Of_FaxNumbers(a_olContactItem);
        }

        private bool Has_Not_Any_FaxNumber(Outlook.ContactItem a_olContactItem)
        {
            return String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.BusinessFaxNumber)) &&
                   String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.OtherFaxNumber)) &&
                   String.IsNullOrEmpty(Get_Value_Save(a_olContactItem.HomeFaxNumber));
        }

        protected override void Assign_Values_Specific(Outlook.ContactItem a_olContactItem,
            XsDnRecipient a_recipient)
        {
            // Each call for a multi-number contact uses up the next prepared number. With 2
            // numbers selected, this branch runs for two recipients and m_counter rises by 2, so
            // the index stays in range only while calls match the queued counts.
            if (Has_Multiple_FaxNumbers(a_olContactItem))
            {
                Try_Get_Prepared_PhoneNumber(a_olContactItem, m_preparedNumbers[m_counter].Value,
                    nmb =>
                    {
                        a_recipient.Number = nmb;
                        a_recipient.RecipientType = XsDnRecipientType.To;
                    });

                m_counter++;
                return;
            }

            // Single fax number: the first of business, home and other that
            // Try_Get_Prepared_PhoneNumber accepts becomes the To number.
            if (Try_Get_FaxNumber(a_olContactItem, nmb =>
            {
                a_recipient.Number = nmb;
                a_recipient.RecipientType = XsDnRecipientType.To;
            }))
            {
                return;
            }

            // No usable fax number, so the first SMTP address is added as a Cc recipient instead.
            Try_Get_EMail(a_olContactItem, eMail =>
            {
                a_recipient.EMail = eMail;
                a_recipient.RecipientType = XsDnRecipientType.Cc;
            });
        }

        private bool Try_Get_FaxNumber(Outlook.ContactItem a_olContactItem, Action<string> out_number)
        {
            // Stops at the first field the preparation accepts, checking in the order business,
            // home, other.
            return Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.BusinessFaxNumber, out_number) ||
                   Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.HomeFaxNumber, out_number) ||
                   Try_Get_Prepared_PhoneNumber(a_olContactItem, a_olContactItem.OtherFaxNumber, out_number);
        }

        private bool Try_Get_EMail(Outlook.ContactItem a_olContactItem, Action<string> out_eMail)
        {
            // Checks e-mail slots 1 to 3 in order and stops at the first SMTP one. A slot whose
            // type isn't SMTP, such as an Exchange "EX" entry, is skipped.
            if (Try_Get_EMail(a_olContactItem.Email1Address, a_olContactItem.Email1AddressType, out_eMail))
            {
                return true;
            }

            if (Try_Get_EMail(a_olContactItem.Email2Address, a_olContactItem.Email2AddressType, out_eMail))
            {
                return true;
            }

            return Try_Get_EMail(a_olContactItem.Email3Address, a_olContactItem.Email3AddressType, out_eMail);
        }

        private bool Try_Get_EMail(string a_eMail, string a_addressType, Action<string> out_eMail)
        {
            var returnValue = false;
            // Get_Value_Save runs before the emptiness check, so the callback only ever receives
            // its result.
            string smtpMail = Get_Value_Save(a_eMail);
            if (String.IsNullOrEmpty(smtpMail))
            {
                return returnValue;
            }

            if (Is_Smtp(a_addressType))
            {
                out_eMail(smtpMail);
                returnValue = true;
            }
            return returnValue;
        }

        private static bool Is_Smtp(string addressType)
        {
            // Case-insensitive, so "SMTP" and "smtp" both match; a null type gives false.
            return String.Equals(addressType, "smtp", StringComparison.OrdinalIgnoreCase);
        }

        protected override void Assign_Recipients(List<XsDnRecipient> a_recipients)
        {
            // Adds all built recipients to the fax item in list order.
            m_item.Recipients.AddRange(a_recipients);
        }

        protected override string Domain
        {
            // Read from the current add-in instance's user settings each time it is accessed.
            get { return AddinOutlookApp.AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain; }
        }

        #endregion
    }
}
