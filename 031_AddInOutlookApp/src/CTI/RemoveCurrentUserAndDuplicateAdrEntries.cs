/*
 * Filters a list of Outlook address entries and then removes duplicates. Execute reads the current
 * user's address and the fax and SMS domains from the user's settings. It keeps entries that
 * resolve to a contact or, failing that, to an Exchange user other than the current user, and it
 * turns plain SMTP addresses outside those domains into new contact items. It then drops entries
 * with a null address and later repeats of an address, compared ignoring case, and passes the
 * result with contactItem to out_cleaned. COM objects it obtains go to ReleaseComObjectSafe in the
 * finally block, and errors are logged through Out_Log_Error and rethrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AddinOutlookApp.CTI.Extensions;
using CALBEREL.AddIn.Common;
using Microsoft.Office.Interop.Outlook;

namespace AddinOutlookApp.CTI
{
    internal class RemoveCurrentUserAndDuplicateAdrEntries
    {
        #region Private Constants

        private const string LogPrefix = "AddinOutlookApp.CTI.RemoveCurrentUserAndDuplicateAdrEntries - ";

        #endregion

        #region Public Events

        /// <summary>
        /// Raised with a prefixed message before an exception from Execute is rethrown; with no
        /// subscriber the message is dropped.
        /// </summary>
        public event Action<string> Out_Log_Error;

        #endregion

        #region Public Methods

        public void Execute(List<AddressEntry> a_addressEntries, ContactItem contactItem, Action<List<AddressEntry>, ContactItem> out_cleaned)
        {
            // Declared outside try so the finally block can pass whatever was obtained, including
            // the last entry's Exchange user and contact, to the release call.
            NameSpace olNs = null;
            Recipient olRecip = null;
            AddressEntry olCurUsrAdr = null;
            ExchangeUser olExchangeUser = null;
            ContactItem olContact = null;
            var comObjects_2_release = new List<object>();
            try
            {
                olNs = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                olRecip = olNs.CurrentUser;
                olCurUsrAdr = olRecip.AddressEntry;

                var currentUserAddress = olCurUsrAdr.Address;
                // Either domain may be null or empty; is_Smtp treats an empty domain as no
                // restriction for that kind of address.
                var domainFax = AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain;
                var domainSms = AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain;

                Func<AddressEntry, bool> is_Smtp = entry =>
            {
                if (!entry.IsSmtp())
                {
                    return false;
                }
                if (string.IsNullOrEmpty(domainFax) && string.IsNullOrEmpty(domainSms))
                {
                    return true;
                }
                string emailAddress = entry.Address;
                if (emailAddress != null && (string.IsNullOrEmpty(domainFax) || !emailAddress.Contains(domainFax))
                                         && (string.IsNullOrEmpty(domainSms) || !emailAddress.Contains(domainSms)))
                {
                    return true;
                }
                return false;
            };

                // CreateItem's result is cast with as, so a result that is not a ContactItem gives
                // null and no address is set.
                Func<string, ContactItem> create_OlContact = address =>
                {
                    var olNewContact = AddinModule.CurrentInstance.OutlookApp.CreateItem(OlItemType.olContactItem) as ContactItem;
                    if (olNewContact != null)
                    {
                        olNewContact.Email1Address = address;
                    }
                    return olNewContact;
                };

                Func<ExchangeUser, ContactItem, bool> noData = (olExUser, olCntItem) => olExUser == null && olCntItem == null;

                // Compares the Exchange user's address with the current user's, ignoring case, so
                // only other Exchange users pass.
                Func<ExchangeUser, bool> is_ExUser = (olExUser) =>
                olExUser != null && !olExUser.Address.Equals(currentUserAddress, StringComparison.InvariantCultureIgnoreCase);

                // Without an entry list or a current-user address the filter is skipped, and only
                // the duplicate pass below runs.
                if (a_addressEntries != null && !string.IsNullOrEmpty(currentUserAddress))
                {
                    //Fehlerfall: SCC(028231) = Outlookabsturz beim Aufbau der Empfängerliste mit automatischer Namensauflösung 
                    // Lösung: Die Outlookaktion: "olAdrEntry.GetExchangeUser" verändert die Liste der Adreseinträge, deswegen mußte die foreach.. 
                    // Schleife durch die Linq-Version ersetzt werden.
                    a_addressEntries = a_addressEntries.Where(olAdrEntry =>
                    {
                        // Every entry reuses the same two locals, so the previous entry's Exchange
                        // user and contact are released before they are overwritten; ToList makes
                        // the lambda run once per entry, in order.
                        ReleaseComObjectSafe.Execute(new object[] { olExchangeUser, olContact });
                        olExchangeUser = olAdrEntry.GetExchangeUser();
                        olContact = olAdrEntry.GetContact();
                        // For a plain SMTP address the resolved contact is released and replaced
                        // by a new contact with that address, so such an entry passes the contact
                        // check below unless CreateItem gave null.
                        if (is_Smtp(olAdrEntry))
                        {
                            ReleaseComObjectSafe.Execute(new object[] { olContact });
                            olContact = create_OlContact(olAdrEntry.Address);
                        }
                        // The entry is queued for release in the finally block, whether it is kept
                        // or dropped.
                        comObjects_2_release.Add(olAdrEntry);

                        // schliessen der Adresseintraege welche Fax-Domains oder SMS-Domänen enthalten
                        // Auch für SMTP-E-Mailadressen eine ExchangeUser vorhanden?
                        if (olContact != null)
                        {
                            // Any resolved or created contact keeps the entry, even when it also
                            // has an Exchange user.
                            return true;
                        }

                        // wird verworfen, wenn kein ExchangeUser und kein Kontakt
                        if (noData(olExchangeUser, olContact))
                        {
                            // With neither a contact nor an Exchange user there is nothing to
                            // show, so the entry is dropped.
                            return false;
                        }

                        // alle Exchange Einträge überlasen, da diese Suchstring beinhalten
                        if (is_ExUser(olExchangeUser))
                        {
                            // An Exchange user without a contact is kept only when its address
                            // differs from the current user's.
                            return true;
                        }
                        return false;
                    }).ToList();
                }
                var cleanedAddressEntries = new List<AddressEntry>();
                a_addressEntries?.ForEach(
                    adr =>
                    {
                        if (adr.Address != null && !cleanedAddressEntries.Any(
                            clnAdr => string.Equals(clnAdr.Address, adr.Address, StringComparison.OrdinalIgnoreCase)))
                        {
                            cleanedAddressEntries.Add(adr);
                        }
                        return;
                    });
                // Receives an empty list when a_addressEntries is null.
                out_cleaned(cleanedAddressEntries, contactItem);
            }
            catch (System.Exception eError)
            {
                // After logging, the original exception is rethrown, so out_cleaned is not called
                // on failure.
                Out_Log_Error?.Invoke($"{LogPrefix}Execute - Exception: {eError}");
                throw;
            }
            finally
            {
                // Runs on success and on failure, covering the session objects, the last Exchange
                // user and contact, and the queued entries.
                ReleaseComObjectSafe.Execute(new object[] { olCurUsrAdr, olRecip, olNs, olExchangeUser, olContact, comObjects_2_release });
            }
        }

        #endregion
    }
}
