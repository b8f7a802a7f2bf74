/*
 * Collects the people tied to the Outlook item currently selected for a request source and hands
 * them to a single callback, either as a contact item or as a list of address entries plus an
 * entry id. Execute tests the selected item's type in a fixed order and picks a branch. Each
 * branch that has recipients goes through Get_AddressEntries_From_Recipient, which walks the
 * recipients with Iterate_Recipients and expands Exchange distribution lists. The callbacks run
 * synchronously, before Execute's finally releases the COM objects it fetched, so they can still
 * read the item's properties. Failures are logged through the two events: Execute rethrows them,
 * while the meeting-sender lookup swallows them.
 */
namespace AddinOutlookApp.CTI
{
    using CALBEREL.AddIn.Common;
    using System.Collections.Generic;
    using System;
    using Microsoft.Office.Interop.Outlook;
    using Exception = System.Exception;

    /// <summary>
    /// Callers subscribe to the log events before calling Execute; with no subscribers, the
    /// null-conditional invokes drop every message.
    /// </summary>
    internal class GetAddressEntriesOrOLContactItem
    {
        /// <summary>
        /// LogPrefix.
        /// </summary>
        public const string LogPrefix = "AddinOutlookApp.CTI.GetAddressEntriesOrOLContactItem";

        /// <summary>
        /// The cap is checked after each recipient, so the final list can exceed it: with 19
        /// entries collected, a distribution list of 30 members adds 20 more, giving 39, and a mail
        /// sender can bring that to 40.
        /// </summary>
        private const int Max_20_Addresses = 20;

        /// <summary>
        /// OutLog Error.
        /// </summary>
        public event Action<string> Out_Log_Error;

        /// <summary>
        /// OutLog Debug.
        /// </summary>
        public event Action<string> Out_Log_Debug;

        /// <summary>
        /// Execute.
        /// </summary>
        /// <param name="a_requestSource">a_requestSource.</param>
        /// <param name="out_addrEntriesOrContact">out_addrEntriesOrContact.</param>
        public void Execute(GetAddressEntriesRequestSource a_requestSource, Action<List<AddressEntry>, ContactItem, string> out_addrEntriesOrContact)
        {
            // These are declared outside the try so the finally can release whichever of them was
            // assigned; variables that stay null are passed to the release call as well.
            TaskItem olTask = null;
            MailItem olMail = null;
            PostItem olPost = null;
            AppointmentItem olAppointment = null;
            MeetingItem olMeetingItem = null;
            TaskRequestItem olTaskRequestItem = null;
            JournalItem olJournalItem = null;
            Recipients olRecipients = null;

            try
            {
                object olItem = null;
                // When nothing is selected, the callback still runs once with a null list, a null
                // contact and an empty entry id, which is also the result for an unrecognized item
                // type.
                if (!Extensions.Extensions4OlApp.Try_Get_Selected_Item(AddinModule.CurrentInstance.OutlookApp, a_requestSource, out olItem))
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - Try_Get_Selected_Item returns null for RequestSource '{a_requestSource}'");
                    out_addrEntriesOrContact(null, null, string.Empty);
                    return;
                }

                // A contact item is handed over as it is and is not in the finally's release list,
                // so the callback receives the live COM object.
                ContactItem olContactItem = olItem as ContactItem;
                if(olContactItem != null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - returns 'OlContactItem'");
                    out_addrEntriesOrContact(null, olContactItem, string.Empty);
                    return;
                }

                olMail = olItem as MailItem;
                if (olMail != null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - reads AddressEntries from 'MailItem'");
                    olRecipients = olMail.Recipients;
                    // The lambda runs before this branch returns, so olMail is still unreleased
                    // when Sender and EntryID are read inside it.
                    Get_AddressEntries_From_Recipient(olRecipients, (List<AddressEntry> addressEntries) =>
                    {
                        //Add Sender
                        if (olMail.Sender != null)
                        {
                            // The sender is appended after the cap check has finished, so it is
                            // added even when the recipients already filled 20 entries.
                            addressEntries.Add(olMail.Sender);
                        }

                        // Mail is the only branch that passes the item's EntryID; every other
                        // branch passes an empty string.
                        out_addrEntriesOrContact(addressEntries, null, olMail.EntryID);
                    });
                    return;
                }

                olAppointment = olItem as AppointmentItem;
                if (olAppointment != null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - reads AddressEntries from 'AppointmentItem'");
                    olRecipients = olAppointment.Recipients;
                    Get_AddressEntries_From_Recipient(olRecipients, (List<AddressEntry> addressEntries) =>
                    {
                        //Sender is not available in Calendar
                        out_addrEntriesOrContact(addressEntries, null, string.Empty);
                    });
                    return;
                }

                olMeetingItem = olItem as MeetingItem;
                if (olMeetingItem != null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - reads AddressEntries from 'MeetingItem'");
                    olRecipients = olMeetingItem.Recipients;
                    Get_AddressEntries_From_Recipient(olRecipients, (List<AddressEntry> addressEntries) =>
                    {
                        // The meeting's sender is found by a name lookup; when that lookup returns
                        // false, the list holds recipients only.
                        if (Try_Get_Sender_From_MeetingItem(olMeetingItem, out var olSender))
                        {
                            addressEntries.Add(olSender);
                        }

                        out_addrEntriesOrContact(addressEntries, null, string.Empty);
                    });
                    return;
                }

                olTask = olItem as TaskItem;
                if (olTask != null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - reads AddressEntries from 'TaskItem'");
                    olRecipients = olTask.Recipients;
                    Get_AddressEntries_From_Recipient(olRecipients, (List<AddressEntry> addressEntries) =>
                    {
                        out_addrEntriesOrContact(addressEntries, null, string.Empty);
                    });
                    return;
                }

                olPost = olItem as PostItem;
                if (olPost != null)
                {
                    // Post and journal items yield an empty list rather than null, so the callback
                    // can tell a recognized item without recipients from the null result.
                    out_addrEntriesOrContact(new List<AddressEntry>(), null, string.Empty);
                    return;
                }

                olJournalItem = olItem as JournalItem;
                if (olJournalItem != null)
                {
                    out_addrEntriesOrContact(new List<AddressEntry>(), null, string.Empty);
                    return;
                }

                olTaskRequestItem = olItem as TaskRequestItem;
                if (olTaskRequestItem == null)
                {
                    // olItem is released here because no typed variable holds it, so the finally
                    // would not reach it.
                    ReleaseComObjectSafe.Execute(olItem);
                    out_addrEntriesOrContact(null, null, string.Empty);
                    return;
                }

                //Get Task from TaskRequestItem
                olTask = olTaskRequestItem.GetAssociatedTask(false);
                // olTask now holds the task associated with the request, so the finally releases
                // it together with the request item.
                if (olTask == null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix} - GetAssociatedTask returned null for 'TaskRequestItem'");
                    out_addrEntriesOrContact(null, null, string.Empty);
                    return;
                }

                olRecipients = olTask.Recipients;
                this.Out_Log_Debug?.Invoke($"{LogPrefix} - reads AddressEntries from 'TaskRequestItem'");
                Get_AddressEntries_From_Recipient(olRecipients, (List<AddressEntry> addressEntries) =>
                {
                    out_addrEntriesOrContact(addressEntries, null, string.Empty);
                });
            }
            catch (Exception ex)
            {
                // The error is logged and then rethrown, so the caller still sees the original
                // exception after the finally has released the COM objects.
                this.Out_Log_Error?.Invoke($"{LogPrefix}.Execute - Exception: {ex}");
                throw;
            }
            finally
            {
                // This runs after any callback has returned; the address entries in the list
                // passed out are not released here.
                ReleaseComObjectSafe.Execute(olAppointment, olMail, olPost, olMeetingItem, olTask, olTaskRequestItem, olJournalItem, olRecipients);
            }
        }


        private void Get_AddressEntries_From_Recipient(Recipients a_olRecipients, Action<List<AddressEntry>> out_addressEntries)
        {
            // The per-recipient lambda fills this list, and it is passed to the callback in one
            // call once iteration stops, either at the cap or at the end of the recipients; with
            // zero recipients the callback gets an empty list.
            List<AddressEntry> olAddressEntries = new List<AddressEntry>();

            Iterate_Recipients(a_olRecipients, (Recipient olRecipient) =>
            {
                AddressEntry olAE = olRecipient.AddressEntry;
                // A distribution list is replaced by up to 20 of its members; the list's own
                // address entry is not added.
                if (olAE.AddressEntryUserType == OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                {
                    olAddressEntries.AddRange(Get_AddressEntries_From_ExchangeDistributionList(olAE));
                }
                else
                {
                    olAddressEntries.Add(olAE);
                }

                //read maximal 20 AddressEntries
                return (olAddressEntries.Count >= Max_20_Addresses);
            });

            this.Out_Log_Debug?.Invoke($"{LogPrefix}.Get_AddressEntries_From_Recipient returns '{olAddressEntries.Count}' AddressEntries");
            out_addressEntries(olAddressEntries);
        }

        /// <summary>
        /// Iterate Receipient. Return true, to finalize the iteration.
        /// </summary>
        private void Iterate_Recipients(Recipients a_olRecipients, Func<Recipient, bool> out_Process_2_Finished)
        {
            // Only the current recipient is held. Each one is released just before the next is
            // fetched, and the last one in the finally. The callback therefore must not keep the
            // Recipient itself, although values it reads from it, such as its AddressEntry,
            // outlive it.
            Recipient olRecipient = null;

            try
            {
                // Outlook collections are indexed from 1, so the loop runs from 1 to Count
                // inclusive, and Count is read again on each pass.
                for (int i = 1; i <= a_olRecipients.Count; i++)
                {
                    ReleaseComObjectSafe.Execute(olRecipient);
                    olRecipient = a_olRecipients[i];

                    this.Out_Log_Debug?.Invoke($"{LogPrefix}.Iterate_Recipients - START Resolve");
                    // The result of Resolve is not checked; the callback reads AddressEntry
                    // whether or not the name resolved.
                    olRecipient.Resolve();
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}.Iterate_Recipients - FINISHED Resolve");

                    // A true return ends the loop early, and the finally still releases the
                    // current recipient.
                    if(out_Process_2_Finished(olRecipient))
                    {
                        return;
                    }
                }
            }
            finally
            {
                ReleaseComObjectSafe.Execute(olRecipient);
            }
        }

        private IEnumerable<AddressEntry> Get_AddressEntries_From_ExchangeDistributionList(AddressEntry a_olAddressEntry)
        {
            ExchangeDistributionList olExchnageDistributionList = null;
            AddressEntries olExchangeDistributionListMembers = null;
            List<AddressEntry>  olListMembers = new List<AddressEntry>();

            try
            {
                // This repeats the caller's type check, so any entry that is not a distribution
                // list yields an empty list instead of reaching GetExchangeDistributionList.
                if (a_olAddressEntry.AddressEntryUserType != OlAddressEntryUserType.olExchangeDistributionListAddressEntry)
                {
                    return olListMembers;
                }

                olExchnageDistributionList = a_olAddressEntry.GetExchangeDistributionList();
                // Each null step returns the empty list instead of throwing, so a list that cannot
                // be expanded contributes nothing.
                if(olExchnageDistributionList == null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}.Get_AddressEntries_From_ExchangeDistributionList - ExchangeDistributionList is null");
                    return olListMembers;
                }

                olExchangeDistributionListMembers = olExchnageDistributionList.GetExchangeDistributionListMembers();
                if(olExchangeDistributionListMembers == null)
                {
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}.Get_AddressEntries_From_ExchangeDistributionList - ExchangeDistributionListMembers are null");
                    return olListMembers;
                }

                this.Out_Log_Debug?.Invoke($"{LogPrefix}.Get_AddressEntries_From_ExchangeDistributionList - Add ExchangeDistributionListMembers to result list START");
                // The loop stops at 20 members or at Count, whichever comes first, so a list of 35
                // yields members 1 to 20 regardless of how many entries the caller already holds.
                for (int i = 1; ((i <= Max_20_Addresses) && (i <= olExchangeDistributionListMembers.Count)); i++)
                {
                    olListMembers.Add(olExchangeDistributionListMembers[i]);
                }
                this.Out_Log_Debug?.Invoke($"{LogPrefix}.Get_AddressEntries_From_ExchangeDistributionList - Add ExchangeDistributionListMembers to result list FINISHED");

                this.Out_Log_Debug?.Invoke($"{LogPrefix}.Get_AddressEntries_From_ExchangeDistributionList - returns '{olListMembers.Count}' items");
                return olListMembers;
            }
            finally
            {
                // Only the list object and its members collection are released; the member entries
                // being returned stay alive for the caller.
                ReleaseComObjectSafe.Execute(olExchnageDistributionList, olExchangeDistributionListMembers);
            }
        }

        /// <summary>
        /// A customer wants to use Add-In with localized Address Book. 
        /// On German Lync prefers the property sender within the Meeting objects instead of OlAddressEntryUserType.olExchangeUserAddressEntry.
        /// The just mentioned OlAddressEntryUserType.olExchangeUserAddressEntry could be read with the translated string which is delivered by sender.
        /// </summary>
        private bool Try_Get_Sender_From_MeetingItem(MeetingItem a_olMeeting, out AddressEntry a_olAddressEntry)
        {
            // The out value is set first so that every exit leaves it null unless a resolved entry
            // was found.
            a_olAddressEntry = null;

            NameSpace olNamespace = null;
            Recipient olRecipient = null;

            try
            {
                this.Out_Log_Debug?.Invoke($"{LogPrefix}.Try_Get_Sender_From_MeetingItem - SenderEmailType: '{a_olMeeting.SenderEmailType}' SenderName: '{a_olMeeting.SenderName}'");
                // Only senders whose SenderEmailType equals "ex", ignoring case, are looked up;
                // any other type returns false without creating a namespace.
                if (!"ex".Equals(a_olMeeting.SenderEmailType, StringComparison.InvariantCultureIgnoreCase))
                {
                    return false;
                }

                olNamespace = AddinModule.CurrentInstance.OutlookApp.Application.GetNamespace("MAPI");
                // The sender's display name is turned into a new recipient and resolved; if it
                // does not resolve, the method falls through to return false.
                olRecipient = olNamespace.CreateRecipient(a_olMeeting.SenderName);
                if (olRecipient.Resolve())
                {
                    a_olAddressEntry = olRecipient.AddressEntry;
                    this.Out_Log_Debug?.Invoke($"{LogPrefix}.Try_Get_Sender_From_MeetingItem - returns AddressEntry '{a_olAddressEntry.Address}'");
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, so a failed sender lookup does not abort
                // the meeting branch; the method then returns false.
                this.Out_Log_Error?.Invoke($"{LogPrefix}.Try_Get_Sender_From_MeetingItem - Exception: {ex}");
            }
            finally
            {
                // The AddressEntry taken from the recipient is not in this release list, because
                // it is handed out to the caller.
                ReleaseComObjectSafe.Execute(olNamespace, olRecipient);
            }

            return false;
        }
    }
}
