/*
 * Resolves contact parameters from the command line into Skype contacts that have phone endpoints.
 * InitializeLyncClient must run first, then GetPhoneNumbersFromArgs, then GetSortedContactList.
 * Every <...> value in a /contactId= argument is collected. sip: values are looked up directly,
 * and tel: values start asynchronous Lync searches. The caller is blocked until the last running
 * search signals m_searchFinished. Results go into a concurrent dictionary, keyed by search
 * parameter or by contact URI. Contacts with the same display name have their endpoints merged.
 */
using Microsoft.Lync.Model;
using PhoneNumbers;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace CALBEREL.Xphone.Skype
{
    internal class ContactSearcher
    {
        /// <summary>
        /// Stays null if GetClient throws, and GetPhoneNumbersFromArgs then does nothing.
        /// </summary>
        private LyncClient m_lyncClient = null;
        /// <summary>
        /// Holds the parameters from all /contactId= arguments in order; GetSortedContactList uses
        /// this order.
        /// </summary>
        private List<string> m_contactParametersFromArgs;

        /// <summary>
        /// Starts signaled, so WaitOne returns at once when no tel: search ran; it is reset before
        /// each search and set when the running count reaches zero.
        /// </summary>
        private readonly AutoResetEvent m_searchFinished;
        /// <summary>
        /// Counts searches started but not finished; search callbacks can finish on other threads,
        /// so it is only changed under m_runningSearchesSync.
        /// </summary>
        private int m_runningSearches;
        private readonly object m_runningSearchesSync;

        private ConcurrentDictionary<string, SkypeContact> m_contactDictionary;

        internal ContactSearcher()
        {
            m_contactDictionary = new ConcurrentDictionary<string, SkypeContact>();
            m_contactParametersFromArgs = new List<string>();
            m_runningSearches = 0;
            m_runningSearchesSync = new object();
            m_searchFinished = new AutoResetEvent(true);
        }

        internal void InitializeLyncClient()
        {
            try
            {
                m_lyncClient = LyncClient.GetClient(false);
            }
            catch (Exception ex)
            {
            }
        }

        internal void GetPhoneNumbersFromArgs(String[] a_args)
        {
            try
            {
                if (m_lyncClient == null)
                {
                    return;
                }

                if (m_lyncClient.State != ClientState.SignedIn)
                {
                    return;
                }

                if (a_args == null || a_args.Length == 0)
                {
                    return;
                }

                // The parameter list grows with each argument and the inner loop walks all of it,
                // so a second /contactId= argument makes the earlier values run again; sip:
                // repeats are then skipped by ContainsKey.
                foreach (string arg in a_args)
                {
                    if (TryGetTelAndSipsFromArg(arg))
                    {
                        foreach (var param in m_contactParametersFromArgs)
                        {
                            // Parameters without a sip: or tel: prefix are collected but ignored
                            // here.
                            if (param.StartsWith("sip:"))
                            {
                                GetAndAddContact(param);
                            }
                            else if (param.StartsWith("tel:"))
                            {
                                m_searchFinished.Reset();
                                SearchAndAddContactsWithTelNumber(param);
                            }
                        }
                    }
                }

                // Blocks indefinitely if a search callback never completes.
                m_searchFinished.WaitOne();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns contacts in argument order first, then the rest; e.g. parameters [sip:u1,
        /// tel:123] with keys sip:u1, tel:123 and sip:u2 give [u1, tel:123 contact, u2].
        /// </summary>
        internal List<SkypeContact> GetSortedContactList()
        {
            List<SkypeContact> sortedList = new List<SkypeContact>();
            List<string> addedSearchKeys = new List<string>();
            foreach (string searchKey in m_contactParametersFromArgs)
            {
                if (m_contactDictionary.TryGetValue(searchKey, out var returnValue))
                {
                    sortedList.Add(returnValue);
                    addedSearchKeys.Add(searchKey);
                }
            }

            // Equal counts mean every entry came from a parameter key, so the second pass is
            // skipped.
            if (m_contactDictionary.Count != sortedList.Count)
            {
                foreach (var skeyValuePair in m_contactDictionary)
                {
                    bool wasAlreadyAdded = false;
                    foreach (var alreadyAddedSearchKey in addedSearchKeys)
                    {
                        if (alreadyAddedSearchKey == skeyValuePair.Key)
                        {
                            wasAlreadyAdded = true;
                            break;
                        }
                    }

                    if (!wasAlreadyAdded)
                    {
                        sortedList.Add(skeyValuePair.Value);
                    }
                }
            }

            return sortedList;
        }

        /// <summary>
        /// "/contactId=&lt;sip:u1&gt;&lt;tel:123&gt;" adds "sip:u1" then "tel:123"; the lazy
        /// pattern stops each capture at the first '&gt;', and true is returned even if nothing
        /// matched.
        /// </summary>
        private bool TryGetTelAndSipsFromArg(string a_arg)
        {
            if (a_arg.StartsWith(ArgsFilterDefines.ContactIds))
            {
                Regex regex = new Regex(ArgsFilterDefines.GetContactParameters);
                foreach (Match match in regex.Matches(a_arg))
                {
                    string contactParameter = match.Groups[1].ToString();
                    m_contactParametersFromArgs.Add(contactParameter);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Exceptions from the lookup are swallowed, so one bad URI does not stop the remaining
        /// parameters.
        /// </summary>
        private void GetAndAddContact(string a_contactSip)
        {
            try
            {
                if (m_contactDictionary.ContainsKey(a_contactSip))
                {
                    return;
                }

                Contact contact = m_lyncClient.ContactManager.GetContactByUri(a_contactSip);
                AddToContactDictionary(contact, a_contactSip);
            }
            catch (Exception ex)
            {
            }
        }

        private void SearchAndAddContactsWithTelNumber(string a_telNumber)
        {
            try
            {
                // The counter is raised before BeginSearch, so an early callback cannot bring it
                // to zero while this search is still pending.
                lock (m_runningSearchesSync)
                {
                    m_runningSearches++;
                }

                m_lyncClient.ContactManager.BeginSearch(a_telNumber, (ar) =>
                {
                    try
                    {
                        // Every contact found is stored under the same tel: key, which makes
                        // AddToContactDictionary merge or re-key them.
                        foreach (var contact in m_lyncClient.ContactManager.EndSearch(ar).Contacts)
                        {
                            AddToContactDictionary(contact, a_telNumber);
                        }
                    }
                    catch (Exception)
                    {
                    }
                    finally
                    {
                        // The finally block decrements even when EndSearch throws, so the waiting
                        // caller is still released.
                        lock (m_runningSearchesSync)
                        {
                            m_runningSearches--;
                            if (m_runningSearches == 0)
                            {
                                m_searchFinished.Set();
                            }
                        }
                    }
                }, null);
            }
            catch (Exception ex)
            {
                // BeginSearch failed, so no callback will run; the increment is undone here
                // instead.
                lock (m_runningSearchesSync)
                {
                    m_runningSearches--;
                    if (m_runningSearches == 0)
                    {
                        m_searchFinished.Set();
                    }
                }
            }
        }

        /// <summary>
        /// Reads name, endpoints and URI before AddOrUpdate, so both delegates work on the same
        /// values.
        /// </summary>
        private void AddToContactDictionary(Contact a_contact, string a_searchKey)
        {
            string contactName = (string)a_contact.GetContactInformation(ContactInformationType.DisplayName);
            List<object> contactEndpoints = (List<object>)a_contact.GetContactInformation(ContactInformationType.ContactEndpoints);
            string contactUri = a_contact.Uri;
            m_contactDictionary.AddOrUpdate(
                a_searchKey,
                (searchKey) =>
                {
                    // A first hit for this key becomes a new contact, filtered to phone endpoints.
                    return CreateSkypeContact(contactName, contactEndpoints);
                },
                (searchKey, oldContact) =>
                {
                    // When a skype contact has multiple sip accounts, meaning lync client returns the same contact multiple times, we need to search if it already exists. If it exists we will merge the contact endpoints to it.
                    if (oldContact.ContactName == contactName)
                    {
                        MergeContactEndpoints(oldContact, contactEndpoints);
                    }
                    else
                    {
                        // A different name under the same key is merged into the first entry with
                        // that name, if one exists; otherwise it is added under its own contact
                        // URI.
                        bool contactIsAlreadyAdded = false;
                        foreach (var skypeContact in m_contactDictionary)
                        {
                            if (skypeContact.Value.ContactName == contactName)
                            {
                                MergeContactEndpoints(skypeContact.Value, contactEndpoints);
                                contactIsAlreadyAdded = true;
                                break;
                            }
                        }

                        if (contactIsAlreadyAdded == false)
                        {
                            if (!m_contactDictionary.TryAdd(contactUri, CreateSkypeContact(contactName, contactEndpoints)))
                            {
                                // dictionary already contains same skype contact because of possible muliple sip account, merge endpoints
                                MergeContactEndpoints(m_contactDictionary[contactUri], contactEndpoints);
                            }
                        }
                    }

                    // The key keeps its old value; every merge above changes the stored contacts
                    // in place.
                    return oldContact;
                }
            );
        }

        /// <summary>
        /// Keeps only non-Uri endpoints whose display name parses as a phone number, ordered by
        /// endpoint type.
        /// </summary>
        private SkypeContact CreateSkypeContact(string a_contactName, List<object> a_contactEndpoints)
        {
            List<ContactEndpoint> endpoints = new List<ContactEndpoint>();
            foreach (ContactEndpoint contactEndpoint in a_contactEndpoints)
            {
                if (contactEndpoint.Type != ContactEndpointType.Uri && IsPhoneNumber(contactEndpoint.DisplayName))
                {
                    endpoints.Add(contactEndpoint);
                }
            }

            return new SkypeContact(a_contactName, endpoints.OrderBy(x => x.Type).ToList());
        }

        /// <summary>
        /// Skips endpoints whose Uri the contact already has; new ones are sorted among themselves
        /// and appended after the existing ones.
        /// </summary>
        private void MergeContactEndpoints(SkypeContact a_oldContact, List<object> a_newContactEndpoints)
        {
            List<ContactEndpoint> endpointsToAdd = new List<ContactEndpoint>();
            foreach (ContactEndpoint contactEndpoint in a_newContactEndpoints)
            {
                if (contactEndpoint.Type != ContactEndpointType.Uri && IsPhoneNumber(contactEndpoint.DisplayName) && a_oldContact.EndpointAlreadyExists(contactEndpoint) == false)
                {
                    endpointsToAdd.Add(contactEndpoint);
                }
            }

            a_oldContact.AddRange(endpointsToAdd.OrderBy(x => x.Type));
        }

        /// <summary>
        /// Only parsing is attempted, against the current region's two-letter code, so a number
        /// that parses but is not valid still counts; any failure returns false.
        /// </summary>
        private bool IsPhoneNumber(string a_input)
        {
            try
            {
                PhoneNumberUtil.GetInstance().Parse(a_input, RegionInfo.CurrentRegion.TwoLetterISORegionName);
                return true;
            }
            catch (NumberParseException ex)
            {
                if (ex.ErrorType == ErrorType.NOT_A_NUMBER)
                {//means this is not a phone number
                    return false;
                }
            }
            catch (Exception ex)
            {
            }

            return false;
        }
    }
}
