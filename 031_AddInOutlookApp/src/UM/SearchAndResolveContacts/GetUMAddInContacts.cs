/*
 * Turns the To recipients of an Outlook item into UM contacts for a fax or SMS send and raises
 * Out_ResolvedContacts with them. In_Execute walks the recipients and sends each resolved entry
 * through Resolve_AddressEntry. That method adds nothing for addresses already in the fax or SMS
 * domain, orders address list types from the session or a fixed default, and tries GetContact,
 * GetExchangeUser or distribution list members in that order, recursing into members. When a
 * lookup throws, Try_Resolve opens closed stores once and retries. Unresolved recipients are kept
 * only if their name looks like a phone number. COM objects, including the caller's collection,
 * are released in finally blocks.
 */
using AddInOutlookApp.UM.Extensions;
using AddinOutlookApp;
using CALBEREL.AddIn.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AddInOutlookApp.UM.SearchAndResolveContacts
{
    internal class GetUMAddInContacts
    {
        /// <summary>
        /// Collects the contacts of the current In_Execute call. Each call replaces it with a new
        /// list, and that same list instance is what Out_ResolvedContacts receives.
        /// </summary>
        private List<UMAddInContactData.UMAddInContact> m_contacts = null;
        private const string LogPrefix = "GetUMAddInContacts - ";
        public event System.Action<string> Out_Log_Error;
        public event System.Action<string> Out_Log_Debug;
        /// <summary>
        /// Raised at most once per In_Execute call, with the collected contacts and the UM type
        /// passed in.
        /// </summary>
        public event System.Action<IEnumerable<UMAddInContactData.UMAddInContact>, UMType> Out_ResolvedContacts;

        private void Fire_Out_Log_Error(string a_msg) { Out_Log_Error?.Invoke(a_msg); }
        private void Fire_Out_Log_Debug(string a_msg) { Out_Log_Debug?.Invoke(a_msg); }

        /// <summary>
        /// Takes ownership of a_olRecipients: the collection is released in the finally block, so
        /// the caller must not use it afterwards. An exception from any recipient ends the whole
        /// loop and is logged as an error, and no event is raised.
        /// </summary>
        public void In_Execute(Microsoft.Office.Interop.Outlook.Recipients a_olRecipients, UMType a_umType)
        {
            m_contacts = new List<UMAddInContactData.UMAddInContact>();

            Microsoft.Office.Interop.Outlook.Recipient olRecipient = null;
            Microsoft.Office.Interop.Outlook.AddressEntry olAddressEntry = null;
            // Set when an unresolved recipient's name is not a phone number. Once it is set,
            // Out_ResolvedContacts is not raised for this call, so one such recipient discards the
            // contacts gathered for all others.
            bool atLeastEinSmsFaxNrResolved = false;

            try
            {
                Fire_Out_Log_Debug($"{LogPrefix}START");

                // Outlook COM collections are 1-based, hence the loop from 1 to Count inclusive.
                for (int i = 1; i <= a_olRecipients.Count; i++)
                {
                    try
                    {
                        olRecipient = a_olRecipients[i];

                        // Only the resolved branch reads AddressEntry; an unresolved recipient is
                        // judged by its display name alone.
                        bool resolved = olRecipient.Resolve();
                        if (resolved)
                        {
                            // nur auflösen was OK Recipient.Type == OlMailRecipientType.olTo 1
                            if (olRecipient.Type != 1)
                            {
                                // continue still runs the inner finally, so a skipped recipient is
                                // released too.
                                continue;
                            }

                            olAddressEntry = olRecipient.AddressEntry;

                            // Logs the names and the first SMS and fax number of a created
                            // contact; a number list with no entries logs an empty string.
                            Action<UMAddInContactData.UMAddInContact> log_UMContactDetails = (UMAddInContactData.UMAddInContact umCnt) =>
                            {
                                string SELFirstSmsNr = umCnt.OtherFields.XPSEL_SMSNrs.Count > 0 ?
                                                    umCnt.OtherFields.XPSEL_SMSNrs[0] : string.Empty;

                                string SELFirstFaxNr = umCnt.OtherFields.XPSEL_FAXNrs.Count > 0 ?
                                                    umCnt.OtherFields.XPSEL_FAXNrs[0] : string.Empty;

                                Fire_Out_Log_Debug($"{LogPrefix}created UMAddInContact => " +
                                                    $"Name: '{umCnt.XPDB_Name}' " +
                                                    $"Vorname: '{umCnt.XPDB_Vorname}' " +
                                                    $"SELSmsNr: '{SELFirstSmsNr}' " +
                                                    $"SELFaxNr: '{SELFirstFaxNr}'");
                            };

                            Fire_Out_Log_Debug($"{LogPrefix}Try to resolve AddressEntry " +
                                               $"with Address: '{olAddressEntry.Address}' " +
                                               $"Name: '{olAddressEntry.Name}'");

                            // For a distribution list the callback runs once per member reached,
                            // so one To recipient can add several contacts; each call adds at most
                            // one. All three arguments being null or empty means there is nothing
                            // to add.
                            Resolve_AddressEntry(
                                olAddressEntry,
                                a_umType,
                                (olContactItem, olExchangeUser, unresolvedAdr) =>
                                {
                                    if (olContactItem != null)
                                    {
                                        Fire_Out_Log_Debug($"{LogPrefix}Create UMAddInContact from ContactItem");
                                        var umContact = CreateUMAddInContactFromXYZ.Create(olContactItem, a_umType);
                                        log_UMContactDetails(umContact);
                                        m_contacts.Add(umContact);
                                    }
                                    else if (olExchangeUser != null)
                                    {
                                        Fire_Out_Log_Debug($"{LogPrefix}Create UMAddInContact from ExchangeUser");
                                        var umContact = CreateUMAddInContactFromXYZ.Create(olExchangeUser, a_umType);
                                        log_UMContactDetails(umContact);
                                        m_contacts.Add(umContact);
                                    }
                                    else if (!string.IsNullOrEmpty(unresolvedAdr))
                                    {
                                        Fire_Out_Log_Debug($"{LogPrefix}Create UMAddInContact from UnresolvedAdr: '{unresolvedAdr}'");
                                        var umContact = CreateUMAddInContactFromXYZ.Create(unresolvedAdr, a_umType);
                                        log_UMContactDetails(umContact);
                                        m_contacts.Add(umContact);
                                    }
                                    else
                                        Fire_Out_Log_Debug($"{LogPrefix}");
                                });
                        }
                        else
                        {
                            // An unresolved recipient is kept only when Is_PhoneNumber accepts its
                            // display name; the contact is built from that raw name, formatting
                            // characters included.
                            if (Is_PhoneNumber(olRecipient.Name))
                            {
                                m_contacts.Add(CreateUMAddInContactFromXYZ.Create(olRecipient.Name, a_umType));
                            }
                            else
                                atLeastEinSmsFaxNrResolved = true;
                        }
                    }
                    finally
                    {
                        ReleaseComObjectSafe.Execute(olRecipient, olAddressEntry);
                    }
                }

                Fire_Out_Log_Debug($"{LogPrefix}FINISHED");

                // The event needs both conditions: no unmatched non-phone recipient and at least
                // one contact. An empty result raises nothing.
                if (!atLeastEinSmsFaxNrResolved)
                    if (m_contacts.Count > 0)
                        Out_ResolvedContacts?.Invoke(m_contacts, a_umType);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Exception: {ex}");
            }
            finally
            {
                // Releases the caller's Recipients collection even after an exception.
                ReleaseComObjectSafe.Execute(a_olRecipients);
            }
        }

        /// <summary>
        /// Reports the outcome of one address entry through out_process instead of a return value:
        /// a ContactItem, an ExchangeUser or a fallback string, with the other arguments null or
        /// empty. Lookups stop at the first address list type that yields a non-null object. If
        /// none does, the entry's display name is passed as the unresolved address. The method
        /// calls itself for each member of a distribution list and rebuilds the resolution order on
        /// every call.
        /// </summary>
        private void Resolve_AddressEntry(
            Microsoft.Office.Interop.Outlook.AddressEntry a_olAddressEntry,
            UMType a_umType,
            Action<Microsoft.Office.Interop.Outlook.ContactItem,
            Microsoft.Office.Interop.Outlook.ExchangeUser,
            string> out_process)
        {
            // An address that already contains the UM fax or SMS domain needs no lookup, so three
            // nulls are reported and nothing else runs.
            if (Already_resolved_UmAddress(a_olAddressEntry.Address, a_umType))
            {
                out_process(null, null, null);
                return;
            }

            Microsoft.Office.Interop.Outlook.ExchangeDistributionList olExchangeDistributionList = null;

            try
            {
                var resolutionOrder = new SortedDictionary<int, Microsoft.Office.Interop.Outlook.OlAddressListType>();

                // The session's own order is used when it can be read; otherwise the fixed default
                // order replaces it.
                bool got4Resolution = Try_Get_ResolutionOrder_AddressList(x => resolutionOrder = x);

                if (!got4Resolution)
                {
                    resolutionOrder = Get_Default_ResolutionOrder();
                }

                Log_ResolutionOrder(resolutionOrder);

                bool triedOpenMsgStore = false;

                // Opening the stores is attempted at most once per call of this method, however
                // many lookups fail; the closure captures the flag.
                Action TryOpenMessageStore = () =>
                {
                    if (triedOpenMsgStore)
                        return;

                    OpenMessageStore(a_olAddressEntry);

                    triedOpenMsgStore = true;
                };

                // SortedDictionary enumerates by ascending key, so list types are tried in
                // resolution order. Types other than the three handled below fall through the
                // switch and are skipped.
                foreach (var addressListType in resolutionOrder)
                {
                    switch (addressListType.Value)
                    {
                        case Microsoft.Office.Interop.Outlook.OlAddressListType.olOutlookAddressList:
                            // GetContact serves contact folder entries; a null result moves on to
                            // the next list type.
                            if (Try_Resolve(
                                a_olAddressEntry,
                                olAddressEntry => olAddressEntry.GetContact(),
                                resolved => { out_process(resolved, null, string.Empty); }, TryOpenMessageStore))
                                return;
                            break;
                        case Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeGlobalAddressList:
                            // GetExchangeUser serves global address list entries; a null result
                            // moves on to the next list type.
                            if (Try_Resolve(
                                a_olAddressEntry,
                                olAddressEntry => olAddressEntry.GetExchangeUser(),
                                resolved => { out_process(null, resolved, string.Empty); }, TryOpenMessageStore))
                                return;
                            break;
                        case Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeContainer:
                            // For containers the lookup yields a member collection: the Exchange
                            // distribution list's members when there is one, otherwise the entry's
                            // own Members. Success here only means that a non-null collection was
                            // obtained, so an empty list ends the search without reporting
                            // anything.
                            if (Try_Resolve(
                                a_olAddressEntry,
                                olAddressEntry =>
                                {
                                    // Kept in the outer variable so the finally block below
                                    // releases it.
                                    olExchangeDistributionList = olAddressEntry.GetExchangeDistributionList();

                                    return olExchangeDistributionList == null ?
                                        olAddressEntry.Members :
                                        olExchangeDistributionList.GetExchangeDistributionListMembers();
                                }, olAddresEntries =>
                                {
                                    // resolve each member to find the addresses
                                    Microsoft.Office.Interop.Outlook.AddressEntry olMemberAddressEntry = null;

                                    try
                                    {
                                        if (olAddresEntries == null)
                                            return;

                                        // Each member goes through the full resolution, including
                                        // the UM domain check and its own resolution order, and
                                        // reports through the same out_process; nested lists
                                        // recurse further.
                                        for (int i = 1; i <= olAddresEntries.Count; i++)
                                        {
                                            olMemberAddressEntry = olAddresEntries[i];

                                            Resolve_AddressEntry(
                                            olMemberAddressEntry,
                                            a_umType,
                                            (cnt, exUser, adr) => { out_process(cnt, exUser, adr); });

                                            // Each member is released as soon as it has been
                                            // processed, so a large list does not keep every
                                            // member alive.
                                            ReleaseComObjectSafe.Execute(olMemberAddressEntry);
                                        }
                                    }
                                    finally
                                    {
                                        ReleaseComObjectSafe.Execute(olMemberAddressEntry, olAddresEntries);
                                    }
                                }, TryOpenMessageStore))
                                return;
                            break;
                    }
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olExchangeDistributionList);
            }

            // No list type matched, so the display name is reported as an unresolved address,
            // which In_Execute turns into a contact when it is not empty.
            out_process(null, null, a_olAddressEntry.Name);
        }

        /// <summary>
        /// True when a_adr contains "@" plus the configured domain, ignoring case: the fax domain
        /// for UMType.Fax and the SMS domain for any other type. A null or empty address gives
        /// false.
        /// </summary>
        private bool Already_resolved_UmAddress(string a_adr, UMType a_umType)
        {
            Fire_Out_Log_Debug($"{LogPrefix}START Already_resolved_UmAddress");
            Fire_Out_Log_Debug($"{LogPrefix} a_adr: '{a_adr}' a_umType: '{a_umType}' FaxDomain: '{AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain}' SmsDomain: '{AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain}'");

            bool alreadyResolved = false;

            if (a_umType == UMType.Fax)
            {
                // Example: with fax domain D, the address "0301234@d" contains "@D" ignoring case,
                // so IndexOf returns 7 and the comparison with false turns that into true.
                alreadyResolved = string.IsNullOrEmpty(a_adr) ? false : (a_adr.IndexOf("@" + AddinModule.CurrentInstance.UserUMSettings.FaxSettings.FaxDomain,
                                            StringComparison.OrdinalIgnoreCase) < 0) == false;
            }
            else
            {
                alreadyResolved = string.IsNullOrEmpty(a_adr) ? false : (a_adr.IndexOf("@" + AddinModule.CurrentInstance.UserUMSettings.SmsSettings.SMSDomain,
                                            StringComparison.OrdinalIgnoreCase) < 0) == false;
            }

            Fire_Out_Log_Debug($"{LogPrefix}END Already_resolved_UmAddress => returns: '{alreadyResolved}'");

            return alreadyResolved;
        }

        /// <summary>
        /// Builds the resolution order from the session's address lists, keyed by each list's
        /// ResolutionOrder, and hands it out only on success. Missing container and global address
        /// list types are appended after the highest key, so a successful result always contains
        /// both.
        /// </summary>
        private bool Try_Get_ResolutionOrder_AddressList(Action<SortedDictionary<int, Microsoft.Office.Interop.Outlook.OlAddressListType>> out_Dictionary)
        {
            Microsoft.Office.Interop.Outlook.NameSpace olNameSpace = null;
            Microsoft.Office.Interop.Outlook.AddressLists olAddressLists = null;
            Microsoft.Office.Interop.Outlook.AddressList olAddressList = null;

            var resolutionOrder = new SortedDictionary<int, Microsoft.Office.Interop.Outlook.OlAddressListType>();

            string contactsFolderEntryId = string.Empty;
            bool result = false;

            // The default Contacts folder ID lets Try_Get_AddressListType tell the user's own
            // contacts apart from other contact folders. A failure is logged and the ID stays
            // empty.
            Try_Get_ContactsFolder_EntryId(x => { contactsFolderEntryId = x; });

            try
            {
                olNameSpace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                olAddressLists = olNameSpace.AddressLists;

                for (int i = 1; i <= olAddressLists.Count; i++)
                {
                    // The previous iteration's list is released before the variable is
                    // overwritten; the last one is released in finally.
                    ReleaseComObjectSafe.Execute(olAddressList);

                    olAddressList = olAddressLists[i];

                    if (olAddressList.Not_Used_To_Resolve_Address())
                        continue;

                    var addressListType = olAddressList.AddressListType;

                    // A failing type lookup leaves the list's own AddressListType in place. When
                    // two lists share a ResolutionOrder, only the first one found is kept.
                    Try_Get_AddressListType(olAddressList, contactsFolderEntryId, x => addressListType = x);

                    // add to sorted list
                    if (!resolutionOrder.ContainsKey(olAddressList.ResolutionOrder))
                        resolutionOrder.Add(olAddressList.ResolutionOrder, addressListType);
                }

                // Example: keys {1: Outlook address list, 2: global address list} get the
                // container added at key 3. If no list was added, Last() on the empty dictionary
                // throws; the catch logs it and the caller falls back to the default order.
                if (!resolutionOrder.ContainsValue(Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeContainer))
                    resolutionOrder.Add(resolutionOrder.Last().Key + 1, Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeContainer);

                if (!resolutionOrder.ContainsValue(Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeGlobalAddressList))
                    resolutionOrder.Add(resolutionOrder.Last().Key + 1, Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeGlobalAddressList);

                result = true;

                out_Dictionary(resolutionOrder);
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Get_AddressList_ResolutionOrder Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olNameSpace, olAddressList, olAddressLists);
            }

            return result;
        }

        /// <summary>
        /// Passes the default Contacts folder's EntryID to out_EntryId. On failure it logs the
        /// error, skips the callback and returns false.
        /// </summary>
        private bool Try_Get_ContactsFolder_EntryId(Action<string> out_EntryId)
        {
            Microsoft.Office.Interop.Outlook.NameSpace olNameSpace = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder olMapiFolder = null;
            bool result = false;

            try
            {
                olNameSpace = AddinModule.CurrentInstance.OutlookApp.GetNamespace("MAPI");
                olMapiFolder = olNameSpace.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderContacts);

                out_EntryId(olMapiFolder.EntryID);

                result = true;
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Get_ContactsFolder_EntryID Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olNameSpace, olMapiFolder);
            }

            return result;
        }

        /// <summary>
        /// Reports the list type to use. An Outlook address list backed by a folder other than the
        /// default Contacts folder is treated as a global address list, so GetExchangeUser rather
        /// than GetContact is tried for it. Other types pass through unchanged. On an exception
        /// nothing is reported and the caller keeps the original type.
        /// </summary>
        private bool Try_Get_AddressListType(
            Microsoft.Office.Interop.Outlook.AddressList a_olAddressList,
            string a_contactsFolderEntryId,
            Action<Microsoft.Office.Interop.Outlook.OlAddressListType> out_AdrListType)
        {
            Microsoft.Office.Interop.Outlook.MAPIFolder contactsFolder = null;
            bool result = false;

            try
            {
                Microsoft.Office.Interop.Outlook.OlAddressListType adrListType = a_olAddressList.AddressListType;

                if (a_olAddressList.AddressListType == Microsoft.Office.Interop.Outlook.OlAddressListType.olOutlookAddressList)
                {
                    contactsFolder = a_olAddressList.GetContactsFolder();

                    if (contactsFolder != null)
                    {
                        // Example: a folder EntryID equal to the default Contacts ID keeps
                        // olOutlookAddressList, and any other ID gives
                        // olExchangeGlobalAddressList. A list without a contacts folder keeps its
                        // type.
                        adrListType = (contactsFolder.EntryID == a_contactsFolderEntryId) ?
                                        Microsoft.Office.Interop.Outlook.OlAddressListType.olOutlookAddressList :
                                        Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeGlobalAddressList;
                    }
                }

                Fire_Out_Log_Debug($"{LogPrefix}AddressList.AddressListType: '{a_olAddressList.AddressListType}' - use instead AddressListType: '{adrListType}'");

                out_AdrListType(adrListType);

                result = true;
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix} Try_Get_AddressListType Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(contactsFolder);
            }

            return result;
        }


        /// <summary>
        /// Fixed order used when the session's address lists cannot be read.
        /// </summary>
        private static SortedDictionary<int, Microsoft.Office.Interop.Outlook.OlAddressListType> Get_Default_ResolutionOrder()
        {
            return new SortedDictionary<int, Microsoft.Office.Interop.Outlook.OlAddressListType>
            {
                { 1, Microsoft.Office.Interop.Outlook.OlAddressListType.olOutlookAddressList },
                { 2, Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeGlobalAddressList },
                { 3, Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeContainer },
            };
        }

        /// <summary>
        /// Writes one debug message that lists each key, its list type and the AddressEntry method
        /// the lookup loop uses for that type.
        /// </summary>
        private void Log_ResolutionOrder(SortedDictionary<int, Microsoft.Office.Interop.Outlook.OlAddressListType> resolutionOrder)
        {
            Func<Microsoft.Office.Interop.Outlook.OlAddressListType, string> Get_Ol_Object_To_Resolve = (olAddrListType) =>
            {
                switch (olAddrListType)
                {
                    case Microsoft.Office.Interop.Outlook.OlAddressListType.olOutlookAddressList:
                        return "GetContact()";

                    case Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeGlobalAddressList:
                        return "GetExchangeUser()";

                    case Microsoft.Office.Interop.Outlook.OlAddressListType.olExchangeContainer:
                        return "GetExchangeDistributionList()";

                    default:
                        return "No Option found to resolve AddressEntry";
                }
            };

            StringBuilder log = new StringBuilder($"{LogPrefix}");
            log.AppendLine("AddressLists ResolutionOrder: ");

            resolutionOrder.ToList().ForEach(x =>
            {
                log.AppendLine($"{x.Key} OlAddressListType: '{x.Value}' used Outlook's AddressEntry method to resolve: '{Get_Ol_Object_To_Resolve(x.Value)}'");
            });

            Fire_Out_Log_Debug(log.ToString());
        }

        /// <summary>
        /// Walks the stores of the entry's session and calls GetRootFolder on each store that is
        /// not open, logging IsOpen before and after the call. Only the session is taken from the
        /// entry. Errors are logged and swallowed, so the caller's retry still runs.
        /// </summary>
        private void OpenMessageStore(Microsoft.Office.Interop.Outlook.AddressEntry a_olAddressEntry)
        {
            Microsoft.Office.Interop.Outlook.NameSpace olNameSpace = null;
            Microsoft.Office.Interop.Outlook.Stores olStores = null;
            Microsoft.Office.Interop.Outlook.Store olStore = null;
            Microsoft.Office.Interop.Outlook.MAPIFolder olMAPIFolder = null;

            try
            {
                Action<string> fire_dbg = (msg) => Fire_Out_Log_Debug($"{LogPrefix}OpenMessageStore - {msg}");

                olNameSpace = a_olAddressEntry.Session;
                olStores = olNameSpace.Stores;

                fire_dbg($"Found '{olStores.Count}' Stores");

                for (int i = 1; i <= olStores.Count; i++)
                {
                    ReleaseComObjectSafe.Execute(olStore);

                    olStore = olStores[i];

                    fire_dbg($"Store: '{olStore.DisplayName}' IsOpen: '{olStore.IsOpen}' ExchangeStoreType: '{olStore.ExchangeStoreType}' IsCachedExchange: '{olStore.IsCachedExchange}' IsConversationEnabled: '{olStore.IsConversationEnabled}' IsDataFileStore: '{olStore.IsDataFileStore}' IsInstantSearchEnabled: '{olStore.IsInstantSearchEnabled}' FilePath: '{olStore.FilePath}'");

                    if (!olStore.IsOpen)
                    {
                        fire_dbg($"Try open Store '{olStore.DisplayName}'");

                        ReleaseComObjectSafe.Execute(olMAPIFolder);
                        olMAPIFolder = olStore.GetRootFolder();

                        fire_dbg($"Store '{olStore.DisplayName}' isOpen state after invoking 'olStore.GetRootFolder' is '{olStore.IsOpen}'");
                    }
                }
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}OpenMessageStore Exception: {ex}");
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olNameSpace, olStores, olStore, olMAPIFolder);
            }
        }

        /// <summary>
        /// Runs a_resolve and, when the result is non-null, passes it to out_resolved and returns
        /// true. A null result gives false, so the caller tries the next list type. If the first
        /// attempt throws, out_openMsgStore runs and the lookup is retried once. An exception from
        /// the retry is logged and yields false; one thrown by out_resolved is logged, but true is
        /// still returned because result is set first.
        /// </summary>
        private bool Try_Resolve<T>(
            Microsoft.Office.Interop.Outlook.AddressEntry a_addressEntry,
            System.Func<Microsoft.Office.Interop.Outlook.AddressEntry, T> a_resolve,
            Action<T> out_resolved,
            Action out_openMsgStore) where T : class
        {
            bool result = false;

            try
            {
                T resolved = null;

                try
                {
                    resolved = a_resolve(a_addressEntry);
                }
                catch (Exception)
                {
                    out_openMsgStore();

                    resolved = a_resolve(a_addressEntry);
                }

                if (resolved != null)
                {
                    result = true;
                    out_resolved(resolved);
                }
            }
            catch (Exception ex)
            {
                Fire_Out_Log_Error($"{LogPrefix}Try2Resolve Exception: {ex}");
            }

            return result;
        }


        /// <summary>
        /// True when every character left after dropping ( ) + # * space and - counts as numeric
        /// for Char.IsNumber, which also accepts non-ASCII numerals. Example: "+1 (23) 456-7" gives
        /// true and "abc" gives false. An empty name, or one made only of those symbols, gives true
        /// because All over no elements is true.
        /// </summary>
        private static bool Is_PhoneNumber(IEnumerable<char> a_val)
        {
            return a_val.Where(sz => sz != '(' &&
                                    sz != ')' &&
                                    sz != '+' &&
                                    sz != '#' &&
                                    sz != '*' &&
                                    sz != ' ' &&
                                    sz != '-').All(sz => Char.IsNumber(sz));
        }
    }
}
