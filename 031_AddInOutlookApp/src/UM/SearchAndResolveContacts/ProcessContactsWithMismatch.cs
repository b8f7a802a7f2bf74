/*
 * Splits contacts by whether they already carry a number for the chosen UM type. It lets the user
 * complete the ones that don't, then publishes the combined list. Check_Contacts builds both
 * groups. Mismatched contacts have an email address in a UM domain cleared, and they are then
 * shown in a modal frmResolveContactsMismatch. The contacts returned by that form come first in
 * the output, followed by the contacts that needed no change, and Out_Contacts receives the
 * result.
 */
namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    using AddinOutlookApp;
    using CALBEREL.Component.contracts.GetUMSettings;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class ProcessContactsWithMismatch
    {
        private const string LogPrefix = "ProcessContactsWithMismatch -";
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;

        public void In_Execute(IEnumerable<UMAddInContactData.UMAddInContact> a_umAddInContacts, UMType a_umType, UMSettings a_config)
        {
            List<UMAddInContactData.UMAddInContact> withOutMismatch = null;
            List<UMAddInContactData.UMAddInContact> withMismatch = null;
            List<UMAddInContactData.UMAddInContact> tmpContacts = new List<UMAddInContactData.UMAddInContact>();
            // The callback runs synchronously, so both lists are assigned before the Count calls
            // that follow.
            Check_Contacts(a_umAddInContacts, a_umType, (x, y) =>
                {
                    withOutMismatch = x;
                    withMismatch = y;
                    Remove_Resolved_UMAddress_From_EMail(withMismatch);
                });
            Fire_Out_Log_Debug($"{LogPrefix} Contacts withOutMismatch: {withOutMismatch.Count()} withMismatch: {withMismatch.Count()}");

            // Das frmResolveContactsMismatch so aufrufen, 
            // dass nur die Kontakte mit dem Mismatch dort angezeigt werden
            if (withMismatch.Count() > 0)
            {
                // ShowDialog blocks until the form closes. Its UMAddInContacts are collected
                // afterwards, in whatever state the form left them.
                var frm = new frmResolveContactsMismatch(withMismatch, a_umType);
                frm.Out_Log_Error += x => Fire_Out_Log_Error(x);
                frm.ShowDialog();

                tmpContacts.AddRange(frm.UMAddInContacts);
                Fire_Out_Log_Debug($"{LogPrefix} Cleaned mismatches: {tmpContacts.Count}");
            }

            // Nachdem man in der frmResolveContactsMismatch wieder raus ist,
            // dem ergänzten Contacts die Contacts ohne Mismatch hinzufügen
            tmpContacts.AddRange(withOutMismatch);

            // Resultat entsprechend dem originalen Contact zurückliefern
            Out_Contacts?.Invoke(tmpContacts, a_umType);
        }

        public event Action<IEnumerable<UMAddInContactData.UMAddInContact>, UMType> Out_Contacts;
        // Liefert 2 Gruppen Contacts
        private static void Check_Contacts(IEnumerable<UMAddInContactData.UMAddInContact> a_contacts, UMType a_umType, Action<List<UMAddInContactData.UMAddInContact>, List<UMAddInContactData.UMAddInContact>> out_withOutMismatch2WithMismatch)
        {
            IEnumerable<UMAddInContactData.UMAddInContact> withOutMismatch;
            IEnumerable<UMAddInContactData.UMAddInContact> withMismatch;
            if (a_umType == UMType.Sms)
            {
                withOutMismatch = a_contacts.Where(x => x.OtherFields.XPSEL_SMSNrs.Count > 0);
                withMismatch = a_contacts.Where(x => x.OtherFields.XPSEL_SMSNrs.Count == 0);
            }
            else
            {
                withOutMismatch = a_contacts.Where(x => x.OtherFields.XPSEL_FAXNrs.Count > 0);
                withMismatch = a_contacts.Where(x => x.OtherFields.XPSEL_FAXNrs.Count == 0);
            }
            out_withOutMismatch2WithMismatch.Invoke(withOutMismatch.ToList(), withMismatch.ToList());
        }

        /// <summary>
        /// Clears XPDB_EMail when it ends with either configured domain, compared
        /// case-insensitively, regardless of which UM type is being processed. Domains that are not
        /// configured are skipped, and contacts whose address lies outside those domains keep their
        /// address.
        /// </summary>
        private static void Remove_Resolved_UMAddress_From_EMail(List<UMAddInContactData.UMAddInContact> a_addInContacts)
        {
            a_addInContacts.ForEach(cnt => 
            {
                if ((!string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain) && cnt.XPDB_EMail.EndsWith(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain, StringComparison.OrdinalIgnoreCase)) 
                    || (!string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain) && cnt.XPDB_EMail.EndsWith(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain, StringComparison.OrdinalIgnoreCase)))
                {
                    cnt.XPDB_EMail = string.Empty;
                }
            });
        }

        private void Fire_Out_Log_Error(string a_msg)
        {
            Out_Log_Error?.Invoke(a_msg);
        }

        private void Fire_Out_Log_Debug(string a_msg)
        {
            Out_Log_Debug?.Invoke(a_msg);
        }
    }
}
