/*
 * Builds a ConferenceData object from an Outlook appointment, converting its times to UTC and
 * turning its invitees into a list of e-mail addresses. Exceute copies the appointment's own
 * fields and hands recipient collection to GetRecipients, which walks the appointment's Recipients
 * COM collection. Resources are kept only when their Exchange entry carries a phone number,
 * distribution lists are expanded through GetDistList across the session's address lists, and
 * other entries are resolved through their Exchange user, then a MAPI property, then the raw
 * Address. The current user's own address from the add-in's personal settings is left out, and the
 * COM objects that are fetched are released through ATMarshalHelper in finally blocks.
 */
using AddinOutlookApp;
using CALBEREL.Atlas;
using CALBEREL.Component.contracts.Conference;
using Microsoft.Office.Interop.Outlook;
using Exception = System.Exception;
using System;
using System.Linq;
using System.Reflection;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddInOutlookApp.Conference
{
    internal static class CreateConferenceDataFromExistingAppointment
    {
        /// <summary>
        /// Prefix put in front of every log message written from this class, so the messages can be
        /// traced back to these methods.
        /// </summary>
        private static string LogPrefix = "CreateConferenceDataFromExistingAppointment";

        #region internal methods

        /// <summary>
        /// Maps one appointment to a new ConferenceData; nothing is cached, so each call reads the
        /// appointment again and walks all its recipients.
        /// </summary>
        internal static ConferenceData Exceute(AppointmentItem a_olAppointment)
        {
            // The inviter carries only the owner GUID, the same value that is parsed again below
            // for OwnerGuid.
            var conferenceInviterData = new ConferenceInviterData
            {
                Guid = ATGuid.Parse(ConferenceHelper.GetOwnerGuid(a_olAppointment))
            };
            // Start and End are converted with ToUniversalTime, so an appointment at 10:00 local
            // time in a UTC+2 zone is stored as 08:00. A null Subject becomes an empty string,
            // while Location is copied as it is. Receipients is null when the appointment has no
            // recipients at all.
            var conferenceData = new ConferenceData
            {
                Location = a_olAppointment.Location,
                ExpectedEndTime = a_olAppointment.End.ToUniversalTime(),
                StartTime = a_olAppointment.Start.ToUniversalTime(),
                Subject = a_olAppointment.Subject ?? string.Empty,
                Culture = ConferenceHelper.GetLanguage(a_olAppointment),
                MeetingId = ATGuid.Parse(ConferenceHelper.GetConferenceId(a_olAppointment)),
                OwnerGuid = ATGuid.Parse(ConferenceHelper.GetOwnerGuid(a_olAppointment)),
                InviterData = conferenceInviterData,
                Receipients = GetRecipients(a_olAppointment),
                IsRecurring = a_olAppointment.IsRecurring,
                EntryId = a_olAppointment.EntryID
            };

            return conferenceData;
        }

        /// <summary>
        /// Gibt die Empfänger eines Termins zurück.
        /// </summary>
        /// <param name="a_olAppointment">Der Termin.</param>
        /// <returns>Eine Lister der Empfänge. (eMailAddressen)</returns>
        internal static ATArrayList GetRecipients(AppointmentItem a_olAppointment)
        {
            // Fetched before the try so the outer finally always releases the collection, also
            // when the method returns early.
            Recipients olRecipients = a_olAppointment.Recipients;

            try
            {
                // With zero recipients no list is built: the finally runs and the method falls
                // through to return null, not an empty list.
                if (olRecipients.Count > 0)
                {
                    ATArrayList __recipients = new ATArrayList();

                    // Each recipient is handled in its own try, so an exception on one is logged
                    // and the loop goes on with the next.
                    foreach (Outlook.Recipient __recipient in olRecipients)
                    {
                        // Declared outside the try so the finally below can release whichever
                        // AddressEntry is current, including one replaced in the resource branch.
                        AddressEntry __aEntry = null;
                        try
                        {
                            if (__recipient == null)
                            {
                                AddinModule.CurrentInstance.DI.GetLogger().WARNING(LogPrefix + ".GetReceipients() receipient is null!");
                                // The continue still passes through the finally, which releases
                                // the entry and the recipient.
                                continue;
                            }

                            __aEntry = __recipient.AddressEntry;


                            if (__aEntry == null)
                            {
                                AddinModule.CurrentInstance.DI.GetLogger().WARNING(LogPrefix + ".GetReceipients() recipient.AddressEntry is null!");
                                continue;
                            }

                            bool __isResource = false;
                            bool __hasValidPhonenumberSet = false;

                            // Only recipients whose Type is olResource are checked for a phone
                            // number. A resource that fails to resolve, or has no Exchange user,
                            // keeps the flag false and is skipped below.
                            if (__recipient.Type == (int)OlMeetingRecipientType.olResource)
                            {
                                __isResource = true;
                                if (__recipient.Resolve())
                                {
                                    // Resolve can change the recipient's address entry, so the old
                                    // reference is released before the entry is read again.
                                    ATMarshalHelper.ReleaseComObjectSafe(__aEntry);
                                    __aEntry = __recipient.AddressEntry;
                                    ExchangeUser exchangeUser = __aEntry?.GetExchangeUser();
                                    if (exchangeUser != null)
                                    {
                                        // One non-empty number, business or mobile, is enough for
                                        // the resource to be kept.
                                        if (!string.IsNullOrEmpty(exchangeUser.BusinessTelephoneNumber) ||
                                            !string.IsNullOrEmpty(exchangeUser.MobileTelephoneNumber))
                                        {
                                            __hasValidPhonenumberSet = true;
                                        }

                                        ATMarshalHelper.ReleaseComObjectSafe(exchangeUser);
                                    }
                                }
                            }

                            // room or resource mailboxes without u-dialling are not allowed
                            if (__isResource && !__hasValidPhonenumberSet)
                            {
                                continue;
                            }

                            var __name = __recipient.Name;
                            var __address2 = __recipient.Address;

                            // Logs the display name and raw address of each recipient that passed
                            // the resource check, before any expansion.
                            AddinModule.CurrentInstance.DI.GetLogger().INFO(LogPrefix + ".GetReceipients() proceeding recipient " + __name + " with address " + __address2);

                            // aEntry is DistList
                            if (__aEntry.DisplayType == OlDisplayType.olDistList)
                            {
                                // Distribution lists are expanded by searching every address list
                                // of the Outlook session for an entry with the same name as the
                                // recipient.
                                NameSpace olNamespace = AddinModule.CurrentInstance.OutlookApp.Session;
                                AddressLists olAdressLists = olNamespace.AddressLists;
                                try
                                {
                                    foreach (AddressList olAddressList in olAdressLists)
                                    {
                                        AddressEntries olDistListMembers = null;
                                        try
                                        {
                                            // GetDistList returns a member collection only when it
                                            // finds a matching list with at least one member; the
                                            // collection is owned here and released in the finally
                                            // below.
                                            olDistListMembers = GetDistList(olAddressList, __recipient.Name);
                                            if (olDistListMembers != null)
                                            {
                                                foreach (AddressEntry olDistListMemberAddressEntry in olDistListMembers)
                                                {
                                                    ExchangeUser olExchangeuser = null;
                                                    try
                                                    {
                                                        // Only members of type "EX" can give an Exchange
                                                        // user and so a primary SMTP address; other members
                                                        // fall through to the warning.
                                                        if (olDistListMemberAddressEntry.Type.Equals("EX"))
                                                        {
                                                            olExchangeuser = olDistListMemberAddressEntry.GetExchangeUser();
                                                            if (olExchangeuser != null)
                                                            {
                                                                // A member is added only if its SMTP address is
                                                                // non-empty, is not the current user's address
                                                                // compared in lower case, and is not already in the
                                                                // list. A list found in more than one address list
                                                                // therefore adds each member once.
                                                                if (!string.IsNullOrEmpty(olExchangeuser.PrimarySmtpAddress)
                                                                    && olExchangeuser.PrimarySmtpAddress.ToLower() != AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.EMail.ToLower()
                                                                    && !__recipients.Contains(olExchangeuser.PrimarySmtpAddress)
                                                                    )
                                                                {
                                                                    __recipients.Add(olExchangeuser.PrimarySmtpAddress);
                                                                }

                                                                // Skips the warning below; the finally still
                                                                // releases the member and its Exchange user.
                                                                continue;
                                                            }
                                                        }

                                                        AddinModule.CurrentInstance.DI.GetLogger().WARNING(LogPrefix + ".GetReceipients() DistributionList => addressEntry.GetExchangeUser() is null for recipient (" + __recipient.Name + ")");
                                                    }
                                                    finally
                                                    {
                                                        ATMarshalHelper.ReleaseComObjectSafe(olExchangeuser, olDistListMemberAddressEntry);
                                                    }
                                                }
                                            }
                                        }
                                        finally
                                        {
                                            // The address list from the foreach is released here
                                            // on each pass, together with its members, whether or
                                            // not a match was found.
                                            ATMarshalHelper.ReleaseComObjectSafe(olDistListMembers, olAddressList);
                                        }
                                    }
                                }
                                finally
                                {
                                    ATMarshalHelper.ReleaseComObjectSafe(olAdressLists, olNamespace);
                                }
                            }
                            else
                            { // aEntry is no DistList
                                ExchangeUser exU = null;
                                try
                                {
                                    // aentry is ExchangeUser
                                    if (__aEntry.Type.Equals("EX"))
                                    {
                                        exU = __aEntry.GetExchangeUser();
                                        if (exU != null)
                                        {
                                            AddinModule.CurrentInstance.DI.GetLogger().INFO(LogPrefix + ".GetReceipients() recipient is exchange user ");
                                            // An address that differs from the user's own setting
                                            // only in letter case is treated as the user and is
                                            // not added.
                                            if (!string.IsNullOrEmpty(exU.PrimarySmtpAddress))
                                            {
                                                if (exU.PrimarySmtpAddress.ToLower() != AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.EMail.ToLower() && !__recipients.Contains(exU.PrimarySmtpAddress))
                                                {
                                                    __recipients.Add(exU.PrimarySmtpAddress);
                                                    AddinModule.CurrentInstance.DI.GetLogger().INFO(LogPrefix + ".GetReceipients() Adding Exchange AddressEntry PrimarySmtpAddress " + exU.PrimarySmtpAddress);
                                                }
                                            }
                                            else
                                            {
                                                AddinModule.CurrentInstance.DI.GetLogger().WARNING(LogPrefix + ".GetReceipients() Failed Exchange AddressEntry PrimarySmtpAddress for receipient " + __recipient.Name);
                                            }

                                            // Once an Exchange user is found, the property lookup
                                            // below is skipped for this recipient, even when no
                                            // address was added.
                                            continue;
                                        }
                                    }

                                    // try to get exchangeuser via propertyaccessor
                                    PropertyAccessor __oPropertyAccessor = __recipient.PropertyAccessor;
                                    object __property = null;
                                    try
                                    {
                                        try
                                        {
                                            // GetProperty throws when the recipient lacks this
                                            // property, so the exception is caught and turned into
                                            // null.
                                            __property = __oPropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x39FE001E");
                                        }
                                        catch (System.Exception)
                                        {
                                            __property = null;
                                        }
                                        // A missing property leaves __property null, and the
                                        // recipient goes on to the Address fallback.
                                        string __txt = __property?.ToString();
                                        if (!string.IsNullOrEmpty(__txt))
                                        {
                                            if (!string.IsNullOrEmpty(__txt))
                                            {
                                                // The same own-address and duplicate checks as for
                                                // Exchange users apply to the property value.
                                                if (__txt.ToLower() != AddinModule.CurrentInstance.UserUMSettings.PersonalSettings.EMail.ToLower() && !__recipients.Contains(__txt))
                                                {
                                                    __recipients.Add(__txt);
                                                    AddinModule.CurrentInstance.DI.GetLogger().INFO(LogPrefix + ".GetReceipients() Adding Mapi Property smtp Address " + __txt);
                                                }
                                            }
                                        }
                                        else if (!string.IsNullOrEmpty(__recipient.Address))
                                        {
                                            // Used only when the property gave no text; Address is
                                            // added as Outlook reports it.
                                            __recipients.Add(__recipient.Address);
                                            AddinModule.CurrentInstance.DI.GetLogger().INFO(LogPrefix + ".GetReceipients() Adding recipient.Address " + __recipient.Address);
                                        }
                                    }
                                    finally
                                    {
                                        // The property value is released along with the accessor
                                        // that produced it.
                                        ATMarshalHelper.ReleaseComObjectSafe(__property, __oPropertyAccessor);
                                    }
                                }
                                finally
                                {
                                    ATMarshalHelper.ReleaseComObjectSafe(exU);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // MethodBase.GetCurrentMethod().Name puts the method name in the error
                            // line, next to the full exception text.
                            AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
                        }
                        finally
                        {
                            // Releases the recipient taken from the foreach and its address entry
                            // on every path out of the loop body, including each continue.
                            ATMarshalHelper.ReleaseComObjectSafe(__aEntry, __recipient);
                        }
                    }
                    // Returning inside the try still runs the outer finally, so the Recipients
                    // collection is released before the caller gets the list.
                    return __recipients;
                }
            }
            finally
            {
                ATMarshalHelper.ReleaseComObjectSafe(olRecipients);
            }
            return null;
        }

        /// <summary>
        /// Looks through one address list for an Exchange distribution list whose Name matches
        /// a_distListName exactly, comparing case-sensitively. It returns that list's members,
        /// which the caller must release, or null when no list matches, a matching list is empty,
        /// or an exception is caught and logged.
        /// </summary>
        private static AddressEntries GetDistList(AddressList a_addressList, string a_distListName)
        {
            AddressEntries addressEntries = a_addressList.AddressEntries;
            try
            {
                foreach (AddressEntry addressEntry in addressEntries)
                {
                    try
                    {
                        // Entries that are not Exchange distribution lists are skipped before
                        // their name is compared.
                        if (addressEntry.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry && addressEntry.Name.Equals(a_distListName))
                        {
                            ExchangeDistributionList distList = addressEntry.GetExchangeDistributionList();
                            AddressEntries distListMembers = null;
                            try
                            {
                                distListMembers = distList.GetExchangeDistributionListMembers();
                                if (distListMembers.Count > 0)
                                {
                                    // The members are handed back unreleased, while the finally
                                    // blocks still release the distribution list and the address
                                    // entry.
                                    return distListMembers;
                                }

                                // An empty member collection is released here and the search goes
                                // on with the next entry, so a later list with the same name can
                                // still match.
                                ATMarshalHelper.ReleaseComObjectSafe(distListMembers);
                            }
                            finally
                            {
                                ATMarshalHelper.ReleaseComObjectSafe(distList);
                            }
                        }
                    }
                    finally
                    {
                        // Each entry of the foreach is released on every pass, including the pass
                        // that returns.
                        ATMarshalHelper.ReleaseComObjectSafe(addressEntry);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinModule.CurrentInstance.DI.GetLogger().ERROR($"{LogPrefix}.{MethodBase.GetCurrentMethod().Name} {ex}");
            }
            finally
            {
                // The entries collection is released after the loop, on a return from inside it as
                // well.
                ATMarshalHelper.ReleaseComObjectSafe(addressEntries);
            }

            // Reached when no matching non-empty list exists in this address list or an exception
            // was logged.
            return null;
        }
        
        #endregion internal methods
    }
}
