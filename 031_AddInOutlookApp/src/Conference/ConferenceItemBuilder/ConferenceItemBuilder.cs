/*
 * Turns the Outlook contacts handed over by the base class's selection walk into e-mail address
 * strings for conference recipients. A contact passes Valid when any of its three e-mail slots is
 * non-empty. GetContactEmailadresses then checks the slots in order 1, 2, 3. It takes an SMTP
 * address as typed, and resolves any other address type through the Outlook session to an Exchange
 * user's primary SMTP address. Empty results are dropped, so a contact yields from zero to three
 * addresses.
 */
using CALBEREL.Component.contracts.XpSendDotNet;
using Microsoft.Office.Interop.Outlook;
using System.Collections.Generic;
using CALBEREL.AddIn.Common;
using CALBEREL.Atlas;
using System;

namespace AddinOutlookApp.Conference.ConferenceItemBuilder
{
    /// <summary>
    /// Class to build Recipients out of EmailAddresses from OLContactItems
    /// </summary>
    internal class ConferenceItemBuilder : ConferenceItemBuilderBase
    {
        #region Construction

        public ConferenceItemBuilder()
            : base()
        {
        }

        #endregion

        #region Protected

        /// <summary>
        /// Prepended to every log message the base class raises, so that lines from this builder
        /// can be told apart.
        /// </summary>
        protected override string LogPrefix
        {
            get
            {
                return "ConferenceItemBuilder - ";
            }
        }

        /// <summary>
        /// Only checks that some slot holds text. A contact that passes can still yield an empty
        /// list if every lookup comes back empty.
        /// </summary>
        protected override bool Valid(ContactItem a_olContactItem)
        {
            return 
                !string.IsNullOrEmpty(a_olContactItem.Email1Address) ||
                !string.IsNullOrEmpty(a_olContactItem.Email2Address) ||
                !string.IsNullOrEmpty(a_olContactItem.Email3Address);
        }

        /// <summary>
        /// The three blocks differ only in the slot they read and the property tag passed for
        /// non-SMTP entries. The list keeps slot order and keeps an address that appears in more
        /// than one slot.
        /// </summary>
        protected override List<string> GetContactEmailadresses(ContactItem a_olContactItem)
        {
            List<string> emailaddresses = new List<string>();

            if (!string.IsNullOrEmpty(a_olContactItem.Email1Address))
            {
                if (Is_Smtp(a_olContactItem.Email1AddressType))
                {
                    var eMail = Try_Get_EMail(a_olContactItem.Email1Address);
                    if (!string.IsNullOrEmpty(eMail))
                    {
                        emailaddresses.Add(eMail);
                    }
                }
                else
                {
                    // Non-SMTP types, including a null type, go through the Exchange lookup. That
                    // lookup returns an empty string rather than null when nothing resolves.
                    var eMail = getEmailAddressFromAddressEntry(a_olContactItem, a_olContactItem.Email1EntryID,
                        "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80850102");
                    if (!string.IsNullOrEmpty(eMail))
                    {
                        emailaddresses.Add(eMail);
                    }
                }
            }

            if (!string.IsNullOrEmpty(a_olContactItem.Email2Address))
            {
                if (Is_Smtp(a_olContactItem.Email2AddressType))
                {
                    var eMail = Try_Get_EMail(a_olContactItem.Email2Address);
                    if (!string.IsNullOrEmpty(eMail))
                    {
                        emailaddresses.Add(eMail);
                    }
                }
                else
                {
                    var eMail = getEmailAddressFromAddressEntry(a_olContactItem, a_olContactItem.Email2EntryID, 
                        "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80950102"); 
                    if (!string.IsNullOrEmpty(eMail))
                    {
                        emailaddresses.Add(eMail);
                    }
                }
            }

            if (!string.IsNullOrEmpty(a_olContactItem.Email3Address))
            {
                if (Is_Smtp(a_olContactItem.Email3AddressType))
                {
                    var eMail = Try_Get_EMail(a_olContactItem.Email3Address);
                    if (!string.IsNullOrEmpty(eMail))
                    {
                        emailaddresses.Add(eMail);
                    }
                }
                else
                {
                    var eMail = getEmailAddressFromAddressEntry(a_olContactItem, a_olContactItem.Email3EntryID,
                        "http://schemas.microsoft.com/mapi/id/{00062004-0000-0000-C000-000000000046}/80A50102");
                    if (!string.IsNullOrEmpty(eMail))
                    {
                        emailaddresses.Add(eMail);
                    }
                }
            }

            return emailaddresses;
        }

        #endregion

        #region Private

        /// <summary>
        /// Only maps null to an empty string; the address itself is not checked for form.
        /// </summary>
        private string Try_Get_EMail(string a_eMail)
        {
            return Get_Value_Save(a_eMail);
        }

        /// <summary>
        /// The entry ID argument is only tested for emptiness. The ID that is actually resolved is
        /// read from the contact's binary property named by a_entryIDProAccessor and turned into a
        /// string with BinaryToString. Exceptions from the COM calls are not caught here, so they
        /// reach the per-contact handler in the base class and mark the build as failed.
        /// </summary>
        private string getEmailAddressFromAddressEntry(ContactItem a_olContactItem, string a_eMailEntryID, string a_entryIDProAccessor)
        {
            PropertyAccessor propertyAccessor = null;
            object oCurrentUser = null;
            NameSpace currentNameSpace = null;
            Recipient currentRecipient = null;
            AddressEntry addrEntryCurrentUserSender = null;
            ExchangeUser exchUser = null;

            try
            {
                if (string.IsNullOrEmpty(a_eMailEntryID))
                {
                    return string.Empty;
                }

                propertyAccessor = a_olContactItem.PropertyAccessor;
                oCurrentUser = propertyAccessor.GetProperty(a_entryIDProAccessor);

                var emailEntryId = propertyAccessor.BinaryToString(oCurrentUser);
                currentNameSpace = AddinModule.CurrentInstance.OutlookApp.Session;
                // GetRecipientFromID only yields a Recipient. Resolve must succeed before
                // AddressEntry is read.
                currentRecipient = currentNameSpace.GetRecipientFromID(emailEntryId);
                if (currentRecipient != null)
                {
                    if (currentRecipient.Resolve())
                    {
                        addrEntryCurrentUserSender = currentRecipient.AddressEntry;
                        // GetExchangeUser gives null for entries that are not Exchange users, so
                        // such contacts produce an empty string rather than an address.
                        exchUser = addrEntryCurrentUserSender?.GetExchangeUser();
                        return exchUser?.PrimarySmtpAddress ?? string.Empty;
                    }
                    else
                    {
                        return string.Empty;
                    }
                }

                return string.Empty;
            }
            finally
            {
                // Releases the COM wrappers on every exit path, including the early returns and
                // thrown exceptions; variables that were never assigned are still null here.
                ATMarshalHelper.ReleaseComObjectSafe(
                    exchUser,
                    addrEntryCurrentUserSender,
                    currentRecipient,
                    currentNameSpace,
                    propertyAccessor);
            }
        }

        /// <summary>
        /// Compares case-insensitively, so "SMTP" and "smtp" both match; a null type returns false.
        /// </summary>
        private static bool Is_Smtp(string a_addressType)
        {
            return string.Equals(a_addressType, "smtp", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
