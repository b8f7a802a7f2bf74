/*
 * Rewrites the recipients of an Outlook mail for a fax or SMS send. It saves the item, removes
 * recipients that do not belong to the chosen channel, then adds one recipient per usable number
 * of each contact and appends the contacts' plain e-mail addresses to CC. Deleting runs before
 * adding, so the newly added To recipients are never removed again. The helpers return their
 * results through callbacks, and the COM objects they fetch are passed to ReleaseComObjectSafe.
 * Failures are reported through the Out_Log_Error event and are not thrown to the caller.
 */
using AddInOutlookApp.UM.Extensions;
using AddInOutlookApp.UM.MailItems;
using AddInOutlookApp.UM.UMAddInContactData;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    #region AssignUMAddInContact2MailItem

    internal class AssignUMAddInContact2MailItem
    {
        private const string LogPrefix = "AssignUMAddInContact2MailItem -";
        /// <summary>
        /// Receives error texts that begin with LogPrefix; with no subscriber the message is
        /// dropped, because the Fire_ helpers invoke the event only when it is non-null.
        /// </summary>
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        private void Fire_Out_Log_Error(string a_msg)
            => this.Out_Log_Error?.Invoke(a_msg);
        private void Fire_Out_Log_Debug(string a_msg)
            => this.Out_Log_Debug?.Invoke(a_msg);

        /// <summary>
        /// Any exception from saving, deleting or adding is caught and logged, so the caller cannot
        /// tell success from failure. The mail may then be left with recipients already deleted and
        /// none added.
        /// </summary>
        public void In_Execute(MailItemWrapperBase a_mailItemWrp, IEnumerable<UMAddInContact> a_umAddInContacts, UMType a_umType)
        {
            Inspector olInspector = default;

            try
            {
                // Saves the item before its Recipients collection is read; an exception here skips
                // both deleting and adding.
                Guarantee_That_Recipients_Are_Available(a_mailItemWrp);

                // The callback receives the live collection and a 1-based index; deleting inside
                // it works because the scan runs from the last index downward.
                Get_Recipients_2_Delete(a_mailItemWrp.Item, a_umType, (olRecipients, index) => 
                {
                    Fire_Out_Log_Debug($"{LogPrefix}Delete Recipient.Adress '{olRecipients[index].Address}'");
                    olRecipients[index].Delete();
                });

                Get_Addresses(a_umAddInContacts, a_umType, (adr, umCnt) => 
                {
                    Fire_Out_Log_Debug($"{LogPrefix}Add Recipient: '{adr}'");

                    Recipients olRecipients = default;
                    Recipient olRecipient = default;

                    try
                    {
                        // A new Recipients reference is fetched for each address and released in
                        // the finally block, so no reference outlives one address.
                        olRecipients = a_mailItemWrp.Item.Recipients;

                        olRecipient = olRecipients.Add(adr);
                    }
                    finally
                    {
                        ReleaseComObjectSafe.Execute(olRecipients, olRecipient);
                    }

                    // Only reached when Recipients.Add did not throw; the wrapper then records the
                    // address together with the contact it came from.
                    a_mailItemWrp.Add_Recipient(adr, umCnt);
                },
                eMail =>
                {
                    // Joins addresses with ';': an empty CC plus "a" gives "a", then adding "b"
                    // gives "a;b".
                    a_mailItemWrp.Item.CC = string.IsNullOrEmpty(a_mailItemWrp.Item.CC) ? eMail : a_mailItemWrp.Item.CC + ";" + eMail;
                });
            }
            catch (System.Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olInspector);
            }
        }
        private static void Guarantee_That_Recipients_Are_Available(MailItemWrapperBase a_wrp)
            => a_wrp.Item.Save();
        /// <summary>
        /// Walks the recipients from Count down to 1 because Outlook collections are 1-based, and
        /// deleting index i only shifts entries above i, which were already visited. Errors are
        /// logged here and not rethrown, so In_Execute still goes on to add recipients.
        /// </summary>
        private void Get_Recipients_2_Delete(MailItem a_olMailItem, UMType a_umType, Action<Recipients, int> out_recipients_DeleteIndex)
        {
            Recipients olRecipients = default;
            Recipient olRecipient = default;

            try
            {
                olRecipients = a_olMailItem.Recipients;

                for (int i = olRecipients.Count; i > 0; i--)
                {
                    olRecipient = olRecipients[i];

                    if (Is_Recipient_2_Delete(olRecipient, a_umType))
                    {
                        out_recipients_DeleteIndex.Invoke(olRecipients, i);
                    }

                    ReleaseComObjectSafe.Execute(olRecipient);
                }
            }
            catch (System.Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} GetRecipients2Delete Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olRecipients, olRecipient);
            }
        }
                
        /// <summary>
        /// Keeps unresolved CC entries, removes any other entry without an address, and keeps
        /// addresses ending in the domain of the current type. Of the rest, only To recipients are
        /// removed. Unlike the e-mail filter in Get_Addresses, this EndsWith takes no comparison
        /// argument, so it is culture-sensitive and case-sensitive.
        /// </summary>
        private static bool Is_Recipient_2_Delete(Microsoft.Office.Interop.Outlook.Recipient a_olRecipient, UMType a_umType)
        {
            if (Is_Unresolved_Cc(a_olRecipient)) return false;
            if (string.IsNullOrEmpty(a_olRecipient.Address)) return true;

            bool is_FaxDomain = a_olRecipient.Address.EndsWith(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain);
            bool is_SmsDomain = a_olRecipient.Address.EndsWith(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain);

            if (a_umType == UMType.Sms & is_SmsDomain) return false;
            if (a_umType == UMType.Fax & is_FaxDomain) return false;

            return a_olRecipient.Type == (int)OlMailRecipientType.olTo;
        }
        private static bool Is_Unresolved_Cc(Microsoft.Office.Interop.Outlook.Recipient a_olRecipient)
            => string.IsNullOrEmpty(a_olRecipient.Address) && a_olRecipient.Type == (int)OlMailRecipientType.olCC;
        /// <summary>
        /// For each contact, first reports every cleaned number of the chosen type as an address
        /// built by GetName4To. It then reports each stored e-mail that ends in neither the fax nor
        /// the SMS domain.
        /// </summary>
        private static void Get_Addresses(IEnumerable<UMAddInContact> a_cnts, UMType a_umType, Action<string, UMAddInContact> out_Address, Action<string> out_EMails)
            => a_cnts.ToList().ForEach(cnt =>
            {
                Get_Clean_Numbers(cnt, a_umType, cleanNmb =>
                {
                    GetName4To.Execute(() => cnt.XPDB_Vorname, () => cnt.XPDB_Name, () => cleanNmb, () => a_umType.GetDomain(), nameAndNumber => out_Address.Invoke(nameAndNumber, cnt));
                });

                cnt.OtherFields.XPSEL_EMails.ForEach(mail =>
                {
                    // An empty configured domain disables that test and the mail passes it; the
                    // suffix match ignores case.
                    if ((string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain) || !mail.EndsWith(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain, StringComparison.OrdinalIgnoreCase))
                        && (string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain) || !mail.EndsWith(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain, StringComparison.OrdinalIgnoreCase)))
                    {
                        out_EMails.Invoke(mail);
                    }
                });
            });
        /// <summary>
        /// Picks SMS numbers for UMType.Sms and fax numbers for any other type. Example: "+49 (30)
        /// 123-45" yields "+493012345". "Abc12" is skipped because it mixes letters and digits.
        /// "none" passes that check but is then dropped because no dialable character remains.
        /// </summary>
        private static void Get_Clean_Numbers(UMAddInContact a_cnt, UMType a_umType, Action<string> out_cleanNumber)
        {
            var olNumbers2Check = a_umType == UMType.Sms ? a_cnt.OtherFields.XPSEL_SMSNrs : a_cnt.OtherFields.XPSEL_FAXNrs;

            olNumbers2Check.ForEach(numberToCheck =>
            {
                string cleanNumber = RemoveDomainsAndAt(numberToCheck);

                if (ContainsLettersAndDigits(cleanNumber)) return;

                string parsedNumber = string.Empty;
                if (TryParseNumber(cleanNumber, out parsedNumber))
                {
                    out_cleanNumber.Invoke(parsedNumber);
                }
            });
        }

        /// <summary>
        /// Removes the configured domains wherever they occur in the text, not only at its end,
        /// then cuts everything from the first remaining '@'.
        /// </summary>
        private static string RemoveDomainsAndAt(string a_numberToCheck)
        {
            string res = RemoveSmsDomain(a_numberToCheck);
            res = RemoveFaxDomain(res);

            if (ContainsAt(res))
            {
                res = RemoveAt(res);
            }

            return res;
        }
        private static string RemoveSmsDomain(string a_number)
        {
            if (string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain))
            {
                return a_number;
            }

            return a_number.Replace(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain, string.Empty);
        }
        private static string RemoveFaxDomain(string a_number)
        {
            if (string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain))
            {
                return a_number;
            }

            return a_number.Replace(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain, string.Empty);
        }
        private static bool ContainsAt(string a_number) => a_number.IndexOf("@") > -1;
        /// <summary>
        /// Only called after ContainsAt, since IndexOf returns -1 when there is no '@' and
        /// Substring would then throw.
        /// </summary>
        private static string RemoveAt(string a_number) => a_number.Substring(0, a_number.IndexOf("@"));
        /// <summary>
        /// Returns true as soon as both a letter and a digit have been seen, in any order; a string
        /// of only one kind returns false.
        /// </summary>
        private static bool ContainsLettersAndDigits(string a_number)
        {
            bool containsLetters = false;
            bool containsDigits = false;

            foreach (char c in a_number)
            {
                if (char.IsLetter(c)) containsLetters = true;

                if (char.IsDigit(c)) containsDigits = true;

                if (containsLetters & containsDigits) return true;
            }

            return false;
        }
        /// <summary>
        /// Keeps Unicode number characters plus '+', '*' and '#', and drops spaces, brackets and
        /// dashes. Succeeds only when at least one character is kept; otherwise the out value is
        /// empty.
        /// </summary>
        private static bool TryParseNumber(string a_number, out string a_parsedNumber)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var fragment in a_number.Where(t => char.IsNumber(t) || t == '+' || t == '*' || t == '#'))
            {
                stringBuilder.Append(fragment);
            }

            if (stringBuilder.ToString().Length > 0)
            {
                a_parsedNumber = stringBuilder.ToString();

                return true;
            }

            a_parsedNumber = string.Empty;

            return false;
        }
    }
    #endregion
}
