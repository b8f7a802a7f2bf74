/*
 * Decides whether a mail item's To recipients still need handling as fax or SMS addresses, and
 * hands them on if they do. In_Execute reads the item's Recipients and passes them to
 * Exists_unresolved_Recipients. That check walks the To entries, resolving each one and reading
 * its address entry and address. Along the way it repairs entries that Outlook split wrongly by
 * replacing them with a recipient built from the name and address. Out_Recipients2Process fires
 * only when some To recipient is unresolved, unreadable or lacks the configured UM domain. Errors
 * are reported through Out_Log_Error instead of being thrown.
 */
namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    using AddinOutlookApp;
    using CALBEREL.AddIn.Common;
    using Microsoft.Office.Interop.Outlook;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    internal class MailItemBeforeCheckNames
    {
        private const string LogPrefix = "MailItemBeforeCheckNames -";
        public event Action<string> Out_Log_Error;
        public event Action<string> Out_Log_Debug;
        public void In_Execute(MailItem a_olMailItem, UMType a_umType)
        {
            // The callback runs synchronously inside Get_Recipients, so the event fires, or not,
            // before In_Execute returns.
            Get_Recipients(a_olMailItem, olRecipients =>
                {
                    if (Exists_unresolved_Recipients(olRecipients, a_umType))
                    {
                        Out_Recipients2Process?.Invoke(olRecipients, a_umType);
                    }
                });
        }

        /// <summary>
        /// Ruft die Recipients aus dem Mail-Obj ein
        /// </summary>
        private static void Get_Recipients(MailItem a_olMailItem, Action<Recipients> out_olRecipients)
        {
            Recipients olRecipients = a_olMailItem.Recipients;
            out_olRecipients.Invoke(olRecipients);
        }

        public event Action<Recipients, UMType> Out_Recipients2Process;
        /// <summary>
        /// Returns true as soon as a To recipient cannot be resolved or its address entry or
        /// address cannot be read. Otherwise it compares the number of To addresses containing the
        /// relevant UM domain with the number of To recipients, so 2 matching out of 3 gives true.
        /// Returns false if an exception escapes, unless the comparison was already made.
        /// </summary>
        private bool Exists_unresolved_Recipients(Recipients a_olRecipients, UMType a_umType)
        {
            Recipient olRecipient = null;
            AddressEntry olAddressEntry = null;
            List<bool> isUMAddress = new List<bool>();
            bool result = false;
            try
            {
                // Outlook collections are 1-based. Count is cached so that the repair below can
                // shrink the range it walks.
                for (int i = 1, count = a_olRecipients.Count; i <= count; i++)
                {
                    try
                    {
                        olRecipient = a_olRecipients[i];

                        // Only To recipients are checked, and only they are counted in the final
                        // comparison. CC and BCC entries are ignored entirely.
                        if (olRecipient.Type != (int)OlMailRecipientType.olTo)
                        {
                            continue;
                        }

                        if (!olRecipient.Resolved)
                        {
                            if (!olRecipient.Resolve())
                            {
                                return true;
                            }
                        }

                        // Reading AddressEntry or Address can throw. Try logs that failure and
                        // returns false, and such a recipient is treated as unresolved.
                        if (!Try(() => { return olRecipient.AddressEntry; },
                              entry =>
                              {
                                  olAddressEntry = entry;
                              }))
                        {
                            return true;
                        }

                        string address = string.Empty;
                        if (!Try(() => { return olAddressEntry.Address; },
                            s =>
                            {
                                address = s;
                            }))
                        {
                            return true;
                        }

                        // Neue "KnownBug" Prüfung basierend auf Codeanpassungen der bestehenden Addin-Prüfungen
                        if (IsUmAddressWronglySplitted(olAddressEntry))
                        {
                            // delete invalid recipient and create a new one with concatenated name and number...
                            olRecipient.Delete();
                            ReleaseComObjectSafe.Execute(olRecipient);
                            // The replacement is appended at the end of the collection.
                            // Decrementing both i and count makes the loop revisit the slot the
                            // deleted entry held without reaching the appended entry. The address
                            // read from the split entry is still recorded below.
                            a_olRecipients.Add(ConcatenateNameAndNumber(olAddressEntry));
                            i--;
                            count--;
                        }

                        // Only Fax uses the fax domain; Sms and any other type are matched against
                        // the SMS domain. The match is a case-insensitive substring search
                        // anywhere in the address.
                        if (a_umType == UMType.Fax)
                        {
                            isUMAddress.Add(address.IndexOf(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain, StringComparison.OrdinalIgnoreCase) >= 0);
                        }
                        else
                        {
                            isUMAddress.Add(address.IndexOf(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain, StringComparison.OrdinalIgnoreCase) >= 0);
                        }
                    }
                    finally
                    {
                        // COM references are released after every pass, including passes that
                        // leave through continue or return.
                        ReleaseComObjectSafe.Execute(olRecipient, olAddressEntry);
                        olRecipient = null;
                        olAddressEntry = null;
                    }

                }

                // The recipient collection is enumerated again here, so this count reflects any
                // deletions and additions made in the loop.
                result = (isUMAddress.Where(val => val == true).Count() != a_olRecipients.Cast<Recipient>().ToList().Where(rec => rec.Type == (int)OlMailRecipientType.olTo).Count());

                this.Fire_Out_Log_Debug($"{LogPrefix} ExistsUnresolvedRecipients returns: '{result}' Count of Recipients: '{a_olRecipients.Count}'");
                return result;
            }
            catch (System.Exception ex)
            {
                this.Fire_Out_Log_Error($"{LogPrefix} ExistsUnresolvedRecipients Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olRecipient, olAddressEntry);
            }
            return result;
        }

        /// <summary>
        /// Both conditions must hold: the address contains a configured fax or SMS domain, and the
        /// display name is purely numeric.
        /// </summary>
        private bool IsUmAddressWronglySplitted(AddressEntry olAddressEntry)
        {
            if (!IsUmAddress(olAddressEntry))
                return false;

            // In case of an UM Address we know about a bug in OL:
            // UM Address like (CP)<number>@<UM domain>
            // get's splitted wrongly in NAME, ADDRESS
            // NAME = (CP)<number>
            // ADDRESS = @<UM domain>
            // Expectatin is correct:
            // NAME = Call Partner
            // ADDRESS = (CP)<number>@<UM domain>
            // => So we check that here to act around this bug
            return NameContainsNumbers(olAddressEntry);
        }

        /// <summary>
        /// A domain counts only when it is configured, that is not null or empty. Either domain
        /// matches case-insensitively as a substring of the address, whatever the UM type. Any
        /// exception, such as a failed address read, yields false.
        /// </summary>
        private bool IsUmAddress(AddressEntry olAddressEntry)
        {
            try
            {
                string emailAddress = olAddressEntry.Address;
                return (!string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain) && emailAddress.IndexOf(AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain, StringComparison.OrdinalIgnoreCase) >= 0)
                    || (!string.IsNullOrEmpty(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain) && emailAddress.IndexOf(AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain, StringComparison.OrdinalIgnoreCase) >= 0);
            }
                catch (System.Exception)
            { }
            return false;
        }

        /// <summary>
        /// Strips "(", "+" and ")" and requires every remaining character to be numeric under
        /// char.IsNumber. For example "(+49)171" becomes "49171", which gives true. A name that is
        /// empty after stripping also gives true.
        /// </summary>
        private bool NameContainsNumbers(AddressEntry olAddressEntry)
        {
            return olAddressEntry.Name
                    .Replace("(", "")
                    .Replace("+", "")
                    .Replace(")", "")
                    .All(char.IsNumber);
        }

        private string ConcatenateNameAndNumber(AddressEntry olAddressEntry)
        {
            return olAddressEntry.Name.Replace("(", "") + olAddressEntry.Address;
        }

        /// <summary>
        /// Runs the getter and passes its value to the setter, returning true only if neither
        /// throws. Exceptions are logged and turned into false.
        /// </summary>
        private bool Try<TResult>(Func<TResult> out_Exec, Action<TResult> out_Result)
        {
            bool result = false;
            try
            {
                out_Result(out_Exec());
                result = true;
            }
            catch (System.Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Try Exception: {ex}");
            }
            return result;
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
